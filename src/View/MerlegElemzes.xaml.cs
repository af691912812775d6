/*
 * Hosts the financial-analysis view: it binds a new FinancialRatiosViewModel, shows the first
 * reported error in a message box, and copies the currently selected table to the clipboard as
 * tab-separated text. The copy handler reads the table name from a static on
 * FinancialRatiosViewModel, finds the matching DataGrid by name in the visual tree, and reads each
 * bound cell through reflection. The error-shown flag and FkszlaKontir are static, so every
 * instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Ixnenex.Model;
using Ixnenex.ViewModel;
using Binding = System.Windows.Data.Binding;
using Label = System.Windows.Controls.Label;
using System.Runtime.InteropServices;

namespace Ixnenex.View
{
    /// <summary>
    /// Interaction logic for MerlegElemzes.xaml
    /// </summary>
    public partial class MerlegElemzes : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// True or false switches Visibility between Visible and Collapsed; the default false never
        /// runs the callback, so the initial Visibility stays as the XAML sets it.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(MerlegElemzes), new PropertyMetadata(false, OnIsVisibleChanged));
        /// <summary>
        /// Once any instance has shown an error, no instance shows another for the rest of the
        /// process.
        /// </summary>
        public static bool megjelent_mar = false;

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public Ixnenex.Model.ViewModel viewModel { get; set; }

        UserPreferences userPrefs = new UserPreferences();

        static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MerlegElemzes thisclass)
            {
                thisclass.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        HashSet<string> displayedErrorMessages = new HashSet<string>();

        public MerlegElemzes()
        {
            InitializeComponent();
            var context = new FinancialRatiosViewModel();
            DataContext = context;
            ErrorHandlingService.ErrorOccurred += ShowErrorMessage;
        }
        private void ShowErrorMessage(string errorMessage)
        {
            // HashSet.Add returns false for a repeated message; after the first box the handler
            // also unsubscribes, so this instance receives no later errors.
            if (displayedErrorMessages.Add(errorMessage) && megjelent_mar == false)
            {
                MessageBox.Show(errorMessage, "Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                megjelent_mar = true;
                ErrorHandlingService.ErrorOccurred -= ShowErrorMessage;

            }

        }

        private void Mesterseges_Click(object sender, RoutedEventArgs e)
        {
            var aktualis_dgridi_nev = "Mutatok_DataGrid";
            // Any name other than the last two keeps the Mutatok_DataGrid default.
            if (FinancialRatiosViewModel.KivalasztottTabla == "Mutatószámok") { aktualis_dgridi_nev = "Mutatok_DataGrid"; }
            if (FinancialRatiosViewModel.KivalasztottTabla == "Mérleg elemzés") { aktualis_dgridi_nev = "NagyMerleg_DataGrid";}
            if (FinancialRatiosViewModel.KivalasztottTabla == "(Egyszerűsített)Mérleg elemzés") { aktualis_dgridi_nev = "KisMerleg_DataGrid"; }
            var dataGrid = FindVisualChild<DataGrid>(this, aktualis_dgridi_nev);
            if (dataGrid != null && dataGrid.ItemsSource != null)
            {
                var clipboardContent = new StringBuilder();

                foreach (var column in dataGrid.Columns)
                {
                    clipboardContent.Append(column.Header?.ToString() + "\t");
                }
                clipboardContent.AppendLine();

                // One header line, then one line per item, each cell followed by a tab: two
                // columns give A, tab, B, tab, then 1, tab, 2, tab.
                foreach (var item in dataGrid.ItemsSource)
                {
                    foreach (var column in dataGrid.Columns)
                    {
                        if (column is DataGridBoundColumn boundColumn && boundColumn.Binding is Binding binding)
                        {
                            // Only a single top-level property name resolves; a path like
                            // Parent.Name finds nothing and the cell is written empty.
                            var propertyInfo = item.GetType().GetProperty(binding.Path.Path);
                            var cellValue = propertyInfo?.GetValue(item);
                            clipboardContent.Append(cellValue + "\t");
                        }
                    }
                    clipboardContent.AppendLine();
                }

                try
                {
                    Clipboard.Clear();

                    // Clipboard calls throw COMException while another process holds the
                    // clipboard, so the write is retried up to five times, 100 ms apart; if all
                    // fail, nothing is reported.
                    for (int i = 0; i < 5; i++)
                    {
                        try
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Clipboard.SetText(clipboardContent.ToString());
                            });
                            CustomMessageBox.ShowOK("A " + FinancialRatiosViewModel.KivalasztottTabla + " adatait a vágólapra másoltam.", "", "Rendben");
                            break;
                        }
                        catch (COMException)
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Hiba történt: " + ex.Message + "\n\nStack Trace: " + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Depth-first, checking each child before its descendants, so the first match in tree
        /// order wins; null when nothing matches.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T && ((FrameworkElement)child).Name == childName)
                    return (T)child;

                var foundChild = FindVisualChild<T>(child, childName);
                if (foundChild != null)
                    return foundChild;
            }

            return null;
        }
        /// <summary>
        /// Shared across instances and readable by other classes without a reference to this
        /// control.
        /// </summary>
        public static string FkszlaKontir = "";
        private void Fkszla_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Captured as focus is about to leave the text box, so it holds the text as it was at
            // that moment.
            FkszlaKontir = FkKontir_txt.Text;
        }

    }
}
