/*
 * Checks the built-in chart of accounts against the annual balance sheet form, which
 * MerlegSema.Osszeallitas builds from an empty account list.
 */
using System.Collections.Generic;
using System.Linq;
using Ixnenex;
using Xunit;

namespace Ixnenex.Tests
{
    public class SzamlakeretTests
    {
        [Fact]
        public void Alapszamlakeret_LoadsWithLinesOfTheAnnualFormAndCoversEveryAccountLine()
        {
            var szamlak = FokonyviSzamlak.Alapszamlakeret();
            var sorok = MerlegSema.Osszeallitas(new List<MerlegSorok>(), nev => null, out _);
            // A line takes accounts (its rule is T or K) when one account on its code lists it.
            MerlegSema.Osszeallitas(sorok.Select(x => new MerlegSorok { Fokszam = x.Merlegkod, Merlegkod = x.Merlegkod }).ToList(), nev => null, out var szamlasSorok);
            MerlegSema.Osszeallitas(szamlak.Select(x => new MerlegSorok { Fokszam = x.Fokszam, Foknev = x.Foknev, Merlegkod = x.MerlegKod }).ToList(), nev => null, out var tartalma);

            // Every account must name a line that exists in the annual form with the same number,
            // name and code, and it must carry Tipus 1.
            Assert.All(szamlak, sz => Assert.Contains(sorok, s => s.Merlegsor.ToString() == sz.MerlegsorO && s.MerlegSorNev == sz.MerlegO && s.Merlegkod == sz.MerlegKod && sz.Tipus == 1));
            // The Tipus 0 lines in the contents built from one pseudo-account per line must match,
            // in order, those built from the real accounts, so every line that takes accounts is
            // reached by at least one account.
            Assert.Equal(szamlasSorok.Where(x => x.Tipus == 0).Select(x => x.Merlegkod), tartalma.Where(x => x.Tipus == 0).Select(x => x.Merlegkod));
        }
    }
}
