/*
 * Stores the balance sheet shown in this window into the MentettMerleg table and lets the user
 * nudge one row's EgyenlegE up or down by one. Saving first deletes the rows already stored for
 * the target year, then writes summary rows and detail rows in one commit. The summary rows come
 * from Osszesitett or Osszesitettx depending on MainWindow.MerlegTipus, and the detail rows come
 * from Merlegtetel_tartalma. The target year is the ExcelFkEv text, or MainWindow.aktualYear when
 * that box is empty. The step buttons change the summary row matching the selected grid row,
 * refresh the grid and then call Merleg_Ujraszamitas.
 */
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Lekerdezes_Merleg.xaml
    /// </summary>
    public partial class Lekerdezes_Merleg : Window
    {
        /// <summary>
        /// Replaces the stored sheet for one year, so saving the same year twice leaves one set of
        /// rows.
        /// </summary>
        private void Mentes_click(object sender, RoutedEventArgs e)
        {
            // The wait cursor is cleared before every message box and at the end, so no exit path
            // leaves it on.
            Mouse.OverrideCursor = Cursors.Wait;

            // An empty year box is refused when FokIdeigl has any entries; with no entries the
            // save falls back to MainWindow.aktualYear.
            if (String.IsNullOrEmpty(ExcelFkEv.Text) && _context.FokIdeigl.Count() > 0)
            {
                Mouse.OverrideCursor = null;
                CustomMessageBox.ShowOK("Adja meg, hogy melyik évre vonatkozik a főkönyvi kivonat.", "", "Rendben");
                return;
            }
            // Old rows are deleted only when the grid shows items; with an empty grid the delete
            // step is skipped.
            if (String.IsNullOrEmpty(ExcelFkEv.Text))
            {
                if (tetelekDataGrid.Items.Count > 0)
                {
                    // Removes the current type's summary rows and the type "2" detail rows for the
                    // year, and commits the deletion before the new rows are added.
                    _context.MentettMerleg.RemoveRange(_context.MentettMerleg.Where(x => x.MTipus == MainWindow.MerlegTipus.ToString() && x.MEvszam == MainWindow.aktualYear));
                    _context.MentettMerleg.RemoveRange(_context.MentettMerleg.Where(x => x.MTipus == "2" && x.MEvszam == MainWindow.aktualYear));
                    _context.SaveChanges();
                }
            }
            else
            {
                if (tetelekDataGrid.Items.Count > 0)
                {
                    _context.MentettMerleg.RemoveRange(_context.MentettMerleg.Where(x => x.MTipus == MainWindow.MerlegTipus.ToString() && x.MEvszam == ExcelFkEv.Text));
                    _context.MentettMerleg.RemoveRange(_context.MentettMerleg.Where(x => x.MTipus == "2" && x.MEvszam == ExcelFkEv.Text));
                    _context.SaveChanges();
                }
            }


            List<MentettMerleg> mentetttetel = new List<MentettMerleg>();

            // MerlegTipus 0 reads Osszesitett and 1 reads Osszesitettx; any other value saves only
            // the detail rows.
            if (MainWindow.MerlegTipus == 0)
            {
                // Rows without a Merlegsor are skipped. Sorting is descending on the first
                // character of Merlegkod, then by Merlegsor, so a code starting with "P" comes
                // before one starting with "E". Merlegkod needs at least one character, or
                // Substring throws.
                foreach (MerlegSorok TetelSor in Osszesitett.Where(x => x.Merlegsor != null).OrderByDescending(x => x.Merlegkod.Substring(0, 1)).ThenBy(y => y.Merlegsor).ToList())
                {
                    mentetttetel.Add(new MentettMerleg
                    {
                        MTipus = "0",
                        MEvszam = String.IsNullOrEmpty(ExcelFkEv.Text) ? MainWindow.aktualYear : ExcelFkEv.Text,
                        MMerlegsor = TetelSor.Merlegsor,
                        MMerlegSorNev = TetelSor.MerlegSorNev,
                        MMerlegkod = TetelSor.Merlegkod,
                        MTartozik = TetelSor.Tartozik,
                        MKovetel = TetelSor.Kovetel,
                        MEgyenlegE = TetelSor.EgyenlegE,
                        MEgyenlegHUF = TetelSor.EgyenlegHUF
                    });
                }
                // AddRange tracks the entities as it runs, so the Clear below does not take them
                // back out.
                _context.MentettMerleg.AddRange(mentetttetel);
            }
            if (MainWindow.MerlegTipus == 1)
            {
                foreach (MerlegSorok TetelSor in Osszesitettx.Where(x => x.Merlegsor != null).OrderByDescending(x => x.Merlegkod.Substring(0, 1)).ThenBy(y => y.Merlegsor).ToList())
                {
                    mentetttetel.Add(new MentettMerleg
                    {
                        MTipus = "1",
                        MEvszam = String.IsNullOrEmpty(ExcelFkEv.Text) ? MainWindow.aktualYear : ExcelFkEv.Text,
                        MMerlegsor = TetelSor.Merlegsor,
                        MMerlegSorNev = TetelSor.MerlegSorNev,
                        MMerlegkod = TetelSor.Merlegkod,
                        MTartozik = TetelSor.Tartozik,
                        MKovetel = TetelSor.Kovetel,
                        MEgyenlegE = TetelSor.EgyenlegE,
                        MEgyenlegHUF = TetelSor.EgyenlegHUF
                    });
                }
                _context.MentettMerleg.AddRange(mentetttetel);
            }


            mentetttetel.Clear();
            // Detail rows get a running index in MMerlegsor, for example 0, 1, 2 in sort order.
            // MMerlegSorNev stores Fokszam instead of a row name.
            int ss = 0;
            foreach (MerlegSorok TetelSor in Merlegtetel_tartalma.OrderByDescending(x=>x.Merlegkod.Substring(0,1)).ThenBy(y => y.Merlegsor))
            {
                mentetttetel.Add(new MentettMerleg
                {
                    MTipus = "2",
                    MEvszam = String.IsNullOrEmpty(ExcelFkEv.Text) ? MainWindow.aktualYear : ExcelFkEv.Text,
                    MMerlegsor = ss,
                    MMerlegSorNev = TetelSor.Fokszam,
                    MMerlegkod = TetelSor.Merlegkod,
                    MTartozik = TetelSor.Tartozik,
                    MKovetel = TetelSor.Kovetel,
                    MEgyenlegE = TetelSor.EgyenlegE,
                    MEgyenlegHUF = TetelSor.EgyenlegHUF
                });
                ss++;
            }
            _context.MentettMerleg.AddRange(mentetttetel);
            // One SaveChanges commits the summary and detail rows together.
            _context.SaveChanges();

            Mouse.OverrideCursor = null;
            CustomMessageBox.ShowOK("Kész!", "", "Rendben");
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Yields the selected rows that currently have a generated container. Rows whose container
        /// has not been generated give no DataGridRow and are skipped.
        /// </summary>
        private IEnumerable<DataGridRow> GetDataGridRowsForButtons(DataGrid grid)
        {
            var grid_items = grid.ItemsSource;
            if (grid_items == null) yield return null;
            foreach (var gridItem in grid_items)
            {
                if (grid.ItemContainerGenerator.ContainerFromItem(gridItem) is DataGridRow row && row.IsSelected)
                    yield return row;
            }
        }

        /// <summary>
        /// Raises EgyenlegE of the selected summary row by lepes, which is 1, so 100 becomes 101.
        /// </summary>
        private void Button_Click_nov(object sender, RoutedEventArgs e)
        {
            int lepes = 1;
            string merlegkod_kijelolt = "";
            // Walks up from the clicked button and acts only if it sits inside a DataGridRow. It
            // then takes the Merlegkod of the first selected row, which need not be the row
            // holding the button.
            for (Visual ld = sender as Visual; ld != null; ld = VisualTreeHelper.GetParent(ld) as Visual)
            {
                if (ld is DataGridRow)
                {
                    foreach (var row in GetDataGridRowsForButtons(tetelekDataGrid))
                    {
                        merlegkod_kijelolt = (row.Item as MerlegSorok).Merlegkod;
                        break;
                    }
                    break;
                } // end if
            } // end for
            // Nothing happens when no row was found or the selected row has an empty code.
            if (String.IsNullOrEmpty(merlegkod_kijelolt)) return;

            if (MainWindow.MerlegTipus == 0)
            {
                // Finds the first summary row with the same Merlegkod in the list for the current
                // sheet type.
                var tl_jelenleg = Osszesitett.Where(x => x.Merlegkod == merlegkod_kijelolt).FirstOrDefault();
                tl_jelenleg.EgyenlegE = tl_jelenleg.EgyenlegE + (decimal)lepes;
                // Pending edits are cancelled before Refresh, because WPF refuses to refresh a
                // view while an edit transaction is open.
                tetelekDataGrid.CancelEdit();
                tetelekDataGrid.CancelEdit();
                CollectionViewSource.GetDefaultView(tetelekDataGrid.ItemsSource).Refresh();
            }
            if (MainWindow.MerlegTipus == 1)
            {
                var tl_jelenleg = Osszesitettx.Where(x => x.Merlegkod == merlegkod_kijelolt).FirstOrDefault();
                tl_jelenleg.EgyenlegE = tl_jelenleg.EgyenlegE + (decimal)lepes;
                tetelekDataGrid.CancelEdit();
                tetelekDataGrid.CancelEdit();
                CollectionViewSource.GetDefaultView(tetelekDataGrid.ItemsSource).Refresh();
            }
            tetelekDataGrid.CancelEdit();
            tetelekDataGrid.CancelEdit();

            // Recalculation runs after the change so dependent figures follow the new balance.
            Merleg_Ujraszamitas();
        }

        /// <summary>
        /// Mirrors Button_Click_nov but lowers EgyenlegE by 1, so 100 becomes 99. It uses the same
        /// selection lookup, refresh and recalculation.
        /// </summary>
        private void Button_Click_csok(object sender, RoutedEventArgs e)
        {
            int lepes = 1;
            string merlegkod_kijelolt = "";
            for (Visual ld = sender as Visual; ld != null; ld = VisualTreeHelper.GetParent(ld) as Visual)
            {
                if (ld is DataGridRow)
                {
                    foreach (var row in GetDataGridRowsForButtons(tetelekDataGrid))
                    {
                        merlegkod_kijelolt = (row.Item as MerlegSorok).Merlegkod;
                        break;
                    }
                    break;
                } // end if
            } // end for
            if (String.IsNullOrEmpty(merlegkod_kijelolt)) return;

            if (MainWindow.MerlegTipus == 0)
            {
                var tl_jelenleg = Osszesitett.Where(x => x.Merlegkod == merlegkod_kijelolt).FirstOrDefault();
                tl_jelenleg.EgyenlegE = tl_jelenleg.EgyenlegE - (decimal)lepes;
                tetelekDataGrid.CancelEdit();
                tetelekDataGrid.CancelEdit();
                CollectionViewSource.GetDefaultView(tetelekDataGrid.ItemsSource).Refresh();
            }
            if (MainWindow.MerlegTipus == 1)
            {
                var tl_jelenleg = Osszesitettx.Where(x => x.Merlegkod == merlegkod_kijelolt).FirstOrDefault();
                tl_jelenleg.EgyenlegE = tl_jelenleg.EgyenlegE - (decimal)lepes;
                tetelekDataGrid.CancelEdit();
                tetelekDataGrid.CancelEdit();
                CollectionViewSource.GetDefaultView(tetelekDataGrid.ItemsSource).Refresh();
            }
            tetelekDataGrid.CancelEdit();
            tetelekDataGrid.CancelEdit();

            Merleg_Ujraszamitas();
        }
    }
}
