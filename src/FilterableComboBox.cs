/*
 * A ComboBox whose FilterText property, on every change, replaces the item filter with a
 * case-insensitive substring match and refreshes the item view.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixnenex
{public class FilterableComboBox : ComboBox
    {
        // 定义依赖属性
        public static readonly DependencyProperty FilterTextProperty = DependencyProperty.Register("FilterText", typeof(string), typeof(FilterableComboBox), new PropertyMetadata(null, 
            new System.Windows.PropertyChangedCallback(OnFilterTextChanged)));

        public string FilterText
        {
            get { return (string)GetValue(FilterTextProperty); }
            set { SetValue(FilterTextProperty, value); }
        }

        private static void OnFilterTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilterableComboBox comboBox = (FilterableComboBox)d;
            // A null filter becomes empty, and IndexOf of an empty string returns 0, so clearing
            // FilterText shows every item.
            string filterText = (string)e.NewValue ?? string.Empty;
            // Each item is cast to string, so non-string items throw; filter "AB" keeps "cab"
            // because the match index is 1.
            comboBox.Items.Filter = (object item) =>
            {
                // 过滤逻辑
                return ((string)item).IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0;
            };
            comboBox.Items.Refresh();
        }
    }
}
