/*
 * Maps the Adat2 table, whose rows carry nullable codes, texts and decimal amounts under the
 * composite key az, fk, a. Entity Framework uses each StringLength as the column size and checks
 * it on save, so an over-long value makes the save fail instead of being cut.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex
{
    [Table("Adat2")]
    public class Adat2
    {

        public byte? fl { get; set; }

        [StringLength(200)]
        public string meg { get; set; }

        [StringLength(35)]
        public string rel { get; set; }

        [StringLength(10)]
        public string ev { get; set; }

        public byte? pd { get; set; }

        /// <summary>
        /// Column orders 0, 1 and 2 on az, fk and a set the order of the composite key, so a key
        /// lookup takes the values in that order, for example Find(az, fk, a).
        /// </summary>
        [Key]
        [StringLength(30)]
        [Column(Order = 0)]
        public string az { get; set; }

        public decimal? aid { get; set; }

        [StringLength(10)]
        public string dt { get; set; }

        [StringLength(20)]
        public string kcs { get; set; }

        [StringLength(20)]
        public string pk { get; set; }

        [StringLength(30)]
        public string bs { get; set; }

        [StringLength(20)]
        public string ikt { get; set; }

        [StringLength(30)]
        public string bn { get; set; }

        [StringLength(30)]
        public string tn { get; set; }

        [Key]
        [Column(Order = 1)]
        [StringLength(15)]
        public string fk { get; set; }

        [StringLength(15)]
        public string fkn { get; set; }

        [StringLength(3)]
        public string dn { get; set; }

        [StringLength(1)]
        public string tk { get; set; }

        public decimal? er { get; set; }

        public decimal? eer { get; set; }

        public decimal? aer { get; set; }

        public decimal? der { get; set; }
        [Key]
        [Column(Order = 2)]
        public int a { get; set; }
    }
}
