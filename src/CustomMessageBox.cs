/*
 * Static helpers that show CustomMessageBoxWindow as a modal dialog and return the button the user
 * chose. Each overload builds the window with the matching constructor, sets an owner or custom
 * button labels when given, blocks on ShowDialog and then reads the window's Result. The Show
 * overloads keep the window's default labels, while the ShowOK, ShowOKCancel, ShowYesNo and
 * ShowYesNoCancel overloads also replace the text of each visible button.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixnenex
{
    public static class CustomMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText);
            // ShowDialog blocks until the window closes; closing it with no button leaves Result
            // at MessageBoxResult.None.
            Window.ShowDialog();

            return Window.Result;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText, caption);
            Window.ShowDialog();

            return Window.Result;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText)
        {
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText);
            // Setting Owner before ShowDialog ties the dialog to that window, so it stays in front
            // of it.
            Window.Owner = owner;
            Window.ShowDialog();

            return Window.Result;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption)
        {
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText, caption);
            Window.Owner = owner;
            Window.ShowDialog();

            return Window.Result;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // Result can only be one of the buttons this choice makes visible, or None.
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText, caption, button);
            Window.ShowDialog();

            return Window.Result;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText, caption, button, icon);
            Window.ShowDialog();

            return Window.Result;
        }

        public static MessageBoxResult ShowOK(string messageBoxText, string caption, string okButtonText)
        {
            // The initializer runs after the constructor, so the custom label replaces the one
            // already laid out.
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OK)
            {
                OkButtonText = okButtonText
            };
            Window.ShowDialog();

            return Window.Result;
        }

        public static MessageBoxResult ShowOK(string messageBoxText, string caption, string okButtonText, MessageBoxImage icon)
        {
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OK, icon)
            {
                OkButtonText = okButtonText
            };
            Window.ShowDialog();

            return Window.Result;
        }

        public static MessageBoxResult ShowOKCancel(string messageBoxText, string caption, string okButtonText, string cancelButtonText)
        {
            // Both labels are set; the Cancel button answers MessageBoxResult.Cancel whatever its
            // text says.
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OKCancel)
            {
                OkButtonText = okButtonText,
                CancelButtonText = cancelButtonText
            };
            Window.ShowDialog();

            return Window.Result;
        }

        public static MessageBoxResult ShowOKCancel(string messageBoxText, string caption, string okButtonText, string cancelButtonText, MessageBoxImage icon)
        {
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OKCancel, icon)
            {
                OkButtonText = okButtonText,
                CancelButtonText = cancelButtonText
            };
            Window.ShowDialog();

            return Window.Result;
        }

        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption, string yesButtonText, string noButtonText)
        {
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNo)
            {
                YesButtonText = yesButtonText,
                NoButtonText = noButtonText
            };
            Window.ShowDialog();

            return Window.Result;
        }

        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption, string yesButtonText, string noButtonText, MessageBoxImage icon)
        {
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNo, icon)
            {
                YesButtonText = yesButtonText,
                NoButtonText = noButtonText
            };
            Window.ShowDialog();

            return Window.Result;
        }

        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption, string yesButtonText, string noButtonText, string cancelButtonText)
        {
            // Three labels, and the result is Yes, No or Cancel by which button was pressed, not
            // by its text.
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNoCancel)
            {
                YesButtonText = yesButtonText,
                NoButtonText = noButtonText,
                CancelButtonText = cancelButtonText
            };
            Window.ShowDialog();

            return Window.Result;
        }

        public static MessageBoxResult ShowYesNoCancel(string messageBoxText, string caption, string yesButtonText, string noButtonText, string cancelButtonText, MessageBoxImage icon)
        {
            CustomMessageBoxWindow Window = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.YesNoCancel, icon)
            {
                YesButtonText = yesButtonText,
                NoButtonText = noButtonText,
                CancelButtonText = cancelButtonText
            };
            Window.ShowDialog();

            return Window.Result;
        }
    }
}
