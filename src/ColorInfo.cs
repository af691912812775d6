using System.Windows.Media;

namespace Ixnenex
{
    /// <summary>
    /// A named colour of the text-colour pickers.
    /// </summary>
    public class ColorInfo
    {
        public ColorInfo(string colorName, Color color)
        {
            ColorName = colorName;
            HexValue = color.ToString();
        }

        public string ColorName { get; }

        /// <summary>#AARRGGBB</summary>
        public string HexValue { get; }
    }
}
