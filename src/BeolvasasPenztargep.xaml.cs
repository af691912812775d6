/*
 * Shows the cash-register daily closings stored for the company's tax number in a grid, and copies
 * new closings into the local table from a staging table in the Penztar database. On load a
 * background worker is started, and its completion handler runs the first query, which also sets
 * the tax number that the import and every later query filter on. The list held in DataGridAdat
 * feeds the grid, the register-number filter and the Excel export. The window is drawn without the
 * system frame, so a message hook sets the maximized geometry and minimum size itself. Closing the
 * window disposes the database context.
 */
using Microsoft.Win32;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using OfficeOpenXml.Table;
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DataGrid = System.Windows.Controls.DataGrid;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Ixnenex
{
    public partial class BeolvasasPenztargep : Window
    {
        /// <summary>
        /// WM_SYSCOMMAND message number, sent by ResizeWindow.
        /// </summary>
        private const int WM_SYSCOMMAND = 274;

        /// <summary>
        /// Set by InitializeWindowSource; ResizeWindow reads its Handle, so that handler must run
        /// before any resize call.
        /// </summary>
        private HwndSource hwndSource;

        public Model.ViewModel viewModel { get; set; }

        UserPreferences userPrefs = new UserPreferences();

        /// <summary>
        /// Started from Window_Loaded and disposed after its first completion.
        /// </summary>
        BackgroundWorker backgroundWorker = new BackgroundWorker();

        /// <summary>
        /// Opened with the shared connection string and kept for the window's whole lifetime; every
        /// query and the import share it, and OnClosed disposes it.
        /// </summary>
        Context _context = new Context(Felvitel_Cegek.Connstring);

        /// <summary>
        /// Full result of the last Alaplekerdezes. The filter builds new lists from it and the
        /// export writes it whole, so rows hidden by the filter are still exported.
        /// </summary>
        List<Penztargep> DataGridAdat = new List<Penztargep>();

        /// <summary>
        /// Tax number read from the NavAdoszam setting. It stays empty until the first query runs,
        /// and a missing setting leaves it null, which every query then sends as an empty string.
        /// </summary>
        private string adoszam = "";

        public BeolvasasPenztargep()
        {
            InitializeComponent();
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            // Sized at 95 percent of the primary screen, e.g. 1920 by 1080 gives 1824 by 1026.
            Width = SystemParameters.PrimaryScreenWidth * 0.95;
            Height = SystemParameters.PrimaryScreenHeight * 0.95;

            Loaded += delegate { MoveFocus(new TraversalRequest(FocusNavigationDirection.First)); };

            // The hook needs a native window handle, which exists only once SourceInitialized
            // fires.
            this.SourceInitialized += (s, e) =>
            {
                IntPtr ptr = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                HwndSource.FromHwnd(ptr).AddHook(new HwndSourceHook(WindowProc));
            };

            MinimizeButton.Click += (s, e) => { WindowState = WindowState.Minimized; };

            // Handlers run in the order they were added, so this toggle runs before the icon
            // handler below reads the new state.
            MaximizeButton.Click += (s, e) => { WindowState = (WindowState == WindowState.Normal) ? WindowState.Maximized : WindowState.Normal; };

            MaximizeButton.Click += (a, b) =>
            {
                // Picks the icon from the state that the previous handler has just set.
                MaxImage.Source = this.WindowState == System.Windows.WindowState.Maximized ? new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));

                this.MinimizeButton.Visibility = Visibility.Visible;

                this.wingombok.Margin = new Thickness(0, 0, 0, 0);
            };

            this.CloseButton.Click += ((s, e) => { this.Close(); });

            // Style dictionary chosen by the user's preference; clearing first leaves only one
            // style set merged.
            ResourceDictionary resourceDictionary = new ResourceDictionary
            {
                Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute)
            };
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(resourceDictionary);
            // Resource references rather than fixed brushes, so the border and title follow the
            // key in whichever dictionary is merged.
            windowsborder.SetResourceReference(BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(BackgroundProperty, userPrefs.Alapszin);

            // Based on the close button's current style, so only the hover background is added to
            // it.
            Style bStyle = new Style(typeof(System.Windows.Controls.Button), this.CloseButton.Style);

            Trigger trigger = new Trigger()
            {
                Property = System.Windows.Controls.Button.IsMouseOverProperty,
                Value = true,
            };

            // FindResource runs after the dictionary is merged; looking the key up before that
            // would not find it and would throw.
            trigger.Setters.Add(new Setter(System.Windows.Controls.Button.BackgroundProperty, this.FindResource(userPrefs.VilagosAlaszin)));
            bStyle.Triggers.Add(trigger);
            CloseButton.Style = bStyle;

            viewModel = new Model.ViewModel()
            {
                FontSize = UserPreferences.BetuMeret
            };

            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!backgroundWorker.IsBusy) // ha nem fut a beolvasás, elindítjuk
            {
                backgroundWorker.RunWorkerAsync();
            }
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
        }

        /// <summary>
        /// Runs on the UI thread once the worker ends, so it can touch the grid. It then detaches
        /// both handlers and disposes the worker, so this load happens once per window.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Alaplekerdezes();
            backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
            backgroundWorker.DoWork -= new DoWorkEventHandler(DoWork);
            backgroundWorker.Dispose();
        }

        private void Alaplekerdezes()
        {
            MainWindow.Cursors_Wait();
            DataGridAdat.Clear();
            // Value of the first matching setting, or null when none exists.
            adoszam = _context.AlapBeallitas
                .Where(x => x.Megnevezes == "NavAdoszam")
                .Select(x => x.Ertek)
                .FirstOrDefault();
            // NapiForgalom is computed in SQL as the sum of the five tax-rate totals rather than
            // read from its column; e.g. totals 1000, 500, 0, 0 and 200 give 1700. Rows come
            // grouped by register number, then in closing-number order.
            DataGridAdat = _context.Database.SqlQuery<Penztargep>(@"SELECT PenztargepId,Kimarad,Adoszam,APNumber,TelephelyNev,ZarasSorszam,Kelt,A_ado_ossz,B_ado_ossz,C_ado_ossz,D_ado_ossz,E_ado_ossz,
            Keszpenz, Bankkartya, Utalvany, NapiForgalom = A_ado_ossz + B_ado_ossz + C_ado_ossz + D_ado_ossz + E_ado_ossz, GongyForgalom  FROM Penztargep where Adoszam = @adoszam order by APNumber, ZarasSorszam",
            new SqlParameter("@adoszam", adoszam ?? "")).ToList();

            // The grid is bound to the list itself; filtering swaps ItemsSource for new lists and
            // leaves this one intact.
            tetelekDataGrid.ItemsSource = DataGridAdat;
            
            MainWindow.Cursors_Null();
        }

        /// <summary>
        /// Copies closings from the staging table into the local table, then deletes old staging
        /// rows and reloads the grid. Everything is limited to the current tax number.
        /// </summary>
        private void AdatImport_Click(object sender, RoutedEventArgs e)
        {
            // For each register, the highest closing number and latest date already in the local
            // table for this tax number.
            List<SegedpPGList> SegedpPGList = _context.Database.SqlQuery<SegedpPGList>(@"SELECT Adoszam,APNumber,max(ZarasSorszam) ZarasSorszam, 
            Max(Kelt) MaxKelt FROM Penztargep where Adoszam = @adoszam GROUP BY Adoszam,APNumber",
            new SqlParameter("@adoszam", adoszam ?? "")).ToList();

            // With no local rows at all, every staged row for this tax number is copied.
            if (SegedpPGList.Count == 0)
            {
                _context.Database.ExecuteSqlCommand(@"
                    INSERT INTO dbo.Penztargep (Kimarad,Adoszam,APNumber,TelephelyNev,ZarasSorszam,Kelt,A_ado_ossz,B_ado_ossz,C_ado_ossz,D_ado_ossz,E_ado_ossz,
                    Keszpenz, Bankkartya, Utalvany, NapiForgalom, GongyForgalom)
                    SELECT Kimarad,Adoszam,APNumber,TelephelyNev,ZarasSorszam,Kelt,A_ado_ossz,B_ado_ossz,C_ado_ossz,D_ado_ossz,E_ado_ossz,Keszpenz,
                    Bankkartya,Utalvany,NapiForgalom,GongyForgalom FROM[Penztar].[dbo].[Penztargep] 
                    where Adoszam = @adoszam order by Adoszam,APNumber,ZarasSorszam",
                    new SqlParameter("@adoszam", adoszam ?? ""));
            }

            else
            {
                // Each register already present gets only closings numbered above its local
                // maximum. For example, a local maximum of 120 copies 121 onward, so rerunning the
                // import adds no duplicates for that register.
                foreach (var item in SegedpPGList)
                {
                    _context.Database.ExecuteSqlCommand(@"
                    INSERT INTO dbo.Penztargep (Kimarad,Adoszam,APNumber,TelephelyNev,ZarasSorszam,Kelt,A_ado_ossz,B_ado_ossz,C_ado_ossz,D_ado_ossz,E_ado_ossz,
                    Keszpenz, Bankkartya, Utalvany, NapiForgalom, GongyForgalom)
                    SELECT Kimarad,Adoszam,APNumber,TelephelyNev,ZarasSorszam,Kelt,A_ado_ossz,B_ado_ossz,C_ado_ossz,D_ado_ossz,E_ado_ossz,Keszpenz,
                    Bankkartya,Utalvany,NapiForgalom,GongyForgalom FROM[Penztar].[dbo].[Penztargep] 
                    where Adoszam = @adoszam AND APNumber = @apNumber AND  ZarasSorszam > @zarasSorszam order by Adoszam,APNumber,ZarasSorszam",
                    new SqlParameter("@adoszam", adoszam ?? ""),
                    new SqlParameter("@apNumber", item.APNumber ?? ""),
                    new SqlParameter("@zarasSorszam", (object)item.ZarasSorszam ?? ""));
                }

                // Registers with no local rows yet take every staged closing.
                _context.Database.ExecuteSqlCommand(@"
                    INSERT INTO dbo.Penztargep (Kimarad,Adoszam,APNumber,TelephelyNev,ZarasSorszam,Kelt,A_ado_ossz,B_ado_ossz,C_ado_ossz,D_ado_ossz,E_ado_ossz,
                    Keszpenz, Bankkartya, Utalvany, NapiForgalom, GongyForgalom)
                    SELECT s.Kimarad,s.Adoszam,s.APNumber,s.TelephelyNev,s.ZarasSorszam,s.Kelt,s.A_ado_ossz,s.B_ado_ossz,s.C_ado_ossz,s.D_ado_ossz,s.E_ado_ossz,s.Keszpenz,
                    s.Bankkartya,s.Utalvany,s.NapiForgalom,s.GongyForgalom FROM[Penztar].[dbo].[Penztargep] s
                    where s.Adoszam = @adoszam AND NOT EXISTS (SELECT 1 FROM dbo.Penztargep p WHERE p.Adoszam = s.Adoszam AND p.APNumber = s.APNumber)
                    order by s.Adoszam,s.APNumber,s.ZarasSorszam",
                    new SqlParameter("@adoszam", adoszam ?? ""));
            }

            // Maxima are read again after the inserts, so the cutoff below reflects what was just
            // imported.
            List<SegedpPGList> SegedpPGMaxList = _context.Database.SqlQuery<SegedpPGList>(@"SELECT Adoszam,APNumber,max(ZarasSorszam) ZarasSorszam, 
            Max(Kelt) MaxKelt FROM Penztargep where Adoszam = @adoszam GROUP BY Adoszam,APNumber",
            new SqlParameter("@adoszam", adoszam ?? "")).ToList();
            foreach (var item in SegedpPGMaxList)
            {
                // Deletes staged rows of the register dated more than 15 days before its latest
                // local closing, with the cutoff truncated to midnight. For example, a latest Kelt
                // on day 20 at 10:30 removes rows dated before day 5 at 00:00. The newer staged
                // rows remain, and the closing-number check keeps them from being copied twice.
                _context.Database.ExecuteSqlCommand(@"
                Delete FROM[Penztar].[dbo].[Penztargep] 
                where Adoszam = @adoszam AND APNumber = @apNumber AND Kelt < @kelt",
                new SqlParameter("@adoszam", adoszam ?? ""),
                new SqlParameter("@apNumber", item.APNumber ?? ""),
                new SqlParameter("@kelt", item.MaxKelt.AddDays(-15).Date));
            }

            // Reloads so the grid shows the newly imported rows.
            Alaplekerdezes();
            CustomMessageBox.ShowOK("Kész!", "", "Értem");
        }

        private void Kilepes_click(object sender, RoutedEventArgs e)
        {
        }

        private void szures_txt(object sender, KeyEventArgs e)
        {
            // SelectedValue is cast with as, so a value that is not a string acts as no selection.
            string valaszto = Valaszto_cmb.SelectedValue as string;

            // Filtering happens only for the register-number choice; other choices leave the grid
            // unchanged.
            if (valaszto != null && valaszto == "PénztárgépSzám")
            {
                // Each key press filters the full loaded list afresh, so filters do not stack;
                // Contains is case-sensitive.
                tetelekDataGrid.ItemsSource = DataGridAdat.Where(item => item.APNumber.Contains(textBoxszures.Text)).ToList();
            }
        }

        private void Valaszto_cmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while the XAML is still loading, before the text box is
            // ready, and the guard skips that call.
            if (!IsLoaded || !Valaszto_cmb.IsLoaded)
            {
                return;
            }

            textBoxszures.Text = "";

        }

        /// <summary>
        /// Writes every row of DataGridAdat to an xlsx file the user chooses: a client-name line, a
        /// header row, then one row per closing.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog()
            {
                Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*",
                Title = "Excel File mentése"
            };

            if (dialog.ShowDialog() == true)
            {
                using (ExcelPackage excel = new ExcelPackage())
                {
                    var worksheet = excel.Workbook.Worksheets.Add("PénztárgépAdatok");
                    // Row 1 holds the client name and row 2 the headers. Both rows are taller and
                    // bold, and row 2 is also centered.
                    worksheet.DefaultRowHeight = 12.75;
                    worksheet.Row(1).Height = 20;
                    worksheet.Row(1).Style.Font.Bold = true;
                    worksheet.Row(2).Height = 20;
                    worksheet.Row(2).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    worksheet.Row(2).Style.Font.Bold = true;

                    // Client name is taken from the saved answer to that question, or an empty
                    // string when no such record exists.
                    worksheet.Cells[1, 1].Value = "Ügyfél neve: " + (_context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault().DataResponse : "");
                    // The column order here must match the cell indexes in the loop below.
                    worksheet.Cells[2, 1].Value = "PGSzáma";
                    worksheet.Cells[2, 2].Value = "TelephelyNév";
                    worksheet.Cells[2, 3].Value = "ZárásSorszám";
                    worksheet.Cells[2, 4].Value = "Kelt";
                    worksheet.Cells[2, 5].Value = "5%";
                    worksheet.Cells[2, 6].Value = "18%";
                    worksheet.Cells[2, 7].Value = "27%";
                    worksheet.Cells[2, 8].Value = "AJT";
                    worksheet.Cells[2, 9].Value = "TAM";
                    worksheet.Cells[2, 10].Value = "Készpénz";
                    worksheet.Cells[2, 11].Value = "Bankkártya";
                    worksheet.Cells[2, 12].Value = "Utalvány";
                    worksheet.Cells[2, 13].Value = "NapiForgalom";

                    // Data starts under the two heading rows.
                    var startRow = 3;

                    foreach (var item in DataGridAdat.ToList())
                    {
                        worksheet.Cells[startRow, 1].Value = item.APNumber;
                        worksheet.Cells[startRow, 2].Value = item.TelephelyNev;
                        worksheet.Cells[startRow, 3].Value = item.ZarasSorszam;
                        worksheet.Cells[startRow, 4].Value = item.Kelt;
                        worksheet.Cells[startRow, 5].Value = item.A_ado_ossz;
                        worksheet.Cells[startRow, 6].Value = item.B_ado_ossz;
                        worksheet.Cells[startRow, 7].Value = item.C_ado_ossz;
                        worksheet.Cells[startRow, 8].Value = item.D_ado_ossz;
                        worksheet.Cells[startRow, 9].Value = item.E_ado_ossz;
                        worksheet.Cells[startRow, 10].Value = item.Keszpenz;
                        worksheet.Cells[startRow, 11].Value = item.Bankkartya;
                        worksheet.Cells[startRow, 12].Value = item.Utalvany;
                        worksheet.Cells[startRow, 13].Value = item.NapiForgalom;
                        startRow++;
                    }

                    // startRow now points one past the last data row. For example, with 2
                    // closings, rows 3 and 4 hold data and the ranges run to row 5. Columns E to M
                    // get thousands separators, and column D gets a date format.
                    worksheet.Cells["E3:M" + startRow].Style.Numberformat.Format = "#,##0";
                    worksheet.Cells["D3:D" + startRow].Style.Numberformat.Format = "yyyy-mm-dd";
                    // Freezes the two heading rows so they stay visible while scrolling.
                    worksheet.View.FreezePanes(3, 1);
                    worksheet.Cells["A2:M" + startRow].AutoFitColumns();

                    var path = dialog.FileName;


                    try
                    {
                        // An existing file is replaced, and any IO error is shown to the user
                        // rather than propagated.
                        if (File.Exists(path))
                            File.Delete(path);
                        File.Create(path).Close();
                        File.WriteAllBytes(path, excel.GetAsByteArray());

                        CustomMessageBox.ShowOK("Kész!", "", "Értem");
                    }
                    catch (Exception h)
                    {
                        CustomMessageBox.ShowOK(h.Message, "", "Rendben");
                    }
                    excel.Dispose();
                }
            }
        }

        /// <summary>
        /// Keeps only the current column's cell from each copied row. The cell is found by its
        /// display position, so reordered columns still copy the visible one.
        /// </summary>
        private void DataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {

            var cell = e.ClipboardRowContent[this.tetelekDataGrid.CurrentCell.Column.DisplayIndex];
            e.ClipboardRowContent.Clear();
            e.ClipboardRowContent.Add(cell);

        }

        /// <summary>
        /// Opens the help page through the shell's default handler.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.sugo.example");
        }

        private void DisplayPopup(object sender, RoutedEventArgs e)
        {
            helpPopup.IsOpen = true;
        }

        private void Popup_bezar(object sender, RoutedEventArgs e)
        {
            helpPopup.IsOpen = false;
        }

        /// <summary>
        /// Adds the message hook once the template is applied, using the window's current native
        /// handle.
        /// </summary>
        public override void OnApplyTemplate()
        {
            IntPtr ptr = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(ptr).AddHook(new HwndSourceHook(WindowProc));
        }

        /// <summary>
        /// Hook for the frameless window that sets the maximized geometry and keeps the size at or
        /// above MinWidth and MinHeight. It returns zero in every case, and handled is set only
        /// when it has rewritten the message data.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0024: //WM_GETMINMAXINFO
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                case 0x0046: //WM_WINDOWPOSCHANGING
                    {
                        // Reads the proposed position and size that Windows passes in lParam.
                        WINDOWPOS wp = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                        // When SWP_NOMOVE is set (the window is not being moved), the message is left
                        // to default handling.
                        if ((wp.flags & (int)SWP.NOMOVE) != 0)
                        {
                            return IntPtr.Zero; //SWP_NOMOVE
                        }

                        Window wnd = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                        if (wnd == null)
                        {
                            return IntPtr.Zero;
                        }

                        bool changedPos = false;

                        // Proposed sizes below the minimum are raised to it, e.g. cx 300 with
                        // MinWidth 800 becomes 800; the double minimums are truncated to int.
                        double temp = MinWidth;
                        if (wp.cx < temp) { wp.cx = (int)temp; changedPos = true; }
                        temp = MinHeight;
                        if (wp.cy < temp) { wp.cy = (int)temp; changedPos = true; }

                        // When no size changed, the message is left to default handling.
                        if (!changedPos)
                        {
                            return IntPtr.Zero;
                        }

                        // Writes the changed size back into the caller's structure so Windows uses
                        // it.
                        Marshal.StructureToPtr(wp, lParam, true);
                        handled = true;
                    }
                    break;
            }
            return (IntPtr)0;
        }

        /// <summary>
        /// Makes a maximized window fill the work area of the monitor it is nearest to, rather than
        /// the whole monitor.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // Nearest monitor, so a window lying partly off-screen still gets one.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // The maximized position is relative to the monitor's origin; e.g. a work area
                // starting 40 pixels right of the monitor's left edge gives x 40. The maximized
                // size is the work area's width and height.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }
            // Written back even when no monitor was found, which leaves the original values in
            // place.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Sequential layout so it matches the native POINT used inside MINMAXINFO.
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
        /// Declared as a class so it is passed by reference to GetMonitorInfo, which fills it in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// GetMonitorInfo requires cbSize to hold the structure's size before the call.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));

            public RECT rcMonitor;

            public RECT rcWork;

            public int dwFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// All-zero rectangle, used by ToString to detect the empty case.
            /// </summary>
            public static readonly RECT Empty = new RECT();

            public int Width
            {
                get { return Math.Abs(right - left); }  // Abs needed for BIDI OS
            }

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

            public bool IsEmpty
            {
                get
                {
                    // Empty when it has no positive width or height, which includes inverted
                    // edges.
                    return left >= right || top >= bottom;
                }
            }
            public override string ToString()
            {
                // == compares all four edges.
                if (this == RECT.Empty)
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

            public override int GetHashCode()
            {
                // Adds the four edges' hashes, so rectangles that are equal under == always get
                // equal hashes.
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

        /// <summary>
        /// Field order follows the native WINDOWPOS structure that WindowProc reads and writes
        /// through lParam; a C# struct is laid out sequentially by default.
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
        /// WmGetMinMaxInfo changes only the maximized position and size; the other fields pass
        /// through as Windows supplied them.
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
        /// Fills the caller's MONITORINFO with the monitor's full and work rectangles.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Caches the HwndSource of the sender's visual for ResizeWindow.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual(sender as Visual) as HwndSource;
        }

        /// <summary>
        /// Sends WM_SYSCOMMAND with 61440 plus the direction value, e.g. BottomRight gives 61448;
        /// it depends on hwndSource having been set.
        /// </summary>
        private void ResizeWindow(ResizeDirection direction)
        {
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        /// <summary>
        /// These values from 1 to 8 are added to the system-command code in ResizeWindow.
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
        /// Flag bits of WINDOWPOS.flags; WindowProc tests NOMOVE.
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
        /// Clears the flag on MainWindow and disposes the context shared by all queries here before
        /// the base handler runs.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            MainWindow.PenztargepekLekerdezese = false;
            _context.Dispose();
            base.OnClosed(e);
        }
    }
}
