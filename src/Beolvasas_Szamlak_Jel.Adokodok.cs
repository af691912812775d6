/*
 * Loads invoice line rows into tetelekDataGrid in an order or subset picked in RendezoComboBox,
 * and fills in missing tax codes on imported invoice lines. For selections 0 to 7, AdatokBetoltese
 * rebuilds DataGridAdat from AdatokLekerese and rebinds it to the grid; two of those choices
 * filter by invoice ids read from BeolvSzamlakTetel. The fill-in button reads the earliest
 * LekDatum and the chosen journal type. AdokodokAutomatikusKitoltese then copies codes from
 * TudasAlapkonyveles onto lines already loaded in the context, rescales amounts for some codes and
 * saves. For type S it then adds paired supplementary rows for P2 lines inside a database
 * transaction, all through the one shared _context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Ixnenex {
    public partial class Beolvasas_Szamlak_Jel : Window {
        /// <summary>
        /// Clears DataGridAdat first, so a selection outside 0 to 7 leaves it empty and assigns no
        /// new ItemsSource. Choices 0 and 7 give the same order by invoice id. The other choices
        /// sort first on SzladatumRend, PartnerRend, SzlasorszamRend or Bruttoarhuf, and most use
        /// BeolvSzamlakId as a tie-breaker.
        /// </summary>
        private void AdatokBetoltese() {
            DataGridAdat.Clear();
            int selectedIndex = RendezoComboBox.SelectedIndex;
            if (selectedIndex != 0) {
                if (selectedIndex != 1) {
                    if (selectedIndex != 2) {
                        if (selectedIndex != 3) {
                            if (selectedIndex != 4) {
                                if (selectedIndex != 5) {
                                    if (selectedIndex != 6) {
                                        if (selectedIndex == 7) {
                                            DataGridAdat = (from d in AdatokLekerese()
                                                            orderby d.BeolvSzamlakId
                                                            select d).ToList<TetelekSor>();
                                            tetelekDataGrid.ItemsSource = DataGridAdat;
                                        }
                                    } else {
                                        // Each orderby clause here starts a fresh sort rather than
                                        // adding a tie-breaker, so Bruttoarhuf descending is the
                                        // primary order shown; the other branches use one
                                        // comma-separated orderby instead.
                                        DataGridAdat = (from d in AdatokLekerese()
                                                        orderby d.SzlaJel
                                                        orderby d.BeolvSzamlakId
                                                        orderby d.Bruttoarhuf descending
                                                        select d).ToList<TetelekSor>();
                                        tetelekDataGrid.ItemsSource = DataGridAdat;
                                    }
                                } else {
                                    // Collects ids of invoices having a line whose lower-cased
                                    // product name contains the előleg text and whose Elolegjel is
                                    // 0. Every row carrying such an invoice id is kept, not only
                                    // the matching line. An id is listed once per matching line,
                                    // which does not change the result of Contains.
                                    List<int?> sorszamok = (from x in _context.BeolvSzamlakTetel
                                                            where x.Termeknev.ToLower().Contains("előleg") && x.Elolegjel == 0
                                                            select x.BeolvSzamlakId).ToList<int?>();
                                    DataGridAdat = (from c in AdatokLekerese()
                                                    where sorszamok.Contains(new int?(c.BeolvSzamlakId))
                                                    orderby c.PartnerRend, c.SzlasorszamRend, c.BeolvSzamlakId
                                                    select c).ToList<TetelekSor>();
                                    tetelekDataGrid.ItemsSource = DataGridAdat;
                                }
                            } else {
                                // Same kind of filter as the choice below, but on Elolegjel alone:
                                // ids of invoices with at least one line whose Elolegjel is not 0.
                                List<int?> sorszamok1 = (from x in _context.BeolvSzamlakTetel
                                                         where x.Elolegjel != 0
                                                         select x.BeolvSzamlakId).ToList<int?>();
                                DataGridAdat = (from c in AdatokLekerese()
                                                where sorszamok1.Contains(new int?(c.BeolvSzamlakId))
                                                orderby c.PartnerRend, c.SzlasorszamRend, c.BeolvSzamlakId
                                                select c).ToList<TetelekSor>();
                                tetelekDataGrid.ItemsSource = DataGridAdat;
                            }
                        } else {
                            DataGridAdat = (from c in AdatokLekerese()
                                            orderby c.SzlasorszamRend, c.BeolvSzamlakId
                                            select c).ToList<TetelekSor>();
                            tetelekDataGrid.ItemsSource = DataGridAdat;
                        }
                    } else {
                        DataGridAdat = (from c in AdatokLekerese()
                                        orderby c.PartnerRend, c.BeolvSzamlakId
                                        select c).ToList<TetelekSor>();
                        tetelekDataGrid.ItemsSource = DataGridAdat;
                    }
                } else {
                    DataGridAdat = (from c in AdatokLekerese()
                                    orderby c.SzladatumRend, c.BeolvSzamlakId, c.SzlaJel
                                    select c).ToList<TetelekSor>();
                    tetelekDataGrid.ItemsSource = DataGridAdat;
                }
            } else {
                DataGridAdat = (from d in AdatokLekerese()
                                orderby d.BeolvSzamlakId
                                select d).ToList<TetelekSor>();
                tetelekDataGrid.ItemsSource = DataGridAdat;
            }
            // Refresh makes the grid re-read its source, which also covers the case where no
            // branch assigned a new list and only the cleared one remains.
            tetelekDataGrid.Items.Refresh();
        }

        private void Adokodok_Osszeallitasa_Click(object sender, RoutedEventArgs e) {
            // The earliest LekDatum over all imported invoices bounds which invoices get
            // reverse-charge lines below; invoices that already have them are left out there.
            DateTime? dateTime = (from g in _context.Database.SqlQuery<DateTime?>("SELECT Min(LekDatum) FROM [BeolvSzamlak]", Array.Empty<object>())
                                 select g).FirstOrDefault<DateTime?>();
            // Index 0 of SzamlaTipusComboBox maps to journal type V and any other index to S; only
            // S goes on to create supplementary rows. When BeolvSzamlak is empty, Min returns NULL
            // and a null date is passed on as is.
            AdokodokAutomatikusKitoltese(dateTime, SzamlaTipusComboBox.SelectedIndex == 0 ? "V" : "S");
        }

        private void AdokodokAutomatikusKitoltese(DateTime? lekerd_datum, string naplo_tipus) {
            // This setting update runs as its own SQL command at once, outside SaveChanges and the
            // later transaction, so it stays in place even if the rest fails.
            _context.Database.ExecuteSqlCommand("UPDATE AlapBeallitas SET Ertek = '1' WHERE Megnevezes = 'Prop7'",
                Array.Empty<object>());
            Ixnenex.Model.BeolvSzamlakTetel b;
            decimal? n1, n2;
            decimal num;
            // Works only on entities already loaded into the context's Local views, not on the
            // whole table. Lines with a null or empty AdoKod are matched to knowledge-base rows by
            // equal product name, and each match becomes a new carrier object holding just the
            // line id and the code. The join is materialised before the loop, so a name found in
            // several knowledge-base rows yields several items for one line. Each is applied in
            // turn: the last code is kept and any amount rescaling runs again.
            foreach (Ixnenex.Model.BeolvSzamlakTetel item in (from x in _context.BeolvSzamlakTetel.Local
                                                                where string.IsNullOrEmpty(x.AdoKod)
                                                                select x).Join(_context.TudasAlapkonyveles.Local, (Ixnenex.Model.BeolvSzamlakTetel q) => q.Termeknev,
                    (Ixnenex.Model.TudasAlapkonyveles t) => t.TudTermeknev,
                    (Ixnenex.Model.BeolvSzamlakTetel q, Ixnenex.Model.TudasAlapkonyveles t) => new Ixnenex.Model.BeolvSzamlakTetel {
                        BeolvSzamlakTetelId = q.BeolvSzamlakTetelId,
                        AdoKod = t.TAdokod
                    }).ToList<Ixnenex.Model.BeolvSzamlakTetel>()) {
                // Looks the tracked line up again by id, because the carrier object built by the
                // join is not the entity the context saves.
                b = (from q in _context.BeolvSzamlakTetel.Local
                     where q.BeolvSzamlakTetelId == item.BeolvSzamlakTetelId
                     select q).FirstOrDefault<Ixnenex.Model.BeolvSzamlakTetel>();
                b.AdoKod = item.AdoKod;
                // Y5 folds the tax into the net: Nettoar 1000 with Adoertek 270 becomes Nettoar
                // 1270 with Adoertek 0, and the huf pair is handled the same way. The sums are
                // taken before the tax fields are zeroed, and if either part is null the new net
                // is null.
                if (item.AdoKod == "Y5") {
                    n1 = b.Nettoar;
                    n2 = b.Adoertek;
                    decimal? arruf;
                    if (n1.HasValue & n2.HasValue) {
                        num = n1.GetValueOrDefault() + n2.GetValueOrDefault();
                        arruf = num;
                    } else
                        arruf = new decimal?();

                    b.Nettoar = arruf;
                    n2 = b.Nettoarhuf;
                    n1 = b.Adoertekhuf;
                    decimal? arhuf;
                    if (n2.HasValue & n1.HasValue) {
                        num = n2.GetValueOrDefault() + n1.GetValueOrDefault();
                        arhuf = num;
                    } else
                        arhuf = new decimal?();

                    b.Nettoarhuf = arhuf;
                    b.Adoertek = 0.0M;
                    b.Adoertekhuf = 0.0M;
                }

                // M1 scales net and tax, in both the plain and the huf fields, to a tenth and
                // rounds to two decimals with Math.Round's default banker's rounding. For example,
                // 1234.56 becomes 123.46, and 1.25 becomes 0.125 and then 0.12. A null amount ends
                // as 0, since GetValueOrDefault turns the null result into zero before rounding.
                if (item.AdoKod == "M1") {
                    n1 = b.Nettoar;
                    decimal? hanyad;
                    if (!n1.HasValue) {
                        n2 = new decimal?();
                        hanyad = n2;
                    } else
                        hanyad = n1.GetValueOrDefault() * 0.1M;

                    n2 = hanyad;
                    b.Nettoar = new decimal?(Math.Round(n2.GetValueOrDefault(), 2));
                    n1 = b.Nettoarhuf;
                    decimal? hanyadhuf;
                    if (!n1.HasValue) {
                        n2 = new decimal?();
                        hanyadhuf = n2;
                    } else
                        hanyadhuf = n1.GetValueOrDefault() * 0.1M;

                    n2 = hanyadhuf;
                    b.Nettoarhuf = new decimal?(Math.Round(n2.GetValueOrDefault(), 2));
                    n2 = b.Adoertek;
                    decimal? ado1;
                    if (!n2.HasValue) {
                        n1 = new decimal?();
                        ado1 = n1;
                    } else
                        ado1 = n2.GetValueOrDefault() * 0.1M;
                    n1 = ado1;
                    b.Adoertek = new decimal?(Math.Round(n1.GetValueOrDefault(), 2));
                    n2 = b.Adoertekhuf;
                    decimal? ado1huf;
                    if (!n2.HasValue) {
                        n1 = new decimal?();
                        ado1huf = n1;
                    } else
                        ado1huf = n2.GetValueOrDefault() * 0.1M;

                    n1 = ado1huf;
                    b.Adoertekhuf = new decimal?(Math.Round(n1.GetValueOrDefault(), 2));
                }

                // Only M2 lines reach the code below. It works like M1 but keeps a twentieth, so a
                // net of 1000 becomes 50.00 and a null amount becomes 0.
                if (item.AdoKod != "M2")
                    continue;
                n2 = b.Nettoar;
                decimal? hanyad1;
                if (!n2.HasValue) {
                    n1 = new decimal?();
                    hanyad1 = n1;
                } else
                    hanyad1 = n2.GetValueOrDefault() * 0.05M;

                n1 = hanyad1;
                b.Nettoar = new decimal?(Math.Round(n1.GetValueOrDefault(), 2));
                n2 = b.Nettoarhuf;
                decimal? hanyad2;
                if (!n2.HasValue) {
                    n1 = new decimal?();
                    hanyad2 = n1;
                } else
                    hanyad2 = n2.GetValueOrDefault() * 0.05M;

                n1 = hanyad2;
                b.Nettoarhuf = new decimal?(Math.Round(n1.GetValueOrDefault(), 2));
                n1 = b.Adoertek;
                decimal? ado2;
                if (!n1.HasValue) {
                    n2 = new decimal?();
                    ado2 = n2;
                } else
                    ado2 = n1.GetValueOrDefault() * 0.05M;

                n2 = ado2;
                b.Adoertek = new decimal?(Math.Round(n2.GetValueOrDefault(), 2));
                n1 = b.Adoertekhuf;
                decimal? ado2huf;
                if (!n1.HasValue) {
                    n2 = new decimal?();
                    ado2huf = n2;
                } else
                    ado2huf = n1.GetValueOrDefault() * 0.05M;

                n2 = ado2huf;
                b.Adoertekhuf = new decimal?(Math.Round(n2.GetValueOrDefault(), 2));
            }

            // Writes the codes and rescaled amounts before any supplementary rows are built. This
            // save is outside the later transaction, so a rollback there does not undo it.
            _context.SaveChanges();
            DateTime valueOrDefault = lekerd_datum.GetValueOrDefault();
            // The bound is moved back one second so that the strict greater-than test below still
            // includes invoices whose LekDatum equals the earliest value. With no date, the bound
            // stays at default(DateTime), which is DateTime.MinValue.
            DateTime lekerd_datum1 = lekerd_datum.HasValue ? valueOrDefault.AddSeconds(-1.0) : valueOrDefault;
            if (naplo_tipus == "S") {
                using (DbContextTransaction dbContextTransaction = _context.Database.BeginTransaction()) {
                    try {
                        // Selects S lines coded P2 on S invoices dated after the bound. ToList
                        // runs this one query before the loop adds anything, so the existence
                        // check sees only rows saved earlier. All P2 lines of a qualifying invoice
                        // therefore get rows in the same run, and a later run skips that invoice
                        // once these rows are saved.
                        using (List<Ixnenex.Model.BeolvSzamlakTetel>.Enumerator enumerator =
                               (from a in _context.BeolvSzamlakTetel
                                join sz in _context.BeolvSzamlak.Where(x => x.LekDatum > lekerd_datum1 && x.VevoSzallJelzes == naplo_tipus) on
                                    a.BeolvSzamlakId equals (int?)sz.BeolvSzamlakId
                                where a.VSzJelzes == "S" && a.AdoKod == "P2" && !_context.BeolvSzlaTetelKieg.Any(k => k.BeolvSzamlakId == a.BeolvSzamlakId)
                                select a).ToList().GetEnumerator()) {
                            while (enumerator.MoveNext()) {
                                Ixnenex.Model.BeolvSzamlakTetel sor = enumerator.Current;
                                // Each P2 line gets a pair of rows copying its fields. This one is
                                // typed V with code D3 and adds 27 percent of the net as tax; the
                                // next keeps the line's own type and code and subtracts the same
                                // amount. For net 1000 and gross 1000, the rows carry tax 270 and
                                // -270 and gross 1270 and 730, so the pair's taxes sum to zero.
                                // Tax is not rounded. A null net makes tax and gross null, and a
                                // null gross makes gross null.
                                _context.BeolvSzlaTetelKieg.Add(new Ixnenex.Model.BeolvSzlaTetelKieg {
                                    VSzJelzes = "V",
                                    Adokulcs = sor.Adokulcs,
                                    AdoKod = "D3",
                                    TudFokszam = sor.TudFokszam,
                                    Elolegjel = sor.Elolegjel,
                                    BeolvSzamlakId = sor.BeolvSzamlakId,
                                    Termeknev = sor.Termeknev,
                                    Menny = sor.Menny,
                                    Mertekegys = sor.Mertekegys,
                                    TermKodKat = sor.TermKodKat,
                                    TermKodErt = sor.TermKodErt,
                                    SajatTermKodErt = sor.SajatTermKodErt,
                                    Nettoegysar = sor.Nettoegysar,
                                    Nettoar = sor.Nettoar,
                                    Nettoarhuf = sor.Nettoarhuf,
                                    Adoertek = sor.Nettoar.HasValue ? sor.Nettoar.GetValueOrDefault() * 0.27M : new decimal?(),
                                    Adoertekhuf = sor.Nettoarhuf.HasValue ? sor.Nettoarhuf.GetValueOrDefault() * 0.27M : new decimal?(),
                                    Bruttoar = sor.Nettoar.HasValue & sor.Bruttoar.HasValue
                                        ? new decimal?(sor.Bruttoar.GetValueOrDefault() + sor.Nettoar.GetValueOrDefault() * 0.27M)
                                        : new decimal?(),
                                    Bruttoarhuf = sor.Nettoarhuf.HasValue & sor.Bruttoarhuf.HasValue
                                        ? new decimal?(sor.Bruttoarhuf.GetValueOrDefault() + sor.Nettoarhuf.GetValueOrDefault() * 0.27M)
                                        : new decimal?(),
                                    DiscountDesc = sor.DiscountDesc,
                                    DiscountValue = sor.DiscountValue,
                                    Status = sor.Status
                                });
                                // Mirror row with the negated 27 percent; its copied fields match
                                // the row above so that the two cancel out.
                                _context.BeolvSzlaTetelKieg.Add(new Ixnenex.Model.BeolvSzlaTetelKieg {
                                    VSzJelzes = sor.VSzJelzes,
                                    Adokulcs = sor.Adokulcs,
                                    AdoKod = sor.AdoKod,
                                    TudFokszam = sor.TudFokszam,
                                    Elolegjel = sor.Elolegjel,
                                    BeolvSzamlakId = sor.BeolvSzamlakId,
                                    Termeknev = sor.Termeknev,
                                    Menny = sor.Menny,
                                    Mertekegys = sor.Mertekegys,
                                    TermKodKat = sor.TermKodKat,
                                    TermKodErt = sor.TermKodErt,
                                    SajatTermKodErt = sor.SajatTermKodErt,
                                    Nettoegysar = sor.Nettoegysar,
                                    Nettoar = sor.Nettoar,
                                    Nettoarhuf = sor.Nettoarhuf,
                                    Adoertek = sor.Nettoar.HasValue ? sor.Nettoar.GetValueOrDefault() * -0.27M : new decimal?(),
                                    Adoertekhuf = sor.Nettoarhuf.HasValue ? sor.Nettoarhuf.GetValueOrDefault() * -0.27M : new decimal?(),
                                    Bruttoar = sor.Nettoar.HasValue & sor.Bruttoar.HasValue
                                        ? new decimal?(sor.Bruttoar.GetValueOrDefault() + sor.Nettoar.GetValueOrDefault() * -0.27M)
                                        : new decimal?(),
                                    Bruttoarhuf = sor.Nettoarhuf.HasValue & sor.Bruttoarhuf.HasValue
                                        ? new decimal?(sor.Bruttoarhuf.GetValueOrDefault() + sor.Nettoarhuf.GetValueOrDefault() * -0.27M)
                                        : new decimal?(),
                                    DiscountDesc = sor.DiscountDesc,
                                    DiscountValue = sor.DiscountValue,
                                    Status = sor.Status
                                });
                            }
                        }

                        // Add only stages the rows in the context. They are written by the
                        // SaveChanges below, and the transaction is committed after that.
                        _context.SaveChanges();
                        dbContextTransaction.Commit();
                    } catch (Exception ex) {
                        // The staged rows are dropped, so no later SaveChanges writes them outside
                        // the transaction.
                        foreach (var entry in _context.ChangeTracker.Entries<Ixnenex.Model.BeolvSzlaTetelKieg>().Where(x => x.State == EntityState.Added).ToList())
                            entry.State = EntityState.Detached;
                        // The exception text is appended to the message shown before the rollback.
                        // Only the supplementary rows are undone; the codes saved earlier and the
                        // setting update remain.
                        CustomMessageBox.ShowOK("A fordított adózású számlák adatait nem tudtam összeállítani a következő miatt: " + ex.Message, "", "Rendben");
                        dbContextTransaction.Rollback();
                    }
                }
            }
        }

        /// <summary>
        /// The event arguments are not used; ExcelNyomtatas does the whole export.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e) {
            ExcelNyomtatas();
        }
    }
}
