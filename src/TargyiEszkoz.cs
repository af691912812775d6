/*
 * Books the periodic depreciation of the selected fixed asset as a general-ledger voucher and
 * gives the voucher its filing number. The context-menu handler asks for confirmation and opens a
 * transaction on the shared _context. It finds the unbooked type-1 depreciation row whose date
 * matches the row selected in tervDataGrid, saves a Bizonylat header to get its key, adds a
 * balancing Tetel pair, and marks the row booked before committing. IktatoszamBeallítas derives
 * the header's number from the highest existing number in the "Y" journal.
 */
using Microsoft.Win32;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using System.Data;

namespace Ixnenex
{
    /// <summary>
    /// Part of the fixed-asset window; its controls are built in code (InitializeComponent in
    /// TargyiEszkoz.Felulet.cs).
    /// </summary>
    public partial class TargyiEszkoz : Window
    {
        private void Idoszaki_ecs_contextmenu_Click(object sender, RoutedEventArgs e)
        {
            // The rate stays 1 because the voucher is always in HUF.
            int arfolyam = 1;
            if (CustomMessageBox.ShowYesNo("Indíthatom az Écs elszámolást?", "", "Igen", "Nem") == MessageBoxResult.Yes)
            {
                // An unrecorded preview (Terven felüli écs, Kivezetés) is discarded, not booked.
                RollBack();
                using (var ecselszamolas = _context.Database.BeginTransaction())
                {
                    Bizonylat rekord = null;
                    try
                    {



                        // The selected plan row's Datum picks the period to book. It is read
                        // before the asset check, so with no plan row selected the indexer throws
                        // and the catch block reports it.
                        TargyiEszkEcsadatok sor = tervDataGrid.Items[tervDataGrid.SelectedIndex] as TargyiEszkEcsadatok;
                        if (eszkozokDataGrid.SelectedIndex == -1)
                        {
                            CustomMessageBox.ShowOK("Nem rögzítette még az eszközt. (Vagy nem választott sort az eszközöket felsoroló - felső - táblán.)", "", "Értem");
                            return;
                        }


                        TargyiEszkS sorAdat = eszkozokDataGrid.Items[eszkozokDataGrid.SelectedIndex] as TargyiEszkS;


                        // Ecs_Tipus 1 rows are the ones bound to tervDataGrid, and Elszamolva 2
                        // marks a row as booked. A null result is reported below as already
                        // booked.
                        TargyiEszkEcsadatok e1 = _context.TargyiEszkEcsadatok
                            .Where(x => x.TargyiEszkId == sorAdat.TargyiEszkId && x.Ecs_Tipus == 1 && x.Elszamolva != 2 && x.Datum == sor.Datum)
                            .FirstOrDefault();

                        if (e1 != null && e1.Ecs_nov != 0 && e1.Elszamolva != 2)
                        {
                            // Saving the header inside the transaction generates BizonylatId for
                            // the items, and a rollback removes the header again.
                            rekord = new Bizonylat { NaploTipus = "Y", EgyediMegjeloles = 1, BizonylatSzam = sorAdat.TeBizszam, IktatoSzam = IktatoszamBeallítas() };
                            // A date chosen in EcsElszdt takes precedence; otherwise the
                            // depreciation row's own date is used.
                            rekord.Kelt = EcsElszdt.SelectedDate ?? e1.Datum;
                            rekord.Devizanem = "HUF"; rekord.Arfolyam = arfolyam; rekord.Rogzito = Felvitel_Cegek.rogzito; rekord.RogzitesDatum = DateTime.Now;
                            _context.Bizonylat.Add(rekord);
                            _context.SaveChanges();
                            var uzlebizid = rekord.BizonylatId;
                            // teteldata is a shared field, so clearing it keeps items from an
                            // earlier voucher out of this AddRange.
                            teteldata.Clear();

                            int? szlaid1;
                            // If no account has this number, FirstOrDefault returns null and
                            // reading its key throws, which rolls back the whole voucher in the
                            // catch block.
                            szlaid1 = (from p in _context.FokonyviSzamlak
                                       where p.Fokszam == sorAdat.Ecsktgszla
                                       select p).FirstOrDefault().FokonyviSzamlakId;
                            // Debits the expense account Ecsktgszla and credits Ecsszla with the
                            // same Ecs_nov. For example, 50000 goes to both sides, so the voucher
                            // balances.
                            Tetel tet1 = new Tetel
                            {
                                FokszamId = szlaid1,
                                Tetelmegnev = sorAdat.TeNeve,
                                Tartozik = e1.Ecs_nov,
                                Kovetel = 0,
                                BizonylatId = uzlebizid
                            };

                            int? szlaid2;
                            szlaid2 = (from p in _context.FokonyviSzamlak
                                       where p.Fokszam == sorAdat.Ecsszla
                                       select p).FirstOrDefault().FokonyviSzamlakId;
                            Tetel tet2 = new Tetel
                            {
                                FokszamId = szlaid2,
                                Tetelmegnev = sorAdat.TeNeve,
                                Tartozik = 0,
                                Kovetel = e1.Ecs_nov,
                                BizonylatId = uzlebizid
                            };


                            teteldata.Add(tet1);
                            teteldata.Add(tet2);
                            _context.Tetel.AddRange(teteldata);

                            // Once this is saved, the query above no longer matches the row, which
                            // stops the same period from being booked twice.
                            e1.Elszamolva = 2;

                            var fokoes = (from p in _context.TargyiEszkEcsadatok where p.TargyiEszkId == sorAdat.TargyiEszkId && p.Ecs_Tipus == 1 && p.Elszamolva != 2 && p.Datum == sor.Datum select p).FirstOrDefault();
                            fokoes.Elszamolva = 2;
                            _context.SaveChanges();
                            AdatokBetoltese();

                            eszkozokDataGrid.Items.Refresh();
                            // Clearing ItemsSource first makes the grids rebind to the freshly
                            // queried lists of plan rows (type 1) and extra rows (type 2).
                            tervDataGrid.ItemsSource = null;
                            tervDataGrid1.ItemsSource = null;
                            tervDataGrid.ItemsSource = _context.TargyiEszkEcsadatok.Where(x => x.TargyiEszkId == sorAdat.TargyiEszkId && x.Ecs_Tipus == 1).ToList();
                            tervDataGrid1.ItemsSource = _context.TargyiEszkEcsadatok.Where(x => x.TargyiEszkId == sorAdat.TargyiEszkId && x.Ecs_Tipus == 2).ToList();
                            tervDataGrid.Items.Refresh();
                            tervDataGrid1.Items.Refresh();

                            // The commit comes after the grid refresh, so an exception during the
                            // refresh still rolls back the booking.
                            ecselszamolas.Commit();
                            CustomMessageBox.ShowOK("Kész! ", "", "Értem");
                        }
                        else if (e1 == null)
                        {
                            CustomMessageBox.ShowOK("Már elszámolta az értékcsökkenést.", "", "Értem");
                        }
                        else if (e1.Ecs_nov == 0)
                        {
                            CustomMessageBox.ShowOK("Nincs elszámolható értékcsökkenés.", "", "Értem");
                        }
                    }
                    catch (Exception b)
                    {
                        ecselszamolas.Rollback();
                        // Detaching the failed header stops a later SaveChanges on the shared
                        // context from trying to insert it again.
                        if (rekord != null) _context.Entry(rekord).State = System.Data.Entity.EntityState.Detached;
                        RollBack();
                        CustomMessageBox.ShowOK("Nem tudtam könyvelni a tételt a következő miatt: " + b.Message, "", "Értem");
                    }
                }
            }
        }
        private string IktatoszamBeallítas()
        {
            string naplotipus = "Y";
            // Max compares strings, so the zero-padded, fixed-width counters order correctly under
            // the same prefix.
            string max_iktatoszam = _context.Bizonylat.Where(c => c.NaploTipus == naplotipus).Max(c => c.IktatoSzam);
            if (string.IsNullOrEmpty(max_iktatoszam))
            {
                // With no "Y" vouchers yet, the result is "Y", the last two digits of the current
                // year, and "-00001".
                return naplotipus + DateTime.Now.Year.ToString().Substring(2) + "-" + 0.ToString().PadLeft(4, '0') + "1";
            }
            else
            {
                // Drops the four-character "Y" + year + "-" prefix and the leading zeros. For
                // example, "Y24-00041" becomes 41, and the method returns the current year prefix
                // with 00042.
                max_iktatoszam = max_iktatoszam.Substring(4).TrimStart(new Char[] { '0' });
                return naplotipus + DateTime.Now.Year.ToString().Substring(2) + "-" + ((int.Parse(max_iktatoszam) + 1)).ToString().PadLeft(5, '0');
            }


        }
    }
}
