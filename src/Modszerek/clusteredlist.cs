/*
 * Two data classes with the same shape; SegedClusteredList keeps date and amount as decimal,
 * ClusteredList as double.
 */
namespace Ixnenex.Modszerek
{
    public class SegedClusteredList
    {
        public int Id { get; set; }
        public int SerialN { get; set; }
        public decimal Datum { get; set; }
        public decimal Osszeg { get; set; }
    }

    public class ClusteredList
    {
        public int Csoport { get; set; }
        public int Sorszam { get; set; }
        public double Datum { get; set; }
        public double Osszeg { get; set; }
    }
}
