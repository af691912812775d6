namespace Ixnenex
{
    /// <summary>
    /// An online invoice line that holds a keyword of the booking knowledge base (Lekerdezes_Szlavaz).
    /// </summary>
    public class KulcsszoVizsgalat
    {
        public string VSzJelzes { get; set; }
        public int? BeolvSzamlakId { get; set; }
        public string Kulcsszo { get; set; }
        public string Adokulcs { get; set; }
        public string AdoKod { get; set; }
        public string TudFokszam { get; set; }
        public string Termeknev { get; set; }
        public string Partner { get; set; }
    }
}
