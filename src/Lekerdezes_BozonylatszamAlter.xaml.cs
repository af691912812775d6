/*
 * Shows imported invoices from BeolvSzamlak, left-joined to KapcsTablaMi, in a grid limited to a
 * date range. The user can narrow the list to invoices with no link row, drop storno invoices
 * together with their originals, search by text, filter by an amount threshold, open related
 * windows, export to Excel, or delete invoices older than a date. The constructor sets up the
 * window chrome and styles and hooks native messages so the window respects the monitor work area
 * and its minimum size. Loading starts from Window_Loaded through a BackgroundWorker, whose
 * completion handler checks four AlapBeallitas settings before calling AdatokBetoltese. Every
 * filter rebuilds or edits the shared Alaplekerdezes list and then rebinds the grid, clipped to
 * kezdo_datum..zaro_datum.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using OfficeOpenXml;
using Ixnenex.Model;


namespace Ixnenex
{
    public partial class Lekerdezes_BozonylatszamAlter : Window
    {
        /// <summary>
        /// Win32 WM_SYSCOMMAND (0x112). ResizeWindow sends it with SC_SIZE (61440) plus a
        /// ResizeDirection value to start a native border resize.
        /// </summary>
        private const int WM_SYSCOMMAND = 274;
        /// <summary>
        /// Set by InitializeWindowSource. ResizeWindow reads its Handle, so that handler must have
        /// run before any resize.
        /// </summary>
        private HwndSource hwndSource;
        /// <summary>
        /// Inclusive end of the date range used by every grid filter. It is static, so one value is
        /// shared by every instance of this window.
        /// </summary>
        public static DateTime zaro_datum;
        /// <summary>
        /// Inclusive start of the date range. AdatokBetoltese sets it from the year or the Tól
        /// picker, and every filter compares Szladatum against it.
        /// </summary>
        private DateTime kezdo_datum;
        /// <summary>
        /// Opened when the window is created, passed on to Lekerdezes_Partner, and disposed in
        /// OnClosed.
        /// </summary>
        Context _context = new Context(Felvitel_Cegek.Connstring);
        /// <summary>
        /// Working list behind the grid. The load, refresh, missing-only and storno paths replace
        /// or prune it, and searches read from whatever it currently holds.
        /// </summary>
        List<SegedBizEll> Alaplekerdezes = new List<SegedBizEll>();
        private UserPreferences userPrefs = new UserPreferences();
        private BackgroundWorker backgroundWorker = new BackgroundWorker();


        public Lekerdezes_BozonylatszamAlter()
        {
            InitializeComponent();
            // Sizes the window to 95% of the primary screen. For example, 1920×1080 gives
            // 1824×1026.
            Width = SystemParameters.PrimaryScreenWidth * 0.95;
            Height = SystemParameters.PrimaryScreenHeight * 0.95;
            // Once loaded, moves keyboard focus to the first focusable control.
            Loaded += delegate { this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First)); };
            // The native handle exists only after SourceInitialized, so the message hook is
            // attached here and not earlier in the constructor.
            SourceInitialized += (s, e) =>
            {
                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
            };

            //gombok beüzemelése
            MinimizeButton.Click += (s, e) => WindowState = WindowState.Minimized;
            // Two Click handlers are attached in order. This one toggles the state first, so the
            // next handler picks the icon from the already-changed WindowState.
            MaximizeButton.Click += (s, e) => WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
            MaximizeButton.Click += delegate
            {
                this.MaxImage.Source = WindowState == WindowState.Maximized ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                MinimizeButton.Visibility = Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);
            };
            CloseButton.Click += (s, e) => this.Close();

            //Window Style beállítása
            ResourceDictionary resource = new ResourceDictionary();
            // Loads the style dictionary whose file name comes from userPrefs.WindowStilus.
            // Clearing first leaves it as the only merged dictionary, so the resource keys below
            // resolve against it.
            resource.Source = new System.Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml",
            System.UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(resource);
            // SetResourceReference keeps the border and title bar bound to the resource key in
            // userPrefs.Alapszin, so they follow any change to that resource.
            windowsborder.SetResourceReference(System.Windows.Controls.Border.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(System.Windows.Controls.Grid.BackgroundProperty, userPrefs.Alapszin);

            //Stílus beállítása
            Style style = new Style(typeof(Button), CloseButton.Style);
            Trigger trigger = new Trigger { Property = Button.IsMouseOverProperty, Value = true };
            Setter setter = new Setter { Property = Button.BackgroundProperty, Value = this.FindResource(userPrefs.VilagosAlaszin) };
            trigger.Setters.Add(setter);
            style.Triggers.Add(trigger);
            CloseButton.Style = style;

            viewModel = new Model.ViewModel() { FontSize = UserPreferences.BetuMeret };
            // The wait cursor set here is cleared in BackgroundWorker_RunWorkerCompleted, either
            // on one of its early returns or at its end.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Mouse.OverrideCursor = Cursors.Wait;
            });
            // The grid stays hidden until the completion handler makes it visible and fades it in.
            tetelekDataGrid.Visibility = Visibility.Hidden;
            kereses_txt.Focus();

            // Initialize the BackgroundWorker.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Attaches WindowProc to the window's native message stream after the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }


        /// <summary>
        /// Handles two native messages: WM_GETMINMAXINFO, which caps the maximized size, and
        /// WM_WINDOWPOSCHANGING, which enforces MinWidth and MinHeight. It returns zero in all
        /// cases, and sets handled only when it has rewritten the message data.
        /// </summary>
        private IntPtr WindowProc(
        IntPtr hwnd,
        int msg,
        IntPtr wParam,
        IntPtr lParam,
        ref bool handled)
        {
            switch (msg)
            {
                // WM_GETMINMAXINFO: replaces the maximized position and size with the current
                // monitor's work area.
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;

                // WM_WINDOWPOSCHANGING: lParam points to the proposed WINDOWPOS, which can be
                // edited in place before Windows applies it.
                case 0x0046:
                    WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));

                    // When the SWP NOMOVE flag (0x0002) is set, the proposal is passed on
                    // unchanged.
                    if ((pos.flags & (int)SWP.NOMOVE) != 0)
                        return IntPtr.Zero;

                    Window wnd = (Window)HwndSource.FromHwnd(hwnd).RootVisual;

                    if (wnd == null)
                        return IntPtr.Zero;

                    bool changedPos = false;

                    // Raises a too-small proposal to the minimum; the cast drops any fraction of
                    // MinWidth. For example, a cx of 300 with MinWidth 400.5 becomes 400.
                    if (pos.cx < this.MinWidth) { pos.cx = (int)this.MinWidth; changedPos = true; }

                    if (pos.cy < this.MinHeight) { pos.cy = (int)this.MinHeight; changedPos = true; }

                    // With nothing clamped, the native structure is left untouched.
                    if (!changedPos) return IntPtr.Zero;

                    // Copies the corrected size back into native memory so Windows uses it.
                    Marshal.StructureToPtr(pos, lParam, true);
                    handled = true;
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Reads MINMAXINFO from lParam, replaces its maximize fields with the nearest monitor's
        /// work area, and writes it back. When no monitor is found, the data is written back
        /// unchanged.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // MONITOR_DEFAULTTONEAREST makes the call return the monitor closest to the window,
            // even when the window lies off-screen.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                // GetMonitorInfo fills the MONITORINFO instance. Its cbSize field is preset to the
                // structure size, as the API requires.
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // Position is relative to the monitor and size is the work area. For example, on a
                // 1920×1080 monitor with a 40-pixel taskbar on the left, the work area starts at
                // left 40, giving ptMaxPosition.x = 40 and ptMaxSize.x = 1880.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Captures the HwndSource behind the sender visual into hwndSource for ResizeWindow.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            this.hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        /// <summary>
        /// Adds the direction to SC_SIZE. For example, ResizeDirection.Right (2) sends 61442, which
        /// starts a drag on the right border.
        /// </summary>
        private void ResizeWindow(ResizeDirection direction)
        {
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        [DllImport("user32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// Declared as a class, so it is marshalled by reference and GetMonitorInfo writes its
        /// results into this instance. The field order must match the native MONITORINFO layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags = 0;
        }

        /// <summary>
        /// Native RECT layout with value equality, used here for monitor and work-area bounds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left, top, right, bottom;

            public static readonly RECT Empty = new RECT();

            public int Width
            {
                get { return Math.Abs(right - left); }  // Abs needed for BIDI OS
            }
            /// <summary>
            /// Unlike Width, this is not passed through Math.Abs, so a rectangle with bottom above
            /// top gives a negative height.
            /// </summary>
            public int Height { get { return bottom - top; } }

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
            /// Zero or negative extent on either axis counts as empty. For example, left 10 and
            /// right 10 is empty.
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
                // Only the all-zero rectangle prints as "RECT {Empty}"; every other one lists its
                // four coordinates.
                if (this == Empty) { return "RECT {Empty}"; }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            public override bool Equals(object obj)
            {
                if (!(obj is RECT)) { return false; }
                return (this == (RECT)obj);
            }


            /// <summary>
            /// Sums the four coordinate hashes. For example, (1,2,3,4) and (4,3,2,1) both hash to
            /// 10, while == still tells them apart.
            /// </summary>
            public override int GetHashCode() { return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode(); }

            /// <summary>
            /// Two rectangles are equal only when all four coordinates match.
            /// </summary>
            public static bool operator ==(RECT rect1, RECT rect2) { return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom); }

            public static bool operator !=(RECT rect1, RECT rect2) { return !(rect1 == rect2); }
        }

        /// <summary>
        /// Marshalled directly from WM_GETMINMAXINFO's lParam, so the field order must match the
        /// native MINMAXINFO layout.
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

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct POINT
        {
            /// <summary>
            /// x coordinate of point.
            /// </summary>
            public int x;
            /// <summary>
            /// y coordinate of point.
            /// </summary>
            public int y;

            /// <summary>
            /// Construct a point of coordinates (x,y).
            /// </summary>
            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Mirrors the native WINDOWPOS passed with WM_WINDOWPOSCHANGING. Only cx, cy and flags are
        /// read or changed here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WINDOWPOS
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
        /// Native SetWindowPos flags; WindowProc tests only NOMOVE.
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
            NOSENDCHANGING = 0x0400,
        }

        /// <summary>
        /// Values match the Win32 border codes that ResizeWindow adds to SC_SIZE.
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
        public Model.ViewModel viewModel { get; set; }
       
        /// <summary>
        /// The IsBusy check matters because RunWorkerAsync throws if the worker is already running.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
               
            }
        }
        /// <summary>
        /// Has no body. The loading runs in BackgroundWorker_RunWorkerCompleted, which
        /// BackgroundWorker raises on the UI thread that started it, so controls can be touched
        /// there.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
        }
        /// <summary>
        /// Reads four AlapBeallitas settings in turn. The first that is null or empty clears the
        /// wait cursor, shows the matching message and returns, leaving the grid hidden and empty.
        /// Only when all four are present does it fade the grid in and load the data.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var bankszla_feltetel = _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop5'").FirstOrDefault();
            if (String.IsNullOrEmpty(bankszla_feltetel))
            {
                Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Kérm, hogy adja meg a könyvelési tételek nézetnél (a főkönyvi kivonaton) a bankszámlaszámokat. Ha segítségre van szüksége akkor kattintson ennek a képernyőnek a jobb felső sarkában található Segítség feliratra.", "", "Rendben");
                return;
            }
            var vevo_feltetel = _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop2'").FirstOrDefault();
            if(String.IsNullOrEmpty(vevo_feltetel))
            {
                Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Kérm, hogy adja meg a könyvelési tételek nézetnél (a főkönyvi kivonaton) a Vevők valamennyi számlaszámát.", "", "Rendben");
                return;
            }
            var szallito_feltetel = _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop14'").FirstOrDefault();
            if (String.IsNullOrEmpty(szallito_feltetel))
            {
                Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Kérm, hogy adja meg a könyvelési tételek nézetnél (a főkönyvi kivonaton) a Szállítók valamennyi számlaszámát.", "", "Rendben");
                return;
            }
            var penztar_feltetel = _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop15'").FirstOrDefault();
            if (String.IsNullOrEmpty(penztar_feltetel))
            {
                Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Kérm, hogy adja meg a könyvelési tételek nézetnél (a főkönyvi kivonaton) a Pénztár valamennyi számlaszámát.", "", "Rendben");
                return;
            }
            // Fades the grid's opacity from 0 to 1 over two seconds once it becomes visible.
            DoubleAnimation ani = new DoubleAnimation();
            ani.From = 0;
            ani.To = 1;
            ani.Duration = TimeSpan.FromSeconds(2);
            tetelekDataGrid.Visibility = Visibility.Visible;
            this.tetelekDataGrid.BeginAnimation(OpacityProperty, ani);
            // Runs AdatokBetoltese through the dispatcher at Background priority and waits for it
            // to finish.
            this.Dispatcher.Invoke(() =>
            {
                AdatokBetoltese();
            }, System.Windows.Threading.DispatcherPriority.Background);
            // Detaching the handlers and disposing the worker means this load path runs once per
            // window. Later reloads go through the buttons.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
            Mouse.OverrideCursor = null;
        }

        private void Lekerdezes_click(object sender, RoutedEventArgs e)
        {
            AdatokBetoltese();
        }

        /// <summary>
        /// Sets the date range, switches the data mode to MI, optionally rebuilds the links, loads
        /// the invoices, applies the checked filters and updates the item count. Any exception from
        /// this sequence is only written to the console, leaving the grid as it was.
        /// </summary>
        private void AdatokBetoltese()
        {
            try
            {
                try
                {
                    var year = MainWindow.aktualYear;
                    // MainWindow.aktualYear is expected to convert to a year Y, giving the range
                    // Jan 1 Y to Dec 31 Y. If the conversion fails, the catch falls back to the
                    // previous calendar year and shows a message.
                    kezdo_datum = new DateTime(Convert.ToInt32(year), 1, 1);
                    zaro_datum = new DateTime(Convert.ToInt32(year), 12, 31);
                }
                catch
                {
                    kezdo_datum = new DateTime(DateTime.Today.Year - 1, 1, 1);
                    zaro_datum = new DateTime(DateTime.Today.Year - 1, 12, 31);
                    CustomMessageBox.ShowOK("Még nincsenek könyvelési adatok importálva.", "", "Rendben");
                }

                // A date already in a picker overrides the default. An empty picker is filled with
                // the default, so the pickers show the range in use.
                if (Calendartol.Text != string.Empty)
                {
                    kezdo_datum = Calendartol.SelectedDate.Value.Date;
                }
                else
                {
                    Calendartol.SelectedDate = kezdo_datum;
                }

                if (Calendarig.Text != string.Empty)
                {
                    zaro_datum = Calendarig.SelectedDate.Value.Date;
                }
                else
                {
                    Calendarig.SelectedDate = zaro_datum;
                }

                // Forces MI mode: it ticks the main window's box, sets the static switch that
                // OsszesTetel and HianyzoTetel test, and stores FizMod = 'MI'. Since the box was
                // just ticked, the following if always runs its update.
                MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                mainWindow.Mi_chk.IsChecked = true;
                MainWindow.adat_kapcsolo = "MI";
                if ((bool)mainWindow.Mi_chk.IsChecked)
                    _context.Database.ExecuteSqlCommand("UPDATE AlapBeallitas SET Ertek = 'MI' WHERE Megnevezes = 'FizMod'");
                // When the Prop7 setting holds "1", the links are rebuilt with NevMi and the flag
                // is reset to '0', so the rebuild runs again only after it is set back to "1".
                if (_context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop7'").FirstOrDefault() == "1")
                {
                    NevMi.MestersegesIntellOsszeallitas();
                    _context.Database.ExecuteSqlCommand("UPDATE AlapBeallitas SET Ertek = '0' WHERE Megnevezes = 'Prop7'");
                }
                // The full list is loaded first; the missing-only and no-storno filters then
                // replace it, and the grid is bound here only when neither filter is checked.
                Alaplekerdezes = OsszesTetel().ToList();
                // With both boxes ticked, the storno step runs last and its binding is the one
                // that remains.
                if (chkCsakaHianyzok.IsChecked == true)
                {
                    A_hianyzoszlak_lek();
                }

                if (chkStornok.IsChecked == true)
                {
                    Storno_nemkell();
                }

                if (chkCsakaHianyzok.IsChecked == false && chkStornok.IsChecked == false)
                {
                    tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(w => w.Szladatum >= kezdo_datum && w.Szladatum <= zaro_datum);
                }

                // Counts what the grid shows after binding, formatted with digit grouping in the
                // current culture. For example, 12345 shows as 12,345 or 12 345, depending on the
                // culture.
                OsszDb.Content = "ÖsszTétel:" + tetelekDataGrid.Items.Count.ToString("N0");
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }


        }
        /// <summary>
        /// Refresh. In MI mode it rebuilds the links first, then reloads the invoices and reapplies
        /// the same filters as AdatokBetoltese, without touching the dates or the settings.
        /// </summary>
        private void UjraOsszeallit_click(object sender, RoutedEventArgs e)   //Frissítés
        {
            Mouse.OverrideCursor = Cursors.Wait;
            if (MainWindow.adat_kapcsolo == "MI")
            {
                NevMi.MestersegesIntellOsszeallitas();
            }

            Alaplekerdezes.Clear();
            Alaplekerdezes = OsszesTetel().ToList();

            if (chkCsakaHianyzok.IsChecked == true)
            {
                A_hianyzoszlak_lek();
            }

            if (chkStornok.IsChecked == true)
            {
                Storno_nemkell();
            }

            if (chkCsakaHianyzok.IsChecked == false && chkStornok.IsChecked == false)
            {
                tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(w => w.Szladatum >= kezdo_datum && w.Szladatum <= zaro_datum);
            }

            Mouse.OverrideCursor = null;

            CustomMessageBox.ShowOK("Kész!", "", "Értem");
        }
        /// <summary>
        /// Runs KapcsPartnerLista.DevizaAlapuOsszeallitas. This handler does not reload the grid
        /// afterwards.
        /// </summary>
        private void Javitas_click(object sender, RoutedEventArgs e)   //Deviza javítás
        {
            KapcsPartnerLista.DevizaAlapuOsszeallitas();
        }

        /// <summary>
        /// Loads every invoice, left-joined to its KapcsTablaMi row, so invoices without a link
        /// still appear with null link columns. The results are sorted and materialized. Outside MI
        /// mode it returns null.
        /// </summary>
        private IEnumerable<SegedBizEll> OsszesTetel()
        {

            if (MainWindow.adat_kapcsolo == "MI")
            {
                return _context.Database.SqlQuery<SegedBizEll>(@"SELECT a.BeolvSzamlakId,a.VevoSzallJelzes,a.Szlasorszam,a.EredetiSzlaszam,a.Szladatum,a.EladoNev,a.Vegosszeghuf, a.Penznem,
                bs = az, b.a, b.pk, b.sz 
                FROM BeolvSzamlak a left join KapcsTablaMi b on a.BeolvSzamlakId = b.BeolvSzamlakId order by a desc, Szladatum, VevoSzallJelzes, Vegosszeghuf").ToList();
            }

            return null;
        }


        /// <summary>
        /// Same columns and join as OsszesTetel, but keeps only rows whose sz is null, which
        /// includes invoices with no link row at all. They are ordered by type, partner and amount.
        /// </summary>
        private IEnumerable<SegedBizEll> HianyzoTetel()
        {

            if (MainWindow.adat_kapcsolo == "MI")
            {
                return _context.Database.SqlQuery<SegedBizEll>(@"SELECT a.BeolvSzamlakId,a.VevoSzallJelzes,a.Szlasorszam,a.EredetiSzlaszam,a.Szladatum,a.EladoNev,a.Vegosszeghuf, a.Penznem,
                bs = az, b.a, b.pk, b.sz 
                FROM BeolvSzamlak a left join KapcsTablaMi b on a.BeolvSzamlakId = b.BeolvSzamlakId where sz is null order by VevoSzallJelzes,EladoNev, Vegosszeghuf").ToList();
            }

            return null;
        }


        /// <summary>
        /// On each key press, filters the current Alaplekerdezes by the column chosen in
        /// oszlop_cmb, using a case-insensitive substring match within the date range. For example,
        /// "kft" matches "ABC KFT". Any other combo text leaves the grid unchanged.
        /// </summary>
        private void szures_txt(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (oszlop_cmb.Text)
            {
                case "Számlaszám":
                    tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.Szlasorszam.ToUpper().Contains(kereses_txt.Text.ToUpper()) && (b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum)).ToList();
                    break;
                case "Partner Neve":
                    tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.EladoNev.ToUpper().Contains(kereses_txt.Text.ToUpper()) && (b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum)).ToList();
                    break;
                case "Típus":
                    tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.VevoSzallJelzes.ToUpper().Contains(kereses_txt.Text.ToUpper()) && (b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum)).ToList();
                    break;
            }

        }

        /// <summary>
        /// Amount threshold filter. It runs only when the box is ticked and the text parses as a
        /// decimal; index 0 keeps amounts at or above the value, and any other index keeps amounts
        /// at or below it. Unticking does not restore the previous grid contents.
        /// </summary>
        private void LenyegesChk(object sender, RoutedEventArgs e)
        {
            if (chklenyegesseg.IsChecked == true && (decimal.TryParse(LenyegessegTxt.Text, out decimal ertek)))
            {
                if (OperatorCmb.SelectedIndex == 0)
                {
                    tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.Vegosszeghuf >= decimal.Parse(LenyegessegTxt.Text) && (b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum)).ToList();
                }
                else
                {
                    tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.Vegosszeghuf <= decimal.Parse(LenyegessegTxt.Text) && (b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum)).ToList();
                }
            }
        }



        /// <summary>
        /// Clears the main window's open flag for this query.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.LekerdezesBizonylatszamAlter = false;

        }

        private void CsakaHianyzoChk(object sender, RoutedEventArgs e)
        {
            A_hianyzoszlak_lek();
        }

        /// <summary>
        /// Reloads from the database: only invoices with no link when the missing box is ticked,
        /// otherwise all of them. It then rebinds within the date range, which discards any storno
        /// filtering applied earlier.
        /// </summary>
        private void A_hianyzoszlak_lek()
        {
            if (chkCsakaHianyzok.IsChecked == false)
            {
                Alaplekerdezes = OsszesTetel().ToList();
            }
            else
            {
                Alaplekerdezes = HianyzoTetel().ToList();
            }

            tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(w => w.Szladatum >= kezdo_datum && w.Szladatum <= zaro_datum);
        }


        private void StronokChk(object sender, RoutedEventArgs e)
        {
            Storno_nemkell();
        }

        /// <summary>
        /// Unticked: reloads from the database according to the missing box. Ticked: loads all
        /// invoices and removes every storno invoice (a row with EredetiSzlaszam) together with the
        /// invoice it refers to. The result is rebound sorted by partner, keeping only rows with an
        /// empty Sz when the missing box is ticked.
        /// </summary>
        private void Storno_nemkell()
        {
            if (chkStornok.IsChecked == false)
            {
                Alaplekerdezes.Clear();

                if (chkCsakaHianyzok.IsChecked == false)
                {
                    Alaplekerdezes = OsszesTetel().ToList();
                }
                else
                {
                    Alaplekerdezes = HianyzoTetel().ToList();
                }
            }
            else
            {
                Alaplekerdezes.Clear();

                Alaplekerdezes = OsszesTetel().ToList();
                // Both lists are collected before any removal, so pruning cannot change them. For
                // example, a row S1 carrying EredetiSzlaszam A1 removes both S1 and the row A1.
                var stornok = Alaplekerdezes.Where(x => !String.IsNullOrEmpty(x.EredetiSzlaszam)).Select(x => x.Szlasorszam).ToList();
                var eredetiszam = Alaplekerdezes.Where(x => !String.IsNullOrEmpty(x.EredetiSzlaszam)).Select(x => x.EredetiSzlaszam).ToList();

                foreach (var item in stornok)
                {
                    Alaplekerdezes.RemoveAll(x => x.Szlasorszam == item);
                }

                foreach (var item in eredetiszam)
                {
                    Alaplekerdezes.RemoveAll(x => x.Szlasorszam == item);
                }
            }

            if (chkCsakaHianyzok.IsChecked == false)
            {
                tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(w => w.Szladatum >= kezdo_datum && w.Szladatum <= zaro_datum).OrderBy(x => x.EladoNev);
            }
            else
            {
                // HianyzoTetel is not used on this path, so missing rows are picked here by an
                // empty Sz, which also treats an empty string as missing.
                tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(w => w.Szladatum >= kezdo_datum && w.Szladatum <= zaro_datum && String.IsNullOrEmpty(w.Sz)).OrderBy(x => x.EladoNev);
            }
        }


        /// <summary>
        /// Selecting nothing gives a null SelectedItem, which the null check below reports to the
        /// user.
        /// </summary>
        private void PartnerTetelei_Click(object sender, RoutedEventArgs e)
        {
            SegedBizEll get = tetelekDataGrid.SelectedItem as SegedBizEll;


            if (get == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }

            // Builds a LIKE key from the partner name: trimmed, cut to 19 characters, uppercased,
            // with Ű and Ő replaced by %. For example, a 25-character name keeps its first 19
            // characters.
            var vevoszallito = get.EladoNev.Trim().Length > 19 ? get.EladoNev.Trim().Substring(0, 19).ToUpper().Replace("Ű", "%").Replace("Ő", "%") : get.EladoNev.Trim().ToUpper().Replace("Ű", "%").Replace("Ő", "%");

            // Counts adat rows whose pk contains the key, with apostrophes replaced by _ and
            // double quotes by %. When there is no hit, it falls back to the first two words of
            // the raw name joined by % if that pattern matches, or else to the first word alone.
            if (_context.Database.SqlQuery<int>("SELECT Count(pk) FROM [dbo].[adat] where pk like '%" + vevoszallito.Replace("'", "_").Replace("\"", "%") + "%'").FirstOrDefault() == 0)
            {
                var temp = get.EladoNev.Split(' ');
                if (temp.Length > 1)
                {
                    if (_context.Database.SqlQuery<int>("SELECT Count(pk) FROM [dbo].[adat] where pk like '" + temp[0].Replace("'", "_").Replace("\"", "%") + "%" + temp[1].Replace("'", "_").Replace("\"", "%") + "%'").FirstOrDefault() > 0)
                    {
                        vevoszallito = temp[0] + "%" + temp[1];
                    }
                    else
                    {
                        vevoszallito = temp[0];
                    }
                }
                else
                {
                    vevoszallito = temp[0];
                }

            }
            else
            {
                vevoszallito = vevoszallito.Replace("'", "_").Replace("\"", "%");
            }

            // Opens the partner window on this window's context, passing "Datum" only when the
            // main switch holds "Datum" and "MI" otherwise.
            new Lekerdezes_Partner(_context, vevoszallito, get.BeolvSzamlakId, MainWindow.adat_kapcsolo == "Datum" ? "Datum" : "MI")
            {
                ShowInTaskbar = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            }.Show();





        }




        /// <summary>
        /// Reduces each copied row to the entry at the current column's display position, so
        /// copying several selected rows yields one column of values.
        /// </summary>
        private void DataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            var test = e.ClipboardRowContent[tetelekDataGrid.CurrentCell.Column.DisplayIndex];

            int count = tetelekDataGrid.SelectedItems.Count;
            e.ClipboardRowContent.Clear();
            e.ClipboardRowContent.Add(test);
        }

        /// <summary>
        /// Opens the invoice image window for the selected row's BeolvSzamlakId. With nothing
        /// selected, the user is asked to pick a row.
        /// </summary>
        private void Szamlakep_Click(object sender, RoutedEventArgs e)
        {
            SegedBizEll get = tetelekDataGrid.SelectedItem as SegedBizEll;

            if (get == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }
            new Beolvasas_Szamlak(get.BeolvSzamlakId, false)
            {
                ShowInTaskbar = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            }.Show();
        }

        /// <summary>
        /// Inserts a space every three digits while the amount is typed, then moves the caret to
        /// the end. For example, typing 1234 gives "1 234", and one more digit gives "12 345".
        /// Setting Text fires this handler again, and since the new text matches no pattern it
        /// stops there. It handles up to ten digits.
        /// </summary>
        private void Separator_x(object sender, TextChangedEventArgs e)
        {
            var szoveg = LenyegessegTxt.Text;
            var szoveg_regi = szoveg;
            if (new Regex(@"^\d\d\d\d").IsMatch(szoveg))
            {

                szoveg = Regex.Replace(szoveg, @"^.", $"{szoveg[0]} ");
                LenyegessegTxt.Text = szoveg;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
            else if (new Regex(@"^\d\s\d\d\d\d").IsMatch(szoveg))
            {
                szoveg = szoveg.Replace(" ", "");

                szoveg = Regex.Replace(szoveg, @"^..", $"{szoveg[0]}{szoveg[1]} ");
                LenyegessegTxt.Text = szoveg;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
            else if (new Regex(@"^\d\d\s\d\d\d\d").IsMatch(szoveg))
            {
                szoveg = szoveg.Replace(" ", "");

                szoveg = Regex.Replace(szoveg, @"^...", $"{szoveg[0]}{szoveg[1]}{szoveg[2]} ");
                LenyegessegTxt.Text = szoveg;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
            else if (new Regex(@"^\d\d\d\s\d\d\d\d").IsMatch(szoveg))
            {
                szoveg = szoveg.Replace(" ", "");
                // Seven digits regroup into 1+3+3. For example, "123 4567" becomes "1 234 567".
                szoveg = Regex.Replace(szoveg, @"^.\d\d\d", $"{szoveg[0]} {szoveg[1]}{szoveg[2]}{szoveg[3]} ");
                LenyegessegTxt.Text = szoveg;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }

            else if (new Regex(@"^\d\s\d\d\d\s\d\d\d\d").IsMatch(szoveg))
            {
                szoveg = szoveg.Replace(" ", "");
                szoveg = Regex.Replace(szoveg, @"^\d\d\d\d\d", $"{szoveg[0]}{szoveg[1]} {szoveg[2]}{szoveg[3]}{szoveg[4]} ");
                LenyegessegTxt.Text = szoveg;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
            else if (new Regex(@"^\d\d\s\d\d\d\s\d\d\d\d").IsMatch(szoveg))
            {
                szoveg = szoveg.Replace(" ", "");
                szoveg = Regex.Replace(szoveg, @"^\d\d\d\d\d\d", $"{szoveg[0]}{szoveg[1]}{szoveg[2]} {szoveg[3]}{szoveg[4]}{szoveg[5]} ");
                LenyegessegTxt.Text = szoveg;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
            else if (new Regex(@"^\d\d\d\s\d\d\d\s\d\d\d\d").IsMatch(szoveg))
            {
                szoveg = szoveg.Replace(" ", "");
                // Ten digits regroup into 1+3+3+3. For example, "123 456 7890" becomes "1 234 567
                // 890".
                szoveg = Regex.Replace(szoveg, @"^\d\d\d\d\d\d\d", $"{szoveg[0]} {szoveg[1]}{szoveg[2]}{szoveg[3]} {szoveg[4]}{szoveg[5]}{szoveg[6]} ");
                LenyegessegTxt.Text = szoveg;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
        }

        /// <summary>
        /// Exports the rows currently shown in the grid to an .xlsx file built with EPPlus. Rows
        /// 1–5 hold header and notes, rows 7–8 hold group and column titles, and data starts at row
        /// 9. This function is refused under a test licence.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {
            if (MainWindow.teszt_licence)
            {
                CustomMessageBox.ShowOK("Ideiglenes liszensz esetében ez a funkció nem érhető el.", "", "Értem");
                return;
            }
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog1.Title = "Excel File mentése";
            saveFileDialog1.FileName = "A teljesség alternatív tesztelése";
            if (saveFileDialog1.ShowDialog() == true)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                ExcelPackage pck = new ExcelPackage();
                var ws = pck.Workbook.Worksheets.Add("TeljességTeszt");
                ws.DefaultRowHeight = 12.75;
                ws.Row(1).Height = 20;
                ws.Row(2).Height = 20;
                ws.Row(7).Style.Font.Bold = true;
                ws.Row(8).Style.Font.Bold = true;
                // Client and auditor names come from File_mentes answers looked up by question
                // text, or an empty string when no answer exists.
                ws.Cells[1, 3].Value = "Ügyfél neve: " + (_context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault().DataResponse : "");
                ws.Cells[2, 3].Value = "Készítette: " + (_context.File_mentes.Where(x => x.DataQuestion == "Könyvvizsgáló neve").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "Könyvvizsgáló neve").FirstOrDefault().DataResponse : "");
                ws.Cells[1, 1].Value = "Dátum: " + DateTime.Now.ToString();
                // The closing date is Dec 31 of the previous calendar year by the system clock,
                // not the selected range.
                ws.Cells[2, 1].Value = "Fordulónap: " + (DateTime.Now.Year - 1).ToString() + ".12.31";
                ws.Cells[3, 1].Value = "Cél:";
                ws.Cells[4, 1].Value = "Megállapítás:";
                ws.Cells[5, 1].Value = "Következtetés:";
                ws.Cells["A7:E7"].Merge = true;
                ws.Cells["A7:E7"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                ws.Cells[7, 1].Value = "NAV Online számla";
                ws.Cells["F7:H7"].Merge = true;
                ws.Cells["F7:H7"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                ws.Cells[7, 6].Value = "A könyvelés adatai";
                ws.Cells[8, 1].Value = "Napló";
                ws.Cells[8, 2].Value = "BizonylatSzám";
                ws.Cells[8, 3].Value = "Dátum";
                ws.Cells[8, 4].Value = "Partner";
                ws.Cells[8, 5].Value = "Végösszeg";
                ws.Cells[8, 6].Value = "DNem";
                ws.Cells[8, 7].Value = "BizonylatSzám";
                ws.Cells[8, 8].Value = "Partner";
                ws.Cells[8, 9].Value = "Számlavázlat";
                int rowindex = 9;

                for (int i = 0; i < tetelekDataGrid.Items.Count; i++)
                {
                    for (int j = 0; j < tetelekDataGrid.Columns.Count; j++)
                    {
                        // Reads each cell's displayed text from the TextBlock that dgrid.GetCell
                        // returns, so the export matches what the grid shows.
                        TextBlock txtblk = dgrid.GetCell(tetelekDataGrid, i, j).Content as TextBlock;

                        if (j == 4)
                        {
                            // The amount column (Excel column E) is stored as a number. Character
                            // 160, the no-break space, is removed before Double.Parse, which uses
                            // the current culture.
                            ws.Cells[rowindex, j + 1].Value = Double.Parse(txtblk.Text.Replace(Convert.ToChar(160).ToString(), ""));
                        }
                        else
                        {
                            ws.Cells[rowindex, j + 1].Value = txtblk.Text;

                        }
                    }
                    rowindex++;
                }

                // After the loop, rowindex is one past the last data row. For example, three rows
                // fill rows 9–11, leave rowindex at 12, and the range reaches one blank row.
                ws.Cells["E9:E" + rowindex.ToString()].Style.Numberformat.Format = "#,##0";
                ws.Cells["A8:I" + rowindex.ToString()].AutoFilter = true;
                ws.Column(1).Width = 3;
                ws.Column(2).Width = 25;
                ws.Column(3).Width = 11;
                ws.Column(4).Width = 60;
                ws.Column(5).Width = 14;
                ws.Column(6).Width = 8;
                ws.Column(7).Width = 25;
                ws.Column(8).Width = 25;
                ws.Column(9).Width = 45;
                var File = saveFileDialog1.FileName;
                Mouse.OverrideCursor = null;
                try
                {
                    // Replaces any existing file before writing the package bytes. Failures from
                    // deleting, creating or writing are shown to the user instead of being thrown.
                    if (System.IO.File.Exists(File))
                    {
                        System.IO.File.Delete(File);
                    }
                    System.IO.File.Create(File).Close();

                    System.IO.File.WriteAllBytes(File, pck.GetAsByteArray());
                    CustomMessageBox.ShowOK("Kész!", "", "Értem");
                }
                catch (Exception error)
                {
                    CustomMessageBox.ShowOK(error.Message, "", "Rendben");
                }

                pck.Dispose();

            }
        }

        /// <summary>
        /// Hands the help address to Process.Start, which opens it with the system's default
        /// handler.
        /// </summary>
        private void Segitseg_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.youtube.com/@examplechannel");
        }

        /// <summary>
        /// After confirmation, deletes every invoice dated strictly before the Tól date, together
        /// with its items. The items go first, while their invoices still exist for the subquery to
        /// find them. The grid is not reloaded, so the message asks the user to reopen the window.
        /// </summary>
        private void BizTorles(object sender, RoutedEventArgs e)
        {
            if (CustomMessageBox.ShowYesNo("Biztosan törölni akarja a A Tól dátumban megadott időszakot megelőző bizonylatokat?", "", "Igen", "Nem") == MessageBoxResult.Yes)
            {
                var date = Calendartol.SelectedDate.Value.Date;
                _context.Database.ExecuteSqlCommand(@"Delete FROM [dbo].[BeolvSzamlakTetel] where BeolvSzamlakId in(
                SELECT BeolvSzamlakId FROM [dbo].[BeolvSzamlak] where Szladatum < @p0)", date);
                _context.Database.ExecuteSqlCommand(@" Delete FROM [dbo].[BeolvSzamlak] where Szladatum < @p0", date);

                CustomMessageBox.ShowOK("Kész! Kérem zárja be ezt a képernyőt majd nyissa meg újra.", "", "Értem");
            }
        }

        /// <summary>
        /// Clears the main window's open flag and disposes the context before the base close logic
        /// runs.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {

            MainWindow.LekerdezesBizonylatszamAlter = false;
            _context.Dispose();
            base.OnClosed(e);
        }

    }
}
