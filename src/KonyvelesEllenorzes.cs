namespace Ixnenex
{
    /// <summary>
    /// Result row of Lekerdezes_Szlavaz's booking check query; the dates come back as text.
    /// </summary>
    public class KonyvelesEllenorzes
    {
        /// <summary>
        /// SqlQuery fills these by column name. The int and bool columns must never come back NULL,
        /// because these properties cannot hold it.
        /// </summary>
        public int BeolvSzamlakId { get; set; }
        public bool KivetelJel { get; set; }
        public string VevoSzallJelzes { get; set; }
        public string EladoNev { get; set; }
        public string Szladatum { get; set; }
        public string Teljdatum { get; set; }
        public string SzamviteliTelj { get; set; }
        public string Esedekesseg { get; set; }
        public string AfaBevDatum { get; set; }
        public bool Onrev { get; set; }
        public string Szlasorszam { get; set; }
        public string IktatoSzam { get; set; }
        public decimal? Vegosszeghuf { get; set; }
        public decimal? Osszeg { get; set; }
        public string Konyvelve { get; set; }
        public bool BlokkoltAfa { get; set; }
        public string BevallasiHiba { get; set; }
        public bool? KapcsLezar { get; set; }
        public string AdokodHiba { get; set; }
        public string BizCimke { get; set; }
    }
}
