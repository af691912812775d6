/*
 * Checks the inventory sampling record when no single item exceeds the materiality threshold: the
 * audited company, the procedure date in yyyy.MM.dd form, the seed, the sentence explaining the
 * empty material list, and the random sample's item number must all appear in the text.
 */
using System;
using System.Collections.Generic;
using Ixnenex;
using Xunit;

namespace Ixnenex.Tests
{
    public class KeszletMintaveteliJegyzokonyvTests
    {
        [Fact]
        public void General_ListsMaterialAndRandomItemsAndExplainsEmptyMaterialList()
        {
            var fejlec = new KeszletMintavetelezes { Letrehozva = new DateTime(2026, 3, 31), MintaMeret = 1, Seed = 42 };
            var ures = new KeszletMintavetelEredmeny
            {
                Fejlec = fejlec,
                LenyegesTetelek = new List<Keszlet>(),
                RandomMinta = new List<Keszlet> { new Keszlet { Cikksz = "C-77", Nev = "Csavar" } }
            };

            string szoveg = KeszletMintaveteliJegyzokonyvGenerator.General(ures, "Teszt Kft.");

            Assert.Contains("Könyvvizsgált társaság: Teszt Kft.", szoveg);
            Assert.Contains("Eljárás dátuma: 2026.03.31", szoveg);
            Assert.Contains("Seed érték: 42", szoveg);
            Assert.Contains("Nem volt lényegességi küszöböt meghaladó egyedi készlettétel.", szoveg);
            Assert.Contains("C-77", szoveg);
        }
    }
}
