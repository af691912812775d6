/*
 * Lists rows of the Adatx table whose sz value occurs at most maxElofordulas times, optionally
 * limited by an amount threshold on aer. From this list the user can tick rows, open the linked
 * invoice, or export the list to Excel. Window_Loaded starts a BackgroundWorker, and its
 * completion handler runs Lekerdezes on the UI thread. The checkbox and amount controls rerun the
 * same query later. Lekerdezes fills DataGridAdat, which is both the grid's source and the data
 * that Excel_export writes, so an export always matches the last query. The rest handles the
 * window itself: custom title-bar buttons, theme resources, a message hook that sets the maximized
 * size and enforces the minimum size, and system-command resizing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using Microsoft.Win32;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Ixnenex.Model;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for SzlavazTetelKiugro.xaml
    /// </summary>
    public partial class SzlavazTetelKiugro : Window
    {
        /// <summary>
        /// Supplies the style sheet name and the resource keys that the constructor uses to theme
        /// the window.
        /// </summary>
        private UserPreferences userPrefs = new UserPreferences();

        /// <summary>
        /// Used once. The completion handler detaches both handlers and disposes the worker after
        /// the first run.
        /// </summary>
        private BackgroundWorker backgroundWorker = new BackgroundWorker();

        public Model.ViewModel viewModel { get; set; }

        /// <summary>
        /// One context for the whole life of the window. OnChecked saves through it,
        /// Szamlakep_Click and Excel_export read through it, and OnClosed disposes it.
        /// </summary>
        private Context _context = new Context(Felvitel_Cegek.Connstring);

        /// <summary>
        /// Passed as parameter {0} of the query. With the value 1, only sz values that appear
        /// exactly once among the filtered rows are listed.
        /// </summary>
        byte maxElofordulas = 1;

        /// <summary>
        /// Replaced on each query. The grid displays this list and Excel_export writes it, in its
        /// stored order rather than any order the user sorts the grid into.
        /// </summary>
        List<Adatx> DataGridAdat = new List<Adatx>();

        /// <summary>
        /// Compared with the digit in two-character column headers in Lekerdezes. With 10, every
        /// digit from 1 to 9 passes the test.
        /// </summary>
        int min = 10;

        public SzlavazTetelKiugro()
        {
            InitializeComponent();
            // Starts at 95% of the primary screen. For example, a 1920×1080 screen gives 1824×1026
            // device-independent units.
            this.Width = SystemParameters.PrimaryScreenWidth * 0.95;
            this.Height = SystemParameters.PrimaryScreenHeight * 0.95;
            //applikáció nyelvének beállítása Kultúra ISO szerint.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);

            this.MinimizeButton.Click += (s, e) => { WindowState = WindowState.Minimized; };
            this.MaximizeButton.Click += (s, e) => { if (WindowState == WindowState.Normal) { WindowState = WindowState.Maximized; } else { WindowState = WindowState.Normal; } };
            // Handlers on the same event run in the order they were added, so this one sees the
            // state the previous handler has just set and picks the matching icon.
            this.MaximizeButton.Click += (a, b) =>
            {
                MaxImage.Source = WindowState == WindowState.Maximized
                                ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute))
                                : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));

                MinimizeButton.Visibility = Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);
            };
            this.CloseButton.Click += (s, e) => { Close(); };

            // Stíluslap betoltese..
            ResourceDictionary StilusLap = new ResourceDictionary();
            // The sheet name comes from userPrefs.WindowStilus, so a value of X loads
            // Styles/X.xaml from the assembly.
            StilusLap.Source = new Uri(string.Concat("/Ixnenex;component/Styles/", userPrefs.WindowStilus + ".xaml"), UriKind.RelativeOrAbsolute);
            // Clearing first leaves only this sheet merged, so keys such as userPrefs.Alapszin
            // resolve against it.
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(StilusLap);

            // Sablon beallitasa a Tema szerinti stilusukra..
            this.windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            this.windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);

            // Based on the current CloseButton style. Only the mouse-over background changes,
            // taken from the resource named by userPrefs.VilagosAlaszin, and both the help button
            // and the close button share it.
            Style CloseStyle = new Style(typeof(Button), this.CloseButton.Style);
            Trigger CloseTrigger = new Trigger { Property = Button.IsMouseOverProperty, Value = true };
            CloseTrigger.Setters.Add(new Setter { Property = Button.BackgroundProperty, Value = FindResource(userPrefs.VilagosAlaszin) });
            CloseStyle.Triggers.Add(CloseTrigger);

            this.Webes_Help.Style = CloseStyle;
            this.CloseButton.Style = CloseStyle;

            viewModel = new Model.ViewModel() { FontSize = Ixnenex.UserPreferences.BetuMeret };

            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;


        }

        /// <summary>
        /// The IsBusy check keeps a repeated Loaded event from starting the worker while it is
        /// still running.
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
        /// Runs on the thread that started the worker, which is the UI thread here, so Lekerdezes
        /// can touch the controls directly.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Lekerdezes();

            // Detaching and disposing means the load-time query happens only once. Later refreshes
            // call Lekerdezes directly.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
        }

        /// <summary>
        /// Shows the wait cursor, validates the amount box, builds the aer filter, runs the raw SQL
        /// query into DataGridAdat, binds it to the grid, hides some value columns and restores the
        /// cursor. If the amount text is not a number, it stops after a message and leaves the list
        /// empty.
        /// </summary>
        private void Lekerdezes()
        {
            KurzorWait();
            DataGridAdat.Clear();

            decimal part;
            // If parsing fails, part stays 0. An empty box therefore passes 0 as parameter {1}.
            bool dec = decimal.TryParse(LenyegessegTxt.Text, out part);

            // An empty box is accepted. Only non-empty text that fails to parse is rejected.
            if (!string.IsNullOrEmpty(LenyegessegTxt.Text))
            {
                if (!dec)
                {
                    CustomMessageBox.ShowOK("Nem összeget adott meg.", "", "Rendben");

                    KurzorNull();
                    return;
                }
            }

            // Example: with the checkbox ticked, operator index 0 and 5000 typed, the filter is
            // aer >= 5000. Any other operator index gives aer <= 5000. Unticked, the filter
            // matches any non-null aer, and the threshold parameter goes unused.
            string aer = chklenyegesseg.IsChecked.GetValueOrDefault(false) ? OperatorCmb.SelectedIndex == 0 ? " aer >= {1}" : " aer <= {1}" : "(aer >= 0 or aer <= 0)";

            // Parameter {0} is maxElofordulas and {1} is the parsed threshold. The inner query
            // keeps only the sz combinations that occur at most maxElofordulas times among rows
            // with a = 0, bn <> 'N' and no "491" in sz. The outer query lists every matching row
            // of those combinations. chk is turned into the strings 'true'/'false' for the
            // checkbox column. Rows are sorted by fk, then by aer from largest to smallest.
            DataGridAdat = _context.Database.SqlQuery<Adatx>(@"SELECT az,fk,a,fl,CASE WHEN chk= '1'THEN 'true' ELSE 'false' END chk,meg,rel,ev,pd,aid,dt,kcs,pk,bs,ikt,bn,tn,fkn,fk1,fkn1,dn,tk, 
            er, eer, aer,der, a.sz, mina, maxa, f1, n1, e1, f2, n2, e2, f3, n3, e3, f4, n4, e4, f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, 
            e9, f10, n10, e10, f11, n11, e11, f12, n12, e12, f13, n13, e13, f14, n14, e14, f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18, f19, n19, e19 
            FROM Adatx a join (SELECT sz FROM Adatx where a = 0 and bn <> 'N' and sz not like '%491%' group by sz having Count(sz) <= {0}) b on a.sz = b.sz 
            where fl = 0 and a = 0  and bn <> 'N' and a.sz not like '%491%' and " + aer + @"  order by fk,aer desc", maxElofordulas, part).ToList();

            // The grid gets the new list instance, so it shows the freshly queried rows.
            tetelekDataGrid.ItemsSource = DataGridAdat;

            // Only two-character headers whose second character is a digit are considered. Because
            // min is 10, every such header from 1 to 9 is hidden. For example, "n3" becomes hidden
            // while "e12", which has three characters, stays visible.
            foreach (DataGridColumn item in tetelekDataGrid.Columns)
            {
                if (item.Header.ToString().Length == 2)
                {
                    if (item.Header.ToString().Substring(1, 1) == "1" && min > 1)
                    {
                        item.Visibility = Visibility.Hidden;
                    }
                }

                if (item.Header.ToString().Length == 2)
                {
                    if (item.Header.ToString().Substring(1, 1) == "2" && min > 2)
                    {
                        item.Visibility = Visibility.Hidden;
                    }
                }

                if (item.Header.ToString().Length == 2)
                {
                    if (item.Header.ToString().Substring(1, 1) == "3" && min > 3)
                    {
                        item.Visibility = Visibility.Hidden;
                    }
                }

                if (item.Header.ToString().Length == 2)
                {
                    if (item.Header.ToString().Substring(1, 1) == "4" && min > 4)
                    {
                        item.Visibility = Visibility.Hidden;
                    }
                }

                if (item.Header.ToString().Length == 2)
                {
                    if (item.Header.ToString().Substring(1, 1) == "5" && min > 5)
                    {
                        item.Visibility = Visibility.Hidden;
                    }
                }

                if (item.Header.ToString().Length == 2)
                {
                    if (item.Header.ToString().Substring(1, 1) == "6" && min > 6)
                    {
                        item.Visibility = Visibility.Hidden;
                    }
                }

                if (item.Header.ToString().Length == 2)
                {
                    if (item.Header.ToString().Substring(1, 1) == "7" && min > 7)
                    {
                        item.Visibility = Visibility.Hidden;
                    }
                }

                if (item.Header.ToString().Length == 2)
                {
                    if (item.Header.ToString().Substring(1, 1) == "8" && min > 8)
                    {
                        item.Visibility = Visibility.Hidden;
                    }
                }

                if (item.Header.ToString().Length == 2)
                {
                    if (item.Header.ToString().Substring(1, 1) == "9" && min > 9)
                    {
                        item.Visibility = Visibility.Hidden;
                    }
                }
            }


            KurzorNull();
        }

        /// <summary>
        /// Reruns the whole query whenever the threshold checkbox changes, so the aer filter
        /// follows the new state.
        /// </summary>
        private void LenyegesChk(object sender, RoutedEventArgs e)
        {
            Lekerdezes();
        }

        /// <summary>
        /// Saves the tick state of the selected grid row to the database. Nothing happens when the
        /// grid is empty or no row is selected.
        /// </summary>
        private void OnChecked(object sender, RoutedEventArgs e)// CheckBox eseményének kezelése
        {
            if (tetelekDataGrid.Items.Count > 0 && tetelekDataGrid.SelectedIndex > -1)
            {
                Adatx sorAdat = tetelekDataGrid.Items[tetelekDataGrid.SelectedIndex] as Adatx;

                // Every tracked row with the same az gets the same value. Only the exact string
                // "True" stores "1"; any other value, including null, stores "0".
                foreach (var item in _context.Adatx.Where(x => x.az == sorAdat.az).ToList())
                {
                    if (sorAdat.chk == "True")
                    {
                        item.chk = "1";
                    }
                    else
                    {
                        item.chk = "0";
                    }
                }

                // Writes all pending changes of the shared context, not only the ones made in this
                // loop.
                _context.SaveChanges();
            }

        }

        /// <summary>
        /// Opens the help address through the shell, which hands it to the system's default
        /// handler.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.help.example");
        }

        private void DisplayPopup(object sender, RoutedEventArgs e)
        {
            this.helpPopup.IsOpen = true;
        }

        private void Popup_bezar(object sender, RoutedEventArgs e)
        {
            this.helpPopup.IsOpen = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Declared as a class so that GetMonitorInfo receives it by reference and can fill
        /// rcMonitor and rcWork.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// Must hold the marshaled size before the call, so GetMonitorInfo knows which
            /// structure layout it was given.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }

        /// <summary>
        /// A screen rectangle laid out like the native one, with edges in device pixels.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 0)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
            public static readonly RECT Empty = new RECT();

            /// <summary>
            /// Width is the absolute difference of the edges, but Height is signed. For top 10 and
            /// bottom 5, Height is -5, while left 10 and right 5 give a Width of 5.
            /// </summary>
            public int Width => System.Math.Abs(this.right - this.left);
            public int Height => this.bottom - this.top;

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
            /// True when the right edge is not past the left or the bottom is not below the top, so
            /// a zero-size or inverted rectangle counts as empty.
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
                // A rectangle with all four edges zero equals Empty and prints the short form.
                if (this == Empty) { return "RECT {Empty}"; }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            public override bool Equals(object obj)
            {
                if (!(obj is RECT)) { return false; }
                return (this == (RECT)obj);
            }

            /// <summary>
            /// Sums the edge hashes, so equal rectangles hash alike, and swapped edges such as
            /// (1,2,3,4) and (4,3,2,1) collide.
            /// </summary>
            public override int GetHashCode() => left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();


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
        /// An x/y pair in pixels used inside MINMAXINFO. A C# struct defaults to sequential layout,
        /// so the field order matches the native layout.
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
        /// Read from and written back to the pointer passed in WmGetMinMaxInfo. The field order
        /// must stay as it is to match the native layout.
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
        /// The command code that ResizeWindow sends to start a system-driven resize.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Set by InitializeWindowSource. ResizeWindow needs it to be non-null.
        /// </summary>
        private HwndSource hwndSource;
        /// <summary>
        /// Each value is added to a base command value in ResizeWindow to pick the edge or corner
        /// being dragged.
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

        // Imported through P/Invoke.
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// Sends the message synchronously to the window and returns the window procedure's result.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Must match the native field order because WindowProc reads it from lParam and writes it
        /// back.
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
        /// Flag bits of WINDOWPOS.flags. WindowProc tests only NOMOVE.
        /// </summary>
        private enum SWP : uint
        {
            NOSIZE = 0x0001,
            NOMOVE = 0x0002,
            NOZORDER = 0x0004,
            NOREDRAW = 0x0008,
            NOACTIVATE = 0x0010,
            FRAMECHANGED = 0x0020,  /* The frame changed: send WM_NCCALCSIZE */
            SHOWWINDOW = 0x0040,
            HIDEWINDOW = 0x0080,
            NOCOPYBITS = 0x0100,
            NOOWNERZORDER = 0x0200,  /* Don't do owner Z ordering */
            NOSENDCHANGING = 0x0400,  /* Don't send WM_WINDOWPOSCHANGING */
        }

        /// <summary>
        /// Hooks WindowProc onto the window's message loop once the template is applied, which
        /// requires the window handle to exist at this point.
        /// </summary>
        public override void OnApplyTemplate()
        {
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WindowProc);
        }

        /// <summary>
        /// Intercepts two window messages. One fills the maximize size and position; the other
        /// raises the requested size to at least MinWidth×MinHeight. Every path returns zero, and
        /// handled is set only when the code has written a structure back.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0024:
                    // Marking the message handled stops default processing from overwriting the
                    // values written by WmGetMinMaxInfo.
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                case 0x0046:
                    {
                        // A copy of the pending position and size. Changes take effect only when
                        // written back to lParam.
                        WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));

                        // Requests with the no-move flag set pass through untouched.
                        if ((pos.flags & (int)SWP.NOMOVE) != 0)
                            return IntPtr.Zero;

                        var source = HwndSource.FromHwnd(hwnd);
                        // Skips the check while the window has no root visual yet.
                        if (source?.RootVisual == null)
                            return IntPtr.Zero;

                        bool changedPos = false;

                        // Example: with MinWidth 800, a requested cx of 600 becomes 800 and the
                        // change is marked. Values are truncated to int.
                        if (pos.cx < this.MinWidth) { pos.cx = (int)this.MinWidth; changedPos = true; }
                        if (pos.cy < this.MinHeight) { pos.cy = (int)this.MinHeight; changedPos = true; }

                        if (!changedPos)
                            return IntPtr.Zero;

                        // Writes the clamped values back so the window manager applies them, then
                        // marks the message handled.
                        Marshal.StructureToPtr(pos, lParam, true);
                        handled = true;
                    }
                    break;
            }
            // A zero result is returned both for handled and for passed-through messages.
            return (IntPtr)0;
        }

        /// <summary>
        /// Maximizes onto the work area of the nearest monitor. Example: a 1920×1080 monitor at the
        /// origin with a 40-pixel bottom taskbar has the work area 0,0,1920,1040, giving a maximize
        /// position of (0,0) and a size of 1920×1040.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            // If no monitor handle comes back, the structure is written back unchanged.
            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }
            // The write-back is what makes the new maximize values take effect.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Stores the HwndSource of the window so ResizeWindow can send messages to its handle.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        /// <summary>
        /// Example: BottomRight (8) sends 61448, which starts a resize from that corner. Requires
        /// InitializeWindowSource to have run first.
        /// </summary>
        private void ResizeWindow(ResizeDirection direction)
        {
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        /// <summary>
        /// Resets any override cursor first so a wait cursor left by Lekerdezes does not outlive
        /// the window. It then clears the MainWindow flag and closes.
        /// </summary>
        private void Kilepes_click(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke((Action)(() => { Mouse.OverrideCursor = null; }));
            MainWindow.SzlavazTetelKiugroOpen = false;
            Close();
        }

        /// <summary>
        /// Looks up the invoice for the current row by its bs number and opens it in a separate
        /// non-modal window. A message is shown instead when no row is current, when bs is empty,
        /// or when no invoice matches.
        /// </summary>
        private void Szamlakep_Click(object sender, RoutedEventArgs e)
        {
            // Uses the current cell's row, which can differ from the selected row that OnChecked
            // uses.
            int iDx = tetelekDataGrid.Items.IndexOf(tetelekDataGrid.CurrentItem);
            Adatx sorAdat = iDx > -1 ? tetelekDataGrid.Items[iDx] as Adatx : null;

            if (sorAdat == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }

            if (!string.IsNullOrEmpty(sorAdat.bs))
            {
                // Both sides are trimmed, so padding on the stored number or the row's bs does not
                // prevent a match. The first hit is taken.
                var szamla = _context.BeolvSzamlak.Where(x => x.Szlasorszam.Trim() == sorAdat.bs.Trim()).FirstOrDefault();
                if (szamla != null)
                {
                    // The false argument and the shown window are owned by Beolvasas_Szamlak. This
                    // window stays open alongside it.
                    Beolvasas_Szamlak BeolvSzam = new Beolvasas_Szamlak(szamla.BeolvSzamlakId, false) { ShowInTaskbar = true, WindowStartupLocation = WindowStartupLocation.CenterScreen };
                    BeolvSzam.Show();
                    return;
                }

                CustomMessageBox.ShowOK("Nem tudom kikeresni a bizonylatot.", "", "Rendben");
                return;
            }
            else
            {
                CustomMessageBox.ShowOK("Nincs bizonylatszám amit megkereshetnék.", "", "Rendben");
                return;
            }

        }

        /// <summary>
        /// Clears the application-wide cursor override through the dispatcher.
        /// </summary>
        private void KurzorNull()
        {
            Application.Current.Dispatcher.Invoke((Action)(() => { Mouse.OverrideCursor = null; }));
        }
        /// <summary>
        /// Sets the application-wide wait cursor. Lekerdezes pairs it with KurzorNull on each of
        /// its exit paths.
        /// </summary>
        private void KurzorWait()
        {
            Application.Current.Dispatcher.Invoke((Action)(() => { Mouse.OverrideCursor = Cursors.Wait; }));
        }

        /// <summary>
        /// Inserts a space as a thousands separator while typing. Each branch strips spaces,
        /// regroups the leading digits and moves the caret to the end. Setting Text raises this
        /// handler again, but the regrouped text matches none of the patterns, so the recursion
        /// stops after one pass.
        /// </summary>
        private void Separator_x(object sender, TextChangedEventArgs e)
        {
            string result = LenyegessegTxt.Text;

            Regex number4 = new Regex(@"^\d\d\d\d");
            Regex number5 = new Regex(@"^\d\s\d\d\d\d");
            Regex number6 = new Regex(@"^\d\d\s\d\d\d\d");
            Regex number7 = new Regex(@"^\d\d\d\s\d\d\d\d");
            Regex number8 = new Regex(@"^\d\s\d\d\d\s\d\d\d\d");
            Regex number9 = new Regex(@"^\d\d\s\d\d\d\s\d\d\d\d");
            Regex number10 = new Regex(@"^\d\d\d\s\d\d\d\s\d\d\d\d");
            bool egyezik4 = number4.IsMatch(result);
            bool egyezik5 = number5.IsMatch(result);
            bool egyezik6 = number6.IsMatch(result);
            bool egyezik7 = number7.IsMatch(result);
            bool egyezik8 = number8.IsMatch(result);
            bool egyezik9 = number9.IsMatch(result);
            bool egyezik10 = number10.IsMatch(result);

            // Example: "1234" becomes "1 234".
            if (egyezik4 == true)
            {
                result = Regex.Replace(result,
                                         @"^.",
                                         result[0].ToString() + " ");

                // Replacing Text moves the caret, so the next line puts it back at the end for
                // further typing.
                LenyegessegTxt.Text = result;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                return;
            }

            // Example: typing a fifth digit gives "1 2345", which is stripped to "12345" and
            // regrouped as "12 345".
            if (egyezik5 == true)
            {
                result = result.Replace(" ", "");
                result = Regex.Replace(result,
                                         @"^..",
                                         result[0].ToString() + result[1].ToString() + " ");

                LenyegessegTxt.Text = result;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                return;
            }

            if (egyezik6 == true)
            {
                result = result.Replace(" ", "");
                result = Regex.Replace(result,
                                         @"^...",
                                         result[0].ToString() + result[1].ToString() + result[2].ToString() + " ");

                LenyegessegTxt.Text = result;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                return;
            }

            // Example: "123 4567" is stripped to "1234567" and regrouped as "1 234 567".
            if (egyezik7 == true)
            {
                result = result.Replace(" ", "");
                result = Regex.Replace(result,
                                         @"^.\d\d\d",
                                         result[0].ToString() + " " + result[1].ToString() + result[2].ToString() + result[3].ToString() + " ");

                LenyegessegTxt.Text = result;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                return;
            }

            // Example: "1 234 5678" becomes "12 345 678".
            if (egyezik8 == true)
            {
                result = result.Replace(" ", "");
                result = Regex.Replace(result,
                                         @"^\d\d\d\d\d",
                                         result[0].ToString() + result[1].ToString() + " " + result[2].ToString() + result[3].ToString() + result[4].ToString() + " ");

                LenyegessegTxt.Text = result;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                return;
            }

            if (egyezik9 == true)
            {
                result = result.Replace(" ", "");
                result = Regex.Replace(result,
                                         @"^\d\d\d\d\d\d",
                                         result[0].ToString() + result[1].ToString() + result[2].ToString() + " " + result[3].ToString() + result[4].ToString() + result[5].ToString() + " ");

                LenyegessegTxt.Text = result;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                return;
            }

            // Example: "123 456 7890" becomes "1 234 567 890". Longer inputs match none of the
            // patterns and are left as typed.
            if (egyezik10 == true)
            {
                result = result.Replace(" ", "");
                result = Regex.Replace(result,
                                         @"^\d\d\d\d\d\d\d",
                                         result[0].ToString() + " " + result[1].ToString() + result[2].ToString() + result[3].ToString() + " " + result[4].ToString() + result[5].ToString() + result[6].ToString() + " ");

                LenyegessegTxt.Text = result;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
        }

        /// <summary>
        /// Writes DataGridAdat to a new xlsx file chosen by the user. Row 1 holds the client name,
        /// row 2 the headers, and data starts at row 3 in list order. Amount and date formats and
        /// fixed widths are applied, and any existing file is replaced.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {
            SaveFileDialog ExportDialog = new SaveFileDialog();
            ExportDialog.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            ExportDialog.Title = "Excel File mentése";
            ExportDialog.FileName = "Nem tipikus kontírok";

            if (ExportDialog.ShowDialog() == true)
            {

                ExcelPackage pck = new ExcelPackage();
                var ws = pck.Workbook.Worksheets.Add("Tételek");

                ws.DefaultRowHeight = 12.75;

                //1-es rownak beállítani a magasságát, és formázni bold-ra a betüjét
                ws.Row(1).Height = 20;
                ws.Row(1).Style.Font.Bold = true;

                ws.Row(2).Height = 20;
                ws.Row(2).Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                ws.Row(2).Style.Font.Bold = true;

                // Falls back to an empty name when no File_mentes row has that question. The
                // lookup runs twice when a row exists.
                ws.Cells[1, 1].Value = "Ügyfél neve: " + (_context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault().DataResponse : "");

                ws.Cells[2, 1].Value = "Azonosító";
                ws.Cells[2, 2].Value = "Kiválasztva";
                ws.Cells[2, 3].Value = "Dátum";
                ws.Cells[2, 4].Value = "T.Dátum";
                ws.Cells[2, 5].Value = "Pü.Kapcs";
                ws.Cells[2, 6].Value = "Partner";
                ws.Cells[2, 7].Value = "BizonylatSzám";
                ws.Cells[2, 8].Value = "Iktató";
                ws.Cells[2, 9].Value = "Megnevezés";
                ws.Cells[2, 10].Value = "D.Nem";
                ws.Cells[2, 11].Value = "Érték";
                ws.Cells[2, 12].Value = "Érték(ABS)";
                ws.Cells[2, 13].Value = "CélFk";
                ws.Cells[2, 14].Value = "Számlavázlat";
                ws.Cells[2, 15].Value = "f1";
                ws.Cells[2, 16].Value = "n1";
                ws.Cells[2, 17].Value = "e1";
                ws.Cells[2, 18].Value = "f2";
                ws.Cells[2, 19].Value = "n2";
                ws.Cells[2, 20].Value = "e2";
                ws.Cells[2, 21].Value = "f3";
                ws.Cells[2, 22].Value = "n3";
                ws.Cells[2, 23].Value = "e3";
                ws.Cells[2, 24].Value = "f4";
                ws.Cells[2, 25].Value = "n4";
                ws.Cells[2, 26].Value = "e4";
                ws.Cells[2, 27].Value = "f5";
                ws.Cells[2, 28].Value = "n5";
                ws.Cells[2, 29].Value = "e5";
                ws.Cells[2, 30].Value = "f6";
                ws.Cells[2, 31].Value = "n6";
                ws.Cells[2, 32].Value = "e6";
                ws.Cells[2, 33].Value = "f7";
                ws.Cells[2, 34].Value = "n7";
                ws.Cells[2, 35].Value = "e7";
                ws.Cells[2, 36].Value = "f8";
                ws.Cells[2, 37].Value = "n8";
                ws.Cells[2, 38].Value = "e8";
                ws.Cells[2, 39].Value = "f9";
                ws.Cells[2, 40].Value = "n9";
                ws.Cells[2, 41].Value = "e9";
                ws.Cells[2, 42].Value = "f10";
                ws.Cells[2, 43].Value = "n10";
                ws.Cells[2, 44].Value = "e10";
                ws.Cells[2, 45].Value = "f11";
                ws.Cells[2, 46].Value = "n11";
                ws.Cells[2, 47].Value = "e11";
                ws.Cells[2, 48].Value = "f12";
                ws.Cells[2, 49].Value = "n12";
                ws.Cells[2, 50].Value = "e12";
                ws.Cells[2, 51].Value = "f13";
                ws.Cells[2, 52].Value = "n13";
                ws.Cells[2, 53].Value = "e13";
                ws.Cells[2, 54].Value = "f14";
                ws.Cells[2, 55].Value = "n14";
                ws.Cells[2, 56].Value = "e14";
                ws.Cells[2, 57].Value = "f15";
                ws.Cells[2, 58].Value = "n15";
                ws.Cells[2, 59].Value = "e15";
                ws.Cells[2, 60].Value = "f16";
                ws.Cells[2, 61].Value = "n16";
                ws.Cells[2, 62].Value = "e16";
                ws.Cells[2, 63].Value = "f17";
                ws.Cells[2, 64].Value = "n17";
                ws.Cells[2, 65].Value = "e17";
                ws.Cells[2, 66].Value = "f18";
                ws.Cells[2, 67].Value = "n18";
                ws.Cells[2, 68].Value = "e18";
                ws.Cells[2, 69].Value = "f19";
                ws.Cells[2, 70].Value = "n19";
                ws.Cells[2, 71].Value = "e19";

                // Data starts below the title and header rows. After the loop, iRow is one past
                // the last data row.
                int iRow = 3;

                foreach (Adatx item in DataGridAdat)
                {
                    ws.Cells[iRow, 1].Value = item.az;
                    // Only the string "false", in any letter case, leaves the cell blank. Any
                    // other value is marked with "x".
                    if (string.Equals(item.chk, "false", StringComparison.OrdinalIgnoreCase)) { ws.Cells[iRow, 2].Value = ""; } else { ws.Cells[iRow, 2].Value = "x"; }
                    ws.Cells[iRow, 3].Value = item.dt;
                    ws.Cells[iRow, 4].Value = item.ev;
                    ws.Cells[iRow, 5].Value = item.kcs;
                    ws.Cells[iRow, 6].Value = item.pk;
                    ws.Cells[iRow, 7].Value = item.bs;
                    ws.Cells[iRow, 8].Value = item.ikt;
                    ws.Cells[iRow, 9].Value = item.tn;
                    ws.Cells[iRow, 10].Value = item.dn;
                    ws.Cells[iRow, 11].Value = item.er;
                    ws.Cells[iRow, 12].Value = item.aer;
                    ws.Cells[iRow, 13].Value = item.fk;
                    ws.Cells[iRow, 14].Value = item.sz;
                    ws.Cells[iRow, 15].Value = item.f1;
                    ws.Cells[iRow, 16].Value = item.n1;
                    ws.Cells[iRow, 17].Value = item.e1;
                    ws.Cells[iRow, 18].Value = item.f2;
                    ws.Cells[iRow, 19].Value = item.n2;
                    ws.Cells[iRow, 20].Value = item.e2;
                    ws.Cells[iRow, 21].Value = item.f3;
                    ws.Cells[iRow, 22].Value = item.n3;
                    ws.Cells[iRow, 23].Value = item.e3;
                    ws.Cells[iRow, 24].Value = item.f4;
                    ws.Cells[iRow, 25].Value = item.n4;
                    ws.Cells[iRow, 26].Value = item.e4;
                    ws.Cells[iRow, 27].Value = item.f5;
                    ws.Cells[iRow, 28].Value = item.n5;
                    ws.Cells[iRow, 29].Value = item.e5;
                    ws.Cells[iRow, 30].Value = item.f6;
                    ws.Cells[iRow, 31].Value = item.n6;
                    ws.Cells[iRow, 32].Value = item.e6;
                    ws.Cells[iRow, 33].Value = item.f7;
                    ws.Cells[iRow, 34].Value = item.n7;
                    ws.Cells[iRow, 35].Value = item.e7;
                    ws.Cells[iRow, 36].Value = item.f8;
                    ws.Cells[iRow, 37].Value = item.n8;
                    ws.Cells[iRow, 38].Value = item.e8;
                    ws.Cells[iRow, 39].Value = item.f9;
                    ws.Cells[iRow, 40].Value = item.n9;
                    ws.Cells[iRow, 41].Value = item.e9;
                    ws.Cells[iRow, 42].Value = item.f10;
                    ws.Cells[iRow, 43].Value = item.n10;
                    ws.Cells[iRow, 44].Value = item.e10;
                    ws.Cells[iRow, 45].Value = item.f11;
                    ws.Cells[iRow, 46].Value = item.n11;
                    ws.Cells[iRow, 47].Value = item.e11;
                    ws.Cells[iRow, 48].Value = item.f12;
                    ws.Cells[iRow, 49].Value = item.n12;
                    ws.Cells[iRow, 50].Value = item.e12;
                    ws.Cells[iRow, 51].Value = item.f13;
                    ws.Cells[iRow, 52].Value = item.n13;
                    ws.Cells[iRow, 53].Value = item.e13;
                    ws.Cells[iRow, 54].Value = item.f14;
                    ws.Cells[iRow, 55].Value = item.n14;
                    ws.Cells[iRow, 56].Value = item.e14;
                    ws.Cells[iRow, 57].Value = item.f15;
                    ws.Cells[iRow, 58].Value = item.n15;
                    ws.Cells[iRow, 59].Value = item.e15;
                    ws.Cells[iRow, 60].Value = item.f16;
                    ws.Cells[iRow, 61].Value = item.n16;
                    ws.Cells[iRow, 62].Value = item.e16;
                    ws.Cells[iRow, 63].Value = item.f17;
                    ws.Cells[iRow, 64].Value = item.n17;
                    ws.Cells[iRow, 65].Value = item.e17;
                    ws.Cells[iRow, 66].Value = item.f18;
                    ws.Cells[iRow, 67].Value = item.n18;
                    ws.Cells[iRow, 68].Value = item.e18;
                    ws.Cells[iRow, 69].Value = item.f19;
                    ws.Cells[iRow, 70].Value = item.n19;
                    ws.Cells[iRow, 71].Value = item.e19;

                    iRow++;
                }

                //formázás
                ws.Cells["K3:L" + iRow.ToString()].Style.Numberformat.Format = "#,##0.00";
                // As with the amount columns K and L (er, aer), the range ends at iRow. With 5
                // rows, data fills rows 3–7 and the format covers C3:D8, which includes one empty
                // row.
                ws.Cells["C3:D" + iRow.ToString()].Style.Numberformat.Format = "yyyy-mm-dd";

                //rögzítjük az oszlopok szélességét
                ws.Column(1).Width = 9;
                // Only some columns get a fixed width. The rest keep the sheet default.
                ws.Column(2).Width = 2;
                ws.Column(3).Width = 10;
                ws.Column(4).Width = 10;
                ws.Column(5).Width = 2;
                ws.Column(6).Width = 20;
                ws.Column(7).Width = 10;
                ws.Column(9).Width = 30;
                ws.Column(11).Width = 14;
                ws.Column(12).Width = 14;
                ws.Column(14).Width = 40;

                var fileName = ExportDialog.FileName;

                try
                {
                    // An existing file is deleted first, so the export always replaces it.
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }

                    // The file is created and closed before the bytes are written, so
                    // WriteAllBytes is never blocked by an open handle from Create.
                    File.Create(fileName).Close();
                    File.WriteAllBytes(fileName, pck.GetAsByteArray());
                    CustomMessageBox.ShowOK("Kész!", "", "Értem");
                }
                catch (Exception ex)
                {
                    // Any failure, such as a locked or read-only file, is shown as a message
                    // instead of being thrown.
                    CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                }

                // Runs whether or not saving succeeded, because the catch block swallows the
                // exception.
                pck.Dispose();

            }
        }

        /// <summary>
        /// Also runs after Kilepes_click and the title-bar close, so the flag is cleared and the
        /// shared context is disposed on every path that closes the window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            MainWindow.SzlavazTetelKiugroOpen = false;
            _context.Dispose();
            base.OnClosed(e);
        }

    }
}
