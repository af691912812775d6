using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Org.BouncyCastle.Crypto.Digests;

namespace Ixnenex
{
    /// <summary>
    /// NAV Online Számla v3 requests: password hash, request signature, the queryInvoiceDigest and
    /// queryInvoiceData request documents, posting them, and unpacking the invoice of an answer.
    /// </summary>
    public static class OsaApiHelper
    {
        public const string NsApi = "http://schemas.nav.gov.hu/OSA/3.0/api";
        public const string NsCommon = "http://schemas.nav.gov.hu/NTCA/1.0/common";

        /// <summary>SHA-512 of the password, uppercase hex.</summary>
        public static string GetPasswordHash(string jelszo)
        {
            using (SHA512 sha = SHA512.Create())
                return Hex(sha.ComputeHash(Encoding.UTF8.GetBytes(jelszo)));
        }

        /// <summary>
        /// Signature of the query operations: SHA3-512 of requestId + timestamp (yyyyMMddHHmmss,
        /// UTC) + signing key, uppercase hex.
        /// </summary>
        public static string GetRequestSignatureForQueryInvoiceData(string alairoKulcs, string requestId, string idobelyeg)
        {
            byte[] adat = Encoding.UTF8.GetBytes(requestId + idobelyeg + alairoKulcs);
            Sha3Digest sha3 = new Sha3Digest(512);
            sha3.BlockUpdate(adat, 0, adat.Length);
            byte[] hash = new byte[sha3.GetDigestSize()];
            sha3.DoFinal(hash, 0);
            return Hex(hash);
        }

        private static string Hex(byte[] b) => BitConverter.ToString(b).Replace("-", "");

        /// <summary>
        /// A request of the operation with its header, user block (password hash and request
        /// signature) and software block, followed by the operation's own elements.
        /// </summary>
        private static XmlDocument Keres(string muvelet, string login, string jelszo, string adoszam, string alairoKulcs, params XElement[] tartalom)
        {
            XNamespace api = NsApi, common = NsCommon;
            string requestId = "RID" + Guid.NewGuid().ToString("N").Substring(0, 27).ToUpper();
            DateTime most = DateTime.UtcNow;
            XElement keres = new XElement(api + muvelet,
                new XAttribute(XNamespace.Xmlns + "common", NsCommon),
                new XElement(common + "header",
                    new XElement(common + "requestId", requestId),
                    new XElement(common + "timestamp", most.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture)),
                    new XElement(common + "requestVersion", "3.0"),
                    new XElement(common + "headerVersion", "1.0")),
                new XElement(common + "user",
                    new XElement(common + "login", login),
                    new XElement(common + "passwordHash", new XAttribute("cryptoType", "SHA-512"), GetPasswordHash(jelszo)),
                    new XElement(common + "taxNumber", adoszam.Substring(0, 8)),
                    new XElement(common + "requestSignature", new XAttribute("cryptoType", "SHA3-512"),
                        GetRequestSignatureForQueryInvoiceData(alairoKulcs, requestId, most.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)))),
                new XElement(api + "software",
                    new XElement(api + "softwareId", "HU00000000-IXNENEX"),
                    new XElement(api + "softwareName", "Ixnenex"),
                    new XElement(api + "softwareOperation", "LOCAL_SOFTWARE"),
                    new XElement(api + "softwareMainVersion", "1.0"),
                    new XElement(api + "softwareDevName", "Ixnenex"),
                    new XElement(api + "softwareDevContact", "Ixnenex")),
                tartalom);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(keres.ToString());
            return doc;
        }

        /// <summary>queryInvoiceDigest: one page of the invoices of a direction issued in a period (yyyy-MM-dd).</summary>
        public static XmlDocument DigestRequest(string login, string jelszo, string adoszam, string alairoKulcs, string oldal, string irany, string tol, string ig)
        {
            XNamespace api = NsApi;
            return Keres("QueryInvoiceDigestRequest", login, jelszo, adoszam, alairoKulcs,
                new XElement(api + "page", oldal),
                new XElement(api + "invoiceDirection", irany),
                new XElement(api + "invoiceQueryParams",
                    new XElement(api + "mandatoryQueryParams",
                        new XElement(api + "invoiceIssueDate",
                            new XElement(api + "dateFrom", tol),
                            new XElement(api + "dateTo", ig)))));
        }

        /// <summary>
        /// Every digest page of a direction and period, posted through kuld. Page numbers start at
        /// 1 and each answer's availablePage tells how many there are: availablePage 3 fetches
        /// pages 1, 2 and 3. Gives "invoice number]partner tax number" (the supplier's inbound, the
        /// customer's outbound), the shape stored invoices are compared in; with a name given, only
        /// the rows whose own side (the customer inbound, the supplier outbound) names it.
        /// </summary>
        public static List<string> DigestSzamlak(Func<string, string> kuld, string login, string jelszo, string adoszam, string alairoKulcs, string irany, string tol, string ig, string nev)
        {
            XNamespace api = NsApi;
            string partner = irany == "INBOUND" ? "supplier" : "customer", sajat = irany == "INBOUND" ? "customer" : "supplier";
            List<string> szamlak = new List<string>();
            for (int oldal = 1, oldalak = 1; oldal <= oldalak; oldal++)
            {
                XDocument valasz = XDocument.Parse(kuld(DigestRequest(login, jelszo, adoszam, alairoKulcs, oldal.ToString(), irany, tol, ig).InnerXml));
                // A row with no own-side name element throws here when a name is given.
                szamlak.AddRange(valasz.Descendants(api + "invoiceDigest").Where(x => nev == null || x.Element(api + sajat + "Name").Value.Contains(nev))
                    .Select(x => x.Element(api + "invoiceNumber").Value + "]" + (string)x.Element(api + partner + "TaxNumber")));
                // This throws if the answer has no availablePage under invoiceDigestResult.
                oldalak = int.Parse(valasz.Root.Elements().First(x => x.Name.LocalName == "invoiceDigestResult").Elements().First(x => x.Name.LocalName == "availablePage").Value);
            }
            return szamlak;
        }

        /// <summary>
        /// A stored invoice's key in DigestSzamlak's form: its number, "]" and the part of
        /// EladoAdoszama ("tax number]community VAT number]group number") before the first "]", at
        /// most 8 characters. "SZ-1" with "12345678-2-41]]" gives "SZ-1]12345678"; a private person
        /// ("]]") or a foreign customer ("]DE123456789]"), who have no tax number in the digest
        /// either, give "SZ-1]".
        /// </summary>
        public static string TaroltSzamlaKulcs(string szlasorszam, string eladoAdoszama)
        {
            string adoszam = eladoAdoszama.Split(']')[0];
            return szlasorszam + "]" + (adoszam.Length > 8 ? adoszam.Substring(0, 8) : adoszam);
        }

        /// <summary>queryInvoiceData: one invoice by number; an inbound one also by its supplier's tax number.</summary>
        public static XmlDocument DataRequest(string login, string jelszo, string adoszam, string alairoKulcs, string szamlaszam, string irany, string szallitoAdoszam)
        {
            XNamespace api = NsApi;
            return Keres("QueryInvoiceDataRequest", login, jelszo, adoszam, alairoKulcs,
                new XElement(api + "invoiceNumberQuery",
                    new XElement(api + "invoiceNumber", szamlaszam),
                    new XElement(api + "invoiceDirection", irany),
                    irany == "INBOUND" && !string.IsNullOrEmpty(szallitoAdoszam) ? new XElement(api + "supplierTaxNumber", szallitoAdoszam.Substring(0, 8)) : null));
        }

        /// <summary>Posts the request XML and returns the answer, or "Hiba" when no answer came.</summary>
        public static string PostXml(string cim, string xml)
        {
            try
            {
                using (WebClient kliens = new WebClient { Encoding = Encoding.UTF8 })
                {
                    kliens.Headers[HttpRequestHeader.ContentType] = "application/xml";
                    kliens.Headers[HttpRequestHeader.Accept] = "application/xml";
                    return kliens.UploadString(cim, "POST", xml);
                }
            }
            catch (WebException)
            {
                return "Hiba";
            }
        }

        /// <summary>The invoice XML of a queryInvoiceData answer: base64, gzipped when the answer says so.</summary>
        public static string SzamlaXml(string valasz)
        {
            XElement eredmeny = XDocument.Parse(valasz).Root.Elements().First(x => x.Name.LocalName == "invoiceDataResult");
            byte[] adat = Convert.FromBase64String(eredmeny.Elements().First(x => x.Name.LocalName == "invoiceData").Value);
            if (eredmeny.Elements().FirstOrDefault(x => x.Name.LocalName == "compressedContentIndicator")?.Value == "true")
            {
                using (GZipStream gz = new GZipStream(new MemoryStream(adat), CompressionMode.Decompress))
                using (MemoryStream ki = new MemoryStream())
                {
                    gz.CopyTo(ki);
                    adat = ki.ToArray();
                }
            }
            return Encoding.UTF8.GetString(adat);
        }
    }
}
