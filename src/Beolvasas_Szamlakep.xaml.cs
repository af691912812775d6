using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Ixnenex
{
    /// <summary>
    /// A one-row record that feeds the report's "DataSet2" and is filled only by GetEladoVevo. The
    /// unsuffixed name, address and tax fields receive the elado_* values, and the fields ending in
    /// "1" receive the vevo_* values.
    /// </summary>
    internal class SzlaFejlec
    {
        public string SzlaTip { get; set; }
        public string SzlaFizMod { get; set; }
        public string BankSzla { get; set; }
        public string SzlaNev { get; set; }
        public string SzlaCim { get; set; }
        public string SzlaAsz { get; set; }
        public string SzlaNev1 { get; set; }
        public string SzlaCim1 { get; set; }
        public string SzlaAsz1 { get; set; }
        public string KozAsz { get; set; }
        public string Kontir { get; set; }
    }

    /// <summary>
    /// A label and value row for the report's "DataSet4". Heading rows leave Ertek null, so only
    /// the label is shown for them.
    /// </summary>
    internal class SzlaOsszesites
    {
        public string Megnevezes { get; set; }
        public decimal? Ertek { get; set; }
    }

    /// <summary>
    /// Interaction logic for Beolvasas_Szamlakep.xaml
    /// </summary>
    public partial class Beolvasas_Szamlakep : Window
    {
        /// <summary>
        /// The same context serves every query in this window. GetSzamlaFejlec reads only its Local
        /// cache, so that invoice row must already be tracked by this context before the report is
        /// built.
        /// </summary>
        private Context _context;
        public static bool szerkesztesi_engedely = false;
        /// <summary>
        /// The key that every query filters on. It selects one invoice header and its item rows.
        /// </summary>
        int beolv_szlak_id;
        /// <summary>
        /// Copied unchanged into the Kontir field of the header row.
        /// </summary>
        string kapott_kontir;
        public Model.ViewModel viewModel { set; get; }

        private UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// RunWorkerCompleted is raised on the thread that called RunWorkerAsync, here the UI
        /// thread from Window_Loaded. That makes it valid to touch the report control in the
        /// completion handler. The work step itself does nothing.
        /// </summary>
        BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// The arguments are stored before InitializeComponent, so they are set before any
        /// XAML-triggered event runs. The height is 85% of the primary screen, for example 1080
        /// gives 918.
        /// </summary>
        public Beolvasas_Szamlakep(Context _context, int beolv_szlak_id, string kontir)
        {
            this._context = _context;
            this.beolv_szlak_id = beolv_szlak_id;
            this.kapott_kontir = kontir;

            InitializeComponent();

            this.Height = System.Windows.SystemParameters.PrimaryScreenHeight * 0.85;
            // The merged dictionaries are cleared first, so only the style file named by the user
            // preference stays active and styles from other files cannot override it.
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(dict);

            viewModel = new Model.ViewModel() { FontSize = UserPreferences.BetuMeret };

            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // RunWorkerAsync throws while the worker is still running, so a repeated Loaded event
            // is ignored instead.
            if (!backgroundWorker.IsBusy) backgroundWorker.RunWorkerAsync();
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
        }

        /// <summary>
        /// Builds the report once the worker ends. The embedded definition is set first, then four
        /// data sources are attached under the names "DataSet1" to "DataSet4", which must match the
        /// dataset names inside the report definition. RefreshReport comes last so the rendering
        /// sees all four sources.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SzamlakepReport.LocalReport.ReportEmbeddedResource = "Ixnenex.Report1.rdlc";

            Microsoft.Reporting.WinForms.ReportDataSource rds = new Microsoft.Reporting.WinForms.ReportDataSource("DataSet1", GetSzamlaFejlec());
            this.SzamlakepReport.LocalReport.DataSources.Add(rds);

            Microsoft.Reporting.WinForms.ReportDataSource rds1 = new Microsoft.Reporting.WinForms.ReportDataSource("DataSet2", GetEladoVevo());
            this.SzamlakepReport.LocalReport.DataSources.Add(rds1);

            Microsoft.Reporting.WinForms.ReportDataSource rds2 = new Microsoft.Reporting.WinForms.ReportDataSource("DataSet3", GetSzamlatetel());
            this.SzamlakepReport.LocalReport.DataSources.Add(rds2);

            Microsoft.Reporting.WinForms.ReportDataSource rds3 = new Microsoft.Reporting.WinForms.ReportDataSource("DataSet4", GetSzamlosszesites());
            this.SzamlakepReport.LocalReport.DataSources.Add(rds3);

            this.SzamlakepReport.RefreshReport();
        }

        /// <summary>
        /// Loads the invoice's items once and computes in memory. GroupBy on a list keeps keys in
        /// the order they first appear. For example, items with rates A 100, A 50 and B 10 give
        /// rate rows A 150 and B 10.
        /// </summary>
        List<SzlaOsszesites> GetSzamlosszesites()
        {
            List<Model.BeolvSzamlakTetel> lista = _context.BeolvSzamlakTetel.Where(a => a.BeolvSzamlakId == this.beolv_szlak_id).ToList();
            List<Adoossz> adossz = lista.GroupBy(x => x.Adokulcs).Select(g => new Adoossz
            {
                Adokulcs = g.Key,
                Adoertekhuf = g.Sum(x => x.Adoertekhuf)
            }).ToList();
            // Sum over decimal? skips null values and returns 0 for an empty list. So with no
            // items each total shows 0, not blank.
            decimal? nettoopv = lista.Where(a => a.BeolvSzamlakId == this.beolv_szlak_id).Sum(x => x.Nettoarhuf);
            decimal? afaopv = lista.Where(a => a.BeolvSzamlakId == this.beolv_szlak_id).Sum(x => x.Adoertekhuf);
            decimal? bruttoopv = lista.Where(a => a.BeolvSzamlakId == this.beolv_szlak_id).Sum(x => x.Bruttoarhuf);
            List<SzlaOsszesites> szlaOsszesites = new List<SzlaOsszesites>();
            // The resulting row order is fixed: a heading, the net total, a second heading, one
            // row per rate, the VAT total, then the gross total.
            szlaOsszesites.Add(new SzlaOsszesites { Megnevezes = "Számla összesítő:" });
            szlaOsszesites.Add(new SzlaOsszesites { Megnevezes = "Számla nettó értéke", Ertek = nettoopv });
            szlaOsszesites.Add(new SzlaOsszesites { Megnevezes = "Áfa százaléka és értéke" });
            for (int i = 0; i < adossz.Count; i++)
            {
                szlaOsszesites.Add(new SzlaOsszesites { Megnevezes = adossz[i].Adokulcs, Ertek = adossz[i].Adoertekhuf });
            }
            szlaOsszesites.Add(new SzlaOsszesites { Megnevezes = "Áthárított áfa összege", Ertek = afaopv });
            szlaOsszesites.Add(new SzlaOsszesites { Megnevezes = "Számla bruttó végösszege", Ertek = bruttoopv });
            return szlaOsszesites;
        }

        /// <summary>
        /// Unlike GetSzamlaFejlec, this queries the database rather than the Local cache. The rows
        /// are passed as-is to "DataSet3".
        /// </summary>
        List<Model.BeolvSzamlakTetel> GetSzamlatetel()
        {
            return _context.BeolvSzamlakTetel.Where(x => x.BeolvSzamlakId == this.beolv_szlak_id).ToList();
        }

        /// <summary>
        /// Builds the single seller and buyer header row. Every field starts empty except Kontir,
        /// so if the invoice is not found the row carries only Kontir. When VevoSzallJelzes is "V",
        /// our company, taken from the settings, fills the seller block and the invoice partner
        /// fills the buyer block. Otherwise the blocks are swapped and the bank account is filled.
        /// </summary>
        List<SzlaFejlec> GetEladoVevo()
        {
            string szlatipus_mezo = "";
            string penzmod_mezo = "";
            string bank_mezo = "";
            string elado_mezo = "";
            string elado_cim_mezo = "";
            string elado_asz_mezo = "";
            string vevo_mezo = "";
            string vevo_cim_mezo = "";
            string vevo_asz_mezo = "";
            string kontir_mezo = kapott_kontir;
            string kozosasz_mezo = "";
            string asz_valt = "";
            string[] split;

            Model.BeolvSzamlak TetelTorzs = _context.BeolvSzamlak.Where(x => x.BeolvSzamlakId == this.beolv_szlak_id).FirstOrDefault();
            if (TetelTorzs != null)
            {
                split = null;
                // A code not listed in this switch, or in the next one, leaves its field empty.
                switch (TetelTorzs.Szlatipus)
                {
                    case "NORMAL":
                        szlatipus_mezo = "SZÁMLA";
                        break;
                    case "SIMPLIFIED":
                        szlatipus_mezo = "EGYSZERŰSÍTETT SZÁMLA";
                        break;
                    case "AGGREGATE":
                        szlatipus_mezo = "GYŰJTŐ SZÁMLA";
                        break;
                }
                switch (TetelTorzs.Fiz_mod)
                {
                    case "TRANSFER":
                        penzmod_mezo = "ÁTUTALÁS";
                        break;
                    case "CASH":
                        penzmod_mezo = "KÉSZPÉNZ";
                        break;
                    case "CARD":
                        penzmod_mezo = "KÁRTYA";
                        break;
                    case "VOUCHER":
                        penzmod_mezo = "UTALVÁNY";
                        break;
                    case "OTHER":
                        penzmod_mezo = "EGYÉB";
                        break;
                }

                // EladoAdoszama must contain at least two ']' characters, because indexes 1 and 2
                // are read. For example "A]B]" splits into "A", "B" and "". With fewer parts this
                // throws.
                string[] split1 = TetelTorzs.EladoAdoszama.Split(']');
                asz_valt = split1[0];
                string k_asz_valt = split1[1];
                string csop_asz = split1[2];

                if (TetelTorzs.VevoSzallJelzes == "V")
                {
                    // Prop6 is a ';'-separated company record with at least six fields: [0] name,
                    // [1] tax number, [3] [4] [5] address parts. A missing or empty Prop6 is padded
                    // with empty fields, so the company block stays empty.
                    split = ((_context.AlapBeallitas.Where(x => x.Megnevezes == "Prop6").FirstOrDefault()?.Ertek ?? "") + ";;;;;").Split(';');
                    elado_mezo = "Eladó: " + split[0];
                    elado_cim_mezo = split[3] + " " + split[4] + "," + split[5];
                    // Unlike Prop6, a missing NavAdoszam row is not defaulted, and a value shorter
                    // than eight characters makes Substring throw. For example, 11 characters
                    // "aaaaaaaabcc" become "aaaaaaaa-b-cc". Eight to ten characters give the first
                    // eight followed by a trailing "-".
                    string navado = _context.AlapBeallitas.Where(x => x.Megnevezes == "NavAdoszam").FirstOrDefault().Ertek;
                    elado_asz_mezo = navado.Substring(0, 8) + "-" + (navado.Length > 10 ? (navado.Substring(8, 1) + "-" + navado.Substring(9, 2)) : "");

                    vevo_mezo = "Vevő: " + TetelTorzs.EladoNev;
                    // When the first tax part is present and the third is empty, the partner is
                    // matched on the first eight characters of its tax number. Otherwise it is
                    // matched on the exact name. Either way, rows with Torolt set to true are
                    // skipped, the first match wins, and no match leaves the address empty.
                    if (asz_valt != "" && string.IsNullOrEmpty(csop_asz))
                    {
                        // This branch queries the database, as the incoming branch below does.
                        var partner = _context.Partner.Where(x => (x.Adoszam.Length > 7 && x.Adoszam.Substring(0, 8) == asz_valt.Substring(0, 8) && x.Torolt != true)).FirstOrDefault();
                        // The address is formatted as postcode, space, town, comma, street.
                        if (partner != null) vevo_cim_mezo = partner.Iranyitoszam + " " + partner.Helyiseg + ", " + partner.Cim;
                    }
                    else
                    {
                        var partner = (_context.Partner.Where(x => x.PartnerNev == TetelTorzs.EladoNev && x.Torolt != true)).FirstOrDefault();
                        if (partner != null) vevo_cim_mezo = partner.Iranyitoszam + " " + partner.Helyiseg + ", " + partner.Cim;
                    }

                    // Splits the same field again, so the same rule about three parts applies. The
                    // second and third parts (community VAT number and group tax number) are joined
                    // with a space and shown as KozAsz.
                    string[] split_bch = TetelTorzs.EladoAdoszama.Split(']');
                    vevo_asz_mezo = split_bch[0];
                    kozosasz_mezo = split_bch[1] + " " + split_bch[2];

                }
                else
                {
                    // Only this branch fills the bank account field.
                    bank_mezo = TetelTorzs.EladoBankszamla;
                    elado_mezo = "Eladó: " + TetelTorzs.EladoNev;
                    if (asz_valt != "" && string.IsNullOrEmpty(csop_asz))
                    {
                        // The same partner lookup as in the outgoing branch, but the address goes
                        // to the seller block.
                        var partner = _context.Partner.Where(x => (x.Adoszam.Length > 7 && x.Adoszam.Substring(0, 8) == asz_valt.Substring(0, 8) && x.Torolt != true)).FirstOrDefault();
                        if (partner != null) elado_cim_mezo = partner.Iranyitoszam + " " + partner.Helyiseg + ", " + partner.Cim;
                    }
                    else
                    {
                        var partner = (_context.Partner.Where(x => x.PartnerNev == TetelTorzs.EladoNev && x.Torolt != true)).FirstOrDefault();
                        if (partner != null) elado_cim_mezo = partner.Iranyitoszam + " " + partner.Helyiseg + ", " + partner.Cim;
                    }

                    string[] split_bch = TetelTorzs.EladoAdoszama.Split(']');
                    elado_asz_mezo = split_bch[0];
                    kozosasz_mezo = split_bch[1] + " " + split_bch[2];

                    // For incoming invoices our company fills the buyer block, and the buyer tax
                    // number comes straight from Prop6[1] without reformatting. A missing or empty
                    // Prop6 is padded with empty fields, as above.
                    split = ((_context.AlapBeallitas.Where(x => x.Megnevezes == "Prop6").FirstOrDefault()?.Ertek ?? "") + ";;;;;").Split(';');
                    vevo_mezo = "Vevő: " + split[0];
                    vevo_cim_mezo = split[3] + " " + split[4] + "," + split[5];
                    vevo_asz_mezo = split[1];
                }
            }
            // The list always holds exactly one row, which the report binds as "DataSet2".
            List<SzlaFejlec> l = new List<SzlaFejlec>();
            l.Add(new SzlaFejlec
            {
                SzlaTip = szlatipus_mezo,
                SzlaFizMod = penzmod_mezo,
                BankSzla = bank_mezo,
                SzlaNev = elado_mezo,
                SzlaCim = elado_cim_mezo,
                SzlaAsz = elado_asz_mezo,
                SzlaNev1 = vevo_mezo,
                SzlaCim1 = vevo_cim_mezo,
                SzlaAsz1 = vevo_asz_mezo,
                Kontir = kontir_mezo,
                KozAsz = kozosasz_mezo

            });


            return l;
        }


        /// <summary>
        /// Feeds "DataSet1" from invoices already tracked by the context. The date fields are
        /// turned into text, spaces are removed, and the first ten characters are kept. For
        /// example, with a date string shaped "yyyy. MM. dd. h:mm:ss" that leaves "yyyy.MM.dd". A
        /// text shorter than ten characters after stripping makes Substring throw. Fiz_hatarido
        /// only has its '-' characters replaced with '.', and a null EredetiSzlaszam shows as "-".
        /// </summary>
        List<TetelekSor> GetSzamlaFejlec()
        {
            return _context.BeolvSzamlak.Local.Where(x => (x.BeolvSzamlakId == this.beolv_szlak_id)).Select(s => new TetelekSor
            {
                Szlasorszam = s.Szlasorszam,
                EredetiSzlasorszam = s.EredetiSzlaszam == null ? "-" : s.EredetiSzlaszam,
                Szladatum = (s.Szladatum).ToString().Replace(" ", "").Substring(0, 10),
                Teljdatum = s.Teljdatum.ToString().Replace(" ", "").Substring(0, 10),
                Partner = s.EladoNev,
                Penznem = s.Penznem,
                VegOssz = s.Vegosszeghuf,
                Szamviteli = s.SzamviteliTelj != null ? s.SzamviteliTelj.Replace(" ", "").Substring(0, 10) : "",
                TeljTol = s.Teljidoszaktol != null ? s.Teljidoszaktol.Replace(" ", "").Substring(0, 10) : "",
                TeljIg = s.Teljidoszakig != null ? s.Teljidoszakig.Replace(" ", "").Substring(0, 10) : "",
                Fiz_hatarido = s.Fiz_hatarido != null ? s.Fiz_hatarido.Replace("-", ".") : "",
                Fizetesi_mod = s.Fiz_mod,
                IdoszakosElszJelzes = s.IdoszakosElszJelzes,
                PenzugyiAfa = s.PenzugyiAfa
            }).ToList();
        }
    }
}
