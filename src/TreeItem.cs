using System.Collections.ObjectModel;

namespace Ixnenex
{
    /// <summary>
    /// Navigation tree node; ObservableCollection lets bound tree views see children being added or
    /// removed.
    /// </summary>
    public class TreeItem : TreeViewItemBase
    {

        public TreeItem()
        {
            // The constructor always creates an empty collection, so a new node can take children
            // at once; the setter still allows replacing it with null.
            this.Children = new ObservableCollection<TreeItem>();
        }

        #region jelenting

        /// <summary>
        /// Nevének lekérdezése.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// A tipusának lekérdezése.
        /// </summary>
        public string Tipus { get; set; }

        /// <summary>
        /// Az eljárásának lekérdezése.
        /// </summary>
        public string Eljaras { get; set; }

        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Child nodes of this instance.
        /// </summary>
        public ObservableCollection<TreeItem> Children { get; set; }

        #endregion
    }
}
