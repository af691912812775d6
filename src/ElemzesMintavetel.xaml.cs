/*
 * Draws a sample of ledger items in a borderless window and exports them to an Excel sheet for
 * review. The constructor stores an fk prefix, a column name, a target item count and a
 * multiplier, then wires the title-bar buttons, the theme and a BackgroundWorker. On load, the
 * worker rebuilds a running-sum table in SQL Server and searches for an interval whose crossings
 * give the target count. It then loads the matching Adatx rows into kivalasztott_allomany and the
 * grid, and the export reads that list. A window-procedure hook keeps maximized bounds inside the
 * monitor's work area and enforces MinWidth and MinHeight.
 */
using Microsoft.Win32;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for ElemzesMintavetel.xaml
    /// </summary>
    public partial class ElemzesMintavetel : Window
    {
        /// <summary>
        /// Context owned by the caller; only the export's File_mentes lookups use it, since DoWork
        /// opens its own context.
        /// </summary>
        private Context _context;
        /// <summary>
        /// Constructor inputs: kapott_fk is matched as an fk prefix, kapott_jelleg names the summed
        /// column, kapott_lepesszam is the count the search aims for, and kapott_lenyeg scales the
        /// projected total in the export.
        /// </summary>
        private string kapott_fk = null;
        private int kapott_lepesszam = 0;
        private string kapott_jelleg = null;
        private decimal kapott_lenyeg = 0;

        /// <summary>
        /// Sequential layout makes the two ints marshal in the same order as the native point they
        /// mirror.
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
        /// Declared as a class so it is passed by reference to GetMonitorInfo; cbSize must hold the
        /// marshaled size before that call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(ElemzesMintavetel.MONITORINFO));
            public ElemzesMintavetel.RECT rcMonitor = new ElemzesMintavetel.RECT();
            public ElemzesMintavetel.RECT rcWork = new ElemzesMintavetel.RECT();
            public int dwFlags = 0;
        }
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
            /// <summary>
            /// Never assigned, so it keeps the default value with all four fields zero; ToString
            /// compares against it.
            /// </summary>
            public static readonly ElemzesMintavetel.RECT Empty;

            /// <summary>
            /// Gets the width of the structure.
            /// </summary>
            public int Width
            {
                get { return Math.Abs(right - left); }  // Abs needed for BIDI OS
            }

            /// <summary>
            /// Gets the height of the structure.
            /// </summary>
            public int Height
            {
                // Unlike Width there is no Abs here, so a rectangle whose bottom is above its top
                // gives a negative height.
                get { return bottom - top; }
            }

            /// <summary>
            /// Constructor. Sets the initial values.
            /// </summary>
            /// <param name="left">Value for the 'left' attribute.</param>
            /// <param name="top">Value for the 'top' attribute.</param>
            /// <param name="right">Value for the 'right' attribute.</param>
            /// <param name="bottom">Value for the 'bottom' attribute.</param>
            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            /// <summary>
            /// Constructor. Assigns the values from another <see cref="RECT" />.
            /// </summary>
            /// <param name="rcSrc">The <see cref="RECT" /> instance to assign the value from.</param>
            public RECT(ElemzesMintavetel.RECT rcSrc)
            {
                this.left = rcSrc.left;
                this.top = rcSrc.top;
                this.right = rcSrc.right;
                this.bottom = rcSrc.bottom;
            }

            /// <summary>
            /// Determines if the structure is considered <b>empty</b>.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    // Zero or inverted extent counts as empty, e.g. (10, 0, 10, 5) has zero width
                    // and is empty.
                    return left >= right || top >= bottom;
                }
            }

            /// <summary>
            /// Returns a human-readable representation of the <see cref="RECT" /> value.
            /// </summary>
            /// <returns>A <see cref="System.String" /> that represents the rectangle.</returns>
            public override string ToString()
            {
                // Uses the field-by-field operator below, so any rectangle with all four fields
                // zero prints as empty.
                if (this == ElemzesMintavetel.RECT.Empty)
                {
                    return "RECT {Empty}";
                }
                return "RECT { left : " + this.left + " / top : " + this.top + " / right : " + this.right + " / bottom : " + this.bottom + " }";
            }

            /// <summary>
            /// Determines whether the object specified is equal to the current RECT value.
            /// </summary>
            /// <param name="obj">The object to be compared.</param>
            /// <returns>True if obj is a rectangle equivalent to the RECT value; otherwise false.</returns>
            public override bool Equals(object obj)
            {
                if (!(obj is ElemzesMintavetel.RECT))
                    return false;
                return this == (ElemzesMintavetel.RECT)obj;
            }

            /// <summary>
            /// Returns a hash code for the RECT instance. This method is
            /// recommended for use instead of GetHashCode which is implemented
            /// in ValueType.
            /// </summary>
            /// <returns>The hash code.</returns>
            public override int GetHashCode()
            {
                // Equal rectangles always give equal sums, but different ones can collide:
                // (1,2,3,4) and (4,3,2,1) both give 10.
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }

            public static bool operator ==(ElemzesMintavetel.RECT rect1, ElemzesMintavetel.RECT rect2)
            {
                return rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom;
            }

            public static bool operator !=(ElemzesMintavetel.RECT rect1, ElemzesMintavetel.RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }
        public struct MINMAXINFO
        {
            public ElemzesMintavetel.POINT ptReserved;
            public ElemzesMintavetel.POINT ptMaxSize;
            public ElemzesMintavetel.POINT ptMaxPosition;
            public ElemzesMintavetel.POINT ptMinTrackSize;
            public ElemzesMintavetel.POINT ptMaxTrackSize;
        }
        /// <summary>
        /// Window-position flag bits; only NOMOVE is tested, in WindowProc.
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
        /// Field order mirrors the native window-position structure, which WindowProc reads from
        /// lParam and writes back after clamping.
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
        public ElemzesMintavetel(Context _context, string foksz, string jelleg, int lepesszam, decimal veg_lenyeg)
        {
            this._context = _context;
            kapott_fk = foksz;
            kapott_lepesszam = lepesszam;
            kapott_jelleg = jelleg;
            kapott_lenyeg = veg_lenyeg;

            InitializeComponent();
            // Once loaded, focus moves to the first focusable element so keyboard input works
            // without a click.
            this.Loaded += (sender, e) =>
            {
                this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First));
            };
            // The hook needs a native handle, which exists only from SourceInitialized on.
            SourceInitialized += (s, e) =>
            {
                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                System.Windows.Interop.HwndSource.FromHwnd(handle).AddHook(new System.Windows.Interop.HwndSourceHook(WindowProc));
            };

            MinimizeButton.Click += (s, e) => { WindowState = WindowState.Minimized; };
            MaximizeButton.Click += (s, e) =>
            {
                if (WindowState == WindowState.Normal) WindowState = WindowState.Maximized;
                else WindowState = WindowState.Normal;
            };
            // Handlers run in subscription order, so this one sees the state the previous handler
            // just set and picks the image for it.
            MaximizeButton.Click += (a, b) =>
            {
                MaxImage.Source = WindowState == WindowState.Maximized ? new BitmapImage(new Uri(@"/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri(@"/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                MinimizeButton.Visibility = Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);
            };
            CloseButton.Click += (s, e) => { Close(); };

            // Clearing first leaves exactly one merged theme, the one named by WindowStilus; the
            // border and title then take the Alapszin resource from it.
            ResourceDictionary theme = new ResourceDictionary();
            theme.Source = new Uri(@"/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(theme);
            windowsborder.SetResourceReference(BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(BackgroundProperty, userPrefs.Alapszin);
            // Based on the existing close-button style, so only the mouse-over background from
            // VilagosAlaszin is added.
            Style style = new Style(typeof(Button), CloseButton.Style);
            Trigger trigger = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
            trigger.Setters.Add(new Setter { Property = BackgroundProperty, Value = FindResource(userPrefs.VilagosAlaszin) });
            style.Triggers.Add(trigger);
            CloseButton.Style = style;

            viewModel = new Model.ViewModel();
            viewModel.FontSize = UserPreferences.BetuMeret;
            // Both handlers are attached once here; the completion handler detaches them and
            // disposes the worker, so a run happens once per window.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);

             }
        public Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// Field initializers run before the constructor body, so userPrefs is already set when the
        /// constructor reads the theme names.
        /// </summary>
        private UserPreferences userPrefs = new UserPreferences();
        public override void OnApplyTemplate()
        {
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            System.Windows.Interop.HwndSource.FromHwnd(handle).AddHook(new System.Windows.Interop.HwndSourceHook(WindowProc));
        }
        private const int WM_SYSCOMMAND = 0x112;
        private HwndSource hwndSource;
        /// <summary>
        /// Window procedure for the hook; it changes only the two messages below and always returns
        /// zero.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // This message carries a MINMAXINFO in lParam; marking it handled keeps the
                // default sizing from overriding the values written back.
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                // This message carries a WINDOWPOS in lParam, which is clamped to the window's
                // minimum size.
                case 0x0046:

                    ElemzesMintavetel.WINDOWPOS wp = (ElemzesMintavetel.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(ElemzesMintavetel.WINDOWPOS));
                    // Changes that do not move the window (SWP_NOMOVE set) are passed through
                    // unchanged.
                    if ((wp.flags & (int)ElemzesMintavetel.SWP.NOMOVE) != 0) return IntPtr.Zero;
                    // If the root visual is not a Window, the message passes through unchanged.
                    Window wnd = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                    if (wnd == null) return IntPtr.Zero;

                    bool changedPos = false;

                    // Example: with MinWidth 800, a requested cx of 640 is raised to 800 and
                    // changedPos becomes true.
                    if (wp.cx < this.MinWidth) { wp.cx = (int)this.MinWidth; changedPos = true; }
                    if (wp.cy < this.MinHeight) { wp.cy = (int)this.MinHeight; changedPos = true; }

                    // The structure is written back and marked handled only when a dimension was
                    // raised.
                    if (changedPos == false) return IntPtr.Zero;

                    Marshal.StructureToPtr(wp, lParam, true);
                    handled = true;
                    break;
            }

            return (IntPtr)0;
        }
        /// <summary>
        /// Example: a 1920×1080 monitor with a 40-pixel bar on the left has work area left 40, so
        /// the maximized position x is 40 and the width is 1880.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
          
            ElemzesMintavetel.MINMAXINFO mmi = (ElemzesMintavetel.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(ElemzesMintavetel.MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // The nearest-monitor flag keeps the result non-zero even when the window is off every
            // screen.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {

                ElemzesMintavetel.MONITORINFO monitorInfo = new ElemzesMintavetel.MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);

                ElemzesMintavetel.RECT rcWorkArea = monitorInfo.rcWork;
                ElemzesMintavetel.RECT rcMonitorArea = monitorInfo.rcMonitor;
                // A maximalizált ablak bal felső pozíciója
                mmi.ptMaxPosition.x = (Math.Abs(rcWorkArea.left - rcMonitorArea.left));
                mmi.ptMaxPosition.y = (Math.Abs(rcWorkArea.top - rcMonitorArea.top));

                // Maximalizált ablak szélessége és magassága
                mmi.ptMaxSize.x = (Math.Abs(rcWorkArea.right - rcWorkArea.left));
                mmi.ptMaxSize.y = (Math.Abs(rcWorkArea.bottom - rcWorkArea.top));
            }

            // Written back even when no monitor was found, leaving the incoming values unchanged
            // in that case.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        // https://msdn.microsoft.com/en-us/library/windows/desktop/dn742486.aspx#sizingandpositioning

        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, ElemzesMintavetel.MONITORINFO lpmi);

        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);


        #region Helpers

        /// <summary>
        /// Caches the HwndSource of the sender; ResizeWindow needs this to have run first.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((sender as Visual)) as HwndSource;
        }
        private void ResizeWindow(ResizeDirection direction)
        {
            // The command is 61440 plus the direction value, e.g. Bottom (6) sends 61446;
            // hwndSource must be set or this throws.
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        /// <summary>
        /// The values 1 to 8 are offsets added to the base command in ResizeWindow, so their
        /// numbers matter, not just their names.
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
        #endregion

        private System.Collections.Generic.List<VegyesValaszt> DataGridAdat = new List<VegyesValaszt>();
        /// <summary>
        /// Written on the worker thread by MintaElemszam and read on the UI thread by the grid and
        /// the Excel export.
        /// </summary>
        private List<Adatx> kivalasztott_allomany = new List<Adatx>();
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           
            // The IsBusy check keeps a second Loaded event from starting an overlapping run.
            if (!backgroundWorker.IsBusy)
                backgroundWorker.RunWorkerAsync();
        }
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker thread uses its own context, because _context is shared with the calling
            // window, which stays usable while the sampling runs.
            using (Context workerContext = new Context(Felvitel_Cegek.Connstring))
            {
                MintaElemszam(workerContext);
            }
            
        }
        /// <summary>
        /// The sampling runs in DoWork off the UI thread; once it completes, the grid is faded in
        /// over two seconds.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception from DoWork is only shown; the grid still fades in, with whatever
            // source it had.
            if (e.Error != null)
            {
                CustomMessageBox.ShowOK(e.Error.Message, "", "Rendben");
            }
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 0;
            animation.To = 1;
            animation.Duration = new Duration(TimeSpan.FromSeconds(2));
            tetelekDataGrid.Visibility = Visibility.Visible;
            tetelekDataGrid.BeginAnimation(OpacityProperty, animation);
            // Detaching and disposing means this worker is not meant to run again in this window.
            backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
            backgroundWorker.DoWork -= new DoWorkEventHandler(DoWork);
            backgroundWorker.Dispose();
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears a static flag on MainWindow when this window closes.
            Ixnenex.MainWindow.ElemzesMintavetel = false;
        }

        private void Kivalasztott_click(object sender, RoutedEventArgs e)
        {
            // Opens the item window modeless with the selection checkbox already ticked, and sets
            // the static LordebexTetelOpen flag on MainWindow.
            SzlavazTetel lordebexTetel = new SzlavazTetel("",""); 
            lordebexTetel.chkKivalasztott.IsChecked = true;
            lordebexTetel.ShowInTaskbar = true;
            lordebexTetel.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Ixnenex.MainWindow.LordebexTetelOpen = true;
            lordebexTetel.Show();
        }

        /// <summary>
        /// Runs on the worker thread with the worker's own context; only the grid assignment goes
        /// through the dispatcher.
        /// </summary>
        private void MintaElemszam(Context _context)
        {

            // Takes five characters starting at the '=' of the first "=3" in the connection
            // string; if "=3" is absent, IndexOf gives -1 and the first five characters are taken.
            string adatbazisnev = Felvitel_Cegek.Connstring.Substring(Felvitel_Cegek.Connstring.IndexOf(@"=3")+1, 5);
        

            // Bracket-quoted so the name can be spliced into the SQL text; the running sum reads
            // it from the grouped subquery, which exposes only az, t and k.
            string jelleg_oszlop = OszlopNev(kapott_jelleg);
            // Empties Adat_minta, then stores one row per az for accounts whose fk starts with
            // kapott_fk and whose chosen column is non-zero, with aer the running total of that
            // column in az order.
            var feledat = _context.Database.ExecuteSqlCommand("Truncate table ["+ adatbazisnev + "].[dbo].[Adat_minta] \r\n                INSERT INTO Adat_minta (az,aer,t,k) SELECT az,SUM(" + jelleg_oszlop+ ") OVER (ORDER BY az ASC) AS aer ,t,k \r\n                FROM (select az,SUM(t) t,SUM(k) k from adat where fk like @fk and "+ jelleg_oszlop + " <> 0 group by az) a ", new SqlParameter("@fk", kapott_fk + "%"));

            // kulonbseg is the interval being searched for, and segedkulonbseg is the step size
            // for large jumps, halved each time the count falls short.
            int kulonbseg = 100;
            int minta = 0;
            int segedkulonbseg = 1000000;
            for (int i = 0; i < 20000; i++)
            {
                // Counts rows where the running total crosses a multiple of the interval compared
                // with the row of id one less; the first row counts when its total exceeds the
                // interval.
                minta = _context.Database.SqlQuery<int>("select Count(t1.id) from Adat_minta t1 left join Adat_minta t2 on t1.id = t2.id+1\r\n                where (case when (t2.id is null and t1.aer > " + kulonbseg.ToString().Replace(",", ".") + ") or CAST((t1.aer / " + kulonbseg.ToString().Replace(",", ".") + ")AS INT) > CAST((t2.aer / " + kulonbseg.ToString().Replace(",", ".") + ")AS INT) then 1 else 0 end = 1)").FirstOrDefault();
                // Example with target 50: a count of 500 is more than 3 over, so the interval
                // grows by the step (100 to 1000100); a count of 2 adds 100, and then the halving
                // below applies.
                if (minta != kapott_lepesszam)
                {
                    //mennyire vannam a valós mintánktól
                    if ((minta - kapott_lepesszam) > 3) kulonbseg = kulonbseg + segedkulonbseg; else kulonbseg = kulonbseg + 100;
                }
                // A short count halves both the step and the interval, so the next pass uses a
                // finer interval that yields more crossings.
                if (minta < kapott_lepesszam)
                {
                    segedkulonbseg /= 2;
                    kulonbseg /= 2;
                }
                else if(minta <= kapott_lepesszam)
                {
                    // Reached only when the count equals the target; otherwise the loop ends after
                    // 20000 passes with the last interval.
                    break;
                }
            }

            // Uses the same crossing test with the final interval, plus the filter a = 0, to pick
            // the az values whose Adatx rows become the sample.
            kivalasztott_allomany = _context.Database.SqlQuery<Adatx>("SELECT * FROM [Adatx] where az in( select t1.az from Adat_minta t1 left join Adat_minta t2 on t1.id = t2.id+1\r\n                where (case when (t2.id is null and t1.aer > '" + kulonbseg.ToString().Replace(",",".")+"') or CAST((t1.aer / '"+ kulonbseg.ToString().Replace(",", ".") + "')AS INT) > CAST((t2.aer / '"+ kulonbseg.ToString().Replace(",", ".") + "')AS INT) then 1 else 0 end = 1) and a = 0)").ToList();

            // The grid belongs to the UI thread, so its ItemsSource is set through the dispatcher.
            Dispatcher.Invoke(new Action(() => { tetelekDataGrid.ItemsSource = kivalasztott_allomany; }));
        }
        /// <summary>
        /// Doubles any ']' inside the name and wraps it in brackets, e.g. "a]b" becomes "[a]]b]";
        /// null gives "[]".
        /// </summary>
        private static string OszlopNev(string nev)
        {
            return "[" + (nev ?? string.Empty).Replace("]", "]]") + "]";
        }
        /// <summary>
        /// Builds one sheet: client, year and auditor in rows 1 to 3, headers in row 5, one row per
        /// sampled item from row 6, then three summary rows.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog1.Title = "Excel File mentése";
            if (saveFileDialog1.ShowDialog() == true)
            {
                List<TetelekSor> DataGridAdat2 = new List<TetelekSor>();
                List<TetelekSor> vegeredmeny = new List<TetelekSor>();

                ExcelPackage excelPackage = new ExcelPackage();
                var worksheet1 = excelPackage.Workbook.Worksheets.Add("Tételek");

                worksheet1.PrinterSettings.PaperSize = OfficeOpenXml.ePaperSize.A4;
                worksheet1.PrinterSettings.Orientation = OfficeOpenXml.eOrientation.Landscape;
                worksheet1.PrinterSettings.HorizontalCentered = true;
                worksheet1.PrinterSettings.FitToPage = true;
                worksheet1.PrinterSettings.FitToWidth = 1;
                // Prints one page wide with no fixed page count in height.
                worksheet1.PrinterSettings.FitToHeight = 0;

                worksheet1.DefaultRowHeight = 12.75;

                worksheet1.Row(1).Height = 20;
                worksheet1.Row(1).Style.Font.Bold = true;
                worksheet1.Row(5).Height = 20;
                worksheet1.Row(5).Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                worksheet1.Row(5).Style.Font.Bold = true;

                worksheet1.Cells["A1"].Value = "Ügyfél:";
                worksheet1.Cells["A2"].Value = "Év:";
                worksheet1.Cells["A3"].Value = "Könyvvizsgáló:";

                // C1 and C3 take the saved answer for the matching DataQuestion text, or an empty
                // string when none exists.
                worksheet1.Cells["C1"].Value = _context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault().DataResponse : "";
                worksheet1.Cells["C2"].Value = DateTime.Now.Year;
                worksheet1.Cells["C3"].Value = _context.File_mentes.Where(x => x.DataQuestion == "Könyvvizsgáló neve").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "Könyvvizsgáló neve").FirstOrDefault().DataResponse : ""; 

                worksheet1.Cells[5, 1].Value = "Azonosító";
                worksheet1.Cells[5, 2].Value = "Főkönyvi szám";
                worksheet1.Cells[5, 3].Value = "Dátum";
                worksheet1.Cells[5, 4].Value = "Partner";
                worksheet1.Cells[5, 5].Value = "Bizonylatszám";
                worksheet1.Cells[5, 6].Value = "Megnevezés";
                worksheet1.Cells[5, 7].Value = "Számlavázlat";
                worksheet1.Cells[5, 8].Value = "KönyveltÖsszeg";
                worksheet1.Cells[5, 9].Value = "KönyvvizsgáltÖsszeg";
                worksheet1.Cells[5, 10].Value = "Eltérés";
                worksheet1.Cells[5, 11].Value = "Eltérés %";

                // Sample rows start at row 6, directly below the header row 5.
                int eredmeny_kezdosor = 6;
                foreach (Adatx adat in kivalasztott_allomany)
                {
                    worksheet1.Cells[eredmeny_kezdosor, 1].Value = adat.az;
                    worksheet1.Cells[eredmeny_kezdosor, 2].Value = adat.fk;
                    worksheet1.Cells[eredmeny_kezdosor, 3].Value = adat.dt;
                    worksheet1.Cells[eredmeny_kezdosor, 4].Value = adat.pk;
                    worksheet1.Cells[eredmeny_kezdosor, 5].Value = adat.bs;
                    worksheet1.Cells[eredmeny_kezdosor, 6].Value = adat.tn;
                    worksheet1.Cells[eredmeny_kezdosor, 7].Value = adat.sz;
                    worksheet1.Cells[eredmeny_kezdosor, 8].Value = adat.eer;
                    worksheet1.Cells[eredmeny_kezdosor, 10].Formula = "=IF(ISBLANK(I" + eredmeny_kezdosor + "),\"\",H" + eredmeny_kezdosor + "- I" + eredmeny_kezdosor + ")";
                    worksheet1.Cells[eredmeny_kezdosor, 11].Formula = "=IF(ISBLANK(I" + eredmeny_kezdosor + "),\"\",J" + eredmeny_kezdosor + "/ H" + eredmeny_kezdosor + ")";
                    eredmeny_kezdosor++;
                }
                // For 3 items the data occupy rows 6 to 8 and the counter ends at 9, so row 10
                // sums K6:K8, row 11 divides by 3 and row 12 projects.
                worksheet1.Cells[eredmeny_kezdosor + 1, 8].Value = "Teljes hibaszázalék:";
                worksheet1.Cells[eredmeny_kezdosor + 1, 11].Formula = "=SUM(K6:K"+ (eredmeny_kezdosor-1).ToString() + ")";
                worksheet1.Row(eredmeny_kezdosor + 1).Height = 20;
                worksheet1.Row(eredmeny_kezdosor + 1).Style.Font.Bold = true;

                worksheet1.Cells[eredmeny_kezdosor + 2, 8].Value = "Hibás állítás átlagos százalékos aránya:";
                // Divides the summed percentages by the number of sampled items to get the
                // average.
                worksheet1.Cells[eredmeny_kezdosor + 2, 11].Formula = "=K" + (eredmeny_kezdosor + 1).ToString() + "/"+ kivalasztott_allomany.Count.ToString(); 

                worksheet1.Cells[eredmeny_kezdosor +3, 8].Value = "Kivetített hibás állítás:";
                // Multiplies that average by kapott_lenyeg × 1000, with a decimal comma replaced
                // by a dot so the formula parses, e.g. 1.5 becomes 1500.0.
                worksheet1.Cells[eredmeny_kezdosor + 3, 11].Formula = "=K" + (eredmeny_kezdosor + 2).ToString() + "*"+ (kapott_lenyeg*1000).ToString().Replace(",",".");
                worksheet1.Row(eredmeny_kezdosor+3).Height = 20;
                worksheet1.Row(eredmeny_kezdosor+3).Style.Font.Bold = true;

                // H through J get number format up to the counter row, and K gets percent format
                // through the average row.
                worksheet1.Cells["H2:J"+ eredmeny_kezdosor].Style.Numberformat.Format = "#,##0.00";
                worksheet1.Cells["K2:K"+ (eredmeny_kezdosor +2).ToString()].Style.Numberformat.Format = "#0.00%";
                worksheet1.Row(eredmeny_kezdosor + 3).Style.Numberformat.Format = "#,##0.00";



                worksheet1.Column(1).Width = 11;
                worksheet1.Column(2).Width = 8;
                worksheet1.Column(3).Width = 10;
                worksheet1.Column(4).Width = 19;
                worksheet1.Column(5).Width = 14;
                worksheet1.Column(6).Width = 25;
                worksheet1.Column(7).Width = 20;
                worksheet1.Column(8).Width = 15;
                worksheet1.Column(9).Width = 15;
                worksheet1.Column(10).Width = 10;
                worksheet1.Column(11).Width = 15;

                string str = saveFileDialog1.FileName;
                try
                {
                    // Any existing file is replaced; write errors are shown in a message box
                    // instead of being raised.
                    if (File.Exists(str))
                    {
                        File.Delete(str);
                    }

                    File.Create(str).Close();

                    System.IO.File.WriteAllBytes(str, excelPackage.GetAsByteArray());
                    CustomMessageBox.ShowOK("Kész!", "", "Értem");
                }
                catch (Exception ex) { CustomMessageBox.ShowOK(ex.Message, "", "Rendben"); }
                // Disposed after both a successful write and a failed one, because the catch
                // handles every exception from the write.
                excelPackage.Dispose();
            }
        }
    }
}
