using System.Collections.ObjectModel;
using System.Linq;
using Ixnenex.Model;

namespace Ixnenex.ViewModel
{
    /// <summary>
    /// Items is static, so every instance shares one list, and each construction reloads it.
    /// </summary>
    internal class AlapDocVM : ViewModelBase
    {
        public static ObservableCollection<File_mentes> Items { get; set; } = new ObservableCollection<File_mentes>();

        public AlapDocVM()
        {
            using (Context context = new Context(Felvitel_Cegek.Connstring))
            {
                // Clearing first keeps repeated construction from appending a second copy of the
                // rows.
                Items.Clear(); // Töröljük az előző elemeket, hogy ne duplikálódjanak

                // A File_mentes objektumokat kérjük le közvetlenül
                var fileMentesList = context.File_mentes
                    .Where(x => x.MunkaProgId == DokumentNew.Munkpid)
                    .ToList();   // Lekérdezés az adatbázisból

                // Items are added one by one, so bound views get an Add notification per document.
                foreach (var file in fileMentesList)
                {
                    // Hozzáadjuk a File_mentes elemeket az ObservableCollection-ba
                    Items.Add(file);
                }
            }
        }
    }
}
