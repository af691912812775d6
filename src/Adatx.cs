/*
 * Maps the Adatx table, a wider row than Adat2 and Adatpark. It holds their columns plus chk, an
 * sz text, mina and maxa, and nineteen repeated groups of f, n and e values. The key has four
 * parts, az, fk, a and fl, so rows that share az, fk and a differ only by fl. Entity Framework
 * enforces every string limit when it saves.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex
{
    [Table("Adatx")]
    public class Adatx
    {
        /// <summary>
        /// Unlike Adat2 and Adatpark, fl is a non-nullable byte here because it is part of the key.
        /// A new row gets 0 unless fl is set, and fl comes last in the key even though it is
        /// declared first.
        /// </summary>
        [Key]
        [Column(Order = 3)]
        public byte fl { get; set; }

        [StringLength(1)]
        public string chk { get; set; }

        [StringLength(200)]
        public string meg { get; set; }

        [StringLength(35)]
        public string rel { get; set; }

        [StringLength(10)]
        public string ev { get; set; }

        public byte? pd { get; set; }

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

        /// <summary>
        /// fkn is limited to 15 characters here while adat allows 200, so a name copied from adat
        /// may be too long to save.
        /// </summary>
        [StringLength(15)]
        public string fkn { get; set; }

        [StringLength(10)]
        public string fk1 { get; set; }

        [StringLength(15)]
        public string fkn1 { get; set; }

        [StringLength(3)]
        public string dn { get; set; }

        [StringLength(1)]
        public string tk { get; set; }

        /// <summary>
        /// er, eer, aer and der are nullable decimals with no precision given, so Entity
        /// Framework's default decimal precision applies.
        /// </summary>
        public decimal? er { get; set; }

        public decimal? eer { get; set; }

        public decimal? aer { get; set; }

        public decimal? der { get; set; }

        /// <summary>
        /// sz allows 360 characters, the same limit as Sz and Kontir in AdatxPrew.
        /// </summary>
        [StringLength(360)]
        public string sz { get; set; }

        /// <summary>
        /// a is key position 2, between fk and fl, so a key lookup passes az, fk, a, fl in that
        /// order.
        /// </summary>
        [Key]
        [Column(Order = 2)]
        public int a { get; set; }

        /// <summary>
        /// mina and maxa have the same nullable int types as in Ad3, whose key fk has the same
        /// 15-character limit as fk here.
        /// </summary>
        public int? mina { get; set; }

        public int? maxa { get; set; }

        /// <summary>
        /// Each group from f1, n1, e1 to f19, n19, e19 has the same shape: two strings of up to 15
        /// characters and a nullable decimal. There is no array, so code that fills them by
        /// position must name each of the nineteen properties.
        /// </summary>
        [StringLength(15)]
        public string f1 { get; set; }

        [StringLength(15)]
        public string n1 { get; set; }

        public decimal? e1 { get; set; }

        [StringLength(15)]
        public string f2 { get; set; }

        [StringLength(15)]
        public string n2 { get; set; }

        public decimal? e2 { get; set; }

        [StringLength(15)]
        public string f3 { get; set; }

        [StringLength(15)]
        public string n3 { get; set; }

        public decimal? e3 { get; set; }

        [StringLength(15)]
        public string f4 { get; set; }

        [StringLength(15)]
        public string n4 { get; set; }

        public decimal? e4 { get; set; }

        [StringLength(15)]
        public string f5 { get; set; }

        [StringLength(15)]
        public string n5 { get; set; }

        public decimal? e5 { get; set; }

        [StringLength(15)]
        public string f6 { get; set; }

        [StringLength(15)]
        public string n6 { get; set; }

        public decimal? e6 { get; set; }

        [StringLength(15)]
        public string f7 { get; set; }

        [StringLength(15)]
        public string n7 { get; set; }

        public decimal? e7 { get; set; }

        [StringLength(15)]
        public string f8 { get; set; }

        [StringLength(15)]
        public string n8 { get; set; }

        public decimal? e8 { get; set; }

        [StringLength(15)]
        public string f9 { get; set; }

        [StringLength(15)]
        public string n9 { get; set; }

        public decimal? e9 { get; set; }

        [StringLength(15)]
        public string f10 { get; set; }

        [StringLength(15)]
        public string n10 { get; set; }

        public decimal? e10 { get; set; }

        [StringLength(15)]
        public string f11 { get; set; }

        [StringLength(15)]
        public string n11 { get; set; }

        public decimal? e11 { get; set; }

        [StringLength(15)]
        public string f12 { get; set; }

        [StringLength(15)]
        public string n12 { get; set; }

        public decimal? e12 { get; set; }

        [StringLength(15)]
        public string f13 { get; set; }

        [StringLength(15)]
        public string n13 { get; set; }

        public decimal? e13 { get; set; }

        [StringLength(15)]
        public string f14 { get; set; }

        [StringLength(15)]
        public string n14 { get; set; }

        public decimal? e14 { get; set; }

        [StringLength(15)]
        public string f15 { get; set; }

        [StringLength(15)]
        public string n15 { get; set; }

        public decimal? e15 { get; set; }

        [StringLength(15)]
        public string f16 { get; set; }

        [StringLength(15)]
        public string n16 { get; set; }

        public decimal? e16 { get; set; }

        [StringLength(15)]
        public string f17 { get; set; }

        [StringLength(15)]
        public string n17 { get; set; }

        public decimal? e17 { get; set; }

        [StringLength(15)]
        public string f18 { get; set; }

        [StringLength(15)]
        public string n18 { get; set; }

        public decimal? e18 { get; set; }

        [StringLength(15)]
        public string f19 { get; set; }

        [StringLength(15)]
        public string n19 { get; set; }

        public decimal? e19 { get; set; }
    }
}
