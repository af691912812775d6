using Ixnenex.Model;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Ixnenex
{
    /// <summary>
    /// The outbound download's checks on the invoice XML and the stored invoices.
    /// </summary>
    public static class KimenoSzamlaEllenorzes
    {
        /// <summary>
        /// The first of the 5-character codes in kodok (e.g. "A13.1A13.2") that the invoice XML
        /// holds, or null.
        /// </summary>
        public static string EnseVizsgalat(Context context, XElement szamla, string kodok)
        {
            string szoveg = szamla.ToString();
            for (int i = 0; i + 5 <= kodok.Length; i += 5)
            {
                if (szoveg.Contains(kodok.Substring(i, 5))) { return kodok.Substring(i, 5); }
            }
            return null;
        }

        /// <summary>
        /// Days from the delivery date to the issue date of the invoice XML, or "" when they are
        /// the same day or either is missing.
        /// </summary>
        public static string KoadErtekLekeres(Context context, string szamlaXml, DateTime lekerdezes)
        {
            XElement szamla = XElement.Parse(szamlaXml);
            string kelt = szamla.Descendants().FirstOrDefault(x => x.Name.LocalName == "invoiceIssueDate")?.Value;
            string telj = szamla.Descendants().FirstOrDefault(x => x.Name.LocalName == "invoiceDeliveryDate")?.Value;
            if (kelt == null || telj == null) { return ""; }
            int nap = (DateTime.Parse(kelt) - DateTime.Parse(telj)).Days;
            return nap == 0 ? "" : nap.ToString();
        }

        /// <summary>The invoice's VAT rate is taken from its lines.</summary>
        public static void AfakulcsFrissit(Context context, BeolvSzamlak szamla)
        {
            szamla.Afakulcs = context.BeolvSzamlakTetel.Where(t => t.BeolvSzamlakId == szamla.BeolvSzamlakId).Max(t => t.Adokulcs);
            context.SaveChanges();
        }

        /// <summary>
        /// When an invoice number is stored more than once, only the newest row stays, with its
        /// lines.
        /// </summary>
        public static void vess_Szamlasor_haTobb(Context context, string szlasorszam)
        {
            var regiek = context.BeolvSzamlak.Where(x => x.Szlasorszam == szlasorszam).OrderByDescending(x => x.BeolvSzamlakId).ToList().Skip(1).ToList();
            foreach (BeolvSzamlak regi in regiek)
            {
                context.BeolvSzamlakTetel.RemoveRange(context.BeolvSzamlakTetel.Where(t => t.BeolvSzamlakId == regi.BeolvSzamlakId));
                context.BeolvSzamlak.Remove(regi);
            }
            context.SaveChanges();
        }
    }

    public static class BejovoSzamlakDiv
    {
        /// <summary>The XML text from the given element on, on one line, as it is stored.</summary>
        public static string XmlEgySorban(string xml, int elem)
        {
            return XElement.Parse(xml).DescendantsAndSelf().ElementAt(elem).ToString(SaveOptions.DisableFormatting);
        }
    }

    public static class NavAdatlekeres
    {
        /// <summary>
        /// The currency of the invoice already stored under this number and direction, or "".
        /// </summary>
        public static string TaroltPenznem(Context context, string szamlaszam, string irany)
        {
            string jel = irany == "INBOUND" ? "S" : "V";
            return context.BeolvSzamlak.Where(x => x.Szlasorszam == szamlaszam && x.VevoSzallJelzes == jel).Select(x => x.Penznem).FirstOrDefault() ?? "";
        }
    }

    /// <summary>Program-wide state that the invoice download reads.</summary>
    public class applicationsettings
    {
        public static applicationsettings Instance { get; } = new applicationsettings();
        public bool? AfaWindow_voltNyitva { get; set; } = false;
    }

    /// <summary>
    /// The option of Beolvasas_Szamlak_Jel to take the invoice lines from a separate
    /// queryInvoiceData answer; the window holds it.
    /// </summary>
    public class OsaErtekekForm_Jel : UserControl
    {
        public static OsaErtekekForm_Jel Instance { get; private set; }
        public CheckBox OsacheckBoxed { get; } = new CheckBox { Content = "Tételek külön lekérdezése" };

        public OsaErtekekForm_Jel()
        {
            Content = OsacheckBoxed;
            Instance = this;
        }
    }
}
