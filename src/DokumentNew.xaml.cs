/*
 * Shows the document structure kept in the MunkP table as a tree and manages the files attached to
 * each node. Attachments live in File_mell_mentes, keyed by the node id in Path_m, with a JPEG
 * preview of the first page or of the image. Clicking a node copies its id, name and Eljaras into
 * the static fields. The attachment handlers and the Ctrl+T delete act on that id, so a node must
 * be clicked first. One context, created with the window and disposed in OnClosed, serves every
 * query except the structure import. The structure can be exported to xlsx and imported back, and
 * DokuImport_Click loads per-node xlsx files into File_mentes and File_kockazat.
 */
using OfficeOpenXml;
using OfficeOpenXml.DataValidation;
using OfficeOpenXml.Style;
using PdfiumViewer;
using Ixnenex.Model;
using Ixnenex.View;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Bitmap = System.Drawing.Bitmap;
using Button = System.Windows.Controls.Button;
using Cursors = System.Windows.Input.Cursors;
using Excel = Microsoft.Office.Interop.Excel;
using Font = System.Drawing.Font;
using Graphics = System.Drawing.Graphics;
using Image = System.Drawing.Image;
using Keyboard = System.Windows.Input.Keyboard;
using MessageBox = System.Windows.MessageBox;
using Mouse = System.Windows.Input.Mouse;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using Path = System.IO.Path;
using RadioButton = System.Windows.Controls.RadioButton;
using RectangleF = System.Drawing.RectangleF;
using SolidBrush = System.Drawing.SolidBrush;
using Task = System.Threading.Tasks.Task;
using TextBox = System.Windows.Controls.TextBox;
using Window = System.Windows.Window;
using Word = Microsoft.Office.Interop.Word;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for DokumentNew.xaml
    /// </summary>
    public partial class DokumentNew : Window
    {
        /// <summary>
        /// Holds the single helper browser window. It is null until the first request and is reset
        /// to null when that window closes.
        /// </summary>
        private WebBrowser _webBrowser;

        /// <summary>
        /// Reading this property can create and show the browser window, because it goes through
        /// GetOrCreateWebBrowser. MenuMestersegesIntell_Click reads it only for that side effect
        /// and treats any exception as a missing component.
        /// </summary>
        public WebBrowser WebBrowserWindow
        {
            get
            {
                return GetOrCreateWebBrowser();
            }
        }

        /// <summary>
        /// Builds the window lazily and returns the same instance while it stays open, so repeated
        /// calls never open a second window. An already open window is returned as it is, without
        /// being activated or moved.
        /// </summary>
        public WebBrowser GetOrCreateWebBrowser()
        {
            if (_webBrowser == null)
            {
                _webBrowser = new WebBrowser("");
                _webBrowser.ShowInTaskbar = true;
                _webBrowser.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // The Closed handler is attached before Show so the field is cleared once the user
                // closes the window. Without it, later calls would hand back the closed instance
                // instead of building a fresh one.
                _webBrowser.Closed += WebBrowserWindow_Closed;
               
                _webBrowser.Show();
            }
            return _webBrowser;
        }

        private void WebBrowserWindow_Closed(object sender, EventArgs e)
        {
            _webBrowser = null; // Ha a felhasználó bezárja az ablakot, akkor töröljük a hivatkozást
        }
        // Dokumentumok Path-je a bal oldali menüből
        public static string file_Name = null;
        /// <summary>
        /// Id of the tree node last clicked, kept as an int and stored as a string in
        /// File_mell_mentes.Path_m. It stays 0 until a node is clicked. Because it is static, it is
        /// shared by every instance of this window and keeps its value after the window closes.
        /// </summary>
        public static int Munkpid = 0;
        /// <summary>
        /// MunkpSzoveg holds the full node name and Eljaras holds the node's Eljaras value. The
        /// click handler sets both together with Munkpid, so all three always describe the same
        /// node.
        /// </summary>
        public static string MunkpSzoveg = "";
        public static string Eljaras = "";
        /// <summary>
        /// Supplies the style dictionary name and the resource keys that the constructor uses to
        /// colour the window chrome.
        /// </summary>
        private UserPreferences userPrefs = new UserPreferences();
        public Model.ViewModel viewModel { get; set; }

        private BackgroundWorker backgroundWorker = new BackgroundWorker();

        private List<ParWord> tetelek1 = new List<ParWord>();

        private static string path_ceg_folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\ZalsaRia",
                                                                      Felvitel_Cegek.Connstring.Substring(Felvitel_Cegek.Connstring.IndexOf("=3") + 1, 5));
        /// <summary>
        /// Working folder for conversion output. WordToPdf, ExcelToPdf and the PDF branch of the
        /// attach handler all write the same temp.pdf here, so each conversion replaces the
        /// previous one. The folder is created on demand.
        /// </summary>
        private string _tempLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZalsaRia", "temp");


        /// <summary>
        /// One context is shared by the tree loading, the attachment handlers, Ctrl+T and the bulk
        /// import for the whole life of the window. Entities it tracks stay attached until OnClosed
        /// saves and disposes it. MenuAdatImport_Click opens its own separate context instead.
        /// </summary>
        private Context _context = new Context(Felvitel_Cegek.Connstring);
        /// <summary>
        /// Sets up the window chrome, the style dictionary, the background worker and the status
        /// colour. The tree itself is filled later by the worker's completed handler, once
        /// Window_Loaded starts the worker.
        /// </summary>
        public DokumentNew()
        {

            InitializeComponent();

            // The tree click handler casts DataContext back to NavigationVM to run its commands.
            // Assigning another type here would turn those calls into silent no-ops through the
            // null-conditional operator.
            NavigationVM vm = new NavigationVM();
            this.DataContext = vm;
            // Sizes the window to 95 percent of the primary screen in each direction. For example,
            // 1920 by 1080 gives 1824 by 1026.
            Width = SystemParameters.PrimaryScreenWidth * 0.95;
            Height = SystemParameters.PrimaryScreenHeight * 0.95;



            // Once the visual tree exists, keyboard focus is moved to the first focusable element.
            Loaded += delegate
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            };


            MinimizeButton.Click += (s, e) =>
            {
                this.WindowState = WindowState.Minimized;
            };

            // MaximizeButton gets two Click handlers, and WPF runs them in subscription order.
            // This one toggles the state first, so the handler added further down sees the new
            // state when it picks the icon.
            MaximizeButton.Click += (s, e) =>
            {
                if (this.WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;

                }
                else
                {
                    this.WindowState = WindowState.Normal;
                }
            };


            // Loads the style dictionary named by the preference. A WindowStilus of "Dark" would
            // load /Ixnenex;component/Styles/Dark.xaml. Clearing first leaves this as the only
            // merged dictionary, so every resource key looked up below must exist in it.
            // FindResource throws when a key is missing.
            ResourceDictionary sourceDict = new ResourceDictionary();
            sourceDict.Source = new Uri(@"/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(sourceDict);

            //Alapszin
            windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            // SetResourceReference is a dynamic lookup, so the border and title bar follow the
            // brush if the resource is replaced later. A missing key leaves the property unset and
            // does not throw.
            windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);
            // The new style is based on the existing CloseButton style and adds only a mouse-over
            // trigger. Its background is resolved once through FindResource, so it does not track
            // later resource changes the way the dynamic references above do.
            Style closeStyle = new Style(typeof(System.Windows.Controls.Button), CloseButton.Style);
            Trigger tr = new Trigger { Property = System.Windows.UIElement.IsMouseOverProperty, Value = true };
            Setter st = new Setter { Property = Control.BackgroundProperty, Value = FindResource(userPrefs.VilagosAlaszin) };
            tr.Setters.Add(st);
            closeStyle.Triggers.Add(tr);
            CloseButton.Style = closeStyle;
            // Runs after the toggle handler above, so WindowState already holds the state just
            // entered. The icon is chosen for that state, and the minimize button and the margin
            // of the button row are restored.
            MaximizeButton.Click += (a, b) =>
            {
                MaxImage.Source = (WindowState == WindowState.Maximized) ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                MinimizeButton.Visibility = System.Windows.Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);

            };

            CloseButton.Click += (s, e) =>
            {
                this.Close();
            };

            //Font betöltése
            viewModel = new Model.ViewModel
            {
                FontSize = UserPreferences.BetuMeret
            };


            // RunWorkerAsync is called from the UI thread, so RunWorkerCompleted comes back on
            // that thread. That is why the completed handler may touch controls directly.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
            backgroundWorker.RunWorkerCompleted +=
                new RunWorkerCompletedEventHandler(this.BackgroundWorker_RunWorkerCompleted);

            // Feliratkozunk az eseményre
            MerlegVizsgal.ImageSelected += ImageSelector_ImageSelected;

            // The previous year is derived by parsing the current year text and subtracting one.
            // int.Parse throws when the text is not a whole number.
            var aktualYear = MainWindow.aktualYear;
            int prevYear = 0;
            // When no year is set, the user is told but construction carries on. prevYear stays 0,
            // so the second lookup compares MEvszam with "0".
            if (aktualYear != null)
            {
                prevYear = int.Parse(aktualYear) - 1;
            }
            else
            {
                CustomMessageBox.ShowOK("Kérem adja meg a Bizonylatok fülön az Aktuális évet!","","Értem");
            }

            // Lekérdezés
            MentettMerleg result = _context.MentettMerleg.Where(x => x.MTipus == "2" && x.MEvszam == aktualYear).FirstOrDefault<MentettMerleg>();
            // Looks for a type "2" MentettMerleg for both the current and the previous year. If
            // either is missing, the status block gets the first colour and returns; otherwise it
            // gets the second colour.
            MentettMerleg result1 = _context.MentettMerleg.Where(x => x.MTipus == "2" && x.MEvszam == prevYear.ToString()).FirstOrDefault<MentettMerleg>();
            if (result == null || result1 == null)
            {
                StatusTextBlock.Background = new SolidColorBrush
                    ((Color)ColorConverter.ConvertFromString("#8D021F"));
                return;
            }

            StatusTextBlock.Background = new SolidColorBrush
         ((Color)ColorConverter.ConvertFromString("#39FF14"));
        }

        /// <summary>
        /// The IsBusy guard matters because RunWorkerAsync throws while the worker is still
        /// running. The guard lets a repeated Loaded event pass without error.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }


        private void DoWork(object sender, DoWorkEventArgs e)
        {

        }


        /// <summary>
        /// Runs once after the worker finishes, on the UI thread. It seeds MunkP with four group
        /// headers when the table is empty and then builds the tree. Errors are shown rather than
        /// rethrown, and the handlers are then detached and the worker disposed, so the seeding and
        /// first load happen once per window.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Counts MunkP rows with raw SQL. FirstOrDefault yields 0 when the query returns
                // nothing.
                int _Count = _context.Database
                                               .SqlQuery<int>($"SELECT Count(*) FROM MunkP")
                                               .FirstOrDefault();
                if (_Count < 1)
                {

                    // TRUNCATE also resets the identity column. The four headers carry Szint 0 and
                    // Csoport 1 to 4 in that order. DokumentumokBetoltese relies on this, because
                    // it finds a group's root at list position Csoport minus one.
                    _context.Database.ExecuteSqlCommand(@"
Truncate table [dbo].[MunkP]

INSERT INTO [dbo].[MunkP] (Szint, F1, Munkaban, Megjegyzes, Csoport)
VALUES 
(0, 'Tervezés és kockázat azonosítás', 0, NULL, 1),
(0, 'Kockázatbecslés', 0, NULL, 2),
(0, 'Helyszíni vizsgálat', 0, NULL, 3),
(0, 'Egyéb dokumentumok', 0, NULL, 4)
                ");

                }

                // The tree is reloaded even when seeding was skipped, so the window always opens
                // with the current table contents.
                DokumentumokBetoltese();
            }
            catch (Exception ex)
            {
                // This matches the start of the message Entity Framework raises when a context
                // starts a second operation before the first one finishes. That case gets a
                // wait-and-retry hint; any other error shows its own message.
                if (ex.Message.Contains("A second operation"))
                        
                {
                    CustomMessageBox.ShowOK("Kérem, hogy várja meg, amig a fő oldalon betöltődnek a cég adatai.","","Rendben");
                }
                else
                {
                    CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                }

            }

            // Detaching the handlers and disposing the worker makes the completed logic run only
            // once. A later RunWorkerAsync would do nothing visible.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
        }

        /// <summary>
        /// Rebuilds the tree from every MunkP row, in the order the query returns them. The nesting
        /// depends on that order: each level-0 row opens a root, level 1 goes under the root of its
        /// Csoport, and level 2 goes under the latest level-1 child. Szint values other than "0",
        /// "1" and "2" are skipped.
        /// </summary>
        private void DokumentumokBetoltese()
        {
            List<MunkP> all = _context.Database.SqlQuery<MunkP>("SELECT * FROM MunkP").ToList();

            if (all == null)
            {
                return;
            }
            List<TreeItem> treeData = new List<TreeItem>();
            int index = 0;
            // index counts the children added under the current root since the last level-0 row.
            // Level-2 rows use it to find their parent.
            foreach (MunkP m in all)
            {
                TreeItem treeItem = new TreeItem()
                {
                    Name = m.F1,
                    Tipus = m.Megjegyzes,
                    Id = m.MunkPId,
                    Eljaras = m.Eljaras
                };

                // A level-0 row becomes a root. The root at position Csoport minus one is then
                // expanded, so the nth level-0 row must carry Csoport n, or the lookup throws or
                // expands the wrong root. Resetting index starts a new child count.
                if (m.Szint == "0")
                {
                    treeData.Add(treeItem);
                    treeData[(int.Parse(m.Csoport) - 1)].IsExpanded = true;
                    index = 0;
                }

                else
                {
                    // Level 1 is added under its group's root and becomes the newest parent for
                    // any level-2 rows that follow.
                    if (m.Szint == "1")
                    {
                        treeData[(int.Parse(m.Csoport) - 1)].Children.Add(treeItem);
                        index += 1;
                    }
                    // A level-2 row that arrives before any level-1 row in its group is added
                    // directly under the root. index is incremented, so that row then serves as
                    // the parent of the next level-2 rows.
                    if (m.Szint == "2")
                    {
                        if (index == 0)
                        {
                            treeData[(int.Parse(m.Csoport) - 1)].Children.Add(treeItem);
                            index += 1;
                        }
                        else
                        {
                            // Children[index - 1] is the child added most recently under this
                            // root. Example: rows 0, "1.1", "1.1.1", "1.2", "1.2.1" give index 1
                            // before "1.1.1", which therefore goes under Children[0]. Index 2
                            // before "1.2.1" places it under Children[1].
                            treeData[(int.Parse(m.Csoport) - 1)].Children[index - 1].Children.Add(treeItem);
                        }


                    }
                }

            }

            // Clearing ItemsSource before assigning the new list drops the old items from the tree
            // before the new ones are bound.
            Dokumentumok.ItemsSource = null;
            Dokumentumok.ItemsSource = treeData;
        }

        /// <summary>
        /// Runs when a tree node is clicked. The node is selected through focus, its values are
        /// copied into the static fields, its attachment lists are loaded, and then the work area
        /// is switched by the node's Tipus text. The wait cursor set at the start is cleared at the
        /// end.
        /// </summary>
        private void TreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            mainWindow.KurzorWait();
            TreeViewItem treeViewItem = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as System.Windows.DependencyObject);
            if (treeViewItem != null)
            {
                // The item is made focusable only for the duration of the Focus call. Focusing it
                // selects it, so SelectedItem below already holds the clicked node.
                treeViewItem.Focusable = true;
                treeViewItem.Focus();
                treeViewItem.Focusable = false;
                e.Handled = true;
                // file_Name takes the first space-separated word of the node name, so "1.2 Ügyfél
                // elfogadása" gives "1.2".
                file_Name = (Dokumentumok.SelectedItem as TreeItem).Name.Split(' ')[0];
                Munkpid = (Dokumentumok.SelectedItem as TreeItem).Id;
                MunkpSzoveg = (Dokumentumok.SelectedItem as TreeItem).Name;
                Eljaras = (Dokumentumok.SelectedItem as TreeItem).Eljaras;
                // Loads every attachment of the node. The same list feeds both the name list and
                // the preview list, so both show the items in the same order.
                List<File_mell_mentes> queryResult01 = _context.Database.SqlQuery<File_mell_mentes>
                                                 ($"SELECT * FROM File_mell_mentes  where Path_m ='{Munkpid}'").ToList();
                Mellekletek(queryResult01);
                MellekletekKepei(queryResult01);

                // Tipus comes from the MunkP Megjegyzes column. A null value leaves the work area
                // as it is; otherwise the grid rows are rebuilt and a command is chosen.
                string node_value = (Dokumentumok.SelectedItem as TreeItem).Tipus;

                if (node_value != null)
                {
                    // The rows are rebuilt on every click as Auto, 0.6*, Auto and 2*. This undoes
                    // any row height a previous branch changed, so each type starts from the same
                    // layout.
                    Munkaterulet.RowDefinitions.Clear();
                    Munkaterulet.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                    Munkaterulet.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0.6, GridUnitType.Star) });
                    Munkaterulet.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                    Munkaterulet.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });

                    // The checks use Contains, so a Tipus holding several of these texts runs only
                    // the first matching branch. The MérlegVizsgálat check below is a separate if
                    // and can run in addition to one of them.
                    if (node_value.Contains("Alap Doc. Típus"))
                    {
                        var viewModel = this.DataContext as NavigationVM;
                        viewModel?.AlapDocCommand.Execute(null);

                    }
                    else if (node_value.Contains("Mérleg elemzés Típus"))
                    {
                        var viewModel = this.DataContext as NavigationVM;
                        viewModel?.MerlegElemezCommand.Execute(null);

                    }
                    else if (node_value.Contains("Jelentős Kockázat Típus"))
                    {
                        // The row above the splitter shrinks from 0.6* to 0.4*. Its share of the
                        // star space drops from 0.6/2.6, about 23 percent, to 0.4/2.4, about 17
                        // percent. The splitter must sit at row 1 or below for row - 1 to be
                        // valid.
                        int row = Grid.GetRow(Vizszintes_GridSplitter);
                        Munkaterulet.RowDefinitions[row - 1].Height = new GridLength(0.4, GridUnitType.Star);


                        var viewModel = this.DataContext as NavigationVM;
                        viewModel?.JelentosKockCommand.Execute(null);
                    }
                    else if (node_value.Contains("Lényegesség Típus"))
                    {
                        int row = Grid.GetRow(Vizszintes_GridSplitter);
                        Munkaterulet.RowDefinitions[row - 1].Height = new GridLength(0.4, GridUnitType.Star);

                        var viewModel = this.DataContext as NavigationVM;
                        viewModel?.LenyegessegCommand.Execute(null);
                    }
                    else if (node_value.Contains("Lényeges Kockázat Típus"))
                    {
                        int row = Grid.GetRow(Vizszintes_GridSplitter);
                        // The 0.55* height gives the upper row 0.55/2.55, about 22 percent of the
                        // star space, which sits between the default and the 0.4* layouts.
                        Munkaterulet.RowDefinitions[row - 1].Height = new GridLength(0.55, GridUnitType.Star);
                        var viewModel = this.DataContext as NavigationVM;
                        viewModel?.LenyegKockCommand.Execute(null);
                    }
                    if (node_value.Contains("MérlegVizsgálat"))
                    {
                        var viewModel = this.DataContext as NavigationVM;
                        viewModel?.MerVizsgCommand.Execute(null);
                    }
                }
                // The event was only marked handled while the selection was being read. Clearing
                // the flag lets the click keep routing to the tree and its items.
                e.Handled = false;
            }
            mainWindow.KurzorNull();
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element, including the element itself, until
        /// it finds a T. It returns null for a null start or when no ancestor is a T.
        /// </summary>
        private static T VisualUpwardSearch<T>(System.Windows.DependencyObject source) where T : System.Windows.DependencyObject
        {
            while (source != null && !(source is T))
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);

            return source as T;
        }

        /// <summary>
        /// Fills the name list in the same order as the query. ListBox_1_SelectionChanged relies on
        /// that, because it mirrors the selected position onto the preview list.
        /// </summary>
        private void Mellekletek(List<File_mell_mentes> query)
        {
            List<List_mItem> lists = new List<List_mItem>();

            foreach (var item in query)
            {
                lists.Add(new List_mItem
                {
                    Megnevezes = item.OriginalName_m
                });
            }

            ListBox_1.ItemsSource = null;
            ListBox_1.ItemsSource = lists;

        }

        /// <summary>
        /// Shows the stored JPEG bytes of each attachment. UpdateLayout forces the list to lay out
        /// at once so its items exist before a selection is mirrored onto it.
        /// </summary>
        private void MellekletekKepei(List<File_mell_mentes> query)
        {

            ListBox_2.ItemsSource = null;
            ListBox_2.ItemsSource = query.Select(x => { return x.DataImage_m; }).ToList();
            ListBox_2.UpdateLayout();


        }

        /// <summary>
        /// Attaches a picked file to the clicked node. A preview image is built by extension and
        /// saved as JPEG bytes next to the raw file bytes. A name already attached to the node is
        /// refused. When the main window's TorlesChk box is ticked, the source file is deleted
        /// afterwards.
        /// </summary>
        private void MellekletHozzaadas_Click(object sender, RoutedEventArgs e)
        {
            // This check only proves that a node is selected. The row is stored under the static
            // Munkpid, which was set by the last click.
            if (Dokumentumok.SelectedItem == null)
            {
                CustomMessageBox.ShowOK("Nem választotta ki a dokumentum helyét!","","Rendben");
                return;
            }
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            
            Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                string theFile = dlg.FileName;

                // A file that another program holds open, or that no longer exists, is refused
                // before any conversion starts.
                if (IsFileLocked(new FileInfo(dlg.FileName)) == true)
                {
                    CustomMessageBox.ShowOK("Kérem, hogy előbb zárja be a menteni kívánt dokumentumot!", "", "Rendben");
                    return;
                }

                Mouse.OverrideCursor = Cursors.Wait;

                // c stays null for extensions none of the branches below handle, and the row is
                // then stored with a null DataImage_m.
                Image c = null;
                if (!Directory.Exists(_tempLocation))
                {
                    Directory.CreateDirectory(_tempLocation);
                }

                string _outputTempFilePath = string.Empty;
                bool _Convert = false;
                // The extension is lowercased, so ".DOCX" takes this branch too. A failed Word or
                // Excel conversion leaves _Convert false and the file is stored without a preview.
                if (System.IO.Path.GetExtension(dlg.FileName).ToLower() == ".doc" ||
                    System.IO.Path.GetExtension(dlg.FileName).ToLower() == ".docx")
                {
                    _Convert = WordToPdf(dlg.FileName, out _outputTempFilePath);
                }
                if (System.IO.Path.GetExtension(dlg.FileName).ToLower() == ".xls" ||
                   System.IO.Path.GetExtension(dlg.FileName).ToLower() == ".xlsx")
                {
                    _Convert = ExcelToPdf(dlg.FileName, out _outputTempFilePath);
                }
                if (System.IO.Path.GetExtension(dlg.FileName).ToLower() == ".pdf")
                {
                    _Convert = true;
                    // Path.Combine gets a single already concatenated string here, so the target
                    // is simply _tempLocation\temp.pdf. That is the same file the converters
                    // write, and the copy overwrites it.
                    File.Copy(dlg.FileName, System.IO.Path.Combine(_tempLocation + @"\temp.pdf"), true);
                    _outputTempFilePath = System.IO.Path.Combine(_tempLocation + @"\temp.pdf");
                }

                // JPEG and BMP images are scaled down by ResizeImage instead of going through a
                // PDF.
                if (System.IO.Path.GetExtension(dlg.FileName).ToLower() == ".jpeg" ||
                    System.IO.Path.GetExtension(dlg.FileName).ToLower() == ".jpg" ||
                    System.IO.Path.GetExtension(dlg.FileName).ToLower() == ".bmp")
                {
                    c = ResizeImage(dlg.FileName);
                }




                // Text files are drawn into a 400 by 700 pixel white image in 8 point Arial, black
                // text. Text that does not fit the box is cut off.
                if (System.IO.Path.GetExtension(dlg.FileName).ToLower() == ".txt")
                {
                    Font font = new Font("Arial", 8);
                    System.Drawing.Color textColor = System.Drawing.Color.Black;
                    System.Drawing.Color backColor = System.Drawing.Color.White;
                    System.Drawing.Size imageSize = new System.Drawing.Size(400, 700);

                    c = CreatePreviewImageFromTextFile(dlg.FileName, font, textColor, backColor, imageSize);
                }


                // For Word, Excel and PDF sources the temp PDF is loaded and its first page
                // becomes the preview.
                if (_Convert == true)
                {
                    using (PdfDocument document = PdfDocument.Load(_outputTempFilePath))
                    {
                        // Renders page 0 at 300 dpi in both directions, for printing. An A4 page
                        // comes out at about 2480 by 3508 pixels before the JPEG encoding below.
                        c = document.Render(0, 300f, 300f, true);

                    }
                }
                // compressedBytes stays null when no preview exists, and that null is what gets
                // stored in DataImage_m.
                byte[] compressedBytes = null;

                using (MemoryStream memoryStreamDest = new MemoryStream())
                {
                    if (c != null)
                    {
                        c.Save(memoryStreamDest, ImageFormat.Jpeg);
                        compressedBytes = memoryStreamDest.ToArray();
                    }
                }

                // The whole source file is read into memory and stored in Data_m. That copy is
                // what the view and save handlers later write back out.
                using (Stream input = File.OpenRead(dlg.FileName))
                {
                    byte[] ba = new byte[input.Length];
                    input.Read(ba, 0, ba.Length);
                    // This checks for duplicates by name within the current node. In the pattern
                    // ő/ű become '_' (LIKE's single-character wildcard), so those letters match
                    // however they were stored.
                    if (_context.Database.SqlQuery<int>("SELECT Count(*) FROM File_mell_mentes where Path_m = @p0 and OriginalName_m like @p1",
                                                        Munkpid.ToString(), System.IO.Path.GetFileName(dlg.FileName).Replace("ő", "_").Replace("ű", "_")).FirstOrDefault() == 0)
                    {
                        // Ext_m keeps the extension without the dot and in its original case, so
                        // "Jelentes.DOCX" gives "DOCX". Path_m ties the row to the clicked node
                        // and Kelt records when it was added.
                        File_mell_mentes file_mell_mentes = new File_mell_mentes
                        {
                            Data_m = ba,
                            DataImage_m = compressedBytes,
                            Ext_m = System.IO.Path.GetExtension(dlg.FileName).Replace(".", ""),
                            Path_m = Munkpid.ToString(),
                            OriginalName_m = System.IO.Path.GetFileName(dlg.FileName),
                            Kelt = DateTime.Now,
                        };
                        _context.File_mell_mentes.Add(file_mell_mentes);
                        _context.SaveChanges();
                    }
                    else
                    {
                        Mouse.OverrideCursor = null;
                        CustomMessageBox.ShowOK("Ezt a mellékletet már csatolta.", "", "Rendben");
                        return;
                    }


                    // The name list is refreshed as soon as the row is saved, still inside the
                    // block that holds the source stream.
                    List<File_mell_mentes> queryResult01 = _context.Database.SqlQuery<File_mell_mentes>
                                                     ($"SELECT * FROM File_mell_mentes  where Path_m ='{Munkpid}'").ToList();
                    Mellekletek(queryResult01);


                }
                // The previews are refreshed from a second query after the source stream is
                // closed. Both lists end up in the same order.
                List<File_mell_mentes> queryResult02 = _context.Database.SqlQuery<File_mell_mentes>
                                                 ($"SELECT * FROM File_mell_mentes  where Path_m ='{Munkpid}'").ToList();
                MellekletekKepei(queryResult02);

                // The file is deleted only after its bytes are saved, so a failed delete leaves
                // the attachment intact. An IOException, such as the file being open, is reported
                // and the handler carries on.
                if (((MainWindow)Application.Current.MainWindow).TorlesChk.IsChecked == true)
                {
                    try
                    {
                        if (File.Exists(theFile))
                        {
                            File.Delete(theFile);
                        }
                    }
                    catch (IOException ex)
                    {
                        MessageBox.Show($"A fájl jelenleg használatban van, nem törölhető.\n{ex.Message}", "Törlés sikertelen", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Writes the selected attachment to a local temp folder under its original name and opens
        /// it with the program associated with that extension. Only PDF and Office extensions are
        /// opened. ZIP files and every other type get a refusal message.
        /// </summary>
        private void MellekletMegtekintes_Click(object sender, RoutedEventArgs e)
        {
            if (Dokumentumok.SelectedItem == null)
            {
                CustomMessageBox.ShowOK("Nem választotta ki a Dokumentumot!", "", "Rendben");
                
                return;
            }
            if (ListBox_1.SelectedIndex == -1)
            {
                CustomMessageBox.ShowOK("Nem választotta mellékletet!", "", "Rendben");

                return;
            }
           
            dynamic item1 = ListBox_1.SelectedItem;
            string modifiedText = item1.Megnevezes;
            // Finds the record by node id and name with LIKE. ő and ű become the single-character
            // wildcard, so they match however they were stored. When several records match, the
            // first one is used.
            File_mell_mentes queryResult02 = _context.Database.SqlQuery<File_mell_mentes>
                                                ("SELECT * FROM File_mell_mentes where Path_m = @p0 and OriginalName_m like @p1",
                                                    Munkpid.ToString(), modifiedText.Replace("ő", "_").Replace("ű", "_")).FirstOrDefault();
            if (queryResult02 == null)
            {
                CustomMessageBox.ShowOK("A melléklet nem található.", "", "Rendben");
                return;
            }
           // Viewed copies go under a "Ixnenex\temp" folder, not the "ZalsaRia\temp" folder used
           // when adding.
           string _tempLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ixnenex", "temp");
            // The original name has no folder part, so this creates the temp folder itself.
            // CreateDirectory does nothing when the folder already exists.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_tempLocation + "\\" + queryResult02.OriginalName_m));
            // The extension is lowercased with the invariant culture, so ".PDF" and ".Docx" are
            // handled like their lowercase forms.
            switch (Path.GetExtension(queryResult02.OriginalName_m).ToLowerInvariant())
            {
                case ".pdf":
                    Fajl_letrehozas(_tempLocation + "\\" + queryResult02.OriginalName_m);
                    break;
                case ".doc":
                case ".docx":
                case ".xls":
                case ".xlsx":
                    Fajl_letrehozas(_tempLocation + "\\" + queryResult02.OriginalName_m);
                    break;
                case ".zip":
                CustomMessageBox.ShowOK("A ZIP fájlok nem tekinthetők meg.", "", "Rendben");
                    break;
                default:
                    CustomMessageBox.ShowOK("Ez a fájltípus nem megtekinthető.", "", "Rendben");
                    break;
            }

        }

        /// <summary>
        /// Writes the bytes of the selected attachment to target_path, replacing any file already
        /// there, and then opens it. The record is looked up again from the ListBox_1 selection and
        /// the static Munkpid, so the caller must have checked both.
        /// </summary>
        private void Fajl_letrehozas(string target_path)
        {
            dynamic item1 = ListBox_1.SelectedItem;
            string modifiedText = item1.Megnevezes;

            // Only Data_m is read, using the same name match with wildcard letters as the caller.
            var fajlAdat = _context.Database.SqlQuery<byte[]>("SELECT Data_m FROM File_mell_mentes WHERE Path_m = @p0 AND OriginalName_m LIKE @p1",
                            Munkpid.ToString(), modifiedText.Replace("ő", "_").Replace("ű", "_")).FirstOrDefault();

            try
            {
                // If the target is still open from an earlier view, FileMode.Create fails with an
                // IOException. The message is shown and the file is not opened.
                using (FileStream stream = new FileStream(target_path, FileMode.Create, FileAccess.Write))
                {
                    stream.Write(fajlAdat, 0, fajlAdat.Length);
                }
            }
            catch (IOException ex)
            {
                CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                return;
            }

            // Process.Start is given a document path, not a program, so the file opens in
            // whichever program the system associates with its extension.
            System.Diagnostics.Process.Start(target_path);
        }

        /// <summary>
        /// Saves the selected attachment to a path the user picks and then opens the saved copy.
        /// The dialog starts with the original file name and a filter for its extension.
        /// </summary>
        private void MellekletMegnyitás_Click(object sender, RoutedEventArgs e)
        {
            if (Dokumentumok.SelectedItem == null)
            {
                CustomMessageBox.ShowOK("Nem választotta ki a Dokumentumot!", "", "Rendben");

                return;
            }
            if (ListBox_1.SelectedIndex == -1)
            {
                CustomMessageBox.ShowOK("Nem választotta mellékletet!", "", "Rendben");

                return;
            }

            dynamic item1 = ListBox_1.SelectedItem;
            string modifiedText = item1.Megnevezes;
            File_mell_mentes queryResult02 = _context.Database.SqlQuery<File_mell_mentes>
                                                ("SELECT * FROM File_mell_mentes where Path_m = @p0 and OriginalName_m like @p1",
                                                    Munkpid.ToString(), modifiedText.Replace("ő", "_").Replace("ű", "_")).FirstOrDefault();
            if (queryResult02 == null)
            {
                CustomMessageBox.ShowOK("A melléklet nem található.", "", "Rendben");
                return;
            }

            // The dialog opens with the original name, so the user usually confirms a name that
            // already carries the right extension.
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Munkaprogram mentése",
                FileName = queryResult02 != null ? queryResult02.OriginalName_m : "",
            };
            string ext = Path.GetExtension(queryResult02.OriginalName_m);
            saveFileDialog.DefaultExt = ext;
            // For ".xlsx" the filter becomes "Eredeti fájl (*.xlsx)|*.xlsx|Minden fájl (*.*)|*.*",
            // so the original type is offered first and all files second.
            saveFileDialog.Filter = $"Eredeti fájl (*{ext})|*{ext}|Minden fájl (*.*)|*.*";



            if (saveFileDialog.ShowDialog() == true && queryResult02 != null)
            {
                var targetFilePath = saveFileDialog.FileName;
                string pathOriginalExt = Path.GetExtension(queryResult02.OriginalName_m);

                // If the user typed a name without an extension, the original one is appended, so
                // "C:\Mentes\jelentes" becomes "C:\Mentes\jelentes.xlsx" and the file still opens
                // in the right program.
                if (string.IsNullOrEmpty(Path.GetExtension(targetFilePath)))
                {
                    targetFilePath = Path.ChangeExtension(targetFilePath, pathOriginalExt);
                }


                // The file bytes are fetched with the same node-and-name match, then written over
                // any existing file at the target.
                var fajlAdat = _context.Database.SqlQuery<byte[]>("SELECT Data_m FROM File_mell_mentes WHERE Path_m = @p0 AND OriginalName_m LIKE @p1",
                                Munkpid.ToString(), modifiedText.Replace("ő", "_").Replace("ű", "_")).FirstOrDefault();

                using (FileStream stream = new FileStream(targetFilePath, FileMode.Create, FileAccess.Write))
                {
                    stream.Write(fajlAdat, 0, fajlAdat.Length);
                }

                System.Diagnostics.Process.Start(targetFilePath);
            }

        }


        /// <summary>
        /// Deletes the selected attachment after a confirmation and then refreshes both lists from
        /// the database.
        /// </summary>
        private void MellekletTorles_click(object sender, RoutedEventArgs e)
        {
            if (Dokumentumok.SelectedItem == null)
            {
                CustomMessageBox.ShowOK("Nem választotta ki a Dokumentumot!", "", "Rendben");

                return;
            }
            if (ListBox_1.SelectedIndex == -1)
            {
                CustomMessageBox.ShowOK("Nem választotta mellékletet!", "", "Rendben");

                return;
            }

            if (CustomMessageBox.ShowYesNo("Biztosan törölni akarja a kijelölt mellékletet?", "", "Igen", "Nem") != MessageBoxResult.Yes)
            {
                return;
            }

            dynamic item1 = ListBox_1.SelectedItem;
            string modifiedText = item1.Megnevezes;
            // Looks the record up by node and name, as the other handlers do, to get its Id.
            // Nothing is deleted when no record matches, but the lists are still refreshed.
            File_mell_mentes queryResult02 = _context.Database.SqlQuery<File_mell_mentes>
                                                ("SELECT * FROM File_mell_mentes where Path_m = @p0 and OriginalName_m like @p1",
                                                    Munkpid.ToString(), modifiedText.Replace("ő", "_").Replace("ű", "_")).FirstOrDefault();
            // The delete runs as raw SQL with Id passed as a parameter through the {0}
            // placeholder. It skips the context's change tracking.
            if (queryResult02 != null)
            {
                _context.Database.ExecuteSqlCommand(@"DELETE FROM dbo.[File_mell_mentes] WHERE Id = {0}",
                    queryResult02.Id);
            }

            // Reloading both lists from one query keeps names and previews in the same order after
            // the removal.
            List<File_mell_mentes> queryResult04 = _context.Database.SqlQuery<File_mell_mentes>
                                                ($"SELECT * FROM File_mell_mentes  where Path_m ='{Munkpid}'").ToList();
            Mellekletek(queryResult04);
            MellekletekKepei(queryResult04);
        }

        /// <summary>
        /// Turns an image file into a preview no larger than 400 by 600. A larger image is drawn
        /// onto a fixed 400 by 600 canvas without keeping its proportions, so an 800 by 600 photo
        /// is squeezed to half its width. Smaller images are copied unchanged.
        /// </summary>
        public static System.Drawing.Image ResizeImage(System.String path)
        {

            // new Bitmap(path) keeps the file open until it is disposed. Returning a drawn or
            // copied bitmap lets the using block release the file while the caller keeps a working
            // image.
            using (Bitmap originalImage = new Bitmap(path))
            {
                // Ellenőrizzük, hogy a felbontás nagyobb-e, mint az új felbontás
                if (originalImage.Width > 400 || originalImage.Height > 600)
                {
                    // Átméretezés a cél felbontásra
                    Bitmap resizedImage = new Bitmap(400, 600);
                    // SetResolution only changes the dpi stored with the image. The pixel size
                    // stays 400 by 600.
                    resizedImage.SetResolution(300, 300);
                    using (Graphics g = Graphics.FromImage(resizedImage))
                    {
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        g.DrawImage(originalImage, 0, 0, 400, 600);
                    }
                    return resizedImage;
                }

                // The copy is a separate bitmap that does not depend on the source file, so
                // disposing originalImage does not break it.
                return new Bitmap(originalImage);
            }
        }

        /// <summary>
        /// Draws the whole text file onto a bitmap of the given size and colours and returns it to
        /// the caller. A missing file throws FileNotFoundException before anything is drawn.
        /// </summary>
        public System.Drawing.Image CreatePreviewImageFromTextFile(string filePath, Font font, System.Drawing.Color textColor, System.Drawing.Color backColor, System.Drawing.Size imageSize)
        {
            if (!System.IO.File.Exists(filePath))
            {
                throw new System.IO.FileNotFoundException("A megadott fájl nem található.");
            }

            // The entire file is read into memory, although only the part that fits the image
            // becomes visible.
            string fileContent = System.IO.File.ReadAllText(filePath);

            Image previewImage = new Bitmap(imageSize.Width, imageSize.Height);
            Graphics graphics = Graphics.FromImage(previewImage);
            graphics.Clear(backColor);

            using (System.Drawing.Brush brush = new SolidBrush(textColor))
            {
                // Drawing into a RectangleF wraps the text at the box width and clips whatever
                // does not fit below it.
                graphics.DrawString(fileContent, font, brush, new RectangleF(0, 0, imageSize.Width, imageSize.Height));
            }

            graphics.Dispose();

            return previewImage;
        }


        //Word konvertálás PDF
        public bool WordToPdf(String _sourcePath, out string _outputTempFilePath)
        {
            // Each call starts its own Word instance and quits it in the finally block, so
            // conversions are slow but do not share state. The method returns true with the
            // temp.pdf path on success. It returns false with an empty path when the document
            // cannot be opened or the export throws.
            Word.ApplicationClass wordApp = new Word.ApplicationClass();
            Word.Documents doccs = wordApp.Documents;
            Word.Document doc = null;
            object OleSource = _sourcePath;
            object OleMissing = Type.Missing;
            try
            {
                // Every optional Open argument is passed as Type.Missing, so Word uses its
                // defaults and only the file name is given.
                doc = doccs.Open(ref OleSource, ref OleMissing, ref OleMissing, ref OleMissing, ref OleMissing, ref OleMissing, ref OleMissing, ref OleMissing,
                                 ref OleMissing, ref OleMissing, ref OleMissing, ref OleMissing, ref OleMissing, ref OleMissing, ref OleMissing, ref OleMissing);

                _outputTempFilePath = string.Empty;

                if (doc != null)
                {
                    // GetTempTargetFilePath deletes any earlier temp.pdf first, so the file found
                    // later can only come from this export.
                    _outputTempFilePath = GetTempTargetFilePath(this._tempLocation);

                    // Exports the whole document as PDF, optimised for print, with content only.
                    // The 1, 1 page range does not apply when the whole document is exported. The
                    // export does not open the PDF afterwards and creates no bookmarks.
                    doc.ExportAsFixedFormat(_outputTempFilePath, Word.WdExportFormat.wdExportFormatPDF,
                                            false, Word.WdExportOptimizeFor.wdExportOptimizeForPrint, Word.WdExportRange.wdExportAllDocument,
                                                                                                                  1, 1, Word.WdExportItem.wdExportDocumentContent,
                                                                                                                  false, true, Word.WdExportCreateBookmarks.wdExportCreateNoBookmarks,
                                                                                                                  true, true, false, ref OleMissing);
                   
                    return true;
                }
                else
                {
                    return false;
                }



            }
            catch (Exception)
            {
                _outputTempFilePath = string.Empty;
                return false;
            }
            finally
            {
                // Collecting garbage and waiting for finalizers first releases runtime wrappers
                // made for intermediate COM objects. Wrappers that stay alive can keep the Word
                // process running after Quit.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                object OleFalse = false;
                if (doc != null)
                {
                    ((Word._Document)doc).Close(ref OleFalse, ref OleMissing, ref OleMissing);
                }
                // Releases the document, then the Documents collection, then quits and releases
                // the application. Each reference is dropped before its parent.
                NAR(doc);
                NAR(doccs);
                wordApp.Quit(ref OleMissing, ref OleMissing, ref OleMissing);
                NAR(wordApp);
            }
        }

        /// <summary>
        /// Works like WordToPdf, but uses an Excel instance and exports the whole workbook to
        /// temp.pdf. It also returns false with an empty path on failure.
        /// </summary>
        public bool ExcelToPdf(String _sourcePath, out string _outputTempFilePath)
        {

            Excel.Application excelApp = null;
            Excel.Workbooks wBoos = null;
            Excel.Workbook wBoo = null;
            excelApp = new Excel.Application();

            try
            {


                wBoos = excelApp.Workbooks;
                // Opens the workbook with default options. A workbook that Excel cannot open makes
                // Open throw, which ends up in the catch below.
                wBoo = wBoos.Open(_sourcePath);
                _outputTempFilePath = string.Empty;

                if (wBoo != null)
                {
                    _outputTempFilePath = GetTempTargetFilePath(this._tempLocation);

                    // The workbook export covers every sheet, but the attach handler turns only
                    // the first page of the result into a preview.
                    wBoo.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF,
                                             _outputTempFilePath);
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception)
            {
                _outputTempFilePath = string.Empty;
                return false;
                
            }
            finally
            {
                // As in WordToPdf, leftover wrappers are finalized first, the workbook is closed
                // without saving, and the COM objects are released before and after Quit.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                if (wBoo != null)
                {
                    wBoo.Close(false);
                }
                NAR(wBoo);
                NAR(wBoos);
                excelApp.Quit();
                NAR(excelApp);
            }
        }

        /// <summary>
        /// Drops every runtime reference to a COM object so the Office process can end. Exceptions
        /// are swallowed, for example when the object is null because opening failed.
        /// </summary>
        private void NAR(object o)
        {
            try
            {
                // ReleaseComObject returns the remaining reference count, so the loop repeats
                // until it reaches zero.
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject(o) > 0)
                {
                }
            }
            catch { }
            finally
            {
                o = null;
            }
        }
        /// <summary>
        /// Returns the fixed temp.pdf path inside the given folder, creating the folder when needed
        /// and deleting an existing file. A folder of C:\Temp gives C:\Temp\temp.pdf. Deleting a
        /// temp.pdf that is still open throws, which WordToPdf and ExcelToPdf turn into a false
        /// result.
        /// </summary>
        public static string GetTempTargetFilePath(string _targetTempPath)
        {
            string _outputTempFilePath = string.Empty;

            if (!Directory.Exists(_targetTempPath))
            {
                Directory.CreateDirectory(_targetTempPath);
            }
            string file = @"temp.pdf";



            _outputTempFilePath = _targetTempPath + "\\" + file;


            if (File.Exists(_outputTempFilePath))
            {
                File.Delete(_outputTempFilePath);
            }
            return _outputTempFilePath;
        }

        /// <summary>
        /// Ctrl+T deletes the selected structure node, but only when the last clicked node has no
        /// attachments. Only the left Ctrl key is checked.
        /// </summary>
        private void TreeViewItem_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.T && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                // The check uses the static Munkpid of the last clicked node, not the focused
                // item. Any attachment blocks the delete.
                File_mell_mentes queryResult2 = _context.Database.SqlQuery<File_mell_mentes>
                                                   ($"SELECT * FROM File_mell_mentes where Path_m ='{Munkpid}'").FirstOrDefault();
                if (queryResult2 != null)
                {
                    CustomMessageBox.ShowOK("Csak olyan Dokumentum törölhető, amit még nem vett használatba.","","Rendben");
                    e.Handled = true;
                    return;
                }

                if (CustomMessageBox.ShowYesNo("Biztosan törölni akarja a kijelölt dokumentumot?","", "Igen", "Nem") == MessageBoxResult.Yes)
                {
                    
                    try
                    {
                        // A null selection throws at this point, and the outer catch reports that
                        // no document is selected.
                        string prefixToCheck = (Dokumentumok.SelectedItem as TreeItem).Name;

                        try
                        {
                            // Deletes every MunkP row whose F1 contains the selected name
                            // anywhere, since the pattern is wrapped in percent signs. ő and ű
                            // again act as single-character wildcards. If the database rejects the
                            // delete, the user is told that main groups cannot be deleted.
                            _context.Database.ExecuteSqlCommand(@"DELETE FROM MunkP where F1 like @p0", "%" + prefixToCheck.Replace("ő", "_").Replace("ű", "_") + "%");
                        }
                        catch
                        {
                            CustomMessageBox.ShowOK("A főcsoportok nem törölhetők!","","Rendben");
                        }
                    }
                    catch
                    {
                        CustomMessageBox.ShowOK("Nincs kijelölve dokumentum.","","Rendben");
                    }
                    // The tree is reloaded whether or not the delete succeeded.
                    DokumentumokBetoltese();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Reports whether the file can be opened exclusively for reading. Any IOException counts
        /// as locked, including FileNotFoundException for a missing file. Other exceptions, such as
        /// denied access, reach the caller.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            try
            {
                // FileShare.None fails whenever any other handle to the file is open. The stream
                // is closed at once and the file is left untouched.
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Exports the MunkP table to an xlsx sheet with one row per record in query order and
        /// styles the name column by level. It adds drop-down validation to the type and Eljaras
        /// columns, writes a help sheet, saves the file and opens it. The sheet is laid out so
        /// MenuAdatImport_Click can read it back.
        /// </summary>
        private void MenuAdatExport_Click(object sender, RoutedEventArgs e)
        {
            if (CustomMessageBox.ShowYesNo("A Menüpontok Exportját választotta egy Excel fájlba. Folyatatja a műveletet?","", "Igen", "Nem") == MessageBoxResult.No)
            {
                return;
            }
            // The suggested file name gets the xlsx extension from the first filter entry.
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*",
                Title = "Excel File mentése",
                FileName = "Dokumentum Struktúra",
            };

            if (saveFileDialog.ShowDialog() == true)
            {

                // The rows are taken as the database returns them. That order is also the order
                // the tree builder and the import rely on.
                List<MunkP> all = _context.Database.SqlQuery<MunkP>("SELECT * FROM MunkP").ToList();

                using (var package = new ExcelPackage())
                {
                    // Új munkalap létrehozása
                    var worksheet = package.Workbook.Worksheets.Add("DokumentumStruktúra");
                    worksheet.DefaultRowHeight = 12.75;
                    worksheet.Row(1).Height = 20;
                    worksheet.Row(1).Style.Font.Bold = true;
                    worksheet.Row(1).Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    worksheet.Cells[1, 1].Value = "Csoport";
                    worksheet.Cells[1, 2].Value = "Szint";
                    worksheet.Cells[1, 3].Value = "Megnevezés";
                    worksheet.Cells[1, 4].Value = "DokumentumTípusa";
                    worksheet.Cells[1, 5].Value = "Eljárás";

                    // Data starts below the header row. After the loop nextCell is one past the
                    // last data row: ten records fill rows 2 to 11 and leave nextCell at 12.
                    int nextCell = 2;
                    foreach (MunkP m in all)
                    {

                        // Level-0 headers are shown in bold and levels 1 and 2 get their own font
                        // colours, so the levels can be told apart in the sheet.
                        if (m.Szint == "0")
                        {
                            worksheet.Cells[nextCell, 3].Style.Font.Bold = true;
                        }
                        if (m.Szint == "1")
                        {
                            worksheet.Cells[nextCell, 3].Style.Font.Color.SetColor(System.Drawing.ColorTranslator.FromHtml("#215C98"));
                        }
                        if (m.Szint == "2")
                        {
                            worksheet.Cells[nextCell, 3].Style.Font.Color.SetColor(System.Drawing.ColorTranslator.FromHtml("#782170"));
                        }

                        worksheet.Cells[nextCell, 1].Value = m.Csoport;
                        worksheet.Cells[nextCell, 2].Value = m.Szint;
                        worksheet.Cells[nextCell, 3].Value = m.F1;
                        worksheet.Cells[nextCell, 4].Value = m.Megjegyzes;
                        worksheet.Cells[nextCell, 5].Value = m.Eljaras;
                        nextCell++;
                    }

                    // These texts match the Megjegyzes values that the click handler and
                    // DokuImport_Click test for with Contains and equality.
                    var dataValidationList = new List<string> { "Címsor", "Alap Doc. Típus", "Mérleg elemzés Típus", "Lényegesség Típus", "Eredendő Kockázat Típus", "Jelentős Kockázat Típus", "MérlegVizsgálat" };
                    // The range ends at nextCell, so the validation also covers the first empty
                    // row below the data, ready for one new entry.
                    var dataValidation = worksheet.Cells["D2:D" + nextCell.ToString()].DataValidation.AddListDataValidation();
                    // An inline list formula is the items joined by commas inside double quotes,
                    // for example "Címsor,Alap Doc. Típus,...". No item may contain a comma.
                    dataValidation.Formula.ExcelFormula = "\"" + string.Join(",", dataValidationList) + "\"";

                    // The Eljaras column gets its own list with two allowed values, applied over
                    // the same row range as the type column.
                    var dataValidationList1 = new List<string> { "Elfogadas", "ElozetesLenyeg" };
                    var dataValidation1 = worksheet.Cells["E2:E" + nextCell.ToString()].DataValidation.AddListDataValidation();
                    dataValidation1.Formula.ExcelFormula = "\"" + string.Join(",", dataValidationList1) + "\"";

                    // Oszlopok szélességének beállítása
                    worksheet.Column(1).AutoFit();
                    worksheet.Column(2).AutoFit();
                    worksheet.Column(3).AutoFit();
                    worksheet.Column(4).AutoFit();
                    worksheet.Column(5).AutoFit();


                    // The second sheet holds only help text. The import reads just the first
                    // worksheet, so this sheet never affects it.
                    var worksheet1 = package.Workbook.Worksheets.Add("Használat");
                    worksheet1.Cells[1, 1].Value = $"A dokumentumok struktúráját a következők figyelembevételével szerkesztheti:\r\n" +
                                                $"A csoport nevű oszlop bontja fő egységekre a dokumentációt.\r\n" +
                                                $"Minden csoport egy 0 - s szinttel kezdődik, ami a csoportok címeit tartalmazza. A címekhez nem kapcsolódik kitölthető dokumentáció.\r\n" +
                                                $"Ezt követik az 1 - es és 2 - es szintek, melyek már a tényleges dokumentáció egyes részeit sorolják fel. (A tényleges dokumentációnál az 1 - es és a 2 - es szám csak esztétikai jellegű meghatározás, ami a behúzást szabályozza.) Végül a DokumentumTípusa oszlopból lehet kiválasztani azt, hogy milyen típusú dokumentumot szeretnénk használni az adott \"menü ponthoz\".";

                    worksheet1.Cells["A1:A4"].Style.WrapText = true;
                    worksheet1.Column(1).Width = 99;

                    // An existing file is deleted and recreated before the bytes are written. A
                    // failure in these steps, such as the file being open in Excel, is shown as a
                    // message.
                    string file_path = saveFileDialog.FileName;
                    try
                    {
                        if (File.Exists(file_path))
                        {
                            File.Delete(file_path);
                        }

                        File.Create(file_path).Close();
                        File.WriteAllBytes(file_path, package.GetAsByteArray());

                    }
                    catch (Exception diagnostics_error)
                    {
                        CustomMessageBox.ShowOK(diagnostics_error.Message, "", "Rendben");
                    }
                    package.Dispose();

                    // Opens the saved workbook in the program associated with xlsx files.
                    System.Diagnostics.Process.Start(saveFileDialog.FileName);

                }
            }
        }

        /// <summary>
        /// Reads the structure back from the first sheet of an xlsx file with the export's column
        /// layout. If no File_mentes row with a MunkaProgId above zero exists, the whole MunkP
        /// table is replaced. Otherwise only the Eljaras values of matching rows are updated.
        /// </summary>
        private void MenuAdatImport_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                DefaultExt = ".xlsx",
                Filter = "xlsx Files (*.xlsx)|*.xlsx|All files (*.*)|*.*"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    // Opening with FileMode.Open fails while another program holds the file
                    // locked. The stream is closed at once, and only the failure matters.
                    using (FileStream fileStream = new FileStream(openFileDialog.FileName, FileMode.Open)) { }
                }
                catch
                {
                    CustomMessageBox.ShowOK("A fájl meg van nyitva. A folytatáshoz kérem, hogy zárja be ezt a fájlt.","","Rendben");
                    return;
                }

                if (CustomMessageBox.ShowYesNo("Ez a művelet a Dokumentum struktúrát (a dokumentumok menüjét) importálja egy Excel fájlból. Biztosan végrehajtja ezt a műveletet?","", "Igen", "Nem") == MessageBoxResult.No)
                {
                    return;
                }

                // This local context hides the field for the rest of the block and is disposed at
                // the end. DokumentumokBetoltese still uses the field context, which sees the
                // changes because they are committed before the reload.
                using (Context _context = new Context(Felvitel_Cegek.Connstring))
                {
                    // Any File_mentes row already tied to a node means work has begun on the
                    // structure. In that case the import is limited to updating Eljaras, so
                    // existing node ids stay valid.
                    int _Count = _context.Database.SqlQuery<int>($"SELECT Count(Id) FROM File_mentes where MunkaProgId > 0").FirstOrDefault();
                    if (_Count > 0)
                    {
                        CustomMessageBox.ShowOK("Már elkezdett dolgozni a dokumentáción, ezért a Dokumentáció Struktúrájában már csak az eljárásokat tudom frissíteni.","","Rendben");
                    }

                    ((MainWindow)Application.Current.MainWindow).KurzorWait();


                    // Five text columns mirror the exported sheet. tech holds the zero-based
                    // position of each data row, which is used to report sheet row numbers after
                    // blank rows are removed.
                    DataTable table1 = new DataTable("tet");
                    table1.Columns.Add(new DataColumn("Csoport", typeof(string)));
                    table1.Columns.Add(new DataColumn("Szint", typeof(string)));
                    table1.Columns.Add(new DataColumn("F1", typeof(string)));
                    table1.Columns.Add(new DataColumn("Megjegyzes", typeof(string)));
                    table1.Columns.Add(new DataColumn("Eljaras", typeof(string)));
                    table1.Columns.Add(new DataColumn("tech", typeof(int)));

                    List<ExcelRange> targetCells_1 = new List<ExcelRange>();


                    // Only the first worksheet is read. The help sheet written by the export comes
                    // second and is ignored.
                    ExcelPackage excelPackage = new ExcelPackage(new FileInfo(openFileDialog.FileName));
                    ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.First();
                    ExcelAddressBase excelAddressBase = worksheet.Dimension;
                    int rows = excelAddressBase.Rows;
                    int columns = excelAddressBase.Columns;

                    // Flattens the sheet row by row into a list of cells from the first five
                    // columns, header row included.
                    for (int k = 1; k <= rows; k++)
                    {
                        for (int m = 1; m <= Math.Min(5, columns); m++)
                        {
                            ExcelRange cell = worksheet.Cells[k, m];
                            targetCells_1.Add(cell);
                        }
                    }

                    // num2 counts cells within the current row group of five, and num3 is the data
                    // row index later stored in tech.
                    int num2 = 1;
                    int num3 = 0;
                    string str = "";
                    // Skip(5) drops the header row. Every five cells are joined with 'đ' and the
                    // row index is appended, so "1","1","1.1 Ügyfél","Alap Doc. Típus","" becomes
                    // "1đ1đ1.1 ÜgyfélđAlap Doc. Típusđđ0". Splitting gives the six table values. A
                    // cell containing 'đ' would yield more values than columns and make Rows.Add
                    // throw.
                    foreach (ExcelRange excelRange in targetCells_1.Skip<ExcelRange>(5))
                    {

                        // Using Text takes each cell's value as Excel displays it, so numbers
                        // arrive formatted as strings.
                        str += ((excelRange != null) ? (excelRange.Text + "đ") : "đ");
                        // On every fifth cell the group is closed off. num2 goes to 0 and the ++
                        // below brings it back to 1 for the next row.
                        if (num2 % 5 == 0)
                        {
                            num2 = 0;
                            str += num3.ToString();
                            string[] strArray = str.Split('đ');
                            table1.Rows.Add(strArray);
                            num2 = 0;
                            str = "";
                            num3 += 1;
                        }
                        ++num2;
                    }

                    // Drops rows whose group, level and name are all blank. The loop runs
                    // backwards so removing a row does not shift the rows still to be checked.
                    for (int rowIndex = table1.Rows.Count - 1; rowIndex >= 0; rowIndex--)
                    {
                        if (table1.Rows[rowIndex]["Csoport"].ToString().Trim() == "" && table1.Rows[rowIndex]["Szint"].ToString().Trim() == "" && table1.Rows[rowIndex]["F1"].ToString().Trim() == "")
                        {
                            table1.Rows[rowIndex].Delete();
                        }
                    }
                    // AcceptChanges settles the row states after the removals, so the remaining
                    // rows are plain, unchanged rows.
                    table1.AcceptChanges();

                    // A missing type is only warned about, and the import goes on. Such rows are
                    // later stored with "Alap Doc. Típus". tech plus two gives the sheet row: tech
                    // 0 is row 2, because the header is row 1.
                    for (int rowIndex = table1.Rows.Count - 1; rowIndex >= 0; rowIndex--)
                    {
                        if (table1.Rows[rowIndex]["Szint"].ToString().Trim() != "0" && table1.Rows[rowIndex]["Megjegyzes"].ToString().Trim() == "")
                        {
                            int _Tech = int.Parse(table1.Rows[rowIndex]["tech"].ToString());
                            ((MainWindow)Application.Current.MainWindow).KurzorNull();
                            CustomMessageBox.ShowOK(string.Format("Nincs megadva a Dokumentum típus a következő sorban: " + (_Tech + 2).ToString()), "", "Rendben");
                        }
                    }

                    // Every non-header name must start with a dotted number followed by a space.
                    // On the first failure the import stops before anything is written.
                    for (int rowIndex = table1.Rows.Count - 1; rowIndex >= 0; rowIndex--)
                    {
                        if (table1.Rows[rowIndex]["Szint"].ToString().Trim() != "0")
                        {
                            int _Tech = int.Parse(table1.Rows[rowIndex]["tech"].ToString());
                            // The first word with its dots removed must be all digits: "1.2
                            // Ügyfél" gives "12" and passes, "A.1 Ügyfél" gives "A1" and fails. A
                            // name starting with a space gives an empty first word, which passes
                            // because All is true for an empty string.
                            if (!table1.Rows[rowIndex]["F1"].ToString().Replace(".", "").Split(' ')[0].All(char.IsDigit))
                            {
                                ((MainWindow)Application.Current.MainWindow).KurzorNull();
                                CustomMessageBox.ShowOK(string.Format("A megnevezéshez tartozó számozásnak egy pontokat tartalmazó számnak kell lennei (pl: 1.2 Ügyfél elfogadása, megbízás folytatása). A számozás után pedig egy szóközre van szükség. Kérem végezze el a szükséges módosítást a következő sorban: " + (_Tech + 2).ToString()), "", "Rendben");
                                return;
                            }
                        }
                    }



                    // More than one row is needed, so a sheet with a single data row changes
                    // nothing. The tree is reloaded either way.
                    if (table1.Rows.Count > 1)
                    {
                        // Converts the rows into MunkP entities. Headers get a null Megjegyzes,
                        // and other rows with no type get "Alap Doc. Típus".
                        List<MunkP> ujkateg = table1.AsEnumerable().Select(a => new MunkP
                        {
                            Szint = a.Field<string>("Szint").ToString().Trim(),
                            F1 = a.Field<string>("F1").ToString().Trim(),
                            Megjegyzes = a.Field<string>("Szint").ToString().Trim() != "0" ?
                            (!string.IsNullOrEmpty(a.Field<string>("Megjegyzes").ToString().Trim()) ? a.Field<string>("Megjegyzes").ToString().Trim() : "Alap Doc. Típus") : null,

                            Csoport = a.Field<string>("Csoport").ToString().Trim(),

                            Eljaras = a.Field<string>("Eljaras").ToString().Trim(),
                        }).ToList();

                        // In update mode only Eljaras changes. Rows in the sheet with no matching
                        // record are ignored, and records not in the sheet keep their values.
                        if (_Count > 0)
                        {
                            // The existing rows are loaded through this context, so the Eljaras
                            // changes made below are tracked and written by the single
                            // SaveChanges.
                            List<MunkP> regiKateg = _context.MunkP.ToList();
                            foreach (MunkP _regiKateg in regiKateg)
                            {
                                // A record matches on level, name and group, all compared after
                                // trimming the sheet values. Renaming a node in the sheet
                                // therefore makes its Eljaras update miss.
                                MunkP _ujKateg = ujkateg.FirstOrDefault(x => x.Szint == _regiKateg.Szint && x.F1 == _regiKateg.F1 && x.Csoport == _regiKateg.Csoport);
                                if (_ujKateg != null)
                                {
                                    _regiKateg.Eljaras = _ujKateg.Eljaras;
                                }
                            }

                        }
                        else
                        {
                            // In replace mode the table is emptied and its identity counter reset
                            // before the new rows are added. Groups must appear as the tree
                            // builder expects, with the nth level-0 row carrying Csoport n.
                            _context.Database.ExecuteSqlCommand($" TRUNCATE TABLE MunkP");
                            _context.Database.ExecuteSqlCommand($" DBCC CHECKIDENT('MunkP', RESEED, 0)");
                            _context.MunkP.AddRange(ujkateg);
                        }

                        _context.SaveChanges();
                    }

                    // Rebuilds the tree from the updated table through the window's own context.
                    DokumentumokBetoltese();
                    ((MainWindow)Application.Current.MainWindow).KurzorNull();
                }

            }
        }

        /// <summary>
        /// Mirrors the selected attachment name onto the preview list by position. This works
        /// because both lists are filled from the same query in the same order.
        /// </summary>
        private void ListBox_1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ListBox_1.SelectedItem != null)
            {
                // IndexOf returns -1 when the item is not in the list, in which case the preview
                // selection is left alone.
                int selectedIndex = ListBox_1.Items.IndexOf(ListBox_1.SelectedItem);
                if (selectedIndex != -1)
                {
                    // Beállítjuk a listbox2 kijelölését ugyanarra az indexre
                    ListBox_2.SelectedIndex = selectedIndex;
                    ListBox_2.ScrollIntoView(ListBox_2.SelectedItem);
                }
            }
        }

        /// <summary>
        /// Opens the helper browser window. If creating it throws for any reason, the code offers
        /// to download and run the WebView2 installer.
        /// </summary>
        private void MenuMestersegesIntell_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reading the property is enough to create and show the window. The value itself
                // is not used.
                var someGet = WebBrowserWindow;
            }
            catch (Exception)
            {
                CustomMessageBox.ShowOK("A Mesterséges Inetlligencia használatához szükség van a Microsoft WebView2 összetevőre. Letöltöm és elindítom a telepítőt, amit Önnek kell jóváhagyni. A Telepítés automatikus, semilyen interakcióra nincs szükség.", "", "Rendben");
                // The installer is saved under LocalApplicationData, in the Ixnenex\Extract
                // folder, and started from there.
                string _tempLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ixnenex", "Extract");

                string tempBundlePath = System.IO.Path.Combine(_tempLocation, $"MicrosoftEdgeWebview2Setup.exe");

                try
                {
                    // A fájl letöltése
                    string downloadUrl = @"https://go.microsoft.com/fwlink/p/?LinkId=2124703";
                    using (System.Net.WebClient client = new System.Net.WebClient())
                    {
                        client.DownloadFile(downloadUrl, tempBundlePath);
                    }

                    // A letöltött telepítő indítása
                    System.Diagnostics.Process.Start(tempBundlePath);
                    File.Delete(tempBundlePath);
                    CustomMessageBox.ShowOK("A telepítés sikeres volt. Kattintson újra a Mesterséges Intelligencia gombra.", "", "Rendben");
                }
                catch (Exception ex)
                {
                    CustomMessageBox.ShowOK("A telepítés meghiusult, ami nem jelent különösebb problémát, mivel valószínűleg nincs meg a telepítéshez szükséges rendszergazdai jogosultsága. Kérem, hogy a saját rendszergazdája telepítse erre a gépre a Microsoft WebView2 alkalmazást. Hibaüzenet: " + ex.Message, "", "Rendben");
                }
            }
        }

        /// <summary>
        /// Forwards the image bytes raised by MerlegVizsgal to DisplayImage.
        /// </summary>
        private void ImageSelector_ImageSelected(object sender, ImageSelectedEventArgs e)
        {
            DisplayImage(e.ImageData);
        }

        /// <summary>
        /// Shows the given bytes as an image in ImageContentControl. Bytes that do not decode, or a
        /// null array, clear the control instead of throwing.
        /// </summary>
        private void DisplayImage(byte[] imageData)
        {
            try
            {
                // BitmapImage létrehozása a byte tömbből
                using (MemoryStream stream = new MemoryStream(imageData))
                {
                    // The image is built from a stream that is disposed when the using block ends,
                    // which the cache setting below makes possible.
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = stream;
                    // OnLoad decodes the whole image during EndInit, so the bitmap no longer needs
                    // the stream once the using block disposes it.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    // Freezing makes the bitmap read-only, so it can be shared without further
                    // change tracking.
                    bitmapImage.Freeze();

                    // Kép hozzárendelése a ContentControl-hoz
                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                    image.Source = bitmapImage;
                    ImageContentControl.Content = image;
                }
            }
            catch 
            {
                // Ha nem sikerült betölteni a képet, akkor nincs kép megjelenítve
                ImageContentControl.Content = null;
            }
        }


        /// <summary>
        /// Bulk-loads node content from the xlsx files of a chosen folder. All File_mentes rows
        /// tied to a node are deleted first. Then each non-header node of a known type is matched
        /// with the first file whose name starts with the node's number, and that file is imported
        /// by type. The file name being scanned is shown in Kijelzes.
        /// </summary>
        private async void DokuImport_Click(object sender, RoutedEventArgs e)
        {
            if (CustomMessageBox.ShowYesNo("Ez a művelettel a megadott könyvtárban található Munkaprogramokat tudja importálni. Folyatatja a műveletet?","", "Igen", "Nem") == MessageBoxResult.No)
            {
                return;
            }

            ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorWait();
            string folderPath = "";

            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

            dialog.Description = "Válasszon egy mappát.";

            System.Windows.Forms.DialogResult result = dialog.ShowDialog();

            // Cancelling or closing the folder dialog returns Cancel, which resets the cursor and
            // leaves the data untouched.
            if (result.ToString() != string.Empty && result.ToString() != "Cancel")
            {
                folderPath = dialog.SelectedPath;

            }
            else
            {
                ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorNull();
                return;
            }
            // Only nodes with one of these types are visited. "Eredendő Kockázat Típus", "Folyamat
            // Típus" and "Lényeges Kockázat Típus" have no import branch below, so their files are
            // scanned and shown but nothing is imported for them.
            List<string> tipusok = new List<string> { "Alap Doc. Típus", "Mérleg elemzés Típus", "Lényegesség Típus", "Eredendő Kockázat Típus", "Jelentős Kockázat Típus", "Folyamat Típus","Lényeges Kockázat Típus","MérlegVizsgálat" };

            // This delete is saved before the loop starts. If an import fails part way, the files
            // already imported stay and the rest of the earlier content is gone.
            _context.File_mentes.RemoveRange(_context.File_mentes.Where(x => x.MunkaProgId > 0).ToList());
            _context.SaveChanges();

            try
            {

                // Szint values containing "0" are skipped, which excludes the level-0 group
                // headers.
                foreach (MunkP item in _context.MunkP.Where(x => !x.Szint.Contains("0") && tipusok.Contains(x.Megjegyzes)).ToList())
                {
                    // The first word of the name is the node number, such as "1.2" from "1.2
                    // Ügyfél elfogadása". It is matched against the start of the file names and
                    // stored as Path.
                    string[] elemek = item.F1.Split(' ');

                    // The folder is listed again for every node, and only xlsx files are
                    // considered.
                    string[] files = Directory.GetFiles(folderPath, "*.xlsx");

                    for (int i = 0; i < files.Length; i++)
                    {
                        string file = files[i];

                        // Files whose full path contains "Munkalap" are skipped for every node.
                        if (file.Contains("Munkalap"))
                        {
                            continue;
                        }

                        // Awaiting the dispatcher call lets the label update render before the
                        // synchronous import of the file begins.
                        await Dispatcher.InvokeAsync(() => Kijelzes.Text = "-> " + Path.GetFileName(file));

                        // The first matching file of a handled type is imported and the file loop
                        // breaks, so each node takes at most one file. A file of an unhandled type
                        // is passed over and scanning continues.
                        if (Path.GetFileName(file).StartsWith(elemek[0]))
                        {
                            //Alap Doc. Típus
                            if (item.Megjegyzes == "Alap Doc. Típus")
                            {
                                AlapDocTipusImport(file, item.MunkPId, elemek[0]);
                                // The one-second pause returns control to the UI between files, so
                                // the window stays responsive and the label stays readable.
                                await Task.Delay(1000);
                                break;
                            }
                            //Lényegesség Típus
                            if (item.Megjegyzes == "Lényegesség Típus")
                            {
                                LenyegTipusImport(file, item.MunkPId, elemek[0]);
                                await Task.Delay(1000);
                                break;
                            }

                            if (item.Megjegyzes == "Jelentős Kockázat Típus")
                            {
                                JelentosKockazatTipus(file);
                                await Task.Delay(1000);
                                break;
                            }

                            if (item.Megjegyzes == "MérlegVizsgálat")
                            {
                                MérlegVizsgálTipusImport(file, item.MunkPId, elemek[0]);
                                await Task.Delay(1000);
                                break;
                            }
                        }
                    }


                }
                ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorNull();
                Kijelzes.Text = "";
                CustomMessageBox.ShowOK("Az importálást elvégeztem.","","Rendben");
            }
            catch (Exception ex)
            {

                ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorNull();
                CustomMessageBox.ShowOK("A következő hiba lépett fel: " + ex.Message,"","Rendben");
                return;
            }
        }


        /// <summary>
        /// Imports question rows for one node from the first sheet of an xlsx file, using columns A
        /// to D: question, answer, row type and the visibility flag. Each row becomes a File_mentes
        /// entry carrying the node id and its number. A locked file is reported and skipped, and
        /// DokuImport_Click moves on.
        /// </summary>
        public void AlapDocTipusImport(string file, int munaprogramid, string path)
        {
            try
            {
                // Opening with FileMode.Open fails while another program holds the file. Here that
                // failure only skips this file.
                using (FileStream fileStream = new FileStream(file, FileMode.Open)) { }
            }
            catch
            {
                CustomMessageBox.ShowOK("A fájl meg van nyitva. A folytatáshoz kérem, hogy zárja be ezt a fájlt.","","Rendben");
                return;
            }


            // Four text columns hold the sheet values. tech holds the zero-based data row index
            // used to report sheet row numbers.
            DataTable table1 = new DataTable("tet");
            table1.Columns.Add(new DataColumn("DataQuestion", typeof(string)));
            table1.Columns.Add(new DataColumn("DataResponse", typeof(string)));
            table1.Columns.Add(new DataColumn("DocType", typeof(string)));
            table1.Columns.Add(new DataColumn("MegjLatszik", typeof(string)));
            table1.Columns.Add(new DataColumn("tech", typeof(int)));

            List<ExcelRange> targetCells_1 = new List<ExcelRange>();


            ExcelPackage excelPackage = new ExcelPackage(new FileInfo(file));
            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.First();
            ExcelAddressBase excelAddressBase = worksheet.Dimension;
            int rows = excelAddressBase.Rows;
            int columns = excelAddressBase.Columns;

            // Cells are flattened row by row from at most four columns, header row included.
            for (int k = 1; k <= rows; k++)
            {
                for (int m = 1; m <= Math.Min(4, columns); m++)
                {
                    ExcelRange cell = worksheet.Cells[k, m];
                    targetCells_1.Add(cell);
                }
            }

            int num2 = 1;
            int num3 = 0;
            string str = "";
            // Skip(4) drops the header row. Every four cells are joined with 'đ' and the row index
            // appended, giving the five table values, as in the structure import.
            foreach (ExcelRange excelRange in targetCells_1.Skip<ExcelRange>(4))
            {

                str += ((excelRange != null) ? (excelRange.Text + "đ") : "đ");
                if (num2 % 4 == 0)
                {
                    num2 = 0;
                    str += num3.ToString();
                    string[] strArray = str.Split('đ');
                    
                    Console.WriteLine(str);
                    table1.Rows.Add(strArray);
                    num2 = 0;
                    str = "";
                    num3 += 1;
                }
                ++num2;
            }

            // Rows with an empty question are dropped, walking backwards so removals do not shift
            // the rows still to be checked.
            for (int rowIndex = table1.Rows.Count - 1; rowIndex >= 0; rowIndex--)
            {
                if (table1.Rows[rowIndex]["DataQuestion"].ToString() == "")
                {
                    table1.Rows[rowIndex].Delete();
                }
            }
            table1.AcceptChanges();

            // A missing row type is only reported, giving the sheet row as tech plus two. Such
            // rows still import and receive code 5 below.
            for (int rowIndex = table1.Rows.Count - 1; rowIndex >= 0; rowIndex--)
            {
                if (table1.Rows[rowIndex]["DocType"].ToString().Trim() == "")
                {
                    int _Tech = int.Parse(table1.Rows[rowIndex]["tech"].ToString());
                    ((MainWindow)Application.Current.MainWindow).KurzorNull();
                    CustomMessageBox.ShowOK(string.Format("Nincs megadva a Dokumentum típus a következő sorban: " + (_Tech + 2).ToString()), "", "Rendben");
                }
            }

            // More than one data row is needed, so a sheet with a single question imports nothing
            // for this node.
            if (table1.Rows.Count > 1)
            {
                // Row types become codes by substring, checked in order: "válasz" gives 1,
                // "kérdés" 2, "Cím" 3, "Fejléc" 4, anything else 5. MegjLatszik is true when the
                // cell is not blank and does not contain "nem". "igen" gives true, "nem" and ""
                // give false, and "Nem" gives true because Contains is case-sensitive.
                List<File_mentes> ujkateg = table1.AsEnumerable().Select(a => new File_mentes
                {
                    MunkaProgId = munaprogramid,
                    Path = path,
                    DataQuestion = a.Field<string>("DataQuestion").ToString().Trim(),

                    DataResponse = !string.IsNullOrEmpty(a.Field<string>("DataResponse").ToString().Trim()) ?
                    a.Field<string>("DataResponse").ToString() : "",

                    DocType = a.Field<string>("DocType").ToString().Contains("válasz") ? 1 :
                    a.Field<string>("DocType").ToString().Contains("kérdés") ? 2 :
                    a.Field<string>("DocType").ToString().Contains("Cím") ? 3 :
                    a.Field<string>("DocType").ToString().Contains("Fejléc") ? 4 : 5,

                    MegjLatszik = !string.IsNullOrEmpty(a.Field<string>("MegjLatszik").ToString().Trim()) 
                                && !a.Field<string>("MegjLatszik").ToString().Contains("nem") ? true : false,
                }).ToList();

                _context.File_mentes.AddRange(ujkateg);
                _context.SaveChanges();

            }
        }
        /// <summary>
        /// Works like AlapDocTipusImport with three columns (question, answer, row type) and leaves
        /// MegjLatszik unset. It has no locked-file check, so a locked file makes the package load
        /// throw into DokuImport_Click's catch.
        /// </summary>
        public void LenyegTipusImport(string file, int munaprogramid, string path)
        {


            // Three text columns plus tech, the zero-based data row index used for the sheet row
            // number in warnings.
            DataTable table1 = new DataTable("tet");
            table1.Columns.Add(new DataColumn("DataQuestion", typeof(string)));
            table1.Columns.Add(new DataColumn("DataResponse", typeof(string)));
            table1.Columns.Add(new DataColumn("DocType", typeof(string)));
            table1.Columns.Add(new DataColumn("tech", typeof(int)));

            List<ExcelRange> targetCells_1 = new List<ExcelRange>();


            ExcelPackage excelPackage = new ExcelPackage(new FileInfo(file));
            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.First();
            ExcelAddressBase excelAddressBase = worksheet.Dimension;
            int rows = excelAddressBase.Rows;
            int columns = excelAddressBase.Columns;

            for (int k = 1; k <= rows; k++)
            {
                // Only columns A to C are read, and every three cells after the header form one
                // row, using the same 'đ' joining as the other imports.
                for (int m = 1; m <= Math.Min(3, columns); m++)
                {
                    ExcelRange cell = worksheet.Cells[k, m];
                    targetCells_1.Add(cell);
                }
            }

            int num2 = 1;
            int num3 = 0;
            string str = "";
            foreach (ExcelRange excelRange in targetCells_1.Skip<ExcelRange>(3))
            {

                str += ((excelRange != null) ? (excelRange.Text + "đ") : "đ");
                if (num2 % 3 == 0)
                {
                    num2 = 0;
                    str += num3.ToString();
                    string[] strArray = str.Split('đ');
                    table1.Rows.Add(strArray);
                    num2 = 0;
                    str = "";
                    num3 += 1;
                }
                ++num2;
            }

            for (int rowIndex = table1.Rows.Count - 1; rowIndex >= 0; rowIndex--)
            {
                if (table1.Rows[rowIndex]["DataQuestion"].ToString() == "")
                {
                    table1.Rows[rowIndex].Delete();
                }
            }
            table1.AcceptChanges();

            for (int rowIndex = table1.Rows.Count - 1; rowIndex >= 0; rowIndex--)
            {
                if (table1.Rows[rowIndex]["DocType"].ToString().Trim() == "")
                {
                    int _Tech = int.Parse(table1.Rows[rowIndex]["tech"].ToString());
                    ((MainWindow)Application.Current.MainWindow).KurzorNull();
                    CustomMessageBox.ShowOK(string.Format("Nincs megadva a Dokumentum típus a következő sorban: " + (_Tech + 2).ToString()), "", "Rendben");
                }
            }

            // The same row-type codes and single-row rule as AlapDocTipusImport apply here.
            if (table1.Rows.Count > 1)
            {
                List<File_mentes> ujkateg = table1.AsEnumerable().Select(a => new File_mentes
                {
                    MunkaProgId = munaprogramid,
                    Path = path,
                    DataQuestion = a.Field<string>("DataQuestion").ToString().Trim(),

                    DataResponse = !string.IsNullOrEmpty(a.Field<string>("DataResponse").ToString().Trim()) ?
                    a.Field<string>("DataResponse").ToString() : "",

                    DocType = a.Field<string>("DocType").ToString().Contains("válasz") ? 1 :
                    a.Field<string>("DocType").ToString().Contains("kérdés") ? 2 :
                    a.Field<string>("DocType").ToString().Contains("Cím") ? 3 :
                    a.Field<string>("DocType").ToString().Contains("Fejléc") ? 4 : 5,
                }).ToList();

                _context.File_mentes.AddRange(ujkateg);
                _context.SaveChanges();

            }
        }

        /// <summary>
        /// Imports risk rows from the first sheet's first seven columns into File_kockazat,
        /// replacing records with the same Mkod. The first column is read but not stored. Then
        /// every File_kockazat row in the table, imported or not, has its ten flags set to null and
        /// saved. The rows are not tied to a node.
        /// </summary>
        public void JelentosKockazatTipus(string file)
        {
            // Seven text columns follow the sheet layout, plus tech, the zero-based data row
            // index.
            DataTable table1 = new DataTable("tet");
            table1.Columns.Add(new DataColumn("Msor", typeof(string)));
            table1.Columns.Add(new DataColumn("Mkod", typeof(string)));
            table1.Columns.Add(new DataColumn("Elof_Leiras", typeof(string)));
            table1.Columns.Add(new DataColumn("Telj_Leiras", typeof(string)));
            table1.Columns.Add(new DataColumn("Pont_Leiras", typeof(string)));
            table1.Columns.Add(new DataColumn("Elhat_Leiras", typeof(string)));
            table1.Columns.Add(new DataColumn("Bes_Leiras", typeof(string)));
            table1.Columns.Add(new DataColumn("tech", typeof(int)));

            List<ExcelRange> targetCells_1 = new List<ExcelRange>();


            ExcelPackage excelPackage = new ExcelPackage(new FileInfo(file));
            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.First();
            ExcelAddressBase excelAddressBase = worksheet.Dimension;
            int rows = excelAddressBase.Rows;
            int columns = excelAddressBase.Columns;

            for (int k = 1; k <= rows; k++)
            {
                // Cells come from at most seven columns, grouped in sevens after the header row,
                // with the same 'đ' joining as the other imports.
                for (int m = 1; m <= Math.Min(7, columns); m++)
                {
                    ExcelRange cell = worksheet.Cells[k, m];
                    targetCells_1.Add(cell);
                }
            }

            int num2 = 1;
            int num3 = 0;
            string str = "";
            foreach (ExcelRange excelRange in targetCells_1.Skip<ExcelRange>(7))
            {
                str += ((excelRange != null) ? (excelRange.Text + "đ") : "đ");
                if (num2 % 7 == 0)
                {
                    num2 = 0;
                    str += num3.ToString();
                    string[] strArray = str.Split('đ');
                    table1.Rows.Add(strArray);
                    num2 = 0;
                    str = "";
                    num3 += 1;
                }
                ++num2;
            }

            // Rows without an Mkod are dropped, since the code is the key used to replace existing
            // records.
            for (int rowIndex = table1.Rows.Count - 1; rowIndex >= 0; rowIndex--)
            {
                if (table1.Rows[rowIndex]["Mkod"].ToString() == "")
                {
                    table1.Rows[rowIndex].Delete();
                }
            }
            table1.AcceptChanges();

            // As in the other imports, a single data row is not enough to import anything.
            if (table1.Rows.Count > 1)
            {
                // Descriptions are trimmed, and empty cells become empty strings. Every flag
                // starts as false.
                List<File_kockazat> ujkateg = table1.AsEnumerable().Select(a => new File_kockazat
                {
                    Mkod = a.Field<string>("Mkod").ToString().Trim(),

                    Elof_Leiras = !string.IsNullOrEmpty(a.Field<string>("Elof_Leiras").ToString()) ?
                    a.Field<string>("Elof_Leiras").ToString().Trim() : "",

                    Telj_Leiras = !string.IsNullOrEmpty(a.Field<string>("Telj_Leiras").ToString()) ?
                     a.Field<string>("Telj_Leiras").ToString().Trim() : "",

                    Pont_Leiras = !string.IsNullOrEmpty(a.Field<string>("Pont_Leiras").ToString()) ?
                     a.Field<string>("Pont_Leiras").ToString().Trim() : "",

                    Elhat_Leiras = !string.IsNullOrEmpty(a.Field<string>("Elhat_Leiras").ToString()) ?
                     a.Field<string>("Elhat_Leiras").ToString().Trim() : "",

                    Bes_Leiras = !string.IsNullOrEmpty(a.Field<string>("Bes_Leiras").ToString()) ?
                     a.Field<string>("Bes_Leiras").ToString().Trim() : "",

                    Elof_csalas = false,
                    Telj_csalas = false,
                    Pont_csalas = false,
                    Elhat_csalas = false,
                    Bes_csalas = false,
                    Elof_jelentos = false,
                    Telj_jelentos = false,
                    Pont_jelentos = false,
                    Elhat_jelentos = false,
                    Bes_jelentos = false,

                }).ToList();

                // Existing records whose code appears in the sheet are removed and the new ones
                // added in the same save, so each imported code ends up with exactly the sheet's
                // row.
                List<string> ujKodok = ujkateg.Select(x => x.Mkod).ToList();
                _context.File_kockazat.RemoveRange(_context.File_kockazat.Where(x => ujKodok.Contains(x.Mkod)).ToList());
                _context.File_kockazat.AddRange(ujkateg);
                _context.SaveChanges();

            }

            // Loads every File_kockazat row and sets all ten flags to null, including on the rows
            // just added with false. The second save stores null for them all.
            foreach (File_kockazat item in _context.File_kockazat.ToList())
            {
                item.Elof_csalas = null;
                item.Telj_csalas = null;
                item.Pont_csalas = null;
                item.Elhat_csalas = null;
                item.Bes_csalas = null;
                item.Elof_jelentos = null;
                item.Telj_jelentos = null;
                item.Pont_jelentos = null;
                item.Elhat_jelentos = null;
                item.Bes_jelentos = null;
            }
            _context.SaveChanges();
        }


        /// <summary>
        /// Imports rows for one node from a two-sheet workbook. The first sheet's column A, under
        /// the header "Mérleg Sorok", gives a semicolon-joined list stored as DataResponse on every
        /// row. The worksheet at index 2 gives the rows, from columns A to D: question, Allitások,
        /// row type and Programozott. Without that header the file is skipped silently.
        /// </summary>
        public void MérlegVizsgálTipusImport(string file, int munaprogramid, string path)
        {


            DataTable table1 = new DataTable("tet");
            table1.Columns.Add(new DataColumn("DataQuestion", typeof(string)));
            table1.Columns.Add(new DataColumn("Allitások", typeof(string)));
            table1.Columns.Add(new DataColumn("DocType", typeof(string)));
            table1.Columns.Add(new DataColumn("Programozott", typeof(string)));
            table1.Columns.Add(new DataColumn("tech", typeof(int)));

            List<ExcelRange> targetCells_1 = new List<ExcelRange>();
            List<ExcelRange> targetCells_2 = new List<ExcelRange>();

            ExcelPackage excelPackage = new ExcelPackage(new FileInfo(file));
            ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.First();
            ExcelAddressBase excelAddressBase = worksheet.Dimension;
            int rows = excelAddressBase.Rows;
            int columns = excelAddressBase.Columns;

            for (int k = 1; k <= rows; k++)
            {
                // Only column A of the first sheet is collected, one cell per row, header
                // included.
                for (int m = 1; m <= Math.Min(1, columns); m++)
                {
                    ExcelRange cell = worksheet.Cells[k, m];
                    targetCells_2.Add(cell);
                }
            }

            // The first cell, A1, must hold exactly "Mérleg Sorok". Anything else, including an
            // empty cell, ends the import for this file.
            if (targetCells_2[0].Value?.ToString() != "Mérleg Sorok")
            {
                return;
            }
            int num2_ = 1;
            int num3_ = 0;
            string str_ = "";
            string mer_sorok = "";
            // Skip(1) leaves out the header. Any number mod 1 is 0, so every cell closes its own
            // group.
            foreach (ExcelRange excelRange in targetCells_2.Skip(1))
            {
                str_ += ((excelRange != null) ? (excelRange.Text + "đ") : "đ");
                if (num2_ % 1 == 0)
                {
                    num2_ = 0;
                    str_ += num3_.ToString();
                    string[] strArray = str_.Split('đ');
                    // Each cell's text is appended with a trailing semicolon. A2 "A", A3 "" and A4
                    // "B" give "A;;B;", and the last character is cut off when the value is
                    // stored.
                    mer_sorok = mer_sorok + strArray[0] + ";";
                    num2_ = 0;
                    str_ = "";
                    num3_ += 1;
                }
                ++num2_;
            }


            // The rows come from the worksheet at index 2, not the first one. The workbook must
            // contain it, or the lookup fails.
            ExcelWorksheet worksheet1 = excelPackage.Workbook.Worksheets[2];
            ExcelAddressBase excelAddressBase1 = worksheet1.Dimension;
            int rows1 = excelAddressBase1.Rows;
            int columns1 = excelAddressBase1.Columns;

            for (int k = 1; k <= rows1; k++)
            {
                for (int m = 1; m <= Math.Min(4, columns1); m++)
                {
                    ExcelRange cell = worksheet1.Cells[k, m];
                    targetCells_1.Add(cell);
                }
            }


            int num2 = 1;
            int num3 = 0;
            string str = "";
            // Skip(4) drops the header row of the second sheet. Every four cells form one row with
            // the zero-based row index appended, as in the other imports.
            foreach (ExcelRange excelRange in targetCells_1.Skip<ExcelRange>(4))
            {

                str += ((excelRange != null) ? (excelRange.Text + "đ") : "đ");
                if (num2 % 4 == 0)
                {
                    num2 = 0;
                    str += num3.ToString();
                    string[] strArray = str.Split('đ');

                    table1.Rows.Add(strArray);
                    num2 = 0;
                    str = "";
                    num3 += 1;
                }
                ++num2;
            }

            for (int rowIndex = table1.Rows.Count - 1; rowIndex >= 0; rowIndex--)
            {
                if (table1.Rows[rowIndex]["DataQuestion"].ToString() == "")
                {
                    table1.Rows[rowIndex].Delete();
                }
            }
            table1.AcceptChanges();

            for (int rowIndex = table1.Rows.Count - 1; rowIndex >= 0; rowIndex--)
            {
                if (table1.Rows[rowIndex]["DocType"].ToString().Trim() == "")
                {
                    int _Tech = int.Parse(table1.Rows[rowIndex]["tech"].ToString());
                    ((MainWindow)Application.Current.MainWindow).KurzorNull();
                    CustomMessageBox.ShowOK(string.Format("Nincs megadva a Dokumentum típusa a következő sorban: " + (_Tech + 2).ToString()), "", "Rendben");
                }
            }

            // Unlike the other imports, a single data row is enough here.
            if (table1.Rows.Count > 0)
            {
                // Each row stores the joined list without its last semicolon, for example "A;;B".
                // MegjLatszik is true when the row type contains "Excel". Allitások goes to
                // OriginalName and Programozott to Type1.
                List<File_mentes> ujkateg = table1.AsEnumerable().Select(a => new File_mentes
                {
                    MunkaProgId = munaprogramid,
                    Path = path,
                    DataQuestion = a.Field<string>("DataQuestion").ToString().Trim(),

                    OriginalName = a.Field<string>("Allitások").ToString().Trim(),

                    DataResponse = mer_sorok.Substring(0, mer_sorok.Length - 1),

                    MegjLatszik = a.Field<string>("DocType").ToString().Contains("Excel") ? true : false,

                    Type1 = a.Field<string>("Programozott").ToString().Trim(),

                }).ToList();

                _context.File_mentes.AddRange(ujkateg);
                _context.SaveChanges();




            }
        }

        /// <summary>
        /// Lets the main window open this window again, saves whatever the shared context still
        /// tracks, and disposes it. The static node fields are not reset, so they keep their last
        /// values for the next instance.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Reset the static flag when the form is closed
            MainWindow.DokuOpen = false;
            try
            {
                // A failed save is swallowed so closing always completes. Unsaved tracked changes
                // are lost in that case.
                _context.SaveChanges();
            }
            catch
            {

            }
            // Disposing ends the context, so no handler of this window may use it after the window
            // has closed.
            _context.Dispose();

            base.OnClosed(e);
        }

        private delegate void ConvertDocumentDelegate(string fileName);
    }
}
