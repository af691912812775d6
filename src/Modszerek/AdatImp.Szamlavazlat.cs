/*
 * Part of the static class AdatImp. It runs five stored procedures in a fixed order under a long
 * timeout and returns an error message instead of throwing. It sends a DataTable to a table
 * through SqlBulkCopy, and it fully unwraps HTML-encoded text. The minden_rendben flag is shared
 * with the rest of AdatImp.
 */
using Ixnenex.Model;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using OfficeOpenXml;

namespace Ixnenex.Modszerek
{
    public static partial class AdatImp
    { 
        /// <summary>
        /// Starts as true and is set to false here when a procedure call fails; the shown code
        /// never sets it back to true.
        /// </summary>
        private static bool minden_rendben = true;

        /// <summary>
        /// The connection must already be open. Rows go in batches of 10000 with a 240-second
        /// limit, and columns match by position unless mappings are added.
        /// </summary>
        private static void BulkInsertBatch(SqlConnection connection, DataTable table,string tableName)
        {
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection))
            {
                bulkCopy.BatchSize = 10000;
                bulkCopy.BulkCopyTimeout = 240;
                bulkCopy.DestinationTableName = tableName;
                bulkCopy.WriteToServer(table);
            }
        }

        public static string SzamlavazlatokElkeszitese(Context _context)
        {
            try
            {
                // Sets a 960-second limit for each of the commands that follow on this context.
                _context.Database.CommandTimeout = 960;
                // The procedures run one after another, so a failure stops the ones not yet run.
                _context.Database.ExecuteSqlCommand("EXEC [dbo].[B_005y] ");
                _context.Database.ExecuteSqlCommand("EXEC [dbo].[B_0061y] ");
                _context.Database.ExecuteSqlCommand("EXEC [dbo].[B_0062y] ");
                _context.Database.ExecuteSqlCommand("EXEC [dbo].[B_0063y] ");
                _context.Database.ExecuteSqlCommand("EXEC [dbo].[B_007y] ");

                // An empty string means all five calls succeeded.
                return "";

            }
            catch (Exception e)
            {
                minden_rendben = false;
                return e.Message;
            }
        }

        public static string RecursiveHtmlDecode(string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return str;
            // Decodes repeatedly until the output stops changing, so multiply encoded text is
            // fully unwrapped, e.g. "&amp;amp;lt;" becomes "&amp;lt;", then "&lt;", then "<".
            for (var decoded = System.Web.HttpUtility.HtmlDecode(str);
                decoded != str;
                str = decoded, decoded = System.Web.HttpUtility.HtmlDecode(str))
            { }
            // Every ampersand left after decoding is dropped, including one that came from
            // "&amp;".
            str = str.Replace("&", "");
            return str;
        }
    }
}
