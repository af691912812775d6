/*
 * Drives a borderless WPF window that lists stock rows, shows the newest stock sample and its
 * material items, imports stock from an .xlsx sheet, runs a new sample and saves a sampling report
 * as text. Loading starts in Window_Loaded through a BackgroundWorker whose completion handler
 * fills the stock grid and then the sample grids on the UI thread. The Excel import empties the
 * stock and sample-item tables and bulk-copies the sheet inside one transaction, then reloads the
 * stock grid. Creating a sample and building a report both read the sampling record with the
 * highest Id. The window draws its own title bar and buttons, so a Win32 message hook keeps
 * maximizing inside the monitor's work area and raises too-small sizes to the minimum; nested
 * structures carry the Win32 data these calls marshal.
 */
using ExcelDataReader;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static Ixnenex.Modszerek.ExcelImport;
using Border = System.Windows.Controls.Border;
using MessageBox = System.Windows.MessageBox;
using Rect = System.Windows.Rect;
using Brushes = System.Windows.Media.Brushes;
using TextBox = System.Windows.Controls.TextBox;
using Application = System.Windows.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Transactions;
using Button = System.Windows.Controls.Button;

namespace Ixnenex
{
    public partial class Lekerdezes_Keszlet_Minta : Window
    {

        /// <summary>
        /// System command message ID sent by ResizeWindow; with SC_SIZE plus an edge code it starts
        /// a native resize drag.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Set by InitializeWindowSource; ResizeWindow needs it non-null before any resize can be
        /// sent.
        /// </summary>
        private HwndSource hwndSource;

        /// <summary>
        /// Supplies the style dictionary name and the resource keys for the border, title and
        /// close-button hover colors used in the constructor.
        /// </summary>
        private UserPreferences userPrefs = new UserPreferences();

        /// <summary>
        /// Runs only once: its completion handler loads the grids and then unhooks and disposes it.
        /// </summary>
        private BackgroundWorker backgroundWorker = new BackgroundWorker();

        public Ixnenex.Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// Window-lifetime context used by AdatokBetoltese and disposed in OnClosed; the other
        /// methods open their own short-lived Context.
        /// </summary>
        private Context _context = new Context(Felvitel_Cegek.Connstring);
        /// <summary>
        /// Rows bound to tetelekDataGrid; AdatokBetoltese replaces this list with a fresh query
        /// result each time.
        /// </summary>
        private List<Keszlet> DataGridAdat = new List<Keszlet>();

        public Lekerdezes_Keszlet_Minta()
        {
            InitializeComponent();
            // Makes WPF bindings and formatting use the current culture instead of the default
            // en-US language.
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);

            // Starts at 95% of the primary screen, e.g. 1824 x 1026 on a 1920 x 1080 display.
            this.Width = SystemParameters.PrimaryScreenWidth * 0.95;
            this.Height = SystemParameters.PrimaryScreenHeight * 0.95;

            // Moves keyboard focus to the first focusable control once the window is shown.
            this.Loaded += (sender, e) => { this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First)); };
            // The message hook can only be added once the native window handle exists, which
            // SourceInitialized guarantees.
            this.SourceInitialized += (s, e) =>
            {
                var handle = new WindowInteropHelper(this).Handle;
                HwndSource.FromHwnd(handle).AddHook(WindowProc);
            };

            MinimizeButton.Click += (s, e) =>
            {
                WindowState = WindowState.Minimized;
            };
            MaximizeButton.Click += (s, e) =>
            {
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }
            };

            // Subscribed after the toggle handler, so it runs second and sees the new state:
            // maximized shows NagyMeret.png, normal shows NagyMeret1.png.
            MaximizeButton.Click += delegate (object a, RoutedEventArgs b)
            {
                MaxImage.Source = ((WindowState == WindowState.Maximized) ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute)));
                MinimizeButton.Visibility = Visibility.Visible;
                wingombok.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
            };

            CloseButton.Click += (s, e) =>
            {
                this.Close();
            };

            // Load simple style dictionary for basic windows
            var resourceWindowStyle = new ResourceDictionary { Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute) };

            // Clearing first drops any dictionaries merged before, so only the chosen window style
            // applies.
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(resourceWindowStyle);

            // Set basic colors
            windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);
            // Derives from the close button's current style so its setters stay, and adds only a
            // hover trigger that swaps the background to the light color resource; FindResource
            // throws if that key is not in the merged dictionary.
            Style style = new Style(typeof(Button), CloseButton.Style);
            var bscTrigger = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
            bscTrigger.Setters.Add(new Setter { Property = Control.BackgroundProperty, Value = this.FindResource(userPrefs.VilagosAlaszin) });
            style.Triggers.Add(bscTrigger);
            CloseButton.Style = style;

            // Font size comes from the static preference, not from the userPrefs instance.
            viewModel = new Ixnenex.Model.ViewModel()
            {
                FontSize = UserPreferences.BetuMeret
            };
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The IsBusy guard keeps a second Loaded event from calling RunWorkerAsync while the
            // worker runs, which would throw InvalidOperationException.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }
        private void DoWork(object sender, DoWorkEventArgs e)
        {

        }
        /// <summary>
        /// Raised on the UI thread that started the worker, so the grids can be filled directly
        /// here.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            AdatokBetoltese();
            MintaBetoltese();
            // Unhooking and disposing makes this a one-time load; later reloads call
            // AdatokBetoltese or MintaBetoltese directly.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
        }
        private void AdatokBetoltese()
        {
            // Empties the list the grid is still bound to before the field moves to the new query
            // result.
            DataGridAdat.Clear();
            // Raw SQL maps the six selected columns onto Keszlet properties by name.
            DataGridAdat = _context.Database.SqlQuery<Keszlet>("SELECT Id,Cikksz,Nev,Db,Ertek,Raktar FROM Keszlet").ToList();

            tetelekDataGrid.ItemsSource = DataGridAdat;

        }
        /// <summary>
        /// Reads the highest KeszletMintavetelezes Id through a short-lived Context and fills the
        /// random-sample and material-item grids from the service result.
        /// </summary>
        private void MintaBetoltese()
        {
            int Mintaszam;
            using (var link = new Context(Felvitel_Cegek.Connstring))
            {
                // DefaultIfEmpty(0) turns an empty sampling table into Id 0 instead of Max
                // throwing on an empty sequence.
                Mintaszam = link.KeszletMintavetelezes.Select(x => x.Id).DefaultIfEmpty(0).Max();
            }


            KeszletMintavetelezesService service = new KeszletMintavetelezesService();
            var eredmeny = service.Betolt(Mintaszam);

            // When Betolt returns null the two sample grids keep their previous rows.
            if (eredmeny != null)
            {
                // ToList gives each grid its own list copy of the result's items.
                mintaDataGrid.ItemsSource = eredmeny.RandomMinta.ToList();
                LenyegFelettiDataGrid.ItemsSource = eredmeny.LenyegesTetelek.ToList();
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
        }

        public override void OnApplyTemplate()
        {
            var handle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(handle).AddHook(WindowProc);
        }

        /// <summary>
        /// Handles two messages for the borderless window and returns zero for every message;
        /// handled stays false for all other messages, so WPF's default processing goes on.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // WM_GETMINMAXINFO: marking it handled keeps the work-area bounds written by
                // WmGetMinMaxInfo.
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                // WM_WINDOWPOSCHANGING: the new size is raised to MinWidth and MinHeight. Changes
                // that do not move the window (SWP_NOMOVE set) are passed through unchanged.
                case 0x46:
                    // lParam points to the native WINDOWPOS; it is copied out, adjusted and copied
                    // back.
                    WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    if ((pos.flags & (int)SWP.NOMOVE) != 0)
                        return IntPtr.Zero;

                    // A null root visual leaves the message untouched.
                    Window window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                    if (window == null)
                        return IntPtr.Zero;

                    var changedPos = false;

                    // Change to minimum size constraints
                    if (pos.cx < MinWidth) { pos.cx = (int)MinWidth; changedPos = true; }
                    if (pos.cy < MinHeight) { pos.cy = (int)MinHeight; changedPos = true; }

                    if (!changedPos)
                        return IntPtr.Zero;

                    // Writing the struct back into lParam is what makes Windows use the raised
                    // size; e.g. a requested width of 300 with MinWidth 400 becomes 400.
                    Marshal.StructureToPtr(pos, lParam, true);
                    handled = true;
                    break;
            }
            return (IntPtr)0;
        }

        /// <summary>
        /// Limits the maximized bounds of this window to the work area of the monitor it is on, so
        /// a maximized borderless window leaves the taskbar visible. With a monitor at 0,0 to
        /// 1920,1080 and a 40 px taskbar at the bottom, the work area is 0,0 to 1920,1040, giving
        /// position 0,0 and size 1920 x 1040. If no monitor is found the structure is written back
        /// unchanged.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {

            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Get the point coordinates for the window
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // Nearest-monitor lookup; a zero handle skips the adjustment.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            if (monitor != IntPtr.Zero)
            {
                //Get monitor deviceinfo
                MONITORINFO monitorInfo = new MONITORINFO();
                // MONITORINFO is a class, so the native call fills this same object; cbSize is
                // already set by its field initializer.
                GetMonitorInfo(monitor, monitorInfo);

                //Get the monitor's bounds
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;

                //Set the window max size
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                // Max position is the work area's offset from the monitor origin while max size is
                // the work-area width and height, so a taskbar on the left or top shifts the
                // position by its thickness.
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Returns the monitor handle for a window; the flags choose the fallback when the window
        /// is on no monitor.
        /// </summary>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);
        /// <summary>
        /// Layout matches the Win32 POINT used inside MINMAXINFO.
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
        /// Sequential layout with cbSize preset to the marshaled size, which GetMonitorInfo
        /// requires before it fills rcMonitor and rcWork.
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
        /// Win32 RECT layout in pixels; right and bottom are the far edges, not width and height.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>
            /// Default-valued instance that ToString compares against to print the empty form.
            /// </summary>
            public static readonly RECT Empty;
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// Width is the absolute gap between the horizontal edges, e.g. left 100 and right 40
            /// give 60.
            /// </summary>
            public int Width { get { return Math.Abs(right - left); } }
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

            public bool IsEmpty
            {
                get
                {
                    // BUGBUG : On Bidi OS (hebrew arabic) left > right
                    return left >= right || top >= bottom;
                }
            }
            /// <summary> Return a user friendly representation of this struct </summary>
            public override string ToString()
            {
                // Compares by value with the default RECT, so a rect at 0,0,0,0 prints as Empty.
                if (this == RECT.Empty) { return "RECT {Empty}"; }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            /// <summary> Determine if 2 RECT are equal (deep compare) </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is Rect)) { return false; }
                return (this == (RECT)obj);
            }

            /// <summary>Return the HashCode for this struct (not garanteed to be unique)</summary>
            public override int GetHashCode()
            {
                // Sums the four int hashes, which are the coordinates themselves, so (1,2,3,4) and
                // (4,3,2,1) both hash to 10; equal rects get equal hashes.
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

        /// <summary>
        /// The seed is Environment.TickCount, the milliseconds since system start, so two calls
        /// within the same millisecond give the same value, and it turns negative after about 24.9
        /// days of uptime.
        /// </summary>
        public static class SeedGenerator
        {
            public static int Generate()
            {
                return Environment.TickCount;
            }
        }

        /// <summary>
        /// Field order mirrors Win32 MINMAXINFO; WmGetMinMaxInfo changes only ptMaxSize and
        /// ptMaxPosition.
        /// </summary>
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };

        #region Resize

        /// <summary>
        /// Values 1 to 8 match the Win32 WMSZ edge codes that ResizeWindow adds to SC_SIZE.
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
        /// SetWindowPos flag bits as found in WINDOWPOS.flags; WindowProc tests NOMOVE.
        /// </summary>
        private enum SWP : uint
        {
            NOSIZE = 0x0001,
            NOMOVE = 0x0002,
            NOZORDER = 0x0004,
            NOREDRAW = 0x0008,
            NOACTIVATE = 0x0010,
            FRAMECHANGED = 0x0020, /* The frame changed: send WM_NCCALCSIZE */
            SHOWWINDOW = 0x0040,
            HIDEWINDOW = 0x0080,
            NOCOPYBITS = 0x0100,
            NOOWNERZORDER = 0x0200, /* Don't do owner Z ordering */
            NOSENDCHANGING = 0x0400, /* Don't send WM_WINDOWPOSCHANGING */
        }

        /// <summary>
        /// Field order matches Win32 WINDOWPOS so Marshal.PtrToStructure can read the
        /// WM_WINDOWPOSCHANGING payload.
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
        /// Sends synchronously, so ResizeWindow returns only after the system's resize drag loop
        /// ends.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Captures the HwndSource for the visual that raised the event; the as-cast yields null
        /// when the source is not an HwndSource.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = (PresentationSource.FromVisual((Visual)sender) as HwndSource);
        }
        private void ResizeWindow(ResizeDirection direction)
        {
            // 61440 is SC_SIZE (0xF000); adding the direction, e.g. 61440 + 8 for BottomRight,
            // tells the system which edge the mouse drags until the button is released.
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        #endregion
        //send data to clipboard from the selected cell only
        private void DataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            // Replace the value to be copied with the required value
            var temp = e.ClipboardRowContent[tetelekDataGrid.CurrentCell.Column.DisplayIndex];
            // Runs once per copied row, so copying several rows yields that one column's value
            // from each row.
            e.ClipboardRowContent.Clear();
            e.ClipboardRowContent.Add(temp);
        }
        protected override void OnClosed(EventArgs e)
        {
            // Clears the flag MainWindow keeps for this window, then disposes the context the grid
            // queries used.
            MainWindow.KeszletMintaOpen = false;
            _context.Dispose();

            base.OnClosed(e);
        }

        /// <summary>
        /// Replaces all stock rows with the first sheet of a chosen .xlsx file. The deletions, the
        /// identity reseed and the bulk copy share one TransactionScope that is completed only
        /// after WriteToServer succeeds, so any return or exception before that rolls all of them
        /// back. Errors are shown in a message box, and the stock grid is reloaded after the scope
        /// ends unless the method returned early.
        /// </summary>
        private void ExcelImport_click(object sender, RoutedEventArgs e)
        {
            try
            {
                ImportResult result = new ImportResult();
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = "XLSX fájlok (*.xlsx)|*.xlsx";

                if (openFileDialog.ShowDialog() == true)
                {
                    // The stock and its samples are deleted and the workbook imported in one
                    // transaction: a locked file, an empty sheet or a failed bulk copy leaves the
                    // earlier rows in place.
                    using (var scope = new TransactionScope(TransactionScopeOption.Required, TransactionManager.MaximumTimeout))
                    {
                        // kiürítjük a mintavételeket a teljes statisztikához.
                        using (var link = new Context(Felvitel_Cegek.Connstring))
                        {
                            // RemoveRange loads every sample item into the context and SaveChanges
                            // deletes them, before the stock rows go the same way, all inside the
                            // ambient transaction.
                            link.KeszletMintavetelTetel.RemoveRange(link.KeszletMintavetelTetel);
                            link.SaveChanges();
                            link.Keszlet.RemoveRange(link.Keszlet);
                            link.SaveChanges();
                            // Restarts the Keszlet identity so the imported rows are numbered from
                            // the reseed value again rather than after the deleted Ids.
                            link.Database.ExecuteSqlCommand("DBCC CHECKIDENT ('Keszlet', RESEED, 0)");
                        }

                        // Returning here also skips the AdatokBetoltese call after the scope.
                        if (IsFileLocked(new FileInfo(openFileDialog.FileName)))
                        {
                            CustomMessageBox.ShowOK("Kérem, hogy előbb zárja be az Excel fájlt!", "", "Rendben");
                            return;
                        }

                        // Read-only open; the using below disposes it together with the reader.
                        FileStream stream = File.Open(openFileDialog.FileName, FileMode.Open, FileAccess.Read);

                        using (stream)
                        using (var reader = ExcelReaderFactory.CreateReader(stream))
                        {
                            // Name of the sheet the reader starts on, passed on to
                            // ParsingDataReader.
                            string SheetName = reader.Name;

                            // This first Read moves onto the first row, and the reader is handed
                            // on in that position.
                            if (!reader.Read())
                            {
                                CustomMessageBox.ShowOK("A munkalap üres.", "", "Rendben");
                                return;
                            }

                            // A separate SqlConnection opened inside the scope joins the same
                            // ambient transaction as the deletes when enlistment is left at its
                            // default.
                            using (var con = new SqlConnection(Felvitel_Cegek.Connstring))
                            {
                                con.Open();
                                using (var bulk = new SqlBulkCopy(con))
                                {
                                    bulk.DestinationTableName = "Keszlet";
                                    // Rows go to the server in batches of 10000; every batch still
                                    // belongs to the one transaction.
                                    bulk.BatchSize = 10000;
                                    // Sheet columns 0 to 4 map by position; Id is not mapped and
                                    // comes from the identity.
                                    bulk.ColumnMappings.Add(0, "Cikksz");
                                    bulk.ColumnMappings.Add(1, "Nev");
                                    bulk.ColumnMappings.Add(2, "Db");
                                    bulk.ColumnMappings.Add(3, "Ertek");
                                    bulk.ColumnMappings.Add(4, "Raktar");
                                    try
                                    {
                                        var data = new ParsingDataReader(reader, SheetName, result);
                                        bulk.WriteToServer(data);
                                        // Completing only after WriteToServer returns is what
                                        // commits the deletes and the new rows together.
                                        scope.Complete();
                                    }
                                    catch (Exception ex)
                                    {
                                        // Caught here, so the scope ends without Complete and
                                        // rolls back, and the grid then reloads the restored rows.
                                        CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                                    }
                                }
                            }
                        }
                    }
                    // Runs after the scope is disposed, so it sees either the committed import or
                    // the rolled-back original rows.
                    AdatokBetoltese();
                }

            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
            }
        }
        /// <summary>
        /// Tries an exclusive open; an IOException counts as locked, while other exceptions, such
        /// as UnauthorizedAccessException, propagate to the caller.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            try
            {
                using (var stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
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

        /// <summary>
        /// Validates the two inputs, asks the service to create and run a new sample, then reloads
        /// the sample grids from the newest sampling record. Either parse failure shows a warning
        /// and stops before the service runs.
        /// </summary>
        private void MintaKészites_click(object sender, RoutedEventArgs e)
        {
            KeszletMintavetelezesService service = new KeszletMintavetelezesService();

            // Trimmed only at the ends; spaces inserted by Separator_x stay in the text handed to
            // decimal.TryParse, which reads it with the current culture.
            string teljesSzam = LenyegessegTxt.Text.Trim();
            int minta_meret;
            // E.g. Meret "50" gives a sample size of 50; any non-integer text stops here.
            if (!int.TryParse(Meret.Text.Trim(), out minta_meret))
            {
                MessageBox.Show("A minta nagysága nem érvényes szám.", "Hibás adat", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            decimal lenyegesseg;
            if (!decimal.TryParse(teljesSzam, out lenyegesseg))
            {
                MessageBox.Show("A lényegesség értéke nem érvényes szám.", "Hibás adat", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            service.LetrehozEsFuttat(lenyegesseg, minta_meret);
            MintaBetoltese();
        }

        /// <summary>
        /// Builds the text report from the newest sampling record before asking for a path, so
        /// cancelling the dialog discards it; the suggested file name carries a yyyyMMdd_HHmmss
        /// timestamp.
        /// </summary>
        private void Jegyzokonyv_click(object sender, RoutedEventArgs e)
        {
            KeszletMintavetelezesService service = new KeszletMintavetelezesService();

            int maxId = 0;
            using (var link = new Context(Felvitel_Cegek.Connstring))
            {
                // Same newest-record lookup as MintaBetoltese; 0 when no sampling exists.
                maxId = link.KeszletMintavetelezes.Select(x => x.Id).DefaultIfEmpty(0).Max();
            }
            var jegyzokonyv = KeszletMintaveteliJegyzokonyvGenerator.General(service.Betolt(maxId), "KÉREM TÖLSE KI");

            // Show SaveFileDialog
            var dlg = new System.Windows.Forms.SaveFileDialog
            {
                Filter = "Text fájlok (*.txt)|*.txt|Minden fájl (*.*)|*.*",
                DefaultExt = "txt",
                FileName = $"Keszlet_Mintaveteli_Jegyzokonyv_{DateTime.Now:yyyyMMdd_HHmmss}.txt"
            };

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                KeszletMintaveteliJegyzokonyvGenerator.JegyzokonyvMenteseTxtBe(dlg.FileName, jegyzokonyv);
            }



        }
        /// <summary>
        /// Groups the digits of LenyegessegTxt in threes with spaces while typing. Once a fourth
        /// digit follows the last group, the later branches strip all spaces and rebuild the
        /// groups: "1234" becomes "1 234", "1 2345" becomes "12 345", "123 4567" becomes "1 234
        /// 567". Setting Text raises this handler again, but a freshly grouped string ends in three
        /// digits and matches no pattern, so it stops there. The caret is moved to the end after
        /// each change.
        /// </summary>
        private void Separator_x(object sender, System.Windows.Controls.TextChangedEventArgs e)

        {
            string fullText = LenyegessegTxt.Text;

            // Patterns are tested in order and anchored at the start; each needs four digits after
            // the last space, so only a text that has just outgrown its last group matches.
            Regex regexObj1 = new Regex(@"^\d\d\d\d");
            Regex regexObj2 = new Regex(@"^\d\s\d\d\d\d");
            Regex regexObj3 = new Regex(@"^\d\d\s\d\d\d\d");
            Regex regexObj4 = new Regex(@"^\d\d\d\s\d\d\d\d");
            Regex regexObj1_2 = new Regex(@"^\d\s\d\d\d\s\d\d\d\d");
            Regex regexObj2_2 = new Regex(@"^\d\d\s\d\d\d\s\d\d\d\d");
            Regex regexObj3_2 = new Regex(@"^\d\d\d\s\d\d\d\s\d\d\d\d");

            if (regexObj1.IsMatch(fullText))
            {
                fullText = Regex.Replace(fullText, @"^.", fullText[0] + " ");
                LenyegessegTxt.Text = fullText;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
            else if (regexObj2.IsMatch(fullText))
            {
                fullText = fullText.Replace(" ", "");
                fullText = Regex.Replace(fullText, @"^..", fullText[0] + "" + fullText[1] + " ");
                LenyegessegTxt.Text = fullText;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
            else if (regexObj3.IsMatch(fullText))
            {
                fullText = fullText.Replace(" ", "");
                fullText = Regex.Replace(fullText, @"^...", fullText[0] + "" + fullText[1] + "" + fullText[2] + " ");
                LenyegessegTxt.Text = fullText;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
            else if (regexObj4.IsMatch(fullText))
            {
                fullText = fullText.Replace(" ", "");
                // Seven digits: "1234567" is rebuilt as "1 234 567".
                fullText = Regex.Replace(fullText, @"^.\d\d\d", fullText[0] + " " + fullText[1] + "" + fullText[2] + "" + fullText[3] + " ");
                LenyegessegTxt.Text = fullText;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
            else if (regexObj1_2.IsMatch(fullText))
            {
                fullText = fullText.Replace(" ", "");
                // "1 234 5678" strips to "12345678" and becomes "12 345 678".
                fullText = Regex.Replace(fullText, @"^\d\d\d\d\d", fullText[0] + "" + fullText[1] + " " + fullText[2] + "" + fullText[3] + "" + fullText[4] + " ");
                LenyegessegTxt.Text = fullText;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
            else if (regexObj2_2.IsMatch(fullText))
            {
                fullText = fullText.Replace(" ", "");
                // "12 345 6789" becomes "123 456 789".
                fullText = Regex.Replace(fullText, @"^\d\d\d\d\d\d", fullText[0] + "" + fullText[1] + "" + fullText[2] + " " + fullText[3] + "" + fullText[4] + "" + fullText[5] + " ");
                LenyegessegTxt.Text = fullText;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
            else if (regexObj3_2.IsMatch(fullText))
            {
                fullText = fullText.Replace(" ", "");
                // "123 456 7890" becomes "1 234 567 890".
                fullText = Regex.Replace(fullText, @"^\d\d\d\d\d\d\d", fullText[0] + " " + fullText[1] + "" + fullText[2] + "" + fullText[3] + " " + fullText[4] + "" + fullText[5] + "" + fullText[6] + " ");
                LenyegessegTxt.Text = fullText;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
        }
    }
}
