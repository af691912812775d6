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
        public static string ConnstringCegek;

        /// <summary>Name of the chosen company.</summary>
        public static string SelectedUgyfel;

        /// <summary>The logged-in user, written on the records the user creates.</summary>
        public static string rogzito;
    }
}
