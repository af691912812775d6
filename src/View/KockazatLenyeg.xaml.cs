/*
 * Shows a list of risk rows held by KockazatLenyegVM and lets the user edit, navigate and print
 * them. Loading goes through InitializeAsync, which builds a fresh view model, binds it as
 * DataContext and loads it using the LenyegFeletti flag; the toggle button flips that flag and
 * reloads. Text edits are written back to the database one field at a time when a text box loses
 * focus, while risk level clicks are only published through the event aggregator. Next and
 * previous buttons move a stored index that UgrasElemre applies to MainListBox, and printing
 * exports the loaded rows to a Word file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using Ixnenex.Model;
using Ixnenex.ViewModel;

namespace Ixnenex.View
{
    /// <summary>
    /// Interaction logic for KockazatLenyeg.xaml
    /// </summary>
    public partial class KockazatLenyeg : UserControl
    {
        #region dependency

        /// <summary>
        /// Defaults to false; the callback turns true into Visible and false into Collapsed, so a
        /// hidden control takes no layout space. WPF calls the callback only when the value
        /// changes, so the default alone does not collapse the control.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            nameof(IsVisible), typeof(bool), typeof(KockazatLenyeg),
            new PropertyMetadata(false, new PropertyChangedCallback(OnIsVisibleChanged)));

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            KockazatLenyeg control = d as KockazatLenyeg;
            if (control != null)
            {
                control.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion

        /// <summary>
        /// Separate from the bound view model in _viewModel; it is created with its font size taken
        /// from UserPreferences.BetuMeret when the control is built.
        /// </summary>
        public Model.ViewModel viewModel { get; set; }


        private KockazatLenyegVM _viewModel;
        /// <summary>
        /// Passed to the view model's load; LenyegFeletti_Click flips it and reloads, so each press
        /// switches the list between the two loads.
        /// </summary>
        public bool LenyegFeletti = false;
        private UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Position used by the next and previous buttons; it starts at 0 and UgrasElemre applies
        /// it to MainListBox.SelectedIndex.
        /// </summary>
        int ListboxSelectedIndex;

        private RiskPrint _documentGenerator;

        public KockazatLenyeg()
        {
            InitializeComponent();
            // Runs synchronously up to its first await, so DataContext already points at the new
            // view model when the constructor continues; the load itself finishes later.
            InitializeAsync();
            this.viewModel = new Model.ViewModel()
            {
                FontSize = UserPreferences.BetuMeret
            };
        }

        private async void InitializeAsync()
        {
            using (var context = new Context(Felvitel_Cegek.Connstring))
            {
                // Each call replaces the view model, so a reload after a toggle rebinds the whole
                // list instead of updating the old one; it is set as DataContext before loading so
                // bindings attach first.
                _viewModel = new KockazatLenyegVM();
                this.DataContext = _viewModel;


                // An async void method cannot pass errors to a caller, so load failures are caught
                // here: the cursor is reset and the message is shown.
                try
                {
                    await _viewModel.InitializeAsync(LenyegFeletti);
                }
                catch (Exception ex)
                {
                    ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorNull();
                    CustomMessageBox.ShowOK(ex.Message ?? "", "", "Rendben");
                }
            }
        }

        private void MunkaPKitolt_Click(object sender, RoutedEventArgs e)
        {
        }

        private void RiskLevelControl_Click(object sender, RoutedEventArgs e)
        {
            var control = (RiskLevelControl)sender;
            // The row is the clicked control's DataContext; handlers get it together with the
            // control's Name to tell which level control was clicked.
            KockazatLenyegVM.File_kockazat fileMentes = (KockazatLenyegVM.File_kockazat)control.DataContext;

            // Itt nem hívjuk meg a SaveData_2 metódust!
            // Publikáljuk az eseményt az EventAggregator használatával
            KockazatJelent.EventAggregator.Instance.PublishRiskLevelChanged(this,
                new KockazatJelent.RiskLevelChangedEventArgs
                {
                    DataContext = fileMentes,
                    ControlName = control.Name
                });
        }
        /// <summary>
        /// Depth-first search of the visual tree: each child is checked for type T and a matching
        /// Name, then its own subtree is searched before the next sibling. Returns the first match,
        /// or null when none exists, including when parent has no children.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent, string childName)
        where T : DependencyObject
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is T tChild)
                {
                    if ((child as FrameworkElement)?.Name == childName)
                        return tChild;
                }

                T foundChild = FindChild<T>(child, childName);
                if (foundChild != null)
                    return foundChild;
            }

            return null;
        }

        private void LenyegFeletti_Click(object sender, RoutedEventArgs e)
        {
            // Flips the flag and starts a new load without waiting for it; InitializeAsync handles
            // its own errors.
            LenyegFeletti = (LenyegFeletti) ? false : true;
            InitializeAsync();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox textBox = sender as TextBox;
                KockazatLenyegVM.File_kockazat fileMentes = (KockazatLenyegVM.File_kockazat)textBox.DataContext;
                // Only rows of type File_kockazat are saved; any exception in this handler is
                // swallowed, while database errors are reported inside SaveData_2.
                if (textBox != null && textBox.DataContext is KockazatLenyegVM.File_kockazat)
                {
                    // fileMentes = the modified File_kockazat row.
                    SaveData_2(fileMentes, textBox.Name);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Uses a new context for each edit: it loads the stored row by Id and copies just the one
        /// column matching the sender's name, so other unsaved edits in the row are not written.
        /// For example, kuldo_name "Txt_Pont_Kont" copies only Pont_Kont. An unknown name changes
        /// nothing, and SaveChanges then has nothing to write.
        /// </summary>
        private void SaveData_2(KockazatLenyegVM.File_kockazat fileMentes, string kuldo_name)
        {
            using (Context context = new Context(Felvitel_Cegek.Connstring))
            {
                // Fetch the existing entity from the context
                try
                {
                    // Find returns null if the row has been removed; the following assignment then
                    // throws and the catch reports the error to the user.
                    var existingFileMentes = context.File_kockazat.Find(fileMentes.Id);



                    switch (kuldo_name)
                    {
                        case "Txt_Elof_Leiras":
                            existingFileMentes.Elof_Leiras = fileMentes.Elof_Leiras;
                            break;
                        case "Txt_Telj_Leiras":
                            existingFileMentes.Telj_Leiras = fileMentes.Telj_Leiras;
                            break;
                        case "Txt_Pont_Leiras":
                            existingFileMentes.Pont_Leiras = fileMentes.Pont_Leiras;
                            break;
                        case "Txt_Elhat_Leiras":
                            existingFileMentes.Elhat_Leiras = fileMentes.Elhat_Leiras;
                            break;
                        case "Txt_Bes_Leiras":
                            existingFileMentes.Bes_Leiras = fileMentes.Bes_Leiras;
                            break;
                        case "Txt_Elof_Kont":
                            existingFileMentes.Elof_Kont = fileMentes.Elof_Kont;
                            break;
                        case "Txt_Telj_Kont":
                            existingFileMentes.Telj_Kont = fileMentes.Telj_Kont;
                            break;
                        case "Txt_Pont_Kont":
                            existingFileMentes.Pont_Kont = fileMentes.Pont_Kont;
                            break;
                        case "Txt_Elhat_Kont":
                            existingFileMentes.Elhat_Kont = fileMentes.Elhat_Kont;
                            break;
                        case "Txt_Bes_Kont":
                            existingFileMentes.Bes_Kont = fileMentes.Bes_Kont;
                            break;
                        case "Txt_Elof_Vizsg":
                            existingFileMentes.Elof_Vizsg = fileMentes.Elof_Vizsg;
                            break;
                        case "Txt_Telj_Vizsg":
                            existingFileMentes.Telj_Vizsg = fileMentes.Telj_Vizsg;
                            break;
                        case "Txt_Pont_Vizsg":
                            existingFileMentes.Pont_Vizsg = fileMentes.Pont_Vizsg;
                            break;
                        case "Txt_Elhat_Vizsg":
                            existingFileMentes.Elhat_Vizsg = fileMentes.Elhat_Vizsg;
                            break;
                        case "Txt_Bes_Vizsg":
                            existingFileMentes.Bes_Vizsg = fileMentes.Bes_Vizsg;
                            break;
                    }
                    // Save changes
                    context.SaveChanges();

                }
                catch (Exception ex)
                {
                    CustomMessageBox.ShowOK(ex.Message ?? "", "", "Rendben");
                }
            }       
        }
        private void Next_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Increments only while the index is below the item count; if applying the new
                // index throws, the catch shows an end-of-list message instead.
                if (MainListBox.Items.Count > ListboxSelectedIndex)
                {
                    ListboxSelectedIndex++;
                }
                UgrasElemre();
            }
            catch
            {

                CustomMessageBox.ShowOK("A lista végére ért.", "", "Rendben");
            }
        }

        private void Prew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stops at 0, so pressing at the first item reselects it.
                if (ListboxSelectedIndex > 0)
                {
                    ListboxSelectedIndex--;
                }
                UgrasElemre();
            }
            catch
            {

                CustomMessageBox.ShowOK("A lista elejére ért.", "", "Rendben");
            }
        }
        private void UgrasElemre()
        {
            // Writes the stored index into the list, then forces a layout pass before scrolling so
            // ScrollIntoView works on the updated selection.
            MainListBox.SelectedIndex = ListboxSelectedIndex;
            MainListBox.UpdateLayout();
            MainListBox.ScrollIntoView(MainListBox.SelectedItem);
        }

        private void Nyomtat_Click(object sender, RoutedEventArgs e)
        {

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "docx files (*.docx)|*.docx|All files (*.*)|*.*";
            saveFileDialog.Title = "File neve";
            saveFileDialog.FileName = "Munkaprogram";

            // Nothing is exported when the dialog is cancelled.
            if (saveFileDialog.ShowDialog() == true)
            {
                using (Context context = new Context(Felvitel_Cegek.Connstring))
                {

                    ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorWait();
                    // The cursor is reset on both success and failure, since each branch calls
                    // KurzorNull before showing its message.
                    try
                    {
                        // Copies the view model's current rows into a list for the export.
                        List<KockazatLenyegVM.File_kockazat> fileKockazatok = _viewModel.MainItems.ToList();

                        // A new RiskPrint is created for each print and uses the context opened
                        // above, which is disposed when the using block ends.
                        _documentGenerator = new RiskPrint(context);

                        _documentGenerator.CreateWordDocumentLenyeg(saveFileDialog.FileName, fileKockazatok);

                        ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorNull();
                        CustomMessageBox.ShowOK("Kész!", "", "Értem");
                    }
                    catch (Exception ex)
                    {
                        ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorNull();
                        CustomMessageBox.ShowOK(ex.Message ?? "", "", "Rendben");
                    }
                }
            }
        }
    }
}
