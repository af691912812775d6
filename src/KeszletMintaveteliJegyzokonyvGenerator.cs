/*
 * Builds a Hungarian-language plain-text protocol from a sampling result and can write text to
 * disk. General prints the run header's date, threshold, sample size and seed, then lists material
 * items and random-sample items through one shared row formatter, and returns the whole text.
 * Saving is a separate call that takes any string, so the returned text is passed on unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace Ixnenex
{
    public static class KeszletMintaveteliJegyzokonyvGenerator
    {
        public static void JegyzokonyvMenteseTxtBe(string fajlUtvonal, string tartalom)
        {
            // WriteAllText overwrites an existing file, and Encoding.UTF8 writes a byte order mark
            // before the text.
            File.WriteAllText(fajlUtvonal, tartalom, Encoding.UTF8);
        }

        public static string General(
            KeszletMintavetelEredmeny eredmeny,
            string konyvvizsgaltCegNeve)
        {
            var sb = new StringBuilder();

            sb.AppendLine("KÉSZLET MINTAVÉTELI JEGYZŐKÖNYV");
            sb.AppendLine(new string('=', 40));
            sb.AppendLine();

            sb.AppendLine($"Könyvvizsgált társaság: {konyvvizsgaltCegNeve}");
            // This is the run's creation date from the header, while the footer below stamps the
            // time the text was generated.
            sb.AppendLine($"Eljárás dátuma: {eredmeny.Fejlec.Letrehozva:yyyy.MM.dd}");
            sb.AppendLine();

            sb.AppendLine("Mintavétel paraméterei");
            sb.AppendLine("----------------------");
            // N0 rounds to a whole number with current-culture group separators, e.g. 1234567.4
            // prints as 1,234,567 under en-US.
            sb.AppendLine($"Lényegességi küszöb: {eredmeny.Fejlec.Lenyegesseg:N0}");
            sb.AppendLine($"Random minta elemszáma: {eredmeny.Fejlec.MintaMeret}");
            sb.AppendLine($"Seed érték: {eredmeny.Fejlec.Seed}");
            sb.AppendLine();

            sb.AppendLine("Mintavételi módszer");
            sb.AppendLine("-------------------");
            sb.AppendLine("A lényeges egyedi készlettételek teljes körűen kerültek kijelölésre.");
            sb.AppendLine("A nem lényeges állományból egyszerű véletlen mintavétellel kerültek kiválasztásra");
            sb.AppendLine("ellenőrzendő tételek. A mintavétel seedelt véletlenszám-generátor alkalmazásával");
            sb.AppendLine("történt, így a kiválasztás dokumentált és reprodukálható.");
            sb.AppendLine();

            sb.AppendLine("I. LÉNYEGESSÉG MIATT KIJELÖLT TÉTELEK (100%)");
            sb.AppendLine("------------------------------------------");

            // An empty material list prints a placeholder sentence; the random section below has
            // no such line, so an empty sample leaves it blank.
            if (!eredmeny.LenyegesTetelek.Any())
            {
                sb.AppendLine("Nem volt lényegességi küszöböt meghaladó egyedi készlettétel.");
            }
            else
            {
                foreach (var t in eredmeny.LenyegesTetelek)
                    sb.AppendLine(FormatTetelSor(t));
            }

            sb.AppendLine();

            sb.AppendLine("II. RANDOM MINTÁBA KERÜLT TÉTELEK");
            sb.AppendLine("--------------------------------");

            foreach (var t in eredmeny.RandomMinta)
                sb.AppendLine(FormatTetelSor(t));

            sb.AppendLine();
            sb.AppendLine("Megjegyzés:");
            sb.AppendLine("A fenti tételek fizikai ellenőrzés útján kerültek vizsgálatra a készletek");
            sb.AppendLine("létezésére és állapotára vonatkozóan.");
            sb.AppendLine();

            // Generation time is taken at call time, so regenerating the same run changes only
            // this line.
            sb.AppendLine($"Jegyzőkönyv generálva: {DateTime.Now:yyyy.MM.dd HH:mm}");
            sb.AppendLine("Készítette: mintaceg.example");

            return sb.ToString();
        }

        /// <summary>
        /// Formats one item as a pipe-separated row; the value uses the same N0 rounding as the
        /// threshold.
        /// </summary>
        private static string FormatTetelSor(Keszlet t)
        {
            return
                $"Cikkszám: {t.Cikksz} | " +
                $"Megnevezés: {t.Nev} | " +
                $"Mennyiség: {t.Db} | " +
                $"Összérték: {t.Ertek:N0} | " +
                $"Raktár/Polc: {t.Raktar}";
        }
    }
}
