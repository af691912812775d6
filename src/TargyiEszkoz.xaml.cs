/*
 * Builds a borderless fixed-asset window that draws its own title-bar buttons and hooks the native
 * window procedure so that maximizing fits the monitor's work area and resizing respects MinWidth
 * and MinHeight. The constructor applies the user's style dictionary, fills the type list and
 * prepares a BackgroundWorker. The worker's DoWork loads several entity sets into one shared
 * context off the UI thread. Its completion handler runs afterwards, fills the account combo boxes
 * from the context's Local caches and then fills the asset grid through AdatokBetoltese.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using System.ComponentModel;
using System.Windows.Media;
using Ixnenex.Model;

namespace Ixnenex
{
    /// <summary>
    /// Part of the fixed-asset window; its controls are built in code (InitializeComponent in
    /// TargyiEszkoz.Felulet.cs).
    /// </summary>
    public partial class TargyiEszkoz : Window
    {
        public Model.ViewModel viewModel { get; set; }
        private UserPreferences userPrefs = new UserPreferences();
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// A single context serves the whole window. The worker thread fills it first, and the UI
        /// thread reads it only after RunWorkerCompleted fires, so the two threads never use it at
        /// the same time.
        /// </summary>
        private Context _context = new Context(Felvitel_Cegek.Connstring);
        List<TargyiEszkEcsadatok> sztv_ecs_table = new List<TargyiEszkEcsadatok>();
        List<TargyiEszkEcsadatok> ado_ecs_table = new List<TargyiEszkEcsadatok>();
        List<Tetel> teteldata = new List<Tetel>();

        private int? BeoSzamlakTetel_Id;
        private bool eszk_felvitel_lathato;


        private const int WM_SYSCOMMAND = 0x112;
        HwndSource hwndSource;

        #region Saját címsáv

        public TargyiEszkoz()
        {
            InitializeComponent();
            this.SizeChanged += TargyiEszkoz_SizeChanged;
            this.Loaded += TargyiEszkoz_Loaded;

            // The entry-form grid starts hidden, and the asset grid is moved into column 2 to take
            // its place.
            Eszkozok_felvitel_Grid.Visibility = Visibility.Hidden;
            EszkozokGrid.SetValue(Grid.ColumnProperty, 2);

            this.Loaded += (sender, e) => MoveFocus(new TraversalRequest(FocusNavigationDirection.First));

            // The hook is attached once the native handle exists, which is why it is added in
            // SourceInitialized rather than directly in the constructor.
            SourceInitialized += (s, e) =>
            {
                HwndSource source = HwndSource.FromHwnd(new System.Windows.Interop.
                       WindowInteropHelper(this).Handle);
                source.AddHook(WindowProc);

            };

            this.MinimizeButton.Click += (s, e) =>
            {
                this.WindowState = WindowState.Minimized;
            };

            this.MaximizeButton.Click += (s, e) =>
            {
                if (this.WindowState == WindowState.Normal)
                    WindowState = WindowState.Maximized;
                else
                    WindowState = WindowState.Normal;
            };

            // This second Click handler runs after the toggle handler above because handlers fire
            // in subscription order, so it reads the already changed WindowState: Maximized shows
            // NagyMeret.png, and anything else shows NagyMeret1.png.
            MaximizeButton.Click += (a, b) =>
            {
                MaxImage.Source = WindowState == WindowState.Maximized ? new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute)) : new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
                this.MinimizeButton.Visibility = Visibility.Visible;
                this.wingombok.Margin = new Thickness(0, 0, 0, 0);
            };

            CloseButton.Click += (s, e) => Close();
            
            #region MyBetoltes

            // Clearing before adding leaves exactly one style dictionary merged. The dictionary
            // must be merged before the FindResource call below, which throws if the
            // VilagosAlaszin key cannot be found.
            ResourceDictionary stilusSzotar = new ResourceDictionary { Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute) };
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(stilusSzotar);
            windowsborder.SetResourceReference(BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(BackgroundProperty, userPrefs.Alapszin);

            // The new style is based on the close button's current style, so only the mouse-over
            // background is added on top of it.
            Style bezaroGombStilus = new Style(typeof(Button), CloseButton.Style);
            Trigger trigger = new Trigger { Property = IsMouseOverProperty, Value = true };
            Setter setter = new Setter();
            setter.Property = BackgroundProperty;
            setter.Value = FindResource(userPrefs.VilagosAlaszin);
            trigger.Setters.Add(setter);
            bezaroGombStilus.Triggers.Add(trigger);

            CloseButton.Style = bezaroGombStilus;
            #endregion

            viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret};

            // These are the four asset-type labels; the first one is preselected.
            List<string> TipusAdatok = new List<string> { "Tárgyi eszköz", "Egy össz. elsz. tárgyieszk.", "Immateriális javak", "Egy össz. elsz. immat." };
            tipus_cmb.ItemsSource = TipusAdatok;
            tipus_cmb.SelectedIndex = 0;

            #region Backgroundworker

            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);

            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
            #endregion
        }

        #endregion



        #region Adatbetöltés
        /// <summary>
        /// The worker is started only when it is not already running, so a repeated Loaded event
        /// cannot start a second load.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Each Load call fills the matching DbSet's Local collection on the worker thread. The
        /// completion handler then filters those in-memory collections without another round trip
        /// to the database.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {


            _context.TargyiEszk.Load();
            _context.TargyiEszkEcsadatok.Load();
            _context.FokonyviSzamlak.Load();
            _context.BeolvSzamlak.Load();
            _context.BeolvSzamlakTetel.Load();
            _context.Bizonylat.Load();
            _context.Tetel.Load();

        }
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This keeps type-1, non-deleted accounts whose first two characters parse below 16.
            // For example, "1411" gives 14 and is kept, while "1611" gives 16 and is dropped. A
            // null Torolt counts as not deleted. Every Fokszam is assumed to start with two
            // digits, because otherwise Substring or int.Parse throws.
            List<cc<string>> FokszamokSzla = _context.FokonyviSzamlak.Local.Where(a => a.Tipus == 1
            && a.Torolt.GetValueOrDefault() == false
            && int.Parse(a.Fokszam.Substring(0, 2)) < 16)
                  .Select(a => new cc<string>(a.Fokszam))
                .OrderBy(x => x.Fokszam).ToList();

            // All three combo boxes share the same list instance and display and select by the
            // Fokszam member.
            eszkszla_cmb.ItemsSource = ecsszla_cmb.ItemsSource = tfeluli_cmb.ItemsSource = FokszamokSzla;
            eszkszla_cmb.DisplayMemberPath = ecsszla_cmb.DisplayMemberPath = tfeluli_cmb.DisplayMemberPath = "Fokszam";
            eszkszla_cmb.SelectedValuePath = ecsszla_cmb.SelectedValuePath = tfeluli_cmb.SelectedValuePath = "Fokszam";

            List<cc<string>> FokszamokSzlaktg = _context.FokonyviSzamlak.Local.Where(a => a.Tipus == 1 && a.Torolt.GetValueOrDefault() == false && a.MerlegKod == "Eksor_e025").Select(a => new cc<string>(a.Fokszam))
                .OrderBy(x => x.Fokszam).ToList();
            ecsktgszla_cmb.ItemsSource = FokszamokSzlaktg;
            ecsktgszla_cmb.DisplayMemberPath = "Fokszam";
            ecsktgszla_cmb.SelectedValuePath = "Fokszam";

            AdatokBetoltese();

            // Removing the handlers with new delegate instances works because delegate equality
            // compares target and method. After this point the load runs only once per window.
            backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
            backgroundWorker.DoWork -= new DoWorkEventHandler(DoWork);
            backgroundWorker.Dispose();
        }



    #endregion

        /// <summary>
        /// This attaches WindowProc again when the template is applied, using the handle of this
        /// window.
        /// </summary>
        public override void OnApplyTemplate()
        {
            HwndSource source = HwndSource.FromHwnd(new System.Windows.Interop.
                WindowInteropHelper(this).Handle);
            source.AddHook(WindowProc);
        }
        private IntPtr WindowProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {

                // This replaces the default maximize position and size with the monitor's work
                // area, as computed in WmGetMinMaxInfo.
                case (int)WM.GETMINMAXINFO:

                WmGetMinMaxInfo(hwnd, lParam);
                handled = true;
                break;



                case (int)WM.WINDOWPOSCHANGING:

                WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));

                // Changes that do not move the window (SWP_NOMOVE set) are passed through unchanged.
                if ((pos.flags & (int)SWP.NOMOVE) != 0)

                {

                    return IntPtr.Zero;

                }



                // The root visual is read back from the handle, and if it is not a window the
                // message is left unhandled.
                Window window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;



                if (window == null)

                {

                    return IntPtr.Zero;

                }



                bool changedPos = false;



                // Sizes are clamped, not rejected. For example, with MinWidth 800, a requested cx
                // of 600 becomes 800, and the changed structure is written back into lParam.
                if (pos.cx < this.MinWidth) { pos.cx = (int)this.MinWidth; changedPos = true; }

                if (pos.cy < this.MinHeight) { pos.cy = (int)this.MinHeight; changedPos = true; }



                // When no clamping happened, the message falls through to default processing
                // untouched.
                if (!changedPos)

                {

                    return IntPtr.Zero;

                }

                Marshal.StructureToPtr(pos, lParam, true);

                handled = true;
                break;

                case 0x0084: // WM_NCHITTEST
                    IntPtr hit = WmNcHitTest(hwnd, lParam);

                    // Ha a hit test ResizeDirection típusú érték 1-től 8-ig terjed, akkor HTTRANSPARENT (-1) visszatérni
                    if ((int)hit >= 1 && (int)hit <= 8)
                    {
                        handled = true;
                        // Hit results outside 1..8 leave handled false, and the method returns 0
                        // so Windows applies its own result.
                        return (IntPtr)(-1); // HTTRANSPARENT
                    }

                    break;
            }

            return (IntPtr)0;
        }

        /// <summary>
        /// Get the min/max window size based on the attached visual.
        /// </summary>
        /// <param name="hwnd">The window handle (HWND) that WM_GETMINMAXINFO was called on.</param>
        /// <param name="lParam">A pointer to a MINMAXINFO structure.</param>
        private void WmGetMinMaxInfo(System.IntPtr hwnd, System.IntPtr lParam)
        {
            // MONITOR_DEFAULTTONEAREST picks the nearest monitor even when the window lies between
            // screens.
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));



            int MONITOR_DEFAULTTONEAREST = 0x00000002;

            System.IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);



            if (monitor != System.IntPtr.Zero)
            {

                MONITORINFO monitorInfo = new MONITORINFO();

                GetMonitorInfo(monitor, monitorInfo);

                RECT rcWorkArea = monitorInfo.rcWork;

                RECT rcMonitorArea = monitorInfo.rcMonitor;

                // The maximize position is the work area's offset from the monitor origin, and the
                // size is the work area's extent. For example, on a 1920x1080 monitor whose work
                // area is 0,0,1920,1040, the window maximizes at (0,0) with size 1920x1040. If no
                // monitor is found, the structure is written back unchanged.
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

        #region Átméretezés
        [DllImport("user32", CharSet = CharSet.Auto)]

        private extern static System.IntPtr SendMessage(System.IntPtr hWnd, uint Msg, System.IntPtr wParam, System.IntPtr lParam);

        /// <summary>
        /// This stores the native source for ResizeWindow, so it must run before any resize
        /// request; otherwise hwndSource is null.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            this.hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        private void ResizeWindow(ResizeDirection direction)
        {
            // The direction value is added to the base command 61440 and sent as WM_SYSCOMMAND to
            // the window's own handle.
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        #endregion
        /// <summary>
        /// The grid's source is detached first. Then the assets are queried through the context as
        /// a projection into TargyiEszkS, which hits the database rather than the Local cache. When
        /// at least one row exists, the first row is selected and scrolled into view; an empty
        /// result leaves nothing selected.
        /// </summary>
        private void AdatokBetoltese()
        {
            if (eszkozokDataGrid.ItemsSource != null)
            {
                eszkozokDataGrid.ItemsSource = null;
            };
            List<TargyiEszkS> eszkozok = (from e in _context.TargyiEszk

                        select new TargyiEszkS
                        {
                            TargyiEszkId = e.TargyiEszkId,
                            TeTipus = e.TeTipus,
                            TeNeve = e.TeNeve,
                            TeLeltszam = e.TeLeltszam,
                            TeMennyiseg = e.TeMennyiseg,
                            TeMegyseg = e.TeMegyseg,
                            TeBizszam = e.TeBizszam,
                            Bekertek = e.Bekertek,
                            Bekdt = e.Bekdt,
                            Aktivalasdt = e.Aktivalasdt,
                            Nyitoecs = e.Nyitoecs,
                            Sztv_ecsszazalek = e.Sztv_ecsszazalek,
                            Sztv_evekszama = e.Sztv_evekszama,

                            Maradvanyertek = e.Maradvanyertek,
                            Ado_ecsszazalek = e.Ado_ecsszazalek,
                            Ado_evekszama = e.Ado_evekszama,
                            Fejltartalek = e.Fejltartalek,

                            Eszkszla = e.Eszkszla,
                            Ecsszla = e.Ecsszla,
                            Ecsktgszla = e.Ecsktgszla,
                            Tfecsszla = e.Tfecsszla,
                            Gyakorisag = e.Gyakorisag,
                            TeMuSzam = e.TeMuSzam,
                            BeoSzamlakTetelId = e.BeoSzamlakTetelId,

                            Nyitodt = e.Nyitodt,
                        }).ToList(); ;

            eszkozokDataGrid.ItemsSource = eszkozok;
            if (eszkozok.Count > 0)
            {
                eszkozokDataGrid.SelectedItem = eszkozokDataGrid.Items[0];
                eszkozokDataGrid.ScrollIntoView(eszkozokDataGrid.Items[0]);

            }
        }


        /// <summary>
        /// Sequential layout makes the field order match the native WINDOWPOS, which PtrToStructure
        /// and StructureToPtr rely on, so the fields must not be reordered.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]

        private struct WINDOWPOS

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
        /// This is declared as a class with sequential layout, so its field order must match the
        /// native MINMAXINFO for the marshaling in WmGetMinMaxInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]

        internal class MINMAXINFO

        {

            public POINT ptReserved;

            public POINT ptMaxSize;

            public POINT ptMaxPosition;

            public POINT ptMinTrackSize;

            public POINT ptMaxTrackSize;

        }
    }
}
