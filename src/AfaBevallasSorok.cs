/*
 * Maps the AfaBevallasSorok table, keyed by AfaBevallasSorokId, where every other column is a
 * string with a length limit. Any numeric-looking value is stored as text and must be parsed
 * before it is used in arithmetic.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex
{
    [Table("AfaBevallasSorok")]
    public class AfaBevallasSorok
    {
        [Key] 
        public int AfaBevallasSorokId { get; set; }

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
        /// AdoSzazalek is a string of at most 5 characters rather than a number, and a longer value
        /// fails validation on save.
        /// </summary>
        [StringLength(5)] 
        public string AdoSzazalek { get; set; }

        [StringLength(250)] 
        public string AfaTv { get; set; }

        /// <summary>
        /// TechnFksz and EloirtFksz allow 12 characters each, and EloirtJel allows one.
        /// </summary>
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
        /// KodAlap/KodAdo, TajAlap/TajAdo, EazonAlap/EazonAdo and ETajAlap/ETajAdo form Alap/Ado
        /// pairs, each limited to 20 characters.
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
