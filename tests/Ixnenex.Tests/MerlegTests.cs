/*
 * Checks how MerlegSema builds the balance sheet from account turnovers. The first test covers
 * summing accounts into lines and parent lines, moving a grouped account to the line that the
 * supplied name lookup returns, recomputing totals after a thousand-forint figure is edited by
 * hand, and folding the annual form into the simplified one. The second test checks that total
 * assets and total liabilities agree once the year's result from the revenue and expense accounts
 * is included.
 */
using System.Collections.Generic;
using System.Linq;
using Ixnenex;
using Xunit;

namespace Ixnenex.Tests
{
    public class MerlegTests
    {
        [Fact]
        public void Osszeallitas_SumsAccountsIntoLinesMovesDebitGroupAndFollowsHandChange()
        {
            var szamlak = new List<MerlegSorok>
            {
                new MerlegSorok { Fokszam = "381", Tartozik = 1500, Kovetel = 500, Merlegkod = "Msor_p008" },
                new MerlegSorok { Fokszam = "454", Tartozik = 0, Kovetel = 2600, Merlegkod = "Msor_k068" },
                new MerlegSorok { Fokszam = "468", Tartozik = 900, Kovetel = 100, Merlegkod = "Msor_e069", Csoport = "ÁFA", Athelyezes = "6. Egyéb követelések" },
                new MerlegSorok { Fokszam = "911", Tartozik = 0, Kovetel = 5000, Merlegkod = "Eksor_b061" },
            };

            // Account 468 carries a debit balance of 900 - 100 = 800 and a move target that the
            // lookup maps to Msor_e025, so its 800 lands on e025 and its own line e069 stays
            // empty.
            var eves = MerlegSema.Osszeallitas(szamlak, nev => nev == "6. Egyéb követelések" ? "Msor_e025" : null, out var tartalma);
            MerlegSorok Sor(List<MerlegSorok> l, string kod) => l.Single(x => x.Merlegkod == kod);

            Assert.Equal(800, Sor(eves, "Msor_e025").EgyenlegHUF);
            Assert.Null(Sor(eves, "Msor_e069").EgyenlegE);
            // Msor_f010 sums the 1000 debit balance of 381 on p008 with the 800 moved to e025.
            Assert.Equal(1800, Sor(eves, "Msor_f010").EgyenlegHUF);
            Assert.Equal(2600, Sor(eves, "Msor_k066").EgyenlegHUF);
            Assert.Equal(5000, Sor(eves, "Eksor_a012").EgyenlegHUF);
            // The contents list for e025 shows the group's heading first and then the moved
            // account, whose number carries a trailing space.
            Assert.Equal(new[] { "6. Egyéb követelések", "468 " }, tartalma.Where(x => x.Merlegkod == "Msor_e025").Select(x => x.Fokszam));

            Sor(eves, "Msor_p008").EgyenlegE += 1;
            MerlegSema.Ujraszamitas(eves, 0);
            // The hand edit adds one thousand to p008, and the recomputation carries it up, so
            // f010 goes from the two thousands of its 1800 forints to 3.
            Assert.Equal(3, Sor(eves, "Msor_f010").EgyenlegE);

            var egyszerusitett = MerlegSema.Egyszerusitett(eves);
            Assert.Equal(3, Sor(egyszerusitett, "Msor_e112").EgyenlegE);
            // The simplified total of liabilities adds 3 thousand from the 2600 credit on 454 and
            // 5 thousand from the 5000 credit on 911.
            Assert.Equal(8, Sor(egyszerusitett, "Msor_e133").EgyenlegE);
        }

        [Fact]
        public void Osszeallitas_BalancesBeforeClosingWithTheYearsResultInLineVII()
        {
            var szamlak = new List<MerlegSorok>
            {
                new MerlegSorok { Fokszam = "384", Tartozik = 10000, Kovetel = 0, Merlegkod = "Msor_b002" },
                new MerlegSorok { Fokszam = "311", Tartozik = 3000, Kovetel = 0, Merlegkod = "Msor_k080" },
                new MerlegSorok { Fokszam = "454", Tartozik = 0, Kovetel = 2000, Merlegkod = "Msor_k068" },
                new MerlegSorok { Fokszam = "411", Tartozik = 0, Kovetel = 3000, Merlegkod = "Msor_j001" },
                new MerlegSorok { Fokszam = "911", Tartozik = 0, Kovetel = 12000, Merlegkod = "Eksor_b061" },
                new MerlegSorok { Fokszam = "511", Tartozik = 4000, Kovetel = 0, Merlegkod = "Eksor_a023" },
            };

            var eves = MerlegSema.Osszeallitas(szamlak, nev => null, out _);
            var egyszerusitett = MerlegSema.Egyszerusitett(eves);

            foreach (var l in new[] { eves, egyszerusitett })
            {
                // Assets are 10000 on 384 plus 3000 on 311; liabilities are 2000 plus 3000 plus
                // the result of 12000 revenue less 4000 expense, which gives 13000, or 13
                // thousand, on both forms.
                Assert.Equal(13000, l.Single(x => x.Merlegkod == "Msor_e112").EgyenlegHUF);
                Assert.Equal(13000, l.Single(x => x.Merlegkod == "Msor_e133").EgyenlegHUF);
                Assert.Equal(13, l.Single(x => x.Merlegkod == "Msor_e133").EgyenlegE);
            }
        }
    }
}
