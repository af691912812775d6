/*
 * Maps the TetelMusz table with the same columns as Tetel: account id, text, related numbers,
 * Munkaszam id and the four amounts. Only the key name differs. Nothing here converts between the
 * two types.
 */
namespace Ixnenex {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    
    [Table("TetelMusz")]
    public class TetelMusz {
        /// <summary>
        /// TetelMuszId is found as key by the ClassName-plus-Id convention, as it has no Key
        /// attribute.
        /// </summary>
        public int TetelMuszId { get; set; }
        public byte Valasztott { get; set; }
        public Nullable<int> FokszamId { get; set; }
        [StringLength(512)]
        public string Tetelmegnev { get; set; }
        [StringLength(20)]
        public string Kapcsolat { get; set; }
        [StringLength(30)]
        public string BizSzlasz { get; set; }
        [StringLength(30)]
        public string RendszSzlasz { get; set; }
        public Nullable<int> MunkaszamId { get; set; }
        /// <summary>
        /// Each amount uses the numeric SQL type. TarozikDev keeps the same column name as in
        /// Tetel.
        /// </summary>
        [Column(TypeName="numeric")]
        public Nullable<decimal> Tartozik { get; set; }
        [Column(TypeName="numeric")]
        public Nullable<decimal> Kovetel { get; set; }
        [Column(TypeName="numeric")]
        public Nullable<decimal> TarozikDev { get; set; }
        [Column(TypeName="numeric")]
        public Nullable<decimal> KovetelDev { get; set; }
        public Nullable<int> BizonylatId { get; set; }
        /// <summary>
        /// The Bizonylat navigation uses the nullable BizonylatId, so a line need not belong to a
        /// Bizonylat.
        /// </summary>
        public virtual Bizonylat Bizonylat { get; set; }
    }
    
}
