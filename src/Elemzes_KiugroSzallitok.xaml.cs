/*
 * Loads a per-supplier summary of the incoming invoices once, through a raw SQL query, into
 * KiugroSzallitoSor rows. The grid and the Excel export share that list. The context lives as long
 * as the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Ixnenex
{
    /// <summary>
    /// Kiugró szállítók: the suppliers of the incoming online invoices (S) with their invoice count,
    /// total, average and largest invoice; a supplier whose total lies more than two standard
    /// deviations above the suppliers' average total is marked Kiugro.
    /// </summary>
    public partial class Elemzes_KiugroSzallitok : Window
    {
        public Model.ViewModel viewModel { get; set; }
        Context _context = new Context(Felvitel_Cegek.Connstring);
        List<KiugroSzallitoSor> sorok;

        public Elemzes_KiugroSzallitok()
        {
            InitializeComponent();
            AblakSeged.Cimsor(this, windowsborder, windowtitle, MinimizeButton, MaximizeButton, MaxImage, CloseButton);
            DataContext = viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The inner query groups the S invoices by seller name, so rows with the same name
            // merge. The outer query compares each total with the mean plus two population
            // deviations, using a strict comparison. For example, totals 10, 10, 10, 10 and 100
            // give a mean of 28 and a deviation of 36, so the limit is 100 and even the largest is
            // not marked.
            tetelekDataGrid.ItemsSource = sorok = _context.Database.SqlQuery<KiugroSzallitoSor>(@"
                SELECT Szallito, Szamlak, Osszesen, Atlag, Legnagyobb,
                    CAST(CASE WHEN Osszesen > AVG(Osszesen) OVER () + 2 * STDEVP(Osszesen) OVER () THEN 1 ELSE 0 END AS bit) Kiugro
                FROM (SELECT EladoNev Szallito, COUNT(*) Szamlak, ISNULL(SUM(Vegosszeghuf), 0) Osszesen, AVG(Vegosszeghuf) Atlag, MAX(Vegosszeghuf) Legnagyobb
                    FROM BeolvSzamlak WHERE VevoSzallJelzes = 'S' GROUP BY EladoNev) x
                ORDER BY Osszesen DESC").ToList();
        }

        private void Excel_export(object sender, RoutedEventArgs e)
        {
            // Exports the list loaded at open.
            AblakSeged.ExcelMentes("Kiugró szállítók", sorok);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.KiugroSzallitokOpen = false;
            _context.Dispose();
        }
    }

    /// <summary>
    /// SqlQuery fills the properties by column name, so these names must match the query's aliases.
    /// Atlag and Legnagyobb are nullable because they are null when every amount is null, and
    /// ISNULL keeps Osszesen non-null.
    /// </summary>
    public class KiugroSzallitoSor
    {
        public string Szallito { get; set; }
        public int Szamlak { get; set; }
        public decimal Osszesen { get; set; }
        public decimal? Atlag { get; set; }
        public decimal? Legnagyobb { get; set; }
        public bool Kiugro { get; set; }
    }
}
