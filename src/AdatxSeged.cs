/*
 * A plain property bag with no behavior: text fields plus three nullable decimals, none validated
 * or linked to each other here.
 */
namespace Ixnenex
{
    public class AdatxSeged
    {
        public string az { get; set; }
        public byte? pd { get; set; }
        public string dt { get; set; }
        public string pk { get; set; }
        public string bs { get; set; }
        public string EladoNev { get; set; }
        public string ikt { get; set; }
        public string dn { get; set; }

        /// <summary>
        /// These amounts are nullable, so readers must handle a missing value rather than assume
        /// zero.
        /// </summary>
        public decimal? aer { get; set; }
        public decimal? eer { get; set; }
        public decimal? der { get; set; }

        public string sz { get; set; }
        public string onl_szla { get; set; }
    }
}
