/*
 * Four string properties hold one record; Osszeg stays text, not a number.
 */
namespace Ixnenex.Modszerek
{
    public class NyitoImport
    {
        public string Fkszam {  get; set; }
        public string Nev { get; set; }
        public string Tipus { get; set; }
        public string Osszeg {  get; set; }

    }
}
