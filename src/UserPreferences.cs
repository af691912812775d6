using System.Windows;
using Ixnenex.Properties;

namespace Ixnenex
{
    /// <summary>
    /// The user's appearance and main-window placement, kept in the user's settings.
    /// </summary>
    public class UserPreferences
    {
        public static double BetuMeret => Settings.Default.AlapBetuMeret;

        /// <summary>The style dictionary under Styles/ that the windows load.</summary>
        public string WindowStilus
        {
            get => Settings.Default.Style;
            set => Settings.Default.Style = value;
        }

        /// <summary>Resource key of the theme colour (title bar and border).</summary>
        public string Alapszin => Settings.Default.Alapszin;

        /// <summary>Resource key of the light variant of the theme colour (button hover).</summary>
        public string VilagosAlaszin => "Light" + Settings.Default.Alapszin;

        public double WindowWidth { get; set; } = Settings.Default.WindowWidth;
        public double WindowHeight { get; set; } = Settings.Default.WindowHeight;
        public double WindowLeft { get; set; } = Settings.Default.WindowLeft;
        public double WindowTop { get; set; } = Settings.Default.WindowTop;
        public WindowState WindowState { get; set; } = Settings.Default.WindowState;

        public void Save()
        {
            Settings.Default.WindowWidth = WindowWidth;
            Settings.Default.WindowHeight = WindowHeight;
            Settings.Default.WindowLeft = WindowLeft;
            Settings.Default.WindowTop = WindowTop;
            Settings.Default.WindowState = WindowState;
            Settings.Default.Save();
        }
    }
}
