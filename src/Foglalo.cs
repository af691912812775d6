/*
 * Two property-only data holders with no behavior: a row of account, balance-sheet and grouping
 * strings with an optional amount, and a year/type string pair.
 */
namespace Ixnenex
{
    public class AtkonyvSeged
    {
        public string Tfk { get; set; }
        public string Kfk { get; set; }
        public string TFkn { get; set; }
        public string Foknev { get; set; }
        public string MerlegO { get; set; }
        public string MerlegsorO { get; set; }
        public string Csoport { get; set; }
        public string Athelyezes { get; set; }
        /// <summary>
        /// Nullable, so a row may carry no amount at all.
        /// </summary>
        public decimal? Ossz { get; set; }
    }

    public class EvekSeged
    {
        public string MEvszam { get; set; }
        public string MTipus { get; set; }
    }
}
