/*
 * Entity Framework entity for table MentettMerleg. Each row carries a one-character type, a
 * four-character year string, row number, name and code, and four nullable decimal amounts.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace Ixnenex.Model
{
    [Table("MentettMerleg")]
    public class MentettMerleg 
    {
        [Key]
        public int MentettMerlegId { get; set; }

        /// <summary>
        /// MTipus and MEvszam share the composite index IX_MTipus_MEvszam, in that column order, so
        /// filters on type alone or on type plus year can use it.
        /// </summary>
        [StringLength(1)]
        [Index("IX_MTipus_MEvszam", 1)]
        public string MTipus { get; set; }

        [StringLength(4)]
        [Index("IX_MTipus_MEvszam", 2)]
        public string MEvszam { get; set; }

        public int? MMerlegsor { get; set; }

        [StringLength(250)]
        public string MMerlegSorNev { get; set; }

        [StringLength(20)]
        public string MMerlegkod { get; set; }

        public decimal? MTartozik { get; set; }

        public decimal? MKovetel { get; set; }

        public decimal? MEgyenlegE { get; set; }

        public decimal? MEgyenlegHUF { get; set; }
    }
}
