using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Reflection;



namespace Ixnenex.XControls
{
    /// <summary>
    /// Interaction logic for NumericSpinner.xaml
    /// </summary>
    public partial class NumericSpinner : UserControl
    {
        int minvalue = 9;
        int maxvalue = 16;
        /// <summary>
        /// Read once at construction; later setting changes do not reach this instance until it is
        /// created again.
        /// </summary>
        double startvalue = Properties.Settings.Default.AlapBetuMeret;

        public NumericSpinner()
        {
            this.InitializeComponent();
            NUDTextBox.Text = startvalue.ToString();
        }

        // Event handler for the Spinner - Up Arrow clicked.
        private void NUDButtonUP_Click(object sender, RoutedEventArgs e)
        {
            double val;
            // An empty box counts as 0, so Up from empty gives the lower limit, 9.
            if (NUDTextBox.Text != "")
            {
                val = Convert.ToDouble(NUDTextBox.Text);
            }
            else
            {
                val = 0;
            }

            // Stops at 16: at 16 the text stays unchanged but is still saved.
            if (val < maxvalue)
            {
                // Setting Text runs NUDTextBox_TextChanged before the value below is read and
                // saved.
                NUDTextBox.Text = Convert.ToString(Math.Max(val + 1, minvalue));
            }

            Properties.Settings.Default.AlapBetuMeret = Convert.ToDouble(NUDTextBox.Text);
            Properties.Settings.Default.Save();
        }


        // Event handler for the Spinner - Down Arrow clicked.
        private void NUDButtonDown_Click(object sender, RoutedEventArgs e)
        {
            double val;
            if (NUDTextBox.Text != "")
            {
                val = Convert.ToDouble(NUDTextBox.Text);
            }
            else
            {
                val = 0;
            }

            if (val > minvalue)
            {
                NUDTextBox.Text = Convert.ToString(val - 1);
            }
            else
            {
                NUDTextBox.Text = minvalue.ToString();
            }

            Properties.Settings.Default.AlapBetuMeret = Convert.ToDouble(NUDTextBox.Text);
            Properties.Settings.Default.Save();
        }

        // These properties are used to embed the up and
        // down arrow keys for the interactive control.
        private void NUDTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                this.NUDButtonUP.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                // Button has no public setter for IsPressed, so the pressed look is set through
                // reflection while the arrow key is held.
                typeof(Button).GetMethod("set_IsPressed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.NUDButtonUP, new object[] { true });
            }

            if (e.Key == Key.Down)
            {
                this.NUDButtonDown.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                typeof(Button).GetMethod("set_IsPressed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.NUDButtonDown, new object[] { true });
            }

        }

        private void NUDTextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                // Releasing the key clears the pressed look set in NUDTextBox_PreviewKeyDown.
                typeof(Button).GetMethod("set_IsPressed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.NUDButtonUP, new object[] { false });
            }
            if (e.Key == Key.Down)
            {
                typeof(Button).GetMethod("set_IsPressed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.NUDButtonDown, new object[] { false });
            }
        }

        // These events protect against non-numeric entries as well as
        // numeric entries outside of the 9-16 range.
        private void NUDTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text leaves val at 0; a value that further digits can still bring into range
            // is left for the user to finish.
            double val = 0;

            if (NUDTextBox.Text != "")
            {
                if (!Double.TryParse(NUDTextBox.Text, out val))
                {
                    // Non-numeric text goes back to the value read at construction.
                    NUDTextBox.Text = startvalue.ToString();
                }

            }

            if (val > maxvalue)
                NUDTextBox.Text = maxvalue.ToString();

            if (val < minvalue && val * 10 > maxvalue)
                NUDTextBox.Text = minvalue.ToString();
            // Rewriting Text moves the caret to the start, so it is put back at the end.
            NUDTextBox.SelectionStart = NUDTextBox.Text.Length;  // Ez sorolja a kurzort az első üres hely elé

        }
    }
}
