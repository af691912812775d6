namespace Ixnenex
{
    /// <summary>
    /// A tree node whose expanded state is bound two-way to its TreeViewItem.
    /// </summary>
    public class TreeViewItemBase : ViewModelBase
    {
        private bool isExpanded;

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
