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
    /// Part of the fixed-asset window; its controls are built in code (InitializeComponent in
    /// TargyiEszkoz.Felulet.cs).
    /// </summary>
    ///
    public partial class TargyiEszkoz : Window
    {
        /// <summary>
        /// Like the other query windows, it opens at 95% of the primary screen, centred on it.
        /// </summary>
        private void TargyiEszkoz_Loaded(object sender, RoutedEventArgs e)
        {
            Width = SystemParameters.PrimaryScreenWidth * 0.95;
            Height = SystemParameters.PrimaryScreenHeight * 0.95;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
        }

        /// <summary>
        /// The maximize button's image follows the window state also when it changes without the
        /// button (caption double-click, docking).
        /// </summary>
        private void TargyiEszkoz_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MaxImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(WindowState == WindowState.Maximized ? "/Ixnenex;component/Images/NagyMeret.png" : "/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
        }

        #region MAINWINDOW NE MAXIMALIZÁLHATÓ

        private static System.Windows.Forms.Screen GetScreenFromHandle(IntPtr hWnd)
        {
            return System.Windows.Forms.Screen.FromHandle(hWnd);
        }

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

        private enum WM
        {
            GETMINMAXINFO = 0x0024,
            WINDOWPOSCHANGING = 0x0046,
        }

        [DllImport("user32")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// Tells which edge or corner of the window the pointer in lParam (screen coordinates) is
        /// on, numbered as ResizeDirection, or 0 when it is inside.
        /// </summary>
        private static IntPtr WmNcHitTest(IntPtr hwnd, IntPtr lParam)
        {
            const int keret = 5;
            int x = (short)(lParam.ToInt64() & 0xFFFF);
            int y = (short)((lParam.ToInt64() >> 16) & 0xFFFF);
            GetWindowRect(hwnd, out RECT r);
            bool bal = x < r.left + keret, jobb = x >= r.right - keret;
            bool fent = y < r.top + keret, lent = y >= r.bottom - keret;
            ResizeDirection irany = fent ? (bal ? ResizeDirection.TopLeft : jobb ? ResizeDirection.TopRight : ResizeDirection.Top)
                : lent ? (bal ? ResizeDirection.BottomLeft : jobb ? ResizeDirection.BottomRight : ResizeDirection.Bottom)
                : bal ? ResizeDirection.Left : jobb ? ResizeDirection.Right : 0;
            return (IntPtr)(int)irany;
        }

        #endregion MAINWINDOW NE MAXIMALIZÁLHATÓ      


    }
}
