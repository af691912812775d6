/*
 * Makes a DataGrid cell respond to the first click or keystroke. Both handlers pass the cell to
 * GridColumnFastEdit, which focuses it and then acts on the cell's content. A check-box cell is
 * selected, or its whole row when the grid selects full rows. A combo-box cell enters edit mode
 * and opens its drop-down. FindVisualParent finds the owning DataGrid and DataGridRow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixnenex.Styles
{
    public partial class DarkStyle : ResourceDictionary
    {
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GridColumnFastEdit(sender as DataGridCell, e);
        }
        private void DataGridCell_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            GridColumnFastEdit(sender as DataGridCell, e);
        }

        /// <summary>
        /// Cells that are null, read-only or already editing are skipped, so clicks inside an open
        /// editor reach the editor untouched. e is not marked handled, so the event keeps routing
        /// after this runs.
        /// </summary>
        private static void GridColumnFastEdit(DataGridCell cell, RoutedEventArgs e)
        {
            if (cell == null || cell.IsEditing || cell.IsReadOnly)
                return;

            var dataGrid = FindVisualParent<DataGrid>(cell);
            if (dataGrid == null)
                return;

            if (!cell.IsFocused)
            {
                cell.Focus();
            }

            if (cell.Content is CheckBox)
            {
                if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                {
                    if (!cell.IsSelected)
                        cell.IsSelected = true;
                }
                else
                {
                    var row = FindVisualParent<DataGridRow>(cell);
                    if (row != null && !row.IsSelected)
                    {
                        row.IsSelected = true;
                    }
                }
            }
            else if (cell.Content is ComboBox comboBox)
            {
                dataGrid.BeginEdit(e);

                // Runs an empty delegate at Background priority, which returns only after
                // higher-priority queued work, such as building the editing template, has run. The
                // content is then read again because BeginEdit may have replaced it.
                cell.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate { }));

                if (cell.Content is ComboBox editingComboBox)
                    editingComboBox.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// The walk starts at the element itself, so an element already of type T is returned as
        /// is. It returns null once a parent is not a UIElement or the root is passed.
        /// </summary>
        private static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            var parent = element;
            while (parent != null)
            {
                if (parent is T correctlyCastedParent)
                    return correctlyCastedParent;

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }
    }
}
