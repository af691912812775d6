/*
 * Entity Framework entity for table TudasAlapkonyveles. It holds a one-character field, two
 * 512-character product names and length-limited strings for tax key, tax code, a 70-character
 * account field and a 50-character number.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace Ixnenex.Model
{
    [Table("TudasAlapkonyveles")]
    public class TudasAlapkonyveles
    {
        public int TudasAlapkonyvelesId { get; set; }

        /// <summary>
        /// Only one character fits, so any value written here must be a single code letter.
        /// </summary>
        [StringLength(1)]
        public string feldolgiranya { get; set; }

        [StringLength(512)]
        public string TudTermeknev { get; set; }

        [StringLength(512)]
        public string AlterTudTermeknev { get; set; }

        [StringLength(20)]
        public string TAdokulcs { get; set; }

        [StringLength(25)]
        public string TAdokod { get; set; }

        [StringLength(70)]
        public string TFokszam { get; set; }

        [StringLength(50)]
        public string TMuszam { get; set; }

    }
}
