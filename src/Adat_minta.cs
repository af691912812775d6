/*
 * Maps the Adat_minta table for Entity Framework. Each row holds a short code az of up to 30
 * characters and three optional decimal values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.SqlClient;

namespace Ixnenex
{
    [Table("Adat_minta")]
    public class Adat_minta
    {
        /// <summary>
        /// The database generates id on insert, so a value set before saving is not stored.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [Index(IsUnique = true)]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int id { get; set; }

        [StringLength(30)]
        public string az { get; set; }

        public decimal? aer { get; set; }

        public decimal? t { get; set; }

        public decimal? k { get; set; }
    }
}
