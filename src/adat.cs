/*
 * Maps the adat table, whose rows are keyed by a database-generated id together with az and carry
 * codes similar to Adat2, plus aza, fh and KapcsLezar, with aer, t and k as the decimal amounts.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace Ixnenex
{
    [Table("adat")]
    public class adat
    {
        /// <summary>
        /// The database generates id on insert and it has its own unique index, so id alone
        /// identifies a row even though az is also part of the key. A new row keeps 0 until it is
        /// saved.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [Index(IsUnique = true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int id { get; set; }

        [StringLength(10)]
        public string ev { get; set; }

        public byte? pd { get; set; }

        [Key]
        [StringLength(30)]
        [Column(Order = 1)]
        public string az { get; set; }

        /// <summary>
        /// fl is a nullable int here, wider than the byte fl of Adat2, Adatpark and Adatx, so a
        /// value above 255 fits only here.
        /// </summary>
        public int? fl { get; set; }

        public decimal? aid { get; set; }

        [StringLength(30)]
        public string aza { get; set; }

        [StringLength(10)]
        public string dt { get; set; }

        [StringLength(20)]
        public string fh { get; set; }

        [StringLength(20)]
        public string kcs { get; set; }

        /// <summary>
        /// KapcsLezar is a required bool that defaults to false, as in Bizonylat.
        /// </summary>
        public bool KapcsLezar { get; set; }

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

        [StringLength(15)]
        public string fk { get; set; }

        [StringLength(200)]
        public string fkn { get; set; }

        [StringLength(10)]
        public string fk1 { get; set; }

        [StringLength(3)]
        public string dn { get; set; }

        public decimal? aer { get; set; }

        public decimal? t { get; set; }

        public decimal? k { get; set; }
    }
}
