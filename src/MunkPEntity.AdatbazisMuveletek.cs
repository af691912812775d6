/*
 * Maps the MunkP table, whose rows hold text fields and a required Munkaban flag.
 */
namespace Ixnenex
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("MunkP")]
    public class MunkP
    {
        [Key]
        public int MunkPId { get; set; }

        /// <summary>
        /// Szint and Csoport each hold at most one character, so longer codes fail validation on
        /// save.
        /// </summary>
        [StringLength(1)]
        public string Szint { get; set; }

        [StringLength(250)]
        public string F1 { get; set; }

        public bool Munkaban { get; set; }

        [StringLength(250)]
        public string Megjegyzes { get; set; }

        [StringLength(1)]
        public string Csoport { get; set; }

        [StringLength(250)]
        public string Eljaras { get; set; }
    }
}
