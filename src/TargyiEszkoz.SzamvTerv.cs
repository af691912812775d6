/*
 * Builds depreciation schedules for a fixed asset from the form's inputs and, when asked, stores
 * the asset, posts its acquisition voucher and saves the schedules. TervKeszites_Click validates
 * the fields, then calls Sztvszerinti_ecs and Adotvszerinti_ecs; the save path then reads the rows
 * left in sztv_ecs_table and ado_ecs_table and links them to the new asset. The asset is saved on
 * its own first, the voucher and its lines run inside a database transaction, and the schedule
 * rows are saved last. The selected text of tipus_cmb picks the validation, posting and schedule
 * rules, so its type strings must match the combo box items exactly.
 */
using Microsoft.Win32.TaskScheduler;
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Ixnenex
{
    /// <summary>
    /// Part of the fixed-asset window; its controls are built in code (InitializeComponent in
    /// TargyiEszkoz.Felulet.cs).
    /// </summary>
    public partial class TargyiEszkoz : Window
    {
        /// <summary>
        /// Handles the plan button: it always rebuilds and shows the schedule, and it writes to the
        /// database only when chckrogzit1 is checked.
        /// </summary>
        private void TervKeszites_Click(object sender, RoutedEventArgs e)
        {
            var arfolyam = 1;
            // Clears the highlights left by an earlier failed attempt before the fields are
            // checked again.
            border_megnevezes.Stroke = new SolidColorBrush(Colors.Transparent);
            border_mennyiseg.Stroke = new SolidColorBrush(Colors.Transparent);
            border_bekertek.Stroke = new SolidColorBrush(Colors.Transparent);
            border_adoecsszazalek.Stroke = new SolidColorBrush(Colors.Transparent);
            border_sztvecsszazalek.Stroke = new SolidColorBrush(Colors.Transparent);
            border_eszkszla.Stroke = new SolidColorBrush(Colors.Transparent);
            border_ecsszla.Stroke = new SolidColorBrush(Colors.Transparent);
            border_ecsktgszla.Stroke = new SolidColorBrush(Colors.Transparent);
            border_tfecsszla.Stroke = new SolidColorBrush(Colors.Transparent);
            // Name, quantity, cost and the asset and accumulated-depreciation accounts are
            // required for every type; "Tárgyi eszköz" and "Immateriális javak" also need both
            // rates, the expense account and the over-plan account. tipus_cmb must have a
            // selection, because ToString is called on SelectedItem.
            if (eszkneve.Text == "" || mennyiseg.Text == "" || bekertek.Text == "" || (tipus_cmb.SelectedItem.ToString() == "Tárgyi eszköz" && sztv_ecsszazalek.Text == "") || (tipus_cmb.SelectedItem.ToString() == "Tárgyi eszköz" && ado_ecsszazalek.Text == "") || (tipus_cmb.SelectedItem.ToString() == "Immateriális javak" && sztv_ecsszazalek.Text == "") || (tipus_cmb.SelectedItem.ToString() == "Immateriális javak" && ado_ecsszazalek.Text == "")
                || eszkszla_cmb.SelectedIndex == -1 || ecsszla_cmb.SelectedIndex == -1 || (tipus_cmb.SelectedItem.ToString() == "Tárgyi eszköz" && ecsktgszla_cmb.SelectedIndex == -1) || (tipus_cmb.SelectedItem.ToString() == "Immateriális javak" && ecsktgszla_cmb.SelectedIndex == -1) || (tipus_cmb.SelectedItem.ToString() == "Tárgyi eszköz" && tfeluli_cmb.SelectedIndex == -1)|| (tipus_cmb.SelectedItem.ToString() == "Immateriális javak" && tfeluli_cmb.SelectedIndex == -1))
            {
                // All nine borders are marked, not only the empty ones, and the method returns
                // before any schedule is built.
                border_megnevezes.Stroke = new SolidColorBrush(Colors.DarkOrange);
                border_mennyiseg.Stroke = new SolidColorBrush(Colors.DarkOrange);
                border_bekertek.Stroke = new SolidColorBrush(Colors.DarkOrange);
                border_adoecsszazalek.Stroke = new SolidColorBrush(Colors.DarkOrange);
                border_sztvecsszazalek.Stroke = new SolidColorBrush(Colors.DarkOrange);
                border_eszkszla.Stroke = new SolidColorBrush(Colors.DarkOrange);
                border_ecsszla.Stroke = new SolidColorBrush(Colors.DarkOrange);
                border_ecsktgszla.Stroke = new SolidColorBrush(Colors.DarkOrange);
                border_tfecsszla.Stroke = new SolidColorBrush(Colors.DarkOrange);
                CustomMessageBox.ShowOK("A megjelölt mezők kitöltése kötelező.", "", "Rendben");
                return;
            }
            else if ((tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. tárgyieszk." && (eszkszla_cmb.SelectedIndex == -1 || ecsszla_cmb.SelectedIndex == -1)) || (tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. immat." && (eszkszla_cmb.SelectedIndex == -1 || ecsszla_cmb.SelectedIndex == -1)))
            {
                border_eszkszla.Stroke = new SolidColorBrush(Colors.DarkOrange);
                border_ecsszla.Stroke = new SolidColorBrush(Colors.DarkOrange);
            }
            else
            {
                border_megnevezes.Stroke = new SolidColorBrush(Colors.Transparent);
                border_mennyiseg.Stroke = new SolidColorBrush(Colors.Transparent);
                border_bekertek.Stroke = new SolidColorBrush(Colors.Transparent);
                border_adoecsszazalek.Stroke = new SolidColorBrush(Colors.Transparent);
                border_sztvecsszazalek.Stroke = new SolidColorBrush(Colors.Transparent);
                border_eszkszla.Stroke = new SolidColorBrush(Colors.Transparent);
                border_ecsszla.Stroke = new SolidColorBrush(Colors.Transparent);
                border_ecsktgszla.Stroke = new SolidColorBrush(Colors.Transparent);
                border_tfecsszla.Stroke = new SolidColorBrush(Colors.Transparent);
            }

            // The schedules are built before the save check, so the grids show a preview even when
            // nothing is stored. The save path uses both tables exactly as these two calls leave
            // them.
            Sztvszerinti_ecs();
            Adotvszerinti_ecs();


            if (chckrogzit1.IsChecked == true)
            {
                // The duplicate check searches only the context's Local view, which holds entities
                // already loaded or added, not the whole table. It compares against the trimmed
                // document number.
                var bizszamletezik = _context.TargyiEszk.Local.Where(x => x.TeBizszam == bizszam.Text.Trim()).FirstOrDefault();
                var bizszmletezikmssg = MessageBoxResult.Cancel;
                if (bizszamletezik != null)
                {
                    // When no duplicate is found the result stays Cancel, so only an explicit No
                    // stops the save.
                    bizszmletezikmssg = CustomMessageBox.ShowYesNo("Ezzel a bizonylatszámmal már van eszköz rögzítve. Indíthatom az eszköz rögzítését?", "", "Igen", "Nem");
                }

                // Yes, and also the no-duplicate case, both fall through to saving.
                if (bizszmletezikmssg == MessageBoxResult.No)
                {
                    return;
                }

                // Spaces are removed from the amounts so that thousand separators parse;
                // non-numeric text throws here. bekdt and aktivalasdt must hold a date, because
                // casting an empty nullable DateTime throws. The two lump-sum types get 100 for
                // both rates regardless of what the rate boxes contain.
                var ujEszkoz = new TargyiEszk
                {
                    TeTipus = tipus_cmb.SelectedItem.ToString(),
                    Szallito = szallito.Text,
                    Helyseg = helyiseg.Text,
                    Hely = hely.Text,
                    TeNeve = eszkneve.Text,
                    TeLeltszam = leltariszam.Text,
                    TeMuSzam = munkasz_cmb.Text,
                    TeMennyiseg = int.Parse(mennyiseg.Text),
                    TeMegyseg = megyseg.Text,
                    TeBizszam = bizszam.Text,
                    Bekertek = decimal.Parse(bekertek.Text.Replace(" ", "").ToString()),
                    Bekdt =(DateTime) bekdt.SelectedDate,
                    Aktivalasdt=(DateTime) aktivalasdt.SelectedDate,
                    Nyitodt = ecs_nyito_dt.SelectedDate,
                    Nyitoecs = decimal.Parse(nyitoecs.Text.Replace(" ", "").ToString()),

                    Sztv_ecsszazalek = tipus_cmb.SelectedItem.ToString() == "Tárgyi eszköz" || tipus_cmb.SelectedItem.ToString() == "Immateriális javak" ? (sztv_ecsszazalek.Text != "" ? double.Parse(sztv_ecsszazalek.Text) : 0) : double.Parse("100"),
                    Sztv_evekszama = sztv_evekszama.Text != "" ? int.Parse(sztv_evekszama.Text) : 0,
                    Maradvanyertek = Convert.ToInt32(decimal.Parse(maradvanyertek.Text.Replace(" ", "").ToString())),

                    Ado_ecsszazalek = tipus_cmb.SelectedItem.ToString() == "Tárgyi eszköz" || tipus_cmb.SelectedItem.ToString() == "Immateriális javak" ? (ado_ecsszazalek.Text != "" ? double.Parse(ado_ecsszazalek.Text) : 0) : double.Parse("100"),
                    Ado_evekszama = ado_evekszama.Text != "" ? int.Parse(ado_evekszama.Text) : 0,
                    Fejltartalek = Convert.ToInt32(decimal.Parse(fejltartalek.Text.Replace(" ", "").ToString())),
                    Eszkszla = eszkszla_cmb.Text,
                    Ecsszla = ecsszla_cmb.Text,
                    Ecsktgszla = ecsktgszla_cmb.Text,
                    Tfecsszla = tfeluli_cmb.Text,
                    Gyakorisag = (bool)eves_chk.IsChecked ? "Éves" : "Havi",
                    BeoSzamlakTetelId = this.BeoSzamlakTetel_Id,
                    };
                // The asset is saved alone and first so that its generated TargyiEszkId exists
                // before the schedule rows are linked to it.
                _context.TargyiEszk.Add(ujEszkoz);
                _context.SaveChanges();

                // Stays 0 when no voucher is posted, which is the case for "Immateriális javak".
                int? ujBizID = 0;
                using (DbContextTransaction transaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        // Only these three types get an acquisition voucher; a regular intangible
                        // asset skips this whole block.
                        if (tipus_cmb.SelectedItem.ToString() == "Tárgyi eszköz" || tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. tárgyieszk." || tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. immat.")
                        {
                            // The activation date is used both as the issue date and as the
                            // accounting date, and the rate is 1 for HUF.
                            var bizonylat = new Bizonylat()
                            {
                                NaploTipus = "Y",
                                EgyediMegjeloles = 1,
                                Kelt = aktivalasdt.SelectedDate,
                                SzamviteliTelj = aktivalasdt.SelectedDate,
                                BizonylatSzam = bizszam.Text,
                                IktatoSzam = IktatoszamBeallítas(),
                                Devizanem = "HUF",
                                Arfolyam = arfolyam,
                                Rogzito = Felvitel_Cegek.rogzito,
                                RogzitesDatum = DateTime.Now
                            };
                            _context.Bizonylat.Add(bizonylat);
                            // The voucher is saved inside the transaction so that BizonylatId is
                            // generated before the lines refer to it.
                            _context.SaveChanges();
                            // This ID is reused below for the voucher lines and for the schedule
                            // rows marked as posted.
                            ujBizID = bizonylat.BizonylatId;


                            // The acquisition pair debits the chosen asset account and credits the
                            // account whose ID is stored as text under the setting
                            // "BeruhazasSzamlaszama". Both sides carry the cost, so the voucher
                            // balances: a cost of 1 000 000 gives 1 000 000 on each side. A
                            // missing account or setting makes FirstOrDefault return null, which
                            // throws and lands in the catch below.
                            if (tipus_cmb.SelectedItem.ToString() == "Tárgyi eszköz" || tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. tárgyieszk.")
                            {
                                _context.Tetel.Add(new Tetel()
                                {
                                    FokszamId = _context.FokonyviSzamlak.Where(x => x.Fokszam == eszkszla_cmb.Text).FirstOrDefault().FokonyviSzamlakId,
                                    Tetelmegnev = eszkneve.Text,
                                    Tartozik = decimal.Parse(bekertek.Text.Replace(" ", "").ToString()),
                                    Kovetel = 0,
                                    BizonylatId = ujBizID
                                });
                                _context.Tetel.Add(new Tetel()
                                {
                                    FokszamId = int.Parse(_context.AlapBeallitas.Where(x => x.Megnevezes == "BeruhazasSzamlaszama").FirstOrDefault().Ertek),
                                    Tetelmegnev = eszkneve.Text,
                                    Tartozik = 0,
                                    Kovetel = decimal.Parse(bekertek.Text.Replace(" ", "").ToString()),
                                    BizonylatId = ujBizID
                                });
                            }
                            // The lump-sum types also write off the whole cost at once: they debit
                            // the account under "EgyosszegEretkcsokkenes" and credit the
                            // accumulated-depreciation account. A lump-sum tangible asset
                            // therefore gets four lines, while a lump-sum intangible asset gets
                            // only this pair.
                            if (tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. tárgyieszk." || tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. immat.")
                            {
                                _context.Tetel.Add(new Tetel()
                                {
                                    FokszamId = int.Parse(_context.AlapBeallitas.Where(x => x.Megnevezes == "EgyosszegEretkcsokkenes").FirstOrDefault().Ertek),
                                    Tetelmegnev = eszkneve.Text,
                                    Tartozik = decimal.Parse(bekertek.Text.Replace(" ", "").ToString()),
                                    Kovetel = 0,
                                    BizonylatId = ujBizID
                                });
                                _context.Tetel.Add(new Tetel()
                                {
                                    FokszamId = _context.FokonyviSzamlak.Where(x => x.Fokszam == ecsszla_cmb.Text).FirstOrDefault().FokonyviSzamlakId,
                                    Tetelmegnev = eszkneve.Text,
                                    Tartozik = 0,
                                    Kovetel = decimal.Parse(bekertek.Text.Replace(" ", "").ToString()),
                                    BizonylatId = ujBizID
                                });
                            }
                            // All voucher lines are saved together, so a failure here rolls back
                            // the voucher together with its lines.
                            _context.SaveChanges();
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // If posting fails, the voucher is rolled back and its pending lines are
                        // dropped; the asset saved earlier stays, but the schedules are not saved.
                        transaction.Rollback();
                        // ToList takes a snapshot first, because detaching entries while
                        // enumerating the ChangeTracker would change the sequence being iterated.
                        foreach (var entry in _context.ChangeTracker.Entries().Where(x => x.State == EntityState.Added || (x.Entity is Bizonylat && ((Bizonylat)x.Entity).BizonylatId == ujBizID)).ToList())
                        {
                            entry.State = EntityState.Detached;
                        }
                        CustomMessageBox.ShowOK("Nem tudtam könyvelni a tételt a következő miatt: " + ex.Message, "", "Értem");
                        return;
                    }
                }

                // Links each row to the saved asset. For the lump-sum types every row is flagged
                // SYSTEM and tied to the voucher, because the voucher already books the full
                // write-off. For "Tárgyi eszköz" only the activation row is tied, since the
                // voucher books just the acquisition.
                foreach (TargyiEszkEcsadatok targyiEszkEcsadatok in sztv_ecs_table.ToList())
                {
                    targyiEszkEcsadatok.TargyiEszkId = ujEszkoz.TargyiEszkId;
                    if (tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. tárgyieszk." || tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. immat.")
                    {
                        targyiEszkEcsadatok.Bizonylat_Id = ujBizID;
                        targyiEszkEcsadatok.Elszamolva = (byte)TargyiEszkEcsadatok.Elszamolvatype2.SYSTEM;

                    }

                    if (tipus_cmb.SelectedItem.ToString() == "Tárgyi eszköz" && targyiEszkEcsadatok.TetelNev == "Aktiválás")
                    {
                        targyiEszkEcsadatok.Bizonylat_Id = ujBizID;
                        targyiEszkEcsadatok.Elszamolva = (byte)TargyiEszkEcsadatok.Elszamolvatype2.SYSTEM;
                    }
                }

                // The tax-side rows get the same linking and flagging rules as the rows above.
                foreach (TargyiEszkEcsadatok targyiEszkEcsadatok in ado_ecs_table.ToList())
                {
                    targyiEszkEcsadatok.TargyiEszkId = ujEszkoz.TargyiEszkId;
                    if (tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. tárgyieszk." || tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. immat.")
                    {
                        targyiEszkEcsadatok.Bizonylat_Id = ujBizID;
                        targyiEszkEcsadatok.Elszamolva = (byte)TargyiEszkEcsadatok.Elszamolvatype2.SYSTEM;

                    }

                    if (tipus_cmb.SelectedItem.ToString() == "Tárgyi eszköz" && targyiEszkEcsadatok.TetelNev == "Aktiválás")
                    {
                        targyiEszkEcsadatok.Bizonylat_Id = ujBizID;
                        targyiEszkEcsadatok.Elszamolva = (byte)TargyiEszkEcsadatok.Elszamolvatype2.SYSTEM;
                    }
                }
               
               
                // The rows are added only after their foreign keys are set, and one SaveChanges
                // stores both tables.
                _context.TargyiEszkEcsadatok.AddRange(sztv_ecs_table);
                _context.TargyiEszkEcsadatok.AddRange(ado_ecs_table);
                _context.SaveChanges();
                //egyszerűbb lesz visszatölteni őket
                tervDataGrid.ItemsSource = null;
                tervDataGrid1.ItemsSource = null;

                AdatokBetoltese();
                // Restores the defaults for the next entry. The type, accounts, rates, supplier
                // and location fields are not cleared.
                eszkneve.Text = "";
                mennyiseg.Text = "1";
                bizszam.Text = "";
                munkasz_cmb.SelectedIndex = -1;
                bizszam.Text = "";
                bekertek.Text = "0";
                bekdt.SelectedDate = DateTime.Today;
                aktivalasdt.SelectedDate = DateTime.Today;
                ecs_nyito_dt.SelectedDate = null;
                nyitoecs.Text = "0";
                maradvanyertek.Text = "0";
                fejltartalek.Text = "0";
                // Unchecking the box means the next click only previews the schedule unless the
                // user checks it again.
                chckrogzit1.IsChecked = false;
            }
        }


        /// <summary>
        /// Fills sztv_ecs_table with an activation row followed by one depreciation row per period,
        /// then binds the table to tervDataGrid. The rate comes from sztv_ecsszazalek, and the
        /// period length comes from eves_chk or havi_chk.
        /// </summary>
        private void Sztvszerinti_ecs()
        {
            if ((tipus_cmb.SelectedItem.ToString() == "Tárgyi eszköz") || (tipus_cmb.SelectedItem.ToString() == "Immateriális javak"))
            {
                // The table is cleared so that a repeated click replaces the schedule instead of
                // appending to it.
                sztv_ecs_table.Clear();

                DateTime Aktdt = aktivalasdt.SelectedDate.Value;
                // The decimal is turned back into text and parsed as int, so amounts must be whole
                // numbers; a value such as 1000.50 makes int.Parse throw.
                int Brutto_ert = int.Parse(decimal.Parse(bekertek.Text.Replace(" ", "")).ToString());
                int Maradvany_ert = string.IsNullOrEmpty(maradvanyertek.Text) ? 0 : int.Parse(decimal.Parse(maradvanyertek.Text.Replace(" ", "")).ToString());
                int Nyitoecs = string.IsNullOrEmpty(nyitoecs.Text) ? 0 : int.Parse(decimal.Parse(nyitoecs.Text.Replace(" ", "")).ToString());

                double sztvSzazalek = double.Parse(sztv_ecsszazalek.Text);
                // Useful life in days: a 20 percent rate gives 100 / 20 * 365 = 1825 days.
                double elettartamNapok = Math.Round((double)100 / sztvSzazalek * 365, 2);
                // This is the share of the cost charged per day, 1 / 1825 in that example.
                double napiArany = ((double)100 / elettartamNapok) / 100;
                DateTime dt1 = Aktdt;
                DateTime dt2 = dt1.AddDays(elettartamNapok);
                double akkor_ecs = 0;
                double napokszama_2 = 0;
                if (Nyitoecs > 0)
                {
                    akkor_ecs = akkor_ecs + Nyitoecs;
                }
                DateTime kezdo_datum = dt1;
                int napokszama = 0;
                // The first period ends on December 31 of the activation year for yearly plans, or
                // on the last day of the activation month for monthly plans.
                int eloznap = dt1.Month;
                if ((bool)eves_chk.IsChecked)
                {
                    eloznap = 12;
                    napokszama = 31;
                }
                // One of the two checkboxes must be checked, because with neither the day stays 0
                // and the DateTime constructor throws.
                if ((bool)havi_chk.IsChecked) { napokszama = DateTime.DaysInMonth(dt1.Year, dt1.Month); }

                DateTime elsofordulonap =
                        new DateTime(dt1.Year, eloznap, napokszama);
                // Counts the days from activation to the first period end; testdt then equals that
                // end date when the activation date has no time part.
                var napokszama_1 = (elsofordulonap - kezdo_datum).TotalDays;
                var testdt = dt1.AddDays(napokszama_1);

                // The activation row carries the gross value as both the increase and the net
                // value, and it has no charge.
                sztv_ecs_table.Add(new TargyiEszkEcsadatok { Ecs_Tipus = 1, Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()), TetelNev = "Aktiválás", Datum = Aktdt, Ecs_kulcs = double.Parse(sztv_ecsszazalek.Text), Brutto_ertek_nov = Brutto_ert, Netto_ertek = Brutto_ert, Elszamolva = (byte)TargyiEszkEcsadatok.Elszamolvatype2.USER });
                foreach (DateTime dt in MyExtensions.EachDay(dt1, dt2))
                {
                    double napokszama_elso = (testdt - kezdo_datum).TotalDays;
                    double napokszama_ert = napokszama_elso + 1;
                    // The period's days are counted inclusively. For example, a yearly plan
                    // activated on March 15 with its period ending December 31 has 292 days, so at
                    // a 20 percent rate and a gross value of 1 000 000 the charge is 1 000 000 /
                    // 1825 * 292 = 160 000.
                    double ecs_ertek = Convert.ToDouble(Brutto_ert) * napiArany * napokszama_ert;
                    // Caps the charge so the accumulated depreciation never exceeds gross minus
                    // residual (the net value never drops below the residual value). For example,
                    // with gross 1 000 000, residual 100 000 and 850 000 already charged, at most
                    // 50 000 is charged.
                    if (akkor_ecs + (ecs_ertek) > Brutto_ert - Maradvany_ert)
                    {
                        ecs_ertek = Brutto_ert - Maradvany_ert - akkor_ecs;
                    }
                    // A row is written only when the day reaches the current period end, or once
                    // the period end has become the end of life dt2.
                    if ((dt == testdt) || (dt2 == testdt))
                    {
                        if (Nyitoecs > 0)
                        {
                            // Periods that end before the opening-depreciation date get no charge,
                            // because the opening amount already covers them.
                            if (ecs_nyito_dt.SelectedDate > testdt){ ecs_ertek = 0; }
                        }
                        if (Nyitoecs > 0)
                        {
                            if(ecs_nyito_dt.SelectedDate==testdt)
                            {
                                // In the period that ends on the opening date, the charge is the
                                // depreciable amount for all days since activation minus the
                                // opening amount already recorded.
                                int nyitonapdb = (testdt - Aktdt).Days;
                                ecs_ertek = (Brutto_ert - Maradvany_ert) * napiArany * nyitonapdb - Nyitoecs;
                            }
                        }
                        // The final period takes whatever is left, so the accumulated depreciation
                        // ends at exactly gross minus residual despite rounding.
                        if (testdt == dt2 && (Brutto_ert - Maradvany_ert - Convert.ToInt32(akkor_ecs)) != 0)
                        {
                            ecs_ertek = Brutto_ert - Maradvany_ert - Convert.ToInt32(akkor_ecs); 
                        }
                        napokszama_2 = napokszama_2 + napokszama_ert;
                        akkor_ecs = akkor_ecs + ecs_ertek;
                            // Idoszak keeps the first 10 characters of each culture-formatted date
                            // with its spaces removed; a format such as "2023. 03. 15." gives
                            // "2023.03.15". The final period reports one day fewer.
                            sztv_ecs_table.Add(new TargyiEszkEcsadatok { Ecs_Tipus = 1, Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()), TetelNev = "Értékcsökkenés", Datum = dt2 != testdt ? dt : testdt, Idoszak = (kezdo_datum.ToString().Replace(" ", "")).Substring(0, 10) + " - " + (testdt.ToString().Replace(" ", "")).Substring(0, 10), Ecs_kulcs = double.Parse(sztv_ecsszazalek.Text), Napok_szama = testdt != dt2 ? Convert.ToInt32(napokszama_ert) : Convert.ToInt32(napokszama_ert) - 1, Ecs_nov = Convert.ToInt32(ecs_ertek), Halm_Ecs = Convert.ToInt32(akkor_ecs), Netto_ertek = Brutto_ert - Convert.ToInt32(akkor_ecs), Elszamolva = (byte)TargyiEszkEcsadatok.Elszamolvatype2.USER }); ;
                            
                        // The next period starts the day after this row's day, with a length of a
                        // full year (365 or 366 days by its year) or the days of its month.
                        kezdo_datum = dt.AddDays(1);
                        int napokszama1 = 0;
                        if ((bool)eves_chk.IsChecked)
                        {
                            napokszama1 = DateTime.IsLeapYear(kezdo_datum.Year) ? 366 : 365;
                        }
                        if ((bool)havi_chk.IsChecked)
                        {
                            napokszama1 = DateTime.DaysInMonth(kezdo_datum.Year, kezdo_datum.Month);
                        }
                        // If more life remains than one period, the period ends after that length
                        // minus one day, for example January 1 plus 365 days in 2024, which is
                        // December 31. Otherwise it ends where the remaining life runs out.
                        if (elettartamNapok - napokszama_2 > napokszama1)
                        {
                            testdt = kezdo_datum.AddDays(napokszama1 - 1);
                        }
                        else
                        { testdt = kezdo_datum.AddDays(elettartamNapok - napokszama_2); }

                    }
                }
            }
            // The lump-sum types write off the full cost on the activation date: an activation
            // row, then one charge row at 100 percent that brings the net value to 0.
            if (tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. tárgyieszk." || tipus_cmb.SelectedItem.ToString() == "Egy össz. elsz. immat.")
            { 
                sztv_ecs_table.Clear();
                sztv_ecs_table.Add(new TargyiEszkEcsadatok { Ecs_Tipus = 1, Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()), TetelNev = "Aktiválás", Datum = aktivalasdt.SelectedDate.Value, Ecs_kulcs = 100, Brutto_ertek_nov = int.Parse(decimal.Parse(bekertek.Text.Replace(" ", "")).ToString()), Netto_ertek = int.Parse(decimal.Parse(bekertek.Text.Replace(" ", "")).ToString()), Elszamolva = (byte)TargyiEszkEcsadatok.Elszamolvatype2.USER }); ;
                sztv_ecs_table.Add(new TargyiEszkEcsadatok { Ecs_Tipus = 1, Darab = int.Parse(decimal.Parse(mennyiseg.Text.Replace(" ", "")).ToString()), TetelNev = "Értékcsökkenés", Datum = aktivalasdt.SelectedDate.Value, Ecs_kulcs = 100, Ecs_nov = int.Parse(decimal.Parse(bekertek.Text.Replace(" ", "")).ToString()), Halm_Ecs = int.Parse(decimal.Parse(bekertek.Text.Replace(" ", "")).ToString()), Netto_ertek = 0, Elszamolva = (byte)TargyiEszkEcsadatok.Elszamolvatype2.USER }); ;

            }

            // Setting ItemsSource to null and then back makes the grid read the rebuilt rows
            // again.
            if (tervDataGrid.Items.Count > 0) { tervDataGrid.ItemsSource = null; }
            tervDataGrid.ItemsSource = sztv_ecs_table;
        }
    }
}
