/*
 * Tests reach the ledger importers through their internal entry points: a CSV service created by
 * reflection, the Excel ParsingDataReader wrapped around an ExcelDataReader reader, and the
 * private BeolvasFkTetelt element reader of Importer. Each test builds its input in a temporary
 * file or in memory, runs one reading step, and asserts on the resulting fields. Temporary files
 * are deleted right after reading and before the assertions run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;
using ExcelDataReader;
using Ixnenex.Modszerek;
using OfficeOpenXml;
using Xunit;

namespace Ixnenex.Tests
{
    public class LedgerImportTests
    {
        [Fact]
        public void NavisionCsv_JoinsSplitRecordAndDecodesCodePage852()
        {
            string fajl = Path.GetTempFileName();
            // The second record has a quoted field that spans a newline, so three physical lines
            // must yield two records, and the joined text is expected without the line break. The
            // file is written in code page 852, so the service has to decode that code page.
            File.WriteAllText(fajl,
                "\"7\",\"24.01.31\",\"\",\"SZ01\",\"K-1\",\"B-1\",\"Árú\",\"311\",\"Vevők\",\"1000\",\"0\"\n" +
                "\"8\",\"24.02.01\",\"24.02.01\",\"\",\"\",\"B-2\",\"több\n" +
                "soros\",\"466\",\"ÁFA\",\"0\",\"1000\"\n", Encoding.GetEncoding(852));
            // CsvImportService is internal; it is created as AdatokImportalasa creates it.
            object service = Activator.CreateInstance(typeof(TetelekImport).Assembly.GetType("Ixnenex.Modszerek.CsvImportService"));
            // Invoke wraps any exception thrown by ImportCsvFile in a TargetInvocationException,
            // so a failing import shows up that way rather than as its own exception type.
            var sorok = (List<TetelekImport>)service.GetType().GetMethod("ImportCsvFile").Invoke(service, new object[] { fajl });
            // Deleting before the asserts means a failed assertion leaves no file behind; an
            // exception from Invoke would skip this line.
            File.Delete(fajl);

            Assert.Equal(2, sorok.Count);
            Assert.Equal("2024.01.31", sorok[0].BizonylatDatum);
            Assert.Equal("20", sorok[0].AfaTeljesitesDatum);
            Assert.Equal("Árú", sorok[0].Megnevezes);
            Assert.Equal("Vevők", sorok[0].FokonyviSzamlanev);
            Assert.Equal("többsoros", sorok[1].Megnevezes);
            Assert.Equal("466", sorok[1].FokonyviSzamlaszam);
            Assert.Equal("1000", sorok[1].KovetelOsszeg);
        }

        [Fact]
        public void NavisionCsv_RowWithTooManySeparatorsDoesNotSwallowTheRowsAfterIt()
        {
            string fajl = Path.GetTempFileName();
            // The first row has twelve fields where the others have eleven. The expected result
            // drops that row but keeps both rows after it, which the two document numbers B-1 and
            // B-2 confirm.
            File.WriteAllText(fajl,
                "\"6\",\"24.01.30\",\"\",\"\",\"\",\"B-0\",\"a\",\"b\",\"311\",\"Vevők\",\"1\",\"0\"\n" +
                "\"7\",\"24.01.31\",\"\",\"SZ01\",\"K-1\",\"B-1\",\"Árú\",\"311\",\"Vevők\",\"1000\",\"0\"\n" +
                "\"8\",\"24.02.01\",\"\",\"SZ01\",\"K-2\",\"B-2\",\"Díj\",\"466\",\"ÁFA\",\"0\",\"1000\"\n", Encoding.GetEncoding(852));
            object service = Activator.CreateInstance(typeof(TetelekImport).Assembly.GetType("Ixnenex.Modszerek.CsvImportService"));
            var sorok = (List<TetelekImport>)service.GetType().GetMethod("ImportCsvFile").Invoke(service, new object[] { fajl });
            File.Delete(fajl);

            Assert.Equal(2, sorok.Count);
            Assert.Equal("B-1", sorok[0].Bizonylatszam);
            Assert.Equal("B-2", sorok[1].Bizonylatszam);
        }

        [Fact]
        public void SapExcel_HandsOnColumnsPastTheFifth()
        {
            byte[] xlsx;
            using (var package = new ExcelPackage())
            {
                package.Workbook.Worksheets.Add("BSEG").Cells["A1"].LoadFromArrays(new[] {
                    new object[] { "MANDT", "BUKRS", "BELNR", "GJAHR", "BUZEI", "SHKZG", "HKONT" },
                    new object[] { "", "", "", "", "", "S", "161" },
                    new object[] { "100", "1000", "B1", "2024", "1", "S", "161" } });
                xlsx = package.GetAsByteArray();
            }
            // ImportExcelToSql reads the header row itself and hands the rest on through ParsingDataReader.
            var reader = ExcelReaderFactory.CreateReader(new MemoryStream(xlsx));
            // After this Read, the wrapped reader sits on the header row, so ParsingDataReader
            // starts on the second sheet row.
            reader.Read();
            var lap = new ExcelImport.ParsingDataReader(reader, "BSEG", new ExcelImport.ImportResult());

            // Seven fields show that the columns past the fifth are passed on.
            Assert.Equal(7, lap.FieldCount);
            // The first Read lands on the B1 row, so the row blank in its first five cells is
            // skipped. The indices are zero-based: 2 is BELNR, 5 is SHKZG and 6 is HKONT.
            Assert.True(lap.Read());
            Assert.Equal("B1", lap.GetValue(2));
            Assert.Equal("S", lap.GetValue(5));
            Assert.Equal("161", lap.GetValue(6));
        }

        [Fact]
        public void SapExcel_UnreadableRowFailsTheImportInsteadOfEndingIt()
        {
            byte[] xlsx;
            using (var package = new ExcelPackage())
            {
                package.Workbook.Worksheets.Add("Keszlet").Cells["A1"].LoadFromArrays(new[] {
                    new object[] { "Cikksz", "Nev", "Db" },
                    new object[] { "", "", "" },
                    new object[] { "C-1", "Csavar", 5 } });
                xlsx = package.GetAsByteArray();
            }
            var reader = ExcelReaderFactory.CreateReader(new MemoryStream(xlsx));
            reader.Read();
            var lap = new ExcelImport.ParsingDataReader(reader, "Keszlet", new ExcelImport.ImportResult());

            // The blank-row test looks at five cells, which a three-column sheet does not have:
            // the row after it must not be lost as if the data ended there.
            Assert.Throws<InvalidDataException>(() => lap.Read());
        }

        [Fact]
        public void AuditXml_ReadsDeclaredEncodingAndEntryLine()
        {
            string fajl = Path.GetTempFileName();
            // The file is written as ASCII but declares ISO-8859-2, so the expected result comes
            // from the declaration; WebName is compared in lower case.
            File.WriteAllText(fajl, "<?xml version=\"1.0\" encoding=\"ISO-8859-2\"?>\n<Fokonyv/>", Encoding.ASCII);
            Assert.Equal("iso-8859-2", Importer.GetXmlEncoding(fajl).WebName);
            File.Delete(fajl);

            // Reading a Tet element is fused with the bulk save in FeldolgozXmlFajlBatch, so the
            // element reader is called alone, on an Importer made without its connection-string
            // field (Felvitel_Cegek is a Window, which can't load under Mono).
            var reader = XmlReader.Create(new StringReader(
                "<Tet><BizID>B1</BizID><Tartozik>161</Tartozik><Kovetel>454</Kovetel><Osszeg>2500</Osszeg><TeljDatum>2024-03-01</TeljDatum></Tet>"),
                new XmlReaderSettings { IgnoreWhitespace = true });
            // MoveToContent leaves the reader on the Tet start element, which is where
            // BeolvasFkTetelt expects to begin.
            reader.MoveToContent();
            // GetUninitializedObject runs no constructor or field initializer, so every instance
            // field of this Importer keeps its default value.
            var tetel = (Importer.FkTetelObjektum)typeof(Importer).GetMethod("BeolvasFkTetelt", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(FormatterServices.GetUninitializedObject(typeof(Importer)), new object[] { reader });

            Assert.Equal("B1", tetel.BizID);
            Assert.Equal("161", tetel.Tartozik);
            Assert.Equal("454", tetel.Kovetel);
            // Osszeg is compared as a decimal and TeljDatum as a DateTime parsed from the
            // yyyy-MM-dd text.
            Assert.Equal(2500m, tetel.Osszeg);
            Assert.Equal(new DateTime(2024, 3, 1), tetel.TeljDatum);
        }

        [Fact]
        public void AuditXml_EmptyElementKeepsTheNextFieldAndDotAmountsReadUnderHungarianCulture()
        {
            var reader = XmlReader.Create(new StringReader(
                "<Tet><BizID>B1</BizID><Szoveg/><Tartozik>161</Tartozik><Osszeg>2500.50</Osszeg></Tet>"),
                new XmlReaderSettings { IgnoreWhitespace = true });
            reader.MoveToContent();
            CultureInfo eredeti = CultureInfo.CurrentCulture;
            // hu-HU uses a comma as its decimal separator, so reading "2500.50" as 2500.50 shows
            // that the amount parse does not follow the current culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("hu-HU");
            try
            {
                var tetel = (Importer.FkTetelObjektum)typeof(Importer).GetMethod("BeolvasFkTetelt", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(FormatterServices.GetUninitializedObject(typeof(Importer)), new object[] { reader });

                // The self-closing Szoveg gives an empty string, and Tartozik is still read, so
                // handling an empty element does not skip over the following sibling.
                Assert.Equal("", tetel.Szoveg);
                Assert.Equal("161", tetel.Tartozik);
                Assert.Equal(2500.50m, tetel.Osszeg);
            }
            finally
            {
                // The original culture is restored in finally so that later tests on this thread
                // are not affected.
                Thread.CurrentThread.CurrentCulture = eredeti;
            }
        }
    }
}
