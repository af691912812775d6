/*
 * Lists Adatx rows for one fk code picked from the codes stored in the AlapBeallitas settings
 * Prop14 and Prop2, and lets the user filter them, tick them, open related documents and export
 * them to Excel, with its own minimize, maximize and close buttons. Once the window has loaded, a
 * BackgroundWorker completes. Its completion handler runs on the UI thread, parses both settings
 * into FkValasztCmb and runs Alaplekerdezes or KivalasztottEljaras, depending on chkKivalasztott.
 * Both loaders fill DataGridAdat and set min. DataGridAdat is the unfiltered list that the text
 * filter, the export and the row actions read. min decides how many leading numbered column groups
 * are hidden on screen and dropped from the export. One Context serves the whole window, OnChecked
 * saves through it, and OnClosed disposes it; a message hook keeps the maximized window inside the
 * monitor work area and not below its minimum size.
 */
using OfficeOpenXml;
using Ixnenex.Model;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using Color = System.Drawing.Color;


namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for SzlavazOnline.xaml
    /// </summary>
    public partial class SzlavazOnline : Window
    {
        #region WIN_API

        /// <summary>
        /// Fills the MONITORINFO object passed in; WmGetMinMaxInfo reads rcWork and rcMonitor from
        /// that object after the call.
        /// </summary>
        [DllImport("user32", EntryPoint = "GetMonitorInfo")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// Returns the monitor handle for a window; WmGetMinMaxInfo passes flag 2 (nearest), so a
        /// window lying off every monitor still maps to the closest one.
        /// </summary>
        [DllImport("User32", ExactSpelling = true, CharSet = CharSet.Auto)]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// Called only by ResizeWindow, to send a WM_SYSCOMMAND size request to the window.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        #endregion

        #region Props

        /// <summary>
        /// Created in the constructor with the font size from UserPreferences.BetuMeret.
        /// </summary>
        public Ixnenex.Model.ViewModel viewModel { get; set; }

        /// <summary>
        /// Supplies the theme file name and the resource keys for the border, the title bar and the
        /// button hover colour, all read in the constructor.
        /// </summary>
        private UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Runs once per window: the completion handler detaches both handlers and disposes the
        /// worker after the first run.
        /// </summary>
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// The single data context for the window's lifetime, built from Felvitel_Cegek.Connstring;
        /// it tracks the entities changed in OnChecked and is disposed in OnClosed.
        /// </summary>
        private Context _context = new Context(Felvitel_Cegek.Connstring);
        /// <summary>
        /// Smallest mina for the selected fk. It starts at 0, which hides nothing, and keeps its
        /// previous value when the lookup yields null; column hiding and the export both compare
        /// against it.
        /// </summary>
        int min;
        /// <summary>
        /// Unfiltered result of the last query. The text filter, the export and the empty-search
        /// sort all start from this list, not from the grid's current view.
        /// </summary>
        private List<Adatx> DataGridAdat = new List<Adatx>();//Összes mozgó adat

        /// <summary>
        /// Codes parsed from Prop14; after loading, the Prop2 codes are appended, so it then holds
        /// both lists in that order and feeds FkValasztCmb.
        /// </summary>
        private List<string> szlaszamok = new List<string>();
        /// <summary>
        /// Codes parsed from Prop2 only; the first exclusion loop in Alaplekerdezes uses this list
        /// alone.
        /// </summary>
        private List<string> szlaszamok1 = new List<string>();
        #endregion

        #region Base

        /// <summary>
        /// Sets up the size, culture, button handlers, theme and worker; no data is read here,
        /// since the queries run later from the worker's completion.
        /// </summary>
        public SzlavazOnline()
        {
            InitializeComponent();
            // WPF formats bound numbers and dates with the element's Language, which is en-US
            // unless set, so this makes the grid follow the user's culture.
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);

            // 95% of the primary screen, e.g. 1920 × 1080 gives 1824 × 1026.
            Width = SystemParameters.PrimaryScreenWidth * 0.95;
            Height = SystemParameters.PrimaryScreenHeight * 0.95;

            // Puts keyboard focus on the first focusable element once the visual tree exists.
            Loaded += (sender, e) =>
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            };

            // A window handle exists only from SourceInitialized on, so WindowProc can be hooked
            // no earlier than here.
            SourceInitialized += (s, e) =>
            {

                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
            };

            MinimizeButton.Click += (s, e) =>
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            };
            // This handler and the next both run on one click, in the order they were added: this
            // one toggles WindowState, then the next picks the icon from the new state.
            MaximizeButton.Click += (s, e) =>
            {
                if (this.WindowState == System.Windows.WindowState.Maximized)
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                }
                else
                {
                    this.WindowState = System.Windows.WindowState.Maximized;
                }
            };

            MaximizeButton.Click += new System.Windows.RoutedEventHandler((object a, System.Windows.RoutedEventArgs b) =>
            {
                // Shows NagyMeret.png while maximized and NagyMeret1.png otherwise, then keeps the
                // minimize button visible and zeroes the margin of the button row.
                MaxImage.Source = (this.WindowState == System.Windows.WindowState.Maximized)
                    ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute))
                    : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                this.MinimizeButton.Visibility = Visibility.Visible;
                this.wingombok.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            });

            CloseButton.Click += (s, e) =>
            {
                Close();
            };

            // Stílus beállítása
            ResourceDictionary theme = new ResourceDictionary();
            // The theme file is chosen by the preference value: a WindowStilus of X loads
            // Styles/X.xaml from the Ixnenex assembly.
            theme.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            // Clearing first leaves exactly one merged theme, so the resource keys used below
            // resolve against that theme alone.
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(theme);

            // SetResourceReference binds dynamically, so the brush follows whatever the key named
            // by userPrefs.Alapszin holds instead of a value copied now.
            windowsborder.SetResourceReference(Border.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Grid.BackgroundProperty, userPrefs.Alapszin);

            // The hover style is based on CloseButton's current style and adds a mouse-over
            // trigger; it is built after the theme merge because FindResource throws when the key
            // cannot be found.
            Style hoverButtonStyle = new Style(typeof(Button), CloseButton.Style);
            Trigger t = new Trigger
            {
                Property = Button.IsMouseOverProperty,
                Value = true
            };
            Setter s1 = new Setter
            {
                Property = Button.BackgroundProperty,
                Value = this.FindResource(userPrefs.VilagosAlaszin)
            };
            t.Setters.Add(s1);
            hoverButtonStyle.Triggers.Add(t);

            CloseButton.Style = hoverButtonStyle;

            // The font size comes from UserPreferences.BetuMeret, accessed through the type,
            // unlike the other settings, which are read from the userPrefs instance.
            viewModel = new Ixnenex.Model.ViewModel() { FontSize = UserPreferences.BetuMeret };

            backgroundWorker.WorkerReportsProgress = true;
            // The completion handler, not DoWork, loads the data; because RunWorkerAsync is called
            // from the UI thread, RunWorkerCompleted runs back on that thread and may touch
            // controls.
            backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Calling RunWorkerAsync on a busy worker throws InvalidOperationException, so a
            // second start is skipped while one is running.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();

            }
        }


        private void DoWork(object sender, DoWorkEventArgs e)
        {


        }


        /// <summary>
        /// Runs on the UI thread after the worker ends. It reads Prop14 and Prop2, turns each into
        /// a list of codes, fills FkValasztCmb with them and loads the grid, then unhooks and
        /// disposes the worker so this path runs only once per window.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // Both settings must exist and be non-empty; otherwise a message is shown and the
            // method returns with FkValasztCmb unfilled and the grid empty.
            string prop14 = _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop14'").FirstOrDefault();
            string prop2 = _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas where Megnevezes = 'Prop2'").FirstOrDefault();

            if (String.IsNullOrEmpty(prop14) || String.IsNullOrEmpty(prop2) )
            {
                CustomMessageBox.ShowOK("A kezdő oldalon nincsenek megahtározva a szállítók és a vevők." , "", "Rendben");
                return;
            }


            // Relies on the check above having found the Prop14 value, since
            // FirstOrDefault().Ertek would throw on a missing row. The split is on the literal
            // text "or fk = ", so "'454' or fk = '455'" gives "'454' " and "'455'".
            szlaszamok = (_context.AlapBeallitas.Where(b => b.Megnevezes == "Prop14").FirstOrDefault().Ertek.Split(new string[] { "or fk = " }, StringSplitOptions.RemoveEmptyEntries)).ToList();

            // Drops blank pieces and repeated pieces; repeats are compared as raw text, before
            // quotes and spaces are removed.
            szlaszamok = szlaszamok.Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().ToList();


            for (int i = 0; i < szlaszamok.Count; i++)
            {
                // Removes quotes and outer spaces, so "'454' " becomes "454".
                szlaszamok[i] = szlaszamok[i].Replace("'", "").Trim();
            }


            // Prop2 goes through the same split on "or fk = ".
            szlaszamok1 = (_context.AlapBeallitas.Where(b => b.Megnevezes == "Prop2").FirstOrDefault().Ertek.Split(new string[] { "or fk = " }, StringSplitOptions.RemoveEmptyEntries)).ToList();

            szlaszamok1 = szlaszamok1.Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().ToList();

            for (int i = 0; i < szlaszamok1.Count; i++)
            {
                // Also strips the text "fk =", so a piece "fk = '454' " ends as "454".
                szlaszamok1[i] = szlaszamok1[i].Replace("'", "").Replace("fk =", "").Trim();
            }


            // From here on szlaszamok holds the Prop14 codes followed by the Prop2 codes, while
            // szlaszamok1 still holds only the Prop2 ones.
            szlaszamok.AddRange(szlaszamok1);

            // The combo lists every code and preselects the first, which the queries then read as
            // @fk.
            FkValasztCmb.ItemsSource = szlaszamok;
            FkValasztCmb.SelectedIndex = 0;

            // IsChecked == false is not true for a null state, so null goes to
            // KivalasztottEljaras, which treats null as unchecked and falls back to
            // Alaplekerdezes.
            if (chkKivalasztott.IsChecked == false)
            {
                Alaplekerdezes();
            }
            else
            {
                KivalasztottEljaras();
            }

            // Detaching and disposing make sure this handler cannot run again for this window.
            this.backgroundWorker.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorker_RunWorkerCompleted);
            this.backgroundWorker.DoWork -= new System.ComponentModel.DoWorkEventHandler(this.DoWork);
            this.backgroundWorker.Dispose();
        }


        /// <summary>
        /// Reloads DataGridAdat for the selected fk. MainWindow.adat_kapcsolo picks the join: "MI"
        /// joins KapcsTablaMi on az, and "Szlasz" joins BeolvSzamlak on trimmed bs and Szlasorszam;
        /// any other value leaves the list cleared. A ticked chkBankNelkul adds LIKE exclusions on
        /// a.sz. Afterwards the method recomputes min and hides the numbered columns below it.
        /// </summary>
        private void Alaplekerdezes()
        {
            // Shows the wait cursor until the Cursors_Null call at the end.
            MainWindow.Cursors_Wait();

            DataGridAdat.Clear();

            if (MainWindow.adat_kapcsolo == "MI")
            {
                // The title names the join in use.
                this.Title = "A könyvelés teljessége (MI Kapcsolat)";

            if (chkBankNelkul.IsChecked == false)
            {

                // The left join keeps Adatx rows without a KapcsTablaMi match, and for those meg
                // is null. chk comes back as the text 'true' or 'false', and @fk is the selected
                // code, or "" when nothing is selected; only rows with fl = 0 are returned.
                this.DataGridAdat = _context.Database.SqlQuery<Adatx>("SELECT a.az,fk,a.a,fl,CASE WHEN chk= '1'THEN 'true' ELSE 'false' END chk,meg = Szlasorszam,rel,ev,pd,aid,a.dt,kcs,a.pk,bs,ikt,bn,tn,fkn,fk1,fkn1,dn,tk, \r\n                    er, a.eer, aer, a.der, a.sz, mina, maxa, f1, n1, e1, f2, n2, e2, f3, n3, e3, f4, n4, e4, f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, \r\n                    e9, f10, n10, e10, f11, n11, e11, f12, n12, e12, f13, n13, e13, f14, n14, e14, f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18, f19, n19, e19 \r\n                    FROM Adatx a left join KapcsTablaMi b on a.az = b.az\r\n                    where fk = @fk and fl = 0 ", new SqlParameter("@fk", FkValasztCmb.SelectedItem?.ToString() ?? "")).ToList();

                    // Sorted in memory by fk and then dt; every row here has the same fk, so dt
                    // decides the order.
                    DataGridAdat = DataGridAdat
                       .OrderBy(x => x.fk)
                       .ThenBy(x => x.dt)
                       .ToList();

                    this.tetelekDataGrid.ItemsSource = this.DataGridAdat;
                }
                else
                {

                // Replacing "a.fk" with "fk" lets the split below on "fk =" also cut at aliased
                // conditions such as "a.fk = '381'".
                var splitcondition = MainWindow.penztar_feltetel.Replace("a.fk", "fk");

                string[] delimiters = new string[] { "fk =" };

                // Split the input string using the delimiters
                string[] parts = splitcondition.Split(delimiters, StringSplitOptions.None);
                // Splitting on "fk =" leaves " or " fragments between the codes. Those fragments
                // are discarded, and the remaining pieces are cleaned of "or" and quotes. For
                // example, "fk = '381' or fk = '382'" gives "381" and "382". Empty pieces, such
                // as the leading one, are dropped, since they would match anything inside a LIKE pattern.
                parts = parts.Where(val => val != " or ").ToArray();
                parts = parts.Select(t => t.Replace("or", "").Replace("'", "").Trim()).Where(t => t != "").ToArray();

              

                // szl collects one "and sz not like @pN" clause per pattern; the pattern values
                // travel as parameters, not inside the SQL text.
                string szl = "";
                List<SqlParameter> szlParameterek = new List<SqlParameter>();
                // @fk goes in first, so the first pattern parameter is @p1. Each name is taken
                // from Count just before its Add, which keeps the clause text and the parameter in
                // step: Count 1 gives @p1, then Count 2 gives @p2.
                szlParameterek.Add(new SqlParameter("@fk", FkValasztCmb.SelectedItem?.ToString() ?? ""));
                // Each Prop2 code is placed before each part: code 454 and part 381 give
                // %454%381%. The two loops produce (Prop2 count + combined count) × part count
                // clauses, e.g. 2 Prop14 codes, 1 Prop2 code and 2 parts give (1 + 3) × 2 = 8.
                foreach (var item in szlaszamok1)
                {

                    foreach (var part in parts)
                    {

                        szl = szl + "and sz not like @p" + szlParameterek.Count + " ";
                        szlParameterek.Add(new SqlParameter("@p" + szlParameterek.Count, "%" + item + "%" + part + "%"));
                    }

                }

                // The reverse order, each part before each code of the combined list: part 381 and
                // code 454 give %381%454%.
                foreach (var item in szlaszamok)
                {

                    foreach (var part1 in parts)
                    {

                        szl = szl + "and sz not like @p" + szlParameterek.Count + " ";
                        szlParameterek.Add(new SqlParameter("@p" + szlParameterek.Count, "%" + part1 + "%" + item + "%"));
                    }

                }

                    // The fixed '%491%' exclusion, MainWindow.feltetel and szl are appended as SQL
                    // text after fl = 0, so feltetel must be empty or a fragment that begins with
                    // and. The Replace calls make every sz clause refer to a.sz, the Adatx alias.
                    this.DataGridAdat = _context.Database.SqlQuery<Adatx>("SELECT a.az,fk,a.a,fl,CASE WHEN chk= '1'THEN 'true' ELSE 'false' END chk,meg = Szlasorszam,rel,ev,pd,aid,a.dt,kcs,a.pk,bs,ikt,bn,tn,fkn,fk1,fkn1,dn,tk, \r\n                    er, a.eer, aer, a.der, a.sz, mina, maxa, f1, n1, e1, f2, n2, e2, f3, n3, e3, f4, n4, e4, f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, \r\n                    e9, f10, n10, e10, f11, n11, e11, f12, n12, e12, f13, n13, e13, f14, n14, e14, f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18, f19, n19, e19 \r\n                    FROM Adatx a left join KapcsTablaMi b on a.az = b.az\r\n                    where fk = @fk and fl = 0 and a.sz not like '%491%' " + MainWindow.feltetel.Replace("and sz not like", "and a.sz not like") + szl.Replace("and sz not like", "and a.sz not like"), szlParameterek.ToArray()).ToList();

                this.DataGridAdat = DataGridAdat
                           .OrderBy(x => x.fk)
                           .ThenBy(x => x.dt)
                           .ToList();

                this.tetelekDataGrid.ItemsSource = this.DataGridAdat;
                }
            }
            // Tested separately from the "MI" case; one value cannot match both, so at most one of
            // the two branches runs.
            if (MainWindow.adat_kapcsolo == "Szlasz")
            {

                this.Title = "A könyvelés teljessége (Számlaszám Kapcsolat)";

                if (chkBankNelkul.IsChecked == false)
                {

               

                // The left join keeps every Adatx row, with meg set to the matched Szlasorszam or
                // null. Unlike the MI query without exclusions, this one appends
                // MainWindow.feltetel.
                this.DataGridAdat = _context.Database.SqlQuery<Adatx>("SELECT a.az,fk,a.a,fl,CASE WHEN chk= '1'THEN 'true' ELSE 'false' END chk,meg = Szlasorszam,rel,ev,pd,aid,dt,kcs,a.pk,bs,ikt,bn,tn,fkn,fk1,fkn1,dn,tk, \r\n                    er, a.eer, aer, a.der, a.sz, mina, maxa, f1, n1, e1, f2, n2, e2, f3, n3, e3, f4, n4, e4, f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, \r\n                    e9, f10, n10, e10, f11, n11, e11, f12, n12, e12, f13, n13, e13, f14, n14, e14, f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18, f19, n19, e19 \r\n                    FROM Adatx a left join BeolvSzamlak b on RTRIM(LTRIM(a.bs)) = RTRIM(LTRIM(b.Szlasorszam))\r\n                    where fk = @fk and fl = 0 " + MainWindow.feltetel.Replace("and sz not like", "and a.sz not like"), new SqlParameter("@fk", FkValasztCmb.SelectedItem?.ToString() ?? "")).ToList();

                    DataGridAdat = DataGridAdat
                                   .OrderBy(x => x.fk)
                                   .ThenBy(x => x.dt)
                                   .ToList();

                this.tetelekDataGrid.ItemsSource = this.DataGridAdat;

                }
                else
                {

                    // Builds parts exactly as the MI branch does, from
                    // MainWindow.penztar_feltetel.
                    var splitcondition = MainWindow.penztar_feltetel.Replace("a.fk", "fk");

                    string[] delimiters = new string[] { "fk =" };

                    // Split the input string using the delimiters
                    string[] parts = splitcondition.Split(delimiters, StringSplitOptions.None);
                    parts = parts.Where(val => val != " or ").ToArray();
                    parts = parts.Select(t => t.Replace("or", "").Replace("'", "").Trim()).Where(t => t != "").ToArray();

                   

                    // Same parameter numbering as in the MI branch: @fk first, then @p1, @p2 and
                    // so on.
                    string szl = "";
                    List<SqlParameter> szlParameterek = new List<SqlParameter>();
                    szlParameterek.Add(new SqlParameter("@fk", FkValasztCmb.SelectedItem?.ToString() ?? ""));
                    foreach (var item in szlaszamok1)
                    {

                        foreach (var part in parts)
                        {

                            szl = szl + "and sz not like @p" + szlParameterek.Count + " ";
                            szlParameterek.Add(new SqlParameter("@p" + szlParameterek.Count, "%" + item + "%" + part + "%"));
                        }

                    }

                    foreach (var item in szlaszamok)
                    {

                        foreach (var part1 in parts)
                        {

                            szl = szl + "and sz not like @p" + szlParameterek.Count + " ";
                            szlParameterek.Add(new SqlParameter("@p" + szlParameterek.Count, "%" + part1 + "%" + item + "%"));
                        }

                    }
                   

                    // Same exclusions as the MI branch, with BeolvSzamlak as the joined table.
                    this.DataGridAdat = _context.Database.SqlQuery<Adatx>("SELECT a.az,fk,a.a,fl,CASE WHEN chk= '1'THEN 'true' ELSE 'false' END chk,meg = Szlasorszam,rel,ev,pd,aid,dt,kcs,a.pk,bs,ikt,bn,tn,fkn,fk1,fkn1,dn,tk, \r\n                    er, a.eer, aer, a.der, a.sz, mina, maxa, f1, n1, e1, f2, n2, e2, f3, n3, e3, f4, n4, e4, f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, \r\n                    e9, f10, n10, e10, f11, n11, e11, f12, n12, e12, f13, n13, e13, f14, n14, e14, f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18, f19, n19, e19 \r\n                    FROM Adatx a left join BeolvSzamlak b on RTRIM(LTRIM(a.bs)) = RTRIM(LTRIM(b.Szlasorszam))\r\n                    where fk = @fk and fl = 0 and a.sz not like '%491%' " + MainWindow.feltetel.Replace("and sz not like", "and a.sz not like") + szl.Replace("and sz not like", "and a.sz not like"), szlParameterek.ToArray()).ToList();




                    DataGridAdat = DataGridAdat
                           .OrderBy(x => x.fk)
                           .ThenBy(x => x.dt)
                           .ToList();

                    this.tetelekDataGrid.ItemsSource = this.DataGridAdat;
                }
            }

            // min is recomputed only when rows came back; otherwise the previous value stays in
            // force.
            if (DataGridAdat.Count() > 0)
            {
                // Minimum mina over every Adatx row with the selected fk, not only the rows shown.
                // The minimum of a nullable value is null when no non-null values exist, and ??
                // then keeps the old min.
                min = _context.Adatx.Where(x => x.fk == FkValasztCmb.SelectedItem.ToString()).Select(a => new { mina = a.mina }).Min(r => r.mina) ?? min;

                // N0 prints the count with no decimals and with the current culture's group
                // separator.
                lblTetelszam.Content = tetelekDataGrid.Items.Count.ToString("N0") + " Tétel";
            }

            // Specify the column name you want to hide
            foreach (DataGridColumn item in tetelekDataGrid.Columns)
            {
                // Every column is made visible first, so what ends up hidden reflects only the new
                // min.
                item.Visibility = System.Windows.Visibility.Visible;

                // A two-character header whose second character is the digit d is hidden when min
                // > d, that is, when d < min. With min = 3, headers such as f1, n1, e1, f2, n2 and
                // e2 hide while f3 stays; three-character headers such as f10 are never affected.
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "1" && min > 1)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "2" && min > 2)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "3" && min > 3)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "4" && min > 4)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "5" && min > 5)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "6" && min > 6)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "7" && min > 7)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "8" && min > 8)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "9" && min > 9)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }

            }


            MainWindow.Cursors_Null();
        }

        private void KivalasztottEljaras()
        {
            MainWindow.Cursors_Wait();

            if (chkKivalasztott.IsChecked ?? false)
            {

                DataGridAdat.Clear();


                // Without a join, meg is Adatx's own column here, while the joined queries take it
                // from Szlasorszam; no ordering is applied to these rows.
                DataGridAdat = _context.Database.SqlQuery<Adatx>("SELECT az,fk,a,fl,CASE WHEN chk= '1'THEN 'true' ELSE 'false' END chk,meg,rel,ev,pd,aid,dt,kcs,pk,bs,ikt,bn,tn,fkn,fk1,fkn1,dn,tk, \r\n                    er, eer, aer, der, sz, mina, maxa, f1, n1, e1, f2, n2, e2, f3, n3, e3, f4, n4, e4, f5, n5, e5, f6, n6, e6, f7, n7, e7, f8, n8, e8, f9, n9, \r\n                    e9, f10, n10, e10, f11, n11, e11, f12, n12, e12, f13, n13, e13, f14, n14, e14, f15, n15, e15, f16, n16, e16, f17, n17, e17, f18, n18, e18, f19, n19, e19 \r\n                    FROM dbo.Adatx where a = 0 and chk = 1").ToList();

                tetelekDataGrid.ItemsSource = DataGridAdat;

                // Same min rule as in Alaplekerdezes, but computed even when no rows came back.
                min = _context.Adatx.Where(x => x.fk == FkValasztCmb.SelectedItem.ToString()).Select(a => new { mina = a.mina }).Min(r => r.mina) ?? min;


                // Specify the column name you want to hide
                foreach (DataGridColumn item in tetelekDataGrid.Columns)
                {
                    // Same show-then-hide rule as in Alaplekerdezes.
                    item.Visibility = System.Windows.Visibility.Visible;

                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "1" && min > 1)
                    {
                        item.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "2" && min > 2)
                    {
                        item.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "3" && min > 3)
                    {
                        item.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "4" && min > 4)
                    {
                        item.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "5" && min > 5)
                    {
                        item.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "6" && min > 6)
                    {
                        item.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "7" && min > 7)
                    {
                        item.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "8" && min > 8)
                    {
                        item.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "9" && min > 9)
                    {
                        item.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }

                // Counts the items the grid now shows, formatted with the culture's group
                // separator.
                lblTetelszam.Content = tetelekDataGrid.Items.Count.ToString("N0") + " Tétel";

            }
            else
            {
                // Alaplekerdezes sets and resets the cursor itself, and the reset below runs once
                // more after it.
                Alaplekerdezes();

            }

            MainWindow.Cursors_Null();
        }

        private void KivalasztottChk_Click(object sender, RoutedEventArgs e)
        {
            // Reruns the query so the grid switches between the ticked rows and the rows of the
            // selected fk.
            KivalasztottEljaras();
        }



        //----------------------Help rutin------------------------
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // Opens the support address with the system's default handler.
            Process.Start("http://www.support.example");

        }

        private void Popup_bezar(object sender, RoutedEventArgs e)
        {
            helpPopup.IsOpen = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the same MainWindow flag that OnClosed clears.
            MainWindow.Teljesseg_a_Konyvelesben = false;
        }
        //-----------------Window méret ablak változtatáshoz-----------

        public override void OnApplyTemplate()
        {
            // Hooks WindowProc into the message loop of the window's current handle.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(new HwndSourceHook(WindowProc));
        }

        /// <summary>
        /// Handles two messages: WM_GETMINMAXINFO sizes maximization to the work area, and
        /// WM_WINDOWPOSCHANGING keeps the size at least MinWidth × MinHeight. All other messages
        /// pass through with handled left false.
        /// </summary>
        IntPtr WindowProc(
                              IntPtr hwnd,
                              int msg,
                              IntPtr wParam,
                              IntPtr lParam,
                              ref bool handled)
        {
            switch (msg)
            {
                case 0x0024: /* WM_GETMINMAXINFO */
                    WmGetMinMaxInfo(hwnd, lParam);
                    // Marking the message handled stops WPF from processing it further.
                    handled = true;
                    break;
                case 0x0046: /* WM_WINDOWPOSCHANGING */
                    #region Fix for WPF bug
                    /* ---------------------------------------------------------
                    Why is this block required? If this block is omitted, when 
                    the window is maximized and the user un-maximizes it by 
                    dragging - the window will stick to the Task-Bar and can't 
                    be moved out of it. 
                    --------------------------------------------------------- */
                    WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    // A change that carries SWP_NOMOVE is left alone entirely, size checks
                    // included.
                    if ((pos.flags & (int)SWP.NOMOVE) != 0)
                    {
                        return IntPtr.Zero;
                    }

                    // The window is only checked for null; the limits themselves come from this
                    // window's MinWidth and MinHeight.
                    Window wnd = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                    if (wnd == null)
                    {
                        return IntPtr.Zero;
                    }

                    bool changedPos = false;

                    /* ---------------------------------------------------------
                    Compare values against minimum width and height
                    --------------------------------------------------------- */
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
                    /* ---------------------------------------------------------
                    Run default processing if nothing has changed
                    --------------------------------------------------------- */
                    if (!changedPos)
                    {
                        // Nothing was clamped, so the message goes on to default processing
                        // untouched.
                        return IntPtr.Zero;
                    }
                    // PtrToStructure produced a copy, so the edited struct has to be written back
                    // into lParam for Windows to use the clamped size.
                    Marshal.StructureToPtr(pos, lParam, true);

                    handled = true;
                    #endregion
                    break;
            }
            return (IntPtr)0;
        }

        /// <summary>
        /// Reports the nearest monitor's work area as the maximized bounds. ptMaxPosition is
        /// relative to the monitor, so the offset of the work area within it is used: a 1920 × 1080
        /// monitor with a 40-pixel task bar at the top has the work area 0,40,1920,1080, giving
        /// position 0,40 and size 1920 × 1040.
        /// </summary>
        void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            // If no monitor is found, the structure is written back unchanged.
            if (monitor != IntPtr.Zero)
            {

                MONITORINFO monitorInfo = new MONITORINFO();
                // cbSize, which GetMonitorInfo requires, was already set by MONITORINFO's field
                // initialiser.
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

        #region Helper 

        /// <summary>
        /// Stores the HwndSource that ResizeWindow sends to; it has to run before ResizeWindow,
        /// which reads hwndSource.Handle.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((System.Windows.Media.Visual)sender) as HwndSource;
        }

        private const UInt32 WM_SYSCOMMAND = 0x112;

        private HwndSource hwndSource;

        private void ResizeWindow(ResizeDirection direction)
        {
            // 61440 is SC_SIZE (0xF000). Adding a ResizeDirection value from 1 to 8, matching the
            // WMSZ edge codes, starts sizing from that edge, e.g. BottomRight gives 61448.
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        /// <summary>
        /// SetWindowPos flag bits; WindowProc tests only NOMOVE.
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
        /// Layout read from and written back to lParam on WM_WINDOWPOSCHANGING; the field order has
        /// to match the native struct.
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
        /// Native layout for WM_GETMINMAXINFO; WmGetMinMaxInfo changes only ptMaxSize and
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
        /// <summary>
        /// Edge numbers that ResizeWindow adds to SC_SIZE.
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
        /// A class rather than a struct, so GetMonitorInfo receives a reference to it; cbSize must
        /// hold the structure's size before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }
        /// <summary>
        /// Pack = 0 means the platform's default packing; with four ints the layout matches the
        /// native RECT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 0)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// All four fields are zero; ToString compares against it to print the empty form.
            /// </summary>
            public static readonly RECT Empty;
            public int Width
            {
                get
                {
                    // Absolute difference: left 100 and right 40 give 60.
                    return Math.Abs(right - left);
                }
            }
            public int Height
            {
                get
                {
                    // Signed difference: top 50 and bottom 20 give -30.
                    return bottom - top;
                }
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
                    // Empty when the width or height is not positive, e.g. left 10 and right 10.
                    return left >= right || top >= bottom;
                }
            }
            public override string ToString()
            {
                if (this == Empty) { return "RECT {Empty}"; }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            public override bool Equals(object obj)
            {
                // null and boxed values of any other type compare as not equal.
                if (!(obj is RECT)) { return false; }

                return (this == (RECT)obj);
            }


            /// <summary>
            /// Return the HashCode for this struct (not garanteed to be unique)
            /// </summary>
            public override int GetHashCode()
            {
                // Sum of the four coordinates, so equal rectangles always get equal hashes; the
                // sum wraps on overflow unless checked arithmetic is enabled.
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
        #endregion
        #endregion

        #region Tábla rutinok




        private void Kilepes_click(object sender, RoutedEventArgs e)
        {

        }





        #endregion

        /// <summary>
        /// Keresők
        /// </summary>
        private void szures_txt(object sender, KeyEventArgs e)
        {
            // SelectedValue is matched as a string against the texts below; any other value leaves
            // ItemsSource as it is.
            var comboBoxItem = Valaszto_cmb.SelectedValue as String;

            switch (comboBoxItem)
            {
                case "Partner":
                    // Case-insensitive substring match on pk; empty text matches every row.
                    tetelekDataGrid.ItemsSource = DataGridAdat.Where(b => b.pk.ToUpper().Contains(textBoxszures.Text.ToUpper())).ToList();

                    break;
                case "SzámlaSzám":
                    tetelekDataGrid.ItemsSource = DataGridAdat.Where(b => b.bs.ToUpper().Contains(textBoxszures.Text.ToUpper())).ToList();

                    break;
                case "Számla kelt":
                    // dt is matched through its ToString text in the current culture's format, so
                    // the typed prefix has to follow that format.
                    tetelekDataGrid.ItemsSource = DataGridAdat.Where(b => b.dt.ToString().StartsWith(textBoxszures.Text)).ToList();

                    break;
                case "KönyvelésiAzonosító":
                    // Empty text restores the full list in fk, dt order; any other text keeps rows
                    // whose az starts with it, case-sensitively.
                    if (textBoxszures.Text != "")
                    {
                        tetelekDataGrid.ItemsSource = DataGridAdat.Where(b => b.az.StartsWith(textBoxszures.Text)).ToList();
                    }
                    else
                    {
                        tetelekDataGrid.ItemsSource = DataGridAdat.ToList().OrderBy(x => x.fk).ThenBy(x => x.dt);
                    }
                    break;
                case "Megnevezés":
                    tetelekDataGrid.ItemsSource = DataGridAdat.Where(b => b.tn.ToUpper().Contains(textBoxszures.Text.ToUpper())).ToList();

                    break;
                case "Számlavázlat":
                    tetelekDataGrid.ItemsSource = DataGridAdat.Where(b => b.sz.ToUpper().Contains(textBoxszures.Text.ToUpper())).ToList();

                    break;
            }

            // Unlike the loaders, this loop does not first make columns visible; it only hides
            // them by the current min.
            foreach (DataGridColumn item in tetelekDataGrid.Columns)
            {
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "1" && min > 1)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "2" && min > 2)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "3" && min > 3)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "4" && min > 4)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "5" && min > 5)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "6" && min > 6)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "7" && min > 7)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "8" && min > 8)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item.Header.ToString().Length == 2 && item.Header.ToString().Substring(1, 1) == "9" && min > 9)
                {
                    item.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }


        private void Valaszto_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selections made while the window loads. Afterwards it clears the search box,
            // which raises no key event, so the grid keeps its last filter until the next key
            // press.
            if (!this.IsLoaded || !Valaszto_cmb.IsLoaded) return;

            this.textBoxszures.Text = "";
        }

        private void Szamlakep_Click(object sender, RoutedEventArgs e)
        {
            // Uses the grid's current item rather than SelectedIndex; -1 means there is no current
            // item.
            int rekord = tetelekDataGrid.Items.IndexOf(tetelekDataGrid.CurrentItem);
            Adatx sorAdat = rekord > -1 ? tetelekDataGrid.Items[rekord] as Adatx : null;
            if (sorAdat == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }

            if (!string.IsNullOrEmpty(sorAdat.bs))
            {
                // Both sides are trimmed, so leading or trailing spaces do not block the match;
                // the first matching document is used.
                Ixnenex.Model.BeolvSzamlak Szlakikereses = _context.BeolvSzamlak.Where(x => x.Szlasorszam.Trim() == sorAdat.bs.Trim()).FirstOrDefault();

                if (Szlakikereses != null)
                {
                    Beolvasas_Szamlak beolvasaSzamlak_Ablak = new Beolvasas_Szamlak(Szlakikereses.BeolvSzamlakId, false)
                    {
                        ShowInTaskbar = true,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                    // Show returns at once, so the grid stays usable and several document windows
                    // can be open.
                    beolvasaSzamlak_Ablak.Show();
                }
                else
                {
                    CustomMessageBox.ShowOK("Nem tudom kikeresni a bizonylatot.", "", "Rendben");
                    return;
                }
            }
            else
            {
                CustomMessageBox.ShowOK("Nincs bizonylatszám amit megkereshetnék.", "", "Rendben");
                return;
            }
        }

        private void PartnerSzamlai_Click(object sender, RoutedEventArgs e)
        {
            // Items reflects the current filter, so SelectedIndex points at the row as it is
            // shown.
            Adatx sorAdat = tetelekDataGrid.SelectedIndex > -1 ? tetelekDataGrid.Items[tetelekDataGrid.SelectedIndex] as Adatx : null;
            if (sorAdat == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }

            // Passes the first space-separated token of pk: "A100 Partner" gives "A100", and a pk
            // with no spaces is passed whole.
            Beolvasas_Szamlak_Lek beolvasaSzamlak_Ablak = new Beolvasas_Szamlak_Lek(sorAdat.pk.Split(' ')[0])
            {
                ShowInTaskbar = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            beolvasaSzamlak_Ablak.Show();

        }

        /// <summary>
        /// Saves the tick of the selected row. Every Adatx entity with the same az gets chk "1"
        /// when the row's chk is "True" and "0" otherwise. If KapcsTablaMi links that az, the
        /// BeolvSzamlak rows with the linked id get KivetelJel set the same way.
        /// </summary>
        private void OnChecked(object sender, RoutedEventArgs e)
        {
            // Does nothing unless a row is selected; the selected row is the one whose tick is
            // written.
            if (tetelekDataGrid.Items.Count > 0 && tetelekDataGrid.SelectedIndex > -1)
            {
                Adatx sorAdat = tetelekDataGrid.Items[tetelekDataGrid.SelectedIndex] as Adatx;

                List<Adatx> kikereses = _context.Adatx.Where(x => x.az == sorAdat.az).ToList();

                Ixnenex.Model.KapcsTablaMi kontir_kikereses = _context.KapcsTablaMi.Where(x => x.az == sorAdat.az).FirstOrDefault();
                if (kontir_kikereses != null)
                {
                    List<Ixnenex.Model.BeolvSzamlak> szamlaKivetel = _context.BeolvSzamlak.Where(x => x.BeolvSzamlakId == kontir_kikereses.BeolvSzamlakId).ToList();

                    foreach (Adatx item in kikereses)
                    {

                        if (sorAdat.chk == "True")
                        {
                            item.chk = "1";
                            foreach (var item1 in szamlaKivetel)
                            {
                                item1.KivetelJel = true;
                            }
                        }
                        else
                        {
                            item.chk = "0";

                            foreach (var item2 in szamlaKivetel)
                            {
                                item2.KivetelJel = false;
                            }
                        }

                    }
                }
                else
                {
                    foreach (Adatx item in kikereses)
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

                }
                // A single save covers every entity changed above; when no Adatx row has that az,
                // nothing is written.
                _context.SaveChanges();
            }

        }

        /// <summary>
        /// Writes DataGridAdat, not the filtered grid view, to an xlsx file the user chooses: the
        /// client name in row 1, headers in row 2 and one row per item from row 3. The f/n/e groups
        /// below min are then removed, and number formats, widths and frozen header rows are
        /// applied.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {
            var save_dialog = new Microsoft.Win32.SaveFileDialog();

            // Set filter options.
            save_dialog.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            save_dialog.Title = "Excel File mentése";

            // Call the ShowDialog method to show the dialog box.
            var userClickedOK = save_dialog.ShowDialog();

            // ShowDialog returns bool?, and both null and false count as cancelled, so nothing is
            // written.
            if (userClickedOK ==true)
            {

                ExcelPackage package = new ExcelPackage();

                string sheetname = "Tételek";

                // Only the sheet name depends on the checkbox; the rows come from DataGridAdat
                // either way.
                if (chkKivalasztott.IsChecked ?? false)
                {
                    sheetname = "KiválasztottTételek";
                }

                ExcelWorksheet worksheet = package.Workbook.Worksheets.Add(@sheetname);
                worksheet.DefaultRowHeight = 12.75;

                worksheet.Row(1).Height = 20;
                worksheet.Row(1).Style.Font.Bold = true;

                worksheet.Row(2).Height = 20;
                worksheet.Row(2).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Left;
                worksheet.Row(2).Style.Font.Bold = true;


                // The same lookup runs twice; when no File_mentes row has that DataQuestion, the
                // label ends with an empty name.
                worksheet.Cells[1, 1].Value = "Ügyfél neve: " + (_context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault().DataResponse : "");


                worksheet.Cells[2, 1].Value = "Azonosító";
                worksheet.Cells[2, 2].Value = "Kiválasztva";
                worksheet.Cells[2, 3].Value = "Dátum";
                worksheet.Cells[2, 4].Value = "T.Dátum";
                worksheet.Cells[2, 5].Value = "Pü.Kapcs";
                worksheet.Cells[2, 6].Value = "Partner";
                worksheet.Cells[2, 7].Value = "NOL-BizSzám";
                worksheet.Cells[2, 8].Value = "BizonylatSzám";
                worksheet.Cells[2, 9].Value = "Megnevezés";
                worksheet.Cells[2, 10].Value = "D.Nem";
                worksheet.Cells[2, 11].Value = "Érték";
                worksheet.Cells[2, 12].Value = "Érték(ABS)";
                worksheet.Cells[2, 13].Value = "CélFk";
                worksheet.Cells[2, 14].Value = "Számlavázlat";
                // Columns 15 to 71 hold 19 groups of three (f, n, e), with group k starting at
                // column 12 + 3k, e.g. group 10 at column 42.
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


                // Data starts below the two header rows; after the loop, row points one past the
                // last data row.
                int row = 3;


                foreach (Adatx cp in DataGridAdat)
                {


                    worksheet.Cells[row, 1].Value = cp.az;
                    // Ticked rows get an x; the comparison ignores case, so "true" and "True" both
                    // count.
                    if (string.Equals(cp.chk, "true", StringComparison.OrdinalIgnoreCase))
                    {
                        worksheet.Cells[row, 2].Value = "x";
                    }
                    else
                    {
                        worksheet.Cells[row, 2].Value = "";
                    }
                    worksheet.Cells[row, 3].Value = cp.dt;
                    worksheet.Cells[row, 4].Value = cp.ev;
                    worksheet.Cells[row, 5].Value = cp.kcs;
                    worksheet.Cells[row, 6].Value = cp.pk;
                    worksheet.Cells[row, 7].Value = cp.meg;
                    worksheet.Cells[row, 8].Value = cp.bs;
                    worksheet.Cells[row, 9].Value = cp.tn;
                    worksheet.Cells[row, 10].Value = cp.dn;
                    worksheet.Cells[row, 11].Value = cp.eer;
                    worksheet.Cells[row, 12].Value = cp.aer;
                    worksheet.Cells[row, 13].Value = cp.fk;
                    worksheet.Cells[row, 14].Value = cp.sz;
                    worksheet.Cells[row, 15].Value = cp.f1;
                    worksheet.Cells[row, 16].Value = cp.n1;
                    worksheet.Cells[row, 17].Value = cp.e1;
                    worksheet.Cells[row, 18].Value = cp.f2;
                    worksheet.Cells[row, 19].Value = cp.n2;
                    worksheet.Cells[row, 20].Value = cp.e2;
                    worksheet.Cells[row, 21].Value = cp.f3;
                    worksheet.Cells[row, 22].Value = cp.n3;
                    worksheet.Cells[row, 23].Value = cp.e3;
                    worksheet.Cells[row, 24].Value = cp.f4;
                    worksheet.Cells[row, 25].Value = cp.n4;
                    worksheet.Cells[row, 26].Value = cp.e4;
                    worksheet.Cells[row, 27].Value = cp.f5;
                    worksheet.Cells[row, 28].Value = cp.n5;
                    worksheet.Cells[row, 29].Value = cp.e5;
                    worksheet.Cells[row, 30].Value = cp.f6;
                    worksheet.Cells[row, 31].Value = cp.n6;
                    worksheet.Cells[row, 32].Value = cp.e6;
                    worksheet.Cells[row, 33].Value = cp.f7;
                    worksheet.Cells[row, 34].Value = cp.n7;
                    worksheet.Cells[row, 35].Value = cp.e7;
                    worksheet.Cells[row, 36].Value = cp.f8;
                    worksheet.Cells[row, 37].Value = cp.n8;
                    worksheet.Cells[row, 38].Value = cp.e8;
                    worksheet.Cells[row, 39].Value = cp.f9;
                    worksheet.Cells[row, 40].Value = cp.n9;
                    worksheet.Cells[row, 41].Value = cp.e9;
                    worksheet.Cells[row, 42].Value = cp.f10;
                    // Only column 42, which holds f10 before any deletion, is shaded; deleting
                    // earlier groups moves the shading left with it.
                    worksheet.Cells[row, 42].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    worksheet.Cells[row, 42].Style.Fill.BackgroundColor.SetColor(Color.AliceBlue);
                    worksheet.Cells[row, 43].Value = cp.n10;
                    worksheet.Cells[row, 44].Value = cp.e10;
                    worksheet.Cells[row, 45].Value = cp.f11;
                    worksheet.Cells[row, 46].Value = cp.n11;
                    worksheet.Cells[row, 47].Value = cp.e11;
                    worksheet.Cells[row, 48].Value = cp.f12;
                    worksheet.Cells[row, 49].Value = cp.n12;
                    worksheet.Cells[row, 50].Value = cp.e12;
                    worksheet.Cells[row, 51].Value = cp.f13;
                    worksheet.Cells[row, 52].Value = cp.n13;
                    worksheet.Cells[row, 53].Value = cp.e13;
                    worksheet.Cells[row, 54].Value = cp.f14;
                    worksheet.Cells[row, 55].Value = cp.n14;
                    worksheet.Cells[row, 56].Value = cp.e14;
                    worksheet.Cells[row, 57].Value = cp.f15;
                    worksheet.Cells[row, 58].Value = cp.n15;
                    worksheet.Cells[row, 59].Value = cp.e15;
                    worksheet.Cells[row, 60].Value = cp.f16;
                    worksheet.Cells[row, 61].Value = cp.n16;
                    worksheet.Cells[row, 62].Value = cp.e16;
                    worksheet.Cells[row, 63].Value = cp.f17;
                    worksheet.Cells[row, 64].Value = cp.n17;
                    worksheet.Cells[row, 65].Value = cp.e17;
                    worksheet.Cells[row, 66].Value = cp.f18;
                    worksheet.Cells[row, 67].Value = cp.n18;
                    worksheet.Cells[row, 68].Value = cp.e18;
                    worksheet.Cells[row, 69].Value = cp.f19;
                    worksheet.Cells[row, 70].Value = cp.n19;
                    worksheet.Cells[row, 71].Value = cp.e19;

                    row++;
                }

                // Deleting column 15 three times removes the first remaining group, because each
                // deletion shifts the later columns left. Each threshold below removes one more
                // group: with min = 4, groups 1 to 3 (nine columns) go and f4 lands in column 15,
                // matching the grid, which hides the groups below min.
                if (min > 1)
                {
                    worksheet.DeleteColumn(15); worksheet.DeleteColumn(15); worksheet.DeleteColumn(15);

                }
                if (min > 2)
                {
                    worksheet.DeleteColumn(15); worksheet.DeleteColumn(15); worksheet.DeleteColumn(15);
                }
                if (min > 3)
                {
                    worksheet.DeleteColumn(15); worksheet.DeleteColumn(15); worksheet.DeleteColumn(15);
                }
                if (min > 4)
                {
                    worksheet.DeleteColumn(15); worksheet.DeleteColumn(15); worksheet.DeleteColumn(15);
                }
                if (min > 5)
                {
                    worksheet.DeleteColumn(15); worksheet.DeleteColumn(15); worksheet.DeleteColumn(15);
                }
                if (min > 6)
                {
                    worksheet.DeleteColumn(15); worksheet.DeleteColumn(15); worksheet.DeleteColumn(15);
                }
                if (min > 7)
                {
                    worksheet.DeleteColumn(15); worksheet.DeleteColumn(15); worksheet.DeleteColumn(15);
                }
                if (min > 8)
                {
                    worksheet.DeleteColumn(15); worksheet.DeleteColumn(15); worksheet.DeleteColumn(15);
                }
                if (min > 9)
                {
                    worksheet.DeleteColumn(15); worksheet.DeleteColumn(15); worksheet.DeleteColumn(15);
                }

                // Columns K and L, holding eer and aer, get two decimals with thousands grouping.
                worksheet.Cells["K3:L" + row].Style.Numberformat.Format = "#,##0.00";

                // Columns C and D, holding dt and ev, show as year-month-day.
                worksheet.Cells["C3:D" + row].Style.Numberformat.Format = "yyyy-mm-dd";


                // Freezes everything above row 3, so the name and header rows stay in view while
                // scrolling.
                worksheet.View.FreezePanes(3, 1);

                // Auto-fit covers only A to M. Later columns keep their default width, except N
                // (14), set to 30.
                worksheet.Cells["A2:M" + row].AutoFitColumns();
                // These fixed widths are set after the auto-fit and override it for B, E, J and N;
                // the deletions start at column 15, so these columns keep their positions.
                worksheet.Column(2).Width = 2;
                worksheet.Column(5).Width = 2;
                worksheet.Column(10).Width = 4;
                worksheet.Column(14).Width = 30;

                String filename = save_dialog.FileName;
                try
                {

                    // Any existing file is deleted and an empty one created before WriteAllBytes
                    // fills it. An IO error, such as a file held open by another program, is shown
                    // in a message instead of propagating.
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                    File.Create(filename).Close();
                    File.WriteAllBytes(filename, package.GetAsByteArray());
                    CustomMessageBox.ShowOK("Kész!", "", "Értem");
                }
                catch (Exception ex)
                {
                    CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                }

                package.Dispose();

            }
        }

        private void FkValasztCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selections raised while the window is still loading, then reloads for the
            // new code with the same branch choice as the initial load.
            if (!this.IsLoaded || !FkValasztCmb.IsLoaded) return;

            if (chkKivalasztott.IsChecked == false)
            {
                Alaplekerdezes();
            }
            else
            {

                KivalasztottEljaras();

            }
        }

        private void BankNelkulChk_Click(object sender, RoutedEventArgs e)
        {
            // Moves focus to the grid, then reloads with the new exclusion setting.
            tetelekDataGrid.Focus();
            Alaplekerdezes();
        }



        /// <summary>
        /// Clears the MainWindow flag and disposes the context before base.OnClosed raises Closed,
        /// so Closed handlers must not use _context.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            MainWindow.Teljesseg_a_Konyvelesben = false;
            _context.Dispose();
            base.OnClosed(e);
        }

    }

}
