/*
 * Maps each row of KapcsTablaMi to an entity keyed by KapcsTablaId, which also holds an invoice
 * id, bounded text fields and five nullable numeric amounts.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects;
using System.Data.Common;

namespace Ixnenex.Model
{
    /// <summary>
    /// Beolvasott számlák kapcsolótáblája
    /// </summary>
    [Table("KapcsTablaMi")]
    public class KapcsTablaMi
    {
        /// <summary>
        /// This key must be marked explicitly, because the name does not match the KapcsTablaMiId
        /// convention.
        /// </summary>
        [Key]
        public int KapcsTablaId { get; set; }
        /// <summary>
        /// BeolvSzamlakId is a plain non-nullable int with no navigation, so convention sets up no
        /// relationship and an unset value saves as 0.
        /// </summary>
        public int BeolvSzamlakId { get; set; }
        [StringLength(1)]
        public string VevoSzallJelzes { get; set; }
        [StringLength(30)]
        public string Szlasorszam { get; set; }
        public DateTime? Szladatum { get; set; }
        [StringLength(250)]
        public string EladoNev { get; set; }
        [StringLength(3)]
        public string Penznem { get; set; }

        /// <summary>
        /// The trailing comma inside these attribute lists is legal C# and changes nothing, so each
        /// one still maps a nullable numeric column.
        /// </summary>
        [Column(TypeName = "numeric"),]
        public decimal? Vegosszeg { get; set; }
        [Column(TypeName = "numeric"), ]
        public decimal? Vegosszegdev { get; set; }
        public int a { get; set; }

        [StringLength(30)]
        public string az { get; set; }
        [StringLength(10)]
        public string dt { get; set; }
        [StringLength(20)]
        public string pk { get; set; }
        [StringLength(360)]
        public string sz { get; set; }
        [Column(TypeName = "numeric"), ]
        public decimal? Oer { get; set; }
        [Column(TypeName = "numeric"),]
        public decimal? Eer { get; set; }
         [Column(TypeName = "numeric"),]
        public decimal? Der { get; set; }
    }
}
