/*
 * Maps the Munkaszam table under the integer key MunkaszamId. MuSzam is capped at 50 characters
 * and MuszMegnevezes at 250. Torolt, MCreateDate and MEndDate are nullable, so a row may leave
 * them unset.
 */
namespace Ixnenex {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    
    [Table("Munkaszam")]
    public class Munkaszam {
        [Key()]
        public int MunkaszamId { get; set; }
        [StringLength(50)]
        public string MuSzam { get; set; }
        [StringLength(250)]
        public string MuszMegnevezes { get; set; }
        public Nullable<bool> Torolt { get; set; }
        public Nullable<System.DateTime> MCreateDate { get; set; }
        public Nullable<System.DateTime> MEndDate { get; set; }
    }
}
