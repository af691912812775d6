/*
 * Maps one line of the Tetel table. The line carries an account id, text, related numbers, a
 * Munkaszam id, and debit and credit amounts in base and foreign currency. It links to its parent
 * Bizonylat through BizonylatId.
 */
namespace Ixnenex {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    
    [Table("Tetel")]
    public class Tetel {
        /// <summary>
        /// TetelId has no Key attribute; the key rests on the ClassName-plus-Id naming convention.
        /// </summary>
        public int TetelId { get; set; }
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
        /// The TypeName numeric pins the SQL column type for all four amount columns. The name
        /// TarozikDev is the mapped column name as it stands.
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
        /// The Bizonylat navigation pairs with the nullable BizonylatId, so a line may exist with
        /// no parent.
        /// </summary>
        public virtual Bizonylat Bizonylat { get; set; }
    }
    
}
