/*
 * Maps one account row of the FokonyviSzamlak table, keyed by the integer FokonyviSzamlakId.
 * Foksoresnev builds a display text from the number and the name. Alapszamlakeret fills a fresh
 * list from the embedded XML resource.
 */
namespace Ixnenex {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using System.Xml.Linq;
    
    
    [Table("FokonyviSzamlak")]
    public class FokonyviSzamlak {
        [Key()]
        public int FokonyviSzamlakId { get; set; }
        [StringLength(12)]
        public string Fokszam { get; set; }
        [StringLength(12)]
        public string MFokszam { get; set; }
        [StringLength(250)]
        public string Foknev { get; set; }
        /// <summary>
        /// Foksoresnev is computed on every read and has no setter. Fokszam "311" and Foknev "X"
        /// give "311 - X"; a null Fokszam gives " - X", because string concatenation treats null as
        /// empty.
        /// </summary>
        public string Foksoresnev
        {
            get { return Fokszam + " - " + Foknev; }
        }
        public Nullable<byte> Tipus { get; set; }
        [StringLength(250)]
        public string Csoport { get; set; }
        [StringLength(5)]
        public string MerlegsorO { get; set; }
        [StringLength(250)]
        public string MerlegO { get; set; }
        [StringLength(20)]
        public string MerlegKod { get; set; }
        [StringLength(250)]
        public string Athelyezes { get; set; }
        public Nullable<bool> Torolt { get; set; }
        public Nullable<System.DateTime> CreateDate { get; set; }
        public Nullable<System.DateTime> EndDate { get; set; }

        /// <summary>
        /// The program's default chart of accounts, built into the program (Alapszamlakeret.xml),
        /// in the form felvitel_szamlakeret's Export_Click writes: FokonyviSzamlaSorok/sor with
        /// Fokszam, Foknev, Tipus, Csoport, MerlegsorO, MerlegO, MerlegKod and Athelyezes. An empty
        /// element gives null, as it was written from one.
        /// </summary>
        public static List<FokonyviSzamlak> Alapszamlakeret()
        {
            // The resource name must match the embedded file's manifest name exactly.
            // XDocument.Load reads the whole stream before the using block disposes it.
            using (var stream = typeof(FokonyviSzamlak).Assembly.GetManifestResourceStream("Ixnenex.Alapszamlakeret.xml"))
            {
                // Casting a missing XElement to string yields null, so a missing element and an
                // empty one both come out as null.
                Func<XElement, string, string> ertek = (sor, nev) => string.IsNullOrEmpty((string)sor.Element(nev)) ? null : (string)sor.Element(nev);
                // ToList builds a new list on each call. FokonyviSzamlakId, MFokszam, Torolt,
                // CreateDate and EndDate keep their defaults. For Tipus, byte.Parse throws on text
                // that is not a number or on a value above 255, such as "300".
                return XDocument.Load(stream).Root.Elements("sor").Select(sor => new FokonyviSzamlak
                {
                    Fokszam = ertek(sor, "Fokszam"),
                    Foknev = ertek(sor, "Foknev"),
                    Tipus = ertek(sor, "Tipus") == null ? (byte?)null : byte.Parse(ertek(sor, "Tipus")),
                    Csoport = ertek(sor, "Csoport"),
                    MerlegsorO = ertek(sor, "MerlegsorO"),
                    MerlegO = ertek(sor, "MerlegO"),
                    MerlegKod = ertek(sor, "MerlegKod"),
                    Athelyezes = ertek(sor, "Athelyezes")
                }).ToList();
            }
        }
    }
}
