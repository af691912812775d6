/*
 * Exports the fixed asset selected in the grid to an .xlsx workbook with EPPlus. The click handler
 * reads the asset and its depreciation rows from _context and splits the rows into two lists by
 * Ecs_Tipus. It builds two worksheets with the same eleven-column layout: a header block in rows 1
 * to 5, heading rows 6 and 7, and one data row per record with Elszamolva equal to 2, starting at
 * row 8. The first sheet uses Sztv_ecsszazalek and Maradvanyertek, and the second uses
 * Ado_ecsszazalek and Fejltartalek. The package is then written to the path chosen in a save
 * dialog, replacing any file already there.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Ixnenex.Model;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Ixnenex
{
    /// <summary>
    /// Part of the fixed-asset window; its controls are built in code (InitializeComponent in
    /// TargyiEszkoz.Felulet.cs).
    /// </summary>
    public partial class TargyiEszkoz : Window
    {
        /// <summary>
        /// Click handler for the export button. It runs in this order: check that the grid has
        /// items, ask for a target path, check for a selected row, query the data, build both
        /// sheets in one ExcelPackage, then write the bytes. An empty grid or a cancelled dialog
        /// ends the handler silently. The selection is checked only after the user has picked a
        /// file name.
        /// </summary>
        private void ExcelExport_click(object sender, RoutedEventArgs e)
        {
            // Items.Count counts rows in the grid, not selected rows. A populated grid with no
            // selection still gets past here and reaches the message at the end.
            if (eszkozokDataGrid.Items.Count > 0)
            {
                // The WPF save dialog from Microsoft.Win32. It only returns a path and creates no
                // file itself. The file is written much later, after both sheets are built.
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                // Two filter entries separated by the pipe pairs, label then pattern. The first
                // entry, .xlsx, is the default filter in the dialog.
                dlg.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                dlg.Title = "Excel File mentése";
                // ShowDialog returns a nullable bool. Comparing with true treats both false
                // (cancel or close) and null as "do nothing".
                if (dlg.ShowDialog() == true)
                {
                    // SelectedItem is cast with "as", so no selection, or a selected item that
                    // isn't a TargyiEszkS, gives null. That leads to the else branch with the
                    // "select an asset" message.
                    TargyiEszkS Eszk_sor = eszkozokDataGrid.SelectedItem as TargyiEszkS;
                    if (Eszk_sor != null)
                    {
                        //Aktuális leltározási elem adatai
                        var eszk = _context.TargyiEszk.Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId).FirstOrDefault();
                        //Adatok az aktuális eszközről a sztvhez
                        var eszk_ecs_sztv = _context.TargyiEszkEcsadatok.Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId && x.Ecs_Tipus == 1).ToList();
                        //Adatok az aktuális eszközről az adótvhez
                        var eszk_ecs_adotv = _context.TargyiEszkEcsadatok.Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId && x.Ecs_Tipus == 2).ToList();
                        //Az alap fájl létrehozása
                        ExcelPackage excelPackage = new ExcelPackage();
                        //Első workspace elkészítése
                        ExcelWorksheet oSheet = excelPackage.Workbook.Worksheets.Add("Sztv.EgyediNyilvLap");
                        //Nyomtatási beállítások
                        oSheet.PrinterSettings.PaperSize = ePaperSize.A4;
                        // Landscape A4, centred horizontally. The eleven columns below total 154
                        // character widths, which is wider than a portrait page would comfortably
                        // hold.
                        oSheet.PrinterSettings.Orientation = eOrientation.Landscape;
                        oSheet.PrinterSettings.HorizontalCentered = true;
                        oSheet.PrinterSettings.FitToPage = true;
                        // In Excel page setup, FitToWidth 1 with FitToHeight 0 shrinks the sheet
                        // so every column fits one page width. Rows then flow onto as many pages
                        // as needed. FitToPage must be on for these two values to take effect.
                        oSheet.PrinterSettings.FitToWidth = 1;
                        oSheet.PrinterSettings.FitToHeight = 0;
                        //Oszlopok szélessége
                        oSheet.DefaultRowHeight = 15;
                        // Column widths for A to K. The second sheet repeats the same eleven
                        // values, so a change here needs the matching change there to keep the two
                        // sheets alike.
                        oSheet.Column(1).Width = 7;
                        oSheet.Column(2).Width = 6;
                        oSheet.Column(3).Width = 12;
                        oSheet.Column(4).Width = 24;
                        oSheet.Column(5).Width = 14;
                        oSheet.Column(6).Width = 12;
                        oSheet.Column(7).Width = 14;
                        oSheet.Column(8).Width = 14;
                        oSheet.Column(9).Width = 12;
                        oSheet.Column(10).Width = 14;
                        oSheet.Column(11).Width = 15;
                        //Táblázat alapból
                        oSheet.Row(1).Height = 33;
                        // The title cell spans A to K, the full width of the table. The value is
                        // written to A1, the top-left cell of the merge, because that is the cell
                        // Excel displays for a merged range.
                        oSheet.Cells["A1:K1"].Merge = true;
                        // Alignment and bold are set on the whole row 1 style rather than on the
                        // merged range, so any cell in row 1 shows them.
                        oSheet.Row(1).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        oSheet.Row(1).Style.Font.Bold = true;
                        oSheet.Cells[1, 1].Value = "EGYEDI NYILVÁNTARTÓ LAP";

                        // Row 2 is made taller (42) so a long asset name can wrap inside the
                        // merged C2:H2 block instead of being cut off.
                        oSheet.Row(2).Height = 42;
                        oSheet.Cells["A2:B2"].Merge = true;
                        oSheet.Cells[2, 1].Value = "Megnevezés:";
                        oSheet.Cells["A2:B2"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["C2:H2"].Merge = true;
                        oSheet.Cells["C2:H2"].Style.WrapText = true;
                        // TeNeve goes into C2, the anchor of the C2:H2 merge, so it fills that
                        // whole block.
                        oSheet.Cells[2, 3].Value = eszk.TeNeve;
                        oSheet.Cells["C2:C2"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells[2, 5].Value = "Mennyiség:";
                        oSheet.Cells["G2:G2"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells[2, 6].Value = eszk.TeMennyiseg;
                        oSheet.Cells["H2:H2"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["H2:H2"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        oSheet.Cells["I2:J2"].Merge = true;
                        oSheet.Cells["I2:J2"].Style.WrapText = true;
                        // The label sits in the merged I2:J2 with wrapping on, and the account
                        // number Eszkszla goes in K2, centred.
                        oSheet.Cells[2, 9].Value = "Főkönyvi szám:";
                        oSheet.Cells["I2:I2"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells[2, 11].Value = eszk.Eszkszla;
                        oSheet.Cells["K2:K2"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["K2:K2"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                        oSheet.Row(3).Height = 28;
                        oSheet.Cells["A3:B3"].Merge = true;
                        oSheet.Cells[3, 1].Value = "Leírás módja:";
                        oSheet.Cells["A3:B3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["C3:E3"].Merge = true;
                        oSheet.Cells["C3:E3"].Style.WrapText = true;
                        // The description is built from the depreciation rate and an optional
                        // residual part. Maradvanyertek is nullable and compared with > 0, so null
                        // or zero leaves the suffix off. Example: a rate of 20 and a residual of
                        // 150000 gives "Számviteli tv. szerinti Lineáris, 20% -os leírási kulcs
                        // Maradv.Ért.: 150 000". N0 uses the current culture's group separator, so
                        // the separator shown depends on that culture.
                        oSheet.Cells["C3:E3"].Value = "Számviteli tv. szerinti Lineáris, " + eszk.Sztv_ecsszazalek.ToString() + "% -os leírási kulcs " + (eszk.Maradvanyertek > 0 ? "Maradv.Ért.: " + eszk.Maradvanyertek.Value.ToString("N0"): "");
                        oSheet.Cells["C3:E3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["F3:F3"].Value = "Helység:";
                        oSheet.Cells["F3:F3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["G3:I3"].Merge = true;
                        oSheet.Cells["G3:I3"].Style.WrapText = true;
                        // The site name goes into the merged, wrapping G3:I3. The place value Hely
                        // gets a single cell, K3, labelled in J3.
                        oSheet.Cells["G3:I3"].Value = eszk.Helyseg;
                        oSheet.Cells["G3:I3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["J3:J3"].Value = "Hely:";
                        oSheet.Cells["J3:J3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["K3:K3"].Value = eszk.Hely;
                        oSheet.Cells["K3:K3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

                        oSheet.Row(4).Height = 18;
                        oSheet.Cells["A4:B4"].Merge = true;
                        oSheet.Cells[4, 1].Value = "Biz.szám:";
                        oSheet.Cells["A4:B4"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["C4:E4"].Merge = true;
                        oSheet.Cells["C4:E4"].Value = eszk.TeBizszam;
                        oSheet.Cells["C4:E4"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["F4:G4"].Merge = true;
                        oSheet.Cells["F4:G4"].Value = "Beszerzés dátuma:";
                        // ToShortDateString formats Bekdt with the current culture's short date
                        // pattern. The result is stored as text, not as an Excel date.
                        oSheet.Cells["H4:H4"].Value = eszk.Bekdt.ToShortDateString();
                        oSheet.Cells["H4:H4"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["I4:J4"].Merge = true;
                        oSheet.Cells["I4:J4"].Value = "Aktiválás dátuma:";
                        oSheet.Cells["I4:J4"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        // The activation date is turned into text, all spaces are removed, and the
                        // first ten characters are kept. The aim is to keep the date part and drop
                        // the time. Substring(0, 10) throws ArgumentOutOfRangeException if the
                        // text is shorter than ten characters, and this code is outside the try
                        // block further down.
                        oSheet.Cells["K4:K4"].Value = eszk.Aktivalasdt.ToString().Replace(" ", "").Substring(0, 10);
                        oSheet.Cells["K4:K4"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["K4:K4"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;


                        // Row 5 carries the work number in C5 and the supplier in the wrapping
                        // E5:H5 block.
                        oSheet.Row(5).Height = 18;
                        oSheet.Cells["A5:B5"].Merge = true;
                        oSheet.Cells[5, 1].Value = "Munkaszám:";
                        oSheet.Cells["A5:B5"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells[5, 3].Value = eszk.TeMuSzam;
                        oSheet.Cells["C5:D5"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["E5:F5"].Merge = true;
                        oSheet.Cells[5, 4].Value = "Szállító:";
                        oSheet.Cells["E5:H5"].Merge = true;
                        oSheet.Cells["E5:H5"].Style.WrapText = true;
                        oSheet.Cells["E5:H5"].Value = eszk.Szallito;
                        oSheet.Cells["E5:H5"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["I5:K5"].Merge = true;
                        oSheet.Cells[5, 9].Value = "Gyári szám:";
                        oSheet.Cells["I3:I3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

                        oSheet.Row(6).Height = 18;
                        // Rows 6 and 7 form a two-level heading. Columns A to D are each merged
                        // vertically over both rows. Row 6 groups E to G as gross value and H to J
                        // as depreciation, and row 7 names the increase, decrease and balance
                        // columns under each group.
                        oSheet.Cells["A6:A7"].Merge = true;
                        oSheet.Cells[6, 1].Value = "Darab";
                        oSheet.Cells["A6:A6"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Row(6).Height = 18;
                        oSheet.Cells["B6:B7"].Merge = true;
                        oSheet.Cells[6, 2].Value = "Écs%";
                        oSheet.Cells["B6:B6"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Row(6).Height = 18;
                        oSheet.Cells["C6:C7"].Merge = true;
                        oSheet.Cells[6, 3].Value = "Kelt";
                        oSheet.Cells["C6:C6"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["D6:D7"].Merge = true;
                        oSheet.Cells[6, 4].Value = "Megnevezés";
                        oSheet.Cells["D6:D6"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

                        oSheet.Cells["E6:G6"].Merge = true;
                        oSheet.Cells[6, 5].Value = "Bruttó érték";
                        oSheet.Cells["E6:G6"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        oSheet.Cells["H6:J6"].Merge = true;
                        oSheet.Cells[6, 8].Value = "Értékcsökkenés";
                        oSheet.Cells["H6:J6"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                        oSheet.Row(7).Height = 18;
                        oSheet.Cells[7, 5].Value = "Növekedés";
                        oSheet.Cells[7, 6].Value = "Csökkenés";
                        oSheet.Cells[7, 7].Value = "Egyenleg";
                        oSheet.Cells[7, 8].Value = "Növekedés";
                        oSheet.Cells[7, 9].Value = "Csökkenés";
                        oSheet.Cells[7, 10].Value = "Egyenleg";
                        // K has no group heading in row 6. Its label sits in row 7 only, so row 6
                        // of column K stays empty.
                        oSheet.Cells[7, 11].Value = "Nettó érték";
                        // Data starts at row 8, directly under the two heading rows. The formula
                        // built in the loop depends on this, because it treats 8 as the first data
                        // row.
                        int Sor1 = 8;
                        // Only records with Elszamolva equal to 2 are written. No ordering is
                        // applied, so rows appear in the order the query returned them, and the
                        // running balance in column G follows that order.
                        foreach (var rekord in eszk_ecs_sztv.Where(x=>x.Elszamolva==2).ToList())
                        {
                            oSheet.Cells[Sor1, 1].Value = rekord.Darab;
                            oSheet.Cells[Sor1, 2].Value = rekord.Ecs_kulcs;
                            // The record date is shortened the same way as the activation date:
                            // spaces are removed and ten characters kept. The column therefore
                            // holds text, and it throws if the text is shorter than ten
                            // characters.
                            oSheet.Cells[Sor1, 3].Value = rekord.Datum.ToString().Replace(" ", "").Substring(0, 10);
                            oSheet.Cells[Sor1, 4].Value = rekord.TetelNev;
                            oSheet.Cells[Sor1, 5].Value = rekord.Brutto_ertek_nov;
                            oSheet.Cells[Sor1, 6].Value = rekord.Brutto_ertek_csok;
                            // Gross balance is the previous row's balance plus this row's increase
                            // minus its decrease; for example 500,000 increase and 0 decrease on
                            // the first row gives 500,000.
                            oSheet.Cells[Sor1, 7].Formula = (Sor1 > 8 ? "G" + (Sor1 - 1).ToString() + "+" : "") + "E" + Sor1.ToString() + "-F" + Sor1.ToString();
                            // A zero depreciation increase is written as null, which leaves the
                            // cell empty instead of showing 0. Any non-zero value is written as
                            // is.
                            oSheet.Cells[Sor1, 8].Value = rekord.Ecs_nov == 0 ? null : rekord.Ecs_nov;
                            // Decrease, accumulated depreciation and net value are copied from the
                            // stored record as fixed values. Only column G is computed in the
                            // sheet, so editing E or F in Excel updates G but not J or K.
                            oSheet.Cells[Sor1, 9].Value = rekord.Ecs_csok;
                            oSheet.Cells[Sor1, 10].Value = rekord.Halm_Ecs;
                            oSheet.Cells[Sor1, 11].Value = rekord.Netto_ertek;
                            Sor1++;
                        }
                        // After the loop, Sor1 points one row past the last data row, so it is
                        // stepped back to the last written row. Example: three records fill rows 8
                        // to 10, the loop ends at 11, and Sor1 becomes 10. With no records it
                        // becomes 7, so the formats and borders below cover only the heading
                        // block.
                        Sor1 -= 1;
                        // The thousands-separated number format starts at row 7, which includes
                        // the heading labels. Text cells are not affected by a number format, so
                        // only the numeric data cells in E to K change appearance.
                        oSheet.Cells["E7:K" + Sor1.ToString()].Style.Numberformat.Format = "#,##0";
                        oSheet.Cells["C7:C" + Sor1.ToString()].Style.Numberformat.Format = "yyyy-mm-dd";
                        // Setting each side of the border on the whole A1:K range gives every cell
                        // a thin border on all sides. The result is a full grid over the header
                        // block and the data.
                        oSheet.Cells["A1:K" + Sor1.ToString()].Style.Border.Top.Style = ExcelBorderStyle.Thin;
                        oSheet.Cells["A1:K" + Sor1.ToString()].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                        oSheet.Cells["A1:K" + Sor1.ToString()].Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                        oSheet.Cells["A1:K" + Sor1.ToString()].Style.Border.Left.Style = ExcelBorderStyle.Thin;

                        //Második workspace elkészítése
                        oSheet = excelPackage.Workbook.Worksheets.Add("Adótv.EgyediNyilvLap");
                        //Nyomtatási beállítások
                        oSheet.PrinterSettings.PaperSize = ePaperSize.A4;
                        oSheet.PrinterSettings.Orientation = eOrientation.Landscape;
                        oSheet.PrinterSettings.HorizontalCentered = true;
                        oSheet.PrinterSettings.FitToPage = true;
                        oSheet.PrinterSettings.FitToWidth = 1;
                        // Same print setup as the first sheet: one page wide, as many pages tall
                        // as the rows need.
                        oSheet.PrinterSettings.FitToHeight = 0;
                        //Oszlopok szélessége
                        oSheet.DefaultRowHeight = 15;
                        oSheet.Column(1).Width = 7;
                        oSheet.Column(2).Width = 6;
                        oSheet.Column(3).Width = 12;
                        oSheet.Column(4).Width = 24;
                        oSheet.Column(5).Width = 14;
                        oSheet.Column(6).Width = 12;
                        oSheet.Column(7).Width = 14;
                        oSheet.Column(8).Width = 14;
                        oSheet.Column(9).Width = 12;
                        oSheet.Column(10).Width = 14;
                        oSheet.Column(11).Width = 15;
                        //Táblázat alapból
                        oSheet.Row(1).Height = 33;
                        oSheet.Cells["A1:K1"].Merge = true;
                        oSheet.Row(1).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        oSheet.Row(1).Style.Font.Bold = true;
                        oSheet.Cells[1, 1].Value = "EGYEDI NYILVÁNTARTÓ LAP";

                        oSheet.Row(2).Height = 42;
                        oSheet.Cells["A2:B2"].Merge = true;
                        oSheet.Cells[2, 1].Value = "Megnevezés:";
                        oSheet.Cells["A2:B2"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["C2:H2"].Merge = true;
                        oSheet.Cells["C2:H2"].Style.WrapText = true;
                        oSheet.Cells[2, 3].Value = eszk.TeNeve;
                        oSheet.Cells["C2:C2"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells[2, 5].Value = "Mennyiség:";
                        oSheet.Cells["G2:G2"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells[2, 6].Value = eszk.TeMennyiseg;
                        oSheet.Cells["H2:H2"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["H2:H2"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        oSheet.Cells["I2:J2"].Merge = true;
                        oSheet.Cells["I2:J2"].Style.WrapText = true;
                        oSheet.Cells[2, 9].Value = "Főkönyvi szám:";
                        oSheet.Cells["I2:I2"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells[2, 11].Value = eszk.Eszkszla;
                        oSheet.Cells["K2:K2"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["K2:K2"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                        oSheet.Row(3).Height = 28;
                        oSheet.Cells["A3:B3"].Merge = true;
                        oSheet.Cells[3, 1].Value = "Leírás módja:";
                        oSheet.Cells["A3:B3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["C3:E3"].Merge = true;
                        oSheet.Cells["C3:E3"].Style.WrapText = true;
                        // This description uses Ado_ecsszazalek and Fejltartalek instead of the
                        // rate and residual used on the first sheet. Fejltartalek is nullable, and
                        // the suffix appears only when it is greater than zero. The fixed opening
                        // text is the same as on the first sheet.
                        oSheet.Cells["C3:E3"].Value = "Számviteli tv. szerinti Lineáris, " + eszk.Ado_ecsszazalek.ToString() + "% -os leírási kulcs " + (eszk.Fejltartalek > 0 ? "Fejl.Tart.: " + eszk.Fejltartalek.Value.ToString("N0") : "");
                        oSheet.Cells["C3:E3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["F3:F3"].Value = "Helység:";
                        oSheet.Cells["F3:F3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["G3:I3"].Merge = true;
                        oSheet.Cells["G3:I3"].Style.WrapText = true;
                        oSheet.Cells["G3:I3"].Value = eszk.Helyseg;
                        oSheet.Cells["G3:I3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["J3:J3"].Value = "Hely:";
                        oSheet.Cells["J3:J3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["K3:K3"].Value = eszk.Hely;
                        oSheet.Cells["K3:K3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

                        oSheet.Row(4).Height = 18;
                        oSheet.Cells["A4:B4"].Merge = true;
                        oSheet.Cells[4, 1].Value = "Biz.szám:";
                        oSheet.Cells["A4:B4"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["C4:E4"].Merge = true;
                        oSheet.Cells["C4:E4"].Value = eszk.TeBizszam;
                        oSheet.Cells["C4:E4"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["F4:G4"].Merge = true;
                        oSheet.Cells["F4:G4"].Value = "Beszerzés dátuma:";
                        oSheet.Cells["H4:H4"].Value = eszk.Bekdt.ToShortDateString();
                        oSheet.Cells["H4:H4"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["I4:J4"].Merge = true;
                        oSheet.Cells["I4:J4"].Value = "Aktiválás dátuma:";
                        oSheet.Cells["I4:J4"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["K4:K4"].Value = eszk.Aktivalasdt.ToString().Replace(" ", "").Substring(0, 10);
                        oSheet.Cells["K4:K4"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["K4:K4"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;


                        oSheet.Row(5).Height = 18;
                        oSheet.Cells["A5:B5"].Merge = true;
                        oSheet.Cells[5, 1].Value = "Munkaszám:";
                        oSheet.Cells["A5:B5"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells[5, 3].Value = eszk.TeMuSzam;
                        oSheet.Cells["C5:D5"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["E5:F5"].Merge = true;
                        oSheet.Cells[5, 4].Value = "Szállító:";
                        oSheet.Cells["E5:H5"].Merge = true;
                        oSheet.Cells["E5:H5"].Style.WrapText = true;
                        oSheet.Cells["E5:H5"].Value = eszk.Szallito;
                        oSheet.Cells["E5:H5"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["I5:K5"].Merge = true;
                        oSheet.Cells[5, 9].Value = "Gyári szám:";
                        oSheet.Cells["I3:I3"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

                        oSheet.Row(6).Height = 18;
                        oSheet.Cells["A6:A7"].Merge = true;
                        oSheet.Cells[6, 1].Value = "Darab";
                        oSheet.Cells["A6:A6"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Row(6).Height = 18;
                        oSheet.Cells["B6:B7"].Merge = true;
                        oSheet.Cells[6, 2].Value = "Écs%";
                        oSheet.Cells["B6:B6"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Row(6).Height = 18;
                        oSheet.Cells["C6:C7"].Merge = true;
                        oSheet.Cells[6, 3].Value = "Kelt";
                        oSheet.Cells["C6:C6"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                        oSheet.Cells["D6:D7"].Merge = true;
                        oSheet.Cells[6, 4].Value = "Megnevezés";
                        oSheet.Cells["D6:D6"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;

                        oSheet.Cells["E6:G6"].Merge = true;
                        oSheet.Cells[6, 5].Value = "Bruttó érték";
                        oSheet.Cells["E6:G6"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                        oSheet.Cells["H6:J6"].Merge = true;
                        oSheet.Cells[6, 8].Value = "Értékcsökkenés";
                        oSheet.Cells["H6:J6"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                        oSheet.Row(7).Height = 18;
                        oSheet.Cells[7, 5].Value = "Növekedés";
                        oSheet.Cells[7, 6].Value = "Csökkenés";
                        oSheet.Cells[7, 7].Value = "Egyenleg";
                        oSheet.Cells[7, 8].Value = "Növekedés";
                        oSheet.Cells[7, 9].Value = "Csökkenés";
                        oSheet.Cells[7, 10].Value = "Egyenleg";
                        oSheet.Cells[7, 11].Value = "Nettó érték";
                        // Sor2 plays the same role for this sheet that Sor1 plays for the first
                        // one. It starts at row 8 and is independent of how many rows the first
                        // sheet received.
                        int Sor2 = 8;
                        // Filled from the Ecs_Tipus 2 list, with the same Elszamolva equal to 2
                        // filter and no ordering applied.
                        foreach (var rekord in eszk_ecs_adotv.Where(x => x.Elszamolva == 2).ToList())
                        {
                            oSheet.Cells[Sor2, 1].Value = rekord.Darab;
                            oSheet.Cells[Sor2, 2].Value = rekord.Ecs_kulcs;
                            oSheet.Cells[Sor2, 3].Value = rekord.Datum.ToString().Replace(" ", "").Substring(0, 10);
                            oSheet.Cells[Sor2, 4].Value = rekord.TetelNev;
                            oSheet.Cells[Sor2, 5].Value = rekord.Brutto_ertek_nov;
                            oSheet.Cells[Sor2, 6].Value = rekord.Brutto_ertek_csok;
                            // Same running-balance formula as on the first sheet. For the third
                            // data row, Sor2 is 10, giving "G9+E10-F10", which adds that row's
                            // gross change to the balance above. The first data row has no
                            // previous G term.
                            oSheet.Cells[Sor2, 7].Formula = (Sor2 > 8 ? "G" + (Sor2 - 1).ToString() + "+" : "") + "E" + Sor2.ToString() + "-F" + Sor2.ToString();
                            oSheet.Cells[Sor2, 8].Value = rekord.Ecs_nov == 0 ? null : rekord.Ecs_nov;
                            oSheet.Cells[Sor2, 9].Value = rekord.Ecs_csok;
                            oSheet.Cells[Sor2, 10].Value = rekord.Halm_Ecs;
                            oSheet.Cells[Sor2, 11].Value = rekord.Netto_ertek;
                            Sor2++;
                        }
                        // Steps back to the last written row, exactly as on the first sheet. With
                        // no records it becomes 7.
                        Sor2 -= 1;
                        oSheet.Cells["E7:K" + Sor2.ToString()].Style.Numberformat.Format = "#,##0";
                        oSheet.Cells["C7:C" + Sor2.ToString()].Style.Numberformat.Format = "yyyy-mm-dd";
                        oSheet.Cells["A1:K" + Sor2.ToString()].Style.Border.Top.Style = ExcelBorderStyle.Thin;
                        oSheet.Cells["A1:K" + Sor2.ToString()].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                        oSheet.Cells["A1:K" + Sor2.ToString()].Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                        oSheet.Cells["A1:K" + Sor2.ToString()].Style.Border.Left.Style = ExcelBorderStyle.Thin;

                        // FileName holds the full path the user chose in the dialog at the start
                        // of the handler.
                        String filepath = dlg.FileName; 
                        //Abban az esetben, ha már létezik fájl ilyen névvel, akkor z elől törlésre kerül.
                        try
                        {
                            // Any existing file at the path is deleted first. File.Create returns
                            // an open stream, which is closed at once so that WriteAllBytes can
                            // open the file. GetAsByteArray serializes the whole package, both
                            // sheets, at this point. A locked or inaccessible file throws here and
                            // is caught below.
                            if (File.Exists(filepath))
                            {
                                File.Delete(filepath);
                            }
                            File.Create(filepath).Close();
                            File.WriteAllBytes(filepath, excelPackage.GetAsByteArray());
                        }
                        catch (Exception ex)
                        {
                            // The exception text is shown to the user as is, with an "Értem"
                            // button. The handler then carries on to the lines below the catch.
                            CustomMessageBox.ShowOK(ex.Message, "", "Értem");
                        }
                        // The package is disposed after the write attempt on both paths, whether
                        // the write succeeded or the exception was caught. Nothing uses it after
                        // this line.
                        excelPackage.Dispose();
                        CustomMessageBox.ShowOK("Kész!", "", "Rendben");
                    }
                    else
                    {
                        // Reached when the grid has rows but none is selected. The save dialog has
                        // already been shown and a name chosen, but no file is created or changed.
                        CustomMessageBox.ShowOK("Jelöljön ki egy eszközt (kattintson valamelyik sorra)!", "", "Rendben");
                    }
                }
            }
        }
    }
}
