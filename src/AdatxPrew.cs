/*
 * Maps the AdatxPrew table, whose rows have their own integer key and hold Csoport, Ev, Kontir, Fk
 * and Sz texts and a nullable Er. Kontir and Sz allow 360 characters and Fk allows 15, as in
 * Adatx.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex
{
    [Table("AdatxPrew")]
    public class AdatxPrew
    {
        [Key]
        public int AdatxPrewId { get; set; }

        [StringLength(30)]
        public string Csoport { get; set; }

        [StringLength(10)]
        public string Ev { get; set; }

        [StringLength(360)]
        public string Kontir { get; set; }

        [StringLength(15)]
        public string Fk { get; set; }

        [StringLength(360)]
        public string Sz { get; set; }

        public decimal? Er { get; set; }
    }
}
