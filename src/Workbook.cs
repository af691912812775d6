/*
 * Opens an .xlsx file as a zip archive and lazily yields one worksheet for each
 * xl/worksheets/sheet*.xml entry, deserialised with XmlSerializer. The shared-string table is read
 * first, and cells marked as shared strings have their index replaced by the matching text.
 * Because the method is an iterator, the archive stays open until enumeration ends or the
 * enumerator is disposed, and each sheet is read only when it is requested.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;

namespace Ixnenex
{
    /// <summary>
    /// Reads the sheets of an .xlsx file (Lekerdezes_AfaTeszt's template) into worksheet objects;
    /// shared-string cells get their text.
    /// </summary>
    public static class Workbook
    {
        public static IEnumerable<worksheet> Worksheets(string fajlNev)
        {
            using (ZipArchive zip = ZipFile.OpenRead(fajlNev))
            {
                ZipArchiveEntry sstBejegyzes = zip.GetEntry("xl/sharedStrings.xml");
                sst kozosSzovegek = null;
                if (sstBejegyzes != null)
                {
                    using (var s = sstBejegyzes.Open())
                        kozosSzovegek = (sst)new XmlSerializer(typeof(sst)).Deserialize(s);
                }

                // Ordering by name length before name puts sheet2 before sheet10, giving sheet1,
                // sheet2, sheet10 instead of the plain text order sheet1, sheet10, sheet2.
                foreach (ZipArchiveEntry lap in zip.Entries.Where(x => x.FullName.StartsWith("xl/worksheets/sheet"))
                                                           .OrderBy(x => x.FullName.Length).ThenBy(x => x.FullName))
                {
                    // Cell has no member for the t attribute, so the shared-string cells (t="s")
                    // are collected while reading; their v holds the index into sharedStrings.
                    var szovegesCellak = new List<Cell>();
                    var olvaso = new XmlSerializer(typeof(worksheet));
                    // The handler fires during Deserialize for attributes that the worksheet types
                    // do not map, so it has to be attached before that call.
                    olvaso.UnknownAttribute += (o, e) =>
                    {
                        if (e.Attr.Name == "t" && e.Attr.Value == "s" && e.ObjectBeingDeserialized is Cell c)
                            szovegesCellak.Add(c);
                    };
                    worksheet ws;
                    using (var s = lap.Open())
                        ws = (worksheet)olvaso.Deserialize(s);

                    foreach (Cell c in szovegesCellak)
                        c.Text = kozosSzovegek.si[int.Parse(c.Text)].t;

                    // MaxColumnIndex is static, so each sheet overwrites it and it holds the value
                    // of the sheet yielded last. Rows without filled cells are skipped and an
                    // empty sheet gives 0, so NumberOfColumns is at least 1.
                    worksheet.MaxColumnIndex = ws.Rows.Where(r => r.FilledCells != null)
                                                      .SelectMany(r => r.FilledCells)
                                                      .Select(c => c.ColumnIndex).DefaultIfEmpty(0).Max();
                    ws.NumberOfColumns = worksheet.MaxColumnIndex + 1;
                    ws.ExpandRows();
                    yield return ws;
                }
            }
        }
    }
}
