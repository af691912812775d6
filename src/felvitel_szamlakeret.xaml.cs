/*
 * Lets the user map general-ledger accounts (Fokonyv rows) to balance-sheet or income-statement
 * lines, to tax groups and to a secondary group, and lets them view account postings and tax rows
 * beside that work. The constructor styles the window and fills the account and tax combo boxes.
 * Loaded starts a worker, and the worker's completion handler seeds or rebuilds the Fokonyv table
 * before binding the main grid. After that the user maps rows by double clicks and buttons, or all
 * at once with a rule set based on account prefixes and name keywords. Every change is saved
 * through the one shared _context, which is disposed when the window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Application = System.Windows.Application;
using Ixnenex.Model;

namespace Ixnenex
{
    public partial class Felvitel_szamlakeret : System.Windows.Window
    {
        /// <summary>
        /// Bound view model. Only FontSize is set here, from the static UserPreferences.BetuMeret,
        /// when the constructor runs.
        /// </summary>
        public Model.ViewModel viewModel { get; set; }

        /// <summary>
        /// Fixed list of tax codes with names, shared by every instance of the window. It is the
        /// full source for both Csoport combo boxes and the base that their text filters search, so
        /// narrowing a box never removes entries from this list. The chosen string is stored as it
        /// is in Fokonyv.Csoport or CsoportMasodlagos. The last entry has no numeric code.
        /// </summary>
        public static readonly List<string> AdokList = new List<string>
        {
            "101-Társasági adó",
            "103-Személyi jövedelemadó",
            "104-Általános forgalmi adó",
            "115-Egyszerűsített vállalkozói adó",
            "119-Rehabilitációs hozzájárulás",
            "124-Egészségbiztosítási Alapot megillető bevételek",
            "125-Nyugdíjbiztosítási alapot megillető bevételek",
            "138-Késedelmi pótlék",
            "146-Játékadó",
            "149-Munkáltatói táppénz hozzájárulás",
            "151-Szociálpolitikai menetdíj-támogatás",
            "152-Egészségügyi hozzájárulás",
            "168-NAV Állami kezességbeváltás megtérülése bevételi számla",
            "182-Szakképzési hozzájárulás",
            "184-Innovációs járulék",
            "187-Korkedvezmény-biztosítási járulék",
            "188-Egészségbiztosítási és munkaerőpiaci járulék",
            "190-Kifizetőt terhelő ekho",
            "191-Magánszemélyt terhelő ekho",
            "193-Nyugd. vagy járulékfiz. felsőhatár túllépés esetén fiz. ekho",
            "194-Ekho különadó",
            "197-EGT államban biztosított személytől levont ekho",
            "200-Biztosítási adó",
            "202-Hitelintézeti járadék",
            "211-Egyéb kötelezettségek",
            "214-Átlagadó",
            "215-Bírság, mulasztási bírság és önellenőrzési pótlék",
            "218-Baleseti adó",
            "219-NAV Adókártya kiadáshoz kapcs. igazg. szolgáltatási díj",
            "221-Eljárási illetékhez kapcsolódó befizetések",
            "222-Gépjármű vagyonszerzési illeték",
            "232-Energia ágazat befizetései",
            "234-2010. évtől érvényes gyógyszertár szolidarítási díj",
            "239-Egyszerűsített fogl-ból eredő szocho befizetés",
            "241-Cégautóadó",
            "243-Gy.forg.gyógyszertárban forg.,közfin.gyógyszerek utáni befiz",
            "244-Gy.nagyker. gy.tárak r.ért. közfin.gyógyszerek utáni befiz",
            "246-Gyógyszer ismertetés utáni befizetések",
            "247-Gyógyászati segédeszköz ismertetés utáni befizetések",
            "248-Gyógyszertámogatás-többlet sávos kockázatvis.eredő befiz.",
            "258-Szociális hozzájárulási adó",
            "259-Kulturális adó",
            "283-Gyógyszerforg. közfin.gy.u.kieg. befiz.",
            "288-Kisadózó vállalkozások adója",
            "289-Kisvállalati adó",
            "290-Személyi jövedelemadó (magánszemélyektől levont)",
            "291-Ny. alapot megillető bevételek (magánszemélyektől levont)",
            "293-Eb.és munkaerő-piacijárulék (magánszemélyektől levont)",
            "295-Tűzvédelmi hozzájárulás",
            "296-Közművezeték adó",
            "299-Elektronikus Fizetési és Elszám. Rsz elszámolási számla",
            "300-NAV Reklámadó bevételi számla",
            "301-Jogosulatlanul igénybevett lakás ép.kedvezmény és pótléka",
            "303-Külf.váll.bizt.köt.járó jogv.foglalk.nem mnyp tag u jár.bef.",
            "305-Magánszem. jogvisz.megszünéséhez kapcs.egyes jöv.különadója",
            "310-NAV Turizmusfejlesztési hozzájárulás bevételi számla",
            "312-Elektronikus bírósági eljárási illeték",
            "313-Forgalmazó és befektetési alap különadója",
            "314-Pénzügyi tranzakciós illeték",
            "316-Pénzügyi szervezetek különadója",
            "339-Környezetterhelési díj",
            "345-Távközlési adó",
            "351-NGM Szakmai költségvetési fejezeti alszámla (Pénztárgép)",
            "352-Egyedi támogatás",
            "356-Egyéb vállalati támogatás",
            "361-Szakmai ktgvetési fejezeti alszla - Nemzeti agrártámogatás",
            "368-NAV Állami kezességbeváltás folyósítási számla",
            "379-Fejezeti alszla - NAV (Kisforgalmú gyógyszertárak műk.tám.)",
            "406-TB járulék mszem, ősterm, egyéni vállalk, kifiz terh köt",
            "407-Biztosítottaktól levont társadalombiztosítási járulék",
            "408-Egészségügyi szolgáltatási járulék",
            "410-NAV Belföldi gépjárműadó bevételi számla",
            "412-Hitelintézetek járványügyi helyzettel összefüggő különadója",
            "413-NAV Kiskereskedelmi adó",
            "414-NAV EKAER szám lezárását követő bejelentés módosítási pótlék",
            "415-EKAER bejel. köt. nem előír. telj miatt kiszabott mul. bírs.",
            "416-NAV Bevándorlási különadó bevételi számla",
            "418-Bírósági határozatban megállapított eljárási illeték",
            "419-NAV Gyógyszergyártók külön- és extraprofitadója bev. számla",
            "420-NAV Szén-dioxid kvóta adó bevételi számla",
            "421-NAV Élelmiszerlánc felügyeleti díj bevételi számla",
            "481-NAV Légitársaságok hozzájárulása bevételi számla",
            "488-Kifizető ált kisadózó vállalk-nak juttatott bev ut adó",
            "498-Társasági adó bevételek euró",
            "499-Társasági adó bevételek amerikai dollár",
            "521-Illeték",
            "703-Civil kedvezményezetti SZJA 1% felajánlás",
            "901-Vámbevétel",
            "902-Importtermék általános forgalmi adó",
            "909-Hulladékgazdálkodással kapcs. jog. igénybevett tám. visszaf.",
            "910-Uniós vámbevételek",
            "911-Külföldi gépjárműadó",
            "912-Vámletét",
            "914-Regisztrációs adó",
            "916-Külföldi rendszámú járművek adóbírság",
            "918-NAV Szabálysértési bírság bevételi számla",
            "920-Környezetvédelmi termékdíj adó",
            "922-Értékesítési bevétel",
            "923-NAV Népegészségügyi termékadó",
            "924-NAV Gazdálkodó szervezetek á. befiz.termékdíj visszaigénylés",
            "941-NAV Üzemanyag energiatermékek jövedéki adója",
            "942-Egyéb termékek jövedéki adója",
            "944-Bérfőzési szeszadó",
            "945-Jövedéki letétek",
            "946-Dohánygyártmány jövedéki adó",
            "947-Dohánygyártmány ÁFA",
            "950-NAV Villamos energ földgáz szén energ term jövedéki adója",
            "953-Fémkereskedelmi bírság",
            "954-Fémkereskedelmi letétek",
            "956-Import jövedéki adó",
            "957-Közigazgatási bírság",
            "958-Készpénzellenőrzési bírság",
            "959-Pénzmosás elleni bírság",
            "960-Jövedéki gyorsított eljárársban kiszabott bírság",
            "961-Bérfőzési szeszadó",
            "963-OLAF ellenőrzéssel kapcsolatos közigazgatási bírság",
            "999-Vám- és adóbírság, kamat",
            "Helyi adó"
        };

        /// <summary>
        /// Supplies the style dictionary name and the colour resource keys that the constructor
        /// reads.
        /// </summary>
        private UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Used once per window. Its DoWork does nothing, so it only moves the loading code into
        /// RunWorkerCompleted. That handler later unsubscribes from the worker and disposes it.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// One Entity Framework context for the whole life of the window. The Fokonyv objects shown
        /// in the grids are tracked by it, so changing their properties and then calling
        /// SaveChanges writes them to the database. OnClosed disposes it.
        /// </summary>
        private Context _context;
        /// <summary>
        /// Distinct Mérlegsor names, loaded once after startup. ComboBoxMerlegSor receives filtered
        /// copies of this list. Every filter starts from this full list, and it is restored before
        /// a row's own value is selected.
        /// </summary>
        private List<string> adat = new List<string>();
        /// <summary>
        /// Set while TextBox_TextChanged writes the lowercased text back into the Csoport editor.
        /// The TextChanged event raised by that write sees the flag and returns at once instead of
        /// filtering a second time.
        /// </summary>
        private bool isInternalChange = false;
        /// <summary>
        /// The same guard as isInternalChange, kept separately for the secondary ComboBoxCsoport1
        /// editor so that the two editors never block each other.
        /// </summary>
        private bool isInternalChange1 = false;
        /// <summary>
        /// The last non-null Mérlegsor selection. Filtering replaces ItemsSource and can leave
        /// SelectedItem null, but this value stays. ButtonUpEsemeny writes it into MerlegO.
        /// </summary>
        private string ComboBoxMerlegSor_selectedItem = "";
        /// <summary>
        /// Becomes true after a click on the arrow buttons of the grid's vertical scrollbar. A
        /// double click that follows then does no mapping, and the flag is cleared at the end of
        /// that handler.
        /// </summary>
        private bool scroll_tortent = false;

        /// <summary>
        /// Opens the help video window in Segitseg_Click.
        /// </summary>
        private WebBrowserManager _webBrowserManager;

        /// <summary>
        /// Builds the window in a fixed order: the context and browser manager first, then the XAML
        /// tree, then the sizing, the caption button handlers, the style resources and finally the
        /// two lookup combo boxes. The database lookups in this constructor run synchronously on
        /// the UI thread before the window is shown.
        /// </summary>
        public Felvitel_szamlakeret()
        {
            // The connection string comes from the static Felvitel_Cegek.Connstring, so the window
            // works on whatever database that property points to at the moment it opens.
            _context = new Context(Felvitel_Cegek.Connstring);
            _webBrowserManager = new WebBrowserManager();

            InitializeComponent();

            // The size is a share of the primary screen. On a 1920 by 1080 screen the window
            // becomes 1824 pixels wide and 864 pixels high.
            this.Width = SystemParameters.PrimaryScreenWidth * 0.95;
            this.Height = SystemParameters.PrimaryScreenHeight * 0.8;

            // Minimizes the window. The maximize button below switches between maximized and
            // normal size.
            MinimizeButton.Click += (s, e) => WindowState = WindowState.Minimized;

            // Switches between Normal and Maximized. The second handler added below runs after
            // this one, so it sees the new state.
            MaximizeButton.Click += (s, e) =>
            {
                if (WindowState == WindowState.Normal)
                    WindowState = WindowState.Maximized;
                else
                    WindowState = WindowState.Normal;
            };
            // Chooses the icon from the state the first handler has just set: NagyMeret while
            // maximized, NagyMeret1 otherwise. It also makes the minimize button visible and sets
            // the margin of wingombok to zero.
            MaximizeButton.Click += (a, b) =>
            {
                MaxImage.Source = WindowState == WindowState.Maximized ? new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                MinimizeButton.Visibility = Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);
            };

            // Replaces all merged dictionaries with the single style dictionary named by
            // userPrefs.WindowStilus. This must happen before the FindResource call below, which
            // throws if the colour key cannot be found in the loaded resources.
            ResourceDictionary resources = new ResourceDictionary();
            resources.Source = new Uri($"/Ixnenex;component/Styles/{userPrefs.WindowStilus}.xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(resources);

            // Dynamic resource references. The border and the title bar follow the brush stored
            // under the userPrefs.Alapszin key, including later changes to that resource.
            windowsborder.SetResourceReference(BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(BackgroundProperty, userPrefs.Alapszin);

            // A WindowButtonStyle létrehozása
            Style WindowButtonStyle = new Style(typeof(Button), CloseButton.Style);
            // Mouse-over trigger: while the pointer is over a window button, the button's
            // background becomes the brush found under userPrefs.VilagosAlaszin. The new style is
            // based on CloseButton's current style, so every other setter of that style carries
            // over.
            Trigger st = new Trigger()
            {
                Property = UIElement.IsMouseOverProperty,
                Value = true
            };
            Setter bgcolor = new Setter()
            {
                Property = BackgroundProperty,
                Value = FindResource(userPrefs.VilagosAlaszin)
            };
            st.Setters.Add(bgcolor);
            WindowButtonStyle.Triggers.Add(st);

            // All three caption buttons share the one derived style, including CloseButton, whose
            // earlier style is the base of the new one.
            MinimizeButton.Style = WindowButtonStyle;
            MaximizeButton.Style = WindowButtonStyle;
            CloseButton.Style = WindowButtonStyle;

            viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };

            // From here on only critical data-binding trace messages are written. The switch is
            // static, so lower-level binding warnings are suppressed for the whole application,
            // not just for this window.
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Critical; 


            //itt van a fokok
            var fokok = _context.Fok
                .Where(a => a.fk.Substring(0, 2) == "46")
                .Select(a => new FokDisplay
                {
                    Fk = a.fk,
                    FkDisplay = a.fk + " - " + a.fkn
                })
                .OrderBy(x => x.Fk)
                .ToList();

            // Only Fok accounts whose first two characters are 46 are listed, sorted by number.
            // For account 4621 the box stores 4621 as its value and shows "4621 - " followed by
            // the account name. The path strings must match the property names of FokDisplay.
            FkCmb.ItemsSource = fokok;
            FkCmb.SelectedValuePath = "Fk";
            FkCmb.DisplayMemberPath = "FkDisplay";

            //itt vannak az adók
            List<string> megnevezesList = _context.AdoTetel
                .Select(a => a.Megnevezes)
                .Distinct()
                .OrderBy(m => m)
                .ToList();

            // The Megnevezes values from AdoTetel are made distinct and sorted. The literal
            // "Összes adó" is placed at index 0, and AdoCmb_SelectionChanged treats it as the
            // choice that shows every row, so the two strings must stay identical.
            megnevezesList.Insert(0, "Összes adó");
            AdoCmb.ItemsSource = megnevezesList;

            // The worker is created and wired here and started from Window_Loaded. Its completion
            // handler does the actual loading.
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Starts the worker only when it is not already running, because RunWorkerAsync on a busy
        /// BackgroundWorker throws.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Does no work, so the worker completes at once. RunWorkerCompleted, which is raised on
        /// the UI thread, then carries all the loading.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
        }

        /// <summary>
        /// Prepares the Fokonyv table and then binds the window's controls. If Fokonyv is empty, it
        /// is seeded from Fok, or from FokIdeigl when Fok is empty as well. If Fokonyv already has
        /// rows and Fok is not empty, Fokonyv is compared with Fok and AdatAtsorolas and rebuilt
        /// when they differ. Afterwards the grid, the combo box sources and the Mérlegsor name list
        /// are filled, and the worker is released.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //akkor keszit fokonyi szamlakat
            if (_context.Fokonyv.Count() == 0) //ha nics korabban ilyen szamlaszamla a szamlakeretben
            {
                // Seeding copies the number and name of every Fok row, with Tipus 1 and no
                // mapping, and all rows are written with a single SaveChanges. If Fok and
                // FokIdeigl are both empty, nothing is seeded and the grid stays empty.
                if (_context.Fok.Count() > 0)// akkor töltjuk be a fokbol
                {
                    List<Fokonyv> fon = new List<Fokonyv>();
                    foreach (var item in _context.Fok)
                    {
                        Fokonyv tmp = new Fokonyv()
                        {
                            Fokszam = item.fk,
                            Foknev = item.fkn,
                            Tipus = 1
                        };
                        fon.Add(tmp);
                    }
                    _context.Fokonyv.AddRange(fon.OrderBy(x => x.Fokszam));
                    _context.SaveChanges();
                }
                else if (_context.FokIdeigl.Count() > 0)// különben a fokideiglenes táblából
                {
                    // The same copy as above, taken from FokIdeigl. It is reached only when Fok
                    // has no rows.
                    List<Fokonyv> fon = new List<Fokonyv>();
                    foreach (var item in _context.FokIdeigl)
                    {
                        Fokonyv tmp = new Fokonyv()
                        {
                            Fokszam = item.fk,
                            Foknev = item.fkn,
                            Tipus = 1
                        };
                        fon.Add(tmp);
                    }
                    _context.Fokonyv.AddRange(fon.OrderBy(x => x.Fokszam));
                    _context.SaveChanges();
                }
            }
            else if(_context.Fok.Count()>0)
            {
                //itt probalja a Fok es az AdatAtsorolas tablat osszevetni a Fokonyv tablaval.
                var fokonyvDifferences = _context.Database.SqlQuery<int>(@"
WITH AdatAtsorolasUnion AS (
    SELECT Tfk AS fk
    FROM AdatAtsorolas 
    WHERE Cel = 1
    GROUP BY Tfk    
    UNION    
    SELECT Kfk AS fk
    FROM AdatAtsorolas 
    WHERE Cel = 1
    GROUP BY Kfk
)
SELECT
    --'Fok sorok, amik nincsenek a Fokonyv-ben' AS Ellenorzes,
    COUNT(*) AS Darabszam
FROM Fok f
LEFT JOIN Fokonyv fk ON f.fk = fk.Fokszam
WHERE fk.Fokszam IS NULL
UNION ALL
SELECT
    --'AdatAtsorolas sorok, amik nincsenek a Fokonyv-ben' AS Ellenorzes,
    COUNT(*) AS Darabszam
FROM AdatAtsorolasUnion a
LEFT JOIN Fokonyv fk ON a.fk = fk.Fokszam
WHERE fk.Fokszam IS NULL
UNION ALL
SELECT
    --'Fokonyv sorok, amik nincsenek sem a Fok-ban, sem az AdatAtsorolas-ban' AS Ellenorzes,
    COUNT(*) AS Darabszam
FROM Fokonyv fk
LEFT JOIN Fok f ON fk.Fokszam = f.fk
LEFT JOIN AdatAtsorolasUnion a ON fk.Fokszam = a.fk
WHERE f.fk IS NULL AND a.fk IS NULL

").ToList();
                // The query returns three counts in this order: Fok accounts missing from Fokonyv;
                // accounts named as Tfk or Kfk in AdatAtsorolas rows with Cel = 1 that are missing
                // from Fokonyv; and Fokonyv accounts found in neither source. Any count above zero
                // marks the table as out of date, so counts of 0, 2 and 0 still start the rebuild.
                var LocFokonyvDiffer = false;
                foreach(var x in fokonyvDifferences)
                {
                    if (x > 0)
                    { 
                        // ha nem egyeznek akkor csiner egy ujat
                        LocFokonyvDiffer = true;
                    }

                }
                // The rebuild is one SQL batch. It fills a temporary table with three sets of
                // rows, and UNION merges rows that are fully identical. Fokonyv is then truncated
                // and refilled from the temporary table in account order. Example: Fokonyv holds
                // 311 (mapped) and 999, Fok holds 311 and 466, and AdatAtsorolas names 384.
                // Afterwards 311 keeps its mapping, 466 and 384 arrive unmapped, and 999 is gone.
                if (LocFokonyvDiffer)
                { 
                    try
                    {
                        //csinalja a fokonyv sorokat ami ugyus
                        _context.Database.ExecuteSqlCommand(@"
WITH AdatAtsorolasUnion AS (
    SELECT Tfk AS fk, Tfkn AS fkn 
    FROM AdatAtsorolas 
    WHERE Cel = 1 
    GROUP BY Tfk, Tfkn     
    UNION ALL     
    SELECT Kfk AS fk, Kfkn AS fkn 
    FROM AdatAtsorolas 
    WHERE Cel = 1 
    GROUP BY Kfk, Kfkn
)
SELECT f.FokonyvId, f.Fokszam, f.Foknev, f.Tipus, f.Csoport, f.MerlegsorO, f.MerlegO, f.MerlegKod, f.Athelyezes, f.CsoportMasodlagos
INTO #TempFokonyv
FROM Fokonyv f
INNER JOIN Fok fk ON f.Fokszam = fk.fk
UNION
SELECT NULL AS FokonyvId, fk.fk AS Fokszam, fk.fkn AS Foknev, 1 AS Tipus, NULL AS Csoport, NULL AS MerlegsorO, NULL AS MerlegO, NULL AS MerlegKod, NULL AS Athelyezes, NULL AS CsoportMasodlagos
FROM Fok fk
LEFT JOIN Fokonyv f ON fk.fk = f.Fokszam
WHERE f.Fokszam IS NULL 
UNION
SELECT 
    f.FokonyvId, 
    COALESCE(f.Fokszam, a.fk) AS Fokszam, 
    COALESCE(f.Foknev, a.fkn) AS Foknev, 
    1 AS Tipus, 
    f.Csoport, 
    f.MerlegsorO, 
    f.MerlegO, 
    f.MerlegKod, 
    f.Athelyezes,
    f.CsoportMasodlagos
FROM AdatAtsorolasUnion a
LEFT JOIN Fokonyv f ON a.fk = f.Fokszam
order by f.Fokszam

TRUNCATE TABLE Fokonyv

INSERT INTO Fokonyv (Fokszam, Foknev, Tipus, Csoport, MerlegsorO, MerlegO, MerlegKod, Athelyezes, CsoportMasodlagos)
SELECT Fokszam, Foknev, Tipus, Csoport, MerlegsorO, MerlegO, MerlegKod, Athelyezes, CsoportMasodlagos
FROM #TempFokonyv order by Fokszam

DROP TABLE #TempFokonyv

                        ");
                        // Shown after a successful rebuild, because the newly added accounts have
                        // no Mérlegsor yet and the user has to map them.
                        CustomMessageBox.ShowOK("Vannak változások. Kérem, hogy készítse el a mérlegsorok megfeleltetését.", "", "Értem");
                    }
                    catch
                    {
                        // Any exception from the batch ends up here. The user sees a message, and
                        // loading continues with whatever the table holds at that point.
                        CustomMessageBox.ShowOK("Nem tudtam a már elkészült megfeleltetést átvezetni.", "", "Értem");
                    }
                    
                }



            }
            // The default view used throughout the window: every account except those whose number
            // contains 491 and whose lowercased name contains "nyit", ordered by number. So 4911
            // with a name starting "Nyitó" is hidden, while 4911 with any other name is shown.
            tetelekDataGrid.ItemsSource = _context.Fokonyv.Where(x =>!(x.Fokszam.Contains("491") && x.Foknev.ToLower().Contains("nyit"))).OrderBy(y => y.Fokszam).ToList();
            // Both Csoport combo boxes start with the full static list. Their text filters later
            // replace ItemsSource with filtered copies.
            ComboBoxCsoport.ItemsSource = ComboBoxCsoport1.ItemsSource = AdokList;
            // Distinct non-empty MerlegO values of Tipus 1 rows in FokonyviSzamlak, each ordered
            // by the smallest account number that uses it. A line used by accounts 119 and 311
            // sorts at position 119. The same list feeds both the Mérlegsor and the Áthelyezés
            // combo box.
            adat = _context.Database.SqlQuery<string>("SELECT MerlegO FROM FokonyviSzamlak where MerlegO <> '' and Tipus = 1  Group by MerlegO order by Min(Fokszam)").ToList();
            ComboBoxMerlegSor.ItemsSource = adat;
            ComboBoxAthelyezes.ItemsSource = adat;
            // Registered with handledEventsToo set to true, so typed characters reach the filter
            // even after the combo box's own text box has marked the input as handled.
            ComboBoxMerlegSor.AddHandler(PreviewTextInputEvent, new TextCompositionEventHandler(EditableTextBox_PreviewTextInput), true);
            // Hides the progress indicator once the grid and all the lists are filled.
            betoltProgres.Visibility = Visibility.Hidden;
            // Removes the handlers and disposes the worker, so the loading above runs only once
            // per window.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
        }

        /// <summary>
        /// The editable text box exists only after the template has been applied. It is therefore
        /// looked up here by its standard template part name. If the template has no such part, no
        /// filter is attached.
        /// </summary>
        private void ComboBoxCsoport_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox textBox = ComboBoxCsoport.Template.FindName("PART_EditableTextBox", ComboBoxCsoport) as TextBox;
            if (textBox != null)
            {
                textBox.TextChanged += TextBox_TextChanged;
            }
        }

        /// <summary>
        /// Filters the Csoport list as the user types. The text is lowercased and searched for as a
        /// substring in each lowercased AdokList entry, the dropdown is opened, and the lowercased
        /// text is written back with the caret at the end. Example: typing ÁFA gives "áfa", which
        /// keeps "947-Dohánygyártmány ÁFA" among the matches. Writing Text raises this event again,
        /// and isInternalChange stops that second run.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox == null)
                return;

            // Ha belső változás, akkor nem csinál semmit
            if (isInternalChange)
                return;

            try
            {
                // Filter alkalmazása – itt a teljes szöveg használata illetve .ToLower() a kis-nagybetű nem érzékenység miatt
                string filter = txtBox.Text.ToLower();
                // Frissítjük a rendszer listáját szűrővel
                var filteredList = AdokList.Where(item => item.ToLower().Contains(filter)).ToList();
                // A new list is assigned every time, so AdokList itself is never narrowed. Empty
                // text matches every entry.
                ComboBoxCsoport.ItemsSource = filteredList;
                ComboBoxCsoport.IsDropDownOpen = true;

                // The lowercased text replaces what the user typed, so the box always shows
                // lowercase. The flag is cleared right away so that the next keystroke filters
                // again.
                isInternalChange = true;
                txtBox.Text = filter;
                txtBox.SelectionStart = txtBox.Text.Length;
                isInternalChange = false;
            }
            catch (Exception a)
            {
                // An exception during filtering is shown to the user instead of leaving the event
                // handler.
                CustomMessageBox.ShowOK(a.Message,"","Rendben");
            }
        }

        /// <summary>
        /// The same hookup as ComboBoxCsoport_Loaded, done for the secondary group combo box.
        /// </summary>
        private void ComboBoxCsoport_Loaded1(object sender, RoutedEventArgs e)
        {
            TextBox textBox = ComboBoxCsoport1.Template.FindName("PART_EditableTextBox", ComboBoxCsoport1) as TextBox;
            if (textBox != null)
            {
                textBox.TextChanged += TextBox_TextChanged1;
            }
        }

        /// <summary>
        /// The same filter as TextBox_TextChanged, applied to ComboBoxCsoport1 and guarded by that
        /// box's own flag.
        /// </summary>
        private void TextBox_TextChanged1(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox == null)
                return;

            // Ha belső változás, akkor nem csinál semmit
            if (isInternalChange1)
                return;
            try
            {
                // Filter alkalmazása – itt a teljes szöveg használata illetve .ToLower() a kis-nagybetű nem érzékenység miatt
                string filter = txtBox.Text.ToLower();
                // Frissítjük a rendszer listáját szűrővel
                var filteredList = AdokList.Where(item => item.ToLower().Contains(filter)).ToList();
                ComboBoxCsoport1.ItemsSource = filteredList;
                ComboBoxCsoport1.IsDropDownOpen = true;

                isInternalChange1 = true;
                txtBox.Text = filter;
                txtBox.SelectionStart = txtBox.Text.Length;
                isInternalChange1 = false;
            }
            catch (Exception a)
            {
                CustomMessageBox.ShowOK(a.Message, "", "Rendben");
            }
        }

        /// <summary>
        /// Filters the Mérlegsor list before a typed character reaches the text box. This is a
        /// preview event, so the text box still holds the old text, and the new character is
        /// appended to form the filter. With "Eszk" in the box and "ö" typed, the filter is
        /// "Eszkö". Matching is a case-insensitive ordinal substring search over the full adat
        /// list.
        /// </summary>
        private void EditableTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox == null)
                return;

            // The handler is attached to the ComboBox itself, so the inner text box is found
            // through the template on each keystroke. Without it, nothing is filtered.
            var textBox = comboBox.Template.FindName("PART_EditableTextBox", comboBox) as TextBox;
            if (textBox == null)
                return;

            // Leaving Handled false lets the character continue into the text box, so the user's
            // typing is not lost.
            e.Handled = false;

            string filter = textBox.Text + e.Text;
            var filteredItems = this.adat.ToList();
            if (!string.IsNullOrEmpty(filter))
            {
                filteredItems = filteredItems
                    .Where(item => item.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                    .ToList();
            }

            // Replacing ItemsSource can clear the selection. This is why the last chosen line is
            // also kept in ComboBoxMerlegSor_selectedItem.
            comboBox.ItemsSource = filteredItems;
            comboBox.IsDropDownOpen = true;
            // Moves the caret to the end of the current text before the new character is inserted.
            textBox.Select(textBox.Text.Length, 0);
            // The filter is empty only when both the text and the input are empty. The selection
            // is then cleared explicitly.
            if (string.IsNullOrEmpty(filter))
            {
                comboBox.SelectedItem = null;
                comboBox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Stores the last non-null selection. When SelectedItem becomes null because ItemsSource
        /// changed, the stored value stays as it was.
        /// </summary>
        private void ComboBoxMerlegSor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox.SelectedItem != null)
            {
                ComboBoxMerlegSor_selectedItem = comboBox.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// Maps the whole Fokonyv table using ordered rules, after a yes/no confirmation. The rules
        /// match account number prefixes and keywords in the uppercased account name. Each rule
        /// sets MerlegsorO, MerlegO and MerlegKod together, and the rules for 461 to 469 also set
        /// Csoport and Athelyezes. Accounts starting with 1 to 4 receive codes beginning with
        /// Msor_, and those starting with 5, 8 or 9 receive codes beginning with Eksor_. At the end
        /// the grid is reloaded so that it shows the new values.
        /// </summary>
        private void Megfeleltetes_Click(object sender, RoutedEventArgs e)
        {
            if (CustomMessageBox.ShowYesNo("Ez a művelet csak a legelső megfeleltetéshez kell (amikor még nics megadva egyetlen mérlegsor sem). A program egy alapértelmezett számlakaret számaiból kiindulva megfelelteti a mérlegsorokat. Biztosan végrehajtja ezt a műveletet?", "", "Igen", "Nem") == MessageBoxResult.No)
            {
                return;
            }
            // Name rules for the intangible-asset accounts. The comparison with "12" is a string
            // comparison done by the database: "113" and "12" are at most "12" and qualify, while
            // "121" is greater and does not. These first rules do not check MerlegO, so they
            // overwrite existing mappings. A name that matches two of them ends up with the values
            // of the later rule.
            var fones = _context.Fokonyv.Where(x => (x.Foknev.ToUpper().Contains("ALAPÍTÁS") || x.Foknev.ToUpper().Contains("ÁTSZERV")) && x.Fokszam.CompareTo("12") <= 0).ToList();
            foreach (var item in fones)
            {
                item.MerlegsorO = "4";
                item.MerlegO = "1. Alapítás-átszervezés aktivált értéke";
                item.MerlegKod = "Msor_a011";
            }
            var fones2 = _context.Fokonyv.Where(x => x.Foknev.ToUpper().Contains("KÍSÉRLET") && x.Fokszam.CompareTo("12") <= 0).ToList();
            foreach (var item in fones2)
            {
                item.MerlegsorO = "5";
                item.MerlegO = "2. Kísérlet fejlesztés aktivált értéke";
                item.MerlegKod = "Msor_k056";
            }
            var fones3 = _context.Fokonyv.Where(x => x.Foknev.ToUpper().Contains("VAGYONI") && x.Fokszam.CompareTo("12") <= 0).ToList();
            foreach (var item in fones3)
            {
                item.MerlegsorO = "6";
                item.MerlegO = "3. Vagyoni értékű jogok";
                item.MerlegKod = "Msor_v001";
            }
            var fones4 = _context.Fokonyv.Where(x => x.Foknev.ToUpper().Contains("SZELLEMI") && x.Fokszam.CompareTo("12") <= 0).ToList();
            foreach (var item in fones4)
            {
                item.MerlegsorO = "7";
                item.MerlegO = "4. Szellemi termékek";
                item.MerlegKod = "Msor_s009";
            }
            var fones5 = _context.Fokonyv.Where(x => x.Foknev.ToUpper().Contains("CÉG") && x.Fokszam.CompareTo("12") <= 0).ToList();
            foreach (var item in fones5)
            {
                item.MerlegsorO = "8";
                item.MerlegO = "5. Üzleti vagy cégérték";
                item.MerlegKod = "Msor_u006";
            }
            // Only the first row that has both IMM and ÉRTÉKH in its name is assigned. Any further
            // matches keep their current values.
            var fones6 = _context.Fokonyv.Where(x => x.Foknev.ToUpper().Contains("IMM") && x.Foknev.ToUpper().Contains("ÉRTÉKH") && x.Fokszam.CompareTo("12") <= 0).FirstOrDefault();
            if (fones6 != null)
            {
                fones6.MerlegsorO = "10";
                fones6.MerlegO = "7. Immateriális javak értékhelyesbítése";
                fones6.MerlegKod = "Msor_i004";
            }
            // This save matters for every rule below. Their MerlegO == null test runs in the
            // database, so the rows assigned above are now excluded. Rows assigned after this
            // point are not saved until the end, so the test cannot see them, and a row matching
            // several later rules ends up with the values of the last one. For example, a 463
            // account whose name contains both NYUGD and TB ends as Tb.jár., not Nyugdíj.
            _context.SaveChanges();
            // Unmapped class 12 accounts go to the real-estate line, except revaluation accounts,
            // whose name contains ÉRTÉKH. The same pattern repeats below for prefixes 13, 14 and
            // 15, each with its own line.
            var fones7 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("12") && !x.Foknev.ToUpper().Contains("ÉRTÉKH")).ToList();
            foreach (var item in fones7)
            {
                item.MerlegsorO = "12";
                item.MerlegO = "1. Ingatlanok és a kapcsolódó vagyoni értékű jogok";
                item.MerlegKod = "Msor_i010";
            }
            // The first 12 account containing ÉRTÉKH goes to the tangible-asset revaluation line
            // whether or not it is already mapped. The 13, 14 and 15 rules below do the same with
            // their own first match, so up to four accounts can share this line.
            var fones8 = _context.Fokonyv.Where(x => x.Fokszam.StartsWith("12") && x.Foknev.ToUpper().Contains("ÉRTÉKH")).FirstOrDefault();
            if (fones8 != null)
            {
                fones8.MerlegsorO = "18";
                fones8.MerlegO = "7. Tárgyi eszközök értékhelyesbítése";
                fones8.MerlegKod = "Msor_t008";
            }
            var fones9 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("13") && !x.Foknev.ToUpper().Contains("ÉRTÉKH")).ToList();
            foreach (var item in fones9)
            {
                item.MerlegsorO = "13";
                item.MerlegO = "2. Műszaki berendezések, gépek, járművek";
                item.MerlegKod = "Msor_m018";
            }
            var fones10 = _context.Fokonyv.Where(x => x.Fokszam.StartsWith("13") && x.Foknev.ToUpper().Contains("ÉRTÉKH")).FirstOrDefault();
            if (fones10 != null)
            {
                fones10.MerlegsorO = "18";
                fones10.MerlegO = "7. Tárgyi eszközök értékhelyesbítése";
                fones10.MerlegKod = "Msor_t008";
            }
            var fones11 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("14") && !x.Foknev.ToUpper().Contains("ÉRTÉKH")).ToList();
            foreach (var item in fones11)
            {
                item.MerlegsorO = "14";
                item.MerlegO = "3. Egyéb berendezések, felszerelések, járművek";
                item.MerlegKod = "Msor_e010";
            }
            var fones12 = _context.Fokonyv.Where(x => x.Fokszam.StartsWith("14") && x.Foknev.ToUpper().Contains("ÉRTÉKH")).FirstOrDefault();
            if (fones12 != null)
            {
                fones12.MerlegsorO = "18";
                fones12.MerlegO = "7. Tárgyi eszközök értékhelyesbítése";
                fones12.MerlegKod = "Msor_t008";
            }
            var fones13 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("15") && !x.Foknev.ToUpper().Contains("ÉRTÉKH")).ToList();
            foreach (var item in fones13)
            {
                item.MerlegsorO = "15";
                item.MerlegO = "4. Tenyészállatok";
                item.MerlegKod = "Msor_t021";
            }
            var fones14 = _context.Fokonyv.Where(x => x.Fokszam.StartsWith("15") && x.Foknev.ToUpper().Contains("ÉRTÉKH")).FirstOrDefault();
            if (fones14 != null)
            {
                fones14.MerlegsorO = "18";
                fones14.MerlegO = "7. Tárgyi eszközök értékhelyesbítése";
                fones14.MerlegKod = "Msor_t008";
            }

            // From here on most rules are plain prefix rules: every unmapped account starting with
            // the given digits gets the fixed line, whatever its name.
            var fones15 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("16")).ToList();
            foreach (var item in fones15)
            {
                item.MerlegsorO = "16";
                item.MerlegO = "5. Beruházások, felújítások";
                item.MerlegKod = "Msor_b041";
            }

            // Class 18 accounts whose name contains ÉRTÉKELÉSI are left out here. No later rule
            // matches them, so they stay unmapped until the user maps them.
            var fones16 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("18") && !x.Foknev.ToUpper().Contains("ÉRTÉKELÉSI")).ToList();
            foreach (var item in fones16)
            {
                item.MerlegsorO = "27";
                item.MerlegO = "8. Tartós hitelviszonyt megtestesítő értékpapír";
                item.MerlegKod = "Msor_t012";
            }

            var fones17 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("21")).ToList();
            foreach (var item in fones17)
            {
                item.MerlegsorO = "32";
                item.MerlegO = "1. Anyagok";
                item.MerlegKod = "Msor_a020";
            }

            var fones18 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("21")).ToList();
            foreach (var item in fones18)
            {
                item.MerlegsorO = "32";
                item.MerlegO = "1. Anyagok";
                item.MerlegKod = "Msor_a020";
            }

            var fones19 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("23")).ToList();
            foreach (var item in fones19)
            {
                item.MerlegsorO = "33";
                item.MerlegO = "2. Befejezetlen termelés és félkész termékek";
                item.MerlegKod = "Msor_b004";
            }

            var fones20 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("24")).ToList();
            foreach (var item in fones20)
            {
                item.MerlegsorO = "34";
                item.MerlegO = "3. Növedék-, hízó- és egyéb állatok";
                item.MerlegKod = "Msor_n003";
            }

            var fones21 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("25")).ToList();
            foreach (var item in fones21)
            {
                item.MerlegsorO = "35";
                item.MerlegO = "4. Késztermékek";
                item.MerlegKod = "Msor_k050";
            }

            // Several prefixes can share one line. Here any of 26, 27 or 28 qualifies, so both
            // 2611 and 281 become Áruk.
            var fones22 = _context.Fokonyv.Where(x => x.MerlegO == null && (x.Fokszam.StartsWith("26") || x.Fokszam.StartsWith("27") || x.Fokszam.StartsWith("28"))).ToList();
            foreach (var item in fones22)
            {
                item.MerlegsorO = "36";
                item.MerlegO = "5. Áruk";
                item.MerlegKod = "Msor_a021";
            }

            var fones23 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("31")).ToList();
            foreach (var item in fones23)
            {
                item.MerlegsorO = "39";
                item.MerlegO = "1. Követelések áruszállításból és szolgáltatásokból (vevők)";
                item.MerlegKod = "Msor_k080";
            }

            // Class 33 goes to the equity-side line for subscribed capital not yet paid in, not to
            // a receivables line like its neighbours 31, 34 and 36.
            var fones24 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("33")).ToList();
            foreach (var item in fones24)
            {
                item.MerlegsorO = "66";
                item.MerlegO = "II. JEGYZETT, DE MÉG BE NEM FIZETETT TŐKE (-)";
                item.MerlegKod = "Msor_j002";
            }

            var fones25 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("34")).ToList();
            foreach (var item in fones25)
            {
                item.MerlegsorO = "43";
                item.MerlegO = "5. Váltókövetelések";
                item.MerlegKod = "Msor_v003";
            }

            var fones26 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("36")).ToList();
            foreach (var item in fones26)
            {
                item.MerlegsorO = "44";
                item.MerlegO = "6. Egyéb követelések";
                item.MerlegKod = "Msor_e025";
            }

            // Three-digit prefixes split class 38: 381 goes to cash, while 384, 385, 386 and 389
            // go to bank deposits. Other 38 accounts are left unmapped by these rules.
            var fones27 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("381")).ToList();
            foreach (var item in fones27)
            {
                item.MerlegsorO = "55";
                item.MerlegO = "1. Pénztár, csekkek";
                item.MerlegKod = "Msor_p008";
            }

            var fones28 = _context.Fokonyv.Where(x => x.MerlegO == null && (x.Fokszam.StartsWith("384") || x.Fokszam.StartsWith("385") || x.Fokszam.StartsWith("386") || x.Fokszam.StartsWith("389"))).ToList();
            foreach (var item in fones28)
            {
                item.MerlegsorO = "56";
                item.MerlegO = "2. Bankbetétek";
                item.MerlegKod = "Msor_b002";
            }

            var fones29 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("391")).ToList();
            foreach (var item in fones29)
            {
                item.MerlegsorO = "58";
                item.MerlegO = "1. Bevételek aktív időbeli elhatárolása";
                item.MerlegKod = "Msor_b047";
            }

            var fones30 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("392")).ToList();
            foreach (var item in fones30)
            {
                item.MerlegsorO = "59";
                item.MerlegO = "2. Költségek, ráfordítások aktív időbeli elhatárolása";
                item.MerlegKod = "Msor_k064";
            }

            var fones31 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("393")).ToList();
            foreach (var item in fones31)
            {
                item.MerlegsorO = "60";
                item.MerlegO = "3. Halasztott ráfordítások ";
                item.MerlegKod = "Msor_h002";
            }

            // Equity accounts 411 to 414 and 419 each get their own equity line. Other 41 accounts
            // are not matched here.
            var fones32 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("411")).ToList();
            foreach (var item in fones32)
            {
                item.MerlegsorO = "64";
                item.MerlegO = "I. JEGYZETT TŐKE ";
                item.MerlegKod = "Msor_j001";
            }

            var fones33 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("412")).ToList();
            foreach (var item in fones33)
            {
                item.MerlegsorO = "67";
                item.MerlegO = "III. TŐKETARTALÉK";
                item.MerlegKod = "Msor_t029";
            }

            var fones34 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("413")).ToList();
            foreach (var item in fones34)
            {
                item.MerlegsorO = "68";
                item.MerlegO = "IV. EREDMÉNYTARTALÉK";
                item.MerlegKod = "Msor_e097";
            }

            var fones35 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("414")).ToList();
            foreach (var item in fones35)
            {
                item.MerlegsorO = "69";
                item.MerlegO = "V.  LEKÖTÖTT TARTALÉK";
                item.MerlegKod = "Msor_l011";
            }

            var fones36 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("419")).ToList();
            foreach (var item in fones36)
            {
                item.MerlegsorO = "73";
                item.MerlegO = "VII. ADÓZOTT EREDMÉNY";
                item.MerlegKod = "Msor_a025";
            }

            var fones37 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("451")).ToList();
            foreach (var item in fones37)
            {
                item.MerlegsorO = "95";
                item.MerlegO = "1. Rövid lejáratú kölcsönök";
                item.MerlegKod = "Msor_r014";
            }

            var fones38 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("452")).ToList();
            foreach (var item in fones38)
            {
                item.MerlegsorO = "97";
                item.MerlegO = "2. Rövid lejáratú hitelek";
                item.MerlegKod = "Msor_r013";
            }

            var fones39 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("453")).ToList();
            foreach (var item in fones39)
            {
                item.MerlegsorO = "98";
                item.MerlegO = "3.  Vevőtől kapott előlegek";
                item.MerlegKod = "Msor_v008";
            }

            var fones40 = _context.Fokonyv.Where(x => x.MerlegO == null && (x.Fokszam.StartsWith("454") || x.Fokszam.StartsWith("455"))).ToList();
            foreach (var item in fones40)
            {
                item.MerlegsorO = "99";
                item.MerlegO = "4.  Kötelezettségek áruszállításból és szolgáltatásból (szállítók)";
                item.MerlegKod = "Msor_k068";
            }

            var fones41 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("456")).ToList();
            foreach (var item in fones41)
            {
                item.MerlegsorO = "100";
                item.MerlegO = "5.  Váltótartozások";
                item.MerlegKod = "Msor_v004";
            }

            // Tax liability rules. Besides the line, each sets Csoport to a short group label and
            // Athelyezes to 6. Egyéb követelések. Accounts 461 and 462 are grouped by prefix
            // alone.
            var fones42 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("461")).ToList();
            foreach (var item in fones42)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Tao";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones43 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("462")).ToList();
            foreach (var item in fones43)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Szja";
                item.Athelyezes = "6. Egyéb követelések";
            }

            // Accounts 463 and 464 are grouped by keywords in their uppercased names, and each
            // keyword rule is written once per prefix. A 463 or 464 account whose name contains
            // none of the keywords gets no line from any rule.
            var fones44 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && x.Foknev.ToUpper().Contains("NYUGD")).ToList();
            foreach (var item in fones44)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Nyugdíj";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones45 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && x.Foknev.ToUpper().Contains("NYUGD")).ToList();
            foreach (var item in fones45)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Nyugdíj";
                item.Athelyezes = "6. Egyéb követelések";
            }

            // Both EGÉSZ and BIZT are required. A name with EGÉSZ but without BIZT can still be
            // caught by the ÜGYI rule further down.
            var fones46 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && x.Foknev.ToUpper().Contains("EGÉSZ") && x.Foknev.ToUpper().Contains("BIZT")).ToList();
            foreach (var item in fones46)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Egészségbizt.";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones47 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && x.Foknev.ToUpper().Contains("EGÉSZ") && x.Foknev.ToUpper().Contains("BIZT")).ToList();
            foreach (var item in fones47)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Egészségbizt.";
                item.Athelyezes = "6. Egyéb követelések";
            }


            var fones48 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && x.Foknev.ToUpper().Contains("SZOC")).ToList();
            foreach (var item in fones48)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Szocho.";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones49 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && x.Foknev.ToUpper().Contains("SZOC")).ToList();
            foreach (var item in fones49)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Szocho.";
                item.Athelyezes = "6. Egyéb követelések";
            }

            // Either TÁRS or TB in the uppercased name qualifies.
            var fones50 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && (x.Foknev.ToUpper().Contains("TÁRS") || x.Foknev.ToUpper().Contains("TB"))).ToList();
            foreach (var item in fones50)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Tb.jár.";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones51 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && (x.Foknev.ToUpper().Contains("TÁRS") || x.Foknev.ToUpper().Contains("TB"))).ToList();
            foreach (var item in fones51)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Tb.jár.";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones52 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && x.Foknev.ToUpper().Contains("SZAK")).ToList();
            foreach (var item in fones52)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Szakképzési";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones53 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && x.Foknev.ToUpper().Contains("SZAK")).ToList();
            foreach (var item in fones53)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Szakképzési";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones54 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && x.Foknev.ToUpper().Contains("REHAB")).ToList();
            foreach (var item in fones54)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Rehab.";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones55 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && x.Foknev.ToUpper().Contains("REHAB")).ToList();
            foreach (var item in fones55)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Rehab.";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones56 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && x.Foknev.ToUpper().Contains("REHAB")).ToList();
            foreach (var item in fones56)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Rehab.";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones57 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && x.Foknev.ToUpper().Contains("REHAB")).ToList();
            foreach (var item in fones57)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Rehab.";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones58 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && x.Foknev.ToUpper().Contains("EGÉSZ") && x.Foknev.ToUpper().Contains("ÜGYI")).ToList();
            foreach (var item in fones58)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Eü. Hozzájár.";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones59 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && x.Foknev.ToUpper().Contains("EGÉSZ") && x.Foknev.ToUpper().Contains("ÜGYI")).ToList();
            foreach (var item in fones59)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Eü. Hozzájár.";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones60 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && x.Foknev.ToUpper().Contains("CÉGAU")).ToList();
            foreach (var item in fones60)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Cégautó";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones61 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && x.Foknev.ToUpper().Contains("CÉGAU")).ToList();
            foreach (var item in fones61)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Cégautó";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones62 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && x.Foknev.ToUpper().Contains("INNOV")).ToList();
            foreach (var item in fones62)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Innovációs";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones62b = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && x.Foknev.ToUpper().Contains("INNOV")).ToList();
            foreach (var item in fones62b)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Innovációs";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones63 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && x.Foknev.ToUpper().Contains("INNOV")).ToList();
            foreach (var item in fones63)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Innovációs";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones64 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && x.Foknev.ToUpper().Contains("INNOV")).ToList();
            foreach (var item in fones64)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Innovációs";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones65 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && x.Foknev.ToUpper().Contains("ÖNELL")).ToList();
            foreach (var item in fones65)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Önell. Pótlék";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones66 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && x.Foknev.ToUpper().Contains("ÖNELL")).ToList();
            foreach (var item in fones66)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Önell. Pótlék";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones67 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && x.Foknev.ToUpper().Contains("KÉSED")).ToList();
            foreach (var item in fones67)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Késedelmi Pótlék";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones68 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && x.Foknev.ToUpper().Contains("KÉSED")).ToList();
            foreach (var item in fones68)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Késedelmi Pótlék";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones69 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("463") && x.Foknev.ToUpper().Contains("MULASZT")).ToList();
            foreach (var item in fones69)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Mulasztási b.";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones70 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("464") && x.Foknev.ToUpper().Contains("MULASZT")).ToList();
            foreach (var item in fones70)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "Mulasztási b.";
                item.Athelyezes = "6. Egyéb követelések";
            }

            // Prefixes 465 to 469 are grouped without looking at names: 465 as VÁM, 466 to 468 as
            // ÁFA, and 469 as HELYI.
            var fones71 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("465")).ToList();
            foreach (var item in fones71)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "VÁM";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones72 = _context.Fokonyv.Where(x => x.MerlegO == null && (x.Fokszam.StartsWith("466") || x.Fokszam.StartsWith("467") || x.Fokszam.StartsWith("468"))).ToList();
            foreach (var item in fones72)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "ÁFA";
                item.Athelyezes = "6. Egyéb követelések";
            }

            var fones73 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("469")).ToList();
            foreach (var item in fones73)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
                item.Csoport = "HELYI";
                item.Athelyezes = "6. Egyéb követelések";
            }

            // Accounts 471 to 477 get the other short-term liabilities line, but no Csoport and no
            // Athelyezes.
            var fones74 = _context.Fokonyv.Where(x => x.MerlegO == null && (x.Fokszam.StartsWith("471") || x.Fokszam.StartsWith("472") || x.Fokszam.StartsWith("473") || x.Fokszam.StartsWith("474") || x.Fokszam.StartsWith("475") || x.Fokszam.StartsWith("476") || x.Fokszam.StartsWith("477"))).ToList();
            foreach (var item in fones74)
            {
                item.MerlegsorO = "104";
                item.MerlegO = "9.  Egyéb rövid lejáratú kötelezettségek";
                item.MerlegKod = "Msor_e069";
            }

            // Accrual accounts 481 to 483 each get their own line on the liabilities side.
            var fones75 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("481")).ToList();
            foreach (var item in fones75)
            {
                item.MerlegsorO = "108";
                item.MerlegO = "1.  Bevételek passzív időbeli elhatárolása";
                item.MerlegKod = "Msor_b048";
            }

            var fones76 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("482")).ToList();
            foreach (var item in fones76)
            {
                item.MerlegsorO = "109";
                item.MerlegO = "2.  Költségek, ráfordítások passzív időbeli elhatárolása";
                item.MerlegKod = "Msor_k065";
            }

            var fones77 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("483")).ToList();
            foreach (var item in fones77)
            {
                item.MerlegsorO = "110";
                item.MerlegO = "3.  Halasztott bevételek";
                item.MerlegKod = "Msor_h001";
            }

            // Cost accounts 51 to 57 map to income-statement cost lines. From here on the codes
            // begin with Eksor_.
            var fones78 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("51")).ToList();
            foreach (var item in fones78)
            {
                item.MerlegsorO = "9";
                item.MerlegO = "05. Anyagköltség";
                item.MerlegKod = "Eksor_a023";
            }

            var fones79 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("52")).ToList();
            foreach (var item in fones79)
            {
                item.MerlegsorO = "10";
                item.MerlegO = "06. Igénybe vett szolgáltatások értéke";
                item.MerlegKod = "Eksor_i006";
            }

            var fones80 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("53")).ToList();
            foreach (var item in fones80)
            {
                item.MerlegsorO = "11";
                item.MerlegO = "07. Egyéb szolgáltatások értéke";
                item.MerlegKod = "Eksor_e048";
            }

            var fones81 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("54")).ToList();
            foreach (var item in fones81)
            {
                item.MerlegsorO = "15";
                item.MerlegO = "10. Bérköltség";
                item.MerlegKod = "Eksor_b064";
            }

            var fones82 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("55")).ToList();
            foreach (var item in fones82)
            {
                item.MerlegsorO = "16";
                item.MerlegO = "11. Személyi jellegű egyéb kifizetések";
                item.MerlegKod = "Eksor_s006";
            }

            var fones83 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("56")).ToList();
            foreach (var item in fones83)
            {
                item.MerlegsorO = "17";
                item.MerlegO = "12. Bérjárulékok";
                item.MerlegKod = "Eksor_b063";
            }

            var fones84 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("57")).ToList();
            foreach (var item in fones84)
            {
                item.MerlegsorO = "19";
                item.MerlegO = "VI. ÉRTÉKCSÖKKENÉSI LEÍRÁS";
                item.MerlegKod = "Eksor_e075";
            }

            // Accounts 581 and 582 are separated by three-digit prefix. Other 58 accounts stay
            // unmapped.
            var fones85 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("581")).ToList();
            foreach (var item in fones85)
            {
                item.MerlegsorO = "4";
                item.MerlegO = "03. Saját termelésű készletek állományváltozása";
                item.MerlegKod = "Eksor_s004";
            }

            var fones86 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("582")).ToList();
            foreach (var item in fones86)
            {
                item.MerlegsorO = "5";
                item.MerlegO = "04. Saját előállítású eszközök aktivált értéke";
                item.MerlegKod = "Eksor_s001";
            }

            // Accounts 811 to 813 and 821 to 823 reuse the lines of 51 to 56, and 831 reuses the
            // line of 57, so a cost booked in either class lands on the same line. Only 814 and
            // 815 get lines of their own.
            var fones87 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("811")).ToList();
            foreach (var item in fones87)
            {
                item.MerlegsorO = "9";
                item.MerlegO = "05. Anyagköltség";
                item.MerlegKod = "Eksor_a023";
            }

            var fones88 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("812")).ToList();
            foreach (var item in fones88)
            {
                item.MerlegsorO = "10";
                item.MerlegO = "06. Igénybe vett szolgáltatások értéke";
                item.MerlegKod = "Eksor_i006";
            }

            var fones89 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("813")).ToList();
            foreach (var item in fones89)
            {
                item.MerlegsorO = "11";
                item.MerlegO = "07. Egyéb szolgáltatások értéke";
                item.MerlegKod = "Eksor_e048";
            }

            var fones90 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("814")).ToList();
            foreach (var item in fones90)
            {
                item.MerlegsorO = "12";
                item.MerlegO = "08. Eladott áruk beszerzési értéke";
                item.MerlegKod = "Eksor_e060";
            }

            var fones91 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("815")).ToList();
            foreach (var item in fones91)
            {
                item.MerlegsorO = "13";
                item.MerlegO = "09. Eladott (közvetített) szolgáltatások értéke";
                item.MerlegKod = "Eksor_e059";
            }

            var fones92 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("821")).ToList();
            foreach (var item in fones92)
            {
                item.MerlegsorO = "15";
                item.MerlegO = "10. Bérköltség";
                item.MerlegKod = "Eksor_b064";
            }

            var fones93 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("822")).ToList();
            foreach (var item in fones93)
            {
                item.MerlegsorO = "16";
                item.MerlegO = "11. Személyi jellegű egyéb kifizetések";
                item.MerlegKod = "Eksor_s006";
            }

            var fones94 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("823")).ToList();
            foreach (var item in fones94)
            {
                item.MerlegsorO = "17";
                item.MerlegO = "12. Bérjárulékok";
                item.MerlegKod = "Eksor_b063";
            }

            var fones95 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("831")).ToList();
            foreach (var item in fones95)
            {
                item.MerlegsorO = "19";
                item.MerlegO = "VI. ÉRTÉKCSÖKKENÉSI LEÍRÁS";
                item.MerlegKod = "Eksor_e075";
            }

            // All of class 86 goes to the other expenses line. The 87 accounts are split by
            // three-digit prefix below.
            var fones96 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("86")).ToList();
            foreach (var item in fones96)
            {
                item.MerlegsorO = "20";
                item.MerlegO = "VII. EGYÉB RÁFORDÍTÁSOK";
                item.MerlegKod = "Eksor_e025";
            }

            var fones97 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("871")).ToList();
            foreach (var item in fones97)
            {
                item.MerlegsorO = "34";
                item.MerlegO = "18. Részesedésekből származó ráfordítások, árfolyamveszteségek";
                item.MerlegKod = "Eksor_r017";
            }

            var fones98 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("872")).ToList();
            foreach (var item in fones98)
            {
                item.MerlegsorO = "36";
                item.MerlegO = "19. Befektetett pénzügyi eszközökből (érrtékpapírokból, kölcsönökből) származó ráfordítások";
                item.MerlegKod = "Eksor_b111";
            }

            var fones99 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("873")).ToList();
            foreach (var item in fones99)
            {
                item.MerlegsorO = "38";
                item.MerlegO = "20. Fizetendő (fizetett)  kamatok és kamatjellegű ráfordítások";
                item.MerlegKod = "Eksor_f042";
            }

            var fones100 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("874")).ToList();
            foreach (var item in fones100)
            {
                item.MerlegsorO = "40";
                item.MerlegO = "21. Részesedések, értékpapírok,tartósan adott kölcsönök, bankbetétek értékvesztése";
                item.MerlegKod = "Eksor_r018";
            }

            // Any of 875 to 879 qualifies for the other financial expenses line. The revenue group
            // 975 to 979 follows the same pattern further down.
            var fones101 = _context.Fokonyv.Where(x => x.MerlegO == null && (x.Fokszam.StartsWith("875") || x.Fokszam.StartsWith("876") || x.Fokszam.StartsWith("877") || x.Fokszam.StartsWith("878") || x.Fokszam.StartsWith("879"))).ToList();
            foreach (var item in fones101)
            {
                item.MerlegsorO = "41";
                item.MerlegO = "22. Pénzügyi műveletek egyéb ráfordításai";
                item.MerlegKod = "Eksor_p011";
            }

            // Revenue accounts: 911 as domestic sales, 931 as export sales, all of 96 as other
            // income, and 973 and 975 to 979 as financial income.
            var fones102 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("911")).ToList();
            foreach (var item in fones102)
            {
                item.MerlegsorO = "1";
                item.MerlegO = "01. Belföldi értékesítés nettó árbevétele";
                item.MerlegKod = "Eksor_b061";
            }

            var fones103 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("931")).ToList();
            foreach (var item in fones103)
            {
                item.MerlegsorO = "2";
                item.MerlegO = "02. Export értékesítés nettó árbevétele";
                item.MerlegKod = "Eksor_e128";
            }

            var fones104 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("96")).ToList();
            foreach (var item in fones104)
            {
                item.MerlegsorO = "7";
                item.MerlegO = "III. EGYÉB BEVÉTELEK";
                item.MerlegKod = "Eksor_e005";
            }

            var fones105 = _context.Fokonyv.Where(x => x.MerlegO == null && x.Fokszam.StartsWith("973")).ToList();
            foreach (var item in fones105)
            {
                item.MerlegsorO = "27";
                item.MerlegO = "15. Befektetett pénzügyi eszközökből (értékpapírokból, kölcsönökből )származó bevételek, árfolyamnyereségek";
                item.MerlegKod = "Eksor_b110";
            }

            var fones106 = _context.Fokonyv.Where(x => x.MerlegO == null && (x.Fokszam.StartsWith("975") || x.Fokszam.StartsWith("976") || x.Fokszam.StartsWith("977") || x.Fokszam.StartsWith("978") || x.Fokszam.StartsWith("979"))).ToList();
            foreach (var item in fones106)
            {
                item.MerlegsorO = "31";
                item.MerlegO = "17. Pénzügyi műveletek egyéb bevételei";
                item.MerlegKod = "Eksor_p010";
            }

            // One save for everything assigned since the previous save.
            _context.SaveChanges();

            // Setting the source to null first makes the grid rebuild from the freshly queried
            // list.
            tetelekDataGrid.ItemsSource = null;
            tetelekDataGrid.ItemsSource = _context.Fokonyv.Where(x => !(x.Fokszam.Contains("491") && x.Foknev.ToLower().Contains("nyit"))).OrderBy(y => y.Fokszam).ToList();
        }

        /// <summary>
        /// On a single click, shows the clicked row's line in the Mérlegsor combo box and narrows
        /// the box's list. Rows without a line leave the combo box unchanged. A SelectedIndex of -1
        /// makes the Items indexer throw, and the empty catch absorbs that and any other error.
        /// </summary>
        private void Kivalasztottsor_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Fokonyv tmp = tetelekDataGrid.Items[tetelekDataGrid.SelectedIndex] as Fokonyv;
                if (tmp != null && !String.IsNullOrEmpty(tmp.MerlegO))
                {
                    // The full list is restored first, so that the row's line can be selected even
                    // if an earlier filter had removed it.
                    ComboBoxMerlegSor.ItemsSource = this.adat;
                    ComboBoxMerlegSor.SelectedValue = tmp.MerlegO;
                    // The text box now holds the selected line, so the filter keeps that entry
                    // plus any longer names that contain it.
                    ApplyFilter();
                }
            }
            catch { }
        }

        /// <summary>
        /// Narrows ComboBoxMerlegSor to the entries that contain its trimmed text, ignoring case.
        /// Empty text keeps the whole adat list.
        /// </summary>
        private void ApplyFilter()
        {
            var textBox = ComboBoxMerlegSor.Template.FindName("PART_EditableTextBox", ComboBoxMerlegSor) as TextBox;
            if (textBox != null)
            {
                string filter = textBox.Text.Trim();

                var filteredItems = this.adat.Where(item =>
                    string.IsNullOrEmpty(filter) || item.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0
                ).ToList();

                ComboBoxMerlegSor.ItemsSource = filteredItems;
            }

        }

        /// <summary>
        /// Finds the grid's vertical scrollbar by its template name and listens for Click events
        /// bubbling up from its buttons. This lets clicks used for scrolling be told apart from
        /// double clicks on rows.
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollBar scrollBar = FindVisualChild<ScrollBar>(tetelekDataGrid, "PART_VerticalScrollBar");
            if (scrollBar != null)
            {
                scrollBar.AddHandler(Button.ClickEvent, new RoutedEventHandler(ScrollBar_Click));
            }
        }

        /// <summary>
        /// Only sets the flag. KivalasztottSor_PreviewMouseDoubleClick reads it and clears it.
        /// </summary>
        private void ScrollBar_Click(object sender, RoutedEventArgs e)
        {
            scroll_tortent = true;
        }

        /// <summary>
        /// Depth-first search of the visual tree. It checks each child before that child's
        /// descendants and returns the first element of type T whose Name equals childName, or null
        /// when there is none. Elements that have not been generated yet, for example before the
        /// template is applied, cannot be found.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T typedChild && (child as FrameworkElement)?.Name == childName)
                {
                    return typedChild;
                }

                var result = FindVisualChild<T>(child, childName);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>
        /// A double click toggles a mapping on every selected row, and the column clicked decides
        /// which mapping. In the Mérlegsor column, an unmapped row gets the combo box's line
        /// together with MerlegsorO, MerlegKod and Csoport from the first FokonyviSzamlak row with
        /// that line, and a mapped row is cleared. In the Csoport column, the Csoport and
        /// Áthelyezés pair is toggled in the same way. Nothing happens when the double click came
        /// right after a scrollbar click.
        /// </summary>
        private void KivalasztottSor_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!scroll_tortent)
            {
                DataGrid grid = (DataGrid)this.FindName("tetelekDataGrid");
                int RowIndex = grid.SelectedIndex;
                if (tetelekDataGrid.Items.Count > 0 && RowIndex != -1)
                {
                    // Shows the wait cursor while the work runs. Invoke called on the UI thread
                    // runs the lambda at once.
                    Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = Cursors.Wait);
                    using (var transaction = _context.Database.BeginTransaction())
                    {
                        try
                        {
                            // The header text decides the action, so these literals must match the
                            // grid's column headers exactly.
                            if (grid.CurrentColumn.Header.ToString() == "Mérlegsor")
                            {
                                //alkalmazzuk a kivalasztott MerlegsorValue-ra a kulonbozo megfelelteteseket
                                object MerlegsorName = ComboBoxMerlegSor.SelectedItem;
                                // This lookup needs a selection in the combo box and a
                                // FokonyviSzamlak row with exactly that line. Otherwise the
                                // resulting exception is caught below, shown to the user, and the
                                // transaction is rolled back.
                                var r = _context.FokonyviSzamlak.Where(x => x.MerlegO == MerlegsorName.ToString()).FirstOrDefault();
                                // Each selected row is toggled separately. With three rows
                                // selected, two unmapped and one mapped, the two receive the line
                                // and the mapped one is cleared.
                                foreach (var item in tetelekDataGrid.SelectedItems)
                                {
                                    Fokonyv tmp = item as Fokonyv;
                                    int rownumber = tetelekDataGrid.Items.IndexOf(item);
                                    if (String.IsNullOrEmpty(tmp.MerlegO))
                                    {
                                        tmp.MerlegO = MerlegsorName.ToString();
                                        // Column index 2 is written directly, so the visible cell
                                        // changes without reloading the grid.
                                        dgrid.GetCell(tetelekDataGrid, rownumber, 2).Content = MerlegsorName;
                                        tmp.MerlegsorO = r.MerlegsorO;
                                        tmp.MerlegKod = r.MerlegKod;
                                        tmp.Csoport = r.Csoport;
                                    }
                                    else
                                    {
                                        tmp.MerlegO = null;
                                        dgrid.GetCell(tetelekDataGrid, rownumber, 2).Content = "";
                                        tmp.MerlegsorO = null;
                                        // MerlegKod is reset to an empty string rather than null.
                                        // CsakaBekotetlenek counts both as unmapped.
                                        tmp.MerlegKod = "";
                                        tmp.Csoport = null;
                                    }
                                }
                            }

                            if (grid.CurrentColumn.Header.ToString() == "Csoport")
                            {
                                string CsoportComboBoxSelectedItem = "";
                                // A value picked from the list wins. Otherwise the typed text is
                                // used, which may be lowercase after the text filter.
                                if (ComboBoxCsoport.SelectedItem != null)
                                {
                                    CsoportComboBoxSelectedItem = ComboBoxCsoport.SelectedItem.ToString();
                                }
                                else
                                {
                                    CsoportComboBoxSelectedItem = ComboBoxCsoport.Text;
                                }
                                // If no Áthelyezés is selected, 6. Egyéb követelések is selected
                                // and used, so on this path a group is always stored together with
                                // an Áthelyezés.
                                object AthelyezesComboBoxSelectedItem = ComboBoxAthelyezes.SelectedItem;
                                if (AthelyezesComboBoxSelectedItem == null)
                                {
                                    ComboBoxAthelyezes.SelectedItem = "6. Egyéb követelések";
                                    AthelyezesComboBoxSelectedItem = "6. Egyéb követelések";
                                }
                                foreach (var item in tetelekDataGrid.SelectedItems)
                                {
                                    Fokonyv tmp = item as Fokonyv;
                                    int rownumber = tetelekDataGrid.Items.IndexOf(item);
                                    if (String.IsNullOrEmpty(tmp.Csoport))
                                    {
                                        tmp.Csoport = CsoportComboBoxSelectedItem.ToString();
                                        // Columns 3 and 4 are updated directly for the group and
                                        // the Áthelyezés.
                                        dgrid.GetCell(tetelekDataGrid, rownumber, 3).Content = CsoportComboBoxSelectedItem;
                                        tmp.Athelyezes = AthelyezesComboBoxSelectedItem.ToString();
                                        dgrid.GetCell(tetelekDataGrid, rownumber, 4).Content = AthelyezesComboBoxSelectedItem;
                                    }
                                    else
                                    {
                                        tmp.Csoport = null;
                                        dgrid.GetCell(tetelekDataGrid, rownumber, 3).Content = "";
                                        tmp.Athelyezes = null;
                                        dgrid.GetCell(tetelekDataGrid, rownumber, 4).Content = "";
                                    }
                                }
                            }
                            // Both branches are saved in one transaction. The catch rolls it back
                            // and shows the message.
                            _context.SaveChanges();
                            transaction.Commit();
                        }
                        catch (Exception a)
                        {
                            System.Windows.MessageBox.Show(a.Message);
                            transaction.Rollback();
                        }
                    }
                    Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
                }
            }
            // Cleared whether or not the mapping ran, so only the one double click right after a
            // scroll click is skipped.
            scroll_tortent = false;
        }

        /// <summary>
        /// Button version of the Mérlegsor toggle. It also clears the scroll flag.
        /// </summary>
        private void MerlegsorMegfeleltetes_Click(object sender, RoutedEventArgs e)
        {
            ButtonUpEsemeny();
            scroll_tortent = false;
        }

        /// <summary>
        /// Toggles the Mérlegsor mapping on all selected rows, like the double-click path, but
        /// writes the remembered ComboBoxMerlegSor_selectedItem as the line and leaves Csoport
        /// alone. MerlegsorO and MerlegKod come from the FokonyviSzamlak row that matches the combo
        /// box's current SelectedItem. When chkKovetkezoSor is checked, the selection then moves
        /// one row down, so repeated clicks map one row after another.
        /// </summary>
        private void ButtonUpEsemeny()
        {
            if (tetelekDataGrid.Items.Count > 0)
            {
                Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = Cursors.Wait);
                using (var transaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        object MerlegsorName = ComboBoxMerlegSor.SelectedItem;
                        var r = _context.FokonyviSzamlak.Where(x => x.MerlegO == MerlegsorName.ToString()).FirstOrDefault();
                        foreach (var item in tetelekDataGrid.SelectedItems)
                        {
                            Fokonyv tmp = item as Fokonyv;
                            int rownumber = tetelekDataGrid.Items.IndexOf(item);
                            if (String.IsNullOrEmpty(tmp.MerlegO))
                            {
                                tmp.MerlegO = ComboBoxMerlegSor_selectedItem;
                                dgrid.GetCell(tetelekDataGrid, rownumber, 2).Content = ComboBoxMerlegSor_selectedItem;
                                tmp.MerlegsorO = r.MerlegsorO;
                                tmp.MerlegKod = r.MerlegKod;
                            }
                            else
                            {
                                tmp.MerlegO = null;
                                dgrid.GetCell(tetelekDataGrid, rownumber, 2).Content = "";
                                tmp.MerlegsorO = null;
                                tmp.MerlegKod = "";
                            }
                        }
                        _context.SaveChanges();
                        transaction.Commit();
                    }
                    catch (Exception a)
                    {
                        CustomMessageBox.ShowOK(a.Message, "", "Rendben");
                        transaction.Rollback();
                    }
                }
                Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
                // SelectedIndex + 1 selects only the row after the current selected index,
                // replacing any multi-row selection.
                if (chkKovetkezoSor.IsChecked == true)
                {
                    tetelekDataGrid.SelectedIndex = tetelekDataGrid.SelectedIndex + 1;
                }
            }
        }

        /// <summary>
        /// Button version of the Csoport toggle. Typed text counts when nothing is picked from the
        /// list, and Áthelyezés defaults to 6. Egyéb követelések. On error the transaction is
        /// rolled back and the message is written only to the console.
        /// </summary>
        private void CsoportMegfeleltetes_Click(object sender, RoutedEventArgs e)
        {
            if (tetelekDataGrid.Items.Count > 0)
            {
                Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = Cursors.Wait);
                using (var transaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        string CsoportComboBoxSelectedItem = "";
                        if (ComboBoxCsoport.SelectedItem != null)
                        {
                            CsoportComboBoxSelectedItem = ComboBoxCsoport.SelectedItem.ToString();
                        }
                        else
                        {
                            CsoportComboBoxSelectedItem = ComboBoxCsoport.Text;
                        }
                        // The items are strings from adat, so the cast works for any selected
                        // value.
                        string AthelyezesComboBoxSelectedItem = (string)ComboBoxAthelyezes.SelectedItem;
                        if (AthelyezesComboBoxSelectedItem == null)
                        {
                            ComboBoxAthelyezes.SelectedItem = "6. Egyéb követelések";
                            AthelyezesComboBoxSelectedItem = "6. Egyéb követelések";
                        }
                        foreach (var item in tetelekDataGrid.SelectedItems)
                        {
                            Fokonyv tmp = item as Fokonyv;
                            int rownumber = tetelekDataGrid.Items.IndexOf(item);
                            if (String.IsNullOrEmpty(tmp.Csoport))
                            {
                                tmp.Csoport = CsoportComboBoxSelectedItem.ToString();
                                dgrid.GetCell(tetelekDataGrid, rownumber, 3).Content = CsoportComboBoxSelectedItem;
                                tmp.Athelyezes = AthelyezesComboBoxSelectedItem.ToString();
                                dgrid.GetCell(tetelekDataGrid, rownumber, 4).Content = AthelyezesComboBoxSelectedItem;
                            }
                            else
                            {
                                tmp.Csoport = null;
                                dgrid.GetCell(tetelekDataGrid, rownumber, 3).Content = "";
                                tmp.Athelyezes = null;
                                dgrid.GetCell(tetelekDataGrid, rownumber, 4).Content = "";
                            }
                        }
                        _context.SaveChanges();
                        transaction.Commit();
                    }
                    catch (Exception a)
                    {
                        Console.WriteLine(a.Message);
                        transaction.Rollback();
                    }
                }
                Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
            }
        }

        /// <summary>
        /// Toggles CsoportMasodlagos on the rows selected in MasodlagosDataGrid, using the picked
        /// or typed text of ComboBoxCsoport1. Column index 4 of that grid is updated directly. No
        /// Áthelyezés is involved.
        /// </summary>
        private void CsoportMegfeleltetes1_Click(object sender, RoutedEventArgs e)
        {
            if (MasodlagosDataGrid.Items.Count > 0)
            {
                Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = Cursors.Wait);
                using (var transaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        string CsoportComboBoxSelectedItem = "";
                        if (ComboBoxCsoport1.SelectedItem != null)
                        {
                            CsoportComboBoxSelectedItem = ComboBoxCsoport1.SelectedItem.ToString();
                        }
                        else
                        {
                            CsoportComboBoxSelectedItem = ComboBoxCsoport1.Text;
                        }

                        foreach (var item in MasodlagosDataGrid.SelectedItems)
                        {
                            Fokonyv tmp = item as Fokonyv;
                            int rownumber = MasodlagosDataGrid.Items.IndexOf(item);
                            if (String.IsNullOrEmpty(tmp.CsoportMasodlagos))
                            {
                                tmp.CsoportMasodlagos = CsoportComboBoxSelectedItem.ToString();
                                dgrid.GetCell(MasodlagosDataGrid, rownumber, 4).Content = CsoportComboBoxSelectedItem;
                            }
                            else
                            {
                                tmp.CsoportMasodlagos = null;
                                dgrid.GetCell(MasodlagosDataGrid, rownumber, 4).Content = "";
                            }
                        }
                        _context.SaveChanges();
                        transaction.Commit();
                    }
                    catch (Exception a)
                    {
                        Console.WriteLine(a.Message);
                        transaction.Rollback();
                    }
                }
                Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
            }
        }

        /// <summary>
        /// On every key event, narrows the grid to accounts whose number starts with the typed
        /// text. This view also shows the hidden 491 rows, and empty text shows every account.
        /// </summary>
        private void szures_fkszamra(object sender, KeyEventArgs e)
        {
            tetelekDataGrid.ItemsSource = _context.Fokonyv.Where(b => b.Fokszam.StartsWith(textBoxszures.Text)).OrderBy(y => y.Fokszam).ToList();
        }

        /// <summary>
        /// Narrows the grid to accounts whose uppercased name contains the uppercased text. When
        /// the box is empty, the default view without the hidden 491 rows returns.
        /// </summary>
        private void szures_fkszamra1(object sender, KeyEventArgs e)
        {
            if (textBoxszures1.Text != "")
            {
                tetelekDataGrid.ItemsSource = _context.Fokonyv.Where(b => b.Foknev.ToUpper().Contains(textBoxszures1.Text.ToUpper())).OrderBy(y => y.Fokszam).ToList();
            }
            else tetelekDataGrid.ItemsSource = _context.Fokonyv.Where(x => !(x.Fokszam.Contains("491") && x.Foknev.ToLower().Contains("nyit"))).OrderBy(y => y.Fokszam).ToList();
        }

        /// <summary>
        /// Opens a separate, non-modal query window for the selected account's number. Without a
        /// selection, only a message appears.
        /// </summary>
        private void KonyvelesiKarton_Click(object sender, RoutedEventArgs e)
        {
            Fokonyv fokonyv = tetelekDataGrid.SelectedItem as Fokonyv;
            if (fokonyv == null)
            {
                CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
                return;
            }
            var aform = new Lekerdezes_Alltalanos("", "", fokonyv.Fokszam, "");
            aform.ShowInTaskbar = true;
            aform.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            aform.Show();
        }

        /// <summary>
        /// Before closing, clears Csoport on every account that has a group but no Áthelyezés, and
        /// saves. If any account whose number does not contain 491 still has no line, the user must
        /// confirm before leaving. Otherwise the window closes straight away.
        /// </summary>
        private void Kilepes_click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            var athelyezesNelkuliCsoportok = _context.Fokonyv.Where(x => !String.IsNullOrEmpty(x.Csoport) && String.IsNullOrEmpty(x.Athelyezes)).ToList();
            foreach (var item in athelyezesNelkuliCsoportok)
            {
                item.Csoport = "";
            }
            _context.SaveChanges();
            // The count is taken after the save above, from the database.
            if (_context.Fokonyv.Where(x => String.IsNullOrEmpty(x.MerlegO) && !x.Fokszam.Contains("491")).ToList().Count() > 0 == true)
            {
                if (CustomMessageBox.ShowYesNo("Nem feleltetett meg minden számlaszámot. Biztosan kilép?", "", "Igen", "Nem") == MessageBoxResult.Yes)
                {
                    Close();
                }
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// With the checkbox on, shows only rows with an empty MerlegKod. The negated-or condition
        /// is the same 491 and "nyit" exclusion as in the default view. With the checkbox off, the
        /// default view returns.
        /// </summary>
        private void CsakaBekotetlenek(object sender, RoutedEventArgs e)
        {
            if (chkCsakaBekotetlenek.IsChecked == true)
            {
                tetelekDataGrid.ItemsSource = null;
                tetelekDataGrid.ItemsSource = _context.Fokonyv.Where(x => String.IsNullOrEmpty(x.MerlegKod) && (!x.Fokszam.Contains("491") || !x.Foknev.ToLower().Contains("nyit"))).OrderBy(y => y.Fokszam).ToList();
            }
            else
            {
                tetelekDataGrid.ItemsSource = null;
                tetelekDataGrid.ItemsSource = _context.Fokonyv.Where(x => !(x.Fokszam.Contains("491") && x.Foknev.ToLower().Contains("nyit"))).OrderBy(y => y.Fokszam).ToList();
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Opens the help popup. Popup_bezar closes it.
        /// </summary>
        private void DisplayPopup(object sender, RoutedEventArgs e)
        {
            helpPopup.IsOpen = true;
        }

        private void Popup_bezar(object sender, RoutedEventArgs e)
        {
            helpPopup.IsOpen = false;
        }


        /// <summary>
        /// Writes the FokonyviSzamlak rows that have no Torolt value to a chosen XML file: one sor
        /// element per row under FokonyviSzamlaSorok, ordered by account number. Cancelling the
        /// dialog writes nothing.
        /// </summary>
        private void Export_Click(object sender, RoutedEventArgs e)
        {
            // Save file dialog
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
            saveFileDialog.Title = "Xml File mentése";

            if (saveFileDialog.ShowDialog() == true)
            {
                // Reads the FokonyviSzamlak rows from the database table. Rows with a Torolt
                // value are left out.
                var result = _context.FokonyviSzamlak
                    .Where(x => !x.Torolt.HasValue)
                    .ToList()
                    .Select(x => new FokonyviSzamlak
                    {
                        Fokszam = x.Fokszam,
                        Foknev = x.Foknev.Trim(),
                        Tipus = x.Tipus,
                        Csoport = x.Csoport,
                        MerlegsorO = x.MerlegsorO,
                        MerlegO = x.MerlegO,
                        MerlegKod = x.MerlegKod,
                        Athelyezes = x.Athelyezes,
                        CreateDate = x.CreateDate
                    })
                    .OrderBy(y => y.Fokszam)
                    .ToList();

                // Null values produce empty elements, because XElement ignores null content, so
                // every sor element has the same nine children.
                var xml = new System.Xml.Linq.XElement("FokonyviSzamlaSorok",
                    result.Select(x => new System.Xml.Linq.XElement("sor",
                        new System.Xml.Linq.XElement("Fokszam", x.Fokszam),
                        new System.Xml.Linq.XElement("Foknev", x.Foknev),
                        new System.Xml.Linq.XElement("Tipus", x.Tipus),
                        new System.Xml.Linq.XElement("Csoport", x.Csoport),
                        new System.Xml.Linq.XElement("MerlegsorO", x.MerlegsorO),
                        new System.Xml.Linq.XElement("MerlegO", x.MerlegO),
                        new System.Xml.Linq.XElement("MerlegKod", x.MerlegKod),
                        new System.Xml.Linq.XElement("Athelyezes", x.Athelyezes),
                        new System.Xml.Linq.XElement("CreateDate", x.CreateDate)                        )
                        )
                    );

                // Save overwrites an existing file with that name.
                xml.Save(saveFileDialog.FileName);
                CustomMessageBox.ShowOK("Kész!", "", "Rendben");
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Searches the list currently bound to the grid, which may be filtered, for the first row
        /// with an empty MerlegO and scrolls to it. If ItemsSource is not an IList of Fokonyv, or
        /// no row is empty, a message says there is no such row.
        /// </summary>
        private void ScrollToEmptyButton_Click(object sender, RoutedEventArgs e)
        {
            // tetelekDataGrid-ben az első üres mérlegsorú elem indexének keresése
            int index = -1;
            var items = tetelekDataGrid.ItemsSource as IList<Fokonyv>;
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (String.IsNullOrEmpty(items[i].MerlegO))
                    {
                        index = i;
                        break;
                    }
                }
            }

            if (index >= 0)
            {
                // Görgetés a talált indexű sorhoz  
                tetelekDataGrid.ScrollIntoView(items[index]);
                // Opcionális: a sor aktuális láthatósága biztosítása  
                var row = tetelekDataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
                // The row container can be null when rows are virtualized. ScrollIntoView has
                // already moved to the item, so this is only an extra step.
                if (row != null)
                {
                    row.BringIntoView();
                }
            }
            else
            {
                CustomMessageBox.ShowOK("Nincs üres Mérlegsor!", "", "Rendben");
            }
        }

        /// <summary>
        /// Opens the help video through the browser manager, but only while MainWindow reports that
        /// no browser window is open.
        /// </summary>
        private void Segitseg_Click(object sender, RoutedEventArgs e)
        {
            if (!MainWindow.WebBrowserOpen)
            {
                _webBrowserManager.GetOrCreateWebBrowser("https://www.youtube.com/embed/bTLKqOevWGM?vq=hd1080", true, true, System.Windows.WindowStartupLocation.CenterScreen);
            }
        }

        /// <summary>
        /// Clears MainWindow.SzlakeretOpen and disposes the shared context. No database access
        /// works after this point.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            MainWindow.SzlakeretOpen = false;
            _context.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Loads every AdoTetel row into the tax grid, without a filter.
        /// </summary>
        private void FolyoszlaLekerdezese_click(object sender, RoutedEventArgs e)
        {
            AdoszlaDataGrid.ItemsSource = _context.AdoTetel.ToList();
        }

        /// <summary>
        /// Adds up the difference of t and k over the selected posting rows. The result is shown
        /// with two decimals and group separators.
        /// </summary>
        private void Kijeloltsorokosszege_Click(object sender, RoutedEventArgs e)
        {
            decimal? osszeg = 0;
            foreach (var item in kartonDataGrid.SelectedItems)
            {
                adat tetel = item as adat;

                osszeg += tetel.t.HasValue & tetel.k.HasValue ? tetel.t - tetel.k : null;
            }

            KartonOsszeg.Text = "Összesen: " + string.Format("{0:n2}", osszeg);
        }

        /// <summary>
        /// The IsLoaded checks skip selection changes raised while the window is still being built.
        /// Choosing an account loads its Adat postings in date order.
        /// </summary>
        private void FkCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsLoaded || !FkCmb.IsLoaded)
                return;

            if (FkCmb.SelectedItem is FokDisplay selectedFok)
            {
                kartonDataGrid.ItemsSource = _context.Adat
                    .Where(x => x.fk == selectedFok.Fk)
                    .OrderBy(x => x.dt)
                    .ToList();
            }
        }

        /// <summary>
        /// Sums the assessed liability and the cash-flow amount over the selected tax rows.
        /// </summary>
        private void BevalSorokOsszege_Click(object sender, RoutedEventArgs e)
        {
            decimal? koteles = 0;
            decimal? penzforg = 0;
            foreach (var item in AdoszlaDataGrid.SelectedItems)
            {
                AdoTetel tetel = item as AdoTetel;

                koteles += tetel.KotelezettsegEloiras;
                penzforg += tetel.PenzforgalomBefizetes;
            }

            // The n2 format shows two decimals with group separators of the current culture, so
            // 1234.5 appears as 1,234.50 under an English culture.
            BevallasOsszeg.Text = "Köt.Összesen: " + string.Format("{0:n2}", koteles) + " | Pénzforg.Összesen: " + string.Format("{0:n2}", penzforg);
        }

        /// <summary>
        /// Uses the same loading guard as FkCmb. "Összes adó" loads every AdoTetel row, and any
        /// other name loads only the rows whose Megnevezes equals it exactly.
        /// </summary>
        private void AdoCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.IsLoaded || !AdoCmb.IsLoaded)
                return;

            if (AdoCmb.SelectedItem is string selectedMegnevezes)
            {
                if (selectedMegnevezes == "Összes adó")
                {
                    // Ha az Összes adó opciót választjuk, akkor az összes rekordot lekérjük.
                    var teljesLista = _context.AdoTetel.ToList();
                    AdoszlaDataGrid.ItemsSource = teljesLista;
                }
                else
                {
                    // Szűrés az AdoTetel tábla Megnevezés mezője alapján
                    var szurtLista = _context.AdoTetel
                                    .Where(x => x.Megnevezes == selectedMegnevezes)
                                    .ToList();
                    AdoszlaDataGrid.ItemsSource = szurtLista;
                }
            }
        }

        /// <summary>
        /// Fills the secondary grid with the default account view, where CsoportMasodlagos is
        /// edited.
        /// </summary>
        private void CsoportLekerdezes_Click(object sender, RoutedEventArgs e)
        {
            MasodlagosDataGrid.ItemsSource = _context.Fokonyv.Where(x => !(x.Fokszam.Contains("491") && x.Foknev.ToLower().Contains("nyit"))).OrderBy(y => y.Fokszam).ToList();
        }

        /// <summary>
        /// Item type for FkCmb. Fk holds the account number used as the selected value, and
        /// FkDisplay holds the number and name that are shown.
        /// </summary>
        public class FokDisplay
        {
            public string Fk { get; set; }
            public string FkDisplay { get; set; }
        }
    }
}
