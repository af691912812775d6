/*
 * Maps AlapBeallitas as rows of a BeallitasId key, a Megnevezes of up to 250 characters and an
 * Ertek of up to 8000.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex
{
    [Table("AlapBeallitas")]
    public class AlapBeallitas
    {
        [Key]
        public int BeallitasId { get; set; }

        [StringLength(250)]
        public string Megnevezes { get; set; }

        [StringLength(8000)]
        public string Ertek { get; set; }
    }
}
