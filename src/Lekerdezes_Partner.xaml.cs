/*
 * Shows, for one partner name, invoice rows from BeolvSzamlak in SzamlakDG beside matching ledger
 * rows from Adatx in tetelekDataGrid, using one of two modes picked by the caller string, "Szlasz"
 * or "MI". The constructor stores the partner text, invoice id and mode, styles the borderless
 * window and wires a BackgroundWorker. When the window loads, that worker's completion runs
 * AdatokBetoltese, which fills both grids and the ExcelAdat and PartnerAlaplekerdezes lists. Those
 * lists later drive the Excel export, and the Enter-key search and the date checkbox refill them.
 * Menu handlers insert and delete KapcsPartner pairings that the "MI" queries join against, and a
 * window-procedure hook fits the maximised size to the monitor work area and keeps
 * MinWidth/MinHeight.
 */
using ExcelDataReader;
using Microsoft.Win32;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Lekerdezes_Partner.xaml
    /// </summary>
    public partial class Lekerdezes_Partner : Window
    {
        #region Szükséges dolgok a menü alatti részhez (max, min, close)
        /// <summary>
        /// Database context passed in by the caller; every raw SQL query and command in this window
        /// goes through it.
        /// </summary>
        private Context _context;
        /// <summary>
        /// Invoice id passed in by the caller; after loading, the SzamlakDG row with this
        /// BeolvSzamlakId is scrolled to and selected.
        /// </summary>
        private int kapott_BeolvSzamlakId;

        /// <summary>
        /// Built in the constructor with only FontSize set, taken from UserPreferences.BetuMeret.
        /// </summary>
        public Ixnenex.Model.ViewModel viewModel { get; set; }

        /// <summary>
        /// The parameter is a class, so the native call gets a pointer to the instance whose cbSize
        /// is already preset; WmGetMinMaxInfo reads rcWork and rcMonitor from it afterwards.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// Returns a monitor handle for the window; WmGetMinMaxInfo treats a zero handle as "no
        /// monitor" and then leaves the size data unchanged.
        /// </summary>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// Supplies the style dictionary name and the resource keys for the border, title bar and
        /// close-button hover colours used in the constructor.
        /// </summary>
        private UserPreferences userPrefs = new UserPreferences();

        /// <summary>
        /// Stores the HwndSource of the sending visual; ResizeWindow uses hwndSource.Handle, so
        /// this must have run before any resize call.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        /// <summary>
        /// Sends WM_SYSCOMMAND with 61440 plus the enum value as wParam, e.g. BottomRight (8) gives
        /// 61448.
        /// </summary>
        private void ResizeWindow(ResizeDirection direction)
        {
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + direction), IntPtr.Zero);
        }

        private const int WM_SYSCOMMAND = 0x112;
        /// <summary>
        /// Stores the arguments before InitializeComponent; the controls are used only after it,
        /// because they do not exist before that call.
        /// </summary>
        public Lekerdezes_Partner(Context _context, string partner_ker, int id_ker, string ki_hivott)
        {
            this._context = _context;

            if (!string.IsNullOrEmpty(partner_ker))
            {
                // Lowercases and turns ő, õ and ű into '_', the single-character LIKE wildcard, so
                // the SQL patterns match any letter in those places; e.g. "Kőműves" becomes
                // "k_műves". With a null or empty argument kapott_partner stays "", and
                // AdatokBetoltese then loads nothing.
                kapott_partner = partner_ker.ToLower().Replace("ő", "_").Replace("õ", "_").Replace("ű", "_");
                               
            }
            kapott_BeolvSzamlakId = id_ker;
            kapott_hivasi_szempont = ki_hivott;

            // Creates the XAML controls; every control reference below (ListaGrid, the buttons,
            // Kijelzo) needs it first.
            InitializeComponent();

            // Sizes the window to 95% of the primary screen in each direction.
            this.Width = SystemParameters.PrimaryScreenWidth * 0.95;
            this.Height = SystemParameters.PrimaryScreenHeight * 0.95;
            ListaGrid.Visibility = Visibility.Collapsed;

            // Sets the window language from the current culture so bound dates and numbers format
            // the same way as elsewhere in the culture.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            this.Loaded += delegate { MoveFocus(new TraversalRequest(FocusNavigationDirection.First)); };

            // Installs WindowProc once the native handle exists; OnApplyTemplate adds the same
            // hook as well.
            this.SourceInitialized += (s, e) =>
            {
                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
            };

            MinimizeButton.Click += (s, e) => { WindowState = WindowState.Minimized; };
            MaximizeButton.Click += (s, e) => { WindowState = (WindowState == WindowState.Normal) ? WindowState.Maximized : WindowState.Normal; };

            // This second Click handler runs after the toggle above, because handlers run in
            // subscription order, so the icon is chosen from the new WindowState.
            MaximizeButton.Click += delegate (object a, RoutedEventArgs b) { MaxImage.Source = (this.WindowState == WindowState.Maximized) ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute)); MinimizeButton.Visibility = Visibility.Visible; wingombok.Margin = new Thickness(0, 0, 0, 0); };
            CloseButton.Click += (s, e) => { Close(); };

            // The merged dictionaries are cleared first, so only the style file named by
            // WindowStilus plus ".xaml" stays merged into the window resources.
            ResourceDictionary rd = new ResourceDictionary();
            rd.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(rd);

            // SetResourceReference keeps these brushes linked to the dictionary key, so they
            // follow the merged style rather than a copied value.
            this.windowsborder.SetResourceReference(System.Windows.Controls.Border.BorderBrushProperty, userPrefs.Alapszin);
            this.windowtitle.SetResourceReference(Grid.BackgroundProperty, userPrefs.Alapszin);

            // Derives a style from the close button's current style and adds a mouse-over
            // background from the VilagosAlaszin resource key; FindResource throws if that key is
            // absent from the resources.
            var btn_style = new Style(typeof(Button), CloseButton.Style);

            var btn_trigger = new Trigger { Property = Button.IsMouseOverProperty, Value = true };
            btn_trigger.Setters.Add(new Setter { Property = Button.BackgroundProperty, Value = FindResource(userPrefs.VilagosAlaszin) });
            btn_style.Triggers.Add(btn_trigger);
            CloseButton.Style = btn_style;

            this.viewModel = new Ixnenex.Model.ViewModel { FontSize = UserPreferences.BetuMeret };
            // Any mode other than "Szlasz" shows the second text, and only "Szlasz" hides the two
            // Megf_menu entries.
            Kijelzo.Text = kapott_hivasi_szempont == "Szlasz" ? "Számlaszám: Csak a számlaszámok egyezőségét figyelem" : "Mesterséges Intelligencia: A partner neveket és az összeget figyelem";
            if (kapott_hivasi_szempont == "Szlasz")
            {
                Megf_menu.Visibility = Visibility.Collapsed;
                Megf_menu_konyveles.Visibility = Visibility.Collapsed;
            }
            // DoWork is empty, so the worker finishes at once; its only effect is that
            // RunWorkerCompleted runs AdatokBetoltese later on the UI thread, after Window_Loaded
            // has returned.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        #endregion
        BackgroundWorker backgroundWorker = new BackgroundWorker();
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // RunWorkerAsync throws on a busy worker, so the IsBusy check keeps a repeated Loaded
            // event from starting it twice.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }

        void DoWork(object sender, DoWorkEventArgs e)
        {
        }

        /// <summary>
        /// Runs the load once, hides the progress indicator, then detaches both handlers and
        /// disposes the worker, so the worker serves a single load per window.
        /// </summary>
        void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            AdatokBetoltese();
            betoltProgres.Visibility = Visibility.Hidden;
            
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
        }
        /// <summary>
        /// Fills both grids for kapott_partner according to kapott_hivasi_szempont, stores the
        /// results in PartnerAlaplekerdezes and ExcelAdat, then preselects the invoice given by
        /// kapott_BeolvSzamlakId and a ledger row with a matching amount.
        /// </summary>
        private void AdatokBetoltese()
        {

            // Only the ledger grid is cleared here; ExcelAdat and PartnerAlaplekerdezes keep their
            // previous lists unless a branch below replaces them.
            tetelekDataGrid.ItemsSource = null;

            if (!string.IsNullOrEmpty(kapott_partner))
            {
                if (kapott_hivasi_szempont == "Szlasz")
                {
                    // The CTE keeps Adatx rows whose az also appears on a row with fk starting
                    // with one of the listed prefixes and a = 0, or rows whose sz matches the 'T
                    // 1% K 45%' or 'T 2% K 45%' pattern with fk starting '45' (AND binds tighter
                    // than OR here). Invoices whose EladoNev starts with the partner text are
                    // left-joined on Szlasorszam with spaces removed, so "AB 123" matches bs
                    // "AB123"; unmatched invoices keep null Adatx columns and sort after matched
                    // ones by b.a descending.
                    SzamlakDG.ItemsSource = PartnerAlaplekerdezes = _context.Database.SqlQuery<SegedBizEll>(@"WITH FilteredAdatx AS(SELECT a, dt, pk, bs, sz FROM Adatx WHERE 
                        (az IN(select az from adatx where fk Like '5%' or fk Like '81%'  or fk Like '82%'  or fk Like '83%'  or fk Like '861%'  or fk Like '862%' 
                        or fk Like '91%' or fk Like '92%' or fk Like '93%' or fk Like '961%' or fk Like '962%'  or fk Like '963%') and a = 0)
                        or (sz like 'T 1% K 45%' or sz like 'T 2% K 45%') and fk like '45%' )
                        SELECT a.BeolvSzamlakId, a.VevoSzallJelzes, a.Szlasorszam, a.EredetiSzlaszam, a.Szladatum, a.EladoNev, a.Penznem, a.Vegosszeghuf, b.a, b.dt, b.pk, b.bs, b.sz
                        FROM BeolvSzamlak a LEFT JOIN FilteredAdatx b ON Replace(a.Szlasorszam, ' ','') = b.bs
                        WHERE a.EladoNev LIKE {0} + '%' 
                        ORDER BY b.a DESC, a.VevoSzallJelzes, a.Szladatum, a.Szlasorszam", kapott_partner).ToList();

                    // Ledger rows use the same filter but are limited to pk starting with the
                    // partner text; onl_szla carries the invoice number when trimmed bs equals the
                    // trimmed, space-free Szlasorszam, and stays null otherwise.
                    tetelekDataGrid.ItemsSource = ExcelAdat = _context.Database.SqlQuery<AdatxSeged>(@"
                    SELECT az,pd,dt,pk,bs,ikt,dn,aer,sz,onl_szla=b.Szlasorszam FROM Adatx a 
                    left join BeolvSzamlak b on RTRIM(LTRIM(a.bs)) = RTRIM(LTRIM(Replace(b.Szlasorszam, ' ','')))
                    where ((az in(
                    select az from adatx where fk Like '5%' or fk Like '81%'  or fk Like '82%'  or fk Like '83%'  or fk Like '861%'  or fk Like '862%' 
                    or fk Like '91%' or fk Like '92%' or fk Like '93%' or fk Like '961%' or fk Like '962%'  or fk Like '963%')
                    and a = 0) or ((sz like 'T 1% K 45%' or sz like 'T 2% K 45%') and fk like '45%')) 
                    and pk like {0} + '%' order by dt,bs", kapott_partner).ToList();


                    // Fallback when no ledger row matched by name: the pk is taken from TOP(1) of
                    // the invoices for this partner joined to Adatx through MainWindow.feltetel
                    // (first four characters dropped) and the three account conditions. If that
                    // subquery yields NULL, pk LIKE NULL matches no row and the grid stays empty.
                    // This query drops the 'T … K 45%' alternative and joins without removing
                    // inner spaces.
                    if (tetelekDataGrid.Items.Count == 0)
                    {
                        tetelekDataGrid.ItemsSource = ExcelAdat = _context.Database.SqlQuery<AdatxSeged>(@"
                        SELECT az,pd,dt,pk,bs,ikt,dn,aer,sz,onl_szla=b.Szlasorszam FROM Adatx a 
                        left join BeolvSzamlak b on RTRIM(LTRIM(a.bs)) = RTRIM(LTRIM(b.Szlasorszam))
                        where az in(
                        select az from adatx where fk Like '5%' or fk Like '81%'  or fk Like '82%'  or fk Like '83%'  or fk Like '861%'  or fk Like '862%' 
                        or fk Like '91%' or fk Like '92%' or fk Like '93%' or fk Like '961%' or fk Like '962%'  or fk Like '963%')
                        and a = 0 and pk like (SELECT TOP(1) b.pk FROM BeolvSzamlak a 
                        left join (SELECT a,dt,pk,bs,sz FROM Adatx where " + MainWindow.feltetel.Substring(4, MainWindow.feltetel.Length - 4) + @" and(" + MainWindow.vevo_feltetel + MainWindow.szallito_feltetel + MainWindow.penztar_feltetel + @")
                        ) b on RTRIM(LTRIM(a.Szlasorszam)) = RTRIM(LTRIM(b.bs)) 
                        where a.EladoNev like {0} + '%' )", kapott_partner).ToList();

                    }
                }
                if (kapott_hivasi_szempont == "MI")
                {
                    try
                    {
                        // When the checkbox is ticked, both date limits come from zaro_datum; e.g.
                        // a short date shaped "yyyy. MM. dd." loses its spaces to "yyyy.MM.dd."
                        // and is cut to the first 10 characters. If Substring throws, the empty
                        // catch leaves feltétel and feltétel1 at their previous values.
                        if (chkdt.IsChecked == true)
                        {
                            kapott_dt = Lekerdezes_BozonylatszamAlter.zaro_datum.ToShortDateString().Replace(" ", "").Substring(0, 10);
                            feltétel = " and a.Szladatum < '" + kapott_dt + "'";
                            feltétel1 = " and dt < '" + kapott_dt + "'";
                        }
                        else
                        {
                            feltétel = "";
                            feltétel1 = "";
                        }
                    }
                    catch
                    {
                    }

                    ///Mivel ha a mezők Varchar-ban vannak akkor muszáj ezt a sotort SQL-ben csinálni mert a C#-os Where nem működött
                    string[] dup = (MainWindow.vevo_feltetel).Split(new string[] { "fk =" }, StringSplitOptions.None);
                    // Turns vevo_feltetel into bare values: split on "fk =", strip "or" and
                    // quotes, trim, drop blanks; e.g. "fk = '311' or fk = '312'" yields 311 and
                    // 312. The first Where differs across the three arrays, but the final blank
                    // filter discards " " and " or " pieces in all of them alike.
                    dup = dup.Where(val => val != " ").ToArray();
                    dup = dup.Select(t => t.Replace("or", "").Replace("'", "").Trim()).Where(t => t != "").ToArray();

                    string[] dup2 = (MainWindow.szallito_feltetel).Split(new string[] { "fk =" }, StringSplitOptions.None);
                    dup2 = dup2.Where(val => val != " or ").ToArray();
                    dup2 = dup2.Select(t => t.Replace("or", "").Replace("'", "").Trim()).Where(t => t != "").ToArray();

                    string[] dup3 = (MainWindow.penztar_feltetel).Split(new string[] { "fk =" }, StringSplitOptions.None);
                    dup3 = dup3.Where(val => val != " or ").ToArray();
                    dup3 = dup3.Select(t => t.Replace("or", "").Replace("'", "").Trim()).Where(t => t != "").ToArray();

                    // Collects one "and sz not like" clause per pair of values, so with 2 vevo, 3
                    // szallito and 1 penztar values it holds 5 clauses; with no penztar values it
                    // stays empty.
                    string mi_filter = "";

                    foreach (string item in dup)
                    {
                        foreach (string item2 in dup3)
                        {
                            // For vevo values the vevo value comes first in the pattern, e.g. 311
                            // and 381 give "and sz not like '%311%381%' ".
                            mi_filter = mi_filter + "and sz not like '%" + item + "%" + item2 + "%' ";
                        }

                    }
                    foreach (string item in dup2)
                    {
                        foreach (string item2 in dup3)
                        {
                            // For szallito values the order is reversed, with the penztar value
                            // first: '%381%454%' for 454 and 381.
                            mi_filter = mi_filter + "and sz not like '%" + item2 + "%" + item + "%' ";
                        }

                    }

                    // Invoices whose left-trimmed EladoNev starts with the partner text (quotes
                    // turned into '_' wildcards), optionally before the closing date, joined to
                    // KapcsTablaMi by id and to KapcsPartner by name, which supplies Jel.
                    // Vegosszegdev divides Vegosszeghuf by Arfolyam read with a decimal point and
                    // rounds to whole units, e.g. 400000 / "400,00" gives 1000.00; a non-numeric
                    // Arfolyam gives 0. The GROUP BY over every column collapses duplicate joined
                    // rows.
                    SzamlakDG.ItemsSource = PartnerAlaplekerdezes = _context.Database.SqlQuery<SegedBizEll>(@"
                    Select Jel,a.BeolvSzamlakId,a.VevoSzallJelzes,a.Szlasorszam,a.EredetiSzlaszam,a.Szladatum,a.EladoNev,a.Penznem,a.Vegosszeghuf, 
                    Case When TRY_CONVERT(decimal(18,2), Replace(Arfolyam, ',','.')) is not Null Then CAST(ROUND (Vegosszeghuf /  CONVERT(DECIMAL(18,2),Replace(Arfolyam, ',','.')),0) AS DECIMAL(18, 2)) Else CAST(0 AS DECIMAL(18, 2)) End Vegosszegdev,
                    bs, a, pk, sz From(
                    SELECT c.nev2 Jel, a.BeolvSzamlakId,a.VevoSzallJelzes,a.Szlasorszam,a.EredetiSzlaszam,a.Szladatum,a.EladoNev,a.Penznem,a.Vegosszeghuf,Arfolyam, bs=b.az, b.a, b.pk, b.sz 
                    FROM BeolvSzamlak a left join KapcsTablaMi b on a.BeolvSzamlakId = b.BeolvSzamlakId
                    left join KapcsPartner c on a.EladoNev = c.nev1
                    where LTRIM(a.EladoNev) like '" + kapott_partner.Replace("'", "_") + @"%'" + feltétel + @") a
                    Group by  Jel,a.BeolvSzamlakId,a.VevoSzallJelzes,a.Szlasorszam,a.EredetiSzlaszam,a.Szladatum,a.EladoNev,a.Penznem,a.Vegosszeghuf,a.Arfolyam,bs, a,pk, sz
                    order by a desc, Vegosszeghuf
                    ").ToList();


                    // The inner query applies MainWindow.feltetel minus its first four characters,
                    // mi_filter, the pk prefix and the optional date; the outer query keeps only
                    // fk values from an IN list made by removing "fk =" and turning "or" into
                    // commas in the three condition strings. For example, "fk = '311' or fk =
                    // '312'" becomes " '311' , '312'". onl_szla comes from KapcsTablaMi rows with
                    // the same az and pk.
                    tetelekDataGrid.ItemsSource = ExcelAdat = _context.Database.SqlQuery<AdatxSeged>(@"
                    SELECT * FROM(SELECT a.az,dt,a.pk,b.EladoNev,bs,fk,dn,er eer,der,a.sz,b.szla onl_szla FROM Adatx a  
                    left join (select az1 = az,szla= Szlasorszam,pk,EladoNev, Vegosszeg from KapcsTablaMi) b on a.az = b.az1 and a.pk = b.pk
                    where " + MainWindow.feltetel.Substring(4, MainWindow.feltetel.Length - 4) + mi_filter + @"
                    and a.pk like '" + kapott_partner.Replace("'", "_") + "%'" + feltétel1 + @" 
                    ) AS filtered_data WHERE filtered_data.fk IN (" + MainWindow.vevo_feltetel.Replace("fk =", "").Replace("or", ",") + MainWindow.szallito_feltetel.Replace("fk =", "").Replace("or", ",") + MainWindow.penztar_feltetel.Replace("fk =", "").Replace("or", ",") + @")
                    and filtered_data.pk like '" + kapott_partner.Replace("'", "_") + "%';").ToList();

                    // With no ledger rows, a paired name is looked up in KapcsPartner (nev1
                    // starting with the partner text). If one exists, its nev2 replaces the
                    // partner text as the pk prefix, and rows are grouped with Max(eer) and
                    // Max(der), so rows that differ only in those amounts show once.
                    if (tetelekDataGrid.Items.Count == 0)
                    {
                        var új = _context.Database.SqlQuery<string>(@"SELECT nev2 FROM [dbo].[KapcsPartner] where nev1 like '" + kapott_partner.Replace("'", "_") + "%'").FirstOrDefault();
                        if (!string.IsNullOrEmpty(új))
                        {
                            tetelekDataGrid.ItemsSource = ExcelAdat = _context.Database.SqlQuery<AdatxSeged>(@"
                        SELECT a.az,pd,dt,a.pk,bs,ikt,dn,Max(eer) eer,Max(der) der,a.sz,b.szla onl_szla FROM Adatx a 
                        left join (select az1 = az,szla= Szlasorszam, Vegosszeg from KapcsTablaMi) b on a.az = b.az1
                        where " + MainWindow.feltetel.Substring(4, MainWindow.feltetel.Length - 4) + " and(" + MainWindow.vevo_feltetel + MainWindow.szallito_feltetel + MainWindow.penztar_feltetel + @")
                        and pk like {0} + '%' group by a.az,pd,dt,a.pk,bs,ikt,dn,a.sz,szla order by dt,bs", új).ToList();

                        }

                    }
                }


                // Preselects the invoice the window was opened for; nothing is selected when its
                // id is not among the loaded rows.
                var keresettSegedBizEll = SzamlakDG.Items.OfType<SegedBizEll>().FirstOrDefault(q => q.BeolvSzamlakId == kapott_BeolvSzamlakId);
                if (keresettSegedBizEll != null)
                {
                    SzamlakDG.ScrollIntoView(keresettSegedBizEll);
                    SzamlakDG.SelectedItem = keresettSegedBizEll;
                }

                // Picks the first ledger item of type adat whose aer is at least the absolute
                // invoice total, counting a null total as 0; e.g. a total of -12500 selects the
                // first such row with aer of 12500 or more.
                var kereselmi = tetelekDataGrid.Items.OfType<adat>().FirstOrDefault(q => q.aer >= Math.Abs(keresettSegedBizEll.Vegosszeghuf ?? 0));
                if (kereselmi != null)
                {
                    tetelekDataGrid.ScrollIntoView(kereselmi);
                    tetelekDataGrid.SelectedItem = kereselmi;
                }

            }
        }//Feltöltés Query függvény

        /// <summary>
        /// Enter-key search: only "MI" mode reloads, and only the ledger grid. Unlike
        /// AdatokBetoltese, the pk must contain the text anywhere, not just start with it,
        /// mi_filter is not applied, rows are ordered by pk, and the date limit is the feltétel1
        /// left by the last AdatokBetoltese. In "Szlasz" mode the grid is only cleared.
        /// </summary>
        private void AdatokBetolteseSzuresre()
        {
            tetelekDataGrid.ItemsSource = null;

            if (!string.IsNullOrEmpty(kapott_partner))
            {
                if (kapott_hivasi_szempont == "MI")
                {

                // The partner text is lowercased and ', ő and ű become '_' wildcards here, because
                // search text typed into kereses_txt has not passed through the constructor's
                // conversion.
                tetelekDataGrid.ItemsSource = ExcelAdat = _context.Database.SqlQuery<AdatxSeged>(@"
                    SELECT * FROM(SELECT a.az,dt,a.pk,bs,fk,dn,er eer,der,a.sz,b.szla onl_szla FROM Adatx a  
                    left join (select az1 = az,szla= Szlasorszam,pk, Vegosszeg from KapcsTablaMi) b on a.az = b.az1 and a.pk = b.pk
                    where " + MainWindow.feltetel.Substring(4, MainWindow.feltetel.Length - 4) + @"
                    and a.pk like '%" + kapott_partner.ToLower().Replace("'", "_").Replace("ő", "_").Replace("ű", "_") + "%'" + feltétel1 + @" 
                    ) AS filtered_data WHERE filtered_data.fk IN (" + MainWindow.vevo_feltetel.Replace("fk =", "").Replace("or", ",") + MainWindow.szallito_feltetel.Replace("fk =", "").Replace("or", ",") + MainWindow.penztar_feltetel.Replace("fk =", "").Replace("or", ",") + @")
                    and filtered_data.pk like '%" + kapott_partner.ToLower().Replace("'", "_").Replace("ő", "_").Replace("ű", "_") + "%' order by filtered_data.pk;").ToList();

                        // Same paired-name fallback as in AdatokBetoltese, but its grouped query
                        // does not return der.
                        if (tetelekDataGrid.Items.Count == 0)
                        {
                            var új = _context.Database.SqlQuery<string>(@"SELECT nev2 FROM [dbo].[KapcsPartner] where nev1 like {0} + '%'", kapott_partner).FirstOrDefault();
                            if (!string.IsNullOrEmpty(új))
                            {
                                tetelekDataGrid.ItemsSource = ExcelAdat = _context.Database.SqlQuery<AdatxSeged>(@"
                        SELECT a.az,pd,dt,a.pk,bs,ikt,dn,Max(eer) eer,a.sz,b.szla onl_szla FROM Adatx a 
                        left join (select az1 = az,szla= Szlasorszam, Vegosszeg from KapcsTablaMi) b on a.az = b.az1
                        where " + MainWindow.feltetel.Substring(4, MainWindow.feltetel.Length - 4) + " and(" + MainWindow.vevo_feltetel + MainWindow.szallito_feltetel + MainWindow.penztar_feltetel + @")
                        and pk like {0} + '%' group by a.az,pd,dt,a.pk,bs,ikt,dn,a.sz,szla order by dt,bs", új).ToList();

                            }

                        }

                }

            }
        }//Szűrő Query függvény

        /// <summary>
        /// Holds the last ledger query result; Excel_export writes these rows, not the grid
        /// contents.
        /// </summary>
        List<AdatxSeged> ExcelAdat = new List<AdatxSeged>(); //Lista a Query-ból ami tölti fel az oldalt

        /// <summary>
        /// Holds the last invoice query result, written to columns K–V of the export.
        /// </summary>
        List<SegedBizEll> PartnerAlaplekerdezes = new List<SegedBizEll>(); //Lista a Queryből ami a számlákat tölti fel az oldalt

        string kapott_partner = ""; //Partner szűréshez
        string kapott_hivasi_szempont = ""; //MI - Mesterséges intelligencia, Szlasz - Számlaszám szűrés
        string kapott_dt = ""; //Dátum szűrés
        string feltétel = "";  //Dátum szűrés feltétel
        string feltétel1 = ""; //Dátum szűrés feltétel

        /// <summary>
        /// Clears the static MainWindow.LekerdezesAltalanosOpen flag when this window closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.LekerdezesAltalanosOpen = false;
        }

        /// <summary>
        /// Row copy from SzamlakDG keeps only the cell of the current column, located by its
        /// DisplayIndex in the row's clipboard cells, so Ctrl+C copies a single value.
        /// </summary>
        private void DataGrid_CopyingRowClipboardContent1(object sender, DataGridRowClipboardEventArgs e)
        {
            var q = e.ClipboardRowContent[SzamlakDG.CurrentCell.Column.DisplayIndex];
            e.ClipboardRowContent.Clear();
            e.ClipboardRowContent.Add(q);
        }

        
        /// <summary>
        /// Same single-cell copy for the ledger grid.
        /// </summary>
        private void DataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            var q = e.ClipboardRowContent[tetelekDataGrid.CurrentCell.Column.DisplayIndex];
            e.ClipboardRowContent.Clear();
            e.ClipboardRowContent.Add(q);
        }

        
        

        /// <summary>
        /// Adds WindowProc to the window's HwndSource; the SourceInitialized handler in the
        /// constructor adds it too.
        /// </summary>
        public override void OnApplyTemplate()
        {
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }

        /// <summary>
        /// Set only by InitializeWindowSource and read by ResizeWindow.
        /// </summary>
        private HwndSource hwndSource;

        /// <summary>
        /// Message 0x24 fills the maximise data through WmGetMinMaxInfo and is marked handled. For
        /// 0x46 the WINDOWPOS in lParam is read; unless NOMOVE is set, a width or height below
        /// MinWidth/MinHeight is raised to it and written back, e.g. cx 600 with MinWidth 800
        /// becomes 800. Every path returns 0.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            switch (msg)
            {
                case 0x24:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                case 0x46:
                    WINDOWPOS windowPosition = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    if ((windowPosition.flags & (int)SWP.NOMOVE) != 0)
                        return (IntPtr)0;
                    var source = (HwndSource.FromHwnd(hwnd));
                    // Leaves the message alone when the HwndSource has no root visual.
                    if ((Window)source.RootVisual == null)
                        return (IntPtr)0;
                    bool changedPos = false;
                    if (windowPosition.cx < this.MinWidth)
                    {
                        windowPosition.cx = (Int32)this.MinWidth;
                        changedPos = true;
                    }
                    if (windowPosition.cy < this.MinHeight)
                    {
                        windowPosition.cy = (Int32)this.MinHeight;
                        changedPos = true;
                    }
                    // The structure is written back and the message marked handled only when a
                    // size was actually raised.
                    if (!changedPos)
                        return (IntPtr)0;
                    Marshal.StructureToPtr(windowPosition, lParam, true);
                    handled = true;
                    break;
            }
            return (IntPtr)0;
        }

        /// <summary>
        /// cbSize is preset to the marshalled size of this class, as the native call needs before
        /// it fills rcMonitor and rcWork.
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
        /// Field order matches the native rectangle layout; Pack = 0 means default packing. Width
        /// uses an absolute difference but Height does not, so Height is negative when bottom is
        /// less than top.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 0)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
            public static readonly RECT Empty = new RECT();
            public int Width => Math.Abs(right - left);
            public int Height => bottom - top;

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
            /// True when width or height is not positive, e.g. left 5 and right 5.
            /// </summary>
            public bool IsEmpty => left >= right || top >= bottom;

            public override string ToString()
            {
                // Only the default rectangle with all four fields zero prints as "RECT {Empty}".
                if (this == Empty)
                    return "RECT {Empty}";
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            public override bool Equals(Object obj)
            {
                if (!(obj is RECT)) return false;

                return this == (RECT)obj;
            }

            /// <summary>
            /// Sums the four hashes, so mirrored rectangles such as (0,0,10,20) and (10,20,0,0)
            /// share a hash; equality still compares all four fields.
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

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            /// <summary>
            /// Specifies the x-coordinate of the point.
            /// </summary>
            public int x;
            /// <summary>
            /// Specifies the y-coordinate of the point.
            /// </summary>
            public int y;

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// The five POINT fields must stay in this order, because the structure is copied to and
        /// from native memory by position.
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
        /// Added to 61440 in ResizeWindow to form the system-command value.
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
        /// Reads the size data from lParam, sets the maximised position to the work area's offset
        /// from the monitor origin and the maximised size to the work-area size, then writes it
        /// back. For example, monitor 0,0,1920,1080 with work area 0,0,1920,1040 gives position
        /// (0,0) and size 1920×1040. This keeps a maximised borderless window out of reserved areas
        /// such as the taskbar.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {


            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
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
            // Written back even when no monitor was found, in which case the data is unchanged.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Only NOMOVE is tested, in WindowProc.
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
        /// Sequential layout mirrors the native structure that WindowProc reads from and writes
        /// back to lParam.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x, y, cx, cy, flags;
        }

        /// <summary>
        /// Toggled by SajatOsszerendeles_click to show or hide ListaGrid.
        /// </summary>
        private bool sajatOsszerendelesLathato = false;

        /// <summary>
        /// Adds eer over the selected ledger rows; because the sum is decimal?, one null eer makes
        /// the total null, which "{0:n2}" prints as an empty string. Otherwise, e.g. 1000.5 and
        /// 250, it shows 1250.50 with two decimals and the current culture's separators.
        /// </summary>
        private void Kijeloltsorokosszege_Click(object sender, RoutedEventArgs e)
        {
            decimal? valaszott_sor = 0;
            foreach (var selectedSeged in tetelekDataGrid.SelectedItems)
            {
                AdatxSeged q = selectedSeged as AdatxSeged;
                valaszott_sor = valaszott_sor + (q.eer);
            }

            CustomMessageBox.ShowOK(String.Format("{0:n2}", valaszott_sor), "", "Rendben");
        }//Jobb egér kattintással a kijelölt részek összegét mutatja meg

        /// <summary>
        /// Opens Beolvasas_Szamlak for the selected invoice's id as a separate non-modal window.
        /// </summary>
        private void Szamlakep_Click(object sender, RoutedEventArgs e)
        {
            SegedBizEll selectedSeged = SzamlakDG.SelectedItem as SegedBizEll;

            // Kiválasztott sor kinyerése
            if (selectedSeged == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }
            var newWindow = new Beolvasas_Szamlak(selectedSeged.BeolvSzamlakId, false) { ShowInTaskbar = true, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            newWindow.Show();

        }//Jobb egér kattintással megnék a számlaképet, ugyan azon elven mint a beolvasásnál

        /// <summary>
        /// Sheet layout: rows 1–5 hold header texts, row 6 has two merged titles (A–J ledger, K–V
        /// invoices), row 7 has column headers taken from the grids, and data starts at row 8.
        /// Headers follow each grid's column order, but values are written in fixed positions, so
        /// they line up only while the grid columns keep that order.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog.Title = "Excel File mentése";
            // The default file name is the partner text without %, double quotes and single
            // quotes.
            saveFileDialog.FileName = kapott_partner.Replace("%", "").Replace("\"", "").Replace("'", "");

            if (saveFileDialog.ShowDialog() == true)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                using (var package = new ExcelPackage())
                {
                    var myWorksheet = package.Workbook.Worksheets.Add("Könyvelés-OnlineSzla");
                    myWorksheet.DefaultRowHeight = 12.75;
                    myWorksheet.Row(1).Height = 20;
                    myWorksheet.Row(1).Style.Font.Bold = true;
                    myWorksheet.Row(2).Height = 20;
                    myWorksheet.Row(2).Style.Font.Bold = true;
                    // Company and preparer names come from File_mentes by DataQuestion text; a
                    // missing row gives just the label.
                    myWorksheet.Cells[1, 5].Value = "Ügyfél neve: " + (_context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault().DataResponse : "");
                    myWorksheet.Cells[2, 5].Value = "Készítette: " + (_context.File_mentes.Where(x => x.DataQuestion == "Könyvvizsgáló neve").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "Könyvvizsgáló neve").FirstOrDefault().DataResponse : "");
                    //naplok adatok
                    myWorksheet.Cells[1, 1].Value = "Dátum: " + DateTime.Now.ToString();
                    // Gives the previous year followed by ".12.31"; e.g. run in year Y it prints
                    // (Y-1).12.31.
                    myWorksheet.Cells[2, 1].Value = "Fordulónap: " + (DateTime.Now.Year - 1) + ".12.31";


                    myWorksheet.Cells[3, 1].Value = "Cél:";
                    myWorksheet.Cells[3, 2].Value = "A NAV Online számla (vagy számlák) könyvelésének bemutatása, a megjelölt bizonylat(ok) vonatkozásában.";


                    myWorksheet.Cells[4, 1].Value = "Megállapítás:";


                    myWorksheet.Cells[5, 1].Value = "Következtetés:";

                    myWorksheet.Row(6).Height = 30;
                    myWorksheet.Cells["A6:J6"].Merge = true;
                    myWorksheet.Cells[6, 1].Value = "A könyvelés adatai";
                    myWorksheet.Row(6).Style.Font.Bold = true; myWorksheet.Row(6).Style.Font.Size = 14;
                    myWorksheet.Cells["A6:J6"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    myWorksheet.Cells["A6:J6"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    myWorksheet.Cells["A6:J6"].Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                    var index = 7;
                    var Headerek = tetelekDataGrid.Columns.Select(x => x.Header.ToString()).ToList();
                    int col = 1;
                    foreach (var item in Headerek)
                    {
                        myWorksheet.Cells[index, col].Value = item;
                        col++;
                    }

                    index++;
                    myWorksheet.Row(7).Style.Font.Bold = true;
                    myWorksheet.Row(7).Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;

                    // Ledger rows are written ordered by onl_szla descending, then bs, regardless
                    // of the grid's sort.
                    foreach (var item in ExcelAdat.OrderByDescending(x => x.onl_szla).ThenBy(x => x.bs))
                    {
                        myWorksheet.Cells[index, 1].Value = item.az;
                        myWorksheet.Cells[index, 2].Value = item.dt;
                        myWorksheet.Cells[index, 3].Value = item.pk;
                        myWorksheet.Cells[index, 4].Value = item.bs;
                        myWorksheet.Cells[index, 5].Value = item.onl_szla;
                        myWorksheet.Cells[index, 6].Value = item.sz;
                        myWorksheet.Cells[index, 7].Value = item.dn;
                        myWorksheet.Cells[index, 8].Value = item.eer;
                        myWorksheet.Cells[index, 9].Value = item.der;
                        // The last ledger column shows "x" only when pd equals 1.
                        myWorksheet.Cells[index, 10].Value = item.pd == 1 ? "x" : "";
                        index++;
                    }

                    // Column widths are fitted to rows 9–10 only; the format ranges run to index,
                    // one row past the last data row.
                    myWorksheet.Cells["A9:J10"].AutoFitColumns();
                    myWorksheet.Cells["H8:H" + index].Style.Numberformat.Format = "#,##0";
                    myWorksheet.Cells["I8:I" + index].Style.Numberformat.Format = "#,##0.00";
                    myWorksheet.Cells["J7:J" + (index - 1)].Style.Border.Right.Style = ExcelBorderStyle.Medium;
                    myWorksheet.Cells["A" + index + ":J" + index].Style.Border.Top.Style = ExcelBorderStyle.Thin;
                    myWorksheet.Column(8).Width = 12;

                    // Remembers the row after the last ledger row so the auto-filter can cover the
                    // longer of the two blocks.
                    var tetelekIndex = index;

                    // The invoice block starts again at row 7, in column K (11), beside the ledger
                    // block.
                    index = 7;
                    var Headerek1 = SzamlakDG.Columns.Select(x => x.Header.ToString()).ToList();
                    int col1 = 11;
                    foreach (var item in Headerek1)
                    {
                        myWorksheet.Cells[index, col1].Value = item;
                        col1++;
                    }

                    index++;

                    myWorksheet.Cells["K6:V6"].Merge = true;
                    myWorksheet.Cells[6, 11].Value = "A NAV Online számlák adatai";
                    myWorksheet.Cells["K6:V6"].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                    myWorksheet.Cells["K6:V6"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    myWorksheet.Cells["K6:V6"].Style.Border.Bottom.Style = ExcelBorderStyle.Thin;

                    foreach (var item in PartnerAlaplekerdezes)
                    {
                        myWorksheet.Cells[index, 11].Value = item.VevoSzallJelzes;
                        myWorksheet.Cells[index, 12].Value = item.Szlasorszam;
                        myWorksheet.Cells[index, 13].Value = item.EredetiSzlaszam;
                        myWorksheet.Cells[index, 14].Value = item.Szladatum.ToShortDateString();
                        myWorksheet.Cells[index, 15].Value = item.EladoNev;
                        myWorksheet.Cells[index, 16].Value = item.Jel;
                        myWorksheet.Cells[index, 17].Value = item.Penznem;
                        myWorksheet.Cells[index, 18].Value = item.Vegosszeghuf;
                        myWorksheet.Cells[index, 19].Value = item.Vegosszegdev;
                        myWorksheet.Cells[index, 20].Value = item.Bs;
                        myWorksheet.Cells[index, 21].Value = item.Pk;
                        myWorksheet.Cells[index, 22].Value = item.Sz;
                        index++;
                    }
                    myWorksheet.Cells["K9:V10"].AutoFitColumns();
                    myWorksheet.Cells["R8:R" + index].Style.Numberformat.Format = "#,##0";
                    myWorksheet.Cells["S8:S" + index].Style.Numberformat.Format = "#,##0.00";
                    myWorksheet.Cells["K7:K" + (index - 1)].Style.Border.Left.Style = ExcelBorderStyle.Medium;
                    myWorksheet.Cells["V7:V" + (index - 1)].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                    myWorksheet.Cells["K" + index + ":V" + index].Style.Border.Top.Style = ExcelBorderStyle.Thin;


                    // The filter runs from A7 to V on the greater end row; e.g. 50 ledger rows and
                    // 20 invoices end it at row 58.
                    myWorksheet.Cells["A7:V" + (tetelekIndex > index ? tetelekIndex : index)].AutoFilter = true;

                    //Mentés
                    var fileName = saveFileDialog.FileName;
                    // The wait cursor is cleared before saving, so the message boxes below appear
                    // with the normal cursor.
                    Mouse.OverrideCursor = null;
                   
                    try
                        {
                        // An existing file is deleted and recreated before the bytes are written;
                        // if it is locked, the exception message is shown instead of "Kész!".
                        if (File.Exists(fileName))
                            File.Delete(fileName);
                            // If file found, delete it    
                        File.Create(fileName).Close();
                        File.WriteAllBytes(fileName, package.GetAsByteArray());

                        CustomMessageBox.ShowOK("Kész!", "", "Értem");
                    }
                    catch (Exception ex)
                    {
                        CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                    }

                    package.Dispose();
                    // Opens the saved path with the program the shell associates with it.
                    System.Diagnostics.Process.Start(saveFileDialog.FileName);
                }
            }
        }//Excelbe kimentjük az adatokat

        private void TeljesKonyveles_click(object sender, RoutedEventArgs e)
        {
            // Opens Lekerdezes_Alltalanos with four empty strings as a separate non-modal window.
            var newWindow11 = new Lekerdezes_Alltalanos("", "", ""
                , "") { ShowInTaskbar = true, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            newWindow11.Show();
        }//Könyvelési lap nyitása 

        /// <summary>
        /// Pairs the selected invoice's EladoNev with the selected ledger row's pk in KapcsPartner
        /// with flag '1'. It stops only when a row for that name already has the same nev2. A name
        /// paired to a different pk gets another row, so one nev1 can have several pairings, of
        /// which FirstOrDefault lookups read one.
        /// </summary>
        private void PartMegfelelt_Click(object sender, RoutedEventArgs e)
        {
            if (SzamlakDG.SelectedIndex == -1 || tetelekDataGrid.SelectedIndex == -1)
            {
                CustomMessageBox.ShowOK("Kérem jelölje ki, hogy melyik partnereket rendeljem össze.", "", "Rendben");
                return;
            }

            SegedBizEll bizezodbe = SzamlakDG.Items[SzamlakDG.SelectedIndex] as SegedBizEll;
            AdatxSeged konyveldbe = tetelekDataGrid.Items[tetelekDataGrid.SelectedIndex] as AdatxSeged;


            if (bizezodbe != null && konyveldbe != null)
            {

                // Both lookups use the same WHERE, so flag_chk1 equals EladoNev whenever any
                // pairing exists, and flag_chk2 is the nev2 of one such row.
                var flag_chk1 = _context.Database.SqlQuery<string>(@"SELECT nev1 FROM KapcsPartner where nev1 = {0}", bizezodbe.EladoNev).FirstOrDefault();
                var flag_chk2 = _context.Database.SqlQuery<string>(@"SELECT nev2 FROM KapcsPartner where nev1 = {0}", bizezodbe.EladoNev).FirstOrDefault();


                if (!string.IsNullOrEmpty(flag_chk1))
                {
                    if (bizezodbe.EladoNev == flag_chk1 && !string.IsNullOrEmpty(flag_chk1))
                    {
                        if (konyveldbe.pk == flag_chk2)
                        {
                            CustomMessageBox.ShowOK("Nem kell megadni, mert már értem ennek a két partnernek az összefüggését.", "", "Rendben");
                            return;
                        }
                    }
                }

                string sqlkeres = "INSERT INTO [KapcsPartner]([nev1],[nev2],flag) VALUES({0},{1},'1')";
                _context.Database.ExecuteSqlCommand(sqlkeres, new object[] { bizezodbe.EladoNev, konyveldbe.pk });
            }

            CustomMessageBox.ShowOK("Kész! Kérem kattintosn az ÚjraÖsszeállít gombra és rendelje össze újra az állományt.", "", "Rendben");
        }//Partner nevek összerendelése



        /// <summary>
        /// Enter in the search box replaces kapott_partner with the raw typed text and reruns the
        /// filter query; Handled stops further processing of that key.
        /// </summary>
        private void Partner_kereses_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var focusedUIElement = e.OriginalSource as UIElement;
            if (e.Key == Key.Return && focusedUIElement != null)
            {
                kapott_partner = kereses_txt.Text;
                AdatokBetolteseSzuresre();
                e.Handled = true;
            }
        }//Partner név szűrése

        /// <summary>
        /// Each click flips visibility. Showing loads all flag '1' pairings into ListaGrid; hiding
        /// calls SaveChanges, which affects only entities tracked by _context, while the raw SQL in
        /// this window runs at once.
        /// </summary>
        private void SajatOsszerendeles_click(object sender, RoutedEventArgs e)
        {
            if (sajatOsszerendelesLathato == false)
            {
                sajatOsszerendelesLathato = true;
            }
            else
            {
                sajatOsszerendelesLathato = false;
            }
            if (sajatOsszerendelesLathato == true)
            {
                var kapcsellenoriz = _context.Database.SqlQuery<TorlesSeged>(@"SELECT KapcsPartnerId, nev1, nev2, flag FROM KapcsPartner where flag = '1'").ToList();
                ListaGrid.ItemsSource = kapcsellenoriz;
                ListaGrid.Visibility = Visibility.Visible;
            }
            else
            {
                ListaGrid.Visibility = Visibility.Collapsed;

                _context.SaveChanges();
            }
        }//Összerendelések ellenörzése

        

        /// <summary>
        /// Delete on a selected ListaGrid row removes every flag '1' pairing with that nev1, not
        /// just the row shown, and then reloads the list. The key is marked handled even when no
        /// row is selected.
        /// </summary>
        private void Partner_torles_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            TorlesSeged selectedSeged = ListaGrid.SelectedItem as TorlesSeged;
            var focusedUIElement = e.OriginalSource as UIElement;
            if (e.Key == Key.Delete && focusedUIElement != null)
            {
                if (selectedSeged != null)
                {
                    string sqlkeres = "DELETE FROM [KapcsPartner] WHERE nev1 = {0} and flag = '1' ";
                    _context.Database.ExecuteSqlCommand(sqlkeres, new object[] { selectedSeged.nev1 });
                    ListaGrid.ItemsSource = null;
                    var kapcsellenoriz = _context.Database.SqlQuery<TorlesSeged>(@"SELECT KapcsPartnerId, nev1, nev2, flag FROM KapcsPartner where flag = '1'").ToList();
                    ListaGrid.ItemsSource = kapcsellenoriz;
                    CustomMessageBox.ShowOK("Kérem, hogy kattintosn az ÚjraÖsszeállít gombra és rendelje újra össze az eredményhalmazt, hogy az adatok konzisztensek maradjanak.", "", "Rendben");
                }
                e.Handled = true;
            }


        }//Az egyik sor kiválasztása delette gombal és törlődik a partnerek összerendelese

        /// <summary>
        /// After confirmation, deletes every KapcsPartner row whose nev2 equals the selected
        /// invoice's Pk, whatever its flag.
        /// </summary>
        private void MegfeleltPartnerTorlese_Click(object sender, RoutedEventArgs e)
        {
            if (SzamlakDG.SelectedIndex == -1)
            {
                CustomMessageBox.ShowOK("Kérem jelölje ki, hogy melyik partner megfeleltetését szeretné törölni.", "", "Rendben");
                return;
            }
            if (CustomMessageBox.ShowYesNo("Biztosan törölni szeretné a partner megfeleltetését?", "", "Igen", "Nem") == MessageBoxResult.Yes)
            {
                SegedBizEll partnerezodbe = SzamlakDG.Items[SzamlakDG.SelectedIndex] as SegedBizEll;
                if (partnerezodbe != null)
                {
                    string sqlkeres2 = "delete [KapcsPartner] where nev2 = {0}";
                    _context.Database.ExecuteSqlCommand(sqlkeres2, new object[] { partnerezodbe.Pk });
                    CustomMessageBox.ShowOK("Kész!", "", "Rendben");
                }
            }
        }//Jobb egérrel meg lehet szüntetni a partner megfeleltetését

        /// <summary>
        /// Reruns the full AdatokBetoltese, which re-reads chkdt in "MI" mode and rebuilds the date
        /// conditions before reloading both grids.
        /// </summary>
        private void DtSZures_Chk_Click(object sender, RoutedEventArgs e)
        {
            AdatokBetoltese();
        }//Dátum szerinti szűrés
    }
}
