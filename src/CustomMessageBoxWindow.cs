/*
 * A styled replacement for the system message box: the window loads the user's chosen style
 * dictionary, shows a message and caption, makes visible only the buttons a MessageBoxButton value
 * asks for and optionally shows a system icon. Each button handler stores its MessageBoxResult in
 * Result and closes the window, and CustomMessageBox reads Result after ShowDialog returns. The
 * label properties let callers replace button text after construction.
 */
using System.Windows;
using System.Drawing;
using System.Windows.Controls;
using System;
using Ixnenex.Model;
using System.Windows.Interop;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for CustomMessageBoxWindow.xaml
    /// </summary>
    public partial class CustomMessageBoxWindow : Window
    {
        /// <summary>
        /// Carries the font size from UserPreferences.BetuMeret for the window's bindings.
        /// </summary>
        public Model.ViewModel viewModel { get; set; }

        private UserPreferences userPrefs = new UserPreferences();

        internal CustomMessageBoxWindow(string message)
        {
            InitializeComponent();

            ResourceDictionary resourceDictionary = new ResourceDictionary();
            // WindowStilus must name an existing .xaml under Styles in the Ixnenex assembly.
            // Setting Source loads the dictionary at once.
            resourceDictionary.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            // Clearing first drops the merged dictionaries InitializeComponent added, so only the
            // chosen style applies.
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(resourceDictionary);


            this.viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };

            this.Message = message;
            // Without an image argument the image area is collapsed, so the text takes its space.
            this.Image_MessageBox.Visibility = Visibility.Collapsed;
            this.DisplayButtons(MessageBoxButton.OK);
        }

        internal CustomMessageBoxWindow(string message, string caption)
        {
            InitializeComponent();

            ResourceDictionary resourceDictionary = new ResourceDictionary();
            // Same style loading as the first constructor; every constructor repeats it before
            // setting the content.
            resourceDictionary.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(resourceDictionary);


            this.viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };

            this.Message = message;
            this.Caption = caption;
            this.Image_MessageBox.Visibility = Visibility.Collapsed;
            this.DisplayButtons(MessageBoxButton.OK);
        }

        internal CustomMessageBoxWindow(string message, string caption, MessageBoxButton button)
        {
            InitializeComponent();

            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(resourceDictionary);


            this.viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };

            this.Message = message;
            this.Caption = caption;
            this.Image_MessageBox.Visibility = Visibility.Collapsed;
            this.DisplayButtons(button);
        }

        internal CustomMessageBoxWindow(string message, string caption, MessageBoxImage image)
        {
            InitializeComponent();

            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(resourceDictionary);


            this.viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };

            this.Message = message;
            this.Caption = caption;
            // Here DisplayImage alone decides the image, and the buttons default to OK.
            this.DisplayImage(image);
            this.DisplayButtons(MessageBoxButton.OK);
        }

        internal CustomMessageBoxWindow(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            InitializeComponent();

            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Clear();
            this.Resources.MergedDictionaries.Add(resourceDictionary);

            this.viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };

            this.Message = message;
            this.Caption = caption;
            // Collapsed first, then DisplayImage below makes it visible again with the chosen
            // icon.
            this.Image_MessageBox.Visibility = Visibility.Collapsed;
            this.DisplayButtons(button);
            this.DisplayImage(image);
        }

        /// <summary>
        /// The caption is simply the window title.
        /// </summary>
        internal string Caption
        {
            get
            {
                return this.Title;
            }
            set
            {
                this.Title = value;
            }
        }

        internal string Message
        {
            get
            {
                return this.TextBlock_Message.Text;
            }
            set
            {
                this.TextBlock_Message.Text = value;
            }
        }

        internal string OkButtonText
        {
            get
            {
                // Returns the label content as stored after the Util call, which may differ from
                // the string the caller set.
                return this.Label_Ok.Content.ToString();
            }
            set
            {
                // The text passes through Util.TryAddKeyboardAccellerator before it becomes the
                // label content.
                this.Label_Ok.Content = Util.TryAddKeyboardAccellerator(value);
            }
        }

        internal string CancelButtonText
        {
            get
            {
                return this.Label_Cancel.Content.ToString();
            }
            set
            {
                this.Label_Cancel.Content = Util.TryAddKeyboardAccellerator(value);
            }
        }

        internal string YesButtonText
        {
            get
            {
                return this.Label_Yes.Content.ToString();
            }
            set
            {
                this.Label_Yes.Content = Util.TryAddKeyboardAccellerator(value);
            }
        }

        internal string NoButtonText
        {
            get
            {
                return this.Label_No.Content.ToString();
            }
            set
            {
                this.Label_No.Content = Util.TryAddKeyboardAccellerator(value);
            }
        }

        /// <summary>
        /// Stays MessageBoxResult.None until a button handler sets it.
        /// </summary>
        public MessageBoxResult Result { get; set; }

        /// <summary>
        /// Shows only the buttons of the chosen set and gives focus to the first one, OK or Yes, so
        /// Enter chooses it.
        /// </summary>
        private void DisplayButtons(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    this.Button_OK.Visibility = Visibility.Visible;
                    this.Button_OK.Focus();
                    this.Button_Cancel.Visibility = Visibility.Visible;
                    this.Button_Yes.Visibility = Visibility.Collapsed;
                    this.Button_No.Visibility = Visibility.Collapsed;
                    break;

                case MessageBoxButton.YesNo:
                    this.Button_Yes.Visibility = Visibility.Visible;
                    this.Button_Yes.Focus();
                    this.Button_No.Visibility = Visibility.Visible;
                    this.Button_OK.Visibility = Visibility.Collapsed;
                    this.Button_Cancel.Visibility = Visibility.Collapsed;
                    break;

                case MessageBoxButton.YesNoCancel:
                    this.Button_Yes.Visibility = Visibility.Visible;
                    this.Button_Yes.Focus();
                    this.Button_No.Visibility = Visibility.Visible;
                    this.Button_Cancel.Visibility = Visibility.Visible;
                    this.Button_OK.Visibility = Visibility.Collapsed;
                    break;

                // MessageBoxButton.OK and any other value fall here and show OK alone.
                default:
                    this.Button_OK.Visibility = Visibility.Visible;
                    this.Button_OK.Focus();
                    this.Button_Yes.Visibility = Visibility.Collapsed;
                    this.Button_No.Visibility = Visibility.Collapsed;
                    this.Button_Cancel.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Maps the MessageBoxImage value to a system icon and converts it through
        /// Util.ToImageSource for the WPF image.
        /// </summary>
        private void DisplayImage(MessageBoxImage image)
        {
            Icon icon;
            switch (image)
            {
                // Warning shares this enum value, as Error and Stop share Hand's and Information
                // shares Asterisk's, so those names reach these cases too.
                case MessageBoxImage.Exclamation:
                    icon = SystemIcons.Exclamation;
                    break;

                case MessageBoxImage.Hand:
                    icon = SystemIcons.Hand;
                    break;

                case MessageBoxImage.Asterisk:
                    icon = SystemIcons.Information;
                    break;

                case MessageBoxImage.Question:
                    icon = SystemIcons.Question;
                    break;

                // Any other value, None included, shows the information icon.
                default:
                    icon = SystemIcons.Information;
                    break;
            }
            this.Image_MessageBox.Source = Util.ToImageSource(icon);
            this.Image_MessageBox.Visibility = Visibility.Visible;
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // The result is stored before Close, so it is in place when ShowDialog returns to the
            // caller.
            this.Result = MessageBoxResult.OK;
            this.Close();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;
            this.Close();
        }

        private void Button_Yes_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Yes;
            this.Close();
        }

        private void Button_No_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.No;
            this.Close();
        }
    }
}
