/*
 * Plain data holder: an integer id, two name strings and a flag string.
 */
namespace Ixnenex
{
    public class TorlesSeged
    {
        public int KapcsPartnerId { get; set; }
        public string nev1 { get; set; }
        public string nev2 { get; set; }
        public string flag { get; set; }
    }
}
