/*
 * An Entity Framework 6 DbContext that exposes the accounting data as entity sets, so windows such
 * as the invoice window query tables through LINQ and persist changes with SaveChanges. Each DbSet
 * gives querying and change tracking for one entity type. The constructor used decides the
 * connection and whether the longer command timeout applies.
 */
using System.Data.Entity;
using Ixnenex.Model;

namespace Ixnenex
{
    public class Context : System.Data.Entity.DbContext
    {
        /// <summary>
        /// Seconds, as Database.CommandTimeout counts them; 900 is fifteen minutes for long
        /// queries.
        /// </summary>
        private const int TimeoutDuration = 900;

        /// <summary>
        /// The name is resolved as a connection-string name or database name, and this constructor
        /// keeps the provider's default command timeout.
        /// </summary>
        public Context() : base("Context")
        { }

        /// <summary>
        /// The constructor the invoice window uses with Felvitel_Cegek.Connstring; only this path
        /// sets the 900-second timeout.
        /// </summary>
        public Context(string connString) : base(connString)
        {
            Database.CommandTimeout = TimeoutDuration;
        }

        
        public DbSet<Bizonylat> Bizonylat { get; set; }

        public DbSet<Tetel> Tetel { get; set; }

        public DbSet<TetelMusz> TetelMusz { get; set; }

        public DbSet<Munkaszam> Munkaszam { get; set; }

        public DbSet<Partner> Partner { get; set; }

        public DbSet<AfaBevallasSorok> AfaBevallasSorok { get; set; }

        public DbSet<FokonyviSzamlak> FokonyviSzamlak { get; set; }

        public DbSet<Keszlet> Keszlet { get; set; }

        public DbSet<KeszletMintavetelezes> KeszletMintavetelezes { get; set; }

        public DbSet<KeszletMintavetelTetel> KeszletMintavetelTetel { get; set; }

        /// <summary>
        /// Name and value pairs; the invoice window looks up rows by Megnevezes and reads or writes
        /// Ertek.
        /// </summary>
        public DbSet<AlapBeallitas> AlapBeallitas { get; set; }

        /// <summary>
        /// Invoice headers; their lines in BeolvSzamlakTetel point back through BeolvSzamlakId.
        /// </summary>
        public DbSet<BeolvSzamlak> BeolvSzamlak { get; set; }

        public DbSet<BeolvSzamlakTetel> BeolvSzamlakTetel { get; set; }

        public DbSet<TudasAlapkonyveles> TudasAlapkonyveles { get; set; }

        public DbSet<Bank> Bank { get; set; }

        public DbSet<TudasBankkonyveles> TudasBankkonyveles { get; set; }

        public DbSet<Szlavaz> Szlavaz { get; set; }

        public DbSet<BeolvSzlaTetelKieg> BeolvSzlaTetelKieg { get; set; }
        public DbSet<BeolvSzamlakKimarad>  BeolvSzamlakKimarad { get; set; }

        public DbSet<FokIdeigl> FokIdeigl { get; set; }
        public DbSet<Vegyes> Vegyes { get; set; }

        public DbSet<MentettMerleg> MentettMerleg { get; set; }

        public DbSet<TargyiEszk>  TargyiEszk { get; set; }
        public DbSet<TargyiEszkEcsadatok> TargyiEszkEcsadatok { get; set; }
        public DbSet<Cimkek> Cimkek { get; set; }
        public DbSet<PartnerKiegInfo> PartnerKiegInfo { get; set; }
        public DbSet<adat> Adat { get; set; }
        public DbSet<Adat2> Adat2 { get; set; }
        public DbSet<Adatpark> Adatpark { get; set; }
        public DbSet<Adatx> Adatx { get; set; }
        public DbSet<Penztargep> Penztargep { get; set; }
        public DbSet<Fok> Fok { get; set; }
        public DbSet<Ad3> Ad3 { get; set; }
        public DbSet<Sz> Sz { get; set; }
        public DbSet<KapcsPartnerNo> KapcsPartnerNo { get; set; }
        public DbSet<Fokonyv> Fokonyv { get; set; }
        public DbSet<Adat_minta> Adat_minta { get; set; }
        /// <summary>
        /// The invoice window also reads this table with raw SQL through Database.SqlQuery rather
        /// than this set.
        /// </summary>
        public DbSet<File_mentes> File_mentes { get; set; }
        public DbSet<File_mell_mentes> File_mell_mentes { get; set; }
        public DbSet<ParExcel> ParExcel { get; set; }
        public DbSet<MunkP> MunkP { get; set; }
        public DbSet<ParDoku> ParDoku { get; set; }
        public DbSet<KapcsPartner> KapcsPartner { get; set; }
        public DbSet<KapcsTablaMi> KapcsTablaMi { get; set; }
        public DbSet<ParWord> ParWord { get; set; }
        public DbSet<Egyenleg> Egyenleg { get; set; }
        public DbSet<AfaBevallas> AfaBevallas { get; set; }
        public DbSet<AfaBevallasMlap> AfaBevallasMlap { get; set; }
        public DbSet<AdatxPrew> AdatxPrew { get; set; }
        public DbSet<File_kockazat> File_kockazat { get; set; }
        public DbSet<AdatAtsorolas> AdatAtsorolas { get; set; }
        public DbSet<AdoTetel> AdoTetel { get; set; }
        public DbSet<AfaBevallasKapcs> AfaBevallasKapcs { get; set; }
    }
}
