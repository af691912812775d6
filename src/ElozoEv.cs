/*
 * Copies data from a company's previous-year database into the current database, and gives this
 * window its own sizing behavior. Picking a company in Ceg_valaszto saves its id to the current
 * AlapBeallitas table and builds the database name kept in the static elozo_ev_database.
 * Inditas_click then runs the checked steps in a fixed order through the one shared _context:
 * FrissitAlapBeallitasokat copies four named settings, MerlegAdatokAsync replaces saved balance
 * rows, and BekotesAsync rebuilds AdatxPrew and Fokonyv. A step that shows an error sets valasz,
 * which suppresses the closing summary message. A WindowProc hook clamps the window's size and
 * fits a maximized window to the monitor work area.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.ComponentModel;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for ElozoEv.xaml
    /// </summary>
    public partial class ElozoEv : Window
    {
        /// <summary>
        /// Set to true by a step that shows an error or warning box; Inditas_click reads it to
        /// decide whether to show its summary message.
        /// </summary>
        bool valasz = false;
        /// <summary>
        /// Used by ResizeWindow as the message that starts a system sizing command.
        /// </summary>
        private const int WM_SYSCOMMAND = 274; // &H112
        /// <summary>
        /// Assigned only in InitializeWindowSource; ResizeWindow reads its Handle, so that handler
        /// must have run first.
        /// </summary>
        private System.Windows.Interop.HwndSource hwndSource;
        public Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// Name of the previous-year database, built as "30" plus the company id left-padded with
        /// zeros to three characters: id "7" gives "30007", id "123" gives "30123". Empty means no
        /// company is chosen, and each copy step then stops with a message. Being static, it keeps
        /// its value across instances of this window.
        /// </summary>
        public static string elozo_ev_database = "";
        UserPreferences userPrefs = new UserPreferences();
        BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// One context for the current database, shared by all steps so that changes staged by one
        /// step can be written by a later SaveChanges; disposed in OnClosed.
        /// </summary>
        Context _context = new Context(Ixnenex.Felvitel_Cegek.Connstring);

        /// <summary>
        /// Receives one grouped row of the raw query in BekotesAsync; each property is filled from
        /// the result column of the same name, then copied into an AdatxPrew entity.
        /// </summary>
        public class AdatxItem
        {
            public string Csoport { get; set; }
            public string Ev { get; set; }
            public string Kontir { get; set; }
            public string Fk { get; set; }
            public string Sz { get; set; }
            public decimal Er { get; set; }
        }

        public ElozoEv()
        {
            this.InitializeComponent();
            this.DataContext = this;
            // Once loaded, focus moves to the first focusable element, so keyboard input starts
            // there.
            this.Loaded += (sender, e) => this.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First));
            // The native handle exists only after SourceInitialized, so WindowProc is attached
            // here.
            SourceInitialized += (s, e) => { IntPtr handle = (new System.Windows.Interop.WindowInteropHelper(this)).Handle; System.Windows.Interop.HwndSource.FromHwnd(handle).AddHook(WindowProc); };
            MinimizeButton.Click += (s, e) => WindowState = System.Windows.WindowState.Minimized;
            MaximizeButton.Click += (s, e) => WindowState = (WindowState == System.Windows.WindowState.Normal) ? System.Windows.WindowState.Maximized : System.Windows.WindowState.Normal;
            // Subscribed after the toggle handler, so it runs second and sees the new state: after
            // a Normal-to-Maximized click it shows NagyMeret.png, otherwise NagyMeret1.png.
            MaximizeButton.Click += delegate { MaxImage.Source = (WindowState == System.Windows.WindowState.Maximized) ? new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                MinimizeButton.Visibility = System.Windows.Visibility.Visible; wingombok.Margin = new Thickness(0, 0, 0, 0); };
            // The style dictionary is chosen by the user's WindowStilus preference; clearing the
            // merged dictionaries first leaves this one as the only merged set.
            System.Windows.ResourceDictionary resourceDictionary = new System.Windows.ResourceDictionary { Source = new Uri($"/Ixnenex;component/Styles/{userPrefs.WindowStilus}.xaml", UriKind.RelativeOrAbsolute) }; 
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(resourceDictionary);
            // SetResourceReference resolves the key dynamically, so the border and title take the
            // brush named by Alapszin from the dictionary just loaded.
            windowsborder.SetResourceReference(BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(BackgroundProperty, userPrefs.Alapszin);
            // The shared button style is based on CloseButton's current style, so it is built
            // before CloseButton.Style is replaced below. It only adds a mouse-over background
            // from the VilagosAlaszin resource; FindResource throws if that key is missing.
            Style gombStilus = new Style(typeof(System.Windows.Controls.Button), CloseButton.Style);
            Trigger t = new Trigger { Property = IsMouseOverProperty, Value = true };
            Setter st = new Setter { Property = BackgroundProperty };
            st.Value = FindResource(userPrefs.VilagosAlaszin);
            t.Setters.Add(st);
            gombStilus.Triggers.Add(t);
            MinimizeButton.Style = gombStilus;
            MaximizeButton.Style = gombStilus;
            Webes_Help.Style = gombStilus;
            CloseButton.Style = gombStilus;
            viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };
            // Companies come from the separate company database. Each is copied into a new
            // Ugyfelek holding only id and ugyfel, sorted by ugyfel, so the combo box items are
            // not the instances loaded by _contextcegek.
            ContextCegek _contextcegek = new ContextCegek(Ixnenex.Felvitel_Cegek.ConnstringCegek);
            _contextcegek.Ugyfelek.Load();
            var Ceg_DropLista = new System.Collections.Generic.List<Model.Ugyfelek>();
            foreach (var Load_CegAdatok in _contextcegek.Ugyfelek.Local.OrderBy(x => x.ugyfel).ToList())
            {
                Ceg_DropLista.Add(new Model.Ugyfelek() { id = Load_CegAdatok.id, ugyfel = Load_CegAdatok.ugyfel });
            }
            Ceg_valaszto.ItemsSource = Ceg_DropLista;
            Ceg_valaszto.DisplayMemberPath = "ugyfel";
            Ceg_valaszto.SelectedValuePath = "id";
            // The saved company id from the current database; when it is absent or empty, nothing
            // is preselected and elozo_ev_database keeps its existing value.
            string aAfaBevGyak = _context.Database.SqlQuery<string>("SELECT Ertek FROM AlapBeallitas WHERE Megnevezes = 'aAfaBevGyak'").FirstOrDefault();
            if (!string.IsNullOrEmpty(aAfaBevGyak))
            {
                // Picks the company saved under the 'aAfaBevGyak' setting. The SelectionChanged
                // handler (attached in the XAML) fires here and writes the same value back to
                // AlapBeallitas.
                Ceg_valaszto.SelectedValue = aAfaBevGyak;
                // SelectedItem is null when the saved id matches no listed company, and then the
                // database name is not set here.
                if (Ceg_valaszto.SelectedItem is Model.Ugyfelek mentettCeg)
                {
                    elozo_ev_database = "30" + mentettCeg.id.PadLeft(3, '0');
                }
            }
            // The direct cast throws if the application's main window is of another type.
            MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            mainWindow.RollBack();
            backgroundWorker.WorkerReportsProgress = true;
            // Both handlers are attached here, before Window_Loaded can start the worker.
            backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // RunWorkerAsync throws while the worker is still running, so a repeated Loaded does
            // not start it again.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void Kilepes_click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Drops every staged insert, update and delete by detaching its entry, so a later
        /// SaveChanges on the shared _context does not write them; Unchanged entries stay tracked.
        /// </summary>
        private void ValtozasokElvetese()
        {
            // ToList takes a snapshot first, because detaching changes the tracker's entries while
            // they would otherwise be enumerated.
            foreach (var entry in _context.ChangeTracker.Entries().Where(x => x.State != EntityState.Unchanged).ToList())
            {
                entry.State = EntityState.Detached;
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
        }

        private void DisplayPopup(object sender, RoutedEventArgs e)
        {
            helpPopup.IsOpen = true;
        }


        private void Popup_bezar(object sender, RoutedEventArgs e)
        {
            helpPopup.IsOpen = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs only the checked steps, settings first, then balance rows, then groupings and
        /// ledger; each later step runs whether or not an earlier one failed.
        /// </summary>
        private async void Inditas_click(object sender, RoutedEventArgs e)
        {
            // FrissitAlapBeallitasokat is synchronous, so the settings are written before the
            // awaited steps start.
            if(NavOnlineAdatok_chk.IsChecked == true) FrissitAlapBeallitasokat();
            if (Merleg_chk.IsChecked == true) await MerlegAdatokAsync();
            if (merlegsema_chk.IsChecked == true) await BekotesAsync();
            if (!valasz)
            {
                CustomMessageBox.ShowOK("A kiválasztott műveleteket végrehatottam.", "", "Értem");
            }
        }

        /// <summary>
        /// Replaces the saved balance rows with those of the previous database. With current year
        /// N: rows whose year sorts before N-1 are deleted, rows for N-1 are replaced by the
        /// previous database's N-1 rows, and rows for N or later are kept.
        /// </summary>
        public async Task MerlegAdatokAsync()
        {
            MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            mainWindow.KurzorWait();
            if (string.IsNullOrEmpty(MainWindow.aktualYear))
            {
                CustomMessageBox.ShowOK("Kérem adja meg a Bizonylatok fülön az Aktuális évet.", "", "Értem");
                valasz = true;
                return;
            }
            string evszam = MainWindow.aktualYear;
            try
            {
                if (string.IsNullOrEmpty(elozo_ev_database))
                {
                    CustomMessageBox.ShowOK("Nem választotta ki ennek a cégnek ez előzményét.", "", "Értem");
                    valasz = true;
                    return;
                }
                // int.Parse throws FormatException for a non-numeric year, which the catch below
                // reports.
                int prevYear = int.Parse(evszam) - 1;
                if (evszam != null)
                {
                    string prevYearStr = prevYear.ToString();
                    // string.Compare is translated into a SQL comparison of the year strings, so
                    // every row whose year sorts before N-1 is selected.
                    var toRemove = await _context.MentettMerleg
                        .Where(x => string.Compare(x.MEvszam, prevYearStr) < 0)
                        .ToListAsync();
                    _context.MentettMerleg.RemoveRange(toRemove);
                }
                // Commits the deletion of older years on its own; a later failure in this method
                // does not bring those rows back.
                _context.SaveChanges();
                if (evszam != null)
                {
                    // The N-1 rows are removed here and added again from the previous database
                    // below; both are written by the same SaveChangesAsync.
                    var toRemove2 = await _context.MentettMerleg
                        .Where(x => x.MEvszam == prevYear.ToString())
                        .ToListAsync();
                    _context.MentettMerleg.RemoveRange(toRemove2);
                }
                // elozo_ev_database goes into the SQL text as a bracketed database name, so the
                // previous database is read through this connection by three-part name. The
                // returned rows are added as new entities.
                var newData = _context.Database.SqlQuery<Model.MentettMerleg>(
                $@"SELECT MentettMerlegId,MTipus,MEvszam,MMerlegsor,MMerlegSorNev,MMerlegkod,MTartozik,MKovetel,MEgyenlegE,MEgyenlegHUF 
                FROM [{elozo_ev_database}].dbo.MentettMerleg where MEvszam = {prevYear.ToString()}").ToList();
                _context.MentettMerleg.AddRange(newData);
                await _context.SaveChangesAsync();
                mainWindow.KurzorNull();
            }
            catch (Exception ex)
            {
                // Detaching drops the staged N-1 removal and additions, so the N-1 rows already
                // stored stay as they were.
                ValtozasokElvetese();
                mainWindow.KurzorNull();
                valasz = true;
                CustomMessageBox.ShowOK(ex.Message, "", "Értem");
            }

        }

        /// <summary>
        /// Rebuilds two tables from the previous database. First it stages a full replacement of
        /// AdatxPrew with grouped rows from adatx; then it rebuilds Fokonyv from the previous
        /// ledger matched against the current Fok accounts. Both failures are reported separately,
        /// and the second part runs even if the first fails.
        /// </summary>
        public async Task BekotesAsync()
        {
            MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            mainWindow.KurzorWait();
            if (string.IsNullOrEmpty(MainWindow.aktualYear))
            {
                CustomMessageBox.ShowOK("Kérem adja meg a Bizonylatok fülön az Aktuális évet.", "", "Értem");
                valasz = true;
                return;
            }
            if (string.IsNullOrEmpty(elozo_ev_database))
            {
                CustomMessageBox.ShowOK("Nem választotta ki ennek a cégnek ez előzményét.", "", "Értem");
                valasz = true;
                return;
            }
            try
            {
                // All previous groupings are removed. The removal and the new rows are written by
                // the ledger step's first SaveChanges, together with the Fokonyv delete; if that
                // step fails before it, neither is written.
                var ToRemove3 = await _context.AdatxPrew.ToListAsync();
                _context.AdatxPrew.RemoveRange(ToRemove3);

                // Csoport strips every T and K from sz; when the result has no '!' but contains
                // three spaces, it keeps the text up to and including the first of those spaces
                // plus the three characters after them. Example: "T311   K466" becomes "311
                // 466", the run starts at 4, so Csoport is "311 " + "466" = "311 466"; otherwise
                // it is empty. Rows are grouped by Csoport, fk and sz, and eer is summed; only
                // rows whose fk starts below '491' by string order and whose fl is 0 are read, and
                // sz values holding '?' are skipped.
                var newData = await _context.Database.SqlQuery<AdatxItem>($@"
                SELECT 
                    CASE 
                        WHEN CHARINDEX('!', sz) = 0 
                        AND CHARINDEX('   ', REPLACE(REPLACE(sz, 'T', ''), 'K', '')) > 0 
                        THEN
                            SUBSTRING(REPLACE(REPLACE(sz, 'T', ''), 'K', ''), 
                                      1, 
                                      CHARINDEX('   ', REPLACE(REPLACE(sz, 'T', ''), 'K', ''))) + 
                            SUBSTRING(REPLACE(REPLACE(sz, 'T', ''), 'K', ''), 
                                      CHARINDEX('   ', REPLACE(REPLACE(sz, 'T', ''), 'K', '')) + 3, 
                                      3)
                        ELSE '' 
                    END AS Csoport,
                    'MúltÉv' AS ev,
                    REPLACE(REPLACE(sz, 'T', ''), 'K', '') AS kontir,
                    fk, 
                    sz, 
                    SUM(eer) AS er
                FROM [{elozo_ev_database}].dbo.adatx
                WHERE SUBSTRING(fk, 1, 3) < '491' 
                AND fl = 0 
                AND sz <> '!!! Túl összetett kontír' 
                AND CHARINDEX('?', sz) = 0
                GROUP BY 
                    CASE 
                        WHEN CHARINDEX('!', sz) = 0 
                        AND CHARINDEX('   ', REPLACE(REPLACE(sz, 'T', ''), 'K', '')) > 0 
                        THEN
                            SUBSTRING(REPLACE(REPLACE(sz, 'T', ''), 'K', ''), 
                                      1, 
                                      CHARINDEX('   ', REPLACE(REPLACE(sz, 'T', ''), 'K', ''))) + 
                            SUBSTRING(REPLACE(REPLACE(sz, 'T', ''), 'K', ''), 
                                      CHARINDEX('   ', REPLACE(REPLACE(sz, 'T', ''), 'K', '')) + 3, 
                                      3)
                        ELSE '' 
                    END,
                    fk, 
                    sz
                ").ToListAsync();

                // Entities are only staged here; they are written with the ledger step's first
                // SaveChanges below.
                var mappedAdatxPrew = newData.Select(item => new AdatxPrew
                {
                    Csoport = item.Csoport,
                    Ev = item.Ev,
                    Kontir = item.Kontir,
                    Fk = item.Fk,
                    Sz = item.Sz,
                    Er = item.Er
                }).ToList();

                _context.AdatxPrew.AddRange(mappedAdatxPrew);
            }
            catch (Exception ex)
            {
                // Detaching also drops the staged AdatxPrew removal, so a failed query leaves the
                // old groupings in place.
                ValtozasokElvetese();
                mainWindow.KurzorNull();
                valasz = true;
                CustomMessageBox.ShowOK("Az ügyletcsoportok átvételénél a következő probléma lépett fel: " + ex.Message, "", "Értem");
            }

            try
            {
                // Loads every ledger account of the previous database into memory.
                var queryMulti = _context.Database.SqlQuery<Fokonyv>($"SELECT FokonyvId,Fokszam,Foknev,Tipus,Csoport,MerlegsorO,MerlegO,MerlegKod,Athelyezes, CsoportMasodlagos FROM [{elozo_ev_database}].dbo.Fokonyv").ToList();
                // The join runs in memory over all rows of Fok: each previous account whose
                // Fokszam equals a current fk keeps its old type and classification. Tipus.Value
                // throws when the old type is null, which ends this step through the catch.
                var osszehasonlitol_multfok = queryMulti.Join(
                    _context.Fok, f => f.Fokszam, fk => fk.fk,
                    (f, fk) => new { FokonyvId = (int?)f.FokonyvId, f.Fokszam, f.Foknev, Tipus = (int)f.Tipus.Value, f.Csoport, f.MerlegsorO, f.MerlegO, f.MerlegKod, f.Athelyezes }).ToList();
                var osszes_fokszam = new System.Collections.Generic.HashSet<string>(queryMulti.Select(f => f.Fokszam));
                // Current accounts with no previous counterpart get Tipus 1 and no classification.
                // Example: previous accounts 311 and 384 with current accounts 311 and 466 give
                // 311 with its old data and 466 as new; 384 is left out because it is not in Fok.
                var ujak = from fk in _context.Fok
                           where !osszes_fokszam.Contains(fk.fk)
                           select new
                           {
                               FokonyvId = (int?)null,
                               Fokszam = fk.fk,
                               Foknev = fk.fkn,
                               Tipus = 1,
                               Csoport = (string)null,
                               MerlegsorO = (string)null,
                               MerlegO = (string)null,
                               MerlegKod = (string)null,
                               Athelyezes = (string)null
                           };
                osszehasonlitol_multfok = osszehasonlitol_multfok.Concat(ujak.ToList()).ToList();
                var multfokek = _context.Fokonyv.ToList();
                _context.Fokonyv.RemoveRange(multfokek);
                // Deletes all Fokonyv rows and also writes any AdatxPrew changes staged above. The
                // delete is committed before the inserts, so a failure during them leaves Fokonyv
                // empty.
                _context.SaveChanges();
                // Reseeding to 0 makes the next identity value 1 on a table that has had rows, so
                // the rebuilt rows are numbered from 1; FokonyvId from the previous database is
                // not carried over.
                _context.Database.ExecuteSqlCommand("DBCC CHECKIDENT ('Fokonyv', RESEED, 0)");
                var mappedFokonyv = osszehasonlitol_multfok.Select(t => new Fokonyv
                {
                    Fokszam = t.Fokszam,
                    Foknev = t.Foknev,
                    Tipus = (byte)t.Tipus,
                    Csoport = t.Csoport,
                    MerlegsorO = t.MerlegsorO,
                    MerlegO = t.MerlegO,
                    MerlegKod = t.MerlegKod,
                    Athelyezes = t.Athelyezes
                });
                _context.Fokonyv.AddRange(mappedFokonyv);
                await _context.SaveChangesAsync();
                mainWindow.KurzorNull();
            }
            catch (Exception ex)
            {
                mainWindow.KurzorNull();
                valasz = true;
                CustomMessageBox.ShowOK(ex.Message, "", "Értem");
            }
        }


        /// <summary>
        /// Copies the four listed settings from the previous database's AlapBeallitas into the
        /// current one by Megnevezes.
        /// </summary>
        public void FrissitAlapBeallitasokat()
        {
            if (string.IsNullOrEmpty(elozo_ev_database))
            {
                CustomMessageBox.ShowOK("Nem választotta ki ennek a cégnek ez előzményét.", "", "Értem");
                valasz = true;
                return;
            }
            var frissitendoMezok = new[] { "NavFelhaszn", "NavPassword", "NavSignKey", "NavAdoszam" };
            try
            {
                // ToDictionary throws if the previous database holds two rows with the same
                // Megnevezes; the catch reports that.
                var elozo_alapbeallitas = _context.Database.SqlQuery<AlapBeallitas>(
                    $"SELECT BeallitasId, Megnevezes, Ertek FROM [{elozo_ev_database}].dbo.AlapBeallitas WHERE Megnevezes IN ('NavFelhaszn', 'NavPassword', 'NavSignKey', 'NavAdoszam')").ToDictionary(row => row.Megnevezes, row => row.Ertek);
                // Only settings that already exist in the current database are updated; a name
                // missing from either database adds no row and leaves the current value unchanged.
                var alapbeallitasok = _context.AlapBeallitas
                    .Where(ab => frissitendoMezok.Contains(ab.Megnevezes))
                    .ToList();
                foreach (var ab in alapbeallitasok)
                {
                    if (elozo_alapbeallitas.TryGetValue(ab.Megnevezes, out var ujErtek))
                    {
                        ab.Ertek = ujErtek;
                    }
                }
                _context.SaveChanges();
            }
            catch (Exception ex)
            {
                valasz = true;
                MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                mainWindow.KurzorNull();
                CustomMessageBox.ShowOK(ex.Message, "", "Értem");
            }
        }

        /// <summary>
        /// Attaches WindowProc to the window's native handle when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            IntPtr handle = (new System.Windows.Interop.WindowInteropHelper(this)).Handle;
            System.Windows.Interop.HwndSource.FromHwnd(handle).AddHook(WindowProc);
        }




        /// <summary>
        /// Handles two messages: WM_GETMINMAXINFO sets the maximized bounds, and 0x46 enlarges a
        /// proposed size that is below the minimum. Any other message, and each early return,
        /// leaves handled false so normal processing continues.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x24:
                    /* WM_GETMINMAXINFO */
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;

                // 0x46 is WM_WINDOWPOSCHANGING; the proposed position and size can still be
                // altered before Windows applies them.
                case 0x46:
                    WINDOWPOS wp = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));

                    // Changes that do not move the window (SWP_NOMOVE set) are passed through
                    // unchanged.
                    if ((wp.flags & (int)SWP.NOMOVE) != 0)
                    {
                        return IntPtr.Zero;
                    }

                    var source = System.Windows.Interop.HwndSource.FromHwnd(hwnd);
                    // Only a window whose root visual is a Window is processed; any other host
                    // gets the change unaltered.
                    if (source is null || !((source.RootVisual as Window) is object))
                    {
                        return IntPtr.Zero;
                    }

                    bool changedPos = false;

                    // Clamps the proposed size to MinWidth and MinHeight; a drag to 300 wide with
                    // MinWidth 400 sets cx to 400.
                    if (wp.cx < MinWidth)
                    {
                        wp.cx = (int)MinWidth;
                        changedPos = true;
                    }

                    if (wp.cy < MinHeight)
                    {
                        wp.cy = (int)MinHeight;
                        changedPos = true;
                    }

                    if (!changedPos)
                    {
                        return IntPtr.Zero;
                    }

                    // The changed structure is written back into lParam so Windows uses the
                    // clamped size.
                    Marshal.StructureToPtr(wp, lParam, true);
                    handled = true;
                    break;
            }

            return (IntPtr)0;
        }

        /// <summary>
        /// Sets the maximized position and size from the nearest monitor's work area. Example: a
        /// 1920 × 1080 monitor with a 40-pixel taskbar at the bottom has work area (0,0,1920,1040),
        /// giving position (0,0) and size 1920 × 1040; with a 60-pixel taskbar at the left the
        /// position becomes (60,0) and the width 1860.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            const int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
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

            // Written back even when no monitor is found, in which case the default values pass
            // through unchanged.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Fills the MONITORINFO it is given; passing a class makes it marshal by reference.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);


        /// <summary>
        /// Mirrors the Win32 MINMAXINFO layout; the field order matters because the struct is
        /// copied from and back into lParam.
        /// </summary>
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// Win32 requires cbSize to hold the structure size before the call, which this
            /// initializer ensures.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }

        /// <summary>
        /// Win32 rectangle. IsEmpty is true when width or height is zero or negative, as for
        /// (10,10,10,20). Equality compares all four fields, and ToString prints a rectangle equal
        /// to the all-zero Empty as "RECT {Empty}".
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 0)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public static readonly RECT Empty;

            public int Width
            {
                get
                {
                    return Math.Abs(right - left);
                }
            }

            public int Height
            {
                get
                {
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
                left = rcSrc.left;
                top = rcSrc.top;
                right = rcSrc.right;
                bottom = rcSrc.bottom;
            }

            public bool IsEmpty
            {
                get
                {
                    return left >= right || top >= bottom;
                }
            }

            public override string ToString()
            {
                if (this == Empty)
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

                return this == (RECT)obj;
            }

            public override int GetHashCode()
            {
                // Sum of the four fields' hashes; equal rectangles therefore hash equally.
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
        /// Layout of the lParam of WM_WINDOWPOSCHANGING; cx and cy are the proposed width and
        /// height.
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
        /// The values are the edge codes that ResizeWindow adds to the system sizing command.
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

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Flags of WINDOWPOS.flags; WindowProc tests only NOMOVE.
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
        /// The sender must be a Visual already connected to a window; otherwise hwndSource is set
        /// to null.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((System.Windows.Media.Visual)sender) as System.Windows.Interop.HwndSource;
        }

        /// <summary>Resizes the window.</summary>
        /// <param name="direction">The direction.</param>
        private void ResizeWindow(ResizeDirection direction)
        {
            // 61440 is SC_SIZE; adding the direction picks the edge or corner, so BottomRight (8)
            // sends 61448 and Windows begins a sizing loop from that corner.
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }
        /// <summary>
        /// Clears the main window's ElozoEvOpen flag and disposes _context, so no step may use the
        /// context after closing.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            MainWindow.ElozoEvOpen = false;
            _context.Dispose();
            base.OnClosed(e);
        }

        private void Ceg_valaszto_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (Ceg_valaszto.SelectedValue != null)
            {
                string aCeg = Ceg_valaszto.SelectedValue.ToString();
                // ExecuteSqlCommand writes at once, outside SaveChanges and with the id passed as
                // @p0, so the choice is stored even if no step runs afterward.
                _context.Database.ExecuteSqlCommand(
                    "UPDATE AlapBeallitas SET Ertek = @p0 WHERE Megnevezes = 'aAfaBevGyak'",
                    aCeg
                );
                // SelectedValue is non-null here, so SelectedItem is a listed company; its id is
                // padded to three characters, as in the constructor.
                elozo_ev_database = "30" + (Ceg_valaszto.SelectedItem as Model.Ugyfelek).id.PadLeft(3, '0');
            }
        }
    }
}
