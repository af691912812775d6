/*
 * Shows a borderless WPF window that loads rows of an eight-column spreadsheet into a grid, lets
 * the user run find-and-replace on one chosen column, and writes the rows back to a new xlsx file.
 * The list Exceltbl is the shared state. The import handler fills it from the chosen workbook, the
 * replace handler rewrites one field in every item and rebinds the grid, and the save handler
 * writes every item out with EPPlus. A Win32 message hook fits the maximized window to the monitor
 * work area and keeps a resized window at or above MinWidth and MinHeight. The constructor sets up
 * the title-bar buttons, the skin and the close-button hover colour.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Lekerdezes_AfaTeszt.xaml
    /// </summary>
    public partial class Lekerdezes_AfaTeszt : Window
    {
        Context _context;
        public Ixnenex.Model.ViewModel viewModel { get; set; }

        //WindowProc 
        private const int WM_SYSCOMMAND = 0x112;
        /// <summary>
        /// Set by InitializeWindowSource and read by ResizeWindow, which needs it to be non-null.
        /// </summary>
        private HwndSource hwndSource;
        /// <summary>
        /// Two 32-bit coordinates in sequential layout, matching the point fields that MINMAXINFO
        /// receives from Windows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// SetWindowPos flag bits as they arrive in WINDOWPOS.flags; WindowProc tests only NOMOVE.
        /// </summary>
        private enum SWP : uint
        {
            NOSIZE = 0x0001,
            NOMOVE = 0x0002,
            NOZORDER = 0x0004,
            NOREDRAW = 0x0008,
            NOACTIVATE = 0x0010,
            FRAMECHANGED = 0x0020,
            SHOWWINDOW = 0x0040,
            HIDEWINDOW = 0x0080,
            NOCOPYBITS = 0x0100,
            NOOWNERZORDER = 0x0200,
            NOSENDCHANGING = 0x0400
        }

        /// <summary>
        /// Edge codes that ResizeWindow adds to 61440. The values 1 to 8 choose the edge or corner
        /// the sizing loop drags; for example, BottomRight gives 61448.
        /// </summary>
        public enum ResizeDirection
        {
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }

        /// <summary>
        /// Declared as a class rather than a struct, so GetMonitorInfo receives a reference and
        /// fills rcMonitor and rcWork in place. cbSize is preset to the marshalled size because the
        /// call checks it before writing.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        /// <summary>
        /// Win32 rectangle in pixels with left, top, right and bottom edges; rcMonitor and rcWork
        /// arrive in this form.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// All-zero rectangle, which ToString reports as empty.
            /// </summary>
            public static readonly RECT Empty = new RECT();

            public int Width
            {
                get { return Math.Abs(right - left); }  // Abs needed for BIDI OS
            }

            /// <summary>
            /// Unlike Width, this is not made absolute, so a rectangle whose bottom is above its
            /// top gives a negative height.
            /// </summary>
            public int Height
            {
                get { return bottom - top; }
            }

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public RECT(RECT rcSrc)
            {
                this.left = rcSrc.left;
                this.top = rcSrc.top;
                this.right = rcSrc.right;
                this.bottom = rcSrc.bottom;
            }

            /// <summary>
            /// True when the rectangle has no area; for example, left = right = 10 gives true
            /// whatever the top and bottom are.
            /// </summary>
            public bool IsEmpty
            {
                get { return left >= right || top >= bottom; }
            }

            public override string ToString()
            {
                if (this == RECT.Empty)
                {
                    return "RECT {Empty}";
                }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            public override bool Equals(object obj)
            {
                if (!(obj is Rect))
                {
                    return false;
                }

                return (this == (RECT)obj);
            }

            /// <summary>
            /// Sum of the four edge hashes, so rectangles with equal edges get equal hashes, as the
            /// == operator requires.
            /// </summary>
            public override int GetHashCode()
            {
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }

            /// <summary>
            /// Compares edge by edge; != is defined as its negation.
            /// </summary>
            public static bool operator ==(RECT rect1, RECT rect2)
            {
                return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            }

            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        /// <summary>
        /// Sizes that Windows proposes in WM_GETMINMAXINFO. WmGetMinMaxInfo overwrites
        /// ptMaxPosition and ptMaxSize, then writes the struct back to the same pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        /// <summary>
        /// Proposed position and size read from WM_WINDOWPOSCHANGING. WindowProc may raise cx
        /// (width) and cy (height) before it writes the struct back.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }

        /// <summary>
        /// Fills the MONITORINFO passed in, for a monitor handle obtained from MonitorFromWindow.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// Used by ResizeWindow to deliver the sizing system command to the window and wait until
        /// it has been handled.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Runs the parameterless constructor first, so all of its setup is complete before the
        /// context is stored.
        /// </summary>
        public Lekerdezes_AfaTeszt(Context _context) : this()
        {
            this._context = _context;
        }

        #region [ Konstruktor ]
        /// <summary>
        /// Supplies the skin file name and the colour resource keys that the constructor reads.
        /// </summary>
        UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Items bound to the grid. Each import replaces the list, each replace rebuilds it, and
        /// save reads it.
        /// </summary>
        List<SegedAfaSablon> Exceltbl = new List<SegedAfaSablon>();
        /// <summary>
        /// Builds the custom window chrome and skin, then sets the font size and the
        /// column-formatting hook. The hover colour lookup runs after the skin is merged so it can
        /// see the skin's keys; FindResource throws when a key is found nowhere.
        /// </summary>
        public Lekerdezes_AfaTeszt()
        {
            InitializeComponent();
            // Sets the height to 90 percent of the primary screen height; for example, 972 when
            // SystemParameters reports 1080.
            this.Height = SystemParameters.PrimaryScreenHeight * 0.9;
            // Bindings format with the element's Language, which otherwise defaults to en-US.
            // Setting it from the current culture makes the grid's number and date formats follow
            // the user's locale.
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            // Puts keyboard focus on the first focusable element once the window has loaded.
            this.Loaded += new RoutedEventHandler(delegate { this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First)); });
            #region WindowProc + resize
            // The window handle exists only after SourceInitialized, so the message hook is
            // attached there.
            SourceInitialized += delegate
            {
                HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(new HwndSourceHook(WindowProc));
            };
            MinimizeButton.Click += delegate { WindowState = WindowState.Minimized; };
            // This handler is subscribed before the image handler below, so the window state is
            // already toggled when the image is chosen.
            MaximizeButton.Click += delegate
            {
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }
            };

            // Runs after the toggle handler. It shows NagyMeret.png when the window is now
            // maximized and NagyMeret1.png when it is back to normal.
            MaximizeButton.Click += delegate (object a, RoutedEventArgs b)
            {
                MaxImage.Source = WindowState == WindowState.Maximized ?
                     new BitmapImage(new Uri(@"/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) :
                     new BitmapImage(new Uri(@"/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));

                MinimizeButton.Visibility = Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);
            };

            CloseButton.Click += delegate { Close(); };

            // Loads the skin named by WindowStilus; for example, a value X loads /Styles/X.xaml.
            // Clearing first leaves this skin as the only merged dictionary.
            ResourceDictionary skin = new ResourceDictionary();
            skin.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(skin);
            // Uses resource references rather than fixed values, so the border and title colours
            // follow the Alapszin key if that resource is replaced later.
            windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);
            // Creates a new style based on the current CloseButton style. It keeps the existing
            // setters and adds a hover trigger that paints the background with the VilagosAlaszin
            // resource.
            Style s3 = new Style(typeof(Button), CloseButton.Style);
            Trigger tr = new Trigger { Property = Button.IsMouseOverProperty, Value = true };
            tr.Setters.Add(new Setter { Property = Button.BackgroundProperty, Value = FindResource(userPrefs.VilagosAlaszin) });
            s3.Triggers.Add(tr);
            CloseButton.Style = s3;
            #endregion
            viewModel = new Model.ViewModel();
            viewModel.FontSize = UserPreferences.BetuMeret;

            // Hooked before any ItemsSource is set, so the first grid load after import already
            // gets these headers and formats.
            this.tetelekDataGrid.AutoGeneratingColumn += tetelekDataGrid_AutoGeneratingColumn;
        }
        /// <summary>
        /// Called once for each public property of the bound item type. It sets Hungarian headers,
        /// widths and formats by property name; names not listed keep the default column settings.
        /// </summary>
        void tetelekDataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Properties with these names get a short year.month.day format with two-digit parts.
            // SegedAfaSablon has none of them, so this matters only if another item type is bound.
            if (e.PropertyName == "Szladatum" || e.PropertyName == "Teljdatum" || e.PropertyName == "Teljidoszaktol" ||
                e.PropertyName == "Esedekesseg" || e.PropertyName == "Fiz_hatarido" || e.PropertyName == "AfaBevDatum")
            { (e.Column as DataGridTextColumn).Binding.StringFormat = "yy.MM.dd"; }
            if (e.PropertyName == "bs")
            { e.Column.Width = 120; e.Column.Header = "Bizonylat szám"; }
            if (e.PropertyName == "pk")
            { e.Column.Width = 300; e.Column.Header = "Partner"; }
            if (e.PropertyName == "kulcs")
            { e.Column.Width = 50; e.Column.Header = "AdóKulcs"; }
            if (e.PropertyName == "net")
            { e.Column.Width = 110; e.Column.Header = "Nettó"; }
            if (e.PropertyName == "ado")
            { e.Column.Width = 110; e.Column.Header = "Adó"; }
            if (e.PropertyName == "br")
            { e.Column.Width = 110; e.Column.Header = "Bruttó"; }
            if (e.PropertyName == "vs")
            { e.Column.Width = 30; e.Column.Header = "Vevő/Szállító"; }
            if (e.PropertyName == "c1")
            { e.Column.Width = 40; e.Column.Header = "Tetszőleges oszlop"; }
            if (e.PropertyName == "tech")
            { e.Column.Width = 50; e.Column.Header = "Sorszám"; }
            // The money columns get a thousands-grouped format and the grid's ElementStyle
            // resource. The as-cast leaves column null for non-text columns, and the style is null
            // if the resource is absent.
            if (e.PropertyName == "net" || e.PropertyName == "ado" || e.PropertyName == "br")
            {
                (e.Column as DataGridTextColumn).Binding.StringFormat = "{0:#,0}";
                var dataGrid = (DataGrid)sender;
                DataGridTextColumn column = e.Column as DataGridTextColumn;
                if (column != null)
                {
                    column.ElementStyle = dataGrid.Resources["ElementStyle"] as Style;
                }
            }
        }
        #endregion [ /Konstruktor ]

        /// <summary>
        /// Clears the shared open flag on MainWindow when this window closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.AfaOsszehasonlitasOpen = false;
        }

        /// <summary>
        /// Import handler. It asks for an xlsx file and refuses it while it is locked. It then
        /// reads the first eight cells of every row of every sheet into one flat list, regroups
        /// them into rows of tbl, and turns those rows into SegedAfaSablon items bound to the grid.
        /// </summary>
        private void Sablonfajl_Beolvasasa_click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".xlsx";
            openFileDialog.Filter = "XLSX Files (*.xlsx)|*.xlsx|All files (*.*)|*.*";

            if (openFileDialog.ShowDialog() == true)
            {
                FileInfo fileInfo = new FileInfo(openFileDialog.FileName);
                // A file held open elsewhere without sharing makes IsFileLocked return true, and
                // the user is asked to close it before import.
                if (IsFileLocked(fileInfo) == true)
                {
                    CustomMessageBox.ShowOK("Az adatátvétel előtt zárja be a fájlt", "", "Értem");
                    return;
                }
                // The wait cursor covers the whole read; KurzorNull at the end restores the normal
                // cursor.
                KurzorWait();
                // Nine string columns in the same order as SegedAfaSablon's nine properties, so
                // each nine-value array built from vals fills one row by position.
                DataTable tbl = new DataTable("tet");
                tbl.Columns.Add(new DataColumn("bs", typeof(string)));
                tbl.Columns.Add(new DataColumn("pk", typeof(string)));
                tbl.Columns.Add(new DataColumn("kulcs", typeof(string)));
                tbl.Columns.Add(new DataColumn("net", typeof(string)));
                tbl.Columns.Add(new DataColumn("ado", typeof(string)));
                tbl.Columns.Add(new DataColumn("br", typeof(string)));
                tbl.Columns.Add(new DataColumn("vs", typeof(string)));
                tbl.Columns.Add(new DataColumn("c1", typeof(string)));
                tbl.Columns.Add(new DataColumn("tech", typeof(string)));
                // Flat list that holds the cells of all worksheets, one sheet after another.
                List<Cell> Cellaki = new List<Cell>();

                foreach (var sheet in Workbook.Worksheets(openFileDialog.FileName))
                {
                    foreach (var row in sheet.Rows)
                    {
                        Cellaki.AddRange(row.Cells.Take(8));
                    }
                }
                // Rows are rebuilt from a flat cell list: every 8 cells make one row, and the
                // row's ordinal k is appended as a ninth value in vals so that each row has
                // exactly nine values for the nine columns (bs..tech). Example: cells
                // "A1","P","27","100","27","127","V","x" give "A1","P","27","100","27","127","V","x","0".
                int i = 1; int k = 0;
                // Collects the values of the current group of eight cells.
                List<string> vals = new List<string>();
                // Skip(8) drops only the first eight cells of the flat list. That is the first
                // sheet's header row when that row has eight cells; the header rows of later
                // sheets stay in the data.
                foreach (var cell in Cellaki.Skip(8))
                {
                    // Each cell text is kept whole in vals, so a "]" inside a cell does not add
                    // an extra value.
                    if (cell != null) { vals.Add(cell.Text ?? ""); }
                    else { vals.Add(""); }
                    // i counts the cells of the current group from 1 to 8. At 8 the group is
                    // flushed and i is reset, so the i++ below brings it back to 1. A final group
                    // of fewer than eight cells is never flushed and does not reach tbl.
                    if (i % 8 == 0)
                    {
                        i = 0;
                        // k is the 0-based ordinal of the row; for example, the third flushed
                        // group gets "2".
                        vals.Add(k.ToString());
                        string[] str = vals.ToArray();
                        vals.Clear();
                        // Passing the array to Rows.Add fills the columns by position, from bs
                        // first to tech last.
                        tbl.Rows.Add(str);
                        i = 0;
                        k++;
                    }
                    i++;
                }

                Console.WriteLine();
                // Items from any earlier import are discarded, so the grid shows only the new
                // file.
                Exceltbl.Clear();
                // Every field goes through Field<string>().ToString(), so each column of tbl must
                // hold non-null strings; all values come from vals, which never holds null.
                Exceltbl = (from atbl in tbl.AsEnumerable()
                            select new SegedAfaSablon
                            {
                                bs = atbl.Field<string>("bs").ToString().Trim(),
                                pk = atbl.Field<string>("pk").ToString().Trim(),
                                kulcs = atbl.Field<string>("kulcs").ToString().Trim(),
                                net = atbl.Field<string>("net").ToString().Trim(),
                                ado = atbl.Field<string>("ado").ToString().Trim(),
                                br = atbl.Field<string>("br").ToString().Trim(),
                                vs = atbl.Field<string>("vs").ToString().Trim(),
                                c1 = atbl.Field<string>("c1").ToString().Trim(),
                                tech = atbl.Field<string>("tech").ToString().Trim(),
                            }).ToList();
                // Setting ItemsSource triggers column auto-generation, which calls
                // tetelekDataGrid_AutoGeneratingColumn once for each property.
                tetelekDataGrid.ItemsSource = Exceltbl;
                KurzorNull();
            }
        }
        /// <summary>
        /// In every item, replaces each occurrence of the Mit_cserelek text with the trimmed
        /// Mire_cserelek text, in the one field chosen by the combo box. The search text is used
        /// untrimmed, and combo text outside the four cases changes nothing.
        /// </summary>
        private void Csere_click(object sender, RoutedEventArgs e)
        {
            // String.Replace throws on an empty search string, so an empty or null search text
            // stops here.
            if (string.IsNullOrEmpty(Mit_cserelek.Text))
            {
                return;
            }
            switch (LekerdezesTipusComboBox.Text)
            {
                case "Áfakulcs":
                    // Select changes each existing item and returns it, so csere0 holds the same
                    // objects, and clearing the old list afterwards leaves them intact. For
                    // example, search "27" with replacement " 5 " turns kulcs "27" into "5".
                    List<SegedAfaSablon> csere0 = Exceltbl.Select(c =>
                    { c.kulcs = c.kulcs.Replace(Mit_cserelek.Text, (Mire_cserelek.Text.Trim())); return c; }).ToList();
                    Exceltbl.Clear();
                    Exceltbl = csere0;
                    // The items raise no change notifications, so the grid is detached and rebound
                    // to show the edited values.
                    tetelekDataGrid.ItemsSource = null;
                    tetelekDataGrid.ItemsSource = Exceltbl;
                    break;
                case "Vevő/Szállító":
                    List<SegedAfaSablon> csere1 = Exceltbl.Select(c =>
                    { c.vs = c.vs.Replace(Mit_cserelek.Text, (Mire_cserelek.Text.Trim())); return c; }).ToList();
                    Exceltbl.Clear();
                    Exceltbl = csere1;
                    tetelekDataGrid.ItemsSource = null;
                    tetelekDataGrid.ItemsSource = Exceltbl;
                    break;
                case "Bizonylat szám":
                    List<SegedAfaSablon> csere2 = Exceltbl.Select(c =>
                    { c.bs = c.bs.Replace(Mit_cserelek.Text, (Mire_cserelek.Text.Trim())); return c; }).ToList();
                    Exceltbl.Clear();
                    Exceltbl = csere2;
                    tetelekDataGrid.ItemsSource = null;
                    tetelekDataGrid.ItemsSource = Exceltbl;
                    break;
                case "Partner":
                    List<SegedAfaSablon> csere3 = Exceltbl.Select(c =>
                    { c.pk = c.pk.Replace(Mit_cserelek.Text, (Mire_cserelek.Text.Trim())); return c; }).ToList();
                    Exceltbl.Clear();
                    Exceltbl = csere3;
                    tetelekDataGrid.ItemsSource = null;
                    tetelekDataGrid.ItemsSource = Exceltbl;
                    break;
            }
        }
        /// <summary>
        /// Writes the items to a new one-sheet workbook, with the header in row 1 and one item per
        /// row from row 2; tech is left out. Nothing happens when the list is empty or the dialog
        /// is cancelled.
        /// </summary>
        private void Sablonfajl_mentese_click(object sender, RoutedEventArgs e)
        {
            if (Exceltbl.Count() > 0)
            {
                // This is a Windows Forms dialog, so its result is compared with DialogResult.OK
                // rather than true.
                System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog1.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                saveFileDialog1.Title = "Excel File mentése";
                // If SaveFileDialog.ShowDialog() is DialogResult.OK then create excel document and save it
                if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var package = new OfficeOpenXml.ExcelPackage();
                    OfficeOpenXml.ExcelWorksheet worksheet = package.Workbook.Worksheets.Add("SablonFile");
                    worksheet.DefaultRowHeight = 12.75;
                    worksheet.Row(1).Height = 20;
                    worksheet.Row(1).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                    worksheet.Row(1).Style.Font.Bold = true;

                    worksheet.Cells[1, 1].Value = "Bizonylat szám";
                    worksheet.Cells[1, 2].Value = "Partner";
                    worksheet.Cells[1, 3].Value = "AdóKulcs";
                    worksheet.Cells[1, 4].Value = "Nettó";
                    worksheet.Cells[1, 5].Value = "Adó";
                    worksheet.Cells[1, 6].Value = "Bruttó";
                    worksheet.Cells[1, 7].Value = "Vevő/Szállító";
                    worksheet.Cells[1, 8].Value = "Tetszőleges oszlop";

                    worksheet.Cells[2, 9].Value = "Megjegyzés: Szerkesztett fájl";

                    // Data rows start under the header. After the loop, i is one past the last
                    // row; for example, 3 items fill rows 2 to 4 and leave i at 5.
                    int i = 2;
                    foreach (var item in Exceltbl)
                    {
                        worksheet.Cells[i, 1].Value = item.bs;
                        worksheet.Cells[i, 2].Value = item.pk;
                        worksheet.Cells[i, 3].Value = item.kulcs;
                        worksheet.Cells[i, 4].Value = item.net;
                        worksheet.Cells[i, 5].Value = item.ado;
                        worksheet.Cells[i, 6].Value = item.br;
                        worksheet.Cells[i, 7].Value = item.vs;
                        worksheet.Cells[i, 8].Value = item.c1;
                        i++;
                    }
                    // Gives column H a text format from the header down to row i (for example,
                    // H1:H5 for 3 items), so Excel treats the free-form column as text.
                    worksheet.Cells["H1:H" + i].Style.Numberformat.Format = "@";
                    worksheet.Column(1).Width = 15;
                    worksheet.Column(2).Width = 50;
                    worksheet.Column(3).Width = 9;
                    worksheet.Column(4).Width = 12;
                    worksheet.Column(5).Width = 12;
                    worksheet.Column(6).Width = 12;

                    // Any existing file at the chosen path is deleted and recreated before the
                    // package bytes are written. A failure at any of these steps is shown in a
                    // message box, and the package is still disposed afterwards.
                    string excelName = saveFileDialog1.FileName;
                    try
                    {
                        if (File.Exists(excelName))
                        {
                            File.Delete(excelName);
                        }
                        File.Create(excelName).Close();
                        File.WriteAllBytes(excelName, package.GetAsByteArray());
                        CustomMessageBox.ShowOK("Kész!", "", "Rendben");
                    }
                    catch (Exception egyeb_ex)
                    {
                        CustomMessageBox.ShowOK(egyeb_ex.Message, "", "Rendben");
                    }
                    package.Dispose();
                }
            }
        }

        public override void OnApplyTemplate()
        {
            var windowSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            windowSource.AddHook(WindowProc);
        }

        /// <summary>
        /// Message hook. For WM_GETMINMAXINFO it rewrites the maximize bounds; for
        /// WM_WINDOWPOSCHANGING it raises a proposed width or height that is below MinWidth or
        /// MinHeight. handled is set only in those cases, and the return value is zero on every
        /// path.
        /// </summary>
        IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0024:
                    /* https://msdn.microsoft.com/en-us/library/windows/desktop/ms632626.aspx
                       WM_GETMINMAXINFO message
                       The maximum size of the window */
                    WmGetMinMaxInfo(hwnd, lParam);

                    handled = true;
                    break;
                case 0x0046:
                    // https://msdn.microsoft.com/en-us/library/windows/desktop/ms632612.aspx
                    // Within the message WINDOWPOS there is the Y and X coordinates
                    WINDOWPOS pos = (WINDOWPOS)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));

                    // SWP.NOMOVE Because the source code of Microsoft says that 
                    // http://referencesource.microsoft.com/#PresentationFramework/src/Framework/System/Windows/Window.cs,3864
                    // following the index finger on the line, that if intead of comparing flags with the member, compares it to zero.
                    // And as the description of WINDOWPOS says that if the window size changed,
                    // https://msdn.microsoft.com/en-us/library/windows/desktop/ms632612(v=vs.85).aspx
                    // So if is not a window dragging perform a verification of the window size.
                    if ((pos.flags & (int)SWP.NOMOVE) != 0)
                    {
                        return IntPtr.Zero;
                    }

                    // Size checks are skipped until WPF content is attached to the handle.
                    HwndSource wnd = HwndSource.FromHwnd(hwnd);
                    if (wnd.RootVisual == null)
                    {
                        return IntPtr.Zero;
                    }

                    bool changedPos = false;

                    // For example, with MinWidth 400, a drag that proposes cx 300 gets cx 400, so
                    // the edge stops at the minimum.
                    if (pos.cx < this.MinWidth)
                    {
                        pos.cx = (int)this.MinWidth;
                        changedPos = true;
                    }
                    if (pos.cy < this.MinHeight)
                    {
                        pos.cy = (int)this.MinHeight;
                        changedPos = true;
                    }

                    // If the size of the window changes from the default one, then the structure is updated and the handle is indicated
                    if (!changedPos)
                    {
                        return IntPtr.Zero;
                    }

                    // The message is serialised in the memory through an IntPtr
                    Marshal.StructureToPtr(pos, lParam, true);
                    // Set only after the raised size is written back into the message, so Windows
                    // applies the raised values.
                    handled = true;
                    break;
            }
            return (System.IntPtr)0;
        }
        /// <summary>
        /// Replaces the maximize position and size in MINMAXINFO with the work area of the monitor
        /// nearest the window. Positions are offsets from the monitor's own origin, which is why
        /// the monitor rectangle is subtracted. For example, a 1920x1080 monitor with a 40-pixel
        /// taskbar at the bottom has rcWork 0,0,1920,1040, giving ptMaxPosition 0,0 and ptMaxSize
        /// 1920x1040.
        /// </summary>
        private void WmGetMinMaxInfo(System.IntPtr hwnd, System.IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            System.IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            // If no monitor handle comes back, the proposed values are written back unchanged.
            if (monitor != System.IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                mmi.ptMaxPosition.x = System.Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = System.Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = System.Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = System.Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// Event handler that captures the HwndSource of the sending visual; ResizeWindow depends
        /// on this having run first.
        /// </summary>
        void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        /// <summary>
        /// Sends WM_SYSCOMMAND with SC_SIZE (61440) plus the edge code, which starts the system
        /// sizing loop from that edge; for example, Left gives 61441.
        /// </summary>
        void ResizeWindow(ResizeDirection direction)
        {
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        /// <summary>
        /// Opens the file for reading with no sharing allowed. An IOException, such as a sharing
        /// violation while another program holds the file open, counts as locked. Other exceptions,
        /// such as missing access rights, are not caught and reach the caller.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            try
            {
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Clears the application-wide cursor override on the UI thread, so controls show their own
        /// cursors again.
        /// </summary>
        private void KurzorNull()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { System.Windows.Input.Mouse.OverrideCursor = null; }));
        }
        /// <summary>
        /// Sets the wait cursor for the whole application through the dispatcher, which runs the
        /// change synchronously on the UI thread.
        /// </summary>
        private void KurzorWait()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait; }));
        }
        #region [ Billentyű események ]
        private void szures_txt(object sender, KeyEventArgs e)
        {
        }

        #endregion [ /Billentyű események ]
    }


    /// <summary>
    /// One imported spreadsheet row. Every field is text; tech holds the 0-based row ordinal from
    /// import and is not written on save.
    /// </summary>
    public class SegedAfaSablon
    {
        public string bs { get; set; }
        public string pk { get; set; }
        public string kulcs { get; set; }
        public string net { get; set; }
        public string ado { get; set; }
        public string br { get; set; }
        public string vs { get; set; }
        public string c1 { get; set; }
        public string tech { get; set; }
    }
}
