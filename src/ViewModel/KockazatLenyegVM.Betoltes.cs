/*
 * Loads risk records for the current year together with the balance lines they are joined to, and
 * marks which risks have a balance above a threshold. The threshold is read first from saved
 * question rows in File_mentes. If no row holds a non-zero value, the method throws before any
 * risk query runs. Risks are inner-joined to MentettMerleg rows of type "2" for
 * MainWindow.aktualYear and grouped back to one entry per risk. Either every joined risk is
 * returned with a flag, or only the risks above the threshold are kept. Each result is then
 * rebuilt in memory as a File_kockazat whose stored rating codes are normalised.
 */
using Ixnenex.Model;
using System;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Ixnenex.ViewModel
{
    partial class KockazatLenyegVM : System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// With kapott_lenyeg_feletti false, the result holds every risk that has at least one
        /// matching balance row, each with LenyegFeletti "true" or "false". With it true, the
        /// result holds only the risks that would have been flagged "true", so it is the matching
        /// subset of the false case.
        /// </summary>
        public async Task<ObservableCollection<File_kockazat>> File_kockazatok(bool kapott_lenyeg_feletti)
        {
            // Each branch assigns this before the using block closes. The collection only holds
            // objects that are already materialised, so it stays usable after the context is
            // disposed.
            ObservableCollection<File_kockazat> returnCollection;

            // Both queries and the raw SQL run on this one context. They must finish inside the
            // using block, which is why each is materialised with ToList or ToListAsync before the
            // block ends.
            using (Context context = new Context(Felvitel_Cegek.Connstring))
            {

                // This anonymous object is created with 0 only to fix its shape. The later
                // assignment uses the same property name and type, so it is the same anonymous
                // type and can replace it. The LINQ query below reads its Lenyegesseg property
                // when it compares balances.
                var lenyegesseg = new
                {
                    Lenyegesseg = (decimal?)0
                };

                // Holds the two possible threshold values. A row whose DataQuestion contains
                // "zetes" sets lenyegElozo, and any other matching row sets lenyegElozoRossz. Both
                // start at 0, which the check below treats as "not given".
                decimal lenyegElozo = 0, lenyegElozoRossz = 0;
                // Runs with MunkaProgId -1 and the DataQuestion prefix. The SQL removes NCHAR(160)
                // characters and turns commas into dots, so a stored "1 500,25" with non-breaking
                // spaces arrives as "1500.25". A NULL answer arrives as "0" because of ISNULL.
                var lenyEl = context.Database.SqlQuery<File_mentes>($@"
  Select Id,MunkaProgId,Data,DocType, CAST(ISNULL(Replace(Replace(DataResponse, NCHAR(160),''),',','.'), 0) AS Nvarchar) DataResponse, DataQuestion,IgenValasz,MegjLatszik,Type1,Path,OriginalName,Ext,Kelt From File_mentes 
where MunkaProgId = -1 and DataQuestion like 'Végrehajtási lényegesség értéke%'").ToList();

                // If several rows match, each assignment overwrites the previous one, so the last
                // row of each kind read here is the value that counts.
                foreach (var item in lenyEl)
                {
                    // The test is a plain case-sensitive substring match on DataQuestion. It
                    // decides which of the two variables this row's answer goes into.
                    if (item.DataQuestion.Contains("zetes"))
                    {
                        // An empty answer is skipped and leaves the variable at its current value.
                        // Any text that is still not a plain invariant-culture number, such as one
                        // with ordinary spaces or two dots, makes Decimal.Parse throw, which ends
                        // the whole method.
                        if (!string.IsNullOrEmpty(item.DataResponse))
                            lenyegElozo = Decimal.Parse(item.DataResponse,System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Same parsing rule as above, for the rows without "zetes". The answer is
                        // read with the invariant culture because the SQL has already turned
                        // commas into dots.
                        if (!string.IsNullOrEmpty(item.DataResponse))
                            lenyegElozoRossz = Decimal.Parse(item.DataResponse, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                // Fails only when both values are zero, whether they were missing, empty or parsed
                // as 0. Risk loading never runs without a threshold.
                if (lenyegElozoRossz == 0 && lenyegElozo == 0)
                    throw new Exception("Nincs megadva a lényegesség.");
                // lenyegElozoRossz takes priority whenever it is non-zero. For example, Rossz 0
                // and Elozo 1500 gives 1500, while Rossz 800 and Elozo 1500 gives 800.
                lenyegesseg = new
                {
                    Lenyegesseg = (decimal?)((lenyegElozoRossz != 0 ? lenyegElozoRossz : lenyegElozo))
                };
                // The year is a string and is compared directly against MEvszam in both branches.
                string aktualYear = MainWindow.aktualYear;

                // The false branch computes the flag for each risk inside the query. The true
                // branch first finds the qualifying balance codes with raw SQL and then filters on
                // them.
                if (!kapott_lenyeg_feletti)
                {
                    // The join is inner, so a risk with no MentettMerleg row of type "2" for the
                    // year is left out entirely. Grouping by every risk column including Id gives
                    // one group per risk row. Since Mkod equals MMerlegkod, each group's balance
                    // rows all share one code. LenyegFeletti is "true" if any of those rows has a
                    // non-null balance whose absolute value is strictly greater than the
                    // threshold. For example, with threshold 1500, balances -2000 and 300 give
                    // "true" because 2000 > 1500, and a balance of exactly 1500 alone gives
                    // "false".
                    var kockazatok = await (

                    from fk in context.File_kockazat
                    join mm in context.MentettMerleg on fk.Mkod equals mm.MMerlegkod
                    select new { fk, mm })
                    .Where(x => x.mm.MTipus == "2" && x.mm.MEvszam == aktualYear)
                    .GroupBy(x => new
                    {
                        x.fk.Id,
                        x.fk.Mkod,
                        x.fk.Elof_Leiras,
                        x.fk.Telj_Leiras,
                        x.fk.Pont_Leiras,
                        x.fk.Elhat_Leiras,
                        x.fk.Bes_Leiras,
                        x.fk.Elof_Ered,
                        x.fk.Telj_Ered,
                        x.fk.Pont_Ered,
                        x.fk.Elhat_Ered,
                        x.fk.Bes_Ered,
                        x.fk.Elof_Ellkock,
                        x.fk.Telj_Ellkock,
                        x.fk.Pont_Ellkock,
                        x.fk.Elhat_Ellkock,
                        x.fk.Bes_Ellkock,
                        x.fk.Elof_Lenyeg,
                        x.fk.Telj_Lenyeg,
                        x.fk.Pont_Lenyeg,
                        x.fk.Elhat_Lenyeg,
                        x.fk.Bes_Lenyeg,
                        x.fk.Elof_Kont,
                        x.fk.Telj_Kont,
                        x.fk.Pont_Kont,
                        x.fk.Elhat_Kont,
                        x.fk.Bes_Kont,
                        x.fk.Elof_Vizsg,
                        x.fk.Telj_Vizsg,
                        x.fk.Pont_Vizsg,
                        x.fk.Elhat_Vizsg,
                        x.fk.Bes_Vizsg
                    }).Select(g => new
                    {
                        g.Key.Id,
                        g.Key.Mkod,
                        g.Key.Elof_Leiras,
                        g.Key.Telj_Leiras,
                        g.Key.Pont_Leiras,
                        g.Key.Elhat_Leiras,
                        g.Key.Bes_Leiras,
                        LenyegFeletti = g.Any(x=> x.mm.MEgyenlegE.HasValue && (Math.Abs((decimal)x.mm.MEgyenlegE.Value) > (lenyegesseg.Lenyegesseg))) ? "true" : "false",
                        g.Key.Elof_Ered,
                        g.Key.Telj_Ered,
                        g.Key.Pont_Ered,
                        g.Key.Elhat_Ered,
                        g.Key.Bes_Ered,
                        g.Key.Elof_Ellkock,
                        g.Key.Telj_Ellkock,
                        g.Key.Pont_Ellkock,
                        g.Key.Elhat_Ellkock,
                        g.Key.Bes_Ellkock,

                        g.Key.Elof_Lenyeg,
                        g.Key.Telj_Lenyeg,
                        g.Key.Pont_Lenyeg,
                        g.Key.Elhat_Lenyeg,
                        g.Key.Bes_Lenyeg,
                        g.Key.Elof_Kont,
                        g.Key.Telj_Kont,
                        g.Key.Pont_Kont,
                        g.Key.Elhat_Kont,
                        g.Key.Bes_Kont,
                        g.Key.Elof_Vizsg,
                        g.Key.Telj_Vizsg,
                        g.Key.Pont_Vizsg,
                        g.Key.Elhat_Vizsg,
                        g.Key.Bes_Vizsg,
                        MentettMerleg = g.Select(mm => new
                        {
                            MMerlegkod = mm.mm.MMerlegkod,
                            MMerlegSorNev = mm.mm.MMerlegSorNev,
                            MEgyenlegE = mm.mm.MEgyenlegE,
                        }).ToList()
                    }).ToListAsync();
                    // This mapping runs in memory after ToListAsync, so string.IsNullOrEmpty is
                    // evaluated in .NET rather than translated to SQL. For Ered and Ellkock, codes
                    // 0, 1 and 2 are kept. A 3 becomes 0 when the same prefix's Leiras is
                    // non-empty. Every other value, including 3 with an empty Leiras or a stray 5,
                    // becomes 3. A Lenyeg of 3 is replaced by that prefix's mapped Ered value, and
                    // any other Lenyeg is kept as stored. For example, Elof_Lenyeg 3 with
                    // Elof_Ered 3 and Elof_Leiras "x" yields 0.
                    returnCollection = new ObservableCollection<File_kockazat>(kockazatok.Select(r => new File_kockazat
                    {
                        Id = r.Id,
                        Mkod = r.Mkod,
                        Elof_Leiras = r.Elof_Leiras,
                        Telj_Leiras = r.Telj_Leiras,
                        Pont_Leiras = r.Pont_Leiras,
                        Elhat_Leiras = r.Elhat_Leiras,
                        Bes_Leiras = r.Bes_Leiras,
                        LenyegFeletti = r.LenyegFeletti,
                        Elof_Ered = r.Elof_Ered == 0 ? (byte)0 : r.Elof_Ered == 1 ? (byte)1 : r.Elof_Ered == 2 ? (byte)2 : r.Elof_Ered == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0 : (byte)3,
                        Telj_Ered = r.Telj_Ered == 0 ? (byte)0 : r.Telj_Ered == 1 ? (byte)1 : r.Telj_Ered == 2 ? (byte)2 : r.Telj_Ered == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0 : (byte)3,
                        Pont_Ered = r.Pont_Ered == 0 ? (byte)0 : r.Pont_Ered == 1 ? (byte)1 : r.Pont_Ered == 2 ? (byte)2 : r.Pont_Ered == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0 : (byte)3,
                        Elhat_Ered = r.Elhat_Ered == 0 ? (byte)0 : r.Elhat_Ered == 1 ? (byte)1 : r.Elhat_Ered == 2 ? (byte)2 : r.Elhat_Ered == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0 : (byte)3,
                        Bes_Ered = r.Bes_Ered == 0 ? (byte)0 : r.Bes_Ered == 1 ? (byte)1 : r.Bes_Ered == 2 ? (byte)2 : r.Bes_Ered == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0 : (byte)3,
                        Elof_Ellkock = r.Elof_Ellkock == 0 ? (byte)0 : r.Elof_Ellkock == 1 ? (byte)1 : r.Elof_Ellkock == 2 ? (byte)2 : r.Elof_Ellkock == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0 : (byte)3,
                        Telj_Ellkock = r.Telj_Ellkock == 0 ? (byte)0 : r.Telj_Ellkock == 1 ? (byte)1 : r.Telj_Ellkock == 2 ? (byte)2 : r.Telj_Ellkock == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0 : (byte)3,
                        Pont_Ellkock = r.Pont_Ellkock == 0 ? (byte)0 : r.Pont_Ellkock == 1 ? (byte)1 : r.Pont_Ellkock == 2 ? (byte)2 : r.Pont_Ellkock == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0 : (byte)3,
                        Elhat_Ellkock = r.Elhat_Ellkock == 0 ? (byte)0 : r.Elhat_Ellkock == 1 ? (byte)1 : r.Elhat_Ellkock == 2 ? (byte)2 : r.Elhat_Ellkock == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0 : (byte)3,
                        Bes_Ellkock = r.Bes_Ellkock == 0 ? (byte)0 : r.Bes_Ellkock == 1 ? (byte)1 : r.Bes_Ellkock == 2 ? (byte)2 : r.Bes_Ellkock == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0 : (byte)3,

                        Elof_Lenyeg = (r.Elof_Lenyeg == 3) ? (r.Elof_Ered == 0 ? (byte)0 : r.Elof_Ered == 1 ? (byte)1 : r.Elof_Ered == 2 ? (byte)2 : r.Elof_Ered == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0 : (byte)3) : r.Elof_Lenyeg,
                        Telj_Lenyeg = (r.Telj_Lenyeg == 3) ? (r.Telj_Ered == 0 ? (byte)0 : r.Telj_Ered == 1 ? (byte)1 : r.Telj_Ered == 2 ? (byte)2 : r.Telj_Ered == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0 : (byte)3) : r.Telj_Lenyeg,
                        Pont_Lenyeg = (r.Pont_Lenyeg == 3) ? (r.Pont_Ered == 0 ? (byte)0 : r.Pont_Ered == 1 ? (byte)1 : r.Pont_Ered == 2 ? (byte)2 : r.Pont_Ered == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0 : (byte)3) : r.Pont_Lenyeg,
                        Elhat_Lenyeg = (r.Elhat_Lenyeg == 3) ? (r.Elhat_Ered == 0 ? (byte)0 : r.Elhat_Ered == 1 ? (byte)1 : r.Elhat_Ered == 2 ? (byte)2 : r.Elhat_Ered == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0 : (byte)3) : r.Elhat_Lenyeg,
                        Bes_Lenyeg = (r.Bes_Lenyeg == 3) ? (r.Bes_Ered == 0 ? (byte)0 : r.Bes_Ered == 1 ? (byte)1 : r.Bes_Ered == 2 ? (byte)2 : r.Bes_Ered == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0 : (byte)3) : r.Bes_Lenyeg,
                        Elof_Kont = r.Elof_Kont,
                        Telj_Kont = r.Telj_Kont,
                        Pont_Kont = r.Pont_Kont,
                        Elhat_Kont = r.Elhat_Kont,
                        Bes_Kont = r.Bes_Kont,
                        Elof_Vizsg = r.Elof_Vizsg,
                        Telj_Vizsg = r.Telj_Vizsg,
                        Pont_Vizsg = r.Pont_Vizsg,
                        Elhat_Vizsg = r.Elhat_Vizsg,
                        Bes_Vizsg = r.Bes_Vizsg,
                        MentettMerleg = new ObservableCollection<MentettMerleg>(r.MentettMerleg.Select(mm => new MentettMerleg
                        {
                            MMerlegkod = mm.MMerlegkod,
                            MMerlegSorNev = mm.MMerlegSorNev,
                            MEgyenlegE = mm.MEgyenlegE
                        }))

                    }));

                }
                else
                {
                    // Returns each MMerlegkod once, thanks to group by, where at least one type
                    // "2" row for the year has an absolute balance above the threshold. @p0 and
                    // @p1 are filled positionally from aktualYear and the threshold. Rows with a
                    // NULL balance never pass the ABS comparison.
                    var kodok = context.Database.SqlQuery<string>(
                        "Select MMerlegkod From MentettMerleg where MTipus = '2' and MEvszam = @p0 and (ABS(MEgyenlegE) > @p1) group by MMerlegkod",
                        aktualYear, lenyegesseg.Lenyegesseg).ToList();

                    // kodok is an in-memory list, so Contains becomes an IN list in the generated
                    // SQL. Because the filter works per code and not per row, each risk's
                    // MentettMerleg list keeps all of its code's type "2" rows for the year,
                    // including rows below the threshold. Every returned risk is flagged with the
                    // constant "true".
                    var kockazatok = await context.File_kockazat.Join(context.MentettMerleg,
                        fk => fk.Mkod, mm => mm.MMerlegkod,
                        (fk, mm) => new
                        {
                            fk, mm
                        }).Where(x => x.mm.MTipus == "2" && x.mm.MEvszam == aktualYear && kodok.Contains(x.mm.MMerlegkod)).GroupBy(g => new
                        {
                            g.fk.Id,
                            g.fk.Mkod,
                            g.fk.Elof_Leiras,
                            g.fk.Telj_Leiras,
                            g.fk.Pont_Leiras,
                            g.fk.Elhat_Leiras,
                            g.fk.Bes_Leiras,
                            g.fk.Elof_Ered,
                            g.fk.Telj_Ered,
                            g.fk.Pont_Ered,
                            g.fk.Elhat_Ered,
                            g.fk.Bes_Ered,
                            g.fk.Elof_Ellkock,
                            g.fk.Telj_Ellkock,
                            g.fk.Pont_Ellkock,
                            g.fk.Elhat_Ellkock,
                            g.fk.Bes_Ellkock,
                            g.fk.Elof_Lenyeg,
                            g.fk.Telj_Lenyeg,
                            g.fk.Pont_Lenyeg,
                            g.fk.Elhat_Lenyeg,
                            g.fk.Bes_Lenyeg,
                            g.fk.Elof_Kont,
                            g.fk.Telj_Kont,
                            g.fk.Pont_Kont,
                            g.fk.Elhat_Kont,
                            g.fk.Bes_Kont,
                            g.fk.Elof_Vizsg,
                            g.fk.Telj_Vizsg,
                            g.fk.Pont_Vizsg,
                            g.fk.Elhat_Vizsg,
                            g.fk.Bes_Vizsg
                        }).Where(grouped => grouped.Any()).Select(r => new
                        {
                            r.Key.Id,
                            r.Key.Mkod,
                            r.Key.Elof_Leiras,
                            r.Key.Telj_Leiras,
                            r.Key.Pont_Leiras,
                            r.Key.Elhat_Leiras,
                            r.Key.Bes_Leiras,
                            LenyegFeletti = "true",
                            r.Key.Elof_Ered,
                            r.Key.Telj_Ered,
                            r.Key.Pont_Ered,
                            r.Key.Elhat_Ered,
                            r.Key.Bes_Ered,
                            r.Key.Elof_Ellkock,
                            r.Key.Telj_Ellkock,
                            r.Key.Pont_Ellkock,
                            r.Key.Elhat_Ellkock,
                            r.Key.Bes_Ellkock,

                            r.Key.Elof_Lenyeg,
                            r.Key.Telj_Lenyeg,
                            r.Key.Pont_Lenyeg,
                            r.Key.Elhat_Lenyeg,
                            r.Key.Bes_Lenyeg,
                            r.Key.Elof_Kont,
                            r.Key.Telj_Kont,
                            r.Key.Pont_Kont,
                            r.Key.Elhat_Kont,
                            r.Key.Bes_Kont,
                            r.Key.Elof_Vizsg,
                            r.Key.Telj_Vizsg,
                            r.Key.Pont_Vizsg,
                            r.Key.Elhat_Vizsg,
                            r.Key.Bes_Vizsg,
                            MentettMerleg = r.Select(mm => new
                            {
                               MMerlegkod = mm.mm.MMerlegkod,
                               MMerlegSorNev = mm.mm.MMerlegSorNev,
                               MEgyenlegE = mm.mm.MEgyenlegE,
                            }).ToList()
                        }).ToListAsync();

                    // Applies the same in-memory normalisation of Ered, Ellkock and Lenyeg codes
                    // as the other branch. The extra parentheses around the 2-or-3 part do not
                    // change the result, so both branches map a given stored value to the same
                    // code.
                    returnCollection = new ObservableCollection<File_kockazat>(kockazatok.Select(r => new File_kockazat
                    {
                        Id = r.Id,
                        Mkod = r.Mkod,
                        Elof_Leiras = r.Elof_Leiras,
                        Telj_Leiras = r.Telj_Leiras,
                        Pont_Leiras = r.Pont_Leiras,
                        Elhat_Leiras = r.Elhat_Leiras,
                        Bes_Leiras = r.Bes_Leiras,
                        LenyegFeletti = r.LenyegFeletti,
                        Elof_Ered = r.Elof_Ered == 0 ? (byte)0 : r.Elof_Ered == 1 ? (byte)1 : (r.Elof_Ered == 2 ? (byte)2 : r.Elof_Ered == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0 : (byte)3),
                        Telj_Ered = r.Telj_Ered == 0 ? (byte)0 : r.Telj_Ered == 1 ? (byte)1 : (r.Telj_Ered == 2 ? (byte)2 : r.Telj_Ered == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0 : (byte)3),
                        Pont_Ered = r.Pont_Ered == 0 ? (byte)0 : r.Pont_Ered == 1 ? (byte)1 : (r.Pont_Ered == 2 ? (byte)2 : r.Pont_Ered == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0 : (byte)3),
                        Elhat_Ered = r.Elhat_Ered == 0 ? (byte)0 : r.Elhat_Ered == 1 ? (byte)1 : (r.Elhat_Ered == 2 ? (byte)2 : r.Elhat_Ered == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0 : (byte)3),
                        Bes_Ered = r.Bes_Ered == 0 ? (byte)0 : r.Bes_Ered == 1 ? (byte)1 : (r.Bes_Ered == 2 ? (byte)2 : r.Bes_Ered == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0 : (byte)3),
                        Elof_Ellkock = r.Elof_Ellkock == 0 ? (byte)0 : r.Elof_Ellkock == 1 ? (byte)1 : (r.Elof_Ellkock == 2 ? (byte)2 : r.Elof_Ellkock == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0 : (byte)3),
                        Telj_Ellkock = r.Telj_Ellkock == 0 ? (byte)0 : r.Telj_Ellkock == 1 ? (byte)1 : (r.Telj_Ellkock == 2 ? (byte)2 : r.Telj_Ellkock == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0 : (byte)3),
                        Pont_Ellkock = r.Pont_Ellkock == 0 ? (byte)0 : r.Pont_Ellkock == 1 ? (byte)1 : (r.Pont_Ellkock == 2 ? (byte)2 : r.Pont_Ellkock == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0 : (byte)3),
                        Elhat_Ellkock = r.Elhat_Ellkock == 0 ? (byte)0 : r.Elhat_Ellkock == 1 ? (byte)1 : (r.Elhat_Ellkock == 2 ? (byte)2 : r.Elhat_Ellkock == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0 : (byte)3),
                        Bes_Ellkock = r.Bes_Ellkock == 0 ? (byte)0 : r.Bes_Ellkock == 1 ? (byte)1 : (r.Bes_Ellkock == 2 ? (byte)2 : r.Bes_Ellkock == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0 : (byte)3),

                        Elof_Lenyeg = (r.Elof_Lenyeg == 3) ? (r.Elof_Ered == 0 ? (byte)0 : r.Elof_Ered == 1 ? (byte)1 : r.Elof_Ered == 2 ? (byte)2 : r.Elof_Ered == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0 : (byte)3) : r.Elof_Lenyeg,
                        Telj_Lenyeg = (r.Telj_Lenyeg == 3) ? (r.Telj_Ered == 0 ? (byte)0 : r.Telj_Ered == 1 ? (byte)1 : r.Telj_Ered == 2 ? (byte)2 : r.Telj_Ered == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0 : (byte)3) : r.Telj_Lenyeg,
                        Pont_Lenyeg = (r.Pont_Lenyeg == 3) ? (r.Pont_Ered == 0 ? (byte)0 : r.Pont_Ered == 1 ? (byte)1 : r.Pont_Ered == 2 ? (byte)2 : r.Pont_Ered == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0 : (byte)3) : r.Pont_Lenyeg,
                        Elhat_Lenyeg = (r.Elhat_Lenyeg == 3) ? (r.Elhat_Ered == 0 ? (byte)0 : r.Elhat_Ered == 1 ? (byte)1 : r.Elhat_Ered == 2 ? (byte)2 : r.Elhat_Ered == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0 : (byte)3) : r.Elhat_Lenyeg,
                        Bes_Lenyeg = (r.Bes_Lenyeg == 3) ? (r.Bes_Ered == 0 ? (byte)0 : r.Bes_Ered == 1 ? (byte)1 : r.Bes_Ered == 2 ? (byte)2 : r.Bes_Ered == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0 : (byte)3) : r.Bes_Lenyeg,
                        Elof_Kont = r.Elof_Kont,
                        Telj_Kont = r.Telj_Kont,
                        Pont_Kont = r.Pont_Kont,
                        Elhat_Kont = r.Elhat_Kont,
                        Bes_Kont = r.Bes_Kont,
                        Elof_Vizsg = r.Elof_Vizsg,
                        Telj_Vizsg = r.Telj_Vizsg,
                        Pont_Vizsg = r.Pont_Vizsg,
                        Elhat_Vizsg = r.Elhat_Vizsg,
                        Bes_Vizsg = r.Bes_Vizsg,
                        MentettMerleg = new ObservableCollection<MentettMerleg>(r.MentettMerleg.Select(mm => new MentettMerleg
                        {
                            MMerlegkod = mm.MMerlegkod,
                            MMerlegSorNev = mm.MMerlegSorNev,
                            MEgyenlegE = mm.MEgyenlegE
                        }))

                    }));

                }
            }
            // When no risk matches in either branch, this returns an empty collection rather than
            // null.
            return returnCollection;
        }
    }
}
