/*
 * Manages the per-row worksheet records (File_mentes) of the program identified by
 * DokumentNew.Munkpid. It imports an Excel program definition into those rows, attaches an Excel
 * file to a row with a JPEG preview of its first page, and shows, exports, clears, deletes and
 * prints them. Each button handler reads the clicked button's DataContext as a File_mentes, opens
 * its own Context and mostly runs parameterized raw SQL. Preview rows in File_mell_mentes are
 * linked to a row only by OriginalName_m holding the row Id as text. Previews reach listeners
 * through the static ImageSelected event, where null clears the preview. After data changes, a new
 * MerlegVizsgalVM is assigned to DataContext to reload the view.
 */
using System;
using System . Collections . Generic;
using System . Data;
using System . IO;
using System . Linq;
using System . Windows;
using System . Windows . Controls;
using System . Windows . Media;
using ExcelDataReader;
using System . Security . Cryptography;
using System . Windows . Input;
using System. Data.Entity;
using Ixnenex.ViewModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.ObjectModel;
using Ixnenex.Model;
using System.Diagnostics;
using OfficeOpenXml;
using Microsoft.Win32;



namespace Ixnenex.View
{
    public partial class MerlegVizsgal : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Static, so it is shared by every instance; Vm_DataLoaded shows it when it is non-empty
        /// and then resets it to "", so a given message is shown once.
        /// </summary>
        public static string HibaUzenet = "";
        /// <summary>
        /// Backed by IsVisibleProperty so it can be bound; setting it changes the control's
        /// Visibility through OnIsVisibleChanged.
        /// </summary>
        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        /// <summary>
        /// The default false does not invoke the callback, because the callback only fires on a
        /// change of value; the control therefore starts with whatever Visibility the XAML gives it
        /// until IsVisible is first set.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register(
                "IsVisible",
                typeof(bool),
                typeof(MerlegVizsgal),
                new PropertyMetadata(false, OnIsVisibleChanged)
            );

        /// <summary>
        /// Maps true to Visible and false to Collapsed, so a hidden control also gives up its
        /// layout space.
        /// </summary>
        private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MerlegVizsgal control)
            {
                control.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Set only in the constructor; ProgramPontTorles_Click and MerlegVizsgalBetolt assign
        /// other MerlegVizsgalVM instances to DataContext without touching this field, so
        /// afterwards it can differ from the bound view model.
        /// </summary>
        private Ixnenex.ViewModel.MerlegVizsgalVM _viewModel;
        /// <summary>
        /// Recreated on every print with that click's Context.
        /// </summary>
        private MunkaProgPrint _documentGenerator;
        public Ixnenex.Model.ViewModel viewModel { get; set; }

        /// <summary>
        /// Static, so subscribers receive previews raised by any instance; the payload is JPEG
        /// bytes, or null to clear the preview.
        /// </summary>
        public static event EventHandler<ImageSelectedEventArgs> ImageSelected;
        /// <summary>
        /// Refilled from scratch on each print with the rows that have attached Data.
        /// </summary>
        private List<File_mentes> _items_1 { get; } = new List<File_mentes>();
     
        UserPreferences userPrefs = new UserPreferences();
        private HashSet<string> displayedErrorMessages = new HashSet<string>();
        /// <summary>
        /// Resolves to LocalApplicationData\DocuSinf\temp; MunkalapImport_Click creates it when
        /// missing before ExcelToPdf writes a PDF into it.
        /// </summary>
        private string _tempLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DocuSinf", "temp");





        /// <summary>
        /// Builds the view model first, then routes the three child views' DataLoaded events to one
        /// handler; any failure resets the main window cursor and shows the exception text.
        /// </summary>
        public MerlegVizsgal ()
        {
            InitializeComponent ();
            try
            {



                _viewModel = new Ixnenex.ViewModel.MerlegVizsgalVM();
                DataContext = _viewModel;

                // All three child views share Vm_DataLoaded, so whichever raises DataLoaded first
                // shows a pending HibaUzenet and clears it for the others.
                Merleg_Tetel_Elteres.DataLoaded += Vm_DataLoaded;
                EgyedilegJelentos.DataLoaded += Vm_DataLoaded;
                VhFeletti.DataLoaded += Vm_DataLoaded;
            }
            catch (Exception ex)
            {
                (System.Windows.Application.Current.MainWindow as MainWindow).KurzorNull();
                CustomMessageBox.ShowOK(ex.Message ?? "", "", "Rendben");

            }
        }


        /// <summary>
        /// Clears a row's attachment. After a Yes, it hides the row's indicator and clear buttons,
        /// sets Data to NULL and Kelt to now, deletes the preview rows for the row, and raises
        /// ImageSelected(null). The buttons are hidden before the database work, so they stay
        /// hidden even if the SQL fails and only the error text is shown.
        /// </summary>
        private void MunkalapTorles_Click ( object sender, RoutedEventArgs e )
        {
          
            // Only an explicit No stops the action; any other result continues.
            if (CustomMessageBox.ShowYesNo("Biztosan törölni szeretné a MunkaPapírt?", "", "Igen", "Nem") == MessageBoxResult.No)
            {
                return;

            }
            var button = (Button)sender;
            // Walks up the visual tree from the button to the ListBoxItem that contains it; null
            // when the button is not inside a list item.
            var listBoxItem = FindAncestor<ListBoxItem>(button);

            if (listBoxItem != null)
            {
                // Elrejtjük a gombokat
                var excelJelzesButton = FindChild<Button>(listBoxItem, "Excel_jelzes");
                if (excelJelzesButton != null)
                {
                    excelJelzesButton.Visibility = Visibility.Collapsed;
                }

                var excelTorlesButton = FindChild<Button>(listBoxItem, "Excel_torles");
                if (excelTorlesButton != null)
                {
                    excelTorlesButton.Visibility = Visibility.Collapsed;
                }
            }


            if (sender is Button button1 && button1.DataContext is Ixnenex.Model.File_mentes _item)
            {
                // Each click opens and disposes its own Context on Felvitel_Cegek.Connstring, so
                // no tracked state carries over between handlers.
                using ( Context _adatKapcsolat = new Context(Felvitel_Cegek.Connstring) )
                {
                    try
                    {
                        // Frissítés a Data mezőre
                        int affectedRows = _adatKapcsolat.Database.ExecuteSqlCommand(@"
                            UPDATE [File_mentes] SET [Data] = NULL, [Kelt] = {0} WHERE Id = {1}",
                            DateTime.Now, _item.Id);

                        // Törlés a File_mell_mentes táblából
                        affectedRows = _adatKapcsolat.Database.ExecuteSqlCommand(@"
                            DELETE FROM File_mell_mentes WHERE OriginalName_m = {0}", _item.Id.ToString());

                        ImageSelected?.Invoke(this, new ImageSelectedEventArgs(null));
                    
                    }

                    catch ( Exception ex )
                    {
                        MessageBox.Show(ex.Message);
                    }

                }
            }
        }
    

        /// <summary>
        /// Attaches an Excel file to the clicked row. It rejects a locked file, turns .xls into
        /// .xlsx, stores the workbook bytes in Data, exports the picked file to PDF, and renders
        /// page one to JPEG. It then inserts or updates the preview row, and finally shows the
        /// row's buttons again.
        /// </summary>
        private void MunkalapImport_Click ( object sender, RoutedEventArgs e )
        {
            var button = (Button)sender;

            if (sender is Button buttonsender && buttonsender.DataContext is Ixnenex.Model.File_mentes irkod)
            {
                
                OpenFileDialog openFileDlg = new OpenFileDialog();


                if ( openFileDlg.ShowDialog () == true )
                {

                    // A file another process holds open cannot be opened exclusively, so the
                    // import stops here before anything is written.
                    if (IsFileLocked(new FileInfo(openFileDlg.FileName)))
                    {
                        CustomMessageBox.ShowOK("Kérem, hogy előbb zárja be a menteni kívánt dokumentumot!", "", "Rendben");
                        return;
                    }


                    var fileurlname = openFileDlg.FileName;
                    
                    // The comparison is case-sensitive: "Book.xls" gives "xls" and is converted,
                    // while "Book.XLS" gives "XLS" and is stored as picked.
                    if(Path.GetExtension(openFileDlg.FileName).Replace(".", "")  == "xls")
                    {
                        var file = new System.IO.FileInfo(openFileDlg.FileName) ;

                            ConvertXLS_XLSX(file);
                        // Matches the name ConvertXLS_XLSX saves to, which is FullName plus "x",
                        // e.g. C:\a\Book.xls becomes C:\a\Book.xlsx.
                        fileurlname = openFileDlg.FileName + "x";



                    }    



                        // The whole workbook is read into memory, because Data is written as a
                        // single byte array.
                        using ( Stream stream = File.OpenRead(fileurlname) )
                    {
                        byte[] munkalapAdat = new byte[stream.Length];
                        stream.Read(munkalapAdat, 0, munkalapAdat.Length);

                        using ( Context _adatKapcsolat = new Context(Felvitel_Cegek.Connstring) )
                        {
                            try
                            {
                                // Frissítés a Data mezőre
                                int affectedRows = _adatKapcsolat.Database.ExecuteSqlCommand(@"
                                    UPDATE [File_mentes] SET [Data] = {0}, [Kelt] = {1} WHERE Id = {2}",
                                    munkalapAdat, DateTime.Now, irkod.Id);

                                // ExcelToPdf writes into this folder, so it has to exist first.
                                if ( !Directory.Exists(_tempLocation) )
                                {
                                    Directory.CreateDirectory(_tempLocation);
                                }







                                var eredmeny = "";
                                // Receives the path picked in the dialog rather than fileurlname,
                                // so an .xls is exported from the original file; the boolean
                                // result is not read, only the out path.
                                ExcelToPdf(openFileDlg.FileName.ToString() , out eredmeny);







                                System.Drawing.Image image = null;
                                // Renders page index 0 at 300 dpi in both directions; the document
                                // is disposed right after, and the returned image stays usable.
                                using ( var document = PdfiumViewer.PdfDocument.Load(eredmeny) )
                                {
                                    // Az első oldalt rendereljük 300 dpi-vel
                                    image = document.Render(0, 300, 300, true);
                                }

                               

                                // A renderelt képet átalakítjuk byte[] típusúvá
                                byte[] imageBytes;
                                // JPEG bytes are what File_mell_mentes.DataImage_m stores and what
                                // MunkalapMutat_Click later hands to ImageSelected.
                                using ( var ms = new MemoryStream() )
                                {
                                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                                    imageBytes = ms.ToArray();
                                }


                                // Works as an upsert keyed by the Id text: with no preview row, a
                                // new entity is added through EF; otherwise every matching row
                                // gets the new image and Kelt.
                                if (_adatKapcsolat.Database
                         .SqlQuery<int>("SELECT Count(*) FROM File_mell_mentes where OriginalName_m = {0}", irkod.Id.ToString())
                         .FirstOrDefault() == 0)

                                {
                                    // A File_mell_mentes tábla frissítése
                                    var newDoc = new File_mell_mentes
                                    {
                                        DataImage_m = imageBytes,
                                        Ext_m = Path.GetExtension(openFileDlg.FileName).Replace(".", ""),
                                        OriginalName_m = irkod.Id.ToString(),
                                        Kelt = DateTime.Now

                                    };

                                    _adatKapcsolat.File_mell_mentes.Add(newDoc);
                                    _adatKapcsolat.SaveChanges();
                                }
                                else
                                {
                                    affectedRows = _adatKapcsolat.Database.ExecuteSqlCommand(@"
                                    UPDATE [File_mell_mentes] SET [DataImage_m] = {0}, [Kelt] = {1} WHERE OriginalName_m = {2}",
                                       imageBytes, DateTime.Now, irkod.Id.ToString());
                                }
                            }
                            catch ( Exception ex )
                            {
                                MessageBox.Show(ex.Message);
                            }
                        }
                      
                    }


                    // This code runs whenever the dialog was confirmed and the file was not
                    // locked, including after a database error caught above, so the buttons become
                    // visible in those cases too.
                    var listBoxItem = FindAncestor<ListBoxItem>(button);

                    if (listBoxItem != null)
                    {
                        // Megjelenítjük a gombokat
                        var excelJelzesButton = FindChild<Button>(listBoxItem, "Excel_jelzes");
                        if (excelJelzesButton != null)
                        {
                            excelJelzesButton.Visibility = Visibility.Visible;
                        }

                        var excelTorlesButton = FindChild<Button>(listBoxItem, "Excel_torles");
                        if (excelTorlesButton != null)
                        {
                            excelTorlesButton.Visibility = Visibility.Visible;
                        }


                        
                    }
                }
            }


         
        }
        /// <summary>
        /// Deletes the program point with no confirmation. It removes the File_mentes row and then
        /// any preview rows linked by the Id text, clears the preview, and reloads by assigning a
        /// new view model.
        /// </summary>
        private void ProgramPontTorles_Click ( object sender, RoutedEventArgs e )
        {
            if (sender is Button button && button.DataContext is Ixnenex.Model.File_mentes _item)
            {
                    using ( Context _adatKapcsolat = new Context(Felvitel_Cegek.Connstring) )
                    {
                        try
                        {

                            // File_mentes rekord törlése
                           int affectedRows = _adatKapcsolat.Database.ExecuteSqlCommand(@"
                            DELETE FROM File_mentes WHERE Id = {0}", _item.Id);

                            // File_mell_mentes rekord törlése csak ha létezik
                            var documentExists = _adatKapcsolat.Database
                                .SqlQuery<int>("SELECT Count(*) FROM File_mell_mentes where OriginalName_m = {0}", _item.Id.ToString())
                                .FirstOrDefault() > 0;

                            // The count check only decides whether to run the DELETE; with no
                            // preview rows, the DELETE is skipped.
                            if ( documentExists )
                            {
                                affectedRows = _adatKapcsolat.Database.ExecuteSqlCommand(@"
                                DELETE FROM [File_mell_mentes] WHERE OriginalName_m = {0}", _item.Id.ToString());
                            }

                            ImageSelected?.Invoke(this, new ImageSelectedEventArgs(null));

                            try
                            {
                                var viewmodel = new Ixnenex.ViewModel.MerlegVizsgalVM();
                                DataContext = viewmodel;

                                // Each deletion adds another subscription to the same handler, so
                                // after two deletions a single DataLoaded calls Vm_DataLoaded
                                // three times; the first call clears HibaUzenet, so the later
                                // calls show nothing.
                                Merleg_Tetel_Elteres.DataLoaded += Vm_DataLoaded;
                                EgyedilegJelentos.DataLoaded += Vm_DataLoaded;
                                VhFeletti.DataLoaded += Vm_DataLoaded;
                            }
                            catch (Exception ex)
                            {
                                (System.Windows.Application.Current.MainWindow as MainWindow).KurzorNull();
                                CustomMessageBox.ShowOK(ex.Message ?? "", "", "Rendben");

                            }
                        }
                        catch ( Exception ex )
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
               
            }
        }

        /// <summary>
        /// Starts its own Excel instance, opens the workbook and exports it as PDF to a fresh path
        /// from DokumentNew.GetTempTargetFilePath(_tempLocation). It returns true with that path,
        /// or false with an empty path when an exception occurs. The finally block runs on every
        /// path: it closes the workbook without saving, releases the COM references and quits
        /// Excel.
        /// </summary>
        public bool ExcelToPdf ( string _sourcePath, out string _outputTempFilePath )
        {
            Microsoft.Office.Interop.Excel.Application applicationExcel = null;
            Microsoft.Office.Interop.Excel.Workbooks excelWorkbooks = null;
            Microsoft.Office.Interop.Excel.Workbook excelWorkbook = null;
            applicationExcel = new Microsoft.Office.Interop.Excel.Application();
            try
            {
                excelWorkbooks = applicationExcel.Workbooks;
                excelWorkbook = excelWorkbooks.Open(_sourcePath);

                _outputTempFilePath = string.Empty;
                if ( excelWorkbook != null )
                {
                    _outputTempFilePath = DokumentNew.GetTempTargetFilePath(_tempLocation);
                    excelWorkbook.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF, _outputTempFilePath);
                 

                    return true;
                }
            }
            catch ( Exception )
            {
                _outputTempFilePath = string.Empty;

                return false;
            }
            finally
            {
                // Forces collection and finalization so that leftover runtime-callable wrappers
                // from the Interop calls are released before Excel is closed and quit.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();


                if ( excelWorkbook != null )
                    ((Microsoft.Office.Interop.Excel._Workbook)excelWorkbook).Close( false );
                NAR(excelWorkbook);
                NAR(excelWorkbooks);
                applicationExcel.Quit();
                NAR(applicationExcel);
            }

            // Reached only when Open returned no workbook and no exception was thrown; the out
            // path is then already empty.
            return false;
        }

        /// <summary>
        /// Calls ReleaseComObject repeatedly until the reference count reaches zero, so the wrapper
        /// drops every COM reference it holds. Exceptions are swallowed, e.g. when excelWorkbook is
        /// still null because Open failed, so cleanup does not hide the original outcome.
        /// </summary>
        private void NAR ( object o )
        {
            try
            {
                while ( System.Runtime.InteropServices.Marshal.ReleaseComObject(o) > 0 ) ;
            }
            catch
            {
                //ha extra hibát okoz generálni extra hibát akkor maradjon a meglévőnél
            }
            finally
            {
                // Clears only the local parameter; the caller's variable keeps its reference.
                o = null;
            }
        }
        /// <summary>
        /// Loads the first stored preview for the clicked row by matching the Id text, raises
        /// ImageSelected with the bytes, or tells the user that no image exists.
        /// </summary>
        private void MunkalapMutat_Click ( object sender, RoutedEventArgs e )
        {
            if (sender is Button button && button.DataContext is Ixnenex.Model.File_mentes adat)
            {

                using ( Context _adatKapcsolat = new Context(Felvitel_Cegek.Connstring) )
                {
                        var imageData = _adatKapcsolat.File_mell_mentes
                            .Where(x => x.OriginalName_m == adat.Id.ToString())
                            .Select(x => x.DataImage_m)
                            .FirstOrDefault();

                        if ( imageData != null )
                        {
                            ImageSelected?.Invoke(this, new ImageSelectedEventArgs(imageData));
                            
                            return;
                        }
                        else

                            CustomMessageBox.ShowOK("Nincs elérhető kép a Munkaprogramhoz","", "Rendben");
                 
                }
            }
        }

        /// <summary>
        /// Re-reads the row by Id with raw SQL mapped onto File_mentes and offers its stored Path
        /// as the file name. It writes Data only when the dialog is confirmed and Data is
        /// non-empty, then opens the saved file through its shell association.
        /// </summary>
        private void MunkalapExport_Click ( object sender, RoutedEventArgs e )
        {
            if (sender is Button button && button.DataContext is Ixnenex.Model.File_mentes _item)
            {
                using ( Context _adatKapcsolat = new Context(Felvitel_Cegek.Connstring) )
                {
                    Ixnenex.Model.File_mentes _adatExport = _adatKapcsolat.Database.SqlQuery<Ixnenex.Model.File_mentes>("SELECT * FROM File_mentes WHERE Id = {0}", _item.Id).FirstOrDefault();
                    SaveFileDialog saveFileDlg = new SaveFileDialog();
                    saveFileDlg.Title = "Munkaprogram mentése";
                    saveFileDlg.FileName = _adatExport?.Path ?? "";

                    if ( saveFileDlg.ShowDialog() == true && _adatExport?.Data != null && _adatExport.Data.Length>0 )
                    {
                        // ".xlsx" is appended unless the name already contains it in any case:
                        // "Report" becomes "Report.xlsx", "Report.XLSX" is kept, and so is
                        // "a.xlsx.bak" because Contains is used rather than EndsWith.
                        using ( FileStream _fs = new FileStream(saveFileDlg.FileName.ToUpper().Contains(".XLSX") ? saveFileDlg.FileName : saveFileDlg.FileName + ".xlsx", FileMode.Create) )
                        {
                            _fs.Write(_adatExport.Data, 0, _adatExport.Data.Length);
                            _fs.Close();
                        }
                        Process.Start(saveFileDlg.FileName.ToUpper().Contains(".XLSX") ? saveFileDlg.FileName : saveFileDlg.FileName + ".xlsx");
                    }
                }
            }
        }




        /// <summary>
        /// Tries an exclusive read open; any IOException, including FileNotFoundException for a
        /// missing file, counts as locked, while other exceptions such as
        /// UnauthorizedAccessException propagate to the caller.
        /// </summary>
        protected virtual bool IsFileLocked ( FileInfo file )
        {
            try
            {
                using ( FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None) )
                {
                    stream.Close();
                }
            }
            catch ( IOException )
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
        /// Opens the file in a separate Excel instance and saves it in Open XML format next to the
        /// original as FullName plus "x", then closes the workbook and quits Excel.
        /// </summary>
        public void ConvertXLS_XLSX ( FileInfo file )
        {


            var appExcel = new Microsoft.Office.Interop.Excel.Application();
            var fileName = file.FullName;
            var workbook = (Microsoft.Office.Interop.Excel._Workbook)appExcel.Workbooks.Open(fileName);
            var workbookFileFullName = fileName + "x";
            workbook.SaveAs(workbookFileFullName, Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenXMLWorkbook, AccessMode: Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange);
            workbook.Close();

            // Ne felejtsük el bezárni az alkalmazást!
            appExcel.Quit();
        }

        private void Programozott_Click ( object sender, RoutedEventArgs e )
        {
        }

        /// <summary>
        /// Rebuilds the program from a workbook. Column A of the first sheet, from row 2, becomes a
        /// semicolon list of codes, and columns A–D of the sheet at index 2, from row 2, become one
        /// row each. Rows with a blank first cell are dropped, and the result replaces every
        /// non-"AR" row of the current program.
        /// </summary>
        private void AdatImport_Click ( object sender, RoutedEventArgs e )
        {



            OpenFileDialog fileDialog = new OpenFileDialog();

            fileDialog.DefaultExt = ".xlsx";
            fileDialog.Filter = "XLSX Files (*.xlsx)|*.xlsx|All files (*.*)|*.*";

            if ( fileDialog.ShowDialog() == true )
            {
                try
                {
                    // The empty using only checks that the file can be opened; any failure,
                    // whether locked, missing or denied, gives the same "file is open" message.
                    using ( FileStream stream = new FileStream(fileDialog.FileName, FileMode.Open) ) { }
                }
                catch
                {
                    CustomMessageBox.ShowOK("A fájl meg van nyitva. A folytatáshoz kérem, hogy zárja be ezt a fájlt.","", "Rendben");

                    return;
                }


                using ( Context _adatKapcsolat = new Context(Felvitel_Cegek.Connstring) )
                {
                    // The overwrite confirmation is asked only when the current program already
                    // has rows.
                    int dbcount = _adatKapcsolat.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid).Count();
                    if ( dbcount > 0 )
                    { 
                        if (CustomMessageBox.ShowYesNo("Ez a művelet a jelenlegi Munkaprogram felülírásával jár. Biztosan végrehajtja ezt a műveletet?", "", "Igen", "Nem") == MessageBoxResult.No)
                        {
                            return;
                        }
                    }

                    (System.Windows.Application.Current.MainWindow as MainWindow).KurzorWait();
                    // Rows.Add(object[]) fills columns by position, so this order must match the
                    // split below. E.g. "Q1đA1đExcelđXđ0" gives DataQuestion "Q1", Allitások "A1",
                    // DocType "Excel", Programozott "X" and tech 0.
                    DataTable tDataTable = new DataTable("tet");




                    // Az oszlopok és sorok definiálása
                    tDataTable.Columns.Add(new DataColumn("DataQuestion", typeof(string)));
                    tDataTable.Columns.Add(new DataColumn("Allitások", typeof(string)));
                    tDataTable.Columns.Add(new DataColumn("DocType", typeof(string)));
                    tDataTable.Columns.Add(new DataColumn("Programozott", typeof(string)));
                    tDataTable.Columns.Add(new DataColumn("tech", typeof(int)));



                    List<OfficeOpenXml.ExcelRange> _cellsvizsg = new List<OfficeOpenXml.ExcelRange>();
                    List<ExcelRange> _cellsvizsg1 = new List<ExcelRange>();

                    OfficeOpenXml.ExcelPackage excelPackage = new OfficeOpenXml.ExcelPackage(new FileInfo(fileDialog.FileName));
                    // First() takes the first worksheet in the collection, which supplies the code
                    // list.
                    var excelSheet = excelPackage . Workbook . Worksheets . First();

                    var dimension = excelSheet.Dimension;
                    var rows = dimension.Rows;
                    var cols = dimension.Columns;

                    for ( int rowNum = 1 ; rowNum <= rows ; rowNum++ )
                    {
                        // Math.Min(1, cols) limits the loop to column A, one cell per row.
                        for ( int colNum = 1 ; colNum <= Math.Min(1, cols) ; colNum++ )
                        {
                            var cell = excelSheet.Cells[rowNum, colNum];
                            _cellsvizsg1 . Add ( cell );
                        }
                    }


                    int crowc = 1;
                    int trowc = 0;
                    string currentCellQuestion = "";

                    String mer_sorok = "";

                    //Merleg_sorok feltöltese

                    foreach ( OfficeOpenXml.ExcelRange rw in _cellsvizsg1 . Skip( 1 ) )
                    {
                        // Skip(1) drops the header cell A1. Because crowc % 1 is always 0, every
                        // cell closes its own group, and element [0] of the split is just that
                        // cell's text. E.g. A2="101", A3="", A4="102" gives "101;;102;".
                        currentCellQuestion += (rw != null ? rw.Text + "đ" : "đ");

                        if ( crowc % 1 == 0 )
                        {
                            crowc = 0;
                            //Soronkénti azonosítók hozzáadása
                            currentCellQuestion += trowc.ToString();
                            String[] tempTestDataRow = currentCellQuestion.Split('đ');
                            mer_sorok += tempTestDataRow[0].ToString() + ";";
                                crowc = 0;
                                currentCellQuestion = "";
                            trowc++;
                        }
                        crowc++;
                    }


                    // This sheet supplies the program points; the Skip(4) below treats its first
                    // row of four cells as a header.
                    var excelSheet1 = excelPackage.Workbook.Worksheets[2];

                    var dimension1 = excelSheet1.Dimension;
                    var rows1 = dimension1.Rows;
                    var cols1 = dimension1.Columns;

                    for (int rowNum = 1; rowNum <= rows1; rowNum++)
                    {
                        // The grouping below assumes exactly four cells per sheet row, so this
                        // sheet's used range needs at least four columns to keep each group on one
                        // row.
                        for (int colNum = 1; colNum <= Math.Min(4, cols1); colNum++)
                        {
                            var cell = excelSheet1.Cells[rowNum, colNum];
                            _cellsvizsg . Add ( cell );
                        }
                    }


                    int crow = 1;
                    int trow = 0;
                    string currentCellValue = "";

                    // crow counts 1 to 4; on the fourth cell, trow is appended as a fifth field
                    // and the row is added. trow is 0 for sheet row 2, so a row's sheet number is
                    // tech + 2.
                    foreach ( OfficeOpenXml.ExcelRange cell in _cellsvizsg . Skip ( 4 ) )
                    {
                        currentCellValue += (cell != null ? cell.Text + "đ" : "đ");

                        if ( crow % 4 == 0 )
                        {
                            crow = 0;
                            //Soronkénti azonosítók hozzáadása
                            currentCellValue += trow.ToString();
                            String[] tempTestDataRow = currentCellValue.Split('đ');
                            tDataTable . Rows . Add ( tempTestDataRow );
                            crow = 0;
                            currentCellValue = "";
                            trow++;

                        }
                        crow++;
                    }

                    // Iterating backwards keeps the remaining indexes valid, because Delete on a
                    // freshly added row removes it from the collection at once.
                    for ( int i = tDataTable . Rows . Count - 1 ; i >= 0 ; i-- )
                        {
                        if ( tDataTable . Rows [ i ] [ "DataQuestion" ] . ToString ( ) == "" )
                            {
                                tDataTable . Rows [ i ] . Delete ( );

                            }
                    }
                    tDataTable . AcceptChanges ( );


                    // Each row without a document type only triggers a warning, e.g. tech 5
                    // reports row 7; the import still continues, and such a row gets MegjLatszik
                    // false.
                    for ( int i = tDataTable . Rows . Count - 1 ; i >= 0 ; i-- )
                    {
                        if ( tDataTable . Rows [ i ] [ "DocType" ] . ToString ( ) . Trim ( ) == "" )
                        {
                            int tech = Int32 . Parse ( tDataTable . Rows [ i ] [ "tech" ] . ToString ( ) );
                            (System.Windows.Application.Current.MainWindow as MainWindow).KurzorNull();
                            CustomMessageBox . ShowOK ( String . Format ( "Nincs megadva a Dokumentum típusa a következő sorban: " + (tech+2).ToString() ) , "" , "Rendben" );
                        }
                    }
                    if ( tDataTable.Rows.Count > 0 )
                    {
                        // Every new row gets the same DataResponse, which is mer_sorok without its
                        // trailing semicolon ("101;;102;" becomes "101;;102"). MegjLatszik is true
                        // only when DocType contains "Excel" with that exact casing.
                        var _itemstest = (from DataRow line in tDataTable.AsEnumerable() 
                                          select new File_mentes()
                                          {
                                              MunkaProgId = DokumentNew.Munkpid,
                                              Path = DokumentNew.file_Name,
                                              DataQuestion = line.Field<string>("DataQuestion").ToString().Trim(),
                                              OriginalName = line.Field<string>("Allitások").ToString().Trim(),
                                              DataResponse = mer_sorok.Length > 0 ? mer_sorok.Substring(0, mer_sorok.Length - 1) : "",
                                              MegjLatszik = line.Field<string>("DocType").ToString().Contains("Excel")? true: false,
                                              Type1 = line.Field<string>("Programozott").ToString().Trim()
                                          }).ToList();



                        // Rows with Type1 "AR" survive the replacement; the removals and the
                        // additions are committed by the same SaveChanges.
                        _adatKapcsolat.File_mentes.RemoveRange(_adatKapcsolat.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid && x.Type1 != "AR").ToList());
                        _adatKapcsolat.File_mentes.AddRange(_itemstest);
                        _adatKapcsolat.SaveChanges();

                    // Reloads the view so the lists show the imported rows.
                    MerlegVizsgalBetolt();


                }
                    else
                    {
                        (System.Windows.Application.Current.MainWindow as MainWindow).KurzorNull();
                        CustomMessageBox.ShowOK("Legalább egy programpontot kell tartalmaznia a Munkaprogramnak.", "", "Rendben");

                    }

                    (System.Windows.Application.Current.MainWindow as MainWindow).KurzorNull();

                }
            }
        }

        /// <summary>
        /// Clears DataContext first and then assigns a new MerlegVizsgalVM, so every binding
        /// re-evaluates against freshly loaded data.
        /// </summary>
        private void MerlegVizsgalBetolt ( )
        {
            DataContext = null;
            MerlegVizsgalVM _viewModeltest = new MerlegVizsgalVM();
            DataContext = _viewModeltest;
        }
        // Segédfüggvények
        T FindAncestor<T> ( DependencyObject current ) where T : DependencyObject
        {
            // Starts at the element itself, so a T passed in is returned directly; GetParent
            // follows the visual tree only, and null means the root was reached without a match.
            while ( current != null )
            {
                if ( current is T match )
                    return match;
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }

       

        /// <summary>
        /// Depth-first, pre-order search for the first descendant of type T whose Name equals
        /// childName; with a null or empty name nothing can match, so the whole subtree is searched
        /// and null is returned.
        /// </summary>
        T FindChild<T> ( DependencyObject parent, string childName ) where T : DependencyObject
        {
            for ( int i = 0 ; i < VisualTreeHelper.GetChildrenCount(parent) ; i++ )
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if ( child is T t && !string.IsNullOrEmpty(childName) )
                {
                    if ( child is FrameworkElement element && element.Name == childName )
                        return t;
                }
                var result = FindChild<T>(child, childName);
                if ( result != null )
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the check synchronously on the control's UI thread, whichever
        /// thread raised DataLoaded.
        /// </summary>
        private void Vm_DataLoaded(object sender, EventArgs e)
        {
            Dispatcher.Invoke ( new Action ( ( ) =>
            {
                if (!string.IsNullOrEmpty(HibaUzenet))
                {
                    CustomMessageBox.ShowOK(HibaUzenet ?? "", "", "Rendben");
                    
                }
                HibaUzenet = "";
            } ) );
        }
    

        /// <summary>
        /// Produces the Word document. It runs only when a file name was chosen and
        /// Felvitel_Cegek.Walk_Through_DOC_DOCX.Established is true. It collects the risk areas
        /// with the current-year and previous-year balances of the program's codes, and the rows
        /// that have attached Data, then hands both to MunkaProgPrint.CreateWordDocument.
        /// </summary>
        private void Nyomtat_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDlg = new SaveFileDialog();
            saveFileDlg.Filter = "docx files (*.docx)|*.docx|All files (*.*)|*.*";
            saveFileDlg.Title = "File neve";

            saveFileDlg.FileName = "Munkaprogram";

            if (saveFileDlg.ShowDialog() == true && Felvitel_Cegek.Walk_Through_DOC_DOCX.Established == true)

            {
                using (Context _adatKapcsolat = new Context(Felvitel_Cegek.Connstring))
                {
                    (System.Windows.Application.Current.MainWindow as MainWindow).KurzorWait();
                    // Only the first row is read because the import gives every row of a program
                    // the same DataResponse code list.
                    File_mentes _file_mentes = _adatKapcsolat.File_mentes.
                    Where(x => x.MunkaProgId == DokumentNew.Munkpid).
                    FirstOrDefault();

                    // The previous year is taken as aktualYear minus one, so aktualYear must parse
                    // as an integer or this throws.
                    var szam = (int.Parse(MainWindow.aktualYear) - 1);

                    var kodok = new List<string>();
                    // Without a row or a DataResponse, the list is empty and the query below
                    // returns no risk areas.
                    kodok = _file_mentes?.DataResponse?.Split(';').ToList() ?? new List<string>();
                    // Joins File_kockazat to MentettMerleg on code, then self-joins MentettMerleg
                    // on code, type and line name, pairing each current-year type "2" line with
                    // its previous-year line. Both sides are limited to the program's codes.
                    // Results are grouped per risk record with one item per pair; e.g. current
                    // 1500 and previous 1000 give Elteres 500. The grouping runs in the database,
                    // and the typed File_kockazat1 objects are built in memory.
                    var kockazatTeruletek = _adatKapcsolat.File_kockazat
                    .Join(_adatKapcsolat.MentettMerleg,
                        fk => fk.Mkod,
                        mm => mm.MMerlegkod,
                        (fk, mm) => new { fk, mm })
                    .Join(_adatKapcsolat.MentettMerleg,
                        join1 => new
                        {
                            MMerlegkod = join1.mm.MMerlegkod,
                            MTipus = join1.mm.MTipus,
                            MMerlegSorNev = join1.mm.MMerlegSorNev
                        },
                        mm2 => new
                        {
                            MMerlegkod = mm2.MMerlegkod,
                            MTipus = mm2.MTipus,
                            MMerlegSorNev = mm2.MMerlegSorNev
                        },
                        (join1, mm2) => new { join1, mm2 })
                    .Where(x => x.join1.mm.MTipus == "2" && x.join1.mm.MEvszam == MainWindow.aktualYear && kodok.Contains(x.join1.mm.MMerlegkod))
                    .Where(x => x.mm2.MTipus == "2" && x.mm2.MEvszam == szam.ToString() && kodok.Contains(x.mm2.MMerlegkod))
                    .GroupBy(x => new
                    {
                        x.join1.fk.Id,
                        x.join1.fk.Mkod,
                        x.join1.fk.Elof_Lenyeg,
                        x.join1.fk.Telj_Lenyeg,
                        x.join1.fk.Pont_Lenyeg,
                        x.join1.fk.Elhat_Lenyeg,
                        x.join1.fk.Bes_Lenyeg
                    })
                    .Select(g => new
                    {
                        g.Key.Id,
                        g.Key.Mkod,
                        g.Key.Elof_Lenyeg,
                        g.Key.Telj_Lenyeg,
                        g.Key.Pont_Lenyeg,
                        g.Key.Elhat_Lenyeg,
                        g.Key.Bes_Lenyeg,
                        BalanceSheetItems = g.Select(x => new Ixnenex.ViewModel.Merleg_Tetel_Elteres.BalanceSheetItem
                        {
                            Name = x.join1.mm.MMerlegSorNev,
                            CurrentValue = (double)x.join1.mm.MEgyenlegHUF,
                            PreviousValue = (double)x.mm2.MEgyenlegHUF,
                            Elteres =(double)x.join1.mm.MEgyenlegHUF - (double)x.mm2.MEgyenlegHUF
                        }).ToList()
                    })
                    .ToList()
                    .Select(item => new Ixnenex.ViewModel.Merleg_Tetel_Elteres.File_kockazat1
                    {
                        Id = item.Id,
                        Mkod = item.Mkod,
                        Elof_Lenyeg = item.Elof_Lenyeg,
                        Telj_Lenyeg = item.Telj_Lenyeg,
                        Pont_Lenyeg = item.Pont_Lenyeg,
                        Elhat_Lenyeg = item.Elhat_Lenyeg,
                        Bes_Lenyeg = item.Bes_Lenyeg,
                        BalanceSheetItem = new ObservableCollection<Ixnenex.ViewModel.Merleg_Tetel_Elteres.BalanceSheetItem>(item.BalanceSheetItems)
                    })
                    .ToList();







                    _items_1.Clear();
                    // Only rows with attached workbook bytes go to the document generator.
                    foreach (Ixnenex.Model.File_mentes item in _adatKapcsolat.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid && x.Data!=null).ToList())
                    {
                        _items_1.Add(item);
                    }
                    // The generator gets the same Context that is still open here, so it is used
                    // before the using block disposes it.
                    _documentGenerator = new MunkaProgPrint(_adatKapcsolat);
                    String msg = _documentGenerator.CreateWordDocument(saveFileDlg.FileName, kockazatTeruletek, _items_1);
                    (System.Windows.Application.Current.MainWindow as MainWindow).KurzorNull();
                    // CreateWordDocument signals failure by returning the text "Hiba"; any other
                    // return value counts as success and shows "Kész!".
                    if (msg != "Hiba")
                    {
                        var okuzenet = CustomMessageBox.ShowOK("Kész!", "", "Értem");
                    }
                }
            }
        }        
    }
}
