/*
 * Main window of a WPF accounting and audit tool. The constructor keeps a single instance running,
 * restores the saved geometry and theme, and hooks the window procedure so a maximized window fits
 * the monitor's work area. It then runs the licence check, which decides which tabs and buttons
 * stay usable. Cegek_Megnyitasa builds the shared Entity Framework context for the chosen company,
 * fills the ledger summary grid and loads AlapBeallitas values into public static filter strings.
 * Most other handlers either open a child window guarded by a static open flag, or write the grid
 * selection back to AlapBeallitas with raw SQL and then call RollBack.
 */
using Microsoft.Win32;
using Ixnenex.Model;
using Ixnenex.Modszerek;
using Ixnenex.Modszerek.LicenceIdeiglenes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Entity;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Xml;
using System.Xml.Linq;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using Cursors = System.Windows.Input.Cursors;
using DataGrid = System.Windows.Controls.DataGrid;
using Image = System.Windows.Controls.Image;
using IPersistFile = System.Runtime.InteropServices.ComTypes.IPersistFile;
using ListItem = System.Windows.Documents.ListItem;
using MenuItem = System.Windows.Controls.MenuItem;
using Path = System.IO.Path;
using RadioButton = System.Windows.Controls.RadioButton;
using Rectangle = System.Drawing.Rectangle;
using Screen = System.Windows.Forms.Screen;
using TextDecorations = System.Windows.TextDecorations;
using TreeView = System.Windows.Controls.TreeView;

namespace Ixnenex
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Holds the font size for the view. The constructor builds it from
        /// UserPreferences.BetuMeret, and Megjelenes_Click replaces it with a new instance built
        /// from the saved settings after the appearance dialog closes.
        /// </summary>
        public Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// Static flags shared by the whole process. The first, licence_ok, is the overall result
        /// of LiszenszEllenorzes and controls the two buttons enabled at its end. The rest are open
        /// flags: each menu handler below opens its window only while its flag is false and sets
        /// the flag before Show, so a repeated click does not open a second copy.
        /// </summary>
        public static bool licence_ok = false,
                           FokepernyoZarolasa = false,
                           WebBrowserOpen = false,
                           AtsorolasOpen = false,
                           FolyoszamlaOsszeallitasOpen = false,
                           PenztarOsszeallitasOpen = false,
                           PenztarDevizaOsszeallitasOpen=false,
                           EgyediOsszeallitasOpen = false,
                           EgyebKivalasztasOpen = false,
                           JelentesKivalasztasrol = false,
                           ElemzesMintavetel = false,
                           DokuOpen = false,
                           AfaOpen = false,
                           AdofolyoszlaOpen = false,
                           AfaOsszehasonlitasOpen = false,
                           BankOpen = false,
                           AtnevezesOpen = false,
                           BeolvSzamlakOpen = false,
                           BeolvSzamlakJelOpen=false,
                           BeolvSzamlakLekOpen = false,
                           AfaBevSoraiOpen = false,
                           LefedettsegOpen = false,
                           SzlakeretOpen = false,
                           LekerdezesAltalanosOpen = false,
                           LekerdezesSzlavazOpen = false,
                           LekerdezesFolyamatosSzolgOpen = false,
                           LekerdezesBizonylatszam = false,
                           LekerdezesBizonylatszamAlter = false,
                           Teljesseg_a_Konyvelesben = false,
                           PenztargepekLekerdezese = false,
                           LekerdezesEgyebOpen = false,
                           LekerdezesFokonyvOpen = false,
                           HoltartOpen = false,
                           MerlegOpen = false,
                           TudasBankOpen = false,
                           Targyi = false,
                           LordebexKivonatOpen = false,
                           LordebexTetelOpen = false,
                           LordebexPartnerOpen = false,
                           SzlavazTetelKiugroOpen = false,
                           KiugroSzallitokOpen = false,
                           RitkaTermOpen = false,
                           OnlineSzlakCsopOpen = false,
                           ElozoEvOpen=false,
                           KeszletMintaOpen = false;

        public static string Afa_Bev_Gyak = "";
        public static string ProgKonyvelesOpcio = "";
        public static int kimeno_tetel_darabszam = 0,
                          bejovo_tetel_darabszam = 0,
                          bank_tetel_darabszam = 0,
                          holtarta_programozott = 0,
                          mennyi_programozott_tetelvan = 0;

        public static string valasz_a_programozotttol = "";
        /// <summary>
        /// Set at the end of a LiszenszEllenorzes run that throws no exception (and early by the
        /// valid-licence branches). Got_focus repeats the check while it is still false, so a check
        /// that ended in the exception handler is retried the next time the window gets focus.
        /// </summary>
        private bool liszensz_ellenorizve = false;
        /// <summary>
        /// Read in Cegek_Megnyitasa to decide between first-login work (storing every stored
        /// procedure and the optional update) and the lighter check on later logins. That method
        /// resets it to false once Initialize has run.
        /// </summary>
        public static bool elso_belepes = false;
        /// <summary>
        /// Becomes true only when the licence file's feature field contains "T" and the trial
        /// period counted from CreateDateTime has not yet passed.
        /// </summary>
        public static bool teszt_licence = false;
        /// <summary>
        /// Checked after the company dialog closes. When true, Cegek_Megnyitasa queues an
        /// application shutdown instead of opening a company.
        /// </summary>
        public static bool teljes_kilepes = false;
        public static bool AdatatvetelTotrent = false;
        /// <summary>
        /// Bank exclusion built from Prop5 as a chain of " and sz not like ..." clauses.
        /// Cegek_Megnyitasa and BanszamlakMegjelolese rebuild it with the same loop.
        /// </summary>
        public static String feltetel = "";
        /// <summary>
        /// Raw AlapBeallitas values: Prop5 for bank accounts, Prop2 for customers, Prop14 for
        /// suppliers and Prop15 for cash. They hold SQL condition fragments built by the marking
        /// buttons, not plain account lists.
        /// </summary>
        public static String bankszla_feltetel = "";
        public static String vevo_feltetel = "";
        public static String szallito_feltetel = "";
        public static String penztar_feltetel = "";
        public static byte licence_tipus = 5; //1=Demó; 2=Tulajoldonos Small; 3=Tulajdonos Medium; 4= Könyvelõ; 5=Könyvvizsgáló-ixnenex; 6=AuditASP Könyvvizsgáló
        /// <summary>
        /// Text of EnableFeature02 from the licence file. A value containing "T" switches on the
        /// time-limited trial branch of LiszenszEllenorzes, which can override the type-based
        /// result.
        /// </summary>
        public static string licence_mod = "";
        /// <summary>
        /// aktualYear is the working year as text. It comes from Prop13 when a company opens, or,
        /// if still empty, from the most frequent year in adat on the first tab change.
        /// adat_kapcsolo mirrors FizMod and holds "Szlasz" or "MI".
        /// </summary>
        public static string aktualYear = "",
                            adat_kapcsolo = "";
        /// <summary>
        /// Reads and writes the Szorzo text box directly, so it must be used from the UI thread
        /// like any WPF control.
        /// </summary>
        public string SzorzoErtek
        {
            get { return Szorzo.Text; }
            set { Szorzo.Text = value; }
        }

        /// <summary>
        /// Window geometry and theme names. They are read by the constructor and LoadWindowPosition
        /// and written back in Window_Closing.
        /// </summary>
        UserPreferences userPrefs = new UserPreferences();

        #region "EngedélyCheck"

        /// <summary>
        /// Bytes of the embedded verification certificate. NyilvanosKulcs fills it just before
        /// ValidalXML reads it. An empty array means the resource was not found, and validation
        /// then returns false.
        /// </summary>
        static byte[] _certPublicKeyData;

        #endregion "EngedélyCheck"

        private List<Tetel> teteldata = new List<Tetel>();

        #region "KiskapuFunkció"

        /// <summary>
        /// Licence file in the roaming application data folder. Uid_paste copies a user-chosen file
        /// here and LiszenszEllenorzes reads it. Its presence alone selects the licence-file branch
        /// over the trial branch.
        /// </summary>
        private string lisz_t_path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IxnenexLiszensz", "_Licence.txt");

        #endregion "KiskapuFunkció"

        private WebBrowserManager _webBrowserManager = new WebBrowserManager();
        /// <summary>
        /// Licence type text and request marker shared by the request handlers: "V" for a full
        /// request and "P" for a temporary one. The marker also becomes the last character of the
        /// stored Konyvelo record, which is how repeated requests are detected.
        /// </summary>
        private string KivalasztottTipus = "";
        private string ProbaJelzo = "";

        /// <summary>
        /// Company database context. It is created only when a company is opened in
        /// Cegek_Megnyitasa, so handlers that use it require an opened company. It lives as long as
        /// the window, so tracked entities build up, and RollBack drops pending changes after raw
        /// SQL updates.
        /// </summary>
        private Context _context;
        public static DateTime start_time, end_time;
        /// <summary>
        /// Context for the shared companies database. Several methods assign it again, some inside
        /// using blocks that dispose it on exit, so it is not relied on between calls.
        /// </summary>
        private ContextCegek _contextCegek;

        public MainWindow()
        {
            {
                // InitializeComponent must run first: every named control used below exists only
                // after it.
                this.InitializeComponent();
                // Single-instance guard: any other process with exactly the same process name
                // (ordinal comparison) triggers a shutdown request. There is no return after the
                // request, so the rest of the constructor still runs.
                var process = Process.GetCurrentProcess();
              
                if ((from p in Process.GetProcesses()
                     where p.Id != process.Id
                       && p.ProcessName.Equals(
                       process.ProcessName,
                       StringComparison.Ordinal)
                     select p).FirstOrDefault() != null)
                {
                    Application.Current.Shutdown();
                }
               
                
                // Registers the code-pages encoding provider so that Encoding.GetEncoding can
                // return legacy code pages that are not available by default.
                System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
                // WPF formats bound values with en-US unless an element's Language is set. Using
                // the current culture's tag makes numbers and dates, such as the N0 grid columns,
                // follow the user's regional settings.
                Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

                // Both panels start hidden. The navigation and merge buttons toggle them later.
                NavigalasPanel.Visibility = Visibility.Hidden;
                SzlaOsszevonas.Visibility = Visibility.Hidden;

                // The native window handle exists only after SourceInitialized, so the hook that
                // corrects the maximized size is attached here and not directly in the
                // constructor.
                SourceInitialized += (s, e) =>
                {
                    IntPtr handle = (new WindowInteropHelper(this)).Handle;
                    HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
                };

                // Custom title-bar buttons. Maximize has three Click handlers that run in
                // subscription order: the first toggles the state, and the next two read the new
                // state to set the border thickness and the matching icon.
                MinimizeButton.Click += (s, e) => { WindowState = WindowState.Minimized; };
                MaximizeButton.Click += (s, e) => { this.WindowState = (this.WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized; };
                MaximizeButton.Click += (a, b) => { windowsborder.BorderThickness = (WindowState == WindowState.Maximized) ? new Thickness(0) : new Thickness(1); };
                MaximizeButton.Click += (a, b) =>
                                        {
                                            MaxImage.Source = (WindowState == WindowState.Maximized) ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.Relative)) : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.Relative));
                                        };
                CloseButton.Click += (s, e) => { Close(); };
            }
            // Restores size, and position and state only when still visible, before the theme is
            // applied.
            LoadWindowPosition();

            // Loads the theme dictionary named by userPrefs.WindowStilus; a name N loads
            // /Styles/N.xaml. Clearing first keeps exactly one theme merged. The border and title
            // bar use dynamic resource references to the colour key, so they follow later
            // dictionary swaps.
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.Relative);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(dict);
            this.windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            this.windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);

            // Builds a hover style from the close button's current style. A trigger paints the
            // background with the lighter theme colour while the mouse is over the button. All
            // four title-bar buttons share this one style.
            Style CloseBtn = new Style(typeof(Button), CloseButton.Style);
            Trigger tr = new Trigger { Property = IsMouseOverProperty, Value = true };
            tr.Setters.Add(new Setter { Property = BackgroundProperty, Value = FindResource(userPrefs.VilagosAlaszin) });
            CloseBtn.Triggers.Add(tr);

            MinimizeButton.Style = CloseBtn;
            MaximizeButton.Style = CloseBtn;
            CloseButton.Style = CloseBtn;
            Megjelenes.Style = CloseBtn;
            // Sets the starting icon and border to match the state LoadWindowPosition restored,
            // because the Click handlers only update them on later clicks.
            if (WindowState == WindowState.Maximized)
            {
                windowsborder.BorderThickness = new Thickness(0);
                MaxImage.Source = new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.Relative));
            }
            else
            {
                MaxImage.Source = new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.Relative));
            }

            // The font size comes from the static UserPreferences.BetuMeret, not from the
            // userPrefs instance.
            viewModel = new Model.ViewModel
            {
                FontSize = UserPreferences.BetuMeret
            };

            // Removes a certificate file from local application data if one is there. The
            // verification certificate used by the licence check is read from the embedded
            // resource in NyilvanosKulcs instead.
            string localAppData = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ixnenex");
            string filePath = System.IO.Path.Combine(localAppData, "LicenseVerify.cer");

            // Régi fájl törlése ha léteznek
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            // The SAP-specific inputs stay hidden until Modszer_valaszto selects "SAPExcel".
            this.SAP_Adat.Visibility = Visibility.Hidden;

            SAP_Adat1.Visibility = Visibility.Hidden;

            // Runs after InitializeComponent because it shows, hides and removes tabs and buttons.
            // It runs before any company is opened, so it uses only the licence file or the
            // companies database, never _context.
            LiszenszEllenorzes();
            // Subscribes to a static event. Its handler reseeds and reloads the client data lists
            // through _context; if it fires before a company is opened, the resulting exception is
            // caught there and a message is shown.
            DataRefreshService.DataRefreshed += DataRefreshService_DataRefreshed;

            // Warns about low free space on drive C once at start-up without blocking anything.
            CheckDiskSpace(); 
        }

        /// <summary>
        /// Same layout as the Win32 POINT, two 32-bit integers, as MINMAXINFO needs for its
        /// sequential layout.
        /// </summary>
        public struct POINT
        {
            public int x, y;

            public POINT(int x, int y)
            {
                this.x = x; this.y = y;
            }
        }

        /// <summary>
        /// A class rather than a struct, so GetMonitorInfo gets a reference to an object it fills
        /// in. cbSize is preset to the marshalled size because the API reads it to tell which
        /// structure version it was given.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }

        /// <summary>
        /// Win32 RECT layout with edges in pixels. Equality and hashing compare all four edges.
        /// </summary>
        public struct RECT
        {
            public int left, top, right, bottom;

            public static readonly RECT Empty = new RECT();

            /// <summary>
            /// Absolute difference, so swapped edges still give a positive width: left 100 and
            /// right 40 give 60.
            /// </summary>
            public int Width
            {
                get { return Math.Abs(right - left); }
            }

            /// <summary>
            /// Plain difference without Abs: top 10 and bottom 4 give -6.
            /// </summary>
            public int Height
            {
                get { return bottom - top; }
            }

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public RECT(RECT rcSrc)
            {
                left = rcSrc.left;
                top = rcSrc.top;
                right = rcSrc.right;
                bottom = rcSrc.bottom;
            }

            /// <summary>
            /// True when there is no area, including zero width or height: left 5 and right 5 count
            /// as empty.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return left >= right || top >= bottom;
                }
            }

            public override string ToString()
            {
                if (this == Empty)
                {
                    return "RECT {Empty}";
                }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            public override bool Equals(object obj)
            {
                if (!(obj is RECT))
                {
                    return false;
                }
                return (this == (RECT)obj);
            }

            /// <summary>
            /// Sum of the edge hashes. Equal rectangles always hash alike, as Equals requires,
            /// while rectangles with the same edge values in other positions, such as (1,2,3,4) and
            /// (4,3,2,1), collide.
            /// </summary>
            public override int GetHashCode()
            {
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }

            /// <summary> Determine if 2 RECT are equal (deep compare)</summary>
            public static bool operator ==(RECT rect1, RECT rect2)
            {
                return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            }

            /// <summary> Determine if 2 RECT are different(deep compare)</summary>
            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        //########################## Designhoz kell ####################################################################

        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// Returns the handle of the monitor a window is on. The flags argument chooses what comes
        /// back when the window is on no monitor.
        /// </summary>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        #region "Windows formázása"

        /// <summary>
        /// Always restores the saved size, but restores the saved position and state only when the
        /// saved rectangle overlaps some screen's working area. A window saved on a monitor that is
        /// no longer attached therefore opens centered in Normal state instead of off screen.
        /// </summary>
        private void LoadWindowPosition()
        {
            Width = userPrefs.WindowWidth;
            Height = userPrefs.WindowHeight;
            bool onScreen = false;
            foreach (Screen screen in Screen.AllScreens)
            {
                // Saved values are doubles in WPF units and are truncated to integers to build the
                // rectangle used in the overlap test.
                Rectangle windowRect = new Rectangle((int)userPrefs.WindowLeft, (int)userPrefs.WindowTop, (int)userPrefs.WindowWidth, (int)userPrefs.WindowHeight);
                if (screen.WorkingArea.IntersectsWith(windowRect))
                {
                    onScreen = true;
                    break;
                }
            }
            if (!onScreen)
            {
                WindowState = WindowState.Normal;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                Left = userPrefs.WindowLeft;
                Top = userPrefs.WindowTop;
                WindowState = userPrefs.WindowState;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        /// <summary> Get the required size of the window to cover an entire monitor's display (and not include the windows taskbar). </summary>
        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Handles only WM_GETMINMAXINFO (0x0024). Setting handled stops WPF's default
            // processing so the adjusted limits are used. Every other message passes through with
            // handled left false, and the returned zero is ignored for them.
            switch (msg)
            {
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
            }

            return (IntPtr)0;
        }

        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // Copies the unmanaged MINMAXINFO into a managed struct, edits it, and writes it back
            // to the same pointer. Without the final StructureToPtr the edits would be lost.
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // MONITOR_DEFAULTTONEAREST returns the closest monitor even when the window lies
            // outside all of them. The zero check still skips the adjustment when no handle comes
            // back.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);

                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // The maximized position is relative to the monitor's own origin, so it is the
                // work area's offset. With a 40-pixel taskbar on the left, rcMonitor.left 0 and
                // rcWork.left 40 give x 40, and the width becomes the work area's width, so the
                // window does not cover the taskbar.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            Marshal.StructureToPtr(mmi, lParam, true);
        }

        #endregion "Windows formázása"

        #region "Licence ellenőrzés"

        /// <summary>
        /// Sets the licence state. With a licence file, it verifies the XML signature and reads
        /// UID, Type and the feature fields. Without one, it runs a seven-day trial tracked in the
        /// companies database. It sets licence_ok and the status text and enables, disables or
        /// removes tabs. Any exception, such as a missing XML node or a malformed number, goes to
        /// the catch, is shown as a message, and skips the final button update.
        /// </summary>
        private void LiszenszEllenorzes()
        {
            try
            {
                // Machine-specific identifier. The licence UID must equal it exactly and the trial
                // hash is built from it, so a licence file or trial record made on another machine
                // does not pass.
                ProgGuid.Text = Model.Ujlenyomat.GenerateUID("Ixnenex");
                // Ha van szerződése

                if (File.Exists(lisz_t_path))
                {
                    // Must run before ValidalXML, which reads the certificate bytes this call
                    // stores in _certPublicKeyData.
                    NyilvanosKulcs();

                    if (ValidalXML(_certPublicKeyData, lisz_t_path))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(lisz_t_path);
                        // Each SelectSingleNode result is used directly, so a signed file without
                        // any of these four elements throws and is reported by the catch below.
                        string XmlUID = (doc.SelectSingleNode("/LicenseEntity/UID")).InnerText;
                        string Idoszak = (doc.SelectSingleNode("/LicenseEntity/Type")).InnerText;
                        // EnableFeature01 is a semicolon-separated list: item 0 is the trial
                        // length in days and item 1 the licence type. For example "30;4" gives 30
                        // days and type 4. With no second item, or an empty one, the type falls
                        // back to 5.
                        string[] Tesztmod = (doc.SelectSingleNode("/LicenseEntity/EnableFeature01")).InnerText.Split(';');
                        string EnableFeature02 = (doc.SelectSingleNode("/LicenseEntity/EnableFeature02")).InnerText;

                        // Ha nincs megadva típus akkor alapból könyvvizsgáló licence
                        if (Tesztmod.Length > 1 && !String.IsNullOrEmpty(Tesztmod[1]))
                            licence_tipus = byte.Parse(Tesztmod[1]);
                        else
                            licence_tipus = 5;

                        licence_mod = EnableFeature02;

                        XmlNode XmlCreateTime = doc.SelectSingleNode("/LicenseEntity/CreateDateTime");
                        // Auditor types 5 and 6 are valid while now is before day 5 of month 6 of
                        // the year after Type. After that licence_ok is false, but documentation
                        // and main functions stay enabled and only data transfer is disabled. A
                        // UID mismatch leaves licence_ok as it was.
                        if (licence_tipus == 5 || licence_tipus == 6)
                        {
                            if (ProgGuid.Text == XmlUID)
                            {
                                DateTime datetime_limit = new DateTime(int.Parse(Idoszak) + 1, 6, 5);
                                if (DateTime.Now < datetime_limit)
                                {
                                    licence_ok = true;
                                    ProgVerify.Text = "Könyvvizsgáló változat: A program érvényes liszenszel rendelkezik.";
                                    liszensz_ellenorizve = true;
                                }
                                else
                                {
                                    licence_ok = false;
                                    ProgVerify.Text = "Könyvvizsgáló változat:A dokumentáció korlátlan ideig elérhető (ezen a gépen).";
                                    Doku.IsEnabled = true;
                                    FoFunkciok.IsEnabled = true;
                                    AdatatvBtn.IsEnabled = false;
                                }
                            }
                        }
                        // Owner and bookkeeper types 2 to 4 use an earlier cut-off: day 30 of
                        // month 1 of the year after Type. The type-specific layout is applied
                        // whether or not the period has passed, so an expired licence keeps the
                        // reduced interface and only loses licence_ok.
                        if (licence_tipus == 2 || licence_tipus == 3 || licence_tipus == 4)
                        {
                            if (ProgGuid.Text == XmlUID)
                            {
                                DateTime datetime_limit = new DateTime(int.Parse(Idoszak) + 1, 1, 30);
                                if (DateTime.Now < datetime_limit)
                                {
                                    licence_ok = true;
                                    ProgVerify.Text = "A program érvényes liszenszel rendelkezik.";
                                    liszensz_ellenorizve = true;
                                    if (licence_tipus == 2 || licence_tipus == 3)
                                    {
                                        TulajLiszenszBeállitasok();
                                    }
                                    if (licence_tipus == 4)
                                    {
                                        KonyveloiBeallitasok();
                                    }
                                }
                                else
                                {
                                    licence_ok = false;
                                    ProgVerify.Text = "Az elvégzett ellenőrzés korlátlan ideig elérhető (ezen a gépen).";
                                    if (licence_tipus == 2 || licence_tipus == 3)
                                    {
                                        TulajLiszenszBeállitasok();
                                    }
                                    if (licence_tipus == 4)
                                    {
                                        KonyveloiBeallitasok();
                                    }
                                }
                            }
                        }

                        // A licence_mod containing "T" is checked after the type branches and
                        // overrides them. The trial lasts Tesztmod[0] days from CreateDateTime: a
                        // file created at time C with "14;2" stays in full mode until C plus 14
                        // days, then falls back to demo with the bookkeeping, documents and
                        // documentation tabs disabled.
                        if (licence_mod.Contains("T"))
                        {
                            DateTime InstallTime = DateTime.Parse(XmlCreateTime.InnerText);
                            DateTime timeLimit = InstallTime.AddDays(int.Parse(Tesztmod[0]));
                            if (DateTime.Now < timeLimit)
                            {
                                licence_ok = true;
                                ProgVerify.Text = "A program teljes funkcionalitással kipróbálható.";
                                teszt_licence = true;
                            }
                            else
                            {
                                licence_ok = false;
                                ProgVerify.Text = "A program demó módban működik.";
                                Doku.IsEnabled = false;
                                Konyveles.IsEnabled = false;
                                bizonylatok.IsEnabled = false;
                                BelepoTabControl.SelectedItem = liszensz;
                            }
                        }
                    }
                    else
                    {
                        // The signature check failed, so the same restrictions as an expired trial
                        // apply. The licence tab is selected so the user can load another file.
                        ProgVerify.Text = "A liszensz nem a kiadásban szereplő adatokat tartalmazza.";
                        licence_ok = false;
                        Doku.IsEnabled = false;
                        Konyveles.IsEnabled = false;
                        bizonylatok.IsEnabled = false;
                        BelepoTabControl.SelectedItem = liszensz;
                    }
                }
                else
                {
                    // No licence file: the trial is tracked in the companies database. If that
                    // database does not exist yet, nothing here changes licence_ok.
                    // Cegek_Megnyitasa runs this method again after the company dialog has had the
                    // chance to create the database.
                    _contextCegek = new ContextCegek(Felvitel_Cegek.ConnstringCegek);
                    if (_contextCegek.Database.Exists())
                    {
                        using (_contextCegek = new ContextCegek(Felvitel_Cegek.ConnstringCegek))
                        {
                            // The first AfaBevallasElokeszites row whose Sorszam contains "A2"
                            // stores the trial start in AfaTv as "timestamp|hash". An empty AfaTv
                            // marks the first run. The row is used directly, so if no such row
                            // exists the null dereference goes to the catch.
                            AfaBevallasElokeszites afa = _contextCegek.AfaBevallasElokeszites.Where(a => a.Sorszam.Contains("A2")).FirstOrDefault();

                            if (string.IsNullOrEmpty(afa.AfaTv))
                            {
                                // First run: the round-trip ("o") timestamp is hashed together
                                // with the machine UID, so an edited or copied value fails the
                                // hash check on later runs. This path sets the status text and
                                // owner layout but does not change licence_ok.
                                string timestamp = DateTime.Now.ToString("o");
                                string hash = CreateHash(ProgGuid.Text + timestamp);
                                afa.AfaTv = timestamp + "|" + hash;
                                _contextCegek.SaveChanges();
                                ProgVerify.Text = "A program teljes funkcionalitással kipróbálható még 7 napig.";
                                TulajLiszenszBeállitasok();
                            }
                            else
                            {
                                // A value that does not split into exactly two parts is treated as
                                // expired. The "o" format contains no '|', so a value written by
                                // the first-run branch always splits into two.
                                string[] parts = afa.AfaTv.Split('|');
                                if (parts.Length != 2)
                                {
                                    licence_ok = false;
                                    ProgVerify.Text = "A program kipróbálásának ideje lejárt.";
                                    Doku.IsEnabled = false;
                                    Konyveles.IsEnabled = false;
                                    bizonylatok.IsEnabled = false;
                                    BelepoTabControl.SelectedItem = liszensz;
                                    return;
                                }


                                string timestamp = parts[0];
                                string hash = parts[1];
                                // Recomputes the hash from this machine's UID and the stored
                                // timestamp. Any change to either part, or a record made on
                                // another machine, gives a different Base64 string.
                                string expectedHash = CreateHash(ProgGuid.Text + timestamp);

                                if (hash != expectedHash)
                                {
                                    licence_ok = false;
                                    ProgVerify.Text = "A program kipróbálásának ideje lejárt.";
                                    Doku.IsEnabled = false;
                                    Konyveles.IsEnabled = false;
                                    bizonylatok.IsEnabled = false;
                                    BelepoTabControl.SelectedItem = liszensz;
                                    return;
                                }

                                // Elapsed days are truncated for the message but compared
                                // unrounded. After 2.6 days, remainingDays is 7 - 2 = 5. The trial
                                // holds up to exactly 7.0 days and ends once TotalDays exceeds 7.
                                // licence_tipus 0 marks the trial state. A timestamp that does not
                                // parse leaves everything unchanged.
                                if (DateTime.TryParse(timestamp, out DateTime firstRunDate))
                                {
                                    TimeSpan elapsed = DateTime.Now - firstRunDate;
                                    int remainingDays = 7 - (int)elapsed.TotalDays;

                                    if (elapsed.TotalDays <= 7)
                                    {
                                        licence_ok = true;
                                        licence_tipus = 0;
                                        TulajLiszenszBeállitasok();
                                        ProgVerify.Text = $"A program teljes funkcionalitással kipróbálható még {remainingDays} napig.";
                                    }
                                    else
                                    {
                                        ProgVerify.Text = $"A program kipróbálásának ideje lejárt.";
                                        Doku.IsEnabled = false;
                                        Konyveles.IsEnabled = false;
                                        bizonylatok.IsEnabled = false;
                                        BelepoTabControl.SelectedItem = liszensz;
                                    }
                                }
                            }
                        }
                    }
                }

                // The two early returns in the trial branch skip this flag and the button update
                // below.
                liszensz_ellenorizve = true;

                // The statement buttons simply mirror the final licence_ok, whichever branch set
                // it.
                if (!licence_ok)
                {
                    szlavazkivonatBtn.IsEnabled = false;
                    UgyletekBtn.IsEnabled = false;
                }
                else
                {
                    szlavazkivonatBtn.IsEnabled = true;
                    UgyletekBtn.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK(ex.Message, "", "Értem");
            }
        }

        /// <summary>
        /// Owner layout. It removes the bookkeeping and documentation tabs and hides audit-oriented
        /// tools and the ledger info labels. The first tree node's caption is renamed only when its
        /// header is a StackPanel holding a TextBlock; otherwise the nested pattern matches just
        /// skip the rename.
        /// </summary>
        private void TulajLiszenszBeállitasok()
        {
            BelepoTabControl.Items.Remove(Konyveles);
            BelepoTabControl.Items.Remove(Doku);
            if (BizonylatokTreeView.Items[0] is TreeViewItem parentItem)
                if (parentItem.Header is StackPanel header)
                    if (header.Children.OfType<TextBlock>().FirstOrDefault() is TextBlock textBlock)
                        textBlock.Text = "NAV Online Bizonylatok";

            MerlegEredmenykimutatas.Visibility = Visibility.Hidden;
            TeljessegTesztelese.Visibility = Visibility.Hidden;
            PgLekerdezes.Visibility = Visibility.Hidden;
            KockazatbecslesiEljarasok.Visibility = Visibility.Hidden;
            AltalanosTajekozodas.Visibility = Visibility.Hidden;
            KivalasztasMintavetel.Visibility = Visibility.Hidden;
            AdofolyoszamlaEgyeztetes.Visibility = Visibility.Hidden;

            KeszletTeszt.Visibility = Visibility.Hidden;
            TargyiTeszt.Visibility = Visibility.Hidden;
            BankImport.Visibility = Visibility.Hidden;
            IntellValaszt.Visibility = Visibility.Hidden;
            ElozoEviAdatAll.Visibility = Visibility.Hidden;
            Gephaz.Visibility = Visibility.Hidden;
            FeladatUtemezo.Visibility = Visibility.Hidden;
            vev_i.Visibility = Visibility.Hidden;
            pt_i.Visibility = Visibility.Hidden;
            bank_i.Visibility = Visibility.Hidden;
            szall_i.Visibility = Visibility.Hidden;
            KonyvInfoLabel.Visibility = Visibility.Hidden;
            Info_dt_kezd.Visibility = Visibility.Hidden;
            Info_dt_zar.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Bookkeeper layout. It keeps the bookkeeping tab but removes documentation and hides the
        /// completeness and sampling tools.
        /// </summary>
        private void KonyveloiBeallitasok()
        {
            BelepoTabControl.Items.Remove(Doku);
            TeljessegTeszt.Visibility = Visibility.Hidden;
            KonyvelesTeljessege.Visibility = Visibility.Hidden;
            KivalasztasMintavetel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// SHA-256 of the UTF-8 bytes, encoded as Base64. The 32 hash bytes always give a
        /// 44-character string ending in '=', and the same input always gives the same string,
        /// which the trial check relies on.
        /// </summary>
        private string CreateHash(string input)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(input);
                byte[] hash = sha256.ComputeHash(bytes);
                return Convert.ToBase64String(hash);
            }
        }

        #endregion "Licence ellenőrzés"

        /// <summary>
        /// Compares the published version with this assembly's version using Version.CompareTo,
        /// which compares field by field as numbers, so a.b.10 is newer than a.b.9, unlike a string
        /// compare. Only a strictly higher remote version changes the label. Text that is not a
        /// valid version makes the Version constructor throw.
        /// </summary>
        private void VerzioLekeres()
        {
            string webversion = HttpGetAsync();
            string cliversion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            var webVersion = new Version(webversion);
            var cliVersion = new Version(cliversion);
            if (webVersion.CompareTo(cliVersion) > 0)
            {
                ProgFrissites.Foreground = new SolidColorBrush(Colors.DarkOrange);
                ProgFrissites.Text = "Program frissítés (elérhető)";
            }
        }

        /// <summary>
        /// Waits on .Result instead of awaiting, so the call is synchronous on the caller's thread
        /// for at most the three-second timeout. Any failure, including a timeout, returns a fixed
        /// fallback version string instead of throwing.
        /// </summary>
        private string HttpGetAsync()
        {
            try
            {
                string url = "http://www.update-host.example/ProgramVerzio.txt";

                using (var httpClient = new HttpClient())
                {
                    // Timeout beállítása 3 másodpercre
                    httpClient.Timeout = TimeSpan.FromSeconds(3);

                    using (HttpResponseMessage response = httpClient.GetAsync(url).Result)
                    using (HttpContent content = response.Content)
                        return content.ReadAsStringAsync().Result;
                }
            }
            catch
            {
                return "1.1.0.2";
            }
        }

        /// <summary>
        /// Copies the embedded certificate resource into _certPublicKeyData. When the resource name
        /// is not found, GetManifestResourceStream returns null, the ?. skips the copy, and the
        /// field becomes an empty array.
        /// </summary>
        private static void NyilvanosKulcs()
        {
            var assembly = Assembly.GetExecutingAssembly();
            using (var stream = new MemoryStream())
            {
                assembly.GetManifestResourceStream("Ixnenex.LicenseVerify.cer")?.CopyTo(stream);
                _certPublicKeyData = stream.ToArray();
            }
        }

        /// <summary>
        /// An empty key array fails right away. Otherwise the file's first line is dropped: the
        /// text is cut from the first line break onward, so a file without a line break makes
        /// IndexOf return -1 and Substring throw. PreserveWhitespace must stay true, because
        /// changing whitespace nodes would change the signed content and break verification.
        /// </summary>
        public static bool ValidalXML(byte[] certPubKeyData, string lisz_t_path)
        {
            if (certPubKeyData.Length == 0)
                return false;
            X509Certificate2 certPubKey = new X509Certificate2(certPubKeyData);
            RSACryptoServiceProvider pubKeyProv = (RSACryptoServiceProvider)certPubKey.PublicKey.Key;
            string xmlData;
            using (StreamReader reader = new StreamReader(lisz_t_path, Encoding.UTF8))
            {
                xmlData = reader.ReadToEnd();
            }
            XmlDocument xDoc = new XmlDocument { PreserveWhitespace = true };
            xDoc.LoadXml(xmlData.Substring(xmlData.IndexOf(Environment.NewLine)));
            if (VerifyXml(xDoc, pubKeyProv))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Requires exactly one Signature element in the XML-DSig namespace anywhere in the
        /// document. None, or two or more, throw a CryptographicException, which ValidalXML passes
        /// on to LiszenszEllenorzes's catch. CheckSignature checks the reference digests and the
        /// signature value against the certificate's public key.
        /// </summary>
        private static bool VerifyXml(XmlDocument Doc, RSA Key)
        {
            // Check arguments.
            if (Doc == null)
                throw new ArgumentException("Doc");
            if (Key == null)
                throw new ArgumentException("Key");

            // Create a new SignedXml object and pass it
            // the XML document class.
            SignedXml signedXml = new SignedXml(Doc);

            // Find the "Signature" node and create a new
            // XmlNodeList object.
            XmlNodeList nodeList = Doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);

            // Throw an exception if no signature was found.
            if (nodeList.Count <= 0)
            {
                throw new CryptographicException("Verification failed: No Signature was found in the document.");
            }

            // Only one signature is supported for
            // the entire XML document.  Throw an exception
            // if more than one signature was found.
            if (nodeList.Count >= 2)
            {
                throw new CryptographicException("Verification failed: More that one signature was found for the document.");
            }
            // Load the first <signature> node.
            signedXml.LoadXml((XmlElement)nodeList[0]);

            // Check the signature and return the result.
            return signedXml.CheckSignature(Key);
        }

        /// <summary>
        /// Shuts the whole application down when the main window closes, which also closes child
        /// windows opened with Show.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.Current.Shutdown();
        }

        #region "Alap Menü"

        /// <summary>
        /// Company opening flow. It shows the company dialog modally and reruns the licence check
        /// if the companies database was created meanwhile. Then it either shuts down
        /// (teljes_kilepes) or builds _context for the chosen company and loads settings, the
        /// ledger summary, the account-role filters and the payment-mode switch. On first login it
        /// also stores the stored procedures and may start an update; on later logins it restores
        /// them only when a marker procedure is missing. Initialize then fills the date-range info
        /// fields.
        /// </summary>
        private void Cegek_Megnyitasa(object sender, RoutedEventArgs e)
        {
            // The column handler must be attached before ItemsSource is assigned below, because
            // columns are generated at that moment.
            tetelekDataGrid.AutoGeneratingColumn += tetelekDataGrid_AutoGeneratingColumn;

            // Checked before the dialog opens, since the dialog itself may create the companies
            // database; the comparison afterwards tells whether the licence check ran without it.
            bool cegekAdatbazisNelkul;
            using (ContextCegek cegek = new ContextCegek(Felvitel_Cegek.ConnstringCegek))
                cegekAdatbazisNelkul = !cegek.Database.Exists();

            Felvitel_Cegek felvitel_Cegek = new Felvitel_Cegek
            {
                Owner = this,
                ShowInTaskbar = false,
            };
            felvitel_Cegek.ShowDialog();

            // Az indításkori licencellenőrzés a törzsadatbázis nélkül futott: most, hogy a cégválasztó létrehozta, újra lefut.
            if (cegekAdatbazisNelkul)
                LiszenszEllenorzes();

            // teljes_kilepes is read after the dialog closes, so the dialog decides whether the
            // program continues.
            if (!teljes_kilepes)
            {
                // Connection string of the company selected in the dialog. All later queries in
                // this window go through this context.
                _context = new Context(Felvitel_Cegek.Connstring);
                // The FirstOrDefault results in this block are used directly, so a company
                // database without any of the expected AlapBeallitas rows (Cegneve, Prop10,
                // Prop12, Prop13) throws here.
                var csm = _context.AlapBeallitas.Where(b => b.Megnevezes == "Cegneve").FirstOrDefault();
                sajat_title.Text = csm.Ertek ?? "";
                // The LocalDb data source selects the first server option and hides the credential
                // fields. Any other data source counts as a SQL Server that needs a user name and
                // password, which are loaded from settings.
                if (Properties.Settings.Default.DSource == "(LocalDb)\\sinf")
                {
                    Server_valaszto.SelectedIndex = 0;
                    Sql_servers.Text = Properties.Settings.Default.DSource;
                    szerv_lek_Button.IsEnabled = false;
                    szerv_felhaszn_neve_grid.Visibility = Visibility.Hidden;
                    jelszo_grid.Visibility = Visibility.Hidden;
                }
                else
                {
                    Server_valaszto.SelectedIndex = 1;
                    Sql_servers.Text = Properties.Settings.Default.DSource;
                    Felhsznalonev_txt.Text = Properties.Settings.Default.UserId;
                    Jelszo_txt.Password = Properties.Settings.Default.Passw;
                }

                //Adatátvétel részen lévő beállítások betöltése
                DataFileHelye.Text = _context.AlapBeallitas.Where(b => b.Megnevezes == "Prop10").FirstOrDefault().Ertek;
                // Prop12 holds the import method as the combo box's SelectedValue. An empty value
                // leaves the XAML default selected.
                if (!String.IsNullOrEmpty(_context.AlapBeallitas.Where(b => b.Megnevezes == "Prop12").FirstOrDefault().Ertek))
                    Modszer_valaszto.SelectedValue = _context.AlapBeallitas.Where(b => b.Megnevezes == "Prop12").FirstOrDefault().Ertek;

                //Nagyadat csak Könyvvizsgálónak
                if (licence_tipus != 6)
                {
                    // Only licence type 6 keeps the third import method. For other types, a stored
                    // "AuditXML-NagyAdat" choice is moved to index 1 before index 2 is removed, so
                    // the selection never points at the removed item.
                    if (Modszer_valaszto.SelectedValue.ToString() == "AuditXML-NagyAdat")
                        Modszer_valaszto.SelectedIndex = 1;

                    Modszer_valaszto.Items.RemoveAt(2);
                }

                // Prop13 fills both the text box and the static aktualYear. An empty value leaves
                // both untouched, so TabControl_SelectionChanged may derive the year later.
                if (!String.IsNullOrEmpty(_context.AlapBeallitas.Where(b => b.Megnevezes == "Prop13").FirstOrDefault().Ertek))
                    AktualEv.Text = aktualYear = _context.AlapBeallitas.Where(b => b.Megnevezes == "Prop13").FirstOrDefault().Ertek;

                // Alap
                _context.Sz.Load();
                // Sz is loaded into the context's local cache first. The grid then gets a list of
                // all Fok rows, and the first row is selected so the selection-based buttons have
                // something to act on.
                tetelekDataGrid.ItemsSource = _context.Fok.ToList();
                if (tetelekDataGrid.Items.Count > 0)
                {
                    tetelekDataGrid.SelectedIndex = 0;
                }
                // The balance is the raw sum of e over all accounts. The result line sums e only
                // for accounts whose number compares at or after "5" as text in the database, so
                // "5", "58" and "9" count and "49" does not, shown with N0 formatting.
                if (_context.Fok.Count() > 0)
                {
                    //Egyenleg és eredmény
                    Fokonyv_Egyenlege.Content = _context.Fok.Sum(x => x.e);
                    Fokonyv_Eredmeny.Content = string.Format("{0:N0}", _context.Fok.Where(x => x.fk.CompareTo("5") >= 0).Sum(x => x.e));
                }

                //Képernyő felső részén lévő cégünév
                Ceg_nev.Text = Felvitel_Cegek.SelectedUgyfel;

                //Különböző pontosságú methodokhoz ajánlott paraméterek
                bankszla_feltetel = _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop5'").FirstOrDefault();
                // Loads the role filters the marking buttons saved earlier. They are SQL
                // fragments, and the Split and Length calls below use them directly.
                vevo_feltetel = _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop2'").FirstOrDefault();
                szallito_feltetel = _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop14'").FirstOrDefault();
                penztar_feltetel = _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop15'").FirstOrDefault();

                // Rebuilds the bank exclusion from Prop5. For example "'%384%','%385%'" becomes "
                // and sz not like '%384%' and sz not like '%385%'". Empty pieces are skipped, so
                // an empty Prop5 gives an empty filter.
                feltetel = "";
                foreach (String a in bankszla_feltetel.Split(new char[] { ',' }))
                {
                    if (a != "")
                    {
                        feltetel += " and sz not like " + a;
                    }
                }

                //Alapadatok info a bal alsó sarokba
                szall_i.Content = "Szállítók: " + (szallito_feltetel.Length > 1 ? szallito_feltetel.Replace(" or fk =", "") : "Kérem, hogy itt a főkönyvi kivonaton adja meg a számlaszámokat.");
                // Shows the stored fragments in readable form by removing the SQL parts. Supplier
                // text " or fk = '454'  or fk = '455' " shows as " '454'  '455' ". For customers
                // only " fk =" is removed, so " fk = '311'  or fk = '312' " shows as " '311'  or
                // '312' ". A value of length 0 or 1 counts as unset and shows the prompt.
                vev_i.Content = "Vevők: " + (vevo_feltetel.Length > 1 ? vevo_feltetel.Replace(" fk =", "") : "Kérem, hogy itt a főkönyvi kivonaton adja meg a számlaszámokat.");
                bank_i.Content = "Bank: " + (bankszla_feltetel.Length > 1 ? bankszla_feltetel.Replace("%", "").Replace(",", " ") : "Kérem, hogy itt a főkönyvi kivonaton adja meg a számlaszámokat.");
                pt_i.Content = "Pénztár: " + (penztar_feltetel.Length > 1 ? penztar_feltetel.Replace(" or fk =", "") : "Kérem, hogy itt a főkönyvi kivonaton adja meg a számlaszámokat.");

                // FizMod selects the payment matching basis. The older value "True" is rewritten
                // in the database to "Szlasz" and ticks that box. Only "Szlasz" and "MI" also set
                // adat_kapcsolo, and those checks compare the value read before the rewrite.
                var FizMod = _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'FizMod'").FirstOrDefault();
                if (FizMod == "True")
                {
                    _context.Database.ExecuteSqlCommand("UPDATE AlapBeallitas SET Ertek = 'Szlasz' WHERE Megnevezes = 'FizMod'");
                    szamlaszam_chk.IsChecked = true;
                }
                if (FizMod == "Szlasz")
                {
                    szamlaszam_chk.IsChecked = true;
                    adat_kapcsolo = "Szlasz";
                }
                if (FizMod == "MI")
                {
                    Mi_chk.IsChecked = true;
                    adat_kapcsolo = "MI";
                }

                // The MerlegSema row holds a boolean as text. Boolean.TryParse ignores case, so
                // "true" and "True" both tick the box; any other text unticks it, and a missing
                // row leaves the box as XAML set it.
                var dokTorlesErtek = _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'MerlegSema'").FirstOrDefault();
                if (dokTorlesErtek != null)
                {
                    bool dokTorles;
                    if (Boolean.TryParse(dokTorlesErtek, out dokTorles) && dokTorles)
                        TorlesChk.IsChecked = true;
                    else
                        TorlesChk.IsChecked = false;
                }

                // Első Belépés
                if (elso_belepes)
                {
                    // Teljes Eljárás felvitele
                    TaroltEljarasok.EljarasokMentese(_context);


                    // Automatikus frissítő első futása
                    try
                    {
                        using (_contextCegek = new ContextCegek(Felvitel_Cegek.ConnstringCegek))
                        {
                            // Update trigger on first login: with exactly one registered company
                            // and a connection string containing "30001", the user is told an
                            // update is coming and RunUpdate runs. Every exception in this step is
                            // swallowed so that the login continues.
                            if (_contextCegek.Ugyfelek.Count() == 1)
                            {
                                KurzorWait();
                                if (Felvitel_Cegek.Connstring.Contains("30001"))
                                {
                                    KurzorNull();
                                    CustomMessageBox.ShowOK("Újabb verzió érhető el, ezért frissíteni fogom a programot. A frissítés befejezése után bezárom ezt az ablakot, majd a kezdéshez indítsa el újra a programot!", "", "Rendben");
                                    RunUpdate();
                                }
                                KurzorNull();
                            }
                        }
                    }
                    catch { }
                }
                else
                {
                    //Minden alkalommal ellenőrzi, hogy létezik-e a taroltgyakenek nevezett eljárás, és ha nem létezik akkor felveszi
                    if (_context.Database.SqlQuery<int>("SELECT Count(name) FROM sys.procedures WHERE type = 'P' and name = 'B_005y'").FirstOrDefault() == 0)
                    {
                        // On later logins the procedures are stored again only when B_005y is
                        // missing from sys.procedures, so that one procedure serves as the marker
                        // for the whole set.
                        TaroltEljarasok.EljarasokMentese(_context);
                    }
                }

                // Initialize runs under a wait cursor. elso_belepes is cleared afterwards so the
                // first-login work runs only once per process.
                KurzorWait();
                Initialize();
                KurzorNull();
                e.Handled = true;
                elso_belepes = false;
            }
            else
            {
                // The shutdown is queued with BeginInvoke, so it runs after this handler returns
                // instead of in the middle of event routing.
                this.Dispatcher.BeginInvoke((Action)(() => Application.Current.Shutdown()));
            }
        }

        /// <summary>
        /// After the settings dialog closes, reapplies the chosen theme. It loads the style
        /// dictionary named by Settings.Style and binds to the colour key Beallitas._temaSzine. The
        /// hover colour is looked up under "Light" plus that key, so a key K needs a resource
        /// "LightK"; FindResource throws if the loaded dictionary lacks it.
        /// </summary>
        private void Megjelenes_Click(object sender, RoutedEventArgs e)
        {
            var controller = new Beallitas
            {
                Owner = this
            };
            controller.ShowDialog();
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new Uri("/Ixnenex;component/Styles/" + Properties.Settings.Default.Style + ".xaml", UriKind.Relative);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(dict);
            viewModel = new Model.ViewModel
            {
                FontSize = Properties.Settings.Default.AlapBetuMeret
            };
            this.windowsborder.SetResourceReference(Control.BorderBrushProperty, Beallitas._temaSzine);
            this.windowtitle.SetResourceReference(Control.BackgroundProperty, Beallitas._temaSzine);
            Style CloseBtn = new Style(typeof(Button), CloseButton.Style);
            Trigger tr = new Trigger { Property = IsMouseOverProperty, Value = true };
            tr.Setters.Add(new Setter { Property = BackgroundProperty, Value = FindResource("Light" + Beallitas._temaSzine) });
            CloseBtn.Triggers.Add(tr);
            MinimizeButton.Style = CloseBtn;
            MaximizeButton.Style = CloseBtn;
            CloseButton.Style = CloseBtn;
            Megjelenes.Style = CloseBtn;
        }

        /// <summary>
        /// Saves geometry and state in WPF units; LoadWindowPosition reads them back at the next
        /// start.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            userPrefs.WindowHeight = Height;
            userPrefs.WindowWidth = Width;
            userPrefs.WindowTop = Top;
            userPrefs.WindowLeft = Left;
            userPrefs.WindowState = WindowState;
            userPrefs.Save();
        }

        /// <summary>
        /// Returns true only if opening the address succeeds. The stream is disposed right away,
        /// and any exception, including a DNS or TLS failure, gives false.
        /// </summary>
        private bool CheckConnection()
        {
            try
            {
                using (var client = new WebClient())
                {
                    using (client.OpenRead("https://www.version-check.example/ProgramVerzio.html"))
                    { return true; }
                }
            }
            catch { return false; }
        }


        /// <summary>
        /// SelectionChanged also fires while XAML initializes. The IsLoaded check keeps the handler
        /// from running then and overwriting the text loaded from settings.
        /// </summary>
        private void Server_valaszto_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!Server_valaszto.IsLoaded)
                return;

            // Index 0 is the local LocalDb instance, which needs no credentials and cannot be
            // browsed. Any other index turns on network browsing and the user name and password
            // fields.
            if (Server_valaszto.SelectedIndex == 0)
            {
                Sql_servers.Text = "(LocalDb)\\sinf";
                szerv_lek_Button.IsEnabled = false;
                szerv_felhaszn_neve_grid.Visibility = Visibility.Hidden;
                jelszo_grid.Visibility = Visibility.Hidden;
            }
            else
            {
                szerv_lek_Button.IsEnabled = true;
                szerv_felhaszn_neve_grid.Visibility = Visibility.Visible;
                jelszo_grid.Visibility = Visibility.Visible;
            }
        }

        private void Kilepes(object sender, RoutedEventArgs e)
        {
            // Close goes through Window_Closing, which saves the geometry, and then OnClosed,
            // which shuts the application down.
            Close();
        }

        #endregion "Alap Menü"

        private void Got_focus(object sender, RoutedEventArgs e)
        {
            // Runs the licence check again only while no earlier run has finished without an
            // exception.
            if (!liszensz_ellenorizve)
            {
                LiszenszEllenorzes();
            }
        }

        #region "Menü call függvények"

        /// <summary>
        /// Same pattern as the other menu handlers: open only while the flag is false, set the
        /// flag, then show the window non-modally so the main window stays usable.
        /// </summary>
        private void SzlavazTetelKiugro_Click(object sender, RoutedEventArgs e)
        {
            if (!SzlavazTetelKiugroOpen)
            {
                SzlavazTetelKiugro szlavazTetelKiugro = new SzlavazTetelKiugro
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                SzlavazTetelKiugroOpen = true;
                szlavazTetelKiugro.Show();
            }
        }

        private void KiugroSzallitok_Click(object sender, RoutedEventArgs e)
        {
            if (!KiugroSzallitokOpen)
            {
                Elemzes_KiugroSzallitok elemzes_KiugroSzallitok = new Elemzes_KiugroSzallitok
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                KiugroSzallitokOpen = true;
                elemzes_KiugroSzallitok.Show();
            }
        }

        private void RitkaTermekek_Click(object sender, RoutedEventArgs e)
        {
            if (!RitkaTermOpen)
            {
                // Gets the shared company context, so it works on the same tracked entities as
                // this window.
                Elemzes_RitkaSzoveg elemzes_RitkaSzoveg = new Elemzes_RitkaSzoveg(_context)
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                RitkaTermOpen = true;
                elemzes_RitkaSzoveg.Show();
            }
        }

        private void Lekerdezes_FolyamatosSzolg_click(object sender, RoutedEventArgs e)
        {
            if (!LekerdezesFolyamatosSzolgOpen)
            {
                Lekerdezes_FolyamatosSzolg lekerdezes_FolyamatosSzolg = new Lekerdezes_FolyamatosSzolg
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                LekerdezesFolyamatosSzolgOpen = true;
                lekerdezes_FolyamatosSzolg.Show();
            }
        }

        private void LekerdezesBizszam_Click(object sender, RoutedEventArgs e)
        {
            if (!LekerdezesBizonylatszam)
            {
                Lekerdezes_Bozonylatszam lekerdezes_Bozonylatszam = new Lekerdezes_Bozonylatszam
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                LekerdezesBizonylatszam = true;
                lekerdezes_Bozonylatszam.Show();
            }
        }

        private void LekerdezesBizszamAlter_Click(object sender, RoutedEventArgs e)
        {
            if (!LekerdezesBizonylatszamAlter)
            {
                Lekerdezes_BozonylatszamAlter lekerdezes_BozonylatszamAlter = new Lekerdezes_BozonylatszamAlter
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                LekerdezesBizonylatszamAlter = true;
                lekerdezes_BozonylatszamAlter.Show();
            }
        }

        private void Teljesseg_a_Konyvelesben_Click(object sender, RoutedEventArgs e)
        {
            if (!Teljesseg_a_Konyvelesben)
            {
                SzlavazOnline szlavazOnline = new SzlavazOnline
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };

                Teljesseg_a_Konyvelesben = true;
                szlavazOnline.Show();
            }
        }

        private void PenztargekImport_click(object sender, RoutedEventArgs e)
        {
            if (!PenztargepekLekerdezese)
            {
                BeolvasasPenztargep beolvasasPenztargep = new BeolvasasPenztargep
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                PenztargepekLekerdezese = true;
                beolvasasPenztargep.Show();
            }
        }

        private void LekerdezesFokonyv_Click(object sender, RoutedEventArgs e)
        {
            if (!LekerdezesFokonyvOpen)
            {
                // Gets the same _context instance, so changes it saves are visible through this
                // window's context and can also be discarded by RollBack here.
                Lekerdezes_Fokonyv lekerdezes_fokonyv = new Lekerdezes_Fokonyv(_context)
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                LekerdezesFokonyvOpen = true;
                lekerdezes_fokonyv.Show();
            }
        }

        /// <summary>
        /// Set to 0 by MerlegEves_click and 1 by MerlegEgyszerusitett_click just before the shared
        /// Lekerdezes_Merleg window is created. Both handlers use MerlegOpen, so only one balance
        /// sheet window can be open at a time.
        /// </summary>
        public static int MerlegTipus = 0;

        private void MerlegEves_click(object sender, RoutedEventArgs e)
        {
            if (!MerlegOpen)
            {
                MerlegTipus = 0;
                Lekerdezes_Merleg lekerdezes_merleg = new Lekerdezes_Merleg
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                MerlegOpen = true;
                lekerdezes_merleg.Show();
            }
        }

        private void MerlegEgyszerusitett_click(object sender, RoutedEventArgs e)
        {
            if (!MerlegOpen)
            {
                MerlegTipus = 1;
                Lekerdezes_Merleg lekerdezes_merleg = new Lekerdezes_Merleg
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                MerlegOpen = true;
                lekerdezes_merleg.Show();
            }
        }

        private void Lekerdezes_AfaBevallas_click(object sender, RoutedEventArgs e)
        {
            if (!AfaOpen)
            {
                Lekerdezes_AfaBevallas lekerdezes_AfaBevallas = new Lekerdezes_AfaBevallas
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                AfaOpen = true;
                lekerdezes_AfaBevallas.Show();
            }
        }

        private void Lekerdezes_Adofolyoszamla_click(object sender, RoutedEventArgs e)
        {
            if (!AdofolyoszlaOpen)
            {
                Lekerdezes_AdoFolyoSzla lekerdezes_AdoFolyoSzla = new Lekerdezes_AdoFolyoSzla
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                AdofolyoszlaOpen = true;
                lekerdezes_AdoFolyoSzla.Show();
            }
        }

        private void Lekerdezes_Szlavaz_click(object sender, RoutedEventArgs e)
        {
            if (!LekerdezesSzlavazOpen)
            {
                // Gets the shared company context like the other context-aware query windows.
                Lekerdezes_Szlavaz lekerdezes_Szlavaz = new Lekerdezes_Szlavaz(_context)
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                LekerdezesSzlavazOpen = true;
                lekerdezes_Szlavaz.Show();
            }
        }

        private void Szamlakeret_Click(object sender, RoutedEventArgs e)
        {
            if (!SzlakeretOpen)
            {
                Felvitel_szamlakeret felvitel_szamlakeret = new Felvitel_szamlakeret
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                SzlakeretOpen = true;
                felvitel_szamlakeret.Show();
            }
        }

        private void Partner_Click(object sender, RoutedEventArgs e)
        {
            if (!LefedettsegOpen)
            {
                Lefedettseg lefedettseg = new Lefedettseg
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                LefedettsegOpen = true;
                lefedettseg.Show();
            }
        }

        private void BankTudas_Click(object sender, RoutedEventArgs e)
        {
            if (!TudasBankOpen)
            {
                // Gets the company context, so its data comes from the currently opened company.
                TudasTarBank tudasTarBank = new TudasTarBank(_context)
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                TudasBankOpen = true;
                tudasTarBank.Show();
            }
        }

        private void Lekerdezes_Egyeb_click(object sender, RoutedEventArgs e)
        {
            if (!LekerdezesEgyebOpen)
            {
                Lekerdezes_Egyeb lekerdezes_Egyeb = new Lekerdezes_Egyeb
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                LekerdezesEgyebOpen = true;
                lekerdezes_Egyeb.Show();
            }
        }

        private void Keszlet_Minta_click(object sender, RoutedEventArgs e)
        {
            if (!KeszletMintaOpen)
            {
                Lekerdezes_Keszlet_Minta lekerdezes_Keszlet_Minta = new Lekerdezes_Keszlet_Minta
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                KeszletMintaOpen = true;
                lekerdezes_Keszlet_Minta.Show();
            }
        }

        private void Windows_Activated(object sender, EventArgs e)
        {
        }

        #endregion "Menü call függvények"

        private async void Update_Click(object sender, RoutedEventArgs e)
        {
            // Mode 1 of the update service; AutoSzlaUpdate_Click uses mode 2 with the same
            // service.
            var updater = new UpdateService();

            bool success = await updater.LetoltesEsTelepites(1);

            // Only a reported success shuts the application down. A failed update leaves the
            // program running unchanged.
            if (success)
            {
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Self-update: downloads a new executable into the Extract folder under local application
        /// data. If the running executable is the installed copy, it is moved aside and the
        /// download copied into its place, and the application exits so the next start runs the new
        /// build. From any other location the download stays in Extract.
        /// </summary>
        private void RunUpdate()
        {
            KurzorWait();
            string appdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string strCmdText1 = System.IO.Path.Combine(appdata + @"\Ixnenex", @"Extract\Ixnenex.exe");
            string strCmdText2 = System.IO.Path.Combine(appdata + @"\Ixnenex", "Ixnenex.exe");

            // Clears Extract so only the new download is there. GetFiles throws if the folder does
            // not exist, and that happens before the try block.
            System.IO.DirectoryInfo downloadedMessageInfo1 = new DirectoryInfo(System.IO.Path.Combine(appdata + @"\Ixnenex", @"Extract"));

            foreach (FileInfo file in downloadedMessageInfo1.GetFiles())
            {
                file.Delete();
            }

            try
            {
                using (var client = new WebClient())
                {
                    // Two fixed machine identifiers get the build from a separate test location
                    // plus a notice; every other machine gets the regular build. A failed download
                    // shows a message, restores the cursor and stops the update.
                    if (ProgGuid.Text == "TESZTGEP-AZONOSITO-1" || ProgGuid.Text == "TESZTGEP-AZONOSITO-2")
                    {
                        client.DownloadFile("https://www.update-host.example/Telproba/Ixnenex.exe", strCmdText1);
                        MessageBox.Show("Teszt letöltés");
                    }
                    else
                    {
                        client.DownloadFile("https://www.update-host.example/Ixnenex.exe", strCmdText1);
                    }
                }
            }
            catch
            {
                CustomMessageBox.ShowOK("Nem találom a frissítőt!", "", "Rendben");
                KurzorNull();
                return;
            }

            // GetEntryAssembly can be null in some hosting cases, so the calling assembly is the
            // fallback for locating the running file.
            var assembly = Assembly.GetEntryAssembly();
            if (assembly == null)
            {
                assembly = Assembly.GetCallingAssembly();
            }

            // The swap runs only when the running executable is exactly the installed path,
            // compared without regard to case.
            if (assembly.Location.ToUpper() == strCmdText2.ToUpper())
            {
                try
                {
                    string dirPath = Path.GetDirectoryName(assembly.Location); // Könyvtár elérési útja
                    string fileNameWithoutExt = Path.GetFileNameWithoutExtension(assembly.Location); // Fájlnév kiterjesztés nélkül
                    string extension = Path.GetExtension(assembly.Location); // Fájl kiterjesztés

                    // The running file is renamed to Name_OldVersion plus its extension. An
                    // earlier copy of that name is deleted first, since File.Move fails when the
                    // target exists. The downloaded build is then copied to the original path.
                    string newFilePath = Path.Combine(dirPath, fileNameWithoutExt + "_OldVersion" + extension);

                    // Ha létezik a régi verzió, töröljük
                    if (File.Exists(newFilePath))
                    {
                        File.Delete(newFilePath);
                    }

                    // Régi verzió átnevezése
                    File.Move(strCmdText2, newFilePath);

                    // Új verzió másolása
                    File.Copy(strCmdText1, strCmdText2, true);

                    // Exits right after the copy so no further code runs from the replaced
                    // executable.
                    Application.Current.Shutdown();
                }
                catch (Exception ex)
                {
                    CustomMessageBox.ShowOK("Nem tudtam a frissítést a következők miatt elvégezni: " + ex.Message, String.Empty, "Rendben");
                }
            }
            KurzorNull();
        }

        private async void AutoSzlaUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Ha fut az autoszlavaz akkor nem lezárni

            if (Process.GetProcessesByName("NAVConnect").Length != 0)
            {
                CustomMessageBox.ShowOK("Először zárja be az AutoSzámlát, majd utána kezdje meg a frissítést. ", "", "Rendben");
                return;
            }
            // The separate invoice tool is installed in its own folder under local application
            // data. The folder is created first so the update service has somewhere to write.
            string appdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string destinationFile = System.IO.Path.Combine(appdata + @"\NAVConnect", @"NAVConnect.exe");
            if (!Directory.Exists(System.IO.Path.Combine(appdata + @"\NAVConnect")))
            {
                Directory.CreateDirectory(System.IO.Path.Combine(appdata + @"\NAVConnect"));
            }
            try
            {
                // Update mode 2 targets that tool. Every exception is swallowed, so the shortcut
                // step below still runs.
                var updater = new UpdateService();
                await updater.LetoltesEsTelepites(2);
            }
            catch
            {
            }

            // Shortcuts are created only when the executable is not at its expected path after the
            // update step.
            if (!File.Exists(destinationFile))
            {
                #region "Parancsikon előállítás"

                // Parancsikon létrehozása
                IShellLink link = (IShellLink)new ShellLink();
                // Both shortcuts point at the tool's executable, with its folder as working
                // directory.
                string strDesktopPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NAVConnect", @"NAVConnect.exe");
                link.SetDescription("AutoSzámla");
                DirectoryInfo directoryInfo = new DirectoryInfo(System.IO.Path.GetDirectoryName(strDesktopPath));
                link.SetWorkingDirectory(directoryInfo.ToString());
                link.SetPath(strDesktopPath);

                IPersistFile file = (IPersistFile)link;
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                // IPersistFile.Save writes the .lnk file. The false argument keeps the saved file
                // from becoming the link object's current file.
                file.Save(System.IO.Path.Combine(desktopPath, "AutoSzamla.lnk"), false);

                // A second link object is needed for the Start Menu, saved under the user's Start
                // Menu Programs folder.
                IShellLink link2 = (IShellLink)new ShellLink();
                link2.SetDescription("AutoSzámla");
                link2.SetPath(strDesktopPath);
                link2.SetWorkingDirectory(directoryInfo.ToString());
                IPersistFile file2 = (IPersistFile)link2;
                string desktopPath2 = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
                file2.Save(System.IO.Path.Combine(desktopPath2 + @"\Programs", "AutoSzamla.lnk"), false);

                #endregion "Parancsikon előállítás"
            }
        }

        private void Szerviz_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation and then only shows a completion message. This method starts
            // no session or process.
            if (CustomMessageBox.ShowYesNo("Erre a szolgáltatásra csak akkor van szükség ha a fejlesztők kérik. Indíthatom a távsegítséget?", "", "Igen", "Nem") == MessageBoxResult.Yes)
            {
                CustomMessageBox.ShowOK("Kész!", "", "Rendben");
            }
        }

        private void Uid_Copy(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clipboard can be held by another process, which surfaces as a COMException.
                // Up to five attempts are made, 100 ms apart, and the loop stops after the first
                // success.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            System.Windows.Clipboard.SetText(ProgGuid.Text);
                        }));

                        break; // Sikeres adat beillesztés, kilépünk a ciklusból
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        // A vágólapot éppen egy másik folyamat használja, várunk egy kicsit, és újra próbálkozunk
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Hiba történt: " + ex.Message + "\n\nStack Trace: " + ex.StackTrace);
            }
            // The confirmation text is set even when all five attempts failed.
            Copy_uzenet.Content = "A program egyedi azonosítója másolva van.";
        }

        private void Uid_paste(object sender, RoutedEventArgs e)
        {
            // The chosen file is copied over any existing licence file. Whether it is valid is
            // decided only by the LiszenszEllenorzes call right after the copy.
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                DefaultExt = ".txt",
                Filter = "txt Files (*.txt)|*.txt|All files (*.*)|*.*"
            };
            if (fileDialog.ShowDialog() == true)
            {
                try
                {
                    // Mentési path
                    string appdata = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                    if (!Directory.Exists(System.IO.Path.Combine(appdata, "IxnenexLiszensz")))
                    {
                        Directory.CreateDirectory(System.IO.Path.Combine(appdata, "IxnenexLiszensz"));
                    }
                    // Same location as the lisz_t_path field, so the licence check reads the file
                    // just copied.
                    string lisz_t_path = System.IO.Path.Combine(appdata, "IxnenexLiszensz", "_Licence.txt");

                    // Fájl kijelölése és mentés
                    File.Copy(fileDialog.FileName, lisz_t_path, true);
                    LiszenszEllenorzes();
                }
                catch (Exception exc)
                {
                    CustomMessageBox.ShowOK("Nem tudtam tudtam a liszenszfájlt elmenteni a következő miatt: " + exc.Message, "", "Értem");
                }
            }
        }

        #region "Szerviz beállítások"

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's absolute URI with the system's default handler.
            Process.Start(e.Uri.AbsoluteUri);
        }

        private void SqlServerLekerezes_Click(object sender, RoutedEventArgs e)
        {
            // Switches to the remote option so the credential fields show. Each found instance is
            // listed as "Server\Instance"; a default instance with an empty InstanceName appears
            // as "Server\".
            Server_valaszto.SelectedIndex = 1;
            // Retrieve the enumerator instance and then the data.
            SqlDataSourceEnumerator instance = SqlDataSourceEnumerator.Instance;
            System.Data.DataTable table = instance.GetDataSources();
            Sql_servers.Items.Clear();
            foreach (DataRow row in table.Rows)
            {
                Sql_servers.Items.Add($"{row["ServerName"]}\\{row["InstanceName"]}");
            }
            Sql_servers.SelectedIndex = 0;
        }

        private void SzerverMentes_Click(object sender, RoutedEventArgs e)
        {
            // Settings take effect only at the next start, because the company contexts are built
            // from them at login.
            if (Sql_servers.Text == "(LocalDb)\\sinf")
            {
                Properties.Settings.Default.DSource = "(LocalDb)\\sinf";
                Properties.Settings.Default.Save();
                CustomMessageBox.ShowOK("A beállításokat elmentettem. A program következő indításakor fognak életbe lépni.", "", "Értem");
            }
            else
            {
                Properties.Settings.Default.DSource = Sql_servers.Text;
                Properties.Settings.Default.UserId = Felhsznalonev_txt.Text;
                Properties.Settings.Default.Passw = Jelszo_txt.Password.Trim();
                // For a remote server, both user name and password are required. Otherwise nothing
                // is saved to disk, although the values are already set on the in-memory settings
                // object.
                if (string.IsNullOrEmpty(Properties.Settings.Default.UserId) || string.IsNullOrEmpty(Properties.Settings.Default.Passw))
                {
                    CustomMessageBox.ShowOK("Nem adta meg a felhasználó nevét vagy a jelszót.", "", "Értem");
                }
                else
                {
                    Properties.Settings.Default.Save();
                    CustomMessageBox.ShowOK("A beállításokat elmentettem. A program következő indításakor fognak életbe lépni.", "", "Értem");
                }
            }
        }

        #endregion "Szerviz beállítások"

        private void Jelszo_Ment_Click(object sender, RoutedEventArgs e)
        {
            // Both confirmation pairs must match before anything else is checked.
            if (KonyvJelszo_txt.Password != KonyvJelszoIsmet_txt.Password)
            {
                CustomMessageBox.ShowOK("A megadott jelszavak nem azonosak.", "", "Értem");
                return;
            }

            if (emailcim1_txt.Text != emailcim2_txt.Text)
            {
                CustomMessageBox.ShowOK("A megadott email címek nem azonosak.", "", "Értem");
                return;
            }

            // Nothing happens unless user name, password and email are all given; no message
            // explains a silent return.
            if (!string.IsNullOrEmpty(KonyvFelhszn_txt.Text) && !string.IsNullOrEmpty(KonyvJelszo_txt.Password) && !string.IsNullOrEmpty(emailcim1_txt.Text))
            {
                //Adatbázisba vitel
                _contextCegek = new ContextCegek(Felvitel_Cegek.ConnstringCegek);
                string kodolt_jelszo_1 = Felvitel_Cegek.Encrypt(KonyvJelszo_txt.Password);
                // The duplicate check looks at the user-and-password pair, so the same user name
                // with another password is stored as a new row. The check can only find a match if
                // Felvitel_Cegek.Encrypt gives the same output for the same input.
                if (_contextCegek.Users.Where(
                x => x.Felhaszn == KonyvFelhszn_txt.Text
                && x.Jelszo == kodolt_jelszo_1).FirstOrDefault() == null)
                {
                    string kodolt_jelszo = Felvitel_Cegek.Encrypt(KonyvJelszo_txt.Password);
                    var users = new List<Users>
                        {
                            new Users
                            {
                                Felhaszn = KonyvFelhszn_txt.Text,
                                Jelszo = kodolt_jelszo
                            }
                        };
                    _contextCegek.Users.AddRange(users);
                    // The email address is kept only in application settings, not in the Users
                    // row.
                    Properties.Settings.Default.Elfemail = emailcim1_txt.Text;
                    Properties.Settings.Default.Save();
                    _contextCegek.SaveChanges();
                    CustomMessageBox.ShowOK("A felhasználót elmentettem.", "", "Értem");
                }
                else
                {
                    CustomMessageBox.ShowOK("Már van ilyen felhasználó és jelszó páros.", "", "Értem");
                }
            }
        }

        //##################### Lekerdezések folytatása ######################################################
        private void Vezerlopult_click(object sender, RoutedEventArgs e)
        {
            if (!AtnevezesOpen)
            {
                Beolvasas_Atnevez beolvasas_Atnevez = new Beolvasas_Atnevez
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                AtnevezesOpen = true;
                beolvasas_Atnevez.Show();
            }
        }

        private void Targyi_click(object sender, RoutedEventArgs e)
        {
            if (!Targyi)
            {
                // Unlike the other windows, this one opens maximized.
                TargyiEszkoz targyiEszkoz = new TargyiEszkoz
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                    WindowState = WindowState.Maximized
                };
                Targyi = true;
                targyiEszkoz.Show();
            }
        }

        private void Kilepes_click(object sender, RoutedEventArgs e)
        {
            // Calls Shutdown directly instead of Close, so it does not go through this window's
            // Close call.
            Application.Current.Shutdown();
        }

        private void AdatatvetelDatafileHelye_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog file_dialog = new OpenFileDialog();

            // Sets the file filter by import method. Methods not listed here keep the dialog's
            // default filter.
            if (Modszer_valaszto.SelectedValue == null)
            {
                CustomMessageBox.ShowOK("Válasszon egy adatátvételi módszert.", "", "Értem");
                return;
            }

            if (Modszer_valaszto.SelectedValue.ToString() == "DataTransfer")
            {
                file_dialog.DefaultExt = ".xlsx";
                file_dialog.Filter = "XLSX Files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            }
            if (Modszer_valaszto.SelectedValue.ToString() == "Audit XML")
            {
                file_dialog.DefaultExt = ".xml";
                file_dialog.Filter = "XML Files (*.xml)|*.xml|All files (*.*)|*.*";
            }
            if (Modszer_valaszto.SelectedValue.ToString() == "Navision" || Modszer_valaszto.SelectedValue.ToString() == "SAP B. ONE" || Modszer_valaszto.SelectedValue.ToString() == "Novitax" || Modszer_valaszto.SelectedValue.ToString() == "sERPA")
            {
                file_dialog.DefaultExt = ".txt";
                file_dialog.Filter = "TXT Files (*.txt)|*.txt|All files (*.*)|*.*";
            }

            if (file_dialog.ShowDialog() == true)
            {
                DataFileHelye.Text = file_dialog.FileName;
            }
        }

        /// <summary>
        /// Import flow. It checks that a file is chosen and not locked, saves the path (Prop10) and
        /// method (Prop12), empties adat, runs the import, reloads the grid and reports the result.
        /// For every licence type except 6, an import over 900000 rows is rolled back by emptying
        /// adat and Fok.
        /// </summary>
        private async void Adatatvetel_Click(object sender, RoutedEventArgs e)
        {
            if (DataFileHelye.Text == "")
            {
                CustomMessageBox.ShowOK("Először válassza ki az adatátvétel módszerét és válasszon ki annak a fájlnak a helyét, amit be szeretne olvasni.", "", "Értem");
            }
            else
            {
                // IsFileLocked also returns true for a missing file, so a wrong path shows the
                // "close the file" message.
                FileInfo file = new FileInfo(DataFileHelye.Text);

                if (IsFileLocked(file))
                {
                    CustomMessageBox.ShowOK("Az adatátvétel előtt zárja be a fájlt", "", "Értem");
                }
                else
                {
                    var adatatvetel = _context.AlapBeallitas.Where(b => b.Megnevezes == "Prop10").FirstOrDefault();

                    // Paths over 250 characters are rejected before anything is saved. The Prop10
                    // row was read just above and is used directly, so the company database must
                    // contain it.
                    if (DataFileHelye.Text.Length > 250)
                    {
                        CustomMessageBox.ShowOK("Túl hosszú az elérési útvonal és ezt nem tudom kezelni. Kérem, rakja át a fájlt egy olyan mappába, ahol a teljes elérési út nem haladja meg a 250 karaktert.", "", "Értem");
                        return;
                    }
                    else
                    {
                        adatatvetel.Ertek = DataFileHelye.Text;
                    }
                    _context.SaveChanges();
                    KurzorWait();
                    // Stores the method after the path, with a separate SaveChanges, so both
                    // settings are saved before the import starts.
                    _context.AlapBeallitas.Where(b => b.Megnevezes == "Prop12").FirstOrDefault().Ertek = Modszer_valaszto.SelectedValue.ToString();
                    _context.SaveChanges();

                    try // Naygos adatokhoz
                    {
                        // adat is emptied before every import. A failure only shows a message and
                        // the import still runs.
                        _context.Database.ExecuteSqlCommand("Truncate table [dbo].[adat]");
                    }
                    catch
                    {
                        CustomMessageBox.ShowOK("Nem tudtam az adattáblákat inicializálni. ", "", "Értem");
                    }

                    // The import is queued on the UI dispatcher at Background priority, so the
                    // wait cursor and pending layout are drawn first. Awaiting the operation
                    // resumes here once it finishes, but the import itself still runs on the UI
                    // thread. An empty hiba_szovege means success.
                    string hiba_szovege = "";

                    // Aszinkron művelet
                    await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        hiba_szovege = AdatImp.AdatokImportalasa("", _context);
                    }), System.Windows.Threading.DispatcherPriority.Background);

                    KurzorNull();

                    // Error path: the grid is reloaded through the context, which keeps the values
                    // of entities it already tracks.
                    if (hiba_szovege != "")
                    {
                        CustomMessageBox.ShowOK(hiba_szovege, "", "Értem");
                        tetelekDataGrid.ItemsSource = null;
                        tetelekDataGrid.ItemsSource = _context.Fok.ToList();
                    }
                    else
                    {
                        // Success path: Database.SqlQuery returns untracked objects straight from
                        // the table, so the grid shows the freshly imported rows and not entities
                        // cached in _context.
                        tetelekDataGrid.ItemsSource = null;
                        tetelekDataGrid.ItemsSource = _context.Database.SqlQuery<Fok>("SELECT * FROM fok").ToList();
                        if (tetelekDataGrid.Items.Count > 0)
                        {
                            tetelekDataGrid.SelectedIndex = 0;
                        }
                        CustomMessageBox.ShowOK("Az adatátvétel elkészült.", "", "Értem");
                    }

                    if (licence_tipus != 6)
                    {
                        var rows = _context.Adat.Count();
                        // Above 900000 adat rows, both adat and Fok are emptied, so the data has
                        // to be imported again under a large-data licence.
                        if (rows > 900000)
                        {
                            _context.Database.ExecuteSqlCommand("Truncate table [dbo].[adat]");
                            _context.Database.ExecuteSqlCommand("Truncate table [dbo].[Fok]");
                            CustomMessageBox.ShowOK("Túl nagy adatállományt próbál beolvasni (a könyvelési kartonok több mint 900 000 sort tartalmaznak). Kérem, vásároljon a nagy adatállományoknak megfelelő licencet.", "", "Értem");
                        }
                    }
                    // Prop7 is set to '1' after every import that got this far, including one
                    // whose tables were just emptied.
                    _context.Database.ExecuteSqlCommand("UPDATE AlapBeallitas SET Ertek = '1' WHERE Megnevezes = 'Prop7'");
                }
            }
        }

        private void Kulonbseg_Click(object sender, RoutedEventArgs e)
        {
            // Comparison run: the chosen file must differ from the one stored in Prop10, since the
            // comparison is made against the data already imported.
            if (DataFileHelye.Text == "")
            {
                CustomMessageBox.ShowOK("Először válassza ki az adatátvétel módszerét és válasszon ki annak a fájlnak a helyét, amit be szeretne olvasni.", "", "Értem");
            }
            else
            {
                FileInfo file = new FileInfo(DataFileHelye.Text);

                if (IsFileLocked(file))
                {
                    CustomMessageBox.ShowOK("Az adatátvétel előtt zárja be a fájlt.", "", "Értem");
                }
                else if (_context.AlapBeallitas.Where(b => b.Megnevezes == "Prop10").FirstOrDefault().Ertek == DataFileHelye.Text)
                {
                    CustomMessageBox.ShowOK("Nem választotta ki azt az adatállománnyt, amelyikkel el kell végezni az összehasonlítást.", "", "Értem");
                }
                else
                {
                    // Dispatcher.Invoke from the UI thread runs the lambda immediately. The "h"
                    // argument tells the import routine to produce the comparison instead of
                    // replacing the data.
                    KurzorWait();

                    // Az összehasonlításhoz "h" paramétert küldünk
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        string hiba_szovege = AdatImp.AdatokImportalasa("h", _context);

                        KurzorNull();

                        if (hiba_szovege != "")
                        {
                            CustomMessageBox.ShowOK(hiba_szovege, "", "Értem");
                        }
                        else
                        {
                            CustomMessageBox.ShowOK("A kimutatás elkészült.", "", "Értem");
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Puts tracked entities back to their state as loaded. Modified values are reset to the
        /// originals, added entities are detached and deleted ones restored. This stops a later
        /// SaveChanges from writing edits that were made alongside raw SQL updates.
        /// </summary>
        public void RollBack()
        {
            foreach (var entry in _context.ChangeTracker.Entries().Where(x => !(x.State == EntityState.Unchanged)).ToList())
            {
                switch (entry.State)
                {
                    case EntityState.Modified:
                        entry.CurrentValues.SetValues(entry.OriginalValues);
                        entry.State = EntityState.Unchanged;
                        break;
                    case EntityState.Added:
                        entry.State = EntityState.Detached;
                        break;
                    case EntityState.Deleted:
                        entry.State = EntityState.Unchanged;
                        break;
                }
            }
        }

        private void tetelekDataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Hides internal columns by header name; the cases below then rename and size the
            // visible ones.
            switch (e.Column.Header.ToString())
            {
                case "tem":
                    e.Column.Visibility = Visibility.Hidden;
                    break;

                case "fszla":
                    e.Column.Visibility = Visibility.Hidden;
                    break;

                case "valtozott":
                    e.Column.Visibility = Visibility.Hidden;
                    break;

                case "fk1":
                    e.Column.Visibility = Visibility.Hidden;
                    break;

                case "fkn1":
                    e.Column.Visibility = Visibility.Hidden;
                    break;

                case "nit":
                    e.Column.Visibility = Visibility.Hidden;
                    break;
            }

            if (e.PropertyName == "db")
            {
                e.Column.Width = 75;
                e.Column.Header = "Tételszám";
            }
            if (e.PropertyName == "fk")
            {
                e.Column.Width = 100;
                e.Column.Header = "FőkönyviSzám";
            }
            if (e.PropertyName == "fkn")
            {
                e.Column.Width = 400;
                e.Column.Header = "Megnevezés";
            }
            if (e.PropertyName == "t")
            {
                e.Column.Width = 170;
                e.Column.Header = "Tartozik";
            }
            if (e.PropertyName == "k")
            {
                e.Column.Width = 170;
                e.Column.Header = "Követel";
            }
            if (e.PropertyName == "e")
            {
                e.Column.Width = 170;
                e.Column.Header = "Egyenleg";
            }
            // N0 shows thousands separators and no decimals, rounding the value: 1234567.6 becomes
            // 1,234,568 with the culture's separator. The numeric columns also get the
            // ElementStyle from the grid's resources.
            if (e.PropertyName == "t" || e.PropertyName == "k" || e.PropertyName == "e" || e.PropertyName == "db")
            {
                (e.Column as DataGridTextColumn).Binding.StringFormat = "{0:N0}";
                var dg = (DataGrid)sender;
                if (e.Column is DataGridTextColumn textColumn)
                {
                    textColumn.ElementStyle = dg.Resources["ElementStyle"] as Style;
                }
            }

            // Every generated column is read-only, so the grid cannot edit Fok entities in place.
            e.Column.IsReadOnly = true;

            if (e.PropertyName == "fk")
            {
                var dg = (DataGrid)sender;
                if (e.Column is DataGridTextColumn textColumn)
                {
                    textColumn.ElementStyle = dg.Resources["ElementStyleColor"] as Style;
                }
            }
        }

        /// <summary>
        /// Opens the file with FileShare.None. Any IOException counts as locked;
        /// FileNotFoundException is an IOException, so a missing file is also reported as locked.
        /// Other exception types are not caught here.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            try
            {
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }

            //file is not locked
            return false;
        }

        public void KurzorNull()
        {
            // Goes through the dispatcher so worker threads can call it. On the UI thread, Invoke
            // runs the lambda inline.
            Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                Mouse.OverrideCursor = null;
            }));
        }

        public void KurzorWait()
        {
            Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }));
        }

        private void Navigalas_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (NavigalasPanel.Visibility == Visibility.Visible)
            {
                NavigalasPanel.Visibility = Visibility.Hidden;
            }
            else
            {
                NavigalasPanel.Visibility = Visibility.Visible;
            }
        }

        private void KijeloltSorokOsszege_Click(object sender, RoutedEventArgs e)
        {
            // Sums e over the selected rows with nullable arithmetic. One null e makes the whole
            // sum null, for example 100 + null, and the message then shows an empty string.
            decimal? egyenleg = 0;
            foreach (var row in tetelekDataGrid.SelectedItems)
            {
                Fok fok = row as Fok;
                egyenleg = egyenleg + fok.e;
            }
            CustomMessageBox.ShowOK(string.Format("{0:n2}", egyenleg), "", "Rendben");
        }

        private void Szlavaz_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sz table holds the accounts the statement window reads. It is emptied and
                // refilled with the selected account numbers through a parameterized insert. A
                // failed truncate only shows a message.
                _context.Database.ExecuteSqlCommand("Truncate table [dbo].[sz]");
            }
            catch
            {
                CustomMessageBox.ShowOK("Nem tudtam az utasítást végrehajtani. ", "", "Értem");
            }

            foreach (var row in tetelekDataGrid.SelectedItems)
            {
                Fok fok = row as Fok;
                _context.Database.ExecuteSqlCommand("Insert into Sz Values(@fk)",
                    new SqlParameter { ParameterName = "fk", Value = fok.fk });
            }
            NavigalasPanel.Visibility = Visibility.Hidden;
            SzlavazKivonat szlavazKivonat = new SzlavazKivonat
            {
                ShowInTaskbar = true,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
            };
            // Shown without checking the flag first, so every click opens a new statement window.
            LordebexKivonatOpen = true;
            szlavazKivonat.Show();
        }

        private void TetelSzlavaz_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _context.Database.ExecuteSqlCommand("Truncate table [dbo].[sz]");
            }
            catch
            {
                CustomMessageBox.ShowOK("Nem tudtam az utasítást végrehajtani. ", "", "Értem");
            }
            // Saves pending context changes before the inserts, so they are not mixed with the new
            // sz rows.
            _context.SaveChanges();
            foreach (var row in tetelekDataGrid.SelectedItems)
            {
                Fok fok = row as Fok;
                _context.Database.ExecuteSqlCommand("Insert into Sz Values(@fk)",
                    new SqlParameter { ParameterName = "fk", Value = fok.fk });
            }
            NavigalasPanel.Visibility = Visibility.Hidden;
            SzlavazTetel szlavazTetel = new SzlavazTetel("", "")
            {
                ShowInTaskbar = true,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
            };
            LordebexTetelOpen = true;
            szlavazTetel.Show();
        }

        //##################### Bizonylatok ######################################################
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from child selectors, so events from combo boxes inside
            // the tabs are ignored. Events before the window loads are ignored too, and for
            // licence types 4 and 5 also those before the bookkeeping and documents tabs load.
            if (!this.IsLoaded || ((licence_tipus == 4 || licence_tipus == 5) && !Konyveles.IsLoaded) || ((licence_tipus == 4 || licence_tipus == 5) && !bizonylatok.IsLoaded) || (e.OriginalSource is ComboBox || e.Source is ComboBox))
            {
                return;
            }

            try
            {
                // When no working year is known, the year that occurs most often in adat is used,
                // taken as the first four characters of dt. If 800 rows share one year and 30 the
                // next, the first wins. The result is written to the Penzegyseg row, and any error
                // is ignored.
                if (String.IsNullOrEmpty(aktualYear))
                {
                    var ev = _context.AlapBeallitas.Where(x => x.Megnevezes == "Penzegyseg").FirstOrDefault();
                    if (ev != null)
                    {
                        aktualYear = _context.Database.SqlQuery<string>("SELECT TOP (1) SUBSTRING(dt,1,4) FROM [adat] group by SUBSTRING(dt,1,4) order by count(*) DESC").FirstOrDefault();
                        ev.Ertek = (aktualYear != null) ? aktualYear : "";
                        _context.SaveChanges();
                    }
                }
            }
            catch
            { }

            if (Konyveles.IsSelected)
            {
                navigalas.Visibility = Visibility.Visible;
            }
            if (bizonylatok.IsSelected)
            {
                //Ellenőrizzük, hogy a Info_kezd text üres-e. Ha tartalmaz adatot, akkor feltételezzük, hogy az Initialize már lefutott.
                if ((Info_dt_kezd.Text == "" && Info_bizdt_kezd.Text == ""))
                {
                    // Initialize runs on the documents tab only while both start-date fields are
                    // still empty, so the queries run once per opened company.
                    KurzorWait();
                    Initialize();
                    KurzorNull();
                }
            }
            // The documentation tab reseeds the standard fields and reloads both lists every time
            // it is selected.
            if (Doku.IsSelected)
            {
                navigalas.Visibility = Visibility.Hidden;
                KurzorWait();
                AlapadatokBeszurasa();
                UgyfeladatokLekerdezese();
                KurzorNull();
            }
            if (liszensz.IsSelected)
            {
                navigalas.Visibility = Visibility.Hidden;
                // Prefills the request form from the Konyvelo record once per window, while the
                // name field is still empty.
                if (string.IsNullOrEmpty(Ceg_Neve.Text))
                {
                    try
                    {
                        var csv_ceg = _context.AlapBeallitas.Where(b => b.Megnevezes == "Konyvelo").FirstOrDefault();
                        if (!string.IsNullOrEmpty(csv_ceg.Ertek))
                        {
                            // The record is ']'-separated: name, address, tax number, phone,
                            // email, licence type, then the request marker. A record with fewer
                            // than six parts throws an index error, which the empty catch ignores.
                            string[] adatok = csv_ceg.Ertek.Split(']');
                            Ceg_Neve.Text = adatok[0];
                            Ceg_Cim.Text = adatok[1];
                            Adoszam.Text = adatok[2];
                            Telefonszam.Text = adatok[3];
                            Email_cim.Text = adatok[4];
                            foreach (ComboBoxItem item in Tipus_valaszto.Items)
                            {
                                if (item.Content.ToString() == adatok[5])
                                {
                                    Tipus_valaszto.SelectedItem = item;
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    { }
                }
            }
            if (Rendszer.IsSelected)
            {
                navigalas.Visibility = Visibility.Hidden;
            }
        }

        private void Initialize()
        {
            // Date ranges as stored in adat.dt text, ordered as text. Invoice dates use SQL Server
            // CONVERT style 102, which gives yyyy.mm.dd. The error count is the number of rows in
            // BeolvSzamlakKimarad.
            Info_dt_kezd.Text = _context.Database.SqlQuery<string>("SELECT TOP(1) dt FROM adat Order by dt").FirstOrDefault();
            Info_dt_zar.Text = _context.Database.SqlQuery<string>("SELECT TOP(1) dt FROM adat Order by dt Desc").FirstOrDefault();

            Info_bizdt_kezd.Text = _context.Database.SqlQuery<string>("SELECT TOP(1) CONVERT(VARCHAR(20),Szladatum,102) FROM BeolvSzamlak Order by Szladatum ").FirstOrDefault();
            Info_bizdt_zar.Text = _context.Database.SqlQuery<string>("SELECT TOP(1) CONVERT(VARCHAR(20),Szladatum,102) FROM BeolvSzamlak Order by Szladatum Desc").FirstOrDefault();
            Info_letolt_hibaszam.Text = _context.Database.SqlQuery<int>("SELECT Count(BeolvSzamlakKimaradId) FROM BeolvSzamlakKimarad ").FirstOrDefault().ToString();
        }

        private void AlapadatokBeszurasa()
        {
            //Ha nincs ilyen mezõ létrehozzuk õket
            if (_context.Database.SqlQuery<int>("SELECT Count(*) FROM File_mentes where DataQuestion = N'Figyelembe vett időszak (előzetes)'").FirstOrDefault() == 0)
            {
                // Before reseeding, all rows with MunkaProgId -1 are marked for removal. The
                // removal is only pending until SaveChanges, which runs after the raw INSERT, so
                // it deletes the old entities loaded here and not the rows just inserted. ToList
                // never returns null, so the check below always passes.
                var deletefile = _context.File_mentes.Where(x => x.MunkaProgId == -1).ToList();
                if (deletefile != null)
                {
                    _context.File_mentes.RemoveRange(deletefile);
                }
                // The standard client, auditor and VAT fields are inserted in one statement. Their
                // presence is judged by one marker question, so a partial set with that marker
                // present is not completed.
                _context.Database.ExecuteSqlCommand(@"
                INSERT INTO File_mentes (OriginalName, MunkaProgId, DocType, DataQuestion, MegjLatszik)
                VALUES
                ('Ugyfel', -1, 1, N'Könyvelőprogram', 0),
                ('Ugyfel', -1, 1, N'Webcím', 0),
                ('Ugyfel', -1, 1, N'Email cím', 0),
                ('Ugyfel', -1, 1, N'Telefon', 0),
                ('Ugyfel', -1, 1, N'Figyelembe vett időszak (előzetes)', 0),
                ('Ugyfel', -1, 1, N'A beszámoló fordulónapja (előzetes)', 0),
                ('Ugyfel', -1, 1, N'Lényegesség alapja (előzetes)', 0),
                ('Ugyfel', -1, 1, N'Lényegesség alap összege (előzetes)', 0),
                ('Ugyfel', -1, 1, N'Korrekció % (előzetes)', 0),
                ('Ugyfel', -1, 1, N'Korrekció értéke (előzetes)', 0),
                ('Ugyfel', -1, 1, N'Átfogó lényegesség % (előzetes)', 0),
                ('Ugyfel', -1, 1, N'Átfogó lényegesség értéke (előzetes)', 0),
                ('Ugyfel', -1, 1, N'Módosító tényezők % (előzetes)', 0),
                ('Ugyfel', -1, 1, N'Módosító tényezőkkel korrigált érték (előzetes)', 0),
                ('Ugyfel', -1, 1, N'Végrehajtási lényegesség % (előzetes)', 0),
                ('Ugyfel', -1, 1, N'Végrehajtási lényegesség értéke (előzetes)', 0),
                ('Ugyfel', -1, 1, N'Egyedileg jelentős tétel % (előzetes)', 0),
                ('Ugyfel', -1, 1, N'Egyedileg jelentős tétel összege (előzetes)', 0),
                ('Ugyfel', -1, 1, N'E. elhanyagolható hiba % (előzetes)', 0),
                ('Ugyfel', -1, 1, N'E. elhanyagolható hiba értéke (előzetes)', 0),
                ('Ugyfel', -1, 1, N'Figyelembe vett időszak', 0),
                ('Ugyfel', -1, 1, N'A beszámoló fordulónapja', 0),
                ('Ugyfel', -1, 1, N'Lényegesség alapja', 0),
                ('Ugyfel', -1, 1, N'Lényegesség alap összege', 0),
                ('Ugyfel', -1, 1, N'Korrekció %', 0),
                ('Ugyfel', -1, 1, N'Korrekció érték', 0),
                ('Ugyfel', -1, 1, N'Átfogó lényegesség %', 0),
                ('Ugyfel', -1, 1, N'Átfogó lényegesség értéke', 0),
                ('Ugyfel', -1, 1, N'Módosító tényezők %', 0),
                ('Ugyfel', -1, 1, N'Módosító tényezőkkel korrigált érték', 0),
                ('Ugyfel', -1, 1, N'Végrehajtási lényegesség %', 0),
                ('Ugyfel', -1, 1, N'Végrehajtási lényegesség értéke', 0),
                ('Ugyfel', -1, 1, N'Egyedileg jelentős tétel %', 0),
                ('Ugyfel', -1, 1, N'Egyedileg jelentős tétel összege', 0),
                ('Ugyfel', -1, 1, N'E. elhanyagolható hiba %', 0),
                ('Ugyfel', -1, 1, N'E. elhanyagolható hiba értéke', 0),
                ('Ugyfel', -1, 1, N'Saját Email', 0),
                ('Ugyfel', -1, 1, N'Egyenlegközlő Szöveg', 0),
                ('Ugyfel', -1, 1, N'Google űrlap cím', 0),
                ('Ugyfel', -1, 1, N'Smtp cím', 0),
                ('Ugyfel', -1, 1, N'Smtp port', 0),
                ('Konyvvizsg', -1, 1, N'Könyvvizsgáló Neve', 0),
                ('Konyvvizsg', -1, 1, N'Könyvvizsgáló Címe', 0),
                ('Konyvvizsg', -1, 1, N'Könyvvizsgáló EngSz.', 0),
                ('Konyvvizsg', -1, 1, N'MinősítésSzerinti EngSz.', 0),
                ('Konyvvizsg', -1, 1, N'Ellenőrizte', 0),
                ('Afa', -1, 1, N'CsoportosÁfaSajátNév', 0),
                ('Afa', -1, 1, N'CsoportosÁfaSajátAsz', 0);");
                _context.SaveChanges();
            }
            //Ha nincs ilyen mezõ létrehozzuk õket
            if (_context.Database.SqlQuery<int>("SELECT Count(*) FROM File_mentes where DataQuestion = N'A cég elnevezése'").FirstOrDefault() == 0)
            {
                // Second block, keyed on another marker. It also covers the case where the first
                // block has just deleted these rows, because this check runs after that
                // SaveChanges.
                _context.Database.ExecuteSqlCommand(@"
                INSERT INTO File_mentes (OriginalName, MunkaProgId, DocType, DataQuestion, MegjLatszik)
                VALUES
                ('Ugyfel',-1,1,N'Cégjegyzékszám: ',0),
                ('Ugyfel',-1,1,N'Cégforma: ',0),
                ('Ugyfel',-1,1,N'Bejegyezve: ',0),
                ('Ugyfel',-1,1,N'A cég elnevezése',0),
                ('Ugyfel',-1,1,N'A cég rövidített elnevezése',0),
                ('Ugyfel',-1,1,N'A cég székhelye',0),
                ('Ugyfel',-1,1,N'A létesítő okirat kelte',0),
                ('Ugyfel',-1,1,N'Főtevékenység',0),
                ('Ugyfel',-1,1,N'A működés befejezésének időpontja',0),
                ('Ugyfel',-1,1,N'A cég jegyzett tőkéje',0),
                ('Ugyfel',-1,1,N'A vezető tisztségviselő(k), a képviseletre jogosult(ak) adatai',0),
                ('Ugyfel',-1,1,N'A vezető tisztségviselő(k), a képviseletre jogosult(ak) adatai',0),
                ('Ugyfel',-1,1,N'A cég statisztikai számjele',0),
                ('Ugyfel',-1,1,N'A cég adószáma',0),
                ('Ugyfel',-1,1,N'A cég pénzforgalmi jelzőszáma',0),
                ('Ugyfel',-1,1,N'A cég elektronikus elérhetősége',0),
                ('Ugyfel',-1,1,N'A cég cégjegyzékszámai',0),
                ('Ugyfel',-1,1,N'A cég hivatalos elektronikus elérhetősége',0),
                ('Ugyfel',-1,1,N'Európai Egyedi Azonosító',0),
                ('Ugyfel',-1,1,N'A tag(ok) adatai',0),
                ('Ugyfel',-1,1,N'A tag(ok) adatai',0),
                ('Ugyfel',-1,1,N'A tag(ok) adatai',0),
                ('Ugyfel',-1,1,N'A tag(ok) adatai',0),
                ('Ugyfel',-1,1,N'A tag(ok) adatai',0),
                ('Ugyfel',-1,1,N'A tag(ok) adatai',0)");
                _context.SaveChanges();
            }
        }

        private void UgyfeladatokLekerdezese()
        {
            //Ugyfel file mentés lekérdzés
            var filementes = _context.File_mentes.Where(x => x.OriginalName == "Ugyfel").ToList();
            foreach (File_mentes adat in filementes)
            {
                _context.Entry(adat).Reload();
            }

            // Setting ItemsSource to null first forces the lists to rebind even when the new list
            // holds the same entities.
            UgyfelAdatokLista.ItemsSource = null;
            UgyfelAdatokLista.ItemsSource = filementes;

            var konyvvizsg = _context.File_mentes.Where(x => x.OriginalName == "Konyvvizsg").ToList();
            KonyvvizsgaloAdatokLista.ItemsSource = null;
            KonyvvizsgaloAdatokLista.ItemsSource = konyvvizsg;
        }

        private void Lekerdezes_AfaBevallas_Osszehasonlítasa_click(object sender, RoutedEventArgs e)
        {
            if (!AfaOsszehasonlitasOpen)
            {
                Lekerdezes_AfaTeszt afa = new Lekerdezes_AfaTeszt(_context)
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                AfaOsszehasonlitasOpen = true;
                afa.Show();
            }
        }

        private void OnlineSzlaImport_click(object sender, RoutedEventArgs e)
        {
            if (!BeolvSzamlakJelOpen)
            {
                Beolvasas_Szamlak_Jel beolvasas_Szamlak = new Beolvasas_Szamlak_Jel
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                BeolvSzamlakJelOpen = true;
                beolvasas_Szamlak.Show();
            }
        }

        private void OnlineSzlaLekerd_click(object sender, RoutedEventArgs e)
        {
            if (!BeolvSzamlakLekOpen)
            {
                Beolvasas_Szamlak_Lek beolvasas_Szamlak_lek = new Beolvasas_Szamlak_Lek("")
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                BeolvSzamlakLekOpen = true;
                beolvasas_Szamlak_lek.Show();
            }
        }

        private void EgyebTetelek_kivalasztasa_click(object sender, RoutedEventArgs e)
        {
            if (!EgyebKivalasztasOpen)
            {
                EgyebTetelek_kivalasztasa egyebTetelek_Kivalasztasa = new EgyebTetelek_kivalasztasa
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };

                EgyebKivalasztasOpen = true;
                egyebTetelek_Kivalasztasa.Show();
            }
        }

        private void BankDig_click(object sender, RoutedEventArgs e)
        {
            if (!BankOpen)
            {
                Beolvasas_Bank beolvasas_Bank = new Beolvasas_Bank
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                BankOpen = true;
                beolvasas_Bank.Show();
            }
        }

        private void Folyoszamla_click(object sender, RoutedEventArgs e)
        {
            if (!FolyoszamlaOsszeallitasOpen)
            {
                Beolvasas_Folyoszamla beolvasas_Folyoszamla = new Beolvasas_Folyoszamla
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                FolyoszamlaOsszeallitasOpen = true;
                beolvasas_Folyoszamla.Show();
            }
        }

        private void Jelentes_click(object sender, RoutedEventArgs e)
        {
            if (!JelentesKivalasztasrol)
            {
                ElemzesJelentes elemzesJelentes = new ElemzesJelentes
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                JelentesKivalasztasrol = true;
                elemzesJelentes.Show();
            }
        }

        private void PanelBezar_Click(object sender, RoutedEventArgs e)
        {
            NavigalasPanel.Visibility = Visibility.Hidden;
        }

        private void KonyvelesiKarton_Click(object sender, RoutedEventArgs e)
        {
            NavigalasPanel.Visibility = Visibility.Hidden;
            // Opens the general query with four empty filters. Each click opens a new window; the
            // flag is only set.
            Lekerdezes_Alltalanos lekerdezes_Alltalanos = new Lekerdezes_Alltalanos("", "", "", "")
            {
                ShowInTaskbar = true,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
            };
            LekerdezesAltalanosOpen = true;
            lekerdezes_Alltalanos.Show();
        }

        private void Feladat_Click(object sender, RoutedEventArgs e)
        {
            // Opened without an open flag, so several scheduler windows can exist at once.
            TaskSchedu task = new TaskSchedu
            {
                ShowInTaskbar = true,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
            };

            task.Show();
        }

        private void OnlineSzlak_Csop_Click(object sender, RoutedEventArgs e)
        {
            if (!OnlineSzlakCsopOpen)
            {
                OnlineSzlak_Csop online = new OnlineSzlak_Csop
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                OnlineSzlakCsopOpen = true;
                online.Show();
            }
        }

        public static void Cursors_Wait()
        {
            // Sets the cursor without the dispatcher, so these static helpers must be called from
            // the UI thread.
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public static void Cursors_Null()
        {
            Mouse.OverrideCursor = null;
        }

        private void AktualEv_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            //Mentés az adatbázisban
            _context.AlapBeallitas.Where(b => b.Megnevezes == "Prop13").FirstOrDefault().Ertek = AktualEv.Text.Trim();
            _context.SaveChanges();
        }

        //#################### SZÁMLÁK ÖSSZEVONÁSA ÉS MEGJELÖLÉSE #########################
        private void SzlakOsszeVonasa_Click(object sender, RoutedEventArgs e)
        {
            // Confirmation comes first; a Yes then toggles the merge panel and focuses the account
            // number field.
            if (CustomMessageBox.ShowYesNo("Ezzel a menüponttal főkönyvi számlaszámokat vonhat össze (tipikusan a külön főkönyvi számlákra könyvelt vevőket és szállítókat). Az összevonással keletkező új számlaszámot és megnevezést önnek kell megadnia a felugró beviteli mezőben.  Indíthatom a frissítést?", "", "Igen", "Nem") == MessageBoxResult.Yes)
            {
                if (SzlaOsszevonas.Visibility == Visibility.Visible)
                {
                    SzlaOsszevonas.Visibility = Visibility.Hidden;
                }
                else
                {
                    SzlaOsszevonas.Visibility = Visibility.Visible;
                    OsszSzlaSzama.Focus();
                }
            }
        }

        private void OsszevonasMegsem_Click(object sender, RoutedEventArgs e)
        {
            SzlaOsszevonas.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Merges the selected ledger accounts into one new account number and name in adat,
        /// rebuilds the drafts, and clears any customer or supplier marking that would now list the
        /// old account numbers.
        /// </summary>
        private void OsszevonasElvegzese_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(OsszSzlaSzama.Text) && !string.IsNullOrEmpty(OsszSzlaNeve.Text))
            {
                // The controls are disabled and UpdateLayout is forced so the wait state is drawn
                // before the long synchronous updates.
                Mouse.OverrideCursor = Cursors.Wait;
                SzlaOsszevonas.IsEnabled = false;
                tetelekDataGrid.IsEnabled = false;
                this.UpdateLayout();
                foreach (var row in tetelekDataGrid.SelectedItems)
                {
                    Fok fok = row as Fok;
                    // Each selected account's rows get the new number and name. pk keeps the first
                    // 19 characters of the old name when it was empty, so the origin of merged
                    // rows stays visible. The {0} placeholders become SQL parameters.
                    string sql = "UPDATE adat SET pk = Case when pk is null or pk = '' Then Substring(fkn,1,19) Else pk end, fk = {0}, fkn = {1} WHERE fk = {2}";
                    _context.Database.ExecuteSqlCommand(sql, OsszSzlaSzama.Text, OsszSzlaNeve.Text, fok.fk);
                }

                // Drafts depend on account numbers, so they are rebuilt after all the renames.
                AdatImp.SzamlavazlatokElkeszitese(_context);

                // Drops tracked changes so the following SaveChanges does not write stale entity
                // values over the raw updates.
                RollBack();

                // A new number starting with "3" clears the customer marking (Prop2), and one
                // starting with "4" clears the supplier marking (Prop14), since the stored
                // fragments still name the old accounts.
                if (OsszSzlaSzama.Text.StartsWith("3"))
                {
                    //Eltárolás abeállításokba
                    string sqlup = "UPDATE AlapBeallitas SET Ertek = {0} WHERE Megnevezes = 'Prop2'";
                    _context.Database.ExecuteSqlCommand(sqlup, "");
                    vevo_feltetel = "";
                    vev_i.Content = "Vevők: " + "Kérem, hogy itt a főkönyvi kivonaton adja meg a számlaszámokat.";
                    Mouse.OverrideCursor = null;
                    CustomMessageBox.ShowOK("Az összevonás elkészült! Kérem, hogy jelölje meg ismét a vevőket. (Továbbá ha megcsinálta a Számlaszám megfeleltetést, akkor azt is állítsa be újra.)", "", "Értem");
                }
                if (OsszSzlaSzama.Text.StartsWith("4"))
                {
                    //Eltárolás abeállításokba
                    string sqlup = "UPDATE AlapBeallitas SET Ertek = {0} WHERE Megnevezes = 'Prop14'";
                    _context.Database.ExecuteSqlCommand(sqlup, "");
                    szallito_feltetel = "";
                    szall_i.Content = "Szállítók: " + "Kérem, hogy itt a főkönyvi kivonaton adja meg a számlaszámokat.";
                    Mouse.OverrideCursor = null;
                    CustomMessageBox.ShowOK("Az összevonás elkészült! Kérem, hogy jelölje meg ismét a szállítókat. (Továbbá ha megcsinálta a Számlaszám megfeleltetést, akkor azt is állítsa be újra.)", "", "Értem");
                }

                // The grid and balance are reloaded from Fok. The balance is updated only when the
                // grid has rows.
                tetelekDataGrid.ItemsSource = null;
                tetelekDataGrid.ItemsSource = _context.Fok.ToList();
                if (tetelekDataGrid.Items.Count > 0)
                {
                    tetelekDataGrid.SelectedIndex = 0;
                    Fokonyv_Egyenlege.Content = _context.Fok.Sum(x => x.e);
                }

                RollBack();
                SzlaOsszevonas.Visibility = Visibility.Hidden;
                SzlaOsszevonas.IsEnabled = true;
                tetelekDataGrid.IsEnabled = true;
                tetelekDataGrid.ScrollIntoView(tetelekDataGrid.Items[0]);
                _context.SaveChanges();
            }
            else
            {
                CustomMessageBox.ShowOK("Nem adott meg számlaszámot vagy megnevezést!", "", "Értem");
            }
        }

        private void BanszamlakMegjelolese_Click(object sender, RoutedEventArgs e)
        {
            string bank = "";

            // Builds a LIKE pattern list: accounts 384 and 385 give "'%384%','%385%'" after the
            // trailing comma is cut. An empty selection returns without changing anything.
            foreach (var row in tetelekDataGrid.SelectedItems)
            {
                Fok fok = row as Fok;
                bank += "'%" + fok.fk + "%',";
            }

            if (bank == "")
                return;

            string sql = "UPDATE AlapBeallitas SET Ertek = {0} WHERE Megnevezes = 'Prop5'";
            _context.Database.ExecuteSqlCommand(sql, bank.Substring(0, bank.Length - 1));

            feltetel = "";
            // Same clause-building loop as in Cegek_Megnyitasa, so the static filter matches what
            // was just stored.
            foreach (String a in bank.Substring(0, bank.Length - 1).Split(new char[] { ',' }))
            {
                feltetel += " and sz not like " + a;
            }

            RollBack();

            bank_i.Content = "Bank: " + _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop5'").FirstOrDefault().Replace("%", "").Replace(",", " ");

            CustomMessageBox.ShowOK("Kész!", "", "Értem");
        }

        private void VevokMegjelolese_Click(object sender, RoutedEventArgs e)
        {
            string vevok = "";

            System.Collections.IList items = tetelekDataGrid.SelectedItems;
            int i = 0;
            // Only the first account lacks "or": two accounts give " fk = '311'  or fk = '312' ".
            // An empty selection stores an empty string, which the info label treats as unset at
            // the next load.
            foreach (var row in items)
            {
                Fok fok = row as Fok;
                {
                    vevok = vevok + ((i == 0) ? " fk = '" : " or fk = '") + fok.fk + "' ";
                    i++;
                }
            }

            string sql = "UPDATE AlapBeallitas SET Ertek = {0} WHERE Megnevezes = 'Prop2'";
            _context.Database.ExecuteSqlCommand(sql, vevok);
            vevo_feltetel = vevok;

            RollBack();

            vev_i.Content = "Vevők: " + _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop2'").FirstOrDefault().Replace(" fk =", "");
            CustomMessageBox.ShowOK("Kész!", "", "Értem");
        }

        private void SzallitokMegjelolese_Click(object sender, RoutedEventArgs e)
        {
            string szallitok = "";

            // Every account, the first included, adds " or fk = '...' ", so the stored fragment
            // always starts with " or".
            foreach (var row in tetelekDataGrid.SelectedItems)
            {
                Fok fok = row as Fok;
                {
                    szallitok = szallitok + " or fk = '" + fok.fk + "' ";
                }
            }

            string sql = "UPDATE AlapBeallitas SET Ertek = {0} WHERE Megnevezes = 'Prop14'";
            _context.Database.ExecuteSqlCommand(sql, szallitok);
            szallito_feltetel = szallitok;

            RollBack();

            szall_i.Content = "Szállítók: " + _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop14'").FirstOrDefault().Replace(" or fk =", "");
            CustomMessageBox.ShowOK("Kész!", "", "Értem");
        }

        private void PenztarMegjelolese_Click(object sender, RoutedEventArgs e)
        {
            string penztar = "";

            // Built like the supplier fragment, with a leading " or" on every account, and stored
            // as Prop15.
            foreach (var row in tetelekDataGrid.SelectedItems)
            {
                Fok fok = row as Fok;
                {
                    penztar = penztar + " or fk = '" + fok.fk + "' ";
                }
            }

            string sql = "UPDATE AlapBeallitas SET Ertek = {0} WHERE Megnevezes = 'Prop15'";
            _context.Database.ExecuteSqlCommand(sql, penztar);
            penztar_feltetel = penztar;

            RollBack();

            pt_i.Content = "Pénztár: " + _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop15'").FirstOrDefault().Replace(" or fk =", "");
            CustomMessageBox.ShowOK("Kész!", "", "Értem");
        }

        private void szam_osszeg_valaszto_Click(object sender, RoutedEventArgs e)
        {
            // If both boxes are ticked, the MI write runs last and wins. With neither ticked
            // nothing is written.
            if (szamlaszam_chk.IsChecked == true)
            {
                _context.Database.ExecuteSqlCommand("UPDATE AlapBeallitas SET Ertek = 'Szlasz' WHERE Megnevezes = 'FizMod'");
                adat_kapcsolo = "Szlasz";
            }
            if (Mi_chk.IsChecked == true)
            {
                _context.Database.ExecuteSqlCommand("UPDATE AlapBeallitas SET Ertek = 'MI' WHERE Megnevezes = 'FizMod'");
                adat_kapcsolo = "MI";
            }
        }

        private void Segitseg_Click(object sender, RoutedEventArgs e)
        {
            // Leíró elérése
            Process.Start("https://www.videos.example/@help-channel");
        }

        private void DocNyit_Click(object sender, RoutedEventArgs e)
        {
            if (!DokuOpen)
            {
                DokumentNew dokument = new DokumentNew
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                DokuOpen = true;
                dokument.Show();
            }
        }

        private void CegAdatlapMentese_Click(object sender, RoutedEventArgs e)
        {
            // Moving focus to the button first makes a text box that is still being edited push
            // its value to the bound entity before SaveChanges.
            CegadatokMentes_Button.Focus();
            _context.SaveChanges();
            CustomMessageBox.ShowOK("Kész!", "", "Rendben");
        }

        private void UgyfelUjAdat_Click(object sender, RoutedEventArgs e)
        {
            // Adds a custom client field with the same OriginalName, MunkaProgId and DocType as
            // the seeded ones, so UgyfeladatokLekerdezese lists it with them.
            File_mentes nujadat = new File_mentes
            {
                OriginalName = "Ugyfel",
                MunkaProgId = -1,
                DocType = 1,
                DataQuestion = UjParam.Text,
                DataResponse = UjErtek.Text
            };
            _context.File_mentes.Add(nujadat);
            _context.SaveChanges();
            UjParam.Text = "";
            UjErtek.Text = "";
            UgyfeladatokLekerdezese();
        }

        private void Elozo_evi_adatallomyan_click(object sender, RoutedEventArgs e)
        {
            ElozoEv elozoEv = new ElozoEv
            {
                ShowInTaskbar = true,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
            };

            // No flag check here, so each click opens another previous-year window.
            ElozoEvOpen = true;
            elozoEv.Show();
        }

        private void DataRefreshService_DataRefreshed(object sender, EventArgs e)
        {
            try
            {
                // Reseeds and reloads the client data lists whenever the refresh event fires. An
                // exception, for example before any company is open, only shows a message.
                AlapadatokBeszurasa();
                UgyfeladatokLekerdezese();
            }
            catch
            {
                CustomMessageBox.ShowOK("A frissítés folyamatban.", "", "Rendben");
            }
        }

        private void ModositasTreeViewItem(TreeViewItem item, bool engedélyezve)
        {
            // Only items whose header is a Button are changed. A disabled button is drawn gray,
            // and FindResource throws if ThemeForegroundBrush is not in the loaded theme.
            if (item.Header is Button button)
            {
                button.IsEnabled = engedélyezve;

                if (engedélyezve)
                {
                    button.Foreground = (System.Windows.Media.Brush)this.FindResource("ThemeForegroundBrush");
                    // Engedélyezett állapot esetén alapértelmezett szín
                }
                else
                {
                    button.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                    // Letiltott állapot esetén szürke szín
                }
            }
        }

        public void CheckDiskSpace()
        {
            string drivePath = "C";  // A "C" már érvényes meghajtó, nincs szükség ":\" részre."
            // 5_368_709_120 is 5 × 1024³ bytes. Falling below it only shows a warning.
            long minRequiredSpace = 5_368_709_120; // 5 GB

            DriveInfo drive = new DriveInfo(drivePath);

            if (drive.AvailableFreeSpace < minRequiredSpace)
            {
                CustomMessageBox.ShowOK("Nincs elegendő szabad hely a C: meghajtón! Kérjük, szabadítson fel legalább 5 GB-ot.", "", "Rendben");
            }
        }

        /// <summary>
        /// Full licence request. It validates the form, stops if a full request was already sent,
        /// stores the company details with the "V" marker in the Konyvelo setting, then sends the
        /// request and reports the outcome. The button is disabled during the call and re-enabled
        /// in the finally block.
        /// </summary>
        private async void Licence_keres(object sender, RoutedEventArgs e)
        {
            LicenseRequestButton.IsEnabled = false;

            try
            {
                if (Tipus_valaszto.SelectedItem is ComboBoxItem selectedItem)
                {
                    KivalasztottTipus = selectedItem.Content.ToString();
                }
                ProbaJelzo = "V";

                // The placeholder text of the type combo box means no type was chosen.
                if (KivalasztottTipus == "Kérem, válasszon licence típust")
                {
                    CustomMessageBox.ShowOK("Kérem, válassza ki a Licence típusát.", "", "Rendben");
                    return;
                }

                if (string.IsNullOrEmpty(Ceg_Neve.Text))
                {
                    CustomMessageBox.ShowOK("Kérem, adja meg a vállalkozás nevét.", "", "Rendben");
                    return;
                }

                if (string.IsNullOrEmpty(Ceg_Cim.Text))
                {
                    CustomMessageBox.ShowOK("Kérem, adja meg a vállalkozás címét.", "", "Rendben");
                    return;
                }

                if (string.IsNullOrEmpty(Adoszam.Text))
                {
                    CustomMessageBox.ShowOK("Kérem, adja meg a vállalkozás adószámát.", "", "Rendben");
                    return;
                }

                if (string.IsNullOrEmpty(Telefonszam.Text))
                {
                    CustomMessageBox.ShowOK("Kérem, adja meg a vállalkozás telefonszámát.", "", "Rendben");
                    return;
                }

                if (string.IsNullOrEmpty(Email_cim.Text))
                {
                    CustomMessageBox.ShowOK("Kérem, adja meg a vállalkozás email címét.", "", "Rendben");
                    return;
                }

                if (CustomMessageBox.ShowYesNo("Kérem, hogy ellenőrizze le mégegyszer a megadott adatokat, mert javításra már csak a munkatársunk segítségével van lehetőség. Indíthatom az Ideiglenes liszensz igénylést?", "", "Igen", "Nem") == MessageBoxResult.No)
                    return;

                // A record ending in "V" means a full request was already sent. The record is used
                // directly, so a company database without the Konyvelo row throws into the catch
                // below.
                var csv_ceg = _context.AlapBeallitas.Where(b => b.Megnevezes == "Konyvelo").FirstOrDefault();
                if (!string.IsNullOrEmpty(csv_ceg.Ertek)
                    && csv_ceg.Ertek.Substring(csv_ceg.Ertek.Length - 1, 1) == "V")
                {
                    CustomMessageBox.ShowOK("Már igényelt licencet.", "", "Rendben");
                    return;
                }
                // A new record is built from the form. An existing one, for example "...]P" from a
                // temporary request, only has its last character changed to "V", so it keeps the
                // earlier company details even though the request sent below uses the current form
                // values.
                csv_ceg.Ertek = string.IsNullOrEmpty(csv_ceg.Ertek)
                    ? Ceg_Neve.Text + "]" + Ceg_Cim.Text + "]" + Adoszam.Text + "]" + Telefonszam.Text + "]" + Email_cim.Text + "]" + KivalasztottTipus + "]" + ProbaJelzo
                    : csv_ceg.Ertek.Substring(0, csv_ceg.Ertek.Length - 1) + "V";
                _context.SaveChanges();

                LicenseRequestManager manager = new LicenseRequestManager();
                bool success = await manager.SendLicenseRequestAsync(ProgGuid.Text, Ceg_Neve.Text, Ceg_Cim.Text, Adoszam.Text, Telefonszam.Text, Email_cim.Text, KivalasztottTipus, ProbaJelzo);

                if (success)
                {
                    CustomMessageBox.ShowOK("Licenc kérelem sikeresen elküldve! A licenc fájlt a megadott e-mail címre küldjük.", "", "Rendben");
                }
                else
                {
                    CustomMessageBox.ShowOK("A licenc kérelem küldése sikertelen volt. Kérjük ellenőrizze az internet kapcsolatot vagy próbálja újra később.", "", "Rendben");
                }
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK($"Hiba történt: {ex.Message}", "", "Rendben");
            }
            finally
            {
                // Re-enabled on every path, including early returns and exceptions.
                LicenseRequestButton.IsEnabled = true;
            }
        }

        //DIJBEKERO
        private void Dijbekero_keres(object sender, RoutedEventArgs e)
        {
            GenerateDijbekero();
        }

        /// <summary>
        /// Builds a proforma PDF for the selected licence type: it checks name, address and tax
        /// number, picks a random reference number, sets a due date seven days ahead and a single
        /// line item, and has PDFGenerator fill the template. The file name contains the reference
        /// number.
        /// </summary>
        public void GenerateDijbekero()
        {
            // 1. Alap adatok összegyűjtése
            if (Tipus_valaszto.SelectedItem is ComboBoxItem selectedItem)
            {
                KivalasztottTipus = selectedItem.Content.ToString();
            }

            if (string.IsNullOrEmpty(Ceg_Neve.Text))
            {
                CustomMessageBox.ShowOK("Kérem, adja meg a vállalkozás nevét.", "", "Rendben");
                return;
            }

            if (string.IsNullOrEmpty(Ceg_Cim.Text))
            {
                CustomMessageBox.ShowOK("Kérem, adja meg a vállalkozás címét.", "", "Rendben");
                return;
            }

            if (string.IsNullOrEmpty(Adoszam.Text))
            {
                CustomMessageBox.ShowOK("Kérem, adja meg a vállalkozás adószámát.", "", "Rendben");
                return;
            }
            
            string hivatkozasiSzam = GenerateHivatkozasiSzam();
            string uid = ProgGuid.Text;
            string ugyfelNev = Ceg_Neve.Text;
            string ugyfelCim = Ceg_Cim.Text;
            string ugyfelAdoszam = Adoszam.Text;
            string telefon = Telefonszam.Text;
            string email = Email_cim.Text;
            DateTime lejaratiDatum = DateTime.Now.AddDays(7); // pl. 7 napos lejárat

            // 2. Termék/szolgáltatás tétel
            string ar = "60 000 Ft";
            // The default price applies unless the type text exactly matches one of the two listed
            // types.
            if (KivalasztottTipus == "Cégvezető (max:1 200 db számla)")
                ar = "30 000 Ft";
            if (KivalasztottTipus == "Könyvvizsgáló")
                ar = "79 600 Ft";
            List<Dijbekero_Tetel> tetelek = new List<Dijbekero_Tetel>
                {
                    new Dijbekero_Tetel() { Sorszam = 1, Megnevezes = KivalasztottTipus, Mennyiseg = "1 db", Egysegar = ar, Osszesen = ar },
                };

            // 3. PDF előállítása
            var pdfGen = new PDFGenerator();
            string fileName = "Dijbekero_" + hivatkozasiSzam + ".pdf";
            pdfGen.GeneratePDFFromTemplate(fileName, hivatkozasiSzam, ugyfelNev, ugyfelCim, ugyfelAdoszam, lejaratiDatum, tetelek, ar);

            // 4. Sikerüzenet/feldolgozás
            CustomMessageBox.ShowOK("A Díjbekérő elkészült.", "", "Rendben");
        }

        // ---- Segédfüggvények (opcionális) ----
        private string GenerateHivatkozasiSzam()
        {
            // Egyszerű generátor
            var rnd = new Random();
            // Random.Next excludes its upper bound, so the result has six digits from 100000 to
            // 999998. Numbers are not checked for uniqueness.
            return rnd.Next(100000, 999999).ToString();
        }

        private void Key_keres()
        {
        }


        /// <summary>
        /// Temporary licence request. It works like Licence_keres with marker "P", but refuses when
        /// the record already ends in "P" or "V" and always overwrites the whole record from the
        /// form. It disables and re-enables LicenseRequestButton, the full-request button, during
        /// the send.
        /// </summary>
        private async void IdeigLicenseRequestButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseRequestButton.IsEnabled = false;

            try
            {
                if (Tipus_valaszto.SelectedItem is ComboBoxItem selectedItem)
                {
                    KivalasztottTipus = selectedItem.Content.ToString();
                }
                ProbaJelzo = "P";

                if (KivalasztottTipus == "Kérem, válasszon licence típust")
                {
                    CustomMessageBox.ShowOK("Kérem, válassza ki a Licence típusát.", "", "Rendben");
                    return;
                }

                if (string.IsNullOrEmpty(Ceg_Neve.Text))
                {
                    CustomMessageBox.ShowOK("Kérem, adja meg a vállalkozás nevét.", "", "Rendben");
                    return;
                }

                if (string.IsNullOrEmpty(Ceg_Cim.Text))
                {
                    CustomMessageBox.ShowOK("Kérem, adja meg a vállalkozás címét.", "", "Rendben");
                    return;
                }

                if (string.IsNullOrEmpty(Adoszam.Text))
                {
                    CustomMessageBox.ShowOK("Kérem, adja meg a vállalkozás adószámát.", "", "Rendben");
                    return;
                }

                if (string.IsNullOrEmpty(Telefonszam.Text))
                {
                    CustomMessageBox.ShowOK("Kérem, adja meg a vállalkozás telefonszámát.", "", "Rendben");
                    return;
                }

                if (string.IsNullOrEmpty(Email_cim.Text))
                {
                    CustomMessageBox.ShowOK("Kérem, adja meg a vállalkozás email címét.", "", "Rendben");
                    return;
                }

                if (CustomMessageBox.ShowYesNo("Kérem, hogy ellenőrizze le mégegyszer a megadott adatokat, mert javításra már csak a munkatársunk segítségével van lehetőség. Indíthatom az Ideiglenes liszensz igénylést?", "", "Igen", "Nem") == MessageBoxResult.No)
                    return;

                var csv_ceg = _context.AlapBeallitas.Where(b => b.Megnevezes == "Konyvelo").FirstOrDefault();
                if (!string.IsNullOrEmpty(csv_ceg.Ertek)
                    && csv_ceg.Ertek.Substring(csv_ceg.Ertek.Length - 1, 1) == "P")
                {
                    CustomMessageBox.ShowOK("Már igényelt ideiglenes licencet.", "", "Rendben");
                    return;
                }
                if (!string.IsNullOrEmpty(csv_ceg.Ertek)
                    && csv_ceg.Ertek.Substring(csv_ceg.Ertek.Length - 1, 1) == "V")
                {
                    CustomMessageBox.ShowOK("Már igényelt licencet.", "", "Rendben");
                    return;
                }
                // The whole record is rebuilt, so any details stored earlier are replaced by the
                // current form values.
                csv_ceg.Ertek = Ceg_Neve.Text + "]" + Ceg_Cim.Text + "]" + Adoszam.Text + "]" + Telefonszam.Text + "]" + Email_cim.Text + "]" + KivalasztottTipus + "]" + ProbaJelzo;
                _context.SaveChanges();

                LicenseRequestManager manager = new LicenseRequestManager();
                bool success = await manager.SendLicenseRequestAsync(ProgGuid.Text, Ceg_Neve.Text, Ceg_Cim.Text, Adoszam.Text, Telefonszam.Text, Email_cim.Text, KivalasztottTipus, ProbaJelzo);

                if (success)
                {
                    CustomMessageBox.ShowOK("Licenc kérelem sikeresen elküldve! A licenc fájlt a megadott e-mail címre küldjük.", "", "Rendben");
                }
                else
                {
                    CustomMessageBox.ShowOK("A licenc kérelem küldése sikertelen volt. Kérjük ellenőrizze az internet kapcsolatot vagy próbálja újra később.", "", "Rendben");
                }
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK($"Hiba történt: {ex.Message}", "", "Rendben");
            }
            finally
            {
                LicenseRequestButton.IsEnabled = true;
            }
        }

        private void Modszer_valaszto_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns during XAML initialization and when the selection is cleared.
            if (!this.IsLoaded || !Modszer_valaszto.IsLoaded)
                return;

            string selected_value = Modszer_valaszto.SelectedValue?.ToString();

            if (string.IsNullOrEmpty(selected_value))
                return;

            if (selected_value == "SAPExcel")
            {
                SAP_Adat.Visibility = Visibility.Visible;
                SAP_Adat1.Visibility = Visibility.Visible;
            }
            else
            {
                SAP_Adat.Visibility = Visibility.Hidden;
                SAP_Adat1.Visibility = Visibility.Hidden;
            }
        }

        private void DocTorlesMentes_Click(object sender, RoutedEventArgs e)
        {
            // Stores the checkbox as "true" or "false". Cegek_Megnyitasa reads it back with
            // Boolean.TryParse. SaveChanges runs even when the row is missing.
            AlapBeallitas beallitas = _context.AlapBeallitas.Where(b => b.Megnevezes == "MerlegSema").FirstOrDefault();
            if (beallitas != null)
            {
                if (TorlesChk.IsChecked == true)
                    beallitas.Ertek = "true";
                else
                    beallitas.Ertek = "false";
            }
            _context.SaveChanges();
        }

        /// <summary>
        /// ComImport with this GUID makes "new ShellLink()" create the shell's link COM object
        /// instead of a managed instance.
        /// </summary>
        [ComImport]
        [Guid("00021401-0000-0000-C000-000000000046")]
        internal class ShellLink
        {
        }

        /// <summary>
        /// COM interface declared for vtable calls: the methods must stay in exactly this order,
        /// since each call goes to its slot by position, not by name.
        /// </summary>
        [ComImport]
        [Guid("000214F9-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IShellLink
        {
            void GetPath([Out,
                          MarshalAs(UnmanagedType.LPWStr)]
                     StringBuilder pszFile,
                int cchMaxPath, out IntPtr pfd, int fFlags);

            void GetIDList(out IntPtr ppidl);

            void SetIDList(IntPtr pidl);

            void GetDescription([Out,
                                 MarshalAs(UnmanagedType.LPWStr)]
                     StringBuilder pszName,
                int cchMaxName);

            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);

            void GetWorkingDirectory([Out,
                                      MarshalAs(UnmanagedType.LPWStr)]
                     StringBuilder pszDir,
                int cchMaxPath);

            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);

            void GetArguments([Out,
                               MarshalAs(UnmanagedType.LPWStr)]
                     StringBuilder pszArgs,
                int cchMaxPath);

            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);

            void GetHotkey(out short pwHotkey);

            void SetHotkey(short wHotkey);

            void GetShowCmd(out int piShowCmd);

            void SetShowCmd(int iShowCmd);

            void GetIconLocation([Out,
                                  MarshalAs(UnmanagedType.LPWStr)]
                     StringBuilder pszIconPath,
                int cchIconPath, out int piIcon);

            void SetIconLocation(
                [MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);

            void SetRelativePath(
                [MarshalAs(UnmanagedType.LPWStr)]
                string pszPathRel, int dwReserved);

            void Resolve(IntPtr hwnd, int fFlags);

            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }
    }
}
