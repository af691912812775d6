/*
 * Shows invoice-checking and keyword-checking queries over data from an Entity Framework context
 * in a custom-chrome WPF window, and lets the user block or release VAT, set labels and export to
 * Excel. On load, a BackgroundWorker fills the context's local caches of BeolvSzamlak,
 * TudasAlapkonyveles and BeolvSzamlakTetel. When that finishes, the invoice query runs and the
 * label combo box is filled; the click handlers then read and change those cached entities and
 * call SaveChanges. The invoice grid is fed by a raw SQL query whose rows are filtered in memory
 * by query type and month, while the keyword grid is built only from the cached tables. Native
 * interop code at the end keeps the maximized window inside the monitor's work area and enforces
 * the minimum size.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.IO;
using Microsoft.Win32;
using OfficeOpenXml;
using System.Data.Entity;
using System.Windows.Interop;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using Ixnenex.Model;
using OfficeOpenXml.Style;
using System.Windows.Input;



namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for lekerdezes_szlavaz.xaml
    /// </summary>
    /// 

    public partial class Lekerdezes_Szlavaz : Window
    {
        /// <summary>
        /// Set only by the constructor that takes a context; the parameterless constructor leaves
        /// it null, and the load worker and every handler that queries or saves use it.
        /// </summary>
        private Context _context;
        public Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// Chains to the parameterless constructor first, so all UI setup and worker wiring run
        /// before the context is stored; none of that setup touches the context.
        /// </summary>
        public Lekerdezes_Szlavaz(Context _context) : this()
        {
            this._context = _context;
        }
        /// <summary>
        /// Supplies the style dictionary name and the resource keys for the border, title and hover
        /// colours used in the constructor.
        /// </summary>
        UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Runs the one-time initial load; the query handlers check IsBusy, so they do nothing
        /// until that load has finished.
        /// </summary>
        BackgroundWorker backgroundWorker = new BackgroundWorker();

        /// <summary>
        /// Rows of the last invoice query; AdatokBetoltese replaces it as a whole, and Excel_export
        /// writes all of it regardless of the grid filter.
        /// </summary>
        List<KonyvelesEllenorzes> teljes_allomany = new List<KonyvelesEllenorzes>();

        /// <summary>
        /// Keyword matches collected by Kulcsszo_lekerdezes_click; cleared at the start of each
        /// run.
        /// </summary>
        List<KulcsszoVizsgalat> Alaplekerdezes = new List<KulcsszoVizsgalat>();


        public Lekerdezes_Szlavaz()
        {
            InitializeComponent();
            // 90 percent of the primary screen width, e.g. 1920 pixels gives 1728.
            Width = SystemParameters.PrimaryScreenWidth * 0.9;

            // Language Fix
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

            // Sends keyboard focus to the first focusable element once the window is shown.
            Loaded += (sender, e) => MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            // The hook needs a native handle, which exists only once the source is initialized.
            SourceInitialized += (s, e) =>
            {
                var windowHandle = new WindowInteropHelper(this).Handle;
                var source = HwndSource.FromHwnd(windowHandle);
                source.AddHook(WindowProc); // Windows Procedure is added to the source
            };

            // Style definition
            MinimizeButton.Click += (s, e) => { WindowState = WindowState.Minimized; };
            // Toggles between Normal and Maximized; a Minimized window is set to Maximized only
            // from Normal, otherwise it becomes Normal.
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
            // Handlers run in subscription order, so this one sees the state already toggled by
            // the previous handler and picks the icon for it.
            MaximizeButton.Click += (a, b) =>
            {
                MaxImage.Source = WindowState == WindowState.Maximized
                    ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute))
                    : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                MinimizeButton.Visibility = Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);
            };
            CloseButton.Click += (s, e) => { Close(); };
            // The dictionary name comes from the user's preferences; clearing the merged
            // dictionaries first keeps only this one style set active.
            ResourceDictionary resDictionary = new ResourceDictionary()
            { Source = new Uri($"/Ixnenex;component/Styles/{userPrefs.WindowStilus}.xaml", UriKind.RelativeOrAbsolute) };
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(resDictionary);
            // SetResourceReference ties the brush to the resource key, so it follows the merged
            // dictionary instead of holding a copied value.
            windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);
            // The new style is based on the button's current style and only adds a hover trigger
            // that paints the background with the light colour; FindResource throws if that key is
            // missing from the merged dictionary.
            Style CloseButtonStyle = new Style(typeof(Button), CloseButton.Style);
            Trigger trigger = new Trigger() { Property = Control.IsMouseOverProperty, Value = true };
            trigger.Setters.Add(new Setter(Control.BackgroundProperty, FindResource(userPrefs.VilagosAlaszin)));
            CloseButtonStyle.Triggers.Add(trigger);
            CloseButton.Style = CloseButtonStyle;

            // Font size comes from the static UserPreferences.BetuMeret, not from the userPrefs
            // instance.
            viewModel = new Model.ViewModel() { FontSize = UserPreferences.BetuMeret };




            // DoWork runs on a pool thread; the completion handler runs back on the UI thread that
            // started the worker.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;

        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starting a worker that is already busy would throw, hence the check.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Only fills the context's Local collections and touches no controls; the handlers below
        /// later query those Local collections instead of the database.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {

            // Lekérdezzük a BeolvSzamlak, TudasAlapkonyveles és BeolvSzamlakTetel táblákat a memóriába
            _context.BeolvSzamlak.Load();
            _context.TudasAlapkonyveles.Load();
            _context.BeolvSzamlakTetel.Load();

        }
        /// <summary>
        /// Runs on the UI thread once the cache is loaded, so it may set grid and combo box sources
        /// directly.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            AdatokBetoltese();

            //Cimke_Combobox Letöltése
            {
                // One entity per distinct non-empty BizCimke, sorted by label; the combo box both
                // shows and returns the label text itself.
                List<BeolvSzamlak> CimkeLista = _context.BeolvSzamlak.Local.Where(x => x.BizCimke != null && x.BizCimke != "")
                            .GroupBy(p => p.BizCimke)
                            .Select(g => g.First()).OrderBy(x => x.BizCimke)
                            .ToList();
                Cimke_cmb.ItemsSource = CimkeLista;
                Cimke_cmb.DisplayMemberPath = "BizCimke";
                Cimke_cmb.SelectedValuePath = "BizCimke";
            }//Cimke_Combobox Letöltése

            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 0.0;
            animation.To = 1.0;
            animation.Duration = new Duration(TimeSpan.FromSeconds(2));



            // After the one-time load, both handlers are detached and the worker is disposed.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();


        }
        private void lekerdezes_click(object sender, RoutedEventArgs e)
        {
            // Ignored while the initial load is still running.
            if (backgroundWorker.IsBusy) return;
            AdatokBetoltese();
        }

        /// <summary>
        /// Reruns the SQL query against the database on every call, so the rows reflect saved
        /// changes; then sets the grid source from the query type and month combo boxes.
        /// </summary>
        private void AdatokBetoltese()
        {
            teljes_allomany.Clear();

            // Dates come back as text in SQL Server style 102, yyyy.mm.dd, so the filters read the
            // month from characters 5 and 6. Konyvelve is '0' when the linked voucher has no
            // posted total, '1' when the invoice total and the posted debit total differ by less
            // than 2, and the text 'NULL' otherwise; e.g. 1000 against 998.5 gives '1', against
            // 997 gives 'NULL'. BevallasiHiba flags a return date before the due date; AdokodHiba
            // flags a linked voucher whose smallest item tax code is empty or null.
            teljes_allomany = _context.Database.SqlQuery<KonyvelesEllenorzes>(
                      "SELECT BeolvSzamlak.BeolvSzamlakId, KivetelJel, VevoSzallJelzes,EladoNev,CONVERT(VARCHAR(10),Szladatum,102) Szladatum,CONVERT(VARCHAR(10),Teljdatum,102) Teljdatum,BeolvSzamlak.SzamviteliTelj,CONVERT(VARCHAR(10),Esedekesseg,102) Esedekesseg,CONVERT(VARCHAR(10),AfaBevDatum,102) AfaBevDatum,Onrev,Szlasorszam,IktatoSzam,Vegosszeghuf,Osszeg, Case When  Osszeg IS NULL Then '0'  Else Case When Abs(Vegosszeghuf - Osszeg) < 2 Then '1' Else 'NULL' End End Konyvelve,BlokkoltAfa, Case When AfaBevDatum < Esedekesseg Then 'Hiba' Else '' End BevallasiHiba, KapcsLezar,  Case When BeolvSzamlak.BizonylatId > 0 And (AdoKod = '' or AdoKod IS NULL) Then 'Hiba' Else '' End AdokodHiba, BizCimke  FROM BeolvSzamlak left join (select BeolvSzamlakId, MIN(AdoKod) AdoKod From BeolvSzamlakTetel Group By BeolvSzamlakId) As Sorok   on BeolvSzamlak.BeolvSzamlakId = Sorok.BeolvSzamlakId  left join Bizonylat on BeolvSzamlak.BizonylatId = Bizonylat.BizonylatId left join (SELECT BizonylatId,Sum(Tartozik) Osszeg FROM Tetel Group By BizonylatId) As Tetel on Bizonylat.BizonylatId = Tetel.BizonylatId  order by BeolvSzamlakId").ToList();
            // Month codes used when "Mind" is selected, so any row whose month text is 01 to 12
            // passes.
            var honapok = new List<string>
                  {
                    "01", "02", "03", "04", "05", "06", "07", "08", "09", "10", "11", "12"
                  };
            // Text that matches no case leaves the grid's current ItemsSource in place.
            switch (LekerdezesTipusCmb.Text)
            {
                case ("Összes bizonylat"):
                    // Binds the field list itself; the other cases bind filtered copies.
                    tetelekDataGrid.ItemsSource = teljes_allomany;
                    break;

                case ("Blokkolt bizonylatok"):
                    tetelekDataGrid.ItemsSource = teljes_allomany.Where(b => b.BlokkoltAfa == true).ToList();
                    break;

                // '0' is the SQL value for invoices whose linked voucher has no posted total.
                case ("Könyveletlen bizonylatok"):
                    tetelekDataGrid.ItemsSource = teljes_allomany.Where(b => b.Konyvelve == "0").ToList();
                    break;

                case ("Szűrés a bizonylat keltre"):
                    // Rows without an invoice date are dropped; otherwise characters 5-6 of the
                    // yyyy.mm.dd text must equal the month combo box text, so that text must be
                    // two digits, such as "03".
                    tetelekDataGrid.ItemsSource = teljes_allomany.Where(b => b.Szladatum != null && (honap_ComboBox.Text != "Mind" ? b.Szladatum.ToString().Substring(5, 2) == honap_ComboBox.Text : honapok.Contains(b.Szladatum.ToString().Substring(5, 2)))).ToList();
                    break;

                case ("Szűrés az áfa esedékességre"):
                    // When checked, blocked rows are listed whatever their due date.
                    if (chkBlokkolt_is.IsChecked == true)
                    {// a listahoz hozzáadjuk az Áfa blokkolt bizonylatokat
                        tetelekDataGrid.ItemsSource = teljes_allomany.Where(b => b.BlokkoltAfa == true || (b.Esedekesseg != null && (honap_ComboBox.Text != "Mind" ? b.Esedekesseg.ToString().Substring(5, 2) == honap_ComboBox.Text : honapok.Contains(b.Esedekesseg.ToString().Substring(5, 2))))).ToList();
                    }
                    else
                    {// csak a megadott hóhoz tarozó bizlista
                        tetelekDataGrid.ItemsSource = teljes_allomany.Where(b => b.Esedekesseg != null && (honap_ComboBox.Text != "Mind" ? b.Esedekesseg.ToString().Substring(5, 2) == honap_ComboBox.Text : honapok.Contains(b.Esedekesseg.ToString().Substring(5, 2)))).ToList();
                    }
                    break;

                case ("Vevők a megadott keltre"):
                    // Like the date-filter case, this one checks Szladatum for null before taking
                    // the substring.
                    tetelekDataGrid.ItemsSource = teljes_allomany.Where(b => b.VevoSzallJelzes == "V" && b.Szladatum != null && (honap_ComboBox.Text != "Mind" ? b.Szladatum.ToString().Substring(5, 2) == honap_ComboBox.Text : honapok.Contains(b.Szladatum.ToString().Substring(5, 2)))).ToList();
                    break;

                case ("Szállítók a megadott keltre"):
                    // Same month filter as the customer case, but only for rows marked "S".
                    tetelekDataGrid.ItemsSource = teljes_allomany.Where(b => b.VevoSzallJelzes == "S" && b.Szladatum != null && (honap_ComboBox.Text != "Mind" ? b.Szladatum.ToString().Substring(5, 2) == honap_ComboBox.Text : honapok.Contains(b.Szladatum.ToString().Substring(5, 2)))).ToList();
                    break;
            }
        }

        /// <summary>
        /// Does nothing on an empty grid, and refuses "Mind" because a single month is needed.
        /// </summary>
        private void AfaBlok_a_honapra_Click(object sender, RoutedEventArgs e)
        {
            if (tetelekDataGrid.Items.Count > 0)
            {
                if (honap_ComboBox.Text == "Mind")
                {
                    CustomMessageBox.ShowOK("Nem választotta ki a hónapot.", "", "Rendben");
                    return;
                }
                if (CustomMessageBox.ShowYesNo("Biztosan blokkolni akarja a " + honap_ComboBox.Text + " havi áfát?", "", "Igen", "Nem") == MessageBoxResult.Yes)
                {
                    // Marks as blocked each cached invoice with a nonzero BizonylatId, no
                    // exception flag and a due date whose string form matches the combo box text
                    // at characters 6 and 7, then writes them all with one SaveChanges.
                    _context.BeolvSzamlak.Local.Where(w => w.BizonylatId != 0 && w.KivetelJel == false && w.Esedekesseg.HasValue && w.Esedekesseg.ToString().Substring(6, 2) == honap_ComboBox.Text).ToList().ForEach(a => a.BlokkoltAfa = true);
                    _context.SaveChanges();
                    CustomMessageBox.ShowOK("Kész!", "", "Rendben");
                }
                // Reloads from the database even when the user answers No, so the grid shows the
                // stored state.
                AdatokBetoltese();

                tetelekDataGrid.Items.Refresh();
            }
        }
        /// <summary>
        /// Handles the row checkbox: the selected row's entity is found in the local cache by
        /// BeolvSzamlakId, and its stored flag decides whether this click is a block or a release.
        /// </summary>
        private void OnChecked_BlokkoltAfa(object sender, RoutedEventArgs e)
        {
            if (tetelekDataGrid.Items.Count > 0 && tetelekDataGrid.SelectedIndex > -1)
            {
                KonyvelesEllenorzes sorAdat = tetelekDataGrid.Items[tetelekDataGrid.SelectedIndex] as KonyvelesEllenorzes;
                var beolvszlafej = _context.BeolvSzamlak.Local.Where(x => x.BeolvSzamlakId == sorAdat.BeolvSzamlakId).FirstOrDefault();
                // The stored flag is still false, so the click was a block.
                if (beolvszlafej.BlokkoltAfa == false)
                {  // ha most blokkoljuk az áfát, a helyben tárolt adatot írjuk át
                    beolvszlafej.BlokkoltAfa = true;
                }
                else
                {  // ha épp ki akarjuk venni a block áfát
                    // Releasing needs a month; with "Mind" the selected rows are set back to
                    // blocked and the user is told why.
                    if (honap_ComboBox.Text == "Mind")
                    {
                        foreach (KonyvelesEllenorzes item in tetelekDataGrid.SelectedItems)
                        {
                            item.BlokkoltAfa = true;
                        }
                        CustomMessageBox.ShowOK("Csak akkor veheti ki a blokkolást, ha kiválaszt egy hónapot.", "", "Rendben");
                    }
                    else
                    {







                        // When PenzugyiAfa is false, the due date moves to the last day of the
                        // chosen month in the current year; e.g. "02" is trimmed to "2" and
                        // DaysInMonth gives 28 or 29. Only leading zeros are trimmed, so "10"
                        // stays 10.
                        if (beolvszlafej.PenzugyiAfa == false)
                        {   // az esedékességet a kiválasztott hónap utolsó napjára állítjuk
                            var honap = int.Parse(honap_ComboBox.Text.TrimStart(new Char[] { '0' }));
                            beolvszlafej.Esedekesseg = new DateTime(DateTime.Today.Year, honap, DateTime.DaysInMonth(DateTime.Today.Year, honap));
                            // The grid row holds the date as text, so it gets the short date
                            // string with spaces removed, while the entity gets the DateTime.
                            sorAdat.Esedekesseg = new DateTime(DateTime.Today.Year, honap, DateTime.DaysInMonth(DateTime.Today.Year, honap)).ToShortDateString().Replace(" ", "");
                        }
                        beolvszlafej.BlokkoltAfa = false;
                        foreach (KonyvelesEllenorzes item in tetelekDataGrid.SelectedItems)
                        {
                            item.BlokkoltAfa = false;
                        }
                    }
                }
                // Saves whichever branch ran; in the "Mind" branch this handler changed no entity,
                // only grid rows.
                _context.SaveChanges();
                tetelekDataGrid.Items.Refresh();
            }
        }
        /// <summary>
        /// Blocks every selected row: the cached entity and the row object both get true, the cell
        /// returned by dgrid.GetCell for the selected index and column 18 is set directly, and all
        /// changes are saved at once.
        /// </summary>
        private void AfaBlokkolasa_Click(object sender, RoutedEventArgs e)
        {
            foreach (KonyvelesEllenorzes item in tetelekDataGrid.SelectedItems)
            {
                tetelekDataGrid.Items.IndexOf(item);
                BeolvSzamlak afafej = _context.BeolvSzamlak.Local.Where(x => x.BeolvSzamlakId == item.BeolvSzamlakId).FirstOrDefault();
                DataGridCell celltartalom = dgrid.GetCell(tetelekDataGrid, tetelekDataGrid.SelectedIndex, 18);

                celltartalom.Content = true;

                // A row with no cached entity keeps its stored flag, although its cell content was
                // already set.
                if (afafej != null)
                {
                    afafej.BlokkoltAfa = true;
                    item.BlokkoltAfa = true;
                }
            }
            _context.SaveChanges();

            tetelekDataGrid.Items.Refresh();
        }
        /// <summary>
        /// Counterpart of AfaBlokkolasa_Click that clears the flag on every selected row, then
        /// saves once and refreshes.
        /// </summary>
        private void AfaBlokkFeloldasa_Click(object sender, RoutedEventArgs e)
        {
            foreach (KonyvelesEllenorzes item in tetelekDataGrid.SelectedItems)
            {
                tetelekDataGrid.Items.IndexOf(item);
                BeolvSzamlak afafej = _context.BeolvSzamlak.Local.Where(x => x.BeolvSzamlakId == item.BeolvSzamlakId).FirstOrDefault();
                DataGridCell celltartalom = dgrid.GetCell(tetelekDataGrid, tetelekDataGrid.SelectedIndex, 18);
                celltartalom.Content = false;
                if (afafej != null)
                {
                    afafej.BlokkoltAfa = false;
                    item.BlokkoltAfa = false;
                }
            }

            _context.SaveChanges();

            tetelekDataGrid.Items.Refresh();
        }
        /// <summary>
        /// Acts only when a row is selected and the current column header is "Címke"; it writes the
        /// combo box label into the row and its entity inside a database transaction.
        /// </summary>
        private void Kivalasztottsor_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataGrid grd = (DataGrid)this.FindName("tetelekDataGrid");
            int selecteddatagrid = grd.SelectedIndex;
            if (tetelekDataGrid.Items.Count > 0 && selecteddatagrid != -1 && grd.CurrentColumn.Header.ToString() == "Címke")
            {

                // Invoke from the UI thread runs the action at once, so the wait cursor is set
                // before the save starts.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => // Állítsa az egérmutatót homokórára, hogy tudjuk nem történt mégsem leállás.
                {
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                }));
                tetelekDataGrid.IsEnabled = false; // elkerüljük, hogy átkattintson a gridre cella váltaáskor

                // Any exception inside rolls the transaction back, restores the previous label and
                // shows the error. The cursor and grid are still restored after the block.
                KonyvelesEllenorzes sorAdat = null;
                BeolvSzamlak beolvszlafej = null;
                string regiCimke = null;
                using (var transaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        sorAdat = tetelekDataGrid.Items[tetelekDataGrid.SelectedIndex] as KonyvelesEllenorzes;
                        regiCimke = sorAdat.BizCimke;
                        // Matched by BeolvSzamlakId in the local cache, so the entity must have
                        // been loaded by the initial worker run.
                        beolvszlafej = _context.BeolvSzamlak.Local.Where(x => x.BeolvSzamlakId == sorAdat.BeolvSzamlakId).FirstOrDefault();

                        // Writing the label cell at column 19 gives immediate feedback before the
                        // grid refresh.
                        DataGridCell celltartalom = dgrid.GetCell(tetelekDataGrid, tetelekDataGrid.SelectedIndex, 19);
                        celltartalom.Content = Cimke_cmb.Text;

                        sorAdat.BizCimke = Cimke_cmb.Text;
                        beolvszlafej.BizCimke = Cimke_cmb.Text;
                        tetelekDataGrid.Items.Refresh();
                        _context.SaveChanges();

                        // Rebuilt after the save so a newly typed label appears in sorted
                        // position, with duplicates merged.
                        List<BeolvSzamlak> CimkeLista = _context.BeolvSzamlak.Local.Where(x => x.BizCimke != null && x.BizCimke != "")
                           .GroupBy(p => p.BizCimke)
                           .Select(g => g.First()).OrderBy(x => x.BizCimke)
                           .ToList();

                        Cimke_cmb.ItemsSource = CimkeLista;


                        // Reached only if SaveChanges and the list rebuild both succeeded.
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        if (sorAdat != null) sorAdat.BizCimke = regiCimke;
                        if (beolvszlafej != null) beolvszlafej.BizCimke = _context.Entry(beolvszlafej).Property(p => p.BizCimke).OriginalValue;
                        tetelekDataGrid.Items.Refresh();
                        CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                    }
                }
                tetelekDataGrid.IsEnabled = true;
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => // Állítsa vissza a kurzort nyílra!!
                {
                    System.Windows.Input.Mouse.OverrideCursor = null;
                }));

            }
        }
        /// <summary>
        /// Writes every row of the last query, not only the filtered grid rows, to one worksheet
        /// named after the selected query type.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            dialog.Title = "Excel File mentése";

            if (dialog.ShowDialog() == true)
            {
                ExcelPackage excelPackage = new ExcelPackage();
                ExcelWorksheet excelWorksheet = excelPackage.Workbook.Worksheets.Add(LekerdezesTipusCmb.Text);
                // Row heights are in points; the header row is taller, bold and left-aligned.
                excelWorksheet.DefaultRowHeight = 12.75;
                excelWorksheet.Row(1).Height = 20;

                excelWorksheet.Row(1).Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                excelWorksheet.Row(1).Style.Font.Bold = true;
                // The 19 header columns follow the same order as the property assignments in the
                // loop below.
                excelWorksheet.Cells[1, 1].Value = "Sorszám";
                excelWorksheet.Cells[1, 2].Value = "Napló";
                excelWorksheet.Cells[1, 3].Value = "SzlaSorszám";
                excelWorksheet.Cells[1, 4].Value = "IktatóSzám";
                excelWorksheet.Cells[1, 5].Value = "KivételJel";
                excelWorksheet.Cells[1, 6].Value = "Partner";
                excelWorksheet.Cells[1, 7].Value = "Kelt";
                excelWorksheet.Cells[1, 8].Value = "TeljKelt";
                excelWorksheet.Cells[1, 9].Value = "SzámviteliTelj.";
                excelWorksheet.Cells[1, 10].Value = "ÁfaEsedékesség";
                excelWorksheet.Cells[1, 11].Value = "ÁfaBev.Dátum";
                excelWorksheet.Cells[1, 12].Value = "BevallásiHiba";
                excelWorksheet.Cells[1, 13].Value = "AfaKódHiba";
                excelWorksheet.Cells[1, 14].Value = "ÁfaVégösszeg";
                excelWorksheet.Cells[1, 15].Value = "KönyveltVégösszeg";
                excelWorksheet.Cells[1, 16].Value = "Könyvelve";
                excelWorksheet.Cells[1, 17].Value = "Fizetve";
                excelWorksheet.Cells[1, 18].Value = "Önrevíziózva";
                excelWorksheet.Cells[1, 19].Value = "BlokkoltAfa";

                // Data starts under the header; after the loop rw is one past the last data row,
                // e.g. 3 rows leave rw at 5.
                int rw = 2;
                foreach (KonyvelesEllenorzes item in teljes_allomany)
                {
                    excelWorksheet.Cells[rw, 1].Value = item.BeolvSzamlakId;
                    excelWorksheet.Cells[rw, 2].Value = item.VevoSzallJelzes;
                    excelWorksheet.Cells[rw, 3].Value = item.Szlasorszam;
                    excelWorksheet.Cells[rw, 4].Value = item.IktatoSzam;
                    excelWorksheet.Cells[rw, 5].Value = item.KivetelJel;
                    excelWorksheet.Cells[rw, 6].Value = item.EladoNev;
                    excelWorksheet.Cells[rw, 7].Value = item.Szladatum;
                    excelWorksheet.Cells[rw, 8].Value = item.Teljdatum;
                    excelWorksheet.Cells[rw, 9].Value = item.SzamviteliTelj;
                    excelWorksheet.Cells[rw, 10].Value = item.Esedekesseg;
                    excelWorksheet.Cells[rw, 11].Value = item.AfaBevDatum;
                    excelWorksheet.Cells[rw, 12].Value = item.BevallasiHiba;
                    excelWorksheet.Cells[rw, 13].Value = item.AdokodHiba;
                    excelWorksheet.Cells[rw, 14].Value = item.Vegosszeghuf;
                    excelWorksheet.Cells[rw, 15].Value = item.Osszeg;
                    excelWorksheet.Cells[rw, 16].Value = item.Konyvelve;
                    excelWorksheet.Cells[rw, 17].Value = item.KapcsLezar;
                    excelWorksheet.Cells[rw, 18].Value = item.Onrev;
                    excelWorksheet.Cells[rw, 19].Value = item.BlokkoltAfa;

                    rw++;
                }
                // Money columns N and O get thousands separators and two decimals, and columns G
                // to K get a date format; both ranges run to row rw.
                excelWorksheet.Cells[$"N2:O{rw}"].Style.Numberformat.Format = "#,##0.00";
                excelWorksheet.Cells[$"G2:K{rw}"].Style.Numberformat.Format = "yyyy-mm-dd";
                // The id, journal-code, invoice-number and partner columns get fixed widths; the
                // others are fitted to their content.
                excelWorksheet.Column(1).Width = 5;
                excelWorksheet.Column(11).AutoFit();
                excelWorksheet.Column(2).Width = 2;
                excelWorksheet.Column(12).AutoFit();
                excelWorksheet.Column(3).Width = 17;
                excelWorksheet.Column(13).AutoFit();
                excelWorksheet.Column(4).AutoFit();
                excelWorksheet.Column(14).AutoFit();
                excelWorksheet.Column(5).AutoFit();
                excelWorksheet.Column(15).AutoFit();
                excelWorksheet.Column(6).Width = 30;
                excelWorksheet.Column(16).AutoFit();
                excelWorksheet.Column(7).AutoFit();
                excelWorksheet.Column(17).AutoFit();
                excelWorksheet.Column(8).AutoFit(); ;
                excelWorksheet.Column(18).AutoFit();
                excelWorksheet.Column(9).AutoFit();
                excelWorksheet.Column(19).AutoFit();
                excelWorksheet.Column(10).AutoFit();
                excelWorksheet.Column(20).AutoFit();
                excelWorksheet.Column(21).AutoFit();
                var filename = dialog.FileName;

                try
                {
                    // A locked or read-only target fails in this block and is shown as a message
                    // instead of ending the handler with an exception.
                    if (File.Exists(filename)) File.Delete(filename);
                    File.Create(filename).Close();
                    File.WriteAllBytes(filename, excelPackage.GetAsByteArray());
                }
                catch (Exception ex)
                {
                    CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                }
                // Reached even when writing failed, because the catch does not rethrow.
                excelPackage.Dispose();
            }
            CustomMessageBox.ShowOK("Kész!", "", "Rendben");
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the static flag on MainWindow when this window closes.
            MainWindow.LekerdezesSzlavazOpen = false;
        }
        /// <summary>
        /// Finds the inner TextBox by its template part name, collapses the selection to the start
        /// and scrolls home so the beginning of long text is visible.
        /// </summary>
        private void Kijeloles(object sender, EventArgs e)  //  Előre állítjuk a comboboxban levő szöveget
        {
            ComboBox Mycmb = (ComboBox)sender;
            TextBox tx = ((TextBox)Mycmb.Template.FindName("PART_EditableTextBox", Mycmb));
            tx.Select(0, 0);
            tx.ScrollToHome();

        }
        /// <summary>
        /// Same caret reset as Kijeloles, used when the combo box loses focus.
        /// </summary>
        private void SzovegElejeLostFocus(object sender, RoutedEventArgs e)  //  Előre állítjuk a comboboxban levő szöveget
        {
            ComboBox Mycmb = (ComboBox)sender;
            TextBox tx = ((TextBox)Mycmb.Template.FindName("PART_EditableTextBox", Mycmb));
            tx.Select(0, 0);
            tx.ScrollToHome();

        }


        #region /* az ablak keretének átméretezése */
        /// <summary>
        /// Attaches WindowProc to the native window once the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(WindowProc);
        }

        /// <summary>
        /// Native point layout used inside MINMAXINFO; field order and int size must stay as they
        /// are.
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
        /// Fills the monitor and work-area rectangles for a monitor handle.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// The native call needs cbSize set to the structure size, which this initializer does
            /// for each new instance.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        /// <summary>
        /// Native rectangle given by pixel edges; the field layout must match the Win32 RECT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 0)]
        public struct RECT
        {
            public static readonly RECT Empty;
            public int left;
            public int top;
            public int right;
            public int bottom;
            /// <summary>
            /// Width is absolute to cope with right-to-left mirrored coordinates; Height is a plain
            /// difference.
            /// </summary>
            public int Width { get { return Math.Abs(right - left); } }  // Abs needed for BIDI OS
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
                left = rcSrc.left;
                top = rcSrc.top;
                right = rcSrc.right;
                bottom = rcSrc.bottom;
            }

            /// <summary>
            /// A rectangle with zero or negative width or height counts as empty.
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
                // Empty is the default struct, so a rectangle whose edges are all zero prints as
                // empty.
                if (this == Empty)
                    return "RECT {Empty}";

                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            public override bool Equals(object obj)
            {
                if (!(obj is RECT))
                    return false;

                return (this == (RECT)obj);
            }

            /// <summary>
            /// Sum of the edge hashes; equal rectangles get equal hashes, as Equals requires.
            /// </summary>
            public override int GetHashCode()
            {
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }

            public static bool operator ==(RECT rect1, RECT rect2)
            {
                return rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom;
            }

            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        /// <summary>
        /// Layout of the native MINMAXINFO passed in lParam; WmGetMinMaxInfo changes only the
        /// maximized position and size.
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
        /// Native message hook: 0x0024 is the standard Win32 WM_GETMINMAXINFO and 0x0046 is
        /// WM_WINDOWPOSCHANGING; all other messages pass through unhandled.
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
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                case 0x0046:
                    WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    // A change carrying the NOMOVE flag is passed on untouched.
                    if ((pos.flags & (int)SWP.NOMOVE) != 0)
                        return IntPtr.Zero;
                    // The size limits come from this Window, so other root visuals are left alone.
                    if ((HwndSource.FromHwnd(hwnd).RootVisual as Window) == null)
                        return IntPtr.Zero;
                    bool changedPos = false;
                    // Clamps the requested size to MinWidth and MinHeight; e.g. a drag to 300
                    // pixels wide with MinWidth 500 is written back as 500.
                    if (pos.cx < MinWidth)
                    {
                        pos.cx = (int)MinWidth;
                        changedPos = true;
                    }
                    if (pos.cy < MinHeight)
                    {
                        pos.cy = (int)MinHeight;
                        changedPos = true;
                    }
                    // When nothing changed, the structure is not written back and the message is
                    // not marked handled.
                    if (!changedPos)
                        return IntPtr.Zero;
                    Marshal.StructureToPtr(pos, lParam, true);
                    handled = true;
                    break;
            }
            return (IntPtr)0;
        }

        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// Makes a maximized borderless window fill the current monitor's work area rather than the
        /// whole monitor. Example: a monitor at 0,0 whose taskbar takes the top 40 pixels has a
        /// work-area top of 40, which gives a maximized position y of 40 and a height equal to the
        /// work-area height.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // Picks the monitor nearest the window, so a window partly off-screen still gets one.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            if (monitor != IntPtr.Zero)
            {
                var monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }
            // Written back even when no monitor was found, leaving the system's values in place.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Native WINDOWPOS read from and written back to lParam in WindowProc; the field order
        /// must match.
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
        /// Bits of the Win32 window-position flags; WindowProc tests only NOMOVE.
        /// </summary>
        [Flags()]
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
        /// Added to 61440 in ResizeWindow to form the system command for sizing from that edge or
        /// corner.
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
        /// Stores the HwndSource that ResizeWindow sends through; it must run before ResizeWindow
        /// is called.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            this.hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        private void ResizeWindow(ResizeDirection direction)
        {
            // The command is 61440 plus the direction, e.g. BottomRight gives 61448; it is sent as
            // WM_SYSCOMMAND so Windows runs its own resize loop.
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        private const int WM_SYSCOMMAND = 0x112;
        private HwndSource hwndSource;

        #endregion//Az ablak keretének átméretezése



        private void Kulcsszovizsg_Clicked(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Builds the keyword check from the cached tables without querying the database, and
        /// ignores clicks while the initial load runs.
        /// </summary>
        private void Kulcsszo_lekerdezes_click(object sender, RoutedEventArgs e)
        {
            if (backgroundWorker.IsBusy) return;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => // Állítsa az egérmutatót homokórára, hogy tudjuk nem történt mégsem leállás.
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            }));

            Alaplekerdezes.Clear();
            tetelekDataGrid_1.IsEnabled = false; // elkerüljük, hogy átkattintson a gridre cella váltaáskor
            var naplo = "V";
            // Index 1 of the invoice-type combo box selects supplier rows, "S"; any other index
            // keeps customer rows, "V".
            if (SzamlaTipusComboBox.SelectedIndex == 1)
            {
                naplo = "S";
            }

            IEnumerable<KulcsszoVizsgalat> talalatok;

            // Keyword rules for the chosen direction whose alternative product name differs in
            // length from the product name.
            foreach (TudasAlapkonyveles item in _context.TudasAlapkonyveles.Local.Where(x => x.feldolgiranya == naplo && x.TudTermeknev.Length != x.AlterTudTermeknev.Length)
                                                                                        .OrderBy(x => x.feldolgiranya).ToList())
            {
                // Item names that contain the keyword, compared in upper case, joined to their
                // invoice for the partner name; an item matching several keywords appears once per
                // keyword. AddRange enumerates the query at once, inside the current iteration.
                talalatok = _context.BeolvSzamlakTetel.Local.Where(x => x.VSzJelzes == naplo && x.Termeknev.ToUpper().Contains(item.AlterTudTermeknev.ToUpper())).Join(_context.BeolvSzamlak.Local, q => q.BeolvSzamlakId, x => x.BeolvSzamlakId,
                                                                    (q, x) => new KulcsszoVizsgalat
                                                                    {
                                                                        VSzJelzes = q.VSzJelzes,
                                                                        BeolvSzamlakId = q.BeolvSzamlakId,
                                                                        Kulcsszo = item.AlterTudTermeknev,
                                                                        Adokulcs = q.Adokulcs,
                                                                        AdoKod = q.AdoKod,
                                                                        TudFokszam = q.TudFokszam,
                                                                        Termeknev = q.Termeknev,
                                                                        Partner = x.EladoNev
                                                                    });
                Alaplekerdezes.AddRange(talalatok);
            }

            // Text that matches no case leaves the grid's previous source in place.
            switch (KulcsszoLekerdezesCmb.Text)
            {


                case ("Tételes lista"):
                    tetelekDataGrid_1.ItemsSource = Alaplekerdezes.OrderBy(x => x.VSzJelzes).ToList();
                    break;

                case ("Csoportosított lista"):
                    // Rows equal in all six fields collapse into one, and Partner is replaced by
                    // the count; e.g. three such rows give "3 Db tétel".
                    List<KulcsszoVizsgalat> csoportositott_lekerdezes = Alaplekerdezes.GroupBy(c => new
                    {
                        c.VSzJelzes,
                        c.Kulcsszo,
                        c.Adokulcs,
                        c.AdoKod,
                        c.TudFokszam,
                        c.Termeknev
                    }).Select(g => new KulcsszoVizsgalat
                    {
                        VSzJelzes = g.Key.VSzJelzes,
                        Kulcsszo = g.Key.Kulcsszo,
                        Adokulcs = g.Key.Adokulcs,
                        AdoKod = g.Key.AdoKod,
                        TudFokszam = g.Key.TudFokszam,
                        Termeknev = g.Key.Termeknev,
                        Partner = g.Count().ToString() + " Db tétel",
                    }).ToList();
                    tetelekDataGrid_1.ItemsSource = csoportositott_lekerdezes;
                    break;

            }
            // Re-enabled once the new source is set; the cursor is then set back to the arrow.
            tetelekDataGrid_1.IsEnabled = true;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => // Állítsa vissza a kurzort nyílra!!
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }));


        }
    }
}
