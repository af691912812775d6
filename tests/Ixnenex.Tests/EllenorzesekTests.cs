/*
 * Covers three audit helpers: the text of the inventory sampling record, reading an xlsx file
 * through Workbook, and pairing candidate invoice and voucher links. The record and pairing tests
 * work on lists built in memory. The workbook test writes a temporary file with EPPlus under a
 * fresh GUID name and deletes it in finally, so the file is removed even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixnenex;
using OfficeOpenXml;
using Xunit;

namespace Ixnenex.Tests
{
    public class EllenorzesekTests
    {
        [Fact]
        public void Jegyzokonyv_ListsEachMaterialItemWithItsFields()
        {
            var eredmeny = new KeszletMintavetelEredmeny
            {
                Fejlec = new KeszletMintavetelezes { Letrehozva = new DateTime(2025, 12, 31), MintaMeret = 0, Seed = 7 },
                LenyegesTetelek = new List<Keszlet> { new Keszlet { Cikksz = "A-1", Nev = "Acél", Db = 3, Ertek = 500, Raktar = "R2" } },
                RandomMinta = new List<Keszlet>()
            };

            string szoveg = KeszletMintaveteliJegyzokonyvGenerator.General(eredmeny, "Minta Bt.");

            // The expected total is built with the same N0 format as the record, so the check
            // follows the current culture's number format.
            Assert.Contains("Cikkszám: A-1 | Megnevezés: Acél | Mennyiség: 3 | Összérték: " + 500m.ToString("N0") + " | Raktár/Polc: R2", szoveg);
            // With one item above the threshold, the sentence that explains an empty material list
            // must not appear.
            Assert.DoesNotContain("Nem volt lényegességi", szoveg);
        }

        [Fact]
        public void Workbook_ReadsSharedStringsNumbersAndEmptyCellsByColumn()
        {
            string fajl = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (var p = new ExcelPackage())
            {
                var ws = p.Workbook.Worksheets.Add("Sablon");
                ws.Cells["A1"].Value = "bs";
                ws.Cells["A2"].Value = "SZ-1";
                // B2 stays empty while C2 holds a number, so row 2 has a gap between two filled
                // cells.
                ws.Cells["C2"].Value = 27;
                p.SaveAs(new FileInfo(fajl));
            }
            try
            {
                var sorok = Workbook.Worksheets(fajl).Single().Rows;
                Assert.Equal("bs", sorok[0].Cells[0].Text);
                Assert.Equal("SZ-1", sorok[1].Cells[0].Text);
                // The empty B2 comes back as null at its own column index instead of shifting C2
                // to the left, and the number 27 is read back as its text.
                Assert.Null(sorok[1].Cells[1]);
                Assert.Equal("27", sorok[1].Cells[2].Text);
            }
            finally { File.Delete(fajl); }
        }

        [Fact]
        public void Parositas_LinksEachInvoiceAndEachVoucherOnce()
        {
            // The expected pairs match taking the candidates in list order and skipping any whose
            // invoice or voucher is already linked: invoice 1 takes V1, invoice 2 finds V1 used
            // and takes V2, and invoice 3 has only V1, which is used, so it stays unpaired.
            var jeloltek = new List<KapcsTablaMiSeged>
            {
                new KapcsTablaMiSeged { BeolvSzamlakId = 1, az = "V1" },
                new KapcsTablaMiSeged { BeolvSzamlakId = 1, az = "V2" },
                new KapcsTablaMiSeged { BeolvSzamlakId = 2, az = "V1" },
                new KapcsTablaMiSeged { BeolvSzamlakId = 2, az = "V2" },
                new KapcsTablaMiSeged { BeolvSzamlakId = 3, az = "V1" }
            };

            var kapcs = KapcsPartnerLista.Parositas(jeloltek);

            Assert.Equal(new[] { "1:V1", "2:V2" }, kapcs.Select(k => k.BeolvSzamlakId + ":" + k.az));
        }
    }
}
