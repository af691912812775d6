/*
 * Builds the bank-statement window entirely in code and handles row-level work on imported bank
 * items: deleting, rewriting, filtering, choosing a partner, and dropping a statement file onto
 * the path box. InitializeComponent must run first, because every handler here reads the control
 * fields it assigns and it wires the window, button and combo events to handlers throughout the
 * class. The handlers share the Entity Framework context `_context`, the `bekapcsolva` edit flag,
 * `kivalasztott_sor` and `PartnerNevekList`. Data edits run in a database transaction and then
 * reload or refresh the grid. OnClosed saves one setting and disposes the context. The nested
 * sequential-layout structs mirror Win32 POINT, MINMAXINFO, MONITORINFO and RECT for native
 * window-size calls.
 */
#pragma warning disable IDE1006 // Naming Styles
using System;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixnenex
{
    public partial class Beolvasas_Bank : Window
    {
        /// <summary>
        /// Control references are assigned only in InitializeComponent and stay null until it runs.
        /// </summary>
        internal Border windowsborder;
        internal Grid windowcontent;
        internal Grid windowtitle;
        internal TextBlock cimsor;
        internal StackPanel wingombok;
        internal Button MinimizeButton;
        internal Image MaxImage;
        internal Button MaximizeButton;
        internal Button CloseButton;
        internal TabControl FelsoTab;
        internal ComboBox naploTipusComboBox;
        internal TextBox iktatoSzamTextBox;
        internal TextBox kereses_txt;
        /// <summary>
        /// Its item texts must match the case labels in szures_txt exactly, because the filter
        /// switches on the selected text.
        /// </summary>
        internal ComboBox mezoValasztocmb;
        internal GroupBox segitofunkciok_csoport;
        internal Button BankBeolvasasa;
        internal CheckBox chk_napikivonat;
        internal CheckBox chk_datumfigyeles;
        /// <summary>
        /// Holds the path of a file dropped on the window or on this box; see FajlEjtes_Drop.
        /// </summary>
        internal TextBox pathTextBox;
        internal ProgressBar betoltProgres;
        /// <summary>
        /// Its text is written to the AlapBeallitas row named "Prop1" in OnClosed.
        /// </summary>
        internal TextBox bankivonat_nev;
        /// <summary>
        /// The group delete in SorTorles_Click uses this text to limit deletion to one bank's rows.
        /// </summary>
        internal TextBox bank_nev;
        internal ComboBox BankszlaszamComboBox;
        internal TextBox txt_devnem;
        internal TextBox egyenleg;
        internal XControls.ToggleButton Tortenet;
        internal DataGrid banktetelekDataGrid;
        internal DataGridTextColumn id;
        internal DataGridTextColumn Bizid;
        internal DataGridTextColumn date_col;
        internal DataGridTextColumn tipus;
        internal DataGridTextColumn pszla;
        internal DataGridTextColumn pnev;
        internal DataGridTextColumn kpnev;
        internal DataGridTextColumn kozl;
        internal DataGridTextColumn tart;
        internal DataGridTextColumn kov;
        /// <summary>
        /// Binds the same BizonylatId property as the Bizid column, but shows it as a checkbox
        /// through CheckBoxConverter.
        /// </summary>
        internal DataGridCheckBoxColumn bizid;
        internal DataGridTextColumn tudfokszam;
        internal Grid griddatum;
        internal Label labeldatum;
        internal System.Windows.Shapes.Rectangle csikndatum;
        internal TextBox datum;
        internal Grid gridbTipus;
        internal Label labelTipus;
        internal System.Windows.Shapes.Rectangle csikTipus;
        internal TextBox Tipus;
        internal Grid gridbPszala;
        internal Label labelPszala;
        internal System.Windows.Shapes.Rectangle csikPszala;
        /// <summary>
        /// Tipus, Pszala, Pneve and Kozlemeny are read-only except while the row-rewrite mode of
        /// Sor_atirasa_Click is on.
        /// </summary>
        internal TextBox Pszala;
        internal Grid gridPneve;
        internal TextBox Pneve;
        internal Grid gridOsszeg;
        internal TextBox Osszeg;
        internal Grid gridKozlemeny;
        internal TextBox Kozlemeny;
        internal Grid gridtartozik;
        internal TextBox tartoziktkjel;
        /// <summary>
        /// Starts transparent; LostFocus_validating turns it dark orange when tartozik_ComboBox has
        /// no selected item.
        /// </summary>
        internal System.Windows.Shapes.Rectangle Tartozik_border;
        /// <summary>
        /// The Name set in InitializeComponent is the key LostFocus_validating switches on, so
        /// renaming it silently disables its border highlight.
        /// </summary>
        internal ComboBox tartozik_ComboBox;
        internal Grid gridkovetel;
        internal TextBox koveteltkjel;
        internal System.Windows.Shapes.Rectangle Kovetel_border;
        internal ComboBox kovetel_ComboBox;
        internal StackPanel partnerPanel;
        internal CheckBox checkBoxpartner;
        /// <summary>
        /// Starts hidden and spans columns 4–5; PartnerChecked toggles it and moves partnerPanel
        /// out of its way.
        /// </summary>
        internal Grid gridPartnerValasztas;
        internal System.Windows.Shapes.Rectangle partvalaszt_border;
        internal ComboBox partvalaszt_ComboBox;
        internal Border ToolBarBorder;
        internal Grid eszkoztar;
        /// <summary>
        /// When checked, SorTorles_Click deletes a range of rows instead of one; it is cleared
        /// after a successful delete.
        /// </summary>
        internal CheckBox check_csoportos_torles;
        internal CheckBox check_szabalyt_is;
        /// <summary>
        /// Works as a two-state toggle driven by the bekapcsolva field, with its foreground showing
        /// the state.
        /// </summary>
        internal Button SorAtir;
        internal StackPanel GombSor;
        internal Button buttonVissza;
        internal Button buttonKonyveles;
        internal Button buttonElore;
        internal CheckBox checkBoxNemLeszSzabaly;

        /// <summary>
        /// Builds the layout as a seven-row grid: title, tab, item grid (the only star row, so it
        /// takes leftover height), details, account and partner combos, toolbar, and stepping
        /// buttons. Window-level drag events use the same handlers as pathTextBox, so dropping a
        /// file anywhere fills the path box. All columns are bound by property name to Model.Bank,
        /// so renaming a model property breaks its column without a compile error.
        /// </summary>
        public void InitializeComponent()
        {
            AllowDrop = true;
            Loaded += Window_Loaded;
            Closed += Window_Closed;
            DragEnter += Fajl_DragEnter;
            DragOver += Fajl_DragOver;
            Drop += FajlEjtes_Drop;

            windowsborder = new Border();
            windowcontent = new Grid();
            for (int i = 0; i < 7; i++)
            {
                windowcontent.RowDefinitions.Add(new RowDefinition { Height = i == 2 ? new GridLength(1, GridUnitType.Star) : GridLength.Auto });
            }
            windowsborder.Child = windowcontent;

            // Címsor
            windowtitle = new Grid();
            cimsor = new TextBlock { Text = "Bank beolvasása", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 0, 0) };
            wingombok = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            MinimizeButton = new Button { Content = "_", Width = 30 };
            MaxImage = new Image();
            MaximizeButton = new Button { Content = MaxImage, Width = 30 };
            CloseButton = new Button { Content = "X", Width = 30 };
            wingombok.Children.Add(MinimizeButton);
            wingombok.Children.Add(MaximizeButton);
            wingombok.Children.Add(CloseButton);
            windowtitle.Children.Add(cimsor);
            windowtitle.Children.Add(wingombok);
            Grid.SetRow(windowtitle, 0);
            windowcontent.Children.Add(windowtitle);

            // Felső fül
            FelsoTab = new TabControl();
            var felsoPanel = new StackPanel();
            var keresoPanel = new WrapPanel();
            naploTipusComboBox = new ComboBox { Width = 150, Margin = new Thickness(4) };
            iktatoSzamTextBox = new TextBox { Width = 120, Margin = new Thickness(4) };
            kereses_txt = new TextBox { Width = 200, Margin = new Thickness(4) };
            kereses_txt.KeyUp += szures_txt;
            mezoValasztocmb = new ComboBox { Width = 170, Margin = new Thickness(4) };
            mezoValasztocmb.Items.Add("Partner Neve");
            mezoValasztocmb.Items.Add("Típus");
            mezoValasztocmb.Items.Add("Közlemény");
            mezoValasztocmb.Items.Add("Partner Számlaszáma");
            mezoValasztocmb.Items.Add("Előírás");
            mezoValasztocmb.SelectedIndex = 0;
            keresoPanel.Children.Add(naploTipusComboBox);
            keresoPanel.Children.Add(iktatoSzamTextBox);
            keresoPanel.Children.Add(kereses_txt);
            keresoPanel.Children.Add(mezoValasztocmb);
            felsoPanel.Children.Add(keresoPanel);

            segitofunkciok_csoport = new GroupBox { Header = "Segítő funkciók", Margin = new Thickness(4) };
            var segitoPanel = new WrapPanel();
            BankBeolvasasa = new Button { Content = "Bankkivonat beolvasása", Margin = new Thickness(4) };
            BankBeolvasasa.Click += bankbizbeolvasasagomb_click;
            chk_napikivonat = new CheckBox { Content = "Napi kivonat", Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
            chk_datumfigyeles = new CheckBox { Content = "Dátumfigyelés", Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
            pathTextBox = new TextBox { Width = 300, Margin = new Thickness(4), AllowDrop = true };
            pathTextBox.Drop += FajlEjtes_Drop;
            pathTextBox.DragEnter += Fajl_DragEnter;
            pathTextBox.DragOver += Fajl_DragOver;
            pathTextBox.PreviewDragOver += Fajl_PreviewDragOver;
            betoltProgres = new ProgressBar { Width = 150, Height = 16, Margin = new Thickness(4) };
            bankivonat_nev = new TextBox { Width = 150, Margin = new Thickness(4) };
            bank_nev = new TextBox { Width = 150, Margin = new Thickness(4) };
            BankszlaszamComboBox = new ComboBox { Width = 200, Margin = new Thickness(4) };
            BankszlaszamComboBox.SelectionChanged += Bankszlasz_SelectionChanged;
            txt_devnem = new TextBox { Width = 50, Margin = new Thickness(4) };
            egyenleg = new TextBox { Width = 120, Margin = new Thickness(4) };
            Tortenet = new XControls.ToggleButton { Content = "Történet", Margin = new Thickness(4) };
            Tortenet.Click += Tortenet_Click;
            segitoPanel.Children.Add(BankBeolvasasa);
            segitoPanel.Children.Add(chk_napikivonat);
            segitoPanel.Children.Add(chk_datumfigyeles);
            segitoPanel.Children.Add(pathTextBox);
            segitoPanel.Children.Add(betoltProgres);
            segitoPanel.Children.Add(bankivonat_nev);
            segitoPanel.Children.Add(bank_nev);
            segitoPanel.Children.Add(BankszlaszamComboBox);
            segitoPanel.Children.Add(txt_devnem);
            segitoPanel.Children.Add(egyenleg);
            segitoPanel.Children.Add(Tortenet);
            segitofunkciok_csoport.Content = segitoPanel;
            felsoPanel.Children.Add(segitofunkciok_csoport);

            FelsoTab.Items.Add(new TabItem { Header = "Beolvasás", Content = felsoPanel });
            Grid.SetRow(FelsoTab, 1);
            windowcontent.Children.Add(FelsoTab);

            // Banktételek
            banktetelekDataGrid = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, SelectionMode = DataGridSelectionMode.Single };
            banktetelekDataGrid.MouseLeftButtonUp += Kivalasztottsor_MouseLeftButtonUp;
            id = new DataGridTextColumn { Header = "Azonosító", Binding = new Binding("BankId") };
            Bizid = new DataGridTextColumn { Header = "Bizonylat", Binding = new Binding("BizonylatId") };
            date_col = new DataGridTextColumn { Header = "Dátum", Binding = new Binding("Datum") { StringFormat = "yyyy.MM.dd" } };
            tipus = new DataGridTextColumn { Header = "Típus", Binding = new Binding("Tipus") };
            pszla = new DataGridTextColumn { Header = "Partner számlaszáma", Binding = new Binding("PSzamla") };
            pnev = new DataGridTextColumn { Header = "Partner neve", Binding = new Binding("PNeve") };
            kpnev = new DataGridTextColumn { Header = "Könyvelt partner", Binding = new Binding("KapcsPartner") };
            kozl = new DataGridTextColumn { Header = "Közlemény", Binding = new Binding("Kozlemeny") };
            tart = new DataGridTextColumn { Header = "Tartozik", Binding = new Binding("Tartozik") { StringFormat = "#,0.##" } };
            kov = new DataGridTextColumn { Header = "Követel", Binding = new Binding("Kovetel") { StringFormat = "#,0.##" } };
            bizid = new DataGridCheckBoxColumn { Header = "Könyvelve", Binding = new Binding("BizonylatId") { Converter = new CheckBoxConverter() } };
            tudfokszam = new DataGridTextColumn { Header = "Előírás", Binding = new Binding("BTudFokszam") };
            banktetelekDataGrid.Columns.Add(id);
            banktetelekDataGrid.Columns.Add(Bizid);
            banktetelekDataGrid.Columns.Add(date_col);
            banktetelekDataGrid.Columns.Add(tipus);
            banktetelekDataGrid.Columns.Add(pszla);
            banktetelekDataGrid.Columns.Add(pnev);
            banktetelekDataGrid.Columns.Add(kpnev);
            banktetelekDataGrid.Columns.Add(kozl);
            banktetelekDataGrid.Columns.Add(tart);
            banktetelekDataGrid.Columns.Add(kov);
            banktetelekDataGrid.Columns.Add(bizid);
            banktetelekDataGrid.Columns.Add(tudfokszam);
            Grid.SetRow(banktetelekDataGrid, 2);
            windowcontent.Children.Add(banktetelekDataGrid);

            // Kijelölt sor adatai
            var reszletekPanel = new WrapPanel();

            griddatum = new Grid { Margin = new Thickness(4), Width = 110 };
            griddatum.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            griddatum.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            labeldatum = new Label { Content = "Dátum" };
            csikndatum = new System.Windows.Shapes.Rectangle { Height = 2, VerticalAlignment = VerticalAlignment.Bottom, Fill = new SolidColorBrush(Colors.DarkOrange) };
            datum = new TextBox { IsReadOnly = true };
            Grid.SetRow(csikndatum, 1);
            Grid.SetRow(datum, 1);
            griddatum.Children.Add(labeldatum);
            griddatum.Children.Add(datum);
            griddatum.Children.Add(csikndatum);
            reszletekPanel.Children.Add(griddatum);

            gridbTipus = new Grid { Margin = new Thickness(4), Width = 150 };
            gridbTipus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridbTipus.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            labelTipus = new Label { Content = "Típus" };
            csikTipus = new System.Windows.Shapes.Rectangle { Height = 2, VerticalAlignment = VerticalAlignment.Bottom, Fill = new SolidColorBrush(Colors.DarkOrange) };
            Tipus = new TextBox { IsReadOnly = true };
            Grid.SetRow(csikTipus, 1);
            Grid.SetRow(Tipus, 1);
            gridbTipus.Children.Add(labelTipus);
            gridbTipus.Children.Add(Tipus);
            gridbTipus.Children.Add(csikTipus);
            reszletekPanel.Children.Add(gridbTipus);

            gridbPszala = new Grid { Margin = new Thickness(4), Width = 220 };
            gridbPszala.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridbPszala.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            labelPszala = new Label { Content = "Partner számlaszáma" };
            csikPszala = new System.Windows.Shapes.Rectangle { Height = 2, VerticalAlignment = VerticalAlignment.Bottom, Fill = new SolidColorBrush(Colors.DarkOrange) };
            Pszala = new TextBox { IsReadOnly = true };
            Grid.SetRow(csikPszala, 1);
            Grid.SetRow(Pszala, 1);
            gridbPszala.Children.Add(labelPszala);
            gridbPszala.Children.Add(Pszala);
            gridbPszala.Children.Add(csikPszala);
            reszletekPanel.Children.Add(gridbPszala);

            gridPneve = new Grid { Margin = new Thickness(4), Width = 220 };
            Pneve = new TextBox { IsReadOnly = true, VerticalAlignment = VerticalAlignment.Bottom };
            gridPneve.Children.Add(Pneve);
            reszletekPanel.Children.Add(gridPneve);

            gridOsszeg = new Grid { Margin = new Thickness(4), Width = 120 };
            Osszeg = new TextBox { IsReadOnly = true, VerticalAlignment = VerticalAlignment.Bottom, TextAlignment = TextAlignment.Right };
            gridOsszeg.Children.Add(Osszeg);
            reszletekPanel.Children.Add(gridOsszeg);

            gridKozlemeny = new Grid { Margin = new Thickness(4), Width = 300 };
            Kozlemeny = new TextBox { IsReadOnly = true, VerticalAlignment = VerticalAlignment.Bottom };
            gridKozlemeny.Children.Add(Kozlemeny);
            reszletekPanel.Children.Add(gridKozlemeny);

            Grid.SetRow(reszletekPanel, 3);
            windowcontent.Children.Add(reszletekPanel);

            // Főkönyvi számok és partner
            var konyvelesGrid = new Grid();
            for (int i = 0; i < 6; i++)
            {
                konyvelesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            gridtartozik = new Grid { Margin = new Thickness(4) };
            gridtartozik.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridtartozik.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            tartoziktkjel = new TextBox { IsReadOnly = true };
            Tartozik_border = new System.Windows.Shapes.Rectangle { StrokeThickness = 2, Stroke = new SolidColorBrush(Colors.Transparent) };
            tartozik_ComboBox = new ComboBox { Name = "tartozik_ComboBox", IsEditable = true, Margin = new Thickness(2), DisplayMemberPath = "Fokszam", SelectedValuePath = "FokonyviSzamlakId" };
            tartozik_ComboBox.PreviewTextInput += FokszamComboBox_PreviewTextInput;
            tartozik_ComboBox.LostFocus += LostFocus_validating;
            tartozik_ComboBox.DropDownClosed += Kijeloles;
            Grid.SetRow(Tartozik_border, 1);
            Grid.SetRow(tartozik_ComboBox, 1);
            gridtartozik.Children.Add(tartoziktkjel);
            gridtartozik.Children.Add(Tartozik_border);
            gridtartozik.Children.Add(tartozik_ComboBox);
            Grid.SetColumn(gridtartozik, 0);
            konyvelesGrid.Children.Add(gridtartozik);

            gridkovetel = new Grid { Margin = new Thickness(4) };
            gridkovetel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridkovetel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            koveteltkjel = new TextBox { IsReadOnly = true };
            Kovetel_border = new System.Windows.Shapes.Rectangle { StrokeThickness = 2, Stroke = new SolidColorBrush(Colors.Transparent) };
            kovetel_ComboBox = new ComboBox { Name = "kovetel_ComboBox", IsEditable = true, Margin = new Thickness(2), DisplayMemberPath = "Fokszam", SelectedValuePath = "FokonyviSzamlakId" };
            kovetel_ComboBox.PreviewTextInput += FokszamComboBox_PreviewTextInput;
            kovetel_ComboBox.LostFocus += LostFocus_validating;
            kovetel_ComboBox.DropDownClosed += Kijeloles;
            Grid.SetRow(Kovetel_border, 1);
            Grid.SetRow(kovetel_ComboBox, 1);
            gridkovetel.Children.Add(koveteltkjel);
            gridkovetel.Children.Add(Kovetel_border);
            gridkovetel.Children.Add(kovetel_ComboBox);
            Grid.SetColumn(gridkovetel, 1);
            konyvelesGrid.Children.Add(gridkovetel);

            partnerPanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Bottom };
            checkBoxpartner = new CheckBox { Content = "Partner választás", VerticalAlignment = VerticalAlignment.Center };
            checkBoxpartner.Click += PartnerChecked;
            partnerPanel.Children.Add(checkBoxpartner);
            Grid.SetColumn(partnerPanel, 5);
            konyvelesGrid.Children.Add(partnerPanel);

            gridPartnerValasztas = new Grid { Margin = new Thickness(4), Visibility = Visibility.Hidden, VerticalAlignment = VerticalAlignment.Bottom };
            partvalaszt_border = new System.Windows.Shapes.Rectangle { StrokeThickness = 2, Stroke = new SolidColorBrush(Colors.Transparent) };
            partvalaszt_ComboBox = new ComboBox { Name = "partvalaszt_ComboBox", IsEditable = true, Margin = new Thickness(2) };
            partvalaszt_ComboBox.DropDownClosed += Kijeloles;
            partvalaszt_ComboBox.LostFocus += LostFocus_validating;
            gridPartnerValasztas.Children.Add(partvalaszt_border);
            gridPartnerValasztas.Children.Add(partvalaszt_ComboBox);
            Grid.SetColumn(gridPartnerValasztas, 4);
            Grid.SetColumnSpan(gridPartnerValasztas, 2);
            konyvelesGrid.Children.Add(gridPartnerValasztas);

            Grid.SetRow(konyvelesGrid, 4);
            windowcontent.Children.Add(konyvelesGrid);

            // Eszköztár
            ToolBarBorder = new Border { Margin = new Thickness(4) };
            eszkoztar = new Grid();
            var eszkozPanel = new StackPanel { Orientation = Orientation.Horizontal };
            var sorTorlesGomb = new Button { Content = "Sor törlése", Margin = new Thickness(4) };
            sorTorlesGomb.Click += SorTorles_Click;
            check_csoportos_torles = new CheckBox { Content = "Csoportos törlés", Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
            var konyvelesTorlesGomb = new Button { Content = "Könyvelés törlése", Margin = new Thickness(4) };
            konyvelesTorlesGomb.Click += Konyveles_torlese_Click;
            check_szabalyt_is = new CheckBox { Content = "Szabályt is", Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
            var eloirasTorlesGomb = new Button { Content = "Előírás törlése", Margin = new Thickness(4) };
            eloirasTorlesGomb.Click += Eloiras_torlese_Click;
            SorAtir = new Button { Content = "Sor átírása", Margin = new Thickness(4) };
            SorAtir.Click += Sor_atirasa_Click;
            eszkozPanel.Children.Add(sorTorlesGomb);
            eszkozPanel.Children.Add(check_csoportos_torles);
            eszkozPanel.Children.Add(konyvelesTorlesGomb);
            eszkozPanel.Children.Add(check_szabalyt_is);
            eszkozPanel.Children.Add(eloirasTorlesGomb);
            eszkozPanel.Children.Add(SorAtir);
            eszkoztar.Children.Add(eszkozPanel);
            ToolBarBorder.Child = eszkoztar;
            Grid.SetRow(ToolBarBorder, 5);
            windowcontent.Children.Add(ToolBarBorder);

            // Léptető gombok
            GombSor = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(4) };
            buttonVissza = new Button { Content = "Előző", Margin = new Thickness(4), Width = 90 };
            buttonVissza.Click += Elozo_sor;
            buttonKonyveles = new Button { Content = "Könyvelés", Margin = new Thickness(4), Width = 90 };
            buttonKonyveles.Click += Konyveles_click;
            buttonElore = new Button { Content = "Következő", Margin = new Thickness(4), Width = 90 };
            buttonElore.Click += Kovetkezo_sor;
            checkBoxNemLeszSzabaly = new CheckBox { Content = "Nem lesz szabály", Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
            GombSor.Children.Add(buttonVissza);
            GombSor.Children.Add(buttonKonyveles);
            GombSor.Children.Add(buttonElore);
            GombSor.Children.Add(checkBoxNemLeszSzabaly);
            Grid.SetRow(GombSor, 6);
            windowcontent.Children.Add(GombSor);

            Content = windowsborder;
        }

        /// <summary>
        /// Deletes only rows not yet posted (BizonylatId 0). Without group delete, it removes the
        /// rows sharing the selected BankId. With group delete, it removes every unposted row of
        /// the bank in bank_nev dated on or after the selected row. For example, if the selected
        /// row is dated day D, unposted rows of that bank on D and later go, and earlier ones stay.
        /// </summary>
        private void SorTorles_Click(object sender, RoutedEventArgs e)
        {
            if (banktetelekDataGrid.Items.Count > 0 && banktetelekDataGrid.SelectedIndex >= 0)
            {
                if (CustomMessageBox.ShowYesNo("Biztosan ki akarja törölni a kijelölt sort (sorokat)?", "", "Igen", "Nem") == MessageBoxResult.Yes)
                {
                    // Reads the row from Items at SelectedIndex, so it reflects whatever list is
                    // currently shown, including a filtered one.
                    var sorAdat = banktetelekDataGrid.Items[banktetelekDataGrid.SelectedIndex] as Model.Bank;
                    if (sorAdat.BizonylatId == 0)
                    {
                        using (var dbContextTransaction = _context.Database.BeginTransaction())
                        {
                            try
                            {
                                // A null (indeterminate) IsChecked counts as unchecked here.
                                if (check_csoportos_torles.IsChecked != true)
                                {
                                    // The loop only enumerates matches. RemoveRange marks them for
                                    // deletion, and nothing reaches the database until
                                    // SaveChanges.
                                    foreach (var item in _context.Bank.Where(x => x.BankId == sorAdat.BankId).ToList())
                                    {
                                        _context.Bank.RemoveRange(_context.Bank.Where(x => x.BankId == item.BankId));
                                    }
                                }
                                else
                                {
                                    // bank_nev.Text is read at click time, so the group delete
                                    // depends on that box naming the right bank.
                                    foreach (var item in _context.Bank.Where(x => x.Datum >= sorAdat.Datum && x.BizonylatId == 0 && x.BankNeve == bank_nev.Text).ToList())
                                    {
                                        _context.Bank.RemoveRange(_context.Bank.Where(x => x.BankId == item.BankId));
                                    }
                                }
                                // If SaveChanges or Commit throws, the catch rolls back and the
                                // grid is not reloaded.
                                _context.SaveChanges();
                                dbContextTransaction.Commit();
                                // Reset before BeolvasottBankBetoltese reloads the items.
                                kivalasztott_sor = 0;
                                BeolvasottBankBetoltese();
                                banktetelekDataGrid.Items.Refresh();
                                check_csoportos_torles.IsChecked = false;
                            }
                            catch (Exception ex)
                            {
                                dbContextTransaction.Rollback();
                                CustomMessageBox.ShowOK(ex.Message, "", "Értem");
                            }
                        }
                    }
                    else
                    {
                        CustomMessageBox.ShowOK("Csak olyan sort törölhet, ami nincs még lekönyvelve. (Ha mindenképpen törölni szeretné ezt a bizonylatot, akkor először a könyvelést kell törölnie. ", "", "Értem");
                    }
                }
            }
        }

        /// <summary>
        /// LostFocus bubbles up from the combo's inner text box as well, so the border is updated
        /// only when focus has left the whole combo (IsKeyboardFocusWithin false). The text is
        /// first deselected and scrolled to its start so long entries show their beginning.
        /// PART_EditableTextBox exists in the template of editable combos, and all three combos
        /// wired here are editable.
        /// </summary>
        private void LostFocus_validating(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            var textBox = (comboBox.Template.FindName("PART_EditableTextBox", comboBox) as TextBox);
            textBox.Select(0, 0);
            textBox.ScrollToHome();
            if (!comboBox.IsKeyboardFocusWithin)
            {
                // SelectedIndex -1 means the typed text matched no item, which is marked with an
                // orange border; otherwise the border is cleared.
                if (comboBox.SelectedIndex == -1)
                {
                    switch (comboBox.Name)
                    {
                        case "tartozik_ComboBox": { Tartozik_border.Stroke = new SolidColorBrush(Colors.DarkOrange); break; }
                        case "kovetel_ComboBox": { Kovetel_border.Stroke = new SolidColorBrush(Colors.DarkOrange); break; }
                        case "partvalaszt_ComboBox": { partvalaszt_border.Stroke = new SolidColorBrush(Colors.DarkOrange); break; }
                        default: { break; }
                    }
                }
                else
                {
                    switch (comboBox.Name)
                    {
                        case "tartozik_ComboBox": { Tartozik_border.Stroke = new SolidColorBrush(Colors.Transparent); break; }
                        case "kovetel_ComboBox": { Kovetel_border.Stroke = new SolidColorBrush(Colors.Transparent); break; }
                        case "partvalaszt_ComboBox": { partvalaszt_border.Stroke = new SolidColorBrush(Colors.Transparent); break; }
                        default: { break; }
                    }
                }
            }
        }

        /// <summary>
        /// Toggles on the panel's visibility, not on the checkbox state.
        /// </summary>
        private void PartnerChecked(object sender, RoutedEventArgs e)
        {
            if (gridPartnerValasztas.Visibility == Visibility.Hidden)
            {
                // Moves the checkbox out of columns 4–5, which the shown partner combo occupies.
                partnerPanel.SetValue(Grid.ColumnProperty, 3);

                this.gridPartnerValasztas.Visibility = Visibility.Visible;
                var resultBuilder_x = new StringBuilder();

                // Queries only entities already loaded into Local, not the database, and groups by
                // EladoNev so each seller name appears once.
                var result_b = _context.BeolvSzamlak.Local.Where(x => x.EladoNev.Contains(resultBuilder_x.ToString())).GroupBy(u => u.EladoNev).ToList();
                PartnerNevekList.Clear();
                // The placeholder comes first and is selected, so the combo never starts empty.
                PartnerNevekList.Add("-Nincs a keresett partner");
                foreach (var item in result_b)
                {
                    PartnerNevekList.Add(item.Key);
                }
                partvalaszt_ComboBox.ItemsSource = PartnerNevekList;
                partvalaszt_ComboBox.SelectedIndex = 0;
                partvalaszt_ComboBox.Focus();
            }
            else
            {
                partnerPanel.SetValue(Grid.ColumnProperty, 5);

                this.gridPartnerValasztas.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Runs when the drop-down closes and applies the same deselect and scroll-to-start step as
        /// LostFocus_validating.
        /// </summary>
        private void Kijeloles(object sender, EventArgs e)
        {
            var comboBox = sender as ComboBox;
            var textBox = (comboBox.Template.FindName("PART_EditableTextBox", comboBox) as TextBox);
            textBox.Select(0, 0);
            textBox.ScrollToHome();
        }

        /// <summary>
        /// Opens the drop-down on any typed character so matching account numbers are visible while
        /// typing.
        /// </summary>
        private void FokszamComboBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var comboBox = sender as ComboBox;
            comboBox.IsDropDownOpen = true;
        }

        /// <summary>
        /// Only the first of the dropped files is used. Afterwards the caret is put at the end so
        /// the file name part of a long path is visible.
        /// </summary>
        private void FajlEjtes_Drop(object sender, DragEventArgs e)
        {
            string[] File_list = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (pathTextBox.Text == "")
            {
                pathTextBox.Text = File_list[0];
            }
            else
            {
                pathTextBox.Text = "";
                pathTextBox.Text = File_list[0];
            }
            pathTextBox.Focus();
            pathTextBox.CaretIndex = pathTextBox.Text.Length;
        }

        /// <summary>
        /// Allows a copy only for file drops. Handled stops the text box's own drag logic from
        /// overriding the effect.
        /// </summary>
        private void Fajl_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }

            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Same check as Fajl_DragEnter, repeated on every drag-over move.
        /// </summary>
        private void Fajl_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }

            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Handling the preview makes WPF raise the bubbling DragOver as already handled. The text
        /// box's built-in drag handling and normally registered DragOver handlers on this box
        /// therefore don't run, so the file drop is not refused as text.
        /// </summary>
        private void Fajl_PreviewDragOver(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Left empty; the closing work is done in OnClosed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
        }

    #region Metódusok

        /// <summary>
        /// Each matches BeolvSzamlak with flag "S" whose EladoNev contains Pneve's text, compared
        /// case-insensitively by upper-casing both sides; the three are identical.
        /// </summary>
        private Boolean SzallitoNevSzuro1(Model.BeolvSzamlak x) { return x.VevoSzallJelzes == "S" && x.EladoNev.ToUpper().Contains(Pneve.Text.ToUpper()); }
        private Boolean SzallitoNevSzuro2(Model.BeolvSzamlak x) { return x.VevoSzallJelzes == "S" && x.EladoNev.ToUpper().Contains(Pneve.Text.ToUpper()); }
        private Boolean SzallitoNevSzuro3(Model.BeolvSzamlak x) { return x.VevoSzallJelzes == "S" && x.EladoNev.ToUpper().Contains(Pneve.Text.ToUpper()); }
        /// <summary>
        /// Exact, case-sensitive match against the partner combo text.
        /// </summary>
        private Boolean ValasztottEladoSzuro(Model.BeolvSzamlak x) { return x.EladoNev == partvalaszt_ComboBox.Text; }
        /// <summary>
        /// An empty Pszala never matches, so a blank account does not pick partners whose Bank is
        /// empty.
        /// </summary>
        private Boolean PartnerBankszamlaSzuro(Partner b) { return !string.IsNullOrEmpty(Pszala.Text) && b.Bank == Pszala.Text; }
        /// <summary>
        /// Same as the "S" filters but for flag "V"; the three are identical.
        /// </summary>
        private Boolean VevoNevSzuro1(Model.BeolvSzamlak x) { return x.VevoSzallJelzes == "V" && x.EladoNev.ToUpper().Contains(Pneve.Text.ToUpper()); }
        private Boolean VevoNevSzuro2(Model.BeolvSzamlak x) { return x.VevoSzallJelzes == "V" && x.EladoNev.ToUpper().Contains(Pneve.Text.ToUpper()); }
        private Boolean VevoNevSzuro3(Model.BeolvSzamlak x) { return x.VevoSzallJelzes == "V" && x.EladoNev.ToUpper().Contains(Pneve.Text.ToUpper()); }
        private Boolean ValasztottPartnerSzuro(Partner x) { return x.PartnerNev == partvalaszt_ComboBox.Text; }

        /// <summary>
        /// Runs on every key release in the search box. It filters only Bank.Local and replaces
        /// ItemsSource with a new list, so the grid shows a snapshot. Name, type and account use a
        /// prefix match, while Közlemény and Előírás use contains. For example, "ab" under Partner
        /// Neve matches "ABC" but not "XAB".
        /// </summary>
        private void szures_txt(object sender, KeyEventArgs e)
        {
            var szuro = mezoValasztocmb.Text;
            switch (szuro)
            {
                case "Partner Neve":
                    {
                        banktetelekDataGrid.ItemsSource = _context.Bank.Local.Where(b => b.PNeve.ToUpper().StartsWith(kereses_txt.Text.ToUpper())).ToList();
                        break;
                    }
                case "Típus":
                    {
                        banktetelekDataGrid.ItemsSource = _context.Bank.Local.Where(b => b.Tipus.ToUpper().StartsWith(kereses_txt.Text.ToUpper())).ToList();
                        break;
                    }
                case "Közlemény":
                    {
                        banktetelekDataGrid.ItemsSource = _context.Bank.Local.Where(b => b.Kozlemeny.ToUpper().Contains(kereses_txt.Text.ToUpper())).ToList();
                        break;
                    }
                case "Partner Számlaszáma":
                    {
                        banktetelekDataGrid.ItemsSource = _context.Bank.Local.Where(b => b.PSzamla.ToUpper().StartsWith(kereses_txt.Text.ToUpper())).ToList();
                        break;
                    }
                case "Előírás":
                    {
                        // Skips empty BTudFokszam values and upper-cases only the search text, so
                        // stored values are compared as they are.
                        banktetelekDataGrid.ItemsSource = _context.Bank.Local.Where(b => !string.IsNullOrEmpty(b.BTudFokszam) && b.BTudFokszam.Contains(kereses_txt.Text.ToUpper())).ToList();
                        break;
                    }
                // Any other field text leaves the grid unchanged.
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// The first click unlocks the four detail boxes and colors the button. The second click,
        /// if a row is selected and the user confirms, writes the trimmed texts to the database row
        /// with that BankId. The second click always relocks the boxes, whatever the answer.
        /// </summary>
        private void Sor_atirasa_Click(object sender, RoutedEventArgs e)
        {
            if (!this.bekapcsolva)
            {
                this.SorAtir.Foreground = new SolidColorBrush(Colors.DarkOrange);
                this.bekapcsolva = true;
                this.Tipus.IsReadOnly = false;
                this.Pszala.IsReadOnly = false;
                this.Pneve.IsReadOnly = false;
                this.Kozlemeny.IsReadOnly = false;
            }
            else
            {
                if (banktetelekDataGrid.Items.Count > 0 && banktetelekDataGrid.SelectedIndex >= 0)
                {
                    if (CustomMessageBox.ShowYesNo("Biztosan átírja a kijelölt sor adatait?", "", "Igen", "Nem") == MessageBoxResult.Yes)
                    {
                        var sorAdat = banktetelekDataGrid.Items[banktetelekDataGrid.SelectedIndex] as Model.Bank;

                        using (var dbContextTransaction = _context.Database.BeginTransaction())
                        {
                            try
                            {
                                // Loads the tracked entity, so the assignments below are saved by
                                // SaveChanges.
                                var akt_bank = _context.Bank.Where(x => x.BankId == sorAdat.BankId).FirstOrDefault();
                                akt_bank.Tipus = Tipus.Text.Trim();
                                akt_bank.PSzamla = Pszala.Text.Trim();
                                akt_bank.PNeve = Pneve.Text.Trim();
                                akt_bank.Kozlemeny = Kozlemeny.Text.Trim();

                                _context.SaveChanges();
                                dbContextTransaction.Commit();
                                // Refresh makes the grid re-read the bound values of the edited
                                // item.
                                banktetelekDataGrid.Items.Refresh();
                            }
                            catch (Exception ex)
                            {
                                dbContextTransaction.Rollback();
                                CustomMessageBox.ShowOK(ex.Message, "", "Értem");
                            }
                        }
                    }
                }
                // A resource reference restores the theme brush dynamically instead of a fixed
                // color.
                SorAtir.SetResourceReference(Control.ForegroundProperty, "ThemeForegroundBrush");
                this.bekapcsolva = false;
                this.Tipus.IsReadOnly = true;
                this.Pszala.IsReadOnly = true;
                this.Pneve.IsReadOnly = true;
                this.Kozlemeny.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Saves bankivonat_nev only if a "Prop1" row exists; none is created. It clears
        /// MainWindow.BankOpen and disposes the context last, because the save still uses it.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            var pos = _context.AlapBeallitas.Where(x => x.Megnevezes == "Prop1").FirstOrDefault();
            if (pos != null)
            {
                pos.Ertek = bankivonat_nev.Text;
                _context.SaveChanges();
            }
            MainWindow.BankOpen = false;
            this._context.Dispose();
            base.OnClosed(e);
        }

    #endregion Metódusok

        /// <summary>
        /// Sequential layout of two ints, matching the native POINT for marshaling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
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
        /// Five POINT fields in the Win32 MINMAXINFO order; reordering them would corrupt marshaled
        /// data.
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
        /// Declared as a class so it is passed by reference. cbSize is preset to the marshaled
        /// size, which Win32 GetMonitorInfo expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));

            public RECT rcMonitor;

            public RECT rcWork;

            public int dwFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public partial struct RECT
        {
            public int left;

            public int top;

            public int right;

            public int bottom;

            /// <summary>
            /// Never assigned, so it holds the default with all four fields zero.
            /// </summary>
            public static readonly RECT Empty;

            /// <summary>
            /// Absolute difference, so swapped sides still give a positive width; for example, left
            /// 10 and right 4 give 6.
            /// </summary>
            public int Width
            {
                get { return Math.Abs(this.right - this.left); }
            }

            /// <summary>
            /// Not made absolute: top 10 and bottom 4 give -6.
            /// </summary>
            public int Height
            {
                get { return this.bottom - this.top; }
            }

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            /// <summary>
            /// Copies the four fields of another RECT.
            /// </summary>
            public RECT(RECT rcSrc)
            {
                left = rcSrc.left;
                top = rcSrc.top;
                right = rcSrc.right;
                bottom = rcSrc.bottom;
            }

            /// <summary>
            /// True for zero or negative size; for example, left = right = 5 is empty.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return this.left >= this.right || this.top >= this.bottom;
                }
            }

            /// <summary>
            /// Compares all four fields; != is defined as its negation.
            /// </summary>
            public static bool operator ==(RECT rect1, RECT rect2)
            {
                return rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom;
            }

            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }

            /// <summary>
            /// An all-zero rectangle prints as "RECT {Empty}"; any other prints its four fields.
            /// </summary>
            public override string ToString()
            {
                if (this == Beolvasas_Bank.RECT.Empty)
                {
                    return "RECT {Empty}";
                }
                return "RECT { left : " + this.left + " / top : " + this.top + " / right : " + this.right + " / bottom : " + this.bottom + " }";
            }

        }
    }
}
#pragma warning restore IDE1006 // Naming Styles
