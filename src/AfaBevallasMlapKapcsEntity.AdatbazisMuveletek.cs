/*
 * Maps the AfaBevallasKapcs table. Its rows repeat several AfaBevallasMlap columns (SzlaSzam,
 * PartNev, Tipus, Idoszak, Adoszam, Brutto, Telj) next to their own invoice fields, ids, amounts
 * and a bool Elteres.
 */
namespace Ixnenex
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("AfaBevallasKapcs")]
    public class AfaBevallasKapcs
    {
        [Key]
        public int AfaBevallasKapcsId { get; set; }

        /// <summary>
        /// BeolvSzamlakId and AfaBevallasMlapId are plain int columns with no navigation property
        /// in this class, so they link to other rows only by value.
        /// </summary>
        public int BeolvSzamlakId { get; set; }

        /// <summary>
        /// Értékesítés teljesítésének dátuma
        /// </summary>
        public DateTime? Szlateljdatum { get; set; }

        [StringLength(30)]
        public string Szlasorszam { get; set; }

        [StringLength(30)]
        public string StornoElozmeny { get; set; }

        [StringLength(30)]
        public string ElolegElozmeny { get; set; }

        public int ElolegVizjel { get; set; }

        [StringLength(250)]
        public string EladoNev { get; set; }

        /// <summary>
        /// The numeric type name replaces Entity Framework's default decimal column type for these
        /// three nullable amounts.
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? EredetiOsszeg { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? Vegosszeg { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? Vegosszeghuf { get; set; }

        /// <summary>
        /// Bevallási dokumentum számlasorai ==>Kimenő számlák
        /// </summary>
        public int AfaBevallasMlapId { get; set; }

        [StringLength(100)]
        public string SzlaSzam { get; set; }

        [StringLength(500)]
        public string PartNev { get; set; }

        [StringLength(10)]
        public string Tipus { get; set; }

        [StringLength(8)]
        public string Idoszak { get; set; }

        [StringLength(8)]
        public string Adoszam { get; set; }

        public decimal Brutto { get; set; }

        /// <summary>
        /// Unlike Szlateljdatum, which is a nullable DateTime, this value is an 8-character string,
        /// so comparing the two needs a conversion.
        /// </summary>
        [StringLength(8)]
        public string Telj { get; set; }

        public bool Elteres { get; set; }
    }
}
