/*
 * Shows, for each statement line, how ledger balances split between unselected items (chk null or
 * "0") and selected items (chk "1"). It also lets the user drill into the ledger accounts behind a
 * line, and it derives a sample size from the population, a lenyeg value and a chosen factor. The
 * constructor applies the user's style and hooks Win32 window messages for the borderless frame.
 * Window_Loaded starts a one-shot BackgroundWorker, and its completion handler calls
 * AdatokBetoltese on the UI thread to fill tetel_l and the grid. A grid click fills fk_cmb from
 * tetel_l, and each later choice of account, side or factor reruns ElemszamSzamitas, which leaves
 * lenyeg and tk_jel for Minta_click1. The grid must be loaded before a row click means anything,
 * and a sample size must be computed before a sampling window can open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Ixnenex.Model;
using System.Data.Entity;
using static Ixnenex.Model.ViewModel;
using System.Windows.Threading;



namespace Ixnenex
{
    public partial class ElemzesJelentes : Window
    {
        /// <summary>
        /// Read for the style dictionary name (WindowStilus) and for the resource keys of the base
        /// and light colours (Alapszin, VilagosAlaszin) that the constructor applies.
        /// </summary>
        private UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Used once per window: Window_Loaded starts it, and its completion handler loads the
        /// data, unhooks both handlers and disposes it.
        /// </summary>
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Created in the constructor with the font size taken from the static
        /// UserPreferences.BetuMeret, not from the userPrefs instance.
        /// </summary>
        public Ixnenex.Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// One context for the whole window, built from Felvitel_Cegek.Connstring; every query here
        /// goes through it, Minta_click1 hands it to the sampling window, and OnClosed disposes it.
        /// </summary>
        Context _context = new Context(Felvitel_Cegek.Connstring);
        
        /// <summary>
        /// The eight factor checkboxes, assigned only when the load completes;
        /// chkmegbizhatosag_click walks this array to untick the others, so it relies on the load
        /// having finished.
        /// </summary>
        System.Windows.Controls.CheckBox[] CheckBoxes;
        private List<VegyesValaszt> DataGridAdat = new List<VegyesValaszt>();
        /// <summary>
        /// Summed ledger rows after the chk regrouping and the Csoport reclassification in
        /// AdatokBetoltese; both the grid sections and the drill-down in
        /// Kivalasztottsor_MouseLeftButtonUp filter this list by MerlegKod, so their code sets must
        /// stay in step.
        /// </summary>
        private List<JelentesAlap> tetel_l = new List<JelentesAlap>();
        /// <summary>
        /// Grid rows, one per unselected row of a section paired with its selected counterpart;
        /// cleared and refilled on each load.
        /// </summary>
        private List<Jelentes_Seged> jelentes = new List<Jelentes_Seged>();
        /// <summary>
        /// Rows behind the grid line last clicked; its distinct fk values feed fk_cmb.
        /// </summary>
        private List<JelentesAlap> lista = new List<JelentesAlap>();
        /// <summary>
        /// Side code "T" or "K" chosen by ElemszamSzamitas from chktartozik and reused by
        /// Minta_click1, so it always holds the side of the last computation.
        /// </summary>
        string tk_jel = "";
        /// <summary>
        /// Divisor of the sampling interval; the default 1.1 equals the value the chk1_1 checkbox
        /// name parses to under a comma-decimal culture, and chkmegbizhatosag_click replaces it.
        /// </summary>
        decimal megbizhatosagi = 1.1M;
        /// <summary>
        /// Last value read from File_mentes; a failed parse leaves the earlier value in place (0
        /// before any success), and Minta_click1 passes it on.
        /// </summary>
        private decimal lenyeg;
        /// <summary>
        /// Drives FlashingLabel until an account is first picked in fk_cmb, which unhooks and stops
        /// it for good.
        /// </summary>
        private DispatcherTimer _flashingTimer;
        /// <summary>
        /// Phase of the flash; flipped after every tick.
        /// </summary>
        private bool _isFlashing;
        /// <summary>
        /// Style dictionary merged in the constructor, kept so FlashingTimer_Tick can check its
        /// Source path.
        /// </summary>
        ResourceDictionary newRes;

        public ElemzesJelentes()
        {
            InitializeComponent();
            // Sizes the window to 85 % of the primary screen height, e.g. 918 device-independent
            // units on a 1080-unit screen; the width is not set here.
            this.Height = SystemParameters.PrimaryScreenHeight * 0.85;

            // Moves keyboard focus to the first focusable element once the window is shown, so the
            // keyboard works without a click.
            this.Loaded += (sender, e) =>
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            };
            this.SourceInitialized += (s, e) =>
            {
                // The window handle exists only from SourceInitialized on, so the hook that clamps
                // the size and handles maximizing is attached here rather than directly in the
                // constructor body.
                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
            };
            this.MinimizeButton.Click += (s, e) =>
            {
                this.WindowState = WindowState.Minimized;
            };
            // Toggles between normal and maximized; a minimized window goes back to normal.
            this.MaximizeButton.Click += (s, e) =>
            {
                if (this.WindowState == WindowState.Normal) this.WindowState = WindowState.Maximized;
                else this.WindowState = WindowState.Normal;
            };
            // Subscribed after the toggle handler, and handlers run in subscription order, so
            // WindowState already holds the new state here: going from normal to maximized shows
            // NagyMeret.png, and going back shows NagyMeret1.png.
            MaximizeButton.Click += ((a, b) =>
            {
                MaxImage.Source = (WindowState == WindowState.Maximized) ? 
                    new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : 
                    new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                this.MinimizeButton.Visibility = Visibility.Visible;
                this.wingombok.Margin = new Thickness(0, 0, 0, 0);
                
            });
            this.CloseButton.Click += (s, e) =>
            {
                this.Close();
            };

            // Loads the style dictionary named by userPrefs.WindowStilus from the assembly's
            // Styles folder, e.g. a value X gives /Ixnenex;component/Styles/X.xaml.
            newRes = new ResourceDictionary { Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute) };
            // Clearing first leaves only this dictionary merged, so the resource keys used below
            // resolve from the chosen style.
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(newRes);
            // SetResourceReference binds dynamically to the key named by Alapszin, so the border
            // and title bar follow the brush if that resource changes later.
            windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);
            // Based on the close button's current style, so its template and setters are kept;
            // only a mouse-over background trigger is added.
            Style custbtn = new Style(typeof(Button), CloseButton.Style);
            Trigger trig = new Trigger();
            trig.Property = Button.IsMouseOverProperty;
            trig.Value = true;
            Setter trigset = new Setter();
            trigset.Property = Button.BackgroundProperty;
            // FindResource resolves the light colour once, at construction, and throws if the
            // merged dictionary has no such key; unlike the two references above, this value does
            // not follow later resource changes.
            trigset.Value = this.FindResource(userPrefs.VilagosAlaszin);
            trig.Setters.Add(trigset);
            custbtn.Triggers.Add(trig);
            CloseButton.Style = custbtn;

            viewModel = new Model.ViewModel() { FontSize = UserPreferences.BetuMeret };

            backgroundWorker.WorkerReportsProgress = true;
            // The data load itself runs in the completion handler, which BackgroundWorker raises
            // on the UI thread that started it, so that handler may touch the grid and the
            // checkboxes directly.
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;

            // Flashing starts with the window and runs until an account is chosen in fk_cmb.
            StartFlashing();
        }
        /// <summary>
        /// Attaches WindowProc through the window handle as well, in addition to the hook added on
        /// SourceInitialized.
        /// </summary>
        public override void OnApplyTemplate()
        {
            IntPtr intPtr2 = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(intPtr2).AddHook(WindowProc);
        }

        /// <summary>
        /// Window message hook: it adjusts the maximized bounds and the minimum size for this
        /// window and returns zero in every case; any other message leaves handled false and goes
        /// on to WPF.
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
                // WM_GETMINMAXINFO: the maximized size and position are set to the monitor's work
                // area, and handled keeps WPF from overwriting them.
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                // WM_WINDOWPOSCHANGING: lParam points to the WINDOWPOS that Windows is about to
                // apply.
                case 0x0046:
                    {
                        // PtrToStructure gives a managed copy; changes to pos reach Windows only
                        // through the StructureToPtr call further down.
                        WINDOWPOS pos = (WINDOWPOS)
                 Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                        if ((pos.flags & (int)SWP.NOMOVE) != 0)
                            return IntPtr.Zero;
                        // Returns early when the handle has no WPF root visual, leaving the
                        // message to default handling.
                        Window wnd = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                        if (wnd == null)
                            return IntPtr.Zero;
                        bool changedPos = false;
                        // While the window is resized, the size is clamped to MinWidth and
                        // MinHeight. The structure is written back only when it changed. Changes
                        // that do not move the window (SWP_NOMOVE set) are passed through unchanged.
                        if (pos.cx < MinWidth) { pos.cx = (int)MinWidth; changedPos = true; }
                        // Example: with MinHeight 600, a requested cy of 450 becomes 600; a
                        // fractional minimum such as 600.7 is truncated to 600 by the int cast.
                        if (pos.cy < MinHeight) { pos.cy = (int)MinHeight; changedPos = true; }
                        if (!changedPos)
                            return IntPtr.Zero;
                        // Writes the clamped copy back into the native WINDOWPOS, and handled
                        // keeps WPF from passing the message on.
                        Marshal.StructureToPtr(pos, lParam, true);
                        handled = true;
                    }
                    break;
            }
            return (IntPtr)0;
        }

        /// <summary>
        /// Fills the maximized bounds so that a maximized borderless window covers its monitor's
        /// work area and leaves the taskbar visible. Example: monitor 0,0 to 1920,1080 with work
        /// area 0,0 to 1920,1040 gives ptMaxPosition (0,0) and ptMaxSize 1920 by 1040. A second
        /// monitor at 1920,0 with the same areas gives the same values, since the position is
        /// relative to that monitor.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            // Takes the monitor nearest the window, so a window lying partly off screen still gets
            // a monitor.
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            // With no monitor handle, the structure is written back unchanged.
            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                // MONITORINFO is a class, so it is passed by reference and filled in place; its
                // cbSize is already set by the field initializer, as the API requires.
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // Offsets are measured from the monitor's top-left corner, and Math.Abs keeps the
                // distance positive; e.g. a 40-wide taskbar on the left gives rcWork.left 40,
                // rcMonitor.left 0 and x = 40.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                // Width and height of the work area, e.g. right 1920 and left 40 give 1880.
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            // Writes the changed copy back into the native MINMAXINFO, which Windows reads after
            // the hook returns.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        #region Ablak átméretezése
        /// <summary>
        /// Set by InitializeWindowSource; ResizeWindow needs it and fails while it is still null.
        /// </summary>
        HwndSource hwndSource;

        /// <summary>
        /// Fills a MONITORINFO for a monitor handle obtained from MonitorFromWindow.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// Sequential layout so that the two ints map onto the native POINT used inside MINMAXINFO.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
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
        /// Declared as a class so that P/Invoke passes a pointer to it; cbSize must hold the
        /// structure size before the call, and the field initializer sets it for every new
        /// instance.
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
        /// Native RECT layout of four ints in left, top, right, bottom order, used here for the
        /// monitor and work areas.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
            /// <summary>
            /// Static default value with all four edges 0; ToString prints any rectangle equal to
            /// it as RECT {Empty}.
            /// </summary>
            public static readonly RECT Empty;
            /// <summary>
            /// Width is made positive with Math.Abs while Height is not: left 10 and right 4 give
            /// Width 6, but top 10 and bottom 4 give Height -6.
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
            /// True when either extent is zero or negative, e.g. left 5 and right 5 make the
            /// rectangle empty whatever its heights.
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
                if (this == RECT.Empty) { return "RECT {Empty}"; }
                return "RECT { left : " + this.left + " / top : " + this.top + " / right : " + this.right + " / bottom : " + this.bottom + " }";
            }
            public override bool Equals(object obj)
            {
                if (!(obj is Rect)) { return false; }
                return (this == (RECT)obj);
            }
            /// <summary>
            /// Sums the edge hashes, and an int hashes to its own value, so rectangles with the
            /// same edge total share a hash; this is allowed, because equal rectangles still hash
            /// alike.
            /// </summary>
            public override int GetHashCode()
            {
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }
            /// <summary>
            /// Equal only when all four edges match.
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
        /// Field order must match the native MINMAXINFO; WmGetMinMaxInfo changes only ptMaxSize and
        /// ptMaxPosition.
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
        /// <summary>
        /// Returns the monitor for a window handle, chosen by the flag passed in; the result is
        /// zero when none applies.
        /// </summary>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);



        /// <summary>
        /// Stores the HwndSource of the sending visual; the cast throws if sender is not a Visual,
        /// and a visual with no source leaves hwndSource null.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = HwndSource.FromVisual((Visual)sender) as HwndSource;
        }

        /// <summary>
        /// Values 1 to 8 equal the Win32 WMSZ_ edge codes, so adding one of them to the size
        /// command picks the edge or corner to drag.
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

        private void ResizeWindow(ResizeDirection direction)
        {
            // 61440 is SC_SIZE (0xF000), and adding the direction picks the edge, e.g. TopLeft
            // gives 61444; sent as WM_SYSCOMMAND, it starts the system sizing mode for this
            // borderless window.
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        const int WM_SYSCOMMAND = 0x112;

        [DllImport("user32", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Win32 SetWindowPos flags; WindowProc tests only NOMOVE.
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
        /// Native WINDOWPOS layout: cx and cy are the requested width and height that WindowProc
        /// clamps, and flags holds the SWP bits.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x, y;
            public int cx, cy;
            public int flags;
        }

        #endregion

        /// <summary>
        /// The IsBusy check guards against a second start, which BackgroundWorker rejects with an
        /// exception while it is running.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }
        private void DoWork(object sender, DoWorkEventArgs e)
        {
        }
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so the label can be changed directly; each
        /// colour phase lasts 1.5 s.
        /// </summary>
        private void StartFlashing()
        {
            _flashingTimer = new DispatcherTimer();
            _flashingTimer.Interval = TimeSpan.FromMilliseconds(1500);
            _flashingTimer.Tick += FlashingTimer_Tick;
            _flashingTimer.Start();
        }
        /// <summary>
        /// On one tick the label turns dark orange; on the next, it is set to ThemeForegroundBrush
        /// only when the style path contains "Dark".
        /// </summary>
        private void FlashingTimer_Tick(object sender, EventArgs e)
        {
            if (_isFlashing)
                FlashingLabel.Foreground = Brushes.DarkOrange;
            else
                if (newRes.Source.OriginalString.Contains("Dark"))
                FlashingLabel.Foreground = (SolidColorBrush)FindResource("ThemeForegroundBrush");

            // Flipping after the colour change makes the ticks alternate between the two branches.
            _isFlashing = !_isFlashing;
        }
        /// <summary>
        /// Runs on the UI thread after the worker finishes: it loads the data, prepares the
        /// checkbox array, fades the grid in and retires the worker.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // If the load throws, the rest of this handler does not run, so CheckBoxes stays null
            // and the grid stays hidden.
            AdatokBetoltese();

            // Listed from the largest factor name to the smallest; chkmegbizhatosag_click compares
            // names only, so the order matters only for iteration.
            this.CheckBoxes = new CheckBox[] { chk3_5, chk3_0, chk2_3, chk1_9, chk1_6, chk1_4, chk1_2, chk1_1 };

            // Opacity goes from 0 to 1 over 2 s, starting once the grid is made visible.
            DoubleAnimation fadeIn = new DoubleAnimation();
            fadeIn.From = 0;
            fadeIn.To = 1;
            fadeIn.Duration = new Duration(TimeSpan.FromSeconds(2));

            tetelekDataGrid_1.Visibility = Visibility.Visible;
            tetelekDataGrid_1.BeginAnimation(OpacityProperty, fadeIn);

            // Unhooking both handlers and disposing the worker make the load run once per window.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;

            backgroundWorker.Dispose();
        }
        /// <summary>
        /// Builds the grid. It loads summed ledger rows, merges chk "0" into the unselected rows
        /// and moves Csoport groups with a positive total to their Athelyezes line. Then, for each
        /// statement section, it pairs unselected rows with selected rows by (tk, fk) and appends
        /// one Jelentes_Seged per pair to jelentes.
        /// </summary>
        private void AdatokBetoltese()
        {
            // The clear matters for jelentes, which the sections append to; tetel_l is replaced by
            // the query below in any case.
            tetel_l.Clear();
            jelentes.Clear();

            // Raw SQL joins Adatx to Fokonyv on fk = Fokszam and keeps rows that have a MerlegO.
            // Per line, group, account, side and chk, it returns the row count as tsz and the sum
            // of eer, each value converted to DECIMAL(15,2) before summing. SqlQuery maps the
            // columns to JelentesAlap properties by name.
            tetel_l = _context.Database.SqlQuery<JelentesAlap>
                (@"select MerlegO,MerlegKod,Csoport,Athelyezes,Count(fk) tsz,fk,tk,Sum(CONVERT(DECIMAL(15,2), eer)) Eer,chk
                            FROM [dbo].[Adatx]a join Fokonyv b on a.fk = b.Fokszam where MerlegO is not null
                            group by MerlegO,MerlegKod,Csoport,Athelyezes,fk,tk,chk").ToList();
            // An un-ticked item carries chk "0" (SzlavazTetel, EgyebTetelek_kivalasztasa): it joins
            // the not-selected (null) row of its line, so every section counts it as not selected.
            tetel_l = tetel_l.GroupBy(x => new { x.MerlegO, x.MerlegKod, x.Csoport, x.Athelyezes, x.fk, x.tk, Chk = x.Chk == "0" ? null : x.Chk })
                .Select(g => new JelentesAlap { MerlegO = g.Key.MerlegO, MerlegKod = g.Key.MerlegKod, Csoport = g.Key.Csoport, Athelyezes = g.Key.Athelyezes,
                    fk = g.Key.fk, tk = g.Key.tk, Chk = g.Key.Chk, tsz = g.Sum(x => x.tsz), Eer = g.Sum(x => x.Eer) }).ToList();

            // Reclassification: tetel_l rows with a non-empty Csoport are grouped by Csoport,
            // keeping the group's smallest Athelyezes by string comparison and the group's Eer
            // total.
            foreach (var itemx in tetel_l.Where(x => !string.IsNullOrEmpty(x.Csoport)).GroupBy(t => new { t.Csoport }).Select(g => new MerlegSorok()
            {
                Csoport = g.Key.Csoport,
                Athelyezes = g.Min(x => x.Athelyezes),
                EgyenlegHUF = g.Sum(x => x.Eer)
            }).ToList())
            {
                // Only a positive total moves the group: rows of 150 and -50 give 100 and move,
                // while rows of 50 and -200 give -150 and stay; a total of exactly 0 also stays.
                if (itemx.EgyenlegHUF > 0)
                {
                    // The line looked up here supplies the MerlegKod for the reclassified rows. If
                    // no account matches Athelyezes, the rows stay on their own line.
                    var th = _context.FokonyviSzamlak.Where(x => x.MerlegO == itemx.Athelyezes).FirstOrDefault();
                    // The lookup costs one database query per positive group and takes the first
                    // matching account when several share that MerlegO.
                    if (th == null)
                        continue;

                    // Every row of the group moves, whatever its chk; this runs before the section
                    // filters, which then select by the new MerlegKod.
                    foreach (var aer in tetel_l.Where(x => x.Csoport == itemx.Csoport).ToList())
                    {
                        // MerlegO takes each row's own Athelyezes, while MerlegKod comes from the
                        // one account found for the group's smallest Athelyezes.
                        aer.MerlegO = aer.Athelyezes;
                        aer.MerlegKod = th.MerlegKod;
                    }
                }

            }

            //Immateriális javak
            var _list = tetel_l.Where(x => (x.MerlegKod == "Msor_a011" || x.MerlegKod == "Msor_v001" || x.MerlegKod == "Msor_s009" || x.MerlegKod == "Msor_k056" || x.MerlegKod == "Msor_u006" || x.MerlegKod == "Msor_i005" || x.MerlegKod == "Msor_i004") && x.Chk == null).
               Select(

                      t => new JelentesAlap
                      {
                          MerlegO = "I. IMMATERIÁLIS JAVAK",
                          fk = t.fk,
                          tk = t.tk,
                          tsz = t.tsz,
                          Eer = t.Eer,
                      }).ToList();

            // The selected half of the section uses the same seven codes with Chk "1"; rows whose
            // Chk is neither null nor "1" fall into neither list and so stay out of the grid.
            var _list2 = tetel_l.Where(x => (x.MerlegKod == "Msor_a011" || x.MerlegKod == "Msor_v001" || x.MerlegKod == "Msor_s009" || x.MerlegKod == "Msor_k056" || x.MerlegKod == "Msor_u006" || x.MerlegKod == "Msor_i005" || x.MerlegKod == "Msor_i004") && x.Chk == "1").
               Select(

                      t => new JelentesAlap
                      {
                          MerlegO = "I. IMMATERIÁLIS JAVAK",
                          fk = t.fk,
                          tk = t.tk,
                          tsz = t.tsz,
                          Eer = t.Eer,
                      }).ToList();


            // Left outer join on (tk, fk): each unselected row yields one grid row per selected
            // row with the same key, or one row with zero selected values when none matches.
            // Selected rows with no unselected counterpart are left out. tsz and Eer hold the
            // selected figures, tsz1 and Eer1 the unselected ones, To their sum, and Ar the
            // selected share. Example: unselected 800 and selected 200 give To 1000 and Ar 0.2;
            // when the sum is 0, the double division gives NaN or an infinity instead of throwing.
            jelentes.AddRange(_list.GroupJoin(_list2, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));

            //Tárgyi eszközök
            var _list3 = tetel_l.Where(x => (x.MerlegKod == "Msor_i010" || x.MerlegKod == "Msor_m018" || x.MerlegKod == "Msor_e010" || x.MerlegKod == "Msor_t021" || x.MerlegKod == "Msor_b041" || x.MerlegKod == "Msor_b042" || x.MerlegKod == "Msor_t008") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "II. TÁRGYI ESZKÖZÖK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            // The same seven codes as the unselected list above and as the drill-down for "II.
            // TÁRGYI ESZKÖZÖK", here with Chk "1".
            var _list4 = tetel_l.Where(x => (x.MerlegKod == "Msor_i010" || x.MerlegKod == "Msor_m018" || x.MerlegKod == "Msor_e010" || x.MerlegKod == "Msor_t021" || x.MerlegKod == "Msor_b041" || x.MerlegKod == "Msor_b042" || x.MerlegKod == "Msor_t008") && x.Chk == "1").
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "II. TÁRGYI ESZKÖZÖK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            // Same pairing as the first section; the label written into MerlegO is what
            // Kivalasztottsor_MouseLeftButtonUp compares to pick its code set, so both must stay
            // identical.
            jelentes.AddRange(_list3.GroupJoin(_list4, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));

            //Befektetett pénzügyi eszközök

            var _list5 = tetel_l.Where(x => (x.MerlegKod == "Msor_t015" || x.MerlegKod == "Msor_t018" || x.MerlegKod == "Msor_t047" || x.MerlegKod == "Msor_t049" || x.MerlegKod == "Msor_e071" ||
                       x.MerlegKod == "Msor_t017" || x.MerlegKod == "Msor_e072" || x.MerlegKod == "Msor_t012" || x.MerlegKod == "Msor_b034" || x.MerlegKod == "Msor_b033") && x.Chk == null).
                       Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "III. BEFEKTETETT PÉNZÜGYI ESZKÖZÖK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            // Ten codes, the same ten in the unselected list and in the drill-down for this label.
            var _list6 = tetel_l.Where(x => (x.MerlegKod == "Msor_t015" || x.MerlegKod == "Msor_t018" || x.MerlegKod == "Msor_t047" || x.MerlegKod == "Msor_t049" || x.MerlegKod == "Msor_e071" ||
          x.MerlegKod == "Msor_t017" || x.MerlegKod == "Msor_e072" || x.MerlegKod == "Msor_t012" || x.MerlegKod == "Msor_b034" || x.MerlegKod == "Msor_b033") && x.Chk == "1").
          Select(
                 t => new JelentesAlap
                 {
                     MerlegO = "III. BEFEKTETETT PÉNZÜGYI ESZKÖZÖK",
                     fk = t.fk,
                     tk = t.tk,
                     tsz = t.tsz,
                     Eer = t.Eer,
                 }).ToList();

            // Appended after the earlier sections, so grid rows appear in the order in which the
            // sections are processed here.
            jelentes.AddRange(_list5.GroupJoin(_list6, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));

            //Készletek
            var _list7 = tetel_l.Where(x => (x.MerlegKod == "Msor_a020" || x.MerlegKod == "Msor_b004" || x.MerlegKod == "Msor_n003" || x.MerlegKod == "Msor_k050" ||
                x.MerlegKod == "Msor_a021" || x.MerlegKod == "Msor_k049") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "I. KÉSZLETEK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            // Six codes for "I. KÉSZLETEK"; the roman numeral repeats across sections, so only the
            // whole label tells them apart in the drill-down.
            var _list8 = tetel_l.Where(x => (x.MerlegKod == "Msor_a020" || x.MerlegKod == "Msor_b004" || x.MerlegKod == "Msor_n003" || x.MerlegKod == "Msor_k050" ||
                         x.MerlegKod == "Msor_a021" || x.MerlegKod == "Msor_k049") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "I. KÉSZLETEK",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            // A key matches only when both tk and fk are equal, compared as an anonymous-type key;
            // a null tk and an empty tk do not match each other.
            jelentes.AddRange(_list7.GroupJoin(_list8, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));

            //Követelések

            var _list9 = tetel_l.Where(x => (x.MerlegKod == "Msor_k080" || x.MerlegKod == "Msor_k084" || x.MerlegKod == "Msor_k093" || x.MerlegKod == "Msor_k082" ||
                x.MerlegKod == "Msor_v003" || x.MerlegKod == "Msor_e025" || x.MerlegKod == "Msor_k083" || x.MerlegKod == "Msor_s008") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "II. KÖVETELÉSEK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            // Eight codes; Msor_e025 here is a different string from Eksor_e025 in the VII
            // section, since the prefix is part of the code.
            var _list10 = tetel_l.Where(x => (x.MerlegKod == "Msor_k080" || x.MerlegKod == "Msor_k084" || x.MerlegKod == "Msor_k093" || x.MerlegKod == "Msor_k082" ||
                         x.MerlegKod == "Msor_v003" || x.MerlegKod == "Msor_e025" || x.MerlegKod == "Msor_k083" || x.MerlegKod == "Msor_s008") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "II. KÖVETELÉSEK",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            // One unselected row can match two selected rows, when rows share tk and fk but differ
            // in MerlegKod or Csoport; it then appears twice in the grid, with its unselected
            // figures repeated.
            jelentes.AddRange(_list9.GroupJoin(_list10, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));

            //Értékpapírok

            var _list11 = tetel_l.Where(x => (x.MerlegKod == "Msor_r004" || x.MerlegKod == "Msor_j004" || x.MerlegKod == "Msor_e033" || x.MerlegKod == "Msor_s003" ||
                x.MerlegKod == "Msor_f009" || x.MerlegKod == "Msor_e109") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "III. ÉRTÉKPAPÍROK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            // Six codes, each required to carry Chk "1" here; chk "0" rows were folded into the
            // null rows earlier and so belong to the unselected list.
            var _list12 = tetel_l.Where(x => (x.MerlegKod == "Msor_r004" || x.MerlegKod == "Msor_j004" || x.MerlegKod == "Msor_e033" || x.MerlegKod == "Msor_s003" ||
                          x.MerlegKod == "Msor_f009" || x.MerlegKod == "Msor_e109") && x.Chk == "1").
                          Select(
                                 t => new JelentesAlap
                                 {
                                     MerlegO = "III. ÉRTÉKPAPÍROK",
                                     fk = t.fk,
                                     tk = t.tk,
                                     tsz = t.tsz,
                                     Eer = t.Eer,
                                 }).ToList();

            // An unselected row with a null or empty tk and no match gets an empty tk; when there
            // is a match, the join key already makes both tk values equal.
            jelentes.AddRange(_list11.GroupJoin(_list12, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));


            //Pénzeszközök

            var _list13 = tetel_l.Where(x => (x.MerlegKod == "Msor_p008" || x.MerlegKod == "Msor_b002") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "IV. PÉNZESZKÖZÖK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();


            // Only two codes, the smallest code set among the sections.
            var _list14 = tetel_l.Where(x => (x.MerlegKod == "Msor_p008" || x.MerlegKod == "Msor_b002") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "IV. PÉNZESZKÖZÖK",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            // Sections are filtered independently, so a code listed in two sections would produce
            // grid rows in both.
            jelentes.AddRange(_list13.GroupJoin(_list14, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));

            //C.AKTIV IDOBELI ELHATAROLASOK 

            var _list15 = tetel_l.Where(x => (x.MerlegKod == "Msor_b047" || x.MerlegKod == "Msor_k064" || x.MerlegKod == "Msor_h002") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "C. AKTÍV IDŐBELI ELHATÁROLÁSOK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();


            // Three codes for section C, with the same codes in the unselected list above.
            var _list16 = tetel_l.Where(x => (x.MerlegKod == "Msor_b047" || x.MerlegKod == "Msor_k064" || x.MerlegKod == "Msor_h002") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "C. AKTÍV IDŐBELI ELHATÁROLÁSOK",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            // To is added up in decimal before Ar's double division, so To keeps the exact cent
            // value while Ar may carry floating-point rounding.
            jelentes.AddRange(_list15.GroupJoin(_list16, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));

            //D.SAJÁT TŐKE

            var _list17 = tetel_l.Where(x => (x.MerlegKod == "Msor_j001" || x.MerlegKod == "Msor_j002" || x.MerlegKod == "Msor_t029" || x.MerlegKod == "Msor_e097" ||
                x.MerlegKod == "Msor_l011" || x.MerlegKod == "Msor_e104" || x.MerlegKod == "Msor_a025") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "D. SAJÁT TŐKE",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            // Seven codes for section D.
            var _list18 = tetel_l.Where(x => (x.MerlegKod == "Msor_j001" || x.MerlegKod == "Msor_j002" || x.MerlegKod == "Msor_t029" || x.MerlegKod == "Msor_e097" ||
                         x.MerlegKod == "Msor_l011" || x.MerlegKod == "Msor_e104" || x.MerlegKod == "Msor_a025") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "D. SAJÁT TŐKE",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            // Eer1 and tsz1 keep the unselected figures even when nothing matches, so the grid
            // always shows the unselected side of each row.
            jelentes.AddRange(_list17.GroupJoin(_list18, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));
            //E.CÉLTARTALÉKOK

            var _list19 = tetel_l.Where(x => (x.MerlegKod == "Msor_c002" || x.MerlegKod == "Msor_c001" || x.MerlegKod == "Msor_e012") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "E. CÉLTARTALÉKOK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();


            // Three codes for section E.
            var _list20 = tetel_l.Where(x => (x.MerlegKod == "Msor_c002" || x.MerlegKod == "Msor_c001" || x.MerlegKod == "Msor_e012") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "E. CÉLTARTALÉKOK",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            // Example of a row without a match: unselected tsz 5 and Eer 1200 give tsz 0, Eer 0,
            // To 1200 and Ar 0.
            jelentes.AddRange(_list19.GroupJoin(_list20, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));

            //I. HÁTRASOROLT KÖTELEZETTSÉGEK

            var _list21 = tetel_l.Where(x => (x.MerlegKod == "Msor_h007" || x.MerlegKod == "Msor_h026" || x.MerlegKod == "Msor_h006" || x.MerlegKod == "Msor_h005") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "I. HÁTRASOROLT KÖTELEZETTSÉGEK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            // Four codes for this section.
            var _list22 = tetel_l.Where(x => (x.MerlegKod == "Msor_h007" || x.MerlegKod == "Msor_h026" || x.MerlegKod == "Msor_h006" || x.MerlegKod == "Msor_h005") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "I. HÁTRASOROLT KÖTELEZETTSÉGEK",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            // Every join works on in-memory lists, so no database call happens from here to the
            // end of the method.
            jelentes.AddRange(_list21.GroupJoin(_list22, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));

            //II. HOSSZÚ LEJÁRATÚ KÖTELEZETTSÉGEK
            var _list23 = tetel_l.Where(x => (x.MerlegKod == "Msor_h023" || x.MerlegKod == "Msor_a022" || x.MerlegKod == "Msor_t020" || x.MerlegKod == "Msor_b038" ||
                x.MerlegKod == "Msor_e017" || x.MerlegKod == "Msor_t014" || x.MerlegKod == "Msor_t048" || x.MerlegKod == "Msor_t013" || x.MerlegKod == "Msor_e018") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "II. HOSSZÚ LEJÁRATÚ KÖTELEZETTSÉGEK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            // Nine codes, the same in both halves of this section.
            var _list24 = tetel_l.Where(x => (x.MerlegKod == "Msor_h023" || x.MerlegKod == "Msor_a022" || x.MerlegKod == "Msor_t020" || x.MerlegKod == "Msor_b038" ||
                         x.MerlegKod == "Msor_e017" || x.MerlegKod == "Msor_t014" || x.MerlegKod == "Msor_t048" || x.MerlegKod == "Msor_t013" || x.MerlegKod == "Msor_e018") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "II. HOSSZÚ LEJÁRATÚ KÖTELEZETTSÉGEK",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            // Example with a negative balance: selected -300 and unselected 1300 give To 1000 and
            // Ar -0.3, so the share can fall outside 0 to 1.
            jelentes.AddRange(_list23.GroupJoin(_list24, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));

            //III. RÖVID LEJÁRATÚ KÖTELEZETTSÉGEK

            var _list25 = tetel_l.Where(x => (x.MerlegKod == "Msor_r014" || x.MerlegKod == "Msor_a023" || x.MerlegKod == "Msor_r013" || x.MerlegKod == "Msor_v008" ||
                x.MerlegKod == "Msor_k068" || x.MerlegKod == "Msor_v004" || x.MerlegKod == "Msor_r017" || x.MerlegKod == "Msor_r021" || x.MerlegKod == "Msor_r016" || x.MerlegKod == "Msor_e069" ||
                x.MerlegKod == "Msor_k069" || x.MerlegKod == "Msor_s007") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "III. RÖVID LEJÁRATÚ KÖTELEZETTSÉGEK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            // Twelve codes, the largest code set in this method.
            var _list26 = tetel_l.Where(x => (x.MerlegKod == "Msor_r014" || x.MerlegKod == "Msor_a023" || x.MerlegKod == "Msor_r013" || x.MerlegKod == "Msor_v008" ||
                         x.MerlegKod == "Msor_k068" || x.MerlegKod == "Msor_v004" || x.MerlegKod == "Msor_r017" || x.MerlegKod == "Msor_r021" || x.MerlegKod == "Msor_r016" || x.MerlegKod == "Msor_e069" ||
                         x.MerlegKod == "Msor_k069" || x.MerlegKod == "Msor_s007") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "III. RÖVID LEJÁRATÚ KÖTELEZETTSÉGEK",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            // The same (tk, fk) left join; unselected rows come first in each section because the
            // join starts from the unselected list.
            jelentes.AddRange(_list25.GroupJoin(_list26, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));

            //G.PASSZÍV IDŐBELI ELHATÁROLÁSOK

            var _list27 = tetel_l.Where(x => (x.MerlegKod == "Msor_b048" || x.MerlegKod == "Msor_k065" || x.MerlegKod == "Msor_h001") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "G. PASSZÍV IDŐBELI ELHATÁROLÁSOK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            // Three codes; the sections after this one match Eksor_ codes instead of Msor_ codes.
            var _list28 = tetel_l.Where(x => (x.MerlegKod == "Msor_b048" || x.MerlegKod == "Msor_k065" || x.MerlegKod == "Msor_h001") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "G. PASSZÍV IDŐBELI ELHATÁROLÁSOK",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            jelentes.AddRange(_list27.GroupJoin(_list28, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));

            //Eredménykimutatás
            var _list29 = tetel_l.Where(x => (x.MerlegKod == "Eksor_b061" || x.MerlegKod == "Eksor_e128") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "I. Értékesítés nettó árbevétele",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            // Two Eksor_ codes with Chk "1".
            var _list30 = tetel_l.Where(x => (x.MerlegKod == "Eksor_b061" || x.MerlegKod == "Eksor_e128") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "I. Értékesítés nettó árbevétele",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            jelentes.AddRange(_list29.GroupJoin(_list30, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));


            // The unselected half for this label; both halves use the same two codes.
            var _list31 = tetel_l.Where(x => (x.MerlegKod == "Eksor_s004" || x.MerlegKod == "Eksor_s001") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "II. Aktivált saját teljesítmények értéke",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            var _list32 = tetel_l.Where(x => (x.MerlegKod == "Eksor_s004" || x.MerlegKod == "Eksor_s001") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "II. Aktivált saját teljesítmények értéke",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            jelentes.AddRange(_list31.GroupJoin(_list32, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));



            // A single code; the same code alone drives the drill-down for this label.
            var _list33 = tetel_l.Where(x => x.MerlegKod == "Eksor_e005" && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "III. EGYÉB BEVÉTELEK",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            var _list34 = tetel_l.Where(x => x.MerlegKod == "Eksor_e005" && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "III. EGYÉB BEVÉTELEK",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            jelentes.AddRange(_list33.GroupJoin(_list34, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));


            // Five codes; the label contains the character û, and the drill-down compares against
            // the same spelling, so both must be edited together.
            var _list35 = tetel_l.Where(x => (x.MerlegKod == "Eksor_a023" || x.MerlegKod == "Eksor_i006" || x.MerlegKod == "Eksor_e048" || x.MerlegKod == "Eksor_e060" ||
                x.MerlegKod == "Eksor_e059") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "IV. Anyagjellegû ráfordítások",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            var _list36 = tetel_l.Where(x => (x.MerlegKod == "Eksor_a023" || x.MerlegKod == "Eksor_i006" || x.MerlegKod == "Eksor_e048" || x.MerlegKod == "Eksor_e060" ||
                          x.MerlegKod == "Eksor_e059") && x.Chk == "1").
                          Select(
                                 t => new JelentesAlap
                                 {
                                     MerlegO = "IV. Anyagjellegû ráfordítások",
                                     fk = t.fk,
                                     tk = t.tk,
                                     tsz = t.tsz,
                                     Eer = t.Eer,
                                 }).ToList();

            jelentes.AddRange(_list35.GroupJoin(_list36, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));


            // Three codes; the label is again spelled with û and must match the drill-down
            // character for character.
            var _list37 = tetel_l.Where(x => (x.MerlegKod == "Eksor_b064" || x.MerlegKod == "Eksor_s006" || x.MerlegKod == "Eksor_b063") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "V. Személyi jellegû ráfordítások",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            var _list38 = tetel_l.Where(x => (x.MerlegKod == "Eksor_b064" || x.MerlegKod == "Eksor_s006" || x.MerlegKod == "Eksor_b063") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "V. Személyi jellegû ráfordítások",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            jelentes.AddRange(_list37.GroupJoin(_list38, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));


            // A single code, with the same code in the selected list below.
            var _list39 = tetel_l.Where(x => x.MerlegKod == "Eksor_e075" && x.Chk == null).
               Select(
                      t => new JelentesAlap
                      {
                          MerlegO = "VI. Értékcsökkenési leírás",
                          fk = t.fk,
                          tk = t.tk,
                          tsz = t.tsz,
                          Eer = t.Eer,
                      }).ToList();

            var _list40 = tetel_l.Where(x => x.MerlegKod == "Eksor_e075" && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "VI. Értékcsökkenési leírás",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            jelentes.AddRange(_list39.GroupJoin(_list40, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));


            // A single code, Eksor_e025.
            var _list41 = tetel_l.Where(x => x.MerlegKod == "Eksor_e025" && x.Chk == null).
               Select(
                      t => new JelentesAlap
                      {
                          MerlegO = "VII. EGYÉB RÁFORDÍTÁSOK",
                          fk = t.fk,
                          tk = t.tk,
                          tsz = t.tsz,
                          Eer = t.Eer,
                      }).ToList();

            var _list42 = tetel_l.Where(x => x.MerlegKod == "Eksor_e025" && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "VII. EGYÉB RÁFORDÍTÁSOK",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            jelentes.AddRange(_list41.GroupJoin(_list42, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));


            // Five codes, the same five in the selected list below.
            var _list43 = tetel_l.Where(x => (x.MerlegKod == "Eksor_k038" || x.MerlegKod == "Eksor_r016" || x.MerlegKod == "Eksor_b110" || x.MerlegKod == "Eksor_e014" ||
                x.MerlegKod == "Eksor_p010") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "VIII. PÉNZÜGYI MŰVELETEK BEVÉTELEI",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            var _list44 = tetel_l.Where(x => (x.MerlegKod == "Eksor_k038" || x.MerlegKod == "Eksor_r016" || x.MerlegKod == "Eksor_b110" || x.MerlegKod == "Eksor_e014" ||
                          x.MerlegKod == "Eksor_p010") && x.Chk == "1").
                          Select(
                                 t => new JelentesAlap
                                 {
                                     MerlegO = "VIII. PÉNZÜGYI MŰVELETEK BEVÉTELEI",
                                     fk = t.fk,
                                     tk = t.tk,
                                     tsz = t.tsz,
                                     Eer = t.Eer,
                                 }).ToList();

            jelentes.AddRange(_list43.GroupJoin(_list44, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));


            // Five codes; this is the last section, so its rows end the grid.
            var _list45 = tetel_l.Where(x => (x.MerlegKod == "Eksor_r017" || x.MerlegKod == "Eksor_b111" || x.MerlegKod == "Eksor_f042" || x.MerlegKod == "Eksor_r018" ||
                x.MerlegKod == "Eksor_p011") && x.Chk == null).
                Select(
                       t => new JelentesAlap
                       {
                           MerlegO = "IX. PÉNZÜGYI MŰVELETEK RÁFORDÍTÁSAI",
                           fk = t.fk,
                           tk = t.tk,
                           tsz = t.tsz,
                           Eer = t.Eer,
                       }).ToList();

            var _list46 = tetel_l.Where(x => (x.MerlegKod == "Eksor_r017" || x.MerlegKod == "Eksor_b111" || x.MerlegKod == "Eksor_f042" || x.MerlegKod == "Eksor_r018" ||
                         x.MerlegKod == "Eksor_p011") && x.Chk == "1").
                         Select(
                                t => new JelentesAlap
                                {
                                    MerlegO = "IX. PÉNZÜGYI MŰVELETEK RÁFORDÍTÁSAI",
                                    fk = t.fk,
                                    tk = t.tk,
                                    tsz = t.tsz,
                                    Eer = t.Eer,
                                }).ToList();

            jelentes.AddRange(_list45.GroupJoin(_list46, y => new { y.tk, y.fk }, x => new { x.tk, x.fk }, (y, grp_join) => new
            { y = y, grp_join = grp_join })
            .SelectMany(a => a.grp_join.DefaultIfEmpty(), (a, sub_exc) => new Jelentes_Seged()
            {
                MerlegO = a.y.MerlegO,
                fk = a.y.fk,
                tsz = sub_exc == null ? 0 : sub_exc.tsz,
                tk = string.IsNullOrEmpty(a.y.tk) ? (sub_exc == null ? "" : sub_exc.tk) : a.y.tk,
                Eer = sub_exc == null ? 0 : sub_exc.Eer,
                tsz1 = a.y.tsz,
                Eer1 = a.y.Eer,
                To = (sub_exc == null ? 0 : sub_exc.Eer) + a.y.Eer,
                Ar = (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer)) / (Convert.ToDouble(sub_exc == null ? 0 : sub_exc.Eer) + Convert.ToDouble(a.y.Eer)),
            }));

            // ToList hands the grid a copy, so later changes to jelentes do not show until the
            // next load.
            tetelekDataGrid_1.ItemsSource = jelentes.ToList();

        }

        /// <summary>
        /// Fills fk_cmb with the distinct accounts behind the clicked grid row. The row's MerlegO
        /// label picks a code set, and every tetel_l row with one of those codes is copied into
        /// lista, whatever its chk, so selected and unselected rows both count.
        /// </summary>
        private void Kivalasztottsor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Cleared first, so a label that matches none of the blocks below leaves fk_cmb empty.
            lista.Clear();
            // A click that selects no row leaves SelectedIndex at -1, and the method stops before
            // touching fk_cmb.
            if (tetelekDataGrid_1.SelectedIndex < 0)
                return;
            // The grid items are the Jelentes_Seged rows built by AdatokBetoltese.
            var stt = tetelekDataGrid_1.Items[tetelekDataGrid_1.SelectedIndex] as Jelentes_Seged;
            // Labels are compared in full and case-sensitively against the strings written in
            // AdatokBetoltese.
            if (stt.MerlegO == "I. IMMATERIÁLIS JAVAK")
            {
                // Of the fields copied here, only fk is read afterwards, to fill fk_cmb.
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_a011" || x.MerlegKod == "Msor_v001" || x.MerlegKod == "Msor_s009" || x.MerlegKod == "Msor_k056" || x.MerlegKod == "Msor_u006" || x.MerlegKod == "Msor_i005" || x.MerlegKod == "Msor_i004").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            // The same seven codes as the grid section with this label.
            if (stt.MerlegO == "II. TÁRGYI ESZKÖZÖK")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_i010" || x.MerlegKod == "Msor_m018" || x.MerlegKod == "Msor_e010" || x.MerlegKod == "Msor_t021" || x.MerlegKod == "Msor_b041" || x.MerlegKod == "Msor_b042" || x.MerlegKod == "Msor_t008").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "III. BEFEKTETETT PÉNZÜGYI ESZKÖZÖK")
            {
                // Ten codes, matching the section built in AdatokBetoltese.
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_t015" || x.MerlegKod == "Msor_t018" || x.MerlegKod == "Msor_t047" || x.MerlegKod == "Msor_t049" || x.MerlegKod == "Msor_e071" || x.MerlegKod == "Msor_t017" || x.MerlegKod == "Msor_e072" || x.MerlegKod == "Msor_t012" || x.MerlegKod == "Msor_b034" || x.MerlegKod == "Msor_b033").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "I. KÉSZLETEK")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_a020" || x.MerlegKod == "Msor_b004" || x.MerlegKod == "Msor_n003" || x.MerlegKod == "Msor_k050" || x.MerlegKod == "Msor_a021" || x.MerlegKod == "Msor_k049").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "II. KÖVETELÉSEK")
            {
                lista = tetel_l.Where(x =>  x.MerlegKod == "Msor_k080" || x.MerlegKod == "Msor_k084" || x.MerlegKod == "Msor_k093" || x.MerlegKod == "Msor_k082" || x.MerlegKod == "Msor_v003" || x.MerlegKod == "Msor_e025" ||
                x.MerlegKod == "Msor_k083" || x.MerlegKod == "Msor_s008").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "III. ÉRTÉKPAPÍROK")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_r004" || x.MerlegKod == "Msor_j004" || x.MerlegKod == "Msor_e033" || x.MerlegKod == "Msor_s003" || x.MerlegKod == "Msor_f009" || x.MerlegKod == "Msor_e109").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "IV. PÉNZESZKÖZÖK")
            {
                // Two codes, matching the grid section.
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_p008" || x.MerlegKod == "Msor_b002").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "C. AKTÍV IDŐBELI ELHATÁROLÁSOK")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_b047" || x.MerlegKod == "Msor_k064" || x.MerlegKod == "Msor_h002").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "D. SAJÁT TŐKE")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_j001" || x.MerlegKod == "Msor_j002" || x.MerlegKod == "Msor_t029" || x.MerlegKod == "Msor_e097" || x.MerlegKod == "Msor_l011" || x.MerlegKod == "Msor_e104" || x.MerlegKod == "Msor_a025").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "E. CÉLTARTALÉKOK")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_c002" || x.MerlegKod == "Msor_c001" || x.MerlegKod == "Msor_e012").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "I. HÁTRASOROLT KÖTELEZETTSÉGEK")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_h007" || x.MerlegKod == "Msor_h026" || x.MerlegKod == "Msor_h006" || x.MerlegKod == "Msor_h005").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "I. HÁTRASOROLT KÖTELEZETTSÉGEK")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_h007" || x.MerlegKod == "Msor_h026" || x.MerlegKod == "Msor_h006" || x.MerlegKod == "Msor_h005").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "II. HOSSZÚ LEJÁRATÚ KÖTELEZETTSÉGEK")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_h023" || x.MerlegKod == "Msor_a022" || x.MerlegKod == "Msor_t020" || x.MerlegKod == "Msor_b038" || x.MerlegKod == "Msor_e017" || x.MerlegKod == "Msor_t014" || x.MerlegKod == "Msor_t048" || x.MerlegKod == "Msor_t013" || x.MerlegKod == "Msor_e018").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "III. RÖVID LEJÁRATÚ KÖTELEZETTSÉGEK")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_r014" || x.MerlegKod == "Msor_a023" || x.MerlegKod == "Msor_r013" || x.MerlegKod == "Msor_v008" || x.MerlegKod == "Msor_k068" || x.MerlegKod == "Msor_v004" || x.MerlegKod == "Msor_r017" || x.MerlegKod == "Msor_r021" || x.MerlegKod == "Msor_r016" || x.MerlegKod == "Msor_e069" || x.MerlegKod == "Msor_k069" || x.MerlegKod == "Msor_s007").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "G. PASSZÍV IDŐBELI ELHATÁROLÁSOK")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Msor_b048" || x.MerlegKod == "Msor_k065" || x.MerlegKod == "Msor_h001").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "I. Értékesítés nettó árbevétele")
            {
                // From here on the labels belong to the Eksor_ sections.
                lista = tetel_l.Where(x => x.MerlegKod == "Eksor_b061" || x.MerlegKod == "Eksor_e128").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "II. Aktivált saját teljesítmények értéke")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Eksor_s004" || x.MerlegKod == "Eksor_s001").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "III. EGYÉB BEVÉTELEK")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Eksor_e005").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "IV. Anyagjellegû ráfordítások")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Eksor_a023" || x.MerlegKod == "Eksor_i006" || x.MerlegKod == "Eksor_e048" || x.MerlegKod == "Eksor_e060" || x.MerlegKod == "Eksor_e059").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "V. Személyi jellegû ráfordítások")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Eksor_b064" || x.MerlegKod == "Eksor_s006" || x.MerlegKod == "Eksor_b063").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "VI. Értékcsökkenési leírás")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Eksor_e075").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "VII. EGYÉB RÁFORDÍTÁSOK")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Eksor_e025").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "VIII. PÉNZÜGYI MŰVELETEK BEVÉTELEI")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Eksor_k038" || x.MerlegKod == "Eksor_r016" || x.MerlegKod == "Eksor_b110" || x.MerlegKod == "Eksor_e014" || x.MerlegKod == "Eksor_p010").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            if (stt.MerlegO == "IX. PÉNZÜGYI MŰVELETEK RÁFORDÍTÁSAI")
            {
                lista = tetel_l.Where(x => x.MerlegKod == "Eksor_r017" || x.MerlegKod == "Eksor_b111" || x.MerlegKod == "Eksor_f042" || x.MerlegKod == "Eksor_r018" || x.MerlegKod == "Eksor_p011").
                    Select(t => new JelentesAlap
                    {
                        az = t.az,
                        fk = t.fk,
                        dt = t.dt,
                        pk = t.pk,
                        bs = t.bs,
                        sz = t.sz,
                        Eer = t.Eer,
                    }).ToList();
            }
            // Clearing ItemsSource first drops the old selection; the SelectionChanged event this
            // may raise sees no items and does nothing.
            fk_cmb.ItemsSource = null;
            // Groups by fk so that each account appears once, e.g. rows for accounts 311, 311 and
            // 384 give two entries.
            fk_cmb.ItemsSource = lista.
                    GroupBy(t => new { t.fk }).
                    Select(g => new JelentesAlap()
                    {
                        fk = g.Key.fk,
                    }).ToList();
            // Both paths name fk, so SelectedValue is the account string itself, which
            // ElemszamSzamitas and the buttons read.
            fk_cmb.DisplayMemberPath = "fk";
            fk_cmb.SelectedValuePath = "fk";
        }

        /// <summary>
        /// Recomputes the figures when an account is chosen; the first such choice also stops the
        /// flashing label.
        /// </summary>
        private void fk_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection changes raised while the window is still loading.
            if (!this.IsLoaded)
                return;
            // Items.Count is 0 right after Kivalasztottsor_MouseLeftButtonUp clears ItemsSource,
            // so that change triggers no computation.
            if (fk_cmb.Items.Count > 0)
            {
                // Unhooking and stopping the timer end the flash for good; nothing restarts it.
                _flashingTimer.Tick -= FlashingTimer_Tick;
                _flashingTimer.Stop();
                ElemszamSzamitas();
            }
            // Marks the routed event handled so that ancestor elements do not react to it as well.
            e.Handled = true;
        }
        /// <summary>
        /// chktartozik and chkkovetel act as a pair in which ticking one unticks the other; both
        /// can still be unticked, which ElemszamSzamitas treats as "K".
        /// </summary>
        private void chktartozik_click(object sender, RoutedEventArgs e)
        {
            chkkovetel.IsChecked = false; ElemszamSzamitas();
        }
        private void chkkovetel_click(object sender, RoutedEventArgs e)
        {
            chktartozik.IsChecked = false; ElemszamSzamitas();
        }

        /// <summary>
        /// chkelozetes and chkvegleges form the same kind of pair; with neither ticked,
        /// ElemszamSzamitas reads the entry without the (előzetes) suffix.
        /// </summary>
        private void chkelozetes_click(object sender, RoutedEventArgs e)
        {
            chkvegleges.IsChecked = false;
            ElemszamSzamitas();
        }
        private void chkvegleges_click(object sender, RoutedEventArgs e)
        {
            chkelozetes.IsChecked = false;
            ElemszamSzamitas();
        }

        /// <summary>
        /// Computes the figures for the chosen account and side. TesztSokasag_txt gets the eer sum
        /// of the unselected rows, Vegrehajtasi_txt gets lenyeg × 1000, Intervall_txt gets lenyeg ×
        /// 1000 / megbizhatosagi, and Elemszam_txt gets the absolute ratio of the sum to the
        /// interval. Example: sum 12,000,000, lenyeg 500 and factor 2.3 give 500,000, 217,391 and
        /// 55.
        /// </summary>
        private void ElemszamSzamitas()
        {
            // Only a ticked chktartozik gives "T"; unticked or null gives "K".
            tk_jel = (chktartozik.IsChecked == true ? "T" : "K");
            try
            {
                // Parameters @p0 and @p1 carry the account and the side. The filter keeps rows
                // with chk 0 or null, the same rows AdatokBetoltese treats as unselected. SUM
                // returns NULL when no row matches, which shows as "0".
                var sokasag = _context.Database.SqlQuery<decimal?>
                            ("SELECT Sum(eer) FROM [Adatx] where fk = @p0 and tk = @p1 and (chk = 0 or chk is null)", fk_cmb.SelectedValue.ToString(), tk_jel).FirstOrDefault();
                // Format "N" adds group separators and two decimals in the current culture; the
                // text is parsed back further down, so both steps must run under the same culture.
                TesztSokasag_txt.Text = sokasag.HasValue ? sokasag.Value.ToString("N") : "0";
            }
            catch
            {
                // Any failure of the query, including a null SelectedValue when no account is
                // chosen, lands here, and the method stops before the other fields change.
                CustomMessageBox.ShowOK("Nem választott főkönyvi számot.", "", "Rendben");
                return;
            }
            // A ticked chkelozetes reads the (előzetes) entry; anything else, including neither
            // box ticked, reads the plain entry.
            if (chkelozetes.IsChecked == true)
            {
                try
                {
                    // A missing entry parses "0", so lenyeg becomes 0 and the interval and sample
                    // size are skipped; a present but unparsable DataResponse throws, and the
                    // catch keeps the earlier lenyeg.
                    lenyeg = Decimal.Parse(_context.File_mentes.Where(x => x.DataQuestion == "Végrehajtási lényegesség értéke (előzetes)").FirstOrDefault() != null ?
                        _context.File_mentes.Where(x => x.DataQuestion == "Végrehajtási lényegesség értéke (előzetes)").FirstOrDefault().DataResponse : "0");
                }
                catch
                {
                    // The message is shown, but the method goes on with the previous lenyeg.
                    CustomMessageBox.ShowOK("Nincs megadva az előzetes végrehajtási lényegesség.", "", "Rendben");
                }
            }
            else
            {
                try
                {
                    lenyeg = Decimal.Parse(_context.File_mentes.Where(x => x.DataQuestion == "Végrehajtási lényegesség értéke").FirstOrDefault() != null ?
                        _context.File_mentes.Where(x => x.DataQuestion == "Végrehajtási lényegesség értéke").FirstOrDefault().DataResponse : "0");
                }
                catch
                {
                    CustomMessageBox.ShowOK("Nincs megadva a végrehajtási lényegesség.", "", "Rendben");
                }
            }

            // Shown as lenyeg × 1000 with group separators and no decimals, e.g. 500 gives
            // 500,000.
            Vegrehajtasi_txt.Text = string.Format("{0:#,0}", lenyeg * 1000);
            // A zero lenyeg skips the division and leaves Intervall_txt and Elemszam_txt with
            // their previous text.
            if (lenyeg != 0)
            {
                // The interval text is rounded to whole units by "#,0" before it is parsed back
                // for the division, so the sample size uses the rounded interval.
                Intervall_txt.Text = string.Format("{0:#,0}", lenyeg * 1000 / megbizhatosagi);
                // Both texts are parsed under the current culture, which accepts their group
                // separators; Math.Abs keeps the count positive for a negative sum, e.g.
                // -12,000,000 / 217,391 gives 55.
                Elemszam_txt.Text = string.Format("{0:#,0}", Math.Abs(decimal.Parse(TesztSokasag_txt.Text) / decimal.Parse(Intervall_txt.Text)));
            }
        }
        /// <summary>
        /// Makes the eight factor checkboxes act as one choice and reads the factor from the
        /// clicked box's name: chk2_3 becomes "2,3" and then 2.3 under a culture that uses a comma
        /// as its decimal separator.
        /// </summary>
        private void chkmegbizhatosag_click(object sender, RoutedEventArgs e)
        {
            // Clicking an already ticked box unticks it, as WPF checkboxes toggle on click, but
            // the factor is still taken from its name.
            foreach (CheckBox item in CheckBoxes)
            {
                if (item.Name != (sender as CheckBox).Name)
                {
                    item.IsChecked = false;
                }
            }

            // Parsing depends on the current culture: with comma decimals, chk1_1 gives 1.1; with
            // point decimals, the comma is read as a group separator and "1,1" parses to 11.
            megbizhatosagi = decimal.Parse((sender as CheckBox).Name.Replace("chk", "").Replace("_", ","));
            ElemszamSzamitas();
        }
        /// <summary>
        /// Resets MainWindow.JelentesKivalasztasrol to false when the window closes; OnClosed sets
        /// it as well.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.JelentesKivalasztasrol = false;
        }

        /// <summary>
        /// Opens a SzlavazTetel window for the account in fk_cmb; each of the three failed checks
        /// shows the same prompt, and every valid click opens a new window.
        /// </summary>
        private void Kivalasztott_click(object sender, RoutedEventArgs e)
        {
            if (fk_cmb.Items.Count > 0)
                if (fk_cmb.SelectedIndex != -1)
                    if (!string.IsNullOrEmpty(fk_cmb.SelectedValue.ToString()))
                    {
                        // The first constructor argument is an empty string, and the second is the
                        // account number as text.
                        var szlavtetel = new SzlavazTetel("", (fk_cmb.SelectedValue.ToString()))
                        {
                            ShowInTaskbar = true,
                            WindowStartupLocation = WindowStartupLocation.CenterScreen
                        };
                        // Sets MainWindow.LordebexTetelOpen before showing the window; Show is
                        // modeless, so this method returns at once.
                        MainWindow.LordebexTetelOpen = true;
                        szlavtetel.Show();
                    }
                    else
                        CustomMessageBox.ShowOK("Kérem, hogy válasszon egy főkönyvi számot alul.", "", "Rendben");
                else
                    CustomMessageBox.ShowOK("Kérem, hogy válasszon egy főkönyvi számot alul.", "", "Rendben");
            else
                CustomMessageBox.ShowOK("Kérem, hogy válasszon egy főkönyvi számot alul.", "", "Rendben");
        }


        private void Minta_click(object sender, RoutedEventArgs e)
        {
            int prp = 1000;
            for(int i = 0; i < 115000000;i++)
            {
                int count = _context.Database.SqlQuery<int>(@"select Count(t1.id) from adat t1 
                join (select id,az,bs,fk,t,k from adat where fk like '91%' ) t2 on t1.id = t2.id-1 
                where t1.fk like '91%' and (case when CAST(((t2.t+t2.k) / " + prp.ToString() +
                    ")AS INT) > CAST(((t1.t+t1.k) / " + prp.ToString() + ")AS INT) then 1 else 0 end = 1)").FirstOrDefault();
                prp += 1000;
                if (count <= 53) break;
            }System.Console.WriteLine();
        }

        /// <summary>
        /// Opens an ElemzesMintavetel window with the account, side, sample size and lenyeg left by
        /// the last ElemszamSzamitas, guarded by MainWindow.ElemzesMintavetel.
        /// </summary>
        private void Minta_click1(object sender, RoutedEventArgs e)
        {
            // While the flag is true, the click does nothing.
            if (MainWindow.ElemzesMintavetel == false)
            {
               // The sample size must have been computed first; it is written with the "#,0" format,
               // so it is parsed back with the group separator of the same (current) culture.
               if(string.IsNullOrEmpty(Elemszam_txt.Text)) { CustomMessageBox.ShowOK("Kérem, hogy állítsa be a feltételeket.", "", "Rendben"); return; }

                
                // Passes this window's _context; OnClosed disposes it, so the sampling window can
                // query through it only while this window stays open.
                var mintavetel = new ElemzesMintavetel(
                     _context,
                     fk_cmb.SelectedValue.ToString(),
                     tk_jel,
                     Int32.Parse(Elemszam_txt.Text, NumberStyles.AllowThousands),
                     lenyeg) { ShowInTaskbar = true,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen };

                if (mintavetel == null) { CustomMessageBox.ShowOK("Kérem, hogy állítsa be a feltételeket.", "", "Rendben"); return; }

                // Set before Show, so a second click finds the flag true and does nothing.
                MainWindow.ElemzesMintavetel = true;
                mintavetel.Show();
            }
        }
        /// <summary>
        /// On close, it resets the MainWindow flag, disposes the window's _context, and then lets
        /// the base class raise Closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            MainWindow.JelentesKivalasztasrol = false;
            // This window owns the context, so no query through it can run after this point.
            _context.Dispose();
            base.OnClosed(e);
        }
    }
}
