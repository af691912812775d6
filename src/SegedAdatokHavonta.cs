namespace Ixnenex
{
    /// <summary>
    /// One grid row of Lekerdezes_FolyamatosSzolg: a partner and its invoices by month.
    /// </summary>
    public class SegedAdatokHavonta
    {
        public string Partnerx { get; set; }
        public string Jan { get; set; }
        public string Feb { get; set; }
        public string Mar { get; set; }
        public string Apr { get; set; }
        public string Maj { get; set; }
        public string Jun { get; set; }
        public string Jul { get; set; }
        public string Aug { get; set; }
        public string Szept { get; set; }
        public string Okt { get; set; }
        public string Nov { get; set; }
        public string Dec { get; set; }
    }
}
