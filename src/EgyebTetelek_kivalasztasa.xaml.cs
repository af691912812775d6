using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Ixnenex
{
    /// <summary>
    /// Egyéb tételek kiválasztása: the auditor picks ledger items (Adatx) of an account outside the
    /// sample; chk "1" marks them as selected, which the sampling (ElemzesMintavetel) leaves out of
    /// the population and the report (ElemzesJelentes) counts as selected.
    /// </summary>
    public partial class EgyebTetelek_kivalasztasa : Window
    {
        public Model.ViewModel viewModel { get; set; }
        Context _context = new Context(Felvitel_Cegek.Connstring);

        public EgyebTetelek_kivalasztasa()
        {
            InitializeComponent();
            AblakSeged.Cimsor(this, windowsborder, windowtitle, MinimizeButton, MaximizeButton, MaxImage, CloseButton);
            DataContext = viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            fk_cmb.ItemsSource = _context.Adatx.Select(x => x.fk).Distinct().OrderBy(x => x).ToList();
        }

        private void Fk_valasztas(object sender, SelectionChangedEventArgs e)
        {
            string fk = fk_cmb.SelectedItem as string;
            tetelekDataGrid.ItemsSource = _context.Adatx.Where(x => x.fk == fk).OrderBy(x => x.dt).ToList();
        }

        private void Kivalasztas_click(object sender, RoutedEventArgs e)
        {
            Jeloles("1");
        }

        private void Torles_click(object sender, RoutedEventArgs e)
        {
            Jeloles("0");
        }

        private void Jeloles(string chk)
        {
            foreach (Adatx item in tetelekDataGrid.SelectedItems)
            {
                item.chk = chk;
            }
            _context.SaveChanges();
            tetelekDataGrid.Items.Refresh();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.EgyebKivalasztasOpen = false;
            _context.Dispose();
        }
    }
}
