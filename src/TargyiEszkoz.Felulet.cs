/*
 * Builds the whole asset window in code. It is a borderless window with its own title bar, a
 * rotated button for asset entry, an entry form that starts hidden, four read-only data grids and
 * a row of depreciation buttons. The entry form is a 29-row grid. The local Sor helper places each
 * field after all controls exist, and each required field then gets a transparent Rectangle in its
 * own cell. Text boxes reformat themselves when they lose focus. Closing the window clears
 * MainWindow.Targyi and disposes _context.
 */
using System;
using System.Data.Entity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Ixnenex.Model;

namespace Ixnenex
{
    public partial class TargyiEszkoz : Window
    {
        #region layout

        internal Border windowsborder;
        internal Grid windowcontent;
        internal Grid windowtitle;
        internal TextBlock cimsor;
        internal StackPanel wingombok;
        internal Button MinimizeButton;
        internal Button MaximizeButton;
        internal Image MaxImage;
        internal Button CloseButton;
        internal Button eszkfelvite_btn;
        internal ScrollViewer Eszkozok_felvitelScv;
        internal Grid Eszkozok_felvitel_Grid;
        internal ComboBox tipus_cmb;
        internal Button eszkoz_lekerd_btn;
        internal Button ert_eszkoz_lekerd_btn;
        /// <summary>
        /// Frames for required fields. InitializeComponent gives them a transparent 2-point stroke.
        /// Of these, the focus handlers below recolour only border_bekertek.
        /// </summary>
        internal Rectangle border_megnevezes;
        internal TextBox eszkneve;
        internal TextBox szallito;
        internal TextBox helyiseg;
        internal TextBox hely;
        internal TextBox leltariszam;
        internal ComboBox munkasz_cmb;
        internal Rectangle border_mennyiseg;
        internal TextBox mennyiseg;
        internal TextBox megyseg;
        internal TextBox bizszam;
        internal Rectangle border_bekertek;
        internal TextBox bekertek;
        internal DatePicker bekdt;
        internal DatePicker aktivalasdt;
        internal DatePicker ecs_nyito_dt;
        internal TextBox nyitoecs;
        internal Rectangle border_sztvecsszazalek;
        internal TextBox sztv_ecsszazalek;
        internal Rectangle border_sztv_evek;
        internal TextBox sztv_evekszama;
        internal Button Ecskulcsvaltas_btn;
        internal TextBox maradvanyertek;
        internal Rectangle border_adoecsszazalek;
        internal TextBox ado_ecsszazalek;
        internal Rectangle border_adotv_evek;
        internal TextBox ado_evekszama;
        internal TextBox fejltartalek;
        internal Rectangle border_eszkszla;
        internal ComboBox eszkszla_cmb;
        internal Rectangle border_ecsszla;
        internal ComboBox ecsszla_cmb;
        internal Rectangle border_tfecsszla;
        internal ComboBox tfeluli_cmb;
        internal Rectangle border_ecsktgszla;
        internal ComboBox ecsktgszla_cmb;
        internal RadioButton eves_chk;
        internal RadioButton havi_chk;
        internal Button kalkulal_btn;
        internal Button Raaktivalas_btn;
        internal CheckBox chckrogzit1;
        internal TextBox raaktertek;
        internal Grid EszkozokGrid;
        internal DataGrid eszkozokDataGrid;
        internal DataGridTextColumn teTipus;
        internal DataGridTextColumn teMegnev;
        internal DataGridTextColumn teLeltSz;
        internal DataGridTextColumn teMenny;
        internal DataGridTextColumn teMennyegys;
        internal DataGridTextColumn teBizsz;
        internal DataGridTextColumn teBekert;
        internal DataGridTextColumn bekerdt;
        internal DataGridTextColumn aktivdt;
        internal DataGridTextColumn ecs_elsz_dt;
        internal DataGridTextColumn teNyitÉcs;
        internal DataGridTextColumn teSztvEcs;
        internal DataGridTextColumn teSztvEveksz;
        internal DataGridTextColumn teMaradv;
        internal DataGridTextColumn teAdoEcs;
        internal DataGridTextColumn teAdoEveksz;
        internal DataGridTextColumn teFejlTart;
        internal DataGridTextColumn teEszkSzla;
        internal DataGridTextColumn teEcsSzla;
        internal DataGridTextColumn teEcsktg;
        internal DataGridTextColumn terendkiv;
        internal DataGridTextColumn teGyak;
        internal DataGridTextColumn teMusz;
        internal DataGrid beruhDataGrid;
        internal DataGridCheckBoxColumn akt;
        internal DataGridTextColumn ber_sorszam;
        internal DataGridTextColumn ber_datum;
        internal DataGridTextColumn ber_telj;
        internal DataGridTextColumn ber_part;
        internal DataGridTextColumn ber_termnev;
        internal DataGridTextColumn ber_osszeg;
        internal DataGridTextColumn ber_vegosszeg;
        internal DataGridTextColumn ber_menny;
        internal DataGridTextColumn ber_mertegys;
        internal DataGrid tervDataGrid;
        internal DataGridTextColumn datum;
        internal DataGridTextColumn megnev;
        internal DataGridTextColumn idoszak;
        internal DataGridTextColumn ecs_szazalek;
        internal DataGridTextColumn brertek_nov;
        internal DataGridTextColumn brertek_csok;
        internal DataGridTextColumn napok;
        internal DataGridTextColumn ecs;
        internal DataGridTextColumn halmecs;
        internal DataGridTextColumn netto_ert;
        internal DataGridTextColumn konyv_azon;
        internal DataGrid tervDataGrid1;
        internal DataGridTextColumn datum1;
        internal DataGridTextColumn megnev1;
        internal DataGridTextColumn idoszak1;
        internal DataGridTextColumn ecs_szazalek1;
        internal DataGridTextColumn brertek_nov1;
        internal DataGridTextColumn brertek_csok1;
        internal DataGridTextColumn napok1;
        internal DataGridTextColumn ecs1;
        internal DataGridTextColumn halmecs1;
        internal DataGridTextColumn netto_ert1;
        internal DataGridTextColumn konyv_azon1;
        internal StackPanel GombSor;
        internal DatePicker EcsElszdt;
        internal Button buttonEcsCsoportos;
        internal TextBox osszeg;
        internal Button btn_Tervenfeluli_ecs;
        internal Button btn_Kivezetes;
        internal CheckBox chckrogzit;

        /// <summary>
        /// The order of steps matters. Every control must be created before Sor positions it, and
        /// the frame loop must run after Sor because it copies each field's row and column. The
        /// outer grid has 10 columns: 0 is auto, 1 is 4 pixels, 2–3 are 270 each and 4–9 share the
        /// rest. The entry ScrollViewer covers columns 2–3, and EszkozokGrid spans 2–9 on top of
        /// it. In EszkozokGrid, rows 1, 3, 6 and 8 are star-sized for the four tables; the others
        /// are auto-sized for labels and the button bar. The tax plan grid reuses the accounting
        /// grid's headers and Binding objects column by column, so both grids must keep the same 11
        /// columns.
        /// </summary>
        public void InitializeComponent()
        {
            Loaded += Window_Loaded;
            Closed += Window_Closed;
            Title = "Tárgyi eszközök";
            WindowStyle = WindowStyle.None;

            windowsborder = new Border { BorderThickness = new Thickness(1) };
            windowcontent = new Grid();
            windowcontent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            windowcontent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // 0: a felvitel gombja, 2-3: a felviteli rács, 4-9 (vagy 2-9, ha a rács rejtett): a táblák
            for (int i = 0; i < 10; i++)
            {
                windowcontent.ColumnDefinitions.Add(new ColumnDefinition { Width = i == 0 ? GridLength.Auto : i == 1 ? new GridLength(4) : i < 4 ? new GridLength(270) : new GridLength(1, GridUnitType.Star) });
            }
            windowsborder.Child = windowcontent;
            Content = windowsborder;

            // Egy felirat a rács adott sorában.
            Label Felirat(string szoveg, int sor)
            {
                var cimke = new Label { Content = szoveg, VerticalAlignment = VerticalAlignment.Center };
                Grid.SetRow(cimke, sor);
                return cimke;
            }

            // címsor és ablakgombok
            windowtitle = new Grid();
            Grid.SetColumnSpan(windowtitle, 10);
            windowcontent.Children.Add(windowtitle);
            windowtitle.Children.Add(cimsor = new TextBlock { Text = "Tárgyi eszközök", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 0, 0, 0) });
            wingombok = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            windowtitle.Children.Add(wingombok);
            wingombok.Children.Add(MinimizeButton = new Button { Content = "_", Width = 30 });
            MaxImage = new Image();
            wingombok.Children.Add(MaximizeButton = new Button { Content = MaxImage, Width = 30 });
            wingombok.Children.Add(CloseButton = new Button { Content = "X", Width = 30 });

            eszkfelvite_btn = new Button { Content = "Eszköz felvitele", LayoutTransform = new RotateTransform(270), VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(4) };
            eszkfelvite_btn.Click += btn_eszkozfelvitel_Click;
            Grid.SetRow(eszkfelvite_btn, 1);
            windowcontent.Children.Add(eszkfelvite_btn);

            // eszköz felvitele
            Eszkozok_felvitel_Grid = new Grid();
            Eszkozok_felvitelScv = new ScrollViewer { Content = Eszkozok_felvitel_Grid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Visibility = Visibility.Hidden };
            Grid.SetRow(Eszkozok_felvitelScv, 1);
            Grid.SetColumn(Eszkozok_felvitelScv, 2);
            Grid.SetColumnSpan(Eszkozok_felvitelScv, 2);
            windowcontent.Children.Add(Eszkozok_felvitelScv);
            Eszkozok_felvitel_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Eszkozok_felvitel_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Eszkozok_felvitel_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            for (int i = 0; i < 29; i++)
            {
                Eszkozok_felvitel_Grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            Eszkozok_felvitel_Grid.Children.Add(tipus_cmb = new ComboBox());
            eszkoz_lekerd_btn = new Button { Name = "eszkoz_lekerd_btn", Content = "Eszközök" };
            eszkoz_lekerd_btn.Click += Eszk_lekerdezese_Click;
            Eszkozok_felvitel_Grid.Children.Add(eszkoz_lekerd_btn);
            ert_eszkoz_lekerd_btn = new Button { Name = "ert_eszkoz_lekerd_btn", Content = "Ért.Eszközök", HorizontalAlignment = HorizontalAlignment.Left };
            ert_eszkoz_lekerd_btn.Click += Eszk_lekerdezese_Click;
            Eszkozok_felvitel_Grid.Children.Add(ert_eszkoz_lekerd_btn);
            Eszkozok_felvitel_Grid.Children.Add(border_megnevezes = new Rectangle());
            Eszkozok_felvitel_Grid.Children.Add(eszkneve = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(szallito = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(helyiseg = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(hely = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(leltariszam = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(munkasz_cmb = new ComboBox { IsEditable = true });
            Eszkozok_felvitel_Grid.Children.Add(border_mennyiseg = new Rectangle());
            Eszkozok_felvitel_Grid.Children.Add(mennyiseg = new TextBox { Text = "1" });
            Eszkozok_felvitel_Grid.Children.Add(megyseg = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(bizszam = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(border_bekertek = new Rectangle());
            bekertek = new TextBox { Text = "0" };
            bekertek.LostKeyboardFocus += osszeg_formazas_LostKeyboardFocus;
            Eszkozok_felvitel_Grid.Children.Add(bekertek);
            Eszkozok_felvitel_Grid.Children.Add(bekdt = new DatePicker { SelectedDate = DateTime.Today });
            Eszkozok_felvitel_Grid.Children.Add(aktivalasdt = new DatePicker { SelectedDate = DateTime.Today });
            Eszkozok_felvitel_Grid.Children.Add(ecs_nyito_dt = new DatePicker());
            nyitoecs = new TextBox { Text = "0" };
            nyitoecs.LostKeyboardFocus += osszeg_formazas_LostKeyboardFocus;
            Eszkozok_felvitel_Grid.Children.Add(nyitoecs);
            Eszkozok_felvitel_Grid.Children.Add(border_sztvecsszazalek = new Rectangle());
            sztv_ecsszazalek = new TextBox();
            sztv_ecsszazalek.LostKeyboardFocus += szazalek_formazas_LostKeyboardFocus;
            Eszkozok_felvitel_Grid.Children.Add(sztv_ecsszazalek);
            Eszkozok_felvitel_Grid.Children.Add(border_sztv_evek = new Rectangle());
            sztv_evekszama = new TextBox();
            sztv_evekszama.LostKeyboardFocus += evekbol_szazalek_LostKeyboardFocus;
            Eszkozok_felvitel_Grid.Children.Add(sztv_evekszama);
            Ecskulcsvaltas_btn = new Button { Content = "Kulcsváltás" };
            Ecskulcsvaltas_btn.Click += Raaktivalas_Click;
            Eszkozok_felvitel_Grid.Children.Add(Ecskulcsvaltas_btn);
            maradvanyertek = new TextBox { Text = "0" };
            maradvanyertek.LostKeyboardFocus += osszeg_formazas_LostKeyboardFocus;
            Eszkozok_felvitel_Grid.Children.Add(maradvanyertek);
            Eszkozok_felvitel_Grid.Children.Add(border_adoecsszazalek = new Rectangle());
            ado_ecsszazalek = new TextBox();
            ado_ecsszazalek.LostKeyboardFocus += szazalek_formazas_LostKeyboardFocus;
            Eszkozok_felvitel_Grid.Children.Add(ado_ecsszazalek);
            Eszkozok_felvitel_Grid.Children.Add(border_adotv_evek = new Rectangle());
            ado_evekszama = new TextBox();
            ado_evekszama.LostKeyboardFocus += evekbol_szazalek_adoszerint_LostKeyboardFocus;
            Eszkozok_felvitel_Grid.Children.Add(ado_evekszama);
            fejltartalek = new TextBox { Text = "0" };
            fejltartalek.LostKeyboardFocus += osszeg_formazas_LostKeyboardFocus;
            Eszkozok_felvitel_Grid.Children.Add(fejltartalek);
            Eszkozok_felvitel_Grid.Children.Add(border_eszkszla = new Rectangle());
            Eszkozok_felvitel_Grid.Children.Add(eszkszla_cmb = new ComboBox());
            Eszkozok_felvitel_Grid.Children.Add(border_ecsszla = new Rectangle());
            Eszkozok_felvitel_Grid.Children.Add(ecsszla_cmb = new ComboBox());
            Eszkozok_felvitel_Grid.Children.Add(border_tfecsszla = new Rectangle());
            Eszkozok_felvitel_Grid.Children.Add(tfeluli_cmb = new ComboBox());
            Eszkozok_felvitel_Grid.Children.Add(border_ecsktgszla = new Rectangle());
            Eszkozok_felvitel_Grid.Children.Add(ecsktgszla_cmb = new ComboBox());
            Eszkozok_felvitel_Grid.Children.Add(eves_chk = new RadioButton { Content = "Éves", IsChecked = true, VerticalAlignment = VerticalAlignment.Center });
            Eszkozok_felvitel_Grid.Children.Add(havi_chk = new RadioButton { Content = "Havi", VerticalAlignment = VerticalAlignment.Center });
            kalkulal_btn = new Button { Content = "Terv készítése" };
            kalkulal_btn.Click += TervKeszites_Click;
            Eszkozok_felvitel_Grid.Children.Add(kalkulal_btn);
            Raaktivalas_btn = new Button { Content = "Ráaktiválás" };
            Raaktivalas_btn.Click += Raaktivalas_Click;
            Eszkozok_felvitel_Grid.Children.Add(Raaktivalas_btn);
            Eszkozok_felvitel_Grid.Children.Add(chckrogzit1 = new CheckBox { Content = "Rögzítés", VerticalAlignment = VerticalAlignment.Center });
            raaktertek = new TextBox();
            raaktertek.LostKeyboardFocus += osszeg_formazas_LostKeyboardFocus;
            Eszkozok_felvitel_Grid.Children.Add(raaktertek);

            // Egy sor a felviteli rácson: a felirat a 0. oszlopban, a mezők utána; felirat nélkül
            // a mezők a 0. oszloptól.
            void Sor(int sor, string felirat, params FrameworkElement[] mezok)
            {
                if (felirat != null)
                {
                    Eszkozok_felvitel_Grid.Children.Add(Felirat(felirat, sor));
                }
                for (int i = 0; i < mezok.Length; i++)
                {
                    mezok[i].Margin = new Thickness(2);
                    Grid.SetRow(mezok[i], sor);
                    Grid.SetColumn(mezok[i], (felirat == null ? 0 : 1) + i);
                }
            }
            Sor(0, "Típus", tipus_cmb);
            Sor(1, null, eszkoz_lekerd_btn, ert_eszkoz_lekerd_btn);
            Sor(2, "Megnevezés", eszkneve);
            Sor(3, "Szállító", szallito);
            Sor(4, "Helyiség", helyiseg);
            Sor(5, "Hely", hely);
            Sor(6, "Leltári szám", leltariszam);
            Sor(7, "Munkaszám", munkasz_cmb);
            Sor(8, "Mennyiség", mennyiseg);
            Sor(9, "Mennyiségi egység", megyseg);
            Sor(10, "Bizonylatszám", bizszam);
            Sor(11, "Bekerülési érték", bekertek);
            Sor(12, "Bekerülés dátuma", bekdt);
            Sor(13, "Aktiválás dátuma", aktivalasdt);
            Sor(14, "Nyitó écs dátuma", ecs_nyito_dt);
            Sor(15, "Nyitó écs", nyitoecs);
            Sor(16, "Sztv. szerinti écs %", sztv_ecsszazalek, Ecskulcsvaltas_btn);
            Sor(17, "Sztv. szerinti évek száma", sztv_evekszama);
            Sor(18, "Maradványérték", maradvanyertek);
            Sor(19, "Adótv. szerinti écs %", ado_ecsszazalek);
            Sor(20, "Adótv. szerinti évek száma", ado_evekszama);
            Sor(21, "Fejlesztési tartalék", fejltartalek);
            Sor(22, "Eszközszámla", eszkszla_cmb);
            Sor(23, "Écs számla", ecsszla_cmb);
            Sor(24, "Terven felüli écs számla", tfeluli_cmb);
            Sor(25, "Écs költségszámla", ecsktgszla_cmb);
            Sor(26, "Écs elszámolás", eves_chk, havi_chk);
            Sor(27, null, kalkulal_btn, chckrogzit1, Raaktivalas_btn);
            Sor(28, "Ráaktivált érték", raaktertek);
            // A kötelező mezők kerete a mező cellájában, körülötte (a mező 2 pontos margóján).
            foreach (var (keret, mezo) in new (Rectangle, FrameworkElement)[] { (border_megnevezes, eszkneve), (border_mennyiseg, mennyiseg), (border_bekertek, bekertek), (border_sztvecsszazalek, sztv_ecsszazalek), (border_sztv_evek, sztv_evekszama), (border_adoecsszazalek, ado_ecsszazalek), (border_adotv_evek, ado_evekszama), (border_eszkszla, eszkszla_cmb), (border_ecsszla, ecsszla_cmb), (border_tfecsszla, tfeluli_cmb), (border_ecsktgszla, ecsktgszla_cmb) })
            {
                keret.StrokeThickness = 2;
                keret.Stroke = new SolidColorBrush(Colors.Transparent);
                Grid.SetRow(keret, Grid.GetRow(mezo));
                Grid.SetColumn(keret, Grid.GetColumn(mezo));
            }

            // eszközök, beruházások és ütemezések: felirat és tábla soronként, a gombsor a
            // számlák és a tervek között
            EszkozokGrid = new Grid();
            for (int i = 0; i < 9; i++)
            {
                EszkozokGrid.RowDefinitions.Add(new RowDefinition { Height = i == 1 || i == 3 || i == 6 || i == 8 ? new GridLength(1, GridUnitType.Star) : GridLength.Auto });
            }
            Grid.SetRow(EszkozokGrid, 1);
            Grid.SetColumn(EszkozokGrid, 2);
            Grid.SetColumnSpan(EszkozokGrid, 8);
            windowcontent.Children.Add(EszkozokGrid);

            EszkozokGrid.Children.Add(Felirat("Eszközök", 0));
            eszkozokDataGrid = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, SelectionMode = DataGridSelectionMode.Single, Margin = new Thickness(4, 0, 4, 4) };
            eszkozokDataGrid.MouseLeftButtonUp += EszkKivalasztottsora_MouseLeftButtonUp;
            eszkozokDataGrid.Columns.Add(teTipus = new DataGridTextColumn { Header = "Típus", Binding = new Binding("TeTipus") });
            eszkozokDataGrid.Columns.Add(teMegnev = new DataGridTextColumn { Header = "Megnevezés", Binding = new Binding("TeNeve") });
            eszkozokDataGrid.Columns.Add(teLeltSz = new DataGridTextColumn { Header = "Leltári szám", Binding = new Binding("TeLeltszam") });
            eszkozokDataGrid.Columns.Add(teMenny = new DataGridTextColumn { Header = "Mennyiség", Binding = new Binding("TeMennyiseg") });
            eszkozokDataGrid.Columns.Add(teMennyegys = new DataGridTextColumn { Header = "Mennyiségi egység", Binding = new Binding("TeMegyseg") });
            eszkozokDataGrid.Columns.Add(teBizsz = new DataGridTextColumn { Header = "Bizonylatszám", Binding = new Binding("TeBizszam") });
            eszkozokDataGrid.Columns.Add(teBekert = new DataGridTextColumn { Header = "Bekerülési érték", Binding = new Binding("Bekertek") { StringFormat = "N0" } });
            eszkozokDataGrid.Columns.Add(bekerdt = new DataGridTextColumn { Header = "Bekerülés dátuma", Binding = new Binding("Bekdt") { StringFormat = "yyyy.MM.dd" } });
            eszkozokDataGrid.Columns.Add(aktivdt = new DataGridTextColumn { Header = "Aktiválás dátuma", Binding = new Binding("Aktivalasdt") { StringFormat = "yyyy.MM.dd" } });
            eszkozokDataGrid.Columns.Add(ecs_elsz_dt = new DataGridTextColumn { Header = "Nyitó écs dátuma", Binding = new Binding("Nyitodt") { StringFormat = "yyyy.MM.dd" } });
            eszkozokDataGrid.Columns.Add(teNyitÉcs = new DataGridTextColumn { Header = "Nyitó écs", Binding = new Binding("Nyitoecs") { StringFormat = "N0" } });
            eszkozokDataGrid.Columns.Add(teSztvEcs = new DataGridTextColumn { Header = "Sztv. écs %", Binding = new Binding("Sztv_ecsszazalek") { StringFormat = "N2" } });
            eszkozokDataGrid.Columns.Add(teSztvEveksz = new DataGridTextColumn { Header = "Sztv. évek", Binding = new Binding("Sztv_evekszama") });
            eszkozokDataGrid.Columns.Add(teMaradv = new DataGridTextColumn { Header = "Maradványérték", Binding = new Binding("Maradvanyertek") { StringFormat = "N0" } });
            eszkozokDataGrid.Columns.Add(teAdoEcs = new DataGridTextColumn { Header = "Adótv. écs %", Binding = new Binding("Ado_ecsszazalek") { StringFormat = "N2" } });
            eszkozokDataGrid.Columns.Add(teAdoEveksz = new DataGridTextColumn { Header = "Adótv. évek", Binding = new Binding("Ado_evekszama") });
            eszkozokDataGrid.Columns.Add(teFejlTart = new DataGridTextColumn { Header = "Fejlesztési tartalék", Binding = new Binding("Fejltartalek") { StringFormat = "N0" } });
            eszkozokDataGrid.Columns.Add(teEszkSzla = new DataGridTextColumn { Header = "Eszközszámla", Binding = new Binding("Eszkszla") });
            eszkozokDataGrid.Columns.Add(teEcsSzla = new DataGridTextColumn { Header = "Écs számla", Binding = new Binding("Ecsszla") });
            eszkozokDataGrid.Columns.Add(teEcsktg = new DataGridTextColumn { Header = "Écs költségszámla", Binding = new Binding("Ecsktgszla") });
            eszkozokDataGrid.Columns.Add(terendkiv = new DataGridTextColumn { Header = "Terven felüli écs számla", Binding = new Binding("Tfecsszla") });
            eszkozokDataGrid.Columns.Add(teGyak = new DataGridTextColumn { Header = "Gyakoriság", Binding = new Binding("Gyakorisag") });
            eszkozokDataGrid.Columns.Add(teMusz = new DataGridTextColumn { Header = "Munkaszám", Binding = new Binding("TeMuSzam") });
            Grid.SetRow(eszkozokDataGrid, 1);
            EszkozokGrid.Children.Add(eszkozokDataGrid);

            // A sorok névtelen típusúak (Eszk_lekerdezese_Click), csak olvasható tagokkal: a jelölőnégyzet
            // (alapból kétirányú) kötése egyirányú.
            EszkozokGrid.Children.Add(Felirat("Számlatételek (Eszközök: beszerzés, Ért.Eszközök: értékesítés)", 2));
            beruhDataGrid = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, SelectionMode = DataGridSelectionMode.Single, Margin = new Thickness(4, 0, 4, 4) };
            beruhDataGrid.MouseLeftButtonUp += ElokeszitesRogziteshez_MouseLeftButtonUp;
            beruhDataGrid.Columns.Add(akt = new DataGridCheckBoxColumn { Header = "Rögzítve", Binding = new Binding("Rogzitve") { Mode = BindingMode.OneWay } });
            beruhDataGrid.Columns.Add(ber_sorszam = new DataGridTextColumn { Header = "Számla sorszáma", Binding = new Binding("Szlasorszam") });
            beruhDataGrid.Columns.Add(ber_datum = new DataGridTextColumn { Header = "Számla kelte", Binding = new Binding("Szladatum") { StringFormat = "yyyy.MM.dd" } });
            beruhDataGrid.Columns.Add(ber_telj = new DataGridTextColumn { Header = "Teljesítés", Binding = new Binding("Teljdatum") { StringFormat = "yyyy.MM.dd" } });
            beruhDataGrid.Columns.Add(ber_part = new DataGridTextColumn { Header = "Eladó", Binding = new Binding("EladoNev") });
            beruhDataGrid.Columns.Add(ber_termnev = new DataGridTextColumn { Header = "Termék", Binding = new Binding("Termeknev") });
            beruhDataGrid.Columns.Add(ber_osszeg = new DataGridTextColumn { Header = "Bruttó ár (HUF)", Binding = new Binding("Bruttoarhuf") { StringFormat = "N0" } });
            beruhDataGrid.Columns.Add(ber_vegosszeg = new DataGridTextColumn { Header = "Végösszeg (HUF)", Binding = new Binding("Vegosszeghuf") { StringFormat = "N0" } });
            beruhDataGrid.Columns.Add(ber_menny = new DataGridTextColumn { Header = "Mennyiség", Binding = new Binding("Menny") });
            beruhDataGrid.Columns.Add(ber_mertegys = new DataGridTextColumn { Header = "Mennyiségi egység", Binding = new Binding("Mertekegys") });
            Grid.SetRow(beruhDataGrid, 3);
            EszkozokGrid.Children.Add(beruhDataGrid);

            EszkozokGrid.Children.Add(Felirat("Értékcsökkenési terv a számviteli törvény szerint", 5));
            tervDataGrid = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, SelectionMode = DataGridSelectionMode.Single, Margin = new Thickness(4, 0, 4, 4) };
            tervDataGrid.Columns.Add(datum = new DataGridTextColumn { Header = "Dátum", Binding = new Binding("Datum") { StringFormat = "yyyy.MM.dd" } });
            tervDataGrid.Columns.Add(megnev = new DataGridTextColumn { Header = "Tétel", Binding = new Binding("TetelNev") });
            tervDataGrid.Columns.Add(idoszak = new DataGridTextColumn { Header = "Időszak", Binding = new Binding("Idoszak") });
            tervDataGrid.Columns.Add(ecs_szazalek = new DataGridTextColumn { Header = "Écs %", Binding = new Binding("Ecs_kulcs") { StringFormat = "N2" } });
            tervDataGrid.Columns.Add(brertek_nov = new DataGridTextColumn { Header = "Bruttó érték növekedés", Binding = new Binding("Brutto_ertek_nov") { StringFormat = "N0" } });
            tervDataGrid.Columns.Add(brertek_csok = new DataGridTextColumn { Header = "Bruttó érték csökkenés", Binding = new Binding("Brutto_ertek_csok") { StringFormat = "N0" } });
            tervDataGrid.Columns.Add(napok = new DataGridTextColumn { Header = "Napok", Binding = new Binding("Napok_szama") });
            tervDataGrid.Columns.Add(ecs = new DataGridTextColumn { Header = "Écs", Binding = new Binding("Ecs_nov") { StringFormat = "N0" } });
            tervDataGrid.Columns.Add(halmecs = new DataGridTextColumn { Header = "Halmozott écs", Binding = new Binding("Halm_Ecs") { StringFormat = "N0" } });
            tervDataGrid.Columns.Add(netto_ert = new DataGridTextColumn { Header = "Nettó érték", Binding = new Binding("Netto_ertek") { StringFormat = "N0" } });
            tervDataGrid.Columns.Add(konyv_azon = new DataGridTextColumn { Header = "Bizonylat", Binding = new Binding("Bizonylat_Id") });
            MenuItem idoszakiEcsMenuItem = new MenuItem { Header = "Écs elszámolása erre az időszakra" };
            idoszakiEcsMenuItem.Click += Idoszaki_ecs_contextmenu_Click;
            tervDataGrid.ContextMenu = new ContextMenu();
            tervDataGrid.ContextMenu.Items.Add(idoszakiEcsMenuItem);
            Grid.SetRow(tervDataGrid, 6);
            EszkozokGrid.Children.Add(tervDataGrid);

            EszkozokGrid.Children.Add(Felirat("Értékcsökkenési terv az adótörvény szerint", 7));
            tervDataGrid1 = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, SelectionMode = DataGridSelectionMode.Single, Margin = new Thickness(4, 0, 4, 4) };
            tervDataGrid1.Columns.Add(datum1 = new DataGridTextColumn());
            tervDataGrid1.Columns.Add(megnev1 = new DataGridTextColumn());
            tervDataGrid1.Columns.Add(idoszak1 = new DataGridTextColumn());
            tervDataGrid1.Columns.Add(ecs_szazalek1 = new DataGridTextColumn());
            tervDataGrid1.Columns.Add(brertek_nov1 = new DataGridTextColumn());
            tervDataGrid1.Columns.Add(brertek_csok1 = new DataGridTextColumn());
            tervDataGrid1.Columns.Add(napok1 = new DataGridTextColumn());
            tervDataGrid1.Columns.Add(ecs1 = new DataGridTextColumn());
            tervDataGrid1.Columns.Add(halmecs1 = new DataGridTextColumn());
            tervDataGrid1.Columns.Add(netto_ert1 = new DataGridTextColumn());
            tervDataGrid1.Columns.Add(konyv_azon1 = new DataGridTextColumn());
            // Ugyanazok a TargyiEszkEcsadatok sorok (Ecs_Tipus 2): a fejléc és a kötés a fenti tábláé.
            for (int i = 0; i < tervDataGrid.Columns.Count; i++)
            {
                tervDataGrid1.Columns[i].Header = tervDataGrid.Columns[i].Header;
                ((DataGridTextColumn)tervDataGrid1.Columns[i]).Binding = ((DataGridTextColumn)tervDataGrid.Columns[i]).Binding;
            }
            Grid.SetRow(tervDataGrid1, 8);
            EszkozokGrid.Children.Add(tervDataGrid1);

            // gombsor
            GombSor = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(4) };
            Grid.SetRow(GombSor, 4);
            EszkozokGrid.Children.Add(GombSor);
            GombSor.Children.Add(new Label { Content = "Elszámolás dátuma", VerticalAlignment = VerticalAlignment.Center });
            GombSor.Children.Add(EcsElszdt = new DatePicker { Margin = new Thickness(4) });
            buttonEcsCsoportos = new Button { Content = "Écs elszámolás", Margin = new Thickness(4) };
            buttonEcsCsoportos.Click += Idoszaki_ecs_elszamolas;
            GombSor.Children.Add(buttonEcsCsoportos);
            GombSor.Children.Add(new Label { Content = "Terven felüli écs összege", VerticalAlignment = VerticalAlignment.Center });
            osszeg = new TextBox { Width = 120, Margin = new Thickness(4), TextAlignment = TextAlignment.Right };
            osszeg.LostKeyboardFocus += osszeg_formazas_LostKeyboardFocus;
            GombSor.Children.Add(osszeg);
            btn_Tervenfeluli_ecs = new Button { Content = "Terven felüli écs", Margin = new Thickness(4) };
            btn_Tervenfeluli_ecs.Click += Tervenfeluli_ecs_elszamolas;
            GombSor.Children.Add(btn_Tervenfeluli_ecs);
            btn_Kivezetes = new Button { Content = "Kivezetés", Margin = new Thickness(4) };
            btn_Kivezetes.Click += Eszkoz_kivezetes;
            GombSor.Children.Add(btn_Kivezetes);
            GombSor.Children.Add(chckrogzit = new CheckBox { Content = "Rögzítés", Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center });
            Button excelExportButton = new Button { Content = "Excel export", Margin = new Thickness(4) };
            excelExportButton.Click += ExcelExport_click;
            GombSor.Children.Add(excelExportButton);
        }

        #endregion layout

        /// <summary>
        /// Rewrites a percentage box with two decimals after stripping spaces, using the current
        /// culture; for example "10" becomes 10.00 in that culture's format. Whichever box raised
        /// the event, success clears the purchase-value frame and a parse failure turns it dark
        /// orange.
        /// </summary>
        private void szazalek_formazas_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // Only the exact texts "" and " " are skipped. Two spaces pass this test, become
                // "" after Replace, and make decimal.Parse throw, which gives the orange frame.
                if (((TextBox)sender).Text != " " & ((TextBox)sender).Text != "")
                {
                    ((TextBox)sender).Text = string.Format("{0:0.00}", decimal.Parse(((TextBox)sender).Text.Replace(" ", "")));
                    border_bekertek.Stroke = new SolidColorBrush(Colors.Transparent);
                }
            }
            catch
            {
                border_bekertek.Stroke = new SolidColorBrush(Colors.DarkOrange);
            }
        }

        /// <summary>
        /// Rewrites an amount box with digit grouping and no decimals. For example, "1 234 567"
        /// loses its spaces, parses to 1234567 and is shown as 1,234,567 with the culture's group
        /// separator, while "1234.4" shows as 1,234. Empty or single-space text becomes "0" without
        /// touching the frame.
        /// </summary>
        private void osszeg_formazas_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // bekerülési érték
                if (((TextBox)sender).Text != " " & ((TextBox)sender).Text != "")
                {
                    ((TextBox)sender).Text = string.Format("{0:#,0}", decimal.Parse(((TextBox)sender).Text.Replace(" ", "")));
                    border_bekertek.Stroke = new SolidColorBrush(Colors.Transparent);
                }
                else
                {
                    ((TextBox)sender).Text = "0";
                }
            }
            catch
            {
                // The same shared frame is marked whichever amount box failed, including osszeg in
                // the button bar.
                border_bekertek.Stroke = new SolidColorBrush(Colors.DarkOrange);
            }
        }

        #region window icon

        /// <summary>
        /// Plain pair of integer coordinates.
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
        /// Sequential layout keeps the field order when the class is marshalled to native code.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]

        public class MONITORINFO
        {
            /// <summary>
            /// Starts out holding the marshalled size of this class, computed once per instance.
            /// </summary>
            public int cbSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        /// <summary>
        /// Integer rectangle given by its edges, with value equality over all four of them.
        /// </summary>
        public struct RECT
        {
            public static readonly RECT Empty;
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// Width is absolute but Height is not. For (10,10,0,0), Width is 10 and Height is -10.
            /// </summary>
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

            public bool IsEmpty
            {
                get
                {
                    // True when either extent is zero or negative, so (0,0,5,0) is empty.
                    return left >= right || top >= bottom;
                }
            }

            public override string ToString()
            {
                // Empty is the default value with all four edges zero, so any such rectangle
                // prints as "RECT {Empty}".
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
                // Sums the field hashes, so equal rectangles hash alike. Rectangles with the same
                // edges in a different order, such as (0,0,1,1) and (1,1,0,0), also collide.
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

        /// <summary>
        /// Subscribed to Closed in InitializeComponent, but the close-time work is in OnClosed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
        }

        #endregion window icon

        protected override void OnClosed(EventArgs e)
        {
            // Clears the static flag on MainWindow before the context is released.
            MainWindow.Targyi = false;

            // After this call the context must not be used. Any handler that still runs after
            // closing would hit a disposed context.
            _context.Dispose();
            base.OnClosed(e);
        }
    }

}
