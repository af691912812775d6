using System;
using Microsoft.Win32;
using Ixnenex.Model;
using System.Windows;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Forms;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for TargyiEszkoz.xaml
    /// </summary>
    ///
    public partial class TargyiEszkoz : Window
    {
        public TargyiEszkoz()
        {
            InitializeComponent();
            this.SizeChanged += TargyiEszkoz_SizeChanged;
            this.Loaded += TargyiEszkoz_Loaded;

            // Maximalizálás tiltása
            SourceInitialized += (s, e) =>
            {
                IntPtr handle = (new WindowInteropHelper(this)).Handle;
                HwndSource.FromHwnd(handle).AddHook(WindowProc);
            };
        }

        #region MAINWINDOW NE MAXIMALIZÁLHATÓ

        /// <summary>
        /// Hooked into the window's message loop so two Win32 messages can be answered before WPF
        /// sees them; any other message returns zero with handled left false, so WPF processes it
        /// normally.
        /// </summary>
        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            switch (msg)
            {
                // The maximize size and position and the largest drag size are rewritten here, and
                // handled is set so WPF does not overwrite the structure afterwards.
                case 0x0024:/* WM_GETMINMAXINFO */
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
               
                case 0x0084: // WM_NCHITTEST
                    // Only results 1 to 8 are intercepted, which is the same numbering as
                    // ResizeDirection; any other hit-test result falls through to WPF unchanged.
                    IntPtr hit = WmNcHitTest(hwnd, lParam);

                    // Ha a hit test ResizeDirection típusú érték 1-től 8-ig terjed, akkor HTTRANSPARENT (-1) visszatérni
                    if ((int)hit >= 1 && (int)hit <= 8)
                    {
                        // HTTRANSPARENT (-1) makes the window ignore the pointer on those edges
                        // and corners, so they cannot start a drag-resize.
                        handled = true;
                        return (IntPtr)(-1); // HTTRANSPARENT
                    }

                    break;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// lParam points to a MINMAXINFO owned by Windows; the copy is edited and written back with
        /// StructureToPtr, because changes to the managed copy alone have no effect.
        /// </summary>
        static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam,
                                 typeof(MINMAXINFO));
            System.Windows.Forms.Screen PrimaryScreen =
                   System.Windows.Forms.Screen.PrimaryScreen;
            // A zero handle has no screen of its own, so the primary screen is used instead.
            System.Windows.Forms.Screen CurrentScreen = (hwnd == new IntPtr(0)) ?
               PrimaryScreen : GetScreenFromHandle(hwnd);

            /* Adjust the maximized size and position to fit the work area
             * of the correct monitor */
            Rectangle WorkingArea = CurrentScreen.WorkingArea;
            Rectangle MonitorArea = CurrentScreen.Bounds;
            // The maximized position is relative to the monitor's own origin, so only the taskbar
            // offset is stored. For example, a working area at (0,40) on a monitor at (0,0) gives
            // (0,40).
            mmi.ptMaxPosition.X = WorkingArea.Left - MonitorArea.Left;
            mmi.ptMaxPosition.Y = WorkingArea.Top - MonitorArea.Top;
            // The maximized size and the largest track size both come from the primary screen's
            // working area, even when CurrentScreen is another monitor.
            mmi.ptMaxSize.X = PrimaryScreen.WorkingArea.Width;
            mmi.ptMaxSize.Y = PrimaryScreen.WorkingArea.Height;
            mmi.ptMaxTrackSize.X = PrimaryScreen.WorkingArea.Width;
            mmi.ptMaxTrackSize.Y = PrimaryScreen.WorkingArea.Height;
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        private static System.Windows.Forms.Screen GetScreenFromHandle(IntPtr hWnd)
        {
            System.Windows.Forms.Screen screen;
            screen =
            System.Windows.Forms.Screen.FromHandle(hWnd);
            return screen;
        }

        /// <summary>
        /// The field order and the sequential layout must match the Win32 MINMAXINFO exactly,
        /// because PtrToStructure copies by position.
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

        // Folytatás a csak ablakméret változtatás miatt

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

        #endregion MAINWINDOW NE MAXIMALIZÁLHATÓ      


    }
}
