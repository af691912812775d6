/*
 * Imports an XML export whose root is adoszamlaTeteles into the AdoTetel table, shows those rows,
 * and pairs them with general-ledger postings read from Adat. On load, the completion handler of a
 * BackgroundWorker fills the import grid and the two combo boxes. After that, the tax-type combo,
 * the Add button and four checkboxes feed selectedAdonemek and flags into UpdateFilteredData,
 * which rebuilds both filtered grids from the database. KartonLekerdezes and KartonLekerdezes1
 * turn tax-type code prefixes into ledger rows, and Osszeallit_Click uses them to pair liabilities
 * and payments with bookings and write a two-sided Excel workbook. One Context lives for the whole
 * window and is disposed in OnClosed.
 */
using Microsoft.Win32;
using OfficeOpenXml;
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

namespace Ixnenex
{
    public partial class Lekerdezes_AdoFolyoSzla : Window
    {
        /// <summary>
        /// Built in the constructor, carrying the font size taken from UserPreferences.BetuMeret.
        /// </summary>
        public Model.ViewModel viewModel { get; set; }

        /// <summary>
        /// Read once when the window is built; its WindowStilus, Alapszin and VilagosAlaszin values
        /// pick the style dictionary and the resource keys applied in the constructor.
        /// </summary>
        UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Window_Loaded starts it once; its completion handler fills the controls and then unhooks
        /// both handlers and disposes it, so it serves a single load per window.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();

        /// <summary>
        /// One database context for the window's lifetime, built from the connection string held
        /// statically by Felvitel_Cegek; every query and SaveChanges in this class goes through it,
        /// and OnClosed disposes it.
        /// </summary>
        Context _context = new Context(Felvitel_Cegek.Connstring);

        /// <summary>
        /// Items of AdoCmb: the distinct AdoTetel.Megnevezes values in sorted order, preceded by
        /// the command entries 'Szűrő törlése' at index 0 and 'Összes adó' at index 1; rebuilt on
        /// load and after each import.
        /// </summary>
        List<string> groupedMegnevezes = new List<string>();
        List<string> honapok = new List<string> { "01", "02", "03", "04", "05", "06", "07", "08", "09", "10", "11", "12" };
        /// <summary>
        /// Tax-type names added through AddAdo_Click; UpdateFilteredData filters the upper grid on
        /// these names and derives ledger code prefixes from them, and holding 'Összes adó'
        /// switches the filter to all rows.
        /// </summary>
        private List<string> selectedAdonemek = new List<string>();
        /// <summary>
        /// Rows currently bound to AdoszlaDataGrid; UpdateFilteredData replaces this list and
        /// OnChecked removes from it, which changes only what is displayed, not the database.
        /// </summary>
        private List<AdoTetel> allItems = new List<AdoTetel>();
        /// <summary>
        /// Full AdoTetel snapshot for Osszeallit_Click; both the declaration pairing and the
        /// payment pairing for each tax type filter this list in memory.
        /// </summary>
        private List<AdoTetel> OsszallItems = new List<AdoTetel>();
        /// <summary>
        /// Declaration rows of the current tax type inside Osszeallit_Click (those with a non-empty
        /// KotelezettsegDatum); reassigned for every tax type.
        /// </summary>
        private List<AdoTetel> BevallasItems = new List<AdoTetel>();
        /// <summary>
        /// Ledger rows of the current tax type inside Osszeallit_Click, gathered from both the
        /// primary and the secondary group queries.
        /// </summary>
        private List<ResultData> KonyvelesItems = new List<ResultData>();
        /// <summary>
        /// Rows bound to kartonDataGrid by UpdateFilteredData; OnChecked1 removes from it and the
        /// 'Szűrő törlése' path clears it.
        /// </summary>
        private List<ResultData> result = new List<ResultData>();
        /// <summary>
        /// Left side of the export: liability-to-credit pairs plus unpaired rows, accumulated over
        /// all tax types and grouped by Megnevezes when the sheet is written.
        /// </summary>
        private List<ResultItem> rendezettLista = new List<ResultItem>();
        /// <summary>
        /// Right side of the export: payment-to-debit pairs plus unpaired rows, accumulated the
        /// same way as rendezettLista.
        /// </summary>
        private List<ResultItem1> rendezettLista1 = new List<ResultItem1>();

        /// <summary>
        /// Sizes the window, wires the custom title-bar buttons, applies the user's style and
        /// builds the close button's hover style before hooking up the worker; no data is read
        /// until Window_Loaded.
        /// </summary>
        public Lekerdezes_AdoFolyoSzla()
        {

            InitializeComponent();

            // The window starts at 95 percent of the primary screen in each direction, e.g. 1824
            // by 1026 on a 1920 by 1080 screen.
            this.Width = SystemParameters.PrimaryScreenWidth * 0.95;
            this.Height = SystemParameters.PrimaryScreenHeight * 0.95;

            // Toggles between maximized and normal; on restore it also forces a height of 675 and
            // moves the window to the top edge rather than returning to the 95 percent size.
            MaximizeButton.Click += (s, e) => { if (this.WindowState == WindowState.Normal) this.WindowState = WindowState.Maximized; else { this.WindowState = WindowState.Normal; this.Height = 675; this.Top = 0; } };
            MinimizeButton.Click += (s, e) => this.WindowState = WindowState.Minimized;
            // A second handler on the same button; WPF runs handlers in subscription order, so the
            // state has already been toggled when this picks NagyMeret.png for maximized and
            // NagyMeret1.png otherwise.
            MaximizeButton.Click += (a, b) => { MaxImage.Source = this.WindowState == WindowState.Maximized ? new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute)); };
            CloseButton.Click += (s, e) => this.Close();

            ResourceDictionary resourceDict = new ResourceDictionary();
            // The style dictionary is chosen by name from userPrefs.WindowStilus, so a matching
            // XAML file must exist under Styles or loading the resource throws.
            resourceDict.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            // Clearing first leaves a single merged style dictionary, so resource keys resolve
            // against the user's chosen style alone.
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(resourceDict);

            // Dynamic resource references, so the border and title bar follow whatever brush is
            // stored under the key named by userPrefs.Alapszin.
            windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);

            // Derives from the button's existing style so its other setters survive and only a
            // mouse-over background is added on top.
            var closeBtnStyle = new Style(typeof(Button), CloseButton.Style);
            // FindResource throws if the key in userPrefs.VilagosAlaszin is not found, which is
            // why the style dictionary is merged before this point.
            var closeBtnTrigger = new Trigger
            {
                Property = Button.IsMouseOverProperty,
                Value = true,
                Setters = { new Setter(Button.BackgroundProperty, this.FindResource(userPrefs.VilagosAlaszin)) }
            };
            closeBtnStyle.Triggers.Add(closeBtnTrigger);
            CloseButton.Style = closeBtnStyle;

            viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };

            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            // The controls are filled in the completion handler; BackgroundWorker raises it on the
            // thread that called RunWorkerAsync, here the UI thread, so controls can be assigned
            // directly.
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The IsBusy guard keeps a repeated Loaded event from calling RunWorkerAsync while a
            // run is active, which would throw InvalidOperationException.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }            
        }

        private void DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

        }

        /// <summary>
        /// Fills the import grid with every AdoTetel row, loads the account combo and the tax-type
        /// combo, hides the progress indicator and then tears down the worker.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            FolyoszlaDataGrid.ItemsSource = _context.AdoTetel.ToList();

            // Account choices are the Fok rows whose fk starts with the two characters "46", shown
            // as 'code - name' and sorted by code; the filter runs in the database and ToList
            // materializes the result.
            var partnrView = _context.Fok.Where(a => a.fk.Substring(0, 2) == "46").Select(a => new Felvitel_szamlakeret.FokDisplay { Fk = a.fk, FkDisplay = a.fk + " - " + a.fkn }).OrderBy(x => x.Fk).ToList();
            FkCmb.ItemsSource = partnrView;
            // SelectedValuePath and DisplayMemberPath point at FokDisplay's properties, so
            // SelectedValue yields the bare code while the list shows the combined text.
            FkCmb.SelectedValuePath = "Fk";
            FkCmb.DisplayMemberPath = "FkDisplay";

            // Inserting at index 0 twice leaves 'Szűrő törlése' first and 'Összes adó' second,
            // ahead of the sorted names; AddAdo_Click's reset to SelectedIndex 0 relies on the
            // clear entry being first.
            groupedMegnevezes = _context.AdoTetel.Select(a => a.Megnevezes).Distinct().OrderBy(m => m).ToList();
            groupedMegnevezes.Insert(0, "Összes adó");
            groupedMegnevezes.Insert(0, "Szűrő törlése");
            AdoCmb.ItemsSource = groupedMegnevezes;

            var da = new DoubleAnimation();
            da.From = 0;
            da.To = 1;
            da.Duration = new Duration(TimeSpan.FromSeconds(2));

            // Hidden rather than Collapsed, so the indicator keeps its layout space.
            betoltProgres.Visibility = Visibility.Hidden;

            // Unhooking both handlers and disposing leaves the worker with nothing attached once
            // the first load is done.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Imports a user-chosen XML file: each group's items are flattened into AdoTetel rows,
        /// saved in one SaveChanges call, and the grid and tax-type combo are rebuilt from the
        /// database. Rows are added without looking for existing ones, so importing the same file
        /// twice stores every item twice.
        /// </summary>
        private void FolyoSzlaBeolvasas_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "XML fájlok (*.xml)|*.xml|Minden fájl (*.*)|*.*";

            // ShowDialog returns bool?; only an explicit true continues, so cancelling or closing
            // the dialog does nothing.
            if (openFileDialog.ShowDialog() == true)
            {
                string filePath = openFileDialog.FileName;

                try
                {
                    // Fájl feldolgozása és adatok mentése
                    var adoSzamla = ProcessXmlFile(filePath);

                    // Adatok mentése az adatbázisba
                    foreach (var adonem in adoSzamla.Tablazat.Adonemek)
                    {
                        // Each inner item becomes one row carrying its parent group's Megnevezes
                        // and Szamlaszam, so a group with three items yields three rows sharing
                        // those two values.
                        foreach (var tetel in adonem.Tetelek)
                        {
                            var adoTetel = new AdoTetel
                            {
                                Megnevezes = adonem.Megnevezes,
                                Szamlaszam = adonem.Szamlaszam,
                                KotelezettsegDatum = tetel.KotelezettsegDatum,
                                KotelezettsegMegnevezes = tetel.KotelezettsegMegnevezes,
                                KotelezettsegEloiras = tetel.KotelezettsegEloiras,
                                PenzforgalomTeljesites = tetel.PenzforgalomTeljesites,
                                PenzforgalomTetelTipus = tetel.PenzforgalomTetelTipus,
                                PenzforgalomElszamolasiSzamlajelzo = tetel.PenzforgalomElszamolasiSzamlajelzo,
                                PenzforgalomBefizetes = tetel.PenzforgalomBefizetes
                            };
                            // Rows are only staged in the context here; nothing reaches the
                            // database until SaveChanges below.
                            _context.AdoTetel.Add(adoTetel);
                        }
                    }

                    // An exception from deserializing or saving jumps to the catch and is shown to
                    // the user, leaving the grid and combo as they were.
                    _context.SaveChanges();
                    // Reloads from the database instead of appending the new rows, so the grid
                    // shows the saved state, including rows from earlier imports.
                    FolyoszlaDataGrid.ItemsSource = _context.AdoTetel.ToList();
                    groupedMegnevezes.Clear();
                    groupedMegnevezes = _context.AdoTetel.Select(a => a.Megnevezes).Distinct().OrderBy(m => m).ToList();
                    groupedMegnevezes.Insert(0, "Összes adó");
                    groupedMegnevezes.Insert(0, "Szűrő törlése");
                    // ItemsSource is cleared before reassigning so the combo rebinds to the
                    // rebuilt list.
                    AdoCmb.ItemsSource = null;
                    AdoCmb.ItemsSource = groupedMegnevezes;

                }
                catch (Exception ex)
                {
                    MessageBox.Show("Hiba történt a fájl feldolgozása közben: " + ex.Message, "Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Deserializes the file into AdoSzamla with the root element overridden to
        /// adoszamlaTeteles in namespace adoszamlaafr:export; a document with another root or
        /// namespace makes Deserialize throw, and FileMode.Open throws if the file is missing. Both
        /// exceptions reach the caller's catch.
        /// </summary>
        private AdoSzamla ProcessXmlFile(string filePath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(AdoSzamla), new XmlRootAttribute("adoszamlaTeteles")
            {
                Namespace = "adoszamlaafr:export"
            });
            // The using block closes the stream even when deserialization throws.
            using (FileStream fs = new FileStream(filePath, FileMode.Open))
            {
                return (AdoSzamla)serializer.Deserialize(fs);
            }
        }

        /// <summary>
        /// Sums debit minus credit (t minus k) over the rows selected in kartonDataGrid and shows
        /// it with two decimals, e.g. rows (t 100, k 0) and (t 0, k 40) give 60. Because the
        /// arithmetic is on decimal?, a null t or k on any selected row makes the running total
        /// null, which formats as empty text.
        /// </summary>
        private void Kijeloltsorokosszege_Click(object sender, RoutedEventArgs e)
        {
            decimal? totalTartozik = 0;
            foreach (var row in kartonDataGrid.SelectedItems)
            {
                // The pattern match skips anything that is not ResultData, such as the grid's
                // blank new-item row.
                if (row is ResultData dataRow)
                {
                    totalTartozik += dataRow.t - dataRow.k;
                }
            }
            KartonOsszeg.Text = "Összesen: " + string.Format("{0:n2}", totalTartozik);
        }

        /// <summary>
        /// Totals the liability amounts and the payment amounts separately over the selected
        /// import-grid rows and shows both on one line; with no selection both totals print as
        /// zero.
        /// </summary>
        private void BevalSorokOsszege_Click(object sender, RoutedEventArgs e)
        {
            decimal? totalEloiras = 0;
            decimal? totalFizetes = 0;

            foreach (var item in AdoszlaDataGrid.SelectedItems)
            {
                // The as-cast gives null for the grid's blank new-item row, which is skipped.
                AdoTetel adoitem = item as AdoTetel;
                if (adoitem == null) continue;

                totalEloiras += adoitem.KotelezettsegEloiras;
                totalFizetes += adoitem.PenzforgalomBefizetes;

            }
            BevallasOsszeg.Text = "Köt.Összesen: " + string.Format("{0:n2}", totalEloiras) + " | Pénzforg.Összesen: " + string.Format("{0:n2}", totalFizetes);
        }

        /// <summary>
        /// Lists in kartonDataGrid the Adat rows whose fk equals the chosen account's code, sorted
        /// by dt; this replaces whatever UpdateFilteredData had put there.
        /// </summary>
        private void FkCmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Selection changes raised before the window and the combo are loaded are ignored.
            if (!IsLoaded || !FkCmb.IsLoaded) return;

            // When the selection is cleared, as AddAdo_Click does with SelectedIndex -1,
            // SelectedItem is null, the pattern fails and the grid keeps its current rows.
            if (FkCmb.SelectedItem is Felvitel_szamlakeret.FokDisplay selectedFok)
            {
                // Szűrés a Fk mező alapján
                kartonDataGrid.ItemsSource = _context.Adat.Where(x => x.fk == selectedFok.Fk).OrderBy(x => x.dt).ToList();
            }

        }

        /// <summary>
        /// Only guards against early events; picking a tax type here changes nothing until the Add
        /// button is pressed.
        /// </summary>
        private void AdoCmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!this.IsLoaded || !AdoCmb.IsLoaded)
            {
                return;
            }            
        }

        /// <summary>
        /// Applies the combo's current entry: an ordinary name is added once and the filter re-run;
        /// 'Összes adó' is added and the account selection cleared before re-running; 'Szűrő
        /// törlése' empties the selection list, both result lists, the account combo, all four
        /// checkboxes and both grids.
        /// </summary>
        private void AddAdo_Click(object sender, RoutedEventArgs e)
        {
            var selectedAdo = AdoCmb.SelectedItem as string;

            // The Contains test keeps each name in the list once, so pressing Add again for the
            // same name does not re-query.
            if (selectedAdo != null && (selectedAdo != "Összes adó") && !selectedAdonemek.Contains(selectedAdo))
            {
                selectedAdonemek.Add(selectedAdo);
                UpdateFilteredData();
            }
            // 'Összes adó' makes UpdateFilteredData ignore the other names and the checkboxes and
            // empty the ledger grid, so the account combo is cleared to match.
            if (selectedAdo != null && (selectedAdo == "Összes adó"))
            {
                selectedAdonemek.Add(selectedAdo);
                FkCmb.SelectedIndex = -1;
                UpdateFilteredData();
            }
            if (selectedAdo != null && (selectedAdo == "Szűrő törlése"))
            {
                selectedAdonemek.Clear();
                allItems.Clear();
                result.Clear();
                FkCmb.SelectedIndex = -1;
                BefCheckBox.IsChecked = false;
                BevCheckBox.IsChecked = false;
                TartCheckBox.IsChecked = false;
                KovCheckBox.IsChecked = false;
                AdoszlaDataGrid.ItemsSource = null;
                kartonDataGrid.ItemsSource = null;
            }
            // Resetting to index 0 puts the combo back on 'Szűrő törlése'; AdoCmb_SelectionChanged
            // does nothing with the change, so this only resets the display.
            AdoCmb.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds both grids from selectedAdonemek and the four checkboxes. The upper grid gets
        /// AdoTetel rows of the chosen names, optionally narrowed to payment-only or liability-only
        /// fields; the lower grid gets ledger rows from KartonLekerdezes for the names' code
        /// prefixes, optionally narrowed to debit-only or credit-only. Columns are found by header
        /// text, so every header string here must match the XAML exactly, or FirstOrDefault yields
        /// null and the Visibility assignment throws.
        /// </summary>
        private void UpdateFilteredData()
        {
            // An unset (null) checkbox counts as unchecked.
            bool isBeallasChecked = BevCheckBox.IsChecked ?? false;
            bool isbefizetesChecked = BefCheckBox.IsChecked ?? false;
            bool isTartozikChecked = TartCheckBox.IsChecked ?? false;
            bool isKovetelChecked = KovCheckBox.IsChecked ?? false;

            // 'Összes adó' overrides everything: all rows are shown, the ledger grid is emptied
            // and the checkboxes are not consulted.
            if (selectedAdonemek.Contains("Összes adó"))
            {
                allItems = _context.AdoTetel.ToList();
                AdoszlaDataGrid.ItemsSource = allItems;
                kartonDataGrid.ItemsSource = null;
                return;
            }
            else
            {
                // Contains on the list becomes a set-membership test in the query, so only rows
                // whose Megnevezes exactly equals a selected name come back.
                allItems = (_context.AdoTetel.Where(x => selectedAdonemek.Contains(x.Megnevezes)).ToList());
                // The payment checkbox is tested before the liability checkbox; CheckBox_Changed
                // keeps the two exclusive, so normally at most one of these branches applies.
                if (isbefizetesChecked)
                {
                    // New AdoTetel objects with the liability fields blanked (date and name null,
                    // amount 0), so the grid shows only payment data; Szamlaszam is not copied and
                    // stays at its default.
                    allItems = allItems.Select(x => new AdoTetel
                    {
                        Megnevezes = x.Megnevezes,
                        KotelezettsegDatum = null,
                        KotelezettsegMegnevezes = null,
                        KotelezettsegEloiras = 0,
                        PenzforgalomTeljesites = x.PenzforgalomTeljesites,
                        PenzforgalomTetelTipus = x.PenzforgalomTetelTipus,
                        PenzforgalomBefizetes = x.PenzforgalomBefizetes
                    }).ToList();
                    // Payment columns are shown and liability columns collapsed, to match the
                    // blanked fields.
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Pénzforg.Telj").Visibility = Visibility.Visible;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Pénzforg.Típus").Visibility = Visibility.Visible;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Pénzforg.Befizetés").Visibility = Visibility.Visible;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Köt.Datum").Visibility = Visibility.Collapsed;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Köt.Megnevezes").Visibility = Visibility.Collapsed;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Köt.Előírás").Visibility = Visibility.Collapsed;
                    
                }
                else if (isBeallasChecked)
                {
                    // Mirror of the payment branch: the liability fields are kept, the payment
                    // date and type set to null and the payment amount to 0.
                    allItems = allItems.Select(x => new AdoTetel
                    {
                        Megnevezes = x.Megnevezes,
                        KotelezettsegDatum = x.KotelezettsegDatum,
                        KotelezettsegMegnevezes = x.KotelezettsegMegnevezes,
                        KotelezettsegEloiras = x.KotelezettsegEloiras,
                        PenzforgalomTeljesites = null,
                        PenzforgalomTetelTipus = null,
                        PenzforgalomBefizetes = 0,
                    }).ToList();
                    // Liability columns are shown and payment columns collapsed.
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Köt.Datum").Visibility = Visibility.Visible;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Köt.Megnevezes").Visibility = Visibility.Visible;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Köt.Előírás").Visibility = Visibility.Visible;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Pénzforg.Telj").Visibility = Visibility.Collapsed;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Pénzforg.Típus").Visibility = Visibility.Collapsed;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Pénzforg.Befizetés").Visibility = Visibility.Collapsed;


                }
                else
                {
                    // Neither checkbox: the loaded rows are kept as they are and all six columns
                    // are shown.
                    AdoszlaDataGrid.ItemsSource = allItems;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Köt.Datum").Visibility = Visibility.Visible;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Köt.Megnevezes").Visibility = Visibility.Visible;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Köt.Előírás").Visibility = Visibility.Visible;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Pénzforg.Telj").Visibility = Visibility.Visible;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Pénzforg.Típus").Visibility = Visibility.Visible;
                    AdoszlaDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Pénzforg.Befizetés").Visibility = Visibility.Visible;
                }                
            }
            // Every path other than 'Összes adó' reaches here, so the upper grid ends bound to the
            // final value of allItems.
            AdoszlaDataGrid.ItemsSource = allItems;

            // Each selected name is cut at its first hyphen and its spaces removed to give a code
            // prefix, e.g. '123 - Something' becomes '123'; a name without a hyphen is used whole,
            // minus spaces.
            List<string> tokenPrefixes = selectedAdonemek.Select(m => m.Split('-')[0].Replace(" ", "")).ToList();
            // The ledger query runs on every filter change, even when only an upper-grid checkbox
            // moved.
            result = KartonLekerdezes(tokenPrefixes);
            if (isTartozikChecked)
            {
                // Debit-only view: rows with a nonzero t are kept and k is set to null. A null t
                // also passes, because a lifted '!=' comparison of null with 0 is true.
                result = result.Where(x => x.t != 0).Select(x => new ResultData
                {
                    az = x.az,
                    dt = x.dt,
                    pk = x.pk,
                    bs = x.bs,
                    tn = x.tn,
                    fk = x.fk,
                    fkn = x.fkn,
                    t = x.t,
                    k = null
                }).ToList();
                // Of the six columns toggled here, only Tartozik stays visible.
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Partner").Visibility = Visibility.Collapsed;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "BizonylatSzám").Visibility = Visibility.Collapsed;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Megnevezés").Visibility = Visibility.Collapsed;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Követel").Visibility = Visibility.Collapsed;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Tartozik").Visibility = Visibility.Visible;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Kontír").Visibility = Visibility.Collapsed;
            }
            else if (isKovetelChecked)
            {
                // Credit-only view, the mirror of the debit branch: rows whose k is nonzero or
                // null are kept and t is set to null.
                result = result.Where(x => x.k != 0).Select(x => new ResultData
                {
                    az = x.az,
                    dt = x.dt,
                    pk = x.pk,
                    bs = x.bs,
                    tn = x.tn,
                    fk = x.fk,
                    fkn = x.fkn,
                    t = null,
                    k = x.k
                }).ToList();
                // Of the six columns toggled here, only Követel stays visible.
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Partner").Visibility = Visibility.Collapsed;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "BizonylatSzám").Visibility = Visibility.Collapsed;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Megnevezés").Visibility = Visibility.Collapsed;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Tartozik").Visibility = Visibility.Collapsed;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Követel").Visibility = Visibility.Visible;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Kontír").Visibility = Visibility.Collapsed;
            }
            else
            {
                // No ledger checkbox: all rows and all six columns are shown.
                kartonDataGrid.ItemsSource = result;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Partner").Visibility = Visibility.Visible;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "BizonylatSzám").Visibility = Visibility.Visible;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Megnevezés").Visibility = Visibility.Visible;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Tartozik").Visibility = Visibility.Visible;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Követel").Visibility = Visibility.Visible;
                kartonDataGrid.Columns.FirstOrDefault(c => c.Header.ToString() == "Kontír").Visibility = Visibility.Visible;
            }
            // Assigned after the branches so that the narrowed list from either checkbox branch is
            // what the grid shows and what OnChecked1 later edits.
            kartonDataGrid.ItemsSource = result;

        }

        /// <summary>
        /// Returns ledger rows for accounts whose Fokonyv.Csoport contains any of the given
        /// prefixes. Adat rows are grouped by az, dt, pk, bs, fk and fkn with t and k summed and
        /// the largest tn kept, then left-joined in memory to Adatx on (az, fk) to attach sz. An
        /// empty prefix list matches no account and yields an empty list.
        /// </summary>
        private List<ResultData> KartonLekerdezes(List<string> Adokodok)
        {
            // Matching is by substring, so a prefix like '12' also selects an account whose group
            // value contains '123'.
            var filteredKarton = _context.Fokonyv
            .Where(x => Adokodok.Any(adokod => x.Csoport.Contains(adokod)))
            .Select(x => x.Fokszam)
            .ToList();

            // Contains over the materialized account list is sent to the database as a membership
            // test; nothing runs until the grouped projection below is listed.
            var queryableadat = _context.Adat
                  .Where(adat => filteredKarton.Contains(adat.fk));

            // Postings sharing all six key values collapse into one row; e.g. two rows with t 100
            // and 50 and k null and 20 become t 150, k 20, since Sum skips null values.
            var grouped = queryableadat.GroupBy(adat => new
            {
                adat.az,
                adat.dt,
                adat.pk,
                adat.bs,
                adat.fk,
                adat.fkn
            });

            // ToList ends the database part; ordering by dt and the join with Adatx run in memory,
            // and GroupJoin enumerates the whole Adatx set to build its lookup. DefaultIfEmpty
            // keeps rows without an Adatx match (sz null), and a row matching several Adatx
            // entries is repeated once per match with the same t and k.
            return grouped.Select(g => new
            {
                g.Key.az,
                g.Key.dt,
                g.Key.pk,
                g.Key.bs,
                tn = g.Max(x => x.tn),
                g.Key.fk,
                g.Key.fkn,
                t = g.Sum(x => x.t),
                k = g.Sum(x => x.k)
            }).ToList()
            .OrderBy(x => x.dt)
            .GroupJoin(_context.Adatx,
                       fa => new
                       {
                           fa.az,
                           fa.fk
                       },
                       ax => new
                       {
                           ax.az,
                           ax.fk
                       },
                       (fa, g) => new { fa, g })
            .SelectMany(a => a.g.DefaultIfEmpty(),
                        (a, subAx) => new ResultData
                        {
                            az = a.fa.az,
                            dt = a.fa.dt,
                            pk = a.fa.pk,
                            bs = a.fa.bs,
                            tn = a.fa.tn,
                            fk = a.fa.fk,
                            fkn = a.fa.fkn,
                            t = a.fa.t,
                            k = a.fa.k,
                            sz = subAx != null ? subAx.sz : null
                        }).ToList();
        }

        /// <summary>
        /// Same pipeline as KartonLekerdezes with two differences: accounts are selected by
        /// Fokonyv.CsoportMasodlagos, and tn is part of the grouping key instead of being
        /// maximized, so postings that differ only in tn stay separate rows.
        /// </summary>
        private List<ResultData> KartonLekerdezes1(List<string> Adokodok)
        {
            var filteredKarton = _context.Fokonyv
            .Where(x => Adokodok.Any(adokod => x.CsoportMasodlagos.Contains(adokod)))
            .Select(x => x.Fokszam)
            .ToList();

            var queryableadat = _context.Adat
                  .Where(adat => filteredKarton.Contains(adat.fk));

            var grouped = queryableadat.GroupBy(adat => new
            {
                adat.az,
                adat.dt,
                adat.pk,
                adat.bs,
                adat.tn,
                adat.fk,
                adat.fkn
            });

            return grouped.Select(g => new
            {
                g.Key.az,
                g.Key.dt,
                g.Key.pk,
                g.Key.bs,
                g.Key.tn,
                g.Key.fk,
                g.Key.fkn,
                t = g.Sum(x => x.t),
                k = g.Sum(x => x.k)
            }).ToList()
            .OrderBy(x => x.dt)
            .GroupJoin(_context.Adatx,
                       fa => new
                       {
                           fa.az,
                           fa.fk
                       },
                       ax => new
                       {
                           ax.az,
                           ax.fk
                       },
                       (fa, g) => new { fa, g })
            .SelectMany(a => a.g.DefaultIfEmpty(),
                        (a, subAx) => new ResultData
                        {
                            az = a.fa.az,
                            dt = a.fa.dt,
                            pk = a.fa.pk,
                            bs = a.fa.bs,
                            tn = a.fa.tn,
                            fk = a.fa.fk,
                            fkn = a.fa.fkn,
                            t = a.fa.t,
                            k = a.fa.k,
                            sz = subAx != null ? subAx.sz : null
                        }).ToList();
        }

        /// <summary>
        /// Builds the pairing workbook. For each tax type except '104 - Általános forgalmi adó',
        /// liabilities are paired with ledger credits of the month before by three rules, and
        /// payments with ledger debits of the same date; unpaired entries on either side are kept.
        /// The two results are then written side by side per tax type, saved to the chosen path and
        /// opened.
        /// </summary>
        private void Osszeallit_Click(object sender, RoutedEventArgs e)
        {
            // Excel fájl létrehozása
            SaveFileDialog save = new SaveFileDialog();
            save.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            save.Title = "Excel File mentése";
            save.FileName = "Adófolyószámla";

            // Cancelling the save dialog stops before any query runs.
            if (save.ShowDialog() != true) return;

            OsszallItems.Clear();
            // One load of every AdoTetel row; the per-type filtering below works on this in-memory
            // list.
            OsszallItems = _context.AdoTetel.ToList();
            // The output lists are cleared so a second export from the same window does not repeat
            // the first one's rows.
            rendezettLista.Clear();
            rendezettLista1.Clear();

            // This local shadows the field of the same name; grouping in the database gives one
            // entry per distinct Megnevezes.
            var groupedMegnevezes = _context.AdoTetel.GroupBy(x => x.Megnevezes);
            var distinctMegnevezes = groupedMegnevezes.Select(m => new { Megnevezes = m.Key }).ToList();

            foreach (var item in distinctMegnevezes)
            {
                // Exact text comparison: only that name is skipped, and its rows appear on neither
                // side of the workbook.
                if (item.Megnevezes != "104 - Általános forgalmi adó")
                {
                    BevallasItems.Clear();
                    // Declaration rows are those with a non-empty liability date; rows carrying
                    // only payment data are left for the payment pairing further down.
                    BevallasItems = OsszallItems.Where(x => x.Megnevezes == item.Megnevezes && !string.IsNullOrEmpty(x.KotelezettsegDatum)).ToList();

                    List<string> tokenPrefixes = new List<string>();
                    // Spaces are removed first and the result cut at the first hyphen, e.g. '123 -
                    // Something' becomes '123-Something' and then '123'.
                    tokenPrefixes.Add(item.Megnevezes.Replace(" ", "").Split('-')[0]);
                    KonyvelesItems = KartonLekerdezes(tokenPrefixes);
                    // Both group columns contribute, so an account carrying the prefix in both
                    // Csoport and CsoportMasodlagos contributes its postings twice.
                    KonyvelesItems.AddRange(KartonLekerdezes1(tokenPrefixes));

                    // BevallasDatum is the yyyy.MM of the month before the liability date:
                    // GetPreviousMonthLastDay steps back one month and Substring(0, 7) keeps year
                    // and month, so month 03 maps to 02 of the same year and 01 to 12 of the year
                    // before.
                    var bevLista = BevallasItems.Select(x => new
                    {
                        x.Megnevezes,
                        x.KotelezettsegDatum,
                        BevallasDatum = !string.IsNullOrEmpty(x.KotelezettsegDatum) ? GetPreviousMonthLastDay(x.KotelezettsegDatum).Substring(0, 7) : "",
                        x.KotelezettsegMegnevezes,
                        x.KotelezettsegEloiras
                    }).ToList();

                    // Candidate bookings are rows whose k is nonzero or null, keyed by the yyyy.MM
                    // of their dt; dt must use the same text layout as BevallasDatum for the joins
                    // to match.
                    var konyvLista = KonyvelesItems.Where(x => x.k != 0).Select(x => new
                    {
                        x.az,
                        x.dt,
                        konyvdt = !string.IsNullOrEmpty(x.dt) ? x.dt.Substring(0, 7) : "",
                        x.fk,
                        x.fkn,
                        x.k
                    }).ToList();

                    // Credits are summed per booking date and account, e.g. credits of 40 000 and
                    // 60 000 on the same dt and fk give one entry of 100 000; az is left empty on
                    // these sums.
                    var konyvOsszegek = KonyvelesItems
                        .Where(x => x.k != 0)
                        .GroupBy(x => new { x.dt, konyvdt = !string.IsNullOrEmpty(x.dt) ? x.dt.Substring(0, 7) : "", x.fk, x.fkn })
                        .Select(g => new
                        {
                            az = "", // Üres, mivel nem szükséges
                            dt = g.Key.dt,
                            konyvdt = g.Key.konyvdt,
                            g.Key.fk,
                            g.Key.fkn,
                            k = g.Sum(x => x.k) // Az összeg
                        }).ToList();


                    // Rule 1, exact: a liability matches a credit of the same month whose amount
                    // equals the liability's absolute value, e.g. an entry of -250 000 matches a
                    // credit of 250 000. A liability matching several credits yields one row per
                    // credit.
                    var matchedForintban = (from bev in bevLista
                                            join konyv in konyvLista on new
                                            {
                                                BevallasDatum = bev.BevallasDatum,
                                                Osszeg = Math.Abs(bev.KotelezettsegEloiras)
                                            }
                                            equals new
                                            {
                                                BevallasDatum = konyv.konyvdt,
                                                Osszeg = konyv.k ?? 0
                                            }
                                            select new ResultItem
                                            {
                                                Megnevezes = bev.Megnevezes,
                                                KotelezettsegDatum = bev.KotelezettsegDatum,
                                                BevallasDatum = bev.BevallasDatum,
                                                KotelezettsegMegnevezes = bev.KotelezettsegMegnevezes,
                                                KotelezettsegEloiras = bev.KotelezettsegEloiras,
                                                KozosDt = bev.BevallasDatum,
                                                KozosRendDt = bev.KotelezettsegDatum,
                                                Az = konyv.az,
                                                Dt = konyv.dt,
                                                Konyvdt = konyv.konyvdt,
                                                Fk = konyv.fk,
                                                Fkn = konyv.fkn,
                                                K = konyv.k
                                            }).ToList();

                    // 2. Ellenőrzés: KotelezettsegEloiras és K kerekítése ezer forintra
                    var matchedEzerForintban = (from bev in bevLista
                                                join konyv in konyvLista on new
                                                {
                                                    // The liability side is rounded to whole units only,
                                                    // while the credit is rounded to the nearest
                                                    // thousand: a liability of 125 000 matches credits
                                                    // from 124 500 up to but not including 125 500,
                                                    // since 124.5 rounds away from zero to 125.
                                                    BevallasDatum = bev.BevallasDatum,
                                                    Osszeg = Math.Round(Math.Abs(bev.KotelezettsegEloiras), MidpointRounding.AwayFromZero)
                                                }
                                                equals new
                                                {
                                                    BevallasDatum = konyv.konyvdt,
                                                    Osszeg = Math.Round((konyv.k ?? 0) / 1000, MidpointRounding.AwayFromZero) * 1000
                                                }
                                                select new ResultItem
                                                {
                                                    Megnevezes = bev.Megnevezes,
                                                    KotelezettsegDatum = bev.KotelezettsegDatum,
                                                    BevallasDatum = bev.BevallasDatum,
                                                    KotelezettsegMegnevezes = bev.KotelezettsegMegnevezes,
                                                    KotelezettsegEloiras = bev.KotelezettsegEloiras,
                                                    KozosDt = bev.BevallasDatum,
                                                    KozosRendDt = bev.KotelezettsegDatum,
                                                    Az = "Kerekítve:" + konyv.az,
                                                    Dt = konyv.dt,
                                                    Konyvdt = konyv.konyvdt,
                                                    Fk = konyv.fk,
                                                    Fkn = konyv.fkn,
                                                    K = konyv.k
                                                }).ToList();

                    // 3. Ellenőrzés: Összegzett értékek alapján
                    var matchedOsszEzer = (from bev in bevLista
                                           join konyv in konyvOsszegek on new
                                           {
                                               // Same thousand rounding as rule 2, but against the
                                               // per-date-and-account sums, so a liability can
                                               // match several credits booked on one day that add
                                               // up to it; these rows carry 'Σ:' in Az.
                                               BevallasDatum = bev.BevallasDatum,
                                               Osszeg = Math.Round(Math.Abs(bev.KotelezettsegEloiras), MidpointRounding.AwayFromZero)
                                           }
                                           equals new
                                           {
                                               BevallasDatum = konyv.konyvdt,
                                               Osszeg = Math.Round((konyv.k ?? 0) / 1000, MidpointRounding.AwayFromZero) * 1000
                                           }
                                           select new ResultItem
                                           {
                                               Megnevezes = bev.Megnevezes,
                                               KotelezettsegDatum = bev.KotelezettsegDatum,
                                               BevallasDatum = bev.BevallasDatum,
                                               KotelezettsegMegnevezes = bev.KotelezettsegMegnevezes,
                                               KotelezettsegEloiras = bev.KotelezettsegEloiras,
                                               KozosDt = bev.BevallasDatum,
                                               KozosRendDt = bev.KotelezettsegDatum,
                                               Az = "Σ:",
                                               Dt = konyv.dt,
                                               Konyvdt = konyv.konyvdt,
                                               Fk = konyv.fk,
                                               Fkn = konyv.fkn,
                                               K = konyv.k
                                           }).ToList();

                    //.................................... ha a forintos egyezések darabszáma legalább annyi, mint az összegzett egyezéseké
                    if (matchedForintban.Count >= matchedOsszEzer.Count)
                    {
                        // Exact pairing is used when it found at least as many pairs as the summed
                        // rule, and being tested first it wins ties. A liability counts as covered
                        // when some pair has its month and a K equal to its absolute amount;
                        // uncovered ones are added with empty booking fields.
                        var ResultItems = bevLista
                            .Where(bev => !matchedForintban.Any(m => m.BevallasDatum == bev.BevallasDatum && Math.Abs(bev.KotelezettsegEloiras) == m.K))
                            .Select(bev => new ResultItem
                            {
                                Megnevezes = bev.Megnevezes,
                                KotelezettsegDatum = bev.KotelezettsegDatum,
                                BevallasDatum = bev.BevallasDatum,
                                KotelezettsegMegnevezes = bev.KotelezettsegMegnevezes,
                                KotelezettsegEloiras = bev.KotelezettsegEloiras,
                                KozosDt = bev.BevallasDatum,
                                KozosRendDt = bev.KotelezettsegDatum,
                                Az = null,
                                Dt = null,
                                Konyvdt = null,
                                Fk = null,
                                Fkn = null,
                                K = null
                            }).ToList();

                        // Credits not used by any exact pair are added with empty declaration
                        // fields; KozosDt is the booking month so they sort among that month's
                        // declarations, and KozosRendDt the full booking date.
                        var ResultItems1 = konyvLista
                            .Where(konyv => !matchedForintban.Any(m => m.Konyvdt == konyv.konyvdt && m.K == konyv.k))
                            .Select(konyv => new ResultItem
                            {
                                Megnevezes = item.Megnevezes,
                                KotelezettsegDatum = null,
                                BevallasDatum = null,
                                KotelezettsegMegnevezes = null,
                                KotelezettsegEloiras = null,
                                KozosDt = konyv.konyvdt,
                                KozosRendDt = konyv.dt,
                                Az = konyv.az,
                                Dt = konyv.dt,
                                Konyvdt = konyv.konyvdt,
                                Fk = konyv.fk,
                                Fkn = konyv.fkn,
                                K = konyv.k
                            }).ToList();

                        // Pairs and leftovers are merged, sorted by month text and then by
                        // liability or booking date, and appended to the running list for all tax
                        // types.
                        rendezettLista.AddRange(matchedForintban.Concat(ResultItems).Concat(ResultItems1).OrderBy(x => x.KozosDt).ThenBy(x => x.KozosRendDt).ToList());

                    }
                    //.................................... ha az ezer forintra kerekített egyezések darabszáma legalább annyi, mint az összegzett egyezéseké
                    else
                    if (matchedEzerForintban.Count >= matchedOsszEzer.Count)
                    {
                        // Rounded pairing is chosen when it found at least as many pairs as the
                        // summed rule; the coverage test repeats the rule-2 rounding on the
                        // liability and on the paired K.
                        var ResultItems = bevLista
                            .Where(bev => !matchedEzerForintban.Any(m => m.BevallasDatum == bev.BevallasDatum && Math.Round(Math.Abs(bev.KotelezettsegEloiras), MidpointRounding.AwayFromZero) == Math.Round((m.K ?? 0) / 1000, MidpointRounding.AwayFromZero) * 1000))
                            .Select(bev => new ResultItem
                            {
                                Megnevezes = bev.Megnevezes,
                                KotelezettsegDatum = bev.KotelezettsegDatum,
                                BevallasDatum = bev.BevallasDatum,
                                KotelezettsegMegnevezes = bev.KotelezettsegMegnevezes,
                                KotelezettsegEloiras = bev.KotelezettsegEloiras,
                                KozosDt = bev.BevallasDatum,
                                KozosRendDt = bev.KotelezettsegDatum,
                                Az = null,
                                Dt = null,
                                Konyvdt = null,
                                Fk = null,
                                Fkn = null,
                                K = null
                            }).ToList();

                        // A credit counts as used when some rounded pair has its month and a
                        // liability amount that, rounded to whole units, equals this credit
                        // rounded to the nearest thousand.
                        var ResultItems1 = konyvLista
                            .Where(konyv => !matchedEzerForintban.Any(m => m.Konyvdt == konyv.konyvdt && Math.Round(Math.Abs(m.KotelezettsegEloiras ?? 0), MidpointRounding.AwayFromZero) == Math.Round((konyv.k ?? 0) / 1000, MidpointRounding.AwayFromZero) * 1000))
                            .Select(konyv => new ResultItem
                            {
                                Megnevezes = item.Megnevezes,
                                KotelezettsegDatum = null,
                                BevallasDatum = null,
                                KotelezettsegMegnevezes = null,
                                KotelezettsegEloiras = null,
                                KozosDt = konyv.konyvdt,
                                KozosRendDt = konyv.dt,
                                Az = konyv.az,
                                Dt = konyv.dt,
                                Konyvdt = konyv.konyvdt,
                                Fk = konyv.fk,
                                Fkn = konyv.fkn,
                                K = konyv.k
                            }).ToList();
                        rendezettLista.AddRange(matchedEzerForintban.Concat(ResultItems).Concat(ResultItems1).OrderBy(x => x.KozosDt).ThenBy(x => x.KozosRendDt).ToList());



                    }
                    //.................................... egyébként az összegzett egyezések alapján
                    else
                    {
                        // Summed pairing is used when it found more pairs than both other rules; a
                        // liability counts as covered when a 'Σ:' pair has its month and a summed
                        // K that rounds to its amount.
                        var ResultItems = bevLista
                            .Where(bev => !matchedOsszEzer.Any(m => m.BevallasDatum == bev.BevallasDatum && Math.Round(Math.Abs(bev.KotelezettsegEloiras), MidpointRounding.AwayFromZero) == Math.Round((m.K ?? 0) / 1000, MidpointRounding.AwayFromZero) * 1000))
                            .Select(bev => new ResultItem
                            {
                                Megnevezes = bev.Megnevezes,
                                KotelezettsegDatum = bev.KotelezettsegDatum,
                                BevallasDatum = bev.BevallasDatum,
                                KotelezettsegMegnevezes = bev.KotelezettsegMegnevezes,
                                KotelezettsegEloiras = bev.KotelezettsegEloiras,
                                KozosDt = bev.BevallasDatum,
                                KozosRendDt = bev.KotelezettsegDatum,
                                Az = null,
                                Dt = null,
                                Konyvdt = null,
                                Fk = null,
                                Fkn = null,
                                K = null
                            }).ToList();

                        // Here a credit counts as used when any summed pair shares its month,
                        // booking date, account code and account name, so each individual credit
                        // inside a matched daily sum drops out whatever its amount.
                        var ResultItems1 = konyvLista
                            .Where(konyv => !matchedOsszEzer.Any(m => m.Konyvdt == konyv.konyvdt && m.Dt == konyv.dt && m.Fk == konyv.fk && m.Fkn == konyv.fkn))
                            .Select(konyv => new ResultItem
                            {
                                Megnevezes = item.Megnevezes,
                                KotelezettsegDatum = null,
                                BevallasDatum = null,
                                KotelezettsegMegnevezes = null,
                                KotelezettsegEloiras = null,
                                KozosDt = konyv.konyvdt,
                                KozosRendDt = konyv.dt,
                                Az = konyv.az,
                                Dt = konyv.dt,
                                Konyvdt = konyv.konyvdt,
                                Fk = konyv.fk,
                                Fkn = konyv.fkn,
                                K = konyv.k
                            }).ToList();

                        // Merged and sorted the same way as in the other two branches.
                        rendezettLista.AddRange(matchedOsszEzer.Concat(ResultItems).Concat(ResultItems1).OrderBy(x => x.KozosDt).ThenBy(x => x.KozosRendDt).ToList());

                    }

                    //--------------------------------- befizetések hozzárendelése
                    var nem_honapositeljes = OsszallItems
                        .Where(x => x.Megnevezes == item.Megnevezes && x.PenzforgalomBefizetes != 0).ToList();
                    // Payment side: rows of this tax type with a nonzero payment amount, reduced
                    // to the four payment fields.
                    var bev1 = nem_honapositeljes.Select(x => new
                    {
                        x.Megnevezes,
                        x.PenzforgalomTeljesites,
                        x.PenzforgalomTetelTipus,
                        x.PenzforgalomBefizetes
                    }).ToList();

                    // Ledger debits (t nonzero or null) become candidate bookings, with the debit
                    // renamed to k so the result rows share field names with the declaration side;
                    // konyvdt keeps the full date here, not only the month.
                    var konyv1 = KonyvelesItems.Where(x => x.t != 0).Select(x => new
                    {
                        x.az,
                        x.dt,
                        konyvdt = x.dt,
                        x.fk,
                        x.fkn,
                        k = x.t
                    }).ToList();


                    // A payment matches a debit only when its completion date text equals the
                    // booking dt exactly and the absolute amounts are equal, e.g. a payment of -80
                    // 000 matches a debit of 80 000 posted that same day. This side has no
                    // rounding or summing rule.
                    var matchedItems_Befiz = (from bev in bev1
                                              join konyv in konyv1 on new
                                              {
                                                  BevallasDatum = bev.PenzforgalomTeljesites,
                                                  Osszeg = Math.Abs(bev.PenzforgalomBefizetes)
                                              }
                                              equals new
                                              {
                                                  BevallasDatum = konyv.dt,
                                                  Osszeg = Math.Abs(konyv.k ?? 0)
                                              }
                                              select new ResultItem1
                                              {
                                                  Megnevezes = bev.Megnevezes,
                                                  PenzforgalomTeljesites = bev.PenzforgalomTeljesites,
                                                  PenzforgalomTetelTipus = bev.PenzforgalomTetelTipus,
                                                  PenzforgalomBefizetes = bev.PenzforgalomBefizetes,
                                                  KozosDt = bev.PenzforgalomTeljesites,
                                                  KozosRendDt = bev.PenzforgalomTeljesites,
                                                  Az = konyv.az,
                                                  Dt = konyv.dt,
                                                  Konyvdt = konyv.dt,
                                                  Fk = konyv.fk,
                                                  Fkn = konyv.fkn,
                                                  K = konyv.k
                                              }).ToList();

                    // Payments not covered by any pair (same date and K equal to the absolute
                    // payment amount) are added with empty booking fields.
                    var ResultItems3 = bev1
                        .Where(bev => !matchedItems_Befiz.Any(m => m.PenzforgalomTeljesites == bev.PenzforgalomTeljesites && ((Math.Abs(bev.PenzforgalomBefizetes) == m.K))
                                                                                                                          ))
                        .Select(bev => new ResultItem1
                        {
                            Megnevezes = bev.Megnevezes,
                            PenzforgalomTeljesites = bev.PenzforgalomTeljesites,
                            PenzforgalomTetelTipus = bev.PenzforgalomTetelTipus,
                            PenzforgalomBefizetes = bev.PenzforgalomBefizetes,
                            KozosDt = bev.PenzforgalomTeljesites,
                            KozosRendDt = bev.PenzforgalomTeljesites,
                            Az = null,
                            Dt = null,
                            Konyvdt = null,
                            Fk = null,
                            Fkn = null,
                            K = null
                        }).ToList();

                    // Debits not used in any pair are added with empty payment fields, sorted
                    // under their own booking date.
                    var ResultItems4 = konyv1
                        .Where(konyv => !matchedItems_Befiz.Any(m => m.Konyvdt == konyv.dt && m.K == konyv.k))
                        .Select(konyv => new ResultItem1
                        {
                            Megnevezes = item.Megnevezes,
                            PenzforgalomTeljesites = null,
                            PenzforgalomTetelTipus = null,
                            PenzforgalomBefizetes = null,
                            KozosDt = konyv.dt,
                            KozosRendDt = konyv.dt,
                            Az = konyv.az,
                            Dt = konyv.dt,
                            Konyvdt = konyv.dt,
                            Fk = konyv.fk,
                            Fkn = konyv.fkn,
                            K = konyv.k
                        }).ToList();

                    // Merged and sorted by date text into the right-hand running list.
                    rendezettLista1.AddRange(matchedItems_Befiz.Concat(ResultItems3).Concat(ResultItems4).OrderBy(x => x.KozosDt).ThenBy(x => x.KozosRendDt).ToList());

                }

            }



            // Rows are grouped per tax-type name for the sheet, leaving out rows with an empty
            // name; the two dictionaries can have different keys, hence the union below.
            var groupedData = rendezettLista
                .Where(x => !string.IsNullOrEmpty(x.Megnevezes))
                .GroupBy(x => x.Megnevezes)
                .ToDictionary(g => g.Key, g => g.ToList());
            var groupedData1 = rendezettLista1
                .Where(x => !string.IsNullOrEmpty(x.Megnevezes))
                .GroupBy(x => x.Megnevezes)
                .ToDictionary(g => g.Key, g => g.ToList());

            // Sorted union of the names from both sides, so a tax type with only payments or only
            // declarations still gets a block.
            var megnevezesek = groupedData.Keys.Union(groupedData1.Keys).OrderBy(k => k).ToList();

            // Cursor beállítása
            Mouse.OverrideCursor = Cursors.Wait;

            // Excel fájl létrehozása
            ExcelPackage excel = new ExcelPackage();
            var worksheet = excel.Workbook.Worksheets.Add("Adófolyószámla");
            // Default height 12.75 points; rows 1 and 2 hold the header texts and are made taller
            // and bold.
            worksheet.DefaultRowHeight = 12.75;
            worksheet.Row(1).Height = 20;
            worksheet.Row(1).Style.Font.Bold = true;
            worksheet.Row(2).Height = 20;
            worksheet.Row(2).Style.Font.Bold = true;

            // Customer name and preparer come from File_mentes rows found by their DataQuestion
            // text; if no row exists, concatenating null leaves the label alone in the cell.
            worksheet.Cells[1, 1].Value = "Ügyfél neve: " + _context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault()?.DataResponse ?? "";
            worksheet.Cells[2, 5].Value = "Készítette: " + _context.File_mentes.Where(x => x.DataQuestion == "Könyvvizsgáló neve").FirstOrDefault()?.DataResponse ?? "";
            // The closing date is always the last day of the year before the current one, taken
            // from the machine clock when the sheet is built.
            worksheet.Cells[2, 1].Value = "Fordulónap: " + (DateTime.Now.Year -1).ToString() + ".12.31" ;
            worksheet.Cells[3, 1].Value = "Cél:";
            worksheet.Cells[4, 1].Value = "Megállapítás:";
            worksheet.Cells[5, 1].Value = "Következtetés:";


            int row = 7;
            // Fejléc
            worksheet.Cells[row, 1].Value = "Adónem";
            worksheet.Cells[row, 2].Value = "KotelezettsegDatum";
            worksheet.Cells[row, 3].Value = "KotelezettsegMegnevezes";
            worksheet.Cells[row, 4].Value = "KotelezettsegEloiras";
            worksheet.Cells[row, 5].Value = "Azonosító";
            worksheet.Cells[row, 6].Value = "Könyv.Dt.";
            worksheet.Cells[row, 7].Value = "FkSzla";
            worksheet.Cells[row, 8].Value = "FkSzlaNeve";
            worksheet.Cells[row, 9].Value = "Összeg";

            worksheet.Cells[row, 11].Value = "PenzforgalomTeljesites";
            worksheet.Cells[row, 12].Value = "PenzforgalomTetelTipus";
            worksheet.Cells[row, 13].Value = "PenzforgalomBefizetes";
            worksheet.Cells[row, 14].Value = "Azonosító(Könyvelési)";
            worksheet.Cells[row, 15].Value = "Konyvdt";
            worksheet.Cells[row, 16].Value = "FkSzla";
            worksheet.Cells[row, 17].Value = "FkSzlaNeve";
            worksheet.Cells[row, 18].Value = "Összeg";
            row += 1;
            // Row 7 is bolded and left-aligned after the header texts are in place.
            worksheet.Row(7).Style.Font.Bold = true;
            worksheet.Row(7).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Left;
            // rowIndex is the first row of the current tax-type block.
            int rowIndex = row;
            foreach (var megnevezes in megnevezesek)
            {
                var leftList = groupedData.ContainsKey(megnevezes) ? groupedData[megnevezes] : new List<ResultItem>();
                var rightList = groupedData1.ContainsKey(megnevezes) ? groupedData1[megnevezes] : new List<ResultItem1>();

                // A block is as tall as the longer of its two sides, and the shorter side leaves
                // blank cells below its last row; e.g. 5 declaration rows and 3 payment rows make
                // a 5-row block.
                int rowCount = Math.Max(leftList.Count, rightList.Count);
                for (int i = 0; i < rowCount; i++)
                {
                    // Bal oldal (ResultItem)
                    if (i < leftList.Count)
                    {
                        worksheet.Cells[rowIndex + i, 1].Value = leftList[i].Megnevezes;
                        worksheet.Cells[rowIndex + i, 2].Value = leftList[i].KotelezettsegDatum;
                        worksheet.Cells[rowIndex + i, 3].Value = leftList[i].KotelezettsegMegnevezes;
                        worksheet.Cells[rowIndex + i, 4].Value = leftList[i].KotelezettsegEloiras;
                        worksheet.Cells[rowIndex + i, 5].Value = leftList[i].Az;
                        worksheet.Cells[rowIndex + i, 6].Value = leftList[i].Dt;
                        worksheet.Cells[rowIndex + i, 7].Value = leftList[i].Fk;
                        worksheet.Cells[rowIndex + i, 8].Value = leftList[i].Fkn;
                        worksheet.Cells[rowIndex + i, 9].Value = leftList[i].K;
                        // Rows from the rounded or summed rules are bolded across A to I,
                        // recognised by 'Σ:' or the 'Kerekítve:' text in Az.
                        if (leftList[i].Az == "Σ:" || (!string.IsNullOrEmpty(leftList[i].Az) && leftList[i].Az.Contains("Kerekítve:")))
                        {
                            worksheet.Cells[rowIndex + i, 1, rowIndex + i, 9].Style.Font.Bold = true;
                        }
                    }
                }
                // The right side is written in a separate pass over the same row range.
                for (int i = 0; i < rowCount; i++)
                {
                    // Jobb oldal (ResultItem1)
                    if (i < rightList.Count)
                    {
                        worksheet.Cells[rowIndex + i, 11].Value = rightList[i].PenzforgalomTeljesites;
                        worksheet.Cells[rowIndex + i, 12].Value = rightList[i].PenzforgalomTetelTipus;
                        worksheet.Cells[rowIndex + i, 13].Value = rightList[i].PenzforgalomBefizetes;
                        worksheet.Cells[rowIndex + i, 14].Value = rightList[i].Az;
                        worksheet.Cells[rowIndex + i, 15].Value = rightList[i].Dt;
                        worksheet.Cells[rowIndex + i, 16].Value = rightList[i].Fk;
                        worksheet.Cells[rowIndex + i, 17].Value = rightList[i].Fkn;
                        worksheet.Cells[rowIndex + i, 18].Value = rightList[i].K;
                    }
                }
                // Vonal rajzolása a blokk fölé
                worksheet.Cells["A" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["B" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["C" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["D" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["E" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["F" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["G" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["H" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["I" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["J" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["K" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["L" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["M" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["N" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["O" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["P" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["Q" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheet.Cells["R" + (rowIndex).ToString()].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;

                // One extra row separates blocks; a 5-row block starting at row 8 is followed by a
                // blank row 13, and the next block starts at row 14.
                rowIndex += rowCount + 1;
            }

            // Formázás: ezres tagolás a D, I, M és R oszlopokban

            worksheet.Cells["D8:D" + rowIndex.ToString()].Style.Numberformat.Format = "#,##0";
            // After the loop rowIndex is one past the last block's blank row, so these ranges also
            // cover that trailing row.
            worksheet.Cells["I8:I" + rowIndex.ToString()].Style.Numberformat.Format = "#,##0";
            worksheet.Cells["M8:M" + rowIndex.ToString()].Style.Numberformat.Format = "#,##0";
            worksheet.Cells["R8:R" + rowIndex.ToString()].Style.Numberformat.Format = "#,##0";

            // Automatikus szűrő a táblázat tartományára
            worksheet.Cells["A7:R" + rowIndex.ToString()].AutoFilter = true;


            // Fixed widths in character units for columns A to R; column 10 (J) is the narrow
            // spacer between the two sides.
            worksheet.Column(1).Width = 25;
            worksheet.Column(2).Width = 10;
            worksheet.Column(3).Width = 16;
            worksheet.Column(4).Width = 13;
            worksheet.Column(5).Width = 6;
            worksheet.Column(6).Width = 11;
            worksheet.Column(7).Width = 8;
            worksheet.Column(8).Width = 20;
            worksheet.Column(9).Width = 13;
            worksheet.Column(10).Width = 3;
            worksheet.Column(11).Width = 10;
            worksheet.Column(12).Width = 11;
            worksheet.Column(13).Width = 12;
            worksheet.Column(14).Width = 7;
            worksheet.Column(15).Width = 10;
            worksheet.Column(16).Width = 7;
            worksheet.Column(17).Width = 15;
            worksheet.Column(18).Width = 12;

            // Fejléc fixálása
            worksheet.View.FreezePanes(8, 2); // A fejléc sorai és az A oszlop fagyasztása, így a fejléc és az első oszlop mindig látható marad


            // Fájl mentése
            string excelName = save.FileName;
            // The wait cursor is reset before the save attempt and the message box that follows
            // it.
            Mouse.OverrideCursor = null;

            try
            {
                // An existing file is deleted and recreated, then overwritten with the package
                // bytes; if the file is held open by another program, Delete throws and the
                // exception's message is shown instead.
                if (System.IO.File.Exists(excelName)) System.IO.File.Delete(excelName);
                System.IO.File.Create(excelName).Close();
                System.IO.File.WriteAllBytes(excelName, excel.GetAsByteArray());
                CustomMessageBox.ShowOK("Kész!", "", "Értem");
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK($"{ex.Message}", "", "Rendben");
            }
            // The package is disposed once its bytes have been taken.
            excel.Dispose();

            // A fájl megnyitása
            Process.Start(save.FileName);
        }

        /// <summary>
        /// Parses the year from characters 0 to 3 and the month from 5 to 6, so input must follow a
        /// yyyy.MM layout or int.Parse throws; any day part is ignored. It takes the last day of
        /// that month, steps back one month and formats the result as yyyy.MM.dd. The only caller
        /// keeps just the first seven characters, the previous month's year and month.
        /// </summary>
        private static string GetPreviousMonthLastDay(string dateStr)
        {
            int year = int.Parse(dateStr.Substring(0, 4));       // Év
            int month = int.Parse(dateStr.Substring(5, 2));      // Hónap

            // Az aktuális hónap utolsó napja
            int lastDay = DateTime.DaysInMonth(year, month);
            // AddMonths clamps the day to the target month's length, so the 31st steps back to the
            // 28th or 29th when the previous month is February.
            DateTime currentDate = new DateTime(year, month, lastDay);

            // Egy hónappal korábbi dátum
            DateTime previousMonthLastDay = currentDate.AddMonths(-1);

            // Visszatérés ugyanabban a formátumban (yyyy.MM.dd)
            return previousMonthLastDay.ToString("yyyy.MM.dd");
        }

        /// <summary>
        /// Keeps the two upper-grid checkboxes exclusive: checking one unchecks the other, and then
        /// the filter is rebuilt.
        /// </summary>
        private void CheckBox_Changed(object sender, RoutedEventArgs e)
        {
            // Ha a CheckBox1 be van kapcsolva, akkor CheckBox2-t kikapcsoljuk
            if (sender == BevCheckBox)
            {
                if (BevCheckBox.IsChecked == true)
                {
                    BefCheckBox.IsChecked = false;
                }
            }
            // Ha a CheckBox2 be van kapcsolva, akkor CheckBox1-et kikapcsoljuk
            else if (sender == BefCheckBox)
            {
                if (BefCheckBox.IsChecked == true)
                {
                    BevCheckBox.IsChecked = false;
                }
            }
            // The filter runs on every change, including unchecking, so the grid returns to all
            // six columns when both boxes are clear.
            UpdateFilteredData();
        }

        /// <summary>
        /// Same exclusivity for the debit and credit checkboxes of the ledger grid.
        /// </summary>
        private void CheckBox_Changed1(object sender, RoutedEventArgs e)
        {
            // Ha a CheckBox1 be van kapcsolva, akkor CheckBox2-t kikapcsoljuk
            if (sender == TartCheckBox)
            {
                if (TartCheckBox.IsChecked == true)
                {
                    KovCheckBox.IsChecked = false;
                }
            }
            // Ha a CheckBox2 be van kapcsolva, akkor CheckBox1-et kikapcsoljuk
            else if (sender == KovCheckBox)
            {
                if (KovCheckBox.IsChecked == true)
                {
                    TartCheckBox.IsChecked = false;
                }
            }
            UpdateFilteredData();
        }

        /// <summary>
        /// Removes the selected upper-grid row from allItems and rebinds, hiding it from view; no
        /// SaveChanges is called, so the database row stays and the next filter run brings it back.
        /// </summary>
        private void OnChecked(object sender, RoutedEventArgs e)
        {
            if (AdoszlaDataGrid.Items.Count > 0 && AdoszlaDataGrid.SelectedIndex >= 0)
            {
                var selectedItem = AdoszlaDataGrid.Items[AdoszlaDataGrid.SelectedIndex] as AdoTetel;

                if (selectedItem != null)
                {
                    allItems.Remove(selectedItem);
                    // Reset to null before reassigning the same List instance, because a plain
                    // List raises no change notification and the grid would not refresh otherwise.
                    AdoszlaDataGrid.ItemsSource = null;
                    AdoszlaDataGrid.ItemsSource = allItems;
                }

            }
        }

        /// <summary>
        /// Ledger-grid counterpart: removes the selected row from result and rebinds, with the same
        /// null reset to force a refresh.
        /// </summary>
        private void OnChecked1(object sender, RoutedEventArgs e)
        {
            if (kartonDataGrid.Items.Count > 0 && kartonDataGrid.SelectedIndex >= 0)
            {
                var selectedItem = kartonDataGrid.Items[kartonDataGrid.SelectedIndex] as ResultData;

                if (selectedItem != null)
                {
                    result.Remove(selectedItem);
                    kartonDataGrid.ItemsSource = null;
                    kartonDataGrid.ItemsSource = result;
                }

            }
        }

        /// <summary>
        /// Exports whatever the import grid shows; the as-cast yields null when the source is not a
        /// List&lt;AdoTetel&gt;, such as after FolyoSzlaTorlese_Click has set it to null.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {
            AblakSeged.ExcelMentes("Adófolyószámla", FolyoszlaDataGrid.ItemsSource as List<AdoTetel>);
        }

        /// <summary>
        /// Clears MainWindow's static open flag and disposes the context, so no query may run on
        /// this window afterwards.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            MainWindow.AdofolyoszlaOpen = false;
            _context.Dispose();
            base.OnClosed(e);
        }

        private void FolyoSzlaTorlese_Click(object sender, RoutedEventArgs e)
        {
            // Only an explicit No cancels; any other result from the dialog goes on to delete
            // every AdoTetel row.
            if (CustomMessageBox.ShowYesNo("Biztosan törölni akarja a folyószámla adatait?", "", "Igen", "Nem") == MessageBoxResult.No) { return; }
            var items = _context.AdoTetel.ToList();
            // All rows are loaded and removed in one SaveChanges; the tax-type combo and the
            // filtered grids keep their old contents until they are rebuilt.
            _context.AdoTetel.RemoveRange(items);
            _context.SaveChanges();
            FolyoszlaDataGrid.ItemsSource = null;
        }
    }
}
