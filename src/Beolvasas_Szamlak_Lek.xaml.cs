/*
 * Lists the stored invoices that match a text filter and reruns the query on every change of the
 * filter box. The first load waits for Window_Loaded. The window's context stays open until it
 * closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Ixnenex
{
    /// <summary>
    /// The stored online invoices whose partner name, tax number or invoice number contains the
    /// filter it is opened with ("" lists all).
    /// </summary>
    public partial class Beolvasas_Szamlak_Lek : Window
    {
        public Model.ViewModel viewModel { get; set; }
        private Context _context = new Context(Felvitel_Cegek.Connstring);

        public Beolvasas_Szamlak_Lek(string szuro)
        {
            InitializeComponent();
            szuroTxt.Text = szuro;
            AblakSeged.Cimsor(this, windowsborder, windowtitle, MinimizeButton, MaximizeButton, MaxImage, CloseButton);
            viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Betoltes();
        }

        private void szuroTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting the text in the constructor already raises this event, and IsLoaded skips
            // that call so the query runs first in Window_Loaded.
            if (IsLoaded) { Betoltes(); }
        }

        private void Betoltes()
        {
            // Trimmed, so surrounding spaces in the box do not narrow the match.
            string szuro = szuroTxt.Text.Trim();
            // Matches the filter in the seller name, seller tax number or invoice number. Results
            // are sorted by seller and then by invoice date.
            tetelekDataGrid.ItemsSource = _context.BeolvSzamlak
                .Where(x => x.EladoNev.Contains(szuro) || x.EladoAdoszama.Contains(szuro) || x.Szlasorszam.Contains(szuro))
                .OrderBy(x => x.EladoNev).ThenBy(x => x.Szladatum).ToList();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the flag that lets MainWindow open this window again.
            MainWindow.BeolvSzamlakLekOpen = false;
            _context.Dispose();
        }
    }
}
