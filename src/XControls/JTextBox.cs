/*
 * A date entry made of year, month and day text boxes (Ev, Ho, Nap) whose widths follow
 * UserPreferences.BetuMeret; SzovegValtozott turns text edits into a bubbling DatumValtozott
 * routed event raised by the control. Focus arriving at the control is moved to Nap, and a counter
 * lets the keyboard-focus handler make that move only once until Enter or Down in Nap resets it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Ixnenex.XControls
{
    /// <summary>
    /// Interaction logic for JTextBox.xaml
    /// </summary>
    public partial class JTextBox : UserControl
    {
        /// <summary>
        /// Count of focus moves to Nap: TextBoxGotKeyboardFocus moves focus only while the count is
        /// not 1, and KeyDown sets it back to 0.
        /// </summary>
        sbyte elsobelepes = 0;
        public static readonly RoutedEvent DatumValtozottEvent = EventManager.RegisterRoutedEvent(
"DatumValtozott",
RoutingStrategy.Bubble,
typeof(RoutedEventHandler),
typeof(JTextBox));

        UserPreferences userPrefs = new UserPreferences();


        public JTextBox()
        {
            this.InitializeComponent();
            // Font sizes 9 to 16 choose widths in pairs, and any other size leaves the widths as
            // they are.
            if (UserPreferences.BetuMeret == 10 || UserPreferences.BetuMeret == 9)
            {
                Ev.Width = 33;
                Ho.Width = 17;
                Nap.Width = 18;
            }
            if (UserPreferences.BetuMeret == 12 || UserPreferences.BetuMeret == 11)
            {
                Ev.Width = 35;
                Ho.Width = 17;
                Nap.Width = 19;
            }
            if (UserPreferences.BetuMeret == 14 || UserPreferences.BetuMeret == 13)
            {
                Ev.Width = 40;
                Ho.Width = 20;
                Nap.Width = 21;
            }
            if (UserPreferences.BetuMeret == 16 || UserPreferences.BetuMeret == 15)
            {
                Ev.Width = 45;
                Ho.Width = 25;
                Nap.Width = 25;
            }
        }

        public event RoutedEventHandler DatumValtozott
        {
            add { this.AddHandler(DatumValtozottEvent, value); }
            remove { this.RemoveHandler(DatumValtozottEvent, value); }
        }

        private void SzovegValtozott(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Any edit in the year, month or day box is reported as one bubbling DatumValtozott
            // event from the whole control.
            RaiseEvent(new RoutedEventArgs(DatumValtozottEvent, this));
            e.Handled = true;
        }

        private void TextBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // After a reset, the first focus event sends focus to Nap and raises the count to 1,
            // so later focus changes are not moved until the next reset.
            if (elsobelepes != 1)
            {
                Nap.Focus();
                elsobelepes++;
            }
            e.Handled = true;
        }

        private void KeyDown(object sender, KeyEventArgs e)
        {
            var txt = sender as TextBox;
            // True only for Return or Down pressed while the sender is the box named Nap.
            if (((e.Key == Key.Return) & (txt.Name == "Nap") | ((e.Key == Key.Down) & (txt.Name == "Nap"))))
            {
                elsobelepes = 0;
            }
        }

        // Alapból mindig a Nap TextBox fókuszt kapja és ez annak van oda állítva
        private void UserControl_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Only focus that lands on the control itself is moved, and focus that goes straight
            // into a child box is left alone.
            if (e.NewFocus == this)
            {
                Nap.Focus();
                e.Handled = true;
            }
        }
    }
}
