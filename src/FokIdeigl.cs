/*
 * Maps the FokIdeigl table with the same columns, lengths and key as Fok. The two are separate
 * types, and neither class converts a row of one into the other.
 */
namespace Ixnenex {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    
    [Table("FokIdeigl")]
    public class FokIdeigl {
        public Nullable<decimal> db { get; set; }
        public Nullable<bool> fszla { get; set; }
        [StringLength(1)]
        public string valtozott { get; set; }
        [StringLength(20)]
        public string tem { get; set; }
        /// <summary>
        /// As in Fok, fk is the only key column and holds at most 15 characters, so two rows with
        /// the same fk cannot both be stored.
        /// </summary>
        [Key()]
        [Column(Order=0)]
        [StringLength(15)]
        public string fk { get; set; }
        [StringLength(200)]
        public string fkn { get; set; }
        [StringLength(15)]
        public string fk1 { get; set; }
        [StringLength(15)]
        public string fkn1 { get; set; }
        public Nullable<decimal> t { get; set; }
        public Nullable<decimal> k { get; set; }
        public Nullable<decimal> e { get; set; }
        public Nullable<decimal> nit { get; set; }
    }
}
