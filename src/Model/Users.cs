/*
 * Entity Framework entity for table Users, with an id, a name of up to 20 characters and a Jelszo
 * string of up to 200.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace Ixnenex.Model
{
    [Table("Users")]
    public class Users
    {
        public int UsersId { get; set; }

        [StringLength(20)]
        public string Felhaszn { get; set; }

        [StringLength(200)]
        public string Jelszo { get; set; }
    }
}
