/*
 * Adds items one at a time through Add, so observers get one CollectionChanged notification per
 * item rather than one for the batch.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ixnenex.ViewModel
{
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
