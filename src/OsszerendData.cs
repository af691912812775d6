/*
 * Two property-only data classes with no logic. Jelentes_Seged holds paired values, each
 * unsuffixed property alongside a "1"-suffixed one, plus To and Ar.
 */
namespace Ixnenex
{
    public class JelentesAlap
    {
        public string MerlegKod { get; set; }
        public string MerlegO { get; set; }
        public string Csoport { get; set; }
        public string Athelyezes { get; set; }
        public string Chk { get; set; }
        public int tsz { get; set; }
        public string az { get; set; }
        public string fk { get; set; }
        public string dt { get; set; }
        public string pk { get; set; }
        public string bs { get; set; }
        public string tk { get; set; }
        public string sz { get; set; }
        public decimal Eer { get; set; }
    }

    /// <summary>
    /// Pairs fk, tk, tsz and Eer with fk1, tk1, tsz1 and Eer1 of the same types, so two rows can be
    /// held together.
    /// </summary>
    public class Jelentes_Seged
    {
        public string MerlegKod { get; set; }
        public string MerlegO { get; set; }
        public string fk { get; set; }
        public string fk1 { get; set; }
        public string tk { get; set; }
        public string tk1 { get; set; }
        public int tsz { get; set; }
        public int tsz1 { get; set; }
        public decimal Eer { get; set; }
        public decimal Eer1 { get; set; }
        public decimal To { get; set; }
        /// <summary>
        /// Ar is a double while the amounts are decimal, so arithmetic between them needs an
        /// explicit conversion.
        /// </summary>
        public double Ar { get; set; }
    }
}
