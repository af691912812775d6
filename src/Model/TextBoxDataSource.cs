/*
 * A plain holder for nine default strings, DefKontir0 through DefKontir8.
 */
using System.Windows.Controls;

namespace Ixnenex.Model
{
    public class TextBoxDataSource
    {
        /// <summary>
        /// Every property starts as an empty string, so reading code can call string members
        /// without a null check until something assigns null.
        /// </summary>
        public TextBoxDataSource()
        {
            DefKontir0 = "";
            DefKontir1 = "";
            DefKontir2 = "";
            DefKontir3 = "";
            DefKontir4 = "";
            DefKontir5 = "";
            DefKontir6 = "";
            DefKontir7 = "";
            DefKontir8 = "";
        }
        /// <summary>
        /// The class raises no change notifications, so a bound control won't refresh when code
        /// sets one of these properties.
        /// </summary>
        public string DefKontir0 { get; set; }
        public string DefKontir1 { get; set; }
        public string DefKontir2 { get; set; }
        public string DefKontir3 { get; set; }
        public string DefKontir4 { get; set; }
        public string DefKontir5 { get; set; }
        public string DefKontir6 { get; set; }
        public string DefKontir7 { get; set; }
        public string DefKontir8 { get; set; }
    }
}
