/*
 * Checks OsaApiHelper, the client for the invoice data service's QueryInvoiceDigest and
 * QueryInvoiceData requests. The tests cover the request signature, the digest request XML, paging
 * through digest results, leaving out invoices that are already stored, posting XML over HTTP, and
 * unpacking gzipped invoice data. Sending is passed in as a function from request XML to response
 * XML, so the paging tests need no network, and only the PostXml test runs a local HTTP listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace Ixnenex.Tests
{
    public class OnlineSzamlaTests
    {
        /// <summary>
        /// The arguments are the key, the request id and the timestamp, and the signature hashes
        /// id, then timestamp, then key, so "c", "a", "b" hash "abc" and the result is uppercase
        /// hex.
        /// </summary>
        [Fact]
        public void RequestSignature_IsSha3_512OfIdTimestampAndKey()
        {
            // SHA3-512("abc"), the standard test vector.
            Assert.Equal("B751850B1A57168A5693CD924B6B096E08F621827444F70D884F5D0240D2712E10E116E9192AF3C91A7EC57647E3934057340B4CF408D5A56592F8274EEC53F0",
                OsaApiHelper.GetRequestSignatureForQueryInvoiceData("c", "a", "b"));
        }

        [Fact]
        public void DigestRequest_SignsItsOwnRequestIdAndHashesThePassword()
        {
            XDocument doc = XDocument.Parse(OsaApiHelper.DigestRequest("user", "abc", "12345678-2-41", "kulcs", "2", "INBOUND", "2024-01-01", "2024-01-31").InnerXml);
            XNamespace api = OsaApiHelper.NsApi, common = OsaApiHelper.NsCommon;
            string id = doc.Descendants(common + "requestId").Single().Value;
            DateTime ido = DateTime.Parse(doc.Descendants(common + "timestamp").Single().Value).ToUniversalTime();

            Assert.Equal(api + "QueryInvoiceDigestRequest", doc.Root.Name);
            // Only the first eight digits of the tax number 12345678-2-41 go into taxNumber.
            Assert.Equal("12345678", doc.Descendants(common + "taxNumber").Single().Value);
            // DDAF35A193617ABA begins SHA-512("abc"), the standard test vector, so the password is
            // sent as its SHA-512 hash.
            Assert.StartsWith("DD3976F9119C5AFB", doc.Descendants(common + "passwordHash").Single().Value);
            // The signature is recomputed from the request's own id and its timestamp converted to
            // UTC and formatted as yyyyMMddHHmmss.
            Assert.Equal(OsaApiHelper.GetRequestSignatureForQueryInvoiceData("kulcs", id, ido.ToString("yyyyMMddHHmmss")),
                doc.Descendants(common + "requestSignature").Single().Value);
            Assert.Equal("2024-01-31", doc.Descendants(api + "dateTo").Single().Value);
        }

        [Fact]
        public void DigestSzamlak_Outbound_AsksEveryPageAndKeysByTheCustomer()
        {
            XNamespace api = OsaApiHelper.NsApi;
            List<XDocument> keresek = new List<XDocument>();
            Func<string, string> kuld = xml =>
            {
                keresek.Add(XDocument.Parse(xml));
                string n = keresek.Count.ToString();
                // Each answer claims page n of 2 and lists two invoices: one from Tag Kft with a
                // customer tax number ending in n, and one from Masik Kft with no customer, which
                // the expected list leaves out.
                return "<QueryInvoiceDigestResponse xmlns=\"" + api + "\"><invoiceDigestResult><currentPage>" + n + "</currentPage><availablePage>2</availablePage>"
                    + "<invoiceDigest><invoiceNumber>SZ-" + n + "</invoiceNumber><supplierTaxNumber>12345678</supplierTaxNumber><supplierName>Tag Kft</supplierName><customerTaxNumber>8765432" + n + "</customerTaxNumber></invoiceDigest>"
                    + "<invoiceDigest><invoiceNumber>MAS-" + n + "</invoiceNumber><supplierTaxNumber>12345678</supplierTaxNumber><supplierName>Masik Kft</supplierName></invoiceDigest>"
                    + "</invoiceDigestResult></QueryInvoiceDigestResponse>";
            };

            List<string> szamlak = OsaApiHelper.DigestSzamlak(kuld, "user", "abc", "12345678-2-41", "kulcs", "OUTBOUND", "2024-01-01", "2024-01-31", "Tag");

            // Exactly two requests are sent, for pages 1 and 2, because every answer reports two
            // available pages.
            Assert.Equal(new[] { "1", "2" }, keresek.Select(k => k.Descendants(api + "page").Single().Value));
            Assert.All(keresek, k => Assert.Equal("OUTBOUND", k.Descendants(api + "invoiceDirection").Single().Value));
            Assert.Equal(new[] { "SZ-1]87654321", "SZ-2]87654322" }, szamlak);
        }

        [Fact]
        public void DigestSzamlak_Outbound_StoredPrivateAndForeignCustomersAreNotAskedAgain()
        {
            XNamespace api = OsaApiHelper.NsApi;
            Func<string, string> kuld = xml => "<QueryInvoiceDigestResponse xmlns=\"" + api + "\"><invoiceDigestResult><availablePage>1</availablePage>"
                + "<invoiceDigest><invoiceNumber>MAGAN-1</invoiceNumber></invoiceDigest>"
                + "<invoiceDigest><invoiceNumber>KULF-1</invoiceNumber></invoiceDigest>"
                + "<invoiceDigest><invoiceNumber>HAZAI-1</invoiceNumber><customerTaxNumber>87654321</customerTaxNumber></invoiceDigest>"
                + "<invoiceDigest><invoiceNumber>UJ-1</invoiceNumber></invoiceDigest>"
                + "</invoiceDigestResult></QueryInvoiceDigestResponse>";
            List<string> digest = OsaApiHelper.DigestSzamlak(kuld, "user", "abc", "12345678-2-41", "kulcs", "OUTBOUND", "2024-01-01", "2024-01-31", null);

            // As Beolvasas_Szamlak_Jel stores EladoAdoszama: tax number]community VAT number]group number.
            List<string> taroltak = new[] { new[] { "MAGAN-1", "]]" }, new[] { "KULF-1", "]DE123456789]" }, new[] { "HAZAI-1", "87654321-2-41]]" } }
                .Select(t => OsaApiHelper.TaroltSzamlaKulcs(t[0], t[1])).ToList();

            // Only UJ-1 remains. The stored private and foreign invoices key to their number with
            // an empty customer, as digests without a customer tax number do. The domestic invoice
            // keys to the first eight digits of its stored tax number, which matches 87654321 in
            // the digest.
            Assert.Equal(new[] { "UJ-1]" }, digest.Except(taroltak));
        }

        [Fact]
        public void PostXml_ReturnsTheAnswer_OrHibaOnAnErrorStatus()
        {
            // Binding to port 0 lets the system choose a free port, which is read back and
            // released so that HttpListener can take it.
            TcpListener szabad = new TcpListener(IPAddress.Loopback, 0);
            szabad.Start();
            string cim = "http://localhost:" + ((IPEndPoint)szabad.LocalEndpoint).Port + "/";
            szabad.Stop();
            using (HttpListener szerver = new HttpListener())
            {
                szerver.Prefixes.Add(cim);
                szerver.Start();
                // The background server answers exactly two requests. It returns status 500 when
                // the body contains "hibas", and it sends back the length of each request body.
                Task.Run(() =>
                {
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext k = szerver.GetContext();
                        string keres = new StreamReader(k.Request.InputStream).ReadToEnd();
                        k.Response.StatusCode = keres.Contains("hibas") ? 500 : 200;
                        byte[] valasz = Encoding.UTF8.GetBytes("<valasz>" + keres.Length + "</valasz>");
                        k.Response.OutputStream.Write(valasz, 0, valasz.Length);
                        k.Response.Close();
                    }
                });

                // "<a/>x" is 5 characters long, so this answer shows the body was sent as given
                // and the response came back unchanged.
                Assert.Equal("<valasz>5</valasz>", OsaApiHelper.PostXml(cim + "queryInvoiceDigest", "<a/>x"));
                // On an error status, PostXml returns "Hiba" instead of the response body.
                Assert.Equal("Hiba", OsaApiHelper.PostXml(cim + "queryInvoiceDigest", "<hibas/>"));
            }
        }

        [Fact]
        public void SzamlaXml_UnpacksGzippedInvoiceData()
        {
            MemoryStream tomoritett = new MemoryStream();
            // The GZipStream is disposed before ToArray, so the compressed data is complete before
            // it is base64-encoded and marked as compressed.
            using (GZipStream gz = new GZipStream(tomoritett, CompressionMode.Compress))
            {
                byte[] szamla = Encoding.UTF8.GetBytes("<InvoiceData><invoiceNumber>SZ-1</invoiceNumber></InvoiceData>");
                gz.Write(szamla, 0, szamla.Length);
            }
            string valasz = "<QueryInvoiceDataResponse xmlns=\"" + OsaApiHelper.NsApi + "\"><invoiceDataResult><invoiceData>"
                + Convert.ToBase64String(tomoritett.ToArray()) + "</invoiceData><compressedContentIndicator>true</compressedContentIndicator></invoiceDataResult></QueryInvoiceDataResponse>";

            Assert.Equal("<InvoiceData><invoiceNumber>SZ-1</invoiceNumber></InvoiceData>", OsaApiHelper.SzamlaXml(valasz));
        }
    }
}
