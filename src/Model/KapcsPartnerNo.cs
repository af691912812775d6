/*
 * Maps each row of KapcsPartnerNo to an entity with an explicit integer key and five bounded text
 * columns.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects;
using System.Data.Common;

namespace Ixnenex.Model
{
    [Table("KapcsPartnerNo")]
    public class KapcsPartnerNo
    {
        /// <summary>
        /// The Key attribute is needed because KapcsTablaId follows neither the Id nor the
        /// KapcsPartnerNoId naming pattern.
        /// </summary>
        [Key]
        public int KapcsTablaId { get; set; }

        [StringLength(250)]
        public string SzlaNev { get; set; }

        [StringLength(20)]
        public string KPartner { get; set; }  //van partnerkod találat

        [StringLength(360)]
        public string Szlavaz { get; set; }  //számlaszám

        [StringLength(500)]
        public string Megjegyz { get; set; }  //megjegyzés

        [StringLength(30)]
        public string Kazonosito { get; set; }
        [StringLength(30)]
        public string SzlaSorsz { get; set; }
    }

}
