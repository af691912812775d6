/*
 * A WPF user control that lists risk rows from a view-model, lets the user set ten per-row flags
 * with three-state toggle buttons and edit five description texts, and writes each change at once
 * to the database through a new Context. Loading goes through InitializeAsync, which builds a
 * fresh view-model, binds it as DataContext and passes it the LenyegFeletti flag; importing,
 * flipping that flag and Beallit all reload this way. Importing an xlsx sheet replaces every
 * File_kockazat row. Printing hands the loaded MainItems to RiskPrint to write a docx, and
 * risk-level clicks are published through a process-wide EventAggregator singleton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using OfficeOpenXml;
using System.IO;
using System.Windows.Media;
using Microsoft.Win32;
using Ixnenex.Model;
using System.Data.Entity;
using System.Runtime.CompilerServices;
namespace Ixnenex.View
{
    public partial class KockazatJelent : UserControl
    {
        /// <summary>
        /// The property changed callback does not run for the default value, so until IsVisible is
        /// first changed the control keeps whatever Visibility it already has.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(KockazatJelent),
                                        new PropertyMetadata(false, OnIsVisibleChanged));

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is KockazatJelent control)
            {
                // Collapsed rather than Hidden, so a hidden control takes no layout space.
                control.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Replaced by a new instance on each InitializeAsync call, which also makes it the
        /// DataContext, so bindings always point at the latest load.
        /// </summary>
        private Ixnenex.ViewModel.KockazatJelentVM _viewModel;
        /// <summary>
        /// Passed to the view-model on each load; LenyegFeletti_Click flips it and a successful
        /// import sets it back to false.
        /// </summary>
        public bool LenyegFeletti = false;
        int clickCount = 0;
        /// <summary>
        /// Keys are held weakly, so a button's counter goes away with the button; a newly created
        /// button starts counting from zero again. StrongBox gives a mutable int that can be
        /// changed in place through the table.
        /// </summary>
        private readonly ConditionalWeakTable<ToggleButton, StrongBox<int>> toggleClicks = new ConditionalWeakTable<ToggleButton, StrongBox<int>>();
        public class EventAggregator
        {
            /// <summary>
            /// Lazy with a factory initializes the single instance in a thread-safe way on first
            /// use of Instance; the private constructor leaves Instance as the only way to get one.
            /// </summary>
            private static readonly Lazy<EventAggregator> _instance =
                new Lazy<EventAggregator>(() => new EventAggregator());

            public static EventAggregator Instance => _instance.Value;

            private EventAggregator()
            {
            }

            public event EventHandler<RiskLevelChangedEventArgs> RiskLevelChanged;

            public void PublishRiskLevelChanged(object sender, RiskLevelChangedEventArgs args)
            {
                // With no subscribers nothing happens; handlers run synchronously on the
                // publishing thread.
                RiskLevelChanged?.Invoke(sender, args);
            }
        }
        /// <summary>
        /// Carries the clicked row and the control's Name, so a subscriber can tell which risk
        /// column of which row was clicked.
        /// </summary>
        public class RiskLevelChangedEventArgs : EventArgs
        {
            public object DataContext { get; set; }
            public string ControlName { get; set; }
        }
        #region "Properties"
        /// <summary>
        /// Cursor for Next and Prew, starting at 0; only those buttons change it, so picking an
        /// item in the list by hand does not move it.
        /// </summary>
        private int ListboxSelectedIndex;
        #endregion
        #region "Propertyk majd feloldás"
        /// <summary>
        /// A separate model from the DataContext view-model; it only receives the font size from
        /// the user preferences here.
        /// </summary>
        public Ixnenex.Model.ViewModel viewModel { get; set; }
        UserPreferences userPrefs = new UserPreferences();
        #endregion
        public KockazatJelent()
        {
            InitializeComponent();
            // InitializeAsync is async void, so the constructor goes on as soon as loading reaches
            // its first await, and viewModel is set while data may still be loading.
            InitializeAsync();
            viewModel = new Ixnenex.Model.ViewModel();
            viewModel.FontSize = UserPreferences.BetuMeret;
      
        }
        #region "Main"
        /// <summary>
        /// Callers cannot await this method; any failure while loading is caught here, the wait
        /// cursor is cleared and the message is shown.
        /// </summary>
        private async void InitializeAsync()
        {
            using (var db = new Context(Felvitel_Cegek.Connstring))
            {
                _viewModel = new Ixnenex.ViewModel.KockazatJelentVM();
                // The DataContext is set before the await, so bindings attach to the new
                // view-model at once and see its data as it is filled.
                DataContext = _viewModel;
                try
                {
                    await _viewModel.InitializeAsync(LenyegFeletti);
                }
                catch (Exception ex)
                {
                    var mainWindow = (MainWindow)Application.Current.MainWindow;
                    mainWindow.KurzorNull();
                    CustomMessageBox.ShowOK(ex.Message ?? "", "", "Rendben");
                }

            }
        }
        #endregion
        #region "ToggleButtons"
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Each toggle button keeps its own counter, so the state set depends on how many
            // clicks happened before on that button, not on its current value. The cycle runs
            // true, false, null and then starts over.
            ToggleButton clickedButton = (ToggleButton)sender;
            // On the first click for a button, GetValue creates a box holding 0.
            var gombClick = toggleClicks.GetValue(clickedButton, _ => new StrongBox<int>());
            gombClick.Value++;
            // ToggleButton switches IsChecked itself before raising Click, and this switch
            // overwrites that. For a fresh button: click one gives 1 and true, click two gives 2
            // and false, click three gives 3, null and resets the box to 0.
            switch (gombClick.Value)
            {
                case 1:
                    clickedButton.IsChecked = true;
                    break;
                case 2:
                    clickedButton.IsChecked = false;
                    break;
                case 3:
                    clickedButton.IsChecked = null;
                    gombClick.Value = 0;
                    break;

            }
            // The button's DataContext is its list row; SaveData copies the row's property, so the
            // new IsChecked value must already have been written into the row by its binding.
            var row = (Ixnenex.ViewModel.KockazatJelentVM.File_kockazat)clickedButton.DataContext;
            SaveData(row, clickedButton.Name);
    
        }
        
        /// <summary>
        /// Loads the stored row by Id in its own context, copies across only the one flag that
        /// belongs to the clicked button, and saves. Only validation errors are caught here, and
        /// they go to the console, not to the user.
        /// </summary>
        void SaveData(Ixnenex.ViewModel.KockazatJelentVM.File_kockazat fileMentes, String kuldo_name)
        {
            using (var db = new Context(Felvitel_Cegek.Connstring))
            {
                try
                {
                    var vissza = db.File_kockazat.Find(fileMentes.Id);

               
                    // The button's x:Name picks the column, for example "togleElof_csalas" writes
                    // Elof_csalas; a name not listed changes nothing, so SaveChanges has nothing
                    // to write.
                    switch (kuldo_name)
                    {
                        case "togleElof_csalas":
                            vissza.Elof_csalas = fileMentes.Elof_csalas;
                            break;
                        case "togleTelj_csalas":
                            vissza.Telj_csalas = fileMentes.Telj_csalas;
                            break;
                        case "toglePont_csalas":
                            vissza.Pont_csalas = fileMentes.Pont_csalas;
                            break;
                        case "togleElhat_csalas":
                            vissza.Elhat_csalas = fileMentes.Elhat_csalas;
                            break;
                        case "togleBes_csalas":
                            vissza.Bes_csalas = fileMentes.Bes_csalas;
                            break;
                        case "togleElof_jelentos":
                            vissza.Elof_jelentos = fileMentes.Elof_jelentos;
                            break;
                        case "togleTelj_jelentos":
                            vissza.Telj_jelentos = fileMentes.Telj_jelentos;
                            break;
                        case "toglePont_jelentos":
                            vissza.Pont_jelentos = fileMentes.Pont_jelentos;
                            break;
                        case "togleElhat_jelentos":
                            vissza.Elhat_jelentos = fileMentes.Elhat_jelentos;
                            break;
                        case "togleBes_jelentos":
                            vissza.Bes_jelentos = fileMentes.Bes_jelentos;
                            break;

                    }
               
                    db.SaveChanges();
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException ex)
                {
                    foreach (var validationResults in ex.EntityValidationErrors)
                    {
                        foreach (var error in validationResults.ValidationErrors)
                        {
                            Console.WriteLine("Property: " + error.PropertyName + " Error: " + error.ErrorMessage);
                        }
                    }
                }
            }
        }
        #endregion
        #region "Start"
        private void AdatImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog file = new OpenFileDialog();
            file.DefaultExt = ".xlsx";
            file.Filter = "XLSX Files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            if (file.ShowDialog() == true)
            {

                try
                {
                    // FileMode.Open with the default ReadWrite access and no sharing fails while
                    // another program holds the file, and the empty block closes the stream at
                    // once. Every failure, a missing file among them, is reported as the file
                    // being open.
                    using (FileStream fs = new FileStream(file.FileName, FileMode.Open))
                    {
                    }
                }
                catch
                {
                    CustomMessageBox.ShowOK("A fájl meg van nyitva. A folytatáshoz kérem, hogy zárja be ezt a fájlt.", "", "Rendben");
                    return;
                }
                // Answering No returns before the database is touched.
                if (CustomMessageBox.ShowYesNo("Ez a művelet a jelenlegi Munkaprogram felülírásával jár. Biztosan végrehajtja ezt a műveletet?", "", "Igen", "Nem") == MessageBoxResult.No) { return; }
                using (var data = new Context(Felvitel_Cegek.Connstring))
                {
                    var mainWindow = (MainWindow)Application.Current.MainWindow;
                    mainWindow.KurzorWait();
                    // Existing rows are deleted only after the sheet has been read, in the same
                    // save that inserts the new rows.
                    DataTable tet = new DataTable("tet");
                    // The first seven columns take the first seven sheet columns in order and tech
                    // takes a running counter; rows are added by position, so this column order
                    // must match the split below.
                    tet.Columns.Add(new DataColumn("Msor", typeof(string)));
                    tet.Columns.Add(new DataColumn("Mkod", typeof(string)));
                    tet.Columns.Add(new DataColumn("Elof_Leiras", typeof(string)));
                    tet.Columns.Add(new DataColumn("Telj_Leiras", typeof(string)));
                    tet.Columns.Add(new DataColumn("Pont_Leiras", typeof(string)));
                    tet.Columns.Add(new DataColumn("Elhat_Leiras", typeof(string)));
                    tet.Columns.Add(new DataColumn("Bes_Leiras", typeof(string)));
                    tet.Columns.Add(new DataColumn("tech", typeof(int)));
                    List<OfficeOpenXml.ExcelRange> list = new List<OfficeOpenXml.ExcelRange>();
                    var package = new OfficeOpenXml.ExcelPackage(new FileInfo(file.FileName));

                    var worksheet = package.Workbook.Worksheets.First();
                    var dimension = worksheet.Dimension;
                    // Dimension is null on a worksheet with no used cells, so an empty first sheet
                    // is read as having no rows.
                    var totalRows = dimension?.Rows ?? 0;
                    var totalColumns = dimension?.Columns ?? 0;
                    // Cells are gathered row by row, up to seven per sheet row. When the sheet
                    // uses fewer than seven columns, each row adds fewer cells, while the loop
                    // below always groups them seven at a time.
                    for (int j = 1; j <= totalRows; j++)
                    {
                        var row_count = Math.Min(7, totalColumns);
                        for (int i = 1; i <= row_count; i++)
                        {
                            ExcelRange sh = worksheet.Cells[j, i];
                            list.Add(sh);
                        }
                    }
                    var ll = 1;
                    int ll2 = 0;
                    string ok2 = "";
                    // Skipping seven cells leaves out the first sheet row. Each cell's text is
                    // followed by 'đ', and after every seventh cell the counter is appended; for
                    // example, cells 1, A1, x, empty, y, empty, z with counter 0 give
                    // "1đA1đxđđyđđzđ0", which splits into eight values for the eight columns.
                    // Cells left over after the last full group of seven are dropped.
                    foreach (ExcelRange l in list.Skip(7))
                    {
                        ok2 += l != null ? l.Text + "đ" : "đ";
                        if (ll % 7 == 0)
                        {
                            ll = 0;
                            ok2 += ll2.ToString();
                            var ok = ok2.Split('đ');
                            // The counter arrives as a string and is converted by the DataTable to
                            // the int type of the tech column.
                            tet.Rows.Add(ok);
                            ll = 0;
                            ok2 = "";
                            ll2++;
                        }
                        ll++;
                    }
                    // Deleting a row that is still in the Added state removes it from the
                    // collection straight away, so walking backwards keeps the remaining indexes
                    // valid. Rows with an empty second column are dropped.
                    for (int t = tet.Rows.Count - 1; t >= 0; t--)
                    {
                        if (tet.Rows[t]["Mkod"].ToString() == "") { tet.Rows[t].Delete(); }
                    }
                    tet.AcceptChanges();
                    // If one row or none survives, nothing is imported and the existing rows stay
                    // as they are.
                    if (tet.Rows.Count > 1)
                    {
                        // Every value comes from the split text, so it is a string that may be
                        // empty; codes and descriptions are trimmed, empty descriptions become "",
                        // and the first column and the counter are not stored.
                        List<Ixnenex.Model.File_kockazat> munkaprogram = tet.AsEnumerable()
                                                   .Select(row => new Ixnenex.Model.File_kockazat
                                                   {
                                                       Mkod = row.Field<string>("Mkod").ToString().Trim(),
                                                       Elof_Leiras = !string.IsNullOrEmpty(row.Field<string>("Elof_Leiras").ToString()) ? row.Field<string>("Elof_Leiras").ToString().Trim() : "",
                                                       Telj_Leiras = !string.IsNullOrEmpty(row.Field<string>("Telj_Leiras").ToString()) ? row.Field<string>("Telj_Leiras").ToString().Trim() : "",
                                                       Pont_Leiras = !string.IsNullOrEmpty(row.Field<string>("Pont_Leiras").ToString()) ? row.Field<string>("Pont_Leiras").ToString().Trim() : "",
                                                       Elhat_Leiras = !string.IsNullOrEmpty(row.Field<string>("Elhat_Leiras").ToString()) ? row.Field<string>("Elhat_Leiras").ToString().Trim() : "",
                                                       Bes_Leiras = !string.IsNullOrEmpty(row.Field<string>("Bes_Leiras").ToString()) ? row.Field<string>("Bes_Leiras").ToString().Trim() : "",
                                                       Elof_csalas = false,
                                                       Telj_csalas = false,
                                                       Pont_csalas = false,
                                                       Elhat_csalas = false,
                                                       Bes_csalas = false,
                                                       Elof_jelentos = false,
                                                       Telj_jelentos = false,
                                                       Pont_jelentos = false,
                                                       Elhat_jelentos = false,
                                                       Bes_jelentos = false
                                                   })
                                                   .ToList();

                        // Removing all old rows and adding the new ones in the same SaveChanges
                        // means that nothing is removed if the inserts fail in that save.
                        data.File_kockazat.RemoveRange(data.File_kockazat.ToList());
                        data.File_kockazat.AddRange(munkaprogram);
                        data.SaveChanges();
                        // A second pass clears all ten flags to null, so imported rows start in
                        // the third toggle state even though they were first inserted with false.
                        foreach (Ixnenex.Model.File_kockazat n in data.File_kockazat.ToList())
                        {
                            n.Elof_csalas = null;
                            n.Telj_csalas = null;
                            n.Pont_csalas = null;
                            n.Elhat_csalas = null;
                            n.Bes_csalas = null;
                            n.Elof_jelentos = null;
                            n.Telj_jelentos = null;
                            n.Pont_jelentos = null;
                            n.Elhat_jelentos = null;
                            n.Bes_jelentos = null;
                        }
                        data.SaveChanges();
                    }
                    LenyegFeletti = false;
                    // The reload is not awaited, so the cursor below is reset while the data may
                    // still be loading.
                    InitializeAsync();

                    mainWindow.KurzorNull();


                }
            }
        }
        private void MunkaPKitolt_Click(object sender, RoutedEventArgs e)
        {

        }
        private void RiskLevelControl_Click(object sender, RoutedEventArgs e)
        {
            var riskLevelControl = (RiskLevelControl)sender;
            var row = (Ixnenex.ViewModel.KockazatJelentVM.File_kockazat)riskLevelControl.DataContext;

            // Nothing in this control handles the event; it only publishes it with this control as
            // sender.
            EventAggregator.Instance.PublishRiskLevelChanged(this, new RiskLevelChangedEventArgs { DataContext = row, ControlName = riskLevelControl.Name });



        }

        private static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typedChild)
                {
                    if ((child as FrameworkElement)?.Name == childName)
                    {
                        return typedChild;
                    }
                }

                var foundChild = FindChild<T>(child, childName);
                if (foundChild != null)
                {
                    return foundChild;
                }
            }

            return null;
        }
        #endregion
        private void Next_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The index grows by one while it is below the item count; any exception while
                // moving is reported as having reached the end of the list.
                if (MainListBox.Items.Count > ListboxSelectedIndex) { ListboxSelectedIndex = ListboxSelectedIndex + 1; }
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
                // The index stops at 0; any exception while moving is reported as having reached
                // the start of the list.
                if (ListboxSelectedIndex > 0) { ListboxSelectedIndex = ListboxSelectedIndex - 1; }
                UgrasElemre();

            }
            catch
            {
                CustomMessageBox.ShowOK("A lista elejére ért.", "", "Rendben");
            }
        }
        private void UgrasElemre()
        {

            MainListBox.SelectedIndex = ListboxSelectedIndex;
            // A layout pass before ScrollIntoView lets the list scroll to the newly selected item.
            MainListBox.UpdateLayout();
            MainListBox.ScrollIntoView(MainListBox.SelectedItem);
        }

        private void LenyegFeletti_Click(object sender, RoutedEventArgs e)
        {

                // Flips the flag and reloads, so the new value reaches a new view-model that
                // replaces the DataContext.
                if (LenyegFeletti == false)
            {
                LenyegFeletti = true;
            }
            else
            { LenyegFeletti = false;
            }
                

       
            InitializeAsync();
        }
        /// <summary>
        /// Saves a description when its text box loses focus, only when the box's DataContext is a
        /// list row; any exception is swallowed without a message.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var textBox = sender as TextBox;
                var row = (Ixnenex.ViewModel.KockazatJelentVM.File_kockazat)textBox.DataContext;
                if (textBox != null && textBox.DataContext is Ixnenex.ViewModel.KockazatJelentVM.File_kockazat fileMentes)
                {
                    SaveData_2(row, textBox.Name);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Only the description that matches the TextBox's x:Name is written. Any error, including
        /// a row that no longer exists, is reported to the user.
        /// </summary>
        void SaveData_2(Ixnenex.ViewModel.KockazatJelentVM.File_kockazat fileMentes, String kuldo_name)
        {
            using (var db = new Context(Felvitel_Cegek.Connstring))
            {
                try
                {
                    var vissza = db.File_kockazat.Find(fileMentes.Id);
                    // The text box's x:Name picks the column, for example "Txt_Elof_Leiras" writes
                    // Elof_Leiras; any other name leaves the row unchanged.
                    switch (kuldo_name)
                    {
                        case "Txt_Elof_Leiras":
                            vissza.Elof_Leiras = fileMentes.Elof_Leiras;
                            break;
                        case "Txt_Telj_Leiras":
                            vissza.Telj_Leiras = fileMentes.Telj_Leiras;
                            break;
                        case "Txt_Pont_Leiras":
                            vissza.Pont_Leiras = fileMentes.Pont_Leiras;
                            break;
                        case "Txt_Elhat_Leiras":
                            vissza.Elhat_Leiras = fileMentes.Elhat_Leiras;
                            break;
                        case "Txt_Bes_Leiras":
                            vissza.Bes_Leiras = fileMentes.Bes_Leiras;
                            break;
                    }
                    db.SaveChanges();
                }
                catch (Exception ex)
                {
                    CustomMessageBox.ShowOK(ex.Message ?? "", "", "Rendben");
                }
            }
        }

        private void Beallit_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = (MainWindow)Application.Current.MainWindow;
            mainWindow.KurzorWait();
            // InitializeAsync is not awaited, so the wait cursor is cleared as soon as the reload
            // starts, not when it finishes.
            InitializeAsync();
            mainWindow.KurzorNull();
        }
        /// <summary>
        /// A new generator is created for each print and kept here.
        /// </summary>
        RiskPrint _documentGenerator;
        private void Nyomtat_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "docx files (*.docx)|*.docx|All files (*.*)|*.*";
            saveFileDialog.Title = "File neve";
            saveFileDialog.FileName = "Munkaprogram";
            if (saveFileDialog.ShowDialog() == true)
            {
                using (var context = new Context(Felvitel_Cegek.Connstring))
                {
                    var mainWindow = (MainWindow)Application.Current.MainWindow;
                    mainWindow.KurzorWait();
                    try
                    {
                        // Takes the rows as they are loaded in the view-model, with any edits made
                        // in memory, not a fresh read from the database.
                        List<Ixnenex.ViewModel.KockazatJelentVM.File_kockazat> mainItemsList = _viewModel.MainItems.ToList();


                        _documentGenerator = new RiskPrint(context);
                        string vissza = _documentGenerator.CreateWordDocument(saveFileDialog.FileName, mainItemsList);
                        mainWindow.KurzorNull();
                        // Any result that contains "Hiba" is reported to the user as the target
                        // file being open; the cursor is cleared on both paths and on exceptions.
                        if (vissza.Contains("Hiba") == false) { CustomMessageBox.ShowOK("Kész!", "", "Értem"); }
                        else { CustomMessageBox.ShowOK("A fájl meg van nyitva.A folytatáshoz kérem, hogy zárja be ezt a fájlt.", "", "Értem"); }
                    }
                    catch (Exception ex)
                    {
                        mainWindow.KurzorNull();
                        CustomMessageBox.ShowOK(ex.Message ?? "", "", "Rendben");
                    }

                }
            }
        }
    }
}
