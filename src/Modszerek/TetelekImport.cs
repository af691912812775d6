/*
 * Carries one record as eleven string properties; the Datum and Osszeg fields stay raw text too,
 * so any parsing or culture handling must happen outside this class.
 */
namespace Ixnenex.Modszerek
{
    public class TetelekImport
    {

        public string Tranzakcioszam {  get; set; }
        public string BizonylatDatum {  get; set; }
        public string AfaTeljesitesDatum { get; set; }
        public string ForrasSzama {  get; set; }
        public string KulsoBizonylatSzama { get; set; }
        public string Bizonylatszam { get; set; }
        public string Megnevezes { get; set; }
        public string FokonyviSzamlaszam { get; set; }
        public string FokonyviSzamlanev { get; set; }
        public string TartozikOsszeg { get; set; }
        public string KovetelOsszeg { get; set; }

    }
}
