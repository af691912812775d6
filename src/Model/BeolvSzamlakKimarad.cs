using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Policy;

namespace Ixnenex.Model
{
    [Table("BeolvSzamlakKimarad")]
    public class BeolvSzamlakKimarad
    {
       
        [Key]
        public int BeolvSzamlakKimaradId { get; set; }
        [StringLength(100)]
        public string KimSzlaSzama { get; set; }
        /// <summary>
        /// Defaults to the first four characters of the current date printed in the current
        /// culture's format, so the result follows that format.
        /// </summary>
        [StringLength(4)]
        public string Evszam { get; set; } = System.DateTime.Now.ToString().Substring(0, 4);
    }

}
