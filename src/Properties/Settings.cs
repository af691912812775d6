/*
 * Declares the typed per-user settings that the program reads through Settings.Default. They cover
 * the database connection values, an e-mail value, the folder for unprocessed XML, download and
 * service addresses, the look (style, colour, font size) and the main window's size, position and
 * state. Each property reads and writes the ApplicationSettingsBase indexer under its own name, so
 * the getter's cast must match the declared type, and each DefaultSettingValue text must convert
 * to that type. Changed values stay in memory until Save is called, as UserPreferences.Save does
 * after copying the window placement back.
 */
using System.Configuration;
using System.Windows;

namespace Ixnenex.Properties
{
    /// <summary>
    /// The program's user settings (App.config holds their defaults).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single shared instance so that access to its values is
        /// synchronized across threads, and every property below is reached through this Default
        /// instance.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// nameof ties the stored key to the property name, so renaming a property leaves any value
        /// saved under the old name unread, and the default is used instead.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("(LocalDb)\\sinf")]
        public string DSource { get => (string)this[nameof(DSource)]; set => this[nameof(DSource)] = value; }

        /// <summary>
        /// UserId, Passw and Elfemail start empty, and a getter returns the empty string until a
        /// value is saved.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string UserId { get => (string)this[nameof(UserId)]; set => this[nameof(UserId)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Passw { get => (string)this[nameof(Passw)]; set => this[nameof(Passw)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Elfemail { get => (string)this[nameof(Elfemail)]; set => this[nameof(Elfemail)] = value; }

        /// <summary>Folder where the invoice download keeps the XML answers it could not process.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string Hibasxml { get => (string)this[nameof(Hibasxml)]; set => this[nameof(Hibasxml)] = value; }

        /// <summary>Download address of the program's update installer.</summary>
        [UserScopedSetting, DefaultSettingValue("https://downloads.example/AuditasszisztensUpdate.exe")]
        public string FrissitesUrl { get => (string)this[nameof(FrissitesUrl)]; set => this[nameof(FrissitesUrl)] = value; }

        /// <summary>Download address of the automatic invoice downloader's installer.</summary>
        [UserScopedSetting, DefaultSettingValue("https://downloads.example/NAVConnectInstall.exe")]
        public string NavConnectUrl { get => (string)this[nameof(NavConnectUrl)]; set => this[nameof(NavConnectUrl)] = value; }

        /// <summary>Address the licence requests are posted to.</summary>
        [UserScopedSetting, DefaultSettingValue("https://www.update-host.example/LicencIgenyles")]
        public string LicencSzerver { get => (string)this[nameof(LicencSzerver)]; set => this[nameof(LicencSzerver)] = value; }

        /// <summary>NAV Online Számla v3 queryInvoiceDigest address.</summary>
        [UserScopedSetting, DefaultSettingValue("https://api.onlineszamla.nav.gov.hu/invoiceService/v3/queryInvoiceDigest")]
        public string InvoiceDigest { get => (string)this[nameof(InvoiceDigest)]; set => this[nameof(InvoiceDigest)] = value; }

        /// <summary>NAV Online Számla v3 queryInvoiceData address.</summary>
        [UserScopedSetting, DefaultSettingValue("https://api.onlineszamla.nav.gov.hu/invoiceService/v3/queryInvoiceData")]
        public string InvoiceData { get => (string)this[nameof(InvoiceData)]; set => this[nameof(InvoiceData)] = value; }

        /// <summary>
        /// UserPreferences.WindowStilus reads Style, and windows such as TudasTarBank merge the
        /// dictionary at Styles/&lt;Style&gt;.xaml, so the value must name an existing dictionary
        /// file.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("DarkStyle")]
        public string Style { get => (string)this[nameof(Style)]; set => this[nameof(Style)] = value; }

        /// <summary>
        /// Alapszin is used as a resource key for window borders and title backgrounds, and
        /// UserPreferences also prefixes it with Light for the lighter variant, so the default
        /// gives the keys Kek and LightKek.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Kek")]
        public string Alapszin { get => (string)this[nameof(Alapszin)]; set => this[nameof(Alapszin)] = value; }

        /// <summary>
        /// The settings provider converts the default text 12 to a double, and
        /// UserPreferences.BetuMeret passes the value on as the windows' FontSize.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("12")]
        public double AlapBetuMeret { get => (double)this[nameof(AlapBetuMeret)]; set => this[nameof(AlapBetuMeret)] = value; }

        /// <summary>
        /// A UserPreferences object copies these four placement values and WindowState when it is
        /// constructed, and only its Save writes them back and persists the whole settings set.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1280")]
        public double WindowWidth { get => (double)this[nameof(WindowWidth)]; set => this[nameof(WindowWidth)] = value; }

        [UserScopedSetting, DefaultSettingValue("800")]
        public double WindowHeight { get => (double)this[nameof(WindowHeight)]; set => this[nameof(WindowHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double WindowLeft { get => (double)this[nameof(WindowLeft)]; set => this[nameof(WindowLeft)] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double WindowTop { get => (double)this[nameof(WindowTop)]; set => this[nameof(WindowTop)] = value; }

        /// <summary>
        /// The enum default is given by its member name, Normal, which the provider converts to
        /// WindowState.Normal.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Normal")]
        public WindowState WindowState { get => (WindowState)this[nameof(WindowState)]; set => this[nameof(WindowState)] = value; }
    }
}
