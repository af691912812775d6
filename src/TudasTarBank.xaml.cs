/*
 * Shows the TudasBankkonyveles rows of the caller's context in an editable grid. The table is
 * loaded, the grid is bound to the context's tracked Local collection, and SaveChanges writes the
 * grid edits and deletions back. The window keeps the context it is given and does not dispose it,
 * and closing the window clears MainWindow.TudasBankOpen.
 */
using System;
using System.Data.Entity;
using System.Windows;
using System.Windows.Controls;
using Ixnenex.Model;

namespace Ixnenex
{
    /// <summary>
    /// The rules of the bank booking (TudasBankkonyveles): edited in the grid and saved, or
    /// deleted.
    /// </summary>
    public partial class TudasTarBank : Window
    {
        public Model.ViewModel viewModel { get; set; }
        UserPreferences userPrefs = new UserPreferences();
        private readonly Context _context;

        public TudasTarBank(Context context)
        {
            InitializeComponent();
            _context = context;
            CloseButton.Click += (s, e) => { Close(); };
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute) });
            windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);
            viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };
            DataContext = viewModel;
            // Load fills Local from the database first. Binding to Local rather than to a query
            // lets the context track grid edits, and rows removed with Remove leave the grid at
            // once.
            _context.TudasBankkonyveles.Load();
            szabalyokDataGrid.ItemsSource = _context.TudasBankkonyveles.Local;
        }

        private void Torles_Click(object sender, RoutedEventArgs e)
        {
            if (szabalyokDataGrid.SelectedItem is TudasBankkonyveles szabaly &&
                CustomMessageBox.ShowYesNo("Biztosan törli a kijelölt szabályt?", "", "Igen", "Nem") == MessageBoxResult.Yes)
            {
                // Remove is followed at once by SaveChanges, so a deletion is written immediately,
                // together with any unsaved grid edits pending in the same context.
                _context.TudasBankkonyveles.Remove(szabaly);
                _context.SaveChanges();
            }
        }

        private void Mentes_Click(object sender, RoutedEventArgs e)
        {
            // SaveChanges writes every pending change of the shared context, not only the changes
            // made in this window.
            _context.SaveChanges();
            CustomMessageBox.ShowOK("A szabályokat elmentettem.", "", "Rendben");
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the flag that MainWindow keeps for this window once it has closed.
            MainWindow.TudasBankOpen = false;
        }
    }
}
