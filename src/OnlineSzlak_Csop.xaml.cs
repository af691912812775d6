/*
 * A borderless WPF window lists invoice headers and their line items whose KapcsTablaMi rows match
 * a ledger account filter. It offers tools to export the list to an .xlsx file, open or print one
 * invoice, total the selected rows and flag invoices. A Win32 message hook keeps a maximised
 * window inside the monitor's work area and enforces MinWidth and MinHeight. On load, a
 * BackgroundWorker with an empty DoWork completes straight away. Its completion handler checks
 * that four AlapBeallitas settings exist and that KapcsTablaMi has rows before revealing the
 * toolbar. Fkszures_Click fills teljes_allomany, which both the grid and the export read, and one
 * _context serves every query until OnClosed disposes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for OnlineSzlak_Csop.xaml
    /// </summary>
    public partial class OnlineSzlak_Csop : Window
    {
        #region

        /// <summary>
        /// wParam for this message is built in ResizeWindow from ResizeDirection.
        /// </summary>
        const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Set only by InitializeWindowSource; ResizeWindow dereferences it, so
        /// InitializeWindowSource must have run before any resize request.
        /// </summary>
        HwndSource hwndSource;
        /// <summary>
        /// Incremented only by ItemContainerGenerator_StatusChanged and never reset, so it counts
        /// status changes across every reload of the grid.
        /// </summary>
        private int szamlalo;


        /// <summary>
        /// ResizeWindow adds these values to 61440 to form the WM_SYSCOMMAND wParam, so each
        /// member's number must stay as it is; Left (1) gives 61441 and BottomRight (8) gives
        /// 61448.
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
        /// Sends synchronously: the call returns only after the target window has processed the
        /// message.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        #endregion

        /// <summary>
        /// Created in the constructor with FontSize taken from the static UserPreferences.BetuMeret
        /// rather than from the userPrefs instance.
        /// </summary>
        public Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// Supplies the style dictionary name and the resource keys that the constructor applies to
        /// the border, title bar and close button.
        /// </summary>
        UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Started once by Window_Loaded; the completion handler detaches both handlers and
        /// disposes it after the checks pass, so a later start would do nothing useful.
        /// </summary>
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// The single context behind every query, entity lookup and SaveChanges in this window;
        /// OnClosed disposes it, so no database call may run after the window closes.
        /// </summary>
        Context _context = new Context(Felvitel_Cegek.Connstring);
        /// <summary>
        /// Holds the result of the latest filter; Fkszures_Click clears and refills it, the grid is
        /// sorted from it and Excel_export writes it.
        /// </summary>
        List<TetelekSor> teljes_allomany = new List<TetelekSor>();

        #region Window move and resizers

        /// <summary>
        /// Flag bits of WINDOWPOS.flags; WindowProc tests only NOMOVE.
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
        /// Read from and written back to the message's lParam with Marshal, so the field order must
        /// match the native layout and must not be changed.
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
        /// cbSize is preset to the marshalled size, which GetMonitorInfo requires before it fills
        /// the structure; being a class, it is passed to the API as a pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }

        /// <summary>
        /// Field order left, top, right, bottom matches the native rectangle layout used by
        /// MONITORINFO.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// Never assigned, so it keeps the default value; ToString compares against it.
            /// </summary>
            public static readonly RECT Empty;

            public int Width
            {
                get { return Math.Abs(right - left); }  // Abs needed for BIDI OS
            }
            /// <summary>
            /// Unlike Width, no Abs here, so bottom less than top yields a negative height.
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
            /// Zero or negative extent counts as empty; for example left 10 and right 10 gives
            /// true.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    // BUGBUG : On Bidi OS (hebrew, arabic) left > right
                    return left >= right || top >= bottom;
                }
            }
            /// <summary>
            /// A rectangle equal to Empty prints as "RECT {Empty}", any other as its four
            /// coordinates.
            /// </summary>
            public override string ToString()
            {
                if (this == Empty) { return "RECT {Empty}"; }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            public override bool Equals(object obj)
            {
                if (!(obj is Rect)) { return false; }
                return (this == (RECT)obj);
            }

            /// <summary>Return the HashCode for this struct (not garanteed to be unique)</summary>
            public override int GetHashCode()
            {
                // Summing means different rectangles can share a hash, for example (0,0,1,2) and
                // (0,0,2,1); equal rectangles always share one.
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }


            /// <summary> Determine if 2 RECT are equal (deep compare)</summary>
            public static bool operator ==(RECT rect1, RECT rect2)
            {
                // Field-by-field comparison; != below is its negation.
                return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            }

            /// <summary> Determine if 2 RECT are different(deep compare)</summary>
            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        /// <summary>
        /// Called from WmGetMinMaxInfo with the nearest-monitor flag, so a window off every screen
        /// still gets a monitor.
        /// </summary>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// Five POINTs in native order; WmGetMinMaxInfo edits only ptMaxPosition and ptMaxSize and
        /// copies the rest back unchanged.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            /// <summary>x coordinate of point.</summary>
            public int x;
            /// <summary>y coordinate of point.</summary>
            public int y;

            /// <summary>Construct a point of coordinates (x,y).</summary>
            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Attaches WindowProc to this window's HwndSource when the template is applied; the
        /// constructor's SourceInitialized handler also attaches it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(WindowProc);
        }

        /// <summary>
        /// Handles two messages and returns zero for all of them. handled is set only for
        /// WM_GETMINMAXINFO and when WM_WINDOWPOSCHANGING had its size raised, so every other
        /// message goes on to default processing.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0024:/* WM_GETMINMAXINFO */
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                case 0x0046: /* WM_WINDOWPOSCHANGING */
                    // A copy of the native structure; changes reach Windows only through the
                    // StructureToPtr call below.
                    WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    // A position change flagged as not moving is left alone, for example flags
                    // 0x0003 gives 0x0003 & 0x0002 = 2, so the method returns without size checks.
                    if ((pos.flags & (int)SWP.NOMOVE) != 0) /* SWP_NOMOVE */
                    {
                        return IntPtr.Zero;
                    }

                    Window wnd = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                    if (wnd == null)
                    {
                        return IntPtr.Zero;
                    }
                    bool changedPos = false;
                    // Sizes below the minimum are raised to it, for example MinWidth 800 and cx
                    // 640 become cx 800; the int cast drops any fraction of MinWidth.
                    if (pos.cx < this.MinWidth) { pos.cx = (int)this.MinWidth; changedPos = true; }
                    if (pos.cy < this.MinHeight) { pos.cy = (int)this.MinHeight; changedPos = true; }

                    // If nothing was raised, the message is left for default handling without
                    // rewriting lParam.
                    if (!changedPos)
                    {
                        return IntPtr.Zero;
                    }

                    Marshal.StructureToPtr(pos, lParam, true);
                    handled = true;
                    break;
            }
            return (IntPtr)0;
        }

        /// <summary>
        /// Caps maximised size and position to the work area of the window's monitor. Example: a
        /// monitor of 0,0,1920,1080 with work area 0,0,1920,1040 gives ptMaxPosition 0,0 and
        /// ptMaxSize 1920 by 1040, so a maximised window does not cover the area outside the work
        /// area.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {

            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            // With no monitor handle the structure is written back unchanged.
            if (monitor != IntPtr.Zero)
            {

                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // Position is relative to the monitor's own origin, for example monitor left 0 and
                // work-area left 60 gives x = 60.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            // mmi is a copy, so the edited values take effect only once written back into lParam.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Event-handler signature; stores the HwndSource of the sending visual for ResizeWindow to
        /// use.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual(sender as Visual) as HwndSource;
        }

        private void ResizeWindow(ResizeDirection direction)
        {
            // For example BottomRight (8) sends wParam 61448; hwndSource must already be set.
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }
        #endregion
        /// <summary>
        /// Sizes the window to 95% of the primary screen, for example 1920 by 1080 gives 1824 by
        /// 1026. The toolbar eszkoztar stays hidden until the completion handler's checks pass.
        /// </summary>
        public OnlineSzlak_Csop()
        {
            InitializeComponent();
            this.Width = SystemParameters.PrimaryScreenWidth * 0.95;
            this.Height = SystemParameters.PrimaryScreenHeight * 0.95;
            eszkoztar.Visibility = Visibility.Hidden;
            this.Loaded += (sender, e) =>
            {
                // Moves keyboard focus to the first focusable element once the window is loaded.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            };

            SourceInitialized += (s, e) =>
            {
                // The handle exists from SourceInitialized on, so the hook can be attached here.
                HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(new HwndSourceHook(WindowProc));
            };
            // The two Click handlers on MaximizeButton run in subscription order: this one changes
            // WindowState first, and the second then picks the icon from the new state; swapping
            // them would show the icon for the old state.
            MaximizeButton.Click += (s, e) =>
            {
                if (this.WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;
                }
                else
                {
                    // Restoring forces a height of 675 pinned to the top of the screen.
                    this.WindowState = WindowState.Normal;
                    this.Height = 675;
                    this.Top = 0;
                }
            };
            MinimizeButton.Click += (s, e) =>
            {
                this.WindowState = WindowState.Minimized;
            };
            MaximizeButton.Click += (a, b) =>
            {
                // After the toggle, a maximised window shows NagyMeret.png and a normal one
                // NagyMeret1.png.
                MaxImage.Source = this.WindowState == WindowState.Maximized ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.Relative)) : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.Relative));
            };
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            // The style dictionary is chosen by the userPrefs.WindowStilus name. Clearing the
            // merged dictionaries first leaves only this one, and it must be merged before
            // FindResource and SetResourceReference below, or their keys are not found.
            resourceDictionary.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.Relative);
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(resourceDictionary);
            // Resource references are dynamic, so the border and title brushes follow later
            // changes to the resource under userPrefs.Alapszin.
            windowsborder.SetResourceReference(BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(BackgroundProperty, userPrefs.Alapszin);

            // A style already in use is sealed and cannot take new triggers, so a derived style
            // based on the close button's current one is built and assigned instead.
            var closeStyle = new Style(typeof(Button), CloseButton.Style);

            // now add a trigger to the "copied" style
            var mouseOverTrigger = new Trigger() { Property = Button.IsMouseOverProperty, Value = true };
            // FindResource resolves the hover brush once here, so the trigger keeps that brush
            // even if the resource changes later.
            mouseOverTrigger.Setters.Add(new Setter() { Property = Button.BackgroundProperty, Value = FindResource(userPrefs.VilagosAlaszin) });
            closeStyle.Triggers.Add(mouseOverTrigger);

            CloseButton.Style = closeStyle;
            viewModel = new Model.ViewModel()
            {
                FontSize = UserPreferences.BetuMeret
            };


            // The worker is started from the UI thread, so RunWorkerCompleted is raised back on
            // it, which the completion handler needs because it touches controls and _context.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;

        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // RunWorkerAsync throws while the worker is still running, so the IsBusy guard
            // prevents a second start.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {

        }

        /// <summary>
        /// Runs the start-up checks in a fixed order: settings Prop5, Prop2, Prop14 and Prop15 must
        /// each have a non-empty Ertek, and KapcsTablaMi must hold at least one row. The first
        /// failing check clears the wait cursor, shows a message and returns, leaving the toolbar
        /// hidden and the worker handlers attached. Only when all checks pass is the toolbar faded
        /// in and the worker released.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            KurzorWait();
            // FirstOrDefault gives null when no row matches, so the IsNullOrEmpty test covers both
            // a missing setting and an empty value.
            string beallitasErtek = _context.Database.SqlQuery<string>(@"SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop5'").FirstOrDefault();
            if (string.IsNullOrEmpty(beallitasErtek))
            {
                // The application-wide wait cursor is cleared before the message box so the dialog
                // does not show it.
                System.Windows.Input.Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Kérm, hogy adja meg a könyvelési tételek nézetnél (a főkönyvi kivonaton) a bankszámlaszámokat.", "", "Rendben");
                return;
            }
            beallitasErtek = _context.Database.SqlQuery<string>(@"SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop2'").FirstOrDefault();
            if (string.IsNullOrEmpty(beallitasErtek))
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Kérm, hogy adja meg a könyvelési tételek nézetnél (a főkönyvi kivonaton) a Vevők valamennyi számlaszámát.", "", "Rendben");
                return;
            }
            beallitasErtek = _context.Database.SqlQuery<string>(@"SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop14'").FirstOrDefault();
            if (string.IsNullOrEmpty(beallitasErtek))
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Kérm, hogy adja meg a könyvelési tételek nézetnél (a főkönyvi kivonaton) a Szállítók valamennyi számlaszámát.", "", "Rendben");
                return;
            }
            beallitasErtek = _context.Database.SqlQuery<string>(@"SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop15'").FirstOrDefault();
            if (string.IsNullOrEmpty(beallitasErtek))
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Kérm, hogy adja meg a könyvelési tételek nézetnél (a főkönyvi kivonaton) a Pénztár valamennyi számlaszámát.", "", "Rendben");
                return;
            }

            // A count query always returns one row; zero means no invoice has been linked yet.
            int kapcsolatokSzama = _context.Database.SqlQuery<int>(@"SELECT Count(KapcsTablaId) FROM KapcsTablaMi").FirstOrDefault();
            if (kapcsolatokSzama == 0)
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Kérm, hogy a Teljesség alternatív tesztelésével rendelje össze a számlákat a könyveléssel, hogy használni tudja ezt a nézetet.", "", "Rendben");
                return;
            }

            // Fades from 0 to 1 opacity over two seconds; Visibility is set first because a hidden
            // element is not drawn even while its opacity animates.
            var fadeIn = new System.Windows.Media.Animation.DoubleAnimation();
            fadeIn.From = 0;
            fadeIn.To = 1;
            fadeIn.Duration = new Duration(TimeSpan.FromSeconds(2));
            eszkoztar.Visibility = Visibility.Visible;
            eszkoztar.BeginAnimation(UIElement.OpacityProperty, fadeIn);
            // Detaching and disposing the worker makes this success path run once per window.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
            // Subscribed only after the checks pass, so grid status changes clear the wait cursor
            // from then on.
            tetelekDataGrid.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            KurzorNull();
        }
        /// <summary>
        /// Clears the wait cursor after rows are generated. With 100 rows or fewer, every status
        /// change clears it. With more than 100, only the fourth change counted since the window
        /// opened clears it; for 250 rows, changes 1 to 3 leave the cursor and change 4 clears it.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            szamlalo = szamlalo + 1;
            if (tetelekDataGrid.Items.Count > 100)
            {
                if (szamlalo == 4)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        System.Windows.Input.Mouse.OverrideCursor = null;
                    }));
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    System.Windows.Input.Mouse.OverrideCursor = null;
                }));
            }
        }
        /// <summary>
        /// Loads headers and line items linked through KapcsTablaMi to the account text in
        /// Fkszla_txt and shows them sorted by partner, invoice number and row kind.
        /// teljes_allomany is cleared before validation, so an unparseable amount returns with the
        /// list empty, and a following export writes only the header rows.
        /// </summary>
        private void Fkszures_Click(object sender, RoutedEventArgs e)
        {
            teljes_allomany.Clear();
            szladatum.Header = "Kelt/MennyiségiEgys.";
            decimal Ertek;
            // With empty text TryParse fails and Ertek stays 0, which the query then uses as the
            // threshold when the checkbox is on.
            bool korrekt = Decimal.TryParse(LenyegessegTxt.Text, out Ertek);
            if (!String.IsNullOrEmpty(LenyegessegTxt.Text) && !korrekt)
            {
                return;
            }
            // Checked with operator index 0 keeps totals at or above the amount, checked with any
            // other index keeps totals at or below it, and unchecked matches any non-null
            // Vegosszeg, since a NULL fails both SQL comparisons.
            var osszegFeltetel = chklenyegesseg.IsChecked == true ? OperatorCmb.SelectedIndex == 0 ? "and ( a.Vegosszeg >= {2})" : "and ( a.Vegosszeg <= {2})" : "and ( a.Vegosszeg >= 0 or a.Vegosszeg <= 0)";
            // Line-item rows with SzlaJel 2. Their item columns are placed in the header-shaped
            // fields, for example Menny in EredetiSzlasorszam, Mertekegys in Szladatum and
            // Termeknev in Partner, while the *Rend fields carry header values so lines sort next
            // to their invoice. The {n} markers are passed as query parameters; only
            // osszegFeltetel is concatenated, and it comes from fixed strings. Typing 311 yields
            // the patterns "%T 311%" and "%K 311%".
            var Mqueried_BeolvSzamlakTetel =
                _context.Database.SqlQuery<TetelekSor>(@"SELECT a.BeolvSzamlakId, BeolvSzamlakTetelId, a.VevoSzallJelzes, SzlaJel = 2, CASE WHEN Elolegjel = 1 and (Konyveles = '' or Konyveles is null) THEN 'Előleg' ELSE CASE WHEN  Elolegjel = 2 and (Konyveles = '' or Konyveles is null) THEN 'Végszla.' ELSE Konyveles END END AS Szlasorszam,  
            EredetiSzlasorszam = Menny, AdoKod = CONVERT(varchar(10), a.BeolvSzamlakId), Szladatum = Mertekegys, Partner = Termeknev, Penznem = Adokulcs, VegOssz = Nettoarhuf, NettoAr, Bruttoarhuf, Fiz_hatarido, Fizetesi_mod = '', SzlasorszamRend = a.Szlasorszam, FORMAT(a.Szladatum, 'yyyy-MM-dd') as SzladatumRend,  
            PartnerRend = a.EladoNev, PenznemRend = a.Penznem, CASE WHEN EredetiSzlaszam is null THEN NULL ELSE EredetiSzlaszam END AS EredetiSzlaFelt, Konyveles = '' 
            FROM BeolvSzamlak a join BeolvSzamlakTetel b on a.BeolvSzamlakId = b.BeolvSzamlakId
            left join KapcsTablaMi c on a.BeolvSzamlakId = c.BeolvSzamlakId
            where (c.sz like {0} or c.sz like {1} )" + osszegFeltetel, "%T " + Fkszla_txt.Text + "%", "%K " + Fkszla_txt.Text + "%", Ertek).ToList();
            // Header rows with SzlaJel 1 and Konyveles taken from the linked KapcsTablaMi row; a
            // header with several matching KapcsTablaMi rows is returned once per row.
            var Mqueried_MiSzamlaTetelek =
                _context.Database.SqlQuery<TetelekSor>(@"SELECT a.BeolvSzamlakId, BizonylatId, a.VevoSzallJelzes, SzlaJel = 1, AdoKod =  CONVERT(varchar(10), a.BeolvSzamlakId), Kivetel = KivetelJel,a.Szlasorszam, CASE WHEN EredetiSzlaszam is null THEN '-' ELSE EredetiSzlaszam END AS EredetiSzlasorszam, 
            FORMAT(a.Szladatum, 'yyyy-MM-dd') as Szladatum, Partner = a.EladoNev, a.Penznem, VegOssz = Vegosszeghuf, Bruttoarhuf = Vegosszeghuf, Esedekesseg = Teljdatum, Szamviteli = SzamviteliTelj, TeljTol = Teljidoszaktol, TeljIg = Teljidoszakig, Fiz_hatarido, 
            Fizetesi_mod = Fiz_mod, IdoszakosElszJelzes, PenzugyiAfa, SzlasorszamRend = a.Szlasorszam, FORMAT(a.Szladatum, 'yyyy-MM-dd') as SzladatumRend, 
            PartnerRend = a.EladoNev, PenznemRend = a.Penznem, CASE WHEN EredetiSzlaszam is null THEN NULL ELSE EredetiSzlaszam END AS EredetiSzlaFelt, Konyveles = c.sz  
            FROM BeolvSzamlak a left join KapcsTablaMi c on a.BeolvSzamlakId = c.BeolvSzamlakId
            where (c.sz like {0} or c.sz like {1} ) " + osszegFeltetel, "%T " + Fkszla_txt.Text + "%", "%K " + Fkszla_txt.Text + "%", Ertek).ToList();
            // Union puts the header rows first and the line rows after, dropping items that
            // TetelekSor's equality treats as duplicates.
            teljes_allomany = Mqueried_MiSzamlaTetelek.Union(Mqueried_BeolvSzamlakTetel).ToList();
            if (teljes_allomany != null)
            {
                // Within one partner and invoice number, SzlaJel puts the header (1) before its
                // lines (2).
                tetelekDataGrid.ItemsSource = teljes_allomany.OrderBy(row => row.PartnerRend).ThenBy(row => row.SzlasorszamRend).ThenBy(row => row.SzlaJel);
            }
        }
        private void LenyegessegChk(object sender, RoutedEventArgs e)
        {
            // Toggling the amount checkbox reruns the same filter.
            Fkszures_Click(sender, e);
        }
        /// <summary>
        /// Both header and line rows carry BeolvSzamlakId, so either kind opens the invoice window,
        /// shown non-modally.
        /// </summary>
        private void Szamlakep_Click(object sender, RoutedEventArgs e)
        {
            TetelekSor sorAdat = tetelekDataGrid.SelectedItem as TetelekSor;
            if (sorAdat == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }
            Beolvasas_Szamlak beolvasas_Szamlak_Window = new Beolvasas_Szamlak(sorAdat.BeolvSzamlakId, false)
            {
                ShowInTaskbar = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            beolvasas_Szamlak_Window.Show();
        }
        /// <summary>
        /// Writes teljes_allomany, not the grid's current view, to one worksheet. Row 1 holds the
        /// company name, row 2 the column titles and data starts at row 3. LINQ OrderBy is stable,
        /// so after sorting by BeolvSzamlakId each header still precedes its lines, as Union left
        /// them.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog.Title = "Excel File mentése";

            // ShowDialog returns false when the dialog is cancelled, and nothing is written.
            if ((bool)saveFileDialog.ShowDialog())
            {

                OfficeOpenXml.ExcelPackage excel = new OfficeOpenXml.ExcelPackage();
                var workSheet = excel.Workbook.Worksheets.Add("Tételek");
                workSheet.DefaultRowHeight = 12.75;
                workSheet.Row(1).Height = 20;
                workSheet.Row(1).Style.Font.Bold = true;
                workSheet.Row(2).Height = 20;
                workSheet.Row(2).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                workSheet.Row(2).Style.Font.Bold = true;
                // Row 1 holds the company name; it stays empty if the Cegneve setting is missing.
                workSheet.Cells[1, 1].Value = _context.AlapBeallitas.Where(b => b.Megnevezes == "Cegneve").FirstOrDefault()?.Ertek;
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
                int row = 3;
                foreach (var item in teljes_allomany.OrderBy(d => d.BeolvSzamlakId).ToList())
                {
                    workSheet.Cells[row, 1].Value = item.AdoKod;
                    workSheet.Cells[row, 2].Value = item.Szlasorszam;
                    workSheet.Cells[row, 3].Value = item.EredetiSzlasorszam;
                    workSheet.Cells[row, 4].Value = item.Szladatum;
                    workSheet.Cells[row, 5].Value = item.Partner;
                    workSheet.Cells[row, 6].Value = item.Konyveles;
                    workSheet.Cells[row, 7].Value = item.Penznem;
                    // A null VegOssz gives an empty string and an empty cell; otherwise its text
                    // is parsed back to a decimal with spaces removed, so the cell holds a number
                    // the column H format applies to.
                    workSheet.Cells[row, 8].Value = string.IsNullOrEmpty(item.VegOssz.ToString()) ? (decimal?)null : decimal.Parse(item.VegOssz.ToString().Replace(" ", ""));
                    workSheet.Cells[row, 9].Value = item.Esedekesseg;
                    workSheet.Cells[row, 10].Value = item.Fizetesi_mod;

                    // Header rows are bold and line rows plain, mirroring SzlaJel.
                    if (item.SzlaJel == 1)
                    {
                        workSheet.Row(row).Style.Font.Bold = true;
                    }
                    row++;
                }
                // After the loop row is one past the last data row, for example 10 items fill rows
                // 3 to 12 and the range runs H2:H13.
                workSheet.Cells["H2:H" + row.ToString()].Style.Numberformat.Format = "#,##0.00";
                workSheet.Cells["I2:I" + row.ToString()].Style.Numberformat.Format = "yyyy-mm-dd";
                // Widths are set for columns 1 to 9; column 10 keeps the default width.
                workSheet.Column(1).Width = 9;
                workSheet.Column(2).Width = 16;
                workSheet.Column(3).Width = 4;
                workSheet.Column(4).Width = 11;
                workSheet.Column(5).Width = 50;
                workSheet.Column(6).Width = 30;
                workSheet.Column(7).Width = 7;
                workSheet.Column(8).Width = 14;
                workSheet.Column(9).Width = 11;
                string excelPath = saveFileDialog.FileName;
                try
                {
                    // Any IO error here, such as a file held open elsewhere, is caught and its
                    // message shown instead of the success message.
                    if (File.Exists(excelPath))
                    {
                        File.Delete(excelPath);
                    }

                    File.Create(excelPath).Close();
                    File.WriteAllBytes(excelPath, excel.GetAsByteArray());
                    CustomMessageBox.ShowOK("Kész!", "", "Értem");
                }
                catch (Exception ex)
                {
                    CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                }
                excel.Dispose();
            }
        }
        private void KurzorNull()
        {
            // OverrideCursor is application-wide and set on the UI thread through the dispatcher,
            // so clearing it affects every window.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }));
        }
        private void KurzorWait()
        {
            // Counterpart of KurzorNull; the wait cursor stays until some handler clears
            // OverrideCursor.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            }));
        }
        /// <summary>
        /// Inserts space group separators while digits are typed. Setting Text raises TextChanged
        /// again, so the handler reruns on its own output until no pattern matches, and the caret
        /// is moved to the end each time. Trace: 1234 becomes 1 234; typing 5 gives 1 2345,
        /// regrouped to 12 345; 6 gives 123 456; 7 gives 1 234 567; up to 1 234 567 890. An
        /// eleventh digit matches no pattern and stays ungrouped, and deleting digits never
        /// regroups.
        /// </summary>
        private void Separator_x(object sender, TextChangedEventArgs e)
        {
            string Insert_Separator1 = LenyegessegTxt.Text;
            string text = LenyegessegTxt.Text;
            var nums1 = new Regex(@"^\d\d\d\d");
            if (nums1.IsMatch(Insert_Separator1))
            {
                Insert_Separator1 = Regex.Replace(Insert_Separator1, "^.", $"{Insert_Separator1[0]} ");
                LenyegessegTxt.Text = Insert_Separator1;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
            else
            {
                var nums2 = new Regex(@"^\d\s\d\d\d\d");
                if (nums2.IsMatch(Insert_Separator1))
                {
                    Insert_Separator1 = Insert_Separator1.Replace(" ", "");
                    Insert_Separator1 = Regex.Replace(Insert_Separator1, "^..", $"{Insert_Separator1[0]}{Insert_Separator1[1]} ");
                    LenyegessegTxt.Text = Insert_Separator1;
                    LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                }
                else
                {
                    var nums3 = new Regex(@"^\d\d\s\d\d\d\d");
                    if (nums3.IsMatch(Insert_Separator1))
                    {
                        Insert_Separator1 = Insert_Separator1.Replace(" ", "");
                        Insert_Separator1 = Regex.Replace(Insert_Separator1, "^...", $"{Insert_Separator1[0]}{Insert_Separator1[1]}{Insert_Separator1[2]} ");
                        LenyegessegTxt.Text = Insert_Separator1;
                        LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                    }
                    else
                    {
                        var nums4 = new Regex(@"^\d\d\d\s\d\d\d\d");
                        if (nums4.IsMatch(Insert_Separator1))
                        {
                            Insert_Separator1 = Insert_Separator1.Replace(" ", "");
                            // Four leading digits are rewritten, the first followed by a space,
                            // for example 1234567 becomes 1 234 567.
                            Insert_Separator1 = Regex.Replace(Insert_Separator1, "^.\\d\\d\\d", $"{ Insert_Separator1[0]} { Insert_Separator1[1]}{ Insert_Separator1[2]}{ Insert_Separator1[3]} ");
                            LenyegessegTxt.Text = Insert_Separator1;
                            LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                        }
                        else
                        {
                            var nums5 = new Regex(@"^\d\s\d\d\d\s\d\d\d\d");
                            if (nums5.IsMatch(Insert_Separator1))
                            {
                                Insert_Separator1 = Insert_Separator1.Replace(" ", "");
                                Insert_Separator1 = Regex.Replace(Insert_Separator1, "^\\d\\d\\d\\d\\d", $"{Insert_Separator1[0]}{Insert_Separator1[1]} {Insert_Separator1[2]}{Insert_Separator1[3]}{Insert_Separator1[4]} ");
                                LenyegessegTxt.Text = Insert_Separator1;
                                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                            }
                            else
                            {
                                var nums6 = new Regex(@"^\d\d\s\d\d\d\s\d\d\d\d");
                                if (nums6.IsMatch(Insert_Separator1))
                                {
                                    Insert_Separator1 = Insert_Separator1.Replace(" ", "");
                                    Insert_Separator1 = Regex.Replace(Insert_Separator1, "^\\d\\d\\d\\d\\d\\d", $"{Insert_Separator1[0]}{Insert_Separator1[1]}{Insert_Separator1[2]} {Insert_Separator1[3]}{Insert_Separator1[4]}{Insert_Separator1[5]} ");
                                    LenyegessegTxt.Text = Insert_Separator1;
                                    LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                                }
                                else
                                {
                                    var nums7 = new Regex(@"^\d\d\d\s\d\d\d\s\d\d\d\d");
                                    if (nums7.IsMatch(Insert_Separator1))
                                    {
                                        Insert_Separator1 = Insert_Separator1.Replace(" ", "");
                                        // Covers ten digits, for example 1234567890 becomes 1 234
                                        // 567 890; longer input matches no branch above.
                                        Insert_Separator1 = Regex.Replace(Insert_Separator1, "^\\d\\d\\d\\d\\d\\d\\d", $"{Insert_Separator1[0]} {Insert_Separator1[1]}{Insert_Separator1[2]}{Insert_Separator1[3]} {Insert_Separator1[4]}{Insert_Separator1[5]}{Insert_Separator1[6]} ");
                                        LenyegessegTxt.Text = Insert_Separator1;
                                        LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {

        }
        private void CloseButton_click(object sender, RoutedEventArgs e)
        {
            // OverrideCursor outlives the window, so it is cleared before closing in case a load
            // left the wait cursor set.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }));
            this.Close();
        }
        /// <summary>
        /// Replaces the row's clipboard content with the single entry at the current column's
        /// DisplayIndex, so copying yields one value per row instead of the whole row.
        /// </summary>
        private void DataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            DataGridClipboardCellContent content = e.ClipboardRowContent[this.tetelekDataGrid.CurrentCell.Column.DisplayIndex];
            e.ClipboardRowContent.Clear();
            e.ClipboardRowContent.Add(content);
        }
        /// <summary>
        /// Sums VegOssz over all selected rows, headers and lines alike, for example a 1000 header
        /// and its 800 line give 1,800.00. decimal? addition makes the sum null if any selected
        /// VegOssz is null, and the message then shows an empty string.
        /// </summary>
        private void Kijeloltsorokosszege_Click(object sender, RoutedEventArgs e)
        {
            decimal? osszeg = 0;
            foreach (var row in tetelekDataGrid.SelectedItems)
            {
                var r = row as TetelekSor;
                osszeg = osszeg + r.VegOssz;
            }
            CustomMessageBox.ShowOK(String.Format("{0:n2}", osszeg), "", "Rendben");
        }

        private void KonyvelesiKarton_Click(object sender, RoutedEventArgs e)
        {
            TetelekSor sorAdat = tetelekDataGrid.SelectedItem as TetelekSor;
            if (sorAdat == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }
            // Opens a non-modal query window, passing three empty strings and the row's
            // KonyvelesiAzonosito.
            Lekerdezes_Alltalanos ab = new Lekerdezes_Alltalanos("", "", "", sorAdat.KonyvelesiAzonosito)
            {
                ShowInTaskbar = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            ab.Show();
        }

        /// <summary>
        /// Opens the print view for the selected invoice. If building or showing it throws, the
        /// user is told that two components must be installed. The two installers are then
        /// downloaded into LocalApplicationData\Ixnenex\Extract, replacing older copies, and that
        /// folder is handed to Beolvasas_Szamlak.SetupSQLSysClr and SetupReportV in that order. Any
        /// failure in this recovery shows a not-found message.
        /// </summary>
        private void SzamlNyomtattas_Click(object sender, RoutedEventArgs e)
        {
            TetelekSor sorAdat = tetelekDataGrid.SelectedItem as TetelekSor;
            if (sorAdat == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }
            try
            {
                Beolvasas_Szamlakep Beolvasas_Szamlakep_Window = new Beolvasas_Szamlakep(_context, sorAdat.BeolvSzamlakId, sorAdat.Konyveles)
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                };
                Beolvasas_Szamlakep_Window.Show();
            }
            catch
            {
                CustomMessageBox.ShowOK("FONTOS!!! Két Micrisoft összetevőt kell telepítenem a nyomtatási kép betöltéséhez. A program először letölti a telepítőket majd elindítja azokat egymás után. Mind a két telepítőnél el kell fogadni a liszensz feltételeket (az összetevők ingyenesek). A liszensz feltételeket (mind a két telepítőnél)a telepítő második kérenyőjén tudja elfogadni a: <I accept the terms int the license agreement> lehetőség kiválasztásával. Miután kész a telepítés kérem, hogy zárja be a programot majd a következő megnyitásnál működni fog a nyomtatási kép.", "", "Rendben");
                try
                {
                    string APPDATA = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    using (WebClient client = new WebClient())
                    {
                        string SQLSysClrLocalFilepath = System.IO.Path.Combine(APPDATA + @"\Ixnenex", "Extract", "SQLSysClrTypes.msi");
                        string ReportViewerLocalFilepath = System.IO.Path.Combine(APPDATA + @"\Ixnenex", "Extract", "ReportViewer.msi");
                        if (File.Exists(SQLSysClrLocalFilepath))
                        {
                            System.IO.File.Delete(SQLSysClrLocalFilepath);
                        }
                        if (File.Exists(ReportViewerLocalFilepath))
                        {
                            System.IO.File.Delete(ReportViewerLocalFilepath);
                        }
                        client.DownloadFile("https://www.installer-host.example/SQLSysClrTypes.msi", SQLSysClrLocalFilepath);
                        client.DownloadFile("https://www.installer-host.example/ReportViewer.msi", ReportViewerLocalFilepath);
                    }
                    DirectoryInfo diTemp = new DirectoryInfo(System.IO.Path.Combine(APPDATA + @"\Ixnenex", "Extract"));
                    Beolvasas_Szamlak.SetupSQLSysClr(diTemp.ToString());
                    Beolvasas_Szamlak.SetupReportV(diTemp.ToString());
                }
                catch
                {
                    CustomMessageBox.ShowOK("Nem találom a frissítőt!", "", "Rendben");
                }
            }
        }
        /// <summary>
        /// A checkbox click only persists for invoice header rows; on a line row the box is reset
        /// and the user is told to mark the invoice. The flag is toggled from the database value,
        /// not read from the checkbox, for the row whose checkbox was clicked.
        /// </summary>
        private void OnChecked(object sender, RoutedEventArgs e)
        {
            // The row comes from the clicked checkbox's DataContext, falling back to the grid's
            // selected row when that is not a TetelekSor.
            if (tetelekDataGrid.Items.Count > 0 && ((sender as FrameworkElement)?.DataContext is TetelekSor || tetelekDataGrid.SelectedIndex > -1))
            {
                TetelekSor sorAdat = (sender as FrameworkElement)?.DataContext as TetelekSor ?? tetelekDataGrid.Items[tetelekDataGrid.SelectedIndex] as TetelekSor;
                if (sorAdat != null)
                {
                    if (sorAdat.SzlaJel == 2)
                    {
                        sorAdat.Kivetel = false;
                        CustomMessageBox.ShowOK("Kérem, hogy a számlát jelölje meg ne a tételt.", "", "Rendben");
                    }
                }
                // FirstOrDefault returns an entity tracked by _context, so the toggle below is
                // stored by SaveChanges. For example a stored false becomes true whatever the
                // checkbox shows.
                var szamla = _context.BeolvSzamlak.Where(x => x.BeolvSzamlakId == sorAdat.BeolvSzamlakId).FirstOrDefault();
                if (sorAdat.SzlaJel == 1)
                {
                    if (!szamla.KivetelJel)
                    {
                        szamla.KivetelJel = true;
                    }
                    else
                    {
                        szamla.KivetelJel = false;
                    }
                }
                _context.SaveChanges();
            }
        }
        protected override void OnClosed(EventArgs e)
        {
            // Clears the static MainWindow.OnlineSzlakCsopOpen flag before releasing _context;
            // Closed handlers run after the dispose, so they must not use _context.
            MainWindow.OnlineSzlakCsopOpen = false;
            // clean up database connections
            _context.Dispose();
            // Call base OnClosed to raise the Closed event.
            base.OnClosed(e);
        }
    }
}
