/*
 * Adds a further amount to the value of a fixed asset that is already activated, and rebuilds both
 * of its depreciation schedules: type 1 rows at Sztv_ecsszazalek and type 2 rows at
 * Ado_ecsszazalek. For each schedule it keeps the rows dated before the chosen date and charges
 * depreciation up to the day before it at the old gross value. It then adds a Ráaktiválás row for
 * the amount, finishes the period that date falls in at the raised value, and adds monthly or
 * yearly rows until the value is written off. On success the rows are shown in tervDataGrid and
 * tervDataGrid1. Only when chckrogzit1 is checked are the asset's old rows deleted, the new ones
 * queued on _context and a two-line voucher stored. The database work runs in one transaction on
 * _context, and an exception rolls it back and reports its message.
 */
using Microsoft.Win32;
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Ixnenex
{
    /// <summary>
    /// Part of the fixed-asset window; its controls are built in code (InitializeComponent in
    /// TargyiEszkoz.Felulet.cs).
    /// </summary>
    public partial class TargyiEszkoz : Window
    {
        /// <summary>
        /// Runs the whole operation in one pass on the UI thread. Every early return inside the
        /// using block leaves the transaction uncommitted, so disposing it rolls it back, and the
        /// finally block restores the cursor. Nearly every date below comes from
        /// aktivalasdt.SelectedDate, and the amount is re-read from bekertek.Text at each place it
        /// is used.
        /// </summary>
        private void Raaktivalas_Click(object sender, RoutedEventArgs e)
        {
            int arfolyam = 1;
            // Both checks run before the confirmation dialog and before the transaction opens, so
            // a missing date or amount costs nothing. A non-empty amount can still fail to parse
            // later, and that failure lands in the catch block.
            if (aktivalasdt.SelectedDate == null)
            {
                CustomMessageBox.ShowOK("Nem adta meg az elszámolás időpontját.", "", "Értem");
                return;
            }
            if (string.IsNullOrEmpty(bekertek.Text))
            {
                CustomMessageBox.ShowOK("Nem adta meg az összeget.", "", "Értem");
                return;
            }
            if (CustomMessageBox.ShowYesNo("Indíthatom a Ráaktiválás elszámolását?", "", "Igen", "Nem") == MessageBoxResult.Yes)
            {
                // Sets a wait cursor for the run. The finally block clears it again on success, on
                // error and on each early return inside the try.
                System.Windows.Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = Cursors.Wait);
                // The deletion and the voucher saved inside this using block only become permanent
                // at transaction.Commit(). Leaving the block any other way rolls them back.
                using (var transaction = _context.Database.BeginTransaction())
                {
                    try
                    {

                        // An empty schedule grid is treated as "no asset chosen", so a schedule
                        // must already be loaded for the asset before this runs.
                        if (tervDataGrid.ItemsSource == null)
                        {
                            CustomMessageBox.ShowOK("Nem választott eszközt.", "", "Értem");
                            return;
                        }
                        TargyiEszkS Eszk_sor = eszkozokDataGrid.SelectedItem as TargyiEszkS;
                        // Loads the asset's type 1 schedule into memory before any deletion. The
                        // list keeps these entities after RemoveRange below, so later code can
                        // still read them.
                        var eszk_ecs_sztv = _context.TargyiEszkEcsadatok.Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId && x.Ecs_Tipus == 1).ToList();

                        // Only an asset with at least one type 1 row passes. The type 2 list is
                        // not checked for emptiness.
                        if (eszk_ecs_sztv == null || eszk_ecs_sztv.Count == 0)
                        {
                            CustomMessageBox.ShowOK("Csak aktivált eszközökre lehet elvégezni ezt a műveletet.", "", "Értem");
                            return;
                        }
                        var eszk_ecs_adotv = _context.TargyiEszkEcsadatok.Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId && x.Ecs_Tipus == 2).ToList();


                        // In record mode every row of the asset, of both types, is deleted and
                        // saved inside the transaction. The rows dated before the date are queued
                        // again below, so in effect only the rows from the date onward are
                        // replaced by the recalculated ones.
                        if (chckrogzit1.IsChecked == true)
                        {
                            var result = _context.TargyiEszkEcsadatok.Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId).ToList();
                            _context.TargyiEszkEcsadatok.RemoveRange(result);
                            _context.SaveChanges();

                        }
                        // aktivalas_elotti collects the full type 1 schedule shown in
                        // tervDataGrid: the kept earlier rows first, then each new row in date
                        // order. Its running sums of Brutto_ertek_nov and Ecs_nov feed later
                        // calculations.
                        List<TargyiEszkEcsadatok> aktivalas_elotti = new List<TargyiEszkEcsadatok>();
                        int? Ecshal = 0;
                        DateTime? datumkezd = null;
                        // Keeps the type 1 rows strictly before the date, in date order. datumkezd
                        // ends as the date of the last of them; with no such row it stays null,
                        // and datumkezd.Value below throws into the catch block.
                        foreach (TargyiEszkEcsadatok dt in eszk_ecs_sztv.Where(x => x.Datum < aktivalasdt.SelectedDate.Value.Date).OrderBy(x => x.Datum))
                        {
                            if (chckrogzit1.IsChecked == true)
                            {
                                dt.TargyiEszkId = Eszk_sor.TargyiEszkId;
                            }
                            aktivalas_elotti.Add(dt);
                            datumkezd = dt.Datum;
                        }
                        if (chckrogzit1.IsChecked == true)
                        {
                            // The kept entities were detached when the delete above was saved, so
                            // AddRange marks them as new rows to insert again.
                            _context.TargyiEszkEcsadatok.AddRange(aktivalas_elotti);
                        }

                        // With more than one kept row, the uncharged stretch starts the day after
                        // the last kept row. With exactly one kept row it starts on that row's own
                        // date.
                        if (aktivalas_elotti.Count > 1)
                        {
                            datumkezd = datumkezd.Value.AddDays(1);
                        }

                        // Accumulated depreciation so far is the sum of Ecs_nov of the kept rows;
                        // Sum skips null values.
                        Ecshal = aktivalas_elotti.Sum(x => x.Ecs_nov);
                        // Spaces are removed so a grouped entry such as "300 000" parses as
                        // 300000. The decimal is turned back into text and parsed as an int, so a
                        // value with a fractional part throws and ends in the catch block.
                        int bekert = int.Parse(decimal.Parse(bekertek.Text.Replace(" ", "")).ToString());
                        // Takes the first type 1 row dated on or after the date, in the order the
                        // query returned the rows. This row's period is split in two around the
                        // date. If there is none, reading its fields throws into the catch block.
                        var utolso_ell = eszk_ecs_sztv.Where(x => x.Datum >= aktivalasdt.SelectedDate.Value.Date).FirstOrDefault();

                        // A row with Napok_szama 0 has no days to divide between the old and new
                        // value, so the run stops here. Its deletion is undone by RollBack()
                        // together with the uncommitted transaction.
                        if (utolso_ell.Napok_szama == 0)
                        {
                            RollBack();
                            System.Windows.Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
                            CustomMessageBox.ShowOK("Az első napon nem lehet ráaktiválni.", "", "Értem");
                            return;
                        }
                        // Daily rate on the old gross value. Example: 1,200,000 gross at a 10
                        // percent rate gives 120,000 a year, which divided by 365 is about 328.77
                        // a day.
                        double? eves_ecs = aktivalas_elotti.Sum(x => x.Brutto_ertek_nov) * (Eszk_sor.Sztv_ecsszazalek / 100);
                        double ev_napok = 365;
                        double? evnapi_ertek = eves_ecs / ev_napok;

                        DateTime regend = aktivalasdt.SelectedDate.Value;
                        // Days from the start of the uncharged stretch up to the date, not
                        // counting the date itself. Example: a stretch starting 73 days before the
                        // date gives 73.
                        double regidonap = (regend.Date - datumkezd.Value).TotalDays;
                        // Days of the found row's period left from the date onward. Example: a
                        // 365-day period with regidonap 73 leaves 292 days for the raised value.
                        double maradonap = utolso_ell.Napok_szama - regidonap;
                        // New gross value is the kept rows' gross plus the entered amount.
                        // Example: 1,200,000 + 300,000 = 1,500,000.
                        int? uj_brutto = aktivalas_elotti.Sum(x => x.Brutto_ertek_nov) + bekert;
                        // Daily rate on the new gross, using the found row's Ecs_kulcs. Example:
                        // 1,500,000 at 10 percent is 150,000 a year, or about 410.96 a day.
                        double? netto = uj_brutto * (utolso_ell.Ecs_kulcs / 100) / ev_napok;

                        int? regi_brutto = aktivalas_elotti.Sum(x => x.Brutto_ertek_nov);
                        int? becs = Eszk_sor.Maradvanyertek;
                        int? Megjovobej_ertek;


                        // Charge for the days before the date at the old daily rate. Example: 73
                        // days at about 328.77 a day rounds to 24,000.
                        int? osszecs = Convert.ToInt32(regidonap * evnapi_ertek);
                        // The depreciable amount is gross value minus Maradvanyertek. Subtracting
                        // the accumulated depreciation then leaves what may still be charged
                        // before the date.
                        int? maradvany_netto = regi_brutto - becs;
                        int? elotte_aktival = maradvany_netto - Ecshal;

                        // The charge before the date is the smaller of the day-based amount and
                        // what remains above Maradvanyertek. Example: 24,000 against 100,000
                        // remaining gives 24,000; against 15,000 remaining it gives 15,000.
                        Megjovobej_ertek = osszecs > elotte_aktival ? elotte_aktival : osszecs;
                        Ecshal = Ecshal + Megjovobej_ertek;


                        // A row for the stretch before the date is added only when that stretch
                        // has at least one day. It ends on the day before the date.
                        if (regidonap > 0)
                        {
                            // The shown row's net value is the old gross, because aktivalas_elotti
                            // does not yet hold the Ráaktiválás row, minus the accumulated
                            // depreciation including this charge.
                            aktivalas_elotti.Add(new TargyiEszkEcsadatok
                            {
                                Ecs_Tipus = 1,
                                Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                                Datum = aktivalasdt.SelectedDate.Value.Date.AddDays(-1),
                                Idoszak = datumkezd.Value.ToShortDateString().Replace(" ", "") + " - " + aktivalasdt.SelectedDate.Value.Date.AddDays(-1).ToShortDateString().Replace(" ", ""),
                                TetelNev = "Értékcsökkenés",
                                Ecs_kulcs = Eszk_sor.Sztv_ecsszazalek,
                                Napok_szama = Convert.ToInt32(regidonap),
                                Ecs_nov = Megjovobej_ertek,
                                Halm_Ecs = Ecshal,
                                Netto_ertek = aktivalas_elotti.Sum(x => x.Brutto_ertek_nov) - Ecshal,
                                Elszamolva = 1,
                                TargyiEszkId = Eszk_sor.TargyiEszkId


                            });

                            if (chckrogzit1.IsChecked == true)
                            {
                                // Record mode stores a separate instance rather than the shown
                                // one. This copy takes its Ecs_nov straight from the day count and
                                // daily rate, and its Netto_ertek from the found row's Halm_Ecs
                                // plus Netto_ertek minus the accumulated total.
                                _context.TargyiEszkEcsadatok.Add(new TargyiEszkEcsadatok
                                {
                                    Ecs_Tipus = 1,
                                    Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                                    Datum = aktivalasdt.SelectedDate.Value.Date.AddDays(-1),
                                    Idoszak = datumkezd.Value.ToShortDateString().Replace(" ", "") + " - " + aktivalasdt.SelectedDate.Value.Date.AddDays(-1).ToShortDateString().Replace(" ", ""),
                                    TetelNev = "Értékcsökkenés",
                                    Ecs_kulcs = Eszk_sor.Sztv_ecsszazalek,
                                    Napok_szama = Convert.ToInt32(regidonap),
                                    Ecs_nov = Convert.ToInt32(regidonap * evnapi_ertek),
                                    Halm_Ecs = Ecshal,
                                    Netto_ertek = utolso_ell.Halm_Ecs + utolso_ell.Netto_ertek - Ecshal,
                                    Elszamolva = 1,
                                    TargyiEszkId = Eszk_sor.TargyiEszkId
                                });

                            }


                        }

                        // The Ráaktiválás row, dated on the date itself, carries the entered
                        // amount as its gross increase with zero days and zero depreciation. From
                        // here on, sums over aktivalas_elotti include the raised gross value.
                        aktivalas_elotti.Add(new TargyiEszkEcsadatok
                        {
                            Ecs_Tipus = 1,
                            Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                            Datum = aktivalasdt.SelectedDate.Value.Date,
                            TetelNev = "Ráaktiválás",
                            Brutto_ertek_nov = bekert,
                            Ecs_kulcs = Eszk_sor.Sztv_ecsszazalek,
                            Napok_szama = 0,
                            Ecs_nov = 0,
                            Halm_Ecs = Ecshal,
                            Netto_ertek = uj_brutto - Ecshal,
                            Elszamolva = 1,
                            TargyiEszkId = Eszk_sor.TargyiEszkId
                        });
                        if (chckrogzit1.IsChecked == true)
                        {
                            // The stored copy matches the shown row except for Elszamolva, which
                            // is 2 instead of 1.
                            _context.TargyiEszkEcsadatok.Add(new TargyiEszkEcsadatok
                            {
                                Ecs_Tipus = 1,
                                Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                                Datum = aktivalasdt.SelectedDate.Value.Date,
                                TetelNev = "Ráaktiválás",
                                Brutto_ertek_nov = bekert,
                                Ecs_kulcs = Eszk_sor.Sztv_ecsszazalek,
                                Napok_szama = 0,
                                Ecs_nov = 0,
                                Halm_Ecs = Ecshal,
                                Netto_ertek = uj_brutto - Ecshal,
                                Elszamolva = 2,
                                TargyiEszkId = Eszk_sor.TargyiEszkId
                            });

                            int? bizid = 0;


                            // Voucher header for the capitalisation, in HUF with an exchange rate
                            // of 1 (arfolyam), dated on the capitalisation date.
                            Bizonylat Bizonylat = new Bizonylat
                            {
                                NaploTipus = "Y",
                                EgyediMegjeloles = 1,
                                BizonylatSzam = bizszam.Text,
                                IktatoSzam = IktatoszamBeallítas(),
                                Kelt = aktivalasdt.SelectedDate.Value,
                                SzamviteliTelj = aktivalasdt.SelectedDate.Value,
                                Devizanem = "HUF",
                                Arfolyam = arfolyam,
                                Rogzito = Felvitel_Cegek.rogzito,
                                RogzitesDatum = DateTime.Now
                            };

                            // Saving the header right away, inside the transaction, fills in its
                            // generated BizonylatId, which both voucher lines below need.
                            _context.Bizonylat.Add(Bizonylat);
                            _context.SaveChanges();
                            bizid = Bizonylat.BizonylatId;
                            Tetel Tetel;


                            Tetel Tetel2;

                            // Debit line on the ledger account whose Fokszam equals the asset's
                            // Eszkszla, for the entered amount. If no account matches,
                            // FirstOrDefault returns null and the property read throws into the
                            // catch block.
                            Tetel = new Tetel
                            {
                                FokszamId = _context.FokonyviSzamlak.Where(x => x.Fokszam == Eszk_sor.Eszkszla).FirstOrDefault().FokonyviSzamlakId,
                                Tetelmegnev = eszkneve.Text,
                                Tartozik = decimal.Parse(bekertek.Text.Replace(" ", "")),
                                Kovetel = 0,
                                BizonylatId = bizid
                            };

                            // Credit line for the same amount on the account id held as text in
                            // the AlapBeallitas entry "BeruhazasSzamlaszama", so the two lines
                            // balance. The stored text must parse as an int.
                            Tetel2 = new Tetel
                            {
                                FokszamId = int.Parse(_context.AlapBeallitas.Where(x => x.Megnevezes == "BeruhazasSzamlaszama").FirstOrDefault().Ertek),
                                Tetelmegnev = eszkneve.Text,
                                Tartozik = 0,
                                Kovetel = decimal.Parse(bekertek.Text.Replace(" ", "")),
                                BizonylatId = bizid

                            };




                            _context.Tetel.Add(Tetel);
                            _context.Tetel.Add(Tetel2);


                            // Saves both voucher lines inside the transaction. Any schedule rows
                            // queued in record mode are written by this same call as well.
                            _context.SaveChanges();
                        }




                        // Depreciation for the rest of the split period at the new daily rate.
                        // Example: 292 days at about 410.96 a day rounds to 120,000.
                        int regido_i = Convert.ToInt32(maradonap * netto);
                        Ecshal += regido_i;


                        // This row closes the split period on the found row's end date, starting
                        // from the date of the addition, with Napok_szama set to the remaining
                        // days.
                        aktivalas_elotti.Add(new TargyiEszkEcsadatok
                        {
                            Ecs_Tipus = 1,
                            Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                            Datum = utolso_ell.Datum,
                            Idoszak = aktivalasdt.SelectedDate.Value.Date.ToShortDateString().Replace(" ", "") + " - " + utolso_ell.Datum.Value.ToShortDateString().Replace(" ", ""),
                            TetelNev = "Értékcsökkenés",
                            Ecs_kulcs = Eszk_sor.Sztv_ecsszazalek,
                            Napok_szama = Convert.ToInt32(maradonap),
                            Ecs_nov = Convert.ToInt32(maradonap * netto),
                            Halm_Ecs = Ecshal,
                            Netto_ertek = uj_brutto - Ecshal,
                            Elszamolva = 1,
                            TargyiEszkId = Eszk_sor.TargyiEszkId
                        });

                        if (chckrogzit1.IsChecked == true)
                        {
                            _context.TargyiEszkEcsadatok.Add(new TargyiEszkEcsadatok
                            {
                                Ecs_Tipus = 1,
                                Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                                Datum = utolso_ell.Datum,
                                Idoszak = aktivalasdt.SelectedDate.Value.Date.ToShortDateString().Replace(" ", "") + " - " + utolso_ell.Datum.Value.ToShortDateString().Replace(" ", ""),
                                TetelNev = "Értékcsökkenés",
                                Ecs_kulcs = Eszk_sor.Sztv_ecsszazalek,
                                Napok_szama = Convert.ToInt32(maradonap),
                                Ecs_nov = Convert.ToInt32(maradonap * netto),
                                Halm_Ecs = Ecshal,
                                Netto_ertek = uj_brutto - Ecshal,
                                Elszamolva = 1,
                                TargyiEszkId = Eszk_sor.TargyiEszkId
                            });

                        }



                        // Later periods start the day after the split period ends.
                        DateTime regid_dt = utolso_ell.Datum.Value.AddDays(1);

                        // What remains to write off on the type 1 side is the new gross minus
                        // Maradvanyertek minus all depreciation charged so far.
                        int? nettoertormarad = uj_brutto - Eszk_sor.Maradvanyertek - Ecshal;

                        // Days needed to write off the net value left above the residual value at
                        // the daily rate; AddDays accepts the fraction. Example: 730,000 remaining
                        // at 1,000 a day ends the schedule 730 days later.
                        DateTime end = regid_dt.AddDays(nettoertormarad.Value / netto.Value);

                        DateTime datum = regid_dt;



                        // Adds one row per period until the computed end date. In each pass, datum
                        // moves forward a month or a year from the period's start.
                        while (datum <= end)
                        {
                            DateTime kar = datum;
                            // When Gyakorisag is "Éves" the period runs to 31 December of its
                            // year; otherwise it runs to the last day of its month.
                            DateTime vegeg = Eszk_sor.Gyakorisag == "Éves" ? new DateTime(datum.Year, 12, 31) : new DateTime(datum.Year, datum.Month, DateTime.DaysInMonth(datum.Year, datum.Month));

                            // Both ends of the period are counted. Example: 1 March to 31 March
                            // gives 30 + 1 = 31 days.
                            double total = (vegeg - kar).TotalDays + 1;

                            // Full-period charge at the new daily rate. Example: a 30-day month at
                            // about 410.96 a day rounds to 12,329.
                            int? iy = Convert.ToInt32(total * netto);




                            // Recomputes from the list what may still be charged: gross sum minus
                            // Maradvanyertek minus every Ecs_nov so far. The charge is capped to
                            // this, so the schedule cannot go below the residual value.
                            int? nettoer = aktivalas_elotti.Sum(x => x.Brutto_ertek_nov) - Eszk_sor.Maradvanyertek;
                            int? sumecs = aktivalas_elotti.Sum(x => x.Ecs_nov);
                            int? maradvany2 = nettoer - sumecs;
                            if (maradvany2 < iy)
                            {
                                iy = maradvany2;
                            }
                            // The period that passes the end date is cut at that date. Its charge
                            // is set to exactly what is left above Maradvanyertek, so Netto_ertek
                            // ends equal to it. Here the day count is not incremented, and (int)
                            // below truncates any fraction.
                            if (vegeg > end)
                            {
                                total = (end - kar).TotalDays;
                                vegeg = end;
                                iy = uj_brutto - Eszk_sor.Maradvanyertek - Ecshal;
                            }
                            // Ecshal has to grow before the row is built, so that Halm_Ecs and
                            // Netto_ertek show the position after this period.
                            Ecshal += iy;
                            aktivalas_elotti.Add(new TargyiEszkEcsadatok
                            {
                                Ecs_Tipus = 1,
                                Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                                Datum = vegeg,
                                Idoszak = kar.ToShortDateString().Replace(" ", "") + " - " + vegeg.ToShortDateString().Replace(" ", ""),
                                TetelNev = "Értékcsökkenés",
                                Ecs_kulcs = Eszk_sor.Sztv_ecsszazalek,
                                Napok_szama = (int)total,
                                Ecs_nov = iy,
                                Halm_Ecs = Ecshal,
                                Netto_ertek = uj_brutto - Ecshal,
                                Elszamolva = 1,
                                TargyiEszkId = Eszk_sor.TargyiEszkId
                            });
                            if (chckrogzit1.IsChecked == true)
                            {
                                _context.TargyiEszkEcsadatok.Add(new TargyiEszkEcsadatok
                                {
                                    Ecs_Tipus = 1,
                                    Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                                    Datum = vegeg,
                                    Idoszak = kar.ToShortDateString().Replace(" ", "") + " - " + vegeg.ToShortDateString().Replace(" ", ""),
                                    TetelNev = "Értékcsökkenés",
                                    Ecs_kulcs = Eszk_sor.Sztv_ecsszazalek,
                                    Napok_szama = (int)total,
                                    Ecs_nov = iy,
                                    Halm_Ecs = Ecshal,
                                    Netto_ertek = uj_brutto - Ecshal,
                                    Elszamolva = 1,
                                    TargyiEszkId = Eszk_sor.TargyiEszkId
                                });
                            }

                            // In monthly mode, a period starting on the 1st moves to the 1st of
                            // the next month. In yearly mode it moves to the same day of the next
                            // year.
                            datum = Eszk_sor.Gyakorisag == "Éves" ? datum.AddYears(1) : datum.AddMonths(1);
                        }

                        // The type 2 schedule is built the same way into aktivalas_elotti2, with
                        // Ado_ecsszazalek instead of Sztv_ecsszazalek. In place of Maradvanyertek,
                        // Fejltartalek is counted as already charged at the start and is deducted
                        // from gross in the cap inside the loop.
                        List<TargyiEszkEcsadatok> aktivalas_elotti2 = new List<TargyiEszkEcsadatok>();

                        int? Ecshal3 = 0;
                        DateTime? datumkezd3 = null;

                        // If there is no type 2 row before the date, datumkezd3 stays null and
                        // datumkezd3.Value below throws into the catch block.
                        foreach (TargyiEszkEcsadatok dt3 in eszk_ecs_adotv.Where(x => x.Datum < aktivalasdt.SelectedDate.Value.Date).OrderBy(x => x.Datum))
                        {

                            if (chckrogzit1.IsChecked == true)
                            {
                                dt3.TargyiEszkId = Eszk_sor.TargyiEszkId;
                            }

                            aktivalas_elotti2.Add(dt3);
                            datumkezd3 = dt3.Datum;
                        }
                        if (chckrogzit1.IsChecked == true)
                        {
                            // As on the type 1 side, these kept entities were detached by the
                            // earlier delete and are queued to be inserted again.
                            _context.TargyiEszkEcsadatok.AddRange(aktivalas_elotti2);
                        }

                        if (aktivalas_elotti2.Count > 1)
                        {
                            datumkezd3 = datumkezd3.Value.AddDays(1);
                        }

                        // The starting accumulated total for type 2 is the kept rows' Ecs_nov plus
                        // Fejltartalek. Example: 400,000 charged and 50,000 Fejltartalek start at
                        // 450,000.
                        Ecshal3 = aktivalas_elotti2.Sum(x => x.Ecs_nov) + Eszk_sor.Fejltartalek;
                        int? bekert2 = int.Parse(decimal.Parse(bekertek.Text.Replace(" ", "")).ToString());
                        // This is the type 2 counterpart of utolso_ell. Its Napok_szama is not
                        // checked for zero.
                        var utolso_ell2 = eszk_ecs_adotv.Where(x => x.Datum >= aktivalasdt.SelectedDate.Value.Date).FirstOrDefault();

                        // Daily rate on the old type 2 gross value, at Ado_ecsszazalek.
                        double? evnapi_ertek2 = aktivalas_elotti2.Sum(x => x.Brutto_ertek_nov) * (Eszk_sor.Ado_ecsszazalek / 100) / ev_napok;

                        DateTime regend2 = aktivalasdt.SelectedDate.Value;
                        double regidonap2 = (regend2.Date - datumkezd3.Value).TotalDays;
                        // Days of the found type 2 row's period that are left from the date
                        // onward.
                        double maradonap2 = utolso_ell2.Napok_szama - regidonap2;
                        int? uj_brutto2 = aktivalas_elotti2.Sum(x => x.Brutto_ertek_nov) + bekert2;
                        // Daily rate on the raised type 2 gross, using the found row's Ecs_kulcs.
                        double? netto2 = uj_brutto2 * (utolso_ell2.Ecs_kulcs / 100) / ev_napok;

                        int? osszecs2 = Convert.ToInt32(regidonap2 * evnapi_ertek2);
                        // With no residual value on this side, the cap before the date is the old
                        // gross minus everything counted so far, Fejltartalek included.
                        int? elotte_aktival2 = aktivalas_elotti2.Sum(x => x.Brutto_ertek_nov) - Ecshal3;
                        // Takes the smaller of the day-based charge and the cap. Example: 30,000
                        // against a 20,000 cap gives 20,000.
                        int? Megjovobej_ertek2 = osszecs2 > elotte_aktival2 ? elotte_aktival2 : osszecs2;
                        Ecshal3 = Ecshal3 + Megjovobej_ertek2;

                        // Only a stretch of at least one day before the date gets a type 2 row.
                        // The shown and stored rows carry the same values.
                        if (regidonap2 > 0)
                        {
                            aktivalas_elotti2.Add(new TargyiEszkEcsadatok
                            {
                                Ecs_Tipus = 2,
                                Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                                Datum = aktivalasdt.SelectedDate.Value.Date.AddDays(-1),
                                Idoszak = datumkezd3.Value.ToShortDateString().Replace(" ", "") + " - " + aktivalasdt.SelectedDate.Value.Date.AddDays(-1).ToShortDateString().Replace(" ", ""),
                                TetelNev = "Értékcsökkenés",
                                Ecs_kulcs = Eszk_sor.Ado_ecsszazalek,
                                Napok_szama = Convert.ToInt32(regidonap2),
                                Ecs_nov = Megjovobej_ertek2,
                                Halm_Ecs = Ecshal3,
                                Netto_ertek = aktivalas_elotti2.Sum(x => x.Brutto_ertek_nov) - Ecshal3,
                                Elszamolva = 1,
                                TargyiEszkId = Eszk_sor.TargyiEszkId


                            });

                            if (chckrogzit1.IsChecked == true)
                            {
                                _context.TargyiEszkEcsadatok.Add(new TargyiEszkEcsadatok
                                {
                                    Ecs_Tipus = 2,
                                    Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                                    Datum = aktivalasdt.SelectedDate.Value.Date.AddDays(-1),
                                    Idoszak = datumkezd3.Value.ToShortDateString().Replace(" ", "") + " - " + aktivalasdt.SelectedDate.Value.Date.AddDays(-1).ToShortDateString().Replace(" ", ""),
                                    TetelNev = "Értékcsökkenés",
                                    Ecs_kulcs = Eszk_sor.Ado_ecsszazalek,
                                    Napok_szama = Convert.ToInt32(regidonap2),
                                    Ecs_nov = Megjovobej_ertek2,
                                    Halm_Ecs = Ecshal3,
                                    Netto_ertek = aktivalas_elotti2.Sum(x => x.Brutto_ertek_nov) - Ecshal3,
                                    Elszamolva = 1,
                                    TargyiEszkId = Eszk_sor.TargyiEszkId
                                });

                            }
                        }

                        // Type 2 Ráaktiválás row on the date with the entered amount; from here
                        // on, sums over aktivalas_elotti2 include the raised gross.
                        aktivalas_elotti2.Add(new TargyiEszkEcsadatok
                        {
                            Ecs_Tipus = 2,
                            Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                            Datum = aktivalasdt.SelectedDate.Value.Date,
                            TetelNev = "Ráaktiválás",
                            Brutto_ertek_nov = bekert2,
                            Ecs_kulcs = Eszk_sor.Ado_ecsszazalek,
                            Napok_szama = 0,
                            Ecs_nov = 0,
                            Halm_Ecs = Ecshal3,
                            Netto_ertek = uj_brutto2 - Ecshal3,
                            Elszamolva = 1,
                            TargyiEszkId = Eszk_sor.TargyiEszkId
                        });

                        if (chckrogzit1.IsChecked == true)
                        {

                            // As on the type 1 side, the stored copy differs only in having
                            // Elszamolva 2.
                            _context.TargyiEszkEcsadatok.Add(new TargyiEszkEcsadatok
                            {
                                Ecs_Tipus = 2,
                                Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                                Datum = aktivalasdt.SelectedDate.Value.Date,
                                TetelNev = "Ráaktiválás",
                                Brutto_ertek_nov = bekert2,
                                Ecs_kulcs = Eszk_sor.Ado_ecsszazalek,
                                Napok_szama = 0,
                                Ecs_nov = 0,
                                Halm_Ecs = Ecshal3,
                                Netto_ertek = uj_brutto2 - Ecshal3,
                                Elszamolva = 2,
                                TargyiEszkId = Eszk_sor.TargyiEszkId
                            });
                        }

                        // Charge for the rest of the split type 2 period at the new daily rate.
                        int regido_i2 = Convert.ToInt32(maradonap2 * netto2);
                        Ecshal3 += regido_i2;


                        aktivalas_elotti2.Add(new TargyiEszkEcsadatok
                        {
                            Ecs_Tipus = 2,
                            Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                            Datum = utolso_ell2.Datum,
                            Idoszak = aktivalasdt.SelectedDate.Value.Date.ToShortDateString().Replace(" ", "") + " - " + utolso_ell2.Datum.Value.ToShortDateString().Replace(" ", ""),
                            TetelNev = "Értékcsökkenés",
                            Ecs_kulcs = Eszk_sor.Ado_ecsszazalek,
                            Napok_szama = Convert.ToInt32(maradonap2),
                            Ecs_nov = Convert.ToInt32(maradonap2 * netto2),
                            Halm_Ecs = Ecshal3,
                            Netto_ertek = uj_brutto2 - Ecshal3,
                            Elszamolva = 1,
                            TargyiEszkId = Eszk_sor.TargyiEszkId
                        });

                        if (chckrogzit1.IsChecked == true)
                        {
                            _context.TargyiEszkEcsadatok.Add(new TargyiEszkEcsadatok
                            {
                                Ecs_Tipus = 2,
                                Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                                Datum = utolso_ell2.Datum,
                                Idoszak = aktivalasdt.SelectedDate.Value.Date.ToShortDateString().Replace(" ", "") + " - " + utolso_ell2.Datum.Value.ToShortDateString().Replace(" ", ""),
                                TetelNev = "Értékcsökkenés",
                                Ecs_kulcs = Eszk_sor.Ado_ecsszazalek,
                                Napok_szama = Convert.ToInt32(maradonap2),
                                Ecs_nov = Convert.ToInt32(maradonap2 * netto2),
                                Halm_Ecs = Ecshal3,
                                Netto_ertek = uj_brutto2 - Ecshal3,
                                Elszamolva = 1,
                                TargyiEszkId = Eszk_sor.TargyiEszkId
                            });

                        }


                        // On the type 2 side the whole remaining net value is written off, with no
                        // residual value kept.
                        int? nettoertormarad2 = uj_brutto2 - Ecshal3;

                        DateTime reg2 = utolso_ell2.Datum.Value.AddDays(1);

                        // Days needed at the type 2 daily rate, counted from the day after the
                        // split period. AddDays accepts the fractional part.
                        DateTime end2 = reg2.AddDays(nettoertormarad2.Value / netto2.Value);

                        DateTime datum2 = reg2;



                        // Adds the type 2 period rows in the same way as the type 1 loop, with the
                        // same monthly or yearly period ends.
                        while (datum2 <= end2)
                        {
                            DateTime kar = datum2;
                            DateTime vegeg = Eszk_sor.Gyakorisag == "Éves" ? new DateTime(datum2.Year, 12, 31) : new DateTime(datum2.Year, datum2.Month, DateTime.DaysInMonth(datum2.Year, datum2.Month));

                            double total = (vegeg - kar).TotalDays + 1;

                            int? iy3 = Convert.ToInt32(total * netto2);




                            // The cap for each period is the gross sum minus Fejltartalek minus
                            // every Ecs_nov in the list so far.
                            int? nettoer2 = aktivalas_elotti2.Sum(x => x.Brutto_ertek_nov) - Eszk_sor.Fejltartalek;
                            int? sumecs2 = aktivalas_elotti2.Sum(x => x.Ecs_nov);
                            int? maradvany22 = nettoer2 - sumecs2;
                            if (maradvany22 < iy3)
                            {
                                iy3 = maradvany22;
                            }
                            // In the last, cut period the charge is whatever gross is left after
                            // Ecshal3, so the net value ends at zero.
                            if (vegeg > end2)
                            {
                                total = (end2 - kar).TotalDays;
                                vegeg = end2;

                                iy3 = uj_brutto2 - Ecshal3;
                            }
                            Ecshal3 = Ecshal3 + iy3;
                            aktivalas_elotti2.Add(new TargyiEszkEcsadatok
                            {
                                Ecs_Tipus = 2,
                                Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                                Datum = vegeg,
                                Idoszak = kar.ToShortDateString().Replace(" ", "") + " - " + vegeg.ToShortDateString().Replace(" ", ""),
                                TetelNev = "Értékcsökkenés",
                                Ecs_kulcs = Eszk_sor.Ado_ecsszazalek,
                                Napok_szama = (int)total,
                                Ecs_nov = iy3,
                                Halm_Ecs = Ecshal3,
                                Netto_ertek = uj_brutto2 - Ecshal3,
                                Elszamolva = 1,
                                TargyiEszkId = Eszk_sor.TargyiEszkId
                            });

                            if (chckrogzit1.IsChecked == true)
                            {

                                _context.TargyiEszkEcsadatok.Add(new TargyiEszkEcsadatok
                                {
                                    Ecs_Tipus = 2,
                                    Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()),
                                    Datum = vegeg,
                                    Idoszak = kar.ToShortDateString().Replace(" ", "") + " - " + vegeg.ToShortDateString().Replace(" ", ""),
                                    TetelNev = "Értékcsökkenés",
                                    Ecs_kulcs = Eszk_sor.Ado_ecsszazalek,
                                    Napok_szama = (int)total,
                                    Ecs_nov = iy3,
                                    Halm_Ecs = Ecshal3,
                                    Netto_ertek = uj_brutto2 - Ecshal3,
                                    Elszamolva = 1,
                                    TargyiEszkId = Eszk_sor.TargyiEszkId
                                });

                            }



                            datum2 = Eszk_sor.Gyakorisag == "Éves" ? datum2.AddYears(1) : datum2.AddMonths(1);
                        }



                        // Commit makes permanent the deletion and the voucher saved above. The
                        // schedule rows queued in record mode but not yet saved are written by the
                        // SaveChanges further down, which runs after this commit.
                        transaction.Commit();
                        // Both grids show the in-memory schedules sorted by date, whether or not
                        // chckrogzit1 is checked. With it cleared, the run is only a preview and
                        // nothing is stored.
                        if (tervDataGrid.Items.Count > 0)
                        {
                            tervDataGrid.ItemsSource = null;
                            tervDataGrid1.ItemsSource = null;
                        }
                        // tervDataGrid shows the type 1 rows and tervDataGrid1 shows the type 2
                        // rows.
                        tervDataGrid.ItemsSource = aktivalas_elotti.OrderBy(x => x.Datum);
                        tervDataGrid1.ItemsSource = aktivalas_elotti2.OrderBy(x => x.Datum);


                        // In record mode, saves the rows still queued on _context. The checkbox is
                        // then cleared and the amount reset to "0", so a further click only
                        // previews unless the box is checked again.
                        if (chckrogzit1.IsChecked == true)
                        {
                            _context.SaveChanges();
                            chckrogzit1.IsChecked = false;
                            bekertek.Text = "0";
                            CustomMessageBox.ShowOK("Kész!", "", "Értem");

                        }

                    }
                    catch (Exception ex)
                    {
                        // Undoes the deletion and any voucher saved inside the transaction, and
                        // drops the rows still queued in the context, before the error is reported.
                        transaction.Rollback();
                        RollBack();
                        // Reports the exception's message after the rollback. The return leaves
                        // through the finally block, which clears the wait cursor.
                        CustomMessageBox.ShowOK("Nem tudtam könyvelni a tételt a következő miatt: " + ex.Message, "", "Értem");
                        return;

                    }
                    finally
                    {
                        // Runs on every exit from the try, including the early returns, so the
                        // wait cursor never stays set.
                        System.Windows.Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
                    }
                }

            }

        }
    }
}
