/*
 * Returns the DataGridCell at a row and column index and forces virtualised containers into
 * existence. A missing row is scrolled into view and laid out, then the row's
 * DataGridCellsPresenter is found by a depth-first search of its visual tree and asked for the
 * cell of that column.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Ixnenex
{
    /// <summary>
    /// Reaches a DataGrid cell by row and column index.
    /// </summary>
    public static class dgrid
    {
        public static DataGridCell GetCell(DataGrid grid, int row, int column)
        {
            var rowContainer = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(row);
            if (rowContainer == null)
            {
                // With row virtualisation an off-screen row has no container, so ScrollIntoView
                // plus UpdateLayout generates one before the second lookup.
                grid.ScrollIntoView(grid.Items[row]);
                grid.UpdateLayout();
                rowContainer = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(row);
            }
            var presenter = FindChild<DataGridCellsPresenter>(rowContainer);
            var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            if (cell == null)
            {
                // Scrolling to the column lets column virtualisation create the cell before the
                // lookup is retried.
                grid.ScrollIntoView(rowContainer, grid.Columns[column]);
                cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            }
            return cell;
        }

        private static T FindChild<T>(Visual parent) where T : Visual
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = (Visual)VisualTreeHelper.GetChild(parent, i);
                // The search is depth-first: each child's subtree is searched before the next
                // sibling, and the first match found is returned.
                var found = child as T ?? FindChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
