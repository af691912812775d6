/*
 * Shows bank statement rows read into the database and proposes the debit and credit ledger
 * accounts for posting each one. The window loads the bank, ledger, partner and learned-account
 * sets into one shared context on a background worker. When that work completes, it fills the
 * account combo boxes and the row grid for the chosen bank account. BeolvasottBankBetoltese then
 * reselects a row, fills the detail fields and proposes accounts from a learned pair or from the
 * default settings. It ends by computing the next journal number. A window-procedure hook keeps
 * the maximized borderless window inside the monitor's work area.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Beolvasas_Bank.xaml
    /// </summary>
    public partial class Beolvasas_Bank: Window
    {
        /// <summary>
        /// Created at the end of the constructor, carrying only the font size taken from
        /// UserPreferences.BetuMeret.
        /// </summary>
        public Ixnenex.Model.ViewModel viewModel { get; set; }
        UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Runs DoWork once when the window loads; the completion handler detaches both handlers
        /// and disposes it.
        /// </summary>
        BackgroundWorker backgroundWorker = new BackgroundWorker();
        List<Model.Bank> bankdata = new List<Model.Bank>();
        List<Tetel> teteldata = new List<Tetel>();
        /// <summary>
        /// Index of the row to reselect after the grid is reloaded; it falls back to 0 when it is
        /// past the last row.
        /// </summary>
        int kivalasztott_sor;
        bool konyveles_keri = false;
        /// <summary>
        /// False shows only rows whose BizonylatId is 0; true shows every row of the selected bank
        /// account.
        /// </summary>
        bool osszestetel_kapcsolo = false;
        /// <summary>
        /// Filled on the worker thread in DoWork, then queried on the UI thread in the completion
        /// handler and later methods.
        /// </summary>
        private Context _context = new Context(Felvitel_Cegek.Connstring);
        bool megvannak_a_technikaiszamlak = true;
        bool bekapcsolva = false;
        List<string> PartnerNevekList = new List<string>();



        /// <summary>
        /// InitializeComponent must run first, because every named element used below is created by
        /// it.
        /// </summary>
        public Beolvasas_Bank()
        {
            InitializeComponent();
            // Width is 95% of the primary screen width, for example 1920 gives 1824.
            this.Width = SystemParameters.PrimaryScreenWidth * 0.95;
            // Nyelvi beállítás
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

            this.Loaded += (sender, e) => // Automatikus fókusz beállítás
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            };
            // The window handle exists only from SourceInitialized on, so the message hook cannot
            // be attached earlier.
            SourceInitialized += (s, e) => // Fullscreen-es ablak javítása
            {
                IntPtr handle = (new System.Windows.Interop.WindowInteropHelper(this)).Handle;
                System.Windows.Interop.HwndSource.FromHwnd(handle).AddHook(new System.Windows.Interop.HwndSourceHook(WindowProc));
            };

            MinimizeButton.Click += (s, e) =>
            { // Ablak kicsinyítés
                WindowState = WindowState.Minimized;
            };

            // Toggles between normal and maximized and also resets the title on every click.
            MaximizeButton.Click += (s, e) => // Ablak nagyítás
            {
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }
                this.Title = "Bank könyvelés: Gépi tanulás";
            };
            // A second handler on the same button runs after the toggle above, so it reads the new
            // WindowState when choosing the icon.
            MaximizeButton.Click += (a, b) =>
            {
                MaxImage.Source = WindowState == WindowState.Maximized ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                MinimizeButton.Visibility = System.Windows.Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);
            };
            CloseButton.Click += (s, e) =>
            {
                Close(); // Ablak bezárása
            };

            ResourceDictionary resourceDict = new ResourceDictionary();
            // The dictionary file name comes from the user's saved style, so each style needs a
            // matching XAML file under Styles.
            resourceDict.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear(); // Töröljük az összes előző stílust
            this.Resources.MergedDictionaries.Add(resourceDict);

            // SetResourceReference binds by key dynamically, so the brush resolves from the
            // dictionary merged just above.
            windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);
            // Built on CloseButton's current style and adding a hover background; FindResource
            // throws if the preference names a key that no dictionary holds.
            Style buttonStyle = new Style(typeof(Button), CloseButton.Style);
            Trigger trigger = new Trigger { Property = Button.IsMouseOverProperty, Value = true };
            Setter setter = new Setter { Property = Button.BackgroundProperty, Value = this.FindResource(userPrefs.VilagosAlaszin) };
            trigger.Setters.Add(setter);
            buttonStyle.Triggers.Add(trigger);
            MinimizeButton.Style = buttonStyle;
            MaximizeButton.Style = buttonStyle;
            CloseButton.Style = buttonStyle;

            viewModel = new Ixnenex.Model.ViewModel {
                FontSize = UserPreferences.BetuMeret, 
            };
            backgroundWorker.WorkerReportsProgress = true;
            // DoWork runs off the UI thread; the completion handler is where controls may be
            // touched.
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The IsBusy check keeps a repeated Loaded event from starting the worker twice.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            // Each Load runs a query that brings the whole set into the context's tracked
            // entities; nothing is bound to the UI here.
            _context.Bank.Load();
            _context.BeolvSzamlak.Load();
            _context.FokonyviSzamlak.Load();
            _context.Partner.Load();
            _context.TudasBankkonyveles.Load();
        }
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The bank statement name comes from the setting "Prop1"; when that setting is missing
            // the text box keeps its XAML value.
            var beallitasAdatok = _context.AlapBeallitas.Where(x => x.Megnevezes == "Prop1").FirstOrDefault();
            if (beallitasAdatok != null)
            {
                bankivonat_nev.Text = beallitasAdatok.Ertek;
            }
            // Bank accounts are type 1 with balance code Msor_b002 and not deleted; sorting
            // happens in memory on the string, so "311" comes before "38".
            var bankszamla = _context.FokonyviSzamlak
                .Where(a => a.Tipus == 1 && a.MerlegKod == "Msor_b002" && a.Torolt != true) // Itt csak az 1-es típusuakat listázza
                .Select(a => new
                {
                    a.Fokszam,
                    a.FokonyviSzamlakId
                }).ToList()
                .OrderBy(x => x.Fokszam)
                .ToList();
            BankszlaszamComboBox.ItemsSource = bankszamla;
            BankszlaszamComboBox.DisplayMemberPath = "Fokszam";
            // SelectedValue is therefore the account number string, compared with
            // Bank.BankszlaSzam when rows are loaded; with an empty list it stays null.
            BankszlaszamComboBox.SelectedValuePath = "Fokszam";
            BankszlaszamComboBox.SelectedIndex = 0;

            // One list serves all three combo boxes; later code selects items in the debit and
            // credit boxes by FokonyviSzamlakId.
            var kombovol = _context.FokonyviSzamlak
                .Where(a => a.Tipus == 1 && a.Torolt != true) // Itt csak az 1-es típusuakat listázza
                .Select(a => new
                {
                    a.Fokszam,
                    a.Foknev,
                    a.FokonyviSzamlakId
                }).ToList()
                .OrderBy(x => x.Fokszam)
                .ToList();
            partvalaszt_ComboBox.ItemsSource = kombovol;
            tartozik_ComboBox.ItemsSource = kombovol;
            kovetel_ComboBox.ItemsSource = kombovol;

            BeolvasottBankBetoltese();
            // Adatgrid megjelenítése
            var fadeInStoryboard = new DoubleAnimation();
            // The same fade from 0 to 1 over two seconds is applied to the grid and the button
            // row.
            fadeInStoryboard.From = 0;
            fadeInStoryboard.To = 1;
            fadeInStoryboard.Duration = TimeSpan.FromSeconds(2);

            banktetelekDataGrid.Visibility = Visibility.Visible;
            GombSor.Visibility = Visibility.Visible;
            banktetelekDataGrid.BeginAnimation(OpacityProperty, fadeInStoryboard);
            GombSor.BeginAnimation(OpacityProperty, fadeInStoryboard);

            betoltProgres.Visibility = Visibility.Collapsed;
            banktetelekDataGrid.SelectedIndex = 0;

            // Detaching the handlers means a later RunWorkerAsync would load nothing.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose(); // Ez csak a memória felszabadításához kell, de nem kötelező
        }
        #region Ablak
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);
        /// <summary>
        /// Handles only WM_GETMINMAXINFO (0x0024) and marks it handled; every other message returns
        /// 0 unhandled and goes on to default processing.
        /// </summary>
        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) // Fullscreen-es ablak javítása
        {
            if (msg == 0x0024) // Minimum és maximum infó lekérése
            {
                // Az ablak minimum és maximum méreti adatainak lekérése
                WmGetMinMaxInfo(hwnd, lParam);
                handled = true;
            }
            return (System.IntPtr)0;
        }
        /// <summary>
        /// Sets the maximized position to the work area's offset inside the monitor and the size to
        /// the work area, e.g. a 1920x1080 monitor with a 40-pixel bottom taskbar gives position
        /// 0,0 and size 1920x1040.
        /// </summary>
        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // Minimum és maximum méreti adatok lekérése
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            // A monitorhoz kapcsolódó információk beállítása
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // Picks the monitor nearest the window; when none is found the structure is written
            // back unchanged.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            if (monitor != System.IntPtr.Zero)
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
            // Minimum és maximum méreti adatok beállítása
            Marshal.StructureToPtr(mmi, lParam, true);
        }
        #endregion

        #region Segítő metódúsok
        /// <summary>
        /// Finds the highest "B" journal number as a string maximum and sets the next one.
        /// </summary>
        void IktatoszamBeallítas()
        {

            var naplofoglalt = _context.Bizonylat.Where(c => c.NaploTipus == "B").Max(c => c.IktatoSzam);
            if (String.IsNullOrEmpty(naplofoglalt))
            {
                // With no earlier number the result is "B", the year's last two digits, "-" and
                // "00001", e.g. B24-00001.
                iktatoSzamTextBox.Text = "B" + DateTime.Now.Year.ToString().Substring(2) + "-" + (0).ToString().PadLeft(4, '0') + "1";
                return;
            }
            // Substring(4) drops the "B24-" prefix and the leading zeros, so "B24-00042" becomes
            // 42, then 43, padded to "B24-00043"; the year part always comes from today.
            naplofoglalt = naplofoglalt.Substring(4).TrimStart('0');
            iktatoSzamTextBox.Text = "B" + DateTime.Now.Year.ToString().Substring(2) + "-" + (int.Parse(naplofoglalt) + 1).ToString().PadLeft(5, '0');
        }
        /// <summary>
        /// Returns the first Bank row whose account number equals the selected combo value, or null
        /// when none matches.
        /// </summary>
        Model.Bank AktualisBank()
        {
            // SelectedValue is null when the combo box has no item, and then no bank is returned.
            if (BankszlaszamComboBox.SelectedValue == null) return null;
            var bankfokszam = _context.Bank.Where(x => x.BankszlaSzam == BankszlaszamComboBox.SelectedValue.ToString()).FirstOrDefault();
            return bankfokszam;
        }
        /// <summary>
        /// Rebinds the grid for the selected bank account, restores the row selection, fills the
        /// detail fields and proposes the debit and credit accounts.
        /// </summary>
        private void BeolvasottBankBetoltese()
        {
            // Clearing ItemsSource first makes the grid take the new list.
            banktetelekDataGrid.ItemsSource = null;
            if (!osszestetel_kapcsolo)
            {
                banktetelekDataGrid.ItemsSource = _context.Bank.Where(x => (x.BizonylatId == 0) && x.BankszlaSzam == (String)BankszlaszamComboBox.SelectedValue).OrderBy(y => y.Datum).ToList();
            }
            else // Összes beolvasott tétel mutatása
            {
                banktetelekDataGrid.ItemsSource = _context.Bank.Where(x => x.BankszlaSzam == (String)BankszlaszamComboBox.SelectedValue).OrderBy(y => y.Datum).ToList();
            }
            // AktualisBank runs a query on each call, so each of these lines queries the bank
            // table twice.
            bank_nev.Text = AktualisBank() != null ? AktualisBank().BankNeve : "";
            txt_devnem.Text = AktualisBank() != null ? AktualisBank().DevizaNem : "";

            if (banktetelekDataGrid.Items.Count > 0)
            {
                GombSor.IsEnabled = true;
                banktetelekDataGrid.SelectedIndex = 0;
                banktetelekDataGrid.SelectedItem = 0; // jelöli elölról a kijelölést
                // With 5 rows and a remembered index of 7, selection falls back to row 0.
                if (kivalasztott_sor >= banktetelekDataGrid.Items.Count) kivalasztott_sor = 0;
                banktetelekDataGrid.SelectedIndex = kivalasztott_sor; // jelöli a legutolsó kiválasztott sort, nem elölról a kijelölést
                var selectedItem = banktetelekDataGrid.Items[kivalasztott_sor];
                banktetelekDataGrid.SelectedItem = selectedItem; // Kiválasztjuk a sort
                banktetelekDataGrid.ScrollIntoView(selectedItem); // Automatikus gördítés hogy látszódjon a kiválasztott sor
                // Ledger account matching the selected bank account; its id becomes the bank side
                // of the posting.
                var alapertelmezett = _context.FokonyviSzamlak.Where(x => x.Fokszam == BankszlaszamComboBox.SelectedValue.ToString()).FirstOrDefault();
                int? TudFokszamAzonosito = null;
                int vevoalap = 0;
                // A missing number or text that is not a number leaves 0, which later counts as
                // having no default.
                int.TryParse(_context.AlapBeallitas.Where(x => x.Megnevezes == "VevokalApertelmezett").FirstOrDefault().Ertek, out vevoalap);
                int szallitoalap = 0;
                int.TryParse(_context.AlapBeallitas.Where(x => x.Megnevezes == "SzallitokAlapertelmezett").FirstOrDefault().Ertek, out szallitoalap);

                var selectedRow = banktetelekDataGrid.SelectedItem as Model.Bank;
                if (selectedRow != null) // Kiválasztott sor adatainak lekérése
                {

                    if (!String.IsNullOrEmpty(selectedRow.BTudFokszam))
                    {
                        // The learned text is split on spaces; items 1 and 3 are two account
                        // numbers, so at least four items are needed.
                        var tudszamok = selectedRow.BTudFokszam.Split(' ');
                        string elso_szla = tudszamok[1];
                        string masodik_szla = tudszamok[3];
                        // When item 1 is the current bank account, the counter account is item 3,
                        // otherwise it is item 1.
                        if (tudszamok[1] == BankszlaszamComboBox.Text)
                        {
                            // FirstOrDefault gives null when the learned account no longer exists,
                            // and then no counter account is proposed.
                            var szla = _context.FokonyviSzamlak.Where(x => x.Fokszam == masodik_szla).FirstOrDefault();
                            TudFokszamAzonosito = szla != null ? (int?)szla.FokonyviSzamlakId : null;
                        }
                        else
                        {
                            var szla = _context.FokonyviSzamlak.Where(x => x.Fokszam == elso_szla).FirstOrDefault();
                            TudFokszamAzonosito = szla != null ? (int?)szla.FokonyviSzamlakId : null;
                        }
                    }
                    // Spaces are removed from the culture's date text and the first ten characters
                    // are kept.
                    datum.Text = selectedRow.Datum.ToString().Replace(" ", "").Substring(0, 10);
                    Tipus.Text = selectedRow.Tipus;
                    Pszala.Text = selectedRow.PSzamla;
                    Pneve.Text = selectedRow.PNeve;
                    Kozlemeny.Text = selectedRow.Kozlemeny;
                    // Debit and credit are added, as a row holds its amount on one side; "#,0"
                    // groups thousands with no decimals.
                    Osszeg.Text = string.Format("{0:#,0}", (selectedRow.Tartozik + selectedRow.Kovetel));
                    // A zero credit makes the bank the debit side with the learned account as
                    // credit, and focus goes to the side left to fill.
                    if (selectedRow.Kovetel == 0)
                    {
                        tartozik_ComboBox.SelectedValue = alapertelmezett.FokonyviSzamlakId;
                        Tartozik_border.Stroke = new SolidColorBrush(Colors.Transparent);
                        kovetel_ComboBox.SelectedValue = TudFokszamAzonosito;
                        kovetel_ComboBox.Focus();
                    }
                    else
                    {
                        kovetel_ComboBox.SelectedValue = alapertelmezett.FokonyviSzamlakId;
                        tartozik_ComboBox.SelectedValue = TudFokszamAzonosito;
                        tartozik_ComboBox.Focus();
                    }
                }
                // With no learned pair and no label, a row with a debit amount gets the customer
                // default as credit; otherwise the supplier default becomes the debit account.
                if (String.IsNullOrEmpty(selectedRow.BTudFokszam) && String.IsNullOrEmpty(selectedRow.BankCimke))
                {
                    if (selectedRow.Tartozik != 0)
                    {
                        if (vevoalap != 0)
                        {
                            kovetel_ComboBox.SelectedValue = vevoalap;
                        }
                    }
                    else
                    {
                        if (szallitoalap != 0)
                        {
                            tartozik_ComboBox.SelectedValue = szallitoalap;
                        }
                    }
                }
                // The journal number is recomputed on every reload that has rows.
                IktatoszamBeallítas();
                buttonVissza.IsEnabled = buttonKonyveles.IsEnabled = buttonElore.IsEnabled = true;
            }
            else
            {
                // With no rows every detail field and both account boxes are cleared.
                datum.Text = Tipus.Text = Pszala.Text = Pneve.Text = Kozlemeny.Text = Osszeg.Text = "";
                tartozik_ComboBox.SelectedIndex = -1;
                kovetel_ComboBox.SelectedIndex = -1;
            }
        }
        #endregion

        #region Gridfejlécek

        /// <summary>
        /// Sorts by one column, the first and ascending by default, through the grid's item view.
        /// </summary>
        public static void SortDataGrid(DataGrid dataGrid, int columnIndex = 0, ListSortDirection sortDirection = ListSortDirection.Ascending)
        {
            var column = dataGrid.Columns[columnIndex];
            // Earlier sort descriptions are cleared, so only the chosen column sets the order.
            dataGrid.Items.SortDescriptions.Clear();
            dataGrid.Items.SortDescriptions.Add(new SortDescription(column.SortMemberPath, sortDirection));
            // Ez csak a saját header megjenenítésére való
            foreach (DataGridColumn col in dataGrid.Columns)
            {
                // Resetting every column's arrow leaves the sort mark only on the chosen column.
                col.SortDirection = null;
            }
            column.SortDirection = sortDirection;
            // Az ItemsSource-only átrendezet, az ItemsSource-hoz kötött.
            dataGrid.Items.Refresh();
        }

        #endregion
    }
}
