/*
 * Part of a WPF window that keeps the NAV online-invoice login and reads stored invoices and their
 * lines. Window_Loaded copies four login values from the AlapBeallitas settings table into text
 * boxes, loads the BeolvSzamlakKimarad and TudasAlapkonyveles tables into the context, fills the
 * grid through AdatokBetoltese and refills it whenever the sort combo box changes. DigestRequest
 * and DataRequest build requests from the current text-box values, while OsaValueXmlBetoltes takes
 * the login as arguments and posts to the InvoiceData address. The methods that touch the database
 * share the one _context, which the window holds until Window_Closed disposes it.
 */
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Beolvasas_Szamlak_Jel.xaml
    /// </summary>
    public partial class Beolvasas_Szamlak_Jel : Window
    {
        public Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// One context for the window's whole life; the connection-string constructor gives it the
        /// 900-second command timeout, and entities loaded here stay tracked until Window_Closed.
        /// </summary>
        private Context _context = new Context(Felvitel_Cegek.Connstring);

        /// <summary>
        /// The two schema namespaces are the standard W3C XML Schema instance and definition URIs.
        /// </summary>
        XNamespace ns_az = OsaApiHelper.NsApi;
        XNamespace ns_xsi = "http://www.w3.org/2001/XMLSchema-instance";
        XNamespace ns_xsd = "http://www.w3.org/2001/XMLSchema";
        /// <summary>
        /// Endpoint addresses read from the application settings; InvoiceData is where
        /// OsaValueXmlBetoltes posts its line query.
        /// </summary>
        string InvoiceDigest = Properties.Settings.Default.InvoiceDigest;
        string InvoiceData = Properties.Settings.Default.InvoiceData;
        bool szamla_xml_kiiras = false;
        string jelenlegiszlaszam_hibauzenethez = "";
        /// <summary>
        /// Filled from the Prop6 setting when the window loads.
        /// </summary>
        string vall_neve = "";
        List<TetelekSor> DataGridAdat = new List<TetelekSor>();

        public Beolvasas_Szamlak_Jel()
        {
            InitializeComponent();
            AblakSeged.Cimsor(this, windowsborder, windowtitle, MinimizeButton, MaximizeButton, MaxImage, CloseButton);
            viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Beallitas turns a missing row into "", so none of these text boxes gets null.
            felhaszn.Text = Beallitas("NavFelhaszn");
            jelszotxt.Text = Beallitas("NavPassword");
            alairokulcs.Text = Beallitas("NavSignKey");
            adoszamtxt.Text = Beallitas("NavAdoszam");
            vall_neve = Beallitas("Prop6");
            // Load pulls both tables into the context's local cache before the grid is filled.
            _context.BeolvSzamlakKimarad.Load();
            _context.TudasAlapkonyveles.Load();
            AdatokBetoltese();
            // Subscribed only after the first fill, so the initial load runs once and each later
            // sort choice reloads the rows.
            RendezoComboBox.SelectionChanged += (s, a) => AdatokBetoltese();
        }

        private string Beallitas(string nev)
        {
            // Runs as one query for the first matching value; no row or a null Ertek both give "".
            return _context.AlapBeallitas.Where(x => x.Megnevezes == nev).Select(x => x.Ertek).FirstOrDefault() ?? "";
        }

        /// <summary>Saves the NAV login typed on the "NAV Kapcs." tab into the settings the windows read it from.</summary>
        private void NavKapcsMentes_Click(object sender, RoutedEventArgs e)
        {
            // Each value is trimmed before storing; the single SaveChanges commits all four
            // together, along with any other pending change in the shared context.
            _context.AlapBeallitas.Where(x => x.Megnevezes == "NavFelhaszn").FirstOrDefault().Ertek = felhaszn.Text.Trim();
            _context.AlapBeallitas.Where(x => x.Megnevezes == "NavPassword").FirstOrDefault().Ertek = jelszotxt.Text.Trim();
            _context.AlapBeallitas.Where(x => x.Megnevezes == "NavSignKey").FirstOrDefault().Ertek = alairokulcs.Text.Trim();
            _context.AlapBeallitas.Where(x => x.Megnevezes == "NavAdoszam").FirstOrDefault().Ertek = adoszamtxt.Text.Trim();
            _context.SaveChanges();
            CustomMessageBox.ShowOK("A NAV kapcsolati adatokat elmentettem.", "", "Rendben");
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The flag is cleared first; after Dispose any further use of _context throws.
            MainWindow.BeolvSzamlakJelOpen = false;
            _context.Dispose();
        }

        private string postXMLData(string cim, string xml)
        {
            return OsaApiHelper.PostXml(cim, xml);
        }

        private XmlDocument DigestRequest(string oldal, string irany, string tol, string ig)
        {
            // Uses the live, trimmed text-box values, so edits work here even before they are
            // saved.
            return OsaApiHelper.DigestRequest(felhaszn.Text.Trim(), jelszotxt.Text.Trim(), adoszamtxt.Text.Trim(), alairokulcs.Text.Trim(), oldal, irany, tol, ig);
        }

        private XmlDocument DataRequest(string szamlaszam, string irany, string szallitoAdoszam)
        {
            return OsaApiHelper.DataRequest(felhaszn.Text.Trim(), jelszotxt.Text.Trim(), adoszamtxt.Text.Trim(), alairokulcs.Text.Trim(), szamlaszam, irany, szallitoAdoszam);
        }

        /// <summary>
        /// The stored invoices, each followed by its lines; the lines carry their invoice's sort
        /// keys. Every invoice and line is loaded into the context, where the tax-code steps look.
        /// </summary>
        private List<TetelekSor> AdatokLekerese()
        {
            List<TetelekSor> sorok = new List<TetelekSor>();
            // All lines come in one query and are grouped in memory; an invoice with no lines gets
            // an empty group from the lookup, so no null check is needed.
            ILookup<int?, BeolvSzamlakTetel> tetelek = _context.BeolvSzamlakTetel.ToList().ToLookup(t => t.BeolvSzamlakId);
            foreach (BeolvSzamlak sz in _context.BeolvSzamlak.ToList())
            {
                // Formatted once and reused for the shown date and its sort key; a missing date
                // stays null.
                string datum = sz.Szladatum?.ToString("yyyy.MM.dd");
                sorok.Add(new TetelekSor
                {
                    BeolvSzamlakId = sz.BeolvSzamlakId, VevoSzallJelzes = sz.VevoSzallJelzes, BizonylatId = sz.BizonylatId, Kivetel = sz.KivetelJel,
                    Szlasorszam = sz.Szlasorszam, EredetiSzlasorszam = sz.EredetiSzlaszam, Szladatum = datum, Teljdatum = sz.Teljdatum?.ToString("yyyy.MM.dd"),
                    Esedekesseg = sz.Teljdatum, Partner = sz.EladoNev, Penznem = sz.Penznem, Fiz_hatarido = sz.Fiz_hatarido, VegOssz = sz.Vegosszeghuf,
                    Bruttoarhuf = sz.Vegosszeg, Vegosszeg = sz.Vegosszeg, PenzugyiAfa = sz.PenzugyiAfa,
                    SzlasorszamRend = sz.Szlasorszam, SzladatumRend = datum, PartnerRend = sz.EladoNev, PenznemRend = sz.Penznem
                });
                // Line rows reuse the header columns: EredetiSzlasorszam holds the quantity,
                // Szladatum the unit, Partner the product name and Penznem the tax code, and
                // SzlaJel is 1 here while header rows leave it unset.
                foreach (BeolvSzamlakTetel t in tetelek[sz.BeolvSzamlakId])
                {
                    // Copying the invoice's Rend keys onto every line lets a sort on those keys
                    // keep each line directly under its invoice.
                    sorok.Add(new TetelekSor
                    {
                        BeolvSzamlakId = sz.BeolvSzamlakId, BeolvSzamlakTetelId = t.BeolvSzamlakTetelId, SzlaJel = 1, AdoKod = t.AdoKod, Konyveles = t.Konyveles,
                        Elolegjel = t.Elolegjel?.ToString(), EredetiSzlasorszam = t.Menny, Szladatum = t.Mertekegys, Partner = t.Termeknev, Penznem = t.AdoKod,
                        NettoAr = t.Nettoarhuf, VegOssz = t.Bruttoarhuf, Bruttoarhuf = t.Bruttoar,
                        SzlasorszamRend = sz.Szlasorszam, SzladatumRend = datum, PartnerRend = sz.EladoNev, PenznemRend = sz.Penznem
                    });
                }
            }
            return sorok;
        }

        /// <summary>Keeps the digits, the point and the minus sign of an amount.</summary>
        private string CsakSzamokEsPont(string szoveg)
        {
            // For example "-12 500.00 HUF" becomes "-12500.00"; the space and letters are dropped.
            return new string(szoveg.Where(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
        }

        /// <summary>The company's own name within its VAT group.</summary>
        private string Csoport_sql_ertek_magadas()
        {
            // Raw SQL outside the entity sets; the first value is returned, or "" when there is no
            // row or it is null.
            return _context.Database.SqlQuery<string>("SELECT DataResponse FROM File_mentes  where DataQuestion ='CsoportosÁfaSajátNév'").FirstOrDefault() ?? "";
        }

        /// <summary>Lines of VAT-exempt invoices get the exemption case as their rate.</summary>
        private void tax_conformit_bejovosmentes()
        {
            // ToList completes the query before any entity is changed; only "0"-rate lines of
            // invoices with NemAfas == 1 are touched, and each takes its invoice's OsaAfa.
            foreach (BeolvSzamlakTetel t in _context.BeolvSzamlakTetel.Where(t => t.BeolvSzamlak.NemAfas == 1 && t.Adokulcs == "0").ToList())
            {
                t.Adokulcs = t.BeolvSzamlak.OsaAfa;
            }
            // Writes every changed line in one save; with no matching line nothing changes.
            _context.SaveChanges();
        }

        /// <summary>
        /// Every loaded line that has no tax code gets one from the knowledge base. The timestamp
        /// (null) and the journal type ("V") only limit the supplier P2 reverse-charge rows, and
        /// with "V" none are built.
        /// </summary>
        private void tax_conformit_bejovoosfak()
        {
            AdokodokAutomatikusKitoltese(null, "V");
        }

        /// <summary>
        /// The lines of one invoice from its own queryInvoiceData answer, after the line number
        /// szlaszjogging (all lines when it is empty).
        /// </summary>
        private IEnumerable<BeolvSzamlakTetel> OsaValueXmlBetoltes(string szamlaszam, string irany, string login, string jelszo, string adoszam, string alairoKulcs, string szlaszjogging, string szlaszjogging_zar)
        {
            // Sends the login passed in, not the text boxes, with an empty supplier tax number;
            // being an iterator, this POST runs only when the result is enumerated and again on
            // each enumeration.
            string valasz = postXMLData(InvoiceData, OsaApiHelper.DataRequest(login, jelszo, adoszam, alairoKulcs, szamlaszam, irany, "").InnerXml);
            // Matches "line" by local name, so the elements are found whatever namespace the
            // answer uses.
            foreach (XElement sor in XElement.Parse(OsaApiHelper.SzamlaXml(valasz)).Descendants().Where(x => x.Name.LocalName == "line"))
            {
                string szam = sor.Elements().FirstOrDefault(x => x.Name.LocalName == "lineNumber")?.Value;
                if (szlaszjogging != "" && int.Parse(szam) <= int.Parse(szlaszjogging)) { continue; }
                // Takes the first lineNetAmountHUF anywhere under the line.
                string netto = sor.Descendants().FirstOrDefault(x => x.Name.LocalName == "lineNetAmountHUF")?.Value;
                yield return new BeolvSzamlakTetel
                {
                    TetelSzama = szam,
                    Termeknev = sor.Elements().FirstOrDefault(x => x.Name.LocalName == "lineDescription")?.Value,
                    Adokulcs = sor.Descendants().FirstOrDefault(x => x.Name.LocalName == "vatPercentage")?.Value,
                    Nettoarhuf = netto == null ? (decimal?)null : decimal.Parse(CsakSzamokEsPont(netto), System.Globalization.CultureInfo.InvariantCulture)
                };
            }
        }
    }
}
