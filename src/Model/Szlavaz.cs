/*
 * Entity Framework entity for table Szlavaz. It has an identifier, four length-limited strings,
 * three nullable ints, and then eleven numbered groups, 0 through 10. Each group holds two
 * 15-character strings, F and N, and one nullable numeric amount, E.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace Ixnenex.Model
{
    [Table("Szlavaz")]
    public class Szlavaz
    {
        /// <summary>
        /// Entity Framework treats this as the primary key by its ClassName-plus-Id naming
        /// convention.
        /// </summary>
        public int SzlavazId { get; set; }

        [StringLength(30)]
        public string Az { get; set; }

        [StringLength(15)]
        public string Fk { get; set; }

        [StringLength(360)]
        public string Lordebex { get; set; }

        [StringLength(35)]
        public string Part { get; set; }

        /// <summary>
        /// The lowercase name is used as it stands for the column name.
        /// </summary>
        public int? sor { get; set; }

        public int? Mina { get; set; }

        public int? Maxa { get; set; }

        [StringLength(15)]
        public string F0 { get; set; }

        [StringLength(15)]
        public string N0 { get; set; }

        /// <summary>
        /// TypeName stores each E amount as the SQL numeric type rather than the default decimal
        /// mapping.
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? E0 { get; set; }

        [StringLength(15)]
        public string F1 { get; set; }

        [StringLength(15)]
        public string N1 { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? E1 { get; set; }

        [StringLength(15)]
        public string F2 { get; set; }

        [StringLength(15)]
        public string N2 { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? E2 { get; set; }

        [StringLength(15)]
        public string F3 { get; set; }

        [StringLength(15)]
        public string N3 { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? E3 { get; set; }

        [StringLength(15)]
        public string F4 { get; set; }

        [StringLength(15)]
        public string N4 { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? E4 { get; set; }

        [StringLength(15)]
        public string F5 { get; set; }

        [StringLength(15)]
        public string N5 { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? E5 { get; set; }

        [StringLength(15)]
        public string F6 { get; set; }

        [StringLength(15)]
        public string N6 { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? E6 { get; set; }

        [StringLength(15)]
        public string F7 { get; set; }

        [StringLength(15)]
        public string N7 { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? E7 { get; set; }

        [StringLength(15)]
        public string F8 { get; set; }

        [StringLength(15)]
        public string N8 { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? E8 { get; set; }

        [StringLength(15)]
        public string F9 { get; set; }

        [StringLength(15)]
        public string N9 { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? E9 { get; set; }

        /// <summary>
        /// Each group is a set of separate columns and there is no collection. Code that walks
        /// every group must name each property from 0 to 10 or use reflection.
        /// </summary>
        [StringLength(15)]
        public string F10 { get; set; }

        [StringLength(15)]
        public string N10 { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? E10 { get; set; }
    }
}
