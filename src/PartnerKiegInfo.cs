/*
 * Maps the PartnerKiegInfo table. It holds its own key, an optional partner id, and short text
 * fields whose StringLength attributes cap their lengths.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex
{
    /// <summary>
    /// A Partner tábla kiegészítése a NAV AFA bevallására vonatkozó adatokkal.
    /// </summary>
    [Table("PartnerKiegInfo")]
    public class PartnerKiegInfo
    {
        

        [Key]
        public int PartnerKiegInfoId { get; set; }
        /// <summary>
        /// Nullable, so a row can exist without a partner. No navigation property or foreign-key
        /// attribute links it to Partner here.
        /// </summary>
        public int? PartnerId { get; set; }
        [StringLength(10)]
        public string SzAdoazon_jel { get; set; }
        [StringLength(1)]
        public string Szneme { get; set; }
        [StringLength(2)]
        public string Szallampolg { get; set; }
        [StringLength(9)]
        public string SzFelir { get; set; }
        /// <summary>
        /// This field allows 10 characters, while SzCsneve and SzUneve below allow 50.
        /// </summary>
        [StringLength(10)]
        public string SzCsneveelotag { get; set; }
        [StringLength(50)]
        public string SzCsneve { get; set; }
        [StringLength(50)]
        public string SzUneve { get; set; }
        [StringLength(10)]
        public string SzECsneveelotag { get; set; }
        [StringLength(50)]
        public string SzECsneve { get; set; }
        [StringLength(50)]
        public string SzEUneve { get; set; }
        [StringLength(50)]
        public string SzSCsneve { get; set; }
        [StringLength(50)]
        public string SzSUneve { get; set; }
        [StringLength(50)]
        public string SzACsneve { get; set; }
        [StringLength(50)]
        public string SzAUneve { get; set; }
        [StringLength(50)]
        public string SzShely { get; set; }
        [StringLength(8)]
        public string SzSido { get; set; }
        [StringLength(9)]
        public string SzTbaz { get; set; }
    }
}
