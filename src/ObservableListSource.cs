/*
 * Exposes an observable collection to list-binding controls through IListSource. The binding list
 * from ToBindingList is built on the first GetList call and reused afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;

namespace Ixnenex
{
    public class ObservableListSource<T> : ObservableCollection<T>, IListSource where T : class
    {
        private IBindingList _bindingList;

        bool IListSource.ContainsListCollection
        {
            get
            {
                return false;
            }
        }

        IList IListSource.GetList()
        {
            return _bindingList ??
                  (_bindingList = this.ToBindingList());
        }

    }

}
