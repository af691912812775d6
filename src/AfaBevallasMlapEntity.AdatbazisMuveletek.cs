/*
 * Maps the AfaBevallasMlap table. Each row holds text fields for type, period, Adoszam and invoice
 * numbers, three required decimal amounts and a Megvan flag.
 */
namespace Ixnenex
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("AfaBevallasMlap")]
    public class AfaBevallasMlap
    {
        [Key]
        public int AfaBevallasMlapId { get; set; }

        [StringLength(10)]
        public string Tipus { get; set; }

        [StringLength(8)]
        public string Idoszak { get; set; }

        /// <summary>
        /// Capped at 8 characters, so a longer value fails Entity Framework validation on save.
        /// </summary>
        [StringLength(8)]
        public string Adoszam { get; set; }

        [StringLength(500)]
        public string PartNev { get; set; }

        [StringLength(100)]
        public string SzlaSzam { get; set; }

        [StringLength(50)]
        public string SzlaTip { get; set; }

        [StringLength(100)]
        public string ElSzlaSzam { get; set; }

        /// <summary>
        /// Kelt and Telj are plain 8-character strings rather than dates, so nothing checks their
        /// format on save and ordering is textual.
        /// </summary>
        [StringLength(8)]
        public string Kelt { get; set; }

        [StringLength(8)]
        public string Telj { get; set; }

        public decimal AdoAlap { get; set; }

        public decimal Ado { get; set; }

        public decimal Brutto { get; set; }

        [StringLength(10)]
        public string Elol { get; set; }

        /// <summary>
        /// A non-nullable bool maps to a NOT NULL bit column and is false on a new object.
        /// </summary>
        public bool Megvan { get; set; }

        public AfaBevallasMlap()
        {
        }
    }
}
