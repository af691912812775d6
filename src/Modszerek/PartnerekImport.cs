/*
 * Three string properties hold one record, and none of them is parsed here.
 */
namespace Ixnenex.Modszerek
{
    public class PartnerekImport
    {
        public string Szam { get; set; }
        public string Nev { get; set; }
        public string Egyeb { get; set; }


    }
}
