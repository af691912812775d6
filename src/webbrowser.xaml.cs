using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Web.WebView2.Core;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ixnenex.Model;
using HtmlAgilityPack;

using System.Data;
using Ixnenex.Modszerek;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Windows.Media.Animation;

using Microsoft.Web.WebView2.Wpf;


namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for WebBrowser.xaml
    /// </summary>
    public partial class WebBrowser : Window
    {
        public Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// Supplies the style file name and the resource keys that the constructor uses to theme
        /// the border, title bar and close button.
        /// </summary>
        UserPreferences userPrefs = new UserPreferences();
        private string uri = "";
        /// <summary>
        /// An empty kapott_url opens the default page through InitializeAsync, and any other value
        /// is navigated by YoutubeInitializeAsync. Both are async void, so the constructor returns
        /// before CoreWebView2 exists.
        /// </summary>
        public WebBrowser(string kapott_url)
        {
            this.InitializeComponent();
            // Starts at 80% of the primary screen in each direction, e.g. 1536 × 864 on a 1920 ×
            // 1080 display.
            this.Width = SystemParameters.PrimaryScreenWidth * 0.8;
            this.Height = SystemParameters.PrimaryScreenHeight * 0.8;

            this.Loaded += (o, s) => this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            // The hook is attached on SourceInitialized because WindowInteropHelper.Handle is zero
            // until the native window has been created.
            SourceInitialized += (s, a) =>
            {
                var hwnd = new WindowInteropHelper(this).Handle;
                HwndSource.FromHwnd(hwnd).AddHook(new HwndSourceHook(WindowProc));
            };

            this.MinimizeButton.Click += (s, e) => WindowState = WindowState.Minimized;
            this.MaximizeButton.Click += (s, e) => WindowState = (WindowState == WindowState.Normal) ? WindowState.Maximized : WindowState.Normal;

            // This handler is subscribed after the toggle on the previous line, so it runs second
            // and sees the new WindowState: Maximized picks NagyMeret.png and Normal picks
            // NagyMeret1.png.
            MaximizeButton.Click += (a, b) =>
            {
                MaxImage.Source = (WindowState == WindowState.Maximized) ? new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                MinimizeButton.Visibility = Visibility.Visible;
                wingombok.Margin = new Thickness(0, 0, 0, 0);
            };
            this.CloseButton.Click += (s, e) => this.Close();


            // Subscribed before either init method can navigate, so even the first page load
            // passes through EnsureHttps.
            wbMain.NavigationStarting += new EventHandler<CoreWebView2NavigationStartingEventArgs>(EnsureHttps);
            if (kapott_url == "")
            {
             InitializeAsync();   
            }
            else
            {
             YoutubeInitializeAsync(kapott_url);   
            }
            ResourceDictionary stilusok1 = new ResourceDictionary();
            // Builds a pack URI from the preferred style name. Clearing the merged dictionaries
            // first leaves this file as the only merged source for the keys looked up below.
            stilusok1.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(stilusok1);
            // SetResourceReference resolves the key dynamically, so the brushes follow the
            // resource if the dictionary is swapped later.
            windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);

            // The new style is BasedOn the button's current style, which keeps its setters and
            // only adds the hover trigger. FindResource throws if the key is missing, so this must
            // run after the dictionary is merged above.
            Style closebuttonstyle = new Style(typeof(Button), CloseButton.Style);
            Trigger closebuttontrigger1 = new Trigger { Property = IsMouseOverProperty, Value = true };
            Setter closebuttonsetter1 = new Setter { Property = Control.BackgroundProperty, Value = FindResource(userPrefs.VilagosAlaszin) };
            closebuttontrigger1.Setters.Add(closebuttonsetter1);
            closebuttonstyle.Triggers.Add(closebuttontrigger1);
            CloseButton.Style = closebuttonstyle;

            // backgroundWorker is declared below the constructor, but field initializers run
            // before the constructor body, so it already exists here.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        private const int WM_GETMINMAXINFO = 0x0024;
        private const int WM_WINDOWPOSCHANGING = 0x0046;
        public override void OnApplyTemplate()
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(hwnd).AddHook(new HwndSourceHook(WindowProc));
        }
        /// <summary>
        /// Hook for the window's native messages. Only WM_GETMINMAXINFO and WM_WINDOWPOSCHANGING
        /// are acted on, and the return value is always zero.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_GETMINMAXINFO:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
                case WM_WINDOWPOSCHANGING:
                    // Copies the native WINDOWPOS out of lParam; changes to this copy have no
                    // effect until StructureToPtr writes it back.
                    WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                    // When the NOMOVE flag is set, the message passes through untouched, so size
                    // clamping only happens on changes that may also move the window.
                    if ((pos.flags & (int)SWP.NOMOVE) != 0)
                        return IntPtr.Zero;

                    Window wnd = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                    if (wnd == null)
                        return IntPtr.Zero;

                    bool changedPos = false;
                    // Enforces the minimum size, e.g. with MinWidth 400 a proposed cx of 300
                    // becomes 400. The double is truncated by the int cast.
                    if (pos.cx < (MinWidth)) { pos.cx = (int)MinWidth; changedPos = true; }
                    if (pos.cy < (MinHeight)) { pos.cy = (int)MinHeight; changedPos = true; }
                    // A proposal already within limits is left unhandled and is not written back.
                    if (!changedPos) return IntPtr.Zero;

                    // Writes the clamped size back into the caller's buffer and marks the message
                    // handled so Windows uses the new values.
                    Marshal.StructureToPtr(pos, lParam, true);
                    handled = true;
                    break;
            }
            return (IntPtr)0;
        }
        
        /// <summary>
        /// Fills MINMAXINFO so that a maximized window covers the work area of its monitor.
        /// Position is the work area's offset from the monitor's corner, and size is the work
        /// area's extent.
        /// </summary>
        void WmGetMinMaxInfo(System.IntPtr hwnd, System.IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // Picks the monitor nearest the window. If none is returned, the structure is written
            // back unchanged.
            System.IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            if (monitor != System.IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // Example: monitor 0,0–1920,1080 with work area 0,0–1920,1040 gives position (0,0)
                // and size 1920 × 1040. With a left-docked bar 60 wide, position becomes (60,0)
                // and width 1860.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            Marshal.StructureToPtr(mmi, lParam, true);
        }
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);
        /// <summary>
        /// A class, so it is marshaled by reference and GetMonitorInfo can fill it. The native call
        /// requires cbSize preset to the structure's marshaled size, which this initializer does.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));

            public RECT rcMonitor = new RECT();

            public RECT rcWork = new RECT();

            public int dwFlags = 0;
        }
        /// <summary>
        /// Mirrors the native RECT, with four ints in left, top, right, bottom order. Equality
        /// compares all four fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 0)]
        public struct RECT
        {            
            public int left;            
            public int top;            
            public int right;            
            public int bottom;            
            public static readonly RECT Empty = new RECT();
            public int Width
            {                
                // Width is absolute but Height is not: left 10, right 4 gives Width 6, while top
                // 10, bottom 4 gives Height −6.
                get { return Math.Abs(right - left); }
            }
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
                left = rcSrc.left;                
                top = rcSrc.top;                
                right = rcSrc.right;                
                bottom = rcSrc.bottom;
            }
            public bool IsEmpty
            {                
                get
                {                    
                    // BUGBUG : On Bidi OS (hebrew arabic) left > right
                    return left >= right || top >= bottom;                
                }            
            }
            public override string ToString()
            {                
                // Empty is all zeros, so any RECT(0,0,0,0) prints as "RECT {Empty}".
                if (this == Empty) { return "RECT {Empty}"; }                
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }
            public override bool Equals(object obj)
            {                
                // Any non-RECT object, including null, compares unequal; otherwise this defers to
                // the field-by-field == operator.
                if (!(obj is RECT)) { return false; }    
                return (this == (RECT)obj);            
            }            
            /// <summary>
            /// Return the HashCode for this struct (not garanteed to be unique)
            /// </summary>
            public override int GetHashCode() => left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();

            /// <summary> Determine if 2 RECT are equal (deep compare)</summary>
            public static bool operator ==(RECT rect1, RECT rect2) => (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);

            /// <summary> Determine if 2 RECT are different(deep compare)</summary>
            public static bool operator !=(RECT rect1, RECT rect2) => !(rect1 == rect2);

        }

        /// <summary>
        /// Field order matches the native MINMAXINFO and must not change, because it is marshaled
        /// positionally. Only ptMaxSize and ptMaxPosition are modified here.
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
        /// Raw SendMessage used by ResizeWindow to post system commands to this window.
        /// </summary>
        [DllImport("user32", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(
            IntPtr hWnd,      // handle to destination window
            uint Msg,       // message
            IntPtr wParam,  // first message parameter
            IntPtr lParam   // second message parameter
        );

        private const int WM_SYSCOMMAND = 0x112;

        /// <summary>
        /// Set only by InitializeWindowSource; ResizeWindow dereferences it, so that handler must
        /// have run first.
        /// </summary>
        HwndSource hwndSource;

        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        private void ResizeWindow(ResizeDirection direction)
        {
            // Adds the ResizeDirection value to 61440 and sends the sum as WM_SYSCOMMAND, e.g.
            // BottomRight (8) gives 61448.
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + direction), IntPtr.Zero);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts the worker only when it is idle, so a repeated Loaded event cannot start a
            // second concurrent run.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Does no work, so RunWorkerCompleted follows almost at once on the UI thread.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            DoubleAnimation fadeSplash = new DoubleAnimation();

            fadeSplash.From = 0;
            fadeSplash.To = 1;
            fadeSplash.Duration = TimeSpan.FromSeconds(2); //FADE SPEED

            // Unsubscribes both handlers before disposing the worker, so a later start would run
            // neither of them.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();
            

        }
        /// <summary>
        /// Bit values of WINDOWPOS.flags; WindowProc tests NOMOVE.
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
            NOSENDCHANGING = 0x0400,
        }




        /// <summary>
        /// Values 1–8 are added to the base command in ResizeWindow, so their numbers must stay as
        /// they are.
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
        /// Sequential layout matching the native WINDOWPOS, read and written in place by
        /// WindowProc; field order must match.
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
        /// Initializes the engine, opens the default page, then registers two scripts that run in
        /// every new document. One posts the page URL to the host, and the other alerts any message
        /// the host sends. Any failure is shown in a message box.
        /// </summary>
        async void InitializeAsync()
        {
            try
            {
                await wbMain.EnsureCoreWebView2Async(null);
                wbMain.CoreWebView2.Navigate("https://copilot.microsoft.com/");
                // These scripts apply to documents created after registration, and they stay in
                // place for later navigations in this WebView.
                await wbMain.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("window.chrome.webview.postMessage(window.document.URL);");
                await wbMain.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("window.chrome.webview.addEventListener('message', event => alert(event.data));");
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK("A következő hiba lépett fel: " + ex.Message, "", "Rendben");
            }

        }
        /// <summary>
        /// Same sequence as InitializeAsync but for the caller's address, with no exception
        /// handling of its own.
        /// </summary>
        async void YoutubeInitializeAsync(string url)
        {
            await wbMain.EnsureCoreWebView2Async(null);
            wbMain.CoreWebView2.Navigate(url);
            await wbMain.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("window.chrome.webview.postMessage(window.document.URL);");
            await wbMain.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("window.chrome.webview.addEventListener('message', event => alert(event.data));");
        }
        void EnsureHttps(object sender, CoreWebView2NavigationStartingEventArgs args)
        {
            // This is a very simple policy. A real application should be more
            // flexible about allowing http navigations.
            if (!args.Uri.StartsWith("https://"))
            {
                args.Cancel = true;
            }
        }

        private void BrowseBack_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Checks wbMain for null first so the command can be queried before the control
            // exists.
            e.CanExecute = wbMain != null && wbMain.CanGoBack;
        }

        private void BrowseBack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            wbMain.GoBack();
        }

        private void BrowseForward_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = wbMain != null && wbMain.CanGoForward;
        }

        private void BrowseForward_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            wbMain.GoForward();
        }

        /// <summary>
        /// Always enabled; the Executed handler silently does nothing until CoreWebView2 is ready.
        /// </summary>
        private void GoToPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void GoToPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (wbMain != null && wbMain.CoreWebView2 != null)
            {
                // Ensure url is https://
                if (!uri.StartsWith("https://"))
                {
                    uri = "https://" + uri;
                }
                wbMain.CoreWebView2.Navigate(uri);
            }
        }

        private void webView21_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {

        }

        /// <summary>
        /// Disposes the WebView, then resets the static flag on MainWindow that tracks whether this
        /// window is open.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            wbMain.Dispose();
            MainWindow.WebBrowserOpen = false;
        }

        private void Copilot_Click(object sender, RoutedEventArgs e)
        {
            InitializeWebView1("https://copilot.microsoft.com/");
        }

        private void Chatgpt_Click(object sender, RoutedEventArgs e)
        {
            InitializeWebView1("https://chatgpt.com/");
        }

        /// <summary>
        /// Shared by the site buttons: awaits engine creation, then navigates. Nothing is
        /// registered here, so the copy button and injected scripts are unaffected.
        /// </summary>
        async void InitializeWebView1(string url)
        {
            await wbMain.EnsureCoreWebView2Async(null, null);
            wbMain.CoreWebView2.Navigate(url);
        }

        private async void Web_NavigationCompleted1(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Waits a fixed ten seconds after navigation completes before touching the page.
            await Task.Delay(10000); // javascript nem azonnal hajtódik végre, csak amikor már 100%-ban megvan a böngészőnek minden eleme
            await InsertTextAsync("Hello!");
        }

        /// <summary>
        /// Splices text into the first textarea inside a .CodeMirror element at the caret and moves
        /// the caret after it. Example: value "ab", caret 1, text "Hello!" gives "aHello!b" with
        /// the caret at 7. Nothing happens before CoreWebView2 exists or when no textarea matches.
        /// </summary>
        private async Task InsertTextAsync(string text)
        {
            if (wbMain.CoreWebView2 != null)
            {
                // text is pasted verbatim into single-quoted JavaScript literals three times, so
                // it must not contain a quote or a line break.
                string script = @"
                const textarea = document.querySelector('.CodeMirror textarea');
                if (textarea) {
                const cursorPos = textarea.selectionStart;
                const front = textarea.value.substring(0, cursorPos);
                const back = textarea.value.substring(cursorPos);
                textarea.value = front + '" + text + @"' + back;
                textarea.selectionStart = cursorPos + '" + text + @"'.length;
                textarea.selectionEnd = cursorPos + '" + text + @"'.length;
                    }
                ";

                await wbMain.CoreWebView2.ExecuteScriptAsync(script);
            }
        }

        private void Perplexity_Click(object sender, RoutedEventArgs e)
        {
            InitializeWebView1("https://www.perplexity.ai/");
        }

        private void Gemini_Click(object sender, RoutedEventArgs e)
        {
            InitializeWebView1("https://gemini.google.com/");
        }

        private void Youtube_Click(object sender, RoutedEventArgs e)
        {
            InitializeWebView1("https://www.youtube.com/");
        }

        private void You_Click(object sender, RoutedEventArgs e)
        {
            InitializeWebView1("https://you.com/");
        }

        private void Claude_Click(object sender, RoutedEventArgs e)
        {
            InitializeWebView1("https://claude.ai/");
        }

        private void Cegjegyzek_Click(object sender, RoutedEventArgs e)
        {
            InitializeWebView();
        }
        /// <summary>
        /// Opens the company-registry search page and shows the copy button. The SourceChanged
        /// handler hides the button again as soon as the host no longer contains the registry
        /// domain; only this method shows it.
        /// </summary>
        async void InitializeWebView()
        {
            await wbMain.EnsureCoreWebView2Async(null, null);
            wbMain.Source = new Uri("https://www.e-cegjegyzek.hu/?cegkereses");
            masolBtn.Visibility = Visibility.Visible;
            wbMain.CoreWebView2.SourceChanged += (sender, args) =>
            {
                if (!wbMain.Source.Host.Contains("e-cegjegyzek.hu"))
                {
                    masolBtn.Visibility = Visibility.Collapsed;
                }
            };
        }
        private async void CegjMasolas_Click(object sender, RoutedEventArgs e)
        {
            // ExecuteScriptAsync returns the HTML as a JSON string literal, so Regex.Unescape
            // turns escapes like \n and \" back into characters; the surrounding quotes remain.
            var html = await wbMain.ExecuteScriptAsync("document.documentElement.innerHTML");
            html = Regex.Unescape(html);
            // The marker text appears only on a retrieved company extract, so any other page stops
            // here with a notice.
            if (!html.Contains("Tárolt cégkivonat -"))
            {
                CustomMessageBox.ShowOK("Csak egy kikeresett cégről tud adatokat másolni.", "", "Rendben");
                return;
            }
            else
            {
                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(html);

                // Columns "1." to "3." take the td cells of each row in order. A row with fewer
                // cells leaves the later columns null.
                DataTable table = new DataTable();
                table.Columns.Add("1.");
                table.Columns.Add("2.");
                table.Columns.Add("3.");

                // Acts as a run-once guard: rows are collected on the first tbody only, and the
                // XPath inside searches the whole document, not just that tbody.
                bool rovidelhagy = false;
                foreach (var hnode in doc.DocumentNode.SelectNodes("//tbody"))
                {
                    if (rovidelhagy == false)
                    {
                        // Get all rows in the table
                        foreach (var node in doc.DocumentNode.SelectNodes("//tr[td]"))
                        {

                            // Newlines become '|' and runs of pipes collapse, e.g. "a\n\n\n\n\nb"
                            // → "a|||||b" → "a||b" after the 4-pipe pass → "a|b" after the 2-pipe
                            // pass.
                            table.Rows.Add(node.SelectNodes("td").Select(td => td.InnerText.Replace("\n", "|").Replace("||||", "|").Replace("|||", "|").Replace("||", "|")).ToArray());

                        }
                    }
                    rovidelhagy = true;
                }
                //minden föttevékenység az elsőhöz
                try
                {
                    // Appends " Főtevékenység" to column "2." of the row just before the first row
                    // mentioning it. If that row is the first one, or none is found, the index
                    // access throws and the empty catch leaves the table unchanged.
                    var index = table.Rows.Cast<DataRow>().ToList().FindIndex(row => row["2."].ToString().Contains("Főtevékenység"));
                    string data = table.Rows[index - 1].Field<string>("2.");
                    table.Rows[index - 1]["2."] = data + " Főtevékenység";
                }
                catch { }

                // Walks backward so RemoveAt never shifts rows not yet visited. The loop stops at
                // 1, so row 0 is never examined or removed.
                for (int i = table.Rows.Count - 1; i > 0; i--)
                {
                    try
                    {
                        // A null or empty first cell drops the row.
                        if (string.IsNullOrEmpty(table.Rows[i].Field<string>("1.")))
                        {
                            // Ez üres sor, tehát a végére értünk.

                            table.Rows.RemoveAt(i);
                        }
                        else
                        {
                            if (table.Rows[i].Field<string>("1.").Contains("8/"))
                            {
                                // Dots are removed and the number after '/' is compared, e.g.
                                // "8/2." → "8/2" → 2 > 1, so the row is removed, while "8/1." is
                                // kept. A non-numeric part throws, is caught and keeps the row.
                                if (Int32.Parse(table.Rows[i].Field<string>("1.").Replace(".", "").Split('/')[1]) > 1)
                                {
                                    table.Rows.RemoveAt(i);
                                }

                            }
                            else
                            {
                                // Rows whose first cell lacks "8/" but contains an apostrophe are
                                // removed.
                                if (table.Rows[i].Field<string>("1.").Contains("'"))
                                {
                                    table.Rows.RemoveAt(i);
                                }
                            }

                        }

                    }
                    catch
                    {
                        // Ez nem szám.
                    }
                    table.AcceptChanges();
                }

                // Order matters here. The -1 answers whose question the extract does not fill are
                // read first. Then every -1 row is deleted. Finally the extract rows
                // and the kept answers are added and written by a second SaveChanges. Reading
                // after the delete would lose the kept answers.
                using (Context context = new Context(Felvitel_Cegek.Connstring))
                {
                    // Both SaveChanges calls below run inside this transaction, so the delete and
                    // the inserts are committed together at tran.Commit.
                    var tran = context.Database.BeginTransaction();
                    // Átmentjük az összes FileMentes értéket
                    List<File_mentes> fileMentesek = context.Database.SqlQuery<File_mentes>(
                                            @"
                        SELECT Id,Data,Ext,Path,OriginalName,Kelt,MunkaProgId,DataQuestion,IgenValasz,Type1,DocType,DataResponse,MegjLatszik
                        FROM File_mentes 
                        WHERE MunkaProgId = -1
                              AND DataQuestion NOT IN (
                                N'Cégjegyzékszám: ',
                                N'Cégforma: ',
                                N'Bejegyezve: ',
                                N'A cég elnevezése',
                                N'A cég rövidített elnevezése',
                                N'A cég székhelye',
                                N'A létesítő okirat kelte',
                                N'Főtevékenység',
                                N'A működés befejezésének időpontja',
                                N'A cég jegyzett tőkéje',
                                N'A vezető tisztségviselő(k), a képviseletre jogosult(ak) adatai',
                                N'A cég statisztikai számjele',
                                N'A cég adószáma',
                                N'A cég pénzforgalmi jelzőszáma',
                                N'A cég elektronikus elérhetősége',
                                N'A cég cégjegyzékszámai',
                                N'A cég hivatalos elektronikus elérhetősége',
                                N'Európai Egyedi Azonosító',
                                N'A tag(ok) adatai')
                                ").ToList();

                    // Töröljük azokat a FileMentes értékeket, amelyeket korábban lementettünk
                    List<File_mentes> cegkivonatFileMentesek = context.File_mentes
                                          .Where(x => x.MunkaProgId == -1)
                                          .ToList();
                    // This delete is written by the next line; it is committed together with
                    // the inserts below, after the later SaveChanges.
                    context.File_mentes.RemoveRange(cegkivonatFileMentesek);
                    context.SaveChanges();

                    // Holds the most recent heading row's text; later numbered rows use it as
                    // their question.
                    string lastQuestion = "";

                    // Counts rows from 1. Rows 1–4 are treated as question/answer pairs taken
                    // straight from the first two columns.
                    int numb = 1; //amib 4-ig bent vannak az adatok az ugyfelben
                    foreach (DataRow row in table.Rows)
                    {
                        if (numb <= 4)
                        {
                            // Among the first four rows, only those whose first cell starts with a
                            // letter are saved. The first character is read outside the try, so an
                            // empty cell here is not caught.
                            if (Char.IsLetter(row.Field<string>("1.")[0])) //amíg nem számmal kezdődik betűvel kezdődik
                            {
                                try
                                {
                                    // Létrehozzuk az adatbázisba kerülő objektumot
                                    File_mentes ins = new File_mentes
                                    {
                                        OriginalName = "Ugyfel",
                                        MunkaProgId = -1,
                                        DocType = 1,
                                        DataQuestion = row.Field<string>("1."),
                                        DataResponse = row.Field<string>("2."),
                                        MegjLatszik = false // Beállítjuk az alapértelmezett értéket
                                    };
                                    context.File_mentes.Add(ins);
                                }
                                catch (Exception x)
                                {
                                    // Kiírjuk a hibaüzenetet a konzolra
                                    Console.WriteLine(x.Message);
                                }

                            }
                        }
                        else
                        {
                            // After row 4, a first cell without '/' marks a heading. Its column
                            // "2." text is stored rather than saved.
                            if (!row.Field<string>("1.").Contains("/"))
                            {
                                lastQuestion = row.Field<string>("2."); // Eltároljuk az utolsó "/" jel nélküli elem értékét
                            }
                            else
                            {
                                if (row.Field<string>("2.").Contains("Főtevékenység"))
                                {
                                    Console.WriteLine();
                                }
                                // Example: column "2." " Kereskedés Főtevékenység" is trimmed and
                                // stripped, becoming question "Főtevékenység" and response
                                // "Kereskedés ". Other rows take lastQuestion as their question.
                                // Each response has control-character runs replaced by spaces and
                                // every "'08" removed.
                                try
                                {
                                    // Létrehozzuk az adatbázisba kerülő objektumot
                                    File_mentes ins = new File_mentes
                                    {
                                        OriginalName = "Ugyfel",
                                        MunkaProgId = -1,
                                        DocType = 1,
                                        DataQuestion = row.Field<string>("2.").Contains("Főtevékenység") ? "Főtevékenység" : lastQuestion,
                                        DataResponse = row.Field<string>("2.").Contains("Főtevékenység") ? Regex.Replace(row.Field<string>("2.").Trim(), @"[\p{C}]+", " ").Replace("'08", "").Replace("Főtevékenység", "") : Regex.Replace(row.Field<string>("2.").Trim(), @"[\p{C}]+", " ").Replace("'08", ""),
                                        MegjLatszik = false // Beállítjuk az alapértelmezett értéket
                                    };
                                    // Hozzáadjuk az objektumot az adatbázishoz
                                    context.File_mentes.Add(ins);
                                }
                                catch (Exception xx)
                                {
                                    // Kiírjuk a hibaüzenetet a konzolra
                                    Console.WriteLine(xx.Message);
                                }

                            }

                        }
                        // Incremented for every row, including skipped ones, so the four-row
                        // window counts table rows, not saved answers.
                        numb++;
                    }

                    // Visszarakjuk a korábban törölt FileMentes értékeket
                    foreach (File_mentes fileMentes in fileMentesek)
                    {
                        // Every column read above except Id is copied to the re-added rows.
                        try
                        {
                            // Létrehozzuk az adatbázisba kerülő objektumot
                            File_mentes ins = new File_mentes
                            {
                                OriginalName = fileMentes.OriginalName,
                                Data = fileMentes.Data,
                                Ext = fileMentes.Ext,
                                Path = fileMentes.Path,
                                Kelt = fileMentes.Kelt,
                                IgenValasz = fileMentes.IgenValasz,
                                Type1 = fileMentes.Type1,
                                MunkaProgId = fileMentes.MunkaProgId,
                                DataQuestion = fileMentes.DataQuestion,
                                DocType = fileMentes.DocType,
                                DataResponse = fileMentes.DataResponse,
                                MegjLatszik = fileMentes.MegjLatszik
                            };
                            // These are new entities, so the database assigns fresh Ids and the
                            // kept answers are inserted again after the delete.
                            context.File_mentes.Add(ins);
                        }
                        catch (Exception xx)
                        {
                            // Kiírjuk a hibaüzenetet a konzolra
                            Console.WriteLine(xx.Message);
                        }
                    }
                    // Mentés
                    context.SaveChanges();
                    // Commits the delete and all inserts. The following raw delete runs after the
                    // commit, outside the transaction, and its filter does not restrict
                    // MunkaProgId.
                    tran.Commit();
                    //csak az utolsót hagyom meg ugyfél adatból a tevkenységeknek
                    context.Database.ExecuteSqlCommand("delete FROM File_mentes where DataQuestion like '%A cég tevékenysége%' ");

                }
                // Értesíti a figyelő objektumokat, hogy frissítsék az adatokat
                DataRefreshService.NotifyDataRefreshed();

                // Shown after DataRefreshService has notified listeners, so views are refreshed by
                // the time the user sees this.
                CustomMessageBox.ShowOK("Az adatok mentése megtörtént.", "", "Rendben");
            }
        }
        /// <summary>
        /// Synchronous: blocks on the HTTP call and on reading the body. The search term is the
        /// first stored short-name answer. The "Webcím" answer takes the text of the first result
        /// div with the given class, and the "Könyvelőprogram" answer takes the Ertek of the
        /// "EgyszKonyv" setting.
        /// </summary>
        public static void MIWebcim()
        {
            using (Context context = new Context(Felvitel_Cegek.Connstring))
            {
                string valaszcim = context.Database.SqlQuery<string>("SELECT DataResponse From File_mentes where DataQuestion like '%A cég rövidített elnevezése%'").FirstOrDefault();
                int oldal = 1;
                // valaszcim is inserted into the query without encoding; num is always 1, since
                // oldal is fixed.
                string keresesiCim = string.Format("https://www.google.com/search?q={0}&num={1}", valaszcim, oldal);
                // Any exception, including a three-second timeout, ends the method silently;
                // updates saved before the failure remain.
                try
                {
                    var kliens = new HttpClient();
                    kliens.Timeout = TimeSpan.FromSeconds(3);
                    using (var html = kliens.GetAsync(keresesiCim).Result)
                    {
                        using (var content = html.Content)
                        {
                            string result = content.ReadAsStringAsync().Result;
                            HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
                            document.LoadHtml(result);
                            File_mentes File_Mentes = context.File_mentes.Where(x => x.DataQuestion == "Webcím").FirstOrDefault();
                            // Only the first matching div is used; the break after one SaveChanges
                            // ends the loop. Without a "Webcím" row nothing changes, but
                            // SaveChanges still runs.
                            foreach (HtmlNode node in document.DocumentNode.SelectNodes("//div[@class='BNeawe UPmit AP7Wnd lRVwie']"))
                            {
                                if (File_Mentes != null)
                                {
                                    File_Mentes.DataResponse = node.InnerText;
                                }
                                context.SaveChanges();
                                // Csak egyszer hajtsuk végre a cikluslépést
                                break;
                            }
                        }
                    }
                    AlapBeallitas konyvelo = context.AlapBeallitas.Where(x => x.Megnevezes == "EgyszKonyv").FirstOrDefault();
                    File_mentes file_konyvelo = context.File_mentes.Where(x => x.DataQuestion == "Könyvelőprogram").FirstOrDefault();
                    // The "Könyvelőprogram" row is updated only when it exists. The lookup above
                    // is not null-checked, so a missing setting throws into the catch.
                    if (file_konyvelo != null) { file_konyvelo.DataResponse = konyvelo.Ertek; context.SaveChanges(); }
                    return;

                }
                catch
                {
                    // Ha hiba lépett fel, akkor visszatérünk
                    return;
                }

            }
        }
        /// <summary>
        /// Sets the element with id cib-text-input to 'hello' after each completed navigation; the
        /// page's own script is not notified of the change.
        /// </summary>
        private async void Web_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // A bevezető szöveg beírása a beviteli mezőbe
            string inputContentId = "cib-text-input";
            string script = $@"document.getElementById('{inputContentId}').value = 'hello';";
            await wbMain.ExecuteScriptAsync(script);
        }
        /// <summary>
        /// Looks up a public method of AdatImp by name and invokes it as static with one fixed
        /// string argument, discarding the result. A missing method is logged. Invoke failures such
        /// as an instance method, a wrong signature or ambiguous overloads are caught and logged.
        /// </summary>
        static void ExecuteProcedureByName(string procedureName)
        {
            try
            {
                // Keressük meg az osztály metódusait az eljárás név alapján
                var method = typeof(AdatImp).GetMethod(procedureName);

                if (method != null)
                {
                    // Ha találtunk eljárást, akkor végrehajtjuk azt
                    object[] parameters = { "Hello, <invalid> world!" };
                    string result = (string)method.Invoke(null, parameters);
                }
                else
                {
                    Console.WriteLine("Nem található eljárás a név alapján: " + procedureName);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Hiba történt az eljárás végrehajtása közben: " + ex.Message);
            }
        }
    }
}
