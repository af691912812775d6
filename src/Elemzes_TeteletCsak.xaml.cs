/*
 * Shows a maximizable, borderless-style window listing invoice headers and their item rows chosen
 * by a SQL filter, with export to an xlsx file and a button that opens the selected invoice. The
 * constructor applies the user's style dictionary and colours and wires a BackgroundWorker;
 * Window_Loaded starts it, DoWork loads three context sets off the UI thread, and the completion
 * handler builds the rows with Adatok and binds them to the grid. A Win32 message hook sizes the
 * maximized window to the nearest monitor's work area and clamps resizing to MinWidth and
 * MinHeight. The wait cursor set while binding is cleared by the grid's container generator
 * events.
 */
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;


namespace Ixnenex
{

    public partial class Elemzes_RitkaSzoveg : Window
    {
        /// <summary>
        /// Only the context-taking constructor assigns this, and DoWork, Adatok and Excel_export
        /// all read it, so the window has to be built through that constructor.
        /// </summary>
        private Context _context;
        private const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Set by InitializeWindowSource and read by ResizeWindow, which cannot send its message
        /// until this holds the window's source.
        /// </summary>
        private HwndSource hwndSource;
        #region Beallitasok

        public Ixnenex.Model.ViewModel viewModel { get; set; }

     

        /// <summary>
        /// Supplies the style dictionary name and the resource keys for the title, border and
        /// close-button colours that the constructor applies.
        /// </summary>
        UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Chains to the parameterless constructor first, so the UI is built and the worker is
        /// wired before the context is stored.
        /// </summary>
        public Elemzes_RitkaSzoveg(Context _context) : this()
        {

            this._context = _context;
        }

        /// <summary>
        /// Runs the database loading once. The completion handler unsubscribes both handlers and
        /// disposes it after the first run.
        /// </summary>
        BackgroundWorker backgroundWorker = new BackgroundWorker();

        /// <summary>
        /// Builds the UI and styling but leaves _context unset. The toolbar (eszkoztar) stays
        /// hidden until the data is bound.
        /// </summary>
        public Elemzes_RitkaSzoveg()
        {

            InitializeComponent();
            // Starts at 95% of the primary screen. For example, 1920x1080 gives 1824x1026.
            Width = SystemParameters.PrimaryScreenWidth * 0.95;
            Height = SystemParameters.PrimaryScreenHeight * .95;
            eszkoztar.Visibility = Visibility.Hidden;


            // Moves keyboard focus to the first focusable element once the window is shown.
            Loaded += (sender, e) =>
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            };

            // The handle exists only after SourceInitialized, so the hook that handles
            // WM_GETMINMAXINFO and WM_WINDOWPOSCHANGING is attached here. OnApplyTemplate attaches
            // the same hook too.
            SourceInitialized += (s, e) =>
            {
                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
            };

            // Toggles between Maximized and Normal. The second Click handler, added below, runs
            // after this one because handlers run in subscription order, so it sees the new state.
            MaximizeButton.Click += (s, e) =>
            {
                if (this.WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    this.WindowState = WindowState.Normal;
                    // Restoring sets this window to 675 high at the top of the screen.
                    this.Height = 675; this.Top = 0;
                }
            };

            MinimizeButton.Click += (s, e) =>
            {
                this.WindowState = WindowState.Minimized;
            };



            // Chooses the icon from the state just set: NagyMeret.png when maximized,
            // NagyMeret1.png otherwise.
            MaximizeButton.Click += (a, b) => MaxImage.Source = this.WindowState == WindowState.Maximized ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));

            // Replaces every merged dictionary with the single style file named by WindowStilus.
            // The resource keys used below must exist in that file.
            var dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(dictionary);



            // SetResourceReference keeps the brushes linked to the key, so they update if the
            // dictionary's resource changes.
            windowsborder.SetResourceReference(BorderBrushProperty, userPrefs.Alapszin);

            windowtitle.SetResourceReference(BackgroundProperty, userPrefs.Alapszin);


            // Derives from the button's current style and adds a hover trigger. FindResource
            // throws if the key in VilagosAlaszin is not found in the loaded resources.
            var closeButtonStyle = new Style(typeof(Button), CloseButton.Style);
            var trigger = new Trigger { Property = IsMouseOverProperty, Value = true };
            var setter = new Setter { Property = BackgroundProperty, Value = FindResource(userPrefs.VilagosAlaszin) };
            trigger.Setters.Add(setter);
            closeButtonStyle.Triggers.Add(trigger);
            CloseButton.Style = closeButtonStyle;




            // Reads the font size from a static member of UserPreferences, not from the userPrefs
            // instance.
            viewModel = new Ixnenex.Model.ViewModel() { FontSize = Ixnenex.UserPreferences.BetuMeret };
            // RunWorkerCompleted is raised on the UI thread, which lets its handler touch the grid
            // directly.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;

        }
        /// <summary>
        /// Attaches the same message hook once more when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }

        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, Int32 flags);

        /// <summary>
        /// Handles two window messages and returns zero for all of them. The handled flag is set
        /// only when the message's data has been rewritten.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0024: // WM_GETMINMAXINFO code
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;

                case 0x0046: // WM_WINDOWPOSCHANGING code
                    // The OS passes a WINDOWPOS pointer in lParam. It is copied into a managed
                    // struct, edited, and written back further down.
                    WINDOWPOS wp = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    // Changes that do not move the window (SWP_NOMOVE set) are passed through
                    // unchanged. Only a size change is clamped to MinWidth and MinHeight.
                    if ((wp.flags & (int)SWP.NOMOVE) != 0) return IntPtr.Zero;

                    // The rest of this case runs only for hwnds whose source has a root visual.
                    Window model = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                    if (model == null) return IntPtr.Zero;

                    bool changedPos = false;

                    // Raises the proposed size to the window's minimum. For example, with MinWidth
                    // 800 a drag to 650 wide is written back as 800.
                    if (wp.cx < MinWidth) { wp.cx = (int)MinWidth; changedPos = true; }
                    if (wp.cy < MinHeight) { wp.cy = (int)MinHeight; changedPos = true; }

                    // When nothing was clamped, handled stays false and WPF processes the message
                    // as usual.
                    if (!changedPos) return IntPtr.Zero;

                    // Writes the clamped size back into the OS structure, so Windows applies it
                    // and not the size it proposed.
                    Marshal.StructureToPtr(wp, lParam, true);
                    handled = true;
                    break;
            }

            return (IntPtr)0;
        }

        /// <summary>
        /// Fills the maximized position and size in the MINMAXINFO at lParam, so a maximized window
        /// covers the work area and not the whole monitor.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {

            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // MONITOR_DEFAULTTONEAREST picks the monitor holding most of the window, or the
            // closest one. If no monitor is returned, the structure is written back unchanged.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {

                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);

                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // The maximized position is relative to the monitor's origin. For example, with a
                // 40-pixel taskbar at the top, work top 40 minus monitor top 0 gives y = 40.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                // The size is the work area's extent. For example, a 1080-high monitor with that
                // 40-pixel taskbar gives y = 1040.
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            // Writing the struct back is what makes Windows use the new values.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Field order and types follow the Win32 WINDOWPOS layout, which Marshal.PtrToStructure
        /// and StructureToPtr depend on.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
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
        /// Two ints in sequence, matching the Win32 POINT that MINMAXINFO embeds.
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
        /// A class, so one instance is passed to GetMonitorInfo and its rcMonitor and rcWork are
        /// read afterwards.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// GetMonitorInfo expects cbSize to hold the structure's size, so it is set to the
            /// marshalled size when the instance is created.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }

        // struct in <windef.h>
        [StructLayout(LayoutKind.Sequential, Pack = 0)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public static readonly RECT Empty = new RECT();

            /// <summary>
            /// Abs keeps Width non-negative even when right is left of left.
            /// </summary>
            public int Width
            {
                get { return Math.Abs(right - left); }  // Abs needed for BIDI OS
            }

            /// <summary>
            /// Unlike Width, this can be negative if bottom is above top.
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
                this.left = rcSrc.left;
                this.top = rcSrc.top;
                this.right = rcSrc.right;
                this.bottom = rcSrc.bottom;
            }

            /// <summary>
            /// A rectangle with zero or negative width or height counts as empty.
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
                // The equality operator compares all four edges, so any rectangle with all edges
                // at zero prints as Empty.
                if (this == Empty) { return "RECT {Empty}"; }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            public override bool Equals(object obj)
            {
                if (!(obj is RECT)) { return false; }
                return (this == (RECT)obj);
            }

            /// <summary>
            /// Summing the four edges means rectangles with the same edge total share a hash code.
            /// Equality still compares each edge.
            /// </summary>
            public override int GetHashCode()
            {
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }

            public static bool operator ==(RECT rect1, RECT rect2)
            {
                return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            }

            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        // struct in <winuser.h>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            /// <summary>
            /// Field order matches the Win32 MINMAXINFO. WmGetMinMaxInfo writes only ptMaxSize and
            /// ptMaxPosition.
            /// </summary>
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };

        #endregion
        /// <summary>
        /// Values 1 to 8 are the Win32 WMSZ edge codes that ResizeWindow adds to the size command.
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

        /// <summary>
        /// Win32 SetWindowPos flag bits. WindowProc tests only NOMOVE against WINDOWPOS.flags.
        /// </summary>
        private enum SWP : uint
        {
            NOSIZE = 0x0001,
            NOMOVE = 0x0002,
            NOZORDER = 0x0004,
            NOREDRAW = 0x0008,
            NOACTIVATE = 0x0010,
            FRAMECHANGED = 0x0020,
            SHOWWINDOW = 0x0040,
            HIDEWINDOW = 0x0080,
            NOCOPYBITS = 0x0100,
            NOOWNERZORDER = 0x0200,
            NOSENDCHANGING = 0x0400
        }
        /// <summary>
        /// Gets the HwndSource of the Window
        /// </summary>

        private void InitializeWindowSource(object sender, EventArgs e)
        {
            // Yields null when the sender is not a Visual hosted in an HwndSource.
            hwndSource = PresentationSource.FromVisual(sender as Visual) as HwndSource;
        }



        /// <summary>
        /// Sends a WM_SYSCOMMAND message with the given direction mouse click to Windows. 
        /// This will initiate the resizing operation from a Window border.
        /// </summary>

        private void ResizeWindow(ResizeDirection direction)
        {
            // 61440 is 0xF000, the Win32 SC_SIZE command. Adding the edge code, for example
            // BottomRight = 8 giving 61448, starts a system resize from that edge or corner.
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);
       


        #region Ritkatetelek
        /// <summary>
        /// The grid's item source: the rows from Adatok, sorted by invoice id.
        /// </summary>
        List<TetelekSor> DataGridAdat = new List<TetelekSor>();
        List<string> Adokulcsok_Vevok = new List<string>();
        List<string> Adokulcsok_Szall = new List<string>();
        /// <summary>
        /// Holds the last unsorted result of Adatok. Excel_export sorts and writes this list, so an
        /// export before loading completes writes only the headers.
        /// </summary>
        List<TetelekSor> teljes_allaomany = new List<TetelekSor>();

        /// <summary>
        /// The IsBusy check stops a second start while a load is still running.
        /// </summary>
        private void Window_Loaded(object s, RoutedEventArgs e)
        {

            if (backgroundWorker.IsBusy != true)
                backgroundWorker.RunWorkerAsync();


        }
        /// <summary>
        /// Runs on a worker thread and only loads the three sets into the context. Adatok later
        /// reads their Local collections, so it must run after this completes.
        /// </summary>
        private void DoWork(object s, DoWorkEventArgs e)
        {

            _context.BeolvSzamlak.Load();
            _context.BeolvSzamlakTetel.Load();
            _context.Adatx.Load();

        }
        /// <summary>
        /// Runs on the UI thread. On a load error it shows the message and returns, so the toolbar
        /// stays hidden and the grid stays empty.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object s, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                CustomMessageBox.ShowOK(e.Error.Message, "", "Rendben"); return;
            }
            KurzorWait();
            // OrderBy is stable and Adatok puts all headers before all items, so each invoice's
            // header row comes directly before its item rows.
            DataGridAdat = Adatok().OrderBy(d => d.BeolvSzamlakId).ToList();
            tetelekDataGrid.ItemsSource = DataGridAdat;
            DoubleAnimation opacityAnim = new DoubleAnimation();
            opacityAnim.From = 0;
            opacityAnim.To = 1;
            opacityAnim.Duration = new Duration(TimeSpan.FromSeconds(2));
            eszkoztar.Visibility = Visibility.Visible;
            eszkoztar.BeginAnimation(UIElement.OpacityProperty, opacityAnim);
            // Detaches both handlers and disposes the worker, so the load runs once for this
            // window.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();

            // Subscribed only after the items are bound. Its handler clears the wait cursor set
            // just above.
            tetelekDataGrid.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            KurzorNull();
        }



        /// <summary>
        /// Builds one list of header rows (SzlaJel 1) and item rows (SzlaJel 2) for the invoices
        /// returned by the SQL filter, and stores it in teljes_allaomany.
        /// </summary>
        List<TetelekSor> Adatok()
        {
            teljes_allaomany.Clear(); //Minden.
            // Returns the ids of invoices with at least one item flagged 'S' and with no item, of
            // any flag, whose product name appears on more than one 'S'-flagged item row. Only
            // BeolvSzamlakId is filled in each result.
            List<TetelekSor> csakTeljesenTerm = _context.Database.SqlQuery<TetelekSor>("SELECT BeolvSzamlakId FROM BeolvSzamlakTetel where BeolvSzamlakId Not in ( SELECT BeolvSzamlakId FROM BeolvSzamlakTetel where Termeknev in (  SELECT[Termeknev] FROM BeolvSzamlakTetel Group By Termeknev, VSzJelzes Having VSzJelzes = 'S' and Count(Termeknev) > 1) Group By BeolvSzamlakId) and VSzJelzes = 'S' Group by BeolvSzamlakId ").ToList();




            // One header row per selected invoice, left-joined to Adatx rows with a == 0 whose
            // trimmed bs equals the trimmed invoice number and whose dt equals the first ten
            // characters of the invoice date text with spaces removed. Each matching row adds
            // another header row, and a missing match leaves Konyveles empty.
            var SzamlaFejek = from s in _context.BeolvSzamlak.Local
                             join t in csakTeljesenTerm on s.BeolvSzamlakId equals t.BeolvSzamlakId
                             join Konyv in _context.Adatx.Local.Where(x => x.a == 0)
                                 on new { Sorszam = s.Szlasorszam.Trim(), Datum = s.Szladatum.ToString().Replace(" ", "").Substring(0, 10) }
                                 equals new { Sorszam = Konyv.bs.Trim(), Datum = Konyv.dt } into kapcs
                             from sub_kapcs in kapcs.DefaultIfEmpty()
                             select new TetelekSor
                             {
                                 BeolvSzamlakId = s.BeolvSzamlakId,
                                 BizonylatId = s.BizonylatId,
                                 VevoSzallJelzes = s.VevoSzallJelzes,
                                 SzlaJel = 1,
                                 AdoKod = s.BeolvSzamlakId.ToString(), //Itt lesz a Unique ID feltöltve, nem lesz módosítható. 
                                 Kivetel = s.KivetelJel,
                                 Szlasorszam = s.Szlasorszam,
                                 EredetiSzlasorszam = s.EredetiSzlaszam == null ? "-" : s.EredetiSzlaszam,
                                 Szladatum = s.Szladatum.ToString().Replace(" ", "").Substring(0, 10),
                                 Partner = s.EladoNev,
                                 Penznem = s.Penznem,
                                 VegOssz = s.Vegosszeghuf, //HUF-ra van átspórolva!!!!
                                 Esedekesseg = s.Teljdatum,
                                 Szamviteli = s.SzamviteliTelj != null ? s.SzamviteliTelj.Replace(" ", "").Substring(0, 10) : "",
                                 TeljTol = s.Teljidoszaktol != null ? s.Teljidoszaktol.Replace(" ", "").Substring(0, 10) : "",
                                 TeljIg = s.Teljidoszakig != null ? s.Teljidoszakig.Replace(" ", "").Substring(0, 10) : "",
                                 Fiz_hatarido = s.Fiz_hatarido,
                                 Fizetesi_mod = s.Fiz_mod,
                                 IdoszakosElszJelzes = s.IdoszakosElszJelzes,
                                 PenzugyiAfa = s.PenzugyiAfa,
                                 SzlasorszamRend = s.Szlasorszam,
                                 SzladatumRend = s.Szladatum.ToString().Replace(" ", "").Substring(0, 10),
                                 PartnerRend = s.EladoNev,
                                 PenznemRend = s.Penznem,
                                 EredetiSzlaFelt = s.EredetiSzlaszam,
                                 Konyveles = sub_kapcs == null ? "" : sub_kapcs.sz,
                             };




            // One row per item of each selected invoice. The header's texts are reused in
            // different roles: Partner holds the product name, Szladatum the unit,
            // EredetiSzlasorszam the quantity and Penznem the tax rate. The header's own values
            // are kept in the Rend fields.
            var SzamlaTetelek =
                                from Bizonylatok in _context.BeolvSzamlak.Local
                                join t in csakTeljesenTerm on Bizonylatok.BeolvSzamlakId equals t.BeolvSzamlakId
                                join Tetelek in _context.BeolvSzamlakTetel on Bizonylatok.BeolvSzamlakId equals Tetelek.BeolvSzamlakId into joined
                                from Tetelekx in joined.DefaultIfEmpty()
                                select new TetelekSor
                                {
                                    BeolvSzamlakId = Bizonylatok.BeolvSzamlakId,
                                    BeolvSzamlakTetelId = Tetelekx.BeolvSzamlakTetelId,
                                    VevoSzallJelzes = Bizonylatok.VevoSzallJelzes,
                                    SzlaJel = 2,
                                    Kimarad = Tetelekx.KimaradJel,
                                    BizonylatId = Bizonylatok.BizonylatId,
                                    Szlasorszam = Tetelekx.Elolegjel == 1 && String.IsNullOrEmpty(Tetelekx.Konyveles) ? "Előleg" : Tetelekx.Elolegjel == 2 && String.IsNullOrEmpty(Tetelekx.Konyveles) ? "Végszla." : Tetelekx.Konyveles,
                                    EredetiSzlasorszam = Tetelekx == null || Tetelekx.Menny == null ? "" : Tetelekx.Menny,
                                    AdoKod=Tetelekx.AdoKod,
                                    Szladatum = Tetelekx == null || Tetelekx.Mertekegys == null ? "" : Tetelekx.Mertekegys,
                                    PenzugyiAfa = false,
                                    Partner = Tetelekx == null || Tetelekx.Termeknev == null ? "" : Tetelekx.Termeknev,
                                    Penznem = Tetelekx.Adokulcs,
                                    VegOssz = Tetelekx.Nettoarhuf,
                                    NettoAr = Tetelekx.Nettoar,
                                    Esedekesseg = Bizonylatok.Esedekesseg,
                                    Fiz_hatarido = Bizonylatok.Fiz_hatarido,
                                    Fizetesi_mod = "",
                                    SzlasorszamRend = Bizonylatok.Szlasorszam,
                                    SzladatumRend = Bizonylatok.Szladatum.ToString().Replace(" ", "").Substring(0, 10),
                                    PartnerRend = Bizonylatok.EladoNev,
                                    PenznemRend = Bizonylatok.Penznem,
                                    EredetiSzlaFelt = Bizonylatok.EredetiSzlaszam,
                                    Konyveles=""
                                };


            // Union keeps the header rows first, then the item rows, and drops items that
            // TetelekSor's equality treats as duplicates.
            teljes_allaomany = SzamlaFejek.Union(SzamlaTetelek).ToList();


            return teljes_allaomany;
        }


        #endregion
        #region Excel
        /// <summary>
        /// Writes teljes_allaomany to a single worksheet: the company name in row 1, column titles
        /// in row 2 and one row per record from row 3 on.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {


            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog.Title = "Excel File mentése";
            // ShowDialog returns a nullable bool. Cancelling gives false and nothing is written.
            if ((bool)saveFileDialog.ShowDialog())
            {
                OfficeOpenXml.ExcelPackage exp = new OfficeOpenXml.ExcelPackage();
                string sheetname = "Tételek";
                var workSheet = exp.Workbook.Worksheets.Add(sheetname);
                workSheet.DefaultRowHeight = 12.75;


                workSheet.Row(1).Height = 20;
                workSheet.Row(1).Style.Font.Bold = true;
                workSheet.Row(2).Height = 20;
                workSheet.Row(2).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                workSheet.Row(2).Style.Font.Bold = true;
                // Takes the Ertek of the first AlapBeallitas row whose Megnevezes is "Cegneve".
                workSheet.Cells[1, 1].Value = _context.AlapBeallitas.Where(b => b.Megnevezes == "Cegneve").FirstOrDefault().Ertek;
                workSheet.Cells[2, 1].Value = "Sorszám/ÁfaKód";
                workSheet.Cells[2, 2].Value = "SzámlaSorszám";
                workSheet.Cells[2, 3].Value = "EredetiSzlaSorszám/Mennyiség";
                workSheet.Cells[2, 4].Value = "SzlaDátum/Menny.Egység";
                workSheet.Cells[2, 5].Value = "Partner/TételMegnevezés";
                workSheet.Cells[2, 6].Value = "Könyvelés";
                workSheet.Cells[2, 7].Value = "DevizaNem/Adókód";
                workSheet.Cells[2, 8].Value = "Végösszeg";
                workSheet.Cells[2, 9].Value = "Telj.Kelt/SzámviteliTelj.";
                workSheet.Cells[2, 10].Value = "FizetésiMód";



                // Data starts on row 3, under the company-name row and the title row.
                int i = 3;

                // Sorted by invoice id as in the grid, so each bold header row sits above its
                // items.
                var SzlaNyomt = teljes_allaomany.OrderBy(d => d.BeolvSzamlakId).ToList();
                foreach (var adat in SzlaNyomt)
                {
                    workSheet.Cells[i, 1].Value = adat.AdoKod;
                    workSheet.Cells[i, 2].Value = adat.Szlasorszam;
                    workSheet.Cells[i, 3].Value = adat.EredetiSzlasorszam;
                    workSheet.Cells[i, 4].Value = adat.Szladatum;
                    workSheet.Cells[i, 5].Value = adat.Partner;
                    workSheet.Cells[i, 6].Value = adat.Konyveles;
                    workSheet.Cells[i, 7].Value = adat.Penznem;
                    // Empty text leaves the cell null. Otherwise spaces are removed and the text
                    // is parsed as a decimal, so the number format below applies.
                    workSheet.Cells[i, 8].Value = String.IsNullOrEmpty(adat.VegOssz.ToString()) ? (decimal?)null : decimal.Parse(adat.VegOssz.ToString().Replace(" ", ""));
                    workSheet.Cells[i, 9].Value = adat.Esedekesseg;
                    workSheet.Cells[i, 10].Value = adat.Fizetesi_mod;

                    // Header rows (SzlaJel 1) are bold and item rows are not.
                    if (adat.SzlaJel == 1)
                    {
                        workSheet.Row(i).Style.Font.Bold = true;
                    }

                    i++;

                }

                // After the loop i is one past the last row. For example, 5 records fill rows 3 to
                // 7, i ends at 8, and the formats cover rows 2 to 8.
                workSheet.Cells["H2:H" + i].Style.Numberformat.Format = "#,##0.00";
                workSheet.Cells["I2:I" + i].Style.Numberformat.Format = "yyyy-mm-dd";


                workSheet.Column(1).Width = 9;
                workSheet.Column(2).Width = 16;
                workSheet.Column(3).Width = 4;
                workSheet.Column(4).Width = 11;
                workSheet.Column(5).Width = 50;
                workSheet.Column(6).Width = 30;
                workSheet.Column(7).Width = 7;
                workSheet.Column(8).Width = 14;
                workSheet.Column(9).Width = 11;


                // Any failure while replacing or writing the file is shown in a message box, and
                // the package is still disposed afterwards.
                string excelName = saveFileDialog.FileName;
                try
                {
                    // An existing file at the chosen path is deleted and recreated before the
                    // bytes are written.
                    if (System.IO.File.Exists(excelName))
                    {
                        System.IO.File.Delete(excelName);
                    }

                    System.IO.File.Create(excelName).Close();
                    System.IO.File.WriteAllBytes(excelName, exp.GetAsByteArray());
                    CustomMessageBox.ShowOK("Kész!", "", "Értem");
                }
                catch (Exception ex)
                {
                    CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                }

                // Runs whether or not the write succeeded, because the catch does not rethrow.
                exp.Dispose();
            }

        }
        #endregion

        #region Szamlakep
        /// <summary>
        /// Header and item rows both carry BeolvSzamlakId, so selecting either opens the same
        /// invoice.
        /// </summary>
        private void Szamlakep_Click(object sender, RoutedEventArgs e)
        {
            TetelekSor adat = tetelekDataGrid.SelectedItem as TetelekSor;
            if (adat == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben"); return;
            }
            // Opened modeless, so several invoice windows can be open alongside this one.
            new Beolvasas_Szamlak(adat.BeolvSzamlakId, false) { ShowInTaskbar = true, WindowStartupLocation = WindowStartupLocation.CenterScreen }.Show();




        }
        #endregion


        /// <summary>
        /// Clears the static RitkaTermOpen flag on MainWindow when this window closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.RitkaTermOpen = false;
        }

        /// <summary>
        /// Clears any wait cursor before closing, so it does not outlive the window.
        /// </summary>
        private void CloseButton_click(object sender, RoutedEventArgs e) //Ez is az ablak bezárását végzi.
        {

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Mouse.OverrideCursor = (null);
            }));
            Close();
        }

        /// <summary>
        /// Clears the app-wide cursor override through the dispatcher. Invoke runs the change
        /// synchronously and works from any thread.
        /// </summary>
        private void KurzorNull()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Mouse.OverrideCursor = (null);
            }));
        }

        /// <summary>
        /// Sets the wait cursor for the whole application until KurzorNull or the grid's status
        /// handler clears it.
        /// </summary>
        private void KurzorWait()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }));
        }
        /// <summary>
        /// Counts the grid generator's status changes since the handler was attached and is never
        /// reset.
        /// </summary>
        int szamlalo = 0;

        /// <summary>
        /// Clears the wait cursor as the grid builds its rows. With more than 100 items only the
        /// fourth status change clears it, and with 100 or fewer every change does.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            szamlalo++;
            if (tetelekDataGrid.Items.Count > 100)
            {
                if (szamlalo == 4)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Mouse.OverrideCursor = (null);
                    }));
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Mouse.OverrideCursor = (null);
                }));
            }

        }
    }



}
