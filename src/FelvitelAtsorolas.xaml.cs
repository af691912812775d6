using System;
using System.Data.Entity;
using System.Windows;
using System.Windows.Controls;

namespace Ixnenex
{
    /// <summary>
    /// The reclassification entries (AdatAtsorolas) that the balance sheet adds to the debit
    /// (Tfk) and credit (Kfk) accounts when Cel is set. Rows are added, changed and deleted in the
    /// grid and written by Mentés.
    /// </summary>
    public partial class FelvitelAtsorolas : Window
    {
        UserPreferences userPrefs = new UserPreferences();
        public Model.ViewModel viewModel { get; set; }
        private Context _context = new Context(Felvitel_Cegek.Connstring);

        public FelvitelAtsorolas()
        {
            InitializeComponent();
            CloseButton.Click += (s, e) => Close();
            ResourceDictionary MyResourceDictionary = new ResourceDictionary();
            MyResourceDictionary.Source = new Uri($"/Ixnenex;component/Styles/{userPrefs.WindowStilus}.xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(MyResourceDictionary);
            windowsborder.SetResourceReference(Border.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Grid.BackgroundProperty, userPrefs.Alapszin);
            viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };

            _context.AdatAtsorolas.Load();
            atsorolasDataGrid.ItemsSource = _context.AdatAtsorolas.Local.ToBindingList();
        }

        private void Mentes_click(object sender, RoutedEventArgs e)
        {
            atsorolasDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            _context.SaveChanges();
            CustomMessageBox.ShowOK("Kész!", "", "Rendben");
        }

        protected override void OnClosed(EventArgs e)
        {
            // Lekerdezes_Merleg.Atsorolas_click opens this window only while the flag is clear.
            MainWindow.AtsorolasOpen = false;
            _context.Dispose();
            base.OnClosed(e);
        }
    }
}
