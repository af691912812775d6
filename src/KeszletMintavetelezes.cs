/*
 * Holds the settings of one sampling run: creation time, Lenyegesseg, MintaMeret and Seed.
 * KeszletMintavetelTetel rows point to it through KeszletMintavetelezesId.
 */
namespace Ixnenex
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("KeszletMintavetelezes")]
	public class KeszletMintavetelezes
    {
        public int Id { get; set; }
        public DateTime Letrehozva { get; set; }
        public decimal Lenyegesseg { get; set; }
        public int MintaMeret { get; set; }
        public int Seed { get; set; }
    }
}
