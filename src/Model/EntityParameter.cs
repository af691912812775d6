/*
 * Maps three tables, ParDoku, ParWord and ParExcel, each a keyed row of bounded text columns.
 * ParWord and ParExcel share the Dokument, Msorok, Foksorok, Adatsorok and Kifejezes columns with
 * equal limits, and ParExcel adds Tabla and Tartomany.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex.Model
{
    [Table("ParDoku")]
    public class ParDoku
    {
        [Key]
        public int ParDokuId { get; set; }
        [StringLength (50)]
        public string Csoport { get; set; }
        [StringLength(100)]
        public string Parameter { get; set; }
        /// <summary>
        /// Ertek allows up to 4000 characters, the largest fixed nvarchar length SQL Server accepts
        /// before nvarchar(max).
        /// </summary>
        [StringLength(4000)]
        public string Ertek { get; set; }
    }

    [Table("ParWord")]
    public class ParWord
    {
        [Key]
        public int ParWordId { get; set; }
        [StringLength(10)]
        public string Dokument { get; set; }
        [StringLength(250)]
        public string Keres { get; set; }
        [StringLength(250)]
        public string Msorok { get; set; }
        [StringLength(250)]
        public string Foksorok { get; set; }
        [StringLength(250)]
        public string Adatsorok { get; set; }
        [StringLength(250)]
        public string Kifejezes { get; set; }
    }

    [Table("ParExcel")]
    public class ParExcel
    {
        /// <summary>
        /// The Key attribute is required here, because ExcelParId matches neither Id nor ParExcelId
        /// and the naming convention would find no key.
        /// </summary>
        [Key]
        public int ExcelParId { get; set; }
        [StringLength(10)]
        public string Dokument { get; set; }
        [StringLength(50)]
        public string Tabla { get; set; }
        [StringLength(50)]
        public string Tartomany { get; set; }
        [StringLength(250)]
        public string Msorok { get; set; }
        [StringLength(250)]
        public string Foksorok { get; set; }
        [StringLength(250)]
        public string Adatsorok { get; set; }
        [StringLength(250)]
        public string Kifejezes { get; set; }

    }
}
