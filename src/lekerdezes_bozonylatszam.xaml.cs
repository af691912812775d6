/*
 * Lists read-in invoices beside the booking rows whose document number matches them, and flags
 * rows where the amounts or partner names disagree. The rows can then be narrowed by date range,
 * amount threshold, unmatched-only, storno pairs or problem rows, exported to Excel, or opened in
 * partner and invoice detail windows. Control goes from the constructor, which applies styles and
 * wires the worker, to Window_Loaded and then the worker's completion handler. That handler checks
 * the MainWindow settings and calls AdatokBetoltese. Every filter handler re-queries or refilters
 * the shared Alaplekerdezes list and the kezdo_datum/zaro_datum range before rebinding
 * tetelekDataGrid. Win32 hooks keep a maximized window inside the monitor work area and enforce
 * the minimum size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Lekerdezes_Bozonylatszam.xaml
    /// </summary>
    public partial class Lekerdezes_Bozonylatszam : Window
    {
        public Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// Supplies the style dictionary name, the brush resource keys and the font size read in
        /// the constructor.
        /// </summary>
        UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Used once: started from Window_Loaded, and its completion handler does the first data
        /// load, unhooks itself and disposes the worker.
        /// </summary>
        private BackgroundWorker backgroundWorker = new BackgroundWorker();

        private const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Set by InitializeWindowSource; ResizeWindow needs it to be non-null.
        /// </summary>
        private HwndSource hwndSource;
        /// <summary>
        /// Shared result set: each query method replaces or prunes it, and every date, threshold or
        /// search filter reads from it.
        /// </summary>
        List<SegedBizEll> Alaplekerdezes = new List<SegedBizEll>();
        /// <summary>
        /// One database context for the whole window; it is also handed to Lekerdezes_Partner
        /// windows and disposed in OnClosed.
        /// </summary>
        Context _context = new Context(Felvitel_Cegek.Connstring);
        /// <summary>
        /// Inclusive date range applied to Szladatum by every in-memory filter; AdatokBetoltese
        /// sets it from the calendars or from the active year.
        /// </summary>
        private DateTime kezdo_datum, zaro_datum;
        /// <summary>
        /// The CTE keeps Adatx rows where (az is among those with an fk starting with one of the
        /// listed prefixes and a = 0), or (sz matches one of the two patterns and fk starts with
        /// '45'), because AND binds tighter than OR. Invoices are LEFT JOINed to it on Szlasorszam
        /// with all spaces removed against trimmed bs. OsszEgyezik is 'X' when | |Vegosszeghuf| -
        /// aer | &gt; 5: 1000 against 1004 gives '', 1000 against 1010 gives 'X'. The "&amp;&amp;"
        /// marker must be replaced by "" or a WHERE clause before the query runs.
        /// </summary>
        private string alaplekerdezes_text = @"WITH FilteredAdatx AS (SELECT a, az, dt, pk, bs, sz, aer FROM Adatx WHERE
(az IN(select az from adatx where fk Like '5%' or fk Like '81%'  or fk Like '82%'  or fk Like '83%'  or fk Like '861%'  or fk Like '862%' 
or fk Like '91%' or fk Like '92%' or fk Like '93%' or fk Like '961%' or fk Like '962%'  or fk Like '963%') and a = 0)
or (sz like 'T 1% K 45%' or sz like 'T 2% K 45%') and fk like '45%' 
)
SELECT a.BeolvSzamlakId,a.VevoSzallJelzes,a.Szlasorszam,a.EredetiSzlaszam,a.Szladatum,a.EladoNev,a.Vegosszeghuf,a.Penznem,b.a,b.az,b.dt,b.pk,b.bs,b.sz,b.aer AS Konyvosszeg,
CASE 
    WHEN ABS(ABS(a.Vegosszeghuf) - b.aer) > 5 THEN 'X' 
    ELSE '' 
END AS OsszEgyezik,
CASE 
    WHEN DIFFERENCE(
        LTRIM(REPLACE(REPLACE(REPLACE(a.EladoNev, '""', ''), ' & quot', ''), '''', '')),
        LTRIM(REPLACE(REPLACE(REPLACE(b.pk, '""', ''), '&quot', ''), '''', ''))
    ) < 4 THEN 'X'
    ELSE ''
END AS PartEgyezik
FROM BeolvSzamlak a LEFT JOIN
FilteredAdatx b ON RTRIM(LTRIM(Replace(a.Szlasorszam, ' ',''))) = RTRIM(LTRIM(b.bs))
&&
ORDER BY b.a DESC, a.VevoSzallJelzes,a.Szladatum,a.Szlasorszam";

        public Lekerdezes_Bozonylatszam()
        {
            InitializeComponent();

            // Sizes the window to 95% of the primary screen, e.g. a 1920-pixel-wide screen gives
            // 1824.
            this.Width = SystemParameters.PrimaryScreenWidth * 0.95;
            this.Height = SystemParameters.PrimaryScreenHeight * 0.95;

            this.Loaded += delegate
                {
                    this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                };

            // The native handle only exists once the source is initialized, so the message hook is
            // attached here rather than earlier in the constructor.
            SourceInitialized += (s, e) =>
            {
                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
            };

            MinimizeButton.Click += (s, e) => WindowState = WindowState.Minimized;

            // This handler toggles the state and the next one picks the icon from the new state.
            // Handlers run in subscription order, so this one must stay first.
            MaximizeButton.Click += (s, e) => {
                WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
            };

            MaximizeButton.Click += (s, e) => {
                MaxImage.Source = this.WindowState == WindowState.Maximized ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) :
                  new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                MinimizeButton.Visibility = Visibility.Visible; 
                this.wingombok.Margin = new Thickness(0, 0, 0, 0);
            };

            CloseButton.Click += (s, e) => Close();

            ResourceDictionary styleResources = new ResourceDictionary();
            styleResources.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml",
                System.UriKind.RelativeOrAbsolute);
            // Clearing first leaves the user's chosen style dictionary as the only merged one, so
            // its keys resolve below.
            this.Resources.MergedDictionaries.Clear();

            this.Resources.MergedDictionaries.Add(styleResources);
            // SetResourceReference keeps the brushes bound to the key, so they follow whatever the
            // merged dictionary provides.
            this.windowsborder.SetResourceReference(Border.BorderBrushProperty, userPrefs.Alapszin);
            this.windowtitle.SetResourceReference(Grid.BackgroundProperty, userPrefs.Alapszin);


            // Derives from the current close-button style and adds only a mouse-over background.
            // FindResource throws if the key is missing from the loaded dictionaries.
            var closebtn = new Style(typeof(Button), this.CloseButton.Style);
            var trigger = new Trigger()
            {
                Property = Button.IsMouseOverProperty,
                Value = true
            };

            trigger.Setters.Add(new Setter(Button.BackgroundProperty, this.FindResource(userPrefs.VilagosAlaszin)));
            closebtn.Triggers.Add(trigger);
            this.CloseButton.Style = closebtn;
           
            viewModel = new Model.ViewModel() { FontSize = Ixnenex.UserPreferences.BetuMeret };

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The wait cursor stays until BackgroundWorker_RunWorkerCompleted clears it on
                // every path it takes.
                Mouse.OverrideCursor = Cursors.Wait;
            }));

            // The grid stays hidden until the first load completes, and then fades in.
            tetelekDataGrid.Visibility = Visibility.Hidden;

            kereses_txt.Focus();
                 
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
        }
        
        /// <summary>
        /// Attaches WindowProc to the native handle again when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }

        /// <summary>
        /// Handles two messages and passes all others through by returning zero with handled left
        /// false. 0x0024 goes to WmGetMinMaxInfo. For 0x0046, the proposed WINDOWPOS is read from
        /// lParam.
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
                    WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    // Changes flagged SWP_NOMOVE (the position stays) pass through untouched; only
                    // the others are clamped.
                    if ((pos.flags & (int)SWP.NOMOVE) != 0)
                        return IntPtr.Zero;

                    Window wnd = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                    if (wnd == null)
                        return IntPtr.Zero;

                    bool changedPos = false;

                    // Clamps the proposed size to the WPF minimums, e.g. with MinWidth 800 a
                    // requested width of 600 becomes 800, then writes the struct back so Windows
                    // uses it.
                    if (pos.cx < MinWidth) { pos.cx = (int)MinWidth; changedPos = true; }
                    if (pos.cy < MinHeight) { pos.cy = (int)MinHeight; changedPos = true; }

                    if (!changedPos)
                        return IntPtr.Zero;
                    Marshal.StructureToPtr(pos, lParam, true);
                    handled = true;
                    break;
            }
            return (IntPtr)0;
        }

        /// <summary>
        /// Makes a maximized window cover the work area of the nearest monitor instead of the whole
        /// screen. ptMaxPosition is the work area's offset from the monitor origin and ptMaxSize is
        /// its size. For a 1920x1080 monitor with a 40-pixel bar on the left, the result is
        /// position (40,0) and size 1880x1080.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            // If no monitor is found, the structure is written back unchanged.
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
        /// <summary>
        /// Caches the presentation source of the sender so that ResizeWindow has a handle to send
        /// to.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }
        /// <summary>
        /// The values 1 to 8 are added to 61440 in ResizeWindow to form the system-command
        /// parameter.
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
        /// For example, BottomRight sends 61440 + 8 = 61448 as wParam.
        /// </summary>
        private void ResizeWindow(ResizeDirection direction)
        {
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(
        IntPtr hWnd,        // handle to window
        UInt32 Msg,         // message
        IntPtr wParam,      // first message parameter
        IntPtr lParam       // second message parameter
        );

        /// <summary>
        /// IsBusy guards against starting the worker twice if Loaded fires again.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!backgroundWorker.IsBusy)
            {
               backgroundWorker.RunWorkerAsync();
            }

        }

        void DoWork(object sender, DoWorkEventArgs e)
        {
          
        }

        /// <summary>
        /// Runs on the UI thread after the worker finishes. Each missing MainWindow setting stops
        /// the load with a message, and a vevo_feltetel of "1" counts as missing. Each of these
        /// early returns also clears the wait cursor.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (String.IsNullOrEmpty(MainWindow.feltetel))
            {
                Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Kérm, hogy adja meg a könyvelési tételek nézetnél (a főkönyvi kivonaton) a bankszámlaszámokat.", "", "Rendben");
                return;
            }

            if (String.IsNullOrEmpty(MainWindow.vevo_feltetel) || MainWindow.vevo_feltetel.Equals("1"))
            {

                Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Kérm, hogy adja meg a könyvelési tételek nézetnél (a főkönyvi kivonaton) a Vevők valamennyi számlaszámát.", "", "Rendben");
                return;
            }

            if (String.IsNullOrEmpty(MainWindow.szallito_feltetel))
            {
                Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Kérm, hogy adja meg a könyvelési tételek nézetnél (a főkönyvi kivonaton) a Szállítók valamennyi számlaszámát.", "", "Rendben");
                return;
            }

            if (String.IsNullOrEmpty(MainWindow.penztar_feltetel))
            {
                Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Kérm, hogy adja meg a könyvelési tételek nézetnél (a főkönyvi kivonaton) a Pénztár valamennyi számlaszámát.", "", "Rendben");
                return;
            }

            // Only after all four settings are present is the data loaded and the grid faded in
            // from opacity 0 to 1 over two seconds.
            AdatokBetoltese();

            DoubleAnimation da = new DoubleAnimation();
            da.From = 0;
            da.To = 1.0;
            da.Duration = new Duration(TimeSpan.FromSeconds(2));
            tetelekDataGrid.Visibility = Visibility.Visible;
            tetelekDataGrid.BeginAnimation(DataGrid.OpacityProperty, da);
            // Unhooking the handlers and disposing the worker makes this first load run only once;
            // later loads go through Lekerdezes_click.
            backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
            backgroundWorker.DoWork -= new DoWorkEventHandler(DoWork);
            backgroundWorker.Dispose();

            Mouse.OverrideCursor = null;
        }

        private void Lekerdezes_click(object sender, RoutedEventArgs e)
        {
            AdatokBetoltese();
        }
        /// <summary>
        /// Builds the date range, runs the base query with the marker removed, and then applies the
        /// filters the checkboxes call for.
        /// </summary>
        private void AdatokBetoltese()
        {
            string year;

            try
            {
                year = MainWindow.aktualYear;
                // A year value Y gives 1 January through 31 December of Y. If aktualYear is
                // missing or not a number, the catch falls back to the previous calendar year and
                // shows a message.
                kezdo_datum = new DateTime(int.Parse(year), 1, 1);
                zaro_datum = new DateTime(int.Parse(year), 12, 31);
            }
            catch
            {
                kezdo_datum = new DateTime(DateTime.Today.Year - 1, 1, 1);
                zaro_datum = new DateTime(DateTime.Today.Year - 1, 12, 31);
                CustomMessageBox.ShowOK("Még nincsenek könyvelési adatok importálva.", "", "Rendben");
            }

            // A non-empty calendar overrides the default bound, and an empty one is filled with
            // the default so the user sees the range in use.
            if (Calendartol.Text != string.Empty)
            {
                this.kezdo_datum = ((DateTime)this.Calendartol.SelectedDate).Date;
            }
            else
            {
                Calendartol.SelectedDate = kezdo_datum;
            }

            if (Calendarig.Text != string.Empty)
            {
                this.zaro_datum = ((DateTime)this.Calendarig.SelectedDate).Date;
            }
            else
            {
                Calendarig.SelectedDate = zaro_datum;
            }

            Alaplekerdezes = _context.Database.SqlQuery<SegedBizEll>(alaplekerdezes_text.Replace("&&","")).ToList();
           
            // If both checkboxes are checked, both methods run and the storno result, set last, is
            // what the grid shows.
            if (chkCsakaHianyzok.IsChecked == true)
            {
                A_hianyzoszlak_lek();
            }

            if (chkStornok.IsChecked == true)
            {
                Storno_nemkell();
            }

            if (chkCsakaHianyzok.IsChecked == false && chkStornok.IsChecked == false)
            {
                // A threshold that does not parse leaves the grid's current ItemsSource unchanged.
                // OperatorCmb index 0 keeps totals at or above the threshold and any other index
                // keeps those at or below it. For example, with 100000 and index 0, only rows with
                // Vegosszeghuf of 100000 or more inside the date range remain.
                if (chklenyegesseg.IsChecked == true)
                {
                    decimal i;
                    if (decimal.TryParse(LenyegessegTxt.Text, out i))
                    {
                        if (this.OperatorCmb.SelectedIndex == 0)
                        {
                            tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.Vegosszeghuf >= decimal.Parse(LenyegessegTxt.Text) 
                            && b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum).ToList();
                        }
                        else
                        {
                            tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.Vegosszeghuf <= decimal.Parse(LenyegessegTxt.Text) 
                            && b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum).ToList();
                        }
                    }
                }
                else
                {
                    tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(w => w.Szladatum >= kezdo_datum && w.Szladatum <= zaro_datum);
                }
            }
        }

        /// <summary>
        /// Unchecks the unmatched and storno filters, then runs the mismatch query every time. Its
        /// rows are shown without the date-range filter when chkProblemak is checked; otherwise the
        /// date-filtered base list is rebound.
        /// </summary>
        private void ProblemasTetelekChk(object sender, RoutedEventArgs e)
        {
            chkCsakaHianyzok.IsChecked = false;
            chkStornok.IsChecked = false;
            // This clause flags a partner name mismatch (DIFFERENCE below 4), or a case where the
            // absolute invoice total and the booked amount differ by more than 5 in either
            // direction, matching the two-sided check in OsszEgyezik.
            var hozzafuzendo_rekordlekerdezes = @" where (DIFFERENCE" +
            "(LTRIM(REPLACE(REPLACE(REPLACE(EladoNev,'\"',''),' & quot',''),'''','')),LTRIM(REPLACE" +
           "(REPLACE(REPLACE(pk,'\"',''),'&quot',''),'''',''))) < 4) or ABS(ABS(Vegosszeghuf) - " +
           " b.aer) > 5 ";

            // The WHERE clause goes in place of the marker, between the join and ORDER BY.
            var _rekordlekerdezes = alaplekerdezes_text.Replace("&&", hozzafuzendo_rekordlekerdezes);
            var _lekerdezes = _context.Database.SqlQuery<SegedBizEll>(_rekordlekerdezes).ToList();

            if (chkProblemak.IsChecked == true)
            {
                tetelekDataGrid.ItemsSource = _lekerdezes;
            }
            else
            {
                tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(w => w.Szladatum >= kezdo_datum && w.Szladatum <= zaro_datum);
            }
        }
        /// <summary>
        /// Filters the loaded rows by a case-insensitive substring on the column chosen in
        /// oszlop_cmb, within the date range. Any other column text leaves the grid unchanged.
        /// </summary>
        private void szures_txt(object sender, KeyEventArgs e)
        {
            switch (oszlop_cmb.Text)
            {
                case "Számlaszám":
                    tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.Szlasorszam.ToString().ToUpper().Contains(kereses_txt.Text.ToUpper())
                     && b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum).ToList();
                    break;
                case "Partner Neve":
                    tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.EladoNev.ToUpper().Contains(kereses_txt.Text.ToUpper()) 
                    && b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum).ToList();
                    break;
            }
        }
        /// <summary>
        /// Re-applies the threshold filter to the already loaded Alaplekerdezes without querying
        /// again; unchecking shows only the date-filtered list.
        /// </summary>
        private void LenyegesChk(object sender, RoutedEventArgs e)
        {
            if (chklenyegesseg.IsChecked == true)
            {
                decimal i;
                if (decimal.TryParse(LenyegessegTxt.Text, out i))
                {
                    if (this.OperatorCmb.SelectedIndex == 0)
                    {
                        tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.Vegosszeghuf >= decimal.Parse(LenyegessegTxt.Text) 
                        && b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum).ToList();
                    }
                    else
                    {
                        tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.Vegosszeghuf <= decimal.Parse(LenyegessegTxt.Text)
                        && b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum).ToList();
                    }
                }
            }
            else
            {
                tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(w => w.Szladatum >= kezdo_datum && w.Szladatum <= zaro_datum);
            }
        }
        /// <summary>
        /// Clears the MainWindow flag for this window, as OnClosed also does.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.LekerdezesBizonylatszam = false;
        }
        /// <summary>
        /// Unchecks the problem filter and reloads the list for the current state of the unmatched
        /// checkbox.
        /// </summary>
        private void CsakaHianyzoChk(object sender, RoutedEventArgs e)
        {
            chkProblemak.IsChecked = false;
            A_hianyzoszlak_lek();
        }
        /// <summary>
        /// Re-queries the database: with the box checked, the WHERE keeps rows where b.a is null,
        /// which includes every invoice the LEFT JOIN left without a booking row. The threshold or
        /// date filter is then applied as in AdatokBetoltese.
        /// </summary>
        private void A_hianyzoszlak_lek()
        {
            Alaplekerdezes.Clear();
            if (chkCsakaHianyzok.IsChecked == false)
            {
                var _rekordlekerdezes = alaplekerdezes_text.Replace("&&", "");
                Alaplekerdezes = _context.Database.SqlQuery<SegedBizEll>(_rekordlekerdezes).ToList();
            }
            else
            {
                var hozzafuzendo_rekordlekerdezes = @" where b.a is null ";
                var _rekordlekerdezes = alaplekerdezes_text.Replace("&&", hozzafuzendo_rekordlekerdezes);
                Alaplekerdezes = _context.Database.SqlQuery<SegedBizEll>(_rekordlekerdezes).ToList();
            }

            if (chklenyegesseg.IsChecked == true)
            {
                decimal i;
                if (decimal.TryParse(LenyegessegTxt.Text, out i))
                {
                    if (this.OperatorCmb.SelectedIndex == 0)
                    {
                        tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.Vegosszeghuf >= decimal.Parse(LenyegessegTxt.Text) 
                        && b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum).ToList();
                    }
                    else
                    {
                        tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.Vegosszeghuf <= decimal.Parse(LenyegessegTxt.Text)
                        && b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum).ToList();
                    }
                }
            }
            else
            {
                tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(w => w.Szladatum >= kezdo_datum && w.Szladatum <= zaro_datum);
            }
        }
        private void StronokChk(object sender, RoutedEventArgs e)
        {
            chkProblemak.IsChecked = false;
            Storno_nemkell();
        }
        /// <summary>
        /// Both branches load the rows where b.a is null. When the box is checked, storno pairs are
        /// then taken out of that list before the threshold or date filter is applied.
        /// </summary>
        private void Storno_nemkell()
        {
            Alaplekerdezes.Clear();
            if (chkStornok.IsChecked == false)
            {
                var _rekordlekerdezes = alaplekerdezes_text.Replace("&&", " where b.a is null ");
                Alaplekerdezes = _context.Database.SqlQuery<SegedBizEll>(_rekordlekerdezes).ToList();
            }
            else
            {
                var _rekordlekerdezes = alaplekerdezes_text.Replace("&&", " where b.a is null ");
                Alaplekerdezes = _context.Database.SqlQuery<SegedBizEll>(_rekordlekerdezes).ToList();
                // Both lists are built before any removal, so a pair is still found even after one
                // side has been removed. For example, a row S2 with EredetiSzlaszam S1 puts S2 in
                // the first list and S1 in the second, and both rows S2 and S1 are removed.
                var _storno_nemkell_lista = Alaplekerdezes.Where(x => !String.IsNullOrEmpty(x.EredetiSzlaszam)).Select(x => x.Szlasorszam).ToList();
                var _storno_nemkell_listaEmpty = Alaplekerdezes.Where(x => !String.IsNullOrEmpty(x.EredetiSzlaszam)).Select(x => x.EredetiSzlaszam).ToList();
              
                foreach (var item in _storno_nemkell_lista)
                    Alaplekerdezes.RemoveAll(x => x.Szlasorszam == item);
                foreach (var item in _storno_nemkell_listaEmpty)
                    Alaplekerdezes.RemoveAll(x => x.Szlasorszam == item);
            }

            if (chklenyegesseg.IsChecked == true)
            {
                decimal i;
                if (decimal.TryParse(LenyegessegTxt.Text, out i))
                {
                    if (this.OperatorCmb.SelectedIndex == 0)
                    {
                        tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.Vegosszeghuf >= decimal.Parse(LenyegessegTxt.Text) 
                        && b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum).ToList();
                    }
                    else
                    {
                        tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(b => b.Vegosszeghuf <= decimal.Parse(LenyegessegTxt.Text) 
                        && b.Szladatum >= kezdo_datum && b.Szladatum <= zaro_datum).ToList();
                    }
                }
            }
            else
            {
                tetelekDataGrid.ItemsSource = Alaplekerdezes.Where(w => w.Szladatum >= kezdo_datum && w.Szladatum <= zaro_datum);
            }
        }

        /// <summary>
        /// Opens a Lekerdezes_Partner window for the selected row's seller, using a LIKE pattern
        /// that is widened step by step until the adat table has matches.
        /// </summary>
        private void PartnerTetelei_Click(object sender, RoutedEventArgs e)
        {
            var kivalasztott_rekord = tetelekDataGrid.SelectedIndex >= 0 ? tetelekDataGrid.Items[tetelekDataGrid.SelectedIndex] as SegedBizEll : null;

            if (kivalasztott_rekord == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }

            // Takes at most 19 characters of the trimmed, uppercased name and turns Ű and Ő into %
            // wildcards. In the parameter, ' becomes the single-character wildcard _ and " becomes
            // %.
            string _nev_kivalasztott = kivalasztott_rekord.EladoNev.Trim().Length > 19 ?
                     kivalasztott_rekord.EladoNev.Trim().Substring(0, 19).ToUpper().Replace("Ű", "%").Replace("Ő", "%")
                     : kivalasztott_rekord.EladoNev.Trim().ToUpper().Replace("Ű", "%").Replace("Ő", "%");
            //bocsánat speciális SQL ESCAPE length

            if (_context.Database.SqlQuery<int>("SELECT Count(pk) FROM [dbo].[adat] where UPPER(pk) like @p0", "%" + _nev_kivalasztott.Replace("'", @"_").Replace("\"", "%") + "%").FirstOrDefault() == 0)
            {
                // If the name pattern matches nothing, the first two words are tried as
                // first%second%, and otherwise the first word alone is used. For example, "ALFA
                // BÉTA KFT" becomes "ALFA%BÉTA" if that pattern finds rows, else "ALFA". These
                // fallback values are passed on without the character replacements.
                string[] _nev_split = kivalasztott_rekord.EladoNev.Split(' ');
                if (_nev_split.Count() > 1)
                {
                    if (_context.Database.SqlQuery<int>("SELECT Count(pk) FROM [dbo].[adat] where pk like @p0", _nev_split[0].Replace("'", @"_").Replace("\"", "%") +
                   "%" + _nev_split[1].Replace("'", @"_").Replace("\"", "%") + "%").FirstOrDefault() > 0)
                    {
                        _nev_kivalasztott = _nev_split[0] + "%" + _nev_split[1];
                    }
                    else
                    {
                        _nev_kivalasztott = _nev_split[0];
                    }
                }
                else
                {
                    _nev_kivalasztott = _nev_split[0];
                }
            }

            Lekerdezes_Partner lk_partner = new Lekerdezes_Partner(
                _context,
                _nev_kivalasztott,
                kivalasztott_rekord.BeolvSzamlakId,
                "Szlasz");
            lk_partner.ShowInTaskbar = true;
            lk_partner.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            lk_partner.Show();
        }

        /// <summary>
        /// Keeps only the cell in the current cell's display column, so copying a row puts just
        /// that one value on the clipboard.
        /// </summary>
        private void DataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            var cell = e.ClipboardRowContent[tetelekDataGrid.CurrentCell.Column.DisplayIndex];
            e.ClipboardRowContent.Clear();
            e.ClipboardRowContent.Add(cell);
        }

        /// <summary>
        /// Opens the invoice view for the selected row's BeolvSzamlakId; it stops with a message
        /// when no row is selected.
        /// </summary>
        private void Szamlakep_Click(object sender, RoutedEventArgs e)
        {
            var kivalasztott_rekord = tetelekDataGrid.SelectedIndex >= 0 ? tetelekDataGrid.Items[tetelekDataGrid.SelectedIndex] as SegedBizEll : null;

            if (kivalasztott_rekord == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }

            Beolvasas_Szamlak beolvassza_szlakep = new Beolvasas_Szamlak(kivalasztott_rekord.BeolvSzamlakId,false);
            beolvassza_szlakep.ShowInTaskbar = true;
            beolvassza_szlakep.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            beolvassza_szlakep.Show();
        }

        /// <summary>
        /// Inserts thousand separators as the user types. Each case strips spaces and regroups the
        /// digits, then puts the caret at the end. Setting Text raises this handler again, and the
        /// regrouped text matches none of the patterns. For example, "1234" becomes "1 234", and
        /// typing 5 gives "1 2345", which becomes "12 345". Later, "123 4567" becomes "1 234 567"
        /// and "1 234 5678" becomes "12 345 678". The checks run in order and the first match
        /// returns, so the shorter patterns are tested before the longer ones.
        /// </summary>
        private void Separator_x(object sender, TextChangedEventArgs e)
        {
            var text = LenyegessegTxt.Text;
            string original_text = text;

            if (new Regex(@"^\d\d\d\d").IsMatch(text))
            {
                text = Regex.Replace(text, "^.", text[0].ToString() + " ");
                LenyegessegTxt.Text = text;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                return;
            }

            if (new Regex(@"^\d\s\d\d\d\d").IsMatch(text))
            {
                text = text.Replace(" ", "");
                text = Regex.Replace(text, "^..", text[0].ToString() + text[1].ToString() + " ");
                LenyegessegTxt.Text = text;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                return;
            }

            if (new Regex(@"^\d\d\s\d\d\d\d").IsMatch(text))
            {
                text = text.Replace(" ", "");
                text = Regex.Replace(text, "^...", text[0].ToString() + text[1].ToString() + text[2].ToString() + " ");
                LenyegessegTxt.Text = text;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                return;
            }

            if (new Regex(@"^\d\d\d\s\d\d\d\d").IsMatch(text))
            {
                text = text.Replace(" ", "");
                text = Regex.Replace(text, @"^.\d\d\d", text[0].ToString() + " " + text[1].ToString() + text[2].ToString() + text[3].ToString() + " ");
                LenyegessegTxt.Text = text;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                return;
            }

            if (new Regex(@"^\d\s\d\d\d\s\d\d\d\d").IsMatch(text))
            {
                text = text.Replace(" ", "");
                text = Regex.Replace(text, @"^\d\d\d\d\d", text[0].ToString() + text[1].ToString() + " " + text[2].ToString() + text[3].ToString() + text[4].ToString() + " ");
                LenyegessegTxt.Text = text;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                return;
            }

            if (new Regex(@"^\d\d\s\d\d\d\s\d\d\d\d").IsMatch(text))
            {
                text = text.Replace(" ", "");
                text = Regex.Replace(text, @"^\d\d\d\d\d\d", text[0].ToString() + text[1].ToString() + text[2].ToString() + " " + text[3].ToString() + text[4].ToString() + text[5].ToString() + " ");
                LenyegessegTxt.Text = text;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
                return;
            }

            if (new Regex(@"^\d\d\d\s\d\d\d\s\d\d\d\d").IsMatch(text))
            {
                text = text.Replace(" ", "");
                text = Regex.Replace(text, @"^\d\d\d\d\d\d\d", text[0].ToString() + " " + text[1].ToString() + text[2].ToString() + text[3].ToString() + " " + text[4].ToString() + text[5].ToString() + text[6].ToString() + " ");
                LenyegessegTxt.Text = text;
                LenyegessegTxt.Select(LenyegessegTxt.Text.Length, 0);
            }
        }

        /// <summary>
        /// Writes the grid as shown, with its current filters, to an xlsx file. Rows 1 to 5 hold
        /// the header and notes, rows 7 and 8 the group and column titles, and the data starts at
        /// row 9.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {
            // configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*"; // Filter files by extension
            dlg.Title = "Excel File mentése";
            dlg.FileName = "A teljesség tesztelése";

            // Show save file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            if (result == true)
            {
                Mouse.OverrideCursor = Cursors.Wait;

                OfficeOpenXml.ExcelPackage Ep = new OfficeOpenXml.ExcelPackage();
                OfficeOpenXml.ExcelWorksheet Sheet = Ep.Workbook.Worksheets.Add("TeljességTeszt");

                Sheet.DefaultRowHeight = 12.75;
                Sheet.Row(1).Height = 20;
                Sheet.Row(2).Height = 20;
                Sheet.Row(7).Style.Font.Bold = true;
                Sheet.Row(8).Style.Font.Bold = true;

                // Looks up the client and preparer names by their DataQuestion keys in
                // File_mentes, and uses an empty string when no row exists.
                Sheet.Cells[1, 3].Value = "Ügyfél neve: " + (_context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault() != null ?
                    _context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault().DataResponse : "");
                Sheet.Cells[2, 3].Value = "Készítette: " + (_context.File_mentes.Where(x => x.DataQuestion == "Könyvvizsgáló neve").FirstOrDefault() != null ?
                    _context.File_mentes.Where(x => x.DataQuestion == "Könyvvizsgáló neve").FirstOrDefault().DataResponse : "");
                Sheet.Cells[1, 1].Value = "Dátum: " + DateTime.Now.ToString();
                // The reporting date is 31 December of the year before the current clock year, not
                // the year of the loaded data.
                Sheet.Cells[2, 1].Value = "Fordulónap: " + (DateTime.Now.Year - 1).ToString() + ".12.31";
                Sheet.Cells[3, 1].Value = "Cél:";
                Sheet.Cells[4, 1].Value = "Megállapítás:";
                Sheet.Cells[5, 1].Value = "Következtetés:";

                Sheet.Cells["A7:E7"].Merge = true;
                Sheet.Cells["A7:E7"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                Sheet.Cells[7, 1].Value = "NAV Online számla";
                Sheet.Cells["F7:H7"].Merge = true;
                Sheet.Cells["F7:H7"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                Sheet.Cells[7, 6].Value = "A könyvelés adatai";

                Sheet.Cells[8, 1].Value = "Napló";
                Sheet.Cells[8, 2].Value = "BizonylatSzám";
                Sheet.Cells[8, 3].Value = "Dátum";
                Sheet.Cells[8, 4].Value = "Partner";
                Sheet.Cells[8, 5].Value = "Végösszeg";
                Sheet.Cells[8, 6].Value = "DNem";
                Sheet.Cells[8, 7].Value = "BizonylatSzám";
                Sheet.Cells[8, 8].Value = "Partner";
                Sheet.Cells[8, 9].Value = "Számlavázlat";

                int rs = 9;

                // Grid column j goes to Excel column j + 1. Column index 4, Excel column E, is
                // stored as a number after every character with code 160 is removed from the
                // displayed text; all other cells are stored as text.
                for (int i = 0; i < tetelekDataGrid.Items.Count; i++)
                {
                    for (int j = 0; j < tetelekDataGrid.Columns.Count; j++)
                    {
                        var temp = dgrid.GetCell(tetelekDataGrid, i, j).Content as TextBlock;

                        if (j == 4)
                        {
                            Sheet.Cells[rs, j + 1].Value = double.Parse(temp.Text.Replace(System.Convert.ToChar(160).ToString(), ""));
                        }
                        else
                        {
                            Sheet.Cells[rs, j + 1].Value = temp.Text;
                        }
                    }

                    rs++;
                }

                // rs ends one past the last data row, so with three rows (9 to 11) rs is 12 and
                // these ranges reach row 12.
                Sheet.Cells["E9:E" + rs.ToString()].Style.Numberformat.Format = "#,##0";
                Sheet.Cells["A8:I" + rs.ToString()].AutoFilter = true;

                Sheet.Column(1).Width = 3;
                Sheet.Column(2).Width = 25;
                Sheet.Column(3).Width = 11;
                Sheet.Column(4).Width = 60;
                Sheet.Column(5).Width = 14;
                Sheet.Column(6).Width = 8;
                Sheet.Column(7).Width = 25;
                Sheet.Column(8).Width = 25;
                Sheet.Column(9).Width = 45;

                string filenev = dlg.FileName;
                Mouse.OverrideCursor = null;
                try
                {
                    // Any existing file is deleted and an empty one created before the package
                    // bytes are written; any failure is shown in a message box.
                    if (System.IO.File.Exists(filenev))
                    {
                        System.IO.File.Delete(filenev);
                    }

                    System.IO.File.Create(filenev).Close();
                    System.IO.File.WriteAllBytes(filenev, Ep.GetAsByteArray());
                    CustomMessageBox.ShowOK("Kész!", "", "Értem");
                }
                catch (Exception kivet)
                {
                    CustomMessageBox.ShowOK(kivet.Message, "", "Rendben");
                }

                Ep.Dispose();
            }
        }

        private void Segitseg_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://videos.example/segitseg");
        }

        /// <summary>
        /// Disposes the shared context after clearing the MainWindow flag, so no query may run on
        /// it afterwards.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            MainWindow.LekerdezesBizonylatszam = false;
            _context.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Integer x/y pair laid out as in the native MINMAXINFO points.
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
        /// Declared as a class so that GetMonitorInfo receives a reference it can fill in. cbSize
        /// is set to the marshalled size, which the native call reads first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        /// <summary>
        /// Native rectangle with inclusive-left/top and right/bottom edges in pixels, laid out in
        /// declaration order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 0)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public static readonly RECT Empty = new RECT();

            /// <summary>
            /// Width is the absolute difference of the edges; Height is bottom minus top without
            /// Abs.
            /// </summary>
            public int Width
            {
                get { return Math.Abs(right - left); }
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
                left = rcSrc.left;
                top = rcSrc.top;
                right = rcSrc.right;
                bottom = rcSrc.bottom;
            }

            /// <summary>
            /// True when the rectangle has no area, e.g. left 10 and right 10.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return left >= right || top >= bottom;
                }
            }
            // Return a user friendly representation of this struct
            public override string ToString()
            {
                if (this == Empty) { return "RECT {Empty}"; }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            public override bool Equals(object obj)
            {
                if (!(obj is RECT)) { return false; }
                return (this == (RECT)obj);
            }
            //    Return the HashCode for this struct (not garanteed to be unique)
            public override int GetHashCode()
            {
                // Sums the four field hashes, so different rectangles such as (0,0,1,2) and
                // (0,0,2,1) share a hash code.
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }

            // Determine if 2 RECT are equal (deep compare)
            public static bool operator ==(RECT rect1, RECT rect2)
            {
                return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            }
            //    Determine if 2 RECT are different(deep compare)
            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        /// <summary>
        /// Sequential layout matching the position data that WindowProc reads from and writes back
        /// to lParam.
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
        /// Flag bits tested against WINDOWPOS.flags; WindowProc uses only NOMOVE.
        /// </summary>
        private enum SWP : uint
        {
            NOSIZE = 0x0001, NOMOVE = 0x0002, NOZORDER = 0x0004,
            NOREDRAW = 0x0008, NOACTIVATE = 0x0010, FRAMECHANGED = 0x0020,
            SHOWWINDOW = 0x0040, HIDEWINDOW = 0x0080, NOCOPYBITS = 0x0100,
            NOOWNERZORDER = 0x0200, NOSENDCHANGING = 0x0400
        }
        /// <summary>
        /// Five points in the native order; WmGetMinMaxInfo changes only ptMaxSize and
        /// ptMaxPosition.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        /// <summary>
        /// Returns the monitor for the window; the flag passed by WmGetMinMaxInfo picks the nearest
        /// one, and a zero result skips the adjustment.
        /// </summary>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);
    }
}
