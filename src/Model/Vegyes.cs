/*
 * Entity Framework entity for table Vegyes, with a date, text fields, two nullable ids and two
 * nullable numeric amounts.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace Ixnenex.Model
{
    [Table("Vegyes")]
    public class Vegyes
    {
        public int VegyesId { get; set; }

        public DateTime? Kelt { get; set; }

        [StringLength(200)]
        public string Kapcsolat { get; set; }

        [StringLength(30)]
        public string BizSzlasz { get; set; }

        [StringLength(512)]
        public string Tetelmegnev { get; set; }

        /// <summary>
        /// With no navigation properties, Entity Framework treats these ids as plain columns, not
        /// as relationships.
        /// </summary>
        public int? TszamlaId { get; set; }
        public int? KszamlaId { get; set; }
        /// <summary>
        /// Both amounts are stored as the SQL numeric type and stay null when unset.
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? Osszeg { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? DevOsszeg { get; set; }
    }
}
