/*
 * Maps the Adatpark table, which has the same composite key az, fk, a as Adat2 and mostly the same
 * columns, adds fk1 and fkn1, and has no der column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex
{
    [Table("Adatpark")]
    public class Adatpark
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
        /// Orders 0 to 2 set the key order az, fk, a, and the three values together must be unique
        /// in each row.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [StringLength(30)]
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


        /// <summary>
        /// fk1 allows only 10 characters while fk allows 15, so copying a longer fk value into it
        /// fails validation on save.
        /// </summary>
        [StringLength(10)]
        public string fk1 { get; set; }


        [StringLength(15)]
        public string fkn1 { get; set; }


        [StringLength(3)]
        public string dn { get; set; }


        [StringLength(1)]
        public string tk { get; set; }

        /// <summary>
        /// The amounts are nullable, so a missing value stays null instead of becoming zero.
        /// </summary>
        public decimal? er { get; set; }

        public decimal? eer { get; set; }

        public decimal? aer { get; set; }
        [Key]
        [Column(Order = 2)]
        public int a { get; set; }
    }
}
