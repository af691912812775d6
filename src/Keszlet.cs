/*
 * Maps the Keszlet table under an integer Id key. Db and Ertek are non-nullable decimals, so they
 * read 0 on a new object.
 */
namespace Ixnenex {
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    
    [Table("Keszlet")]
    public class Keszlet {
        [Key()]
        public int Id { get; set; }
        public string Cikksz { get; set; }
        public string Nev { get; set; }
        public decimal Db { get; set; }
        public decimal Ertek { get; set; }
        public string Raktar { get; set; }
    }
}
