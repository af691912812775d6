/*
 * Balance-sheet query window logic: it exports the computed balance lines to a two-sheet Excel
 * workbook, hooks window messages to keep a minimum size and fit the maximized window to its
 * monitor, derives a materiality threshold from saved answers, and loads, clears or deletes ledger
 * and saved balance data. All database work goes through the shared _context, which OnClosed
 * disposes, so no handler can run after the window closes. Lenyegesseg and kodok carry the
 * materiality result into MerlegOsszeallitas. hwndSource must be set by InitializeWindowSource
 * before ResizeWindow can send its message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using ExcelDataReader;
using Ixnenex.Model;
using Ixnenex;
using DocumentFormat.OpenXml;
using System.Windows.Media.Effects;
using System.Printing;
using System.Drawing.Drawing2D;
using Microsoft.Win32.TaskScheduler;
using System.Drawing;
using System.Security.Cryptography.Pkcs;
using Microsoft.Web.WebView2.Core;
using System.Web.UI;
using OfficeOpenXml.Table;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace Ixnenex
{
    public partial class Lekerdezes_Merleg : Window
    {
        private void Excel_export(object sender, RoutedEventArgs e)
        {
            // Nothing is built or written unless the user confirms a target file in the save
            // dialog.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            dlg.Title = "Excel File mentése";
            if (dlg.ShowDialog() == true)
            {
                string merlegTipus = "Éves Beszámoló";
                // MerlegTipus 1 selects the simplified report, which changes both the sheet title
                // here and the source list and bold rules below.
                if (MainWindow.MerlegTipus == 1)
                {
                    merlegTipus = "Egyszerűsített éves Beszámoló";
                }
                var excelpack = new OfficeOpenXml.ExcelPackage();
                var ws = excelpack.Workbook.Worksheets.Add(merlegTipus);
                ws.DefaultRowHeight = 12.75;
                ws.Row(1).Height = 20;
                ws.Row(1).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                ws.Row(1).Style.Font.Bold = true;
                ws.Cells[1, 1].Value = Felvitel_Cegek.SelectedUgyfel;
                // The period label goes in column 4 so it stays clear of the client name in column
                // 1.
                ws.Cells[1, 4].Value = "Időszak: " + kezdo_datum.ToString() + " - " + zaro_datum.ToString() + "";

                ws.Cells[2, 1].Value = "Sorszám";
                ws.Cells[2, 2].Value = "Tételsor megnevezése";
                ws.Cells[2, 3].Value = "Tárgyév (Ezer)";
                ws.Cells[2, 4].Value = "Tartozik";
                ws.Cells[2, 5].Value = "Követel";
                ws.Cells[2, 6].Value = "Egyenleg";
                ws.Cells[2, 7].Value = "Átkönyvelés (Ft)";

                // Rows 1 and 2 hold the title and column headers, so data starts at row 3.
                int rowindex = 3;

                if (MainWindow.MerlegTipus == 0)
                {
                    // Lines are ordered by the first character of Merlegkod descending, then by
                    // Merlegsor. For example, every code starting with "P" comes before any
                    // starting with "E", whatever their line numbers.
                    foreach (MerlegSorok item in Osszesitett.OrderByDescending(x => x.Merlegkod.Substring(0, 1)).ThenBy(y => y.Merlegsor).ToList())
                    {
                        ws.Cells[rowindex, 1].Value = item.Merlegsor;
                        ws.Cells[rowindex, 2].Value = item.MerlegSorNev;
                        ws.Cells[rowindex, 3].Value = item.EgyenlegE;
                        ws.Cells[rowindex, 4].Value = item.Tartozik;
                        ws.Cells[rowindex, 5].Value = item.Kovetel;
                        ws.Cells[rowindex, 6].Value = item.EgyenlegHUF;
                        ws.Cells[rowindex, 7].Value = item.ElozoEv;

                        // A row is bolded when its name contains "sor" anywhere or one of the
                        // listed heading prefixes. The ordinal Contains check is case sensitive,
                        // so "Sor" does not match.
                        if (item.MerlegSorNev.Contains("sor") || item.MerlegSorNev.Contains("I. Értékesítés") || item.MerlegSorNev.Contains("II. Aktivált") || item.MerlegSorNev.Contains("III. EGYÉB")
                            || item.MerlegSorNev.Contains("IV. Anyag") || item.MerlegSorNev.Contains("V. Szem") || item.MerlegSorNev.Contains("A. ÜZEMI") || item.MerlegSorNev.Contains("VIII. PÉNZÜGYI")
                            || item.MerlegSorNev.Contains("IX. PÉNZÜGYI") || item.MerlegSorNev.Contains("C. ADÓZÁS") || item.MerlegSorNev.Contains("D. ADÓZOTT"))
                        {
                            // Names containing "Hátra" stay plain even when they match a heading
                            // rule above.
                            if (!item.MerlegSorNev.Contains("Hátra"))
                            {
                                ws.Row(rowindex).Style.Font.Bold = true;
                            }
                        }
                        rowindex++;
                    }
                }
                if (MainWindow.MerlegTipus == 1)
                {
                    // Same layout as the full report, but filled from Osszesitettx and bolded by
                    // the simplified report's own headings.
                    foreach (MerlegSorok item in Osszesitettx.OrderByDescending(x => x.Merlegkod.Substring(0, 1)).ThenBy(y => y.Merlegsor).ToList())
                    {
                        ws.Cells[rowindex, 1].Value = item.Merlegsor;
                        ws.Cells[rowindex, 2].Value = item.MerlegSorNev;
                        ws.Cells[rowindex, 3].Value = item.EgyenlegE;
                        ws.Cells[rowindex, 4].Value = item.Tartozik;
                        ws.Cells[rowindex, 5].Value = item.Kovetel;
                        ws.Cells[rowindex, 6].Value = item.EgyenlegHUF;
                        ws.Cells[rowindex, 7].Value = item.ElozoEv;
                        if (item.MerlegSorNev.Contains("sor") || item.MerlegSorNev.Contains("C. Aktív") || item.MerlegSorNev.Contains("D. Saját") || item.MerlegSorNev.Contains("E. Cél")
                            || item.MerlegSorNev.Contains("G. Pas") || item.MerlegSorNev.Contains("A. ÜZEMI") || item.MerlegSorNev.Contains("B. PÉNZ") || item.MerlegSorNev.Contains("C. ADÓZÁS")
                            || item.MerlegSorNev.Contains("D. ADÓZOTT"))
                        {
                            if (!item.MerlegSorNev.Contains("Hátra"))
                            {
                                ws.Row(rowindex).Style.Font.Bold = true;
                            }
                        }
                        rowindex++;
                    }
                }

                // rowindex is one past the last data row, so with 10 lines (rows 3 to 12) the
                // range is C3:F13. Column 7 keeps the default number format.
                ws.Cells["C3:F" + rowindex.ToString()].Style.Numberformat.Format = "#,##0";

                // FreezePanes(3, 1) keeps rows 1 and 2 visible while scrolling and freezes no
                // columns.
                ws.View.FreezePanes(3, 1);

                ws.Column(1).Width = 5;
                // AutoFit runs after the cells are filled, so the column is sized to the longest
                // line name written above.
                ws.Column(2).AutoFit();
                ws.Column(3).Width = 16;
                ws.Column(4).Width = 16;
                ws.Column(5).Width = 16;
                ws.Column(6).Width = 16;
                ws.Column(7).AutoFit();


                // The second sheet lists the ledger detail behind each balance line, sorted the
                // same way as the first sheet.
                var ws1 = excelpack.Workbook.Worksheets.Add("Mérlegtételek tartalma");
                ws1.DefaultRowHeight = 12.75;
                ws1.Row(1).Height = 20;
                ws1.Row(1).Style.Font.Bold = true;
                ws1.Row(2).Height = 20;
                ws1.Row(2).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                ws1.Row(2).Style.Font.Bold = true;
                ws1.Cells[1, 1].Value = Felvitel_Cegek.SelectedUgyfel;
                ws1.Cells[1, 2].Value = "Időszak: " + kezdo_datum.ToString() + " - " + zaro_datum.ToString() + "";
                ws1.Cells[2, 1].Value = "MérlegSor/FőkönyviSzám";
                ws1.Cells[2, 2].Value = "Tartozik";
                ws1.Cells[2, 3].Value = "Követel";
                ws1.Cells[2, 4].Value = "Egyenleg";
                ws1.Cells[2, 5].Value = "Egyenleg(ezer)";
                int rowindex1 = 3;
                foreach (MerlegSorok item in Merlegtetel_tartalma.OrderByDescending(x => x.Merlegkod.Substring(0, 1)).ThenBy(y => y.Merlegsor).ToList())
                {
                    ws1.Cells[rowindex1, 1].Value = item.Fokszam;
                    ws1.Cells[rowindex1, 2].Value = item.Tartozik;
                    ws1.Cells[rowindex1, 3].Value = item.Kovetel;
                    ws1.Cells[rowindex1, 4].Value = item.EgyenlegHUF;
                    ws1.Cells[rowindex1, 5].Value = item.EgyenlegE;

                    // Rows with Tipus 0 are bolded to set them apart from the detail rows.
                    if (item.Tipus == 0)
                    {
                        ws1.Row(rowindex1).Style.Font.Bold = true;
                    }
                    rowindex1++;
                }

                // Ft amounts get two decimals, while the thousands column in E is shown as whole
                // numbers.
                ws1.Cells["B3:D" + rowindex1.ToString()].Style.Numberformat.Format = "#,##0.00";
                ws1.Cells["E3:E" + rowindex1.ToString()].Style.Numberformat.Format = "#,##0";

                // The filter range starts at header row 2, so each header cell gets a filter
                // dropdown.
                ws1.Cells["A2:E" + rowindex1.ToString()].AutoFilter = true;

                ws1.View.FreezePanes(3, 1);
                ws1.Column(1).Width = 70;
                ws1.Column(2).Width = 17;
                ws1.Column(3).Width = 17;
                ws1.Column(4).Width = 17;
                ws1.Column(5).Width = 17;

                string strPath = dlg.FileName;
                try
                {
                    // An existing file is deleted and recreated empty before the package bytes are
                    // written. Any IO error along the way is shown in a message box instead of
                    // ending the handler.
                    if (File.Exists(strPath))
                        File.Delete(strPath);
                    File.Create(strPath).Close();
                    File.WriteAllBytes(strPath, excelpack.GetAsByteArray());
                }
                catch (Exception ex)
                {

                    CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                }
                // The package is disposed whether or not the write succeeded, because the catch
                // does not leave the method.
                excelpack.Dispose();
            }



            CustomMessageBox.ShowOK("Kész!", "", "Rendben");
        }
        private void Atsorolas_click(object sender, RoutedEventArgs e)
        {
            // While MainWindow.AtsorolasOpen is true, clicks open no second reclassification
            // window. The flag is set just before Show.
            if (!MainWindow.AtsorolasOpen)
            {
                FelvitelAtsorolas adatlap = new FelvitelAtsorolas();

                adatlap.ShowInTaskbar = true;
                adatlap.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                MainWindow.AtsorolasOpen = true;
                adatlap.Show();
            }
        }

        public override void OnApplyTemplate()
        {
            // The window handle is taken from WindowInteropHelper so WindowProc can see native
            // messages before WPF handles them.
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(WindowProc);
        }

        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // 0x0024 is WM_GETMINMAXINFO. It is marked handled after WmGetMinMaxInfo rewrites
                // the maximize bounds.
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                // 0x0046 is WM_WINDOWPOSCHANGING. Changes that do not move the window (SWP_NOMOVE,
                // 0x0002, set) are passed through unchanged.
                case 0x0046:
                    WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    // A move-only change that still carries a size is returned early as well, so
                    // the size check applies only when the window moves.
                    if ((pos.flags & 0x0002) != 0)
                        return IntPtr.Zero;
                    var source = HwndSource.FromHwnd(hwnd);
                    if (source == null || source.RootVisual == null)
                        return IntPtr.Zero;
                    bool fixx = false;
                    // Any width or height below MinWidth or MinHeight is raised to it. For
                    // example, with MinWidth 800 a drag to cx 600 becomes 800 and is written back.
                    if (pos.cx < MinWidth) { pos.cx = (int)MinWidth; fixx = true; }
                    if (pos.cy < MinHeight) { pos.cy = (int)MinHeight; fixx = true; }
                    // When no dimension had to be raised, the message is left to default
                    // processing.
                    if (!fixx)
                        return IntPtr.Zero;
                    // The corrected WINDOWPOS is copied back into the caller's buffer, so Windows
                    // applies the clamped size.
                    Marshal.StructureToPtr(pos, lParam, true);
                    handled = true;
                    break;
            }
            return (IntPtr)0;
        }
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            // Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // MONITOR_DEFAULTTONEAREST returns the monitor nearest the window even when the window
            // lies off every screen, so the zero check rarely skips.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // The maximize position is the work area's offset inside its monitor. For example,
                // with a 40 px taskbar on the left, rcWork.left 40 minus rcMonitor.left 0 gives x
                // 40.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                // The maximize size is the work-area size, so a maximized window does not cover
                // the taskbar.
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            // The structure is always written back, unchanged when no monitor was found.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Initializes a new source object for resizing, based on the window that contains the sender object.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            // The source is taken from the visual that raised the event, so the handler must be
            // attached to an element inside this window.
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        /// <summary>
        /// Begins resizing the window, by sending the associated message to the hwndSource object.
        /// </summary>
        private void ResizeWindow(ResizeDirection direction)
        {
            // 61440 is SC_SIZE. Adding the direction's integer value to it with WM_SYSCOMMAND
            // starts a system sizing loop from that edge or corner.
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        private void chkLenyeg_Click(object sender, RoutedEventArgs e)
        {
            // The materiality view is on tab index 1, so it is selected before any check can
            // return.
            MerlegTabControl.SelectedIndex = 1;

            // A saved annual report (MTipus '1') with line Msor_e133 must exist first. A count of
            // zero stops the handler with a prompt.
            if (_context.Database.SqlQuery<int>("SELECT Count([MEvszam]) FROM MentettMerleg where MTipus = '1' and MMerlegkod = 'Msor_e133'").FirstOrDefault() == 0)
            {
                CustomMessageBox.ShowOK("Kérem, hogy előbb mentse el Éves beszámolót.", "", "Rendben");
                return;
            }
            // The threshold is computed only while Lenyegesseg equals zero. A nonzero value found
            // earlier is reused without querying again.
            if (Lenyegesseg == 0)
            {
                decimal osszeg = 0;
                decimal osszegx = 0;


                // SQL strips non-breaking spaces and turns commas into dots before parsing, so a
                // stored "1 234,5" reaches decimal.Parse as "1234.5". A null response becomes "0".
                foreach (var item in _context.Database.SqlQuery<File_mentes>(@"
            Select Id,MunkaProgId,Data,DocType, CAST(ISNULL(Replace(Replace(DataResponse, NCHAR(160),''),',','.'), 0) AS Nvarchar) DataResponse, DataQuestion,IgenValasz,MegjLatszik,Type1,Path,OriginalName,Ext,Kelt From File_mentes 
            where MunkaProgId = -1 and DataQuestion like 'Végrehajtási lényegesség értéke%'").ToList())
                {
                    // Answers whose question contains "zetes" go to osszeg and all others go to
                    // osszegx. Later rows overwrite earlier ones in the same bucket.
                    if (item.DataQuestion.Contains("zetes"))
                    {
                        if (!string.IsNullOrEmpty(item.DataResponse))
                            osszeg = decimal.Parse(item.DataResponse, CultureInfo.InvariantCulture);

                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(item.DataResponse))
                            osszegx = decimal.Parse(item.DataResponse, CultureInfo.InvariantCulture);
                    }
                }

                // With both values zero no threshold exists, so the user is told and nothing is
                // filtered.
                if (osszegx == 0 && osszeg == 0)
                {
                    CustomMessageBox.ShowOK("Nincs megadva a lényegesség.", "", "Rendben");
                    return;
                }

                else
                    Lenyegesseg = osszegx != 0 ? osszegx : osszeg;

                aktualYear = MainWindow.aktualYear;

                // kodok collects each balance code from the year's MTipus '2' rows whose absolute
                // thousands balance is strictly above the threshold. With a threshold of 500, -600
                // qualifies but 500 does not. Grouping keeps each code once.
                kodok = _context.Database.SqlQuery<string>("Select MMerlegkod From MentettMerleg where MTipus = '2' and MEvszam = {0} and (ABS(MEgyenlegE) > {1}) group by MMerlegkod",
                    aktualYear ?? string.Empty, Lenyegesseg.Value).ToList();
            }

            // The tab index was set to 1 at the top, so MerlegOsszeallitas rebuilds the view using
            // the new kodok.
            if (MerlegTabControl.SelectedIndex == 1)
            {
                MerlegOsszeallitas();
            }


        }


        protected override void OnClosed(EventArgs e)
        {
            // The open flag is cleared and the shared context disposed. After this, no handler
            // here can query the database.
            MainWindow.MerlegOpen = false;
            _context.Dispose();
            base.OnClosed(e);
        }

        private void FokTorles_click(object sender, RoutedEventArgs e)
        {
            // Answering No leaves both the imported and the main ledger tables untouched.
            if (CustomMessageBox.ShowYesNo("Biztosan törölni szeretné az Excelből importált főkönyvet?", "", "Igen", "Nem") == MessageBoxResult.No)
            {
                return;
            }
            // All FokIdeigl and Fokonyv rows are removed and committed in one SaveChanges.
            var eredeti = _context.FokIdeigl.ToList();
            _context.FokIdeigl.RemoveRange(eredeti);
            var eredetix = _context.Fokonyv.ToList();
            _context.Fokonyv.RemoveRange(eredetix);
            _context.SaveChanges();
            // ItemsSource is cleared before reassigning so the grid reloads from the now empty
            // table.
            ExcelFokDg.ItemsSource = null;
            var targyevesfokok = _context.FokIdeigl.ToList();
            ExcelFokDg.ItemsSource = targyevesfokok;

        }

        private void FokMasolas_click(object sender, RoutedEventArgs e)
        {

            // A year must be typed before importing. Nothing is read or deleted until it is
            // present.
            if (string.IsNullOrEmpty(ExcelFkEv.Text))
            {
                CustomMessageBox.ShowOK("Adja meg, hogy melyik évre vonatkozik a főkönyvi kivonat.", "", "Rendben");
                return;
            }
            // The clipboard is read before the old rows are deleted, and each import replaces the
            // whole temporary table.
            var clipboardData = GetExcelClipboardData();
            var eredeti = _context.FokIdeigl.ToList();
            _context.FokIdeigl.RemoveRange(eredeti);
            // Deletion is committed on its own before the new rows are added and saved in a second
            // SaveChanges.
            _context.SaveChanges();
            List<FokIdeigl> mentfokok = new List<FokIdeigl>();
            foreach (var item in clipboardData)
            {
                // The balance is copied from EgyenlegHUF, debit minus credit.
                mentfokok.Add(new FokIdeigl
                {
                    fk = item.Fokszam,
                    fkn = item.Foknev,
                    t = item.Tartozik,
                    k = item.Kovetel,
                    e = item.EgyenlegHUF
                });


            }

            _context.FokIdeigl.AddRange(mentfokok);
            _context.SaveChanges();
            ExcelFokDg.ItemsSource = null;
            var targyevesfokok = _context.FokIdeigl.ToList();
            ExcelFokDg.ItemsSource = targyevesfokok;
        }

        public static List<MerlegSorokExcel> GetExcelClipboardData()
        {

            // Returns an empty list when the clipboard holds no text.
            var products = new List<MerlegSorokExcel>();

            if (Clipboard.ContainsText())
            {
                string clipboardText = Clipboard.GetText();
                // Both Windows and Unix line endings are split, and blank lines are dropped.
                var lines = clipboardText.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in lines)
                {

                    var fields = line.Split('\t');
                    // Lines with fewer than four tab-separated fields are skipped and extra fields
                    // are ignored. A header row with four fields still passes, with zero amounts.
                    // For example, "311\tBank\t1 000\t250" gives Tartozik 1000 and Kovetel 250.
                    if (fields.Length >= 4)
                    {
                        var product = new MerlegSorokExcel
                        {
                            Fokszam = fields[0],
                            Foknev = fields[1],
                            Tartozik = ConvertToDecimal(fields[2]),
                            Kovetel = ConvertToDecimal(fields[3])
                        };
                        // The balance is debit minus credit, so the example above gives 750.
                        product.EgyenlegHUF = product.Tartozik - product.Kovetel;
                        products.Add(product);
                    }
                }

            }

            return products;
        }

        private static decimal? ConvertToDecimal(string input)
        {
            // Blank or whitespace-only cells count as 0 instead of null.
            if (string.IsNullOrWhiteSpace(input))
            {


                return 0;
            }
            else if (decimal.TryParse(input.Replace("\u00A0", "")
                                 .Replace(" ", ""),
                                 System.Globalization.NumberStyles.Any,
                                 System.Globalization.CultureInfo.InvariantCulture,
                                 out decimal result))
            {
                return result;

            }

            // Text that still fails to parse also becomes 0, so a bad cell never stops the import.
            return 0;
        }

        private void MentettMerlegTorl_Click(object sender, RoutedEventArgs e)
        {
            // A selection is required and multiple selection is refused, so exactly one year is
            // deleted per click.
            if (elozoEvekDataGrid.SelectedIndex == -1)
            {
                CustomMessageBox.ShowOK("Kérem jelölje meg azt a Mérleget, amit törölni szeretne.", "", "Rendben");
                return;
            }
            var SelectedItems = elozoEvekDataGrid.SelectedItems;
            if (SelectedItems.Count > 1)
            {
                CustomMessageBox.ShowOK("Csak egy sort jelölhet ki.", "", "Rendben");
                return;
            }
            if (CustomMessageBox.ShowYesNo("Biztosan törölni akarja a kijelölt évhez tartozó összes mérleget? (Csak erre ven lehetőség)", "", "Igen", "Nem") == MessageBoxResult.No)
            {
                return;
            }


            // The delete removes every saved balance type for that year in one parameterized
            // command. A row with an empty year is skipped.
            foreach (var item in SelectedItems)
            {
                var rowView = (EvekSeged)item;
                if (!String.IsNullOrEmpty(rowView.MEvszam))
                {
                    string sqlCommand = " DELETE FROM MentettMerleg where MEvszam = {0}";
                    _context.Database.ExecuteSqlCommand(sqlCommand, rowView.MEvszam);
                }

            }
            // The saved-balance list is reloaded so the deleted year disappears from the grid.
            MentettMerleg();
            CustomMessageBox.ShowOK("Kész!", "", "Rendben");
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised before the window has loaded are ignored, so nothing
            // queries the database during startup.
            if(!this.IsLoaded)
            {
                return;
            }
            // Opening the ledger tab always reloads FokIdeigl from the database, picking up rows
            // saved by other handlers.
            if (ElozmenyFokonyv.IsSelected)
            {
                var targyevesfokok = _context.FokIdeigl.ToList();
                ExcelFokDg.ItemsSource = targyevesfokok;
            }
        }

        private void MoveFocusFirst(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus to the first focusable element in the window's tab order.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }
    }
}
