/*
 * Maps each row of FokonyvElokeszites to an entity made of bounded text columns, an optional byte
 * and an optional creation date under an explicit integer key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex.Model
{
    [Table("FokonyvElokeszites")]
    public class FokonyvElokeszites
    {
        [Key]
        public int FokonyvElokeszitesId { get; set; }
        [StringLength(12)]
        public string EFokszam { get; set; }
        [StringLength(12)]
        public string EMFokszam { get; set; }
        [StringLength(250)]
        public string EFoknev { get; set; }
        /// <summary>
        /// ETipus is a nullable byte stored as tinyint, so it holds NULL or a value from 0 to 255.
        /// </summary>
        public byte? ETipus { get; set; }
        [StringLength(250)]
        public string ECsoport { get; set; }
        [StringLength(5)]
        public string EMerlegsorO { get; set; }
        [StringLength(250)]
        public string EMerlegO { get; set; }
        [StringLength(20)]
        public string EMerlegTip { get; set; }
        [StringLength(20)]
        public string EMerlegKod { get; set; }
        [StringLength(250)]
        public string EAthelyezes { get; set; }
        public DateTime? ECreateDate { get; set; }

    }

}
