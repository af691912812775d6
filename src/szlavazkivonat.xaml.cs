/*
 * Shows a read-only grid of rows grouped and summed from the adatx table, and lets the user open
 * detail windows for a row, total the selected rows and export the grid to an Excel workbook.
 * Loading waits for the window's Loaded event, which starts a BackgroundWorker; its completion
 * handler runs the SQL, fills DataGridAdat and works out min, and both the grid and the export
 * read these later. Columns for the numbered levels below min are hidden in the grid and deleted
 * from the export. The rest of the class is Win32 interop: a message hook that keeps a maximized
 * window inside the monitor's work area and enforces MinWidth and MinHeight, plus a helper that
 * starts a system resize through the HwndSource saved at SourceInitialized. One Context instance
 * serves every query and is disposed when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using OfficeOpenXml;
using Microsoft.Win32;
using System.Data.Entity;
using System.IO;
using System.Globalization;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for szlavazkivonat.xaml
    /// </summary>

    public partial class SzlavazKivonat : Window
    {
        #region props
        /// <summary>
        /// Created in the constructor with the font size taken from UserPreferences.
        /// </summary>
        public Model.ViewModel viewModel { get; set; }
        UserPreferences userPrefs = new UserPreferences();
        BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// The single database context used by every query in this window; OnClosed disposes it, so
        /// no query may run after the window has closed.
        /// </summary>
        Context _context = new Context(Felvitel_Cegek.Connstring);
        /// <summary>
        /// Rows from the last load, shared by the grid's ItemsSource and the Excel export, so an
        /// export writes exactly what the grid was given.
        /// </summary>
        List<GroupLordebex> DataGridAdat = new List<GroupLordebex>();
        #endregion props

        public SzlavazKivonat()
        {
            InitializeComponent();
            // Width is 95 percent of the primary screen width, for example 1920 pixels gives 1824.
            this.Width = SystemParameters.PrimaryScreenWidth * .95;
            // Setting Language from the current culture makes binding StringFormat values such as
            // N0 use that culture's separators, because WPF bindings otherwise format with en-US.
            this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            this.Loaded += (sender, e) => {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            };

            // ResizeWindow needs hwndSource, and it is only set once this event has run.
            SourceInitialized += InitializeWindowSource;

            MinimizeButton.Click += (s, e) => {
                WindowState = WindowState.Minimized;
            };

            // This handler and the next are both attached to MaximizeButton.Click and run in the
            // order they were added, so the next one sees the WindowState this one has just
            // toggled and picks its image from the new state.
            MaximizeButton.Click += (s, e) =>
            {
                WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
            };

            MaximizeButton.Click += (a, b) =>
            {
                MaxImage.Source = WindowState == WindowState.Maximized
                ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute))
                : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                MinimizeButton.Visibility = Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);
            };

            CloseButton.Click += (s, e) => {
                Close();
            };

            #region UserPreferences
            // The style dictionary is picked by the name stored in userPrefs.WindowStilus;
            // clearing MergedDictionaries first means this is the only merged dictionary the
            // window holds.
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new System.Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", System.UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(dict);
            // SetResourceReference makes a dynamic lookup, so the brush named by
            // userPrefs.Alapszin is read from the dictionary merged just above.
            windowsborder.SetResourceReference(BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(BackgroundProperty, userPrefs.Alapszin);

            // The new style is based on CloseButton's existing style and only adds a mouse-over
            // background; FindResource throws if the key in userPrefs.VilagosAlaszin is not found,
            // which would stop the constructor.
            Style closeBtnStyle = new Style(typeof(Button), this.CloseButton.Style);
            closeBtnStyle.Triggers.Add(new Trigger { Property = Button.IsMouseOverProperty, Value = true, Setters = { new Setter { Property = Window.BackgroundProperty, Value = this.FindResource(userPrefs.VilagosAlaszin) } } });
            this.Webes_Help.Style = closeBtnStyle;
            this.CloseButton.Style = closeBtnStyle;
            viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret};
            #endregion UserPreferences

            // Only RunWorkerCompleted does real work, and it runs on the thread that called
            // RunWorkerAsync, so it may touch the grid directly.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }
        /// <summary>
        /// Smallest mina over Ad3 rows joined to Sz; level columns numbered below it are hidden in
        /// the grid and deleted from the export. It stays 0, hiding nothing, until the query in the
        /// completion handler succeeds.
        /// </summary>
        int min;

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The IsBusy check is there because calling RunWorkerAsync on a busy worker throws
            // InvalidOperationException.
            if (!backgroundWorker.IsBusy) backgroundWorker.RunWorkerAsync();
        }

        void DoWork(object sender, DoWorkEventArgs e)
        {
            
}

/// <summary>
/// Runs after DoWork returns, on the UI thread; the query inside it is synchronous, so the window
/// does not respond while it runs.
/// </summary>
void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
{
    DataGridAdat.Clear();
    // The wait cursor is set for the whole load and set back to null near the end of this method.
    Mouse.OverrideCursor = Cursors.Wait;
            // The handler must be attached before ItemsSource is set, because the grid generates
            // its columns when it gets its items.
            tetelekDataGrid.AutoGeneratingColumn += tetelekDataGrid_AutoGeneratingColumn;

            // Groups adatx rows by fk, sz and every f/n pair, keeping only rows whose fk appears
            // as celfk in sz and whose fl is 0. Each group gives az as its row count followed by a
            // word (three rows give "3 Tétel"), er as the sum of eer, and each eN as its sum
            // rounded to 2 decimals. Rows are ordered by fk, then by sz with every T and K
            // removed, so "T12" and "12" sort as equal. SqlQuery maps the result columns to
            // GroupLordebex properties by name, so an alias change here must match a property.
            DataGridAdat =_context.Database.SqlQuery<GroupLordebex>(@"
                    SELECT CAST(COUNT(adatx.fk) as nvarchar(20)) + ' Tétel' az, fk, sz, Sum(eer) er, 
                    f1, n1, ROUND(SUM(e1), 2) e1, 
                    f2, n2, ROUND(SUM(e2), 2) e2, 
                    f3, n3, ROUND(SUM(e3), 2) e3, 
                    f4, n4, ROUND(SUM(e4), 2) e4, 
                    f5, n5, ROUND(SUM(e5), 2) e5, 
                    f6, n6, ROUND(SUM(e6), 2) e6, 
                    f7, n7, ROUND(SUM(e7), 2) e7, 
                    f8, n8, ROUND(SUM(e8), 2) e8, 
                    f9, n9, ROUND(SUM(e9), 2) e9, 
                    f10, n10, ROUND(SUM(e10), 2) e10, 
                    f11, n11, ROUND(SUM(e11), 2) e11, 
                    f12, n12, ROUND(SUM(e12), 2) e12, 
                    f13, n13, ROUND(SUM(e13), 2) e13, 
                    f14, n14, ROUND(SUM(e14), 2) e14, 
                    f15, n15, ROUND(SUM(e15), 2) e15, 
                    f16, n16, ROUND(SUM(e16), 2) e16, 
                    f17, n17, ROUND(SUM(e17), 2) e17, 
                    f18, n18, ROUND(SUM(e18), 2) e18, 
                    f19, n19, ROUND(SUM(e19), 2) e19 
                    FROM adatx 
                    WHERE adatx.fk In(SELECT celfk FROM sz)  and fl = 0
                    GROUP BY adatx.fk, sz, f1, n1, f2, n2, f3, n3, f4, n4, f5, n5, f6, n6, f7, n7, f8, n8, f9, n9, f10, n10, f11, n11, f12, n12, f13, n13, f14, n14, f15, n15, f16, n16, f17, n17, f18, n18, f19, n19 
                    order by adatx.fk, REPLACE(REPLACE(adatx.sz, 'T', ''), 'K', '')").ToList();
            tetelekDataGrid.ItemsSource = DataGridAdat;

            try
            {
                // Min on an int? selector returns null for an empty join, and Value on null throws
                // InvalidOperationException, as it does when every mina is null; the empty catch
                // then leaves min at its earlier value.
                min = (from a in _context.Ad3
                            join b in _context.Sz on a.fk equals b.celfk
                            select new { a.mina, a.xszektor, a.tablak }).ToList().Min(r => r.mina).Value;
            }
            catch
            {
            }
            
            // A column is hidden when its header has exactly two characters, the second is the
            // digit d and min is greater than d. With min 3, f1, n1, e1, f2, n2 and e2 are hidden
            // and f3 stays; f10 to f19 have three characters and never match. The az column's
            // header was already renamed, so it is not tested here.
            foreach (DataGridColumn col in tetelekDataGrid.Columns)
        {
            if(col.Header.ToString().Length == 2 && col.Header.ToString().Substring(1, 1) == "1" && min >1)
                col.Visibility = Visibility.Hidden;
            if(col.Header.ToString().Length == 2 && col.Header.ToString().Substring(1, 1) == "2" && min >2)
                col.Visibility = Visibility.Hidden;
            if(col.Header.ToString().Length == 2 && col.Header.ToString().Substring(1, 1) == "3" && min >3)
                col.Visibility = Visibility.Hidden;
            if(col.Header.ToString().Length == 2 && col.Header.ToString().Substring(1, 1) == "4" && min >4)
                col.Visibility = Visibility.Hidden;
            if(col.Header.ToString().Length == 2 && col.Header.ToString().Substring(1, 1) == "5" && min >5)
                col.Visibility = Visibility.Hidden;
            if(col.Header.ToString().Length == 2 && col.Header.ToString().Substring(1, 1) == "6" && min >6)
                col.Visibility = Visibility.Hidden;
            if(col.Header.ToString().Length == 2 && col.Header.ToString().Substring(1, 1) == "7" && min >7)
                col.Visibility = Visibility.Hidden;
            if(col.Header.ToString().Length == 2 && col.Header.ToString().Substring(1, 1) == "8" && min >8)
                col.Visibility = Visibility.Hidden;
            if(col.Header.ToString().Length == 2 && col.Header.ToString().Substring(1, 1) == "9" && min >9)
                col.Visibility = Visibility.Hidden;
        }


            Mouse.OverrideCursor = null;
            // After this single load the handlers are detached and the worker is disposed.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
}

/// <summary>
/// Runs once per generated column; at this point Header still equals the property name, which the
/// switch below relies on.
/// </summary>
void tetelekDataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
{
    // These properties of GroupLordebex are kept out of sight. The query only fills some of them, and
    // the grid shows the grouped level columns instead.
    switch (e.Column.Header.ToString())
    {
        case "chk":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "fl":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "meg":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "rel":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "ev":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "pd":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "aid":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "dt":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "kcs":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "pk":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "bs":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "ikt":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "bn":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "tn":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "fkn":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "fk1":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "fkn1":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "dn":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "tk":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "er":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "aer":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "a":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "mina":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "maxa":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "fk":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "eer":
            e.Column.Visibility = Visibility.Hidden;
            break;
        case "sz":
            e.Column.Visibility = Visibility.Hidden;
            break;
        default:
            break;
    }

    // Renaming the header here also keeps az out of the two-character header test in the
    // completion handler.
    if (e.PropertyName == "az")
    {
        e.Column.Width = new DataGridLength(90);
        e.Column.Header = "Tételszám";
    }

    // Matches every property whose name starts with e, which is e1 to e19 but also er, eer and ev,
    // hidden above. N0 shows no decimals although the SQL rounds to 2, so 1234.56 shows as 1,235
    // in a Hungarian culture's separators. TargetNullValue shows a null sum as an empty cell. The
    // first two lines cast without a null check, so they rely on each such property producing a
    // DataGridTextColumn.
    if (e.PropertyName.Substring(0, 1) == "e")
    {
        (e.Column as DataGridTextColumn).Binding.StringFormat = "{0:N0}";
        (e.Column as DataGridTextColumn).Binding.TargetNullValue = string.Empty;
            

        // If the grid has no resource named ElementStyle, the as cast yields null and the column
        // uses the default element style.
        DataGrid d = (DataGrid)sender;
        var t = e.Column as DataGridTextColumn;
        if (t != null)
            t.ElementStyle = d.Resources["ElementStyle"] as Style;
    }

    
    // The f10 column gets its own style; the Excel export likewise fills the f10 cells with a
    // colour.
    if (e.PropertyName == "f10")
    {
        DataGrid d = (DataGrid)sender;
        var t = e.Column as DataGridTextColumn;
        if (t != null)
            t.ElementStyle = d.Resources["ElementStyleColor"] as Style;
    }

}

private void Help_Click(object sender, RoutedEventArgs e)
{
    // Opens the help page with the shell, which normally shows it in the default browser.
    System.Diagnostics.Process.Start("http://www.help-portal.example");
}

private void DisplayPopup(object sender, RoutedEventArgs e)
{
    // The popup stays open until Popup_bezar closes it.
    helpPopup.IsOpen = true;
}

private void Popup_bezar(object sender, RoutedEventArgs e)
{
    helpPopup.IsOpen = false;
}

void Window_Closed(object sender, EventArgs e)
{
}

/// <summary>
/// Two ints in sequence, laid out like the native POINT used inside MINMAXINFO.
/// </summary>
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
/// Declared as a class so GetMonitorInfo gets a reference it can fill in. cbSize starts at the
/// marshaled size of the class, which GetMonitorInfo reads to know which structure it has been
/// given.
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
/// Four ints in native order, for the rectangles that GetMonitorInfo writes into MONITORINFO.
/// </summary>
public struct RECT
{
    public int left;
    public int top;
    public int right;
    public int bottom;
    /// <summary>
    /// Never assigned, so it is all zeros; ToString compares against it.
    /// </summary>
    public static readonly RECT Empty;

    public int Width
    { get { return Math.Abs(right - left); } }  // Abs needed for BIDI OS
    /// <summary>
    /// Unlike Width, Height has no Abs, so it goes negative when bottom is above top.
    /// </summary>
    public int Height
    { get { return bottom - top; } }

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
    /// A rectangle is empty when it has no width or height, which is wider than equality with
    /// Empty: RECT(5, 5, 5, 10) is empty but does not equal Empty.
    /// </summary>
    public bool IsEmpty
    {
        get {
            return
                left >= right ||
                top >= bottom;
        }
    }
    public override string ToString()
    {
        if (this == RECT.Empty) { return "RECT {Empty}"; }
        return "RECT { left : " + left + " / top : " + top + " / right : " + right
            + " / bottom : " + bottom + " }";
    }

    public override bool Equals(object obj)
    {
        if (!(obj is RECT))
            return false;
        return (this == (RECT)obj);
    }
    public override int GetHashCode()
    {
        // Equal rectangles get equal hashes, since int.GetHashCode returns the value, but the sum
        // also collides for reordered values: (1, 2, 3, 4) and (4, 3, 2, 1) both give 10.
        return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
    }

    /// <summary>
    /// Compares all four edges, and Equals delegates here.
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
/// Five POINTs in the native order, read from and written back to lParam in WmGetMinMaxInfo; only
/// ptMaxPosition and ptMaxSize are changed.
/// </summary>
[StructLayout(LayoutKind.Sequential)]

public struct MINMAXINFO
{
    public POINT ptReserved;
    public POINT ptMaxSize;
    public POINT ptMaxPosition;
    public POINT ptMinTrackSize;
    public POINT ptMaxTrackSize;
};

/// <summary>
/// Fills the MONITORINFO passed in, using its cbSize.
/// </summary>
[DllImport("user32")]
internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

/// <summary>
/// The flags value chooses which monitor is returned when the window is on none; WmGetMinMaxInfo
/// passes MONITOR_DEFAULTTONEAREST.
/// </summary>
[DllImport("User32")]
internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

/// <summary>
/// Native layout of the position data that lParam points to in the position-changing message
/// handled in WindowProc.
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
/// Bit values matched with &amp; against WINDOWPOS.flags in WindowProc.
/// </summary>
private enum SWP : uint
{
    /// <summary>Applies new frame styles set using the SetWindowLong function. Sends a WM_NCCALCSIZE message to
    /// the window, even if the window's size is not being changed. If this flag is not specified, WM_NCCALCSIZE
    /// is sent only when the window's size is being changed.</summary>
    /// <remarks>SWP_FRAMECHANGED</remarks>
    FRAMECHANGED = 0x0020,
    /// <summary>Hides the window.</summary>
    /// <remarks>SWP_HIDEWINDOW</remarks>
    HIDEWINDOW = 0x0080,
    /// <summary>Does not activate the window. If this flag is not set, the window is activated and moved to the
    /// top of either the topmost or non-topmost group (depending on the setting of the hWndInsertAfter
    /// parameter).</summary>
    /// <remarks>SWP_NOACTIVATE</remarks>
    NOACTIVATE = 0x0010,
    /// <summary>Discards the entire contents of the client area. If this flag is not specified, the valid
    /// contents of the client area are saved and copied back into the client area after the window is sized or
    /// repositioned.</summary>
    /// <remarks>SWP_NOCOPYBITS</remarks>
    NOCOPYBITS = 0x0100,
    /// <summary>Retains the current position (ignores X and Y parameters).</summary>
    /// <remarks>SWP_NOMOVE</remarks>
    NOMOVE = 0x0002,
    /// <summary>Does not change the owner window's position in the Z order.</summary>
    /// <remarks>SWP_NOOWNERZORDER</remarks>
    NOOWNERZORDER = 0x0200,
    /// <summary>Does not redraw changes. If this flag is set, no repainting of any kind occurs. This applies to
    /// the client area, the nonclient area (including the title bar and scroll bars), and any part of the parent
    /// window uncovered as a result of the window being moved. When this flag is set, the application must
    /// explicitly invalidate or redraw any parts of the window and parent window that need redrawing.</summary>
    /// <remarks>SWP_NOREDRAW</remarks>
    NOREDRAW = 0x0008,
    /// <summary>Prevents the window from receiving the WM_WINDOWPOSCHANGING message.</summary>
    /// <remarks>SWP_NOSENDCHANGING</remarks>
    NOSENDCHANGING = 0x0400,
    /// <summary>Retains the current size (ignores the cx and cy parameters).</summary>
    /// <remarks>SWP_NOSIZE</remarks>
    NOSIZE = 0x0001,
    /// <summary>Retains the current Z order (ignores the hWndInsertAfter parameter).</summary>
    /// <remarks>SWP_NOZORDER</remarks>
    NOZORDER = 0x0004,
    /// <summary>Displays the window.</summary>
    /// <remarks>SWP_SHOWWINDOW</remarks>
    SHOWWINDOW = 0x0040,
}

/// <summary>
/// Sent by ResizeWindow together with a command value built from a ResizeDirection.
/// </summary>
private const int WM_SYSCOMMAND = 0x0112;

/// <summary>
/// Set only by InitializeWindowSource and read by ResizeWindow.
/// </summary>
private HwndSource hwndSource;
/// <summary>
/// Hooks WindowProc into the window's message stream. It declares its own local hwndSource, so the
/// field above is left to InitializeWindowSource.
/// </summary>
public override void OnApplyTemplate()
{
    HwndSource hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
    hwndSource.AddHook(WindowProc);
}

/// <summary>
/// Handles two messages and returns zero for both; any other message passes through with handled
/// left false.
/// </summary>
private IntPtr WindowProc(
        IntPtr hwnd,
        int msg,
        IntPtr wParam,
        IntPtr lParam,
        ref Boolean handled)
{
    switch (msg)
    {
        // The message whose lParam is a MINMAXINFO; after it is rewritten, handled is set so the
        // message goes no further.
        case 0x0024:
            WmGetMinMaxInfo(hwnd, lParam);
            handled = true;
            break;
        // The message whose lParam is a WINDOWPOS. A change carrying the NOMOVE flag is left
        // alone. Otherwise cx and cy are raised to MinWidth and MinHeight, cast to int with the
        // fraction cut off, and the struct is written back only if one of them changed. For
        // example, with MinWidth 400 a requested cx of 350 is written back as 400.
        case 0x0046:
            WINDOWPOS pos = (WINDOWPOS)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
            if ((pos.flags & (int)SWP.NOMOVE) != 0)
                return IntPtr.Zero;

            Window wnd = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
            if (wnd == null)
                return IntPtr.Zero;

            bool changedPos = false;

            if (pos.cx < this.MinWidth) { pos.cx = (int)this.MinWidth; changedPos = true; }
            if (pos.cy < this.MinHeight) { pos.cy = (int)this.MinHeight; changedPos = true; }

            if (!changedPos)
                return IntPtr.Zero;

            System.Runtime.InteropServices.Marshal.StructureToPtr(pos, lParam, true);

            handled = true;
            break;
    }
    return (IntPtr)0;
}

[DllImport("user32", CharSet = CharSet.Auto)]
private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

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
/// Moves and sizes a maximized window to the work area of the nearest monitor. With a 1920x1080
/// monitor at the origin and a work area of 0, 0, 1920, 1040, the maximized position becomes (0, 0)
/// and the size 1920x1040, leaving the bottom 40 pixels uncovered. If no monitor is returned, the
/// struct is written back unchanged.
/// </summary>
void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
{
    MINMAXINFO mmi = (MINMAXINFO)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

    int MONITOR_DEFAULTTONEAREST = 0x00000002;
    IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
    if (monitor != IntPtr.Zero)
    {
        MONITORINFO monitorInfo = new MONITORINFO();
        GetMonitorInfo(monitor, monitorInfo);
        RECT rcWorkArea = monitorInfo.rcWork;
        RECT rcMonitorArea = monitorInfo.rcMonitor;
        mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
        mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
        mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
        mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
    }

    System.Runtime.InteropServices.Marshal.StructureToPtr(mmi, lParam, true);
}

private void InitializeWindowSource(object sender, EventArgs e)
{
    // Saves the HwndSource once the native window exists, so ResizeWindow has a handle to send to.
    hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
}

private void ResizeWindow(ResizeDirection direction)
{
    // The command value is 61440 plus the direction, so BottomRight (8) sends 61448. hwndSource
    // must already be set by SourceInitialized.
    SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
}

private void Letiltas_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
{
    // Cancelling every edit keeps the grid read-only whatever its columns allow.
    e.Cancel = true;
}

private void TetelekLekerdezese_Click(object sender, RoutedEventArgs e)
{
    // Without a selected row, a message is shown and nothing opens.
    GroupLordebex gr = tetelekDataGrid.SelectedItem as GroupLordebex;
    if (gr == null)
    {
        CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
        return;
    }
    // Opens the detail window for the selected row's sz without waiting for it to close, and sets
    // MainWindow.LordebexTetelOpen before showing it.
    SzlavazTetel szlavaztetel = new SzlavazTetel(gr.sz, "");
    szlavaztetel.ShowInTaskbar = true;
    szlavaztetel.WindowStartupLocation = WindowStartupLocation.CenterScreen;
    MainWindow.LordebexTetelOpen = true;
    szlavaztetel.Show();
}

private void TetelekLekerdezeseIdosoros_Click(object sender, RoutedEventArgs e)
{
    GroupLordebex gr = tetelekDataGrid.SelectedItem as GroupLordebex;
    if (gr == null)
    {
        CustomMessageBox.ShowOK("Kérm, hogy válasszon ki egy sort.", "", "Rendben");
        return;
    }

    // Finds the first az in adat that also appears among the adatx rows for the selected fk and
    // sz. A null fk or sz is sent as an empty string so each parameter always has a value. If
    // nothing matches, FirstOrDefault gives null and that null is passed to the query window.
    var az = (from a in _context.Database.SqlQuery<string>(@"select az from adat where az in(select az from adatx where fk = @fk and sz = @sz)",
                  new SqlParameter("@fk", (object)gr.fk ?? string.Empty),
                  new SqlParameter("@sz", (object)gr.sz ?? string.Empty)) select a).FirstOrDefault();

    Lekerdezes_Alltalanos lek = new Lekerdezes_Alltalanos("", "", "", az) { ShowInTaskbar = true, WindowStartupLocation = WindowStartupLocation.CenterScreen };
    lek.Show();
}

/// <summary>
/// The sheet is written with all 61 columns (4 leading columns and 19 levels of f, n and e), then
/// the levels below min are deleted, then number formats and widths are set, then the file is
/// written. Rows 1 to 5 hold heading text, row 7 the captions, and data starts at row 8.
/// </summary>
private void Excel_export(object sender, RoutedEventArgs e)
{
    Microsoft.Win32.SaveFileDialog saveDlg = new Microsoft.Win32.SaveFileDialog();
    saveDlg.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
    saveDlg.Title = "Excel File mentése";

    if (saveDlg.ShowDialog() == true)
    {
        var excelPackage = new ExcelPackage();
        var ws = excelPackage.Workbook.Worksheets.Add("SzámlavázlatKivonat");

        ws.DefaultRowHeight = 12.75;
        ws.Row(1).Height = 20;
        ws.Row(1).Style.Font.Bold = true;
        ws.Row(2).Height = 20;
        ws.Row(2).Style.Font.Bold = true;
        ws.Row(7).Style.Font.Bold = true;

        // Each name is looked up by its DataQuestion text, with one query to test and a second to
        // read; a missing entry leaves only the label.
        ws.Cells[1, 5].Value = "Ügyfél neve: " + (_context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "A cég rövidített elnevezése").FirstOrDefault().DataResponse : "");
        ws.Cells[2, 5].Value = "Készítette: " + (_context.File_mentes.Where(x => x.DataQuestion == "Könyvvizsgáló neve").FirstOrDefault() != null ? _context.File_mentes.Where(x => x.DataQuestion == "Könyvvizsgáló neve").FirstOrDefault().DataResponse : "");
        ws.Cells[1, 1].Value = "Dátum: " + DateTime.Now.ToString();
        // The reference date is always 31 December of the year before the current one.
        ws.Cells[2, 1].Value = "Fordulónap: " + (DateTime.Now.Year - 1).ToString() + ".12.31";
        ws.Cells[3, 1].Value = "Cél:";
        ws.Cells[4, 1].Value = "Megállapítás:";
        ws.Cells[5, 1].Value = "Következtetés:";

        ws.Cells[7, 1].Value = "Tételszám";
        ws.Cells[7, 2].Value = "CélFk";
        ws.Cells[7, 3].Value = "Számlavázlat";
        ws.Cells[7, 4].Value = "Érték(előjellel)";
        ws.Cells[7, 5].Value = "f1";
        ws.Cells[7, 6].Value = "n1";
        ws.Cells[7, 7].Value = "e1";
        ws.Cells[7, 8].Value = "f2";
        ws.Cells[7, 9].Value = "n2";
        ws.Cells[7, 10].Value = "e2";
        ws.Cells[7, 11].Value = "f3";
        ws.Cells[7, 12].Value = "n3";
        ws.Cells[7, 13].Value = "e3";
        ws.Cells[7, 14].Value = "f4";
        ws.Cells[7, 15].Value = "n4";
        ws.Cells[7, 16].Value = "e4";
        ws.Cells[7, 17].Value = "f5";
        ws.Cells[7, 18].Value = "n5";
        ws.Cells[7, 19].Value = "e5";
        ws.Cells[7, 20].Value = "f6";
        ws.Cells[7, 21].Value = "n6";
        ws.Cells[7, 22].Value = "e6";
        ws.Cells[7, 23].Value = "f7";
        ws.Cells[7, 24].Value = "n7";
        ws.Cells[7, 25].Value = "e7";
        ws.Cells[7, 26].Value = "f8";
        ws.Cells[7, 27].Value = "n8";
        ws.Cells[7, 28].Value = "e8";
        ws.Cells[7, 29].Value = "f9";
        ws.Cells[7, 30].Value = "n9";
        ws.Cells[7, 31].Value = "e9";
        ws.Cells[7, 32].Value = "f10";
        ws.Cells[7, 33].Value = "n10";
        ws.Cells[7, 34].Value = "e10";
        ws.Cells[7, 35].Value = "f11";
        ws.Cells[7, 36].Value = "n11";
        ws.Cells[7, 37].Value = "e11";
        ws.Cells[7, 38].Value = "f12";
        ws.Cells[7, 39].Value = "n12";
        ws.Cells[7, 40].Value = "e12";
        ws.Cells[7, 41].Value = "f13";
        ws.Cells[7, 42].Value = "n13";
        ws.Cells[7, 43].Value = "e13";
        ws.Cells[7, 44].Value = "f14";
        ws.Cells[7, 45].Value = "n14";
        ws.Cells[7, 46].Value = "e14";
        ws.Cells[7, 47].Value = "f15";
        ws.Cells[7, 48].Value = "n15";
        ws.Cells[7, 49].Value = "e15";
        ws.Cells[7, 50].Value = "f16";
        ws.Cells[7, 51].Value = "n16";
        ws.Cells[7, 52].Value = "e16";
        ws.Cells[7, 53].Value = "f17";
        ws.Cells[7, 54].Value = "n17";
        ws.Cells[7, 55].Value = "e17";
        ws.Cells[7, 56].Value = "f18";
        ws.Cells[7, 57].Value = "n18";
        ws.Cells[7, 58].Value = "e18";
        ws.Cells[7, 59].Value = "f19";
        ws.Cells[7, 60].Value = "n19";
        ws.Cells[7, 61].Value = "e19";

        // After the loop, i is one past the last data row; 10 rows leave i at 18.
        int i = 8;
        foreach (GroupLordebex lordebex in DataGridAdat)
        {
            ws.Cells[i, 1].Value = lordebex.az;
            ws.Cells[i, 2].Value = lordebex.fk;
            ws.Cells[i, 3].Value = lordebex.sz;
            ws.Cells[i, 4].Value = lordebex.er;
            ws.Cells[i, 5].Value = lordebex.f1;
            ws.Cells[i, 6].Value = lordebex.n1;
            ws.Cells[i, 7].Value = lordebex.e1;
            ws.Cells[i, 8].Value = lordebex.f2;
            ws.Cells[i, 9].Value = lordebex.n2;
            ws.Cells[i, 10].Value = lordebex.e2;
            ws.Cells[i, 11].Value = lordebex.f3;
            ws.Cells[i, 12].Value = lordebex.n3;
            ws.Cells[i, 13].Value = lordebex.e3;
            ws.Cells[i, 14].Value = lordebex.f4;
            ws.Cells[i, 15].Value = lordebex.n4;
            ws.Cells[i, 16].Value = lordebex.e4;
            ws.Cells[i, 17].Value = lordebex.f5;
            ws.Cells[i, 18].Value = lordebex.n5;
            ws.Cells[i, 19].Value = lordebex.e5;
            ws.Cells[i, 20].Value = lordebex.f6;
            ws.Cells[i, 21].Value = lordebex.n6;
            ws.Cells[i, 22].Value = lordebex.e6;
            ws.Cells[i, 23].Value = lordebex.f7;
            ws.Cells[i, 24].Value = lordebex.n7;
            ws.Cells[i, 25].Value = lordebex.e7;
            ws.Cells[i, 26].Value = lordebex.f8;
            ws.Cells[i, 27].Value = lordebex.n8;
            ws.Cells[i, 28].Value = lordebex.e8;
            ws.Cells[i, 29].Value = lordebex.f9;
            ws.Cells[i, 30].Value = lordebex.n9;
            ws.Cells[i, 31].Value = lordebex.e9;
            ws.Cells[i, 32].Value = lordebex.f10;
            // The fill is set while f10 is still column 32; the column deletions below shift it
            // left with the rest of the row.
            ws.Cells[i, 32].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
            ws.Cells[i, 32].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.AliceBlue);
            ws.Cells[i, 33].Value = lordebex.n10;
            ws.Cells[i, 34].Value = lordebex.e10;
            ws.Cells[i, 35].Value = lordebex.f11;
            ws.Cells[i, 36].Value = lordebex.n11;
            ws.Cells[i, 37].Value = lordebex.e11;
            ws.Cells[i, 38].Value = lordebex.f12;
            ws.Cells[i, 39].Value = lordebex.n12;
            ws.Cells[i, 40].Value = lordebex.e12;
            ws.Cells[i, 41].Value = lordebex.f13;
            ws.Cells[i, 42].Value = lordebex.n13;
            ws.Cells[i, 43].Value = lordebex.e13;
            ws.Cells[i, 44].Value = lordebex.f14;
            ws.Cells[i, 45].Value = lordebex.n14;
            ws.Cells[i, 46].Value = lordebex.e14;
            ws.Cells[i, 47].Value = lordebex.f15;
            ws.Cells[i, 48].Value = lordebex.n15;
            ws.Cells[i, 49].Value = lordebex.e15;
            ws.Cells[i, 50].Value = lordebex.f16;
            ws.Cells[i, 51].Value = lordebex.n16;
            ws.Cells[i, 52].Value = lordebex.e16;
            ws.Cells[i, 53].Value = lordebex.f17;
            ws.Cells[i, 54].Value = lordebex.n17;
            ws.Cells[i, 55].Value = lordebex.e17;
            ws.Cells[i, 56].Value = lordebex.f18;
            ws.Cells[i, 57].Value = lordebex.n18;
            ws.Cells[i, 58].Value = lordebex.e18;
            ws.Cells[i, 59].Value = lordebex.f19;
            ws.Cells[i, 60].Value = lordebex.n19;
            ws.Cells[i, 61].Value = lordebex.e19;
            i++;
        }
        // Each block deletes three columns at column 5, one f, n, e level, and the blocks add up:
        // min 3 deletes six columns, so f3 then sits in column 5. Because columns go in threes,
        // the e columns remain at G, J, M and on after the deletions.
        if (min > 1)
        {
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
        }
        if (min > 2)
        {
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
        }
        if (min > 3)
        {
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
        }
        if (min > 4)
        {
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
        }
        if (min > 5)
        {
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
        }
        if (min > 6)
        {
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
        }
        if (min > 7)
        {
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
        }
        if (min > 8)
        {
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
        }
        if (min > 9)
        {
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
            ws.DeleteColumn(5);
        }
        // Formats apply from row 3 down to row i, on D and on every third column from G to AW.
        ws.Cells["D3:D" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["G3:G" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["J3:J" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["M3:M" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["P3:P" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["S3:S" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["V3:V" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["Y3:Y" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["AB3:AB" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["AE3:AE" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["AH3:AH" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["AK3:AK" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["AN3:AN" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["AQ3:AQ" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["AT3:AT" + i.ToString()].Style.Numberformat.Format = "#,##0.00";
        ws.Cells["AW3:AW" + i.ToString()].Style.Numberformat.Format = "#,##0.00";

        // Rows 1 to 7 stay in view while the data scrolls.
        ws.View.FreezePanes(8, 1);
        // Autofit covers C2 through BI as far as row i; columns 1 and 2 then get fixed widths.
        ws.Cells["C2:BI" + i.ToString()].AutoFitColumns();
        ws.Column(1).Width = 11;
        ws.Column(2).Width = 9;

        string excelName = saveDlg.FileName;

        try
        {
            // An existing file is deleted and an empty one created before the bytes are written;
            // any exception here, such as the file being open elsewhere, is shown as its message
            // and no file is written.
            if (File.Exists(excelName))
                File.Delete(excelName);
            File.Create(excelName).Close();

            File.WriteAllBytes(excelName, excelPackage.GetAsByteArray());
            CustomMessageBox.ShowOK("Kész!", "", "Értem");
        }
        catch (Exception a)
        {
            CustomMessageBox.ShowOK(a.Message, "", "Rendben");
        }
        // The package is disposed once writing has succeeded or failed.
        excelPackage.Dispose();
    }
}

private void Kilepes_click(object sender, RoutedEventArgs e)
{

}

protected override void OnClosed(EventArgs e)
{
    // Clears the flag on MainWindow and disposes the shared context, so no query from this window
    // may run afterwards.
    MainWindow.LordebexKivonatOpen = false;
    _context.Dispose();
    base.OnClosed(e);
}

private void KijeloltSorokOsszege_Click(object sender, RoutedEventArgs e)
{
    // Starts at 0, so an empty selection shows 0.00 in the culture's format.
    decimal? suma = 0;
    foreach (var item in tetelekDataGrid.SelectedItems)
    {
        // Every selected item is assumed to be a GroupLordebex, since ItemsSource holds only those.
        GroupLordebex gr = item as GroupLordebex;
        // A null er makes suma null from then on, and String.Format prints null as an empty
        // string, so a selection with one null er shows an empty message. Two rows with 1200.5 and
        // 300 give 1,500.50 in the culture's separators.
        suma = suma + gr.er;
    }

    CustomMessageBox.ShowOK(String.Format("{0:n2}", suma), "", "Rendben");
    
}
    }
    }
