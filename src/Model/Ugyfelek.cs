/*
 * Maps each row of Ugyfelek to an entity with an explicit integer key, two bounded text columns
 * and a non-nullable Valaszt flag that is false for new objects.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex.Model
{
    #region [ CLASS: ]

    [Table("Ugyfelek")]
    public class Ugyfelek
    {     
        [Key]
        public int UgyfelekId { get; set; }
        [StringLength(3)]
        public string id { get; set; }
        [StringLength(150)]
        public string ugyfel { get; set; }

        public bool Valaszt { get; set; }      
    }
    #endregion

}
