/*
 * Shows rows of the adat table in a searchable grid and exports a chosen subset to an Excel sheet.
 * Loading starts in Window_Loaded through a BackgroundWorker whose completion handler calls
 * AdatokBetoltese, which queries grouped rows into Alaplekerdezes and narrows them by the
 * constructor's arguments. Searches rebuild ExcelAdat from Alaplekerdezes, the checkbox handlers
 * re-filter PartnerAlaplekerdezes into the grid only, and Excel_export writes whatever ExcelAdat
 * holds. A Win32 message hook keeps the maximized window inside the monitor work area and holds
 * its size at or above MinWidth and MinHeight.
 */
using HtmlAgilityPack;
using Microsoft.Win32;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Printing;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Lekerdezes_Alltalanos.xaml
    /// </summary>
    public partial class Lekerdezes_Alltalanos : Window
    {
        /// <summary>
        /// Sent by ResizeWindow together with a direction-specific command value.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x112;
        /// <summary>
        /// Set by InitializeWindowSource; ResizeWindow reads its Handle, so it must be assigned
        /// before any resize call.
        /// </summary>
        HwndSource hwndSource;
        public Model.ViewModel viewModel { get; set; }
        UserPreferences userPrefs = new UserPreferences();
        BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// One database context for the window's lifetime, opened with Felvitel_Cegek.Connstring
        /// and disposed in OnClosed.
        /// </summary>
        Context _context = new Context(Felvitel_Cegek.Connstring);
        /// <summary>
        /// Filter values passed to the constructor; AdatokBetoltese applies each non-empty one once
        /// and then resets it to empty, so later reloads show every row.
        /// </summary>
        string kapott_bizszam = "";
        string kapott_partner = "";
        string kapott_fkszlaszam = "";
        string kapott_konyvelesi_azonosito = "";
        /// <summary>
        /// Alaplekerdezes holds the full grouped query result, ExcelAdat is what Excel_export
        /// writes, and PartnerAlaplekerdezes is the base the checkbox filters work on; it stays
        /// empty until a partner filter, a "Partner Neve" search or lekerdezes_click fills it.
        /// </summary>
        List<adat> Alaplekerdezes = new List<adat>();
        List<adat> ExcelAdat = new List<adat>();
        List<adat> PartnerAlaplekerdezes = new List<adat>();
        /// <summary>
        /// Set by Szamla_kereses_PreviewKeyDown on Return and consumed by szures_txt, so a search
        /// runs once per Enter press rather than on every key.
        /// </summary>
        bool enterx = false;
        /// <summary>
        /// Builds the window chrome and theme, copies the non-empty filter arguments into the
        /// kapott_ fields and wires the BackgroundWorker; no data is read until Window_Loaded
        /// starts the worker.
        /// </summary>
        public Lekerdezes_Alltalanos(string bizonylat_szam, string partner_ker, string fkszlaszam, string konyv_azon)
        {
            this.InitializeComponent();
            // 95% of the primary screen's width, e.g. 1920 gives 1824.
            this.Width = SystemParameters.PrimaryScreenWidth * 0.95;
            // WPF formats bound numbers and dates with the element's Language rather than the
            // thread culture, so this makes the grid follow the current culture.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            this.Loaded += (s, e) => this.MoveFocus(new System.Windows.Input.TraversalRequest(FocusNavigationDirection.First)); ;
            // The HwndSource exists only from SourceInitialized onward, so WindowProc is hooked
            // here.
            this.SourceInitialized += (s, e) => (PresentationSource.FromVisual((Window)s) as HwndSource).AddHook(new HwndSourceHook(WindowProc));
            this.MinimizeButton.Click += (s, e) => WindowState = WindowState.Minimized;
            // Toggles between Normal and Maximized; the handler added next runs after this one and
            // so sees the new state.
            this.MaximizeButton.Click += (s, e) =>
            {
                if (WindowState == WindowState.Normal)
                    this.WindowState = WindowState.Maximized;
                else
                    this.WindowState = WindowState.Normal;
            };
            // Subscribed after the toggle handler, so the icon follows the state just set:
            // NagyMeret.png when maximized, NagyMeret1.png otherwise.
            MaximizeButton.Click += (a, b) => { MaxImage.Source = WindowState == WindowState.Maximized ? new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute)); MinimizeButton.Visibility = System.Windows.Visibility.Visible; wingombok.Margin = new Thickness(0, 0, 0, 0); };
            this.CloseButton.Click += (s, e) => Close();
            // The skin file name comes from userPrefs.WindowStilus; clearing the merged
            // dictionaries first leaves only this one skin in effect.
            ResourceDictionary skin = new ResourceDictionary();
            skin.Source = new Uri(@"/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(skin);
            // SetResourceReference makes the border and title bar follow the brush key named in
            // Alapszin and update if that resource changes.
            this.windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            this.windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);
            // Based on the button's current style so its setters stay, adding only a mouse-over
            // background; FindResource throws if the VilagosAlaszin key is absent.
            Style CloseButtonStyle = new Style(typeof(Button), this.CloseButton.Style);
            Trigger trigger = new Trigger();
            trigger.Property = Button.IsMouseOverProperty;
            trigger.Value = true;
            Setter setter = new Setter();
            setter.Property = Button.BackgroundProperty;
            setter.Value = this.FindResource(userPrefs.VilagosAlaszin);
            trigger.Setters.Add(setter);
            CloseButtonStyle.Triggers.Add(trigger);
            CloseButton.Style = CloseButtonStyle;
            viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };
            if (!string.IsNullOrEmpty(bizonylat_szam))
            {
                kapott_bizszam = bizonylat_szam;
            }
            if (!string.IsNullOrEmpty(partner_ker))
            {
                kapott_partner = partner_ker;
            }
            if (!string.IsNullOrEmpty(fkszlaszam))
            {
                kapott_fkszlaszam = fkszlaszam;
            }
            if (!string.IsNullOrEmpty(konyv_azon))
            {
                kapott_konyvelesi_azonosito = konyv_azon;
            }
            // The completion event is raised on the UI thread that called RunWorkerAsync, which
            // lets AdatokBetoltese set the grid directly.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // RunWorkerAsync throws while a run is active, so a second Loaded does not start
            // another one.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }
        private void DoWork(object sender, DoWorkEventArgs e)
        {

        }
        /// <summary>
        /// Runs the load once: after filling the grid it hides the progress indicator, detaches
        /// both handlers and disposes the worker.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            AdatokBetoltese();
            betoltProgres.Visibility = Visibility.Hidden;
            backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
            backgroundWorker.DoWork -= new DoWorkEventHandler(DoWork);
            backgroundWorker.Dispose();
        }
        /// <summary>
        /// Queries the grouped rows into Alaplekerdezes, then chooses from the kapott_ filters what
        /// the grid and ExcelAdat show.
        /// </summary>
        private void AdatokBetoltese()
        {
            // Cleared first so the grid drops its old rows before any new list is assigned.
            tetelekDataGrid.ItemsSource = null;
            // With adat_kapcsolo "MI" the aza column comes from KapcsTablaMi.Szlasorszam by a left
            // join on az, so rows without a match get a null aza; otherwise adat's own aza is
            // used. Both queries merge rows that agree on every grouped column, keeping MAX of id,
            // bn and tn and summing aer, t and k; e.g. two rows alike except for t = 100 and t =
            // 50 come back as one row with t = 150.
            if (MainWindow.adat_kapcsolo == "MI")
            {
                Alaplekerdezes = _context.Database.SqlQuery<adat>(@"select MAX(id) id, az,ev,pd,fl,aid,aza,dt,fh,KapcsLezar,kcs,pk,bs,ikt,MAX(bn) bn,MAX(tn) tn,fk,fkn,fk1,dn,SUM(aer) aer,SUM(t) t,SUM(k) k From( 
                SELECT id, az, ev, pd, fl, aid, aza = b.szla, dt, fh, KapcsLezar, kcs, pk, bs, ikt, bn, tn, fk, fkn, fk1, dn, aer, t, k 
                FROM adat a  left join (select az1 = az,szla= Szlasorszam from KapcsTablaMi) b on a.az = b.az1) a 
                Group by az, ev, pd, fl, aid, aza, dt, fh, KapcsLezar, kcs, pk, bs, ikt, fk, fkn, fk1, dn ").ToList();
            }
            else
            {
                Alaplekerdezes = _context.Database.SqlQuery<adat>(@"select MAX(id) id, az,ev,pd,fl,aid,aza,dt,fh,KapcsLezar,kcs,pk,bs,ikt,MAX(bn) bn,MAX(tn) tn,fk,fkn,fk1,dn,SUM(aer) aer,SUM(t) t,SUM(k) k From( 
                SELECT id, az, ev, pd, fl, aid, aza, dt, fh, KapcsLezar, kcs, pk, bs, ikt, bn, tn, fk, fkn, fk1, dn, aer, t, k 
                FROM adat ) a Group by az, ev, pd, fl, aid, aza, dt, fh, KapcsLezar, kcs, pk, bs, ikt, fk, fkn, fk1, dn ").ToList();
            }
            /// ha van paraméter átadva az adatok szűrése ennek alapján
            if (string.IsNullOrEmpty(kapott_bizszam) && string.IsNullOrEmpty(kapott_partner) && string.IsNullOrEmpty(kapott_konyvelesi_azonosito))
            {
                // Reached when no booking ID, document number or partner filter is set; ExcelAdat
                // and Alaplekerdezes then share one list. kapott_fkszlaszam is not part of the
                // test, so a lone fk filter also passes here first and is replaced by the last
                // block.
                tetelekDataGrid.ItemsSource = ExcelAdat = Alaplekerdezes;
            }
            // Each block below filters Alaplekerdezes afresh rather than the previous result, so
            // with several parameters set the last one to run wins, in the order az, bs, pk, fk.
            if (!string.IsNullOrEmpty(kapott_konyvelesi_azonosito))
            {
                // az must equal the whole value, ignoring case; rows with an empty az are dropped;
                // sorted by fk.
                tetelekDataGrid.ItemsSource = ExcelAdat = Alaplekerdezes.Where(b => !string.IsNullOrEmpty(b.az) && b.az.ToUpper() == kapott_konyvelesi_azonosito.ToUpper()).OrderBy(x => x.fk).ToList();
                kapott_konyvelesi_azonosito = "";
            }
            if (!string.IsNullOrEmpty(kapott_bizszam))
            {
                // bs only has to contain the value, ignoring case, e.g. "12" matches "A-0123".
                tetelekDataGrid.ItemsSource = ExcelAdat = Alaplekerdezes.Where(b => !string.IsNullOrEmpty(b.bs) && b.bs.ToUpper().Contains(kapott_bizszam.ToUpper())).OrderBy(x => x.fk).ToList();
                kapott_bizszam = "";
            }
            if (!string.IsNullOrEmpty(kapott_partner))
            {
                // Also sets PartnerAlaplekerdezes, which enables the checkbox filters on these
                // rows; sorted by dt.
                tetelekDataGrid.ItemsSource = ExcelAdat = PartnerAlaplekerdezes = Alaplekerdezes.Where(b => !string.IsNullOrEmpty(b.pk) && b.pk.ToUpper().Contains(kapott_partner.ToUpper())).OrderBy(x => x.dt).ToList();
                kapott_partner = "";
            }
            if (!string.IsNullOrEmpty(kapott_fkszlaszam))
            {
                // Unlike the others, fk is compared exactly and case-sensitively, and the result
                // is sorted by az.
                tetelekDataGrid.ItemsSource = ExcelAdat = Alaplekerdezes.Where(b => !string.IsNullOrEmpty(b.fk) && b.fk == kapott_fkszlaszam).OrderBy(x => x.az).ToList();
                kapott_fkszlaszam = "";
            }
        }

        /// <summary>
        /// Does nothing until PartnerAlaplekerdezes has rows. Unchecks chkCsakKov so the two boxes
        /// exclude each other, then shows rows whose t is not zero, limited to rows with an empty
        /// aza when chkNemAzonositott is checked, sorted by az; with both boxes off the unsorted
        /// partner list returns. ExcelAdat is left as it was, so the export keeps the earlier list.
        /// </summary>
        private void CsakTartChk(Object sender, RoutedEventArgs e)
        {
            if (PartnerAlaplekerdezes.Count > 0)
            {
                chkCsakKov.IsChecked = false;
                if (chkCsakTart.IsChecked == true && chkNemAzonositott.IsChecked == false)
                {
                    tetelekDataGrid.ItemsSource = tetelekDataGrid.ItemsSource = PartnerAlaplekerdezes.Where(b => b.t != 0).OrderBy(x => x.az).ToList();
                }
                else if (chkCsakTart.IsChecked == true && chkNemAzonositott.IsChecked == true)
                {
                    tetelekDataGrid.ItemsSource = PartnerAlaplekerdezes.Where(b => string.IsNullOrEmpty(b.aza) && b.t != 0).OrderBy(x => x.az).ToList();
                }
                else if (chkCsakTart.IsChecked == false && chkNemAzonositott.IsChecked == true)
                {
                    tetelekDataGrid.ItemsSource = PartnerAlaplekerdezes.Where(b => string.IsNullOrEmpty(b.aza)).OrderBy(x => x.az).ToList();
                }
                else
                {
                    tetelekDataGrid.ItemsSource = PartnerAlaplekerdezes;
                }
            }
        }
        /// <summary>
        /// Same as CsakTartChk but on k: unchecks chkCsakTart and keeps rows whose k is not zero,
        /// with the same empty-aza option and the same wait for a non-empty PartnerAlaplekerdezes.
        /// </summary>
        private void CsakKovChk(Object sender, RoutedEventArgs e)
        {
            if (PartnerAlaplekerdezes.Count > 0)
            {
                chkCsakTart.IsChecked = false;
                if (chkCsakKov.IsChecked == true && chkNemAzonositott.IsChecked == false)
                {
                    tetelekDataGrid.ItemsSource = tetelekDataGrid.ItemsSource = PartnerAlaplekerdezes.Where(b => b.k != 0).OrderBy(x => x.az).ToList();
                }
                else if (chkCsakKov.IsChecked == true && chkNemAzonositott.IsChecked == true)
                {
                    tetelekDataGrid.ItemsSource = PartnerAlaplekerdezes.Where(b => string.IsNullOrEmpty(b.aza) && b.k != 0).OrderBy(x => x.az).ToList();
                }
                else if (chkCsakKov.IsChecked == false && chkNemAzonositott.IsChecked == true)
                {
                    tetelekDataGrid.ItemsSource = PartnerAlaplekerdezes.Where(b => string.IsNullOrEmpty(b.aza)).OrderBy(x => x.az).ToList();
                }
                else
                {
                    tetelekDataGrid.ItemsSource = PartnerAlaplekerdezes;
                }
            }
        }
        /// <summary>
        /// Reapplies the checkbox filters when chkNemAzonositott changes. The test (IsChecked !=
        /// true || aza empty) drops the aza condition when the box is cleared, e.g. chkCsakTart on
        /// and this box cleared leaves every partner row whose t is not zero.
        /// </summary>
        private void NemAzonositottChk(Object sender, RoutedEventArgs e)
        {
            if (chkCsakTart.IsChecked == true)
            {
                tetelekDataGrid.ItemsSource = PartnerAlaplekerdezes.Where(b => (chkNemAzonositott.IsChecked != true || string.IsNullOrEmpty(b.aza)) && b.t != 0).OrderBy(x => x.az).ToList();
            }
            if (chkCsakKov.IsChecked == true)
            {
                tetelekDataGrid.ItemsSource = PartnerAlaplekerdezes.Where(b => (chkNemAzonositott.IsChecked != true || string.IsNullOrEmpty(b.aza)) && b.k != 0).OrderBy(x => x.az).ToList();
            }
            if (chkCsakTart.IsChecked == false && chkCsakKov.IsChecked == false && chkNemAzonositott.IsChecked == true)
            {
                tetelekDataGrid.ItemsSource = PartnerAlaplekerdezes.Where(b => string.IsNullOrEmpty(b.aza)).OrderBy(x => x.az).ToList();
            }
            if (chkCsakTart.IsChecked == false && chkCsakKov.IsChecked == false && chkNemAzonositott.IsChecked == false)
            {
                tetelekDataGrid.ItemsSource = tetelekDataGrid.ItemsSource = PartnerAlaplekerdezes;
            }
        }
        /// <summary>
        /// Acts only on the key event after a Return has set enterx, clearing the flag so one Enter
        /// runs one search. Each case rebuilds ExcelAdat from the full Alaplekerdezes on the column
        /// named in oszlop_cmb, without sorting; any other combo text changes nothing.
        /// </summary>
        void szures_txt(object sender, KeyEventArgs e)
        {
            if (enterx == true)
            {
                enterx = false;
                switch (oszlop_cmb.Text)
                {
                    case "Napló":
                        this.tetelekDataGrid.ItemsSource = ExcelAdat = Alaplekerdezes.Where(b => !string.IsNullOrEmpty(b.bn) && b.bn.ToUpper().Contains(kereses_txt.Text.ToUpper())).ToList();
                        break;
                    case "BizonylatSzám":
                        this.tetelekDataGrid.ItemsSource = ExcelAdat = Alaplekerdezes.Where(b => !string.IsNullOrEmpty(b.bs) && b.bs.ToUpper().Contains(kereses_txt.Text.ToUpper())).ToList();
                        break;
                    case "FőkönyviSzámlaszám":
                        // fk is matched as a prefix against the upper-cased text, without
                        // upper-casing fk itself.
                        this.tetelekDataGrid.ItemsSource = ExcelAdat = Alaplekerdezes.Where(b => b.fk != null && b.fk.ToString().StartsWith(kereses_txt.Text.ToUpper())).ToList();
                        break;
                    case "Partner Neve":
                        // Also replaces PartnerAlaplekerdezes, so the checkbox filters then work
                        // on this search result.
                        this.tetelekDataGrid.ItemsSource = ExcelAdat = PartnerAlaplekerdezes = Alaplekerdezes.Where(b => !string.IsNullOrEmpty(b.pk) && b.pk.ToUpper().Contains(kereses_txt.Text.ToUpper())).ToList();
                        break;
                    case "IktatóSzám":
                        this.tetelekDataGrid.ItemsSource = ExcelAdat = Alaplekerdezes.Where(b => !string.IsNullOrEmpty(b.ikt) && b.ikt.ToUpper().Contains(kereses_txt.Text.ToUpper())).ToList();
                        break;
                    case "KönyvelésiAzonosító":
                        // Booking-ID search is a prefix match; rows with no booking ID are
                        // skipped.
                        this.tetelekDataGrid.ItemsSource = ExcelAdat = Alaplekerdezes.Where(b => b.az != null && b.az.ToUpper().StartsWith(kereses_txt.Text.ToUpper())).ToList();
                        break;
                    case "Összeg":
                        decimal osszeg;
                        // The text is parsed in the current culture; text that does not parse
                        // leaves the grid unchanged. t and k are rounded to whole units with
                        // decimal.Round's default to-even rounding before comparing, and nulls
                        // count as 0; e.g. 1500 matches t = 1499.6, and 2 matches t = 2.5 because
                        // 2.5 rounds to 2.
                        if (decimal.TryParse(kereses_txt.Text, out osszeg))
                        {
                            this.tetelekDataGrid.ItemsSource = ExcelAdat = Alaplekerdezes.Where(b => decimal.Round(b.t ?? 0, 0) == osszeg || decimal.Round(b.k ?? 0, 0) == osszeg).ToList();
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Writes ExcelAdat, not the grid's current ItemsSource, to an .xlsx file chosen by the
        /// user: info lines in rows 1 to 5, column headers in row 7 and one row per item from row
        /// 8.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            sfd.Title = "Excel File mentése";
            if (sfd.ShowDialog() == true)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                //Készít egy excelt és benne egy lapot
                OfficeOpenXml.ExcelPackage package = new ExcelPackage();
                //~~> Create a worksheet
                var ws = package.Workbook.Worksheets.Add("Adatok");
                ws.DefaultRowHeight = 12.75;
                //~~> Set Row Height
                ws.Row(1).Height = 20;
                ws.Row(1).Style.Font.Bold = true;
                ws.Row(2).Height = 20;
                ws.Row(2).Style.Font.Bold = true;
                //~~> Sinformációk 
                ws.Cells[1, 5].Value = "Ügyfél neve: " + (_context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault().DataResponse : "");
                ws.Cells[2, 5].Value = "Készítette: " + (_context.File_mentes.Where(x => x.DataQuestion == "Könyvvizsgáló neve").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "Könyvvizsgáló neve").FirstOrDefault().DataResponse : "");

                ws.Cells[1, 1].Value = "Dátum: " + DateTime.Now.ToString();
                // The last day of the year before the current one, in year.12.31 form.
                ws.Cells[2, 1].Value = "Fordulónap: " + (DateTime.Now.Year-1).ToString() + ".12.31";
                ws.Cells[3, 1].Value = "Cél:";
                ws.Cells[4, 1].Value = "Megállapítás:";
                ws.Cells[5, 1].Value = "Következtetés:";
                //~~> Oszlopnevek
                int exp_rowcount = 7;
                // Headers come from the grid's columns in their current order while the values
                // below go to fixed columns 1 to 14, so any change to the grid's columns must be
                // mirrored in the cell writes.
                List<string> oszlopnevek = tetelekDataGrid.Columns.Select(x => x.Header.ToString()).ToList();
                int ii = 1;
                foreach (string oszlopnev in oszlopnevek)
                {
                    ws.Cells[exp_rowcount, ii].Value = oszlopnev;
                    ii++;
                }
                exp_rowcount++;
                ws.Row(7).Style.Font.Bold = true;
                ws.Row(7).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                // exp_rowcount starts at 8 and ends one past the last data row, e.g. 3 items fill
                // rows 8 to 10 and leave it at 11.
                foreach (var val in ExcelAdat)
                {
                    ws.Cells[exp_rowcount, 1].Value = val.bn;
                    ws.Cells[exp_rowcount, 2].Value = val.az;
                    ws.Cells[exp_rowcount, 3].Value = val.dt;
                    ws.Cells[exp_rowcount, 4].Value = val.ev;
                    ws.Cells[exp_rowcount, 5].Value = val.pk;
                    ws.Cells[exp_rowcount, 6].Value = val.bs;
                    ws.Cells[exp_rowcount, 7].Value = val.aza;
                    ws.Cells[exp_rowcount, 8].Value = val.ikt;
                    ws.Cells[exp_rowcount, 9].Value = val.tn;
                    ws.Cells[exp_rowcount, 10].Value = val.fk;
                    ws.Cells[exp_rowcount, 11].Value = val.fkn;
                    ws.Cells[exp_rowcount, 12].Value = val.dn;
                    ws.Cells[exp_rowcount, 13].Value = val.t;
                    ws.Cells[exp_rowcount, 14].Value = val.k;
                    exp_rowcount++;
                }

                // Column widths are fitted only to rows 9 and 10, the second and third data rows.
                ws.Cells["A9:N10"].AutoFitColumns();
                // Columns M and N hold t and k as thousands-grouped whole numbers, E to L (pk
                // through dn) get text format, and the filter runs from header row 7 down to row
                // exp_rowcount.
                ws.Cells["M8:N" + exp_rowcount].Style.Numberformat.Format = "#,##0";
                ws.Cells["E8:L" + exp_rowcount].Style.Numberformat.Format = "@";
                ws.Cells["A7:N" + exp_rowcount].AutoFilter = true;
                string path = sfd.FileName;
                // The wait cursor is restored before the write, so it is not shown during the file
                // write or the message box.
                Mouse.OverrideCursor = null;
                try
                {
                    // An existing file is deleted and an empty one created and closed before
                    // WriteAllBytes fills it; an exception in any of these steps is shown in a
                    // message box instead of propagating.
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    FileStream objFileStrm = File.Create(path);
                    objFileStrm.Close();
                    File.WriteAllBytes(path, package.GetAsByteArray());
                    CustomMessageBox.ShowOK("Kész!", "", "Értem");
                }
                catch (Exception ex)
                {
                    CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                }
                package.Dispose();
            }
        }
        void Window_Closed(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Reloads every row: kapott_partner is cleared (each load already empties the other
        /// kapott_ fields), the old partner list is emptied, and after AdatokBetoltese the full
        /// Alaplekerdezes becomes the base for the checkbox filters.
        /// </summary>
        private void lekerdezes_click(object sender, RoutedEventArgs e)
        {
            kapott_partner = "";
            // Clear empties whichever list PartnerAlaplekerdezes points to, which after an earlier
            // click is the previous Alaplekerdezes; AdatokBetoltese then assigns Alaplekerdezes a
            // freshly queried list.
            PartnerAlaplekerdezes.Clear();
            AdatokBetoltese();
            PartnerAlaplekerdezes = Alaplekerdezes;
        }

        /// <summary>
        /// Runs once per copied row, so a multi-row copy yields one value per row, all taken from
        /// the current cell's column.
        /// </summary>
        private void DataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            //only copy the current cell of the row
            DataGridClipboardCellContent cell = e.ClipboardRowContent[tetelekDataGrid.CurrentCell.Column.DisplayIndex];
            e.ClipboardRowContent.Clear();
            e.ClipboardRowContent.Add(cell);
        }

        #region WINDOW SIZE MANAGER (MAXIMIZE SCREEN SPACE)
        #region WndProc references
        // ------------------------------------------------------
        // WINDOW SIZE MANAGER (MAXIMIZE SCREEN SPACE) #89C6D8
        // ------------------------------------------------------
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
        /// Position-change flags; WindowProc tests the NOMOVE bit through its own local constant of
        /// the same value.
        /// </summary>
        [Flags()]
        enum SWP : uint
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
        /// A class rather than a struct, so GetMonitorInfo receives a reference and fills it in
        /// place; cbSize is preset to the marshaled size, which GetMonitorInfo requires before it
        /// writes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);
        /// <summary>
        /// Read from and written back to lParam in WindowProc; the field order must match the Win32
        /// layout for Marshal to map it.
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
        /// Sequential int fields in Win32 RECT order, used for the monitor and work areas in
        /// WmGetMinMaxInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public static readonly RECT Empty;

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
                    // BUGBUG : On Bidi OS (hebrew arabic) left > right
                    return left >= right || top >= bottom;
                }
            }
            public override string ToString()
            {
                if (this == RECT.Empty) { return "RECT {Empty}"; }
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

            /// <summary>
            /// Return the HashCode for this struct (not garanteed to be unique)
            /// </summary>
            public override int GetHashCode()
            {
                // Summing the fields lets different rectangles collide, e.g. (0,0,10,10) and
                // (10,10,0,0) both hash to 20; Equals still tells them apart.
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
        /// Layout Windows fills for the min/max query; WmGetMinMaxInfo changes only ptMaxPosition
        /// and ptMaxSize.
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
        #endregion
        /// <summary>
        /// Adds the WindowProc hook through the window's HwndSource once the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            ((HwndSource)PresentationSource.FromVisual(this)).AddHook(new HwndSourceHook(WindowProc));

        }
        /// <summary>
        /// Handles two messages and leaves handled false for every other one, so WPF's default
        /// processing runs. For 0x0024 it rewrites the maximize bounds through WmGetMinMaxInfo; for
        /// 0x0046 it reads lParam as a WINDOWPOS and raises widths or heights below MinWidth or
        /// MinHeight.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0024:

                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;

                case 0x0046:

                    const int SWP_NOMOVE = 0x0002;
                    WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));

                    // Changes flagged SWP_NOMOVE (the position stays) pass through untouched; only
                    // the others are clamped.
                    if ((pos.flags & SWP_NOMOVE) != 0) return IntPtr.Zero;
                    var wnd = (Window)HwndSource.FromHwnd(hwnd).RootVisual;

                    if (wnd == null) return IntPtr.Zero;

                    bool changedPos = false;

                    // E.g. a proposed cx of 300 with MinWidth 400 becomes 400; the minimum is cast
                    // to int, dropping any fraction.
                    if (pos.cx < this.MinWidth)
                    {
                        pos.cx = (int)this.MinWidth;
                        changedPos = true;
                    }
                    if (pos.cy < this.MinHeight)
                    {
                        pos.cy = (int)this.MinHeight;
                        changedPos = true;
                    }

                    // Only when a size changed is the struct written back and the message marked
                    // handled; otherwise Windows keeps its own values.
                    if (!changedPos) return IntPtr.Zero;

                    Marshal.StructureToPtr(pos, lParam, true);
                    handled = true;
                    break;
            }
            return (IntPtr)0;
        }
        /// <summary>
        /// Sets the maximized origin and size from the nearest monitor's work area, measured from
        /// that monitor's top-left corner, then writes the struct back to lParam so Windows uses
        /// them. E.g. a 1920x1080 monitor with a 40-pixel taskbar at the top gives ptMaxPosition
        /// (0, 40) and ptMaxSize (1920, 1040).
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            // With no monitor handle the struct is written back unchanged.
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

            Marshal.StructureToPtr(mmi, lParam, true);
        }
        #endregion
        #region Size and Move window

        /// <summary>
        /// Caches the sender's HwndSource for ResizeWindow.
        /// </summary>
        void InitializeWindowSource(object sender, EventArgs e)
        {
            this.hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        [DllImport("user32", CharSet = CharSet.Auto)]
        //SendMessage funkció a user32.dll ből
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// ResizeWindow adds these values to its 61440 base, so the numbers must stay as they are.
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
        /// Sends WM_SYSCOMMAND with 61440 plus the direction value, e.g. BottomRight (8) sends
        /// 61448; hwndSource must already be set.
        /// </summary>
        void ResizeWindow(ResizeDirection direction)
        {
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }
        #endregion


        /// <summary>
        /// Adds t minus k over the selected rows and shows the total with two decimals in the
        /// current culture, e.g. rows (t 100, k 0) and (t 0, k 30) give 70. Because the sum is
        /// nullable, a null t or k on any selected row keeps it null for the rest of the loop, and
        /// the message then shows an empty string.
        /// </summary>
        private void Kijeloltsorokosszege_Click(object sender, RoutedEventArgs e)
        {
            decimal? osszeg = 0;
            foreach (object Item in tetelekDataGrid.SelectedItems)
            {
                adat currentItem = Item as adat;
                osszeg = osszeg + (currentItem.t - currentItem.k);
            }
            CustomMessageBox.ShowOK(string.Format("{0:n2}", osszeg), "", "Rendben");
        }

        /// <summary>
        /// Flags Return for szures_txt and marks the key handled so it is not routed further.
        /// </summary>
        private void Szamla_kereses_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            UIElement element = e.OriginalSource as UIElement;

            if (e.Key == Key.Return && element != null)
            {
                enterx = true;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Clears MainWindow.LekerdezesAltalanosOpen and disposes _context; nothing may query the
        /// context after this.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            MainWindow.LekerdezesAltalanosOpen = false;
            _context.Dispose();
            base.OnClosed(e);
        }
    }
}
