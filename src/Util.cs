using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Ixnenex
{
    internal static class Util
    {
        /// <summary>
        /// Marks the first letter as the access key, unless the text already has one.
        /// </summary>
        internal static string TryAddKeyboardAccellerator(string input)
        {
            if (string.IsNullOrEmpty(input) || input.Contains("_"))
                return input;
            return "_" + input;
        }

        internal static ImageSource ToImageSource(Icon icon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
