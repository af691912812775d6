/*
 * Records an extra, unscheduled depreciation amount for the asset selected in eszkozokDataGrid on
 * the date picked in EcsElszdt, then rebuilds two depreciation schedules around it. Type 1 rows
 * are limited by gross value minus Maradvanyertek, and type 2 rows by gross value minus
 * Fejltartalek. Each schedule is split at the chosen date: earlier rows are kept, a new row is
 * inserted, and later rows are re-accumulated against the limit. The two results are bound to
 * tervDataGrid and tervDataGrid1. With chckrogzit checked, the user must confirm, every stored row
 * of the asset is deleted and the rebuilt lists are saved; unchecked, the result is only
 * displayed.
 */
using ExcelDataReader;
using Microsoft.Win32;
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Shell;

namespace Ixnenex
{
    public partial class TargyiEszkoz : Window
    {
        private void Tervenfeluli_ecs_elszamolas(object sender, RoutedEventArgs e)
        {
			
            MessageBoxResult result;

            

            // Both input checks run before the cursor changes or any data is read, so these exits
            // leave nothing to undo.
            if (EcsElszdt.SelectedDate is null)
            {

                CustomMessageBox.ShowOK("Nem adta meg az elszámolás időpontját.", "", "Értem");
                return;
            }
            if (string.IsNullOrEmpty(osszeg.Text))
            {
                CustomMessageBox.ShowOK("Nem adta meg az összeget.", "", "Értem");
                return;
            }
            // result starts as No so that when chckrogzit is unchecked no dialog is shown and the
            // second condition below still lets the run through; when it is checked, only an Igen
            // answer proceeds.
            result = MessageBoxResult.No;
            if (chckrogzit.IsChecked == true)
            {
                result = CustomMessageBox.ShowYesNo("Indíthatom a Terven felüli Écs elszámolását?", "", "Igen", "Nem");

            }
            if (result == MessageBoxResult.Yes || chckrogzit.IsChecked == false)
            {
                try
                {
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                    });
                    if (tervDataGrid.ItemsSource == null)
                    {
                        KurzorNull();
                        CustomMessageBox.ShowOK("Nem választott eszközt.", "", "Értem");
                        return;
                    }
                    RollBack();
                    TargyiEszkS targyIEszkS = eszkozokDataGrid.SelectedItem as TargyiEszkS;
                    // These lists are read from Local, the rows already tracked by the context,
                    // not from a new query. They are taken before the deletion further down, and
                    // these same objects are what AddRange writes back at the end. Ecs_Tipus 1
                    // feeds the first schedule and 2 the second.
                    var AdatEcs_csb = _context.TargyiEszkEcsadatok.Local.Where((x) => x.TargyiEszkId == targyIEszkS.TargyiEszkId && x.Ecs_Tipus == 1).ToList();
                    var AdatHaladekEcs_csb = _context.TargyiEszkEcsadatok.Local.Where((x) => x.TargyiEszkId == targyIEszkS.TargyiEszkId && x.Ecs_Tipus == 2).ToList();
                    // Only the first tracked type 1 "Értékcsökkenés" row dated after the chosen
                    // day is examined; if its Elszamolva is 2 the run is refused.
                    var Nyitott_utolso_csb = _context.TargyiEszkEcsadatok.Local.Where<TargyiEszkEcsadatok>((TargyiEszkEcsadatok x) => x.TargyiEszkId == targyIEszkS.TargyiEszkId && x.Datum > EcsElszdt.SelectedDate.Value.Date && x.Ecs_Tipus == 1 && x.TetelNev == "Értékcsökkenés").FirstOrDefault(); ;

                    if (Nyitott_utolso_csb is { } nuc)
                    {
                        if (nuc.Elszamolva == 2)
                        {
                            KurzorNull();
                            CustomMessageBox.ShowOK("Olyan dátumot adott meg, amelyre már elszámolta az értékcsökkenést.", "", "Értem");
                            return;
                        }
                    }
                    if (chckrogzit.IsChecked == true)
                    {
                        // The amount and quantity are parsed here the same way as below, so bad input
                        // stops before any stored row is deleted.
                        int.Parse(decimal.Parse(osszeg.Text.Replace(" ", "")).ToString());
                        int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString());
                        // Every stored row of the asset, of both types, is removed and saved here;
                        // the rebuilt lists added below replace them.
                        var dellist = (from x in _context.TargyiEszkEcsadatok
                                       where x.TargyiEszkId == targyIEszkS.TargyiEszkId
                                       select x).ToList();
                        _context.TargyiEszkEcsadatok.RemoveRange(dellist);
                        _context.SaveChanges();
                    }
                    List<TargyiEszkEcsadatok> targyiEszkEcsadatoks = new List<TargyiEszkEcsadatok>();
                    // Rows dated on or before the chosen day are carried over unchanged and form
                    // the base of the running totals.
                    foreach (TargyiEszkEcsadatok targyiEszkEcsadatok in
                        from x in AdatEcs_csb
                        where x.Datum <= EcsElszdt.SelectedDate.Value.Date
                        select x)
                    {
                        if (chckrogzit.IsChecked == true)
                        {
                            targyiEszkEcsadatok.TargyiEszkId = targyIEszkS.TargyiEszkId;
                        }
                        targyiEszkEcsadatoks.Add(targyiEszkEcsadatok);
                    }
                    {
                        // The amount is parsed as decimal and then its text is parsed as int, so
                        // only whole numbers pass; any decimal places left in the text make
                        // int.Parse throw, which lands in the catch block.
                        decimal d = decimal.Parse(osszeg.Text.Replace(" ", ""));
                        int? osszegErtek = int.Parse(d.ToString());

                        // Example: gross values summing to 1,000,000 and Maradvanyertek 100,000
                        // give a limit of 900,000; with 600,000 earlier depreciation and an amount
                        // of 200,000, ujHalmEcs is 800,000.
                        int? ecsHatar = targyiEszkEcsadatoks.Sum((TargyiEszkEcsadatok x) => x.Brutto_ertek_nov) - targyIEszkS.Maradvanyertek;
                        int? ujHalmEcs = osszegErtek + targyiEszkEcsadatoks.Sum((TargyiEszkEcsadatok x) => x.Ecs_nov);
                        TargyiEszkEcsadatok tervenFeluli = new TargyiEszkEcsadatok { Ecs_Tipus = 1 };

                        d = decimal.Parse(mennyiseg.Text.Replace(" ", ""));
                        tervenFeluli.Darab = int.Parse(d.ToString());

                        tervenFeluli.Datum = EcsElszdt.SelectedDate.Value.Date;
                        tervenFeluli.Idoszak = "";
                        tervenFeluli.TetelNev = "Terven felüli écs.";
                        tervenFeluli.Ecs_kulcs = targyIEszkS.Sztv_ecsszazalek;
                        tervenFeluli.Napok_szama = 0;
                        // All three fields use the same test. For 800,000 < 900,000 the row gets
                        // Ecs_nov 200,000, Halm_Ecs 800,000, Netto_ertek 200,000. An amount of
                        // 400,000 gives ujHalmEcs 1,000,000, so Ecs_nov is cut to 300,000,
                        // Halm_Ecs becomes 900,000 and Netto_ertek 100,000.
                        tervenFeluli.Ecs_nov = ujHalmEcs < ecsHatar ? osszegErtek : ecsHatar - targyiEszkEcsadatoks.Sum((TargyiEszkEcsadatok x) => x.Ecs_nov);
                        tervenFeluli.Halm_Ecs = ujHalmEcs < ecsHatar ? ujHalmEcs : ecsHatar;
                        tervenFeluli.Netto_ertek = targyiEszkEcsadatoks.Sum((TargyiEszkEcsadatok x) => x.Brutto_ertek_nov) - (ujHalmEcs < ecsHatar ? ujHalmEcs : ecsHatar);
                        tervenFeluli.Elszamolva = 1;
                        tervenFeluli.TargyiEszkId = targyIEszkS.TargyiEszkId;
                        targyiEszkEcsadatoks.Add(tervenFeluli);
                        // Later rows are taken in the order AdatEcs_csb holds them, not sorted by
                        // date. eddigiEcs sums every row added so far, including the new one and
                        // each later row already processed, so it is a running total.
                        foreach (TargyiEszkEcsadatok kesobbiSor in
                             from x in AdatEcs_csb
                             where x.Datum > EcsElszdt.SelectedDate.Value.Date
                             select x)
                        {
                            int? eddigiEcs = targyiEszkEcsadatoks.Sum((TargyiEszkEcsadatok x) => x.Ecs_nov);
                            // Below the limit, the row keeps its own Ecs_nov and only its
                            // cumulative and net values are recomputed.
                            if (eddigiEcs + kesobbiSor.Ecs_nov < ecsHatar)
                            {
                                kesobbiSor.Halm_Ecs = eddigiEcs + kesobbiSor.Ecs_nov;
                                kesobbiSor.Netto_ertek = targyiEszkEcsadatoks.Sum((TargyiEszkEcsadatok x) => x.Brutto_ertek_nov) - (eddigiEcs + kesobbiSor.Ecs_nov);
                            }
                            else
                            {
                                // At or past the limit, the row is trimmed to whatever room is
                                // left, never below zero, and its net value is pinned to
                                // Maradvanyertek.
                                kesobbiSor.Ecs_nov = ecsHatar - eddigiEcs > 0 ? ecsHatar - eddigiEcs : 0;
                                kesobbiSor.Halm_Ecs = ecsHatar;
                                kesobbiSor.Netto_ertek = targyIEszkS.Maradvanyertek;
                            }
                            if (chckrogzit.IsChecked == true)
                            {
                                kesobbiSor.TargyiEszkId = targyIEszkS.TargyiEszkId;
                            }
                            targyiEszkEcsadatoks.Add(kesobbiSor);
                        }
                        List<TargyiEszkEcsadatok> haladekEcsadatoks = new List<TargyiEszkEcsadatok>();
                        foreach (TargyiEszkEcsadatok haladekSor in
                            from x in AdatHaladekEcs_csb
                            where x.Datum <= EcsElszdt.SelectedDate.Value.Date
                            select x)
                        {
                            if (chckrogzit.IsChecked == true)
                            {
                                haladekSor.TargyiEszkId = targyIEszkS.TargyiEszkId;
                            }
                            haladekEcsadatoks.Add(haladekSor);
                        }
                        // The second schedule uses its own limit. Example: gross 1,000,000 and
                        // Fejltartalek 200,000 give 800,000; with 500,000 earlier and an amount of
                        // 200,000, ujHalmEcs is 700,000.
                        ecsHatar = haladekEcsadatoks.Sum((TargyiEszkEcsadatok x) => x.Brutto_ertek_nov) - targyIEszkS.Fejltartalek;
                        ujHalmEcs = osszegErtek + haladekEcsadatoks.Sum((TargyiEszkEcsadatok x) => x.Ecs_nov);
                        TargyiEszkEcsadatok haladekTervenFeluli = new TargyiEszkEcsadatok { Ecs_Tipus = 2 };

                        d = decimal.Parse(mennyiseg.Text.Replace(" ", ""));
                        haladekTervenFeluli.Darab = int.Parse(d.ToString());

                        haladekTervenFeluli.Datum = EcsElszdt.SelectedDate.Value.Date;
                        haladekTervenFeluli.Idoszak = "";
                        haladekTervenFeluli.TetelNev = "Terven felüli écs.";
                        haladekTervenFeluli.Ecs_kulcs = targyIEszkS.Ado_ecsszazalek;
                        haladekTervenFeluli.Napok_szama = 0;
                        haladekTervenFeluli.Ecs_nov = ujHalmEcs < ecsHatar ? osszegErtek : ecsHatar - haladekEcsadatoks.Sum((TargyiEszkEcsadatok x) => x.Ecs_nov);
                        // Halm_Ecs here adds Fejltartalek back on top of the depreciation. In the
                        // example it is 900,000 and Netto_ertek is 800,000 − 700,000 = 100,000. At
                        // the limit, Halm_Ecs equals the full gross value and Netto_ertek is 0.
                        haladekTervenFeluli.Halm_Ecs = ujHalmEcs < ecsHatar ? ujHalmEcs + targyIEszkS.Fejltartalek : haladekEcsadatoks.Sum((TargyiEszkEcsadatok x) => x.Brutto_ertek_nov);
                        haladekTervenFeluli.Netto_ertek = ujHalmEcs < ecsHatar ? ecsHatar - ujHalmEcs : 0;
                        haladekTervenFeluli.Elszamolva = 1;
                        haladekTervenFeluli.TargyiEszkId = targyIEszkS.TargyiEszkId;
                        haladekEcsadatoks.Add(haladekTervenFeluli);
                        foreach (TargyiEszkEcsadatok kesobbiHaladekSor in
                            from x in AdatHaladekEcs_csb
                            where x.Datum > EcsElszdt.SelectedDate.Value.Date
                            select x)
                        {
                            int? eddigiEcs = haladekEcsadatoks.Sum((TargyiEszkEcsadatok x) => x.Ecs_nov);
                            if (eddigiEcs + kesobbiHaladekSor.Ecs_nov < ecsHatar)
                            {
                                // Same running-total logic as the first schedule, with
                                // Fejltartalek included in the cumulative figure; at the limit the
                                // row's net value becomes 0.
                                kesobbiHaladekSor.Halm_Ecs = targyIEszkS.Fejltartalek + eddigiEcs + kesobbiHaladekSor.Ecs_nov;
                                kesobbiHaladekSor.Netto_ertek = haladekEcsadatoks.Sum((TargyiEszkEcsadatok x) => x.Brutto_ertek_nov) - (targyIEszkS.Fejltartalek + eddigiEcs + kesobbiHaladekSor.Ecs_nov);
                            }
                            else
                            {
                                kesobbiHaladekSor.Ecs_nov = ecsHatar - eddigiEcs > 0 ? ecsHatar - eddigiEcs : 0;
                                kesobbiHaladekSor.Halm_Ecs = haladekEcsadatoks.Sum((TargyiEszkEcsadatok x) => x.Brutto_ertek_nov);
                                kesobbiHaladekSor.Netto_ertek = 0;
                            }
                            if (chckrogzit.IsChecked == true)
                            {
                                kesobbiHaladekSor.TargyiEszkId = targyIEszkS.TargyiEszkId;
                            }
                            haladekEcsadatoks.Add(kesobbiHaladekSor);
                        }
                        // The binding is cleared before the new sequence is assigned, so the grid
                        // rebinds even when it already shows rows. Both grids receive the lists
                        // ordered by Datum, whereas the running totals above follow list order.
                        if (tervDataGrid.Items.Count > 0)
                        {
                            tervDataGrid.ItemsSource = null;
                        }
                        tervDataGrid.ItemsSource = targyiEszkEcsadatoks.OrderBy((TargyiEszkEcsadatok x) => x.Datum);
                        tervDataGrid1.ItemsSource = haladekEcsadatoks.OrderBy((TargyiEszkEcsadatok x) => x.Datum);
                        // The rows are saved only in the recording mode; preview runs change the
                        // in-memory objects but do not call SaveChanges.
                        if (chckrogzit.IsChecked == true)
                        {
                            _context.TargyiEszkEcsadatok.AddRange(targyiEszkEcsadatoks);
                            _context.TargyiEszkEcsadatok.AddRange(haladekEcsadatoks);
                            _context.SaveChanges();
                        }
                        Application.Current.Dispatcher.Invoke((Action)delegate
                        {
                            Mouse.OverrideCursor = null;
                        });
                        if (chckrogzit.IsChecked == true)
                        {
                            CustomMessageBox.ShowOK("Kész!", "", "Értem");
                            // Unticking chckrogzit means the next run is a preview again until the
                            // user checks it.
                            chckrogzit.IsChecked = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Parse errors, missing selections and save failures all end here. The cursor
                    // is reset in this block because an exception skips the reset in the try
                    // block.
                    CustomMessageBox.ShowOK("Nem tudtam végrehajtani a műveletet a következő miatt: " + ex.Message, "", "Értem");
                    Application.Current.Dispatcher.Invoke((Action)delegate
                    {
                        Mouse.OverrideCursor = null;
                    });
                }
            }
        }
    }
}
