using System;
using System.Data.Entity;
using System.Windows;
using System.Windows.Controls;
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

        public void InitializeComponent()
        {
            Loaded += Window_Loaded;
            Closed += Window_Closed;

            windowsborder = new Border();
            windowcontent = new Grid();
            windowsborder.Child = windowcontent;
            Content = windowsborder;

            // címsor és ablakgombok
            windowtitle = new Grid();
            windowcontent.Children.Add(windowtitle);
            windowtitle.Children.Add(cimsor = new TextBlock());
            wingombok = new StackPanel { Orientation = Orientation.Horizontal };
            windowtitle.Children.Add(wingombok);
            wingombok.Children.Add(MinimizeButton = new Button());
            MaxImage = new Image();
            wingombok.Children.Add(MaximizeButton = new Button { Content = MaxImage });
            wingombok.Children.Add(CloseButton = new Button());

            eszkfelvite_btn = new Button();
            eszkfelvite_btn.Click += btn_eszkozfelvitel_Click;
            windowcontent.Children.Add(eszkfelvite_btn);

            // eszköz felvitele
            Eszkozok_felvitel_Grid = new Grid();
            Eszkozok_felvitelScv = new ScrollViewer { Content = Eszkozok_felvitel_Grid };
            windowcontent.Children.Add(Eszkozok_felvitelScv);

            Eszkozok_felvitel_Grid.Children.Add(tipus_cmb = new ComboBox());
            eszkoz_lekerd_btn = new Button { Name = "eszkoz_lekerd_btn" };
            eszkoz_lekerd_btn.Click += Eszk_lekerdezese_Click;
            Eszkozok_felvitel_Grid.Children.Add(eszkoz_lekerd_btn);
            ert_eszkoz_lekerd_btn = new Button { Name = "ert_eszkoz_lekerd_btn" };
            ert_eszkoz_lekerd_btn.Click += Eszk_lekerdezese_Click;
            Eszkozok_felvitel_Grid.Children.Add(ert_eszkoz_lekerd_btn);
            Eszkozok_felvitel_Grid.Children.Add(border_megnevezes = new Rectangle());
            Eszkozok_felvitel_Grid.Children.Add(eszkneve = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(szallito = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(helyiseg = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(hely = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(leltariszam = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(munkasz_cmb = new ComboBox());
            Eszkozok_felvitel_Grid.Children.Add(border_mennyiseg = new Rectangle());
            Eszkozok_felvitel_Grid.Children.Add(mennyiseg = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(megyseg = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(bizszam = new TextBox());
            Eszkozok_felvitel_Grid.Children.Add(border_bekertek = new Rectangle());
            bekertek = new TextBox();
            bekertek.LostKeyboardFocus += bekertek_LostKeyboardFocus1;
            Eszkozok_felvitel_Grid.Children.Add(bekertek);
            Eszkozok_felvitel_Grid.Children.Add(bekdt = new DatePicker());
            Eszkozok_felvitel_Grid.Children.Add(aktivalasdt = new DatePicker());
            Eszkozok_felvitel_Grid.Children.Add(ecs_nyito_dt = new DatePicker());
            nyitoecs = new TextBox();
            nyitoecs.LostKeyboardFocus += bekertek_LostKeyboardFocus1;
            Eszkozok_felvitel_Grid.Children.Add(nyitoecs);
            Eszkozok_felvitel_Grid.Children.Add(border_sztvecsszazalek = new Rectangle());
            sztv_ecsszazalek = new TextBox();
            sztv_ecsszazalek.LostKeyboardFocus += bekertek_LostKeyboardFocus;
            Eszkozok_felvitel_Grid.Children.Add(sztv_ecsszazalek);
            Eszkozok_felvitel_Grid.Children.Add(border_sztv_evek = new Rectangle());
            sztv_evekszama = new TextBox();
            sztv_evekszama.LostKeyboardFocus += evekbol_szazalek_LostKeyboardFocus;
            Eszkozok_felvitel_Grid.Children.Add(sztv_evekszama);
            Ecskulcsvaltas_btn = new Button();
            Ecskulcsvaltas_btn.Click += Raaktivalas_Click;
            Eszkozok_felvitel_Grid.Children.Add(Ecskulcsvaltas_btn);
            maradvanyertek = new TextBox();
            maradvanyertek.LostKeyboardFocus += bekertek_LostKeyboardFocus1;
            Eszkozok_felvitel_Grid.Children.Add(maradvanyertek);
            Eszkozok_felvitel_Grid.Children.Add(border_adoecsszazalek = new Rectangle());
            ado_ecsszazalek = new TextBox();
            ado_ecsszazalek.LostKeyboardFocus += bekertek_LostKeyboardFocus;
            Eszkozok_felvitel_Grid.Children.Add(ado_ecsszazalek);
            Eszkozok_felvitel_Grid.Children.Add(border_adotv_evek = new Rectangle());
            ado_evekszama = new TextBox();
            ado_evekszama.LostKeyboardFocus += evekbol_szazalek_adoszerint_LostKeyboardFocus;
            Eszkozok_felvitel_Grid.Children.Add(ado_evekszama);
            fejltartalek = new TextBox();
            fejltartalek.LostKeyboardFocus += bekertek_LostKeyboardFocus1;
            Eszkozok_felvitel_Grid.Children.Add(fejltartalek);
            Eszkozok_felvitel_Grid.Children.Add(border_eszkszla = new Rectangle());
            Eszkozok_felvitel_Grid.Children.Add(eszkszla_cmb = new ComboBox());
            Eszkozok_felvitel_Grid.Children.Add(border_ecsszla = new Rectangle());
            Eszkozok_felvitel_Grid.Children.Add(ecsszla_cmb = new ComboBox());
            Eszkozok_felvitel_Grid.Children.Add(border_tfecsszla = new Rectangle());
            Eszkozok_felvitel_Grid.Children.Add(tfeluli_cmb = new ComboBox());
            Eszkozok_felvitel_Grid.Children.Add(border_ecsktgszla = new Rectangle());
            Eszkozok_felvitel_Grid.Children.Add(ecsktgszla_cmb = new ComboBox());
            Eszkozok_felvitel_Grid.Children.Add(eves_chk = new RadioButton());
            Eszkozok_felvitel_Grid.Children.Add(havi_chk = new RadioButton());
            kalkulal_btn = new Button();
            kalkulal_btn.Click += TervKeszites_Click;
            Eszkozok_felvitel_Grid.Children.Add(kalkulal_btn);
            Raaktivalas_btn = new Button();
            Raaktivalas_btn.Click += Raaktivalas_Click;
            Eszkozok_felvitel_Grid.Children.Add(Raaktivalas_btn);
            Eszkozok_felvitel_Grid.Children.Add(chckrogzit1 = new CheckBox());
            raaktertek = new TextBox();
            raaktertek.LostKeyboardFocus += bekertek_LostKeyboardFocus1;
            Eszkozok_felvitel_Grid.Children.Add(raaktertek);

            // eszközök, beruházások és ütemezések
            EszkozokGrid = new Grid();
            windowcontent.Children.Add(EszkozokGrid);

            eszkozokDataGrid = new DataGrid();
            eszkozokDataGrid.MouseLeftButtonUp += EszkKivalasztottsora_MouseLeftButtonUp;
            eszkozokDataGrid.Columns.Add(teTipus = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teMegnev = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teLeltSz = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teMenny = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teMennyegys = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teBizsz = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teBekert = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(bekerdt = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(aktivdt = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(ecs_elsz_dt = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teNyitÉcs = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teSztvEcs = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teSztvEveksz = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teMaradv = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teAdoEcs = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teAdoEveksz = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teFejlTart = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teEszkSzla = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teEcsSzla = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teEcsktg = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(terendkiv = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teGyak = new DataGridTextColumn());
            eszkozokDataGrid.Columns.Add(teMusz = new DataGridTextColumn());
            EszkozokGrid.Children.Add(eszkozokDataGrid);

            beruhDataGrid = new DataGrid();
            beruhDataGrid.MouseLeftButtonUp += ElokeszitesRogziteshez_MouseLeftButtonUp;
            beruhDataGrid.Columns.Add(akt = new DataGridCheckBoxColumn());
            beruhDataGrid.Columns.Add(ber_sorszam = new DataGridTextColumn());
            beruhDataGrid.Columns.Add(ber_datum = new DataGridTextColumn());
            beruhDataGrid.Columns.Add(ber_telj = new DataGridTextColumn());
            beruhDataGrid.Columns.Add(ber_part = new DataGridTextColumn());
            beruhDataGrid.Columns.Add(ber_termnev = new DataGridTextColumn());
            beruhDataGrid.Columns.Add(ber_osszeg = new DataGridTextColumn());
            beruhDataGrid.Columns.Add(ber_vegosszeg = new DataGridTextColumn());
            beruhDataGrid.Columns.Add(ber_menny = new DataGridTextColumn());
            beruhDataGrid.Columns.Add(ber_mertegys = new DataGridTextColumn());
            EszkozokGrid.Children.Add(beruhDataGrid);

            tervDataGrid = new DataGrid();
            tervDataGrid.Columns.Add(datum = new DataGridTextColumn());
            tervDataGrid.Columns.Add(megnev = new DataGridTextColumn());
            tervDataGrid.Columns.Add(idoszak = new DataGridTextColumn());
            tervDataGrid.Columns.Add(ecs_szazalek = new DataGridTextColumn());
            tervDataGrid.Columns.Add(brertek_nov = new DataGridTextColumn());
            tervDataGrid.Columns.Add(brertek_csok = new DataGridTextColumn());
            tervDataGrid.Columns.Add(napok = new DataGridTextColumn());
            tervDataGrid.Columns.Add(ecs = new DataGridTextColumn());
            tervDataGrid.Columns.Add(halmecs = new DataGridTextColumn());
            tervDataGrid.Columns.Add(netto_ert = new DataGridTextColumn());
            tervDataGrid.Columns.Add(konyv_azon = new DataGridTextColumn());
            MenuItem idoszakiEcsMenuItem = new MenuItem();
            idoszakiEcsMenuItem.Click += Idoszaki_ecs_contextmenu_Click;
            tervDataGrid.ContextMenu = new ContextMenu();
            tervDataGrid.ContextMenu.Items.Add(idoszakiEcsMenuItem);
            EszkozokGrid.Children.Add(tervDataGrid);

            tervDataGrid1 = new DataGrid();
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
            EszkozokGrid.Children.Add(tervDataGrid1);

            // gombsor
            GombSor = new StackPanel { Orientation = Orientation.Horizontal };
            EszkozokGrid.Children.Add(GombSor);
            GombSor.Children.Add(EcsElszdt = new DatePicker());
            buttonEcsCsoportos = new Button();
            buttonEcsCsoportos.Click += Idoszaki_ecs_elszamolas;
            GombSor.Children.Add(buttonEcsCsoportos);
            osszeg = new TextBox();
            osszeg.LostKeyboardFocus += bekertek_LostKeyboardFocus1;
            GombSor.Children.Add(osszeg);
            btn_Tervenfeluli_ecs = new Button();
            btn_Tervenfeluli_ecs.Click += Tervenfeluli_ecs_elszamolas;
            GombSor.Children.Add(btn_Tervenfeluli_ecs);
            btn_Kivezetes = new Button();
            btn_Kivezetes.Click += Eszkoz_kivezetes;
            GombSor.Children.Add(btn_Kivezetes);
            GombSor.Children.Add(chckrogzit = new CheckBox());
            Button excelExportButton = new Button();
            excelExportButton.Click += ExcelExport_click;
            GombSor.Children.Add(excelExportButton);
        }

        #endregion layout

        /// <summary>
        /// Formats a percentage box to two decimals after spaces are removed, e.g. "12,5" or "12.5"
        /// becomes "12.50" (the separator accepted follows the current culture).
        /// </summary>
        private void bekertek_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // Only a literal single space or empty text is skipped and left as it is; any
                // other text, including several spaces, is parsed, and "   " fails the parse and
                // turns the border orange.
                if (((TextBox)sender).Text != " " & ((TextBox)sender).Text != "")
                {
                    ((TextBox)sender).Text = string.Format("{0:0.00}", decimal.Parse(((TextBox)sender).Text.Replace(" ", "")));
                    // The highlight always goes on border_bekertek, whichever percentage box was
                    // left, so one valid field can clear the mark set by another invalid one.
                    border_bekertek.Stroke = new SolidColorBrush(Colors.Transparent);
                }
            }
            catch
            {
                // Any parse failure, including an overflow beyond decimal range, lands here; the
                // text is left unformatted so the user can see and correct it.
                border_bekertek.Stroke = new SolidColorBrush(Colors.DarkOrange);
            }
        }

        /// <summary>
        /// Formats an amount box as a whole number with group separators, e.g. "1 234 567.6"
        /// becomes "1,234,568" under a culture using comma grouping; shared by every amount field.
        /// </summary>
        private void bekertek_LostKeyboardFocus1(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Spaces are stripped before parsing because the formatted text of cultures that group
            // digits with a space could not be parsed back otherwise.
            try
            {
                // bekerülési érték
                if (((TextBox)sender).Text != " " & ((TextBox)sender).Text != "")
                {
                    ((TextBox)sender).Text = string.Format("{0:#,0}", decimal.Parse(((TextBox)sender).Text.Replace(" ", "")));
                    // Decimal places are rounded away on display, so the box shows a rounded
                    // amount while the user typed a fraction.
                    border_bekertek.Stroke = new SolidColorBrush(Colors.Transparent);
                }
                else
                {
                    ((TextBox)sender).Text = "0";
                }
            }
            catch
            {
                // The text is left unformatted on failure, so a later reader of this box must
                // still cope with the raw input.
                border_bekertek.Stroke = new SolidColorBrush(Colors.DarkOrange);
            }
        }

        #region window icon

        /// <summary>
        /// Sequential int pair laid out like the Win32 POINT structure for interop calls.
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
        /// Sequential layout keeps the fields in the order the Win32 MONITORINFO expects.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]

        public class MONITORINFO
        {
            /// <summary>
            /// cbSize must hold the marshalled size before the structure is passed, or the call
            /// rejects it.
            /// </summary>
            public int cbSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        /// <summary>
        /// Mirrors the Win32 RECT with edges in screen pixels; right and bottom are exclusive.
        /// </summary>
        public struct RECT
        {
            public static readonly RECT Empty;
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// Width is absolute while Height is not, so a rectangle with top below bottom yields a
            /// negative Height.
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
                    // Zero or negative width or height counts as empty, e.g. left 10 and right 10.
                    return left >= right || top >= bottom;
                }
            }

            public override string ToString()
            {
                // Only the all-zero default prints as empty; an inverted rectangle still prints
                // its edges.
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
                // Sum of the edges, so rectangles with swapped edges share a hash; equality still
                // tells them apart.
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

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        #endregion window icon

        protected override void OnClosed(EventArgs e)
        {
            // Cleared on close so the main window can open this form again; it must run even
            // though the context is disposed right after.
            MainWindow.Targyi = false;

            // The context lives as long as the window, so entities loaded here must not be used
            // after closing.
            _context.Dispose();
            base.OnClosed(e);
        }
    }

}
