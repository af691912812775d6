using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Ixnenex
{
    /// <summary>
    /// Partnerek lefedettsége: the customers' revenue on the online invoices (V) by the locality of
    /// the partner (Partner.Helyiseg), as the "Lefedettseg" (földrajzi lefedettség) text of the
    /// audit document groups it.
    /// </summary>
    public partial class Lefedettseg : Window
    {
        public Model.ViewModel viewModel { get; set; }
        Context _context = new Context(Felvitel_Cegek.Connstring);
        List<LefedettsegSor> sorok;

        public Lefedettseg()
        {
            InitializeComponent();
            AblakSeged.Cimsor(this, windowsborder, windowtitle, MinimizeButton, MaximizeButton, MaxImage, CloseButton);
            DataContext = viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A partner name standing more than once in Partner counts once (TOP 1).
            tetelekDataGrid.ItemsSource = sorok = _context.Database.SqlQuery<LefedettsegSor>(@"
                SELECT Helyiseg, COUNT(DISTINCT EladoNev) Partnerek, SUM(Vegosszeghuf) Arbevetel,
                    CAST(SUM(Vegosszeghuf) * 100 / NULLIF((SELECT SUM(Vegosszeghuf) FROM BeolvSzamlak WHERE VevoSzallJelzes = 'V'), 0) AS decimal(9,2)) Arany
                FROM (SELECT a.EladoNev, a.Vegosszeghuf, ISNULL(NULLIF(b.Helyiseg, ''), '(ismeretlen)') Helyiseg
                    FROM BeolvSzamlak a OUTER APPLY (SELECT TOP 1 Helyiseg FROM Partner WHERE PartnerNev = a.EladoNev) b
                    WHERE a.VevoSzallJelzes = 'V') x
                GROUP BY Helyiseg ORDER BY SUM(Vegosszeghuf) DESC").ToList();
        }

        private void Excel_export(object sender, RoutedEventArgs e)
        {
            AblakSeged.ExcelMentes("Lefedettség", sorok);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.LefedettsegOpen = false;
            _context.Dispose();
        }
    }

    public class LefedettsegSor
    {
        public string Helyiseg { get; set; }
        public int Partnerek { get; set; }
        public decimal? Arbevetel { get; set; }
        public decimal? Arany { get; set; }
    }
}
