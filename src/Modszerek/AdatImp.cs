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




// ReSharper disable InconsistentNaming
namespace Ixnenex.Modszerek
{
    public static partial class AdatImp
    {
        public static string CleanInvalidXmlChars(string text)
        {
            string re = "[^\\w\\.@-]";
            return System.Text.RegularExpressions.Regex.Replace(text, re, "");
        }

        /// <summary>
        /// Each char is tested alone, so both halves of a surrogate pair are removed even when they
        /// form a valid pair.
        /// </summary>
        private static string RemoveInvalidXmlChars(string text)
        {
            return new string(text.Where(ch => System.Xml.XmlConvert.IsXmlChar(ch)).ToArray());
        }

        public static bool StoredProcedureExists(this DbContext context, string name)
        {
            // The name is passed as the @p0 parameter, not spliced into the SQL, and matching
            // ignores the schema.
            return context
                .Database.SqlQuery<int>(
                    @"SELECT COUNT(*) FROM INFORMATION_SCHEMA.ROUTINES 
              WHERE ROUTINE_TYPE = 'PROCEDURE' AND ROUTINE_NAME = @p0", name)
                .Single() > 0;
        }
    }
}
