/*
 * Builds the list of balance-sheet ratios shown for the current and the previous year. The
 * constructor runs LoadData at once. LoadData reads the year from MainWindow.aktualYear and, if
 * one is set, runs eight raw SQL queries against MentettMerleg. Each query returns one row with a
 * name and two nullable quotients. Every figure is a SUM of MEgyenlegHUF over rows with one
 * MMerlegkod code, MTipus = 1 and the given year. Rows are added to Ratios in query order, which
 * is therefore their display order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Ixnenex.ViewModel
{
    public class FinancialRatiosViewModel
    {
        /// <summary>
        /// Filled only by LoadData in the constructor; when no year is set it stays empty.
        /// </summary>
        public ObservableCollection<FinancialRatio> Ratios { get; } = new ObservableCollection<FinancialRatio>();

        /// <summary>The table MerlegElemzes copies to the clipboard.</summary>
        public static string KivalasztottTabla { get; set; } = "Mutatószámok";

        /// <summary>
        /// The queries run synchronously, so creating this view model blocks the calling thread
        /// until all eight have returned.
        /// </summary>
        public FinancialRatiosViewModel()
        {
            LoadData();
        }

        private void LoadData()
        {
            // One context serves all eight queries and is disposed when LoadData leaves, the early
            // return included.
            using (Context context = new Context(Felvitel_Cegek.Connstring))
            {
                // aktualYear is a string, and int.Parse throws on text that is not a whole number;
                // that exception propagates out of the constructor.
                var evszam = MainWindow.aktualYear;
                int evszamAktual = 0;
                int evszamElozo = 0;
                // A year string N gives evszamAktual = N and evszamElozo = N − 1. These fill {0}
                // and {1} in every query and are passed as query parameters, not pasted into the
                // SQL text.
                if (evszam != null)
                {
                    evszamAktual = int.Parse(evszam);
                    evszamElozo = evszamAktual - 1;
                }
                else
                {
                    // Resets the view's flag and reports the missing data before any query runs.
                    View.MerlegElemzes.megjelent_mar = false;
                    ErrorHandlingService.NotifyError("Még nincsenek könyvelési adatok.");
                    return;
                }
                // Current ratio Msor_f010 / Msor_r015. A SELECT with no FROM yields exactly one
                // row, which FirstOrDefault takes. If no rows match a code, SUM gives NULL, the '=
                // 0' test is not true, and the ELSE branch divides by NULL, so the value comes
                // back NULL instead of raising an error. CAST to FLOAT keeps the fraction: 1 500
                // 000 / 1 000 000 = 1.5.
                Ratios.Add(context.Database.SqlQuery<FinancialRatio>(@"
SELECT
Name = 'Likviditási ráta (Forgóeszközök / Rövid lejáratú kötelezettségek)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015' 
                AND MTipus = 1
                AND MEvszam = {0}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_f010'
               AND MTipus = 1
               AND MEvszam = {0}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg 
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = {0})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015' 
                AND MTipus = 1
                AND MEvszam = {1}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_f010'
               AND MTipus = 1
               AND MEvszam = {1}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg 
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = {1})
    END AS PreviousValue
", evszamAktual, evszamElozo).FirstOrDefault());
                // Quick ratio (Msor_f010 − Msor_k046) / Msor_r015. The zero test guards the
                // denominator, so a zero Msor_r015 gives NULL instead of a division error.
                // Example: (1 500 000 − 500 000) / 1 000 000 = 1.0.
                Ratios.Add(context.Database.SqlQuery<FinancialRatio>(@"
SELECT Name = 'Gyorsráta ((Forgóeszközök-Készletek) / Rövid lejáratú kötelezettségek)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015'
                AND MTipus = 1
                AND MEvszam = {0}) = 0 THEN NULL
        ELSE
            ((SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_f010'
                AND MTipus = 1
                AND MEvszam = {0}) -
             (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_k046'
                AND MTipus = 1
                AND MEvszam = {0})) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = {0})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015'
                AND MTipus = 1
                AND MEvszam = {1}) = 0 THEN NULL
        ELSE
            ((SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_f010'
                AND MTipus = 1
                AND MEvszam = {1}) -
             (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_k046'
                AND MTipus = 1
                AND MEvszam = {1})) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = {1})
    END AS PreviousValue
", evszamAktual, evszamElozo).FirstOrDefault());
                // Debt ratio Msor_k066 / Msor_e112, guarded on Msor_e112 in the same way; for
                // example 400 000 / 2 000 000 = 0.2.
                Ratios.Add(context.Database.SqlQuery<FinancialRatio>(@"
SELECT Name = 'Eladósodottsági mutató (Kötelezettségek / Mérlegfőösszeg)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {0}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_k066'
               AND MTipus = 1
               AND MEvszam = {0}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {0})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {1}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_k066'
               AND MTipus = 1
               AND MEvszam = {1}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {1})
    END AS PreviousValue
", evszamAktual, evszamElozo).FirstOrDefault());
                // Equity ratio Msor_s004 / Msor_e112, over the same denominator as the debt ratio;
                // 1 600 000 / 2 000 000 = 0.8. A negative Msor_s004 gives a negative ratio, not
                // NULL, because only a zero denominator is tested.
                Ratios.Add(context.Database.SqlQuery<FinancialRatio>(@"
SELECT Name = 'Saját tőke arány (Saját tőke / Mérlegfőösszeg)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {0}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = {0}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {0})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {1}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = {1}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {1})
    END AS PreviousValue
", evszamAktual, evszamElozo).FirstOrDefault());
                // Return on sales Eksor_a012 / Eksor_e107, built from Eksor_ codes only; a zero
                // Eksor_e107 yields NULL. For example 150 000 / 3 000 000 = 0.05.
                Ratios.Add(context.Database.SqlQuery<FinancialRatio>(@"
SELECT Name = 'Árbevétel-arányos nyereség (ROS) (Adózott eredmény / Értékesítés nettó árbevétele)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Eksor_e107'
                AND MTipus = 1
                AND MEvszam = {0}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {0}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = {0})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Eksor_e107'
                AND MTipus = 1
                AND MEvszam = {1}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {1}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = {1})
    END AS PreviousValue
", evszamAktual, evszamElozo).FirstOrDefault());
                // Return on assets combines the Eksor_a012 numerator with the Msor_e112 total; 150
                // 000 / 2 000 000 = 0.075.
                Ratios.Add(context.Database.SqlQuery<FinancialRatio>(@"
SELECT Name = 'Eszközarányos nyereség (ROA) (Adózott eredmény / Eszközök összesen)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {0}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {0}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {0})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {1}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {1}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {1})
    END AS PreviousValue
                ", evszamAktual, evszamElozo).FirstOrDefault());
                // Return on equity Eksor_a012 / Msor_s004. The guard tests only for exactly zero,
                // so a small nonzero Msor_s004 of 1 000 gives 150 000 / 1 000 = 150.
                Ratios.Add(context.Database.SqlQuery<FinancialRatio>(@"
SELECT Name = 'Sajáttőke-arányos nyereség (ROE) (Adózott eredmény / Saját tőke)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_s004'
                AND MTipus = 1
                AND MEvszam = {0}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {0}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = {0})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_s004'
                AND MTipus = 1
                AND MEvszam = {1}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = {1}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = {1})
    END AS PreviousValue
                ", evszamAktual, evszamElozo).FirstOrDefault());
                // Asset turnover Eksor_e107 / Msor_e112, for example 3 000 000 / 2 000 000 = 1.5.
                // This is the last row added to Ratios.
                Ratios.Add(context.Database.SqlQuery<FinancialRatio>(@"
SELECT Name = 'Eszközforgási sebesség (Értékesítés nettó árbevétele / Eszközök összesen)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {0}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = {0}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {0})
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = {1}) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = {1}) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = {1})
    END AS PreviousValue
                ", evszamAktual, evszamElozo).FirstOrDefault());
            }
        }
    }

    /// <summary>
    /// SqlQuery fills these properties by matching the result column names Name, CurrentValue and
    /// PreviousValue. Renaming a property therefore needs the same alias change in every query.
    /// </summary>
    public class FinancialRatio
    {
        /// <summary>
        /// Label from the query, giving the ratio name with its formula in words.
        /// </summary>
        public String Name { get; set; }
        /// <summary>
        /// Empty where the query answers NULL (a zero or missing divisor, or a year with no saved
        /// balance sheet).
        /// </summary>
        public double? CurrentValue { get; set; }
        /// <summary>
        /// The same quotient as CurrentValue, computed for the {1} year, and NULL under the same
        /// conditions.
        /// </summary>
        public double? PreviousValue { get; set; }
    }
}
