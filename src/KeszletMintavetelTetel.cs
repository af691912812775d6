/*
 * Maps one item of a stock sample. It links a Keszlet row and a KeszletMintavetelezes run by their
 * ids and records how the item was picked.
 */
namespace Ixnenex
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("KeszletMintavetelTetel")]
	public class KeszletMintavetelTetel
	{
        public int Id { get; set; }

        public int KeszletMintavetelezesId { get; set; }

        public virtual KeszletMintavetelezes KeszletMintavetelezes { get; set; }
        
        public int KeszletId { get; set; }

        public virtual Keszlet Keszlet { get; set; }

        public MintavetelTipus Tipus { get; set; }
    }

    /// <summary>
    /// Without explicit values, LenyegessegMiatt is 0 and RandomMinta is 1. Reordering the members
    /// changes the meaning of stored numbers.
    /// </summary>
    public enum MintavetelTipus
    {
        LenyegessegMiatt,
        RandomMinta
    }
}
