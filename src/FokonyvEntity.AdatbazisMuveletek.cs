/*
 * Maps the Fokonyv table. Its rows hold a Fokszam of up to 15 characters, descriptive text fields
 * of up to 250 characters, short balance-sheet codes and an optional byte Tipus.
 */
namespace Ixnenex
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("Fokonyv")]
    public class Fokonyv
    {
        [Key]
        public int FokonyvId { get; set; }

        [StringLength(15)]
        public string Fokszam { get; set; }

        [StringLength(250)]
        public string Foknev { get; set; }

        /// <summary>
        /// A nullable byte maps to a nullable tinyint column, so only null or values from 0 to 255
        /// can be stored.
        /// </summary>
        public byte? Tipus { get; set; }

        [StringLength(250)]
        public string Csoport { get; set; }

        [StringLength(250)]
        public string CsoportMasodlagos { get; set; }

        [StringLength(5)]
        public string MerlegsorO { get; set; }

        [StringLength(250)]
        public string MerlegO { get; set; }

        [StringLength(20)]
        public string MerlegKod { get; set; }

        [StringLength(250)]
        public string Athelyezes { get; set; }
    }
}
