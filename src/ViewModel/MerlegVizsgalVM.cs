/*
 * MerlegVizsgalVM loads, once at construction, the File_mentes rows whose MunkaProgId equals the
 * static DokumentNew.Munkpid into an ObservableCollection. It uses a context opened on
 * Felvitel_Cegek.Connstring and disposed right after the query. Merleg_Tetel_Elteres declares
 * nested data shapes (balance-sheet items with current value, previous value and Elteres, and
 * risks that hold a list of such items plus byte fields) along with a static DataLoaded event, as
 * EgyedilegJelentos and VhFeletti also declare.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Ixnenex.Model;

namespace Ixnenex.ViewModel
{
    /// <summary>
    /// The points of the work programme open in DokumentNew, for MerlegVizsgal's list.
    /// </summary>
    internal class MerlegVizsgalVM
    {
        public ObservableCollection<File_mentes> Items { get; }

        public MerlegVizsgalVM()
        {
            using (Context context = new Context(Felvitel_Cegek.Connstring))
            {
                // ToList runs the query before the context is disposed, so Items holds plain
                // entities whose changes are not saved, and it keeps the Munkpid value read at
                // this moment.
                Items = new ObservableCollection<File_mentes>(context.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid).ToList());
            }
        }
    }

    /// <summary>
    /// Balance-sheet lines of each risk with their current and previous year values
    /// (MerlegVizsgal.Nyomtat_Click, MunkaProgPrint).
    /// </summary>
    public class Merleg_Tetel_Elteres
    {
        /// <summary>
        /// This event is static, so its handlers stay attached across all uses of the class until
        /// they are removed.
        /// </summary>
        public static event EventHandler DataLoaded;

        public class BalanceSheetItem
        {
            public string Name { get; set; }
            public double CurrentValue { get; set; }
            public double PreviousValue { get; set; }
            public double Elteres { get; set; }
        }

        public class File_kockazat1
        {
            public int Id { get; set; }
            public string Mkod { get; set; }
            public ObservableCollection<BalanceSheetItem> BalanceSheetItem { get; set; }
            public byte Elof_Lenyeg { get; set; }
            public byte Telj_Lenyeg { get; set; }
            public byte Pont_Lenyeg { get; set; }
            public byte Elhat_Lenyeg { get; set; }
            public byte Bes_Lenyeg { get; set; }
        }
    }

    public class EgyedilegJelentos
    {
        public static event EventHandler DataLoaded;
    }

    public class VhFeletti
    {
        public static event EventHandler DataLoaded;
    }
}
