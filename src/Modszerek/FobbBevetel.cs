/*
 * Plain data record: two text fields, a decimal total and a whole-number total.
 */
namespace Ixnenex.Modszerek
{
    public class FobbBevetel
    {
        public string Terméknév { get; set; }
        public string Mértékegység { get; set; }
        public decimal ÖsszesMennyiség { get; set; }
        public int ÖsszesÁrbevétel { get; set; }
    }
}
