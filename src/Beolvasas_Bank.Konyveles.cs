/*
 * Event handlers that post imported bank lines to ledger accounts and undo those postings. They
 * work through the shared _context and the row selected in banktetelekDataGrid. Clicking a row
 * fills the detail fields and preselects the debit and credit accounts, taken from the row's
 * stored "T x K y" pair or from the default customer and supplier accounts, and shows the bank
 * account's balance up to the row's date. Posting stores a rule and runs the automatic posting.
 * The two delete handlers remove a posted voucher or a pending rule inside a transaction. They use
 * the Tipus, Pszala and Pneve texts as rule keys, so the row must be clicked first, and each
 * handler finishes by reloading the grid through BeolvasottBankBetoltese.
 */
using HtmlAgilityPack;
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Beolvasas_Bank.xaml
    /// </summary>
    public partial class Beolvasas_Bank : Window
    {
        /// <summary>
        /// Fills the detail panel for the clicked row. Any exception in the block, such as no
        /// selection (index -1), a missing setting or an account number with no ledger account,
        /// lands in the catch and only shows a retry message; fields set before the failure keep
        /// their new values.
        /// </summary>
        private void Kivalasztottsor_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (banktetelekDataGrid.Items.Count > 0)
            {
                try
                {
                    // kivalasztott_sor keeps the index so other code can return to this row; with
                    // nothing selected the index is -1 and the next line throws.
                    kivalasztott_sor = banktetelekDataGrid.SelectedIndex;
                    PartnerNevekList.Clear();
                    object sor = banktetelekDataGrid.Items[kivalasztott_sor];
                    banktetelekDataGrid.SelectedItem = sor;
                    banktetelekDataGrid.ScrollIntoView(sor);

                    // The ledger account whose number equals the selected bank account; it is one
                    // side of every preselection below and the account whose balance is computed.
                    var bankszla = _context.FokonyviSzamlak.Where(x => x.Fokszam == BankszlaszamComboBox.SelectedValue.ToString()).FirstOrDefault();
                    int? fizeto_szla_id = null;
                    int vevo_szla = 0;
                    // Default customer and supplier account ids from the settings table; TryParse
                    // leaves 0 for text that is not a number, and 0 later means no default is
                    // applied.
                    int.TryParse(_context.AlapBeallitas.Where(x => x.Megnevezes == "VevokalApertelmezett").FirstOrDefault().Ertek, out vevo_szla);
                    int szallito_szla = 0;
                    int.TryParse(_context.AlapBeallitas.Where(x => x.Megnevezes == "SzallitokAlapertelmezett").FirstOrDefault().Ertek, out szallito_szla);
                    Ixnenex.Model.Bank BankAdat = banktetelekDataGrid.SelectedItem as Ixnenex.Model.Bank;
                    if (BankAdat != null)
                    {
                        if (!string.IsNullOrEmpty(BankAdat.BTudFokszam))
                        {
                            // BTudFokszam has the same layout Konyveles_click writes into kontir,
                            // "T <debit> K <credit>", so after splitting on spaces index 1 is the
                            // debit account and index 3 the credit account; "T A K B" gives
                            // elso_szla "A" and masodik_szla "B".
                            string[] szlaszam = BankAdat.BTudFokszam.Split(' ');
                            string elso_szla = szlaszam[1];
                            string masodik_szla = szlaszam[3];
                            // When the debit side is this bank account, the counter account is the
                            // credit side; otherwise it is the debit side. fizeto_szla_id ends up
                            // as the counter account's id either way.
                            if (szlaszam[1] == BankszlaszamComboBox.Text)
                            {
                                var kimenoszla = _context.FokonyviSzamlak.Where(x => x.Fokszam== masodik_szla).FirstOrDefault();
                                fizeto_szla_id = kimenoszla.FokonyviSzamlakId;
                            }

                            else
                            {
                                var bejovoszla = _context.FokonyviSzamlak.Where(x => x.Fokszam == elso_szla).FirstOrDefault();
                                fizeto_szla_id = bejovoszla.FokonyviSzamlakId;
                            }
                        }
                        // Removes spaces from the date text and keeps its first ten characters,
                        // which drops the time part when the culture's date portion is ten
                        // characters long.
                        datum.Text = BankAdat.Datum.ToString().Replace(" ", "").Substring(0, 10);
                        Tipus.Text = BankAdat.Tipus;
                        Pszala.Text = BankAdat.PSzamla;
                        Pneve.Text = BankAdat.PNeve;
                        Kozlemeny.Text = BankAdat.Kozlemeny;
                        // Adds both sides so the amount shows whichever side holds it when the
                        // other is zero; "#,0" adds thousands separators and no decimals.
                        Osszeg.Text = string.Format("{0:#,0}", BankAdat.Tartozik + BankAdat.Kovetel);
                        // A zero credit puts the bank account on the debit side and the counter
                        // account on the credit side. The filled side's red frame is cleared, and
                        // focus moves to the side the user may still need to choose.
                        if (BankAdat.Kovetel == 0)
                        {
                            tartozik_ComboBox.SelectedValue = bankszla.FokonyviSzamlakId;
                            Tartozik_border.Stroke = new SolidColorBrush(Colors.Transparent);
                            kovetel_ComboBox.SelectedValue = fizeto_szla_id;
                            kovetel_ComboBox.Focus();
                        }
                        else
                        {
                            kovetel_ComboBox.SelectedValue = bankszla.FokonyviSzamlakId;
                            Kovetel_border.Stroke = new SolidColorBrush(Colors.Transparent);

                            tartozik_ComboBox.SelectedValue = fizeto_szla_id;
                            tartozik_ComboBox.Focus();
                        }
                        ;
                    }
                    // Applies only with neither a stored account pair nor a bank label. A debit
                    // amount preselects the default customer account as credit, anything else the
                    // default supplier account as debit, and a default of 0 leaves the box
                    // unchanged.
                    if(string.IsNullOrEmpty(BankAdat.BTudFokszam) && string.IsNullOrEmpty(BankAdat.BankCimke))
                    {
                        if (BankAdat.Tartozik != 0)
                        {
                            if (vevo_szla != 0)
                            {
                                kovetel_ComboBox.SelectedValue = vevo_szla;
                            }
                        }
                        else
                        {
                            if (szallito_szla != 0)
                            {
                                tartozik_ComboBox.SelectedValue = szallito_szla;
                            }
                        }
                    }
                   



                    // az egyezés a kritérium
                    System.Linq.Expressions.Expression<Func<Bizonylat, int?>> keyBizonylat = (Bizonylatok => Bizonylatok.BizonylatId);
                    // Joins vouchers to their items on BizonylatId and keeps the items booked on
                    // the bank account in vouchers dated no later than this row, giving the
                    // balance as of that row.
                    System.Linq.Expressions.Expression<Func<Tetel, int?>> keyTetelEgyenleg = (Tetelek => Tetelek.BizonylatId);
                    var ujq = System.Linq.Queryable.Join(_context.Bizonylat, _context.Tetel, keyBizonylat, keyTetelEgyenleg, (Bizonylatok, Tetelek) => new { Bizonylatok, Tetelek });
                    var testbond = System.Linq.Queryable.Where(ujq, par => par.Tetelek.FokszamId == bankszla.FokonyviSzamlakId &&
                                              par.Bizonylatok.Kelt <= BankAdat.Datum);

                    var query = System.Linq.Queryable.Select(testbond, par => new { Biztip = par.Bizonylatok.NaploTipus, szla = par.Tetelek.FokszamId, par.Tetelek.Tartozik, par.Tetelek.Kovetel }).ToList();
                    if (query != null)
                    {
                        // Sums skip null values and give 0 for no items, so the balance is debit
                        // minus credit; debits of 1000 and 500 with a credit of 300 show 1 200.
                        decimal? tartozikOsszes = query.Sum(x => x.Tartozik);
                        decimal? kovetelOsszes = query.Sum(x => x.Kovetel);
                        egyenleg.Text = string.Format("{0:n0}", tartozikOsszes - kovetelOsszes);
                    }


                    // Hides the partner picker and clears its choice, so Konyveles_click, which
                    // pairs a partner only while the picker is visible, cannot apply a partner
                    // chosen for an earlier row.
                    partnerPanel.SetValue(Grid.ColumnProperty, 5);
                    gridPartnerValasztas.Visibility = System.Windows.Visibility.Hidden;
                    partvalaszt_ComboBox.SelectedIndex = -1;
                }
                catch
                {
                    CustomMessageBox.ShowOK("Kérem, kattintson újra a sorra.", "", "Rendben");
                }
            }


        }

        /// <summary>
        /// Maps a ledger account id to its account number, or null when no account has that id; in
        /// a string concatenation the null becomes empty text.
        /// </summary>
        private string FokonyviSzamKikereses(int fkszlaid)
        {
            var fokonyviSzamla = _context.FokonyviSzamlak.Where(x => x.FokonyviSzamlakId == fkszlaid).FirstOrDefault();
            if (fokonyviSzamla != null)
            {
                return fokonyviSzamla.Fokszam;
            }
            else return null;
        }

        /// <summary>
        /// Maps an account number to the id of an account not marked deleted (a null Torolt also
        /// counts as not deleted), or -1 when none matches.
        /// </summary>
        private int FokonyviSzamIdKikereses(string fkszlasz)
        {
            var fokonyviSzamla = _context.FokonyviSzamlak.Where(x => x.Fokszam == fkszlasz && x.Torolt!=true).FirstOrDefault();
            if (fokonyviSzamla != null)
            {
                return fokonyviSzamla.FokonyviSzamlakId;
            }
            else return -1;
        }


        /// <summary>
        /// Switching bank accounts resets the remembered row to the first one before the grid is
        /// reloaded for the new account.
        /// </summary>
        private void Bankszlasz_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            kivalasztott_sor = 0;
            BeolvasottBankBetoltese();
        }




        /// <summary>
        /// Each click flips between showing only unposted lines (BizonylatId == 0) and showing all
        /// lines of the selected bank account. In both cases the lines are first taken from the
        /// already loaded Local set, then BeolvasottBankBetoltese reloads them from the database,
        /// ordered by date. The detail fields are then cleared because the previous selection no
        /// longer applies.
        /// </summary>
        private void Tortenet_Click(object sender, RoutedEventArgs e)
        {
            if (osszestetel_kapcsolo == false)
            {
                osszestetel_kapcsolo = true;

            }
            else
            {
                osszestetel_kapcsolo = false;
            }

            if (osszestetel_kapcsolo == false)
            {
                banktetelekDataGrid.ItemsSource = null;
                banktetelekDataGrid.ItemsSource = _context.Bank.Local.Where(x => x.BizonylatId == 0 && x.BankszlaSzam == (String)BankszlaszamComboBox.SelectedValue).OrderBy(y => y.Datum).ToList();
                BeolvasottBankBetoltese();
                banktetelekDataGrid.Items.Refresh();

                // The button row is enabled only when the unposted view has lines to post; the
                // all-lines branch leaves it as it was.
                if (banktetelekDataGrid.Items.Count > 0)
                {
                    GombSor.IsEnabled = true;
                }
                else
                {
                    GombSor.IsEnabled = false;
                }
            }
            else
            {
                banktetelekDataGrid.ItemsSource = null;
                banktetelekDataGrid.ItemsSource = _context.Bank.Local.Where(x => x.BankszlaSzam == (String)BankszlaszamComboBox.SelectedValue).OrderBy(y => y.Datum).ToList();
                BeolvasottBankBetoltese();
                banktetelekDataGrid.Items.Refresh();
            }



            datum.Text = Tipus.Text = Pszala.Text = Pneve.Text = Kozlemeny.Text = Osszeg.Text = "";
            tartozik_ComboBox.SelectedIndex = -1;
            kovetel_ComboBox.SelectedIndex = -1;


        }

        /// <summary>
        /// Undoes the posting of the selected row. Its items are deleted first, then its voucher,
        /// and the row is reset to unposted. With check_szabalyt_is ticked, the matching rule,
        /// partner pairing and pending pairs are removed as well.
        /// </summary>
        private void Konyveles_torlese_Click(object sender, RoutedEventArgs e)
        {
            if (banktetelekDataGrid.Items.Count > 0)
            {
                if (CustomMessageBox.ShowYesNo("Biztosan vissza akarja állítani a könyvelést?", "", "Igen", "Nem") == MessageBoxResult.Yes)
                {
                    try
                    {
                        // With no selection the index is -1 and the indexer throws, which the
                        // outer catch turns into the "select a row" message.
                        Ixnenex.Model.Bank sorAdat = banktetelekDataGrid.Items[banktetelekDataGrid.SelectedIndex] as Ixnenex.Model.Bank;
                        if (sorAdat.BizonylatId == 0)
                        {
                            CustomMessageBox.ShowOK("Olyan sort választott, amit még nem könyvelt. ", "", "Értem");
                        }
                        else
                        {
                            // One transaction wraps the item, voucher, rule and bank-row changes,
                            // so they are committed together or rolled back together.
                            using (var tranx = _context.Database.BeginTransaction())
                            {
                                try
                                {
                                    // Items are removed before their voucher, and each removal is
                                    // queued in the context until SaveChanges.
                                    foreach (var item in _context.Tetel.Where(x => x.BizonylatId == sorAdat.BizonylatId).ToList())
                                    {
                                        _context.Tetel.RemoveRange(_context.Tetel.Where(x => x.TetelId == item.TetelId));
                                    }
                                    foreach (var item in _context.Bizonylat.Where(x => x.BizonylatId == sorAdat.BizonylatId).ToList())
                                    {
                                        _context.Bizonylat.RemoveRange(_context.Bizonylat.Where(x => x.BizonylatId == item.BizonylatId));
                                    }
                                    if (check_szabalyt_is.IsChecked == true)
                                    {
                                        // The partner is looked up by the row's partner account,
                                        // or by its name when the account is empty. Only partners
                                        // already loaded in Local are searched, and a match has
                                        // either stored field cleared.
                                        string penzugyi_szla = !String.IsNullOrEmpty(sorAdat.PSzamla) ? sorAdat.PSzamla : sorAdat.PNeve;
                                        var partner = _context.Partner.Local.Where(b => (b.Bank == penzugyi_szla || b.Bank1 == penzugyi_szla)).FirstOrDefault();
                                        if(partner!=null)
                                        {
                                            partner.Bank = "";
                                            partner.Bank1 = "";
                                        }

                                        // The rule key takes type, partner account and partner
                                        // name from the detail text fields filled by the row
                                        // click, and contra accounts and direction from the row
                                        // itself, so the fields must show this row.
                                        foreach (var item in _context.TudasBankkonyveles.Where(x => x.TBankSzla == BankszlaszamComboBox.SelectedValue.ToString() &&
                                        x.tranzakciotipus == Tipus.Text && x.partnerszlaszam == Pszala.Text && x.partnerneve == Pneve.Text &&
                                        x.kontir == sorAdat.BTudFokszam && x.TIrany == sorAdat.Irany).ToList())
                                        {
                                            var deleteItem = _context.TudasBankkonyveles.Where(x => x.TudasBankkonyvelesId == item.TudasBankkonyvelesId).FirstOrDefault();
                                            if (deleteItem != null)
                                                _context.TudasBankkonyveles.Remove(deleteItem);
                                        }

                                        // Other unposted rows with the same type, partner and
                                        // account pair lose that pair, so they are no longer
                                        // preassigned by the removed rule.
                                        _context.Bank.Where(x => x.BizonylatId ==0 && x.Tipus == sorAdat.Tipus && 
                                        x.PSzamla == sorAdat.PSzamla && x.PNeve == sorAdat.PNeve && x.BTudFokszam == sorAdat.BTudFokszam).ToList().ForEach(valt => valt.BTudFokszam = "");
                                    }

                                    // The bank row holding this voucher id is reset to unposted,
                                    // with its account pair and linked partner cleared;
                                    // SaveChanges then writes everything before the commit.
                                    var bank = _context.Bank.Where(x => x.BizonylatId == sorAdat.BizonylatId).FirstOrDefault();
                                    bank.BizonylatId = 0;
                                    bank.BTudFokszam = "";
                                    bank.KapcsPartner = "";
                                    _context.SaveChanges();
                                    tranx.Commit();

                                }
                                catch (Exception ex)
                                {
                                    tranx.Rollback();
                                    // After the rollback the tracked entities are brought back in
                                    // line with the database. Added ones are detached, and
                                    // modified ones get their original values and become
                                    // unchanged, as do deleted ones. Otherwise a later SaveChanges
                                    // would send the failed changes again.
                                    foreach (var entry in _context.ChangeTracker.Entries().Where(x => x.State != EntityState.Unchanged && x.State != EntityState.Detached).ToList())
                                    {
                                        if (entry.State == EntityState.Added)
                                        {
                                            entry.State = EntityState.Detached;
                                        }
                                        else
                                        {
                                            if (entry.State == EntityState.Modified)
                                                entry.CurrentValues.SetValues(entry.OriginalValues);
                                            entry.State = EntityState.Unchanged;
                                        }
                                    }
                                    CustomMessageBox.ShowOK(ex.Message + " Nem tudtam visszaállítani ezt a tételt", "", "Rendben");
                                }
                            }
                            // Reloads the grid whether the undo succeeded or failed.
                            BeolvasottBankBetoltese();
                        }
                    }
                    catch
                    {
                        CustomMessageBox.ShowOK("Válasszon egy tételt és kattintson a sorra. ", "", "Értem");
                    }
                }
            }
        }

        /// <summary>
        /// For an unposted row only, removes the knowledge-base rule matching it and clears the
        /// same account pair from every unposted row with the same type, partner account and
        /// partner name.
        /// </summary>
        private void Eloiras_torlese_Click(object sender, RoutedEventArgs e)
        {
            if (banktetelekDataGrid.Items.Count > 0 && banktetelekDataGrid.SelectedIndex >= 0)
            {
                if (CustomMessageBox.ShowYesNo("Biztosan törölni akarja az összes ilyen előjegyzést (a tudástár azonos bejegyzésével együtt)?", "", "Igen", "Nem") == MessageBoxResult.Yes)
                {
                    Ixnenex.Model.Bank sorAdat = banktetelekDataGrid.Items[banktetelekDataGrid.SelectedIndex] as Ixnenex.Model.Bank;
                    if (sorAdat.BizonylatId == 0)
                    {
                        using (var tranx = _context.Database.BeginTransaction())
                        {
                            try
                            {
                                // The rule key mixes the detail text fields with the row's own
                                // pair and direction, as in Konyveles_torlese_Click.
                                foreach (var item in _context.TudasBankkonyveles.Where(x => x.TBankSzla == BankszlaszamComboBox.SelectedValue.ToString() &&
                                x.tranzakciotipus == Tipus.Text && x.partnerszlaszam == Pszala.Text && x.partnerneve == Pneve.Text &&
                                x.kontir == sorAdat.BTudFokszam && x.TIrany == sorAdat.Irany).ToList())
                                {
                                    var deleteItem = _context.TudasBankkonyveles.Where(x => x.TudasBankkonyvelesId == item.TudasBankkonyvelesId).FirstOrDefault();
                                    if (deleteItem != null)
                                        _context.TudasBankkonyveles.Remove(deleteItem);
                                }

                                _context.Bank.Where(x => x.BizonylatId == 0 && x.Tipus == sorAdat.Tipus && x.PSzamla == sorAdat.PSzamla &&
                                x.PNeve == sorAdat.PNeve && x.BTudFokszam == sorAdat.BTudFokszam).ToList().ForEach(valt => valt.BTudFokszam = "");

                                // This lookup requires both stored partner fields to match, the
                                // account in Bank and the name in Bank1. Unlike the undo handler,
                                // it queries the database, not Local.
                                var partner = _context.Partner.Where(x => x.Bank == Pszala.Text && x.Bank1 == Pneve.Text).FirstOrDefault();
                                if(partner!=null)
                                {
                                    partner.Bank = "";
                                    partner.Bank1 = "";
                                }

                                _context.SaveChanges();
                                tranx.Commit();
                                
                                BeolvasottBankBetoltese();
                                banktetelekDataGrid.Items.Refresh();

                            }
                            catch (Exception ex)
                            {
                                // On failure the transaction is rolled back and the message shown;
                                // the grid is not reloaded on this path.
                                tranx.Rollback();
                                CustomMessageBox.ShowOK(ex.Message, "", "Értem");
                            }
                        }

                    }
                    else
                    {
                        CustomMessageBox.ShowOK("Csak olyan sort törölhet, ami nincs még lekönyvelve. (Ha mindenképpen törölni szeretné ezt a bizonylatot, akkor először a könyvelést kell törölnie. ", "", "Értem");
                    }
                }

            }
        }
    
        /// <summary>
        /// Books the selected row on the chosen debit and credit accounts: the pair becomes the rule
        /// of the bank knowledge base for the row's own account, direction, partner account, partner
        /// name and type (an existing rule with that key takes the pair instead of a second rule), and
        /// BankAuto posts every unbooked row that a rule covers, this one included. With "Nem lesz
        /// szabály" checked a rule this click added is removed again after the posting, and an
        /// existing one gets its earlier pair back. A partner chosen in the partner box gets the
        /// row's account and name, so the posting finds it.
        /// </summary>
        private void Konyveles_click(object sender, RoutedEventArgs e)
        {
            // A row already posted has a non-zero BizonylatId and is refused here along with a
            // missing row or account.
            Model.Bank sorAdat = banktetelekDataGrid.SelectedItem as Model.Bank;
            if (sorAdat == null || sorAdat.BizonylatId != 0 || tartozik_ComboBox.SelectedValue == null || kovetel_ComboBox.SelectedValue == null)
            {
                CustomMessageBox.ShowOK("Válasszon egy még nem könyvelt tételt, és adja meg a tartozik és a követel számlát.", "", "Értem");
                return;
            }
            // The picker is visible only after the user opened it for this row, since a row click
            // hides it. The chosen partner then stores the row's account and name.
            if (gridPartnerValasztas.Visibility == Visibility.Visible)
            {
                Partner partner = _context.Partner.Local.Where(ValasztottPartnerSzuro).FirstOrDefault();
                if (partner != null)
                {
                    partner.Bank = sorAdat.PSzamla;
                    partner.Bank1 = sorAdat.PNeve;
                }
            }
            // The rule key is bank account, direction, partner account, partner name and
            // transaction type; FirstOrDefault takes the first match if several exist.
            TudasBankkonyveles szabaly = _context.TudasBankkonyveles.Where(t => t.TBankSzla == sorAdat.BankszlaSzam && t.TIrany == sorAdat.Irany &&
                t.partnerszlaszam == sorAdat.PSzamla && t.partnerneve == sorAdat.PNeve && t.tranzakciotipus == sorAdat.Tipus).FirstOrDefault();
            bool ujSzabaly = szabaly == null;
            if (ujSzabaly)
            {
                // tranzakciojeloles is "1" when the row has neither partner account nor partner
                // name, otherwise "0".
                szabaly = new TudasBankkonyveles
                {
                    TBankSzla = sorAdat.BankszlaSzam,
                    tranzakciotipus = sorAdat.Tipus,
                    partnerszlaszam = sorAdat.PSzamla,
                    partnerneve = sorAdat.PNeve,
                    tranzakciojeloles = string.IsNullOrEmpty(sorAdat.PSzamla) && string.IsNullOrEmpty(sorAdat.PNeve) ? "1" : "0",
                    TIrany = sorAdat.Irany
                };
                _context.TudasBankkonyveles.Add(szabaly);
            }
            // The previous pair is kept so a one-off posting can restore it afterwards.
            string regiKontir = szabaly.kontir;
            // Builds "T <debit number> K <credit number>" from the two chosen ids; ids mapping to
            // A and B give "T A K B", which the row click splits back into its two accounts.
            szabaly.kontir = "T " + FokonyviSzamKikereses((int)tartozik_ComboBox.SelectedValue) + " K " + FokonyviSzamKikereses((int)kovetel_ComboBox.SelectedValue);
            _context.SaveChanges();

            // The shared message is cleared first, so only text set during this posting is shown
            // afterwards.
            MainWindow.valasz_a_programozotttol = "";
            new BankAuto().AutomatikusKonyveles(_context);
            // A one-off posting does not keep the rule: a rule made by this click is deleted, an
            // existing one gets back the pair saved in regiKontir, and the result is saved
            // separately from the posting.
            if (checkBoxNemLeszSzabaly.IsChecked == true)
            {
                if (ujSzabaly)
                    _context.TudasBankkonyveles.Remove(szabaly);
                else
                    szabaly.kontir = regiKontir;
                _context.SaveChanges();
            }
            if (MainWindow.valasz_a_programozotttol != "")
                CustomMessageBox.ShowOK(MainWindow.valasz_a_programozotttol, "", "Értem");
            BeolvasottBankBetoltese();
        }
    }
}
