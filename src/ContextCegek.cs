/*
 * An Entity Framework 6 context for the client, user and preparation tables, built from a
 * configured name or a given connection string.
 */
using System.Data.Entity;
using Ixnenex.Model;

namespace Ixnenex
{
    public class ContextCegek : System.Data.Entity.DbContext

    {
        public ContextCegek()
            : base("ContextCegek")
        { }

        public ContextCegek(string connString) : base(connString)
        { }

        public DbSet<Ugyfelek> Ugyfelek { get; set; }

        public DbSet<FokonyvElokeszites> FokonyvElokeszites { get; set; }

        public DbSet<Users> Users { get; set; }

        public DbSet<AfaBevallasElokeszites> AfaBevallasElokeszites { get; set; }
    }
}
