/*
 * Yields true for any non-null value and false for null; ConvertBack throws, so only one-way
 * bindings work.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixnenex.View
{
    public class NullToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
