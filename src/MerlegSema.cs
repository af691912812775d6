using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Ixnenex
{
    /// <summary>
    /// The lines of the annual (MerlegTipus 0) and the simplified (MerlegTipus 1) balance sheet and
    /// P&amp;L, and the summing of the mapped ledger accounts into them. A line is "sor|code|name|rule":
    /// rule T or K sums the accounts mapped to the code (Fokonyv.MerlegKod) with the debit or the
    /// credit balance as positive, "=" takes the annual line of the same code, and any other rule
    /// adds or subtracts the listed lines (a:b is a range) of its own part (Msor or Eksor). The
    /// codes of the sum lines that nothing else in the program names are chosen here.
    /// </summary>
    public static class MerlegSema
    {
        const string Eves = @"2|Msor_b031|A. BEFEKTETETT ESZKÖZÖK (3.+11.+19. sor)|3+11+19
3|Msor_i003|I. IMMATERIÁLIS JAVAK (4.-10. sorok)|4:10
4|Msor_a011|1. Alapítás-átszervezés aktivált értéke|T
5|Msor_k056|2. Kísérleti fejlesztés aktivált értéke|T
6|Msor_v001|3. Vagyoni értékű jogok|T
7|Msor_s009|4. Szellemi termékek|T
8|Msor_u006|5. Üzleti vagy cégérték|T
9|Msor_i005|6. Immateriális javakra adott előlegek|T
10|Msor_i004|7. Immateriális javak értékhelyesbítése|T
11|Msor_t007|II. TÁRGYI ESZKÖZÖK (12.-18. sorok)|12:18
12|Msor_i010|1. Ingatlanok és a kapcsolódó vagyoni értékű jogok|T
13|Msor_m018|2. Műszaki berendezések, gépek, járművek|T
14|Msor_e010|3. Egyéb berendezések, felszerelések, járművek|T
15|Msor_t021|4. Tenyészállatok|T
16|Msor_b041|5. Beruházások, felújítások|T
17|Msor_b042|6. Beruházásokra adott előlegek|T
18|Msor_t008|7. Tárgyi eszközök értékhelyesbítése|T
19|Msor_b032|III. BEFEKTETETT PÉNZÜGYI ESZKÖZÖK (20.-29. sorok)|20:29
20|Msor_t015|1. Tartós részesedés kapcsolt vállalkozásban|T
21|Msor_t018|2. Tartósan adott kölcsön kapcsolt vállalkozásban|T
22|Msor_t047|3. Tartós jelentős tulajdoni részesedés|T
23|Msor_t049|4. Tartósan adott kölcsön jelentős tulajdoni részesedési viszonyban álló vállalkozásban|T
24|Msor_e071|5. Egyéb tartós részesedés|T
25|Msor_t017|6. Tartósan adott kölcsön egyéb részesedési viszonyban álló vállalkozásban|T
26|Msor_e072|7. Egyéb tartósan adott kölcsön|T
27|Msor_t012|8. Tartós hitelviszonyt megtestesítő értékpapír|T
28|Msor_b034|9. Befektetett pénzügyi eszközök értékhelyesbítése|T
29|Msor_b033|10. Befektetett pénzügyi eszközök értékelési különbözete|T
30|Msor_f010|B. FORGÓESZKÖZÖK (31.+38.+47.+54. sor)|31+38+47+54
31|Msor_k046|I. KÉSZLETEK (32.-37. sorok)|32:37
32|Msor_a020|1. Anyagok|T
33|Msor_b004|2. Befejezetlen termelés és félkész termékek|T
34|Msor_n003|3. Növedék-, hízó- és egyéb állatok|T
35|Msor_k050|4. Késztermékek|T
36|Msor_a021|5. Áruk|T
37|Msor_k049|6. Készletekre adott előlegek|T
38|Msor_k079|II. KÖVETELÉSEK (39.-46. sorok)|39:46
39|Msor_k080|1. Követelések áruszállításból és szolgáltatásokból (vevők)|T
40|Msor_k084|2. Követelések kapcsolt vállalkozással szemben|T
41|Msor_k093|3. Követelések jelentős tulajdoni részesedési viszonyban lévő vállalkozással szemben|T
42|Msor_k082|4. Követelések egyéb részesedési viszonyban lévő vállalkozással szemben|T
43|Msor_v003|5. Váltókövetelések|T
44|Msor_e025|6. Egyéb követelések|T
45|Msor_k083|7. Követelések értékelési különbözete|T
46|Msor_s008|8. Származékos ügyletek pozitív értékelési különbözete|T
47|Msor_e108|III. ÉRTÉKPAPÍROK (48.-53. sorok)|48:53
48|Msor_r004|1. Részesedés kapcsolt vállalkozásban|T
49|Msor_j004|2. Jelentős tulajdoni részesedés|T
50|Msor_e033|3. Egyéb részesedés|T
51|Msor_s003|4. Saját részvények, saját üzletrészek|T
52|Msor_f009|5. Forgatási célú hitelviszonyt megtestesítő értékpapírok|T
53|Msor_e109|6. Értékpapírok értékelési különbözete|T
54|Msor_p007|IV. PÉNZESZKÖZÖK (55.-56. sorok)|55:56
55|Msor_p008|1. Pénztár, csekkek|T
56|Msor_b002|2. Bankbetétek|T
57|Msor_a010|C. AKTÍV IDŐBELI ELHATÁROLÁSOK (58.-60. sorok)|58:60
58|Msor_b047|1. Bevételek aktív időbeli elhatárolása|T
59|Msor_k064|2. Költségek, ráfordítások aktív időbeli elhatárolása|T
60|Msor_h002|3. Halasztott ráfordítások|T
61|Msor_e112|ESZKÖZÖK (AKTÍVÁK) ÖSSZESEN (2.+30.+57. sor)|2+30+57
63|Msor_s004|D. SAJÁT TŐKE (64.+66.-70.+73. sor)|64+66:70+73
64|Msor_j001|I. JEGYZETT TŐKE|K
66|Msor_j002|II. JEGYZETT, DE MÉG BE NEM FIZETETT TŐKE (-)|K
67|Msor_t029|III. TŐKETARTALÉK|K
68|Msor_e097|IV. EREDMÉNYTARTALÉK|K
69|Msor_l011|V. LEKÖTÖTT TARTALÉK|K
70|Msor_e104|VI. ÉRTÉKELÉSI TARTALÉK|K
73|Msor_a025|VII. ADÓZOTT EREDMÉNY|K
74|Msor_c003|E. CÉLTARTALÉKOK (75.-77. sorok)|75:77
75|Msor_c002|1. Céltartalék a várható kötelezettségekre|K
76|Msor_c001|2. Céltartalék a jövőbeni költségekre|K
77|Msor_e012|3. Egyéb céltartalék|K
78|Msor_k066|F. KÖTELEZETTSÉGEK (79.+84.+94. sor)|79+84+94
79|Msor_h004|I. HÁTRASOROLT KÖTELEZETTSÉGEK (80.-83. sorok)|80:83
80|Msor_h007|1. Hátrasorolt kötelezettségek kapcsolt vállalkozással szemben|K
81|Msor_h026|2. Hátrasorolt kötelezettségek jelentős tulajdoni részesedési viszonyban lévő vállalkozással szemben|K
82|Msor_h006|3. Hátrasorolt kötelezettségek egyéb részesedési viszonyban lévő vállalkozással szemben|K
83|Msor_h005|4. Hátrasorolt kötelezettségek egyéb gazdálkodóval szemben|K
84|Msor_h024|II. HOSSZÚ LEJÁRATÚ KÖTELEZETTSÉGEK (85.-93. sorok)|85:93
85|Msor_h023|1. Hosszú lejáratra kapott kölcsönök|K
86|Msor_a022|2. Átváltoztatható és átváltozó kötvények|K
87|Msor_t020|3. Tartozások kötvénykibocsátásból|K
88|Msor_b038|4. Beruházási és fejlesztési hitelek|K
89|Msor_e017|5. Egyéb hosszú lejáratú hitelek|K
90|Msor_t014|6. Tartós kötelezettségek kapcsolt vállalkozással szemben|K
91|Msor_t048|7. Tartós kötelezettségek jelentős tulajdoni részesedési viszonyban lévő vállalkozással szemben|K
92|Msor_t013|8. Tartós kötelezettségek egyéb részesedési viszonyban lévő vállalkozással szemben|K
93|Msor_e018|9. Egyéb hosszú lejáratú kötelezettségek|K
94|Msor_r015|III. RÖVID LEJÁRATÚ KÖTELEZETTSÉGEK (95.+97.-106. sor)|95+97:106
95|Msor_r014|1. Rövid lejáratú kölcsönök|K
96|Msor_a023|- ebből: az átváltoztatható és átváltozó kötvények|K
97|Msor_r013|2. Rövid lejáratú hitelek|K
98|Msor_v008|3. Vevőtől kapott előlegek|K
99|Msor_k068|4. Kötelezettségek áruszállításból és szolgáltatásból (szállítók)|K
100|Msor_v004|5. Váltótartozások|K
101|Msor_r017|6. Rövid lejáratú kötelezettségek kapcsolt vállalkozással szemben|K
102|Msor_r021|7. Rövid lejáratú kötelezettségek jelentős tulajdoni részesedési viszonyban lévő vállalkozással szemben|K
103|Msor_r016|8. Rövid lejáratú kötelezettségek egyéb részesedési viszonyban lévő vállalkozással szemben|K
104|Msor_e069|9. Egyéb rövid lejáratú kötelezettségek|K
105|Msor_k069|10. Kötelezettségek értékelési különbözete|K
106|Msor_s007|11. Származékos ügyletek negatív értékelési különbözete|K
107|Msor_p005|G. PASSZÍV IDŐBELI ELHATÁROLÁSOK (108.-110. sorok)|108:110
108|Msor_b048|1. Bevételek passzív időbeli elhatárolása|K
109|Msor_k065|2. Költségek, ráfordítások passzív időbeli elhatárolása|K
110|Msor_h001|3. Halasztott bevételek|K
111|Msor_e133|FORRÁSOK (PASSZÍVÁK) ÖSSZESEN (63.+74.+78.+107. sor)|63+74+78+107
1|Eksor_b061|01. Belföldi értékesítés nettó árbevétele|K
2|Eksor_e128|02. Exportértékesítés nettó árbevétele|K
3|Eksor_e107|I. Értékesítés nettó árbevétele (01+02)|1:2
4|Eksor_s004|03. Saját termelésű készletek állományváltozása|K
5|Eksor_s001|04. Saját előállítású eszközök aktivált értéke|K
6|Eksor_a014|II. Aktivált saját teljesítmények értéke (±03+04)|4:5
7|Eksor_e005|III. EGYÉB BEVÉTELEK|K
9|Eksor_a023|05. Anyagköltség|T
10|Eksor_i006|06. Igénybe vett szolgáltatások értéke|T
11|Eksor_e048|07. Egyéb szolgáltatások értéke|T
12|Eksor_e060|08. Eladott áruk beszerzési értéke|T
13|Eksor_e059|09. Eladott (közvetített) szolgáltatások értéke|T
14|Eksor_a022|IV. Anyagjellegű ráfordítások (05+06+07+08+09)|9:13
15|Eksor_b064|10. Bérköltség|T
16|Eksor_s006|11. Személyi jellegű egyéb kifizetések|T
17|Eksor_b063|12. Bérjárulékok|T
18|Eksor_s007|V. Személyi jellegű ráfordítások (10+11+12)|15:17
19|Eksor_e075|VI. ÉRTÉKCSÖKKENÉSI LEÍRÁS|T
20|Eksor_e025|VII. EGYÉB RÁFORDÍTÁSOK|T
22|Eksor_u001|A. ÜZEMI (ÜZLETI) TEVÉKENYSÉG EREDMÉNYE (I±II+III-IV-V-VI-VII)|3+6+7-14-18-19-20
23|Eksor_k038|13. Kapott (járó) osztalék és részesedés|K
25|Eksor_r016|14. Részesedésekből származó bevételek, árfolyamnyereségek|K
27|Eksor_b110|15. Befektetett pénzügyi eszközökből (értékpapírokból, kölcsönökből) származó bevételek, árfolyamnyereségek|K
29|Eksor_e014|16. Egyéb kapott (járó) kamatok és kamatjellegű bevételek|K
31|Eksor_p010|17. Pénzügyi műveletek egyéb bevételei|K
33|Eksor_p008|VIII. PÉNZÜGYI MŰVELETEK BEVÉTELEI (13+14+15+16+17)|23+25+27+29+31
34|Eksor_r017|18. Részesedésekből származó ráfordítások, árfolyamveszteségek|T
36|Eksor_b111|19. Befektetett pénzügyi eszközökből (értékpapírokból, kölcsönökből) származó ráfordítások, árfolyamveszteségek|T
38|Eksor_f042|20. Fizetendő (fizetett) kamatok és kamatjellegű ráfordítások|T
40|Eksor_r018|21. Részesedések, értékpapírok, tartósan adott kölcsönök, bankbetétek értékvesztése|T
41|Eksor_p011|22. Pénzügyi műveletek egyéb ráfordításai|T
43|Eksor_p013|IX. PÉNZÜGYI MŰVELETEK RÁFORDÍTÁSAI (18+19±20+21+22)|34+36+38+40+41
44|Eksor_p012|B. PÉNZÜGYI MŰVELETEK EREDMÉNYE (VIII-IX)|33-43
45|Eksor_a009|C. ADÓZÁS ELŐTTI EREDMÉNY (±A±B)|22+44
46|Eksor_a008|X. Adófizetési kötelezettség|T
47|Eksor_a012|D. ADÓZOTT EREDMÉNY (±C-X)|45-46";

        /// <summary>
        /// Sor numbers here are the simplified ones, and the sum rules such as 1+5+10 refer to
        /// them, not to the annual numbers. Every "=" code must be present in the annual sheet
        /// passed to Egyszerusitett, or First throws.
        /// </summary>
        const string EgyszerusitettSema = @"1|Msor_b031|A. Befektetett eszközök (2.-4. sorok)|2:4
2|Msor_i003|I. IMMATERIÁLIS JAVAK|=
3|Msor_t007|II. TÁRGYI ESZKÖZÖK|=
4|Msor_b032|III. BEFEKTETETT PÉNZÜGYI ESZKÖZÖK|=
5|Msor_f010|B. Forgóeszközök (6.-9. sorok)|6:9
6|Msor_k046|I. KÉSZLETEK|=
7|Msor_k079|II. KÖVETELÉSEK|=
8|Msor_e108|III. ÉRTÉKPAPÍROK|=
9|Msor_p007|IV. PÉNZESZKÖZÖK|=
10|Msor_a010|C. Aktív időbeli elhatárolások|=
11|Msor_e112|ESZKÖZÖK (AKTÍVÁK) ÖSSZESEN (1.+5.+10. sor)|1+5+10
12|Msor_s004|D. Saját tőke (13.-19. sorok)|13:19
13|Msor_j001|I. JEGYZETT TŐKE|=
14|Msor_j002|II. JEGYZETT, DE MÉG BE NEM FIZETETT TŐKE (-)|=
15|Msor_t029|III. TŐKETARTALÉK|=
16|Msor_e097|IV. EREDMÉNYTARTALÉK|=
17|Msor_l011|V. LEKÖTÖTT TARTALÉK|=
18|Msor_e104|VI. ÉRTÉKELÉSI TARTALÉK|=
19|Msor_a025|VII. ADÓZOTT EREDMÉNY|=
20|Msor_c003|E. Céltartalékok|=
21|Msor_k066|F. Kötelezettségek (22.-24. sorok)|22:24
22|Msor_h004|I. HÁTRASOROLT KÖTELEZETTSÉGEK|=
23|Msor_h024|II. HOSSZÚ LEJÁRATÚ KÖTELEZETTSÉGEK|=
24|Msor_r015|III. RÖVID LEJÁRATÚ KÖTELEZETTSÉGEK|=
25|Msor_p005|G. Passzív időbeli elhatárolások|=
26|Msor_e133|FORRÁSOK (PASSZÍVÁK) ÖSSZESEN (12.+20.+21.+25. sor)|12+20+21+25
1|Eksor_e107|I. Értékesítés nettó árbevétele|=
2|Eksor_a014|II. Aktivált saját teljesítmények értéke|=
3|Eksor_e005|III. Egyéb bevételek|=
4|Eksor_a022|IV. Anyagjellegű ráfordítások|=
5|Eksor_s007|V. Személyi jellegű ráfordítások|=
6|Eksor_e075|VI. Értékcsökkenési leírás|=
7|Eksor_e025|VII. Egyéb ráfordítások|=
8|Eksor_u001|A. ÜZEMI (ÜZLETI) TEVÉKENYSÉG EREDMÉNYE|1+2+3-4-5-6-7
9|Eksor_p008|VIII. Pénzügyi műveletek bevételei|=
10|Eksor_p013|IX. Pénzügyi műveletek ráfordításai|=
11|Eksor_p012|B. PÉNZÜGYI MŰVELETEK EREDMÉNYE|9-10
12|Eksor_a009|C. ADÓZÁS ELŐTTI EREDMÉNY|8+11
13|Eksor_a008|X. Adófizetési kötelezettség|=
14|Eksor_a012|D. ADÓZOTT EREDMÉNY|12-13";

        /// <summary>
        /// The lines of the given sheet type as [sor, code, name, rule].
        /// </summary>
        static List<string[]> Sablon(int tipus)
        {
            // Trim drops any '\r' and the surrounding whitespace, so s[0] parses as an int and
            // s[3] compares equal to "T". A blank line would give a one-element array and fail at
            // s[1].
            return (tipus == 1 ? EgyszerusitettSema : Eves).Split('\n').Select(x => x.Trim().Split('|')).ToList();
        }

        /// <summary>
        /// "T" gives debit minus credit and any other side gives credit minus debit. Example:
        /// Tartozik 5000 and Kovetel 1200 give 3800 on a T line and -3800 on a K line.
        /// </summary>
        static decimal? Egyenleg(MerlegSorok sz, string oldal)
        {
            return oldal == "T" ? sz.Tartozik - sz.Kovetel : sz.Kovetel - sz.Tartozik;
        }

        /// <summary>
        /// Rounds to whole thousands, with a half rounded away from zero. Example: 1 234 500 gives
        /// 1235, -1500 gives -2 and 499 gives 0. Null stays null.
        /// </summary>
        static decimal? Ezer(decimal? osszeg)
        {
            return osszeg.HasValue ? Math.Round(osszeg.Value / 1000, MidpointRounding.AwayFromZero) : (decimal?)null;
        }

        /// <summary>
        /// Builds the annual sheet from the accounts (Fokszam, Foknev, Tartozik, Kovetel and the
        /// mapping's Merlegkod, Csoport, Athelyezes). The accounts of a group (Csoport) whose joint
        /// balance is a debit move to their Athelyezes line, whose code athelyezesKod gives.
        /// tartalma gets each line that has accounts (Tipus 0) followed by its accounts (Tipus 1).
        /// </summary>
        public static List<MerlegSorok> Osszeallitas(List<MerlegSorok> szamlak, Func<string, string> athelyezesKod, out List<MerlegSorok> tartalma)
        {
            // This runs before the lines are summed, because the summing picks accounts by
            // Merlegkod. It rewrites Merlegkod on the caller's own account objects. Accounts
            // without a Csoport are never moved.
            foreach (var csoport in szamlak.Where(x => !string.IsNullOrEmpty(x.Csoport)).GroupBy(x => x.Csoport))
            {
                // Only a positive joint debit balance moves the group; a zero or credit balance
                // keeps each account's own code. Example: 3000 debit and 1000 credit in one group
                // give 2000 > 0, so every account of the group moves.
                if (csoport.Sum(x => x.Tartozik - x.Kovetel) > 0)
                {
                    foreach (var sz in csoport)
                    {
                        // If athelyezesKod returns null, the account keeps its current code.
                        sz.Merlegkod = athelyezesKod(sz.Athelyezes) ?? sz.Merlegkod;
                    }
                }
            }
            tartalma = new List<MerlegSorok>();
            var sorok = new List<MerlegSorok>();
            foreach (var s in Sablon(0))
            {
                var sor = new MerlegSorok { Merlegsor = int.Parse(s[0]), Merlegkod = s[1], MerlegSorNev = s[2], Tipus = 0 };
                // Ordered by Fokszam, so the accounts follow each other in tartalma in that order.
                var tetelek = szamlak.Where(x => x.Merlegkod == s[1]).OrderBy(x => x.Fokszam).ToList();
                // Sum lines are left for Ujraszamitas. A T or K line with no accounts keeps a null
                // balance, which the sums count as 0.
                if ((s[3] == "T" || s[3] == "K") && tetelek.Count > 0)
                {
                    sor.Tartozik = tetelek.Sum(x => x.Tartozik);
                    sor.Kovetel = tetelek.Sum(x => x.Kovetel);
                    sor.EgyenlegHUF = Egyenleg(sor, s[3]);
                    // The thousands are rounded from the line's HUF balance, not summed from the
                    // accounts' rounded values. So the account rows under it in tartalma may not
                    // add up to it in thousands.
                    sor.EgyenlegE = Ezer(sor.EgyenlegHUF);
                    // The heading row carries the line name in Fokszam, where the rows under it
                    // carry the account number and name.
                    tartalma.Add(new MerlegSorok { Merlegsor = sor.Merlegsor, Merlegkod = sor.Merlegkod, Fokszam = sor.MerlegSorNev, Tipus = 0, Tartozik = sor.Tartozik, Kovetel = sor.Kovetel, EgyenlegHUF = sor.EgyenlegHUF, EgyenlegE = sor.EgyenlegE });
                    tartalma.AddRange(tetelek.Select(x => new MerlegSorok { Merlegsor = sor.Merlegsor, Merlegkod = sor.Merlegkod, Fokszam = x.Fokszam + " " + x.Foknev, Tipus = 1, Tartozik = x.Tartozik, Kovetel = x.Kovetel, EgyenlegHUF = Egyenleg(x, s[3]), EgyenlegE = Ezer(Egyenleg(x, s[3])) }));
                }
                sorok.Add(sor);
            }
            // This first pass gives Eksor_a012 its value, which the step below needs.
            Ujraszamitas(sorok, 0);
            // Before the year-end closing the year's result is still in the P&L accounts (after it
            // they net to zero): line VII takes the P&L's D. ADÓZOTT EREDMÉNY on top of its accounts.
            var eredmeny = sorok.First(x => x.Merlegkod == "Eksor_a012");
            var vii = sorok.First(x => x.Merlegkod == "Msor_a025");
            // After Ujraszamitas a sum line is never null, so VII gets a value even when it has no
            // accounts.
            vii.EgyenlegHUF = (vii.EgyenlegHUF ?? 0) + eredmeny.EgyenlegHUF;
            // Thousands are added as thousands, matching how Ujraszamitas builds EgyenlegE.
            vii.EgyenlegE = (vii.EgyenlegE ?? 0) + eredmeny.EgyenlegE;
            // This second pass carries the new VII into D. SAJÁT TŐKE and FORRÁSOK ÖSSZESEN.
            // Msor_a025 is a K line, so this pass keeps the amount added to it.
            Ujraszamitas(sorok, 0);
            return sorok;
        }

        /// <summary>
        /// Builds the simplified sheet from the annual one: its "=" lines take the annual line of
        /// the same code, the others are summed.
        /// </summary>
        public static List<MerlegSorok> Egyszerusitett(List<MerlegSorok> eves)
        {
            var sorok = new List<MerlegSorok>();
            foreach (var s in Sablon(1))
            {
                // A non-"=" line starts empty and gets its value from Ujraszamitas. The values go
                // into new objects, so changing the simplified sheet leaves the annual one
                // unchanged.
                var e = s[3] == "=" ? eves.First(x => x.Merlegkod == s[1]) : new MerlegSorok();
                sorok.Add(new MerlegSorok { Merlegsor = int.Parse(s[0]), Merlegkod = s[1], MerlegSorNev = s[2], Tipus = 0, Tartozik = e.Tartozik, Kovetel = e.Kovetel, EgyenlegHUF = e.EgyenlegHUF, EgyenlegE = e.EgyenlegE });
            }
            Ujraszamitas(sorok, 1);
            return sorok;
        }

        /// <summary>
        /// Sets every sum line of the sheet from the lines it lists, the thousands (EgyenlegE) from
        /// the lines' thousands, so a line changed by hand carries into the totals. A line
        /// without value counts as 0.
        /// </summary>
        public static void Ujraszamitas(List<MerlegSorok> sorok, int tipus)
        {
            // ToDictionary throws on a duplicate code. Every line in sorok must have its code in
            // this template, or the lookup below throws KeyNotFoundException.
            var szabaly = Sablon(tipus).ToDictionary(x => x[1], x => x[3]);
            Func<MerlegSorok, bool, decimal?> ertek = null;
            // This is recursive: a sum line that lists another sum line evaluates it first, so the
            // order of sorok doesn't matter. A rule must not reach its own line, directly or
            // through others, or the recursion never ends.
            ertek = (sor, ezer) =>
            {
                string r = szabaly[sor.Merlegkod];
                if (r == "T" || r == "K" || r == "=")
                    return ezer ? sor.EgyenlegE : sor.EgyenlegHUF;
                // Sor numbers repeat between Msor and Eksor (3 is both Msor_i003 and Eksor_e107),
                // so a rule counts only the lines of its own part.
                string resz = sor.Merlegkod.Substring(0, sor.Merlegkod.IndexOf('_'));
                var reszsorok = sorok.Where(x => x.Merlegkod.StartsWith(resz + "_")).ToList();
                decimal osszeg = 0;
                // The added leading "+" gives the first term a sign. "64+66:70+73" reads as +64,
                // +66 to 70 inclusive, +73, and "33-43" reads as +33, -43.
                foreach (Match m in Regex.Matches(r.StartsWith("-") ? r : "+" + r, @"([+-])(\d+)(?::(\d+))?"))
                {
                    int tol = int.Parse(m.Groups[2].Value);
                    int ig = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : tol;
                    foreach (var tag in reszsorok.Where(x => x.Merlegsor >= tol && x.Merlegsor <= ig))
                        osszeg += (m.Groups[1].Value == "-" ? -1 : 1) * (ertek(tag, ezer) ?? 0);
                }
                return osszeg;
            };
            // Only sum lines are written here. T, K and "=" lines keep their values, including
            // ones changed by hand.
            foreach (var sor in sorok.Where(x => !"TK=".Contains(szabaly[x.Merlegkod])).ToList())
            {
                sor.EgyenlegHUF = ertek(sor, false);
                // EgyenlegE is summed from the lines' thousands, not rounded from the HUF total.
                // Example: 1499 + 1499 HUF give 1 + 1 = 2 thousand, though 2998 would round to 3.
                sor.EgyenlegE = ertek(sor, true);
            }
        }
    }
}
