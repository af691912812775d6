/*
 * Shows the Egyenleg table, rebuilds it from the adat postings on request, and exports the rows it
 * shows. The grid and the export share the sorok list, which each load replaces. The window keeps
 * one context open until it closes.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;

namespace Ixnenex
{
    /// <summary>
    /// Folyószámla összeállítás: builds the partners' current-account balances (Egyenleg) from the
    /// ledger postings (adat) on the customer (31) and supplier (45) accounts, one row per account,
    /// partner and currency with the debit (Tart) and credit (Kov) totals.
    /// </summary>
    public partial class Beolvasas_Folyoszamla : Window
    {
        public Model.ViewModel viewModel { get; set; }
        Context _context = new Context(Felvitel_Cegek.Connstring);
        List<Model.Egyenleg> sorok;

        public Beolvasas_Folyoszamla()
        {
            InitializeComponent();
            AblakSeged.Cimsor(this, windowsborder, windowtitle, MinimizeButton, MaximizeButton, MaxImage, CloseButton);
            DataContext = viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Read without tracking, sorted by account and then by name.
            tetelekDataGrid.ItemsSource = sorok = _context.Egyenleg.AsNoTracking().OrderBy(x => x.FkszSzam).ThenBy(x => x.Nev).ToList();
        }

        private void Osszeallitas_click(object sender, RoutedEventArgs e)
        {
            // Empties the whole table and then refills it. A posting counts only if its account
            // starts with 31 or 45 and it has a non-empty partner. Null amounts count as 0. For
            // example, two 31-account rows for one partner and currency with t 100 and null give
            // one row with Tart 100. Nev receives the partner code as well.
            _context.Database.ExecuteSqlCommand(@"DELETE FROM Egyenleg;
                INSERT INTO Egyenleg (FkszSzam, Part, Nev, Dn, Tart, Kov, Elment)
                SELECT fk, pk, pk, dn, SUM(ISNULL(t, 0)), SUM(ISNULL(k, 0)), 0 FROM adat
                WHERE (fk LIKE @p0 OR fk LIKE @p1) AND ISNULL(pk, '') <> '' GROUP BY fk, pk, dn", "31%", "45%");
            // Reloads the grid so that it and the export use the rebuilt rows.
            Window_Loaded(sender, e);
        }

        private void Excel_export(object sender, RoutedEventArgs e)
        {
            AblakSeged.ExcelMentes("Folyószámla", sorok);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears MainWindow's open-window flag.
            MainWindow.FolyoszamlaOsszeallitasOpen = false;
            _context.Dispose();
        }
    }
}
