namespace Ixnenex
{
    /// <summary>
    /// A pair of partner names (NevMi): nev1 the compared form, nev2 the stored name.
    /// </summary>
    public class Partnevek
    {
        public string nev1 { get; set; }
        public string nev2 { get; set; }
    }
}
