/*
 * Lets XAML turn on, per ListBox, a click handler that selects and focuses the item under the
 * mouse. Setting the attached flag true hooks the tunneling left-button-down event, and setting it
 * false unhooks it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixnenex.View
{
    public static class ListBoxAttach
    {
        /// <summary>
        /// Defaults to false, and the callback runs only on an actual change, so assigning true
        /// twice does not attach the handler twice.
        /// </summary>
        public static readonly DependencyProperty SelectItemOnClickProperty =
            DependencyProperty.RegisterAttached(
                "SelectItemOnClick",
                typeof(bool),
                typeof(ListBoxAttach),
                new PropertyMetadata(false, OnSelectItemOnClickChanged));

        public static bool GetSelectItemOnClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(SelectItemOnClickProperty);
        }

        public static void SetSelectItemOnClick(DependencyObject obj, bool value)
        {
            obj.SetValue(SelectItemOnClickProperty, value);
        }

        private static void OnSelectItemOnClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListBox listBox)
            {
                if ((bool)e.NewValue)
                {
                    listBox.PreviewMouseLeftButtonDown += Lb_PreviewMouseLeftButtonDown;
                }
                else
                {
                    listBox.PreviewMouseLeftButtonDown -= Lb_PreviewMouseLeftButtonDown;
                }
            }
        }

        private static void Lb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBox listBox)
            {
                // Get the clicked item
                if (e.OriginalSource is DependencyObject dependencyObject)
                {
                    // Walks up from the clicked element, such as a TextBlock in an item template,
                    // to its ListBoxItem; clicks outside any item give null and are ignored.
                    var clickedItem = ItemsControl.ContainerFromElement(listBox, dependencyObject) as ListBoxItem;

                    // The event is never marked handled, so the ListBox still processes the click
                    // afterwards.
                    if (clickedItem != null)
                    {
                        // Manually mark the clicked item as selected
                        clickedItem.IsSelected = true;

                        // Set focus to the clicked item
                        clickedItem.Focus();
                    }
                }
            }
        }
    }
}
