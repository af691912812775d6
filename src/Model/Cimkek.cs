/*
 * Maps each row of the Cimkek table to an entity with an integer key and one text column of at
 * most 50 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex.Model
{
    #region [ CLASS: ]

    [Table("Cimkek")]
    public class Cimkek
    {
        [Key]
        public int CimkekId { get; set; }
      
        [StringLength(50)]
        public string Cimkeszoveg { get; set; }      
    }
    #endregion
}
