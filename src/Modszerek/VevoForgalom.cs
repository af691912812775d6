/*
 * Plain data record pairing a text value with a decimal total.
 */
namespace Ixnenex.Modszerek
{
    public class VevoForgalom
    {
        public string Vevok { get; set; }
        public decimal Osszesen { get; set; }
    }
}
