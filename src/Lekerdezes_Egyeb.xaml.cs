using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Ixnenex
{
    /// <summary>
    /// Készlet teszt: each inventory item (Keszlet) with its unit value and the net unit price of
    /// its latest incoming online invoice line (S) of the same product name; Elteres is the
    /// inventory value less quantity times that price.
    /// </summary>
    public partial class Lekerdezes_Egyeb : Window
    {
        public Model.ViewModel viewModel { get; set; }
        Context _context = new Context(Felvitel_Cegek.Connstring);
        List<KeszletTesztSor> sorok;

        public Lekerdezes_Egyeb()
        {
            InitializeComponent();
            AblakSeged.Cimsor(this, windowsborder, windowtitle, MinimizeButton, MaximizeButton, MaxImage, CloseButton);
            DataContext = viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // OUTER APPLY keeps inventory items with no matching invoice line, and their invoice
            // columns and Elteres come back null. NULLIF turns a zero quantity into a null unit
            // value instead of a division error. Menny is text with a decimal comma, so "2,5"
            // becomes 2.5 and a net 12000 gives a price of 4800. An unparsable or zero quantity
            // gives null.
            tetelekDataGrid.ItemsSource = sorok = _context.Database.SqlQuery<KeszletTesztSor>(@"
                SELECT k.Cikksz, k.Nev, k.Raktar, k.Db, k.Ertek,
                    CAST(k.Ertek / NULLIF(k.Db, 0) AS decimal(18,2)) Egysegar,
                    b.Szlasorszam, b.Szladatum, CAST(b.BeszerzesiAr AS decimal(18,2)) BeszerzesiAr,
                    CAST(k.Ertek - k.Db * b.BeszerzesiAr AS decimal(18,2)) Elteres
                FROM Keszlet k OUTER APPLY (
                    SELECT TOP 1 s.Szlasorszam, s.Szladatum,
                        t.Nettoarhuf / NULLIF(TRY_CAST(REPLACE(t.Menny, ',', '.') AS decimal(18,4)), 0) BeszerzesiAr
                    FROM BeolvSzamlakTetel t JOIN BeolvSzamlak s ON s.BeolvSzamlakId = t.BeolvSzamlakId
                    WHERE t.VSzJelzes = 'S' AND t.Termeknev = k.Nev
                    ORDER BY s.Szladatum DESC) b
                ORDER BY k.Nev").ToList();
        }

        private void Excel_export(object sender, RoutedEventArgs e)
        {
            // sorok is null until Window_Loaded has filled it.
            AblakSeged.ExcelMentes("Készlet teszt", sorok);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.LekerdezesEgyebOpen = false;
            _context.Dispose();
        }
    }

    public class KeszletTesztSor
    {
        public string Cikksz { get; set; }
        public string Nev { get; set; }
        public string Raktar { get; set; }
        public decimal Db { get; set; }
        public decimal Ertek { get; set; }
        public decimal? Egysegar { get; set; }
        public string Szlasorszam { get; set; }
        public DateTime? Szladatum { get; set; }
        public decimal? BeszerzesiAr { get; set; }
        public decimal? Elteres { get; set; }
    }
}
