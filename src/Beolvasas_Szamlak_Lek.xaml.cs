using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Ixnenex
{
    /// <summary>
    /// The stored online invoices whose partner name, tax number or invoice number contains the
    /// filter it is opened with ("" lists all).
    /// </summary>
    public partial class Beolvasas_Szamlak_Lek : Window
    {
        public Model.ViewModel viewModel { get; set; }
        UserPreferences userPrefs = new UserPreferences();
        private Context _context = new Context(Felvitel_Cegek.Connstring);

        public Beolvasas_Szamlak_Lek(string szuro)
        {
            InitializeComponent();
            szuroTxt.Text = szuro;

            MaximizeButton.Click += (s, e) =>
            {
                WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
                MaxImage.Source = WindowState == WindowState.Maximized ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
            };
            MinimizeButton.Click += (s, e) => WindowState = WindowState.Minimized;
            CloseButton.Click += (s, e) => Close();

            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri($"/Ixnenex;component/Styles/{userPrefs.WindowStilus}.xaml", UriKind.RelativeOrAbsolute) });
            windowsborder.SetResourceReference(BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(BackgroundProperty, userPrefs.Alapszin);

            var closeButtonStyle = new Style(typeof(Button), CloseButton.Style);
            closeButtonStyle.Triggers.Add(new Trigger { Property = IsMouseOverProperty, Value = true, Setters = { new Setter(BackgroundProperty, FindResource(userPrefs.VilagosAlaszin)) } });
            CloseButton.Style = closeButtonStyle;

            viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Betoltes();
        }

        private void szuroTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsLoaded) { Betoltes(); }
        }

        private void Betoltes()
        {
            string szuro = szuroTxt.Text.Trim();
            tetelekDataGrid.ItemsSource = _context.BeolvSzamlak
                .Where(x => x.EladoNev.Contains(szuro) || x.EladoAdoszama.Contains(szuro) || x.Szlasorszam.Contains(szuro))
                .OrderBy(x => x.EladoNev).ThenBy(x => x.Szladatum).ToList();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.BeolvSzamlakLekOpen = false;
            _context.Dispose();
        }
    }
}
