/*
 * Maps the Ad3 table, keyed on fk alone, with nullable integer bounds mina and maxa and two
 * nullable doubles.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex
{
    [Table("Ad3")]
    public class Ad3
    {
        [Key]
        [StringLength(15)]
        [Column(Order = 0)]
        public string fk { get; set; }

        public int? mina { get; set; }

        public int? maxa { get; set; }
        public double? xszektor { get; set; }

        public double? tablak { get; set; }
    }
}
