/*
 * A window that places itself at the bottom of the primary screen's working area, 100 units in
 * from the right edge. It closes when its storyboard completes or when its button is clicked. The
 * view model it creates carries the user's font size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Ixnenex.Model;

using BrushConverter = System.Windows.Media.BrushConverter;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using MessageBox = System.Windows.MessageBox;
using Point = System.Drawing.Point;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Popup.xaml
    /// </summary>
    public partial class Popup : Window
    {
        public Ixnenex.Model.ViewModel viewModel { get; set; }

        private UserPreferences userPrefs = new UserPreferences();

        public Popup()
        {
            InitializeComponent();
            // Runs at idle priority, after layout, so ActualWidth and ActualHeight hold measured
            // sizes. The transform converts the working area's pixel corner into
            // device-independent units, keeping the placement correct under display scaling.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)(() =>
            {
                System.Drawing.Rectangle munkaterulet = Screen.PrimaryScreen.WorkingArea;
                Matrix matrix = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                System.Windows.Point sarok = matrix.Transform(new System.Windows.Point(munkaterulet.Right, munkaterulet.Bottom));
                this.Left = sarok.X - this.ActualWidth - 100;
                this.Top = sarok.Y - this.ActualHeight;
            }));

            viewModel = new Model.ViewModel() { FontSize = UserPreferences.BetuMeret };
        }
     

        /// <summary>
        /// Closes the window as soon as the animation ends.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            Close();
        }

        private void Ertem_Gomb(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
