/*
 * SegedBank has no Table, Key or StringLength attributes, unlike the classes around it, so it sets
 * no length or key rules. It holds one bank line with its partner and text data, and nullable
 * Tartozik and Kovetel amounts.
 */
namespace Ixnenex {
    using System;

    public class SegedBank
    {
        public string BankszlaSzam { get; set; }
        public Nullable<int> BankId { get; set; }
        public Nullable<System.DateTime> Datum { get; set; }
        public string Tipus { get; set; }
        public string PSzamla { get; set; }
        public string PNeve { get; set; }
        public string Kozlemeny { get; set; }
        public string DevizaNem { get; set; }
        public Nullable<decimal> Tartozik { get; set; }
        public Nullable<decimal> Kovetel { get; set; }
        public string BankCimke { get; set; }
        public string kontir { get; set; }
        public string KapcsPartner { get; set; }
    }
}
