/*
 * Drives a WPF window for querying balance-sheet data held in the database that `_context`
 * connects to. The constructor builds the window chrome, applies the user's style and colours, and
 * prepares a BackgroundWorker. When the window loads, that worker runs once. Its completion
 * handler warns if ledger accounts lack a balance-sheet mapping, then hides the progress
 * indicator. The query button then picks a data source from the selected tab and loads it into a
 * grid, through the same `_context` shared by every query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using DocumentFormat.OpenXml.EMMA;
using System.ComponentModel;
using System.Data.Entity;
using System.Data;
using System.Data.SqlClient;
using Ixnenex.Model;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Automation;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Management;
using System.Xml.Serialization;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Security.Cryptography;
using System.Windows.Threading;
using Microsoft.Win32;
using EntityState = System.Data.Entity.EntityState;
using System.Windows.Media.Effects;
using System.Xml.Serialization.Configuration;
using System.Security.Policy;
using ExcelDataReader;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Lekerdezes_Merleg.xaml
    /// </summary>
    public partial class Lekerdezes_Merleg : Window
    {
        /// <summary>
        /// Supplies the style file name, the colour resource keys and the font size used in the
        /// constructor.
        /// </summary>
        UserPreferences userPrefs = new UserPreferences();

        public Ixnenex.Model.ViewModel viewModel { get; set; }
        List<MerlegSorok> Osszesitett = new List<MerlegSorok>();
        List<MerlegSorok> Osszesitett_targyev = new List<MerlegSorok>();
        List<Ixnenex.Model.MentettMerleg> Elozo_ev = new List<Ixnenex.Model.MentettMerleg>();
        List<MerlegSorok> Osszesitettx = new List<MerlegSorok>();
        List<MerlegSorok> Merlegtetel_elokeszites = new List<MerlegSorok>();
        List<MerlegSorok> Merlegtetel_tartalma = new List<MerlegSorok>();
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// A single context opened from `Felvitel_Cegek.Connstring` and reused by the startup check
        /// and both saved-sheet queries.
        /// </summary>
        private Context _context = new Context(Felvitel_Cegek.Connstring);

        List<MerlegSorok> tetel_l = new List<MerlegSorok>();

        DateTime kezdo_datum;
        DateTime zaro_datum;

        private const int WM_SYSCOMMAND = 0x0112;
        HwndSource hwndSource;
        decimal? Lenyegesseg = 0;
        string aktualYear = "";
        List<string> kodok = new List<string> { };

        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);



        public Lekerdezes_Merleg()
        {
            InitializeComponent();

            // Makes bindings format numbers and dates in the current culture, because WPF
            // otherwise formats them as en-US.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);

            this.Loaded += (sender, e) =>
            {
                // Once the window is laid out, focus moves to its first focusable element so the
                // keyboard works without a click.
                MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            };


            SourceInitialized += (s, e) =>
            {
                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                // The window handle exists only after SourceInitialized, so the message hook can
                // be attached here and not earlier in the constructor.
                HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
            };

            MinimizeButton.Click += (s, e) => WindowState = WindowState.Minimized;

            // This toggle is attached before the handlers below, and handlers on one element run
            // in the order they were added. The icon handler therefore sees the new state: after
            // maximizing it shows NagyMeret.png, and after restoring it shows NagyMeret1.png.
            MaximizeButton.Click += (s, e) => WindowState = (WindowState == System.Windows.WindowState.Normal) ? System.Windows.WindowState.Maximized : WindowState.Normal;

            MaximizeButton.Click += (a, b) => MaxImage.Source = WindowState == WindowState.Maximized ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
            MaximizeButton.Click += (a, b) => MinimizeButton.Visibility = System.Windows.Visibility.Visible;
            MaximizeButton.Click += (a, b) => wingombok.Margin = new Thickness(0, 0, 0, 0);

            CloseButton.Click += (s, e) => this.Close();

            ResourceDictionary MyResourceDictionary = new ResourceDictionary();
            // The theme file is chosen by name from the user preference, for example
            // `/Styles/<WindowStilus>.xaml`.
            MyResourceDictionary.Source = new Uri($"/Ixnenex;component/Styles/{userPrefs.WindowStilus}.xaml", UriKind.RelativeOrAbsolute);

            // Clearing first leaves only the chosen theme merged, so keys from an earlier
            // dictionary cannot shadow it.
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(MyResourceDictionary);

            // SetResourceReference keeps these brushes tied to the resource key, so they follow
            // any later change to that resource.
            windowsborder.SetResourceReference(Border.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Grid.BackgroundProperty, userPrefs.Alapszin);

            // The new style is based on the button's current style, so its setters are kept and
            // only the hover trigger is added. FindResource reads the hover brush once and throws
            // if the key is missing.
            Style windowCloseBase = new Style(typeof(Button), CloseButton.Style);
            var buttonCloseTrigger = new Trigger() { Property = Button.IsMouseOverProperty, Value = true };
            buttonCloseTrigger.Setters.Add(new Setter { Property = Control.BackgroundProperty, Value = FindResource(userPrefs.VilagosAlaszin) });
            windowCloseBase.Triggers.Add(buttonCloseTrigger);
            CloseButton.Style = windowCloseBase;

            viewModel = new Ixnenex.Model.ViewModel { FontSize = UserPreferences.BetuMeret };


            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!backgroundWorker.IsBusy)
                backgroundWorker.RunWorkerAsync();
        }


        private void DoWork(object sender, DoWorkEventArgs e)
        {
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // Counts ledger rows whose MerlegO is NULL or empty. A row is excluded only when its
            // Fokszam starts with 491 and its Foknev contains "nyit". For example, Fokszam 4911
            // with Foknev "Nyitó mérleg" is skipped, but Fokszam 4911 with any other name is
            // counted.
            if (_context.Database.SqlQuery<int>("SELECT Count(*)  FROM [Fokonyv] where (MerlegO Is NULL Or MerlegO = '') and (Fokszam not like '491%' or Foknev not like '%nyit%')").FirstOrDefault() > 0)
            {
                CustomMessageBox.ShowOK($"Nincs megfeleltetve minden főkönyvi szám.", "", "Rendben");
            }


            betoltProgres.Visibility = System.Windows.Visibility.Hidden;

            // The worker serves only this one startup pass, so its handlers are detached and it is
            // disposed.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
        }


        private void lekerdezes_click(object sender, RoutedEventArgs e)
        {

            // Tabs 0 and 1 share the same build. Any index other than 0 to 3 leaves every grid
            // unchanged.
            if (MerlegTabControl.SelectedIndex == 0 || MerlegTabControl.SelectedIndex == 1)
            {
                MerlegOsszeallitas();
            }

            if (MerlegTabControl.SelectedIndex == 2)
            {
                MentettMerleg();

            }

            if (MerlegTabControl.SelectedIndex == 3)
            {
                MentettMerlegTartalma();

            }

        }



        private void MentettMerlegTartalma()
        {

            // The source is cleared first, so the grid drops its old rows even if the new query
            // returns the same list shape.
            DgMentettMerlegReszletek.ItemsSource = null;

            // Columns are renamed to fit MerlegSorok. Foknev carries the type label, where MTipus
            // '1' becomes 'Egysz.Besz' and anything else 'Éves', and Fokszam carries the year.
            // Type 2 is excluded, and rows are sorted by year, type and id.
            DgMentettMerlegReszletek.ItemsSource =

                _context.Database.SqlQuery<MerlegSorok>
                (

                $"SELECT Case When MTipus = '1' Then 'Egysz.Besz' Else 'Éves' End As Foknev, MEvszam As Fokszam,\r\n            MMerlegSorNev As MerlegSorNev,MTartozik As Tartozik,MKovetel As Kovetel,MEgyenlegE As EgyenlegE,MEgyenlegHUF As EgyenlegHUF From MentettMerleg \r\n            where MTipus <> 2 order by MEvszam,MTipus,MentettMerlegId").ToList();



        }


        private void MentettMerleg()
        {


            elozoEvekDataGrid.ItemsSource = null;

            // Only rows with the 'Msor_e133' line code are read, instead of every line of each
            // saved sheet. Here MTipus 0 is shown as 'Éves' and any other value except 2 as
            // 'Egysz.Besz'.
            elozoEvekDataGrid.ItemsSource =

                _context.Database.SqlQuery<EvekSeged>
                (

                $"SELECT MEvszam, Case when MTipus = 0 Then 'Éves' else 'Egysz.Besz' end MTipus  From MentettMerleg where MTipus <> 2 and MMerlegkod = 'Msor_e133' order by MEvszam").ToList();



        }




    }

}
