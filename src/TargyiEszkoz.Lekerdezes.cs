/*
 * Fills beruhDataGrid with invoice lines joined to their invoice headers and to any TargyiEszk
 * records, for two buttons that share one click handler. Each button picks invoices by a different
 * VevoSzallJelzes flag ("S" or "V") and otherwise runs the same query. The query reads the
 * context's Local collections, so only entities already loaded into the context are listed and no
 * database query is run.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Ixnenex.Model;

namespace Ixnenex
{
    public partial class TargyiEszkoz : Window
    {
        private void Eszk_lekerdezese_Click(object sender, RoutedEventArgs e)
        {
            // The cast throws InvalidCastException if the handler is wired to anything other than
            // a Button.
            Button button = (Button)sender;
            // The button's Name picks the branch; a button with any other name leaves the grid
            // unchanged.
            if (button.Name == "eszkoz_lekerd_btn")
            {
                // The grid is emptied before the query runs, so if the query throws, the grid
                // stays empty rather than showing the old rows.
                if (beruhDataGrid.ItemsSource != null)

                    beruhDataGrid.ItemsSource = null;

                // The invoice join is an inner join: lines whose BeolvSzamlakId is null or points
                // to an unloaded or differently flagged invoice are dropped. The casts to int? are
                // needed to match the nullable foreign keys.
                var query = (from b in _context.BeolvSzamlakTetel.Local
                             join s in _context.BeolvSzamlak.Local.Where(sz => sz.VevoSzallJelzes == "S") on b.BeolvSzamlakId equals (int?)s.BeolvSzamlakId

                             join te in _context.TargyiEszk.Local
                             on (int?)b.BeolvSzamlakTetelId equals te.BeoSzamlakTetelId into gj
                    from x in gj.DefaultIfEmpty()

                    select new
                             {
                             // Left join: true when a TargyiEszk row points to this invoice line.
                             // Several matching assets repeat the line in the grid.
                             Rogzitve = x != null,
                             BeoSzamlakTetelid = b.BeolvSzamlakTetelId,
                             b.Termeknev,
                             s.VevoSzallJelzes,
                             s.Szladatum,
                             s.Teljdatum,
                             s.Szlasorszam,
                             b.Menny,
                             b.Mertekegys,
                             b.Bruttoarhuf,
                             s.Vegosszeghuf,
                             s.EladoNev
                         }).ToList();

                // ToList has already built the rows, so the grid binds to a fixed list that does
                // not track later changes to Local.
                beruhDataGrid.ItemsSource = query;



            }

            if (button.Name == "ert_eszkoz_lekerd_btn")
            {

                if (beruhDataGrid.ItemsSource != null)

                    beruhDataGrid.ItemsSource = null;

                // Lists every line of the sale invoices (V), for the asset's disposal.
                var query = (from b in _context.BeolvSzamlakTetel.Local
                             join s in _context.BeolvSzamlak.Local.Where(sz => sz.VevoSzallJelzes == "V")
                             on b.BeolvSzamlakId equals (int?)s.BeolvSzamlakId
    
                             join te in _context.TargyiEszk.Local
                             on (int?)b.BeolvSzamlakTetelId equals te.BeoSzamlakTetelId into gj
                             from x in gj.DefaultIfEmpty()

                             select new
                             {
                                 // Same shape as the other branch, so both fill the grid's columns
                                 // the same way.
                                 Rogzitve = x != null,
                                 BeoSzamlakTetelid = b.BeolvSzamlakTetelId,
                                 b.Termeknev,
                                 s.VevoSzallJelzes,
                                 s.Szladatum,
                                 s.Teljdatum,
                                 s.Szlasorszam,
                                 b.Menny,
                                 b.Mertekegys,
                                 b.Bruttoarhuf,
                                 s.Vegosszeghuf,
                                 s.EladoNev
                             }).ToList();

                beruhDataGrid.ItemsSource = query;

            }

        }
    }
}
