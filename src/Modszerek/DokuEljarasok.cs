/*
 * Builds tab-separated text reports from the accounting database, puts them on the Windows
 * clipboard and can also store them as RTF in a File_mentes record. Masol joins stored answers
 * found by keyword. Mutato_szamok computes financial ratios in SQL from the saved balance sheet
 * and copies them with the year. EgyediMi picks one of several invoice or ledger reports by key
 * and runs it through ExecuteQuery, which turns raw SQL rows into a string-only DataTable, and
 * then through CopyToClipboardAndSaveToDatabase, which formats, saves, copies and appends to the
 * static clipboardContent. GetIntroText supplies the company short name for every intro line, and
 * every database access opens its own Context on Felvitel_Cegek.Connstring.
 */
using Ixnenex;
using Ixnenex.Model;
using Ixnenex.View;
using Ixnenex.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;

namespace Ixnenex.Modszerek
{
    /// <summary>
    /// Holds only static members, so every caller shares the Ratios list and the clipboardContent
    /// builder from one call to the next.
    /// </summary>
    public class DokuEljarasok
    {
        /// <summary>
        /// Scratch list for Mutato_szamok. It is cleared at the start of each run, after the year
        /// check, filled with one FinancialRatio per query, and then read back to build the text.
        /// </summary>
        private static ObservableCollection<FinancialRatio> Ratios { get; } = new ObservableCollection<FinancialRatio>();
        /// <summary>
        /// Collects every report written by CopyToClipboardAndSaveToDatabase and is what EgyediMi
        /// returns. Because it is static and public, text from earlier calls stays in it unless
        /// some caller clears it. Mutato_szamok declares a local of the same name and leaves this
        /// field alone.
        /// </summary>
        public static StringBuilder clipboardContent = new StringBuilder();

        /// <summary>
        /// Looks up stored answers with MunkaProgId -1 whose question text contains any of the
        /// comma-separated keywords in text. It joins the answers into one string, with "đ"
        /// standing where the "|" separators were.
        /// </summary>
        public static string Masol(string text)
        {
            // The context is disposed when the method returns, including from inside the loops.
            using (var context = new Context(Felvitel_Cegek.Connstring))
            {
                // Starts empty, so a call with no keyword matches returns "" rather than null.
                string nev = "";
                // Each keyword runs its own query, so a response that matches two keywords is
                // appended twice. Example: "Név, Cím" runs LIKE '%Név%' and then LIKE '%Cím%'.
                foreach (string itemtext in text.Split(',').ToList())
                {
                    // In SQL LIKE, "_" matches exactly one character. Replacing ő and ű with it
                    // lets those positions match whatever letter the stored question has there.
                    // The pattern is sent as parameter @p0, with % on both sides so it matches
                    // anywhere in the text.
                    foreach (var item in context.Database.SqlQuery<string>("SELECT DataResponse From File_mentes where DataQuestion like @p0 and MunkaProgId = -1", "%" + itemtext.Trim().Replace("ő", "_").Replace("ű", "_") + "%").ToList())
                    {
                        // DataResponse may come back NULL; such rows add nothing to the result.
                        if (item != null)
                        {
                            // The test is on the whole input, not the current keyword, so the
                            // special form applies only when the caller passes exactly this
                            // phrase. In every other case each "|" becomes "đ", so "Kft|Bp|1111"
                            // turns into "KftđBpđ1111".
                            if (text != "A tag(ok) adatai")
                                nev += item.Replace("|", "đ");
                            else
                            {
                                // For the members' data only the first |-field of each response is
                                // kept. A response without "|" is kept whole, since Split then
                                // returns a single element.
                                var mod = item.Split('|');
                                // Each kept field is followed by " đ ", so the two rows "A|x" and
                                // "B|y" give "A đ B đ ".
                                nev += mod[0] + " đ ";
                            }
                        }
                    }
                }

                // Results come out keyword by keyword in input order, and within a keyword in the
                // order the query returns them.
                return nev;
            }
        }

        /// <summary>
        /// Computes eight financial ratios from the saved simplified balance sheet (MentettMerleg)
        /// for the current year. When text is "teljes_ev" it also computes them for the year
        /// before. It writes them, with an intro line, as a tab-separated table to the clipboard
        /// and returns the same text.
        /// </summary>
        public static StringBuilder Mutato_szamok(string text)
        {
            // Local builder, separate from the static field of the same name. Every return path
            // hands back this builder, which is empty on the early exits.
            StringBuilder clipboardContent = new StringBuilder();

            using (var context = new Context(Felvitel_Cegek.Connstring))
            {
                // The year is a string such as "2024" and is spliced straight into each query text
                // as MEvszam = 2024.
                var aktualEv = MainWindow.aktualYear;
                // Stays 0 only on the early-return path below; otherwise it holds the year before,
                // so "2024" gives 2023. int.Parse throws FormatException on a year string that is
                // not a whole number, and no catch here surrounds that call.
                int elozoEv = 0;
                if (aktualEv != null)
                    elozoEv = int.Parse(aktualEv) - 1;
                else
                {
                    // With no year there is nothing to query, so the user is notified and an empty
                    // builder is returned without touching Ratios.
                    ErrorHandlingService.NotifyError("Még nincsenek könyvelési adatok.");
                    return clipboardContent;
                }

                // Ratios is static, so without this clear the ratios from the previous call would
                // be copied again.
                Ratios.Clear();

                // "teljes_ev" selects the two-year queries, which fill both CurrentValue and
                // PreviousValue. Any other value runs the same eight formulas for the current year
                // only and does not select PreviousValue.
                if (text == "teljes_ev")
                {
                    // A failure in any query jumps to the catch. Ratios added before the failure
                    // stay in Ratios and are still copied out.
                    try
                    {
                        // Liquidity ratio: the sum of row Msor_f010 over the sum of row Msor_r015,
                        // taking only balances with MTipus 1. A SELECT without FROM always yields
                        // exactly one row, so FirstOrDefault adds one entry per query. The CASE
                        // returns NULL when the divisor sum is 0. When no r015 rows exist the sum
                        // is NULL, the WHEN is not true, and dividing by NULL also gives NULL. The
                        // CAST to FLOAT keeps 1,500,000 / 1,000,000 at 1.5 rather than an integer
                        // quotient.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT
Name = 'Likviditási ráta (Forgóeszközök / Rövid lejáratú kötelezettségek)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015' 
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_f010'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg 
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015' 
                AND MTipus = 1
                AND MEvszam = {elozoEv.ToString()}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_f010'
               AND MTipus = 1
               AND MEvszam = {elozoEv.ToString()}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg 
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = {elozoEv.ToString()})
    END AS PreviousValue
").FirstOrDefault());

                        // The zero test here is on the r015 divisor used in the ELSE branch.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Gyorsráta ((Forgóeszközök-Készletek) / Rövid lejáratú kötelezettségek)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            ((SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_f010'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) -
             (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_k046'
                AND MTipus = 1
                AND MEvszam = {aktualEv})) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015'
                AND MTipus = 1
                AND MEvszam = {elozoEv.ToString()}) = 0 THEN NULL
        ELSE
            ((SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_f010'
                AND MTipus = 1
                AND MEvszam = {elozoEv}) -
             (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_k046'
                AND MTipus = 1
                AND MEvszam = {elozoEv})) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = {elozoEv})
    END AS PreviousValue
").FirstOrDefault());


                        // Debt ratio: Msor_k066 over Msor_e112 for both years, NULL when the e112
                        // sum is 0. Example: 400 over 1,000 gives 0.4.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Eladósodottsági mutató (Kötelezettségek / Mérlegfőösszeg)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_k066'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {elozoEv.ToString()}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_k066'
               AND MTipus = 1
               AND MEvszam = {elozoEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {elozoEv})
    END AS PreviousValue
").FirstOrDefault());

                        // Equity ratio: Msor_s004 over the same Msor_e112 divisor as the debt
                        // ratio, with the same zero test.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Saját tőke arány (Saját tőke / Mérlegfőösszeg)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {elozoEv.ToString()}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = {elozoEv.ToString()}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {elozoEv.ToString()})
    END AS PreviousValue
").FirstOrDefault());

                        // ROS uses income-statement rows, which carry the Eksor_ prefix and are
                        // stored in the same MentettMerleg table. It divides Eksor_a012 by
                        // Eksor_e107 and gives NULL when the e107 sum is 0. Example: 50 over 1,000
                        // gives 0.05.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Árbevétel-arányos nyereség (ROS) (Adózott eredmény / Értékesítés nettó árbevétele)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Eksor_e107'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Eksor_e107'
                AND MTipus = 1
                AND MEvszam = {elozoEv.ToString()}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {elozoEv.ToString()}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = {elozoEv.ToString()})
    END AS PreviousValue
").FirstOrDefault());

                        // ROA mixes the two statements: Eksor_a012 from the income statement over
                        // Msor_e112 from the balance sheet, both for the same MEvszam and MTipus
                        // 1.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Eszközarányos nyereség (ROA) (Adózott eredmény / Eszközök összesen)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {elozoEv.ToString()}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {elozoEv.ToString()}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {elozoEv.ToString()})
    END AS PreviousValue
                ").FirstOrDefault());

                        // ROE: Eksor_a012 over Msor_s004. A zero s004 sum gives NULL; a negative
                        // sum passes the zero test and is divided by as it is.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Sajáttőke-arányos nyereség (ROE) (Adózott eredmény / Saját tőke)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_s004'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_s004'
                AND MTipus = 1
                AND MEvszam = {elozoEv.ToString()}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {elozoEv.ToString()}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = {elozoEv.ToString()})
    END AS PreviousValue
                ").FirstOrDefault());


                        // Asset turnover: Eksor_e107 over Msor_e112. Example: 2,000 over 1,000
                        // gives 2.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Eszközforgási sebesség (Értékesítés nettó árbevétele / Eszközök összesen)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {elozoEv.ToString()}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = {elozoEv.ToString()}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {elozoEv.ToString()})
    END AS PreviousValue
                ").FirstOrDefault());

                    }
                    catch (Exception)
                    {

                        // Any exception from these queries shows this message, not only a missing
                        // balance sheet. Execution then continues to the count check below.
                        CustomMessageBox.Show("Az egyszerűsített mérleg hiányzik. Kérem, hogy állítsa össze.");
                    }
                }
                else
                {
                    // Runs the same eight formulas as the two-year branch, with the PreviousValue
                    // column left out of every SELECT.
                    try
                    {
                        // Current-year liquidity ratio, f010 over r015, with the same NULL
                        // handling as the two-year form.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT
Name = 'Likviditási ráta (Forgóeszközök / Rövid lejáratú kötelezettségek)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015' 
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_f010'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg 
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue
").FirstOrDefault());

                        // Current-year quick ratio: (f010 − k046) / r015, with the zero test on
                        // r015. If k046 has no rows its sum is NULL, and the subtraction then
                        // makes the whole ratio NULL. Example: (1,500 − 300) / 1,000 = 1.2.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Gyorsráta ((Forgóeszközök-Készletek) / Rövid lejáratú kötelezettségek)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            ((SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_f010'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) -
             (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_k046'
                AND MTipus = 1
                AND MEvszam = {aktualEv})) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue
").FirstOrDefault());


                        // Current-year debt ratio, k066 over e112.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Eladósodottsági mutató (Kötelezettségek / Mérlegfőösszeg)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_k066'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue").FirstOrDefault());

                        // Current-year equity ratio, s004 over e112.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Saját tőke arány (Saját tőke / Mérlegfőösszeg)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue").FirstOrDefault());

                        // Current-year ROS, Eksor_a012 over Eksor_e107.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Árbevétel-arányos nyereség (ROS) (Adózott eredmény / Értékesítés nettó árbevétele)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Eksor_e107'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue").FirstOrDefault());

                        // Current-year ROA, Eksor_a012 over Msor_e112.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Eszközarányos nyereség (ROA) (Adózott eredmény / Eszközök összesen)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue").FirstOrDefault());

                        // Current-year ROE, Eksor_a012 over Msor_s004.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Sajáttőke-arányos nyereség (ROE) (Adózott eredmény / Saját tőke)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_s004'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue").FirstOrDefault());

                        // Current-year asset turnover, Eksor_e107 over Msor_e112.
                        Ratios.Add(context.Database.SqlQuery<FinancialRatio>($@"
SELECT Name = 'Eszközforgási sebesség (Értékesítés nettó árbevétele / Eszközök összesen)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {aktualEv}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = {aktualEv}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {aktualEv})
    END AS CurrentValue").FirstOrDefault());
                    }
                    catch (Exception)
                    {

                        // Handled as in the two-year branch: ratios added before the failure are
                        // kept.
                        CustomMessageBox.Show("Az egyszerűsített mérleg hiányzik. Kérem, hogy állítsa össze.");
                    }
                }


                // Each query that completes adds exactly one entry, so the list is empty only when
                // the first query of the branch throws.
                if (Ratios.Count == 0)
                {
                    // In this case nothing is put on the clipboard and the empty local builder is
                    // returned.
                    MessageBox.Show("Nincsenek adatok a másoláshoz.");
                    return clipboardContent;
                }

                // GetIntroText fills {0} with the company short name. The year is concatenated
                // into the format beforehand, so it is not a format argument.
                string introText = GetIntroText("Ezek a {0} tárgyévi (" + aktualEv + ") mutató számai:");
                clipboardContent.AppendLine(introText);
                // The header columns match the fields written on each row below: three in the
                // two-year form, two otherwise.
                if (text == "teljes_ev")
                    clipboardContent.AppendLine("Név\tTárgyév\tElőzőÉv");
                else
                    clipboardContent.AppendLine("Név\tTárgyév");

                if (text == "teljes_ev")
                    foreach (var ratio in Ratios)
                    {
                        // Writes one ratio per line with tab-separated cells. Values use their
                        // default ToString formatting and are not rounded.
                        clipboardContent.AppendLine($"{ratio.Name}\t{ratio.CurrentValue}\t{ratio.PreviousValue}");
                    }
                else
                    foreach (var ratio in Ratios)
                    {
                        // Same layout without the previous-year cell.
                        clipboardContent.AppendLine($"{ratio.Name}\t{ratio.CurrentValue}");
                    }

                try
                {
                    // Another process may hold the clipboard for a moment, and Clipboard.SetText
                    // then throws COMException. The code makes up to five attempts, 100 ms apart.
                    // If all five fail, the loop ends without a message and the text is still
                    // returned.
                    for (int i = 0; i < 5; i++)
                    {
                        try
                        {
                            // WPF clipboard calls must run on an STA thread. Invoke runs the call
                            // on the UI dispatcher's thread and blocks until it finishes, so this
                            // method can itself run off the UI thread.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Clipboard.SetText(clipboardContent.ToString());

                            });
                            break;
                        }
                        catch (COMException)
                        {
                            // Sleep blocks the calling thread. When that is the UI thread, the
                            // window stops responding for up to about half a second across the
                            // tries.
                            Thread.Sleep(100);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors other than COMException end up here, for example a null
                    // Application.Current. The message and stack trace are shown, and the text is
                    // still returned.
                    MessageBox.Show($"Hiba történt: {ex.Message}\n\nStack Trace: {ex.StackTrace}");
                }

                // Returns the same text that was placed on the clipboard.
                return clipboardContent;
            }
        }

        /// <summary>
        /// Builds one of six named reports, chosen by text: top customers, top products, geographic
        /// spread, monthly seasonality and two ledger extracts. Each branch queries through
        /// ExecuteQuery and then writes through CopyToClipboardAndSaveToDatabase. The branches are
        /// independent ifs, so an unknown key does nothing except return the static builder as it
        /// stands.
        /// </summary>
        public static StringBuilder EgyediMi(string text)
        {
            // Top customers: invoices flagged 'V' up to the date in AlapDoc.datum_feltetel,
            // totalled per EladoNev.
            if (text == "Fontosvevok")
            {
                // DENSE_RANK gives tied totals the same rank with no gaps, and the filter keeps
                // ranks up to the ceiling of 10% of the distinct names. Example: 25 names give
                // CEILING(2.5) = 3, so ranks 1 to 3 are kept, which can be more than three rows
                // when totals tie. With a single name the limit is CEILING(0.1) = 1, so that name
                // is listed.
                var results = ExecuteQuery(
$@"WITH VevoForgalom AS (
  SELECT 
    EladoNev AS Vevők, 
    SUM(Vegosszeghuf) AS Összesen, 
    DENSE_RANK() OVER (ORDER BY SUM(Vegosszeghuf) DESC) AS Rangsor
  FROM BeolvSzamlak
  WHERE VevoSzallJelzes = 'V' and Szladatum <= @datum
  GROUP BY EladoNev
)
SELECT Vevők, Összesen 
FROM VevoForgalom 
WHERE Rangsor <= (SELECT CEILING(COUNT(*) * 0.1) FROM VevoForgalom)",
                new[] { "Vevők", "Összesen" },
                item => new object[]
                {
                    item.Keys.FirstOrDefault(k => k.EndsWith("Vevők")) is string vevőKulcs ? item[vevőKulcs]?.ToString() : "",
                    item.Keys.FirstOrDefault(k => k.EndsWith("Összesen")) is string osszesKulcs && item[osszesKulcs] != null ? Convert.ToDecimal(item[osszesKulcs]).ToString("N0") : "0"
                },
                View.AlapDoc.datum_feltetel);


                // Holds the saved sales revenue, which only the prompt-style intro uses.
                string arbevetel;

                using (var context = new Context(Felvitel_Cegek.Connstring))
                {
                    // Reads MEgyenlegE of row Eksor_e107 for the current year, passing "" as @p0
                    // when no year is set. When no row comes back, FirstOrDefault on decimal gives
                    // 0. "N" formats the amount with two decimals in the current culture.
                    arbevetel = context.Database.SqlQuery<decimal>("SELECT MEgyenlegE FROM MentettMerleg where MEvszam=@p0 and MMerlegkod ='Eksor_e107'", MainWindow.aktualYear ?? "").FirstOrDefault().ToString("N");
                }

                // Scans the listed names for MAGÁNSZEMÉLY in any letter case. When one is present,
                // an extra explanatory sentence is spliced into the prompt; otherwise "" is.
                var magánszemély = results.AsEnumerable()
                    .Any(row => row["Vevők"]?.ToString().IndexOf("MAGÁNSZEMÉLY", StringComparison.OrdinalIgnoreCase) >= 0)
                    ? "A listában szereplő MAGÁNSZEMÉLY partner önálló magánszemély vásárlók gyűjtő kifejezése. " : "";


                // egyedi_hivas chooses between a prompt that includes revenue and ends in a
                // question, and a plain heading. The row formats differ too: the prompt form puts
                // a colon after the name.
                if (View.AlapDoc.egyedi_hivas)
                {
                    // A zero revenue formatted with a comma decimal separator reads "0,00". In
                    // that case a request to fill in the amount replaces the number.
                    string introText = GetIntroText("Ezek az {0} fő vevői. A lista az összes vevőből rangsorban a legfelső 10%-ot tartalmazza. Az árbevétel: " + (arbevetel != "0,00" ? arbevetel : "(Kérem töltse ki az árbevétel összegét)") + $" ezer forint.{magánszemély}A könyvvizsgálati dokumentációmhoz milyen következtetést tudsz levonni erre az ügyfélkörre vonatkozóan?\r\n");
                    // true also stores the table as RTF in the File_mentes record at
                    // AlapDoc.miIndex.
                    CopyToClipboardAndSaveToDatabase(results, introText, row => $"{row["Vevők"]}:\t {row["Összesen"]} Ft", true);
                }
                else
                {
                    // Plain form: a short heading that states the same top-10% rule.
                    string introText = GetIntroText("Ezek az {0} fő vevői. A lista az összes vevőből rangsorban a legfelső 10%-ot tartalmazza:\r\n");
                    CopyToClipboardAndSaveToDatabase(results, introText, row => $"{row["Vevők"]}\t {row["Összesen"]} Ft", true);
                }
            }

            // Top products: invoice lines flagged 'V' up to the date, grouped by product name and
            // unit.
            if (text == "Fobevetel")
            {
                // TRY_CONVERT returns NULL for text that is not a valid numeric(38,2) instead of
                // failing, and SUM skips NULLs, so malformed quantities or prices drop out of the
                // totals. The join brings in the invoice date for the @datum filter. TOP 10 after
                // the ORDER BY keeps the ten highest revenues.
                var results = ExecuteQuery(
$@"
SELECT TOP 10 Termeknev Terméknév, Mertekegys Mértékegység, 
SUM(try_convert(numeric(38, 2), Menny)) AS ÖsszesMennyiség, 
SUM(try_convert(numeric(38, 2), Bruttoarhuf)) AS ÖsszesÁrbevétel 
FROM BeolvSzamlakTetel a  
left join BeolvSzamlak b on a.BeolvSzamlakId = b.BeolvSzamlakId
where a.VSzJelzes = 'V'  and Szladatum <= @datum
GROUP BY Termeknev, Mertekegys ORDER BY ÖsszesÁrbevétel DESC
",
                new[] { "Terméknév", "ÖsszesMennyiség", "Mértékegység", "ÖsszesÁrbevétel" },
                item => new object[]
                {
                    item.Keys.FirstOrDefault(k => k.EndsWith("Terméknév")) is string termeknevKulcs ? item[termeknevKulcs]?.ToString() : "",
                    item.Keys.FirstOrDefault(k => k.EndsWith("ÖsszesMennyiség")) is string osszesMennyisegKulcs && item[osszesMennyisegKulcs] != null ? Convert.ToDecimal(item[osszesMennyisegKulcs]).ToString("N0") : "0",
                    item.Keys.FirstOrDefault(k => k.EndsWith("Mértékegység")) is string mertekegysegKulcs ? item[mertekegysegKulcs]?.ToString() : "",
                    item.Keys.FirstOrDefault(k => k.EndsWith("ÖsszesÁrbevétel")) is string osszesArbevetelKulcs && item[osszesArbevetelKulcs] != null ? Convert.ToDecimal(item[osszesArbevetelKulcs]).ToString("N0") : "0"
                },
                View.AlapDoc.datum_feltetel);



                if (View.AlapDoc.egyedi_hivas)
                {
                    // The placeholder text below is used when no main-activity record exists.
                    string fokod = "";
                    decimal fbevetel = 0;
                    using (var context = new Context(Felvitel_Cegek.Connstring))
                    {
                        // Looks up the saved answer to "Főtevékenység" among the MunkaProgId -1
                        // records.
                        Model.File_mentes file_mentes = context.File_mentes.Where(x => x.MunkaProgId == -1 && x.DataQuestion == "Főtevékenység").FirstOrDefault();
                        string[] result = null;
                        if (file_mentes != null)
                        {
                            // DataResponse is |-separated. The next step takes the third field, so
                            // the stored answer needs at least three fields, or the index throws.
                            result = file_mentes.DataResponse.Split('|');

                        }

                        // Example: "x|y|z" gives fokod "z".
                        fokod = result != null ? result[2] : "(A fő tevékenység kitöltendő)";
                        // Totals every 'V' invoice. No date parameter is bound here, so this total
                        // is not limited by datum_feltetel the way the listed products are. The ??
                        // 0 covers the NULL that SUM returns when there are no rows.
                        fbevetel = context.Database.SqlQuery<decimal?>($"SELECT Sum(Vegosszeghuf)  FROM BeolvSzamlak where VevoSzallJelzes = 'V'").FirstOrDefault() ?? 0;
                    }
                    // fokod and the formatted total are concatenated into the format string first,
                    // leaving only {0} for the company name.
                    string introText = GetIntroText("A(z) {0} fő tevékenységi köre a " + fokod + ". (Itt tömören írja le, hogy mivel foglalkozik a társaság, miben erős és mi biztosítja a piaci pozícióját.) A vállalkozásnak ezek a legjobban jövedelmező termékei illetve szolgáltatásai. A lista rangsorban az első 10 darabot tartalmazza. Az árbevétel teljes összege:" + fbevetel.ToString("N") + " forint. Kérlek határozd meg, hogy a tevékenységi kör és termékek/szolgáltatások jellemzői milyen inherens kockázatokat hordoznak. A következtetéseket szeretném egy könyvvizsgálói dokumentációhoz felhasználni.");
                    // Four cells per line: name, quantity, unit and revenue.
                    CopyToClipboardAndSaveToDatabase(results, introText, row => $"{row["Terméknév"]}:\t  {row["ÖsszesMennyiség"]} \t {row["Mértékegység"]} \t {row["ÖsszesÁrbevétel"]} Ft", true);
                }
                else
                {
                    // Plain form: a short heading and the same four values separated by tabs.
                    string introText = GetIntroText("Ezek az {0} legjobban jövedelmező termékei, illetve szolgáltatásai. Rangsorban az első 10 darab:\r\n");
                    CopyToClipboardAndSaveToDatabase(results, introText, row => $"{row["Terméknév"]}\t {row["ÖsszesMennyiség"]} \t {row["Mértékegység"]} \t {row["ÖsszesÁrbevétel"]} Ft", true);
                }
            }

            // Geographic coverage: customer revenue summed per locality taken from the matching
            // Partner record.
            if (text == "Lefedettseg")
            {
                // The join matches invoice EladoNev to PartnerNev. Invoices without a partner
                // match get a NULL Helyiseg and are dropped by the HAVING. Filtering
                // VevoSzallJelzes in HAVING works because it is a grouping column. Groups with a
                // zero total or an empty locality are dropped, and TOP 100 keeps the largest.
                var results = ExecuteQuery(
                $@"SELECT TOP 100 Helyiseg AS Helyiség, SUM(Vegosszeghuf) AS Árbevétel 
                                FROM BeolvSzamlak a
                                LEFT JOIN Partner b ON EladoNev = PartnerNev
                                where  Szladatum <= @datum
                                GROUP BY Helyiseg, VevoSzallJelzes 
                                HAVING SUM(Vegosszeghuf) <> 0 AND VevoSzallJelzes = 'V' and Helyiseg is not null and Helyiseg <> '' 
                                ORDER BY SUM(Vegosszeghuf) DESC",
                new[] { "Helyiség", "Árbevétel" },
                item => new object[]
                {
                    item.Keys.FirstOrDefault(k => k.EndsWith("Helyiség")) is string helysegKulcs ? item[helysegKulcs]?.ToString() : "",
                    item.Keys.FirstOrDefault(k => k.EndsWith("Árbevétel")) is string arbevetelKulcs && item[arbevetelKulcs] != null ? Convert.ToDecimal(item[arbevetelKulcs]).ToString("N0") : "0"
                },
                View.AlapDoc.datum_feltetel);


                if (View.AlapDoc.egyedi_hivas)
                {
                    // The prompt form asks for an analysis and states the limits of the list.
                    string introText = GetIntroText("Kérlek, hogy a könyvvizsgálati dokumentációmhoz elemezd a földrajzi lefedettséget a(z) {0} következőkben megadott értékesítési adatok alapján. A lista a vállalkozás helyiségenként összesített árbevételét tartalmazza (maximum: az első 100-at). Nem tartalmazza viszont a magánszemélyek címeit ha vannak és az export árbevétel esetében sem tartalmazza a helységeket:\r\n");
                    CopyToClipboardAndSaveToDatabase(results, introText, row => $"{row["Helyiség"]}:\t {row["Árbevétel"]} Ft", true);
                }
                else
                {
                    // The plain heading carries an instruction for the user to delete a sentence
                    // when there are no private buyers.
                    string introText = GetIntroText("Ezek a(z) {0} értékesítési adatai a földrajzi lefedettség vizsgálatához. A lista a vállalkozás helyiségenként összesített árbevételét tartalmazza (maximum: az első 100-at). Nem tartalmazza viszont a magánszemélyek címeit. <- Kérem törölje ezt a részt ha nincsenek magánszemély vásárlók:\r\n");
                    CopyToClipboardAndSaveToDatabase(results, introText, row => $"{row["Helyiség"]}\t {row["Árbevétel"]} Ft", true);
                }
            }

            // Seasonality: one row for each year and month that has sales.
            if (text == "Szezonalitas")
            {
                // The window AVG runs over the grouped monthly sums, so ÉvesÁtlag is the mean of
                // the months present in that year, not of twelve. SzezonálisVáltozás is (month −
                // mean) / mean: a month of 120 against a mean of 100 gives 0.2, and one of 80
                // gives −0.2. Months without invoices have no row. The mapper prints the change
                // unrounded through double.ToString.
                var results = ExecuteQuery(
$@"
SELECT YEAR(Szladatum) AS [Év], MONTH(Szladatum) AS [Hó], SUM(Vegosszeghuf) AS Árbevétel, AVG(SUM(Vegosszeghuf)) OVER (PARTITION BY YEAR(Szladatum)) AS ÉvesÁtlag,
(SUM(Vegosszeghuf) - AVG(SUM(Vegosszeghuf)) OVER (PARTITION BY YEAR(Szladatum))) / AVG(SUM(Vegosszeghuf)) OVER (PARTITION BY YEAR(Szladatum)) AS SzezonálisVáltozás
FROM BeolvSzamlak where VevoSzallJelzes = 'V' and  Szladatum <= @datum
GROUP BY YEAR(Szladatum), MONTH(Szladatum)ORDER BY Év, Hó
",
                new[] { "Év", "Hó", "Árbevétel", "ÉvesÁtlag", "SzezonálisVáltozás" },
                item => new object[]
                {
                    item.Keys.FirstOrDefault(k => k.EndsWith("Év")) is string evKulcs ? item[evKulcs]?.ToString() : "",
                    item.Keys.FirstOrDefault(k => k.EndsWith("Hó")) is string honapKulcs ? item[honapKulcs]?.ToString() : "",
                    item.Keys.FirstOrDefault(k => k.EndsWith("Árbevétel")) is string arbevetelKulcs && item[arbevetelKulcs] != null ? Convert.ToDecimal(item[arbevetelKulcs]).ToString("N0") : "0",
                    item.Keys.FirstOrDefault(k => k.EndsWith("ÉvesÁtlag")) is string evesAtlagKulcs && item[evesAtlagKulcs] != null ? Convert.ToDecimal(item[evesAtlagKulcs]).ToString("N0") : "0",
                    item.Keys.FirstOrDefault(k => k.EndsWith("SzezonálisVáltozás")) is string szezonalisValtozasKulcs && item[szezonalisValtozasKulcs] != null ? Convert.ToDouble(item[szezonalisValtozasKulcs]).ToString() : "0"
                },
                View.AlapDoc.datum_feltetel);


                if (View.AlapDoc.egyedi_hivas)
                {
                    // Prompt form; each line reads "year - month : revenue - average - change".
                    string introText = GetIntroText("Elemezd kérlek a könyvvizsgálati dokumentációmhoz a(z) {0} összesített árbevétel adatait a szezonalitás szempontjából:\r\n");
                    CopyToClipboardAndSaveToDatabase(results, introText, row => $"{row["Év"]} - {row["Hó"]} : {row["Árbevétel"]} - {row["ÉvesÁtlag"]} - {row["SzezonálisVáltozás"]} ", true);
                }
                else
                {
                    // Plain form with the same five values separated by tabs.
                    string introText = GetIntroText("Ez a kimutatás a(z) {0} az árbevétel havi összesítéseit tartalmazza a szezonalitás vizsgálatához:\r\n");
                    CopyToClipboardAndSaveToDatabase(results, introText, row => $"{row["Év"]} \t {row["Hó"]} \t {row["Árbevétel"]} \t {row["ÉvesÁtlag"]} \t {row["SzezonálisVáltozás"]} ", true);
                }
            }

            // Financing: accounts from ledger table Fok in classes 3 and 4, with no date filter.
            if (text == "Finanszirozas")
            {
                // fk is compared as text, so > '3' and < '5' keep codes from "30…" through "4…".
                // "311" and "499" pass, while "3" alone and "5" fail. The text has no @datum, so
                // ExecuteQuery binds no parameter.
                var results = ExecuteQuery(
                $@"SELECT fk FőkönyviSzám, fkn Megnevezés, e Egyenleg From Fok where fk > '3' and fk < '5' order by fk",
                new[] { "FőkönyviSzám", "Megnevezés", "Egyenleg" },
                item => new object[]
                {
                    item.Keys.FirstOrDefault(k => k.EndsWith("FőkönyviSzám")) is string fokszamKulcs ? item[fokszamKulcs]?.ToString() : "",
                    item.Keys.FirstOrDefault(k => k.EndsWith("Megnevezés")) is string megnevezesKulcs ? item[megnevezesKulcs]?.ToString() : "",
                    item.Keys.FirstOrDefault(k => k.EndsWith("Egyenleg")) is string egyenlegKulcs && item[egyenlegKulcs] != null ? Convert.ToDecimal(item[egyenlegKulcs]).ToString("N0") : "0"
                });


                string introText = GetIntroText("Ez az {0} főkönyvi kivonatából a 3-as és a 4-es számlaosztály. Kérlek, hogy a könyvvizsgálói dokumentációmhoz mutasd be, hogy hogyan történik a vállalkozás finanszírozása.\r\n");
                // false means the ledger extract is only copied and appended, not stored as RTF.
                CopyToClipboardAndSaveToDatabase(results, introText, row => $"{row["FőkönyviSzám"]} {row["Megnevezés"]}: {row["Egyenleg"]} Ft", false);
            }

            // Investments: ledger codes below 5, again compared as text.
            if (text == "Befektetés")
            {
                // < '5' keeps every code that sorts before "5", so "1…" to "4…" pass, as do codes
                // starting with "0".
                var results = ExecuteQuery(
                $@"SELECT fk FőkönyviSzám, fkn Megnevezés, e Egyenleg From Fok where fk < '5' order by fk",
                new[] { "FőkönyviSzám", "Megnevezés", "Egyenleg" },
                item => new object[]
                {
                    item.Keys.FirstOrDefault(k => k.EndsWith("FőkönyviSzám")) is string fokszamKulcs ? item[fokszamKulcs]?.ToString() : "",
                    item.Keys.FirstOrDefault(k => k.EndsWith("Megnevezés")) is string megnevezesKulcs ? item[megnevezesKulcs]?.ToString() : "",
                    item.Keys.FirstOrDefault(k => k.EndsWith("Egyenleg")) is string egyenlegKulcs && item[egyenlegKulcs] != null ? Convert.ToDecimal(item[egyenlegKulcs]).ToString("N0") : "0"
                });


                string introText = GetIntroText("Ez az {0} főkönyvi kivonatából az 1 - 4 számlaosztály. Kérlek, hogy a könyvvizsgálói dokumentációmhoz mutasd be, hogy milyen befektetései vannak a vállalkozásnak.\r\n");
                // Like the financing extract, this is copied but not stored.
                CopyToClipboardAndSaveToDatabase(results, introText, row => $"{row["FőkönyviSzám"]} {row["Megnevezés"]}: {row["Egyenleg"]} Ft", false);
            }

            // Returns the static builder, with this call's report appended after any earlier ones.
            return clipboardContent;
        }

        /// <summary>
        /// Runs raw SQL and copies each row into a DataTable whose columns carry the given names
        /// and are all of type string. rowMapper receives each reader row as a name-to-value
        /// dictionary and must return its values in columnNames order, since Rows.Add assigns them
        /// by position.
        /// </summary>
        private static DataTable ExecuteQuery(string query, string[] columnNames, Func<Dictionary<string, object>, object[]> rowMapper, object datumFeltetel = null)
        {
            var results = new DataTable();
            foreach (var columnName in columnNames)
            {
                // Every column is a string, so callers format numbers in the mapper, for example
                // with "N0".
                results.Columns.Add(new DataColumn(columnName, typeof(string)));
            }

            using (var context = new Context(Felvitel_Cegek.Connstring))
            {
                // Uses the context's own connection; the inner using disposes it before the
                // context is disposed.
                using (var connection = context.Database.Connection)
                {
                    // Opened explicitly because a raw ADO.NET command needs an open connection
                    // before ExecuteReader.
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = query;
                        // The parameter is added only when the query text mentions @datum, so the
                        // ledger queries run without one. A null datumFeltetel is sent as "".
                        if (query.Contains("@datum"))
                        {
                            var parameter = command.CreateParameter();
                            parameter.ParameterName = "@datum";
                            parameter.Value = datumFeltetel ?? (object)"";
                            command.Parameters.Add(parameter);
                        }

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var rowValues = new Dictionary<string, object>();
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    // DBNull becomes null, so the mappers' != null checks fall
                                    // back to "0" and text cells become null.
                                    rowValues[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                                }

                                // True whenever the result has at least one column.
                                if (rowValues.Count > 0)
                                {
                                    // For "Szezonalitas" the dictionary holds Év, Hó, Árbevétel,
                                    // ÉvesÁtlag and SzezonálisVáltozás, and the mapper returns
                                    // five values in that order.
                                    results.Rows.Add(rowMapper(rowValues));
                                }
                            }
                        }
                    }
                }
            }
            // A query with no rows gives a table that has its columns but no rows.
            return results;
        }

        /// <summary>
        /// Renders a DataTable as text: a header of column names plus one formatted line per row.
        /// It can store that text as RTF in the File_mentes record at AlapDoc.miIndex. It then
        /// copies the intro plus table to the clipboard and appends the result to clipboardContent.
        /// </summary>
        private static void CopyToClipboardAndSaveToDatabase(DataTable results, string introText, Func<DataRow, string> rowFormatter, bool table_mentes)
        {
            var clipboardText = new StringBuilder();
            // The header uses the DataTable column names, which callers set to the same names
            // their row formatters read.
            clipboardText.AppendLine(string.Join("\t", results.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));

            foreach (DataRow row in results.Rows)
            {
                // rowFormatter chooses the separators for each row; the header is always joined
                // with tabs.
                clipboardText.AppendLine(rowFormatter(row));
            }

            // Storing happens before the intro is inserted, so the saved RTF holds only the header
            // and rows.
            if (table_mentes)
            {
                using (var context = new Context(Felvitel_Cegek.Connstring))
                {
                    // A WinForms RichTextBox is used here only to turn the plain text into RTF
                    // through its Rtf property.
                    var richTextBox = new System.Windows.Forms.RichTextBox();
                    richTextBox.Text = clipboardText.ToString();

                    // The content begins after the control words "\f0\fs17", and +8 is their
                    // length, so start points at the first character of text. This relies on the
                    // RichTextBox's default font producing exactly that tag.
                    int start = richTextBox.Rtf.IndexOf("\\f0\\fs17") + 8;
                    // hossz is a length, not a position: it runs from start up to the last "\par",
                    // so the trailing paragraph mark and closing brace are dropped. The text
                    // always ends with a newline from AppendLine, which is what puts a final
                    // "\par" there.
                    int hossz = richTextBox.Rtf.LastIndexOf("\\par") - start;

                    // A fixed RTF header is put in front of the cut-out body; Trim removes
                    // whitespace at the cut edges.
                    string cleanedRtf = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033" + richTextBox.Rtf.Substring(start, hossz).Trim();

                    // Find looks the row up by its primary key, AlapDoc.miIndex. When no row has
                    // that key, nothing is saved and no error is raised.
                    var file_mentes = context.File_mentes.Find(AlapDoc.miIndex);
                    if (file_mentes != null)
                    {
                        file_mentes.DataResponse = cleanedRtf;
                        context.SaveChanges();
                    }
                }
            }

            // Inserts the intro and a line break at the front, so the clipboard receives intro,
            // header and rows in that order.
            clipboardText.Insert(0, introText + System.Environment.NewLine);

            try
            {
                // The same five-try clipboard retry as in Mutato_szamok.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            System.Windows.Clipboard.SetText(clipboardText.ToString());
                        });
                        break;
                    }
                    catch (COMException)
                    {
                        // Only COMException is retried; any other exception leaves the loop for
                        // the outer catch.
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports failures other than COMException; the text is still appended below.
                System.Windows.MessageBox.Show($"Hiba történt: {ex.Message}\n\nStack Trace: {ex.StackTrace}");
            }


            // Appended even when copying failed, so EgyediMi returns the report either way.
            // clipboardText already ends with a newline, so AppendLine leaves a blank line between
            // consecutive reports.
            clipboardContent.AppendLine(clipboardText.ToString());
        }

        /// <summary>
        /// Fills {0} in format with the company short name taken from the stored answers.
        /// </summary>
        private static string GetIntroText(string format)
        {
            using (var context = new Context(Felvitel_Cegek.Connstring))
            {
                // Takes the first record whose question contains the short-name phrase, with no
                // MunkaProgId filter. When none is found the result is null.
                string introText = context.Database.SqlQuery<string>("SELECT DataResponse From File_mentes where DataQuestion like '%A cég rövidített elnevezése%'").FirstOrDefault();
                // string.Format writes a null argument as empty text, so a missing name leaves a
                // gap rather than failing. Any other braces in format must form valid
                // placeholders, or string.Format throws.
                return string.Format(format, introText);
            }
        }


    }
}
