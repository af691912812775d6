/*
 * Books asset depreciation for a WPF window that shares one Entity Framework context with the rest
 * of the partial class. One handler handles a disposal: it prorates the depreciation row that
 * spans the chosen date down to the days actually elapsed and trims the displayed schedule to that
 * date. When a box is checked, it also deletes the later rows. The other handler turns every open
 * depreciation row up to the chosen date into a voucher with one debit and one credit line, then
 * marks those rows as booked. Both handlers read the same date picker, call RollBack() before the
 * main work and run inside a database transaction. Any exception rolls that transaction back and
 * shows a message, and the wait cursor is cleared in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows;
using System.Data.Entity;
using Ixnenex.Model;
namespace Ixnenex
{
    public partial class TargyiEszkoz : Window
    {
        /// <summary>
        /// Checks the date, the grid contents and the chosen sale invoice, then recomputes the
        /// first ordinary depreciation row dated after the disposal date. Within this method,
        /// changes reach the database only through the SaveChanges in the checked branch; otherwise
        /// they stay pending in the tracked context.
        /// </summary>
        private void Eszkoz_kivezetes(object sender, RoutedEventArgs e)
        {
            if (EcsElszdt.SelectedDate == null)
            {
                CustomMessageBox.ShowOK("Nem adta meg az elszámolás időpontját.", "", "Értem");
                // This return happens before the wait cursor is set, so nothing needs resetting.
                return;
            }

            Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = Cursors.Wait);
            using (var dbContextTransaction = _context.Database.BeginTransaction())
            {
                // The early returns below leave through the finally block, which clears the
                // cursor, and the using block disposes the transaction without a commit.
                try
                {
                    Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = Cursors.Wait);

                    if (tervDataGrid.ItemsSource == null)
                    {
                        CustomMessageBox.ShowOK("Nem választott eszközt.", "", "Értem");
                        return;
                    }

                    var beruh_sor = beruhDataGrid.SelectedItem;
                    if (beruh_sor == null)
                    {
                        CustomMessageBox.ShowOK("Nem választotta ki azt a számlát amivel értékesítették az eszközt. Kattintson a Ért.Eszközök gombra és válassza ki az értékesítés számláját.", "", "Értem");
                        return;
                    }
                    else
                    {
                        // The row type of the invoice grid is not known here, so VevoSzallJelzes
                        // is read by reflection. A row flagged "S" is rejected with the same
                        // message as no selection, and a row lacking that property throws into the
                        // catch.
                        if ((string)beruh_sor.GetType().GetProperty("VevoSzallJelzes").GetValue(beruh_sor) == "S")
                        {
                            CustomMessageBox.ShowOK("Nem választotta ki azt a számlát amivel értékesítették az eszközt. Kattintson a Ért.Eszközök gombra és válassza ki az értékesítés számláját.", "", "Értem");
                            return;
                        }

                    }


                    RollBack();

                    var Eszk_sor = eszkozokDataGrid.SelectedItem as TargyiEszkS;

                    // Only rows already loaded into the context (Local) are searched. If none
                    // qualifies, mentett_sztvtv is null and the next line throws, which rolls back
                    // and reports the error.
                    var mentett_sztvtv = _context.TargyiEszkEcsadatok.Local
                        .Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId && x.Datum > EcsElszdt.SelectedDate.Value.Date && x.Ecs_Tipus == 1 && x.TetelNev == "Értékcsökkenés")
                        .FirstOrDefault();

                    // Idoszak starts with the period's start date as ten characters, parsed with
                    // the current culture.
                    DateTime kezdonapidopont = DateTime.Parse(mentett_sztvtv.Idoszak.Substring(0, 10));

                    var kulcs = mentett_sztvtv.Ecs_kulcs;

                    // Summing the gross value increases of all ordinary (type 1) rows of the asset
                    // gives the depreciable base.
                    var brutto_ertek = _context.TargyiEszkEcsadatok.Local.Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId && x.Ecs_Tipus == 1).Sum(x => x.Brutto_ertek_nov);

                    // Worked: a gross value of 3,650,000 at a kulcs of 20 gives 730,000 a year, or
                    // 2,000 a day.
                    var napi_ecs = (double?)brutto_ertek * (kulcs / 100) / 365;

                    // Read from the database in date order to rebuild the schedule shown in the
                    // grid.
                    var adatlistaszerv = from x in _context.TargyiEszkEcsadatok
                                         where x.TargyiEszkId == Eszk_sor.TargyiEszkId && x.Ecs_Tipus == 1
                                         orderby x.Datum
                                         select x;

                    var lista = new List<TargyiEszkEcsadatok>();

                    foreach (var adat in adatlistaszerv.ToList()){
                                lista.Add(adat);
                    }


                    // The row's date is captured before it is overwritten below. The trim
                    // therefore keeps every row up to and including the prorated row and drops all
                    // later ones.
                    var atmenet = mentett_sztvtv.Datum;

                    for (int i = lista.Count- 1; i >= 0; i--)
                        {
                            if (lista[i].Datum > atmenet){
                                lista.RemoveAt(i);
                            }
                    }


                    // The old period amount is kept so the cumulative total can be rebased once
                    // the period amount changes.
                    var elozoman_halm_ecs = mentett_sztvtv.Ecs_nov;
                    DateTime utolsonapidopont = EcsElszdt.SelectedDate.Value.Date;
                    double napokszama = (utolsonapidopont - kezdonapidopont).TotalDays;

                    // Worked: at 2,000 a day over 90 elapsed days, szamitott_ecs is 180,000.
                    // Convert.ToInt32 rounds to the nearest whole number, sending halves to the
                    // even one.
                    var szamitott_ecs = Convert.ToInt32(napokszama * napi_ecs);

                        // The period amount can only shrink: if the stored amount is already at or
                        // below the prorated one, it is kept.
                        mentett_sztvtv.Ecs_nov = (mentett_sztvtv.Ecs_nov > szamitott_ecs) ? szamitott_ecs : mentett_sztvtv.Ecs_nov;
                         
                        mentett_sztvtv.Napok_szama = Convert.ToInt32(napokszama);
                        mentett_sztvtv.Datum = EcsElszdt.SelectedDate.Value.Date;
                        mentett_sztvtv.Idoszak = kezdonapidopont.ToShortDateString().Replace(" ", "") + " - " + utolsonapidopont.ToShortDateString().Replace(" ", "");
                        // Worked: a cumulative 500,000 that included an old period amount of
                        // 250,000, now prorated to 180,000, becomes 430,000. The net value below
                        // is the gross base minus this total.
                        mentett_sztvtv.Halm_Ecs = mentett_sztvtv.Halm_Ecs - elozoman_halm_ecs + mentett_sztvtv.Ecs_nov;
                        mentett_sztvtv.Netto_ertek = _context.TargyiEszkEcsadatok.Local.Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId && x.Ecs_Tipus == 1).Sum(x => x.Brutto_ertek_nov) - mentett_sztvtv.Halm_Ecs;
                        // The row is looked up by id in the trimmed list, and the new figures are
                        // copied onto it so the grid shows the prorated values. If it is not
                        // found, the next line throws and the catch rolls back.
                        var lista_sor = lista.Where(x => x.TargyiEszkEcsadatokId == mentett_sztvtv.TargyiEszkEcsadatokId).FirstOrDefault();
                        lista_sor.Idoszak = kezdonapidopont.ToShortDateString().Replace(" ", "") + " - " + utolsonapidopont.ToShortDateString().Replace(" ", "");
                        lista_sor.Ecs_nov = mentett_sztvtv.Ecs_nov;
                        lista_sor.Napok_szama = Convert.ToInt32(napokszama);
                        lista_sor.Datum = EcsElszdt.SelectedDate.Value.Date;
                        lista_sor.Halm_Ecs = mentett_sztvtv.Halm_Ecs;
                        lista_sor.Netto_ertek = mentett_sztvtv.Netto_ertek;

                    // Only when the box is checked are later rows of every type deleted from the
                    // database; otherwise they stay stored and are only hidden from the grid. The
                    // prorated row still has its later date in the database, so it is kept out.
                    if (chckrogzit.IsChecked == true)
                    {
                        var torol = _context.TargyiEszkEcsadatok.Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId && x.Datum > mentett_sztvtv.Datum && x.TargyiEszkEcsadatokId != mentett_sztvtv.TargyiEszkEcsadatokId).ToList();
                        _context.TargyiEszkEcsadatok.RemoveRange(torol);
                        _context.SaveChanges();
                    }
                    // Clearing ItemsSource first makes the grid rebind to the new list.
                    tervDataGrid.ItemsSource = null;
                    tervDataGrid.ItemsSource = lista;
                    tervDataGrid1.ItemsSource = null;
                    // Type 2 rows of the asset are reloaded from the database, so the second grid
                    // reflects any deletions made above.
                    tervDataGrid1.ItemsSource = _context.TargyiEszkEcsadatok
                        .Where(x => x.TargyiEszkId == Eszk_sor.TargyiEszkId  &&  x.Ecs_Tipus == 2)
                        .OrderBy(x => x.Datum).ToList();

                    dbContextTransaction.Commit();

                }
                catch (Exception ex)
                {
                    // Any exception, including the failed lookups above, undoes what this
                    // transaction saved and shows the exception text.
                    dbContextTransaction.Rollback();
                    CustomMessageBox.ShowOK("Nem tudtam könyvelni a tételt a következő miatt: " + ex.Message, "", "Értem");
                }
                finally
                {
                    KurzorNull();
                }
                
            }
        }

        /// <summary>
        /// The override cursor is cleared through the dispatcher, so the change runs on the UI
        /// thread whichever thread calls it.
        /// </summary>
        private void KurzorNull()
        {
            Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
        }

        /// <summary>
        /// Sets the wait cursor through the dispatcher in the same way.
        /// </summary>
        private void KurzorWait()
        {
            Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = Cursors.Wait);
        }

        /// <summary>
        /// After a yes/no confirmation, posts a voucher for each open ordinary depreciation row
        /// dated on or before the chosen date. Each voucher is saved at once to obtain its id. All
        /// of them share one transaction, so a failure on any asset undoes every voucher of the
        /// run.
        /// </summary>
        private void Idoszaki_ecs_elszamolas(object sender, RoutedEventArgs e)
        {
            // Exchange rate recorded on each voucher; HUF is booked at 1.
            int fk = 1;

            {

                if (!EcsElszdt.SelectedDate.HasValue)
                {
                    CustomMessageBox.ShowOK("Nem adott meg Écs elszámolási időpontot.", "", "Értem");
                    return;
                }
                DateTime megadottdatum = EcsElszdt.SelectedDate.Value;

                var valasz = CustomMessageBox.ShowYesNo("Indíthatom az Écs elszámolást?", "", "Igen", "Nem");
                if (valasz != MessageBoxResult.Yes)
                    return;

                Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = Cursors.Wait);

                // An unrecorded preview (Terven felüli écs, Kivezetés) is discarded, not booked.
                RollBack();
                using (var dbContextTransaction = _context.Database.BeginTransaction())
                {
                    try
                    {

                        // Only assets already loaded into the context (Local) are iterated, and
                        // their rows are filtered the same way.
                        foreach (var itemy in _context.TargyiEszk.Local)
                        {
                            // An Elszamolva value of 1 marks a row that is still open.
                            var listax = _context.TargyiEszkEcsadatok.Local
                                .Where(x => x.TargyiEszkId == itemy.TargyiEszkId
                                            && x.Ecs_Tipus == 1
                                            && x.Elszamolva == 1
                                            && x.Datum <= megadottdatum)
                                .ToList();

                            foreach (var item in listax)
                            {
                                // Rows with a zero amount get no voucher and stay open.
                                if (item == null || item.Ecs_nov == 0 || item.Elszamolva == 2)
                                    continue;

                                var Bizo2 = new Bizonylat
                                {
                                    NaploTipus = "Y",
                                    EgyediMegjeloles = 1,
                                    BizonylatSzam = itemy.TeBizszam,
                                    IktatoSzam = IktatoszamBeallítas(),
                                    Kelt = item.Datum,
                                    Devizanem = "HUF",
                                    Arfolyam = fk,
                                    Rogzito = Felvitel_Cegek.rogzito,
                                    RogzitesDatum = DateTime.Now,
                                };
                                // The voucher is saved immediately so the database assigns the
                                // BizonylatId that both line items need.
                                _context.Bizonylat.Add(Bizo2);
                                _context.SaveChanges();

                                var bizonylatauto = Bizo2.BizonylatId;

                                int? forsza = null;

                                // For rows named "Értékcsökkenés", the debit account id comes from
                                // a base setting chosen by asset type. Other rows use the account
                                // whose number is the asset's Ecsktgszla. A missing setting or a
                                // non-numeric value throws and rolls back the whole run.
                                if (item.TetelNev == "Értékcsökkenés")
                                {
                                    if (itemy.TeTipus == "Tárgyi eszköz" || itemy.TeTipus == "Immateriális javak")
                                    {
                                        forsza = int.Parse(_context.AlapBeallitas.Where(x => x.Megnevezes == "Ertékcsokkenes").FirstOrDefault().Ertek);
                                    }
                                    else
                                    {
                                        forsza = int.Parse(_context.AlapBeallitas.Where(x => x.Megnevezes == "EgyosszegEretkcsokkenes").FirstOrDefault().Ertek);
                                    }
                                }
                                else
                                {
                                    forsza = _context.FokonyviSzamlak.Where(x => x.Fokszam == itemy.Ecsktgszla).FirstOrDefault().FokonyviSzamlakId;

                                }

                                var Tetel2 = new Tetel
                                {
                                    FokszamId = forsza,
                                    Tetelmegnev = item.TetelNev + " " + itemy.TeNeve,
                                    Tartozik = item.Ecs_nov,
                                    Kovetel = 0,
                                    BizonylatId = bizonylatauto,
                                };


                                // The credit side uses Ecsszla for ordinary depreciation and
                                // Tfecsszla for other rows. The same amount on both sides keeps
                                // the voucher balanced.
                                var Tetel3 = new Tetel
                                {

                                    FokszamId = (item.TetelNev == "Értékcsökkenés") ?
                                                _context.FokonyviSzamlak.Where(x => x.Fokszam == itemy.Ecsszla).FirstOrDefault().FokonyviSzamlakId :
                                                _context.FokonyviSzamlak.Where(x => x.Fokszam == itemy.Tfecsszla).FirstOrDefault().FokonyviSzamlakId,
                                    Tetelmegnev = item.TetelNev + " " + itemy.TeNeve,
                                    Tartozik = 0,
                                    Kovetel = item.Ecs_nov,
                                    BizonylatId = bizonylatauto,
                                };
                                _context.Tetel.Add(Tetel2);
                                _context.Tetel.Add(Tetel3);

                                // Every open row of the asset of the same kind on the same date is
                                // marked booked with this voucher. Later rows from the same list
                                // that were marked this way are then skipped by the Elszamolva
                                // check above.
                                var frissitendok = _context.TargyiEszkEcsadatok
                                    .Where(x => x.TargyiEszkId == item.TargyiEszkId
                                                && x.Datum == item.Datum
                                                && x.TetelNev == item.TetelNev
                                                && x.Elszamolva == 1)
                                    .ToList();

                                foreach (var ad in frissitendok)
                                {
                                    ad.Bizonylat_Id = bizonylatauto;
                                    ad.Elszamolva = 2;
                                }

                                // Saves the two line items and the booked flags for this row.
                                _context.SaveChanges();
                            }
                        }

                        dbContextTransaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        dbContextTransaction.Rollback();
                        CustomMessageBox.ShowOK("Nem tudtam könyvelni a tételt a következő miatt: " + ex.Message, "", "Értem");
                    }
                    finally
                    {
                        Application.Current.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
                    }

                    // This runs after the try block on both the success and the error path.
                    CustomMessageBox.ShowOK("Kész! ", "", "Értem");
                }
            }
        }
    }
}
