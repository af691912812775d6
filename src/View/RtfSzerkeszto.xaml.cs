/*
 * A dialog that loads an RTF string into the Szerkeszto rich text box. When the user confirms, it
 * serialises the whole document back to RTF in ReturnedFormattedText; cancelling leaves
 * ReturnedFormattedText null.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace Ixnenex.View
{
    /// <summary>
    /// RTF editor for an AlapDoc answer: opens with the given RTF text and, on Rendben, hands the
    /// edited text back in ReturnedFormattedText.
    /// </summary>
    public partial class RtfSzerkeszto : Window
    {
        public Ixnenex.Model.ViewModel viewModel { get; set; }

        public string ReturnedFormattedText { get; private set; }

        public RtfSzerkeszto(string rtf)
        {
            InitializeComponent();
            viewModel = new Model.ViewModel() { FontSize = UserPreferences.BetuMeret };
            DataContext = viewModel;
            // TextRange.Load reads from a stream, so the text is wrapped as UTF-8 bytes, and the
            // range spans the whole document so that the loaded content replaces it.
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(rtf)))
                new TextRange(Szerkeszto.Document.ContentStart, Szerkeszto.Document.ContentEnd).Load(ms, DataFormats.Rtf);
        }

        private void Rendben_Click(object sender, RoutedEventArgs e)
        {
            using (var ms = new MemoryStream())
            {
                new TextRange(Szerkeszto.Document.ContentStart, Szerkeszto.Document.ContentEnd).Save(ms, DataFormats.Rtf);
                // The saved stream is decoded as UTF-8, the same encoding used when loading.
                ReturnedFormattedText = Encoding.UTF8.GetString(ms.ToArray());
            }
            // ReturnedFormattedText is set first, so the caller can read it once this assignment
            // closes the dialog and ShowDialog returns true.
            DialogResult = true;
        }

        private void Megse_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left mouse button to be down, which is the case inside this
            // handler, and lets the title area move the window.
            DragMove();
        }
    }
}
