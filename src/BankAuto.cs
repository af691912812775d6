/*
 * Posts bank rows that have no voucher yet as double-entry vouchers, using the rules in
 * TudasBankkonyveles. AutomatikusKonyveles builds three candidate lists by joining bank rows to
 * rule rows: by partner account, by transaction type plus partner name, and, through raw SQL, by
 * transaction type alone for rows with no account and no name. It hands each list to Konyveles in
 * that order. For each row, Konyveles creates one Bizonylat and its Tetel lines inside its own
 * transaction, then writes the voucher id back onto the bank row. AutomatikusKonyveles must run
 * first, because it stores the context that Konyveles and the lookup helpers use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using Ixnenex.Model;



namespace Ixnenex
{
    public class BankAuto
    {
        /// <summary>
        /// Stays null until AutomatikusKonyveles assigns it; every other method here reads it.
        /// </summary>
        private Context _context;
        /// <summary>
        /// Entry point: stores the given context, then builds and posts the three candidate sets.
        /// </summary>
        public void AutomatikusKonyveles(Context _context)
        {
            this._context = _context;

            _context.Bank.Load();
            _context.TudasBankkonyveles.Load();

            // First set: unposted rows (BizonylatId 0) with both partner account and name,
            // excluding the "NEMT" label, matched on account, name, own bank account and
            // direction. A bank row that matches two rules appears twice; after the first posting
            // Konyveles skips the second copy.
            var bank_szerint = _context.Bank.Where(b => b.BizonylatId == 0 && b.PSzamla !="" && b.PNeve != "" && b.BankCimke != "NEMT")
               .Join(_context.TudasBankkonyveles,
                  b => new { szla = b.PSzamla, nev = b.PNeve, bszla = b.BankszlaSzam, irany = b.Irany },
                  t => new { szla = t.partnerszlaszam, nev = t.partnerneve, bszla = t.TBankSzla, irany = t.TIrany },
                  (b, t) => new SegedBank
                  {
                      BankId = b.BankId,
                      Datum = b.Datum,
                      Tipus = b.Tipus,
                      Kozlemeny = b.Kozlemeny,
                      DevizaNem = b.DevizaNem,
                      PSzamla = b.PSzamla,
                      PNeve = b.PNeve,
                      Tartozik = b.Tartozik,
                      Kovetel = b.Kovetel,
                      BankCimke = b.BankCimke,
                      kontir = t.kontir,
                   });

            // Second set: rows with an empty partner account but a name. The row's Tipus takes the
            // account's place and is compared with the rule's tranzakciotipus.
            var bank = _context.Bank.Where(b => b.BizonylatId == 0 && b.PSzamla == "" && b.PNeve != "" && b.BankCimke != "NEMT")
                .Join(_context.TudasBankkonyveles,
                 b => new { szla = b.Tipus, nev = b.PNeve, bszla = b.BankszlaSzam, irany = b.Irany },
                 t => new { szla = t.tranzakciotipus, nev = t.partnerneve, bszla = t.TBankSzla, irany = t.TIrany },
                 (b, t) => new SegedBank
                 {
                     BankId = b.BankId,
                     Datum = b.Datum,
                     Tipus = b.Tipus,
                     Kozlemeny = b.Kozlemeny,
                     DevizaNem = b.DevizaNem,
                     PSzamla = b.PSzamla,
                     PNeve = b.PNeve,
                     Tartozik = b.Tartozik,
                     Kovetel = b.Kovetel,
                     BankCimke = b.BankCimke,
                     kontir = t.kontir,
                 });
            // Third set: runs at once, before any posting, for rows with neither account nor name,
            // using only rules flagged tranzakciojeloles = 1. BankCimke is not selected, so it
            // stays null in these items, and NULL labels are let through explicitly.
            var bank_ben_utalas_tipus = _context.Database.SqlQuery<SegedBank>("select BankId, Datum, Tipus, PSzamla, PNeve, Kozlemeny, DevizaNem, Tartozik, Kovetel, kontir " +
                "FROM [Bank] AS [t0] INNER JOIN [TudasBankkonyveles] AS [t1] ON ([t0].[Tipus] = [t1].[Tranzakciotipus]) " +
                "AND ([t0].[BankszlaSzam] = [t1].[TBankSzla])  AND ([t0].[Irany] = [t1].[TIrany]) " +
                "WHERE ([t0].[BizonylatId] = 0 ) " +
                "AND ([t0].[PSzamla] = '') AND ([t0].[PNeve] = '') AND ([t1].tranzakciojeloles = 1) " +
                "AND ([t0].[BankCimke] IS NULL OR  [t0].[BankCimke] <> 'NEMT')").ToList();

            // The three sets are posted in this order. A row is marked with its voucher id once
            // posted; a row already posted by an earlier set is not removed from the later lists,
            // but Konyveles skips it.
            Konyveles(bank_szerint.ToList());
            // This query is deferred, so ToList runs it here, after the first set has been saved,
            // and its BizonylatId == 0 filter already sees those postings.
            Konyveles(bank.ToList());
            // Unlike the other two, this list was read before anything was posted.
            Konyveles(bank_ben_utalas_tipus.ToList());
        }

        /// <summary>
        /// Scratch buffer for the current voucher's lines. It is cleared before and after each row
        /// so nothing leaks into the next voucher.
        /// </summary>
        private List<Tetel> teteldata = new List<Tetel>();
        
        /// <summary>
        /// Posts each item in its own transaction. A failing item is rolled back and recorded, and
        /// the loop goes on with the next one.
        /// </summary>
        private void Konyveles(List<SegedBank> Tetelek)
        {
            _context.Bank.Load();
            _context.FokonyviSzamlak.Load();
            _context.Partner.Load();
            _context.TudasBankkonyveles.Load();

            foreach (SegedBank item in Tetelek)
            {
                // Checks the tracked entities, not the database. BizonylatId set during this run
                // counts, so duplicate join rows and rows posted by an earlier set are skipped.
                if (_context.Bank.Local.Any(b => b.BankId == item.BankId && b.BizonylatId != 0))
                {
                    continue;
                }
                using (var transaction = _context.Database.BeginTransaction())
                {
                    try
                    {
                        // The rule text is split on single spaces, and the account numbers are
                        // taken from words 1 and 3. For example, "a 384 b 455" gives 384 as the
                        // first account and 455 as the second. With fewer than four words an index
                        // exception is thrown, caught below, and the row stays unposted.
                        string[] kontirozas_tomb = item.kontir.Split(' ');

                        string elso_szla = kontirozas_tomb[1];
                        string masodik_szla = kontirozas_tomb[3];

                        // If an account number is not found the result is null, and the
                        // two-character prefix test then throws, so the row is rolled back.
                        // Deleted accounts are not filtered out here, unlike in
                        // FokonyviSzamIdKikereses.
                        var fokonyviSzamlaElso = _context.FokonyviSzamlak.Where(x => x.Fokszam == elso_szla).FirstOrDefault();
                        var fokonyviSzamlaMasodik = _context.FokonyviSzamlak.Where(x => x.Fokszam == masodik_szla).FirstOrDefault();

                        string iktatoSzam = "";
                        // A string maximum over all "B" journal numbers, so the year prefix
                        // decides first and the counter carries on from the highest number of any
                        // year.
                        string utolso = _context.Bizonylat.Where(c => c.NaploTipus == "B").Max(c => c.IktatoSzam);
                        if (string.IsNullOrEmpty(utolso))
                        {
                            // With no earlier number this yields "B", the two-digit current year,
                            // "-" and "00001".
                            iktatoSzam = "B" + DateTime.Now.Year.ToString().Substring(2) + "-" + 0.ToString().PadLeft(4, '0') + "1";
                        }
                        else
                        {
                            // Substring(4) drops the "B", the year and the dash. For example,
                            // "B24-00042" becomes "42", and the new number is 43 padded to five
                            // digits after the current year's prefix. An all-zero counter leaves
                            // an empty string, and int.Parse throws on it.
                            utolso = utolso.Substring(4).TrimStart('0');
                            iktatoSzam = "B" + DateTime.Now.Year.ToString().Substring(2) + "-" + (int.Parse(utolso) + 1).ToString().PadLeft(5, '0');
                        }

                        
                        int? partnerId = null;
                        string partnerNev = "";
                        
                        string penzugyi_szla = "";
                        // The partner is looked up by the account when there is one, otherwise by
                        // the name, against either bank field of the partner.
                        if (!string.IsNullOrEmpty(item.PSzamla))
                        {
                            penzugyi_szla = item.PSzamla;
                        }
                        else
                        {
                            penzugyi_szla = item.PNeve;
                        }

                        //ha valamelyik szla 45,31,35, akkor partner szükséges
                        if (fokonyviSzamlaElso.Fokszam.Substring(0, 2) == "45" || fokonyviSzamlaElso.Fokszam.Substring(0, 2) == "31" || fokonyviSzamlaElso.Fokszam.Substring(0, 2) == "35" ||
                            fokonyviSzamlaMasodik.Fokszam.Substring(0, 2) == "45" || fokonyviSzamlaMasodik.Fokszam.Substring(0, 2) == "31" || fokonyviSzamlaMasodik.Fokszam.Substring(0, 2) == "35")
                        {
                            // The first non-deleted partner whose Bank or Bank1 equals the
                            // looked-up value is used.
                            var partner = _context.Partner.Where(x => (x.Bank == penzugyi_szla || x.Bank1 == penzugyi_szla) && x.Torolt != true).FirstOrDefault();
                            if (partner != null)
                            {
                                partnerId = partner.PartnerId;
                                partnerNev = partner.PartnerNev;
                            }
                            else
                            {
                                // The message reaches MainWindow.valasz_a_programozotttol through
                                // the catch below, and only this row is abandoned.
                                throw new Exception(string.Format("Nem ismertem fel a partnert. A Tudástárban " + item.PNeve + " és " + item.PSzamla + " bejegyzéssel szerepel. Kérem távolítsa el ezt a bejegyzést."));
                            }
                        }

                        // Gets an empty string when neither account needs a partner.
                        Ixnenex.Model.Bank bankRekord = _context.Bank.Where(x => x.BankId == item.BankId).FirstOrDefault();
                        bankRekord.KapcsPartner = partnerNev;

                        // The bank id is stored as the voucher number. Trim throws if Tipus or
                        // Kozlemeny is null.
                        Bizonylat bizonylat =
                        new Bizonylat
                        {
                            NaploTipus = "B",
                            BizonylatSzam = item.BankId.ToString(),
                            IktatoSzam = iktatoSzam,
                            PartnerId = partnerId,
                            Kelt = item.Datum,
                            TetelMegnevezese = item.Tipus.Trim() + " " + item.Kozlemeny.Trim(),
                            Devizanem = item.DevizaNem,
                            Rogzito = Felvitel_Cegek.rogzito,
                            RogzitesDatum = DateTime.Now
                        };
                        _context.Bizonylat.Add(bizonylat);
                        // The first save is needed to get the generated BizonylatId for the lines.
                        // It is still inside the transaction, so a rollback undoes it.
                        _context.SaveChanges();
                        // Incremented before the second save, so a later failure on this row still
                        // leaves it counted.
                        MainWindow.bank_tetel_darabszam++;

                        int bizonylat_id = (int)bizonylat.BizonylatId;

                        teteldata.Clear();
                        // Lines are created only when the label is null. A row with any other
                        // label gets a voucher without lines. Both sides carry Tartozik + Kovetel:
                        // for example, 0 and 1500 put 1500 on the first account's debit and on the
                        // second account's credit, with foreign-currency amounts 0.
                        if (item.BankCimke == null)
                        {
                            teteldata.Add(new Tetel
                            {
                                FokszamId = fokonyviSzamlaElso.FokonyviSzamlakId,
                                Tetelmegnev = item.Kozlemeny,
                                Tartozik = item.Tartozik + item.Kovetel,
                                Kovetel = 0,
                                TarozikDev = 0,
                                KovetelDev = 0
                            });
                            teteldata.Add(new Tetel
                            {
                                FokszamId = fokonyviSzamlaMasodik.FokonyviSzamlakId,
                                Tetelmegnev = item.Kozlemeny,
                                Tartozik = 0,
                                Kovetel = item.Tartozik + item.Kovetel,
                                TarozikDev = 0,
                                KovetelDev = 0
                            });
                        }

                        foreach (var tetel in teteldata)
                        {
                            tetel.BizonylatId = bizonylat_id;
                        }
                        _context.Tetel.AddRange(teteldata);

                        // This is the value the skip check reads. First-or-default on Local
                        // returns null, and this line throws, if the row is not tracked.
                        _context.Bank.Local.Where(b => b.BankId == item.BankId).FirstOrDefault().BizonylatId = bizonylat_id;
                        
                        // A DbSet query returns the already-tracked instance, so this is the same
                        // entity that was changed above.
                        var bank_rekord = _context.Bank.Where(x => x.BankId == item.BankId).FirstOrDefault();
                        if (bank_rekord != null) { bank_rekord.BTudFokszam = item.kontir; };

                        // The second save writes the lines and the bank-row changes, and the
                        // commit makes both saves permanent together.
                        _context.SaveChanges();
                        transaction.Commit();

                    }
                    catch (Exception ex)
                    {
                        // Only the latest failure's message is kept; each later failure overwrites
                        // it.
                        MainWindow.valasz_a_programozotttol = ex.Message;
                        transaction.Rollback();
                        // Rollback does not reset the context. Added entities are detached so the
                        // next row's SaveChanges does not insert them again, and modified ones are
                        // reloaded, which also resets BizonylatId to the stored value.
                        foreach (var entry in _context.ChangeTracker.Entries().ToList())
                        {
                            if (entry.State == EntityState.Added)
                            {
                                entry.State = EntityState.Detached;
                            }
                            else if (entry.State != EntityState.Unchanged)
                            {
                                entry.Reload();
                            }
                        }
                    }
                    teteldata.Clear();
                }

            }
        }

        /// <summary>
        /// Returns the account number for the id, or null when no account has that id.
        /// </summary>
        private string FokonyviSzamKikereses(int fkszlaid)
        {
            var fokonyviszamlak = _context.FokonyviSzamlak.Where(x => x.FokonyviSzamlakId == fkszlaid).FirstOrDefault();
            if (fokonyviszamlak != null)
            {
                return fokonyviszamlak.Fokszam;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Returns the first VAT return row with that Sorszam, or null.
        /// </summary>
        private AfaBevallasSorok AfaBevSorKikeresese(string sorszam)
        {
            return _context.AfaBevallasSorok.Where(x => x.Sorszam == sorszam).FirstOrDefault();
        }

        /// <summary>
        /// Returns the id of a non-deleted account with that number, or -1 when there is none.
        /// </summary>
        private int FokonyviSzamIdKikereses(string fkszlasz)
        {
            var fokonyviszamlak = _context.FokonyviSzamlak.Where(x => x.Fokszam == fkszlasz && x.Torolt != true).FirstOrDefault();
            if (fokonyviszamlak != null)
            {
                return fokonyviszamlak.FokonyviSzamlakId;
            }
            else
            {
                return -1;
            }
        }
    }
}
