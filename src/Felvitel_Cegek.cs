using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace Ixnenex
{
    /// <summary>
    /// Company choice and login: the connection strings and the chosen company that every window
    /// reads once the user has logged in.
    /// </summary>
    public partial class Felvitel_Cegek : Window
    {
        /// <summary>Connection string of the chosen company's database.</summary>
        public static string Connstring;

        /// <summary>Connection string of the master database (Ugyfelek, Users, ...).</summary>
        public static string ConnstringCegek = Kapcsolat("IxnenexCegek");

        /// <summary>Name of the chosen company.</summary>
        public static string SelectedUgyfel;

        /// <summary>The logged-in user, written on the records the user creates.</summary>
        public static string rogzito;

        /// <summary>
        /// Established is set once the user has logged in to a company, whose database the
        /// documents (docx) are then written from.
        /// </summary>
        public static class Walk_Through_DOC_DOCX
        {
            public static bool Established;
        }

        /// <summary>
        /// Connection string of the named database on the server of the settings: "(LocalDb)\sinf"
        /// is reached with the Windows login, any other server with the saved SQL login.
        /// </summary>
        private static string Kapcsolat(string adatbazis)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
            {
                DataSource = Properties.Settings.Default.DSource,
                InitialCatalog = adatbazis,
                MultipleActiveResultSets = true
            };
            if (Properties.Settings.Default.DSource == "(LocalDb)\\sinf")
            {
                builder.IntegratedSecurity = true;
                // The LocalDB instance "sinf" is made on first use.
                if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Microsoft SQL Server Local DB", "Instances", "sinf")))
                {
                    try { Process.Start(new ProcessStartInfo("SqlLocalDB", "create sinf -s") { CreateNoWindow = true, UseShellExecute = false }).WaitForExit(); }
                    catch { }
                }
            }
            else
            {
                builder.UserID = Properties.Settings.Default.UserId;
                builder.Password = Properties.Settings.Default.Passw;
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// The stored form of a password: its SHA-256 hash in Base64 (44 characters).
        /// </summary>
        public static string Encrypt(string szoveg)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(szoveg)));
            }
        }
    }
}
