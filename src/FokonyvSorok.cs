namespace Ixnenex
{
    /// <summary>
    /// One row of the trial balance that Lekerdezes_Fokonyv builds; the grid generates its columns
    /// in this order.
    /// </summary>
    public class FokonyvSorok
    {
        public string Fokszam { get; set; }
        public string SzlaNeve { get; set; }
        public decimal? TNyit { get; set; }
        public decimal? KNyit { get; set; }
        public decimal? TForg { get; set; }
        public decimal? KForg { get; set; }
        public decimal? TEgyenleg { get; set; }
        public decimal? KEgyenleg { get; set; }
        public decimal? Egyenleg { get; set; }
        public string SzlaSzam { get; set; }
        public string FokszamSor { get; set; }
        public byte? Tipus { get; set; }
    }
}
