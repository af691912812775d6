/*
 * Fetches one invoice from the Hungarian tax authority's online invoice service and stores it
 * through the Entity Framework 6 context `_context`, all inside one database transaction.
 * `BeolvasottSzamlakAdatainakLetarolasa` decodes the base64 payload and gunzips it when the
 * response flags it as compressed. It then picks the 2.0 or 3.0 data namespace and walks each
 * `invoiceMain` or `batchInvoice` element. For each one it writes a `BeolvSzamlak` header, its
 * `BeolvSzamlakTetel` lines and, when no match is found, a `Partner` row for the other party. It
 * returns an empty string on success; on failure it writes a dump file, rolls back, calls
 * `ValtozasokElvetese` and returns the error text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Xml;
using System.Xml.Linq;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Beolvasas_Szamlak_Jel.xaml
    /// </summary>
    public partial class Beolvasas_Szamlak_Jel : Window
    {
        /// <summary>
        /// Imports the invoice named by `szamlaszam` and returns `""` on success, a fixed Hungarian
        /// message when the service call fails, or the caught exception's message otherwise.
        /// `irany` equal to `"INBOUND"` means a received invoice, so the supplier becomes the
        /// stored partner; any other value means an issued invoice, so the customer does.
        /// `tax_Number` is only passed on to `DataRequest`, and `lekerd_ido` is copied into every
        /// header's `LekDatum`. Each invoice in the response is handled by the same loop, so one
        /// call can store several headers.
        /// </summary>
        public string BeolvasottSzamlakAdatainakLetarolasa(
            string szamlaszam,
            string irany,
            string tax_Number,
            DateTime lekerd_ido
        )
        {
            // Every `SaveChanges` below runs inside this transaction. Headers saved early (to
            // obtain their keys) and partner rows become permanent only at the `Commit` near the
            // end. Any `return` before that leaves the `using` block without a commit, so the
            // transaction is disposed and the database keeps none of this call's rows.
            using (System.Data.Entity.DbContextTransaction transaction = _context.Database.BeginTransaction())
            {
                // Declared outside the `try` so that both catch blocks can write it into their
                // dump files. It stays empty when the failure happens before the payload is
                // decoded, for example when `invoiceData` is missing from the response.
                string xmldata = "";
                try
                {
                    // Starts as an empty document so the variable is definitely assigned for the
                    // compiler. The dispatcher callback replaces it with the parsed service
                    // response.
                    XDocument docy = new XDocument();
                    try
                    {
                        // `Dispatcher.Invoke` runs the delegate synchronously on the application's
                        // UI thread and rethrows any exception the delegate throws. That lets the
                        // catch just below see failures while building the request, posting it, or
                        // parsing the reply.
                        Application.Current.Dispatcher.Invoke(
                            new Action(() =>
                            {
                                // `DataRequest` returns an `XmlDocument` built from the invoice
                                // number, direction and tax number. Its `InnerXml` text is sent by
                                // `postXMLData` together with `InvoiceData`, and the returned
                                // string must be well-formed XML or `XDocument.Parse` throws.
                                XmlDocument docAPI = DataRequest(
                                    szamlaszam,
                                    irany,
                                    tax_Number
                                );
                                string element = postXMLData(InvoiceData, docAPI.InnerXml);
                                docy = XDocument.Parse(element);
                            })
                        );
                    }
                    catch
                    {
                        // Any exception from the request step ends the call here, before anything
                        // has been added to the context or the database. The transaction is
                        // disposed uncommitted, so nothing is written.
                        return "Nem tudtam a számla adatait lekérdezni.";
                    }
                    // Matches on `LocalName` only, so the response can use any namespace or
                    // prefix. `invoiceData` holds the base64 payload. When it is absent,
                    // `FirstOrDefault` gives `null` and the `.Value` read further down throws; the
                    // general catch then dumps the still empty `xmldata`.
                    XElement invoiceDataResult = docy
                        .Root.Elements()
                        .Where(x => x.Name.LocalName == "invoiceDataResult")
                        .Elements()
                        .Where(x => x.Name.LocalName == "invoiceData")
                        .FirstOrDefault();
                    // `compressedContentIndicator` is compared below against the exact text
                    // `"true"`. Any other spelling, or a missing element (`null`, which then
                    // throws on `.Value`), does not take the gzip path.
                    XElement tomo = docy
                        .Root.Elements()
                        .Where(x => x.Name.LocalName == "invoiceDataResult")
                        .Elements()
                        .Where(x => x.Name.LocalName == "compressedContentIndicator")
                        .FirstOrDefault();

                    // The decoded bytes are first read as UTF-8 text. That is the final value for
                    // an uncompressed payload; for a compressed one it is overwritten with the
                    // gunzipped text in the block below.
                    byte[] data = Convert.FromBase64String(invoiceDataResult.Value);
                    xmldata = Encoding.UTF8.GetString(data);

                    if (tomo.Value == "true")
                    {
                        // Gunzips the decoded bytes: a `MemoryStream` over the bytes feeds a
                        // `GZipStream`, which copies the inflated data into a second
                        // `MemoryStream`. Those bytes are then read as UTF-8. Bytes that are not
                        // valid gzip data throw an `InvalidDataException`, which is handled by the
                        // general catch.
                        using (MemoryStream memoryStream = new MemoryStream(data))
                        {
                            using (
                                GZipStream gZipStream =
                                    new GZipStream(memoryStream, CompressionMode.Decompress)
                            )
                            {
                                using (MemoryStream memoryStream2 = new MemoryStream())
                                {
                                    gZipStream.CopyTo(memoryStream2);
                                    byte[] buffer = memoryStream2.ToArray();
                                    xmldata = Encoding.UTF8.GetString(buffer);
                                }
                            }
                        }
                    }
                    // Optional debug dump of the unpacked invoice XML. The file name is built from
                    // the current-culture DateTime text with spaces, colons and slashes removed, so
                    // two dumps within the same second overwrite each other.
                    if (szamla_xml_kiiras)
                    {
                        string filename =
                            DateTime.Now.ToString().Replace(" ", "").Replace(":", "").Replace("/", "").Replace("\\", "")
                            + "_XML.xml";
                        // The dump goes to an `Ixnenex` folder under the roaming application-data
                        // directory, which is created on first use. `WriteAllText` replaces any
                        // existing file of the same name.
                        string folderPath = Environment.GetFolderPath(
                            Environment.SpecialFolder.ApplicationData
                        );
                        if (
                            !System.IO.Directory.Exists(
                                System.IO.Path.Combine(
                                    folderPath,
                                    "Ixnenex"
                                )
                            )
                        )
                        {
                            System.IO.Directory.CreateDirectory(
                                System.IO.Path.Combine(folderPath, "Ixnenex")
                            );
                        }
                        System.IO.File.WriteAllText(
                            System.IO.Path.Combine(folderPath, "Ixnenex", filename),
                            xmldata
                        );
                    }
                    // Wrapping the payload in a `results` element makes the payload's own root
                    // element a descendant too. That way every `Descendants` search below also
                    // covers the root.
                    XElement doc = new XElement("results", XElement.Parse(xmldata));
                    string namespace_version = "";
                    // The schema version is chosen by a plain text search. Any occurrence of
                    // `OSA/2` anywhere in the payload selects the 2.0 data namespace; otherwise
                    // 3.0 is assumed. Every `ns + name` lookup and every version-specific branch
                    // below depends on this one choice.
                    if (xmldata.Contains("OSA/2"))
                    {
                        namespace_version = "http://schemas.nav.gov.hu/OSA/2.0/data";
                    }
                    else
                    {
                        namespace_version = "http://schemas.nav.gov.hu/OSA/3.0/data";
                    }
                    XNamespace ns = namespace_version;
                    // Both values come from the first match anywhere in the document. When a batch
                    // holds several invoices, every stored header gets this same invoice number
                    // and issue date. A missing `invoiceNumber` or `invoiceIssueDate` leaves
                    // `null`, which throws when the header is filled.
                    XElement invoiceNum = doc.Descendants(ns + "invoiceNumber").FirstOrDefault();
                    XElement szamlaKelte = doc.Descendants(ns + "invoiceIssueDate").FirstOrDefault();
                    // `"S"` marks an inbound invoice and `"V"` any other direction. The letter is
                    // stored on the header and on each line, and it decides whether supplier or
                    // customer data feeds the partner fields. It also decides whether a bank
                    // account is copied to a new partner.
                    String irany2 = "V";
                    if(irany=="INBOUND")
                    {
                        irany2 = "S";
                    }
                    // These partner fields are filled once, before the invoice loop, when the
                    // schema is 3.0. For 2.0 they are filled inside the loop for each invoice.
                    // They start empty, so a value the XML lacks stays `""` unless a lookup
                    // assigns `null`.
                    String edoszam = "";
                    String groupMemberTaxNumber = "";
                    String vevoCimszam = "";
                    String vevoCim = "";
                    String vevoCimHely = "";
                    // Set only on the 3.0 path when a `batchInvoice` element exists. It switches
                    // the main loop from `invoiceMain` elements to `batchInvoice` elements; on the
                    // 2.0 path it stays `false`.
                    bool SorszamMinden = false;
                    if (namespace_version == "http://schemas.nav.gov.hu/OSA/3.0/data")
                    {
                        // The 3.0 path loads the same text into an `XmlDocument` so it can use
                        // XPath with prefixes: `bk` for the data schema, `ns2` for the base schema
                        // and `ns3` for the invoices DTO schema. Each `//` query searches the
                        // whole document, so when several nodes match, each loop below keeps the
                        // last one's values.
                        XmlDocument xmlDoc = new XmlDocument();
                        XmlNamespaceManager nsManager = new XmlNamespaceManager(xmlDoc.NameTable);
                        nsManager.AddNamespace("ns3", "http://schemas.nav.gov.hu/dto/invoices");
                        nsManager.AddNamespace("ns2", "http://schemas.nav.gov.hu/OSA/3.0/base");
                        nsManager.AddNamespace("bk", "http://schemas.nav.gov.hu/OSA/3.0/data");
                        xmlDoc.LoadXml(xmldata);
                        // When `vall_neve` is empty and the invoice is inbound, the customer block
                        // describes the receiving side. Its name, tax number, group number and
                        // address are collected here and written into the `Prop6` setting row.
                        if (string.IsNullOrEmpty(vall_neve))
                        {
                            String vallalkozonev = "";
                            String adoszam = "";
                            String groupadoszam = "";
                            String postalCode = "";
                            String city = "";
                            String address = "";
                            if (irany2 == "S")
                            {
                                foreach (
                                    XmlNode node in xmlDoc.SelectNodes(
                                        "//bk:customerName",
                                        nsManager
                                    )
                                )
                                {
                                    // Only the last `customerName` found is kept.
                                    vallalkozonev = node.InnerText;
                                }
                                foreach (
                                    XmlNode node in xmlDoc.SelectNodes(
                                        "//bk:customerTaxNumber",
                                        nsManager
                                    )
                                )
                                {
                                    // Builds a dashed tax number from its parts. `taxpayerId`
                                    // `12345678`, `vatCode` `2` and `countyCode` `41` give
                                    // `12345678-2-41`. Without a `vatCode` node the result is the
                                    // bare `taxpayerId`.
                                    adoszam = node.SelectSingleNode(
                                        "ns2:taxpayerId",
                                        nsManager
                                    ).InnerText;
                                    if (node.SelectSingleNode("ns2:vatCode", nsManager) != null)
                                    {
                                        // The county part is appended only inside this `vatCode`
                                        // check. A missing `countyCode` still adds the dash,
                                        // because `null` concatenates as an empty string:
                                        // `12345678-2-`.
                                        adoszam = adoszam + "-" + node.SelectSingleNode(
                                            "ns2:vatCode",
                                            nsManager
                                        )?.InnerText;
                                        adoszam = adoszam + "-" + node.SelectSingleNode(
                                            "ns2:countyCode",
                                            nsManager
                                        )?.InnerText;
                                    }
                                }
                                // Keeps the `taxpayerId` of the last group member tax number in
                                // the document, or `""` when there is none. A group member node
                                // without `taxpayerId` sets it to `null`.
                                XmlNodeList groupMemberNodeList = xmlDoc.SelectNodes(
                                    "//bk:groupMemberTaxNumber",
                                    nsManager
                                );
                                if (groupMemberNodeList.Count != 0)
                                {
                                    foreach (XmlNode node in groupMemberNodeList)
                                    {
                                        groupadoszam = node.SelectSingleNode(
                                            "ns2:taxpayerId",
                                            nsManager
                                        )?.InnerText;
                                    }
                                }
                                // A simple address supplies postal code, city and
                                // `additionalAddressDetail` as the street part. Only when no
                                // simple address exists is the detailed address used instead.
                                XmlNodeList simpleAddress = xmlDoc.SelectNodes(
                                    "//bk:customerAddress/ns2:simpleAddress",
                                    nsManager
                                );
                                if (simpleAddress.Count != 0)
                                {
                                    foreach (
                                        XmlNode node in simpleAddress
                                    )
                                    {
                                        postalCode = node.SelectSingleNode(
                                            "ns2:postalCode",
                                            nsManager
                                        )?.InnerText;
                                        city = node.SelectSingleNode(
                                            "ns2:city",
                                            nsManager
                                        )?.InnerText;
                                        address = node.SelectSingleNode(
                                            "ns2:additionalAddressDetail",
                                            nsManager
                                        )?.InnerText;
                                    }
                                }
                                else
                                {
                                    simpleAddress = xmlDoc.SelectNodes(
                                        "//bk:customerAddress/ns2:detailedAddress",
                                        nsManager
                                    );
                                    foreach (XmlNode node in simpleAddress)
                                    {
                                        postalCode = node.SelectSingleNode(
                                            "ns2:postalCode",
                                            nsManager
                                        )?.InnerText;
                                        city = node.SelectSingleNode(
                                            "ns2:city",
                                            nsManager
                                        )?.InnerText;
                                        address = node.SelectSingleNode(
                                            "ns2:streetName",
                                            nsManager
                                        )?.InnerText;
                                        // A detailed address is joined as street, public place
                                        // category and number with single spaces, so `Fő`, `utca`,
                                        // `12` give `Fő utca 12`. A missing part leaves a double
                                        // space, because `null` concatenates as empty.
                                        address = address + " " +
                                            node.SelectSingleNode("ns2:publicPlaceCategory", nsManager)?.InnerText;
                                        address = address + " " +
                                            node.SelectSingleNode("ns2:number", nsManager)?.InnerText;
                                    }
                                }
                                // The setting row is changed only when a customer name was found.
                                // Its value becomes six `;`-terminated fields: name, tax number,
                                // group number, postal code, city, address. For example:
                                // `NAME;12345678-2-41;;1111;Budapest;Fő utca 12;`. The edit stays
                                // pending in the context until the first header `SaveChanges`, so
                                // a rollback discards it as well.
                                AlapBeallitas Beallitasok_vevoCim = _context.AlapBeallitas
                                    .Where(x => x.Megnevezes == "Prop6")
                                    .FirstOrDefault();
                                if (String.IsNullOrEmpty(vallalkozonev) == false)
                                {
                                    Beallitasok_vevoCim.Ertek =
                                        vallalkozonev + ";" + adoszam + ";" + groupadoszam + ";"
                                        + postalCode + ";" + city + ";" + address + ";";
                                }
                            }
                        }
                        // For an inbound invoice on the 3.0 path, the supplier's tax number, group
                        // number and address become the partner data. For an outbound one the
                        // customer's do. These values are used for every invoice in a batch.
                        if (irany2 == "S")
                        {
                            foreach (
                                XmlNode node in xmlDoc.SelectNodes(
                                    "//bk:supplierTaxNumber",
                                    nsManager
                                )
                            )
                            {
                                edoszam = node.SelectSingleNode(
                                    "ns2:taxpayerId",
                                    nsManager
                                ).InnerText;
                                // The dash and county rules match those for the customer tax
                                // number above, so `taxpayerId` `12345678`, `vatCode` `2` and
                                // `countyCode` `41` give `12345678-2-41`.
                                if (node.SelectSingleNode("ns2:vatCode", nsManager) != null)
                                {
                                    edoszam = edoszam + "-" + node.SelectSingleNode(
                                        "ns2:vatCode",
                                        nsManager
                                    )?.InnerText;
                                    edoszam = edoszam + "-" + node.SelectSingleNode(
                                        "ns2:countyCode",
                                        nsManager
                                    )?.InnerText;
                                }
                            }
                            XmlNodeList groupMemberNodeList =
                                xmlDoc.SelectNodes("//bk:groupMemberTaxNumber", nsManager);
                            if (groupMemberNodeList.Count != 0)
                            {
                                foreach (XmlNode node in groupMemberNodeList)
                                {
                                    groupMemberTaxNumber = node.SelectSingleNode(
                                        "ns2:taxpayerId",
                                        nsManager
                                    )?.InnerText;
                                }
                            }
                            // Supplier address: the simple form fills `vevoCimHely` from
                            // `additionalAddressDetail`, while the detailed form joins street,
                            // category and number with spaces. When neither exists, all three
                            // address fields keep their empty starting values.
                            XmlNodeList simpleAddress2 = xmlDoc.SelectNodes(
                                "//bk:supplierAddress/ns2:simpleAddress",
                                nsManager
                            );
                            if (simpleAddress2.Count != 0)
                            {
                                foreach (
                                    XmlNode node in simpleAddress2
                                )
                                {
                                    vevoCimszam = node.SelectSingleNode("ns2:postalCode", nsManager)?.InnerText;
                                    vevoCim = node.SelectSingleNode("ns2:city", nsManager)?.InnerText;
                                    vevoCimHely = node.SelectSingleNode("ns2:additionalAddressDetail", nsManager)?.InnerText;
                                }
                            }
                            else
                            {
                                simpleAddress2 = xmlDoc.SelectNodes(
                                    "//bk:supplierAddress/ns2:detailedAddress",
                                    nsManager
                                );
                                foreach (XmlNode node in simpleAddress2)
                                {
                                    vevoCimszam = node.SelectSingleNode("ns2:postalCode", nsManager)?.InnerText;
                                    vevoCim = node.SelectSingleNode("ns2:city", nsManager)?.InnerText;
                                    vevoCimHely = node.SelectSingleNode("ns2:streetName", nsManager)?.InnerText;
                                    vevoCimHely = vevoCimHely + " " +
                                        node.SelectSingleNode("ns2:publicPlaceCategory", nsManager)?.InnerText;
                                    vevoCimHely = vevoCimHely + " " +
                                        node.SelectSingleNode("ns2:number", nsManager)?.InnerText;
                                }
                            }
                        }
                        else
                        {
                            // Outbound case: the customer is the partner, so its tax number is
                            // built with the same `taxpayerId-vatCode-countyCode` rule.
                            foreach (
                                XmlNode node in xmlDoc.SelectNodes(
                                    "//bk:customerTaxNumber",
                                    nsManager
                                )
                            )
                            {
                                edoszam = node.SelectSingleNode(
                                    "ns2:taxpayerId",
                                    nsManager
                                ).InnerText;
                                if (node.SelectSingleNode("ns2:vatCode", nsManager) != null)
                                {
                                    edoszam = edoszam + "-" + node.SelectSingleNode(
                                        "ns2:vatCode",
                                        nsManager
                                    )?.InnerText;
                                    edoszam = edoszam + "-" + node.SelectSingleNode(
                                        "ns2:countyCode",
                                        nsManager
                                    )?.InnerText;
                                }
                            }
                            XmlNodeList groupMemberNodeList = xmlDoc.SelectNodes(
                                "//bk:groupMemberTaxNumber",
                                nsManager
                            );
                            if (groupMemberNodeList.Count != 0)
                            {
                                foreach (XmlNode node in groupMemberNodeList)
                                {
                                    groupMemberTaxNumber = node.SelectSingleNode(
                                        "ns2:taxpayerId",
                                        nsManager
                                    )?.InnerText;
                                }
                            }
                            // The customer address is read the same way as the supplier address:
                            // the simple form first, the detailed form only when no simple address
                            // exists.
                            XmlNodeList simpleAddress2 = xmlDoc.SelectNodes(
                                "//bk:customerAddress/ns2:simpleAddress",
                                nsManager
                            );
                            if (simpleAddress2.Count != 0)
                            {
                                foreach (
                                    XmlNode node in simpleAddress2
                                )
                                {
                                    vevoCimszam = node.SelectSingleNode("ns2:postalCode", nsManager)?.InnerText;
                                    vevoCim = node.SelectSingleNode("ns2:city", nsManager)?.InnerText;
                                    vevoCimHely = node.SelectSingleNode("ns2:additionalAddressDetail", nsManager)?.InnerText;
                                }
                            }
                            else
                            {
                                foreach (
                                    XmlNode node in xmlDoc.SelectNodes(
                                        "//bk:customerAddress/ns2:detailedAddress",
                                        nsManager
                                    )
                                )
                                {
                                    vevoCimszam = node.SelectSingleNode("ns2:postalCode", nsManager)?.InnerText;
                                    vevoCim = node.SelectSingleNode("ns2:city", nsManager)?.InnerText;
                                    vevoCimHely = node.SelectSingleNode("ns2:streetName", nsManager)?.InnerText;
                                    vevoCimHely = vevoCimHely + " " +
                                        node.SelectSingleNode("ns2:publicPlaceCategory", nsManager)?.InnerText;
                                    vevoCimHely = vevoCimHely + " " +
                                        node.SelectSingleNode("ns2:number", nsManager)?.InnerText;
                                }
                            }
                        }
                        // Finding any `batchInvoice` element switches the main loop to iterate
                        // batch entries instead of `invoiceMain` elements.
                        XmlNodeList xmlb = xmlDoc.SelectNodes(
                            "//bk:batchInvoice",
                            nsManager
                        );
                        if (xmlb.Count != 0)
                        {
                            SorszamMinden = true;
                        }
                    }
                    // Each iterated element must have an `invoice` child, because `Element(ns +
                    // "invoice")` is not null-conditional and a missing one throws. Each element
                    // that passes the line check below produces one header row.
                    foreach (
                        XElement elemek in !SorszamMinden
                            ? doc.Descendants(ns + "invoiceMain")
                            : doc.Descendants(ns + "batchInvoice")
                    )
                    {
                        // An invoice is stored only when its first `line` has a `lineNumber`. An
                        // invoice without `invoiceLines` is skipped entirely: no header, no lines
                        // and no partner.
                        if (
                            elemek
                                .Element(ns + "invoice")
                                .Element(ns + "invoiceLines")
                                ?.Element(ns + "line")
                                ?.Element(ns + "lineNumber")
                                ?.Value != null
                        )
                        {
                            // These hold the partner's name, community VAT number and bank account
                            // for this invoice. They are refilled on every pass of the loop.
                            String eladoneve = "";
                            String eladokozadoszam = "";
                            String eladobank = "";
                            if (irany2 == "S")
                            {
                                // The supplier name is upper-cased, and a single trailing dot is
                                // removed, so `ABC KFT.` becomes `ABC KFT`. Only one dot goes:
                                // `X..` becomes `X.`. If `supplierName` is missing, the name stays
                                // `null`.
                                eladoneve = elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceHead")
                                    ?.Element(ns + "supplierInfo")
                                    ?.Element(ns + "supplierName")
                                    ?.Value.ToUpper();
                                if (!string.IsNullOrEmpty(eladoneve))
                                {
                                    if (eladoneve.EndsWith("."))
                                    {
                                        eladoneve = eladoneve.Remove(eladoneve.Length - 1, 1);
                                    }
                                }
                                eladokozadoszam = elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceHead")
                                    ?.Element(ns + "supplierInfo")
                                    ?.Element(ns + "communityVatNumber")
                                    ?.Value;
                                // Dashes are removed from the bank account, so `11111111-22222222`
                                // becomes `1111111122222222`. A missing account leaves `null`, and
                                // a new partner then gets `""` as its bank.
                                eladobank = elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceHead")
                                    ?.Element(ns + "supplierInfo")
                                    ?.Element(ns + "supplierBankAccountNumber")
                                    ?.Value.Replace("-", "");
                                // On the 2.0 path, tax number, group number and address come from
                                // this invoice's `supplierInfo`, so each batch entry can carry its
                                // own partner data. The 3.0 path already filled these fields from
                                // the XPath queries before the loop.
                                if (namespace_version == "http://schemas.nav.gov.hu/OSA/2.0/data")
                                {
                                    edoszam = elemek
                                        .Element(ns + "invoice")
                                        .Element(ns + "invoiceHead")
                                        ?.Element(ns + "supplierInfo")
                                        ?.Element(ns + "supplierTaxNumber")
                                        ?.Element(ns + "taxpayerId")
                                        ?.Value;
                                    // The `vatCode` and `countyCode` parts are added only when
                                    // `vatCode` has a value. This gives the same `12345678-2-41`
                                    // shape as on the 3.0 path.
                                    if (
                                        elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "supplierInfo")
                                            ?.Element(ns + "supplierTaxNumber")
                                            ?.Element(ns + "vatCode")
                                            ?.Value != null
                                    )
                                    {
                                        edoszam += "-";
                                        edoszam += elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "supplierInfo")
                                            ?.Element(ns + "supplierTaxNumber")
                                            ?.Element(ns + "vatCode")
                                            ?.Value;
                                        edoszam += "-";
                                        edoszam += elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "supplierInfo")
                                            ?.Element(ns + "supplierTaxNumber")
                                            ?.Element(ns + "countyCode")
                                            ?.Value;
                                    }
                                    groupMemberTaxNumber = elemek
                                        .Element(ns + "invoice")
                                        .Element(ns + "invoiceHead")
                                        ?.Element(ns + "supplierInfo")
                                        ?.Element(ns + "groupMemberTaxNumber")
                                        ?.Element(ns + "taxpayerId")
                                        ?.Value;
                                    // A `simpleAddress` element, even with empty text, selects the
                                    // simple form. Without one, the detailed-address reads run. If
                                    // those elements are absent too, `vevoCimszam` and `vevoCim`
                                    // become `null`, while `vevoCimHely` holds just the two
                                    // joining spaces.
                                    if (
                                        elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "supplierInfo")
                                            ?.Element(ns + "supplierAddress")
                                            ?.Element(ns + "simpleAddress")
                                            ?.Value != null
                                    )
                                    {
                                        vevoCimszam = elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "supplierInfo")
                                            ?.Element(ns + "supplierAddress")
                                            ?.Element(ns + "simpleAddress")
                                            ?.Element(ns + "postalCode")
                                            ?.Value;
                                        vevoCim = elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "supplierInfo")
                                            ?.Element(ns + "supplierAddress")
                                            ?.Element(ns + "simpleAddress")
                                            ?.Element(ns + "city")
                                            ?.Value;
                                        vevoCimHely = elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "supplierInfo")
                                            ?.Element(ns + "supplierAddress")
                                            ?.Element(ns + "simpleAddress")
                                            ?.Element(ns + "additionalAddressDetail")
                                            ?.Value;
                                    }
                                    else
                                    {
                                        vevoCimszam = elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "supplierInfo")
                                            ?.Element(ns + "supplierAddress")
                                            ?.Element(ns + "detailedAddress")
                                            ?.Element(ns + "postalCode")
                                            ?.Value;
                                        vevoCim = elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "supplierInfo")
                                            ?.Element(ns + "supplierAddress")
                                            ?.Element(ns + "detailedAddress")
                                            ?.Element(ns + "city")
                                            ?.Value;
                                        vevoCimHely = elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "supplierInfo")
                                            ?.Element(ns + "supplierAddress")
                                            ?.Element(ns + "detailedAddress")
                                            ?.Element(ns + "streetName")
                                            ?.Value;
                                        // The detailed address is joined with single spaces:
                                        // street, public place category, house number.
                                        vevoCimHely += " ";
                                        vevoCimHely += elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "supplierInfo")
                                            ?.Element(ns + "supplierAddress")
                                            ?.Element(ns + "detailedAddress")
                                            ?.Element(ns + "publicPlaceCategory")
                                            ?.Value;
                                        vevoCimHely += " ";
                                        vevoCimHely += elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "supplierInfo")
                                            ?.Element(ns + "supplierAddress")
                                            ?.Element(ns + "detailedAddress")
                                            ?.Element(ns + "number")
                                            ?.Value;
                                    }
                                }
                            }
                            else
                            {
                                // Outbound invoices take the customer as the partner. The name is
                                // upper-cased and one trailing dot is dropped, as on the supplier
                                // side.
                                eladoneve = elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceHead")
                                    ?.Element(ns + "customerInfo")
                                    ?.Element(ns + "customerName")
                                    ?.Value.ToUpper();
                                if (!string.IsNullOrEmpty(eladoneve))
                                {
                                    if (eladoneve.EndsWith("."))
                                    {
                                        eladoneve = eladoneve.Remove(eladoneve.Length - 1, 1);
                                    }
                                }
                                // An invoice with no `customerName` element is stored under the
                                // fixed name `MAGÁNSZEMÉLY`. An element with empty text stays
                                // `""`, because only `null` is replaced.
                                if (eladoneve == null)
                                {
                                    eladoneve = "MAGÁNSZEMÉLY";
                                }
                                // The community VAT number is first read from the nested
                                // `customerVatData` layout. On the 2.0 path, the block below
                                // overwrites it with the value taken directly from `customerInfo`.
                                eladokozadoszam = elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceHead")
                                    ?.Element(ns + "customerInfo")
                                    ?.Element(ns + "customerVatData")
                                    ?.Element(ns + "communityVatNumber")
                                    ?.Value;
                                eladobank = elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceHead")
                                    ?.Element(ns + "supplierInfo")
                                    ?.Element(ns + "customerBankAccountNumber")
                                    ?.Value.Replace("-", "");
                                // 2.0-only customer fields: the group number, the community VAT
                                // number, the bank account without dashes, and the tax number
                                // built with the same dash rule. The address is read from
                                // `customerInfo` and replaces what the 3.0 queries would have
                                // supplied.
                                if (namespace_version == "http://schemas.nav.gov.hu/OSA/2.0/data")
                                {
                                    groupMemberTaxNumber = elemek
                                        .Element(ns + "invoice")
                                        .Element(ns + "invoiceHead")
                                        ?.Element(ns + "customerInfo")
                                        ?.Element(ns + "groupMemberTaxNumber")
                                        ?.Element(ns + "taxpayerId")
                                        ?.Value;
                                    eladokozadoszam = elemek
                                        .Element(ns + "invoice")
                                        .Element(ns + "invoiceHead")
                                        ?.Element(ns + "customerInfo")
                                        ?.Element(ns + "communityVatNumber")
                                        ?.Value;
                                    eladobank = elemek
                                        .Element(ns + "invoice")
                                        .Element(ns + "invoiceHead")
                                        ?.Element(ns + "customerInfo")
                                        ?.Element(ns + "customerBankAccountNumber")
                                        ?.Value.Replace("-", "");
                                    edoszam = elemek
                                        .Element(ns + "invoice")
                                        .Element(ns + "invoiceHead")
                                        ?.Element(ns + "customerInfo")
                                        ?.Element(ns + "customerTaxNumber")
                                        ?.Element(ns + "taxpayerId")
                                        ?.Value;
                                    if (
                                        elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "customerInfo")
                                            ?.Element(ns + "customerTaxNumber")
                                            ?.Element(ns + "vatCode")
                                            ?.Value != null
                                    )
                                    {
                                        edoszam += "-";
                                        edoszam += elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "customerInfo")
                                            ?.Element(ns + "customerTaxNumber")
                                            ?.Element(ns + "vatCode")
                                            ?.Value;
                                        edoszam += "-";
                                        edoszam += elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "customerInfo")
                                            ?.Element(ns + "customerTaxNumber")
                                            ?.Element(ns + "countyCode")
                                            ?.Value;
                                    }
                                    // The address form is chosen in the same way as on the
                                    // supplier side: a `simpleAddress` element wins, otherwise
                                    // `detailedAddress` parts are joined with spaces.
                                    if (
                                        elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "customerInfo")
                                            ?.Element(ns + "customerAddress")
                                            ?.Element(ns + "simpleAddress")
                                            ?.Value != null
                                    )
                                    {
                                        vevoCimszam = elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "customerInfo")
                                            ?.Element(ns + "customerAddress")
                                            ?.Element(ns + "simpleAddress")
                                            ?.Element(ns + "postalCode")
                                            ?.Value;
                                        vevoCim = elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "customerInfo")
                                            ?.Element(ns + "customerAddress")
                                            ?.Element(ns + "simpleAddress")
                                            ?.Element(ns + "city")
                                            ?.Value;
                                        vevoCimHely = elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "customerInfo")
                                            ?.Element(ns + "customerAddress")
                                            ?.Element(ns + "simpleAddress")
                                            ?.Element(ns + "additionalAddressDetail")
                                            ?.Value;
                                    }
                                    else
                                    {
                                        vevoCimszam = elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "customerInfo")
                                            ?.Element(ns + "customerAddress")
                                            ?.Element(ns + "detailedAddress")
                                            ?.Element(ns + "postalCode")
                                            ?.Value;
                                        vevoCim = elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "customerInfo")
                                            ?.Element(ns + "customerAddress")
                                            ?.Element(ns + "detailedAddress")
                                            ?.Element(ns + "city")
                                            ?.Value;
                                        vevoCimHely = elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "customerInfo")
                                            ?.Element(ns + "customerAddress")
                                            ?.Element(ns + "detailedAddress")
                                            ?.Element(ns + "streetName")
                                            ?.Value;
                                        vevoCimHely += " ";
                                        vevoCimHely += elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "customerInfo")
                                            ?.Element(ns + "customerAddress")
                                            ?.Element(ns + "detailedAddress")
                                            ?.Element(ns + "publicPlaceCategory")
                                            ?.Value;
                                        vevoCimHely += " ";
                                        vevoCimHely += elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "customerInfo")
                                            ?.Element(ns + "customerAddress")
                                            ?.Element(ns + "detailedAddress")
                                            ?.Element(ns + "number")
                                            ?.Value;
                                    }
                                }
                            }
                            // Holds the text of `summarySimplified`, or `null` when the invoice
                            // has a normal summary. Non-null selects the simplified line branch
                            // below, which derives net and VAT amounts from gross amounts.
                            String NekLakossagi = elemek
                                .Element(ns + "invoice")
                                .Element(ns + "invoiceSummary")
                                ?.Element(ns + "summarySimplified")
                                ?.Value;
                            // `bool.Parse` accepts `true` or `false` in any letter case; a missing
                            // element gives `false`. Any other text, such as `1`, throws and sends
                            // the whole import to the general catch. This value and the next two
                            // are used only for a newly created `Partner`.
                            bool? puafa =
                                elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceHead")
                                    ?.Element(ns + "invoiceDetail")
                                    ?.Element(ns + "cashAccountingIndicator")
                                    ?.Value != null
                                    ? bool.Parse(
                                        elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "invoiceDetail")
                                            ?.Element(ns + "cashAccountingIndicator")
                                            ?.Value
                                    )
                                    : false;
                            bool? kata =
                                elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceHead")
                                    ?.Element(ns + "invoiceDetail")
                                    ?.Element(ns + "smallBusinessIndicator")
                                    ?.Value != null
                                    ? bool.Parse(
                                        elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "invoiceDetail")
                                            ?.Element(ns + "smallBusinessIndicator")
                                            ?.Value
                                    )
                                    : false;
                            bool? palanyi =
                                elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceHead")
                                    ?.Element(ns + "supplierInfo")
                                    ?.Element(ns + "individualExemption")
                                    ?.Value != null
                                    ? bool.Parse(
                                        elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "supplierInfo")
                                            ?.Element(ns + "individualExemption")
                                            ?.Value
                                    )
                                    : false;
                            // Net plus VAT in HUF from the normal summary, parsed with the
                            // invariant culture so `.` is the decimal separator whatever the
                            // Windows locale is. `10000.00` and `2700.00` give `12700.00`. If
                            // either value is missing or empty the result is `0`. It is used below
                            // only as a fallback for the header's gross HUF.
                            string X16 =
                                elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceSummary")
                                    ?.Element(ns + "summaryNormal")
                                    ?.Element(ns + "invoiceNetAmountHUF")
                                    ?.Value;
                            string X17 =
                                elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceSummary")
                                    ?.Element(ns + "summaryNormal")
                                    ?.Element(ns + "invoiceVatAmountHUF")
                                    ?.Value;
                            decimal LekVegosszegHUF =
                                !string.IsNullOrEmpty(X16) && !string.IsNullOrEmpty(X17)
                                    ? Decimal.Parse(
                                        X16,
                                        System.Globalization.CultureInfo.InvariantCulture
                                    ) +
                                      Decimal.Parse(X17, System.Globalization.CultureInfo.InvariantCulture)
                                    : 0;
                            // Collects the original invoice number of an advance payment. The 3.0
                            // layout nests it under `advanceData/advancePaymentData`, while 2.0
                            // puts it directly on the line. The last non-empty value over all
                            // lines wins, and it becomes `RendszerezettSzlaszam`.
                            IEnumerable<XElement> tag0 = elemek.Elements(ns + "invoice");
                            String elozmeny = "";
                            tag0 = tag0.Elements(ns + "invoiceLines");
                            tag0 = tag0?.Elements(ns + "line");
                            foreach (
                                var r in tag0.Select(x => new
                                {
                                    elozmeny =
                                        namespace_version == "http://schemas.nav.gov.hu/OSA/3.0/data"
                                            ? x.Element(ns + "advanceData")
                                                ?.Element(ns + "advancePaymentData")
                                                ?.Element(ns + "advanceOriginalInvoice")
                                                ?.Value
                                            : x.Element(ns + "advanceOriginalInvoice")?.Value
                                })
                            )
                            {
                                if (!string.IsNullOrEmpty(r.elozmeny))
                                {
                                    elozmeny = r.elozmeny;
                                }
                            }
                            // Starts from the same cash-accounting flag as `puafa`, but the
                            // `puafa_chk` setting equal to `"1"` forces it to `true`. This forced
                            // value goes to the header's `PenzugyiAfa`, while a new partner gets
                            // the unforced `puafa`.
                            bool? puafa_kieg =
                                elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceHead")
                                    ?.Element(ns + "invoiceDetail")
                                    ?.Element(ns + "cashAccountingIndicator")
                                    ?.Value != null
                                    ? bool.Parse(
                                        elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceHead")
                                            ?.Element(ns + "invoiceDetail")
                                            ?.Element(ns + "cashAccountingIndicator")
                                            ?.Value
                                    )
                                    : false;
                            if (
                                _context.AlapBeallitas
                                    .Where(b => b.Megnevezes == "puafa_chk")
                                    .FirstOrDefault()
                                    .Ertek == "1"
                            )
                            {
                                puafa_kieg = true;
                            }
                            // Header row for this invoice. `BizonylatId` starts at `0` and
                            // `VevoSzallJelzes` holds the `S`/`V` direction letter.
                            Ixnenex.Model.BeolvSzamlak Szamlak = new Ixnenex.Model.BeolvSzamlak();
                            Szamlak.VevoSzallJelzes = irany2;
                            Szamlak.BizonylatId = 0;
                            // Invoice numbers longer than 29 characters are cut to their first 30,
                            // so a 35-character number keeps 30.
                            Szamlak.Szlasorszam =
                                invoiceNum.Value.Length < 30
                                    ? invoiceNum.Value
                                    : invoiceNum.Value.Substring(0, 30);
                            // `DateTime.Parse` uses the current culture, and it also accepts the
                            // schema's year-month-day form with dashes.
                            Szamlak.Szladatum = DateTime.Parse(szamlaKelte.Value);
                            Szamlak.EredetiSzlaszam = elemek
                                .Element(ns + "invoice")
                                .Element(ns + "invoiceReference")
                                ?.Element(ns + "originalInvoiceNumber")
                                ?.Value;
                            Szamlak.RendszerezettSzlaszam =
                                string.IsNullOrEmpty(elozmeny)
                                    ? ""
                                    : elozmeny;
                            Szamlak.LekDatum = lekerd_ido;
                            // The three partner identifiers are joined with `]` separators, and
                            // `null` parts become empty. `12345678-2-41` with no community or
                            // group number is stored as `12345678-2-41]]`.
                            Szamlak.EladoAdoszama =
                                edoszam + "]" + eladokozadoszam + "]" + groupMemberTaxNumber;
                            // The name is limited to 100 characters, as for `PartnerNev`. A `null`
                            // name (supplier side, no `supplierName`) throws here.
                            Szamlak.EladoNev =
                                eladoneve.Length < 100 ? eladoneve : eladoneve.Substring(0, 100);
                            Szamlak.EladoBankszamla = eladobank;
                            Szamlak.Szlatipus = elemek
                                .Element(ns + "invoice")
                                .Element(ns + "invoiceHead")
                                ?.Element(ns + "invoiceDetail")
                                ?.Element(ns + "invoiceCategory")
                                ?.Value;
                            // `Teljdatum` is parsed from `invoiceDeliveryDate`, and `Esedekesseg`
                            // below is parsed from the same element. If the element is missing,
                            // `DateTime.Parse(null)` throws and the import is rolled back.
                            Szamlak.Teljdatum = DateTime.Parse(
                                elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceHead")
                                    ?.Element(ns + "invoiceDetail")
                                    ?.Element(ns + "invoiceDeliveryDate")
                                    ?.Value
                            );
                            Szamlak.Esedekesseg = DateTime.Parse(
                                elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceHead")
                                    ?.Element(ns + "invoiceDetail")
                                    ?.Element(ns + "invoiceDeliveryDate")
                                    ?.Value
                            );
                            // Period start and end, and the accounting delivery date below, are
                            // kept as text with dashes changed to dots, for example `YYYY-MM-DD`
                            // to `YYYY.MM.DD`. A missing element leaves `null`.
                            Szamlak.Teljidoszaktol = elemek
                                .Element(ns + "invoice")
                                .Element(ns + "invoiceHead")
                                ?.Element(ns + "invoiceDetail")
                                ?.Element(ns + "invoiceDeliveryPeriodStart")
                                ?.Value.Replace("-", ".");
                            Szamlak.Teljidoszakig = elemek
                                .Element(ns + "invoice")
                                .Element(ns + "invoiceHead")
                                ?.Element(ns + "invoiceDetail")
                                ?.Element(ns + "invoiceDeliveryPeriodEnd")
                                ?.Value.Replace("-", ".");
                            Szamlak.SzamviteliTelj = elemek
                                .Element(ns + "invoice")
                                .Element(ns + "invoiceHead")
                                ?.Element(ns + "invoiceDetail")
                                ?.Element(ns + "invoiceAccountingDeliveryDate")
                                ?.Value.Replace("-", ".");
                            Szamlak.IdoszakosElszJelzes = elemek
                                .Element(ns + "invoice")
                                .Element(ns + "invoiceHead")
                                ?.Element(ns + "invoiceDetail")
                                ?.Element(ns + "periodicalSettlement")
                                ?.Value;
                            Szamlak.PenzugyiAfa = puafa_kieg;
                            Szamlak.Penznem = elemek
                                .Element(ns + "invoice")
                                .Element(ns + "invoiceHead")
                                ?.Element(ns + "invoiceDetail")
                                ?.Element(ns + "currencyCode")
                                ?.Value;
                            Szamlak.Arfolyam = elemek
                                .Element(ns + "invoice")
                                .Element(ns + "invoiceHead")
                                ?.Element(ns + "invoiceDetail")
                                ?.Element(ns + "exchangeRate")
                                ?.Value;
                            Szamlak.Fiz_mod = elemek
                                .Element(ns + "invoice")
                                .Element(ns + "invoiceHead")
                                ?.Element(ns + "invoiceDetail")
                                ?.Element(ns + "paymentMethod")
                                ?.Value;
                            Szamlak.Fiz_hatarido = elemek
                                .Element(ns + "invoice")
                                .Element(ns + "invoiceHead")
                                ?.Element(ns + "invoiceDetail")
                                ?.Element(ns + "paymentDate")
                                ?.Value;
                            // Gross total in the invoice currency when `invoiceGrossAmount`
                            // exists, otherwise `0`.
                            Szamlak.Vegosszeg =
                                elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceSummary")
                                    ?.Element(ns + "summaryGrossData")
                                    ?.Element(ns + "invoiceGrossAmount")
                                    ?.Value != null
                                    ? Decimal.Parse(
                                        elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceSummary")
                                            ?.Element(ns + "summaryGrossData")
                                            ?.Element(ns + "invoiceGrossAmount")
                                            ?.Value,
                                        CultureInfo.InvariantCulture
                                    )
                                    : 0;
                            // Gross total in HUF. When `invoiceGrossAmountHUF` is absent, it falls
                            // back to summary net plus VAT computed above, which can itself be
                            // `0`. The normal line branch checks for that `0` to choose which
                            // total the lines are reconciled against.
                            Szamlak.Vegosszeghuf =
                                elemek
                                    .Element(ns + "invoice")
                                    .Element(ns + "invoiceSummary")
                                    ?.Element(ns + "summaryGrossData")
                                    ?.Element(ns + "invoiceGrossAmountHUF")
                                    ?.Value != null
                                    ? Decimal.Parse(
                                        elemek
                                            .Element(ns + "invoice")
                                            .Element(ns + "invoiceSummary")
                                            ?.Element(ns + "summaryGrossData")
                                            ?.Element(ns + "invoiceGrossAmountHUF")
                                            ?.Value,
                                        CultureInfo.InvariantCulture
                                    )
                                    : LekVegosszegHUF;
                            // Saving the header here lets Entity Framework fill in
                            // `Szamlak.BeolvSzamlakId`, which each line row needs. The insert is
                            // still part of the open transaction.
                            _context.BeolvSzamlak.Add(Szamlak);
                            _context.SaveChanges();
                            String mertekegyseg = "";
                            // Invoices with a simplified summary give gross amounts and a VAT
                            // content ratio per line, so net and VAT are derived. Normal invoices
                            // give net amounts and VAT rates or amounts.
                            if (NekLakossagi != null)
                            {
                                IEnumerable<XElement> tag = elemek.Elements(ns + "invoice");
                                tag = tag.Elements(ns + "invoiceLines");
                                tag = tag?.Elements(ns + "line");
                                // `s` is a deferred query: the two `Sum` calls and the `foreach`
                                // each run the projection again over the lines. A missing or
                                // malformed amount therefore throws at whichever of them runs
                                // first.
                                var s = tag.Select(r =>
                                {
                                    // The line's amounts sit under `lineAmountsSimplified`. On 3.0
                                    // the VAT content ratio is `lineVatRate/vatContent`; on 2.0 it
                                    // is `lineVatContent`. The VAT-case fields read
                                    // `lineAmountsNormal` on the 2.0 path.
                                    bool nav3 = namespace_version == "http://schemas.nav.gov.hu/OSA/3.0/data";
                                    XElement osszegek = r.Element(ns + "lineAmountsSimplified");
                                    XElement afakulcs = osszegek?.Element(ns + "lineVatRate");
                                    XElement normalKulcs = r.Element(ns + "lineAmountsNormal")?.Element(ns + "lineVatRate");
                                    string bruttoSzoveg = osszegek?.Element(ns + "lineGrossAmountSimplified")?.Value;
                                    string bruttoHufSzoveg = osszegek?.Element(ns + "lineGrossAmountSimplifiedHUF")?.Value;
                                    string afaTartalom = afakulcs?.Element(ns + "vatContent")?.Value;
                                    string sorAfaTartalom = osszegek?.Element(ns + "lineVatContent")?.Value;
                                    // Net = gross minus VAT, with VAT = gross × VAT content
                                    // rounded to whole units. Gross `12700` with content `0.2126`
                                    // gives VAT `2700.02`, rounded to `2700`, and net `10000`. On
                                    // 3.0 without `vatContent`, net equals gross and VAT is `0`.
                                    // `Decimal.Round` rounds halves to even, so `1250.5` becomes
                                    // `1250`.
                                    return new
                                    {
                                        elolegjeloles = nav3
                                            ? r.Element(ns + "advanceData")?.Element(ns + "advanceIndicator")?.Value
                                            : r.Element(ns + "advanceIndicator")?.Value,
                                        termeknev = r.Element(ns + "lineDescription")?.Value,
                                        menny = r.Element(ns + "quantity")?.Value,
                                        mertekegys = r.Element(ns + "unitOfMeasure")?.Value,
                                        termKodKat = r.Element(ns + "productCodes")
                                            ?.Element(ns + "productCode")
                                            ?.Element(ns + "productCodeCategory")
                                            ?.Value,
                                        termKodErt = r.Element(ns + "productCodes")
                                            ?.Element(ns + "productCode")
                                            ?.Element(ns + "productCodeValue")
                                            ?.Value,
                                        sajatTermKodErt = r.Element(ns + "productCodes")
                                            ?.Element(ns + "productCode")
                                            ?.Element(ns + "productCodeOwnValue")
                                            ?.Value,
                                        nettoegysar = r.Element(ns + "unitPrice")?.Value,
                                        nettoar = nav3
                                            ? afaTartalom != null
                                                ? (decimal?)(
                                                    Decimal.Parse(bruttoSzoveg, CultureInfo.InvariantCulture)
                                                    - Decimal.Round(
                                                        Decimal.Parse(bruttoSzoveg, CultureInfo.InvariantCulture)
                                                        * Decimal.Parse(afaTartalom, CultureInfo.InvariantCulture),
                                                        0
                                                    )
                                                )
                                                : Decimal.Parse(bruttoSzoveg, CultureInfo.InvariantCulture)
                                            : Decimal.Parse(bruttoSzoveg, CultureInfo.InvariantCulture)
                                              - Decimal.Round(
                                                  Decimal.Parse(sorAfaTartalom, CultureInfo.InvariantCulture)
                                                  * Decimal.Parse(bruttoSzoveg, CultureInfo.InvariantCulture),
                                                  0
                                              ),
                                        nettoarhuf = nav3
                                            ? afaTartalom != null
                                                ? (decimal?)(
                                                    Decimal.Parse(bruttoHufSzoveg, CultureInfo.InvariantCulture)
                                                    - Decimal.Round(
                                                        Decimal.Parse(bruttoHufSzoveg, CultureInfo.InvariantCulture)
                                                        * Decimal.Parse(afaTartalom, CultureInfo.InvariantCulture),
                                                        0
                                                    )
                                                )
                                                : Decimal.Parse(bruttoHufSzoveg, CultureInfo.InvariantCulture)
                                            : Decimal.Parse(bruttoHufSzoveg, CultureInfo.InvariantCulture)
                                              - Decimal.Round(
                                                  Decimal.Parse(sorAfaTartalom, CultureInfo.InvariantCulture)
                                                  * Decimal.Parse(bruttoHufSzoveg, CultureInfo.InvariantCulture)
                                              ),
                                        adokulcs = nav3 ? afaTartalom : sorAfaTartalom,
                                        adokulcs1 = nav3
                                            ? afakulcs?.Element(ns + "vatExemption")?.Element(ns + "case")?.Value
                                            : normalKulcs?.Element(ns + "vatExemption")?.Value,
                                        adokulcs2 = nav3
                                            ? afakulcs?.Element(ns + "vatOutOfScope")?.Element(ns + "case")?.Value
                                            : normalKulcs?.Element(ns + "vatOutOfScope")?.Value,
                                        adokulcs3 = nav3
                                            ? afakulcs?.Element(ns + "vatPercentage")?.Value
                                            : normalKulcs?.Element(ns + "vatPercentage")?.Value,
                                        adokulcs4 = nav3
                                            ? afakulcs?.Element(ns + "vatDomesticReverseCharge")?.Value
                                            : normalKulcs?.Element(ns + "vatDomesticReverseCharge")?.Value,
                                        adokulcs5 = nav3
                                            ? afakulcs?.Element(ns + "marginSchemeIndicator")?.Value
                                            : normalKulcs?.Element(ns + "marginSchemeVat")?.Value,
                                        adokulcs6 = nav3
                                            ? afakulcs?.Element(ns + "vatAmountMismatch")?.Element(ns + "vatRate")?.Value
                                            : "",
                                        adokulcs7 = nav3
                                            ? afakulcs?.Element(ns + "noVatCharge")?.Value
                                            : normalKulcs?.Element(ns + "marginSchemeNoVat")?.Value,
                                        adoertek = nav3
                                            ? afaTartalom != null
                                                ? Decimal.Round(
                                                    Decimal.Parse(bruttoSzoveg, CultureInfo.InvariantCulture)
                                                    * Decimal.Parse(afaTartalom, CultureInfo.InvariantCulture),
                                                    0
                                                )
                                                : 0
                                            : Decimal.Round(
                                                Decimal.Parse(sorAfaTartalom, CultureInfo.InvariantCulture)
                                                * Decimal.Parse(bruttoSzoveg, CultureInfo.InvariantCulture),
                                                0
                                            ),
                                        adoertekhuf = nav3
                                            ? afaTartalom != null
                                                ? Decimal.Round(
                                                    Decimal.Parse(bruttoHufSzoveg, CultureInfo.InvariantCulture)
                                                    * Decimal.Parse(afaTartalom, CultureInfo.InvariantCulture),
                                                    0
                                                )
                                                : 0
                                            : Decimal.Round(
                                                Decimal.Parse(sorAfaTartalom, CultureInfo.InvariantCulture)
                                                * Decimal.Parse(bruttoHufSzoveg, CultureInfo.InvariantCulture),
                                                0
                                            ),
                                        brutto = Decimal.Parse(bruttoSzoveg, CultureInfo.InvariantCulture),
                                        bruttohuf = Decimal.Parse(bruttoHufSzoveg, CultureInfo.InvariantCulture),
                                        discountleiras = r.Element(ns + "lineDiscountData")
                                            ?.Element(ns + "discountDescription")
                                            ?.Value,
                                        discountertek = r.Element(ns + "lineDiscountData")
                                            ?.Element(ns + "discountValue")
                                            ?.Value
                                    };
                                });
                                // Line totals in HUF, rounded to whole units. `Sum` over
                                // `decimal?` skips nulls, and `?? 0` covers the net sum.
                                decimal X_17 = s.Sum(b => b.nettoarhuf) ?? 0;
                                decimal X_17_2 = Decimal.Round(X_17, 0);
                                decimal X_19_2 = Decimal.Round(
                                    s.Sum(b => b.adoertekhuf),
                                    0
                                );
                                decimal? AFSz_HUF =
                                    Decimal.Round(
                                        X_17_2 + X_19_2,
                                        2
                                    );
                                // Adds `vatContentGrossAmountHUF` from every `summarySimplified`
                                // element, one per VAT content. A missing value makes
                                // `Decimal.Parse(null)` throw.
                                decimal X_30 = elemek
                                    .Elements(ns + "invoice")
                                    .Elements(ns + "invoiceSummary")
                                    .Elements(ns + "summarySimplified")
                                    .Sum(r => Decimal.Parse(
                                        r.Element(ns + "vatContentGrossAmountHUF")?.Value,
                                        CultureInfo.InvariantCulture
                                    ));
                                // Difference between the summary gross and the line totals. A
                                // summary of `12701` against lines of `10000` net and `2700` VAT
                                // gives `1`.
                                decimal? kulonbozet = X_30 - AFSz_HUF;
                                bool korrigalva = false;
                                foreach (var c in s)
                                {
                                    // Maps the schema's unit codes to Hungarian unit names. Any
                                    // other code, or a missing one, leaves `mertekegyseg` as it
                                    // was before this line, starting from `""` for the first line.
                                    mertekegyseg =
                                        c.mertekegys == "PIECE"
                                            ? "Darab"
                                        : c.mertekegys == "KILOGRAM"
                                            ? "Kilógramm"
                                        : c.mertekegys == "TON"
                                            ? "Tonna"
                                        : c.mertekegys == "KWH"
                                            ? "Kilowatt óra"
                                        : c.mertekegys == "DAY"
                                            ? "Nap"
                                        : c.mertekegys == "HOUR"
                                            ? "Óra"
                                        : c.mertekegys == "MINUTE"
                                            ? "Perc"
                                        : c.mertekegys == "MONTH"
                                            ? "Hónap"
                                        : c.mertekegys == "LITER"
                                            ? "Liter"
                                        : c.mertekegys == "KILOMETER"
                                            ? "Kilométer"
                                        : c.mertekegys == "CUBIC_METER"
                                            ? "Köbméter"
                                        : c.mertekegys == "METER"
                                            ? "Méter"
                                        : c.mertekegys == "LINEAR_METER"
                                            ? "Folyóméter"
                                        : c.mertekegys == "CARTON"
                                            ? "Karton"
                                        : c.mertekegys == "PACK"
                                            ? "Csomag"
                                        : c.mertekegys == "OWN"
                                            ? "Saját mennyiségi egys."
                                        : mertekegyseg;
                                    // `Status` becomes `"van"` only when the line has a
                                    // `discountValue`; otherwise it stays `null`.
                                    string Status = null;
                                    if (c.discountertek != null)
                                    {
                                        Status = "van";
                                    }
                                    // Each field is stored twice: the plain one may be changed by
                                    // the reconciliation below, while the `Er`-prefixed copy keeps
                                    // the computed value. The exception is the reconciled line,
                                    // where both copies get the new numbers.
                                    Ixnenex.Model.BeolvSzamlakTetel Sz_tetel =
                                        new Ixnenex.Model.BeolvSzamlakTetel()
                                        {
                                            BeolvSzamlakId = Szamlak.BeolvSzamlakId,
                                            VSzJelzes = irany2,
                                            Termeknev = c.termeknev,
                                            Menny = c.menny,
                                            Mertekegys = mertekegyseg,
                                            TermKodKat = c.termKodKat,
                                            TermKodErt = c.termKodErt,
                                            SajatTermKodErt = c.sajatTermKodErt,
                                            Nettoar = c.nettoar,
                                            Nettoarhuf = c.nettoarhuf,
                                            Nettoegysar = c.nettoegysar,
                                            Adokulcs = c.adokulcs != null
                                                ? c.adokulcs
                                                : c.adokulcs1 != null
                                                    ? c.adokulcs1
                                                : c.adokulcs2 != null
                                                    ? c.adokulcs2
                                                : c.adokulcs3 != null
                                                    ? c.adokulcs3
                                                : c.adokulcs4 != null
                                                    ? c.adokulcs4
                                                : c.adokulcs5 != null
                                                    ? c.adokulcs5
                                                : c.adokulcs6 != null
                                                    ? c.adokulcs6
                                                : c.adokulcs7 != null
                                                    ? c.adokulcs7
                                                : "",
                                            Adoertek = c.adoertek,
                                            Adoertekhuf = c.adoertekhuf,
                                            Bruttoar = c.brutto,
                                            Bruttoarhuf = c.bruttohuf,
                                            DiscountDesc = c.discountleiras,
                                            DiscountValue = c.discountertek,
                                            Status = Status,
                                            Elolegjel =
                                                c.elolegjeloles == "true"
                                                    ? c.nettoar >= 0 ? 1 : 2
                                                    : 0,
                                            ErNettoar = c.nettoar,
                                            ErNettoarhuf = c.nettoarhuf,
                                            ErAdoertek = c.adoertek,
                                            ErAdoertekhuf = c.adoertekhuf,
                                            ErBruttoar = c.brutto,
                                            ErBruttoarhuf = c.bruttohuf,
                                        };
                                    // The whole difference is put onto the first line that has a
                                    // VAT content. Its VAT grows by the difference, its net is
                                    // recomputed so it stays the same, and its gross grows by the
                                    // difference. With `12700` gross, `2700` VAT and a difference
                                    // of `1`: VAT `2701`, net `12700 + 1 - 2701 = 10000`, gross
                                    // `12701`. `korrigalva` limits this to one line.
                                    if (kulonbozet != 0 && !korrigalva && c.adokulcs != null)
                                    {
                                        Sz_tetel.Adoertekhuf = Sz_tetel.ErAdoertekhuf =
                                            Sz_tetel.Adoertekhuf + kulonbozet;
                                        Sz_tetel.Nettoarhuf = Sz_tetel.ErNettoarhuf =
                                            Sz_tetel.Bruttoarhuf + kulonbozet - Sz_tetel.Adoertekhuf;
                                        Sz_tetel.Bruttoarhuf = Sz_tetel.ErBruttoarhuf =
                                            Sz_tetel.Nettoarhuf + Sz_tetel.Adoertekhuf;
                                        korrigalva = true;
                                    }
                                    // Lines are only added here. They are written by the
                                    // `SaveChanges` after the partner step, inside the same
                                    // transaction.
                                    _context.BeolvSzamlakTetel.Add(Sz_tetel);
                                }
                            }
                            else
                            {
                                // Normal lines: amounts come from `lineAmountsNormal`. The net
                                // text in invoice currency and in HUF is required, because
                                // `Decimal.Parse` throws on a missing value.
                                IEnumerable<XElement> tag = elemek.Elements(ns + "invoice");
                                tag = tag.Elements(ns + "invoiceLines");
                                tag = tag?.Elements(ns + "line");
                                var s = tag.Select(r =>
                                {
                                    bool nav3 = namespace_version == "http://schemas.nav.gov.hu/OSA/3.0/data";
                                    XElement osszegek = r.Element(ns + "lineAmountsNormal");
                                    XElement afakulcs = osszegek?.Element(ns + "lineVatRate");
                                    XElement afaAdat = osszegek?.Element(ns + "lineVatData");
                                    string nettoSzoveg = osszegek
                                        ?.Element(ns + "lineNetAmountData")
                                        ?.Element(ns + "lineNetAmount")
                                        ?.Value;
                                    string nettoHufSzoveg = osszegek
                                        ?.Element(ns + "lineNetAmountData")
                                        ?.Element(ns + "lineNetAmountHUF")
                                        ?.Value;
                                    string afaSzazalek = afakulcs?.Element(ns + "vatPercentage")?.Value;
                                    // VAT is taken from `lineVatData` when present. Otherwise it
                                    // is net × `vatPercentage`, rounded to whole units, or `0`
                                    // when there is no percentage; gross is net plus that VAT. Net
                                    // `10000` at `0.27` gives VAT `2700` and gross `12700`.
                                    return new
                                    {
                                        elolegjeloles = nav3
                                            ? r.Element(ns + "advanceData")?.Element(ns + "advanceIndicator")?.Value
                                            : r.Element(ns + "advanceIndicator")?.Value,
                                        termeknev = r.Element(ns + "lineDescription")?.Value,
                                        menny = r.Element(ns + "quantity")?.Value,
                                        mertekegys = r.Element(ns + "unitOfMeasure")?.Value,
                                        termKodKat = r.Element(ns + "productCodes")
                                            ?.Element(ns + "productCode")
                                            ?.Element(ns + "productCodeCategory")
                                            ?.Value,
                                        termKodErt = r.Element(ns + "productCodes")
                                            ?.Element(ns + "productCode")
                                            ?.Element(ns + "productCodeValue")
                                            ?.Value,
                                        sajatTermKodErt = r.Element(ns + "productCodes")
                                            ?.Element(ns + "productCode")
                                            ?.Element(ns + "productCodeOwnValue")
                                            ?.Value,
                                        nettoegysar = r.Element(ns + "unitPrice")?.Value,
                                        nettoar = Decimal.Parse(nettoSzoveg, CultureInfo.InvariantCulture),
                                        nettoarhuf = Decimal.Parse(nettoHufSzoveg, CultureInfo.InvariantCulture),
                                        adokulcs = afaSzazalek,
                                        adokulcs2 = nav3
                                            ? afakulcs?.Element(ns + "vatExemption")?.Element(ns + "case")?.Value
                                            : afakulcs?.Element(ns + "vatExemption")?.Value,
                                        adokulcs3 = nav3
                                            ? afakulcs?.Element(ns + "vatOutOfScope")?.Element(ns + "case")?.Value
                                            : afakulcs?.Element(ns + "vatOutOfScope")?.Value == "true"
                                                ? "THK"
                                                : "",
                                        adokulcs4 = afakulcs?.Element(ns + "vatDomesticReverseCharge")?.Value == "true"
                                            ? "FAD"
                                            : "",
                                        adokulcs5 = nav3
                                            ? afakulcs?.Element(ns + "marginSchemeIndicator")?.Value
                                            : afakulcs?.Element(ns + "marginSchemeVat")?.Value,
                                        adokulcs6 = afakulcs?.Element(ns + "vatAmountMismatch")?.Element(ns + "vatRate")?.Value
                                            + afakulcs?.Element(ns + "vatAmountMismatch")?.Element(ns + "case")?.Value,
                                        adokulcs7 = nav3
                                            ? afakulcs?.Element(ns + "noVatCharge")?.Value
                                            : afakulcs?.Element(ns + "marginSchemeNoVat")?.Value,
                                        adoertek = afaAdat?.Value != null
                                            ? (decimal?)Decimal.Parse(
                                                afaAdat?.Element(ns + "lineVatAmount")?.Value,
                                                CultureInfo.InvariantCulture
                                            )
                                            : !string.IsNullOrEmpty(afaSzazalek)
                                                ? Decimal.Round(
                                                    Decimal.Parse(nettoSzoveg, CultureInfo.InvariantCulture)
                                                    * Decimal.Parse(afaSzazalek, CultureInfo.InvariantCulture),
                                                    0
                                                )
                                                : 0,
                                        adoertekhuf = afaAdat?.Value != null
                                            ? (decimal?)Decimal.Parse(
                                                afaAdat?.Element(ns + "lineVatAmountHUF")?.Value,
                                                CultureInfo.InvariantCulture
                                            )
                                            : !string.IsNullOrEmpty(afaSzazalek)
                                                ? Decimal.Round(
                                                    Decimal.Parse(nettoHufSzoveg, CultureInfo.InvariantCulture)
                                                    * Decimal.Parse(afaSzazalek, CultureInfo.InvariantCulture),
                                                    0
                                                )
                                                : 0,
                                        brutto = afaAdat?.Value != null
                                            ? (decimal?)(
                                                Decimal.Parse(nettoSzoveg, CultureInfo.InvariantCulture)
                                                + Decimal.Parse(
                                                    afaAdat?.Element(ns + "lineVatAmount")?.Value,
                                                    CultureInfo.InvariantCulture
                                                )
                                            )
                                            : !string.IsNullOrEmpty(afaSzazalek)
                                                ? Decimal.Parse(nettoSzoveg, CultureInfo.InvariantCulture)
                                                  + Decimal.Round(
                                                      Decimal.Parse(nettoSzoveg, CultureInfo.InvariantCulture)
                                                      * Decimal.Parse(afaSzazalek, CultureInfo.InvariantCulture),
                                                      0
                                                  )
                                                : Decimal.Parse(nettoSzoveg, CultureInfo.InvariantCulture),
                                        bruttohuf = afaAdat?.Value != null
                                            ? (decimal?)(
                                                Decimal.Parse(nettoHufSzoveg, CultureInfo.InvariantCulture)
                                                + Decimal.Parse(
                                                    afaAdat?.Element(ns + "lineVatAmountHUF")?.Value,
                                                    CultureInfo.InvariantCulture
                                                )
                                            )
                                            : !string.IsNullOrEmpty(afaSzazalek)
                                                ? Decimal.Parse(nettoHufSzoveg, CultureInfo.InvariantCulture)
                                                  + Decimal.Round(
                                                      Decimal.Parse(nettoHufSzoveg, CultureInfo.InvariantCulture)
                                                      * Decimal.Parse(afaSzazalek, CultureInfo.InvariantCulture),
                                                      0
                                                  )
                                                : Decimal.Parse(nettoHufSzoveg, CultureInfo.InvariantCulture),
                                        discountleiras = r.Element(ns + "lineDiscountData")
                                            ?.Element(ns + "discountDescription")
                                            ?.Value,
                                        discountertek = r.Element(ns + "lineDiscountData")
                                            ?.Element(ns + "discountValue")
                                            ?.Value
                                    };
                                });
                                // Line totals in HUF, compared below with the invoice summary.
                                // `Sum` over `decimal?` skips `null` values.
                                decimal? nettoOsszegHuf = s.Sum(b => b.nettoarhuf);
                                decimal? afaOsszegHuf = s.Sum(b => b.adoertekhuf);
                                decimal? tetelOsszegHuf = nettoOsszegHuf + afaOsszegHuf;
                                // Summary net and VAT in HUF. Both must be present, because
                                // `Decimal.Parse` throws on `null`, and the whole import then
                                // rolls back.
                                decimal szamlaNettoHuf = Decimal.Parse(
                                    elemek
                                        .Element(ns + "invoice")
                                        .Element(ns + "invoiceSummary")
                                        ?.Element(ns + "summaryNormal")
                                        ?.Element(ns + "invoiceNetAmountHUF")
                                        ?.Value,
                                    CultureInfo.InvariantCulture
                                );
                                decimal szamlaAfaHuf = Decimal.Parse(
                                    elemek
                                        .Element(ns + "invoice")
                                        .Element(ns + "invoiceSummary")
                                        ?.Element(ns + "summaryNormal")
                                        ?.Element(ns + "invoiceVatAmountHUF")
                                        ?.Value,
                                    CultureInfo.InvariantCulture
                                );
                                decimal szamlaBruttoHuf = szamlaNettoHuf + szamlaAfaHuf;
                                // `Min` over strings skips `null`. It returns `null` only when no
                                // line has a margin-scheme value; otherwise it returns the
                                // alphabetically smallest value.
                                string kulonbozetAdozas = s.Min(b => b.adokulcs5);
                                decimal? kulonbozet = 0;
                                // The difference is reconciled only when no line uses the margin
                                // scheme. The target is the header's gross HUF, or summary net
                                // plus VAT when that header value is `0`. Summary `12701` against
                                // line totals `12700` gives a difference of `1`.
                                if (string.IsNullOrEmpty(kulonbozetAdozas))
                                {
                                    if (Szamlak.Vegosszeghuf == 0)
                                    {
                                        kulonbozet = szamlaBruttoHuf - tetelOsszegHuf;
                                    }
                                    else
                                    {
                                        kulonbozet = Szamlak.Vegosszeghuf - tetelOsszegHuf;
                                    }
                                }
                                bool korrigalva = false;
                                foreach (var c in s)
                                {
                                    // Same unit-code mapping as in the simplified branch. An
                                    // unlisted code keeps the previous value of `mertekegyseg`.
                                    mertekegyseg =
                                        c.mertekegys == "PIECE"
                                            ? "Darab"
                                        : c.mertekegys == "KILOGRAM"
                                            ? "Kilógramm"
                                        : c.mertekegys == "TON"
                                            ? "Tonna"
                                        : c.mertekegys == "KWH"
                                            ? "Kilowatt óra"
                                        : c.mertekegys == "DAY"
                                            ? "Nap"
                                        : c.mertekegys == "HOUR"
                                            ? "Óra"
                                        : c.mertekegys == "MINUTE"
                                            ? "Perc"
                                        : c.mertekegys == "MONTH"
                                            ? "Hónap"
                                        : c.mertekegys == "LITER"
                                            ? "Liter"
                                        : c.mertekegys == "KILOMETER"
                                            ? "Kilométer"
                                        : c.mertekegys == "CUBIC_METER"
                                            ? "Köbméter"
                                        : c.mertekegys == "METER"
                                            ? "Méter"
                                        : c.mertekegys == "LINEAR_METER"
                                            ? "Folyóméter"
                                        : c.mertekegys == "CARTON"
                                            ? "Karton"
                                        : c.mertekegys == "PACK"
                                            ? "Csomag"
                                        : c.mertekegys == "OWN"
                                            ? "Saját mennyiségi egys."
                                        : mertekegyseg;
                                    string Status = null;
                                    if (c.discountertek != null)
                                    {
                                        Status = "van";
                                    }
                                    Ixnenex.Model.BeolvSzamlakTetel Sz_tetel =
                                        new Ixnenex.Model.BeolvSzamlakTetel()
                                        {
                                            BeolvSzamlakId = Szamlak.BeolvSzamlakId,
                                            VSzJelzes = irany2,
                                            Termeknev = c.termeknev,
                                            Menny = c.menny,
                                            Mertekegys = mertekegyseg,
                                            TermKodKat = c.termKodKat,
                                            TermKodErt = c.termKodErt,
                                            SajatTermKodErt = c.sajatTermKodErt,
                                            Nettoar = c.nettoar,
                                            Nettoarhuf = c.nettoarhuf,
                                            Nettoegysar = c.nettoegysar,
                                            Adokulcs = c.adokulcs + c.adokulcs2 + c.adokulcs3 + c.adokulcs4
                                                + c.adokulcs5 + c.adokulcs6 + c.adokulcs7,
                                            Adoertek = c.adoertek,
                                            Adoertekhuf = string.IsNullOrEmpty(kulonbozetAdozas)
                                                ? c.adoertekhuf
                                                : szamlaAfaHuf,
                                            Bruttoar = c.brutto,
                                            Bruttoarhuf = c.bruttohuf,
                                            DiscountDesc = c.discountleiras,
                                            DiscountValue = c.discountertek,
                                            Status = Status,
                                            Elolegjel =
                                                c.elolegjeloles == "true"
                                                    ? c.nettoar >= 0 ? 1 : 2
                                                    : 0,
                                            ErNettoar = c.nettoar,
                                            ErNettoarhuf = c.nettoarhuf,
                                            ErAdoertek = c.adoertek,
                                            ErAdoertekhuf = c.adoertekhuf,
                                            ErBruttoar = c.brutto,
                                            ErBruttoarhuf = c.bruttohuf,
                                        };
                                    // Reconciliation works as in the simplified branch: VAT
                                    // absorbs the difference and gross follows. Only lines with a
                                    // `vatPercentage` qualify. Under the margin scheme the
                                    // difference is `0`, so this never runs.
                                    if (kulonbozet != 0 && !korrigalva && c.adokulcs != null)
                                    {
                                        Sz_tetel.Adoertekhuf = Sz_tetel.ErAdoertekhuf =
                                            Sz_tetel.Adoertekhuf + kulonbozet;
                                        Sz_tetel.Nettoarhuf = Sz_tetel.ErNettoarhuf =
                                            Sz_tetel.Bruttoarhuf + kulonbozet - Sz_tetel.Adoertekhuf;
                                        Sz_tetel.Bruttoarhuf = Sz_tetel.ErBruttoarhuf =
                                            Sz_tetel.Nettoarhuf + Sz_tetel.Adoertekhuf;
                                        korrigalva = true;
                                    }
                                    _context.BeolvSzamlakTetel.Add(Sz_tetel);
                                }
                            }
                            // A tax number longer than four characters counts as domestic.
                            // Existing partners match on its first eight characters, so
                            // `12345678-2-41` finds a stored `12345678-1-42`. Rows whose `Torolt`
                            // is `true` are ignored, while `null` counts as not deleted.
                            if (edoszam != null && edoszam.Length > 4)
                            {
                                // With no group number, a partner is created only when no
                                // undeleted partner shares the first eight characters of the tax
                                // number. In that case `Csopadoszam` is stored as `""`.
                                if (String.IsNullOrEmpty(groupMemberTaxNumber))
                                {
                                    if (
                                        _context.Partner
                                            .Where(x =>
                                                x.Adoszam.Length > 7
                                                && x.Adoszam.Substring(0, 8) == edoszam.Substring(0, 8)
                                                && x.Torolt != true
                                            )
                                            .ToList()
                                            .Count == 0
                                    )
                                    {
                                        // The new partner's name is cut to 100 characters and its
                                        // city to 30. A bank account is copied only for inbound
                                        // invoices, and the extra bank fields and `IBAN` start
                                        // empty.
                                        Partner tarsas = new Partner()
                                        {
                                            PartnerNev = eladoneve.Length < 100 ? eladoneve : eladoneve.Substring(0, 100),
                                            Puafa = puafa,
                                            Kata = kata,
                                            Palanyiadoment = palanyi,
                                            Kulfadoalany = false,
                                            Adoszam = edoszam,
                                            Csopadoszam = "",
                                            Iranyitoszam = vevoCimszam,
                                            Helyiseg = vevoCim.Length > 30 ? vevoCim.Substring(0, 30) : vevoCim,
                                            Cim = vevoCimHely,
                                            Bank = eladobank != null && irany2 == "S" ? eladobank : "",
                                            Bank1 = "",
                                            Bank2 = "",
                                            IBAN = "",
                                            PCreateDate = DateTime.Now
                                        };
                                        _context.Partner.Add(tarsas);
                                    }
                                }
                                else if (
                                    _context.Partner
                                        .Where(x =>
                                            x.Adoszam.Length > 7
                                            && x.Adoszam.Substring(0, 8) == edoszam.Substring(0, 8)
                                            && x.PartnerNev == eladoneve
                                            && x.Torolt != true
                                        )
                                        .ToList()
                                        .Count == 0
                                )
                                {
                                    Partner tarsas = new Partner()
                                    {
                                        PartnerNev = eladoneve.Length < 100 ? eladoneve : eladoneve.Substring(0, 100),
                                        Puafa = puafa,
                                        Kata = kata,
                                        Palanyiadoment = palanyi,
                                        Kulfadoalany = false,
                                        Adoszam = edoszam,
                                        Csopadoszam = groupMemberTaxNumber,
                                        Iranyitoszam = vevoCimszam,
                                        Helyiseg = vevoCim.Length > 30 ? vevoCim.Substring(0, 30) : vevoCim,
                                        Cim = vevoCimHely,
                                        Bank = eladobank != null && irany2 == "S" ? eladobank : "",
                                        Bank1 = "",
                                        Bank2 = "",
                                        IBAN = "",
                                        PCreateDate = DateTime.Now
                                    };
                                    _context.Partner.Add(tarsas);
                                }
                            }
                            else if (eladokozadoszam != null)
                            {
                                if (
                                    _context.Partner
                                        .Where(x => x.Kadoszam == eladokozadoszam && x.Torolt != true)
                                        .ToList()
                                        .Count == 0
                                )
                                {
                                    Partner tarsas = new Partner()
                                    {
                                        PartnerNev = eladoneve.Length < 100 ? eladoneve : eladoneve.Substring(0, 100),
                                        Puafa = puafa,
                                        Kata = kata,
                                        Palanyiadoment = palanyi,
                                        Kulfadoalany = true,
                                        Kadoszam = eladokozadoszam,
                                        Csopadoszam = groupMemberTaxNumber,
                                        Adoszam = edoszam,
                                        Iranyitoszam = vevoCimszam,
                                        Helyiseg = vevoCim.Length > 30 ? vevoCim.Substring(0, 30) : vevoCim,
                                        Cim = vevoCimHely,
                                        Bank = eladobank != null && irany2 == "S" ? eladobank : "",
                                        Bank1 = "",
                                        Bank2 = "",
                                        IBAN = "",
                                        PCreateDate = DateTime.Now
                                    };
                                    _context.Partner.Add(tarsas);
                                }
                            }
                            else if (
                                _context.Partner
                                    .Where(x => x.PartnerNev == eladoneve)
                                    .ToList()
                                    .Count == 0
                            )
                            {
                                Partner tarsas = new Partner()
                                {
                                    PartnerNev = eladoneve.Length < 100 ? eladoneve : eladoneve.Substring(0, 100),
                                    Puafa = puafa,
                                    Kata = kata,
                                    Palanyiadoment = palanyi,
                                    Adoszam = edoszam,
                                    Csopadoszam = groupMemberTaxNumber,
                                    Iranyitoszam = vevoCimszam,
                                    Helyiseg = vevoCim,
                                    Cim = vevoCimHely,
                                    Bank = eladobank != null && irany2 == "S" ? eladobank : "",
                                    Bank1 = "",
                                    Bank2 = "",
                                    IBAN = "",
                                    PCreateDate = DateTime.Now
                                };
                                _context.Partner.Add(tarsas);
                            }
                            // Writes this invoice's lines and any new partner within the
                            // transaction. The same connection then sees that partner, so a later
                            // invoice in the same batch from the same party does not create a
                            // second row.
                            _context.SaveChanges();
                        }
                    }
                    // Commit makes all headers, lines, partners and the `Prop6` edit permanent
                    // together. The empty string tells the caller the import succeeded.
                    transaction.Commit();
                    return "";
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException e)
                {
                    String filenev = "";
                    // Entity validation failures are dumped as text: one header per failing entity
                    // with its type and state, followed by each property error. The header is
                    // written with `Append`, so it shares a line with the first error. The file
                    // goes to the same `Ixnenex` folder as the debug dump.
                    String filename =
                        DateTime.Now.ToString().Replace(" ", "").Replace(":", "").Replace("/", "").Replace("\\", "")
                        + "_HibasSzla.xml";
                    String folderPath = Environment.GetFolderPath(
                        Environment.SpecialFolder.ApplicationData
                    );
                    if (
                        !System.IO.Directory.Exists(
                            System.IO.Path.Combine(
                                folderPath,
                                "Ixnenex"
                            )
                        )
                    )
                    {
                        System.IO.Directory.CreateDirectory(
                            System.IO.Path.Combine(folderPath, "Ixnenex")
                        );
                    }
                    filenev = System.IO.Path.Combine(
                        folderPath,
                        "Ixnenex",
                        filename
                    );
                    StringBuilder sb = new StringBuilder();
                    foreach (
                        System.Data.Entity.Validation.DbEntityValidationResult eve in e.EntityValidationErrors
                    )
                    {
                        sb.Append(
                            "Entity of type " + eve.Entry.Entity.GetType().Name +
                            " in state: " +
                            eve.Entry.State.ToString() +
                            " has the following validation errors:"
                        );
                        foreach (
                            System.Data.Entity.Validation.DbValidationError ve in eve.ValidationErrors
                        )
                        {
                            sb.AppendLine(
                                "- Property: " + ve.PropertyName +
                                "  Error: " +
                                ve.ErrorMessage
                            );
                        }
                    }
                    System.IO.File.WriteAllText(filenev, sb.ToString());
                    // Rolling back removes every header, line and partner already saved by this
                    // call.
                    transaction.Rollback();
                    // Runs after Rollback. Pending changes are detached first, so nothing is
                    // saved again outside the transaction.
                    ValtozasokElvetese();
                    _context.SaveChanges();
                    return e.Message;
                }
                catch (Exception ex)
                {
                    // The general catch writes the decoded invoice text (possibly empty) to
                    // `_HibasSzla.xml`. The file goes to the folder in the `Hibasxml` setting when
                    // that folder exists, otherwise to the `Ixnenex` application-data folder.
                    String filename = "";
                    String filename2 =
                        DateTime.Now.ToString().Replace(" ", "").Replace(":", "").Replace("/", "").Replace("\\", "")
                        + "_HibasSzla.xml";
                    if (
                        System.IO.Directory.Exists(
                            Ixnenex.Properties.Settings.Default.Hibasxml
                        )
                    )
                    {
                        filename =
                            System.IO.Path.Combine(
                                Ixnenex.Properties.Settings.Default.Hibasxml,
                                filename2
                            );
                    }
                    else
                    {
                        string folderPath = Environment.GetFolderPath(
                            Environment.SpecialFolder.ApplicationData
                        );
                        if (
                            !System.IO.Directory.Exists(
                                System.IO.Path.Combine(
                                    folderPath,
                                    "Ixnenex"
                                )
                            )
                        )
                        {
                            System.IO.Directory.CreateDirectory(
                                System.IO.Path.Combine(folderPath, "Ixnenex")
                            );
                        }
                        filename =
                            System.IO.Path.Combine(folderPath, "Ixnenex", filename2);
                    }
                    // When the exception message is exactly `Különbözet hiba.`, that message is
                    // written on its own first line, ahead of the invoice XML.
                    if (ex.Message == "Különbözet hiba.")
                    {
                        System.IO.File.WriteAllText(filename, "Különbözet hiba." + "\n" + xmldata);
                    }
                    else
                    {
                        System.IO.File.WriteAllText(filename, xmldata);
                    }
                    // Rollback undoes all inserts from this call and the `Prop6` update. Detaching
                    // then removes the unsaved entities from the context, and the returned message
                    // is the exception's own text.
                    transaction.Rollback();
                    ValtozasokElvetese();
                    _context.SaveChanges();
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// Detaches every tracked entity that still has pending changes.
        /// </summary>
        private void ValtozasokElvetese()
        {
            // `ToList` takes a snapshot first, because setting `State` changes the tracker while
            // it is being enumerated. Detached `Added` rows vanish from the context; detached
            // `Modified` rows keep their edited values on the object, but the context no longer
            // tracks them, so later queries load fresh copies.
            foreach (
                System.Data.Entity.Infrastructure.DbEntityEntry entry in _context.ChangeTracker.Entries()
                    .Where(x => x.State != System.Data.Entity.EntityState.Unchanged)
                    .ToList()
            )
            {
                entry.State = System.Data.Entity.EntityState.Detached;
            }
        }
    }
}
