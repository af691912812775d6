/*
 * Reads CSV exports encoded in code page 852 into lists of import records: ledger item lines,
 * partners and opening balances. Each import reads one physical line at a time. It joins lines
 * into one logical record when a quoted field spans a line break, splits the record with
 * ParseCsvLine, and maps the cells by position. Rows with too few cells are skipped. The item
 * import treats a record as complete when it holds exactly 10 "," separators; the other two
 * imports treat it as complete when it holds an even number of double quotes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Ixnenex.Modszerek
{
    internal class CsvImportService
    {
        public List<TetelekImport> ImportCsvFile(string filePath)
        {
            List<TetelekImport> results = new List<TetelekImport>();
            // Code page 852 is the DOS Central European encoding, so accented letters in the file
            // decode correctly.
            Encoding IBM852 = Encoding.GetEncoding(852);

            using (StreamReader sr = new StreamReader(filePath, IBM852))
            {
                string line;
                StringBuilder sb = new StringBuilder();
                // True while earlier lines sit in sb waiting to be completed. Buffered lines are
                // joined with no line break between them.
                bool openQuote = false;

                while ((line = sr.ReadLine()) != null)
                {
                    if (openQuote)
                    {
                        sb.Append(line);
                        // Counts separators across the whole buffer. For example, a line with 6
                        // separators followed by one with 4 gives 10, and the joined text is
                        // parsed as one record.
                        int separators = System.Text.RegularExpressions.Regex.Matches(sb.ToString(), "\",\"").Count;
                        if (separators < 10) continue;
                        // Past 10 separators the buffer cannot become a record, so it is dropped and
                        // the current line is examined on its own.
                        if (separators == 10) line = sb.ToString();
                        openQuote = false;
                        sb.Clear();
                    }

                    // An item record must contain exactly 11 quoted cells, which means 10
                    // separators. Any other count starts buffering. A buffer still open when the
                    // file ends is never parsed or returned.
                    if (System.Text.RegularExpressions.Regex.Matches(line, "\",\"").Count != 10)
                    {
                        sb.Append(line);
                        openQuote = true;
                        continue;
                    }

                    string[] cells = ParseCsvLine(line);
                    if (cells.Length >= 11)
                    {
                        // Cells map to properties by position. The two date cells get "20"
                        // prefixed, so a cell starting with a two-digit year such as "24" becomes
                        // "2024". Amounts stay as text.
                        TetelekImport result = new TetelekImport
                        {
                            Tranzakcioszam = cells[0],
                            BizonylatDatum = "20" + cells[1],
                            AfaTeljesitesDatum = "20" + cells[2],
                            ForrasSzama = cells[3],
                            KulsoBizonylatSzama = cells[4],
                            Bizonylatszam = cells[5],
                            Megnevezes = cells[6],
                            FokonyviSzamlaszam = cells[7],
                            FokonyviSzamlanev = cells[8],
                            TartozikOsszeg = cells[9],
                            KovetelOsszeg = cells[10]
                        };

                        results.Add(result);
                    }
                }
            }

            return results;
        }

        public List<PartnerekImport> ImportCsvFilePartner(string filePath)
        {
            List<PartnerekImport> results = new List<PartnerekImport>();
            Encoding IBM852 = Encoding.GetEncoding(852);

            using (StreamReader sr = new StreamReader(filePath, IBM852))
            {
                string line;
                StringBuilder sb = new StringBuilder();
                bool openQuote = false;

                while ((line = sr.ReadLine()) != null)
                {
                    if (openQuote)
                    {
                        sb.Append(line);
                        // An odd quote count means a quoted field is still open. For example, a
                        // line with 3 quotes followed by one with 3 quotes gives 6, and the joined
                        // text is parsed.
                        if (sb.ToString().Count(c => c == '"') % 2 != 0) continue;
                        line = sb.ToString();
                        openQuote = false;
                        sb.Clear();
                    }

                    if (line.Count(c => c == '"') % 2 != 0)
                    {
                        sb.Append(line);
                        openQuote = true;
                        continue;
                    }

                    string[] cells = ParseCsvLine(line);
                    // Only the first three cells are used, and any extra cells are ignored.
                    if (cells.Length >= 3)
                    {
                        PartnerekImport result = new PartnerekImport
                        {
                            Szam = cells[0],
                            Nev = cells[1],
                            Egyeb = cells[2],
                        };

                        results.Add(result);
                    }
                }
            }

            return results;
        }

        public List<NyitoImport> ImportCsvFileNyito(string filePath)
        {
            List<NyitoImport> results = new List<NyitoImport>();
            Encoding IBM852 = Encoding.GetEncoding(852);

            using (StreamReader sr = new StreamReader(filePath, IBM852))
            {
                string line;
                StringBuilder sb = new StringBuilder();
                bool openQuote = false;

                while ((line = sr.ReadLine()) != null)
                {
                    if (openQuote)
                    {
                        sb.Append(line);
                        if (sb.ToString().Count(c => c == '"') % 2 != 0) continue;
                        line = sb.ToString();
                        openQuote = false;
                        sb.Clear();
                    }

                    if (line.Count(c => c == '"') % 2 != 0)
                    {
                        sb.Append(line);
                        openQuote = true;
                        continue;
                    }

                    string[] cells = ParseCsvLine(line);
                    // The amount has its spaces removed, so "1 234 567" becomes "1234567".
                    if (cells.Length >= 4)
                    {
                        NyitoImport result = new NyitoImport
                        {
                            Fkszam = cells[0],
                            Nev = cells[1],
                            Tipus = cells[2],
                            Osszeg = cells[3].Replace(" ", ""),
                        };

                        results.Add(result);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Splits only on "," between quotes, then strips the outer quote from the first and last
        /// cells. For example, "a","b","c" yields a, b and c. A bare comma does not split a cell.
        /// An empty line yields one empty cell, which fails every length check above it.
        /// </summary>
        private string[] ParseCsvLine(string line)
        {
            string[] cells = line.Split(new string[] { "\",\"" }, StringSplitOptions.None);
            cells[0] = cells[0].TrimStart('"');
            cells[cells.Length - 1] = cells[cells.Length - 1].TrimEnd('"');
            return cells;
        }
    }
}
