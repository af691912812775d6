/*
 * Turns a bound value into a checkbox state: its text is parsed as an integer, and anything above
 * zero checks the box. On the way back, only a bool true gives true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixnenex
{
    public class CheckBoxConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
           
            // "3" gives true, while "0" or "-2" gives false; a null value throws on ToString, and
            // text such as "1.5" or "" throws a FormatException from int.Parse.
            if (int.Parse((value).ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
               
           
        }

        /// <summary>
        /// Returns the checkbox's own state; anything that is not a bool gives false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        { if (value is bool && (bool)value)
            { return true;
        }
       else 
        { return false; }
    }
    }
}
