/*
 * Loads rows of the Adatx table into tetelekDataGrid and lets the user search them, tick rows,
 * open related BeolvSzamlak windows, sum selected values and export to an .xlsx file. The
 * constructor stores the two filter strings, merges the user's style dictionary and wires a
 * BackgroundWorker. Its completion handler runs once, after Window_Loaded starts the worker, and
 * calls Alaplekerdezes or KivalasztottEljaras. Both of these replace the shared DataGridAdat list
 * and can set the shared min value. min then decides which numbered f/n/e column groups are hidden
 * in the grid, after a search and in the export. A Win32 message hook sets the maximized size and
 * position from the nearest monitor's work area and raises undersized window sizes to MinWidth and
 * MinHeight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace Ixnenex
{
    public partial class SzlavazTetel : Window
    {
        #region Drag Window Controls
        #region Global Variables
        /// <summary>
        /// Set by InitializeWindowSource and read only by ResizeWindow; until
        /// InitializeWindowSource has run it is null, and ResizeWindow would throw a
        /// NullReferenceException on hwndSource.Handle.
        /// </summary>
        private HwndSource hwndSource;
        /// <summary>
        /// Message id that ResizeWindow sends, with 61440 plus a ResizeDirection value as the
        /// command in wParam.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;

        #region Monitor Variables
        /// <summary>
        /// Win32 POINT (x, y).
        /// </summary>
        public struct POINT
        {
            #region Variables
            /// <summary>
            /// Integer of the x point.
            /// </summary>
            public int x;

            /// <summary>
            /// Integer of the y point.
            /// </summary>
            public int y;
            #endregion
            /// <summary>
            /// Point constructor.
            /// </summary>
            /// <param name="x">Integer of the x point.</param>
            /// <param name="y">Integer of the y point.</param>
            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }
        /// <summary>
        /// Monitor info container.
        /// </summary>
        /// 
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// Size of object.
            /// </summary>
            public Int32 cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            /// <summary>
            /// The current dimensions of the monitor.
            /// </summary>
            public RECT rcMonitor;
            /// <summary>
            /// The current dimensions of the work monitor.
            /// </summary>
            public RECT rcWork;
            /// <summary>
            /// State flags for the monitor.
            /// </summary>
            public Int32 dwFlags;
        }

        /// <summary>
        /// RECT location and size container.
        /// </summary>
        public struct RECT
        {
            #region Static
            /// <summary>
            /// A static readonly RECT of the empty object.
            /// </summary>
            public static readonly RECT Empty;
            #endregion
            /// <summary>
            /// Width of the RECT.
            /// </summary>
            public int Width => Math.Abs(right - left);
            /// <summary>
            /// Height of the RECT.
            /// </summary>
            public int Height => bottom - top;

            /// <summary>
            /// Integer of the left of the RECT.
            /// </summary>
            public int left;
            /// <summary>
            /// Integer of the top of the RECT.
            /// </summary>
            public int top;
            /// <summary>
            /// Integer of the right of the RECT.
            /// </summary>
            public int right;
            /// <summary>
            /// Integer of the bottom of the RECT.
            /// </summary>
            public int bottom;
            /// <summary>
            /// RECT constructor.
            /// </summary>
            /// <param name="left">Integer of the left of the RECT.</param>
            /// <param name="top">Integer of the top of the RECT.</param>
            /// <param name="right">Integer of the right of the RECT.</param>
            /// <param name="bottom">Integer of the bottom of the RECT.</param>
            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }
            /// <summary>
            /// RECT constructor.
            /// </summary>
            /// <param name="rcSrc">Object to construct new RECT from.</param>
            public RECT(RECT rcSrc)
            {
                // Copies the four edges one by one; because RECT is a struct, a plain assignment
                // would produce the same independent copy.
                left = rcSrc.left;
                top = rcSrc.top;
                right = rcSrc.right;
                bottom = rcSrc.bottom;
            }
            /// <summary>
            /// Evaluates if RECT is empty.
            /// </summary>
            public bool IsEmpty => left >= right || top >= bottom;
            /// <summary>
            /// Converts the RECT to a string.
            /// </summary>
            /// <returns>String representation of RECT.</returns>
            public override string ToString()
            {
                // Empty is the default RECT with all four edges zero, so only (0,0,0,0) prints as
                // "RECT {Empty}". Other rectangles for which IsEmpty is true, such as (5,5,5,5) or
                // (10,0,0,10), print their four edges.
                if (this == Empty) { return "RECT {Empty}"; }
                return "RECT { left : " + left.ToString() + " / top : " + top.ToString() + " / right : " + right.ToString() + " / bottom : " + bottom.ToString() + " }";
            }
            /// <summary>
            /// Evaluates if two RECTs are equal.
            /// </summary>
            /// <param name="obj">The object to compare to.</param>
            /// <returns>Returns true if equal.</returns>
            public override bool Equals(object obj)
            {
                // Returns false for null and for any boxed value that is not a RECT. Otherwise it
                // unboxes and compares all four edges through operator ==.
                if (!(obj is RECT)) { return false; }
                return this == (RECT)obj;
            }
            /// <summary>
            /// Gets the hash code of the RECT object.
            /// </summary>
            /// <returns>Hash code of the RECT object.</returns>
            public override int GetHashCode() => left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            /// <summary>
            /// Evaluates if two RECTs are equal.
            /// </summary>
            /// <param name="rect1">First object to compare.</param>
            /// <param name="rect2">Second object to compare.</param>
            /// <returns>Returns true if equal.</returns>
            public static bool operator ==(RECT rect1, RECT rect2) => (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            /// <summary>
            /// Evaluates if two RECTs are not equal.
            /// </summary>
            /// <param name="rect1">First object to compare.</param>
            /// <param name="rect2">Second object to compare.</param>
            /// <returns>Returns true if not equal.</returns>
            public static bool operator !=(RECT rect1, RECT rect2) { return !(rect1 == rect2); }
        }

        /// <summary>
        /// MinMaxInfo container.
        /// </summary>
        public struct MINMAXINFO
        {
            /// <summary>
            /// Point structure. Unknown use.
            /// </summary>
            public POINT ptReserved;
            /// <summary>
            /// Contains the max width and height of the application.
            /// </summary>
            public POINT ptMaxSize;
            /// <summary>
            /// Contains the max X and Y position of the application.
            /// </summary>
            public POINT ptMaxPosition;
            /// <summary>
            /// Contains the min width and height of the application.
            /// </summary>
            public POINT ptMinTrackSize;
            /// <summary>
            /// Contains the max width and height of the application.
            /// </summary>
            public POINT ptMaxTrackSize;
        }
        #region Monitor User32 Calls
        /// <summary>
        /// Gets the monitor info from Win32.
        /// </summary>
        /// <param name="hMonitor">Monitor handle.</param>
        /// <param name="lpmi">Pointer to the MONITORINFO object.</param>
        /// <returns>Returns nonzero on success.</returns>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);
        /// <summary>
        /// Gets the handle of the monitor from Win32.
        /// </summary>
        /// <param name="handle">Thw window handle.</param>
        /// <param name="flags">Flags param.</param>
        /// <returns>Returns monitor handle if found.</returns>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);
        #endregion

        #endregion
        #region Controlbox buttons enum
        /// <summary>
        /// Bit values of WINDOWPOS.flags. Of these, WindowProc tests only NOMOVE.
        /// </summary>
        private enum SWP : uint
        {
            NOSIZE = 0x0001,
            /// <summary>
            /// When this bit is set in a WM_WINDOWPOSCHANGING request, WindowProc returns at once
            /// and leaves the proposed size as it is.
            /// </summary>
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
        /// ResizeWindow adds these numbers to 61440 to build the command, so they must keep their
        /// values. For example, Top = 3 sends 61443 and BottomRight = 8 sends 61448.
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
            BottomRight = 8
        }

        /// <summary>
        /// Read from and written back to the lParam buffer in WindowProc with Marshal. A C# struct
        /// is laid out sequentially by default, so the field order and types here must match the
        /// native structure. cx and cy are the proposed width and height that are checked against
        /// MinWidth and MinHeight.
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
        #endregion
        #region Controlbox buttons

        /// <summary>
        /// Called only from ResizeWindow, which ignores the returned value.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        #endregion

        /// <summary>
        /// Created in the constructor and holds only the font size, taken from the static
        /// UserPreferences.BetuMeret.
        /// </summary>
        public Ixnenex.Model.ViewModel viewModel { get; set; }

        #endregion
        #endregion

        /// <summary>
        /// Read in the constructor for the style dictionary name and for the resource keys of the
        /// border, title bar and close-button hover colours.
        /// </summary>
        private UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Started once from Window_Loaded. Its completion handler removes both handlers and
        /// disposes it, so it does no further work after the first load.
        /// </summary>
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// One context for the whole lifetime of the window. Every query, the change tracking in
        /// OnChecked and the lookups in the export use it, and OnClosed disposes it.
        /// </summary>
        private Context _context = new Context(Felvitel_Cegek.Connstring);
        /// <summary>
        /// Compared with "" and "kivetel" in Alaplekerdezes. A null value satisfies no branch
        /// there, so only the Clear of the list runs.
        /// </summary>
        private string kapott_szlavaz; //Bal oldali szlavaz adatok ha szűkítés az adatsorokra
        private string kapott_fk; //Bal oldali fk adatok ha szűkítés az adatsorokra

        /// <summary>
        /// Holds the full result of the last query. A search binds the grid to a filtered copy and
        /// leaves this list whole, so the export writes every loaded row, not only the rows that
        /// match the search.
        /// </summary>
        private List<Adatx> DataGridAdat = new List<Adatx>();
        /// <summary>
        /// Starts at 0 and keeps its last value between loads; 0 or 1 hides nothing. For example,
        /// min = 3 collapses the grid columns whose two-character header ends in 1 or 2, and makes
        /// the export drop six columns, f1 to e2.
        /// </summary>
        private int min; //Eltárolom a sz-ek között a legkisebb oszlopszámot az Excenben való exportáláshoz

        /// <summary>
        /// Only stores the filters and prepares the window; no data is queried until the Loaded
        /// event starts the background worker.
        /// </summary>
        public SzlavazTetel(string szlavaz, string foksz)
        {
            // The queries read these two fields later, from the worker's completion handler on the
            // UI thread, so they must be set here before any load can run.
            kapott_szlavaz = szlavaz;
            kapott_fk = foksz;

            InitializeComponent();

            // WPF formats bound numbers and dates with en-US unless Language is set, so this makes
            // the grid follow the current system culture.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            //Major forms usually have a width and height of 95% of the available screen area...
            Width = SystemParameters.PrimaryScreenWidth * 0.95;
            // Both sizes are in device-independent units of the primary screen, even when the
            // window opens on another monitor. For example, a 1920 by 1080 screen gives 1824 by
            // 1026.
            Height = SystemParameters.PrimaryScreenHeight * 0.95;

            // After loading, keyboard focus moves to the first focusable element in tab order.
            Loaded += (sender, e) => MoveFocus(new TraversalRequest(FocusNavigationDirection.First));

            // The Win32 handle exists only from SourceInitialized on, so the WindowProc hook is
            // added here rather than in the constructor.
            SourceInitialized += (s, e) =>
            {
                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
            };

            #region Drag window controls
            #region Title bar buttons events        
            //Minimize button click event
            MinimizeButton.Click += (s, e) => WindowState = WindowState.Minimized;

            //Maximize/Restore button click event
            MaximizeButton.Click += (s, e) =>
            {
                // Any state other than Normal, Minimized included, switches back to Normal.
                if (WindowState == WindowState.Normal) { WindowState = WindowState.Maximized; } else { WindowState = WindowState.Normal; }
            };
            // Routed event handlers on one element run in the order they were added, so
            // WindowState already holds the new state here. NagyMeret.png is shown when maximized
            // and NagyMeret1.png otherwise.
            MaximizeButton.Click += (a, v) =>
            {
                MaxImage.Source = WindowState == WindowState.Maximized ? new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                // After every toggle this keeps the minimize button visible and resets the margin
                // of the wingombok panel to zero.
                MinimizeButton.Visibility = Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);
            };

            //Close button click event
            CloseButton.Click += (s, e) => Close();

            #endregion
            #endregion

            #region Drag Window Controls - Csak Maximalizálás állítás volt itt eddig
            // The dictionary name comes from userPrefs.WindowStilus; for example, a value "Blue"
            // loads /Ixnenex;component/Styles/Blue.xaml. Clearing the merged dictionaries first
            // leaves this file as the only one merged at window level, so the colour keys used
            // below must exist in it or higher up.
            ResourceDictionary myResourceDictionary = new ResourceDictionary();
            myResourceDictionary.Source = new Uri("/Ixnenex;component/Styles/" + (userPrefs.WindowStilus) + ".xaml", UriKind.RelativeOrAbsolute);
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(myResourceDictionary);

            // SetResourceReference binds dynamically, so the border and title bar repaint if the
            // resource under the key named by userPrefs.Alapszin changes later.
            windowsborder.SetResourceReference(BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(BackgroundProperty, userPrefs.Alapszin);

            //A ablak bezárása gomb színet ír felül
            Style myStyle = new Style(typeof(Button), CloseButton.Style);
            // The new style is based on the close button's current style and only adds a hover
            // background. FindResource resolves the key once, here, and throws
            // ResourceReferenceKeyNotFoundException if the key named by userPrefs.VilagosAlaszin
            // is not found.
            Trigger myTrigger = new Trigger { Property = IsMouseOverProperty, Value = true };
            myTrigger.Setters.Add(new Setter { Property = BackgroundProperty, Value = this.FindResource(userPrefs.VilagosAlaszin) });
            myStyle.Triggers.Add(myTrigger);
            CloseButton.Style = myStyle;
            #endregion

            // A tetelekDataGrid.Font funkcióban meghivom ezt a user object-ből, de nem jó. Fa.Aweomse stílus azt nem fogadja el font-nek
            viewModel = new Ixnenex.Model.ViewModel
            {
                FontSize = UserPreferences.BetuMeret
            };

            //Create background worker.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
            // Because the worker is started from the UI thread, RunWorkerCompleted is raised on
            // that thread, and the completion handler can set grid and label properties directly.
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
        }
        /// <summary>
        /// The IsBusy check prevents the InvalidOperationException that RunWorkerAsync throws when
        /// the worker is already running.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!backgroundWorker.IsBusy)
            {
                //Launch the background process
                backgroundWorker.RunWorkerAsync();
            }
        }


        private void DoWork(object sender, DoWorkEventArgs e)
        {
        }
        //Akk vagy leválogatva a kijelött elemeket vagy a teljeset jeleni meg
        void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only an explicit false goes straight to Alaplekerdezes. A null, indeterminate state
            // goes to KivalasztottEljaras, which fails its own == true test, clears the search box
            // and then calls Alaplekerdezes.
            if (chkKivalasztott.IsChecked == false)
            {
                Alaplekerdezes();
            }
            else
            {
                KivalasztottEljaras();
            }

            // Remove event handler.
            this.backgroundWorker.RunWorkerCompleted -= this.BackgroundWorker_RunWorkerCompleted;
            // With both handlers removed and the worker disposed, later reloads happen only
            // through the checkbox click or the search box, never through the worker.
            this.backgroundWorker.DoWork -= this.DoWork;
            this.backgroundWorker.Dispose();
        }

        /// <summary>
        /// The four tests are separate ifs, but their conditions do not overlap, so at most one
        /// query runs. The scheme "kivetel" combined with a non-empty fk, or a null scheme, matches
        /// none of them. In that case ItemsSource is not reassigned.
        /// </summary>
        private void Alaplekerdezes() //Akk indul amikor megnyomjuk a gombot és akkor kell, ha nincs rá filterezve "Kijelölt" checkbox
        {
            // Paired with MainWindow.Cursors_Null at the end of the method. An exception thrown by
            // a query leaves the method before that call.
            MainWindow.Cursors_Wait();

            // Empties the list object the grid may still be bound to. The branch below then
            // assigns a new list to the field.
            DataGridAdat.Clear();

            // The two constructor arguments select one of four queries. Both empty means all rows
            // with fl = 0. "kivetel" as the scheme means only rows whose pd is 0 or null. Any
            // other scheme keeps rows whose sz equals it. An empty scheme with an fk keeps the
            // rows of that fk.
            if (kapott_szlavaz == "" && kapott_fk == "") //Akkor jön, amikor üres paraméterekkel hívjuk (MainWindow, ElemzesMintavetel)
            {
                // The CASE turns chk = '1' into the text 'true' and any other value, null
                // included, into 'false'. The inner join with sz drops rows whose fk has no
                // sz.celfk match, and repeats a row once for each sz row that matches its fk.
                DataGridAdat = _context.Database.SqlQuery<Adatx>(@"SELECT az,fk,a,fl,CASE WHEN chk= '1'THEN 'true' ELSE 'false' END chk,meg,rel,ev,pd,aid,dt,kcs,pk,bs,ikt,bn,tn,fkn,fk1,fkn1,dn,tk, 
                er, eer, aer, der, sz, mina, maxa, f1, n1, e1, f2, n2, e2, f3, n3, e3, f4, n4, e4, f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, 
                e9, f10, n10, e10, f11, n11, e11, f12, n12, e12, f13, n13, e13, f14, n14, e14, f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18, f19, n19, e19 
                FROM Adatx a join sz b on a.fk = b.celfk where fl = 0 ").ToList();
                // dt is compared as text, so the order is chronological only when the stored dates
                // have a sortable form such as yyyy-MM-dd.
                DataGridAdat = DataGridAdat.OrderBy(x => x.fk).ThenBy(x => x.dt).ToList();
                tetelekDataGrid.ItemsSource = DataGridAdat;
            }

            if (kapott_szlavaz == "kivetel" && kapott_fk == "") //Akkor jön, amikor szlavaz = "kivetel"
            {
                //Itt csak azok kellenek ahol a kontírozási napló176 hátuljára a levélogatásnál bepipáltuk a pirost
                DataGridAdat = _context.Database.SqlQuery<Adatx>(@"SELECT az,fk,a,fl,CASE WHEN chk= '1'THEN 'true' ELSE 'false' END chk,meg,rel,ev,pd,aid,dt,kcs,pk,bs,ikt,bn,tn,fkn,fk1,fkn1,dn,tk, 
                er, eer, aer, der, sz, mina, maxa, f1, n1, e1, f2, n2, e2, f3, n3, e3, f4, n4, e4, f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, 
                e9, f10, n10, e10, f11, n11, e11, f12, n12, e12, f13, n13, e13, f14, n14, e14, f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18, f19, n19, e19 
                FROM Adatx a join sz b on a.fk = b.celfk where fl = 0 and (pd = 0 or pd is null)").ToList();
                DataGridAdat = DataGridAdat.OrderBy(x => x.fk).ThenBy(x => x.dt).ToList();
                tetelekDataGrid.ItemsSource = DataGridAdat;
                // Only this branch changes the title; the others keep the title set in XAML.
                Title = "A leválogatás után fennmaradó tételek";
            }

            if (!string.IsNullOrEmpty(kapott_szlavaz) && kapott_szlavaz != "kivetel") //Akk jön, amikor a bal oldali szlavazra klikkelünk
            {
                DataGridAdat = _context.Database.SqlQuery<Adatx>(@"SELECT az,fk,a,fl,CASE WHEN chk= '1'THEN 'true' ELSE 'false' END chk,meg,rel,ev,pd,aid,dt,kcs,pk,bs,ikt,bn,tn,fkn,fk1,fkn1,dn,tk, 
                er, eer, aer, der, sz, mina, maxa, f1, n1, e1, f2, n2, e2, f3, n3, e3, f4, n4, e4, f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, 
                e9, f10, n10, e10, f11, n11, e11, f12, n12, e12, f13, n13, e13, f14, n14, e14, f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18, f19, n19, e19 
                FROM Adatx a join sz b on a.fk = b.celfk where fl = 0").ToList();
                // The scheme filter runs in memory after all fl = 0 rows are fetched, using
                // SzlavazEgyezik for exact, case-sensitive equality on sz.
                DataGridAdat = DataGridAdat.Where(SzlavazEgyezik).OrderBy(x => x.fk).ThenBy(x => x.dt).ToList();
                tetelekDataGrid.ItemsSource = DataGridAdat;
            }
            // This branch does not join sz, so it shows the rows of the given fk even when no sz
            // row targets that fk. The fk is passed as the @p0 parameter rather than built into
            // the SQL text.
            if (kapott_szlavaz == "" && !string.IsNullOrEmpty(kapott_fk)) //Akk jön, amikor az Adatx adatsorra klikkelünk
            {
                DataGridAdat = _context.Database.SqlQuery<Adatx>(@"SELECT az,fk,a,fl,CASE WHEN chk= '1'THEN 'true' ELSE 'false' END chk,meg,rel,ev,pd,aid,dt,kcs,pk,bs,ikt,bn,tn,fkn,fk1,fkn1,dn,tk, 
                er, eer, aer, der, sz, mina, maxa, f1, n1, e1, f2, n2, e2, f3, n3, e3, f4, n4, e4, f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, 
                e9, f10, n10, e10, f11, n11, e11, f12, n12, e12, f13, n13, e13, f14, n14, e14, f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18, f19, n19, e19 
                FROM Adatx a where fl = 0 and a.fk = @p0", kapott_fk).ToList();

                // All rows here share one fk, so sorting by dt alone is enough.
                DataGridAdat = DataGridAdat.OrderBy(x => x.dt).ToList();
                tetelekDataGrid.ItemsSource = DataGridAdat;
            }

            // When no rows were loaded, the item count label and min keep the values from the
            // previous load.
            if (DataGridAdat.Count() > 0)
            {
                //Az SZ-ek között eltárolom a legkisebb Oszlopszámot
                var result = (from a in _context.Ad3
                              join b in _context.Sz on a.fk equals b.celfk
                              select new
                              {
                                  a.mina,
                                  a.xszektor,
                                  a.tablak
                              })
                          .ToList();

                // min is the smallest mina across all Ad3 rows joined to Sz, not only across the
                // rows displayed. On an empty result min keeps its previous value, and .Value
                // throws when every mina is null.
                if (result.Count > 0)
                {
                    min = result.Min(r => r.mina).Value;
                }

                // The count is formatted with the current culture. For example, 12345 items show
                // as "12,345 Tétel" under en-US and with a space separator under hu-HU.
                lblTetelszam.Content = tetelekDataGrid.Items.Count.ToString("N0") + " Tétel";
            }
            // Only headers of exactly two characters are tested, so "f1" has "1" as its second
            // character, while "f10" to "e19" are never hidden. Columns are only ever collapsed
            // here, never made visible again. For example, after min = 4 hides groups 1 to 3, a
            // later load with min = 2 still leaves groups 2 and 3 hidden.
            foreach (var item in tetelekDataGrid.Columns)//Ha lesz olyan eset, hogy 0,1,2 vagy 3 oszlopos lesz a lehetséges karakterek
            {
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "1" && min > 1) { item.Visibility = Visibility.Collapsed; }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "2" && min > 2) { item.Visibility = Visibility.Collapsed; }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "3" && min > 3) { item.Visibility = Visibility.Collapsed; }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "4" && min > 4) { item.Visibility = Visibility.Collapsed; }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "5" && min > 5) { item.Visibility = Visibility.Collapsed; }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "6" && min > 6) { item.Visibility = Visibility.Collapsed; }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "7" && min > 7) { item.Visibility = Visibility.Collapsed; }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "8" && min > 8) { item.Visibility = Visibility.Collapsed; }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "9" && min > 9) { item.Visibility = Visibility.Collapsed; }
            }

            MainWindow.Cursors_Null();
        }

        /// <summary>
        /// Resets the search text first, so the grid never shows a newly loaded source together
        /// with an old search term.
        /// </summary>
        private void KivalasztottEljaras() //Akkor jön, amikor a "Kijelölt" checkboxra kattintunk (vagy betöltéskor, ha be van jelölve); bejelölve a kijelölt tételeket mutatja, különben Alaplekerdezes()
        {
            MainWindow.Cursors_Wait();
            kereses_txt.Text = string.Empty;
            if (chkKivalasztott.IsChecked == true)
            {
                DataGridAdat.Clear();
                // Loads rows with a = 0 and chk = 1 from dbo.Adatx. It ignores the constructor
                // filters, fl and the sz join, and has no ORDER BY, so the rows come in whatever
                // order the database returns them.
                DataGridAdat = _context.Database.SqlQuery<Adatx>(@"SELECT az,fk,a,fl,CASE WHEN chk= '1'THEN 'true' ELSE 'false' END chk,meg,rel,ev,pd,aid,dt,kcs,pk,bs,ikt,bn,tn,fkn,fk1,fkn1,dn,tk, 
                    er, eer, aer, der, sz, mina, maxa, f1, n1, e1, f2, n2, e2, f3, n3, e3, f4, n4, e4, f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, 
                    e9, f10, n10, e10, f11, n11, e11, f12, n12, e12, f13, n13, e13, f14, n14, e14, f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18, f19, n19, e19 
                    FROM dbo.Adatx where a = 0 and chk = 1").ToList();
                tetelekDataGrid.ItemsSource = DataGridAdat;

                //Az SZ-ek között eltárolom a legkisebb Oszlopszámot
                var result = (from a in _context.Ad3
                              join b in _context.Sz on a.fk equals b.celfk
                              select new
                              {
                                  a.mina,
                                  a.xszektor,
                                  a.tablak
                              })
                      .ToList();
                // The early return depends on the Ad3 and Sz join being empty, not on how many
                // rows were just loaded. It leaves before the column and label updates, and resets
                // the cursor through KurzorNull on the main window instead of Cursors_Null.
                if (result.Count == 0)
                {
                    ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorNull();
                    CustomMessageBox.ShowOK("Még nincs kiválasztva egyetlen tétel sem.", "", "Rendben");
                    return;
                }
                // Unlike in Alaplekerdezes, min is overwritten on every checked load here. The
                // .Value read throws InvalidOperationException if no joined Ad3 row has a mina.
                min = result.Min(r => r.mina).Value;

                // Same collapse rule as in Alaplekerdezes, applied to the rows just loaded with
                // the new min.
                foreach (var item in tetelekDataGrid.Columns)//Ha lesz olyan eset, hogy 0,1,2 vagy 3 oszlopos lesz a lehetséges karakterek
                {
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "1" && min > 1) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "2" && min > 2) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "3" && min > 3) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "4" && min > 4) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "5" && min > 5) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "6" && min > 6) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "7" && min > 7) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "8" && min > 8) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "9" && min > 9) { item.Visibility = Visibility.Collapsed; }
                }
                lblTetelszam.Content = tetelekDataGrid.Items.Count.ToString("N0") + " Tétel";
            }
            else
            {
                // Alaplekerdezes sets and resets the wait cursor itself; the Cursors_Null below
                // then runs a second time.
                Alaplekerdezes();
            }

            MainWindow.Cursors_Null();
        }
        /// <summary>
        /// Each click reloads from the database, both when checking and when unchecking, so ticks
        /// saved by OnChecked show up in the checked view at once.
        /// </summary>
        private void KivalasztottChk_Click(object sender, RoutedEventArgs e)
        {
            KivalasztottEljaras();
        }
        /// <summary>
        /// Process.Start hands the help address to the shell's default handler.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.sugo-oldal.example");
        }
        private void DisplayPopup(object sender, RoutedEventArgs e)
        {
            // The popup stays open until Popup_bezar sets IsOpen to false.
            helpPopup.IsOpen = true;
        }

        private void Popup_bezar(object sender, RoutedEventArgs e)
        {
            helpPopup.IsOpen = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        #region Drag window controls - Ez nem változott
        /// <summary>
        /// Adds the same WindowProc hook through the handle that exists when the template is
        /// applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }
        /// <summary>
        /// Handles two messages and leaves every other message to WPF with handled left false.
        /// Returning zero with handled false lets the default processing continue.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // Replaces the default maximize position and size with values taken from the
                // nearest monitor's work area, then marks the message handled so WPF does not
                // reprocess it.
                case 0x0024: /* WM_GETMINMAXINFO */
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                // Copies the proposed WINDOWPOS from native memory. Requests that carry NOMOVE
                // pass through below without the minimum-size check.
                case /* WM_WINDOWPOSCHANGING */0x0046:
                    WINDOWPOS position = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    if ((position.flags & (int)SWP.NOMOVE) != 0)
                    {
                        return IntPtr.Zero;
                    }

                    // If the handle has no HwndSource, or its root visual is not a Window, the
                    // message is left to default handling.
                    var source = HwndSource.FromHwnd(hwnd);
                    if (source == null)
                    {
                        return IntPtr.Zero;
                    }

                    var window = source.RootVisual as Window;
                    if (window == null)
                    {
                        // Should never be null, but just in case...
                        return IntPtr.Zero;
                    }

                    bool adjusted = false;

                    // cx and cy are device pixels, while MinWidth and MinHeight are WPF units; the
                    // two scales agree at 96 DPI. For example, cx = 300 with MinWidth = 500 is
                    // raised to 500, while the default MinWidth of 0 never raises anything.
                    if (position.cx < MinWidth)
                    {
                        position.cx = (int)MinWidth;
                        adjusted = true;
                    }

                    if (position.cy < MinHeight)
                    {
                        position.cy = (int)MinHeight;
                        adjusted = true;
                    }

                    // When neither size was raised, nothing is written back and the system uses
                    // its own proposal.
                    if (!adjusted)
                    {
                        return IntPtr.Zero;
                    }

                    // Writes the raised size into the buffer Windows passed in, so the window
                    // manager applies the clamped width and height. Marking the message handled
                    // keeps WPF from overriding it.
                    Marshal.StructureToPtr(position, lParam, fDeleteOld: true);
                    handled = true;
                    break;
            }

            return (IntPtr)0;
        }

        /// <summary>
        /// Example: a monitor at (0,0,1920,1080) with a 40-pixel bar along the bottom has the work
        /// area (0,0,1920,1040), so the window maximizes at (0,0) with size 1920 by 1040. With a
        /// 60-pixel bar on the left instead, the work area begins at 60, giving ptMaxPosition.x =
        /// 60 and ptMaxSize.x = 1860.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            // With this flag, a window that lies off every monitor still gets the nearest monitor,
            // so a zero handle here is not expected in normal use.
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            if (monitor != IntPtr.Zero)
            {
                // MONITORINFO is a class, so it goes to the native call by reference. Its field
                // initializer has already set cbSize, which GetMonitorInfo requires before it
                // fills the rectangles.
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }
            // Writes the structure back even when no monitor was found; the values are then the
            // ones Windows supplied.
            Marshal.StructureToPtr(mmi, lParam, true);
        }
        /// <summary>
        /// Caches the HwndSource of the sender for ResizeWindow. The sender must be a Visual,
        /// otherwise the cast throws an InvalidCastException.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e) => hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        private void ResizeWindow(ResizeDirection direction)
        {
            // The command is 61440 plus the direction value; for example, ResizeDirection.Left
            // sends 61441 to the handle cached in hwndSource.
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }
        #endregion

        private void Kilepes_click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reacts only to Enter. An empty term puts back a copy of the full list, but leaves the
        /// count label and the column visibility as they were.
        /// </summary>
        private void szures_txt(object sender, KeyEventArgs e)
        {

            // Key events whose original source is not a UIElement are ignored, and so is every key
            // other than Return.
            var originalSource = e.OriginalSource as UIElement;
            if (e.Key == Key.Return && originalSource != null)
            {
                // Both the term and the fields are lowercased with the current culture, so the
                // match ignores letter case. For example, "abc" matches a pk of "Xabc Def".
                string keresett = kereses_txt.Text.Trim().ToLower();
                if (string.IsNullOrEmpty(keresett))
                {
                    tetelekDataGrid.ItemsSource = DataGridAdat.ToList();
                    return;
                }

                // A row is kept when the term occurs anywhere in any of pk, bs, dt, az, tn or sz.
                // A null field counts as no match instead of throwing.
                var bal = DataGridAdat.Where(s =>
                        (s.pk?.ToLower().Contains(keresett) ?? false)
                    ||
                        (s.bs?.ToLower().Contains(keresett) ?? false)
                    ||
                        (s.dt?.ToLower().Contains(keresett) ?? false)
                    ||
                        (s.az?.ToLower().Contains(keresett) ?? false)
                    ||
                        (s.tn?.ToLower().Contains(keresett) ?? false)
                    ||
                        (s.sz?.ToLower().Contains(keresett) ?? false)).ToList();

                // Only the grid's source changes; DataGridAdat stays whole, so the next search and
                // the export still work on every loaded row.
                tetelekDataGrid.ItemsSource = bal;
                lblTetelszam.Content = tetelekDataGrid.Items.Count.ToString("N0") + "  Tétel";

                // Applies the stored min again to the columns after the grid's source changed.
                foreach (var item in tetelekDataGrid.Columns)//Ha lesz olyan eset, hogy 0,1,2 vagy 3 oszlopos lesz a lehetséges karakterek
                {
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "1" && min > 1) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "2" && min > 2) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "3" && min > 3) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "4" && min > 4) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "5" && min > 5) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "6" && min > 6) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "7" && min > 7) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "8" && min > 8) { item.Visibility = Visibility.Collapsed; }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "9" && min > 9) { item.Visibility = Visibility.Collapsed; }
                }
                // Marking Enter handled stops it from travelling further to the window.
                e.Handled = true;
            }
        }
        /// <summary>
        /// The row comes from CurrentItem, the item with the current cell, not from the selection.
        /// IndexOf returns -1 when CurrentItem is null, and that leads to the prompt to pick a row.
        /// </summary>
        private void Szamlakep_Click(object sender, RoutedEventArgs e)
        {
            int selectedId = tetelekDataGrid.Items.IndexOf(tetelekDataGrid.CurrentItem);
            Adatx sorAdat = selectedId > -1 ? tetelekDataGrid.Items[selectedId] as Adatx : null;
            if (sorAdat == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }
            if (!string.IsNullOrEmpty(sorAdat.bs))
            {
                // Compares the row's bs with Szlasorszam after trimming both, and opens the first
                // match in database order.
                var bl = _context.BeolvSzamlak.Where(x => x.Szlasorszam.Trim() == sorAdat.bs.Trim()).FirstOrDefault();
                if (bl != null)
                {
                    // Opens a non-modal Beolvasas_Szamlak window for the found id, with false as
                    // its second argument, centred and shown in the taskbar.
                    Beolvasas_Szamlak bl1 = new Beolvasas_Szamlak(bl.BeolvSzamlakId, false)
                    {
                        ShowInTaskbar = true,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                    bl1.Show();

                }
                // The fallback used when bs matches no Szlasorszam: it searches by the first word
                // of pk together with an amount.
                if (bl == null)//Akkor visszqatérünk a partner nevre részére
                {
                    // Only the text before the first space is used; for example, "Alfa Beta" gives
                    // the LIKE pattern "Alfa%". A null pk throws a NullReferenceException here.
                    string[] szk = sorAdat.pk.Split(' ');
                    // Looks for a BeolvSzamlak row whose EladoNev starts with that word and whose
                    // Vegosszeghuf equals the largest aer among the Adatx rows with this az.
                    // FirstOrDefault returns 0 when nothing matches.
                    var bl2 = _context.Database.SqlQuery<int>(@"SELECT BeolvSzamlakId FROM [BeolvSzamlak] where EladoNev Like @p0 and Vegosszeghuf = (select Max(aer) from [Adatx] where az = @p1)", szk[0] + "%", sorAdat.az).FirstOrDefault();
                    // Zero is read as "not found", so an id of 0 would also give the message.
                    if (bl2 == 0)
                    {
                        CustomMessageBox.ShowOK("Nem tudom kikeresni a bizonylatot.", "", "Rendben");
                        return;
                    }
                    Beolvasas_Szamlak bl1 = new Beolvasas_Szamlak(bl2, false)
                    {
                        ShowInTaskbar = true,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                    bl1.Show();

                }
            }
            else
            {
                // A row with a null or empty bs cannot be looked up by either path.
                CustomMessageBox.ShowOK("Nincs bizonylatszám amit megkereshetnék.", "", "Rendben");
                return;
            }
        }
        /// <summary>
        /// Unlike Szamlakep_Click, this reads the selected row rather than the current cell. It
        /// opens the list window for the first word of pk, and a null pk throws a
        /// NullReferenceException.
        /// </summary>
        private void PartnerSzamlai_Click(object sender, RoutedEventArgs e)
        {
            Adatx sorAdat = tetelekDataGrid.SelectedIndex > -1 ? tetelekDataGrid.Items[tetelekDataGrid.SelectedIndex] as Adatx : null;
            if (sorAdat == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }

            Beolvasas_Szamlak_Lek bl1 = new Beolvasas_Szamlak_Lek(sorAdat.pk.Split(' ')[0])
            {
                ShowInTaskbar = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            bl1.Show();
        }
        /// <summary>
        /// Saves the tick of the selected row, whose chk the checkbox has already changed, to every
        /// Adatx row with the same az. The comparison is case-sensitive: "True" writes "1", and any
        /// other value, including "true" or null, writes "0".
        /// </summary>
        private void OnChecked(object sender, RoutedEventArgs e)
        {
            // Nothing is saved when the grid is empty or no row is selected; the tick then stays
            // only in memory.
            if (tetelekDataGrid.Items.Count > 0)
            {
                if (tetelekDataGrid.SelectedIndex > -1)
                {
                    Adatx sorAdat = tetelekDataGrid.Items[tetelekDataGrid.SelectedIndex] as Adatx;

                    // These rows are loaded through _context, so it tracks them and SaveChanges
                    // below persists the chk changes made to them.
                    List<Adatx> adat = _context.Adatx.Where(x => x.az == sorAdat.az).ToList();
                    // Only the first KapcsTablaMi row for this az is used. When one exists,
                    // KivetelJel on its BeolvSzamlak rows follows the same tick.
                    Ixnenex.Model.KapcsTablaMi kontir_kikereses = _context.KapcsTablaMi.Where(x => x.az == sorAdat.az).FirstOrDefault();
                    if (kontir_kikereses != null)
                    {
                        List<Ixnenex.Model.BeolvSzamlak> szla = _context.BeolvSzamlak.Where(x => x.BeolvSzamlakId == kontir_kikereses.BeolvSzamlakId).ToList();
                        foreach (Adatx a in adat)
                        {
                            if (sorAdat.chk == "True")
                            {
                                a.chk = "1";
                                foreach (var r in szla)
                                {
                                    r.KivetelJel = true;
                                }
                            }

                            else
                            {
                                a.chk = "0";
                                foreach (var r in szla)
                                {
                                    r.KivetelJel = false;
                                }
                            }

                        }
                    }
                    else
                    {
                        foreach (Adatx a in adat)
                        {
                            if (sorAdat.chk == "True")
                            { a.chk = "1"; }

                            else { a.chk = "0"; }
                        }
                    }
                    // A single SaveChanges call sends the chk and KivetelJel changes together.
                    _context.SaveChanges();
                }
            }
        }
        /// <summary>
        /// Builds the workbook in memory. Row 1 holds a heading cell, row 2 the column titles and
        /// row 3 onward one row per item in DataGridAdat. It then removes hidden f/n/e groups, sets
        /// formats and widths, and overwrites the chosen file.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog.Title = "Excel File mentése";

            if (saveFileDialog.ShowDialog() == true)
            {
                OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage();
                string munkalap = "Tételek";
                // The sheet name shows whether the data came from the checked-only view.
                if (chkKivalasztott.IsChecked == true)
                {
                    munkalap = "KiválasztottTételek";
                }
                var worksheet = package.Workbook.Worksheets.Add(munkalap);
                // Row 1 and row 2 are taller and bold, and the column titles in row 2 are centred.
                worksheet.DefaultRowHeight = 12.75;
                worksheet.Row(1).Height = 20;
                worksheet.Row(1).Style.Font.Bold = true;
                worksheet.Row(2).Height = 20;
                worksheet.Row(2).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center; // Vizszintesen középre
                worksheet.Row(2).Style.Font.Bold = true;

                // Writes the label followed by the DataResponse of the first File_mentes row with
                // this exact DataQuestion. When no such row exists, only the label with an empty
                // value is written.
                worksheet.Cells[1, 1].Value = "Ügyfél neve: " + (_context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault().DataResponse : "");
                worksheet.Cells[2, 1].Value = "Azonosító";
                worksheet.Cells[2, 2].Value = "Kiválasztva";
                worksheet.Cells[2, 3].Value = "Dátum";
                worksheet.Cells[2, 4].Value = "T.Dátum";
                worksheet.Cells[2, 5].Value = "Pü.Kapcs";
                worksheet.Cells[2, 6].Value = "Partner";
                worksheet.Cells[2, 7].Value = "BizonylatSzám";
                worksheet.Cells[2, 8].Value = "Iktató";
                worksheet.Cells[2, 9].Value = "Megnevezés";
                worksheet.Cells[2, 10].Value = "D.Nem";
                worksheet.Cells[2, 11].Value = "Érték";
                worksheet.Cells[2, 12].Value = "Érték(ABS)";
                worksheet.Cells[2, 13].Value = "CélFk";
                worksheet.Cells[2, 14].Value = "Számlavázlat";
                worksheet.Cells[2, 15].Value = "f1";
                worksheet.Cells[2, 16].Value = "n1";
                worksheet.Cells[2, 17].Value = "e1";
                worksheet.Cells[2, 18].Value = "f2";
                worksheet.Cells[2, 19].Value = "n2";
                worksheet.Cells[2, 20].Value = "e2";
                worksheet.Cells[2, 21].Value = "f3";
                worksheet.Cells[2, 22].Value = "n3";
                worksheet.Cells[2, 23].Value = "e3";
                worksheet.Cells[2, 24].Value = "f4";
                worksheet.Cells[2, 25].Value = "n4";
                worksheet.Cells[2, 26].Value = "e4";
                worksheet.Cells[2, 27].Value = "f5";
                worksheet.Cells[2, 28].Value = "n5";
                worksheet.Cells[2, 29].Value = "e5";
                worksheet.Cells[2, 30].Value = "f6";
                worksheet.Cells[2, 31].Value = "n6";
                worksheet.Cells[2, 32].Value = "e6";
                worksheet.Cells[2, 33].Value = "f7";
                worksheet.Cells[2, 34].Value = "n7";
                worksheet.Cells[2, 35].Value = "e7";
                worksheet.Cells[2, 36].Value = "f8";
                worksheet.Cells[2, 37].Value = "n8";
                worksheet.Cells[2, 38].Value = "e8";
                worksheet.Cells[2, 39].Value = "f9";
                worksheet.Cells[2, 40].Value = "n9";
                worksheet.Cells[2, 41].Value = "e9";
                worksheet.Cells[2, 42].Value = "f10";
                worksheet.Cells[2, 43].Value = "n10";
                worksheet.Cells[2, 44].Value = "e10";
                worksheet.Cells[2, 45].Value = "f11";
                worksheet.Cells[2, 46].Value = "n11";
                worksheet.Cells[2, 47].Value = "e11";
                worksheet.Cells[2, 48].Value = "f12";
                worksheet.Cells[2, 49].Value = "n12";
                worksheet.Cells[2, 50].Value = "e12";
                worksheet.Cells[2, 51].Value = "f13";
                worksheet.Cells[2, 52].Value = "n13";
                worksheet.Cells[2, 53].Value = "e13";
                worksheet.Cells[2, 54].Value = "f14";
                worksheet.Cells[2, 55].Value = "n14";
                worksheet.Cells[2, 56].Value = "e14";
                worksheet.Cells[2, 57].Value = "f15";
                worksheet.Cells[2, 58].Value = "n15";
                worksheet.Cells[2, 59].Value = "e15";
                worksheet.Cells[2, 60].Value = "f16";
                worksheet.Cells[2, 61].Value = "n16";
                worksheet.Cells[2, 62].Value = "e16";
                worksheet.Cells[2, 63].Value = "f17";
                worksheet.Cells[2, 64].Value = "n17";
                worksheet.Cells[2, 65].Value = "e17";
                worksheet.Cells[2, 66].Value = "f18";
                worksheet.Cells[2, 67].Value = "n18";
                worksheet.Cells[2, 68].Value = "e18";
                worksheet.Cells[2, 69].Value = "f19";
                worksheet.Cells[2, 70].Value = "n19";
                worksheet.Cells[2, 71].Value = "e19";
                // i is the next data row. After the loop it is one past the last row; for example,
                // 10 items leave i = 13, so the ranges below end at row 13.
                int i = 3;
                foreach (var adat in DataGridAdat)
                {
                    worksheet.Cells[i, 1].Value = adat.az;
                    // An "x" is written when chk is "True" in any letter case, as produced by the
                    // checkbox binding or the query.
                    if (string.Equals(adat.chk, "True", StringComparison.OrdinalIgnoreCase)) { worksheet.Cells[i, 2].Value = "x"; }
                    else { worksheet.Cells[i, 2].Value = ""; }
                    // dt is text, so the yyyy-mm-dd number format set later does not change how it
                    // is displayed.
                    worksheet.Cells[i, 3].Value = adat.dt;
                    worksheet.Cells[i, 4].Value = adat.ev;
                    worksheet.Cells[i, 5].Value = adat.kcs;
                    worksheet.Cells[i, 6].Value = adat.pk;
                    worksheet.Cells[i, 7].Value = adat.bs;
                    worksheet.Cells[i, 8].Value = adat.ikt;
                    worksheet.Cells[i, 9].Value = adat.tn;
                    worksheet.Cells[i, 10].Value = adat.dn;
                    worksheet.Cells[i, 11].Value = adat.eer;
                    worksheet.Cells[i, 12].Value = adat.aer;
                    worksheet.Cells[i, 13].Value = adat.fk;
                    worksheet.Cells[i, 14].Value = adat.sz;

                    worksheet.Cells[i, 15].Value = adat.f1;
                    worksheet.Cells[i, 16].Value = adat.n1;
                    worksheet.Cells[i, 17].Value = adat.e1;

                    worksheet.Cells[i, 18].Value = adat.f2;
                    worksheet.Cells[i, 19].Value = adat.n2;
                    worksheet.Cells[i, 20].Value = adat.e2;

                    worksheet.Cells[i, 21].Value = adat.f3;
                    worksheet.Cells[i, 22].Value = adat.n3;
                    worksheet.Cells[i, 23].Value = adat.e3;

                    worksheet.Cells[i, 24].Value = adat.f4;
                    worksheet.Cells[i, 25].Value = adat.n4;
                    worksheet.Cells[i, 26].Value = adat.e4;

                    worksheet.Cells[i, 27].Value = adat.f5;
                    worksheet.Cells[i, 28].Value = adat.n5;
                    worksheet.Cells[i, 29].Value = adat.e5;

                    worksheet.Cells[i, 30].Value = adat.f6;
                    worksheet.Cells[i, 31].Value = adat.n6;
                    worksheet.Cells[i, 32].Value = adat.e6;

                    worksheet.Cells[i, 33].Value = adat.f7;
                    worksheet.Cells[i, 34].Value = adat.n7;
                    worksheet.Cells[i, 35].Value = adat.e7;

                    worksheet.Cells[i, 36].Value = adat.f8;
                    worksheet.Cells[i, 37].Value = adat.n8;
                    worksheet.Cells[i, 38].Value = adat.e8;
                    worksheet.Cells[i, 39].Value = adat.f9;
                    worksheet.Cells[i, 40].Value = adat.n9;
                    worksheet.Cells[i, 41].Value = adat.e9;
                    worksheet.Cells[i, 42].Value = adat.f10;
                    worksheet.Cells[i, 43].Value = adat.n10;
                    worksheet.Cells[i, 44].Value = adat.e10;

                    worksheet.Cells[i, 45].Value = adat.f11;
                    worksheet.Cells[i, 46].Value = adat.n11;
                    worksheet.Cells[i, 47].Value = adat.e11;

                    worksheet.Cells[i, 48].Value = adat.f12;
                    worksheet.Cells[i, 49].Value = adat.n12;
                    worksheet.Cells[i, 50].Value = adat.e12;

                    worksheet.Cells[i, 51].Value = adat.f13;
                    worksheet.Cells[i, 52].Value = adat.n13;
                    worksheet.Cells[i, 53].Value = adat.e13;

                    worksheet.Cells[i, 54].Value = adat.f14;
                    worksheet.Cells[i, 55].Value = adat.n14;
                    worksheet.Cells[i, 56].Value = adat.e14;

                    worksheet.Cells[i, 57].Value = adat.f15;
                    worksheet.Cells[i, 58].Value = adat.n15;
                    worksheet.Cells[i, 59].Value = adat.e15;

                    worksheet.Cells[i, 60].Value = adat.f16;
                    worksheet.Cells[i, 61].Value = adat.n16;
                    worksheet.Cells[i, 62].Value = adat.e16;

                    worksheet.Cells[i, 63].Value = adat.f17;
                    worksheet.Cells[i, 64].Value = adat.n17;
                    worksheet.Cells[i, 65].Value = adat.e17;

                    worksheet.Cells[i, 66].Value = adat.f18;
                    worksheet.Cells[i, 67].Value = adat.n18;
                    worksheet.Cells[i, 68].Value = adat.e18;

                    worksheet.Cells[i, 69].Value = adat.f19;
                    worksheet.Cells[i, 70].Value = adat.n19;
                    worksheet.Cells[i, 71].Value = adat.e19;

                    i++;
                }
                Console.WriteLine();

                // Each deletion at column 15 shifts the remaining columns left, so three deletions
                // there remove one whole f/n/e group. For example, min = 3 removes f1 to e2 and
                // leaves f3 at column 15, while any min of 10 or more removes all nine groups, 27
                // columns.
                if (min > 1)
                {
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                }
                if (min > 2)
                {
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                }
                if (min > 3)
                {
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                }
                if (min > 4)
                {
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                }
                if (min > 5)
                {
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                }
                if (min > 6)
                {
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                }
                if (min > 7)
                {
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                }
                if (min > 8)
                {
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                }
                if (min > 9)
                {
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                    worksheet.DeleteColumn(15);
                }


                // Columns 1 to 14 never move when groups are deleted, so K:L still hold the two
                // value columns and C:D the two date columns.
                worksheet.Cells["K3:L" + i].Style.Numberformat.Format = "#,##0.00";
                worksheet.Cells["C3:D" + i].Style.Numberformat.Format = "yyyy-mm-dd";

                // Freezes rows 1 and 2 so the headings stay visible while scrolling; no column is
                // frozen.
                worksheet.View.FreezePanes(3, 1);
                // Autofits only columns A to M. The fixed widths set next then override several of
                // them.
                worksheet.Cells["A2:M" + i].AutoFitColumns();
                worksheet.Column(2).Width = 2;
                worksheet.Column(5).Width = 2;
                worksheet.Column(8).Width = 2;
                worksheet.Column(10).Width = 4;
                worksheet.Column(14).Width = 30;
                // Any existing file is deleted and recreated before the bytes are written. An I/O
                // error, for example a file open in another program, shows the exception message;
                // the package is disposed in both cases.
                string localfilename = saveFileDialog.FileName;
                try
                {
                    if (System.IO.File.Exists(localfilename))
                    {
                        System.IO.File.Delete(localfilename);
                    }
                    System.IO.File.Create(localfilename).Close();
                    System.IO.File.WriteAllBytes(localfilename, package.GetAsByteArray());
                    CustomMessageBox.ShowOK("Kész!", "", "Értem");
                }
                catch (Exception ex)
                {
                    CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                }

                package.Dispose();
            }
        }

        /// <summary>
        /// Resets MainWindow.LordebexTetelOpen and disposes the context. No query in this window
        /// may run after this.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            MainWindow.LordebexTetelOpen = false;
            _context.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Adds eer over the selected rows. A null eer makes the nullable sum null for the rest of
        /// the loop, and a null sum formats as an empty string. For example, 1000.5 plus 250 shows
        /// "1,250.50" under en-US.
        /// </summary>
        private void KijeloltSorokOsszege_Click(object sender, RoutedEventArgs e)
        {
            decimal? sum = 0;
            foreach (var item in tetelekDataGrid.SelectedItems)
            {
                Adatx sorAdat = item as Adatx;
                sum = sum + sorAdat.eer;
            }
            CustomMessageBox.ShowOK(String.Format("{0:n2}", sum), "", "Rendben");
        }

        /// <summary>
        /// Used as the in-memory filter in Alaplekerdezes. A null sz never matches, because that
        /// branch runs only with a non-empty kapott_szlavaz.
        /// </summary>
        private bool SzlavazEgyezik(Adatx x)
        {
            return x.sz == kapott_szlavaz;
        }
    }
}
