/*
 * Maps the Sz table, whose only column is the string key celfk, at most 15 characters.
 */
namespace Ixnenex {
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    
    [Table("Sz")]
    public class Sz {
        [Key()]
        [Column(Order=0)]
        [StringLength(15)]
        public string celfk { get; set; }
    }
}
