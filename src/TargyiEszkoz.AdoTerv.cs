/*
 * Builds and shows depreciation schedules for a fixed-asset window. Adotvszerinti_ecs fills the
 * shared ado_ecs_table with Ecs_Tipus 2 rows, either as a day-by-day schedule split into yearly or
 * monthly periods or as a one-off full write-off, and binds it to tervDataGrid1. The
 * LostKeyboardFocus handlers turn a years count into the percentage rate that the schedule reads
 * from ado_ecsszazalek. Clicking an asset row undoes unsaved context changes through RollBack,
 * then loads that asset's stored Ecs_Tipus 1 and 2 rows into the two grids.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ixnenex.Model;

namespace Ixnenex
{
    public partial class TargyiEszkoz : Window
    {
        private void Adotvszerinti_ecs()
        {
            // The schedule needs an activation date, an amount and a rate. It also needs eves_chk
            // or havi_chk checked, because otherwise utolsoNap stays 0 and the first-period end
            // date cannot be built.
            if (tipus_cmb.SelectedItem.ToString() == "Tárgyi eszköz" || tipus_cmb.SelectedItem.ToString() == "Immateriális javak")
            {
                ado_ecs_table.Clear();

                DateTime aktivalas = aktivalasdt.SelectedDate.Value;
                // Spaces are stripped because these boxes may hold space-grouped thousands.
                int bekertErtek = int.Parse(decimal.Parse(bekertek.Text.Replace(" ", "")).ToString());
                int fejlTartalek = string.IsNullOrEmpty(fejltartalek.Text) ? 0 : int.Parse(decimal.Parse(fejltartalek.Text.Replace(" ", "")).ToString());
                int nyitoEcs = string.IsNullOrEmpty(nyitoecs.Text) ? 0 : int.Parse(decimal.Parse(nyitoecs.Text.Replace(" ", "")).ToString());
                double adoSzazalek = double.Parse(ado_ecsszazalek.Text);
                // Lifetime in days comes from the rate: 20% gives 100/20*365 = 1825 days, and
                // napiArany is 1/1825 of the value per day.
                double elettartamNapok = Math.Round(100d / adoSzazalek * 365d, 2);
                double napiArany = 100d / elettartamNapok / 100d;
                DateTime kezdet = aktivalas;
                DateTime veg = kezdet.AddDays(elettartamNapok);
                double halmozott = 0d;
                double elszamoltNapok = 0d;

                // The development reserve and the opening depreciation count as already written
                // off, so they start the cumulative total and lower what later periods can add.
                if (fejlTartalek > 0)
                {
                    halmozott = fejlTartalek;
                }
                if (nyitoEcs > 0)
                {
                    halmozott += nyitoEcs;
                }

                DateTime dmin = kezdet;
                int utolsoNap = 0;
                int honap = kezdet.Month;
                // The first period runs from activation to Dec 31 (yearly) or to the end of the
                // activation month (monthly). For example, with a monthly period and activation on
                // Mar 15, elsoIdoszakNapok is 16 and dmax is Mar 31.
                if (eves_chk.IsChecked.GetValueOrDefault())
                {
                    honap = 12;
                    utolsoNap = 31;
                }
                if (havi_chk.IsChecked.GetValueOrDefault())
                {
                    utolsoNap = DateTime.DaysInMonth(kezdet.Year, kezdet.Month);
                }
                double elsoIdoszakNapok = (new DateTime(kezdet.Year, honap, utolsoNap) - dmin).TotalDays;
                DateTime dmax = kezdet.AddDays(elsoIdoszakNapok);

                ado_ecs_table.Add(new TargyiEszkEcsadatok()
                {
                    Ecs_Tipus = 2,
                    Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                    TetelNev = "Aktiválás",
                    Datum = aktivalasdt.SelectedDate.Value,
                    Ecs_kulcs = double.Parse(ado_ecsszazalek.Text),
                    Brutto_ertek_nov = bekertErtek,
                    Netto_ertek = bekertErtek,
                    Elszamolva = 1
                });

                // Rows are emitted only on period-end days. The loop walks single days so that it
                // can hit each dmax, and dmin/dmax move forward after each emitted row.
                foreach (var day in MyExtensions.EachDay(kezdet, veg))
                {
                    // The +1 makes the count inclusive: Mar 15 to Mar 31 is 17 days, and at
                    // 1,825,000 over 1825 days that is 17,000.
                    double idoszakNapok = (dmax - dmin).TotalDays + 1d;
                    double idoszakiEcs = bekertErtek * napiArany * idoszakNapok;
                    // The cumulative total may never exceed the booked value, so the last partial
                    // amount is clamped to what remains.
                    if (halmozott + idoszakiEcs > bekertErtek)
                    {
                        idoszakiEcs = bekertErtek - halmozott;
                    }

                    if (Convert.ToDateTime(day) == dmax || veg == dmax)
                    {
                        if (nyitoEcs > 0)
                        {
                            // Periods ending on or before the opening-depreciation date are
                            // already covered by nyitoEcs, so they add nothing.
                            if (ecs_nyito_dt.SelectedDate >= dmax)
                            {
                                idoszakiEcs = 0d;
                            }
                        }
                        // In the period that ends at veg, any remainder left by rounding or
                        // clamping is charged, so that the cumulative total can reach the booked
                        // value.
                        if (dmax == veg && bekertErtek - Convert.ToInt32(halmozott) != 0)
                        {
                            idoszakiEcs = bekertErtek - Convert.ToInt32(halmozott);
                        }
                        elszamoltNapok += idoszakNapok;
                        halmozott += idoszakiEcs;

                        ado_ecs_table.Add(new TargyiEszkEcsadatok()
                        {
                            Ecs_Tipus = 2,
                            Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                            TetelNev = "Értékcsökkenés",
                            Datum = veg != dmax ? Convert.ToDateTime(day) : dmax,
                            Idoszak = dmin.ToString().Replace(" ", "").Substring(0, 10) + " - " + dmax.ToString().Replace(" ", "").Substring(0, 10),
                            Ecs_kulcs = double.Parse(ado_ecsszazalek.Text),
                            Napok_szama = dmax != veg ? Convert.ToInt32(idoszakNapok) : Convert.ToInt32(idoszakNapok) - 1,
                            Ecs_nov = Convert.ToInt32(idoszakiEcs),
                            Halm_Ecs = Convert.ToInt32(halmozott),
                            Netto_ertek = bekertErtek - Convert.ToInt32(halmozott),
                            Elszamolva = 1
                        });

                        // The next period starts the day after this row. elszamoltNapok now equals
                        // the days from kezdet to the new dmin.
                        dmin = Convert.ToDateTime(day).AddDays(1d);
                        int idoszakHossz = 0;
                        if (eves_chk.IsChecked.GetValueOrDefault())
                        {
                            idoszakHossz = DateTime.IsLeapYear(dmin.Year) ? 366 : 365;
                        }
                        if (havi_chk.IsChecked.GetValueOrDefault())
                        {
                            idoszakHossz = DateTime.DaysInMonth(dmin.Year, dmin.Month);
                        }
                        // A full period is used while more lifetime remains than the period
                        // length. Otherwise dmax is set to the remaining lifetime after dmin,
                        // aiming at veg so that the final-period tests match.
                        if (elettartamNapok - elszamoltNapok > idoszakHossz)
                        {
                            dmax = dmin.AddDays(idoszakHossz - 1);
                        }
                        else
                        {
                            dmax = dmin.AddDays(elettartamNapok - elszamoltNapok);
                        }
                    }
                }
            }

            // One-sum types are written off entirely on the activation date: one activation row
            // and one depreciation row at 100%, leaving a net value of 0.
            if (tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. tárgyieszk." || tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. immat.")
            {
                ado_ecs_table.Clear();

                ado_ecs_table.Add(new TargyiEszkEcsadatok()
                {
                    Ecs_Tipus = 2,
                    Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                    TetelNev = "Aktiválás",
                    Datum = aktivalasdt.SelectedDate.Value,
                    Ecs_kulcs = 100,
                    Brutto_ertek_nov = int.Parse(decimal.Parse(bekertek.Text.Replace(" ", "")).ToString()),
                    Netto_ertek = int.Parse(decimal.Parse(bekertek.Text.Replace(" ", "")).ToString()),
                    Elszamolva = 1
                });

                ado_ecs_table.Add(new TargyiEszkEcsadatok()
                {
                    Ecs_Tipus = 2,
                    Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                    TetelNev = "Értékcsökkenés",
                    Datum = aktivalasdt.SelectedDate.Value,
                    Ecs_kulcs = 100,
                    Ecs_nov = int.Parse(decimal.Parse(bekertek.Text.Replace(" ", "")).ToString()),
                    Halm_Ecs = int.Parse(decimal.Parse(bekertek.Text.Replace(" ", "")).ToString()),
                    Netto_ertek = 0,
                    Elszamolva = 1
                });
            }

            // ItemsSource is cleared first because assigning the same collection again would not
            // count as a property change, and the grid would not re-read the rebuilt rows.
            if (tervDataGrid1.Items.Count > 0)
            {
                tervDataGrid1.ItemsSource = null;
            }
            tervDataGrid1.ItemsSource = ado_ecs_table;
        }

        /// <summary>
        /// Reformats the years box and sets sztv_ecsszazalek to 100/years rounded to two places.
        /// For example, 3 gives 33.33. Unparsable text or zero marks the border orange and leaves
        /// the rate unchanged.
        /// </summary>
        private void evekbol_szazalek_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox evek = (TextBox)sender;
            if (evek.Text != " " && evek.Text != "")
            {
                try
                {
                    evek.Text = string.Format("{0:#,0}", decimal.Parse(evek.Text.Replace(" ", "")));
                    border_sztv_evek.Stroke = new SolidColorBrush(Colors.Transparent);
                }
                catch
                {
                    border_sztv_evek.Stroke = new SolidColorBrush(Colors.DarkOrange);
                    return;
                }

                // Parsed again from the reformatted text. The earlier parse succeeded, so this
                // cannot throw.
                decimal evekSzama = decimal.Parse(evek.Text.Replace(" ", ""));
                if (evekSzama == 0)
                {
                    border_sztv_evek.Stroke = new SolidColorBrush(Colors.DarkOrange);
                    return;
                }
                sztv_ecsszazalek.Text = decimal.Round(100m / evekSzama, 2).ToString();
            }
        }

        /// <summary>
        /// Same as the handler above, but it writes ado_ecsszazalek, the rate Adotvszerinti_ecs
        /// reads, and uses the border_adotv_evek border.
        /// </summary>
        private void evekbol_szazalek_adoszerint_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox evek = (TextBox)sender;
            if (evek.Text != " " && evek.Text != "")
            {
                try
                {
                    evek.Text = string.Format("{0:#,0}", decimal.Parse(evek.Text.Replace(" ", "")));
                    border_adotv_evek.Stroke = new SolidColorBrush(Colors.Transparent);
                }
                catch
                {
                    border_adotv_evek.Stroke = new SolidColorBrush(Colors.DarkOrange);
                    return;
                }

                decimal evekSzama = decimal.Parse(evek.Text.Replace(" ", ""));
                if (evekSzama == 0)
                {
                    border_adotv_evek.Stroke = new SolidColorBrush(Colors.DarkOrange);
                    return;
                }
                ado_ecsszazalek.Text = decimal.Round(100m / evekSzama, 2).ToString();
            }
        }

        /// <summary>
        /// Shows the clicked asset's stored schedules: Ecs_Tipus 1 rows in tervDataGrid and
        /// Ecs_Tipus 2 rows in tervDataGrid1, each ordered by date and materialized with ToList.
        /// </summary>
        private void EszkKivalasztottsora_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (eszkozokDataGrid.Items.Count > 0)
            {
                TargyiEszkS Eszk_sor = eszkozokDataGrid.SelectedItem as TargyiEszkS;
                if (Eszk_sor == null)
                {
                    return;
                }
                if (tervDataGrid.ItemsSource == null)
                {
                    tervDataGrid.ItemsSource = _context.TargyiEszkEcsadatok
                                                   .Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId && x.Ecs_Tipus == 1)
                                                   .OrderBy(x => x.Datum).ToList();
                }
                else
                {
                    // When a schedule is already shown, pending context changes are undone before
                    // loading another asset, so unsaved edits are not carried over.
                    RollBack();
                    tervDataGrid.ItemsSource = null;
                    tervDataGrid.ItemsSource = _context.TargyiEszkEcsadatok
                                                    .Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId && x.Ecs_Tipus == 1)
                                                    .OrderBy(x => x.Datum).ToList();
                }

                if (tervDataGrid1.ItemsSource == null)
                {
                    tervDataGrid1.ItemsSource = _context.TargyiEszkEcsadatok
                                                    .Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId && x.Ecs_Tipus == 2)
                                                    .OrderBy(x => x.Datum).ToList();
                }
                else
                {
                    tervDataGrid1.ItemsSource = null;
                    tervDataGrid1.ItemsSource = _context.TargyiEszkEcsadatok
                                                    .Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId && x.Ecs_Tipus == 2)
                                                    .OrderBy(x => x.Datum).ToList();
                }
            }
        }

        public void RollBack()
        {
            // Entries are copied with ToList first because changing their state alters the
            // tracker's entries while they are being looped over. Modified entries get their
            // original values back, added ones are detached, and deleted ones are kept by setting
            // them back to Unchanged.
            foreach (var entry in _context.ChangeTracker.Entries().Where(x => x.State != EntityState.Unchanged).ToList())
            {
                switch (entry.State)
                {
                    case EntityState.Modified:
                        entry.CurrentValues.SetValues(entry.OriginalValues);
                        entry.State = EntityState.Unchanged;
                        break;

                    case EntityState.Added:
                        entry.State = System.Data.Entity.EntityState.Detached;
                        break;

                    case EntityState.Deleted:
                        entry.State = System.Data.Entity.EntityState.Unchanged;
                        break;
                }
            }
        }
    }
}
