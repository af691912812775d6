/*
 * Maps the AdoTetel table as a flat row of text fields and two required decimal amounts, with both
 * date fields kept as strings of at most 12 characters.
 */
namespace Ixnenex
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("AdoTetel")]
    public class AdoTetel
    {
        /// <summary>
        /// Has no [Key] attribute, but Entity Framework makes it the key by the ClassNameId naming
        /// convention, and as an int key it is database-generated by default.
        /// </summary>
        public int AdoTetelId { get; set; }

        [StringLength(100)]
        public string Megnevezes { get; set; }

        [StringLength(50)]
        public string Szamlaszam { get; set; }

        [StringLength(12)]
        public string KotelezettsegDatum { get; set; }   //Sima string a szűrés miatt

        [StringLength(70)]
        public string KotelezettsegMegnevezes { get; set; }

        /// <summary>
        /// Non-nullable decimals map to NOT NULL columns, so an unset amount is saved as 0.
        /// </summary>
        public decimal KotelezettsegEloiras { get; set; }

        [StringLength(12)]
        public string PenzforgalomTeljesites { get; set; }   //Sima string a szűrés miatt

        [StringLength(70)]
        public string PenzforgalomTetelTipus { get; set; }   //Konyvelő mezőinek megnevezései 

        [StringLength(30)]
        public string PenzforgalomElszamolasiSzamlajelzo { get; set; }

        public decimal PenzforgalomBefizetes { get; set; }
    }
}
