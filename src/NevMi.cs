/*
 * Pairs partner names read from the pk column of adatx with seller names read from BeolvSzamlak,
 * then rewrites the KapcsPartner table from the pairs. Both name lists are cleaned in SQL and in
 * memory. They are then matched in stages: a hard-coded special case, an exact join on a shortened
 * lowercase key, and a per-name cascade of prefix, word and containment tests. Each stage removes
 * what it paired from the working lists, so later stages see only leftovers. Accepted pairs and
 * ambiguous candidate sets are written, deduplicated, after unflagged rows are deleted; a
 * SOUNDEX-based pass then drops dissimilar new pairs unless one name contains the other.
 */
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixnenex
{
    public static class NevMi
    {
        /// <summary>
        /// Runs the whole pipeline in one call with no parameters or return value; its result is
        /// the state of KapcsPartner. Every pair it writes holds the BeolvSzamlak-side name in nev1
        /// and the adatx raw name in nev2.
        /// </summary>
        public static void MestersegesIntellOsszeallitas()
        {
            // One context serves every query, both deletes and both SaveChanges calls, and is
            // disposed only at the end.
            Context ctx = new Context(Felvitel_Cegek.Connstring);

            // Each entry holds a cleaned name in nev1, used for matching, and the raw column value
            // in nev2, which is what ends up in KapcsPartner.
            List<Ixnenex.Partnevek> nevek_konyv = new List<Ixnenex.Partnevek>();
            List<Ixnenex.Partnevek> nevek_szamla = new List<Ixnenex.Partnevek>();
            // Candidates collected for the current adatx name; cleared after each name, including
            // before each continue.
            List<Ixnenex.Partnevek> part_gyujt = new List<Ixnenex.Partnevek>();
            // part_nm receives pairs accepted as one-to-one, and pt_kapc receives every candidate
            // when one adatx name yields several; both are written to KapcsPartner.
            List<Ixnenex.Partnevek> part_nm = new List<Ixnenex.Partnevek>();
            List<Ixnenex.Partnevek> part_nm_nincs = new List<Ixnenex.Partnevek>();
            List<Ixnenex.Partnevek> pt_kapc = new List<Ixnenex.Partnevek>();
            List<Ixnenex.Partnevek> pt_not_found = new List<Ixnenex.Partnevek>();

            // Set when a branch has settled the current name, so the exhaustive scan is skipped;
            // reset at the bottom of each iteration.
            Boolean talalt = false;

            // SQL strips double quotes, apostrophes and leading spaces, drops null, empty and
            // one-character values, groups so each raw value appears once, and sorts by the
            // cleaned name.
            nevek_konyv = ctx.Database.SqlQuery<Ixnenex.Partnevek>
                (@"SELECT LTRIM(REPLACE(REPLACE(pk,'""',''),'''','')) nev1, pk nev2 FROM [dbo].[adatx] group by pk having pk is not null and pk <> '' and LEN(pk)>1  order by LTRIM(REPLACE(REPLACE(pk,'""',''),'''',''))")
                .ToList();

            // Only names containing the full fragment are touched; the chained Replace removes the
            // longest form first, so '&quotABC &quDEF' becomes 'ABC DEF', and any remaining
            // ampersand is dropped.
            foreach (Ixnenex.Partnevek p in nevek_konyv.Where(x => x.nev1.Contains("&quot")).ToList())
            {
                p.nev1 = p.nev1.Replace("&quot", "").Replace("&quo", "").Replace("&qu", "").Replace("&q", "").Replace("&", "").TrimStart();
            }

            // Same quote stripping, plus removal of &QUOT; and decoding of &AMP;, and a fixed long
            // phrase becomes 'KFT'; the explicit CI_AI collation makes that one replacement case-
            // and accent-insensitive. Unlike the adatx query, null is the only value excluded.
            nevek_szamla = ctx.Database.SqlQuery<Ixnenex.Partnevek>
                (@"SELECT LTRIM(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(EladoNev,'""',''),'''',''),'&QUOT;',''),'&AMP;','&'),'KORLÁTOLT FELELŐSSÉGŰ TÁRSASÁG' COLLATE SQL_Latin1_General_Cp850_CI_AI,'KFT')) nev1, EladoNev nev2 FROM BeolvSzamlak group by EladoNev having EladoNev is not null order by LTRIM(REPLACE(REPLACE(EladoNev,'""',''),'''',''))")
                .ToList();

            // Folding table applied one character at a time on both sides before the word-based
            // matching, mapping a few accented vowels to another form.
            var pts = new Dictionary<string, string>
                {
                    { "í", "i" },
                    { "ő", "ö" },
                    { "ű", "ü" },
                    { "ú", "u" },
                    { "õ", "ö" }
                    };

            // Special case: the first adatx name that, lowercased and without spaces, contains a
            // hard-coded token is paired with three hard-coded spellings and taken out of further
            // matching.
            var molnyrt = nevek_konyv.Where(x => x.nev1.ToLower().Replace(" ", "").Contains("molnyrt")).FirstOrDefault();
            if (molnyrt != null)
            {
                part_gyujt.Add(new Ixnenex.Partnevek { nev1 = "MOL NYRT", nev2 = molnyrt.nev2 });
                part_gyujt.Add(new Ixnenex.Partnevek { nev1 = "MOL MAGYAR OLAJ-ÉS GÁZIPARI NYILVÁNOSAN MŰKÖDŐ RÉSZVÉNYTÁRSASÁG", nev2 = molnyrt.nev2 });
                part_gyujt.Add(new Ixnenex.Partnevek { nev1 = "MOL MAGYAR OLAJ- ÉS GÁZIPARI NYILVÁNOSAN MŰKÖDŐ RÉSZVÉNYTÁRSASÁG ÁLTAL KÉPVISELT CSOPORTOS ÁFA", nev2 = molnyrt.nev2 });
                // The three pairs go straight to part_nm; part_gyujt is only reused to remove
                // matching BeolvSzamlak entries and is cleared afterwards so the main loop starts
                // empty.
                part_nm.AddRange(part_gyujt);

                foreach (Ixnenex.Partnevek item in part_gyujt)
                {
                    // Compares the fixed spelling with the cleaned nev1 using ordinal,
                    // case-sensitive equality, so only an exact match is removed.
                    Ixnenex.Partnevek part_remove = nevek_szamla.Where(x => x.nev1 == item.nev1).FirstOrDefault();
                    if (part_remove != null)
                    {
                        nevek_szamla.Remove(part_remove);
                    }
                }

                // Removing the adatx entry makes the exact and fuzzy stages skip it.
                nevek_konyv.Remove(molnyrt);
                part_gyujt.Clear();
            }

            // Exact stage: the adatx key is the lowercase cleaned name without one trailing
            // period; the BeolvSzamlak key is the same for names under 21 characters, otherwise
            // the first 20 lowercase characters. 'Alfa Kft.' keys to 'alfa kft', while a
            // 30-character BeolvSzamlak name can only meet an adatx name whose key is its first 20
            // characters. Intersect returns each common key once.
            var join_keyben = (from part_szla in nevek_konyv.Select(a => (!a.nev1.EndsWith(".")) ? a.nev1.ToLower() : a.nev1.ToLower().Substring(0, a.nev1.Length - 1)).Intersect(nevek_szamla.Select(b => (b.nev1.Length < 21) ? ((!b.nev1.EndsWith(".")) ? b.nev1.ToLower() : b.nev1.ToLower().Substring(0, b.nev1.Length - 1)) : b.nev1.ToLower().Substring(0, 20)))
                               select part_szla).ToList();

            // chk maps each BeolvSzamlak raw name to its shared key by repeating the key
            // expression above; the two expressions must stay identical or the join loses matches.
            var chk = (from part_szla in nevek_szamla
                       join part_join in join_keyben on ((part_szla.nev1.Length<21) ? ((!part_szla.nev1.EndsWith(".")) ? part_szla.nev1.ToLower() : part_szla.nev1.ToLower().Substring(0, part_szla.nev1.Length - 1)) : part_szla.nev1.ToLower().Substring(0, 20)) equals part_join
                       select new Ixnenex.Partnevek { nev1 = part_szla.nev2, nev2 = part_join }).ToList();

            // oke maps each shared key to the adatx raw names that produced it.
            var oke = (from part_kv in nevek_konyv
                       join part_join in join_keyben on (!part_kv.nev1.EndsWith(".")) ? part_kv.nev1.ToLower() : part_kv.nev1.ToLower().Substring(0, part_kv.nev1.Length - 1) equals part_join
                       select new Ixnenex.Partnevek { nev1 = part_join, nev2 = part_kv.nev2 }).ToList();

            // Joining on the key yields raw-to-raw pairs; when several names on either side share
            // one key, each combination becomes its own pair.
            var ez = (from szla_kapcs in chk
                      join kv_kapcs in oke on szla_kapcs.nev2 equals kv_kapcs.nev1
                      select new Ixnenex.Partnevek { nev1 = szla_kapcs.nev1, nev2 = kv_kapcs.nev2 }).ToList();

            part_nm.AddRange(ez);

            // Matched names leave both working lists so the fuzzy stages cannot pair them again;
            // removal is by raw name, one entry per matched item.
            foreach (Ixnenex.Partnevek item in chk)
            {
                Ixnenex.Partnevek part_remove = nevek_szamla.Where(x => x.nev2 == item.nev1).FirstOrDefault();
                if (part_remove != null)
                {
                    nevek_szamla.Remove(part_remove);
                }
            }

            foreach (Ixnenex.Partnevek item in oke)
            {
                Ixnenex.Partnevek part_remove = nevek_konyv.Where(x => x.nev2 == item.nev2).FirstOrDefault();
                if (part_remove != null)
                {
                    nevek_konyv.Remove(part_remove);
                }
            }

            // Fuzzy stage, one adatx name at a time. The name is lowercased and folded through
            // pts, and the result is written back into the entry, so later tests see the folded
            // form.
            foreach (Ixnenex.Partnevek item_konyv in nevek_konyv)
            {
                string s = "";
                item_konyv.nev1 = item_konyv.nev1.ToLower();
                for (int i = 0; i < item_konyv.nev1.Length; i++)
                {
                    char c = item_konyv.nev1[i];
                    if (pts.ContainsKey(c.ToString()))
                    {
                        s += pts[c.ToString()];
                    }
                    else
                    {
                        s += c.ToString();
                    }
                }
                item_konyv.nev1 = s;
                // Words split on single spaces; the first word drives most tests. szamlalo_konyv
                // counts adatx names starting with it, case-insensitively, and includes the
                // current name, so 1 means the first word is unique among adatx names.
                string[] tagok_konyv = item_konyv.nev1.Split(' ');
                int szamlalo_konyv = nevek_konyv.Where(n => n.nev1.StartsWith(tagok_konyv[0], true, System.Globalization.CultureInfo.InvariantCulture)).Count();
                var lista_konyv = nevek_konyv.Where(n => n.nev1.StartsWith(tagok_konyv[0], true, System.Globalization.CultureInfo.InvariantCulture)).ToList();
                // Holds BeolvSzamlak names containing the whole current name once both are
                // squeezed: periods, hyphens and spaces removed and a few accented letters
                // flattened. 'alfa-beta kft' squeezes to 'alfabetakft' and matches 'ALFA BETA
                // KFT.'.
                var egy_szama = nevek_szamla.Where(x => x.nev1.Replace(".", "").Replace("-", "").Replace(" ", "").Replace("õ", "o").Replace("ő", "o").Replace("ű", "u").ToLower().Contains(item_konyv.nev1.Replace(".", "").Replace("-", "").Replace(" ", "").Replace("õ", "o").Replace("ő", "o").Replace("ű", "u"))).ToList();

                // Unique adatx first word: if several BeolvSzamlak names start with it and it is
                // longer than three characters, all of them become candidates.
                if (szamlalo_konyv == 1)
                {
                    int szamlalo2 = nevek_szamla.Where(n => n.nev1.StartsWith(tagok_konyv[0], true, System.Globalization.CultureInfo.InvariantCulture)).Count();

                    if (szamlalo2 > 1 && tagok_konyv[0].Length>3)
                    {
                        var x = nevek_szamla.Where(n => n.nev1.StartsWith(tagok_konyv[0], true, System.Globalization.CultureInfo.InvariantCulture)).ToList();
                        foreach (Ixnenex.Partnevek item in x)
                        {
                            part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                        }

                        if(x.Count() > 0)
                        {
                            // All candidates are accepted into part_nm, but only the first
                            // candidate's BeolvSzamlak entry is removed; continue skips the
                            // bookkeeping at the bottom, so the list is cleared here.
                            part_nm.AddRange(part_gyujt);

                            Ixnenex.Partnevek part_remove2 = nevek_szamla.SingleOrDefault(r => (r.nev2 == part_gyujt[0].nev1));
                            if (part_remove2 != null)
                            {
                                nevek_szamla.Remove(part_remove2);
                            }

                            part_gyujt.Clear();
                            continue;
                        }
                    }

                    // Exactly one BeolvSzamlak name starts with the word: accept every containment
                    // match instead. With no containment match, or when the test above did not
                    // apply, control reaches the exhaustive scan because talalt is still false.
                    if (szamlalo2 == 1)
                    {
                        foreach (Ixnenex.Partnevek item in egy_szama)
                        {
                            part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                        }

                        if (egy_szama.Count() > 0)
                        {
                            part_nm.AddRange(part_gyujt);

                            Ixnenex.Partnevek part_remove2 = nevek_szamla.SingleOrDefault(r => (r.nev2 == part_gyujt[0].nev1));
                            if (part_remove2 != null)
                            {
                                nevek_szamla.Remove(part_remove2);
                            }
                            part_gyujt.Clear();
                            continue;
                        }
                    }
                }
                else if(egy_szama.Count() == 1)
                {
                    // Shared first word but exactly one containment match: it is taken, talalt
                    // skips the exhaustive scan, and the bottom bookkeeping accepts it as a single
                    // pair.
                    foreach (Ixnenex.Partnevek item in egy_szama)
                    {
                        part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                        talalt = true;
                    }
                }
                else
                {
                    // Zero or several containment matches: BeolvSzamlak names containing the first
                    // word (case-sensitive Contains) must contain both of the first two words. For
                    // a multi-word name talalt is set once any such name is seen, even without a
                    // match, skipping the scan; single-word names fall through to it.
                    foreach (Ixnenex.Partnevek item in nevek_szamla.Where(x => x.nev1.Contains(tagok_konyv[0])).ToList())
                    {
                        if (tagok_konyv.Length > 1)
                        {
                            if (item.nev1.ToLower().IndexOf(tagok_konyv[0].ToLower(), StringComparison.CurrentCultureIgnoreCase) > -1 && item.nev1.ToLower().IndexOf(tagok_konyv[1].ToLower(), StringComparison.CurrentCultureIgnoreCase) > -1)
                            {
                                part_gyujt.Add(new Ixnenex.Partnevek{ nev1 = item.nev2, nev2 = item_konyv.nev2});
                            }
                            talalt = true;
                        }
                    }
                }

                if (!talalt)
                {
                    // Exhaustive scan over the remaining BeolvSzamlak names in SQL sort order;
                    // candidates accumulate across entries, so several hits make the name
                    // ambiguous. Each visited name is lowercased and folded in place, and the
                    // change persists for later adatx names.
                    foreach (Ixnenex.Partnevek item in nevek_szamla)
                    {
                        int szamlalo2 = 0;
                        s = "";
                        item.nev1 = item.nev1.ToLower();
                        for (int i = 0; i < item.nev1.Length; i++)
                        {
                            char c = item.nev1[i];
                            if (pts.ContainsKey(c.ToString()))
                            {
                                s += pts[c.ToString()];
                            }
                            else
                            {
                                s += c.ToString();
                            }
                        }
                        item.nev1 = s;

                        string[] tagok = item.nev1.Split(' ');
                        // szamlalo2 counts BeolvSzamlak names sharing this name's first word,
                        // itself included, and stays 0 for a one-character first word. A squeezed
                        // containment hit collects every containment match across the list and
                        // ends the scan.
                        if (tagok[0].Length > 1)
                        {
                            szamlalo2 = nevek_szamla.Where(n => n.nev1.StartsWith(tagok[0], true, System.Globalization.CultureInfo.InvariantCulture)).Count();

                            if (item.nev1.Replace(".", "").Replace("-", "").Replace("õ", "o").Replace("ő", "o").Replace("ű", "u").Replace(" ", "").ToLower().Contains(item_konyv.nev1.Replace(".", "").Replace("-", "").Replace("õ", "o").Replace("ő", "o").Replace("ű", "u").Replace(" ", "")))
                            {
                                foreach (Ixnenex.Partnevek item3 in nevek_szamla.Where(x => x.nev1.Replace(".", "").Replace("-", "").Replace("õ", "o").Replace("ő", "o").Replace("ű", "u").Replace(" ", "").ToLower().Contains(item_konyv.nev1.Replace(".", "").Replace("-", "").Replace("õ", "o").Replace("ő", "o").Replace("ű", "u").Replace(" ", ""))).ToList())
                                {
                                    part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item3.nev2, nev2 = item_konyv.nev2 });
                                }
                                break;
                            }
                        }
                        // The scan stops at the first BeolvSzamlak name whose two-character
                        // prefix, hyphens removed, sorts after the adatx name's. Both prefixes
                        // pass through an ISO-8859-8 encode and a UTF-8 decode before a
                        // culture-sensitive String.Compare. For adatx 'beta kft', a name starting
                        // 'ba' continues and one starting 'ca' stops.
                        if (item.nev1 != "-" && item_konyv.nev1 != "-" && item.nev1.Replace("-", "").Length > 1)
                        {
                            var a = System.Text.Encoding.GetEncoding("ISO-8859-8").GetBytes(item.nev1.Replace("-", "").ToLower().Substring(0, 2));

                            var b = System.Text.Encoding.GetEncoding("ISO-8859-8").GetBytes(item_konyv.nev1.Replace("-", "").ToLower().Substring(0, 2));

                            if (String.Compare(System.Text.Encoding.UTF8.GetString(a), (System.Text.Encoding.UTF8.GetString(b))) > 0)
                                break;
                        }

                        // BeolvSzamlak first word shared by fewer than two names. With a unique
                        // adatx first word: a one-character first word needs a longer second word
                        // too, else space-free containment of the whole adatx name; a longer first
                        // word need only appear with hyphens and spaces removed.
                        if (szamlalo2 < 2)
                        {

                            if (szamlalo_konyv == 1)
                            {
                                if (tagok_konyv[0].Length == 1)
                                {
                                    if (tagok_konyv.Length > 1 && tagok_konyv[1].Length > 1)
                                    {
                                        if (item.nev1.ToLower().IndexOf(tagok_konyv[0].ToLower(), StringComparison.CurrentCultureIgnoreCase) > -1 && item.nev1.ToLower().IndexOf(tagok_konyv[1].ToLower(), StringComparison.CurrentCultureIgnoreCase) > -1)
                                        {
                                            part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                                        }
                                    }
                                    else
                                    if (item.nev1.ToLower().Replace(" ", "").Contains(item_konyv.nev1.ToLower().Replace(" ", "")))
                                    {
                                        part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                                    }

                                }
                                else if (item.nev1.ToLower().Replace("-", "").Replace(" ", "").Contains(tagok_konyv[0].ToLower().Replace("-", "")))
                                {
                                    part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                                }
                            }
                            else
                            {
                                // Shared adatx first word, single-word name: a one-character word
                                // needs space-free containment of the name, a longer word plain
                                // containment.
                                if (tagok_konyv.Length == 1)
                                {
                                    if (tagok_konyv[0].Length == 1)
                                    {
                                        if (tagok_konyv.Length > 1 && tagok_konyv[1].Length > 1)
                                        {
                                            if (item.nev1.ToLower().IndexOf(tagok_konyv[0].ToLower(), StringComparison.CurrentCultureIgnoreCase) > -1 && item.nev1.ToLower().IndexOf(tagok_konyv[1].ToLower(), StringComparison.CurrentCultureIgnoreCase) > -1)
                                            {
                                                part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                                            }
                                        }
                                        else
                                        if (item.nev1.ToLower().Replace(" ", "").Contains(item_konyv.nev1.ToLower().Replace(" ", "")))
                                        {
                                            part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                                        }

                                    }
                                    else if (item.nev1.ToLower().Contains(tagok_konyv[0].ToLower()))
                                    {
                                        part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                                    }
                                }

                                // Multi-word adatx name: a one-character first word with a longer
                                // second word requires both, otherwise space-free containment of
                                // the whole name; a longer first word requires both of the first
                                // two words.
                                if (tagok_konyv.Length > 1)
                                {
                                    if (tagok_konyv[0].Length == 1)
                                    {
                                        if (tagok_konyv[1].Length > 1)
                                        {
                                            if (item.nev1.ToLower().IndexOf(tagok_konyv[0].ToLower(), StringComparison.CurrentCultureIgnoreCase) > -1 && item.nev1.ToLower().IndexOf(tagok_konyv[1].ToLower(), StringComparison.CurrentCultureIgnoreCase) > -1)
                                            {
                                                part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                                            }
                                        }
                                        else
                                        if (item.nev1.ToLower().Replace(" ", "").Contains(item_konyv.nev1.ToLower().Replace(" ", "")))
                                        {
                                            part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                                        }

                                    }
                                    else if (item.nev1.ToLower().IndexOf(tagok_konyv[0].ToLower(), StringComparison.CurrentCultureIgnoreCase) > -1 && item.nev1.ToLower().IndexOf(tagok_konyv[1].ToLower(), StringComparison.CurrentCultureIgnoreCase) > -1)
                                    {
                                        part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                                    }

                                }
                            }
                        }
                        else if (tagok_konyv.Length == 1)
                        {
                            // BeolvSzamlak first word shared by two or more names: a single-word
                            // adatx name only needs to be contained.
                            if (item.nev1.Contains(tagok_konyv[0].ToLower()))
                            {
                                part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                            }
                        }
                        else if (!tagok_konyv[1].ToLower().Contains("rt") && !tagok_konyv[1].ToLower().Contains("kft") && !tagok_konyv[1].ToLower().Contains("bt"))
                        {
                            // Multi-word adatx name whose second word contains none of 'rt', 'kft'
                            // or 'bt': both of the first two words must appear.
                            if (item.nev1.IndexOf(tagok_konyv[0].ToLower(), StringComparison.CurrentCultureIgnoreCase) > -1 && item.nev1.IndexOf(tagok_konyv[1].ToLower(), StringComparison.CurrentCultureIgnoreCase) > -1)
                            {
                                part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                            }
                        }
                        else
                            if(item.nev1.IndexOf(tagok_konyv[0].ToLower(), StringComparison.CurrentCultureIgnoreCase) > -1)
                        {
                            // Second word contains 'rt', 'kft' or 'bt': the first word alone
                            // suffices, so 'alfa kft' matches any name containing 'alfa'.
                            part_gyujt.Add(new Ixnenex.Partnevek { nev1 = item.nev2, nev2 = item_konyv.nev2 });
                        }
                    }
                }

                // No candidate: the folded adatx name is recorded in pt_not_found and nothing is
                // written for it.
                if (part_gyujt.Count == 0)
                {
                    pt_not_found.Add(new Ixnenex.Partnevek { nev1 = item_konyv.nev1 });
                }

                // Exactly one candidate is accepted and its BeolvSzamlak entry removed;
                // SingleOrDefault relies on raw names being distinct, which the GROUP BY on
                // EladoNev provides.
                if (part_gyujt.Count == 1)
                {
                        part_nm.AddRange(part_gyujt);

                        Ixnenex.Partnevek part_remove2 = nevek_szamla.SingleOrDefault(r => (r.nev2 == part_gyujt[0].nev1));
                        if (part_remove2 != null)
                        {
                            nevek_szamla.Remove(part_remove2);
                        }
                }

                // Several candidates go to pt_kapc unresolved, and all leave the BeolvSzamlak list
                // so no later adatx name can claim them.
                if (part_gyujt.Count > 1)
                {
                        pt_kapc.AddRange(part_gyujt);

                        foreach (Ixnenex.Partnevek item in part_gyujt)
                        {
                            Ixnenex.Partnevek x = nevek_szamla.Where(r => (r.nev2 == item.nev1)).FirstOrDefault();

                            if (x != null)
                            {
                                nevek_szamla.Remove(x);
                            }
                        }
                }

                // Reset per-name state; the continue paths above clear part_gyujt themselves.
                part_gyujt.Clear();
                talalt = false;
            }

            // Rows with flag 1 survive; every other row is rebuilt from this run.
            ctx.Database.ExecuteSqlCommand("DELETE FROM [dbo].[KapcsPartner] where flag is null or flag <> 1");

            var kapcspartner = new List<KapcsPartner>();
            foreach (Ixnenex.Partnevek p in part_nm)
            {
                kapcspartner.Add(new KapcsPartner() { nev1 = p.nev1, nev2 = p.nev2 });
            }
            foreach (Ixnenex.Partnevek p in pt_kapc)
            {
                kapcspartner.Add(new KapcsPartner() { nev1 = p.nev1, nev2 = p.nev2 });
            }

            // Groups by both names so each pair is inserted once.
            var kp = from c in kapcspartner
                     group c by new { c.nev1, c.nev2 } into gcs
                     select new KapcsPartner { nev1 = gcs.Key.nev1, nev2 = gcs.Key.nev2 };

            // AddRange enumerates the deferred kp query here, so clearing kapcspartner afterwards
            // is safe to do and lets the list hold only rescued rows below.
            ctx.KapcsPartner.AddRange(kp);
            kapcspartner.Clear();
            ctx.SaveChanges();

            // Fetches unflagged pairs whose names, quotes and apostrophes stripped, have a
            // DIFFERENCE below 4, meaning their four-character SOUNDEX codes differ in at least
            // one position.
            part_nm_nincs = ctx.Database.SqlQuery<Ixnenex.Partnevek>
                (@"SELECT nev1,nev2 FROM [dbo].[KapcsPartner]
            where flag is null and DIFFERENCE(LTRIM(REPLACE(REPLACE(REPLACE(nev1,'""',''),'&quot;',''),'''','')),LTRIM(REPLACE(REPLACE(REPLACE(nev2,'""',''),'&quot',''),'''',''))) < 4")
                .ToList();

            // Same condition as the select above, so the fetched rows are the ones deleted; the
            // two statements must be kept in step.
            ctx.Database.ExecuteSqlCommand
                (@"Delete FROM [dbo].[KapcsPartner] where flag is null and DIFFERENCE(LTRIM(REPLACE(REPLACE(REPLACE(nev1,'""',''),'&quot;',''),'''','')),LTRIM(REPLACE(REPLACE(REPLACE(nev2,'""',''),'&quot',''),'''',''))) < 4");

            // A removed pair returns only when nev1 contains nev2 after lowercasing and stripping
            // quotes, apostrophes, periods, spaces and hyphens: 'Alfa Beta Kft.' against
            // 'alfa-beta' gives 'alfabetakft' containing 'alfabeta'.
            foreach (Ixnenex.Partnevek p in part_nm_nincs)
            {
                if(p.nev1.ToLower().Replace("\"", "").Replace("'", "").Replace(".", "").Replace(" ", "").Replace("-", "").Contains(p.nev2.ToLower().Replace("\"", "").Replace("'", "").Replace(".", "").Replace(" ", "").Replace("-","").Replace("&quot","")))
                {
                    kapcspartner.Add(new KapcsPartner() { nev1 = p.nev1, nev2 = p.nev2 });
                }
            }

            // Rescued pairs are inserted as new rows.
            ctx.KapcsPartner.AddRange(kapcspartner);
            ctx.SaveChanges();
            ctx.Dispose();

            // Runs after the context is disposed, as the final step.
            KapcsPartnerLista.DevizaAlapuOsszeallitas();
        }
    }
}
