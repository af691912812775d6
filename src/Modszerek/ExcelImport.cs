/*
 * Loads table extracts from every .xlsx file in one folder into SQL Server staging tables and
 * turns some of them into ledger rows. ImportExcelToSql first rebuilds the staging tables. It then
 * sends each file, chosen by its name, to a branch that checks the header row and bulk-copies the
 * first sheet through ParsingDataReader, which skips blank rows and tidies text cells. The GLT0
 * and BSEG branches then run set-based SQL that fills adat, runs four stored procedures and moves
 * the result into adat_gyujto, so the order in which files are processed matters. Per-file
 * problems are appended to ImportResult.Errors instead of being thrown.
 */
using System.Data;
using System.Data.SqlClient;
using System.IO;
using ExcelDataReader;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Controls;

namespace Ixnenex.Modszerek
{
    /// <summary>
    /// Holds the import routine and two nested types: ImportResult, which gathers messages, and
    /// ParsingDataReader, which sits between ExcelDataReader and SqlBulkCopy.
    /// </summary>
    public class ExcelImport
    {
        /// <summary>
        /// Only the directory of excelFilePath is used: every .xlsx file beside it is processed,
        /// the named file included. sqlConnectionString feeds the bulk copies, while the SQL steps
        /// open Context with Felvitel_Cegek.Connstring, so those steps see the copied rows only
        /// when both strings reach the same database. The GLT0 and BSEG branches read text boxes of
        /// the main window. Failures inside a file's try are recorded in result and the loop moves
        /// on. The staging rebuild, the folder listing and the GLT0 text-box read are not wrapped
        /// in a try and can throw to the caller.
        /// </summary>
        public static void ImportExcelToSql(string excelFilePath, string sqlConnectionString, ImportResult result)
        {
            // .xlsx fájlok gyűjtése, sorba rendezése
            var xlsxFiles = Directory.GetFiles(Path.GetDirectoryName(excelFilePath), "*.xlsx")
        .OrderBy(f =>
        {
            // The sort key depends on the prefix of the upper-cased file name: names starting with
            // BSEG get 2, names starting with GLT0 get 1 and all others get 0, then ties are
            // ordered by full path. Example: BKPF.xlsx gives 0, GLT0_2024.xlsx gives 1 and
            // BSEG_1.xlsx gives 2. The GLT0 SQL joins SKAT, and the BSEG SQL joins BKPF, LFA1,
            // KNA1, SKAT and the rows GLT0 left in adat_gyujto, so those loads come first. The
            // branches below test Contains, not StartsWith, so a file named X_BSEG.xlsx sorts with
            // key 0 yet still enters the BSEG branch.
            var name = Path.GetFileName(f).ToUpperInvariant();

            if (name.StartsWith("BSEG")) return 2;   // legvégére
            if (name.StartsWith("GLT0")) return 1;   // utána
            return 0;                                // minden más előre
        })
        .ThenBy(f => f) // opcionális ABC a rendezetlen részhalmazhoz
        .ToArray();

            // This runs once per call, before any file is read, so each run starts from empty
            // staging tables. adatx is truncated; adat_gyujto, BSEG1, BSEG, KNA1, LFA1, SKAT, BKPF
            // and GLT0 are dropped when present and then recreated. adat is neither created nor
            // cleared at this point.
            using (var db = new Context(Felvitel_Cegek.Connstring))
            {
                // Apart from adat_gyujto, every staging column is nullable nvarchar, so sheet
                // values land as text and the later SQL converts them with TRY_CONVERT, TRY_CAST
                // or TRY_PARSE. adat_gyujto's key is (id, az) with id an identity, so one az can
                // appear on many rows; the later steps rely on this, because all lines of one
                // document share an az. Its KapcsLezar column is a NOT NULL bit, which is why both
                // ledger inserts set it to 0 explicitly. The existence checks go through
                // dbo.sysobjects with OBJECTPROPERTY IsUserTable, so only a user table of that
                // name is dropped.
                db.Database.ExecuteSqlCommand(@"

                    truncate table [dbo].[adatx]

                    if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[adat_gyujto]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
                    drop table [dbo].[adat_gyujto]

                    CREATE TABLE [dbo].[adat_gyujto](
	                    [id] [int] IDENTITY(1,1) NOT NULL,
	                    [az] [nvarchar](30) NOT NULL,
	                    [ev] [nvarchar](10) NULL,
	                    [pd] [tinyint] NULL,
	                    [fl] [int] NULL,
	                    [aid] [decimal](18, 2) NULL,
	                    [aza] [nvarchar](30) NULL,
	                    [dt] [nvarchar](10) NULL,
	                    [fh] [nvarchar](20) NULL,
	                    [kcs] [nvarchar](20) NULL,
	                    [KapcsLezar] [bit] NOT NULL,
	                    [pk] [nvarchar](20) NULL,
	                    [bs] [nvarchar](30) NULL,
	                    [ikt] [nvarchar](20) NULL,
	                    [bn] [nvarchar](30) NULL,
	                    [tn] [nvarchar](30) NULL,
	                    [fk] [nvarchar](15) NULL,
	                    [fkn] [nvarchar](200) NULL,
	                    [fk1] [nvarchar](10) NULL,
	                    [dn] [nvarchar](3) NULL,
	                    [aer] [decimal](18, 2) NULL,
	                    [t] [decimal](18, 2) NULL,
	                    [k] [decimal](18, 2) NULL,
                     CONSTRAINT [PK_dbo.adat_gyujto] PRIMARY KEY CLUSTERED 
                    (
	                    [id] ASC,
	                    [az] ASC
                    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON, OPTIMIZE_FOR_SEQUENTIAL_KEY = OFF) ON [PRIMARY]
                    ) ON [PRIMARY]

                    if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[BSEG1]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
                    drop table [dbo].[BSEG1]

                    CREATE TABLE [dbo].[BSEG1]
                    (
                        [BUKRS] [nvarchar](10) NULL,
                        [BELNR] [nvarchar](100) NULL,
                        [GJAHR] [nvarchar](10) NULL
                    )


                    if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[BSEG]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
                    drop table [dbo].[BSEG]

                    CREATE TABLE [dbo].[BSEG]
                    (
                        [MANDT] [nvarchar](10) NULL,
                        [BUKRS] [nvarchar](10) NULL,
                        [BELNR] [nvarchar](100) NULL,
                        [GJAHR] [nvarchar](10) NULL,
                        [BUZEI] [nvarchar](10) NULL,
                        [BUZID] [nvarchar](200) NULL,
                        [AUGBL] [nvarchar](20) NULL,
                        [BSCHL] [nvarchar](10) NULL,
                        [KOART] [nvarchar](10) NULL,
                        [UMSKZ] [nvarchar](1000) NULL,
                        [UMSKS] [nvarchar](1000) NULL,
                        [ZUMSK] [nvarchar](1000) NULL,
                        [SHKZG] [nvarchar](1000) NULL,
                        [GSBER] [nvarchar](1000) NULL,
                        [PARGB] [nvarchar](1000) NULL,
                        [MWSKZ] [nvarchar](1000) NULL,
                        [QSSKZ] [nvarchar](1000) NULL,
                        [SHZUZ] [nvarchar](1000) NULL,
                        [STEKZ] [nvarchar](1000) NULL,
                        [MWART] [nvarchar](1000) NULL,
                        [TXGRP] [nvarchar](1000) NULL,
                        [KTOSL] [nvarchar](1000) NULL,
                        [ZUONR] [nvarchar](1000) NULL,
                        [SGTXT] [nvarchar](1000) NULL,
                        [ZINKZ] [nvarchar](1000) NULL,
                        [VBUND] [nvarchar](1000) NULL,
                        [BEWAR] [nvarchar](1000) NULL,
                        [ALTKT] [nvarchar](1000) NULL,
                        [VORGN] [nvarchar](1000) NULL,
                        [FDLEV] [nvarchar](1000) NULL,
                        [FDGRP] [nvarchar](1000) NULL,
                        [FKONT] [nvarchar](1000) NULL,
                        [KOKRS] [nvarchar](1000) NULL,
                        [KOSTL] [nvarchar](1000) NULL,
                        [PROJN] [nvarchar](1000) NULL,
                        [AUFNR] [nvarchar](1000) NULL,
                        [VBELN] [nvarchar](1000) NULL,
                        [VBEL2] [nvarchar](1000) NULL,
                        [POSN2] [nvarchar](1000) NULL,
                        [ETEN2] [nvarchar](1000) NULL,
                        [ANLN1] [nvarchar](1000) NULL,
                        [ANLN2] [nvarchar](1000) NULL,
                        [ANBWA] [nvarchar](1000) NULL,
                        [PERNR] [nvarchar](1000) NULL,
                        [XUMSW] [nvarchar](1000) NULL,
                        [XHRES] [nvarchar](1000) NULL,
                        [XKRES] [nvarchar](1000) NULL,
                        [XOPVW] [nvarchar](1000) NULL,
                        [XCPDD] [nvarchar](1000) NULL,
                        [XSKST] [nvarchar](1000) NULL,
                        [XSAUF] [nvarchar](1000) NULL,
                        [XSPRO] [nvarchar](1000) NULL,
                        [XSERG] [nvarchar](1000) NULL,
                        [XFAKT] [nvarchar](1000) NULL,
                        [XUMAN] [nvarchar](1000) NULL,
                        [XANET] [nvarchar](1000) NULL,
                        [XSKRL] [nvarchar](1000) NULL,
                        [XINVE] [nvarchar](1000) NULL,
                        [XPANZ] [nvarchar](1000) NULL,
                        [XAUTO] [nvarchar](1000) NULL,
                        [XNCOP] [nvarchar](1000) NULL,
                        [XZAHL] [nvarchar](1000) NULL,
                        [SAKNR] [nvarchar](1000) NULL,
                        [HKONT] [nvarchar](1000) NULL,
                        [KUNNR] [nvarchar](1000) NULL,
                        [LIFNR] [nvarchar](1000) NULL,
                        [AUGDT] [nvarchar](1000) NULL,
                        [AUGCP] [nvarchar](1000) NULL,
                        [DMBTR] [nvarchar](1000) NULL,
                        [WRBTR] [nvarchar](1000) NULL,
                        [KZBTR] [nvarchar](1000) NULL,
                        [PSWBT] [nvarchar](1000) NULL,
                        [PSWSL] [nvarchar](1000) NULL,
                        [TXBHW] [nvarchar](1000) NULL,
                        [TXBFW] [nvarchar](1000) NULL,
                        [MWSTS] [nvarchar](1000) NULL,
                        [WMWST] [nvarchar](1000) NULL,
                        [HWBAS] [nvarchar](1000) NULL,
                        [FWBAS] [nvarchar](1000) NULL,
                        [HWZUZ] [nvarchar](1000) NULL,
                        [FWZUZ] [nvarchar](1000) NULL,
                        [QSSHB] [nvarchar](1000) NULL,
                        [KURSR] [nvarchar](1000) NULL,
                        [GBETR] [nvarchar](1000) NULL,
                        [BDIFF] [nvarchar](1000) NULL,
                        [BDIF2] [nvarchar](1000) NULL,
                        [VALUT] [nvarchar](1000) NULL,
                        [FDWBT] [nvarchar](1000) NULL,
                        [FDTAG] [nvarchar](1000) NULL,
                        [BZDAT] [nvarchar](1000) NULL

                    )

                    if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[KNA1]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
                    drop table [dbo].[KNA1]

                    CREATE TABLE [dbo].[KNA1]
                    (
                        [MANDT] [nvarchar](20) NULL,
                        [KUNNR] [nvarchar](20) NULL,
                        [LAND1] [nvarchar](50) NULL,
                        [NAME1] [nvarchar](200) NULL)

                    if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[SKAT]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
                    drop table [dbo].[SKAT]

                    if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[LFA1]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
                    drop table [dbo].[LFA1]

                    CREATE TABLE [dbo].[LFA1]
                    (
                        [MANDT] [nvarchar](20) NULL,
                        [LIFNR] [nvarchar](20) NULL,
                        [LAND1] [nvarchar](50) NULL,
                        [NAME1] [nvarchar](200) NULL)

                    if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[SKAT]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
                    drop table [dbo].[SKAT]

                    CREATE TABLE [dbo].[SKAT]
                    (
                        [MANDT] [nvarchar](20) NULL,
                        [SPRAS] [nvarchar](20) NULL,
                        [KTOPL] [nvarchar](100) NULL,
                        [SAKNR] [nvarchar](20) NULL,
                        [TXT20] [nvarchar](100) NULL,
                        [TXT50] [nvarchar](200) NULL,
                        [MCOD1] [nvarchar](100) NULL)

                    if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[BKPF]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
                    drop table [dbo].[BKPF]

                    CREATE TABLE [dbo].[BKPF]
                    (
                        [MANDT] [nvarchar](20) NULL,
                        [BUKRS] [nvarchar](20) NULL,
                        [BELNR] [nvarchar](100) NULL,
                        [GJAHR] [nvarchar](20) NULL,
                        [BLART] [nvarchar](20) NULL,
                        [MONAT] [nvarchar](20) NULL,
                        [CPUTM] [nvarchar](1000) NULL,
                        [USNAM] [nvarchar](1000) NULL,
                        [TCODE] [nvarchar](1000) NULL,
                        [BVORG] [nvarchar](1000) NULL,
                        [XBLNR] [nvarchar](1000) NULL,
                        [DBBLG] [nvarchar](1000) NULL,
                        [STBLG] [nvarchar](1000) NULL,
                        [STJAH] [nvarchar](1000) NULL,
                        [BKTXT] [nvarchar](1000) NULL,
                        [WAERS] [nvarchar](1000) NULL,
                        [BLDAT] [nvarchar](1000) NULL,
                        [BUDAT] [nvarchar](1000) NULL,
                        [CPUDT] [nvarchar](1000) NULL,
                        [AEDAT] [nvarchar](1000) NULL,
                        [UPDDT] [nvarchar](1000) NULL,
                        [WWERT] [nvarchar](1000) NULL)


                    if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[GLT0]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
                    drop table [dbo].[GLT0]

                    CREATE TABLE [dbo].[GLT0]
                    (
                        [RCLNT] [nvarchar](20) NULL,
                        [RLDNR] [nvarchar](20) NULL,
                        [RRCTY] [nvarchar](20) NULL,
                        [RVERS] [nvarchar](20) NULL,
                        [BUKRS] [nvarchar](20) NULL,
                        [RYEAR] [nvarchar](20) NULL,
                        [RACCT] [nvarchar](20) NULL,
                        [RBUSA] [nvarchar](200) NULL,
                        [DRCRK] [nvarchar](20) NULL,
                        [RPMAX] [nvarchar](200) NULL,
                        [CSPRED] [nvarchar](200) NULL,
                        [RTCUR] [nvarchar](200) NULL,
                        [TSLVT] [nvarchar](200) NULL)


                    "
                );
            }


            // The branch tests are independent Contains checks on the upper-cased name, so one
            // file can enter more than one branch. A continue inside a branch ends the whole
            // iteration, skipping later branches for that file, while the using blocks still
            // dispose the stream and the reader.
            foreach (var file in xlsxFiles)
            {

                // The extension is dropped so that the tests below look only at the name itself.
                // Example: C:\in\BKPF_2024.xlsx yields BKPF_2024.
                string fileName = Path.GetFileNameWithoutExtension(file);

                // BKPF branch. It checks the header row by name, then copies the first sheet's
                // data rows into BKPF. The SKAT, LFA, KNA, GLT0 and BSEG branches follow the same
                // shape; they differ in column list, target table and whatever SQL runs after the
                // copy.
                if (fileName.ToUpper().Contains("BKPF"))
                {
                    try
                    {
                        // This overload opens the file without sharing, so a file that another
                        // program holds open makes this throw. The outer catch records that
                        // failure, and the loop continues with the next file.
                        using (var stream = File.Open(file, FileMode.Open, FileAccess.Read))
                        {
                            // CreateReader detects the workbook format from the stream and starts
                            // on the first worksheet. NextResult is never called, so only that
                            // sheet is imported, and reader.Name is its sheet name, which is used
                            // in every message.
                            using (var reader = ExcelReaderFactory.CreateReader(stream))
                            {
                                string sheetName = reader.Name;
                                // Twenty-two names, the same ones and in the same order as the
                                // BKPF table columns and the ordinal mappings below.
                                var requiredColumns = new[]
                                {
                        "MANDT","BUKRS","BELNR","GJAHR","BLART","MONAT","CPUTM","USNAM","TCODE","BVORG",
                        "XBLNR","DBBLG","STBLG","STJAH","BKTXT","WAERS","BLDAT","BUDAT","CPUDT","AEDAT","UPDDT","WWERT"
                    };

                                // This first Read consumes the header row, so the bulk copy later
                                // starts from the row after it. A sheet with no rows at all is
                                // reported as empty, and the file is skipped.
                                if (!reader.Read())
                                {
                                    result.Errors.Add($"A(z) {sheetName} munkalap üres.");
                                    continue;
                                }

                                // Header names are gathered by position, one entry per sheet
                                // column, including columns that are not required.
                                var excelColumns = new List<string>();
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    // Each header cell is trimmed, and a null cell becomes an
                                    // empty string, so the list keeps one entry for every sheet
                                    // column.
                                    var headerValue = reader.GetValue(i)?.ToString()?.Trim() ?? "";
                                    excelColumns.Add(headerValue);
                                }

                                // This checks presence only: a required name counts as found
                                // anywhere in the header row, compared ordinally without regard to
                                // case, so a header ' mandt ' matches MANDT after trimming. Extra
                                // columns are allowed. The bulk copy below maps by position rather
                                // than by header name, so data lands in the right columns only
                                // when the sheet lists them in this exact order from the first
                                // column.
                                var missingColumns = requiredColumns
                                    .Where(c => !excelColumns.Contains(c, StringComparer.OrdinalIgnoreCase))
                                    .ToList();

                                // Any missing name stops this file with one message that lists
                                // every missing name. Nothing is copied, and continue skips the
                                // rest of the loop body for this file.
                                if (missingColumns.Any())
                                {
                                    result.Errors.Add($"A(z) {sheetName} munkalap nem tartalmazza a BKPF importhoz szükséges oszlopokat.\n" +
                                                      $"Hiányzó mezők: {string.Join(", ", missingColumns)}");
                                    continue;
                                }

                                // Each branch opens its own connection for the copy and closes it
                                // when the using ends, before any SQL step for the same file runs.
                                using (var connection = new SqlConnection(sqlConnectionString))
                                {
                                    connection.Open();
                                    // With default options and no external transaction, the rows
                                    // already sent stay in the table if the copy fails partway.
                                    using (var bulkCopy = new SqlBulkCopy(connection))
                                    {
                                        bulkCopy.DestinationTableName = "BKPF";
                                        // Rows go to the server in batches of 10000, so a
                                        // 25000-row sheet is sent as 10000, 10000 and 5000.
                                        bulkCopy.BatchSize = 10000;
                                        // oszlopmapping
                                        bulkCopy.ColumnMappings.Add(0, "MANDT");
                                        // Source ordinals 0 to 21 map one to one onto the BKPF
                                        // columns. Sheet columns past index 21 have no mapping and
                                        // are not copied.
                                        bulkCopy.ColumnMappings.Add(1, "BUKRS");
                                        bulkCopy.ColumnMappings.Add(2, "BELNR");
                                        bulkCopy.ColumnMappings.Add(3, "GJAHR");
                                        bulkCopy.ColumnMappings.Add(4, "BLART");
                                        bulkCopy.ColumnMappings.Add(5, "MONAT");
                                        bulkCopy.ColumnMappings.Add(6, "CPUTM");
                                        bulkCopy.ColumnMappings.Add(7, "USNAM");
                                        bulkCopy.ColumnMappings.Add(8, "TCODE");
                                        bulkCopy.ColumnMappings.Add(9, "BVORG");
                                        bulkCopy.ColumnMappings.Add(10, "XBLNR");
                                        bulkCopy.ColumnMappings.Add(11, "DBBLG");
                                        bulkCopy.ColumnMappings.Add(12, "STBLG");
                                        bulkCopy.ColumnMappings.Add(13, "STJAH");
                                        bulkCopy.ColumnMappings.Add(14, "BKTXT");
                                        bulkCopy.ColumnMappings.Add(15, "WAERS");
                                        bulkCopy.ColumnMappings.Add(16, "BLDAT");
                                        bulkCopy.ColumnMappings.Add(17, "BUDAT");
                                        bulkCopy.ColumnMappings.Add(18, "CPUDT");
                                        bulkCopy.ColumnMappings.Add(19, "AEDAT");
                                        bulkCopy.ColumnMappings.Add(20, "UPDDT");
                                        bulkCopy.ColumnMappings.Add(21, "WWERT");

                                        try
                                        {
                                            // The wrapper receives the reader after the header row
                                            // has been read. WriteToServer therefore begins at the
                                            // first data row, skips rows whose first five cells
                                            // are blank, and gets trimmed, Unicode-composed text
                                            // through GetValue.
                                            var parsingReader = new ParsingDataReader(reader, sheetName, result);
                                            bulkCopy.WriteToServer(parsingReader);
                                        }
                                        catch (Exception ex)
                                        {
                                            // The sheet-level message carries the exception type,
                                            // the inner exception's message when there is one, and
                                            // the stack trace.
                                            var inner = ex.InnerException != null ? "Belső hiba: " + ex.InnerException.Message : "Nincs belső hiba";
                                            result.Errors.Add($"Hiba a(z) {sheetName} sheet importálásakor: {ex.Message}\nTípus: {ex.GetType().Name}\n{inner}\nStackTrace: {ex.StackTrace}");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This catch covers failures outside the copy itself, such as opening the
                        // file, detecting the format or opening the connection. Its message names
                        // the full file path instead of the sheet.
                        result.Errors.Add($"Hiba a(z) {file} sheet importálásakor: {ex.Message}");
                    }
                }


                // SKAT supplies account names. The GLT0 SQL reads the opening account's TXT50 from
                // it and joins it on SAKNR, and the BSEG SQL joins it on HKONT.
                if (fileName.ToUpper().Contains("SKAT"))
                {
                    try
                    {
                        using (var stream = File.Open(file, FileMode.Open, FileAccess.Read))
                        {
                            using (var reader = ExcelReaderFactory.CreateReader(stream))
                            {
                                string sheetName = reader.Name;

                                // Seven names, in the same order as the SKAT columns created above
                                // and the mappings below.
                                var requiredColumns = new[] { "MANDT", "SPRAS", "KTOPL", "SAKNR", "TXT20", "TXT50", "MCOD1" };

                                if (!reader.Read())
                                {
                                    result.Errors.Add($"A(z) {sheetName} munkalap üres.");
                                    // As in the BKPF branch, continue skips the remaining branch
                                    // tests for this file.
                                    continue;
                                }

                                var excelColumns = new List<string>();
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    var headerValue = reader.GetValue(i)?.ToString()?.Trim() ?? "";
                                    excelColumns.Add(headerValue);
                                }

                                var missingColumns = requiredColumns
                                    .Where(c => !excelColumns.Contains(c, StringComparer.OrdinalIgnoreCase))
                                    .ToList();

                                if (missingColumns.Any())
                                {
                                    result.Errors.Add($"A(z) {sheetName} munkalap nem tartalmazza a szükséges oszlopokat.\n" +
                                                     $"Hiányzó oszlopok: {string.Join(", ", missingColumns)}");
                                    continue;
                                }

                                using (var connection = new SqlConnection(sqlConnectionString))
                                {
                                    connection.Open();

                                    using (var bulkCopy = new SqlBulkCopy(connection))
                                    {
                                        // Target SKAT. Ordinals 0 to 6 fill MANDT through MCOD1,
                                        // so TXT50 must be the sixth sheet column.
                                        bulkCopy.DestinationTableName = "SKAT";
                                        bulkCopy.BatchSize = 10000;
                                        // Oszlopmapping az Excel oszlopnevekkel
                                        bulkCopy.ColumnMappings.Add(0, "MANDT");
                                        // The existing comment speaks of Excel column names, but
                                        // Add(int, string) maps the source column by its index.
                                        bulkCopy.ColumnMappings.Add(1, "SPRAS");
                                        bulkCopy.ColumnMappings.Add(2, "KTOPL");
                                        bulkCopy.ColumnMappings.Add(3, "SAKNR");
                                        bulkCopy.ColumnMappings.Add(4, "TXT20");
                                        bulkCopy.ColumnMappings.Add(5, "TXT50");
                                        bulkCopy.ColumnMappings.Add(6, "MCOD1");
                                        try
                                        {
                                            var parsingReader = new ParsingDataReader(reader, sheetName, result);
                                            bulkCopy.WriteToServer(parsingReader);
                                        }
                                        catch (Exception ex)
                                        {
                                            var innerException = ex.InnerException != null ? "Belső hiba: " + ex.InnerException.Message : "Nincs belső hiba";
                                            // Same message layout as the BKPF branch, with the
                                            // inner message under a Részletek label.
                                            result.Errors.Add($"Hiba a(z) {sheetName} sheet importálásakor: {ex.Message}\nTípus: {ex.GetType().Name}\nRészletek: {innerException}\nStackTrace: {ex.StackTrace}");
                                        }

                                    }
                                }


                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // This catch reports file-level failures, for example a locked file or an
                        // unreadable workbook.
                        result.Errors.Add($"Hiba a(z) {file} sheet importálásakor: {ex.Message}");
                    }

                }

                // Any file whose name contains LFA enters this branch and loads into LFA1. When
                // the BSEG SQL picks a partner name, it prefers the LFA1 name over the KNA1 name.
                if (fileName.ToUpper().Contains("LFA"))
                {
                    try
                    {
                        using (var stream = File.Open(file, FileMode.Open, FileAccess.Read))
                        {
                            using (var reader = ExcelReaderFactory.CreateReader(stream))
                            {
                                string sheetName = reader.Name;

                                // Four names. The vendor number LIFNR is what the BSEG SQL matches
                                // against.
                                var requiredColumns = new[] { "MANDT", "LIFNR", "LAND1", "NAME1" };

                                if (!reader.Read())
                                {
                                    result.Errors.Add($"A(z) {sheetName} munkalap üres.");
                                    continue;
                                }

                                var excelColumns = new List<string>();
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    var headerValue = reader.GetValue(i)?.ToString()?.Trim() ?? "";
                                    excelColumns.Add(headerValue);
                                }

                                var missingColumns = requiredColumns
                                    .Where(c => !excelColumns.Contains(c, StringComparer.OrdinalIgnoreCase))
                                    .ToList();

                                if (missingColumns.Any())
                                {
                                    result.Errors.Add($"A(z) {sheetName} munkalap nem tartalmazza a szükséges oszlopokat.\n" +
                                                     $"Hiányzó oszlopok: {string.Join(", ", missingColumns)}");
                                    continue;
                                }

                                using (var connection = new SqlConnection(sqlConnectionString))
                                {
                                    connection.Open();

                                    using (var bulkCopy = new SqlBulkCopy(connection))
                                    {
                                        // Target LFA1. The table name differs from the LFA token
                                        // in the file name test.
                                        bulkCopy.DestinationTableName = "LFA1";
                                        bulkCopy.BatchSize = 10000;
                                        // Oszlopmapping az Excel oszlopnevekkel
                                        bulkCopy.ColumnMappings.Add(0, "MANDT");
                                        // Ordinals 0 to 3 fill MANDT, LIFNR, LAND1 and NAME1 in
                                        // that order.
                                        bulkCopy.ColumnMappings.Add(1, "LIFNR");
                                        bulkCopy.ColumnMappings.Add(2, "LAND1");
                                        bulkCopy.ColumnMappings.Add(3, "NAME1");

                                        try
                                        {
                                            var parsingReader = new ParsingDataReader(reader, sheetName, result);
                                            bulkCopy.WriteToServer(parsingReader);
                                        }
                                        catch (Exception ex)
                                        {
                                            var innerException = ex.InnerException != null ? "Belső hiba: " + ex.InnerException.Message : "Nincs belső hiba";
                                            // This message has no exception-type line, unlike the
                                            // BKPF, SKAT, GLT0 and BSEG inner catches.
                                            result.Errors.Add($"Hiba a(z) {sheetName} sheet importálásakor: {ex.Message}\nRészletek: {innerException}\nStackTrace: {ex.StackTrace}");
                                        }

                                    }
                                }

                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // This outer catch also reports the inner exception's message, which the
                        // BKPF and SKAT outer catches leave out.
                        string innerException = ex.InnerException != null ? "Belső hiba: " + ex.InnerException.Message : "Nincs belső hiba";
                        result.Errors.Add($"Hiba a(z) {file}: {ex.Message}\n{innerException}");
                    }


                }

                // Files whose name contains KNA load into KNA1. Its NAME1 is the fallback partner
                // name for BSEG documents that get no name from LFA1.
                if (fileName.ToUpper().Contains("KNA"))
                {
                    try
                    {
                        using (var stream = File.Open(file, FileMode.Open, FileAccess.Read))
                        {
                            using (var reader = ExcelReaderFactory.CreateReader(stream))
                            {
                                string sheetName = reader.Name;

                                // Four names. The customer number KUNNR is matched by the BSEG
                                // SQL.
                                var requiredColumns = new[] { "MANDT", "KUNNR", "LAND1", "NAME1" };

                                if (!reader.Read())
                                {
                                    result.Errors.Add($"A(z) {sheetName} munkalap üres.");
                                    continue;
                                }

                                var excelColumns = new List<string>();
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    var headerValue = reader.GetValue(i)?.ToString()?.Trim() ?? "";
                                    excelColumns.Add(headerValue);
                                }

                                var missingColumns = requiredColumns
                                    .Where(c => !excelColumns.Contains(c, StringComparer.OrdinalIgnoreCase))
                                    .ToList();

                                if (missingColumns.Any())
                                {
                                    result.Errors.Add($"A(z) {sheetName} munkalap nem tartalmazza a szükséges oszlopokat.\n" +
                                                     $"Hiányzó oszlopok: {string.Join(", ", missingColumns)}");
                                    continue;
                                }

                                using (var connection = new SqlConnection(sqlConnectionString))
                                {
                                    connection.Open();

                                    using (var bulkCopy = new SqlBulkCopy(connection))
                                    {
                                        // Target KNA1. The file name only has to contain KNA.
                                        bulkCopy.DestinationTableName = "KNA1";
                                        bulkCopy.BatchSize = 10000;
                                        // Oszlopmapping az Excel oszlopnevekkel
                                        bulkCopy.ColumnMappings.Add(0, "MANDT");
                                        // Ordinals 0 to 3 fill MANDT, KUNNR, LAND1 and NAME1 in
                                        // that order.
                                        bulkCopy.ColumnMappings.Add(1, "KUNNR");
                                        bulkCopy.ColumnMappings.Add(2, "LAND1");
                                        bulkCopy.ColumnMappings.Add(3, "NAME1");

                                        try
                                        {
                                            var parsingReader = new ParsingDataReader(reader, sheetName, result);
                                            bulkCopy.WriteToServer(parsingReader);
                                        }
                                        catch (Exception ex)
                                        {
                                            var innerException = ex.InnerException != null ? "Belső hiba: " + ex.InnerException.Message : "Nincs belső hiba";
                                            // This message has neither the exception type nor the
                                            // stack trace.
                                            result.Errors.Add($"Hiba a(z) {sheetName} sheet importálásakor: {ex.Message}\nRészletek: {innerException}");
                                        }

                                    }
                                }

                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Outer failures for this file are reported with the path and the inner
                        // message, as in the LFA branch.
                        string innerException = ex.InnerException != null ? "Belső hiba: " + ex.InnerException.Message : "Nincs belső hiba";
                        result.Errors.Add($"Hiba a(z) {file}: {ex.Message}\n{innerException}");
                    }
                }

                // GLT0 rows become opening balances. Unlike the other branches, this file is read
                // only when an opening account number has been entered, because the SQL that
                // follows posts the counter side of each balance to that account.
                if (fileName.ToUpper().Contains("GLT0"))
                {
                    // This reads the Nyito text box of the application's main window, cast to
                    // Ixnenex.MainWindow. WPF only allows the thread that owns the window to read
                    // it, and this line sits outside the try, so an exception here leaves
                    // ImportExcelToSql.
                    string accounts = ((Ixnenex.MainWindow)Application.Current.MainWindow).Nyito.Text.Trim();

                    // Ha nincs nyitó megadva → nem hozunk létre nyitóállományt, lépjünk tovább a következő fájlra
                    if (string.IsNullOrWhiteSpace(accounts))
                        continue;
                    // This try covers both the copy and the opening-balance SQL, so a failed
                    // statement is reported once against the file path.
                    try
                    {
                        using (var stream = File.Open(file, FileMode.Open, FileAccess.Read))
                        {
                            using (var reader = ExcelReaderFactory.CreateReader(stream))
                            {
                                string sheetName = reader.Name;

                                // Thirteen names, matching the GLT0 table columns and the mappings
                                // below. TSLVT holds the amount that the SQL parses.
                                var requiredColumns = new[] { "RCLNT", "RLDNR", "RRCTY", "RVERS", "BUKRS", "RYEAR", "RACCT", "RBUSA", "DRCRK", "RPMAX", "CSPRED", "RTCUR", "TSLVT" };

                                if (!reader.Read())
                                {
                                    result.Errors.Add($"A(z) {sheetName} munkalap üres.");
                                    // A blank sheet ends this file before the opening-balance SQL
                                    // runs, so no opening rows are written for it.
                                    continue;
                                }

                                var excelColumns = new List<string>();
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    var headerValue = reader.GetValue(i)?.ToString()?.Trim() ?? "";
                                    excelColumns.Add(headerValue);
                                }

                                var missingColumns = requiredColumns
                                    .Where(c => !excelColumns.Contains(c, StringComparer.OrdinalIgnoreCase))
                                    .ToList();

                                if (missingColumns.Any())
                                {
                                    result.Errors.Add($"A(z) {sheetName} munkalap nem tartalmazza a szükséges oszlopokat.\n" +
                                                     $"Hiányzó oszlopok: {string.Join(", ", missingColumns)}");
                                    continue;
                                }

                                using (var connection = new SqlConnection(sqlConnectionString))
                                {
                                    connection.Open();
                                    using (var bulkCopy = new SqlBulkCopy(connection))
                                    {
                                        bulkCopy.DestinationTableName = "GLT0";
                                        // Batches of 10000 rows, as in the other branches.
                                        bulkCopy.BatchSize = 10000;
                                        // oszlopmapping
                                        bulkCopy.ColumnMappings.Add(0, "RCLNT");
                                        // Ordinals 0 to 12 fill RCLNT through TSLVT. RYEAR at 5,
                                        // RACCT at 6, DRCRK at 8 and TSLVT at 12 are the columns
                                        // the SQL relies on.
                                        bulkCopy.ColumnMappings.Add(1, "RLDNR");
                                        bulkCopy.ColumnMappings.Add(2, "RRCTY");
                                        bulkCopy.ColumnMappings.Add(3, "RVERS");
                                        bulkCopy.ColumnMappings.Add(4, "BUKRS");
                                        bulkCopy.ColumnMappings.Add(5, "RYEAR");
                                        bulkCopy.ColumnMappings.Add(6, "RACCT");
                                        bulkCopy.ColumnMappings.Add(7, "RBUSA");
                                        bulkCopy.ColumnMappings.Add(8, "DRCRK");
                                        bulkCopy.ColumnMappings.Add(9, "RPMAX");
                                        bulkCopy.ColumnMappings.Add(10, "CSPRED");
                                        bulkCopy.ColumnMappings.Add(11, "RTCUR");
                                        bulkCopy.ColumnMappings.Add(12, "TSLVT");

                                        // A copy failure is recorded and swallowed, so the
                                        // opening-balance SQL below still runs on whatever GLT0
                                        // rows reached the table.
                                        try
                                        {
                                            var parsingReader = new ParsingDataReader(reader, sheetName, result);
                                            bulkCopy.WriteToServer(parsingReader);
                                        }
                                        catch (Exception ex)
                                        {
                                            // The message carries the exception type, the inner
                                            // message and the stack trace for the GLT0 sheet.
                                            var inner = ex.InnerException != null ? "Belső hiba: " + ex.InnerException.Message : "Nincs belső hiba";
                                            result.Errors.Add($"Hiba a(z) {sheetName} sheet importálásakor: {ex.Message}\nTípus: {ex.GetType().Name}\nRészletek: {inner}\nStackTrace: {ex.StackTrace}");
                                        }
                                    }
                                }
                            }
                        }










                        // The SQL keeps GLT0 rows whose account starts with 1, 2, 3 or 4, differs
                        // from the entered opening account, and whose TSLVT converts to a decimal
                        // after spaces are removed and a comma becomes a point; '1 234,50' gives
                        // 1234.50. Amounts are made positive, then signed by DRCRK: S adds, H
                        // subtracts, and any other code counts as 0. RYEAR followed by '.01.01'
                        // becomes the date text, so 2024 gives '2024.01.01'. The opening account's
                        // name is its TXT50 from SKAT, or the bracketed default text when SKAT has
                        // no row with that SAKNR.
                        using (var db = new Context(Felvitel_Cegek.Connstring))
                        {

                            // Balances are summed per account, year and SKAT text, and groups that
                            // net to zero are dropped. A positive net goes to t, and a negative
                            // one goes to k as a positive number. Example: account 311 with S 1000
                            // and H 300 nets 700, giving t=700 and k=0, and a mirrored row on the
                            // opening account gets t=0 and k=700. Rows are numbered by account,
                            // and each pair shares the az 'NY-T' plus that number, such as
                            // 'NY-T1', so every az balances to zero.
                            db.Database.ExecuteSqlCommand(@"

DECLARE @NyitoSzamla NVARCHAR(20) = @nyito;  -- kizárandó technikai nyitó számla

DECLARE @NyitoSzamlaNev NVARCHAR(100) = N'[Nyitómérleg számla]';
SELECT @NyitoSzamlaNev = SUBSTRING(TXT50,1,100) FROM SKAT WHERE SAKNR = @NyitoSzamla;


WITH Parsed AS
(
    SELECT
        G.RYEAR+'.01.01' RYEAR,
        G.RACCT,
        SUBSTRING(skat.TXT50,1,100) TXT50,
        G.DRCRK,
        -- nvarchar -> decimal, majd abs (mindig pozitív nagyság)
        ABS(
            TRY_CONVERT(
                DECIMAL(18,2),
                REPLACE(REPLACE(G.TSLVT, ' ', ''), ',', '.')
            )
        ) AS Amt
    FROM GLT0 G
    LEFT JOIN SKAT ON G.RACCT = SKAT.SAKNR
    WHERE
        (G.RACCT LIKE '1%' OR G.RACCT LIKE '2%' OR G.RACCT LIKE '3%' OR G.RACCT LIKE '4%')
        AND G.RACCT <> @NyitoSzamla
        AND TRY_CONVERT(DECIMAL(18,2), REPLACE(REPLACE(G.TSLVT, ' ', ''), ',', '.')) IS NOT NULL
),
Signed AS
(
    -- DRCRK alapján előjelesítünk: S=+, H=-
    SELECT
        RYEAR,
        TXT50,
        RACCT,
        CASE WHEN DRCRK = 'S' THEN Amt
             WHEN DRCRK = 'H' THEN -Amt
             ELSE 0.00
        END AS SignedAmt
    FROM Parsed
),
Agg AS
(
    -- 1) RACCT-ra összesítünk: ez a nettó egyenleg
    SELECT
        RYEAR,
        TXT50,        
        RACCT,
        SUM(SignedAmt) AS NetBalance
    FROM Signed
    GROUP BY RACCT,RYEAR,TXT50
    HAVING SUM(SignedAmt) <> 0
),
Balanced AS
(
    -- 2) Nettó egyenlegből egyoldalas Tartozik/Követel
    SELECT
        RYEAR,
        TXT50,
        RACCT,
        CASE WHEN NetBalance > 0 THEN NetBalance ELSE 0.00 END AS TartozikOsszeg,
        CASE WHEN NetBalance < 0 THEN -NetBalance ELSE 0.00 END AS KovetelOsszeg
    FROM Agg
),
Numbered AS
(
    SELECT
        ROW_NUMBER() OVER (ORDER BY RACCT) AS rn,
        RYEAR,
        TXT50,
        RACCT,
        TartozikOsszeg,
        KovetelOsszeg
    FROM Balanced
)
INSERT INTO adat
(
    az,
    dt,
    fk,
    fkn,
    KapcsLezar,
    t,
    k
)
-- A) EREDETI NYITÓ EGYENLEGEK számlánként (csak az egyenleg!)
SELECT
    'NY-T' + CAST(rn AS NVARCHAR(10)) AS az,
    RYEAR dt,
    RACCT AS fk,
    TXT50 fkn,
    [KapcsLezar] = 0,
    TartozikOsszeg t,
    KovetelOsszeg k
FROM Numbered

UNION ALL

-- B) TÜKRÖZÖTT PÁR a nyitó főkönyvi számra
SELECT
    'NY-T' + CAST(rn AS NVARCHAR(10)) AS az,
    RYEAR dt,
    @NyitoSzamla AS fk,
    @NyitoSzamlaNev fkn,
    [KapcsLezar] = 0,
    KovetelOsszeg AS t,
    TartozikOsszeg AS k
FROM Numbered

ORDER BY az, fk;


", new SqlParameter("@nyito", accounts));

                            // CommandTimeout is raised to 960 seconds only after the insert above,
                            // so that insert runs under the context's earlier timeout, while the
                            // four procedures below get the longer one.
                            db.Database.CommandTimeout = 960;
                            // The four stored procedures run in this fixed order on the rows now
                            // in adat, before those rows are moved. The BSEG branch runs the same
                            // sequence after its own insert.
                            db.Database.ExecuteSqlCommand(@"EXEC [dbo].[B_005z] ");
                            db.Database.ExecuteSqlCommand(@"EXEC [dbo].[B_0061z] ");
                            db.Database.ExecuteSqlCommand(@"EXEC [dbo].[B_0062z] ");
                            // After this last procedure, the statement that follows appends adat
                            // to adat_gyujto and truncates adat. That keeps the opening rows in
                            // adat_gyujto for the rest of the run and leaves adat empty for the
                            // next file.
                            db.Database.ExecuteSqlCommand(@"EXEC [dbo].[B_0063z] ");

                            // Adatmozgatás ideiglenes táblából aktuális számlatükör táblába
                            db.Database.ExecuteSqlCommand(@"

INSERT INTO [dbo].[adat_gyujto]([az],[ev],[pd],[fl],[aid],[aza],[dt],[fh],[kcs],[KapcsLezar],[pk],[bs],[ikt],[bn],[tn],[fk],[fkn],[fk1],[dn],[aer],[t],[k])
select [az],[ev],[pd],[fl],[aid],[aza],[dt],[fh],[kcs],[KapcsLezar],[pk],[bs],[ikt],[bn],[tn],[fk],[fkn],[fk1],[dn],[aer],[t],[k] From [dbo].[adat]

truncate table [dbo].[adat]
");

                        }
                    }
                    catch (Exception ex)
                    {
                        // This catch also receives SQL failures from the opening-balance insert,
                        // the procedures and the move, reported with the file path.
                        result.Errors.Add($"Hiba a(z) {file} sheet importálásakor: {ex.Message}");
                    }
                }

                // BSEG files come last in the sorted order. Each one is copied into BSEG, joined
                // with the BKPF, SKAT, LFA1 and KNA1 rows already loaded, and written to adat as
                // ledger lines; then BSEG is emptied, so every BSEG file is handled on its own.
                if (fileName.ToUpper().Contains("BSEG"))
                {
                    try
                    {
                        using (var stream = File.Open(file, FileMode.Open, FileAccess.Read))
                        {
                            using (var reader = ExcelReaderFactory.CreateReader(stream))
                            {
                                string sheetName = reader.Name;
                                // Ninety names, matching the BSEG table's 90 columns and the
                                // ordinals 0 to 89 below.
                                var requiredColumns = new[]
                                {
    "MANDT","BUKRS","BELNR","GJAHR","BUZEI","BUZID","AUGBL","BSCHL","KOART","UMSKZ","UMSKS","ZUMSK","SHKZG","GSBER","PARGB",
    "MWSKZ","QSSKZ","SHZUZ","STEKZ","MWART","TXGRP","KTOSL","ZUONR","SGTXT","ZINKZ","VBUND","BEWAR","ALTKT","VORGN","FDLEV",
    "FDGRP","FKONT","KOKRS","KOSTL","PROJN","AUFNR","VBELN","VBEL2","POSN2","ETEN2","ANLN1","ANLN2","ANBWA","PERNR","XUMSW",
    "XHRES","XKRES","XOPVW","XCPDD","XSKST","XSAUF","XSPRO","XSERG","XFAKT","XUMAN","XANET","XSKRL","XINVE","XPANZ","XAUTO",
    "XNCOP","XZAHL","SAKNR","HKONT","KUNNR","LIFNR","AUGDT","AUGCP","DMBTR","WRBTR","KZBTR","PSWBT","PSWSL","TXBHW","TXBFW",
    "MWSTS","WMWST","HWBAS","FWBAS","HWZUZ","FWZUZ","QSSHB","KURSR","GBETR","BDIFF","BDIF2","VALUT","FDWBT","FDTAG","BZDAT"
                                };
                                if (!reader.Read())
                                {
                                    result.Errors.Add($"A(z) {sheetName} munkalap üres.");
                                    // An empty BSEG sheet skips the ledger SQL for this file,
                                    // because continue leaves before it is reached.
                                    continue;
                                }

                                var excelColumns = new List<string>();
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    var headerValue = reader.GetValue(i)?.ToString()?.Trim() ?? "";
                                    excelColumns.Add(headerValue);
                                }

                                var missingColumns = requiredColumns
                                    .Where(c => !excelColumns.Contains(c, StringComparer.OrdinalIgnoreCase))
                                    .ToList();

                                if (missingColumns.Any())
                                {
                                    result.Errors.Add($"A(z) {sheetName} munkalap nem tartalmazza a szükséges oszlopokat.\n" +
                                                     $"Hiányzó oszlopok: {string.Join(", ", missingColumns)}");
                                    continue;
                                }

                                using (var connection = new SqlConnection(sqlConnectionString))
                                {
                                    connection.Open();
                                    using (var bulkCopy = new SqlBulkCopy(connection))
                                    {
                                        // Target BSEG. The table was emptied by the previous BSEG
                                        // file, or was created empty at the start of the run.
                                        bulkCopy.DestinationTableName = "BSEG";
                                        bulkCopy.BatchSize = 10000;
                                        // oszlopmapping
                                        bulkCopy.ColumnMappings.Add(0, "MANDT");
                                        // Ordinals 0 to 89 map in order onto the BSEG columns. The
                                        // SQL later reads SHKZG (12), SGTXT (23), HKONT (63),
                                        // KUNNR (64), LIFNR (65), DMBTR (68), WRBTR (69) and PSWSL
                                        // (72), so the sheet must keep that layout.
                                        bulkCopy.ColumnMappings.Add(1, "BUKRS");
                                        bulkCopy.ColumnMappings.Add(2, "BELNR");
                                        bulkCopy.ColumnMappings.Add(3, "GJAHR");
                                        bulkCopy.ColumnMappings.Add(4, "BUZEI");
                                        bulkCopy.ColumnMappings.Add(5, "BUZID");
                                        bulkCopy.ColumnMappings.Add(6, "AUGBL");
                                        bulkCopy.ColumnMappings.Add(7, "BSCHL");
                                        bulkCopy.ColumnMappings.Add(8, "KOART");
                                        bulkCopy.ColumnMappings.Add(9, "UMSKZ");
                                        bulkCopy.ColumnMappings.Add(10, "UMSKS");
                                        bulkCopy.ColumnMappings.Add(11, "ZUMSK");
                                        bulkCopy.ColumnMappings.Add(12, "SHKZG");
                                        bulkCopy.ColumnMappings.Add(13, "GSBER");
                                        bulkCopy.ColumnMappings.Add(14, "PARGB");
                                        bulkCopy.ColumnMappings.Add(15, "MWSKZ");
                                        bulkCopy.ColumnMappings.Add(16, "QSSKZ");
                                        bulkCopy.ColumnMappings.Add(17, "SHZUZ");
                                        bulkCopy.ColumnMappings.Add(18, "STEKZ");
                                        bulkCopy.ColumnMappings.Add(19, "MWART");
                                        bulkCopy.ColumnMappings.Add(20, "TXGRP");
                                        bulkCopy.ColumnMappings.Add(21, "KTOSL");
                                        bulkCopy.ColumnMappings.Add(22, "ZUONR");
                                        bulkCopy.ColumnMappings.Add(23, "SGTXT");
                                        bulkCopy.ColumnMappings.Add(24, "ZINKZ");
                                        bulkCopy.ColumnMappings.Add(25, "VBUND");
                                        bulkCopy.ColumnMappings.Add(26, "BEWAR");
                                        bulkCopy.ColumnMappings.Add(27, "ALTKT");
                                        bulkCopy.ColumnMappings.Add(28, "VORGN");
                                        bulkCopy.ColumnMappings.Add(29, "FDLEV");
                                        bulkCopy.ColumnMappings.Add(30, "FDGRP");
                                        bulkCopy.ColumnMappings.Add(31, "FKONT");
                                        bulkCopy.ColumnMappings.Add(32, "KOKRS");
                                        bulkCopy.ColumnMappings.Add(33, "KOSTL");
                                        bulkCopy.ColumnMappings.Add(34, "PROJN");
                                        bulkCopy.ColumnMappings.Add(35, "AUFNR");
                                        bulkCopy.ColumnMappings.Add(36, "VBELN");
                                        bulkCopy.ColumnMappings.Add(37, "VBEL2");
                                        bulkCopy.ColumnMappings.Add(38, "POSN2");
                                        bulkCopy.ColumnMappings.Add(39, "ETEN2");
                                        bulkCopy.ColumnMappings.Add(40, "ANLN1");
                                        bulkCopy.ColumnMappings.Add(41, "ANLN2");
                                        bulkCopy.ColumnMappings.Add(42, "ANBWA");
                                        bulkCopy.ColumnMappings.Add(43, "PERNR");
                                        bulkCopy.ColumnMappings.Add(44, "XUMSW");
                                        bulkCopy.ColumnMappings.Add(45, "XHRES");
                                        bulkCopy.ColumnMappings.Add(46, "XKRES");
                                        bulkCopy.ColumnMappings.Add(47, "XOPVW");
                                        bulkCopy.ColumnMappings.Add(48, "XCPDD");
                                        bulkCopy.ColumnMappings.Add(49, "XSKST");
                                        bulkCopy.ColumnMappings.Add(50, "XSAUF");
                                        bulkCopy.ColumnMappings.Add(51, "XSPRO");
                                        bulkCopy.ColumnMappings.Add(52, "XSERG");
                                        bulkCopy.ColumnMappings.Add(53, "XFAKT");
                                        bulkCopy.ColumnMappings.Add(54, "XUMAN");
                                        bulkCopy.ColumnMappings.Add(55, "XANET");
                                        bulkCopy.ColumnMappings.Add(56, "XSKRL");
                                        bulkCopy.ColumnMappings.Add(57, "XINVE");
                                        bulkCopy.ColumnMappings.Add(58, "XPANZ");
                                        bulkCopy.ColumnMappings.Add(59, "XAUTO");
                                        bulkCopy.ColumnMappings.Add(60, "XNCOP");
                                        bulkCopy.ColumnMappings.Add(61, "XZAHL");
                                        bulkCopy.ColumnMappings.Add(62, "SAKNR");
                                        bulkCopy.ColumnMappings.Add(63, "HKONT");
                                        bulkCopy.ColumnMappings.Add(64, "KUNNR");
                                        bulkCopy.ColumnMappings.Add(65, "LIFNR");
                                        bulkCopy.ColumnMappings.Add(66, "AUGDT");
                                        bulkCopy.ColumnMappings.Add(67, "AUGCP");
                                        bulkCopy.ColumnMappings.Add(68, "DMBTR");
                                        bulkCopy.ColumnMappings.Add(69, "WRBTR");
                                        bulkCopy.ColumnMappings.Add(70, "KZBTR");
                                        bulkCopy.ColumnMappings.Add(71, "PSWBT");
                                        bulkCopy.ColumnMappings.Add(72, "PSWSL");
                                        bulkCopy.ColumnMappings.Add(73, "TXBHW");
                                        bulkCopy.ColumnMappings.Add(74, "TXBFW");
                                        bulkCopy.ColumnMappings.Add(75, "MWSTS");
                                        bulkCopy.ColumnMappings.Add(76, "WMWST");
                                        bulkCopy.ColumnMappings.Add(77, "HWBAS");
                                        bulkCopy.ColumnMappings.Add(78, "FWBAS");
                                        bulkCopy.ColumnMappings.Add(79, "HWZUZ");
                                        bulkCopy.ColumnMappings.Add(80, "FWZUZ");
                                        bulkCopy.ColumnMappings.Add(81, "QSSHB");
                                        bulkCopy.ColumnMappings.Add(82, "KURSR");
                                        bulkCopy.ColumnMappings.Add(83, "GBETR");
                                        bulkCopy.ColumnMappings.Add(84, "BDIFF");
                                        bulkCopy.ColumnMappings.Add(85, "BDIF2");
                                        bulkCopy.ColumnMappings.Add(86, "VALUT");
                                        bulkCopy.ColumnMappings.Add(87, "FDWBT");
                                        bulkCopy.ColumnMappings.Add(88, "FDTAG");
                                        bulkCopy.ColumnMappings.Add(89, "BZDAT");

                                        // A copy failure is recorded here, and the ledger SQL
                                        // below still runs on the rows that did reach BSEG.
                                        try
                                        {
                                            var parsingReader = new ParsingDataReader(reader, sheetName, result);
                                            bulkCopy.WriteToServer(parsingReader);
                                        }
                                        catch (Exception ex)
                                        {
                                            var inner = ex.InnerException != null ? "Belső hiba: " + ex.InnerException.Message : "Nincs belső hiba";
                                            // The message includes the exception type, the inner
                                            // message and the stack trace.
                                            result.Errors.Add($"Hiba a(z) {sheetName} sheet importálásakor: {ex.Message}\nTípus: {ex.GetType().Name}\nRészletek: {inner}\nStackTrace: {ex.StackTrace}");
                                        }
                                    }
                                }
                            }
                        }



                        // This step is skipped only when the sheet was empty or lacked columns,
                        // since continue leaves the branch before reaching it. A failed copy does
                        // not skip it.
                        using (var db = new Context(Felvitel_Cegek.Connstring))
                        {
                            // Szorzo is a multiplier typed into the main window. Its text is
                            // trimmed and passed to the SQL as @szorzo.
                            string _korrigalo = ((Ixnenex.MainWindow)Application.Current.MainWindow).Szorzo.Text.Trim();
                            if (string.IsNullOrWhiteSpace(_korrigalo))
                            {
                                // A blank multiplier means the amounts are copied unchanged.
                                _korrigalo = "1";
                            }
                            // An empty filter adds nothing to the WHERE clause, so lines of every
                            // posting date pass.
                            string datumFilter = string.Empty;
                            // SAP_Ig_Dt holds an optional cut-off date. Its text is parsed only by
                            // the formats listed below.
                            string kulsoDatumSzoveg = ((Ixnenex.MainWindow)Application.Current.MainWindow).SAP_Ig_Dt.Text.Trim();
                            DateTime kulsoDatum;
                            // Only these six layouts are accepted, read with the invariant
                            // culture, so '2024-03-31' and '2024.3.31' both parse while
                            // '31.03.2024' does not. On success the date is written into the
                            // filter as yyyy-MM-dd text; on failure no date limit applies.
                            if (DateTime.TryParseExact(
        kulsoDatumSzoveg,
        new[] { "yyyy-MM-dd", "yyyy.MM.dd", "yyyy/MM/dd", "yyyy MM dd", "yyyy.M.d", "yyyy-M-d" },
        System.Globalization.CultureInfo.InvariantCulture,
        System.Globalization.DateTimeStyles.None,
        out kulsoDatum))
                            {
                                // SQL WHERE-rész összeállítása (hasonlóan korábbi megoldáshoz)
                                datumFilter = $@"and TRY_PARSE(LTRIM(RTRIM(BUDAT)) AS datetime USING 'hu-HU') <= '{kulsoDatum.ToString("yyyy-MM-dd")}'";
                            }



                            // PartnerPerDoc reduces each document (BUKRS, BELNR, GJAHR) to one
                            // vendor and one customer number, each the largest non-blank trimmed
                            // value. PartnerWithName prefers the LFA1 name and falls back to KNA1.
                            // Each BSEG line joins its BKPF header on the same three keys, so
                            // lines without a header are dropped. Columns: BELNR to az, XBLNR to
                            // bs, BUDAT without spaces to dt, HKONT to fk, TXT50 to fkn, SGTXT to
                            // tn, PSWSL to dn, WRBTR to aer, partner name to pk. SUBSTRING cuts
                            // match adat_gyujto's widths.
                            string sql = @"
WITH PartnerPerDoc AS (
    SELECT
        b.BUKRS,
        b.BELNR,
        b.GJAHR,
        MAX(NULLIF(LTRIM(RTRIM(b.LIFNR)), '')) AS LIFNR_DOC,
        MAX(NULLIF(LTRIM(RTRIM(b.KUNNR)), '')) AS KUNNR_DOC
    FROM dbo.BSEG b
    GROUP BY b.BUKRS, b.BELNR, b.GJAHR
),
PartnerWithName AS (
    SELECT
        p.BUKRS,
        p.BELNR,
        p.GJAHR,
        COALESCE(lfa1.NAME1, kna1.NAME1) AS PartnerName
    FROM PartnerPerDoc p
    LEFT JOIN dbo.LFA1 lfa1 ON p.LIFNR_DOC = lfa1.LIFNR
    LEFT JOIN dbo.KNA1 kna1 ON p.KUNNR_DOC = kna1.KUNNR
)
INSERT INTO [dbo].[adat] ([az],[bs],[dt],[fk],[fkn],[tn],[dn],[t],[k],[aer],[pk],[KapcsLezar])
SELECT
    SUBSTRING(bkpf.BELNR,1,30) AS DocumentNumber,
    SUBSTRING(bkpf.XBLNR,1,30) AS InvoiceNumber,-- Számlaszám (eredeti bizonylaton)
    SUBSTRING(REPLACE(bkpf.BUDAT,' ',''),1,10) AS DocumentDate,-- Eredeti szöveg formátumban hagyva
    --bseg.BUZEI AS LineItem,
    SUBSTRING(bseg.HKONT,1,15) AS G_L_Account,
    SUBSTRING(skat.TXT50,1,100) AS AccountDescription,
    SUBSTRING(bseg.SGTXT,1,30) AS ItemText,
    SUBSTRING(bseg.PSWSL,1,3) AS Currency,
    CASE WHEN bseg.SHKZG = 'S'
         THEN (TRY_CAST(REPLACE(REPLACE(bseg.DMBTR, ' ', ''), ',', '.') AS decimal(18,2)) * CAST(@szorzo AS decimal(18,6))) 
        ELSE 0 END AS Tartozik,
    CASE WHEN bseg.SHKZG = 'H'
         THEN (TRY_CAST(REPLACE(REPLACE(bseg.DMBTR, ' ', ''), ',', '.') AS decimal(18,2))* CAST(@szorzo AS decimal(18,6)))  
        ELSE 0 END AS Követel,
         TRY_CAST(REPLACE(BSEG.WRBTR, ',', '.') AS DECIMAL(18,2)) AS ForeignAmount,   -- devizaösszeg
    SUBSTRING(p.PartnerName,1,20),
    [KapcsLezar] = 0
FROM dbo.BSEG bseg
INNER JOIN dbo.BKPF bkpf
    ON bseg.BUKRS = bkpf.BUKRS
   AND bseg.BELNR = bkpf.BELNR
   AND bseg.GJAHR = bkpf.GJAHR
LEFT JOIN PartnerWithName p
    ON bseg.BUKRS = p.BUKRS
   AND bseg.BELNR = p.BELNR
   AND bseg.GJAHR = p.GJAHR
LEFT JOIN dbo.SKAT skat
    ON bseg.HKONT = skat.SAKNR
Left join adat_gyujto on bseg.BELNR = az
    where az is null -- megnézem, hogy csak az új azonosítók kerüljenek át 
" + datumFilter + @"
ORDER BY bkpf.BLDAT, bkpf.BELNR, bseg.BUZEI;

";

                            // DMBTR goes to t when SHKZG is S and to k when it is H, after spaces
                            // are removed, a comma becomes a point and the value is multiplied by
                            // @szorzo cast to decimal(18,6). Example: '1 234,56' with S and
                            // multiplier 2 gives t=2469.12, k=0. Unconvertible amounts yield NULL,
                            // and a multiplier text that does not convert fails the insert. The
                            // left join keeps only documents whose BELNR is not already an az in
                            // adat_gyujto, so earlier BSEG files' documents are not written again.
                            // With a date filter, lines whose BUDAT does not parse as hu-HU are
                            // excluded.
                            db.Database.ExecuteSqlCommand(sql, new SqlParameter("@szorzo", _korrigalo.Replace(',', '.')));

                            // As in the GLT0 branch, the longer timeout covers the procedures, not
                            // the insert above.
                            db.Database.CommandTimeout = 960;
                            // Same procedure sequence as after the opening balances, now run on
                            // the ledger lines of this BSEG file.
                            db.Database.ExecuteSqlCommand(@"EXEC [dbo].[B_005z] ");
                            db.Database.ExecuteSqlCommand(@"EXEC [dbo].[B_0061z] ");
                            db.Database.ExecuteSqlCommand(@"EXEC [dbo].[B_0062z] ");
                            // After this, one batch flags unbalanced documents, moves adat into
                            // adat_gyujto, saves this file's document keys in BSEG1 and empties
                            // BSEG. Every row of an az whose t total differs from its k total gets
                            // fl=2 and ikt '1. Problem'; a document with t 100 and k 90 is flagged
                            // on every line, one with 100 and 100 is not. Emptying BSEG lets the
                            // next file see only its own lines, while the adat_gyujto check still
                            // sees earlier documents.
                            db.Database.ExecuteSqlCommand(@"EXEC [dbo].[B_0063z] ");

                            // Adatmozgatás ideiglenes táblából aktuális számlatükör táblába
                            db.Database.ExecuteSqlCommand(@"

                            --A féllábas tételek megjeölése az adatban is
                            UPDATE [dbo].[adat]
                               SET [fl] = '2',[ikt] = '1. Problem'
                             WHERE az in(SELECT az
                              FROM [adat] where az in(SELECT az
                              FROM [adat] group by az having (SUM(t)-SUM(k)) <> 0))

                            INSERT INTO [dbo].[adat_gyujto]([az],[ev],[pd],[fl],[aid],[aza],[dt],[fh],[kcs],[KapcsLezar],[pk],[bs],[ikt],[bn],[tn],[fk],[fkn],[fk1],[dn],[aer],[t],[k])
                            select [az],[ev],[pd],[fl],[aid],[aza],[dt],[fh],[kcs],[KapcsLezar],[pk],[bs],[ikt],[bn],[tn],[fk],[fkn],[fk1],[dn],[aer],[t],[k] From [dbo].[adat]

                            truncate table [dbo].[adat]

                            INSERT INTO [dbo].[BSEG1]([BUKRS],[BELNR],[GJAHR])
                            Select [BUKRS],[BELNR],[GJAHR] FROM BSEG

                            truncate table [dbo].[BSEG]
                            ");

                        }

                    }
                    catch (Exception ex)
                    {
                        // This catch also receives failures from the ledger SQL, the procedures
                        // and the final move, reported with the file path.
                        result.Errors.Add($"Hiba a(z) {file} sheet importálásakor: {ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Collects Hungarian, user-facing messages. The caller passes one instance in and reads
        /// Errors afterwards, and several messages can come from one file.
        /// </summary>
        public class ImportResult
        {
            /// <summary>
            /// The list starts empty, so an empty list after a completed call means no branch
            /// recorded a problem.
            /// </summary>
            public List<string> Errors { get; set; } = new List<string>();
        }

        /// <summary>
        /// Wraps an IExcelDataReader that has already read its header row and serves as the data
        /// source for SqlBulkCopy. Read skips rows whose first five cells are blank and turns read
        /// errors into InvalidDataException naming the sheet and row. GetValue, GetString and both
        /// indexers hand back composed, trimmed text. Most other members forward to the inner
        /// reader, and the workbook-formatting members throw NotSupportedException.
        /// </summary>
        public class ParsingDataReader : IExcelDataReader
        {
            /// <summary>
            /// The wrapped reader keeps a single position, so reading through this wrapper also
            /// advances the caller's reader, and Dispose here disposes it.
            /// </summary>
            private readonly IExcelDataReader _innerReader;
            /// <summary>
            /// Used only to name the sheet in the error message built by Read.
            /// </summary>
            private readonly string _sheetName;
            private readonly ImportResult _result;
            /// <summary>
            /// Counts the data rows returned so far. The header and skipped blank rows are not
            /// counted, so the first returned row is 1 in messages.
            /// </summary>
            private int _rowIndex = 0;

            /// <summary>
            /// A null inner reader throws ArgumentNullException; sheetName and result are stored as
            /// given, null included.
            /// </summary>
            public ParsingDataReader(IExcelDataReader innerReader, string sheetName, ImportResult result)
            {
                _innerReader = innerReader ?? throw new ArgumentNullException(nameof(innerReader));
                _sheetName = sheetName;
                _result = result;
            }

            // Üres sor felismeréséhez ennyi oszlopot nézünk; az adatból minden oszlop továbbmegy
            private const int MaxColumns = 5;

            /// <summary>
            /// A row counts as blank when each of its first five cells is null or whitespace text,
            /// so a row whose only value sits in the sixth column or later is skipped. Example:
            /// inner rows [blank, blank, data] cause two skipped reads, then the third row is
            /// returned and _rowIndex becomes 1. The method returns false only when the inner
            /// reader runs out.
            /// </summary>
            public bool Read()
            {
                try
                {
                    bool isEmpty;
                    do
                    {
                        // End of sheet: a trailing run of blank rows ends here as well.
                        if (!_innerReader.Read())
                            return false;
                        // The row is assumed blank until one of the checked cells holds content.
                        isEmpty = true;
                        // csak az első 5 oszlopot figyeljük üresség szempontból
                        for (int i = 0; i < MaxColumns; i++)
                        {
                            // Cells are tested through their ToString, so a numeric 0 or a boolean
                            // counts as content.
                            var val = _innerReader.GetValue(i);
                            if (val != null && !string.IsNullOrWhiteSpace(val.ToString()))
                            {
                                isEmpty = false;
                                break;
                            }
                        }
                    } while (isEmpty);

                    // Only rows handed to the caller are counted, so in the error message the
                    // number after _rowIndex + 1 refers to the row being read when the failure
                    // happened.
                    _rowIndex++;
                    return true;
                }
                catch (Exception ex)
                {
                    // A row that can't be read fails the bulk copy, which reports it, instead of
                    // ending the data there.
                    throw new InvalidDataException($"A(z) {_sheetName} munkalap {_rowIndex + 1}. adatsora nem olvasható: {ex.Message}", ex);
                }
            }

            /// <summary>
            /// Null becomes DBNull.Value. Strings longer than 4000 characters are cut to their
            /// first 4000, then composed to Unicode form C and trimmed. Numbers, dates and other
            /// non-string values pass unchanged. Example: '  Ár  ' returns 'Ár', while a
            /// whitespace-only string comes back untrimmed.
            /// </summary>
            public object GetValue(int i)
            {
                try
                {
                    var val = _innerReader.GetValue(i);
                    // The DBNull conversion lets the bulk copy write NULL into the nullable
                    // staging column.
                    if (val == null)
                        return DBNull.Value;

                    // Only text cells are altered; numeric cells keep their type and become text
                    // in the nvarchar columns on the server side.
                    if (val is string str)
                    {
                        // The Math.Min guard keeps Substring in range; here it yields 4000, since
                        // the length was just checked to exceed that.
                        if (str.Length > 4000)
                            return NormalizeText(str.Substring(0, Math.Min(4000, str.Length)));
                        return NormalizeText(str);
                    }
                    // Non-string values are returned exactly as the inner reader gives them.
                    return val;
                }
                catch (Exception)
                {
                    // Any exception from the inner reader is swallowed here, and plain null, not
                    // DBNull.Value, is returned.
                    return null;
                }
            }

            /// <summary>
            /// Null, empty and whitespace-only input comes back unchanged. Other text is composed
            /// to Unicode form C and then trimmed, so an 'a' followed by a combining accent becomes
            /// the single precomposed character.
            /// </summary>
            private string NormalizeText(string input)
            {
                if (string.IsNullOrWhiteSpace(input))
                    return input;
                // Composing before trimming means the trimmed result never ends in a stray
                // combining mark that was split from its letter.
                return input.Normalize(System.Text.NormalizationForm.FormC).Trim();
            }

            /// <summary>
            /// Reports every column of the sheet; the bulk copy's mappings decide which ordinals
            /// are used.
            /// </summary>
            public int FieldCount => _innerReader.FieldCount;

            public int Depth => _innerReader.Depth;
            public bool IsClosed => _innerReader.IsClosed;
            public int RecordsAffected => _innerReader.RecordsAffected;

            /// <summary>
            /// Close and Dispose act on the inner reader, which the caller's using block also
            /// disposes.
            /// </summary>
            public void Close() => _innerReader.Close();
            public void Dispose() => _innerReader.Dispose();

            /// <summary>
            /// Would move the shared reader to the next sheet; the import code never calls it.
            /// </summary>
            public bool NextResult() => _innerReader.NextResult();
            /// <summary>
            /// The schema table comes from the inner reader unchanged.
            /// </summary>
            public DataTable GetSchemaTable() => _innerReader.GetSchemaTable();

            // Az ExcelDataReader esetében a metódusok oszlopnév / típus lekérdezésére
            // ugyanúgy kell kezelni az oszlop indexeket
            public string GetName(int i) => _innerReader.GetName(i);
            /// <summary>
            /// Type information is forwarded, so it describes the raw cell, not the cleaned value
            /// from GetValue.
            /// </summary>
            public string GetDataTypeName(int i) => _innerReader.GetDataTypeName(i);
            public Type GetFieldType(int i) => _innerReader.GetFieldType(i);
            /// <summary>
            /// GetValues bypasses the cleaning: values come straight from the inner reader, nulls
            /// and untrimmed text included.
            /// </summary>
            public int GetValues(object[] values) => _innerReader.GetValues(values);
            /// <summary>
            /// The string indexer relies on this lookup before reading through GetValue.
            /// </summary>
            public int GetOrdinal(string name) => _innerReader.GetOrdinal(name);

            /// <summary>
            /// The typed getters forward without cleaning; only GetString and GetValue change the
            /// value.
            /// </summary>
            public bool GetBoolean(int i) => _innerReader.GetBoolean(i);
            public byte GetByte(int i) => _innerReader.GetByte(i);
            public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) =>
                _innerReader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
            public char GetChar(int i) => _innerReader.GetChar(i);
            public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) =>
                _innerReader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
            public Guid GetGuid(int i) => _innerReader.GetGuid(i);
            public short GetInt16(int i) => _innerReader.GetInt16(i);
            public int GetInt32(int i) => _innerReader.GetInt32(i);
            public long GetInt64(int i) => _innerReader.GetInt64(i);
            public float GetFloat(int i) => _innerReader.GetFloat(i);
            public double GetDouble(int i) => _innerReader.GetDouble(i);
            /// <summary>
            /// GetString applies the same composition and trimming as GetValue, but without the
            /// 4000-character cut.
            /// </summary>
            public string GetString(int i) => NormalizeText(_innerReader.GetString(i));
            public decimal GetDecimal(int i) => _innerReader.GetDecimal(i);
            public DateTime GetDateTime(int i) => _innerReader.GetDateTime(i);
            public IDataReader GetData(int i) => _innerReader.GetData(i);
            /// <summary>
            /// IsDBNull asks the inner reader, so it reports whether the raw cell is null.
            /// </summary>
            public bool IsDBNull(int i) => _innerReader.IsDBNull(i);

            /// <summary>
            /// The wrapper cannot rewind; a new stream and reader are needed to read a sheet again.
            /// </summary>
            public void Reset() => throw new NotSupportedException();
            /// <summary>
            /// The one-argument overload throws, while the overload taking a format provider
            /// forwards to the inner reader.
            /// </summary>
            public string GetNumberFormatString(int i) => throw new NotSupportedException();
            public string GetNumberFormatString(int i, IFormatProvider provider) => _innerReader.GetNumberFormatString(i, provider);
            /// <summary>
            /// Sheet dimensions are forwarded from the inner reader.
            /// </summary>
            public CellRange Dimension => _innerReader.Dimension;
            /// <summary>
            /// Formatting and style queries are not supported through this wrapper.
            /// </summary>
            public int GetNumberFormatIndex(int i) => throw new NotSupportedException();
            public double GetColumnWidth(int i) => throw new NotSupportedException();
            public CellStyle GetCellStyle(int i) => throw new NotSupportedException();
            public CellError? GetCellError(int i) => throw new NotSupportedException();

            // DataRecord indexer-ek is egységesítve
            object System.Data.IDataRecord.this[int i] => this.GetValue(i);
            /// <summary>
            /// Name access resolves the ordinal first, then goes through GetValue, so the same
            /// cleaning applies as with the int indexer.
            /// </summary>
            object System.Data.IDataRecord.this[string name] => this.GetValue(this.GetOrdinal(name));
            /// <summary>
            /// Counts come from the inner reader. RowCount covers the whole sheet, header and blank
            /// rows included.
            /// </summary>
            public int ResultsCount => _innerReader.ResultsCount;
            public int RowCount => _innerReader.RowCount;
            /// <summary>
            /// Name forwards the current sheet's name, the same value the import code reads before
            /// wrapping.
            /// </summary>
            public string Name => _innerReader.Name;
            /// <summary>
            /// Sheet metadata beyond the name throws NotSupportedException.
            /// </summary>
            public string CodeName => throw new NotSupportedException();
            public string VisibleState => throw new NotSupportedException();
            public HeaderFooter HeaderFooter => throw new NotSupportedException();
            public CellRange[] MergeCells => throw new NotSupportedException();
            public double RowHeight => throw new NotSupportedException();
            public int ActiveSheet => throw new NotSupportedException();
            public bool IsActiveSheet => throw new NotSupportedException();

        }
    }



}
