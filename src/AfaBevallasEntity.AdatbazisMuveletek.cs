/*
 * Maps the AfaBevallas table, whose rows are short text fields with length limits; PartNev and
 * Value are the widest at 500 characters.
 */
namespace Ixnenex
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("AfaBevallas")]
    public class AfaBevallas
    {
        [Key]
        public int AfaBevallasId { get; set; }

        [StringLength(10)]
        public string BevAzon { get; set; }

        [StringLength(8)]
        public string Idoszak { get; set; }

        [StringLength(500)]
        public string PartNev { get; set; }

        [StringLength(20)]
        public string Eazon { get; set; }

        [StringLength(500)]
        public string Value { get; set; }

        /// <summary>
        /// Entity Framework needs a parameterless constructor to build rows; this one adds nothing
        /// to the default.
        /// </summary>
        public AfaBevallas()
        {
        }
    }
}
