/*
 * Maps each row of the Bank table to an entity made of bounded text fields, an optional date, two
 * optional numeric amounts and an optional integer BizonylatId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Ixnenex.Model
{
    [Table("Bank")]
    public class Bank
    {
        /// <summary>
        /// A Bank built in code starts with BizonylatId 0 instead of null, so it saves 0 unless
        /// changed. Entity Framework sets the stored value, NULL included, after it runs the
        /// constructor when loading a row.
        /// </summary>
        public Bank()
        {
            this.BizonylatId = 0;
        }
        /// <summary>
        /// This is the primary key by the ClassName-plus-Id naming convention, so it needs no Key
        /// attribute.
        /// </summary>
        public int BankId { get; set; }
        [StringLength(12)]
        public string BankszlaSzam { get; set; }
        [StringLength(20)]
        public string BankNeve { get; set; }
        [StringLength(100)]
        public string Azonosito { get; set; }
        public DateTime? Datum { get; set; }
        [StringLength(250)]
        public string Tipus { get; set; }
        [StringLength(10)]
        public string ElolegTipusa { get; set; }
        [StringLength(38)]
        public string PSzamla { get; set; }
        [StringLength(200)]
        public string PNeve { get; set; }
        [StringLength(250)]
        public string Kozlemeny { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? Tartozik { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? Kovetel { get; set; }
        [StringLength(3)]
        public string DevizaNem { get; set; }
        [StringLength(10)]
        public string BankCimke { get; set; }
        [StringLength(2)]
        public string Irany { get; set; }
        [StringLength(70)]
        public string BTudFokszam { get; set; }
        public int? BizonylatId { get; set; }        
        [StringLength(250)]
        public string KapcsPartner { get; set; }
    }


}
