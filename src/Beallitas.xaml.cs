using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;

namespace Ixnenex
{
    /// <summary>
    /// Appearance: the style dictionary and the font size, kept in the user's settings.
    /// </summary>
    public partial class Beallitas : Window
    {
        /// <summary>Resource key of the theme colour, applied by MainWindow after the dialog.</summary>
        public static string _temaSzine => new UserPreferences().Alapszin;

        UserPreferences userPrefs = new UserPreferences();

        public Beallitas()
        {
            InitializeComponent();
            CloseButton.Click += (s, e) => { Close(); };
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute) });
            windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);
            StilusCmb.ItemsSource = Stilusok();
            StilusCmb.SelectedItem = Stilusok().FirstOrDefault(s => string.Equals(s, userPrefs.WindowStilus, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The style dictionaries compiled into the program under Styles/ (resource names are
        /// lower case; pack URIs ignore case).
        /// </summary>
        private static List<string> Stilusok()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources"))
            using (ResourceReader reader = new ResourceReader(stream))
            {
                return reader.Cast<DictionaryEntry>()
                    .Select(e => (string)e.Key)
                    .Where(k => k.StartsWith("styles/") && k.EndsWith(".baml"))
                    .Select(k => Path.GetFileNameWithoutExtension(k))
                    .ToList();
            }
        }

        private void Rendben_Click(object sender, RoutedEventArgs e)
        {
            if (StilusCmb.SelectedItem != null)
            {
                userPrefs.WindowStilus = (string)StilusCmb.SelectedItem;
                userPrefs.Save();
            }
            Close();
        }
    }
}
