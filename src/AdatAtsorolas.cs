/*
 * Maps the AdatAtsorolas table, pairing a Tfk and a Kfk code, each with a name of up to 250
 * characters, a nullable Ossz and a Cel flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex
{
    [Table("AdatAtsorolas")]
    public class AdatAtsorolas
    {

        /// <summary>
        /// With no Key attribute, this is the key by Entity Framework convention because its name
        /// is the class name plus Id.
        /// </summary>
        public int AdatAtsorolasId { get; set; }
      
        [StringLength(30)]
        public string tn { get; set; }

        [StringLength(15)]
        public string Tfk { get; set; }

        [StringLength(250)]
        public string Tfkn { get; set; }

        [StringLength(15)]
        public string Kfk { get; set; }

        [StringLength(250)]
        public string Kfkn { get; set; }

        public decimal? Ossz { get; set; }

        public bool Cel { get; set; }
    }
}
