/*
 * Streams an XML file once and turns five element kinds (Szamlaszam, Partner, Tet, Biz, Naplo)
 * into flat objects, which are written to the Szamlaszamok, Partnerek, FkTetelek, FkBizonylatok
 * and Naplok tables through SqlBulkCopy. GetXmlEncoding first reads the declared encoding, because
 * the XmlReader is built over an already-decoding StreamReader and so never applies the
 * declaration itself. FeldolgozXmlFajlBatch hands each matching element to a Beolvas* method,
 * which consumes that element's subtree into one object, and keeps the results in one list per
 * kind. When a kind's count reaches the batch size, or the file ends, its list goes to the
 * matching Ment* method, which builds a DataTable and bulk-copies it over its own connection.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;


namespace Ixnenex.Modszerek
{
    /// <summary>
    /// Apart from the connection string, all import state lives in locals of FeldolgozXmlFajlBatch,
    /// so one instance can run several imports one after another.
    /// </summary>
    public class Importer
    {
        /// <summary>
        /// Read once, when the instance is constructed; a later change to Felvitel_Cegek.Connstring
        /// is not seen by an Importer that already exists.
        /// </summary>
        private readonly string connectionString = Felvitel_Cegek.Connstring;

        /// <summary>
        /// Returns the encoding named in the XML declaration, or UTF-8 when the first line has no
        /// encoding= text or names an encoding the runtime cannot resolve. Example: for &lt;?xml
        /// version="1.0" encoding="ISO-8859-2"?&gt; the index of encoding= plus its 9 characters
        /// lands on the opening quote, the search for that same quote character finds the closing
        /// one, and the text between them is ISO-8859-2.
        /// </summary>
        public static Encoding GetXmlEncoding(string filePath)
        {
            // ASCII is enough here because the declaration itself is ASCII; this reader opens the
            // file separately and closes it before the real parse starts.
            using (var reader = new StreamReader(filePath, Encoding.ASCII))
            {
                string firstLine = reader.ReadLine();
                // Only the first line is examined, so a declaration spread over several lines, or
                // one written with spaces around the equals sign, falls through to UTF-8.
                if (firstLine?.Contains("encoding=") == true)
                {
                    int encodingStart = firstLine.IndexOf("encoding=") + 9;
                    // Either quote style works, because the closing search looks for whichever
                    // character directly follows the equals sign.
                    char quoteChar = firstLine[encodingStart];
                    int encodingEnd = firstLine.IndexOf(quoteChar, encodingStart + 1);

                    // IndexOf returns -1 when no closing quote exists, which fails this test and
                    // leads to the UTF-8 return at the end.
                    if (encodingEnd > encodingStart)
                    {
                        // The start and length leave out both quotes, so only the encoding name is
                        // passed on.
                        string encodingName = firstLine.Substring(encodingStart + 1, encodingEnd - encodingStart - 1);
                        try
                        {
                            // Encoding.GetEncoding throws ArgumentException for a name it cannot
                            // resolve, and the catch below turns that into UTF-8.
                            return Encoding.GetEncoding(encodingName);
                        }
                        catch (ArgumentException)
                        {
                            return Encoding.UTF8; // Default fallback
                        }
                    }
                }
            }
            return Encoding.UTF8;
        }

        /// <summary>
        /// Reads fajlHelye from start to end and flushes each element kind on its own. With the
        /// default batchMeret of 1000 and 2500 Tet elements, MentFkTetelTomegesen runs after the
        /// 1000th and the 2000th and once more after the loop for the last 500. A batchMeret of 1
        /// or less flushes after every element. Each flush is a separate bulk copy, so an exception
        /// later in the file does not undo batches that were already written.
        /// </summary>
        public void FeldolgozXmlFajlBatch(string fajlHelye, int batchMeret = 1000)
        {
            List<SzamlaszamObjektum> szamlaszamok = new List<SzamlaszamObjektum>();
            List<PartnerObjektum> partnerek = new List<PartnerObjektum>();
            List<FkTetelObjektum> fkTetelek = new List<FkTetelObjektum>();
            List<FkBizonylatokObjektum> fkBizonylatok = new List<FkBizonylatokObjektum>();
            List<NaploObjektum> naplok = new List<NaploObjektum>();

            // Each counter counts matching elements seen since its kind's last flush, including
            // those skipped for an empty key, so a flush can carry fewer than batchMeret rows: if
            // 10 of 1000 Szamlaszam elements lack a Kod, 990 rows go out.
            int szamlaszamCounter = 0;
            int partnerCounter = 0;
            int fkTetelCounter = 0;
            int fkBizonylatCounter = 0;
            int naploCounter = 0;

            // An element that holds only whitespace reads as empty, because the Read after its
            // start tag lands on its end tag, whose Value is empty.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;

            // ENCODING DETEKTÁLÁS
            Encoding fileEncoding = GetXmlEncoding(fajlHelye);

            // The StreamReader decodes with fileEncoding, but a byte order mark at the start of
            // the file overrides it, since this constructor detects byte order marks by default.
            using (FileStream fileStream = new FileStream(fajlHelye, FileMode.Open, FileAccess.Read))
            using (StreamReader streamReader = new StreamReader(fileStream, fileEncoding))
            using (XmlReader reader = XmlReader.Create(streamReader, settings))
            {
                // The loop acts only on start tags with the five names below. End tags and other
                // nodes are passed over, and the children of elements with other names, such as
                // the root, are still visited one by one.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Each branch hands the element to a Beolvas* method whose ReadSubtree
                        // leaves this reader on the element's end tag, so the outer loop never
                        // sees its children: a Partner inside a Tet or a Naplo inside a Biz is
                        // read as a field, not as a record of its own.
                        if (reader.Name == "Szamlaszam")
                        {
                            var szamlaszamObj = BeolvasSzamlaszamot(reader);
                            // A record without a Kod is dropped here and never reaches the
                            // DataTable, but it still counts toward the batch.
                            if (!string.IsNullOrEmpty(szamlaszamObj.Kod))
                            {
                                szamlaszamok.Add(szamlaszamObj);
                            }

                            szamlaszamCounter++;
                            // Reaching batchMeret writes and clears only this kind's buffer; the
                            // other four buffers and counters are left untouched.
                            if (szamlaszamCounter >= batchMeret)
                            {
                                MentSzamlaszamTomegesen(szamlaszamok);
                                szamlaszamok.Clear();
                                szamlaszamCounter = 0;
                            }
                        }
                        else if (reader.Name == "Partner")
                        {
                            var partnerObj = BeolvassPartnert(reader);
                            if (!string.IsNullOrEmpty(partnerObj.Kod))
                            {
                                partnerek.Add(partnerObj);
                            }

                            partnerCounter++;
                            if (partnerCounter >= batchMeret)
                            {
                                MentPartnerTomegesen(partnerek);
                                partnerek.Clear();
                                partnerCounter = 0;
                            }
                        }
                        else if (reader.Name == "Tet")
                        {
                            // Tet records are kept only when they have a BizID, not a TetID, so a
                            // Tet that has a TetID but no BizID is dropped.
                            var tetelObj = BeolvasFkTetelt(reader);
                            if (!string.IsNullOrEmpty(tetelObj.BizID))
                            {
                                fkTetelek.Add(tetelObj);
                            }

                            fkTetelCounter++;
                            if (fkTetelCounter >= batchMeret)
                            {
                                MentFkTetelTomegesen(fkTetelek);
                                fkTetelek.Clear();
                                fkTetelCounter = 0;
                            }
                        }
                        else if (reader.Name == "Biz")
                        {
                            var bizonylatObj = BeolvasfkBizonylatot(reader);
                            if (!string.IsNullOrEmpty(bizonylatObj.BizID))
                            {
                                fkBizonylatok.Add(bizonylatObj);
                            }

                            fkBizonylatCounter++;
                            if (fkBizonylatCounter >= batchMeret)
                            {
                                MentfkBizonylatTomegesen(fkBizonylatok);
                                fkBizonylatok.Clear();
                                fkBizonylatCounter = 0;
                            }
                        }
                        else if (reader.Name == "Naplo")
                        {
                            // An empty Kod element is stored as string.Empty by BeolvasNaplot, and
                            // IsNullOrEmpty filters it out just like an absent one.
                            var naploObj = BeolvasNaplot(reader);
                            if (!string.IsNullOrEmpty(naploObj.Kod))
                            {
                                naplok.Add(naploObj);
                            }

                            naploCounter++;
                            if (naploCounter >= batchMeret)
                            {
                                MentNaploTomegesen(naplok);
                                naplok.Clear();
                                naploCounter = 0;
                            }
                        }
                    }
                }
            }

            // MARADÉK ADATOK MENTÉSE
            if (szamlaszamok.Any())
            {
                // After the loop each list holds only the rows gathered since its kind's last
                // flush, and the Any checks skip bulk copies that would have no rows. These final
                // flushes always run in the same order, Szamlaszam through Naplo, whatever order
                // the elements had in the file.
                MentSzamlaszamTomegesen(szamlaszamok);
            }

            if (partnerek.Any())
            {
                MentPartnerTomegesen(partnerek);
            }

            if (fkTetelek.Any())
            {
                MentFkTetelTomegesen(fkTetelek);
            }

            if (fkBizonylatok.Any())
            {
                MentfkBizonylatTomegesen(fkBizonylatok);
            }

            if (naplok.Any())
            {
                MentNaploTomegesen(naplok);
            }
        }

        /// <summary>
        /// Each known child takes the value of the node right after its start tag; an empty child
        /// gives an empty string and a missing child leaves the property null, which is stored as
        /// NULL.
        /// </summary>
        private SzamlaszamObjektum BeolvasSzamlaszamot(XmlReader reader)
        {
            var szamlaszamObj = new SzamlaszamObjektum();

            using (var subReader = reader.ReadSubtree())
            {
                // The loop steps through every node of the subtree, so a matching name deeper than
                // one level is also picked up, and when a name occurs more than once the last
                // value read wins.
                while (subReader.Read())
                {
                    if (subReader.NodeType == XmlNodeType.Element)
                    {
                        switch (subReader.Name)
                        {
                            case "Kod":
                                // Moves onto the text node; a self-closing element stays in place
                                // and gives its own empty value.
                                if (!subReader.IsEmptyElement) subReader.Read();
                                szamlaszamObj.Kod = subReader.Value;
                                break;
                            case "TKod":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                szamlaszamObj.TKod = subReader.Value;
                                break;
                            case "Nev":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                szamlaszamObj.Nev = subReader.Value;
                                break;
                            case "ITKod":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                szamlaszamObj.ITKod = subReader.Value;
                                break;
                            case "INev":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                szamlaszamObj.INev = subReader.Value;
                                break;
                        }
                    }
                }
            }
            return szamlaszamObj;
        }

        /// <summary>
        /// Copies the buffered objects into a five-column DataTable whose column names match both
        /// the object properties and the destination columns, then bulk-copies it. Null strings
        /// become DBNull, so the server stores NULL, while empty strings stay empty.
        /// </summary>
        private void MentSzamlaszamTomegesen(List<SzamlaszamObjektum> szamlaszamok)
        {
            DataTable dt = new DataTable("Szamlaszamok");
            dt.Columns.Add("Kod", typeof(string));
            dt.Columns.Add("TKod", typeof(string));
            dt.Columns.Add("Nev", typeof(string));
            dt.Columns.Add("ITKod", typeof(string));
            dt.Columns.Add("INev", typeof(string));

            foreach (var szamlaszam in szamlaszamok)
            {
                DataRow row = dt.NewRow();
                // The cast to object lets ?? choose between a string and DBNull.Value, which have
                // no common type other than object.
                row["Kod"] = (object)szamlaszam.Kod ?? DBNull.Value;
                row["TKod"] = (object)szamlaszam.TKod ?? DBNull.Value;
                row["Nev"] = (object)szamlaszam.Nev ?? DBNull.Value;
                row["ITKod"] = (object)szamlaszam.ITKod ?? DBNull.Value;
                row["INev"] = (object)szamlaszam.INev ?? DBNull.Value;
                dt.Rows.Add(row);
            }

            // Each call opens and disposes its own connection, so one flush never relies on the
            // connection state of an earlier one.
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(conn))
                {
                    bulkCopy.DestinationTableName = "Szamlaszamok";
                    // Mappings go by name, so each source column must match a destination column
                    // of the same name; destination columns left unmapped receive their default or
                    // NULL.
                    bulkCopy.ColumnMappings.Add("Kod", "Kod");
                    bulkCopy.ColumnMappings.Add("TKod", "TKod");
                    bulkCopy.ColumnMappings.Add("Nev", "Nev");
                    bulkCopy.ColumnMappings.Add("ITKod", "ITKod");
                    bulkCopy.ColumnMappings.Add("INev", "INev");

                    // With the default batchMeret of 1000, a flush never exceeds this BatchSize
                    // and goes over in one round. BulkCopyTimeout is in seconds, here ten minutes.
                    bulkCopy.BatchSize = 5000;
                    bulkCopy.BulkCopyTimeout = 600;
                    bulkCopy.WriteToServer(dt);
                }
            }
        }

        /// <summary>
        /// Follows the same reading pattern as BeolvasSzamlaszamot but keeps only Kod, TKod and
        /// Nev; other children of Partner are ignored.
        /// </summary>
        private PartnerObjektum BeolvassPartnert(XmlReader reader)
        {
            var partnerObj = new PartnerObjektum();

            using (var subReader = reader.ReadSubtree())
            {
                while (subReader.Read())
                {
                    if (subReader.NodeType == XmlNodeType.Element)
                    {
                        switch (subReader.Name)
                        {
                            case "Kod":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                partnerObj.Kod = subReader.Value;
                                break;
                            case "TKod":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                partnerObj.TKod = subReader.Value;
                                break;
                            case "Nev":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                partnerObj.Nev = subReader.Value;
                                break;
                        }
                    }
                }
            }
            return partnerObj;
        }

        private void MentPartnerTomegesen(List<PartnerObjektum> partnerek)
        {
            DataTable dt = new DataTable("Partnerek");
            dt.Columns.Add("Kod", typeof(string));
            dt.Columns.Add("TKod", typeof(string));
            dt.Columns.Add("Nev", typeof(string));

            foreach (var partner in partnerek)
            {
                DataRow row = dt.NewRow();
                row["Kod"] = (object)partner.Kod ?? DBNull.Value;
                row["TKod"] = (object)partner.TKod ?? DBNull.Value;
                row["Nev"] = (object)partner.Nev ?? DBNull.Value;
                dt.Rows.Add(row);
            }

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(conn))
                {
                    bulkCopy.DestinationTableName = "Partnerek";
                    bulkCopy.ColumnMappings.Add("Kod", "Kod");
                    bulkCopy.ColumnMappings.Add("TKod", "TKod");
                    bulkCopy.ColumnMappings.Add("Nev", "Nev");

                    // Partner rows go over in rounds of 1000, so a flush larger than that, which
                    // can only happen when batchMeret is above 1000, takes several rounds.
                    bulkCopy.BatchSize = 1000;
                    bulkCopy.BulkCopyTimeout = 600;
                    bulkCopy.WriteToServer(dt);
                }
            }
        }

        /// <summary>
        /// Reads one Tet into FkTetelObjektum. String fields take their text as it is, the three
        /// amounts are parsed as decimals and the three dates as nullable DateTime. A date that is
        /// missing or fails to parse stays null and is later stored as NULL, but a missing amount
        /// stays 0, because the decimal properties cannot be null.
        /// </summary>
        private FkTetelObjektum BeolvasFkTetelt(XmlReader reader)
        {
            var tetelObj = new FkTetelObjektum();

            using (var subReader = reader.ReadSubtree())
            {
                while (subReader.Read())
                {
                    if (subReader.NodeType == XmlNodeType.Element)
                    {
                        switch (subReader.Name)
                        {
                            case "BizID":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                tetelObj.BizID = subReader.Value;
                                break;
                            case "TetID":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                tetelObj.TetID = subReader.Value;
                                break;
                            case "Szoveg":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                tetelObj.Szoveg = subReader.Value;
                                break;
                            case "Tartozik":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                tetelObj.Tartozik = subReader.Value;
                                break;
                            case "Kovetel":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                tetelObj.Kovetel = subReader.Value;
                                break;
                            case "Osszeg":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                // The parse uses the invariant culture; text that fails leaves 0, so
                                // a bad amount is stored as zero rather than rejected.
                                decimal.TryParse(subReader.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal osszeg);
                                tetelObj.Osszeg = osszeg;
                                break;
                            case "DevOsszeg":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                // NumberStyles.Float accepts a sign, a decimal point and an
                                // exponent but no thousands separator, so "1234.5" and "1.2345E3"
                                // both give 1234.5, while "1,234.5" fails and leaves 0.
                                decimal.TryParse(subReader.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal devOsszeg);
                                tetelObj.DevOsszeg = devOsszeg;
                                break;
                            case "DevNem":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                tetelObj.DevNem = subReader.Value;
                                break;
                            case "AfaAlap":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                decimal.TryParse(subReader.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal afaAlap);
                                tetelObj.AfaAlap = afaAlap;
                                break;
                            case "AfaKulcs":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                tetelObj.AfaKulcs = subReader.Value;
                                break;
                            case "Partner":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                tetelObj.Partner = subReader.Value;
                                break;
                            case "PuAzo":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                tetelObj.PuAzo = subReader.Value;
                                break;
                            case "TeljDatum":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                // DateTime.TryParse follows the current culture, so the same
                                // file may parse differently on machines with other regional
                                // settings.
                                if (DateTime.TryParse(subReader.Value, out DateTime teljDatum))
                                    tetelObj.TeljDatum = teljDatum;
                                break;
                            case "FizHatarido":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                // A failed parse leaves FizHatarido null, unlike the amounts,
                                // which fall back to 0.
                                if (DateTime.TryParse(subReader.Value, out DateTime fizHatarido))
                                    tetelObj.FizHatarido = fizHatarido;
                                break;
                            case "Szt":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                tetelObj.Szt = subReader.Value;
                                break;
                            case "SztTetID":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                tetelObj.SztTetID = subReader.Value;
                                break;
                            case "Rogzito":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                tetelObj.Rogzito = subReader.Value;
                                break;
                            case "Rogzitve":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                if (DateTime.TryParse(subReader.Value, out DateTime rogzitve))
                                    tetelObj.Rogzitve = rogzitve;
                                break;
                        }
                    }
                }
            }
            return tetelObj;
        }

        /// <summary>
        /// Builds an 18-column DataTable whose column types follow FkTetelObjektum: decimal for the
        /// three amounts, DateTime for the three dates and string for the rest.
        /// </summary>
        private void MentFkTetelTomegesen(List<FkTetelObjektum> fkTetelek)
        {
            DataTable dt = new DataTable("FkTetelek");
            dt.Columns.Add("BizID", typeof(string));
            dt.Columns.Add("TetID", typeof(string));
            dt.Columns.Add("Szoveg", typeof(string));
            dt.Columns.Add("Tartozik", typeof(string));
            dt.Columns.Add("Kovetel", typeof(string));
            dt.Columns.Add("Osszeg", typeof(decimal));
            dt.Columns.Add("DevOsszeg", typeof(decimal));
            dt.Columns.Add("DevNem", typeof(string));
            dt.Columns.Add("AfaAlap", typeof(decimal));
            dt.Columns.Add("AfaKulcs", typeof(string));
            dt.Columns.Add("Partner", typeof(string));
            dt.Columns.Add("PuAzo", typeof(string));
            dt.Columns.Add("TeljDatum", typeof(DateTime));
            dt.Columns.Add("FizHatarido", typeof(DateTime));
            dt.Columns.Add("Szt", typeof(string));
            dt.Columns.Add("SztTetID", typeof(string));
            dt.Columns.Add("Rogzito", typeof(string));
            dt.Columns.Add("Rogzitve", typeof(DateTime));

            foreach (var tetel in fkTetelek)
            {
                DataRow row = dt.NewRow();
                row["BizID"] = (object)tetel.BizID ?? DBNull.Value;
                row["TetID"] = (object)tetel.TetID ?? DBNull.Value;
                row["Szoveg"] = (object)tetel.Szoveg ?? DBNull.Value;
                row["Tartozik"] = (object)tetel.Tartozik ?? DBNull.Value;
                row["Kovetel"] = (object)tetel.Kovetel ?? DBNull.Value;
                // Amounts are assigned directly; since they cannot be null they never become
                // DBNull, so a missing amount reaches the server as 0.
                row["Osszeg"] = tetel.Osszeg;
                row["DevOsszeg"] = tetel.DevOsszeg;
                row["DevNem"] = (object)tetel.DevNem ?? DBNull.Value;
                row["AfaAlap"] = tetel.AfaAlap;
                row["AfaKulcs"] = (object)tetel.AfaKulcs ?? DBNull.Value;
                row["Partner"] = (object)tetel.Partner ?? DBNull.Value;
                row["PuAzo"] = (object)tetel.PuAzo ?? DBNull.Value;
                // Both branches of the conditional are typed as object, because the boxed date and
                // DBNull.Value have no other common type.
                row["TeljDatum"] = tetel.TeljDatum.HasValue ? (object)tetel.TeljDatum.Value : DBNull.Value;
                row["FizHatarido"] = tetel.FizHatarido.HasValue ? (object)tetel.FizHatarido.Value : DBNull.Value;
                row["Szt"] = (object)tetel.Szt ?? DBNull.Value;
                row["SztTetID"] = (object)tetel.SztTetID ?? DBNull.Value;
                row["Rogzito"] = (object)tetel.Rogzito ?? DBNull.Value;
                row["Rogzitve"] = tetel.Rogzitve.HasValue ? (object)tetel.Rogzitve.Value : DBNull.Value;
                dt.Rows.Add(row);
            }

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(conn))
                {
                    bulkCopy.DestinationTableName = "FkTetelek";
                    bulkCopy.ColumnMappings.Add("BizID", "BizID");
                    bulkCopy.ColumnMappings.Add("TetID", "TetID");
                    bulkCopy.ColumnMappings.Add("Szoveg", "Szoveg");
                    bulkCopy.ColumnMappings.Add("Tartozik", "Tartozik");
                    bulkCopy.ColumnMappings.Add("Kovetel", "Kovetel");
                    bulkCopy.ColumnMappings.Add("Osszeg", "Osszeg");
                    bulkCopy.ColumnMappings.Add("DevOsszeg", "DevOsszeg");
                    bulkCopy.ColumnMappings.Add("DevNem", "DevNem");
                    bulkCopy.ColumnMappings.Add("AfaAlap", "AfaAlap");
                    bulkCopy.ColumnMappings.Add("AfaKulcs", "AfaKulcs");
                    bulkCopy.ColumnMappings.Add("Partner", "Partner");
                    bulkCopy.ColumnMappings.Add("PuAzo", "PuAzo");
                    bulkCopy.ColumnMappings.Add("TeljDatum", "TeljDatum");
                    bulkCopy.ColumnMappings.Add("FizHatarido", "FizHatarido");
                    bulkCopy.ColumnMappings.Add("Szt", "Szt");
                    bulkCopy.ColumnMappings.Add("SztTetID", "SztTetID");
                    bulkCopy.ColumnMappings.Add("Rogzito", "Rogzito");
                    bulkCopy.ColumnMappings.Add("Rogzitve", "Rogzitve");

                    bulkCopy.BatchSize = 5000;
                    bulkCopy.BulkCopyTimeout = 600;
                    bulkCopy.WriteToServer(dt);
                }
            }
        }

        /// <summary>
        /// Reads one Biz: BizID, Naplo, BizSzam and Idoszak as text and Datum as a nullable date. A
        /// Naplo child here becomes a field of this record, not a Naplok row.
        /// </summary>
        private FkBizonylatokObjektum BeolvasfkBizonylatot(XmlReader reader)
        {
            var bizonylatObj = new FkBizonylatokObjektum();

            using (var subReader = reader.ReadSubtree())
            {
                while (subReader.Read())
                {
                    if (subReader.NodeType == XmlNodeType.Element)
                    {
                        switch (subReader.Name)
                        {
                            case "BizID":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                bizonylatObj.BizID = subReader.Value;
                                break;
                            case "Naplo":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                bizonylatObj.Naplo = subReader.Value;
                                break;
                            case "BizSzam":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                bizonylatObj.BizSzam = subReader.Value;
                                break;
                            case "Datum":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                if (DateTime.TryParse(subReader.Value, out DateTime datum))
                                    bizonylatObj.Datum = datum;
                                break;
                            case "Idoszak":
                                if (!subReader.IsEmptyElement) subReader.Read();
                                bizonylatObj.Idoszak = subReader.Value;
                                break;
                        }
                    }
                }
            }
            return bizonylatObj;
        }

        private void MentfkBizonylatTomegesen(List<FkBizonylatokObjektum> fkBizonylatok)
        {
            DataTable dt = new DataTable("fkBizonylatok");
            dt.Columns.Add("BizID", typeof(string));
            dt.Columns.Add("Naplo", typeof(string));
            dt.Columns.Add("BizSzam", typeof(string));
            dt.Columns.Add("Datum", typeof(DateTime));
            dt.Columns.Add("Idoszak", typeof(string));

            foreach (var bizonylat in fkBizonylatok)
            {
                DataRow row = dt.NewRow();
                row["BizID"] = (object)bizonylat.BizID ?? DBNull.Value;
                row["Naplo"] = (object)bizonylat.Naplo ?? DBNull.Value;
                row["BizSzam"] = (object)bizonylat.BizSzam ?? DBNull.Value;
                row["Datum"] = bizonylat.Datum.HasValue ? (object)bizonylat.Datum.Value : DBNull.Value;
                row["Idoszak"] = (object)bizonylat.Idoszak ?? DBNull.Value;
                dt.Rows.Add(row);
            }

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(conn))
                {
                    // Only DestinationTableName decides the target, so the rows land in
                    // FkBizonylatok even though the DataTable is named fkBizonylatok.
                    bulkCopy.DestinationTableName = "FkBizonylatok";
                    bulkCopy.ColumnMappings.Add("BizID", "BizID");
                    bulkCopy.ColumnMappings.Add("Naplo", "Naplo");
                    bulkCopy.ColumnMappings.Add("BizSzam", "BizSzam");
                    bulkCopy.ColumnMappings.Add("Datum", "Datum");
                    bulkCopy.ColumnMappings.Add("Idoszak", "Idoszak");

                    bulkCopy.BatchSize = 5000;
                    bulkCopy.BulkCopyTimeout = 600;
                    bulkCopy.WriteToServer(dt);
                }
            }
        }

        /// <summary>
        /// Unlike the other readers, this one sets string.Empty explicitly for an empty Kod or Nev
        /// element; the result is the same as the one-line form elsewhere, since an empty element's
        /// own Value is also empty.
        /// </summary>
        private NaploObjektum BeolvasNaplot(XmlReader reader)
        {
            var naploObj = new NaploObjektum();

            using (var subReader = reader.ReadSubtree())
            {
                while (subReader.Read())
                {
                    if (subReader.NodeType == XmlNodeType.Element)
                    {
                        switch (subReader.Name)
                        {
                            case "Kod":
                                if (!subReader.IsEmptyElement)
                                {
                                    subReader.Read();
                                    naploObj.Kod = subReader.Value;
                                }
                                else
                                {
                                    naploObj.Kod = string.Empty;
                                }
                                break;
                            case "Nev":
                                if (!subReader.IsEmptyElement)
                                {
                                    subReader.Read();
                                    naploObj.Nev = subReader.Value;
                                }
                                else
                                {
                                    naploObj.Nev = string.Empty;
                                }
                                break;
                        }
                    }
                }
            }


            return naploObj;
        }

        /// <summary>
        /// Writes Naplo records with only Kod and Nev, in server rounds of 1000 rows like
        /// Partnerek.
        /// </summary>
        private void MentNaploTomegesen(List<NaploObjektum> naplok)
        {
            DataTable dt = new DataTable("Naplok");
            dt.Columns.Add("Kod", typeof(string));
            dt.Columns.Add("Nev", typeof(string));

            foreach (var naplo in naplok)
            {
                DataRow row = dt.NewRow();
                row["Kod"] = (object)naplo.Kod ?? DBNull.Value;
                row["Nev"] = (object)naplo.Nev ?? DBNull.Value;
                dt.Rows.Add(row);
            }

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(conn))
                {
                    bulkCopy.DestinationTableName = "Naplok";
                    bulkCopy.ColumnMappings.Add("Kod", "Kod");
                    bulkCopy.ColumnMappings.Add("Nev", "Nev");

                    bulkCopy.BatchSize = 1000;
                    bulkCopy.BulkCopyTimeout = 600;
                    bulkCopy.WriteToServer(dt);
                }
            }
        }

        // Objektum osztályok
        public class SzamlaszamObjektum
        {
            /// <summary>
            /// The property names match the column names used in MentSzamlaszamTomegesen, so
            /// renaming one means changing the DataTable column, the row assignment and the mapping
            /// together.
            /// </summary>
            public string Kod { get; set; }
            public string TKod { get; set; }
            public string Nev { get; set; }
            public string ITKod { get; set; }
            public string INev { get; set; }
        }

        public class PartnerObjektum
        {
            /// <summary>
            /// A null property means the element was absent; MentPartnerTomegesen turns it into
            /// NULL.
            /// </summary>
            public string Kod { get; set; }
            public string TKod { get; set; }
            public string Nev { get; set; }
        }

        public class FkTetelObjektum
        {
            /// <summary>
            /// The decimals default to 0 and the DateTime? fields to null, which decides whether an
            /// absent element ends up in FkTetelek as 0 or as NULL.
            /// </summary>
            public string BizID { get; set; }
            public string TetID { get; set; }
            public string Szoveg { get; set; }
            public string Tartozik { get; set; }
            public string Kovetel { get; set; }
            public decimal Osszeg { get; set; }
            public decimal DevOsszeg { get; set; }
            public string DevNem { get; set; }
            public decimal AfaAlap { get; set; }
            public string AfaKulcs { get; set; }
            public string Partner { get; set; }
            public string PuAzo { get; set; }
            public DateTime? TeljDatum { get; set; }
            public DateTime? FizHatarido { get; set; }
            public string Szt { get; set; }
            public string SztTetID { get; set; }
            public string Rogzito { get; set; }
            public DateTime? Rogzitve { get; set; }
        }

        public class FkBizonylatokObjektum
        {
            /// <summary>
            /// Datum is nullable, so a date that is absent or fails to parse reaches FkBizonylatok
            /// as NULL.
            /// </summary>
            public string BizID { get; set; }
            public string Naplo { get; set; }
            public string BizSzam { get; set; }
            public DateTime? Datum { get; set; }
            public string Idoszak { get; set; }
        }

       

        public class NaploObjektum
        {
            /// <summary>
            /// A null or empty Kod keeps the record out of the import, while Nev may be empty.
            /// </summary>
            public string Kod { get; set; }
            public string Nev { get; set; }
        }

       
    }
}
