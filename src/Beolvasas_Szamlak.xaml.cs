/*
 * Shows one imported invoice in a themed window, read by its id either from the current database
 * or, when the previous-year flag is set, from the database named in
 * Lekerdezes_AfaBevallas.elozo_ev_database. The constructor only sets up window chrome, theme and
 * a BackgroundWorker. Window_Loaded starts the worker; because DoWork is empty, the completion
 * handler runs BeolvasottSzamlak_Betoltese on the UI thread, which fills the header, seller and
 * buyer blocks, dates, line items and per-rate totals. The Context is shared by every method for
 * the window's whole lifetime and is disposed in OnClosed. Printing hands that context to
 * Beolvasas_Szamlakep; if opening it throws, two installers are downloaded and run one after the
 * other through msiexec.
 */
using DocumentFormat.OpenXml.Bibliography;
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Printing;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Beolvasas_Szamlak.xaml
    /// </summary>
    public partial class Beolvasas_Szamlak : System.Windows.Window
    {
        /// <summary>
        /// Static, so one value is shared by every instance of this window.
        /// </summary>
        public static bool szerkesztesi_engedely;
        /// <summary>
        /// Id of the BeolvSzamlak row on display; it filters both the header query and the
        /// line-item query.
        /// </summary>
        private int beolv_szlak_id;

        public Ixnenex.Model.ViewModel viewModel { get; set; }

        /// <summary>
        /// Chooses the data source: false reads this context's tables, true reads the previous-year
        /// database through raw SQL.
        /// </summary>
        private bool ElozoEv { get; set; }

        /// <summary>
        /// Supplies the theme file name and the resource keys for the title bar, border and hover
        /// colours.
        /// </summary>
        UserPreferences userPrefs = new UserPreferences();
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// One context per window, shared with the print window and disposed only in OnClosed.
        /// </summary>
        Context _context = new Context(Felvitel_Cegek.Connstring);
        /// <summary>
        /// The first three ']'-separated parts of EladoAdoszama are stored here; asz_valt and
        /// csop_asz decide how the partner address is looked up.
        /// </summary>
        string asz_valt = "";
        string k_asz_valt = "";
        string csop_asz = "";

        /// <summary>
        /// No data is read here; loading waits until the window has loaded and the worker has
        /// completed.
        /// </summary>
        public Beolvasas_Szamlak(int beolv_szlak_id, bool elozo_ev = false)
        {
            this.beolv_szlak_id = beolv_szlak_id;
            this.ElozoEv = elozo_ev;
            InitializeComponent();

            // Starts at 85% of the primary screen height, for example 918 pixels on a 1080-pixel
            // screen.
            Height = SystemParameters.PrimaryScreenHeight * 0.85;
            MaximizeButton.Click += (s, e) =>
            {
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;

                    // Restoring sets a fixed 675-pixel height and pins the window to the top edge,
                    // replacing the initial screen-based height.
                    this.Height = 675;
                    this.Top = 0;
                }
            };

            MinimizeButton.Click += (s, e) => WindowState = WindowState.Minimized;

            // This second Click handler runs after the first one, so WindowState already holds the
            // new state when the icon is chosen.
            MaximizeButton.Click += (a, b) =>
            {
                MaxImage.Source = WindowState == WindowState.Maximized ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
            };

            CloseButton.Click += (s, e) => Close();

            // The theme file is named by WindowStilus. Clearing first leaves that theme as the
            // only merged dictionary of the window.
            ResourceDictionary newTheme = new ResourceDictionary();
            newTheme.Source = new Uri($"/Ixnenex;component/Styles/{userPrefs.WindowStilus}.xaml", UriKind.RelativeOrAbsolute);
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(newTheme);

            // Resource references look up the brush by key, so the colour follows whatever
            // dictionary supplies that key.
            windowsborder.SetResourceReference(BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(BackgroundProperty, userPrefs.Alapszin);

            // The new style is based on the button's current style and only adds a hover
            // background; FindResource throws if the key is missing.
            var closeButtonStyle = new Style(typeof(Button), CloseButton.Style);
            var closeButtonWithHover = new Trigger
            {
                Property = IsMouseOverProperty,
                Value = true,
                Setters = { new Setter
                        {
                            Property = BackgroundProperty,
                            Value = FindResource(userPrefs.VilagosAlaszin)
                        }
                        }
            };

            closeButtonStyle.Triggers.Add(closeButtonWithHover);

            CloseButton.Style = closeButtonStyle;

            viewModel = new Ixnenex.Model.ViewModel()
            {
                FontSize = UserPreferences.BetuMeret
            };

            // With no ProgressChanged handler attached, only completion matters.
            // RunWorkerCompleted is raised on the UI thread because the worker is started from
            // Window_Loaded.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The IsBusy guard stops RunWorkerAsync from throwing if Loaded is raised again while
            // the worker is still running.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();

            }
        }

        /// <summary>
        /// Empty, so the worker completes at once and all database reads happen on the UI thread in
        /// the completion handler.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {

        }
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BeolvasottSzamlak_Betoltese(0);
        }

        public Ixnenex.Model.BeolvSzamlak GetTetelTorzs(int beolv_szlak_id)
        {
            if (!ElozoEv)
            {
                return _context.Database.SqlQuery<Ixnenex.Model.BeolvSzamlak>("SELECT * FROM BeolvSzamlak WHERE BeolvSzamlakId = @p0", beolv_szlak_id).FirstOrDefault();
            }
            else
            {
                if (Lekerdezes_AfaBevallas.elozo_ev_database != null && Lekerdezes_AfaBevallas.elozo_ev_database != "")
                {
                    try
                    {
                        return _context.Database.SqlQuery<Ixnenex.Model.BeolvSzamlak>("SELECT * FROM [" + Lekerdezes_AfaBevallas.elozo_ev_database.Replace("]", "]]") + "].dbo.BeolvSzamlak WHERE BeolvSzamlakId = @p0", beolv_szlak_id).FirstOrDefault();
                    }
                    catch
                    {
                        CustomMessageBox.ShowOK("Olyan évet választott, ami nincs még létrehozva!", String.Empty, "Rendben");
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// If the header is null, nothing on screen changes. Otherwise the fields are filled in
        /// order, and the line items and totals are set last. Either "Prop6" check can return
        /// early, leaving those later fields unfilled.
        /// </summary>
        private void BeolvasottSzamlak_Betoltese(sbyte navigation)
        {
            Ixnenex.Model.BeolvSzamlak TetelTorzs = GetTetelTorzs(beolv_szlak_id);

            if (TetelTorzs != null)
            {
                // Pénzügyi teljesítés mező beállitása
                if (TetelTorzs.PenzugyiAfa == true)
                {
                    PuAfa.Visibility = Visibility.Visible;
                }
                else
                {
                    PuAfa.Visibility = Visibility.Hidden;
                }

                // Számla típus
                switch (TetelTorzs.Szlatipus)
                {
                    case "NORMAL":
                        szla_tip.Content = TetelTorzs.EredetiSzlaszam != null ? "SZÁMLA HELYESBÍTÉS" : "SZÁMLA";
                        break;
                    case "SIMPLIFIED":
                        szla_tip.Content = "EGYSZERŰSÍTETT SZÁMLA";
                        break;
                    case "AGGREGATE": // Gyűjtő számla
                        szla_tip.Content = "GYŰJTŐ SZÁMLA";
                        break;
                }

                szla_szam.Text = $"Sorszám: {TetelTorzs.Szlasorszam}";

                // Ha van előzmény besorolás
                elozmeny_szlaSzam.Text = !string.IsNullOrEmpty(TetelTorzs.EredetiSzlaszam) ? $"Előzmény Számla: {TetelTorzs.EredetiSzlaszam}" :
                    !string.IsNullOrEmpty(TetelTorzs.RendszerezettSzlaszam) ? $"Előzmény Számla: {TetelTorzs.RendszerezettSzlaszam}" : "";

                //Eladó adatok
                string[] eladoadoszam = TetelTorzs.EladoAdoszama.Split(']');
                // EladoAdoszama must contain at least two ']' so that indexes 0 to 2 exist;
                // "12345678-2-41]]" gives "12345678-2-41", "" and "".
                asz_valt = eladoadoszam[0];
                k_asz_valt = eladoadoszam[1]; ;
                csop_asz = eladoadoszam[2];
                // With "V", the seller block shows this company's own data from the "Prop6"
                // setting, and the imported EladoNev appears in the buyer block. The else branch
                // swaps the two.
                if (TetelTorzs.VevoSzallJelzes == "V")
                {
                    var partnerbeolvasas = _context.AlapBeallitas.Where(x => x.Megnevezes == "Prop6").FirstOrDefault();

                    if (string.IsNullOrEmpty(partnerbeolvasas.Ertek))
                    {
                        CustomMessageBox.ShowOK("Töltsön le egy számlát a folytatáshoz.", String.Empty, "Rendben");
                        return;
                    }

                    // "Prop6" is a ';'-separated list: index 0 is the name and indexes 3, 4 and 5
                    // are joined as the address; the else branch also uses index 1 as the tax
                    // number.
                    string[] megjelenites = partnerbeolvasas.Ertek.Split(';');

                    szla_nev.Text = "Eladó: " + megjelenites[0];
                    szla_cim.Text = megjelenites[3] + " " + megjelenites[4] + "," + megjelenites[5];
                    string asz = _context.AlapBeallitas.Where(x => x.Megnevezes == "NavAdoszam").FirstOrDefault().Ertek;
                    // The first 8 characters are taken, and the next three are added only when the
                    // value is longer than 10 characters: "12345678241" becomes "12345678-2-41",
                    // while a 9- or 10-character value shows only "12345678-".
                    szla_sor3.Text = "Magyar adószám:" + asz.Substring(0, 8) + "-" + (asz.Length > 10 ? asz.Substring(8, 1) + "-" + asz.Substring(9, 2) : "");

                    // vevő blokk adatok
                    szla_nev1.Text = "Vevő: " + TetelTorzs.EladoNev;

                    // With a tax number and no group part, the partner is matched on the first 8
                    // characters of asz_valt; otherwise it is matched on exact name, skipping
                    // partners marked Torolt. If no partner is found, the address keeps its
                    // previous text.
                    if (asz_valt != "" && string.IsNullOrEmpty(csop_asz))
                    {
                        Partner part = _context.Partner.Where(p => p.Adoszam.Contains(asz_valt.Substring(0, 8))).FirstOrDefault();

                        if (part != null)
                        {
                            szla_cim1.Text = part.Iranyitoszam + " " + part.Helyiseg + ", " + part.Cim;

                        }
                    }
                    else
                    {
                        Partner part = _context.Partner.Where(x => x.PartnerNev == TetelTorzs.EladoNev && x.Torolt != true).FirstOrDefault();

                        if (part != null)
                        {
                            szla_cim1.Text = part.Iranyitoszam + " " + part.Helyiseg + ", " + part.Cim;

                        }
                    }

                    string[] adoad1 = TetelTorzs.EladoAdoszama.Split(']');
                    szla_sor31.Text = "Magyar adószám:" + adoad1[0];
                    // Parts 1 and 2 are joined with no separator between them.
                    szla_sor32.Text = "Közösségi vagy K.kívüli adószám:" + adoad1[1] + adoad1[2];
                }
                else
                {
                    // Here the imported seller fills the seller block, and "Prop6" fills the buyer
                    // block.
                    szla_sor4.Text = "Bankszla: " + TetelTorzs.EladoBankszamla;

                    szla_nev.Text = "Eladó: " + TetelTorzs.EladoNev;

                    if (asz_valt != "" && string.IsNullOrEmpty(csop_asz))
                    {
                        // This lookup requires Adoszam to have at least 8 characters and compares
                        // the first 8 for equality. Unlike the "V" branch, the name fallback below
                        // does not filter on Torolt.
                        Partner part = _context.Partner.Where(x => x.Adoszam.Length > 7 && (x.Adoszam.Substring(0, 8) == asz_valt.Substring(0, 8))).FirstOrDefault();

                        if (part != null)
                        {
                            szla_cim.Text = part.Iranyitoszam + " " + part.Helyiseg + ", " + part.Cim;

                        }
                    }
                    else
                    {
                        Partner part = _context.Partner.Where(x => x.PartnerNev == TetelTorzs.EladoNev).FirstOrDefault();

                        if (part != null)
                        {
                            szla_cim.Text = part.Iranyitoszam + " " + part.Helyiseg + ", " + part.Cim;

                        }
                    }

                    string[] adoad = TetelTorzs.EladoAdoszama.Split(']');
                    szla_sor3.Text = "Magyar adószám:" + adoad[0];

                    // vevő blokk adatok
                    AlapBeallitas AH_Beallitas = _context.AlapBeallitas.Where(x => x.Megnevezes == "Prop6").FirstOrDefault();

                    // The null-conditional operator makes a missing "Prop6" row stop here as well,
                    // not only an empty value.
                    if (string.IsNullOrEmpty(AH_Beallitas?.Ertek))
                    {
                        CustomMessageBox.ShowOK("Töltsön le egy számlát a folytatáshoz.", String.Empty, "Rendben");
                        return;
                    }

                    string[] megjelenites = AH_Beallitas.Ertek.Split(';');

                    szla_nev1.Text = "Vevő: " + megjelenites[0];
                    szla_cim1.Text = megjelenites[3] + " " + megjelenites[4] + "," + megjelenites[5];
                    szla_sor31.Text = "Magyar adószám:" + megjelenites[1];
                }

                // A payment code not listed leaves the previous label text in place.
                switch (TetelTorzs.Fiz_mod)
                {
                    case "TRANSFER":
                        szla_fizmod.Content = "ÁTUTALÁS";
                        break;
                    case "CASH":
                        szla_fizmod.Content = "KÉSZPÉNZ";
                        break;
                    case "CARD":
                        szla_fizmod.Content = "KÁRTYA";
                        break;
                    case "VOUCHER":
                        szla_fizmod.Content = "UTALVÁNY";
                        break;
                    case "OTHER":
                        szla_fizmod.Content = "EGYÉB";
                        break;
                }

                // This depends on how the current culture prints dates. For a "yyyy. MM. dd. time"
                // format, removing the spaces and taking 8 characters from index 2 leaves
                // "yy.MM.dd".
                szla_datum.Content = TetelTorzs.Szladatum.ToString().Replace(" ", "").Substring(2, 8);

                szla_teljdatum.Content = TetelTorzs.Teljdatum.ToString().Replace(" ", "").Substring(2, 8);

                // Ha van fizetési határidő
                if (TetelTorzs.Fiz_hatarido != null)
                {
                    // Dashes also become dots here, so a "yyyy-MM-dd ..." text is shown as
                    // "yy.MM.dd".
                    szla_hatarido.Content = TetelTorzs.Fiz_hatarido.ToString().Replace(" ", "").Replace("-", ".").Substring(2, 8);
                }

                szla_teljidoszak.Content = TetelTorzs.Teljidoszaktol + "-" + TetelTorzs.Teljidoszakig;

                // Számviteli telj
                if (!string.IsNullOrEmpty(TetelTorzs.SzamviteliTelj))
                {
                    // The stored text is trimmed the same way as the dates above.
                    DateSzamvTelj.Content = TetelTorzs.SzamviteliTelj.Replace(" ", "").Substring(2, 8);
                }
                DevNem.Content = TetelTorzs.Penznem;

                // "#,0" rounds to a whole number with group separators; for example, 1234567.6 is
                // shown as 1 234 568 with the current culture's separator.
                DevOsszeg.Content = string.Format("{0:#,0}", TetelTorzs.Vegosszeg);

                Arfolyam.Content = string.Format("{0:#,0}", TetelTorzs.Arfolyam);

                // The period is rebuilt from its two ends, so only a start gives "start", only an
                // end gives "-end", and neither gives an empty label.
                szla_teljidoszak.Content = "";

                if (!string.IsNullOrEmpty(TetelTorzs.Teljidoszaktol))
                {
                    szla_teljidoszak.Content = TetelTorzs.Teljidoszaktol;
                }
                if (!string.IsNullOrEmpty(TetelTorzs.Teljidoszakig))
                {
                    szla_teljidoszak.Content += "-" + TetelTorzs.Teljidoszakig;
                }

                // Tételek feltöltése
                List<Ixnenex.Model.BeolvSzamlakTetel> tetelek = new();

                // Items come from the same source as the header. On the previous-year path the
                // database name is known to be non-empty, because the header could only be found
                // when it was.
                if (!ElozoEv)
                {
                    tetelek = _context.BeolvSzamlakTetel.Where(x => x.BeolvSzamlakId == TetelTorzs.BeolvSzamlakId).ToList();
                }
                else
                {
                    tetelek = _context.Database.SqlQuery<Ixnenex.Model.BeolvSzamlakTetel>("SELECT * FROM [" + Lekerdezes_AfaBevallas.elozo_ev_database.Replace("]", "]]") + "].dbo.BeolvSzamlakTetel WHERE BeolvSzamlakId = @p0", beolv_szlak_id).ToList();
                }

                int i = 1;
                bool elolegJelSet = false;
                // The loop stops at the first item whose Elolegjel is 1 or 2. A 1 relabels the
                // invoice, and a 2 shows the watermark with the 1-based row number held in i; a 2
                // on the third item gives "az 3 sornál".
                foreach (var item in tetelek)
                {
                    if (item.Elolegjel == 1)
                    {
                        szla_tip.Content = "ELŐLEG SZÁMLA";
                        ElolegJelInfo.Visibility = Visibility.Visible;
                        elolegJelSet = true;
                        break; // Első valós találat után kilépünk
                    }
                    else if (item.Elolegjel == 2)
                    {
                        ElolegJel.Visibility = Visibility.Visible;
                        ElolegJelInfo.Visibility = Visibility.Visible;
                        elolegJelSet = true;
                        ElolegJelText.Text = $"Vízjel: Végszámla jelölés az {i} sornál";
                        break;
                    }
                    i++;
                }

                // Ha nem volt semmi ilyen érték, elrejtjük újra
                if (!elolegJelSet)
                {
                    ElolegJel.Visibility = Visibility.Hidden;
                    ElolegJelInfo.Visibility = Visibility.Hidden;
                }

                tetelekDataGrid.ItemsSource = tetelek;

                // Builds one row per Adokulcs value: two items at the same rate with net amounts
                // of 100 and 200 give a single row with 300. BruttoDev sums Bruttoar, while the
                // other three sums use the HUF fields.
                List<Adoossz> osszesit = tetelek.GroupBy(x => x.Adokulcs).Select(g => new Adoossz
                {
                    Adokulcs = g.Key,
                    Nettoarhuf = g.Sum(x => x.Nettoarhuf),
                    Adoertekhuf = g.Sum(x => x.Adoertekhuf),
                    Bruttoarhuf = g.Sum(x => x.Bruttoarhuf),
                    BruttoDev = g.Sum(x => x.Bruttoar)
                }).ToList();

                // The grand-total row is appended last; its label sits in the Adokulcs column, so
                // that column mixes rates and text.
                osszesit.Add(new Adoossz
                {
                    Adokulcs = "Mindösszesen:",
                    Nettoarhuf = tetelek.Sum(x => x.Nettoarhuf),
                    Adoertekhuf = tetelek.Sum(x => x.Adoertekhuf),
                    Bruttoarhuf = tetelek.Sum(x => x.Bruttoarhuf),
                    BruttoDev = tetelek.Sum(x => x.Bruttoar)
                });

                OsszesitDataGrid.ItemsSource = osszesit;
            }
        }

        private void Window_Closed(object? sender, EventArgs e)
        {
            // Clears the static flag in MainWindow when this window closes.
            MainWindow.BeolvSzamlakOpen = false;
        }

        private void Nyomtat_Click(object sender, RoutedEventArgs e)
        {
            // The print reads the invoice header from the context's Local, so the invoice is loaded into it.
            _context.BeolvSzamlak.Find(beolv_szlak_id);
            try
            {
                // The print window works on this window's context, so it depends on that context
                // not yet being disposed.
                Beolvasas_Szamlakep bizonylat = new Beolvasas_Szamlakep(_context, beolv_szlak_id, "")
                {
                    ShowInTaskbar = true,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };

                bizonylat.Show();
            }
            catch
            {
                CustomMessageBox.ShowOK("FONTOS!!! Két Micrisoft összetevőt kell telepítenem a nyomtatási kép betöltéséhez. A program először letölti a telepítőket majd elindítja azokat egymás után. Mind a két telepítőnél el kell fogadni a liszensz feltételeket (az összetevők ingyenesek). A liszensz feltételeket (mind a két telepítőnél)a telepítő második kérenyőjén tudja elfogadni a: <I accept the terms int the license agreement> lehetőség kiválasztásával. Miután kész a telepítés kérem, hogy zárja be a programot majd a következő megnyitásnál működni fog a nyomtatási kép.", String.Empty, "Rendben");

                try
                {
                    // Installers go to the Ixnenex\Extract folder under the local application data
                    // folder.
                    string solutionPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                    // Letölti a nyomtatási képhez szükséges telepítőket
                    using (WebClient client = new WebClient())
                    {
                        string app_frissit_sqlsys = Path.Combine(solutionPath + "\\Ixnenex", "Extract", "SQLSysClrTypes.msi");
                        string app_frissit_reportv = Path.Combine(solutionPath + "\\Ixnenex", "Extract", "ReportViewer.msi");

                        // Old copies are deleted so the new downloads replace them. The downloads
                        // block the UI thread, and any failure in deleting, downloading or
                        // installing ends in the catch below.
                        if (File.Exists(app_frissit_sqlsys))
                        {
                            File.Delete(app_frissit_sqlsys);
                        }

                        if (File.Exists(app_frissit_reportv))
                        {
                            File.Delete(app_frissit_reportv);
                        }

                        client.DownloadFile("https://downloads.example/SQLSysClrTypes.msi", app_frissit_sqlsys);
                        client.DownloadFile("https://downloads.example/ReportViewer.msi", app_frissit_reportv);
                    }

                    DirectoryInfo dir = new DirectoryInfo(Path.Combine(solutionPath + "\\Ixnenex", "Extract"));

                    // SQLSysClrTypes is installed before ReportViewer, and each call waits for
                    // msiexec to exit, so the two setups never overlap.
                    SetupSQLSysClr(dir.ToString());

                    SetupReportV(dir.ToString());
                }
                catch
                {
                    CustomMessageBox.ShowOK("Nem találom a frissítőt!", String.Empty, "Rendben");
                }
            }
        }

        /// <summary>
        /// Runs msiexec /i on the installer in the given folder, quoting the path so spaces
        /// survive. It blocks until msiexec exits and does not check the exit code.
        /// </summary>
        public static void SetupSQLSysClr(string path)
        {
            string argument = "/i \"" + Path.Combine(path, "SQLSysClrTypes.msi") + "\"";

            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.Arguments = argument;
            startInfo.FileName = "msiexec";
            startInfo.CreateNoWindow = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo = startInfo;
            process.Start();
            process.WaitForExit();
        }

        /// <summary>
        /// Same steps as SetupSQLSysClr, but for ReportViewer.msi.
        /// </summary>
        public static void SetupReportV(string path)
        {
            string argument = "/i \"" + Path.Combine(path, "ReportViewer.msi") + "\"";

            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.Arguments = argument;
            startInfo.FileName = "msiexec";
            startInfo.CreateNoWindow = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo = startInfo;
            process.Start();
            process.WaitForExit();
        }

        /// <summary>
        /// The context is disposed before base.OnClosed raises the Closed event, so Closed handlers
        /// run after the context is gone.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            _context.Dispose();
            base.OnClosed(e);
        }
    }
}
