/*
 * Loads the File_mentes rows whose MunkaProgId equals DokumentNew.Munkpid into one static
 * observable collection, either when a LenyegVM is constructed or when UpdateItems is called. Each
 * load opens its own Context with the Felvitel_Cegek connection string. TableInfo1 is a plain
 * holder for a name, a data context with its type, and an image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media;
using System.Collections.ObjectModel;
using Ixnenex.Model;
using System.Windows.Threading;
using System.Windows;
namespace Ixnenex.ViewModel
{
    internal class LenyegVM : ViewModelBase
    {
        public LenyegVM()
        {
            using (Context dataContext = new Context(Felvitel_Cegek.Connstring))
            {
                // Items is static, so building any new instance clears and refills the list that
                // every instance shares.
                LenyegVM.Items.Clear();
                foreach (File_mentes item in System.Linq.Enumerable.ToList<File_mentes>(System.Linq.Queryable.Where<File_mentes>(dataContext.File_mentes, (Expression<Func<File_mentes, bool>>)(x => x.MunkaProgId == new int?(DokumentNew.Munkpid)))))
                    LenyegVM.Items.Add(item);
            }
        }

        public static void UpdateItems()
        {
            using (Context dataContext = new Context(Felvitel_Cegek.Connstring))
            {
                // The query runs before Clear, so if it throws, the previous items stay in place.
                List<File_mentes> list = System.Linq.Enumerable.ToList<File_mentes>(System.Linq.Queryable.Where<File_mentes>(dataContext.File_mentes, (Expression<Func<File_mentes, bool>>)(x => x.MunkaProgId == new int?(DokumentNew.Munkpid))));
                LenyegVM.Items.Clear();
                foreach (File_mentes file_mentes in list)
                    LenyegVM.Items.Add(file_mentes);
            }
        }

        /// <summary>
        /// Refilling in place keeps this same collection instance, so existing bindings see the
        /// change notifications.
        /// </summary>
        public static ObservableCollection<File_mentes> Items { get; set; } = new ObservableCollection<File_mentes>();
    }
    public class TableInfo1
    {
        public string Name { get; set; }

        public Type DataContextType { get; set; }

        public object DataContext { get; set; }

        public ImageSource ImageSource { get; set; }
    }
}
