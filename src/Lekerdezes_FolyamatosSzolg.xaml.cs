/*
 * Shows, for the sellers linked to Adat records whose fk contains "52", a read-only grid of all
 * their invoices by month of fulfilment: one column per month, and as many rows per seller as its
 * fullest month needs. On load a BackgroundWorker fills the shared Entity Framework context off
 * the UI thread. Its completion handler then runs on the UI thread: it queries sellers and
 * invoices, places each invoice in the first free month cell of that seller's rows, binds the
 * result to the grid, and detaches and disposes the worker. The rest is custom window chrome:
 * style and colours from user preferences, caption buttons, and a Win32 message hook that keeps
 * the maximized size inside the monitor work area and the window above its minimum size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Lekerdezes_FolyamatosSzolg.xaml
    /// </summary>
    public partial class Lekerdezes_FolyamatosSzolg : Window
    {
        /// <summary>
        /// Built in the constructor with only FontSize set, taken from the static
        /// UserPreferences.BetuMeret.
        /// </summary>
        public Ixnenex.Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// Per-window preferences supply the style dictionary name and the resource keys for the
        /// frame colours.
        /// </summary>
        private UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Runs once: it is started in Window_Loaded, then detached and disposed at the end of its
        /// completion handler.
        /// </summary>
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Shared by DoWork on a worker thread and by the completion handler on the UI thread; the
        /// two never run at once, because RunWorkerCompleted is raised only after DoWork returns.
        /// Disposed in OnClosed.
        /// </summary>
        Context _context = new Context(Felvitel_Cegek.Connstring);
        public Lekerdezes_FolyamatosSzolg()
        {
            InitializeComponent();
            // SystemParameters gives device-independent units, so a 1920-wide primary screen
            // yields a width of 1824.
            Width = SystemParameters.PrimaryScreenWidth * 0.95;
            // WPF bindings format with en-US unless Language is set, so this makes bound numbers
            // and dates follow the user's culture.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            Loaded += (s, e) => { MoveFocus(new TraversalRequest(FocusNavigationDirection.First)); };
            // An HWND exists only from SourceInitialized on, so the hook for size messages is
            // attached here rather than in the constructor.
            SourceInitialized += (s, e) => { IntPtr handle = (new System.Windows.Interop.WindowInteropHelper(this)).Handle; System.Windows.Interop.HwndSource.FromHwnd(handle).AddHook(new System.Windows.Interop.HwndSourceHook(WindowProc)); };
            MinimizeButton.Click += (s, e) => { this.WindowState = WindowState.Minimized; };
            MaximizeButton.Click += (s, e) => { this.WindowState = (WindowState == WindowState.Normal) ? WindowState.Maximized : WindowState.Normal; };
            // Handlers run in subscription order, so this one sees the state already toggled by
            // the handler above and picks the matching icon.
            MaximizeButton.Click += (a, b) => {
                MaxImage.Source = (WindowState == WindowState.Maximized) ? new BitmapImage(new Uri(@"/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri(@"/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                MinimizeButton.Visibility = Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);
            };
            CloseButton.Click += (s, e) => { this.Close(); };
            // Clearing the merged dictionaries first leaves the preference-named style as the only
            // window-level dictionary.
            var uri = new Uri(@"/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            ResourceDictionary s1 = new ResourceDictionary();
            s1.Source = uri;
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(s1);
            // SetResourceReference behaves like DynamicResource: the frame brush follows later
            // changes to the resource under the key held in Alapszin.
            windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);

            // Basing the new style on the button's current one keeps its look and adds only the
            // hover background; FindResource runs after the merge, so keys from the style
            // dictionary resolve, and it throws if the key is found nowhere.
            Style buttonStyle = new Style(typeof(Button), CloseButton.Style);
            Trigger trig = new Trigger();
            trig.Property = Button.IsMouseOverProperty;
            trig.Value = true;
            var htStyle = new Setter();
            htStyle.Property = Control.BackgroundProperty;
            htStyle.Value = FindResource(userPrefs.VilagosAlaszin);
            trig.Setters.Add(htStyle);
            buttonStyle.Triggers.Add(trig);
            CloseButton.Style = buttonStyle;

            viewModel = new Ixnenex.Model.ViewModel()
            {
                FontSize = UserPreferences.BetuMeret
            };

            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            tetelekDataGrid.AutoGeneratingColumn += tetelekDataGrid_AutoGeneratingColumn;
        }
        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException while the worker is busy, so the IsBusy
        /// check keeps a repeated call from starting a second run.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            if (!backgroundWorker.IsBusy) {
                this.backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; Load pulls every row of both sets into the context, so the
        /// UI thread stays responsive during the slow part.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e) {
            _context.Adat.Load();
            _context.BeolvSzamlak.Load();
        }
        /// <summary>
        /// Builds the month grid from the loaded context and finishes the worker's lifecycle; it
        /// runs on the UI thread, so it may touch controls directly.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // The DbSet query runs through Entity Framework on ToList; Contains matches "52"
            // anywhere, so values such as "152" or "520" also qualify. GroupBy reduces the result
            // to distinct bs values.
            List<string> biz_szamok = _context.Adat.Where(x => x.fk.Contains("52")).GroupBy(bs => bs.bs).Select(grp => grp.Key).ToList();
            // A seller appears once for each matching invoice; such duplicates only repeat entries
            // in the list used by the next query's Contains.
            List<string> tetelek_alap = _context.BeolvSzamlak.Where(s => biz_szamok.Contains(s.Szlasorszam)).Select(x => x.EladoNev).ToList();
            // Takes every invoice of those sellers, not only the matched ones, so the grid also
            // shows their other invoices.
            List<Model.BeolvSzamlak> tetelek_use = _context.BeolvSzamlak.Where(s => tetelek_alap.Contains(s.EladoNev)).ToList();
            List<SegedAdatokHavonta> osszegyujt = new List<SegedAdatokHavonta>();
            // One group per seller, sorted by name; each group becomes that seller's first grid
            // row.
            var eladok = tetelek_use.GroupBy(u => u.EladoNev).OrderBy(q => q.Key).ToList();
            osszegyujt.Clear();
            foreach (var ev in eladok) {
                osszegyujt.Add(new SegedAdatokHavonta() { Partnerx = ev.Key });
            }

            // Each of the twelve projections has one item per invoice, and the month's cell is
            // filled only when Teljdatum falls in that month. Only the month is compared, so
            // invoices from different years share a column. "#,0" rounds to a whole number with
            // the current culture's grouping, e.g. invoice "A12" for 1234567.4 becomes "A12 ->
            // 1,234,567".
            List<SegedAdatokHavonta> tetelekJan = tetelek_use.Select(n => new SegedAdatokHavonta
            {
                Partnerx = n.EladoNev,
                Jan = n.Teljdatum.Value.Month == 1 ? n.Szlasorszam + " -> " + String.Format("{0:#,0}", n.Vegosszeghuf) : "",
            }).ToList();

            List<SegedAdatokHavonta> tetelekFeb = tetelek_use.Select(n => new SegedAdatokHavonta
            {
                Partnerx = n.EladoNev,
                Feb = n.Teljdatum.Value.Month == 2 ? n.Szlasorszam + " -> " + String.Format("{0:#,0}", n.Vegosszeghuf) : "",
            }).ToList();

            List<SegedAdatokHavonta> tetelekMar = tetelek_use.Select(n => new SegedAdatokHavonta
            {
                Partnerx = n.EladoNev,
                Mar = n.Teljdatum.Value.Month == 3 ? n.Szlasorszam + " -> " + String.Format("{0:#,0}", n.Vegosszeghuf) : "",
            }).ToList();

            List<SegedAdatokHavonta> tetelekApr = tetelek_use.Select(n => new SegedAdatokHavonta
            {
                Partnerx = n.EladoNev,
                Apr = n.Teljdatum.Value.Month == 4 ? n.Szlasorszam + " -> " + String.Format("{0:#,0}", n.Vegosszeghuf) : "",
            }).ToList();

            List<SegedAdatokHavonta> tetelekMaj = tetelek_use.Select(n => new SegedAdatokHavonta
            {
                Partnerx = n.EladoNev,
                Maj = n.Teljdatum.Value.Month == 5 ? n.Szlasorszam + " -> " + String.Format("{0:#,0}", n.Vegosszeghuf) : "",
            }).ToList();

            List<SegedAdatokHavonta> tetelekJun = tetelek_use.Select(n => new SegedAdatokHavonta
            {
                Partnerx = n.EladoNev,
                Jun = n.Teljdatum.Value.Month == 6 ? n.Szlasorszam + " -> " + String.Format("{0:#,0}", n.Vegosszeghuf) : "",
            }).ToList();

            List<SegedAdatokHavonta> tetelekJul = tetelek_use.Select(n => new SegedAdatokHavonta
            {
                Partnerx = n.EladoNev,
                Jul = n.Teljdatum.Value.Month == 7 ? n.Szlasorszam + " -> " + String.Format("{0:#,0}", n.Vegosszeghuf) : "",
            }).ToList();

            List<SegedAdatokHavonta> tetelekAug = tetelek_use.Select(n => new SegedAdatokHavonta
            {
                Partnerx = n.EladoNev,
                Aug = n.Teljdatum.Value.Month == 8 ? n.Szlasorszam + " -> " + String.Format("{0:#,0}", n.Vegosszeghuf) : "",
            }).ToList();

            List<SegedAdatokHavonta> tetelekSzept = tetelek_use.Select(n => new SegedAdatokHavonta
            {
                Partnerx = n.EladoNev,
                Szept = n.Teljdatum.Value.Month == 9 ? n.Szlasorszam + " -> " + String.Format("{0:#,0}", n.Vegosszeghuf) : "",
            }).ToList();

            List<SegedAdatokHavonta> tetelekOkt = tetelek_use.Select(n => new SegedAdatokHavonta
            {
                Partnerx = n.EladoNev,
                Okt = n.Teljdatum.Value.Month == 10 ? n.Szlasorszam + " -> " + String.Format("{0:#,0}", n.Vegosszeghuf) : "",
            }).ToList();

            List<SegedAdatokHavonta> tetelekNov = tetelek_use.Select(n => new SegedAdatokHavonta
            {
                Partnerx = n.EladoNev,
                Nov = n.Teljdatum.Value.Month == 11 ? n.Szlasorszam + " -> " + String.Format("{0:#,0}", n.Vegosszeghuf) : "",
            }).ToList();

            List<SegedAdatokHavonta> tetelekDec = tetelek_use.Select(n => new SegedAdatokHavonta
            {
                Partnerx = n.EladoNev,
                Dec = n.Teljdatum.Value.Month == 12 ? n.Szlasorszam + " -> " + String.Format("{0:#,0}", n.Vegosszeghuf) : "",
            }).ToList();

            // Iterating a ToList snapshot lets rows be appended inside the loop without breaking
            // the enumerator, and visits only the original one-per-seller rows.
            foreach (var item in osszegyujt.ToList()) {
                // Each month block puts every invoice of the seller into the first of that
                // seller's rows whose cell is still empty, and appends a row only when all are
                // full. Example: seller A with two January invoices and one February invoice. The
                // first January invoice fills row 1, the second creates row 2, and February fills
                // row 1, giving 2 rows.
                List<SegedAdatokHavonta> kitoltottJan = tetelekJan.Where(x => !String.IsNullOrEmpty(x.Jan) && x.Partnerx == item.Partnerx).ToList();
                if (kitoltottJan.Count != 0) {
                    foreach (var ev in kitoltottJan) {
                        // The search covers rows appended while handling earlier months too, so
                        // later months fill those rows before creating new ones.
                        SegedAdatokHavonta seged_row = osszegyujt.Where(x => String.IsNullOrEmpty(x.Jan) && x.Partnerx == item.Partnerx).FirstOrDefault();
                        if (seged_row != null) {
                            seged_row.Jan = ev.Jan;
                        }
                        else {
                            osszegyujt.Add(new SegedAdatokHavonta { Partnerx = ev.Partnerx, Jan = ev.Jan });
                        }
                    }
                }
                // The remaining eleven blocks repeat the January pattern, each working only on its
                // own month property.
                List<SegedAdatokHavonta> kitoltottFeb = tetelekFeb.Where(x => !String.IsNullOrEmpty(x.Feb) && x.Partnerx == item.Partnerx).ToList();
                if (kitoltottFeb.Count != 0) {
                    foreach (var ev in kitoltottFeb) {
                        SegedAdatokHavonta seged_row = osszegyujt.Where(x => String.IsNullOrEmpty(x.Feb) && x.Partnerx == item.Partnerx).FirstOrDefault();
                        if (seged_row != null) {
                            seged_row.Feb = ev.Feb;
                        }
                        else {
                            osszegyujt.Add(new SegedAdatokHavonta { Partnerx = ev.Partnerx, Feb = ev.Feb });
                        }
                    }
                }
                List<SegedAdatokHavonta> kitoltottMar = tetelekMar.Where(x => !String.IsNullOrEmpty(x.Mar) && x.Partnerx == item.Partnerx).ToList();
                if (kitoltottMar.Count != 0) {
                    foreach (var ev in kitoltottMar) {
                        SegedAdatokHavonta seged_row = osszegyujt.Where(x => String.IsNullOrEmpty(x.Mar) && x.Partnerx == item.Partnerx).FirstOrDefault();
                        if (seged_row != null) {
                            seged_row.Mar = ev.Mar;
                        }
                        else {
                            osszegyujt.Add(new SegedAdatokHavonta { Partnerx = ev.Partnerx, Mar = ev.Mar });
                        }
                    }
                }
                List<SegedAdatokHavonta> kitoltottApr = tetelekApr.Where(x => !String.IsNullOrEmpty(x.Apr) && x.Partnerx == item.Partnerx).ToList();
                if (kitoltottApr.Count != 0) {
                    foreach (var ev in kitoltottApr) {
                        SegedAdatokHavonta seged_row = osszegyujt.Where(x => String.IsNullOrEmpty(x.Apr) && x.Partnerx == item.Partnerx).FirstOrDefault();
                        if (seged_row != null) {
                            seged_row.Apr = ev.Apr;
                        }
                        else {
                            osszegyujt.Add(new SegedAdatokHavonta { Partnerx = ev.Partnerx, Apr = ev.Apr });
                        }
                    }
                }
                List<SegedAdatokHavonta> kitoltottMaj = tetelekMaj.Where(x => !String.IsNullOrEmpty(x.Maj) && x.Partnerx == item.Partnerx).ToList();
                if (kitoltottMaj.Count != 0) {
                    foreach (var ev in kitoltottMaj) {
                        SegedAdatokHavonta seged_row = osszegyujt.Where(x => String.IsNullOrEmpty(x.Maj) && x.Partnerx == item.Partnerx).FirstOrDefault();
                        if (seged_row != null) {
                            seged_row.Maj = ev.Maj;
                        }
                        else {
                            osszegyujt.Add(new SegedAdatokHavonta { Partnerx = ev.Partnerx, Maj = ev.Maj });
                        }
                    }
                }
                List<SegedAdatokHavonta> kitoltottJun = tetelekJun.Where(x => !String.IsNullOrEmpty(x.Jun) && x.Partnerx == item.Partnerx).ToList();
                if (kitoltottJun.Count != 0) {
                    foreach (var ev in kitoltottJun) {
                        SegedAdatokHavonta seged_row = osszegyujt.Where(x => String.IsNullOrEmpty(x.Jun) && x.Partnerx == item.Partnerx).FirstOrDefault();
                        if (seged_row != null) {
                            seged_row.Jun = ev.Jun;
                        }
                        else {
                            osszegyujt.Add(new SegedAdatokHavonta { Partnerx = ev.Partnerx, Jun = ev.Jun });
                        }
                    }
                }
                List<SegedAdatokHavonta> kitoltottJul = tetelekJul.Where(x => !String.IsNullOrEmpty(x.Jul) && x.Partnerx == item.Partnerx).ToList();
                if (kitoltottJul.Count != 0) {
                    foreach (var ev in kitoltottJul) {
                        SegedAdatokHavonta seged_row = osszegyujt.Where(x => String.IsNullOrEmpty(x.Jul) && x.Partnerx == item.Partnerx).FirstOrDefault();
                        if (seged_row != null) {
                            seged_row.Jul = ev.Jul;
                        }
                        else {
                            osszegyujt.Add(new SegedAdatokHavonta { Partnerx = ev.Partnerx, Jul = ev.Jul });
                        }
                    }
                }
                List<SegedAdatokHavonta> kitoltottAug = tetelekAug.Where(x => !String.IsNullOrEmpty(x.Aug) && x.Partnerx == item.Partnerx).ToList();
                if (kitoltottAug.Count != 0) {
                    foreach (var ev in kitoltottAug) {
                        SegedAdatokHavonta seged_row = osszegyujt.Where(x => String.IsNullOrEmpty(x.Aug) && x.Partnerx == item.Partnerx).FirstOrDefault();
                        if (seged_row != null) {
                            seged_row.Aug = ev.Aug;
                        }
                        else {
                            osszegyujt.Add(new SegedAdatokHavonta { Partnerx = ev.Partnerx, Aug = ev.Aug });
                        }
                    }
                }
                List<SegedAdatokHavonta> kitoltottSzept = tetelekSzept.Where(x => !String.IsNullOrEmpty(x.Szept) && x.Partnerx == item.Partnerx).ToList();
                if (kitoltottSzept.Count != 0) {
                    foreach (var ev in kitoltottSzept) {
                        SegedAdatokHavonta seged_row = osszegyujt.Where(x => String.IsNullOrEmpty(x.Szept) && x.Partnerx == item.Partnerx).FirstOrDefault();
                        if (seged_row != null) {
                            seged_row.Szept = ev.Szept;
                        }
                        else {
                            osszegyujt.Add(new SegedAdatokHavonta { Partnerx = ev.Partnerx, Szept = ev.Szept });
                        }
                    }
                }
                List<SegedAdatokHavonta> kitoltottOkt = tetelekOkt.Where(x => !String.IsNullOrEmpty(x.Okt) && x.Partnerx == item.Partnerx).ToList();
                if (kitoltottOkt.Count != 0) {
                    foreach (var ev in kitoltottOkt) {
                        SegedAdatokHavonta seged_row = osszegyujt.Where(x => String.IsNullOrEmpty(x.Okt) && x.Partnerx == item.Partnerx).FirstOrDefault();
                        if (seged_row != null) {
                            seged_row.Okt = ev.Okt;
                        }
                        else {
                            osszegyujt.Add(new SegedAdatokHavonta { Partnerx = ev.Partnerx, Okt = ev.Okt });
                        }
                    }
                }
                List<SegedAdatokHavonta> kitoltottNov = tetelekNov.Where(x => !String.IsNullOrEmpty(x.Nov) && x.Partnerx == item.Partnerx).ToList();
                if (kitoltottNov.Count != 0) {
                    foreach (var ev in kitoltottNov) {
                        SegedAdatokHavonta seged_row = osszegyujt.Where(x => String.IsNullOrEmpty(x.Nov) && x.Partnerx == item.Partnerx).FirstOrDefault();
                        if (seged_row != null) {
                            seged_row.Nov = ev.Nov;
                        }
                        else {
                            osszegyujt.Add(new SegedAdatokHavonta { Partnerx = ev.Partnerx, Nov = ev.Nov });
                        }
                    }
                }
                List<SegedAdatokHavonta> kitoltottDec = tetelekDec.Where(x => !String.IsNullOrEmpty(x.Dec) && x.Partnerx == item.Partnerx).ToList();
                if (kitoltottDec.Count != 0) {
                    foreach (var ev in kitoltottDec) {
                        SegedAdatokHavonta seged_row = osszegyujt.Where(x => String.IsNullOrEmpty(x.Dec) && x.Partnerx == item.Partnerx).FirstOrDefault();
                        if (seged_row != null) {
                            seged_row.Dec = ev.Dec;
                        }
                        else {
                            osszegyujt.Add(new SegedAdatokHavonta { Partnerx = ev.Partnerx, Dec = ev.Dec });
                        }
                    }
                }
            }
            // OrderBy is stable, so a seller's extra rows stay after its first row in the order
            // they were added.
            tetelekDataGrid.ItemsSource = osszegyujt.OrderBy(x => x.Partnerx);
            betoltProgres.Visibility = Visibility.Hidden;
            // The worker is not reused, so its handlers are detached and it is disposed once the
            // grid is filled.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
        }
        /// <summary>
        /// Every generated column is read-only; the known property names get a width and a
        /// Hungarian header, and any other property keeps the default header and width.
        /// </summary>
        private void tetelekDataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e) {
            e.Column.IsReadOnly = true;
            if (e.PropertyName == "Partnerx") {
                e.Column.Width = 300; e.Column.Header = "Partner";
            }
            if (e.PropertyName == "Jan") {
                e.Column.Width = 150; e.Column.Header = "Január";
            }
            if (e.PropertyName == "Feb") {
                e.Column.Width = 150; e.Column.Header = "Február";
            }
            if (e.PropertyName == "Mar") {
                e.Column.Width = 150; e.Column.Header = "Március";
            }
            if (e.PropertyName == "Apr") {
                e.Column.Width = 150; e.Column.Header = "Április";
            }
            if (e.PropertyName == "Maj") {
                e.Column.Width = 150; e.Column.Header = "Május";
            }
            if (e.PropertyName == "Jun") {
                e.Column.Width = 150; e.Column.Header = "Június";
            }
            if (e.PropertyName == "Jul") {
                e.Column.Width = 150; e.Column.Header = "Július";
            }
            if (e.PropertyName == "Aug") {
                e.Column.Width = 150; e.Column.Header = "Augusztus";
            }
            if (e.PropertyName == "Szept") {
                e.Column.Width = 150; e.Column.Header = "Szeptember";
            }
            if (e.PropertyName == "Okt") {
                e.Column.Width = 150; e.Column.Header = "Október";
            }
            if (e.PropertyName == "Nov") {
                e.Column.Width = 150; e.Column.Header = "November";
            }
            if (e.PropertyName == "Dec") {
                e.Column.Width = 150; e.Column.Header = "December";
            }
        }

        /// <summary>
        /// Win32 entry points used by the maximize handling and by ResizeWindow.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);
        [DllImport("user32", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Same layout as the Win32 POINT (two 32-bit ints), as MINMAXINFO requires.
        /// </summary>
        public struct POINT {
            public int x;
            public int y;
            public POINT(int x, int y) {
                this.x = x;
                this.y = y;
            }
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO {
            /// <summary>
            /// GetMonitorInfo reads cbSize to tell which structure it is filling; here it is 40
            /// bytes: 4 for cbSize, 16 for each RECT and 4 for dwFlags.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));

            /// <summary>
            /// rcMonitor holds the full monitor bounds, and rcWork holds those bounds less taskbars
            /// and docked bars, both in virtual-screen coordinates.
            /// </summary>
            public RECT rcMonitor = new RECT();

            public RECT rcWork = new RECT();

            public int dwFlags = 0;
        }

        // Win32 rectangle structure
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT {
            /// <summary>
            /// The all-zero rectangle, which ToString prints specially.
            /// </summary>
            public static readonly RECT Empty = new RECT();

            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// Width is the absolute difference (left 10, right 4 gives 6), while Height keeps its
            /// sign (top 10, bottom 4 gives -6).
            /// </summary>
            public int Width => Math.Abs(right - left);
            public int Height => bottom - top;
            public RECT(int left, int top, int right, int bottom) {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            /// <summary>
            /// Copy constructor
            /// </summary>
            public RECT(RECT rcSrc) {
                left = rcSrc.left;
                top = rcSrc.top;
                right = rcSrc.right;
                bottom = rcSrc.bottom;
            }
            public bool IsEmpty {
                get {
                    // A zero-sized rectangle counts as empty, e.g. left = right = 10.
                    return left >= right || top >= bottom;
                }
            }
            public override string ToString() {
                // Any all-zero rectangle prints as "RECT {Empty}".
                if (this == Empty) {
                    return "RECT {Empty}";
                }

                return "RECT { left : " + this.left + " / top : "
                        + this.top + " / right : " + this.right + " / bottom : "
                        + this.bottom + " }";
            }

            /// <summary>
            /// Determine whether two RECT are equal (deep compare)
            /// </summary>
            public override bool Equals(object obj) {
                // null or any boxed value of another type gives false; otherwise the four fields
                // are compared.
                if (!(obj is RECT))
                    return false;
                return (this == (RECT)obj);
            }

            /// <summary>
            /// Return the HashCode for this struct (not garanteed to be unique)
            /// </summary>
            public override int GetHashCode() => left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();

            /// <summary> Determine if 2 RECT are equal (deep compare)</summary>
            public static bool operator ==(RECT rect1, RECT rect2) => (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);

            /// <summary> Determine if 2 RECT are different(deep compare)</summary>
            public static bool operator !=(RECT rect1, RECT rect2) => !(rect1 == rect2);
        }

        /// <summary>
        /// The field order must match the Win32 MINMAXINFO, since the struct is read from and
        /// written back to the lParam pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO{
            public POINT ptReserved;
            /// <summary>
            /// WmGetMinMaxInfo rewrites ptMaxSize and ptMaxPosition and leaves the other fields as
            /// Windows filled them.
            /// </summary>
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };

        /// <summary>
        /// Values 1 to 8 equal the Win32 WMSZ_* edge codes; ResizeWindow adds them to SC_SIZE
        /// (61440).
        /// </summary>
        public enum ResizeDirection {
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
        /// SetWindowPos/WINDOWPOS flag bits; WindowProc tests NOMOVE.
        /// </summary>
        private enum SWP : uint {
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
        const int WM_SYSCOMMAND = 0x112;
        /// <summary>
        /// Set by InitializeWindowSource and read by ResizeWindow, so it must be set before any
        /// resize is requested.
        /// </summary>
        HwndSource hwndSource;
        /// <summary>
        /// C# structs default to sequential layout, so this matches the Win32 WINDOWPOS that
        /// WM_WINDOWPOSCHANGING points to in lParam.
        /// </summary>
        internal struct WINDOWPOS {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }
        /// <summary>
        /// Also registers WindowProc on the window's HwndSource when the template is applied.
        /// </summary>
        public override void OnApplyTemplate() {
            IntPtr handle = (new System.Windows.Interop.WindowInteropHelper(this)).Handle;
            System.Windows.Interop.HwndSource.FromHwnd(handle).AddHook(new System.Windows.Interop.HwndSourceHook(WindowProc));
        }
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            switch (msg) {
                // WM_GETMINMAXINFO: the maximize size and position come from the nearest monitor's
                // work area, and handled stops further processing of the message.
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                // WM_WINDOWPOSCHANGING: enlarges a requested size that falls below MinWidth or
                // MinHeight.
                case 0x0046:
                    WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    // Changes flagged SWP_NOMOVE pass through without the size check.
                    if ((pos.flags & (int)SWP.NOMOVE) != 0) {
                        return IntPtr.Zero;
                    };
                    var source = HwndSource.FromHwnd(hwnd);
                    // Until WPF has a root visual in the source, the message is left untouched.
                    if (source.RootVisual == null) {
                        return IntPtr.Zero;
                    };
                    bool changedPos = false;
                    // Example: with MinWidth 400 a request of cx 300 becomes 400; the cast
                    // truncates, so MinWidth 400.7 also gives 400.
                    if (pos.cx < this.MinWidth) {
                        pos.cx = (int)this.MinWidth;
                        changedPos = true;
                    };
                    if (pos.cy < this.MinHeight) {
                        pos.cy = (int)this.MinHeight;
                        changedPos = true;
                    };
                    // When nothing was clamped, nothing is written back, and Windows uses the
                    // request as sent.
                    if (!changedPos)
                        return IntPtr.Zero;

                    // Writing the struct back through lParam is what makes Windows apply the
                    // clamped size.
                    Marshal.StructureToPtr(pos, lParam, true);
                    handled = true;
                    break;
            }
            return (System.IntPtr)0;
        }

        private void WmGetMinMaxInfo(System.IntPtr hwnd, System.IntPtr lParam) {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // MONITOR_DEFAULTTONEAREST returns the monitor sharing most area with the window, or
            // the closest one, so the result is non-zero for a normal window.
            System.IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != System.IntPtr.Zero) {

                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // ptMaxPosition is relative to the monitor's origin. Example: monitor at left 1920
                // with a 48-pixel taskbar on its left: rcWork.left is 1968, so x = 48, and with
                // rcWork.right 3840 the width is 1872.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            // Written back even when no monitor is found, in which case Windows' own values stay
            // unchanged.
            Marshal.StructureToPtr(mmi, lParam, true);
        }
        /// <summary>
        /// Casts sender to Visual, so it must be raised by a visual; the result is null when that
        /// visual is not hosted in an HwndSource.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e) => hwndSource = PresentationSource.FromVisual((System.Windows.Media.Visual)sender) as HwndSource; 

        /// <summary>
        /// Starts the system sizing loop from one edge or corner, e.g. BottomRight gives wParam
        /// 61440 + 8 = 61448.
        /// </summary>
        private void ResizeWindow(ResizeDirection direction) => SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        private void Window_Closed(object sender, EventArgs e) {
        }
        /// <summary>
        /// Needs an editable ComboBox whose template has PART_EditableTextBox; it collapses the
        /// selection to the start and scrolls home, so a long text shows its beginning instead of
        /// being highlighted.
        /// </summary>
        private void Kijeloles(object sender, EventArgs e) {
            ComboBox combobox = sender as ComboBox;
            TextBox textBox = combobox.Template.FindName("PART_EditableTextBox", combobox) as TextBox;
            textBox.Select(0, 0);
            textBox.ScrollToHome();
        }
        private void PartnerTetelei_Click(object sender, RoutedEventArgs e) {
            // Every row of a seller, including the extra rows, carries Partnerx, so any of them
            // opens the same partner.
            var row = tetelekDataGrid.SelectedItem as SegedAdatokHavonta;
            if (row == null) {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }
            // Opens the invoice list for the selected partner without blocking, so this window
            // stays usable.
            Beolvasas_Szamlak_Lek ob = new Beolvasas_Szamlak_Lek(row.Partnerx) {
                ShowInTaskbar = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            MainWindow.BeolvSzamlakLekOpen = true;
            ob.Show();
        }
        /// <summary>
        /// Clears the open flag on MainWindow and disposes the context, which no code here may use
        /// after closing.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            MainWindow.LekerdezesFolyamatosSzolgOpen = false;
            _context.Dispose();
            base.OnClosed(e);
        }
    }
}
