/*
 * Builds a ledger summary grid in a WPF window from Entity Framework data and exports it to Excel.
 * On load a BackgroundWorker fills the context's Local caches; its completion handler then fills
 * the from/to account combo boxes and runs FokonyvLekerdezes. That method calls FokonyvAlap twice,
 * once for period journal types and once for type N (used as opening values), joins both results
 * to the non-deleted accounts, appends four summary rows, and sorts everything into
 * VeglegesFkSorok, which both the DataGrid and the Excel export read. FokonyvAlap reads the date
 * and account range from the pickers and combo boxes, so the controls and the Local caches must be
 * ready before it runs. The window draws its own chrome, and a Win32 message hook fits the
 * maximized size to the monitor work area and enforces MinWidth/MinHeight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Data.Entity;
using System.ComponentModel;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Ixnenex.Model;
using System.Data.Entity.Infrastructure;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Lekerdezes_Fokonyv.xaml
    /// </summary>
    public partial class Lekerdezes_Fokonyv : Window
    {
        #region Változók
        /// <summary>
        /// Supplies the style dictionary name and the resource keys for the border, title and
        /// close-button colours used in the parameterless constructor.
        /// </summary>
        readonly UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Single-use worker: after its first completion the handlers are unsubscribed and it is
        /// disposed.
        /// </summary>
        readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Shared context whose Local collections feed every query here, so DoWork must finish
        /// loading them before FokonyvLekerdezes runs.
        /// </summary>
        private readonly Context _context;
        public Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// Final sorted rows, replaced on each query; the DataGrid shows it and ExcelExport_click
        /// writes it out.
        /// </summary>
        List<FokonyvSorok> VeglegesFkSorok = new List<FokonyvSorok>();
        /// <summary>
        /// Defaults to the current calendar year. FokonyvAlap overwrites both dates from Prop3 and
        /// the pickers on every call, and the export header prints whatever range was used last.
        /// </summary>
        DateTime kezdo_datum = new DateTime(DateTime.Now.Year, 1, 1);
        DateTime zaro_datum = new DateTime(DateTime.Now.Year, 12, 31);


        #endregion
        /// <summary>
        /// Chains to the parameterless constructor first, so all UI and worker setup is done before
        /// the context is stored.
        /// </summary>
        public Lekerdezes_Fokonyv(Context _context) : this()
        {
            this._context = _context;
        }

        #region WindowFormUpgrade
        /// <summary>
        /// Sets up the custom chrome, style dictionary, close-button hover style and worker events;
        /// it does not set _context.
        /// </summary>
        public Lekerdezes_Fokonyv()
        {
            InitializeComponent();
            // Gives the window the current culture, so WPF bindings (such as the n2 number format
            // on the grid) use local separators.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            this.Loaded += delegate { MoveFocus(new TraversalRequest(FocusNavigationDirection.First)); };
            // The hook can only be attached once the HWND exists, which is why this waits for
            // SourceInitialized.
            SourceInitialized += (s, e) =>
            {
                HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WindowProc);
            };
            this.MinimizeButton.Click += (s, e) => { this.WindowState = WindowState.Minimized;};
            // Toggles between Normal and Maximized; any state other than Normal, including
            // Minimized, goes back to Normal.
            this.MaximizeButton.Click += delegate
            {
                if (this.WindowState == WindowState.Normal)
                    this.WindowState = WindowState.Maximized;
                else
                    this.WindowState = WindowState.Normal;
            };
            // A second Click handler, raised after the first in subscription order, so it already
            // sees the toggled state and picks the icon for that new state.
            this.MaximizeButton.Click += delegate (object a, RoutedEventArgs b)
            {
                MaxImage.Source = (this.WindowState == WindowState.Maximized) ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                MinimizeButton.Visibility = Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);
            };
            CloseButton.Click += (s, e) => { Close(); };
            // The dictionary is chosen by the WindowStilus name; clearing MergedDictionaries first
            // leaves this one as the only merged source.
            ResourceDictionary dict = new ResourceDictionary { Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute) };
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(dict);
            // Dynamic resource references, so the brushes are looked up by key in the merged
            // dictionary and follow it if it changes.
            windowsborder.SetResourceReference(Border.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Grid.BackgroundProperty, userPrefs.Alapszin);
            // Derives from the existing CloseButton style and adds a mouse-over trigger that sets
            // the background to the VilagosAlaszin resource; FindResource throws if that key is
            // not found.
            Style CloseButtonStyle = new Style(typeof(Button), CloseButton.Style);
            Trigger trigger = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
            Setter triggerSetter = new Setter { Property = Control.BackgroundProperty, Value = FindResource(userPrefs.VilagosAlaszin) };
            trigger.Setters.Add(triggerSetter);
            CloseButtonStyle.Triggers.Add(trigger);
            CloseButton.Style = CloseButtonStyle;
            viewModel = new Model.ViewModel() { FontSize = UserPreferences.BetuMeret };

            backgroundWorker.WorkerReportsProgress = true;
            // DoWork runs on a thread-pool thread; RunWorkerCompleted is raised back on the UI
            // thread when the worker is started from it, so all control access happens in the
            // completion handler.
            backgroundWorker.DoWork +=  DoWork;
            backgroundWorker.RunWorkerCompleted +=  BackgroundWorker_RunWorkerCompleted;
        }
        /// <summary>
        /// Mirrors the Win32 POINT layout of two ints, so it can sit inside MINMAXINFO for
        /// marshalling.
        /// </summary>
        public struct POINT
        {
            public int x;
            public int y;
            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Field order must match the native MINMAXINFO, because Marshal.PtrToStructure and
        /// StructureToPtr copy it by position.
        /// </summary>
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        /// <summary>
        /// MONITORINFO is a class, so it is passed by reference and the native call fills the same
        /// object.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// cbSize is initialised to the marshalled size of this class, which GetMonitorInfo
        /// requires before it will fill rcMonitor and rcWork.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        /// <summary>
        /// Four-int rectangle matching the native layout, used for the monitor and work areas.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>
            /// The default all-field-zero value; ToString prints it specially.
            /// </summary>
            public static readonly RECT Empty;
            public int left;
            public int top;
            public int right;
            public int bottom;
            /// <summary>
            /// Width is an absolute difference (left 10, right 0 gives 10), while Height is the
            /// signed bottom minus top.
            /// </summary>
            public int Width
            {
                get
                {
                    return Math.Abs(this.right - this.left);
                }
            }
            public int Height
            {
                get
                {
                    return this.bottom - this.top;
                }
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
                this.left = rcSrc.left;
                this.top = rcSrc.top;
                this.right = rcSrc.right;
                this.bottom = rcSrc.bottom;
            }
            /// <summary>
            /// True when either axis has zero or negative extent, for example left == right.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return this.left >= this.right || this.top >= this.bottom;
                }
            }
            public override string ToString()
            {
                if (this == RECT.Empty)
                    return "RECT {Empty}";

                return "RECT { left : " + this.left + " / top : " + this.top + " / right : " + this.right + " / bottom : " + this.bottom + " }";
            }
            public override bool Equals(object obj)
            {
                if (!(obj is RECT))
                    return false;
                return this == (RECT)obj;
            }
            public override int GetHashCode()
            {
                // Sums the four field hashes; rectangles equal under == have the same fields and
                // so the same hash.
                return this.left.GetHashCode() + this.top.GetHashCode() + this.right.GetHashCode() + this.bottom.GetHashCode();
            }
            /// <summary>
            /// Value equality over all four edges; Equals and != both go through this operator.
            /// </summary>
            public static bool operator ==(RECT rect1, RECT rect2)
            {
                return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            }
            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        


        /// <summary>
        /// Message sent by ResizeWindow.
        /// </summary>
        const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Set by InitializeWindowSource; ResizeWindow needs it before it can send anything.
        /// </summary>
        HwndSource hwndSource;

        /// <summary>
        /// Attaches WindowProc to this window's HwndSource when the template is applied, in
        /// addition to the SourceInitialized subscription.
        /// </summary>
        public override void OnApplyTemplate()
        {
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WindowProc);
        }

        /// <summary>
        /// Always returns zero; handled is set only for WM_GETMINMAXINFO and for a
        /// WINDOWPOSCHANGING message whose size it changed, so every other message passes on to
        /// default processing.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0024:/* WM_GETMINMAXINFO */
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;

                case 0x0046: /* WINDOWPOSCHANGING */
                    // Copies the native WINDOWPOS; if NOMOVE is set the message is left untouched.
                    WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    if ((pos.flags & (int)SWP.NOMOVE) != 0)
                        return IntPtr.Zero;

                    Window wnd = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                    if (wnd == null) return IntPtr.Zero;
                    bool changedPos = false;

                    // Clamps the requested size to the WPF minimums; for example, MinWidth 800 and
                    // cx 600 gives cx 800, which Windows then uses.
                    if (pos.cx < this.MinWidth)
                    {
                        pos.cx = (int)MinWidth;
                        changedPos = true;
                    }
                    if (pos.cy < this.MinHeight)
                    {
                        pos.cy = (int)MinHeight;
                        changedPos = true;
                    }
                    // Nothing to write back, so the message is not marked handled.
                    if (!changedPos) return IntPtr.Zero;

                    // Writes the clamped size into the native structure Windows reads after the
                    // message returns.
                    Marshal.StructureToPtr(pos, lParam, true);
                    handled = true;
                    break;


            }
            return (IntPtr)0;
        }

        /// <summary>
        /// Makes a maximized custom-chrome window fill only the work area of its monitor. For
        /// example, with a monitor of 0,0,1920,1080 and a work area of 0,0,1920,1040, the max
        /// position becomes 0,0 and the max size 1920x1040, so the reserved strip at the bottom
        /// stays visible.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // The nearest-monitor flag always yields a monitor handle, which picks the screen the
            // window is mostly on.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {

                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // The position is relative to the monitor, hence the work area minus monitor
                // offsets.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            // Copies the adjusted values back so Windows uses them for maximizing.
            Marshal.StructureToPtr(mmi, lParam, true);
        }


        /// <summary>
        /// Stores the HwndSource of the sender, which must be a Visual in this window, for later
        /// use by ResizeWindow.
        /// </summary>
        void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        /// <summary>
        /// Sends WM_SYSCOMMAND with 61440 plus the direction value, for example BottomRight (8)
        /// gives 61448.
        /// </summary>
        void ResizeWindow(ResizeDirection direction)
        {
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        /// <summary>
        /// Win32 SetWindowPos flag values; only NOMOVE is tested in WindowProc.
        /// </summary>
        private enum SWP : uint
        {
            NOSIZE = 0x0001, NOMOVE = 0x0002, NOZORDER = 0x0004, NOREDRAW = 0x0008, NOACTIVATE = 0x0010, FRAMECHANGED = 0x0020, SHOWWINDOW = 0x0040,
            HIDEWINDOW = 0x0080, NOCOPYBITS = 0x0100, NOOWNERZORDER = 0x0200, NOSENDCHANGING = 0x0400
        }
        /// <summary>
        /// Must match the native WINDOWPOS field order, because it is copied from and back to
        /// lParam by position.
        /// </summary>
        internal struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }
        /// <summary>
        /// Values 1 to 8 are added to the base in ResizeWindow, so changing them changes the
        /// command sent.
        /// </summary>
        public enum ResizeDirection
        {
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        #endregion

        /// <summary>
        /// Starts the one-time data load; the worker's completion handler builds the grid.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Loads each set fully into the context's Local collection, so the later joins run in
        /// memory; the AlapBeallitas lookups in FokonyvAlap and the export still query through the
        /// DbSet itself.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            _context.Bizonylat.Load();
            _context.Tetel.Load();
            _context.FokonyviSzamlak.Load();
            _context.Partner.Load();
            _context.AlapBeallitas.Load();
        }
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Queries through the DbSet, not Local. The same ordered list of account numbers feeds
            // both combos; fktol selects the first and fkig the last, so the default range covers
            // every account, and an empty list leaves fkig at -1.
            var fszl = _context.FokonyviSzamlak.Where(a => a.Torolt != true);
            var id3 = fszl.Select(a => new { a.Fokszam }).OrderBy(x => x.Fokszam).ToList();
            (fktol.ItemsSource, fkig.ItemsSource) = (id3, id3);
            fktol.SelectedValuePath = fkig.SelectedValuePath = "Fokszam";
            fktol.DisplayMemberPath = fkig.DisplayMemberPath = "Fokszam";
            fktol.SelectedIndex = 0;
            fkig.SelectedIndex = id3.Count - 1;
            // Runs here because it needs the combos filled and the Local caches loaded.
            FokonyvLekerdezes();
            betoltProgres.Visibility = System.Windows.Visibility.Hidden;
            // Unsubscribing and disposing makes the load happen only once per window.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
        }
        /// <summary>
        /// Reruns the query with the current picker and combo values.
        /// </summary>
        private void FokonyvUjra_click(object sender, RoutedEventArgs e)
        {
            FokonyvLekerdezes();
        }
        /// <summary>
        /// Combines period and opening figures per account and adds totals. A row for account f
        /// exists only if f has a period row, an opening row or both, and every matching pair
        /// produces a row.
        /// </summary>
        private void FokonyvLekerdezes()
        {
            #region Lekérdezés
            List<FokonyvSorok> fs = new List<FokonyvSorok>();
            // Period rows come from these journal types; the second call below uses only N for the
            // opening columns.
            List<string> bizonylattipus = new List<string>() { "V", "S", "B", "P", "Y" };
            fs = FokonyvAlap(bizonylattipus);
            bizonylattipus.Clear();
            bizonylattipus.Add("N");
            // Renames the fields with an N prefix so the two joined sides stay distinct.
            var nyit = FokonyvAlap(bizonylattipus).Select(c => new { NSzlaSzam = c.SzlaSzam, NTipus = c.Tipus, NTartozikSum = c.TForg, NKovetelSum = c.KForg });
            // Two left outer joins (GroupJoin plus DefaultIfEmpty) against the non-deleted
            // accounts. For example, opening 100/30 with period TForg 80 and KForg 30 gives
            // TEgyenleg 180, KEgyenleg 60, and Egyenleg (100+50)-(30+0) = 120, because the
            // period's TEgyenleg/KEgyenleg are the net 50/0.
            var lista = _context.FokonyviSzamlak.Local
                .Where(x => !x.Torolt.GetValueOrDefault())
                .GroupJoin(fs, fksz => fksz.Fokszam, ev => ev.SzlaSzam, (f, t) => new { f, t })
                .SelectMany(a => a.t.DefaultIfEmpty(), (a, evkozi) => new { a, evkozi })
                .GroupJoin(nyit, a => a.a.f.Fokszam, n => n.NSzlaSzam, (a, k) => new { a, k })
                .SelectMany(a => a.k.DefaultIfEmpty(), (a, nyito) => new { a, nyito })
                .Where(a => a.a.a.evkozi != null || a.nyito != null)
                .Select(a => new FokonyvSorok()
                {
                    Fokszam = a.a.a.a.f.Fokszam,
                    FokszamSor = a.a.a.a.f.Fokszam,
                    SzlaNeve = a.a.a.a.f.Foknev,
                    Tipus = a.a.a.evkozi == null ? a.nyito.NTipus : a.a.a.evkozi.Tipus,
                    TNyit = a.nyito == null ? 0 : a.nyito.NTartozikSum,
                    KNyit = a.nyito == null ? 0 : a.nyito.NKovetelSum,
                    SzlaSzam = a.a.a.a.f.Fokszam,
                    TForg = a.a.a.evkozi == null ? 0 : a.a.a.evkozi.TForg,
                    KForg = a.a.a.evkozi == null ? 0 : a.a.a.evkozi.KForg,
                    TEgyenleg = a.nyito != null ? a.a.a.evkozi != null ? a.nyito.NTartozikSum + a.a.a.evkozi.TForg : a.nyito.NTartozikSum : a.a.a.evkozi.TForg,
                    KEgyenleg = a.nyito != null ? a.a.a.evkozi != null ? a.nyito.NKovetelSum + a.a.a.evkozi.KForg : a.nyito.NKovetelSum : a.a.a.evkozi.KForg,
                    Egyenleg = a.a.a.evkozi != null ? ((a.nyito != null ? a.nyito.NTartozikSum : 0) + a.a.a.evkozi.TEgyenleg) - ((a.nyito != null ? a.nyito.NKovetelSum : 0) + a.a.a.evkozi.KEgyenleg) : (a.nyito.NTartozikSum - a.nyito.NKovetelSum)
                }).ToList();
            // Nullable decimal accumulators: ss1–ss4 hold period totals and ss5–ss8 hold the
            // TEgyenleg/KEgyenleg totals. In C# lifted arithmetic, adding one null value makes the
            // total null.
            decimal? ss1 = 0;
            decimal? ss2 = 0;
            decimal? ss3 = 0;
            decimal? ss4 = 0;
            decimal? ss5 = 0;
            decimal? ss6 = 0;
            decimal? ss7 = 0;
            decimal? ss8 = 0;
            foreach (FokonyvSorok fkso in lista)
            {
                // Only the one-character group rows are added, because each already sums all its
                // sub-accounts. If account "1" has TForg 500 and sub-account "11" has 300, only
                // the 500 is added, since the 300 is already inside it.
                if (fkso.SzlaSzam == "1" || fkso.SzlaSzam == "2" || fkso.SzlaSzam == "3" || fkso.SzlaSzam == "4")
                {
                    ss1 = ss1 + fkso.TForg;
                    ss2 = ss2 + fkso.KForg;
                    ss5 = ss5 + fkso.TEgyenleg;
                    ss6 = ss6 + fkso.KEgyenleg;
                }
                // Classes 5, 8 and 9 form the second total; rows for 6 and 7 go into neither.
                if (fkso.SzlaSzam == "5" || fkso.SzlaSzam == "8" || fkso.SzlaSzam == "9")
                {
                    ss3 = ss3 + fkso.TForg;
                    ss4 = ss4 + fkso.KForg;
                    ss7 = ss7 + fkso.TEgyenleg;
                    ss8 = ss8 + fkso.KEgyenleg;
                };
            }
            // Blank separator row. Its FokszamSor "A0" sorts after the numeric account strings
            // under the default culture comparison, so the summary block comes last; Tipus 1 keeps
            // it on the export's second sheet.
            lista.Add(new FokonyvSorok
            {
                Fokszam = "",
                FokszamSor = "A0",
                SzlaNeve = "",
                TNyit = null,
                KNyit = null,
                TForg = null,
                KForg = null,
                TEgyenleg = null,
                KEgyenleg = null,
                Egyenleg = null,
                Tipus = 1
            });
            lista.Add(new FokonyvSorok
            {
                Fokszam = "",
                FokszamSor = "A1",
                SzlaNeve ="1 - 4 Számlaosztály összesen:",
                TNyit = null,
                KNyit = null,
                TForg = ss1,
                KForg = ss2,
                TEgyenleg = ss5,
                KEgyenleg = ss6,
                Egyenleg = ss5 - ss6,
                Tipus = 1
            });
            lista.Add(new FokonyvSorok
            {
                Fokszam = "",
                FokszamSor = "A2",
                SzlaNeve = "5 - 9 Számlaosztály összesen:",
                TNyit = null,
                KNyit = null,
                TForg = ss3,
                KForg = ss4,
                TEgyenleg = ss7,
                KEgyenleg = ss8,
                Egyenleg = ss7 - ss8,
                Tipus = 1
            });
            // Sum of both class totals; Egyenleg is left null here.
            lista.Add(new FokonyvSorok
            {
                Fokszam = "",
                FokszamSor = "A3",
                SzlaNeve = "1 - 9 Számlaosztály összesen:",
                TNyit = null,
                KNyit = null,
                TForg = ss1 + ss3,
                KForg = ss2 + ss4,
                TEgyenleg = ss5 + ss7,
                KEgyenleg = ss6 + ss8,
                Egyenleg = null,
                Tipus = 1
            });
            #endregion
            VeglegesFkSorok.Clear();
            // String order places a group before its sub-accounts, for example "1", "11", "111",
            // "2", and "10" before "2". Assigning a new list as ItemsSource makes the grid
            // regenerate its columns.
            VeglegesFkSorok = lista.OrderBy(x => x.FokszamSor).ToList();
            tetelekDataGrid.ItemsSource = VeglegesFkSorok;
        }
        /// <summary>
        /// Returns rows for the given journal types at four account levels: one-character,
        /// two-character, three-character (Tipus 2 accounts only) and full account number, each
        /// summed over the entries whose account starts with that prefix.
        /// </summary>
        private List<FokonyvSorok> FokonyvAlap(List<string> beadott_naplotipus)
        {
            List<FokonyvSorok> NaploReturn = new List<FokonyvSorok>();
            tetelekDataGrid.AutoGeneratingColumn += new EventHandler<DataGridAutoGeneratingColumnEventArgs>(tetelekDataGrid_AutoGeneratingColumn);
            // When Prop3 has a value it is parsed as a year and the range becomes 1 January to 31
            // December of that year; int.Parse throws on a non-numeric value.
            if (!String.IsNullOrEmpty(_context.AlapBeallitas.Where(x => x.Megnevezes == "Prop3").FirstOrDefault().Ertek))// Dátumok beállítása a rendszerparaméterekből
            {
                kezdo_datum = new DateTime(int.Parse(_context.AlapBeallitas.Where(x => x.Megnevezes == "Prop3").FirstOrDefault().Ertek), 1, 1);
                zaro_datum = new DateTime(int.Parse(_context.AlapBeallitas.Where(x => x.Megnevezes == "Prop3").FirstOrDefault().Ertek), 12, 31);
            };
            #region Lekérdezés
            // A date in a picker overrides the Prop3 year. An empty picker is filled with the
            // range in use, so after the first run later runs read the pickers unless the user
            // clears them.
            if (Calendartol.Text != string.Empty) kezdo_datum = Calendartol.SelectedDate.Value.Date;
            else Calendartol.SelectedDate = kezdo_datum;
            if (Calendarig.Text != string.Empty) zaro_datum = Calendarig.SelectedDate.Value.Date;
            else Calendarig.SelectedDate = zaro_datum;
            // Fallback account bounds used when a combo has no selection.
            string kezdo_szlasz = "0";
            string zaro_szlasz = "9999";
            if (fktol.SelectedIndex != -1) kezdo_szlasz = fktol.SelectedValue.ToString();
            if (fkig.SelectedIndex != -1) zaro_szlasz = fkig.SelectedValue.ToString();
            // Entries inner-joined to documents whose effective date (SzamviteliTelj, else
            // TeljKelt, else Kelt) lies in the range, then to non-deleted accounts, then filtered
            // by journal type. q is deferred, so each grouping below enumerates the joins again.
            var q = _context.Tetel.Local
                 .Join(_context.Bizonylat.Local
                 .Where(x => (x.SzamviteliTelj != null ? x.SzamviteliTelj : x.TeljKelt != null ? x.TeljKelt : x.Kelt) >= kezdo_datum
                 && (x.SzamviteliTelj != null ? x.SzamviteliTelj : x.TeljKelt != null ? x.TeljKelt : x.Kelt) <= zaro_datum),
                 t => t.BizonylatId, b => (int?)b.BizonylatId,
                 (t, b) => new { t, b })
                 .Join(_context.FokonyviSzamlak.Local.Where(x => !x.Torolt.GetValueOrDefault()),
                 a => a.t.FokszamId, sz => (int?)sz.FokonyviSzamlakId, (a, sz) => new { a, sz })
                 .Where(naplo => (beadott_naplotipus.Contains(naplo.a.b.NaploTipus)))
                 .Select(a => new
                 {
                     Valasztott = a.a.t.Valasztott,
                     BizonylatDatum = a.a.b.SzamviteliTelj != null ? a.a.b.SzamviteliTelj : a.a.b.TeljKelt != null ? a.a.b.TeljKelt : a.a.b.Kelt,
                     SzlaSzam = a.sz.Fokszam,
                     Tetelmegnev = a.a.t.Tetelmegnev,
                     Kapcsolat = a.a.t.Kapcsolat,
                     BizSzlasz = a.a.t.BizSzlasz,
                     RendszSzlasz = a.a.t.RendszSzlasz,
                     MunkaszamId = a.a.t.MunkaszamId,
                     Tartozik = a.a.t.Tartozik,
                     Kovetel = a.a.t.Kovetel,
                     TarozikDev = a.a.t.TarozikDev,
                     KovetelDev = a.a.t.KovetelDev,
                     SorSzamV = a.a.t.BizonylatId
                 });
            // Groups entries by the first character of the account number; joining on Fokszam
            // equal to the key keeps only accounts whose number is that single character. Entries
            // on "381" (T 100) and "311" (T 50) give account "3" a TForg of 150.
            var lql = //grouping
                from my in q
                group my by my.SzlaSzam.Substring(0, 1)
                   into g
                   select new { fkcsoport = g.Key, TartozikSum = g.Sum(x => x.Tartozik), KovetelSum = g.Sum(x => x.Kovetel) };

            // Culture-sensitive string comparison decides the range: with bounds "1" and "5", "38"
            // is included, "5" is included, and "51" is dropped because it compares greater than
            // "5".
            foreach (var x in from pjs in
                               (from fszl in _context.FokonyviSzamlak.Local
                                 where fszl.Torolt.GetValueOrDefault() == false
                                 join jgp in lql on fszl.Fokszam equals jgp.fkcsoport
                                 select new { f = fszl, x = jgp })
                                 .Where(a => a.f.Fokszam.CompareTo(kezdo_szlasz) >= 0 && !(a.f.Fokszam.CompareTo(zaro_szlasz) > 0))
                                 .Select(a => new { a.f.Fokszam, a.f.Foknev, a.f.Tipus, a.x.TartozikSum, a.x.KovetelSum })
                             select new FokonyvSorok
                             {
                                 // Splits the net balance onto one side. T 150 and K 40 gives
                                 // TEgyenleg 110, KEgyenleg 0 and Egyenleg 110; equal sums give 0
                                 // on both sides.
                                 SzlaSzam = pjs.Fokszam,
                                 SzlaNeve = pjs.Foknev,
                                 TForg = pjs.TartozikSum,
                                 KForg = pjs.KovetelSum,
                                 TEgyenleg = pjs.TartozikSum > pjs.KovetelSum ? pjs.TartozikSum - pjs.KovetelSum : 0,
                                 KEgyenleg = pjs.TartozikSum > pjs.KovetelSum ? 0 : pjs.KovetelSum - pjs.TartozikSum,
                                 Egyenleg = (pjs.TartozikSum - pjs.KovetelSum),
                                 Tipus = pjs.Tipus
                             })
            {
                NaploReturn.Add(x);
            }

            // Same as above with two-character prefixes, matching accounts whose number is exactly
            // two characters.
            var lql2 = //grouping
                from my in q
                group my by my.SzlaSzam.Substring(0, 2)
                   into g
                   select new { fkcsoport = g.Key, TartozikSum = g.Sum(x => x.Tartozik), KovetelSum = g.Sum(x => x.Kovetel) };

            foreach (var x in from pjs in
                               (from fszl in _context.FokonyviSzamlak.Local
                                where fszl.Torolt.GetValueOrDefault() == false
                                join jgp in lql2 on fszl.Fokszam equals jgp.fkcsoport
                                select new { f = fszl, x = jgp })
                                 .Where(a => a.f.Fokszam.CompareTo(kezdo_szlasz) >= 0 && !(a.f.Fokszam.CompareTo(zaro_szlasz) > 0))
                                 .Select(a => new { a.f.Fokszam, a.f.Foknev, a.f.Tipus, a.x.TartozikSum, a.x.KovetelSum })
                             select new FokonyvSorok
                             {
                                 SzlaSzam = pjs.Fokszam,
                                 SzlaNeve = pjs.Foknev,
                                 TForg = pjs.TartozikSum,
                                 KForg = pjs.KovetelSum,
                                 TEgyenleg = pjs.TartozikSum > pjs.KovetelSum ? pjs.TartozikSum - pjs.KovetelSum : 0,
                                 KEgyenleg = pjs.TartozikSum > pjs.KovetelSum ? 0 : pjs.KovetelSum - pjs.TartozikSum,
                                 Egyenleg = (pjs.TartozikSum - pjs.KovetelSum),
                                 Tipus = pjs.Tipus
                             })
            {
                NaploReturn.Add(x);
            }

            // Three-character prefixes, limited to accounts with Tipus 2.
            var lql3 = //grouping
                from my in q
                group my by my.SzlaSzam.Substring(0, 3)
                   into g 
                   select new { fkcsoport = g.Key, TartozikSum = g.Sum(x => x.Tartozik), KovetelSum = g.Sum(x => x.Kovetel) };

            foreach (var x in from pjs in
                               (from fszl in _context.FokonyviSzamlak.Local
                                where fszl.Torolt.GetValueOrDefault() == false
                                join jgp in lql3 on fszl.Fokszam equals jgp.fkcsoport
                                select new { f = fszl, x = jgp })
                                 .Where(a => a.f.Tipus == 2 && a.f.Fokszam.CompareTo(kezdo_szlasz) >= 0 && !(a.f.Fokszam.CompareTo(zaro_szlasz) > 0))
                                 .Select(a => new { a.f.Fokszam, a.f.Foknev, a.f.Tipus, a.x.TartozikSum, a.x.KovetelSum })
                             select new FokonyvSorok
                             {
                                 SzlaSzam = pjs.Fokszam,
                                 SzlaNeve = pjs.Foknev,
                                 TForg = pjs.TartozikSum,
                                 KForg = pjs.KovetelSum,
                                 TEgyenleg = pjs.TartozikSum > pjs.KovetelSum ? pjs.TartozikSum - pjs.KovetelSum : 0,
                                 KEgyenleg = pjs.TartozikSum > pjs.KovetelSum ? 0 : pjs.KovetelSum - pjs.TartozikSum,
                                 Egyenleg = (pjs.TartozikSum - pjs.KovetelSum),
                                 Tipus = pjs.Tipus
                             })
            {
                NaploReturn.Add(x);
            }

            // Groups by the full account number, so every in-range account with matching entries
            // gets its own row.
            var lql4 = //grouping
                from my in q
                group my by my.SzlaSzam
                   into g 
                   select new { fkcsoport = g.Key, TartozikSum = g.Sum(x => x.Tartozik), KovetelSum = g.Sum(x => x.Kovetel) };

            foreach (var x in from pjs in
                               (from fszl in _context.FokonyviSzamlak.Local
                                where fszl.Torolt.GetValueOrDefault() == false
                                join jgp in lql4 on fszl.Fokszam equals jgp.fkcsoport
                                select new { f = fszl, x = jgp })
                                 .Where(a => a.f.Fokszam.CompareTo(kezdo_szlasz) >= 0 && !(a.f.Fokszam.CompareTo(zaro_szlasz) > 0))
                                 .Select(a => new { a.f.Fokszam, a.f.Foknev, a.f.Tipus, a.x.TartozikSum, a.x.KovetelSum })
                             select new FokonyvSorok
                             {
                                 SzlaSzam = pjs.Fokszam,
                                 SzlaNeve = pjs.Foknev,
                                 TForg = pjs.TartozikSum,
                                 KForg = pjs.KovetelSum,
                                 TEgyenleg = pjs.TartozikSum > pjs.KovetelSum ? pjs.TartozikSum - pjs.KovetelSum : 0,
                                 KEgyenleg = pjs.TartozikSum > pjs.KovetelSum ? 0 : pjs.KovetelSum - pjs.TartozikSum,
                                 Egyenleg = (pjs.TartozikSum - pjs.KovetelSum),
                                 Tipus = pjs.Tipus
                             })
            {
                NaploReturn.Add(x);
            }
            #endregion Lekérdezés
            // Rows are in level order (1, 2, 3, then full); FokonyvLekerdezes sorts them
            // afterwards.
            return NaploReturn;
        }
        /// <summary>
        /// Sets headers and widths for known properties, adds n2 formatting and the grid's
        /// ElementStyle resource to the numeric columns, and hides helper columns.
        /// </summary>
        void tetelekDataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyName == "Fokszam")
            {
                e.Column.Width = 85;
                e.Column.Header = "Főkönyvi szám";
            }

            if (e.PropertyName == "SzlaNeve")
            {
                e.Column.Width = 250;
                e.Column.Header = "Főkönyvi számla Neve";
            }

            if (e.PropertyName == "TNyit")
            {
                e.Column.Width = 90;
                e.Column.Header = "Nyitó T";
            }

            if (e.PropertyName == "KNyit")
            {
                e.Column.Width = 90;
                e.Column.Header = "Nyitó K";
            }

            if (e.PropertyName == "TForg")
            {
                e.Column.Width = 130;
                e.Column.Header = "Tartozik Forgalom";
            }

            if (e.PropertyName == "KForg")
            {
                e.Column.Width = 130;
                e.Column.Header = "Követel Forgalom";
            }

            if (e.PropertyName == "TEgyenleg")
            {
                e.Column.Width = 140;
                e.Column.Header = "Tartozik(halmozott)";
            }

            if (e.PropertyName == "KEgyenleg")
            {
                e.Column.Width = 140;
                e.Column.Header = "Követel(halmozott)";
            }

            if (e.PropertyName == "Egyenleg")
            {
                e.Column.Width = 150;
                e.Column.Header = "Előjeles Egyenleg";
            }

            if (e.PropertyName == "TNyit" || e.PropertyName == "KNyit" || e.PropertyName == "TForg" || e.PropertyName == "KForg" || e.PropertyName == "TEgyenleg" || e.PropertyName == "KEgyenleg" || e.PropertyName == "Egyenleg")
            {
                ((e.Column as DataGridTextColumn).Binding as Binding).StringFormat = "{0:n2}";

                DataGrid dataGrid = (DataGrid)sender;
                if (e.Column as DataGridTextColumn != null)
                {
                    (e.Column as DataGridTextColumn).ElementStyle = dataGrid.Resources["ElementStyle"] as Style;
                }
            }
            // This runs after the blocks above have renamed headers, so only columns whose header
            // is still the raw property name (SzlaSzam, FokszamSor, Segedoszlop, Tipus) are hidden
            // here.
            switch (e.Column.Header.ToString())
            {
                case "SzlaSzam":
                    e.Column.Visibility = Visibility.Hidden;
                    break;
                case "FokszamSor":
                    e.Column.Visibility = Visibility.Hidden;
                    break;
                case "Segedoszlop":
                    e.Column.Visibility = Visibility.Hidden;
                    break;
                case "Tipus":
                    e.Column.Visibility = Visibility.Hidden;
                    break;
            }
        }
        /// <summary>
        /// Writes two EPPlus worksheets: every row of VeglegesFkSorok with Tipus 2 rows in bold,
        /// and a second sheet with only the Tipus 1 rows, which include the four summary rows.
        /// </summary>
        private void ExcelExport_click(object sender, RoutedEventArgs e)
        {
            if (tetelekDataGrid.Items.Count > 0)
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                dlg.Title = "Excel File mentése";
                if (dlg.ShowDialog() == true)
                {
                    OfficeOpenXml.ExcelPackage excelPackage = new OfficeOpenXml.ExcelPackage();
                    var ws = excelPackage.Workbook.Worksheets.Add("Főkönyvi kivonat");
                    ws.DefaultRowHeight = 12.75;
                    ws.Row(1).Height = 20;
                    ws.Row(1).Style.Font.Bold = true;
                    ws.Row(2).Height = 20;
                    ws.Row(2).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Left;
                    ws.Row(2).Style.Font.Bold = true;
                    // The title cell holds the Cegneve setting, looked up through the DbSet.
                    ws.Cells[1, 1].Value = _context.AlapBeallitas.Where(b => b.Megnevezes == "Cegneve").FirstOrDefault().Ertek;
                    // Prints the range from the last query with DateTime.ToString, so the current
                    // culture's format is used and times are included.
                    ws.Cells[1, 6].Value = "Időszak: " + kezdo_datum.ToString() + " - " + zaro_datum.ToString();
                    ws.Cells[2, 1].Value = "Főkönyvi Szám";
                    ws.Cells[2, 2].Value = "Főkönyvi Szám Megnevezése";
                    ws.Cells[2, 3].Value = "Nyitó Tartozik";
                    ws.Cells[2, 4].Value = "Nyitó Követel";
                    ws.Cells[2, 5].Value = "Tartozik Forgalom";
                    ws.Cells[2, 6].Value = "Követel Forgalom";
                    ws.Cells[2, 7].Value = "Tartozik(halmozott)";
                    ws.Cells[2, 8].Value = "Követel(halmozott)";
                    ws.Cells[2, 9].Value = "Előjeles Egyenleg";
                    // Data starts at row 3, below the title row and the header row.
                    int i = 3;
                    foreach (FokonyvSorok item in VeglegesFkSorok)
                    {
                        ws.Cells[i, 1].Value = item.Fokszam;
                        ws.Cells[i, 2].Value = item.SzlaNeve;
                        ws.Cells[i, 3].Value = item.TNyit;
                        ws.Cells[i, 4].Value = item.KNyit;
                        ws.Cells[i, 5].Value = item.TForg;
                        ws.Cells[i, 6].Value = item.KForg;
                        ws.Cells[i, 7].Value = item.TEgyenleg;
                        ws.Cells[i, 8].Value = item.KEgyenleg;
                        ws.Cells[i, 9].Value = item.Egyenleg;
                        if (item.Tipus == 2) ws.Row(i).Style.Font.Bold = true;
                        i++;
                    }
                    // i ends one past the last data row; with 10 rows, data fills rows 3–12 and
                    // the range is C3:I13.
                    ws.Cells["C3:I" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
                    ws.Column(1).Width = 13;
                    ws.Column(2).Width = 79;
                    ws.Column(3).AutoFit();
                    ws.Column(4).AutoFit();
                    ws.Column(5).AutoFit();
                    ws.Column(6).Width = 17;
                    ws.Column(7).AutoFit();
                    ws.Column(8).AutoFit();
                    ws.Column(9).AutoFit();
                    var ws2 = excelPackage.Workbook.Worksheets.Add("Összesítés nélkül");
                    ws2.DefaultRowHeight = 12.75;
                    ws2.Row(1).Height = 20;
                    ws2.Row(1).Style.Font.Bold = true;
                    ws2.Row(2).Height = 20;
                    ws2.Row(2).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Left;
                    ws2.Row(2).Style.Font.Bold = true;
                    ws2.Cells[1, 1].Value = _context.AlapBeallitas.Where(b => b.Megnevezes == "Cegneve").FirstOrDefault().Ertek;
                    ws2.Cells[1, 6].Value = "Időszak: " + kezdo_datum.ToString() + " - " + zaro_datum.ToString();
                    ws2.Cells[2, 1].Value = "Főkönyvi Szám";
                    ws2.Cells[2, 2].Value = "Főkönyvi Szám Megnevezése";
                    ws2.Cells[2, 3].Value = "Nyitó Tartozik";
                    ws2.Cells[2, 4].Value = "Nyitó Követel";
                    ws2.Cells[2, 5].Value = "Tartozik Forgalom";
                    ws2.Cells[2, 6].Value = "Követel Forgalom";
                    ws2.Cells[2, 7].Value = "Tartozik(halmozott)";
                    ws2.Cells[2, 8].Value = "Követel(halmozott)";
                    ws2.Cells[2, 9].Value = "Előjeles Egyenleg";
                    i = 3;
                    // Only Tipus 1 rows; group accounts marked Tipus 2 are left out.
                    foreach (FokonyvSorok item in VeglegesFkSorok.Where(x => x.Tipus == 1))
                    {
                        ws2.Cells[i, 1].Value = item.Fokszam;
                        ws2.Cells[i, 2].Value = item.SzlaNeve;
                        ws2.Cells[i, 3].Value = item.TNyit;
                        ws2.Cells[i, 4].Value = item.KNyit;
                        ws2.Cells[i, 5].Value = item.TForg;
                        ws2.Cells[i, 6].Value = item.KForg;
                        ws2.Cells[i, 7].Value = item.TEgyenleg;
                        ws2.Cells[i, 8].Value = item.KEgyenleg;
                        ws2.Cells[i, 9].Value = item.Egyenleg;
                        i++;
                    }
                    ws2.Cells["C3:I" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
                    ws2.Column(1).Width = 13;
                    ws2.Column(2).Width = 79;
                    ws2.Column(3).AutoFit();
                    ws2.Column(4).AutoFit();
                    ws2.Column(5).AutoFit();
                    ws2.Column(6).Width = 17;
                    ws2.Column(7).AutoFit();
                    ws2.Column(8).AutoFit();
                    ws2.Column(9).AutoFit();
                    var sFileName = dlg.FileName;
                    try
                    {
                        // Removes any existing file before writing the package bytes; an IO error
                        // is shown to the user through the catch.
                        if (File.Exists(sFileName)) File.Delete(sFileName);
                        File.Create(sFileName).Close();
                        File.WriteAllBytes(sFileName, excelPackage.GetAsByteArray());
                    }
                    catch (Exception ex)
                    {
                        CustomMessageBox.ShowOK(ex.Message, "", "Értem");
                    }
                    // The package is disposed and the completion message shown after the try
                    // block, whether or not the write succeeded.
                    excelPackage.Dispose();
                    CustomMessageBox.ShowOK("Kész!", "", "Rendben");
                }
            }
        }
        /// <summary>
        /// Resets the static MainWindow.LekerdezesFokonyvOpen flag when this window closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.LekerdezesFokonyvOpen = false;
        }
    }
}
