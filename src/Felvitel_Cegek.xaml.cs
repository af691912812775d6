/*
 * Lists the companies from the master database, adds new ones, and logs the user in to the chosen
 * one. A successful login checks the password, marks the chosen company, builds its connection
 * string, and creates its database with the default accounts and settings on first use. It then
 * sets the static company and user fields that the other windows read. Closing without a login
 * tells MainWindow to quit.
 */
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Felvitel_Cegek.xaml
    /// </summary>
    public partial class Felvitel_Cegek : Window
    {
        /// <summary>
        /// Bindings reach the font size through this property, since DataContext is the window
        /// itself.
        /// </summary>
        public Model.ViewModel viewModel { get; set; }
        UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Set only by a successful login, and read when the window closes.
        /// </summary>
        private bool belepett = false;

        /// <summary>
        /// The settings a company database holds from its start: the windows read each of them
        /// with FirstOrDefault().Ertek and no null check. Cegneve gets the company's name.
        /// </summary>
        private static readonly Dictionary<string, string> AlapBeallitasok = new Dictionary<string, string>
        {
            { "Cegneve", "" }, { "Prop1", "" }, { "Prop2", "" }, { "Prop3", "" }, { "Prop5", "" },
            { "Prop6", "" }, { "Prop7", "0" }, { "Prop10", "" }, { "Prop12", "" }, { "Prop13", "" },
            { "Prop14", "" }, { "Prop15", "" }, { "FizMod", "" }, { "MerlegSema", "false" },
            { "Penzegyseg", "" }, { "Konyvelo", "" }, { "EgyszKonyv", "" }, { "aAfaBevGyak", "" },
            { "NavFelhaszn", "" }, { "NavPassword", "" }, { "NavSignKey", "" }, { "NavAdoszam", "" },
            { "VevokalApertelmezett", "" }, { "SzallitokAlapertelmezett", "" }, { "BeruhazasSzamlaszama", "" },
            { "EgyosszegEretkcsokkenes", "" }, { "Ertékcsokkenes", "" }, { "puafa_chk", "0" }
        };

        /// <summary>
        /// The fixed-asset settings hold FokonyviSzamlakIds (TargyiEszkoz.SzamvTerv,
        /// TargyiEszkoz.Elszamolas, TargyiEszkoz.Raaktivalas): the ids of these accounts of the
        /// default chart, the investment account and the accounts of planned and of one-sum
        /// depreciation.
        /// </summary>
        private static readonly Dictionary<string, string> AlapSzamlak = new Dictionary<string, string>
        {
            { "BeruhazasSzamlaszama", "161" }, { "Ertékcsokkenes", "571" }, { "EgyosszegEretkcsokkenes", "572" }
        };

        public Felvitel_Cegek()
        {
            InitializeComponent();
            viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };
            DataContext = this;
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri($"/Ixnenex;component/Styles/{userPrefs.WindowStilus}.xaml", UriKind.RelativeOrAbsolute) });
            windowsborder.SetResourceReference(BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(BackgroundProperty, userPrefs.Alapszin);

            using (ContextCegek _contextCegek = new ContextCegek(ConnstringCegek))
            {
                // On a first run the master database is created, together with its seed row.
                if (!_contextCegek.Database.Exists())
                {
                    _contextCegek.Database.Create();
                    // The trial check reads this row and keeps its start in AfaTv.
                    _contextCegek.AfaBevallasElokeszites.Add(new AfaBevallasElokeszites { Sorszam = "A2" });
                    _contextCegek.SaveChanges();
                }
                List<Ugyfelek> cegek = _contextCegek.Ugyfelek.OrderBy(x => x.ugyfel).ToList();
                Ceg_lista.ItemsSource = cegek;
                // Preselects the company marked at the last login, or none.
                Ceg_lista.SelectedItem = cegek.FirstOrDefault(x => x.Valaszt);
            }
        }

        private void UjCeg_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(UjCeg_txt.Text))
            {
                CustomMessageBox.ShowOK("Kérem, adja meg az új cég nevét.", "", "Értem");
                return;
            }
            using (ContextCegek _contextCegek = new ContextCegek(ConnstringCegek))
            {
                // Ids are stored as text. The next id is the numeric maximum plus one, so "001"
                // and "007" give "008", and an empty table gives "001". A non-numeric id throws.
                int utolso = _contextCegek.Ugyfelek.Select(x => x.id).ToList().Select(int.Parse).DefaultIfEmpty(0).Max();
                Ugyfelek uj = new Ugyfelek { id = (utolso + 1).ToString().PadLeft(3, '0'), ugyfel = UjCeg_txt.Text.Trim() };
                _contextCegek.Ugyfelek.Add(uj);
                _contextCegek.SaveChanges();
                List<Ugyfelek> cegek = _contextCegek.Ugyfelek.OrderBy(x => x.ugyfel).ToList();
                Ceg_lista.ItemsSource = cegek;
                // SaveChanges filled in the new key, so the fresh row can be found and selected.
                Ceg_lista.SelectedItem = cegek.First(x => x.UgyfelekId == uj.UgyfelekId);
            }
            UjCeg_txt.Text = "";
        }

        private void Belepes_Click(object sender, RoutedEventArgs e)
        {
            if (!(Ceg_lista.SelectedItem is Ugyfelek ugyfel))
            {
                CustomMessageBox.ShowOK("Kérem, válasszon céget.", "", "Értem");
                return;
            }
            using (ContextCegek _contextCegek = new ContextCegek(ConnstringCegek))
            {
                // While no user has been saved (MainWindow's password tab), anyone may enter.
                string kodolt_jelszo = Encrypt(Jelszo_txt.Password);
                if (_contextCegek.Users.Any() && !_contextCegek.Users.Any(x => x.Felhaszn == Felhasznalo_txt.Text && x.Jelszo == kodolt_jelszo))
                {
                    CustomMessageBox.ShowOK("Hibás felhasználónév vagy jelszó.", "", "Értem");
                    return;
                }
                // Leaves exactly the chosen company marked, for the next start.
                foreach (Ugyfelek u in _contextCegek.Ugyfelek)
                {
                    u.Valaszt = u.UgyfelekId == ugyfel.UgyfelekId;
                }
                _contextCegek.SaveChanges();
            }

            // The database name is "30" plus the id padded to three digits, so id "8" gives
            // "30008".
            Connstring = Kapcsolat("30" + ugyfel.id.PadLeft(3, '0'));
            using (Context _context = new Context(Connstring))
            {
                // A new company's database is made with the default chart of accounts and the
                // settings the windows read from it.
                if (!_context.Database.Exists())
                {
                    _context.Database.Create();
                    // D_0010 and D_0035 insert into adat without KapcsLezar.
                    _context.Database.ExecuteSqlCommand("ALTER TABLE adat ADD CONSTRAINT DF_adat_KapcsLezar DEFAULT 0 FOR KapcsLezar");
                    // Saved first so the accounts have their generated ids before the settings
                    // below refer to them.
                    List<FokonyviSzamlak> szamlak = FokonyviSzamlak.Alapszamlakeret();
                    _context.FokonyviSzamlak.AddRange(szamlak);
                    _context.SaveChanges();
                    foreach (KeyValuePair<string, string> beallitas in AlapBeallitasok)
                    {
                        // Cegneve gets the company name. Keys in AlapSzamlak get the id of the
                        // account with that number, and First throws if the default chart lacks
                        // it. All other keys get their default.
                        _context.AlapBeallitas.Add(new AlapBeallitas { Megnevezes = beallitas.Key, Ertek = beallitas.Key == "Cegneve" ? ugyfel.ugyfel
                            : AlapSzamlak.ContainsKey(beallitas.Key) ? szamlak.First(x => x.Fokszam == AlapSzamlak[beallitas.Key]).FokonyviSzamlakId.ToString() : beallitas.Value });
                    }
                    _context.SaveChanges();
                    // Set only when the database was created just now.
                    MainWindow.elso_belepes = true;
                }
            }
            // The static fields are set only after every check and the database setup have
            // succeeded.
            SelectedUgyfel = ugyfel.ugyfel;
            rogzito = Felhasznalo_txt.Text;
            Walk_Through_DOC_DOCX.Established = true;
            belepett = true;
            Close();
        }

        private void Kilepes_click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // True when the window closes without a login, through Kilépés or the title bar.
            MainWindow.teljes_kilepes = !belepett;
        }
    }
}
