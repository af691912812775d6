/*
 * Maps each row of the AfaBevallasElokeszites table to this entity, whose columns are all text
 * except the integer key. Each StringLength sets the column's maximum length in the model, and
 * Entity Framework validation rejects a longer value when saving instead of cutting it, so a
 * four-character Sorszam fails.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex.Model
{
    [Table("AfaBevallasElokeszites")]
    public class AfaBevallasElokeszites
    {
        /// <summary>
        /// This is the explicit primary key, and as a single int key it is an identity column by
        /// convention, so the database assigns it on insert.
        /// </summary>
        [Key]
        public int AfaBevallasElokeszitesId { get; set; }
        [StringLength(3)]
        public string Sorszam { get; set; }
        [StringLength(1)]
        public string Csoport { get; set; }
        [StringLength(20)]
        public string AdoKod { get; set; }
        [StringLength(20)]
        public string KodPar { get; set; }
        [StringLength(3)]
        public string Bevsor { get; set; }
        [StringLength(350)]
        public string Megnevezes { get; set; }
        /// <summary>
        /// This is text of up to five characters, so code that calculates with it has to parse it
        /// first.
        /// </summary>
        [StringLength(5)]
        public string AdoSzazalek { get; set; }
        [StringLength(250)]
        public string AfaTv { get; set; }
        [StringLength(12)]
        public string TechnFksz { get; set; }
        [StringLength(1)]
        public string EloirtJel { get; set; }
        [StringLength(12)]
        public string EloirtFksz { get; set; }
        [StringLength(20)]
        public string AdatSzolgSor { get; set; }
        [StringLength(20)]
        public string Melleklet { get; set; }
        [StringLength(20)]
        public string Nyilatkozat { get; set; }
        [StringLength(250)]
        public string Intezkedes { get; set; }

        /// <summary>
        /// The eight columns from here on each take up to twenty characters, like AdoKod and KodPar
        /// above.
        /// </summary>
        [StringLength(20)]
        public string KodAlap { get; set; }
        [StringLength(20)]
        public string KodAdo { get; set; }
        [StringLength(20)]
        public string TajAlap { get; set; }
        [StringLength(20)]
        public string TajAdo { get; set; }
        [StringLength(20)]
        public string EazonAlap { get; set; }
        [StringLength(20)]
        public string EazonAdo { get; set; }
        [StringLength(20)]
        public string ETajAlap { get; set; }
        [StringLength(20)]
        public string ETajAdo { get; set; }
    }

}
