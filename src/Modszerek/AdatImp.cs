/*
 * Loads ledger postings into the adat table from a file whose path and import method come from the
 * AlapBeallitas settings, with one reader per method. Each reader either bulk-copies rows it built
 * in memory through Bemasolas, or fills staging tables and lets SQL or a stored procedure turn
 * them into adat rows. A normal import then runs a follow-up step that depends on the method. The
 * comparison mode instead parks the current adat in adat_h, loads another file, writes the
 * per-account differences to an Excel workbook the user picks, and restores adat from adat_h.
 * Errors travel back as text, and an empty string means success.
 */
using System;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using DataTable = System.Data.DataTable;
using ExcelDataReader;
using static Ixnenex.Modszerek.AdatImp;
using System.IO.Compression;
using System.IO;
using System.Data.SqlClient;
using System.Collections.Generic;
using OfficeOpenXml;




// ReSharper disable InconsistentNaming
namespace Ixnenex.Modszerek
{
    public static partial class AdatImp
    {
        /// <summary>
        /// Column list used on both sides of every copy between adat, adat_h and adat_gyujto, so
        /// columns pair up by name. A column of adat that is left out here is not carried through
        /// the comparison-mode restore.
        /// </summary>
        private const string AdatOszlopok = "[az],[ev],[pd],[fl],[aid],[aza],[dt],[fh],[kcs],[KapcsLezar],[pk],[bs],[ikt],[bn],[tn],[fk],[fkn],[fk1],[dn],[aer],[t],[k]";

        /// <summary>
        /// Reads the file at Prop10 with the method at Prop12 into adat, then builds adatx and fok
        /// from it. Mode "h" reads the file chosen on MainWindow instead, lists per account where
        /// its totals differ from the loaded data in an Excel file, and puts the loaded adat back.
        /// Returns "" or the error text.
        /// </summary>
        public static string AdatokImportalasa(string mode, Context context)
        {
            // Prop10 gives the file path and Prop12 the import method. Both rows must be present,
            // and these lookups run outside the try blocks below.
            string fajl = context.AlapBeallitas.Where(b => b.Megnevezes == "Prop10").FirstOrDefault().Ertek;
            string modszer = context.AlapBeallitas.Where(b => b.Megnevezes == "Prop12").FirstOrDefault().Ertek;
            // Applies to every command issued through context below, the stored procedures
            // included; 960 seconds is 16 minutes.
            context.Database.CommandTimeout = 960;
            if (mode != "h")
            {
                try
                {
                    string hiba = AdatBetoltes(modszer, fajl, context);
                    if (hiba != "") return hiba;
                    // Methods other than SAPExcel finish with SzamlavazlatokElkeszitese, whose
                    // text becomes the result; SAPExcel runs B_007z instead.
                    if (modszer != "SAPExcel") return SzamlavazlatokElkeszitese(context);
                    context.Database.ExecuteSqlCommand("EXEC [dbo].[B_007z]");
                    return "";
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }

            // Comparison mode ignores Prop10 and reads the path from the main window's text box,
            // so this must run on the UI thread.
            fajl = ((MainWindow)System.Windows.Application.Current.MainWindow).DataFileHelye.Text;
            // Copies the current adat into a fresh adat_h and empties adat, so the file loaded
            // next stands alone in adat for the comparison. This runs before the try, so if it
            // fails, the restore in finally is never reached.
            context.Database.ExecuteSqlCommand("if object_id(N'[dbo].[adat_h]') is not null drop table [dbo].[adat_h]; SELECT " + AdatOszlopok + " INTO [dbo].[adat_h] FROM [dbo].[adat]; truncate table [dbo].[adat]");
            try
            {
                string hiba = AdatBetoltes(modszer, fajl, context);
                // No follow-up step runs in this mode, so the comparison sees the rows exactly as
                // the reader wrote them.
                return hiba != "" ? hiba : KulonbsegKimutatas();
            }
            catch (Exception e)
            {
                return e.Message;
            }
            finally
            {
                // Runs on success, on returned error text and on exceptions alike. It discards the
                // compared file's rows and puts the saved data back.
                context.Database.ExecuteSqlCommand("truncate table [dbo].[adat]; INSERT INTO [dbo].[adat](" + AdatOszlopok + ") SELECT " + AdatOszlopok + " FROM [dbo].[adat_h]; drop table [dbo].[adat_h]");
            }
        }

        private static string AdatBetoltes(string modszer, string fajl, Context context)
        {
            switch (modszer)
            {
                case "DataTransfer":
                    using (var stream = File.Open(fajl, FileMode.Open, FileAccess.Read))
                    using (var reader = ExcelReaderFactory.CreateReader(stream))
                    {
                        // The first sheet holds the adat table as it stands: a header row, then
                        // the rows with adat's columns in table order.
                        var tabla = new DataTable();
                        // Skips the header row. Columns get placeholder names c0, c1, ..., so only
                        // their position carries meaning.
                        reader.Read();
                        for (int i = 0; i < reader.FieldCount; i++) tabla.Columns.Add("c" + i, typeof(object));
                        while (reader.Read())
                        {
                            var sor = new object[reader.FieldCount];
                            reader.GetValues(sor);
                            // Empty cells come back as null and are stored as DBNull.Value, the
                            // ADO.NET value for a database NULL.
                            tabla.Rows.Add(sor.Select(x => x ?? DBNull.Value).ToArray());
                        }
                        Bemasolas(tabla, "adat");
                    }
                    return "";
                case "Audit XML":
                case "AuditXML-NagyAdat":
                    // Drops and recreates the staging tables empty on each run, so no rows remain
                    // from an earlier file. Every text column is nvarchar(max) and is cut to
                    // adat's widths only when copied.
                    context.Database.ExecuteSqlCommand(@"
if object_id(N'[dbo].[Szamlaszamok]') is not null drop table [dbo].[Szamlaszamok]
CREATE TABLE [dbo].[Szamlaszamok]([Kod] nvarchar(max),[TKod] nvarchar(max),[Nev] nvarchar(max),[ITKod] nvarchar(max),[INev] nvarchar(max))
if object_id(N'[dbo].[Partnerek]') is not null drop table [dbo].[Partnerek]
CREATE TABLE [dbo].[Partnerek]([Kod] nvarchar(max),[TKod] nvarchar(max),[Nev] nvarchar(max))
if object_id(N'[dbo].[FkTetelek]') is not null drop table [dbo].[FkTetelek]
CREATE TABLE [dbo].[FkTetelek]([BizID] nvarchar(max),[TetID] nvarchar(max),[Szoveg] nvarchar(max),[Tartozik] nvarchar(max),[Kovetel] nvarchar(max),
[Osszeg] decimal(18,2),[DevOsszeg] decimal(18,2),[DevNem] nvarchar(max),[AfaAlap] decimal(18,2),[AfaKulcs] nvarchar(max),[Partner] nvarchar(max),[PuAzo] nvarchar(max),
[TeljDatum] datetime,[FizHatarido] datetime,[Szt] nvarchar(max),[SztTetID] nvarchar(max),[Rogzito] nvarchar(max),[Rogzitve] datetime)
if object_id(N'[dbo].[FkBizonylatok]') is not null drop table [dbo].[FkBizonylatok]
CREATE TABLE [dbo].[FkBizonylatok]([BizID] nvarchar(max),[Naplo] nvarchar(max),[BizSzam] nvarchar(max),[Datum] datetime,[Idoszak] nvarchar(max))
if object_id(N'[dbo].[Naplok]') is not null drop table [dbo].[Naplok]
CREATE TABLE [dbo].[Naplok]([Kod] nvarchar(max),[Nev] nvarchar(max))");
                    // Importer is handed the file, and the SQL below then reads FkTetelek with the
                    // other staging tables. Example: a line of 100 with Tartozik 381 and Kovetel
                    // 466 gives rows (381, t 100, k 0) and (466, t 0, k 100); a side with an empty
                    // account is dropped by the WHERE. The lookups are grouped with MAX, so
                    // duplicate codes or BizIDs cannot repeat a line. A partner without a name
                    // keeps its code, and dates become yyyy.mm.dd text (style 102).
                    new Importer().FeldolgozXmlFajlBatch(fajl);
                    // Each entry line names both accounts: it gives a debit row on Tartozik and a
                    // credit row on Kovetel.
                    context.Database.ExecuteSqlCommand(@"
INSERT INTO [dbo].[adat]([az],[aza],[dt],[kcs],[KapcsLezar],[pk],[bs],[tn],[fk],[fkn],[dn],[aer],[t],[k])
SELECT SUBSTRING(t.BizID,1,30), SUBSTRING(t.TetID,1,30), CONVERT(nvarchar(10), b.Datum, 102), SUBSTRING(t.PuAzo,1,20), 0,
SUBSTRING(ISNULL(p.Nev, t.Partner),1,20), SUBSTRING(b.BizSzam,1,30), SUBSTRING(t.Szoveg,1,30), SUBSTRING(x.fk,1,15),
SUBSTRING(sz.Nev,1,200), SUBSTRING(t.DevNem,1,3), t.DevOsszeg, x.t, x.k
FROM [dbo].[FkTetelek] t
CROSS APPLY (SELECT t.Tartozik, t.Osszeg, 0 UNION ALL SELECT t.Kovetel, 0, t.Osszeg) x(fk, t, k)
LEFT JOIN (SELECT BizID, MAX(BizSzam) BizSzam, MAX(Datum) Datum FROM [dbo].[FkBizonylatok] GROUP BY BizID) b ON b.BizID = t.BizID
LEFT JOIN (SELECT Kod, MAX(Nev) Nev FROM [dbo].[Partnerek] GROUP BY Kod) p ON p.Kod = t.Partner
LEFT JOIN (SELECT Kod, MAX(Nev) Nev FROM [dbo].[Szamlaszamok] GROUP BY Kod) sz ON sz.Kod = x.fk
WHERE ISNULL(x.fk, '') <> ''");
                    return "";
                case "Navision":
                    // The ledger export in the CSV layout of CsvImportService fills Tetelek and the
                    // account names of Szamlak; D_0010 then fills adat from the Navision tables.
                    context.Database.ExecuteSqlCommand(@"
if object_id(N'[dbo].[Tetelek]') is not null drop table [dbo].[Tetelek]
CREATE TABLE [dbo].[Tetelek]([taranzakcioszam] nvarchar(max),[tetelszam] int,[bizdate] nvarchar(max),[konyvdate] nvarchar(max),
[kulsobizszam] nvarchar(max),[bizszam] nvarchar(max),[megnevezes] nvarchar(max),[fkn] nvarchar(max),[tosszeg] decimal(18,2),[kosszeg] decimal(18,2))
if object_id(N'[dbo].[Szamlak]') is not null drop table [dbo].[Szamlak]
CREATE TABLE [dbo].[Szamlak]([fk] nvarchar(max),[fkn] nvarchar(max))
if object_id(N'[dbo].[Szallkiegy]') is not null drop table [dbo].[Szallkiegy]
CREATE TABLE [dbo].[Szallkiegy]([tranzakcioszam] nvarchar(max),[szallszam] nvarchar(max),[dn] nvarchar(max),[tetelszid] nvarchar(max),[kiegyenlitotetelszam] nvarchar(max))
if object_id(N'[dbo].[Vevokiegy]') is not null drop table [dbo].[Vevokiegy]
CREATE TABLE [dbo].[Vevokiegy]([tranzakcioszam] nvarchar(max),[szallszam] nvarchar(max),[dn] nvarchar(max),[tetelszid] nvarchar(max),[kiegyenlitotetelszam] nvarchar(max))
if object_id(N'[dbo].[Szallito]') is not null drop table [dbo].[Szallito]
CREATE TABLE [dbo].[Szallito]([pk] nvarchar(max),[pkrn] nvarchar(max))
if object_id(N'[dbo].[Vevok]') is not null drop table [dbo].[Vevok]
CREATE TABLE [dbo].[Vevok]([vevokod] nvarchar(max),[rovnev] nvarchar(max))");
                    // Szallkiegy, Vevokiegy, Szallito and Vevok are recreated empty, and nothing
                    // in this branch fills them; only Tetelek and Szamlak get rows.
                    List<TetelekImport> tetelek = new CsvImportService().ImportCsvFile(fajl);
                    var tetelTabla = new DataTable();
                    // Column order must match the Rows.Add call below. tetelszam is int, the two
                    // names ending in osszeg (tosszeg, kosszeg) are decimal, and the rest are
                    // text.
                    foreach (string oszlop in new[] { "taranzakcioszam", "tetelszam", "bizdate", "konyvdate", "kulsobizszam", "bizszam", "megnevezes", "fkn", "tosszeg", "kosszeg" })
                        tetelTabla.Columns.Add(oszlop, oszlop == "tetelszam" ? typeof(int) : oszlop.EndsWith("osszeg") ? typeof(decimal) : typeof(string));
                    var szamlaTabla = new DataTable();
                    szamlaTabla.Columns.Add("fk");
                    szamlaTabla.Columns.Add("fkn");
                    int sorszam = 0;
                    foreach (var t in tetelek)
                    {
                        // Spaces are stripped before parsing with the current culture, so "12 500"
                        // parses as 12500. An amount that still fails to parse becomes 0 instead
                        // of stopping the import.
                        decimal.TryParse(t.TartozikOsszeg.Replace(" ", ""), out decimal tartozik);
                        decimal.TryParse(t.KovetelOsszeg.Replace(" ", ""), out decimal kovetel);
                        // tetelszam is a running number 1, 2, 3, ... in file order, not a value
                        // read from the file.
                        tetelTabla.Rows.Add(t.Tranzakcioszam, ++sorszam, t.BizonylatDatum, t.AfaTeljesitesDatum, t.KulsoBizonylatSzama, t.Bizonylatszam,
                            t.Megnevezes, t.FokonyviSzamlaszam, tartozik, kovetel);
                    }
                    // One row per account number. If the lines disagree on an account's name, the
                    // first line's name wins.
                    foreach (var sz in tetelek.GroupBy(t => t.FokonyviSzamlaszam)) szamlaTabla.Rows.Add(sz.Key, sz.First().FokonyviSzamlanev);
                    Bemasolas(tetelTabla, "Tetelek");
                    Bemasolas(szamlaTabla, "Szamlak");
                    context.Database.ExecuteSqlCommand("EXEC [dbo].[D_0010]");
                    return "";
                case "SAP B. ONE":
                    // Each table that D_0035 reads comes from a tab-separated file named after it
                    // (jdt1.txt, ...) beside the chosen file, with the column names in its first row.
                    foreach (string nev in new[] { "jdt1", "inv1", "pch1", "oact", "ocrd", "rct2", "vpm2" })
                    {
                        // Only the chosen file's directory is used, not its name. A missing file
                        // throws and ends the load through the caller's catch, so all seven files
                        // must be present.
                        string[] sorok = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(fajl), nev + ".txt"));
                        var tabla = new DataTable();
                        // The header fixes the column count. The DataTable columns keep default
                        // names, while the SQL table below takes the real header names.
                        foreach (string oszlop in sorok[0].Split('\t')) tabla.Columns.Add();
                        // Blank lines are skipped and fields beyond the header's count are cut
                        // off; a shorter line leaves its last columns empty.
                        foreach (string sor in sorok.Skip(1).Where(x => x != "")) tabla.Rows.Add(sor.Split('\t').Take(tabla.Columns.Count).ToArray());
                        // Each column is created as nvarchar(max) under its trimmed header name,
                        // with ] doubled so the bracketed identifier stays valid.
                        context.Database.ExecuteSqlCommand("if object_id(N'[dbo].[" + nev + "]') is not null drop table [dbo].[" + nev + "]; CREATE TABLE [dbo].[" + nev + "]("
                            + string.Join(",", sorok[0].Split('\t').Select(o => "[" + o.Trim().Replace("]", "]]") + "] nvarchar(max)")) + ")");
                        Bemasolas(tabla, nev);
                    }
                    context.Database.ExecuteSqlCommand("EXEC [dbo].[D_0035]");
                    return "";
                case "SAPExcel":
                    // When B_005z is not in the database, EljarasokMentese1 runs first, and any
                    // error text it returns stops the load.
                    if (!context.StoredProcedureExists("B_005z"))
                    {
                        string hiba = TaroltEljarasok.EljarasokMentese1(context);
                        if (hiba != "") return hiba;
                    }
                    var eredmeny = new ExcelImport.ImportResult();
                    // ExcelImport uses its own connection string and reports failures in
                    // eredmeny.Errors rather than throwing here; the errors are joined one per
                    // line.
                    ExcelImport.ImportExcelToSql(fajl, Felvitel_Cegek.Connstring, eredmeny);
                    if (eredmeny.Errors.Any()) return string.Join("\n", eredmeny.Errors);
                    // ExcelImport leaves the postings of every file in adat_gyujto.
                    context.Database.ExecuteSqlCommand("INSERT INTO [dbo].[adat](" + AdatOszlopok + ") SELECT " + AdatOszlopok + " FROM [dbo].[adat_gyujto]");
                    return "";
                default:
                    // An unknown method yields a message, not an exception, and the caller returns
                    // it unchanged.
                    return "A(z) " + modszer + " adatátvételi módszerhez nincs beolvasó.";
            }
        }

        /// <summary>
        /// Opens its own SqlConnection for each call, separate from context's connection, and
        /// closes it when BulkInsertBatch returns or throws.
        /// </summary>
        private static void Bemasolas(DataTable tabla, string tablaNev)
        {
            using (var connection = new SqlConnection(Felvitel_Cegek.Connstring))
            {
                connection.Open();
                BulkInsertBatch(connection, tabla, tablaNev);
            }
        }

        private static string KulonbsegKimutatas()
        {
            var tabla = new DataTable();
            // r is the data saved in adat_h before the comparison file was loaded (the "betöltött"
            // columns), and u is that file, now in adat. The FULL JOIN keeps accounts found on one
            // side only, with ISNULL counting the missing side as 0. Only accounts whose debit or
            // credit totals differ are listed. The difference is (u.t - u.k) - (r.t - r.k), so r
            // 500/200 and u 450/200 give -50.
            using (var adapter = new SqlDataAdapter(@"
SELECT ISNULL(r.fk, u.fk) [Főkönyvi szám], ISNULL(r.fkn, u.fkn) [Megnevezés], r.t [Tartozik (betöltött)], r.k [Követel (betöltött)],
u.t [Tartozik (összehasonlított)], u.k [Követel (összehasonlított)], ISNULL(u.t, 0) - ISNULL(u.k, 0) - ISNULL(r.t, 0) + ISNULL(r.k, 0) [Egyenleg különbség]
FROM (SELECT fk, MAX(fkn) fkn, SUM(t) t, SUM(k) k FROM [dbo].[adat_h] GROUP BY fk) r
FULL JOIN (SELECT fk, MAX(fkn) fkn, SUM(t) t, SUM(k) k FROM [dbo].[adat] GROUP BY fk) u ON r.fk = u.fk
WHERE ISNULL(r.t, 0) <> ISNULL(u.t, 0) OR ISNULL(r.k, 0) <> ISNULL(u.k, 0)
ORDER BY 1", Felvitel_Cegek.Connstring))
            {
                adapter.Fill(tabla);
            }
            // Shown only after the query has run. Cancelling returns a message and writes nothing.
            var saveDlg = new Microsoft.Win32.SaveFileDialog { Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*", Title = "Excel File mentése" };
            if (saveDlg.ShowDialog() != true) return "A kimutatást nem mentettem el.";
            using (var package = new ExcelPackage())
            {
                var ws = package.Workbook.Worksheets.Add("Különbség");
                ws.Cells["A1"].LoadFromDataTable(tabla, true);
                // Columns C to G hold the four totals and the balance difference. The format shows
                // them as whole numbers with thousands separators, while the cell values keep
                // their decimals.
                ws.Cells["C:G"].Style.Numberformat.Format = "#,##0";
                // Dimension is null on a sheet with no cells, hence the fallback to A1.
                ws.Cells[ws.Dimension?.Address ?? "A1"].AutoFitColumns();
                package.SaveAs(new FileInfo(saveDlg.FileName));
            }
            return "";
        }

        public static string CleanInvalidXmlChars(string text)
        {
            // Keeps only word characters (Unicode letters, digits, underscore), dots, @ and
            // hyphens; everything else, spaces included, is removed. Example: "a b/c.d" becomes
            // "abc.d".
            string re = "[^\\w\\.@-]";
            return System.Text.RegularExpressions.Regex.Replace(text, re, "");
        }

        private static string RemoveInvalidXmlChars(string text)
        {
            // Tests each char on its own. Surrogate halves fail that test, so characters outside
            // the Basic Multilingual Plane are dropped as well.
            return new string(text.Where(ch => System.Xml.XmlConvert.IsXmlChar(ch)).ToArray());
        }

        public static bool StoredProcedureExists(this DbContext context, string name)
        {
            // Counts procedures with this name in any schema of the connected database. The name
            // is passed as parameter @p0, and matching follows the database collation.
            return context
                .Database.SqlQuery<int>(
                    @"SELECT COUNT(*) FROM INFORMATION_SCHEMA.ROUTINES 
              WHERE ROUTINE_TYPE = 'PROCEDURE' AND ROUTINE_NAME = @p0", name)
                .Single() > 0;
        }
    }
}
