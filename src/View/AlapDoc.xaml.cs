/*
 * Edits the question-and-answer rows (File_mentes) that belong to the work program identified by
 * DokumentNew.Munkpid and shows them in the Feladatok list from the static AlapDocVM.Items
 * collection. Each edit, check, toggle or focus loss writes the bound row back through a new
 * Context for that call, mostly via SaveData. One toolbar of font, size, color and
 * bold/italic/underline controls acts on the RichTextBox that last had focus, which is held in
 * lastFocusedRichTextBox. The rows can be exported to an Excel sheet and replaced from one, and
 * the labels written on export are the ones parsed on import. MunkaPKitolt_Click and
 * EgyediMi_Keres fill in or derive answers by calling DokuEljarasok methods that they look up by
 * name through reflection.
 */
using OfficeOpenXml;
using OfficeOpenXml.DataValidation;
using OfficeOpenXml.Style;
using Ixnenex.Model;
using Ixnenex.Modszerek;
using Ixnenex.ViewModel;

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;
using MessageBox = System.Windows.MessageBox;

using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;


namespace Ixnenex.View
{
    /// <summary>
    /// Interaction logic for AlapDoc.xaml
    /// </summary>
    public partial class AlapDoc : UserControl
    {
        /// <summary>
        /// The default is false, but the callback runs only when the value changes. Visibility
        /// therefore stays as the markup sets it until IsVisible is first set to true. Setting it
        /// back to false after that collapses the control.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty =
           DependencyProperty.Register("IsVisible", typeof(bool), typeof(AlapDoc),
               new PropertyMetadata(false, OnIsVisibleChanged));
        /// <summary>
        /// This shares its name with the inherited read-only UIElement.IsVisible and hides it. Code
        /// that holds the control through a UIElement reference reads the inherited value, not this
        /// property.
        /// </summary>
        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }
        /// <summary>
        /// True maps to Visible and false to Collapsed, so a hidden control also gives up its
        /// layout space instead of leaving a gap.
        /// </summary>
        private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AlapDoc control)
            {
                control.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// In the shown code this is used only by MI_Click, which gets the web browser window from
        /// it.
        /// </summary>
        private DokumentNew _dokumentNew;
        public Ixnenex.Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// This instance is read only for WindowStilus, which picks the style dictionary. The font
        /// size comes from the static UserPreferences.BetuMeret instead.
        /// </summary>
        private UserPreferences userPrefs = new UserPreferences();
        public AlapDoc()
        {
            // This must run first, because Feladatok, the combos and the other named elements are
            // null until the markup is loaded.
            InitializeComponent();

            _dokumentNew = new DokumentNew();
            AlapDocVM alapDocVM = new AlapDocVM();
            DataContext = alapDocVM;
            // Setting ItemsSource to null first makes the list rebind even when the same
            // collection is assigned again. Every reload in this class repeats this pattern.
            Feladatok.ItemsSource = null;
            Feladatok.ItemsSource = AlapDocVM.Items;

            // The font list is sorted by family name. The default is picked by an exact match on
            // Source.
            cmbFontFamily.ItemsSource = Fonts.SystemFontFamilies.OrderBy(f => f.Source);

            // Állítsa be az alapértelmezett betűtípust:
            var defaultFont = Fonts.SystemFontFamilies.FirstOrDefault(f => f.Source.Equals("Segoe UI"));
            // When neither Segoe UI nor Arial is installed, the fallback query yields null and no
            // font is selected.
            if (defaultFont != null)
            {
                cmbFontFamily.SelectedItem = defaultFont;
            }
            else
            {
                // Opcionális: Ha nem találja a "Segoe UI"-t, válasszon egy másik alapértelmezett betűtípust
                cmbFontFamily.SelectedItem = Fonts.SystemFontFamilies.FirstOrDefault(f => f.Source.Equals("Arial"));
            }

            // Állítsa be a betűméret forrását állandó méretű lépésekkel
            cmbFontSize.ItemsSource = new List<double> { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };

            // Állítsa be az alapértelmezett betűméretet:
            cmbFontSize.SelectedItem = UserPreferences.BetuMeret;

            // The query is lazy. ItemsSource and the ToList below each enumerate it and build
            // separate ColorInfo objects. The index from the second enumeration still points at
            // Black in the combo because both runs use the same name ordering.
            var colorsPropertyInfoList = typeof(Colors).GetProperties()
                .OrderBy(property => property.Name)
                .Select(property => new ColorInfo(property.Name, (Color)property.GetValue(null, null)));

            ColorCmb.ItemsSource = colorsPropertyInfoList;
            var blackPropertyIndex = colorsPropertyInfoList.ToList()
                .FindIndex(c => c.ColorName == "Black");
            // If no color is named Black, FindIndex gives -1 and the combo starts with no
            // selection.
            ColorCmb.SelectedIndex = blackPropertyIndex;
            viewModel = new Ixnenex.Model.ViewModel()
            {
                FontSize = UserPreferences.BetuMeret
            };
            // The file name comes from the user preference: a WindowStilus of X loads
            // /Ixnenex;component/Styles/X.xaml. Clearing MergedDictionaries first drops any
            // dictionaries merged before, so only this style sheet applies to the control.
            var resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);

            // Alapértelmezett stílus törlése
            Resources.MergedDictionaries.Clear();
            // Új stílus hozzáadása
            Resources.MergedDictionaries.Add(resourceDictionary);
        }
        /// <summary>
        /// This runs for each answer box as its row is shown. A stored value that is not RTF is
        /// turned into RTF at size 15 and written to the database at once, so later loads of that
        /// row take the RTF path directly.
        /// </summary>
        private void RichTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            RichTextBox richTextBox = sender as RichTextBox;
            if (richTextBox != null)
            {
                var fileMentes = richTextBox.DataContext as File_mentes;
                if (fileMentes != null)
                {
                    string content = fileMentes.DataResponse;

                    // For example, a stored "hello" is converted and saved, while a value starting
                    // with {\rtf1 is loaded unchanged.
                    if (!IsRtf(content))
                    {
                        // Konvertálja a szöveget RTF formátumba 15-ös méretben
                        content = ConvertPlainTextToRtf(content, 15);

                        // Frissítse az adatbázisban a szöveget RTF formátumra
                        fileMentes.DataResponse = content;

                        // Adatbázis changes
                        SaveChangesToDatabase(fileMentes);
                    }

                    // Töltse be az RTF tartalmat a RichTextBox-ba
                    LoadRtfContentToRichTextBox(richTextBox, content);
                }
            }
        }
        /// <summary>
        /// This replaces the whole document with the parsed RTF. The bytes are produced with
        /// Encoding.Default, the same encoding ConvertPlainTextToRtf uses to turn them into text.
        /// Because the blocks are cleared before Load, a parse error leaves the box without its old
        /// content and shows the error message.
        /// </summary>
        private void LoadRtfContentToRichTextBox(RichTextBox richTextBox, string rtfContent)
        {
            try
            {
                richTextBox.Document.Blocks.Clear(); // Tisztítás, hogy biztos ne legyenek fennmaradó szövegblokkok
                using (var stream = new MemoryStream(Encoding.Default.GetBytes(rtfContent)))
                {
                    var textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                    textRange.Load(stream, DataFormats.Rtf);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Hiba az RTF szöveg betöltése során: " + ex.Message);
            }
        }
        /// <summary>
        /// A RichTextBox that is never shown serves only as a converter. It takes the plain text,
        /// applies the font size to the whole range, and saves that range as RTF. The result's
        /// language tag is then adjusted.
        /// </summary>
        private string ConvertPlainTextToRtf(string plainText, double fontSize = 15)
        {
            RichTextBox richTextBox = new RichTextBox();
            try
            {
                var textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                textRange.Text = plainText;
                textRange.ApplyPropertyValue(TextElement.FontSizeProperty, fontSize);

                using (var ms = new MemoryStream())
                {
                    textRange.Save(ms, DataFormats.Rtf);

                    // Konvertálás a rendszer alapértelmezett kódolásával
                    string rtfText = Encoding.Default.GetString(ms.ToArray());

                    // Az angol "lang1033" nyelvkód cseréje magyarra
                    rtfText = rtfText.Replace("\\lang1033", "\\lang1038");

                    // Ez biztosítja, hogy a dokufájl szabványos részévé teszi a "lang" kódot, ha még nem létezett volna.
                    if (!rtfText.Contains("\\lang"))
                    {
                        rtfText = rtfText.Replace("{\\rtf", "{\\rtf\\lang1038 ");
                    }

                    return rtfText;
                }
            }
            finally
            {
                richTextBox = null; // Töröljük
            }
        }

        /// <summary>
        /// Attaching the row as Modified in a fresh context makes EF update all of its mapped
        /// columns, not only the changed ones. Errors are shown to the user and are not passed to
        /// the caller.
        /// </summary>
        private void SaveChangesToDatabase(File_mentes dataContext)
        {
            try
            {
                using (Context db = new Context(Felvitel_Cegek.Connstring))
                {
                    db.Entry(dataContext).State = System.Data.Entity.EntityState.Modified;
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Hiba az adatbázis frissítése során: " + ex.Message);
            }
        }
        /// <summary>
        /// The check is a prefix test, so "{\rtf1\ansi..." counts as RTF and "hello" does not. The
        /// content must not be null.
        /// </summary>
        private bool IsRtf(string content)
        {
            return content.StartsWith(@"{\rtf");
        }
        /// <summary>
        /// The row bound to the text box is saved when focus leaves it. Exceptions from SaveData,
        /// apart from the validation errors it handles itself, end up here and are shown as a
        /// message.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox textBox = sender as TextBox;
                var fileMentes = (File_mentes)textBox.DataContext;
                if (textBox != null && textBox.DataContext is File_mentes)
                {
                    SaveData(fileMentes);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Hiba az adatbázis frissítése során: " + ex.Message);
            }
        }
        /// <summary>
        /// The format of the new value follows the stored one. A stored value that starts with
        /// {\rtf1 is replaced by the RTF of the whole document, and any other value is replaced by
        /// the document's plain text, so formatting is dropped for rows still stored as plain text.
        /// </summary>
        private void RichTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            RichTextBox richTextBox = sender as RichTextBox;
            if (richTextBox != null && richTextBox.DataContext is File_mentes)
            {
                File_mentes fileMentes = (File_mentes)richTextBox.DataContext;
                TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);

                if (fileMentes.DataResponse != null && fileMentes.DataResponse.StartsWith(@"{\rtf1"))
                {
                    // Mentés RTF formátumban
                    using (MemoryStream stream = new MemoryStream())
                    {
                        textRange.Save(stream, DataFormats.Rtf);
                        fileMentes.DataResponse = Encoding.UTF8.GetString(stream.ToArray());
                    }
                }
                else
                {
                    // Mentés sima szöveg formátumban
                    fileMentes.DataResponse = textRange.Text;
                }

                SaveData(fileMentes);
            }
        }
        /// <summary>
        /// This saves the row bound to the check box. The value written is whatever that row holds
        /// at the time of the click.
        /// </summary>
        private void LatszikChk_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = (CheckBox)sender;
            if (chk != null && chk.DataContext is File_mentes)
            {
                File_mentes fileMentes = (File_mentes)chk.DataContext;
                SaveData(fileMentes);
            }
        }

        /// <summary>
        /// This counts clicks on lastToggleButton only. Between clicks it holds 0, 1 or 2, and it
        /// is reset when another button is clicked.
        /// </summary>
        int clickCount = 0;
        ToggleButton lastToggleButton;
        /// <summary>
        /// It stays false until SaveData has done its one-time fill of the header rows for this
        /// control instance. It also stays false when the Készítette row is missing, so that check
        /// runs again on the next save.
        /// </summary>
        bool csakegyszer = false;
        /// <summary>
        /// Set by rtbEditor_GotFocus and OpenEditorWindow_Click. It is the target of the toolbar,
        /// and it is null until an answer box first gets focus.
        /// </summary>
        private RichTextBox lastFocusedRichTextBox;
        /// <summary>
        /// This holds the last color picked in ColorCmb and is null until a color is chosen.
        /// rtbEditor_SelectionChanged applies it to each new selection.
        /// </summary>
        SolidColorBrush brush;

        /// <summary>
        /// The counter belongs to the control and restarts when a different button is clicked,
        /// so each row's Igen/Nem button starts its true/false/null cycle from the beginning.
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = (ToggleButton)sender;
            if (tb != lastToggleButton)
            {
                clickCount = 0;
                lastToggleButton = tb;
            }
            clickCount++;
            // The state cycles through true, false and null, and the third click resets the count.
            // Four clicks on a freshly chosen button give true, false, null, then true again.
            switch (clickCount)
            {
                case 1:
                    tb.IsChecked = true;
                    break;
                case 2:
                    tb.IsChecked = false;
                    break;
                case 3:
                    tb.IsChecked = null;
                    clickCount = 0;
                    break;
            }

            // The row bound to the button is saved after its state has been set.
            if (tb != null && tb.DataContext is File_mentes)
            {
                File_mentes fileMentes = (File_mentes)tb.DataContext;
                SaveData(fileMentes);
            }
        }
        /// <summary>
        /// This writes one row through a new Context. An Id of 0 inserts it and any other Id
        /// updates it. On the first successful pass per control instance, it also fills the
        /// Készítette and Készült header rows of the current program. A missing Készítette row
        /// shows a message and returns before SaveChanges, so that call writes nothing.
        /// </summary>
        private void SaveData(File_mentes fileMentes)
        {

            using (Context db = new Context(Felvitel_Cegek.Connstring))
            {
                db.Entry(fileMentes).State = fileMentes.Id == 0 ? System.Data.Entity.EntityState.Added : System.Data.Entity.EntityState.Modified;
                try
                {
                    // The block runs once per control instance. It finds the program's Készítette
                    // row and, only when that row's answer is empty, copies the company-level
                    // Könyvvizsgáló Neve answer into it and stamps the Készült row with the
                    // current date text.
                    if (!csakegyszer)
                    {
                        // The first row of the current program whose question contains Készítette
                        // is taken. DataQuestion.Contains is translated to a SQL LIKE match.
                        File_mentes keszitetteSor = db.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid && x.DataQuestion.Contains("Készítette")).FirstOrDefault();
                        if (keszitetteSor == null)
                        {
                            CustomMessageBox.ShowOK("Nincs a munkaprogramban Készítette sor.", "", "Rendben");
                            return;
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(keszitetteSor.DataResponse))
                            {
                                // Company-level data is stored under MunkaProgId -1. If that row
                                // is missing, the null-conditional gives null, and the Készítette
                                // answer is set to null.
                                File_mentes cectol = db.File_mentes.Where(x => x.MunkaProgId == -1 && x.DataQuestion.Contains("Könyvvizsgáló Neve")).FirstOrDefault();
                                keszitetteSor.DataResponse = cectol?.DataResponse;
                                // ContainerFromIndex returns null for items whose container has
                                // not been generated yet. In that case neither TextBox is updated
                                // and the Készült row is left unchanged. The two values go into
                                // the first TextBox inside list items 0 and 1, so this relies on
                                // those items being the Készítette and Készült rows.
                                var listBoxItem = Feladatok.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                                if (listBoxItem != null)
                                {
                                    var textBox = FindVisualChild<TextBox>(listBoxItem);
                                    if (textBox != null)
                                    {
                                        textBox.Text = cectol?.DataResponse;
                                    }
                                    var listBoxItem3 = Feladatok.ItemContainerGenerator.ContainerFromIndex(1) as ListBoxItem;
                                    var textBox2 = FindVisualChild<TextBox>(listBoxItem3);
                                    if (textBox2 != null)
                                    {
                                        // The date text is the current-culture DateTime text with
                                        // spaces removed, cut to its first 10 characters. The same
                                        // text goes into the Készült row below.
                                        textBox2.Text = DateTime.Now.ToString().Replace(" ", "").Substring(0, 10);
                                    }
                                    // Both header rows were loaded through db, so the SaveChanges
                                    // below writes them together with the passed row.
                                    File_mentes keszultSor = db.File_mentes
                                        .Where(x => x.MunkaProgId == DokumentNew.Munkpid && x.DataQuestion.Contains("Készült")).FirstOrDefault();
                                    keszultSor.DataResponse = DateTime.Now.ToString().Replace(" ", "").Substring(0, 10);
                                }
                            }
                        }
                        csakegyszer = true;
                    }

                    // This single call commits the passed row and any header rows changed above.
                    db.SaveChanges();
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException ex)
                {
                    // Validation errors are written to the console only and are not rethrown.
                    // Other exceptions leave the method and reach the caller.
                    foreach (var validationErrors in ex.EntityValidationErrors)
                    {
                        foreach (var validationError in validationErrors.ValidationErrors)
                        {
                            Console.WriteLine("Property: " + validationError.PropertyName + " Error: " + validationError.ErrorMessage);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// This is a depth-first search. A child is tested before its own subtree, and that subtree
        /// is searched before later siblings, so the first match in that order wins. For a Grid
        /// holding [Border holding TextBox A] and then TextBox B, it returns A. It returns null
        /// when nothing matches.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T childAsT = child as T;
                if (childAsT != null)
                {
                    return childAsT;
                }

                T foundChild = FindVisualChild<T>(child);
                if (foundChild != null)
                {
                    return foundChild;
                }
            }

            return null;
        }
        /// <summary>
        /// This brings the toolbar in line with the new selection. GetPropertyValue returns
        /// UnsetValue when the selection mixes values, so a half-bold selection leaves the Bold
        /// button unchecked.
        /// </summary>
        private void rtbEditor_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var currentSelectedRichTextBox = (RichTextBox)sender;

            // BOLD
            object boldValue = currentSelectedRichTextBox.Selection.GetPropertyValue(Inline.FontWeightProperty);
            btnBold.IsChecked = (boldValue != DependencyProperty.UnsetValue) && boldValue.Equals(FontWeights.Bold);

            // Italic
            var italicValue = currentSelectedRichTextBox.Selection.GetPropertyValue(Inline.FontStyleProperty);
            btnItalic.IsChecked = (italicValue != DependencyProperty.UnsetValue) && italicValue.Equals(FontStyles.Italic);

            // Underline
            var underlineValue = currentSelectedRichTextBox.Selection.GetPropertyValue(Inline.TextDecorationsProperty);
            btnUnderline.IsChecked = (underlineValue != DependencyProperty.UnsetValue) && underlineValue.Equals(TextDecorations.Underline);

            // Reapply last selected color to the new selected text
            currentSelectedRichTextBox.Selection.ApplyPropertyValue(Inline.ForegroundProperty, brush);

            // Font family
            object fontFamilyValue = currentSelectedRichTextBox.Selection.GetPropertyValue(Inline.FontFamilyProperty);
            // Setting SelectedItem raises cmbFontFamily_SelectionChanged, which applies the family
            // to the selection of lastFocusedRichTextBox. A mixed selection yields UnsetValue,
            // which matches no font in the list.
            cmbFontFamily.SelectedItem = fontFamilyValue;

            // Font size
            object fontSizeValue = currentSelectedRichTextBox.Selection.GetPropertyValue(Inline.FontSizeProperty);
            // The size is written as text, so a value of 15.0 shows as "15".
            cmbFontSize.Text = fontSizeValue.ToString();
        }

            /// <summary>
            /// Nothing happens until an answer box has had focus, because the target is
            /// lastFocusedRichTextBox and not the box that raised the event.
            /// </summary>
            private void cmbFontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbFontFamily.SelectedItem != null && lastFocusedRichTextBox != null)
                lastFocusedRichTextBox.Selection.ApplyPropertyValue(Inline.FontFamilyProperty, cmbFontFamily.SelectedItem);
        }

        /// <summary>
        /// The typed text is passed to the selection as is. Any exception from applying it is
        /// swallowed by the empty catch, so a value that cannot be applied leaves the text
        /// unchanged.
        /// </summary>
        private void cmbFontSize_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (cmbFontFamily.SelectedItem != null && lastFocusedRichTextBox != null)
                try
                {
                    lastFocusedRichTextBox.Selection.ApplyPropertyValue(Inline.FontSizeProperty, cmbFontSize.Text);
                }
                catch { }
        }

        /// <summary>
        /// This remembers the box so that toolbar actions still reach it after focus moves to a
        /// toolbar control.
        /// </summary>
        private void rtbEditor_GotFocus(object sender, RoutedEventArgs e)
        {
            lastFocusedRichTextBox = sender as RichTextBox;
        }

        /// <summary>
        /// The brush is kept for later selections, and the color is applied to the current
        /// selection at once. A ColorInfo whose HexValue is null changes nothing.
        /// </summary>
        private void ColorCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keep this available for later reuse, when new text will be inserted 
            var currentColor = ColorCmb.SelectedItem as ColorInfo;
            if (currentColor != null)
            {
                if (currentColor.HexValue is null) return;

                // ConvertFromString parses a color text such as #FF0000FF into a Color.
                var selectedColor = (Color)ColorConverter.ConvertFromString(currentColor.HexValue);
                brush = new SolidColorBrush(selectedColor);

                ApplyColorToSelectedText(selectedColor);
            }
        }

        private void ApplyColorToSelectedText(Color color)
        {
            // This uses the RichTextBox that last had focus, or the first one named ValaszTrb in
            // the visual tree when none has had focus yet.
            var richTextBox = lastFocusedRichTextBox ?? FindVisualChild1<RichTextBox>(this, "ValaszTrb");
            if (richTextBox != null)
            {
                var selection = richTextBox.Selection;
                // With an empty selection no text changes. The color is still kept in brush from
                // the caller.
                if (selection.IsEmpty) return;
                var textRange = new TextRange(selection.Start, selection.End);
                textRange.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(color));
            }
        }
        /// <summary>
        /// This uses the same search order as FindVisualChild, but a match must also have the given
        /// Name. The cast to FrameworkElement expects T to derive from it, as RichTextBox does.
        /// </summary>
        private T FindVisualChild1<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T childAsT = child as T;
                if (childAsT != null && ((FrameworkElement)child).Name == childName)
                {
                    return childAsT;
                }

                T foundChild = FindVisualChild1<T>(child, childName);
                if (foundChild != null)
                {
                    return foundChild;
                }
            }

            return null;
        }
        /// <summary>
        /// This replaces the current program's rows with the first worksheet of a chosen xlsx file.
        /// Columns A to D hold question, answer, document type and remark visibility, and the first
        /// row is a header. The rows with Type1 "AR" are kept and are added only when none exist
        /// yet.
        /// </summary>
        private void AdatImport_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.DefaultExt = ".xlsx";
            dialog.Filter = "XLSX Files (*.xlsx)|*.xlsx|All files (*.*)|*.*";

            Nullable<bool> result = dialog.ShowDialog();
            if (result == true)
            {
                try
                {
                    // Opening with FileMode.Open requests read/write access; other processes may
                    // still read. This throws while another program holds the file. It is used
                    // only as an "is the file open" probe before anything is deleted.
                    using (FileStream stream = new FileStream(dialog.FileName, FileMode.Open))
                    {
                        // File
                    }
                }
                catch (Exception)
                {
                    CustomMessageBox.ShowOK("A fájl meg van nyitva. A folytatáshoz kérem, hogy zárja be ezt a fájlt.", "", "Rendben");
                    return;
                }
                // Confirmation is asked only when the program already has rows. Answering No
                // leaves the database untouched.
                using (Context db = new Context(Felvitel_Cegek.Connstring))
                {
                    if (db.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid).Count() > 0)
                    {
                        if (CustomMessageBox.ShowYesNo("Ez a művelet a jelenlegi Munkaprogram felülírásával jár. Biztosan végrehajtja ezt a műveletet?", "", "Igen", "Nem") == MessageBoxResult.No)
                            return;
                    }
                    try
                    {
                        ((MainWindow)Application.Current.MainWindow).KurzorWait();
                        // Each sheet row becomes five fields. The last field, tech, holds the
                        // zero-based index of the data row and is used only for error messages.
                        DataTable dtTable = new DataTable("tet");
                        dtTable.Columns.Add(new DataColumn("DataQuestion", typeof(string)));
                        dtTable.Columns.Add(new DataColumn("DataResponse", typeof(string)));
                        dtTable.Columns.Add(new DataColumn("DocType", typeof(string)));
                        dtTable.Columns.Add(new DataColumn("MegjLatszik", typeof(string)));
                        dtTable.Columns.Add(new DataColumn("tech", typeof(int)));

                        List<ExcelRange> cells = new List<ExcelRange>();
                        // An empty sheet has no Dimension, so reading Rows throws, and the catch
                        // below shows the message.
                        var excelPackage = new ExcelPackage(new FileInfo(dialog.FileName));
                        ExcelWorksheet workSheet = excelPackage.Workbook.Worksheets.First();
                        var dimension = workSheet.Dimension;
                        int rows = dimension.Rows;
                        int cols = dimension.Columns;
                        // Cells are collected row by row, with at most four per row, in row-major
                        // order.
                        for (int row = 1; row <= rows; row++)
                        {
                            for (int col = 1; col <= Math.Min(4, cols); col++) // Limiting to 4 columns
                            {
                                var cell = workSheet.Cells[row, col];
                                cells.Add(cell);
                            }
                        }
                        // Every cell's text and a đ separator are appended to Col. After every
                        // fourth cell, tech is appended and Col is split. For example, cells Név,
                        // x, Szöveges válasz and an empty cell build "Névđxđ Szöveges válaszđđ0",
                        // which splits into Név, x, Szöveges válasz, an empty field and 0. Setting
                        // i to 0 and then incrementing it restarts the count at 1.
                        int i = 1;
                        int tech = 0;
                        string Col = "";
                        // With four columns per row, skipping the first four cells drops the
                        // header row.
                        foreach (ExcelRange row in cells.Skip(4))
                        {
                            Col += row != null ? row.Text + "đ" : "đ";
                            if (i % 4 == 0)
                            {
                                i = 0;
                                Col += tech.ToString();

                                string[] row2 = Col.Split('đ');
                                dtTable.Rows.Add(row2);


                                i = 0;
                                Col = "";
                                tech++;
                            }
                            i++;
                        }

                        // Rows with an empty question are removed. Going from the last index down
                        // keeps the indexes of rows not yet visited valid while rows are deleted.
                        for (int ii = dtTable.Rows.Count - 1; ii >= 0; ii--)
                        {
                            DataRow dr = dtTable.Rows[ii];
                            if (dr["DataQuestion"].ToString() == "")
                            {
                                dr.Delete();
                            }
                        }
                        dtTable.AcceptChanges();
                        // A row with no document type only produces a message, and the import
                        // continues. The message shows tech plus 2, which is the sheet row: tech 3
                        // is sheet row 5, because tech 0 is the first data row under the header.
                        for (int ii = dtTable.Rows.Count - 1; ii >= 0; ii--)
                        {
                            DataRow dr = dtTable.Rows[ii];
                            if (dr["DocType"].ToString().Trim() == "")
                            {
                                int tsor = int.Parse(dr["tech"].ToString());
                                ((MainWindow)Application.Current.MainWindow).KurzorNull();
                                CustomMessageBox.ShowOK(($"Nincs megadva a Dokumentum típus a következő sorban: " + (tsor + 2).ToString()), "", "Rendben");
                            }
                        }
                        // The stored rows are replaced only when more than one row is left after
                        // filtering. With one row or none, only the list is reloaded.
                        if (dtTable.Rows.Count > 1)
                        {
                            // All of the program's rows are removed except those with Type1 "AR",
                            // so existing header answers survive an import.
                            db.File_mentes.RemoveRange(db.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid && x.Type1 != "AR").ToList());
                            // The document type comes from case-sensitive substring tests in this
                            // order: válasz gives 1, kérdés gives 2, Cím gives 3, Fejléc gives 4
                            // and anything else gives 5. So Szöveges válasz is 1 and Eldöntendő
                            // kérdés is 2. MI-Válasz has a capital V, fails the first test and
                            // becomes 5. The visibility flag is true for a non-empty text without
                            // "nem", so Megjegyzés látszik is true and Megjegyzés nem látszik is
                            // false.
                            List<File_mentes> lst = dtTable.AsEnumerable().Select(a => new File_mentes
                            {
                                MunkaProgId = DokumentNew.Munkpid,
                                Path = DokumentNew.file_Name,
                                DataQuestion = a.Field<string>("DataQuestion").ToString().Trim(),
                                DataResponse = !string.IsNullOrEmpty(a.Field<string>("DataResponse").ToString().Trim()) ? a.Field<string>("DataResponse").ToString().Trim() : "",
                                DocType = a.Field<string>("DocType").ToString().Contains("válasz") ? 1 : a.Field<string>("DocType").ToString().Contains("kérdés") ? 2 : a.Field<string>("DocType").ToString().Contains("Cím") ? 3 : a.Field<string>("DocType").ToString().Contains("Fejléc") ? 4 : 5,//AI
                                MegjLatszik = !string.IsNullOrEmpty(a.Field<string>("MegjLatszik").ToString().Trim()) && !a.Field<string>("MegjLatszik").ToString().Contains("nem") ? true : false
                            }).ToList();
                            // The four header rows are added only when the program has no "AR"
                            // row. They are the rows that SaveData finds through its Készítette
                            // and Készült lookups.
                            if (db.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid && x.Type1 == "AR").FirstOrDefault() == null)
                            {
                                List<File_mentes> filef = new List<File_mentes>
                            {
                                new File_mentes{MunkaProgId = DokumentNew.Munkpid, Path = DokumentNew.file_Name, DocType = 4,DataQuestion ="Készítette:", Type1 = "AR"},
                                new File_mentes{MunkaProgId = DokumentNew.Munkpid, Path = DokumentNew.file_Name, DocType = 4,DataQuestion ="Készült:", Type1 = "AR"},
                                new File_mentes{MunkaProgId = DokumentNew.Munkpid, Path = DokumentNew.file_Name, DocType = 4,DataQuestion ="Ellenőrizte:", Type1 = "AR"},
                                new File_mentes{MunkaProgId = DokumentNew.Munkpid, Path = DokumentNew.file_Name, DocType = 4,DataQuestion ="Ellenőrizve:", Type1 = "AR"}
                            };
                                db.File_mentes.AddRange(filef);
                            }
                            db.File_mentes.AddRange(lst);

                            // Removals and additions are committed by one SaveChanges call, which
                            // EF runs as one transaction.
                            db.SaveChanges();
                        }
                        // The list is reloaded from the database, including the "AR" rows, so it
                        // shows exactly what was stored.
                        AlapDocVMItemsUpdate();
                        ((MainWindow)Application.Current.MainWindow).KurzorNull();
                    }
                    catch (Exception ex)
                    {
                        ((MainWindow)Application.Current.MainWindow).KurzorNull();
                        CustomMessageBox.ShowOK("A következő probléma lépett fel: " + ex.Message, "", "Rendben");
                    }
                    finally
                    {
                        ((MainWindow)Application.Current.MainWindow).KurzorNull();
                    }
                }
            }
        }
        /// <summary>
        /// egyedi_hivas is set to true by EgyediMi_Keres and to false at the start of the Kornyezet
        /// branch of MunkaPKitolt_Click. Both of them set datum_feltetel, and MI_Click sets miIndex
        /// to the Id of the clicked row.
        /// </summary>
        public static bool egyedi_hivas = false;
        public static string datum_feltetel = "";
        public static int miIndex = 0;

        /// <summary>
        /// The static Items collection is refilled in place with every row of the current program,
        /// and the list is then rebound.
        /// </summary>
        private void AlapDocVMItemsUpdate()
        {
            using (Context db = new Context(Felvitel_Cegek.Connstring))
            {
                AlapDocVM.Items.Clear();
                foreach (var item in db.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid).ToList())
                {
                    AlapDocVM.Items.Add(item);
                }

                Feladatok.ItemsSource = null;
                Feladatok.ItemsSource = AlapDocVM.Items;
            }
        }
        /// <summary>
        /// This writes the rows currently in AlapDocVM.Items, in their list order, to a new
        /// workbook whose sheet is named after DokumentNew.file_Name. The texts in columns C and D
        /// are the ones the import parses back into DocType and MegjLatszik. The file is then
        /// opened.
        /// </summary>
        private void AdatExport_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            dialog.Title = "Excel File mentése";
            dialog.FileName = "Munkaprogram";
            Nullable<bool> result = dialog.ShowDialog();
            if (result == true)
            {
                ExcelPackage pck = new ExcelPackage();
                var worksheet = pck.Workbook.Worksheets.Add(DokumentNew.file_Name);
                worksheet.DefaultRowHeight = 12.75;
                worksheet.Row(1).Height = 20;
                worksheet.Row(1).Style.Font.Bold = true;
                worksheet.Row(1).Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                worksheet.Cells[1, 1].Value = "Kérdés";
                worksheet.Cells[1, 2].Value = "Válasz";
                worksheet.Cells[1, 3].Value = "DokumentumTípusa";
                worksheet.Cells[1, 4].Value = "Megjegyzés(Látszik?)";
                // Data starts on row 2 under the header, and i ends one past the last data row.
                int i = 2;
                foreach (var item in Ixnenex.ViewModel.AlapDocVM.Items)
                {
                    worksheet.Cells[i, 1].Value = item.DataQuestion;
                    // RTF answers are exported as their plain text, and other answers as stored.
                    worksheet.Cells[i, 2].Value = item.DataResponse != null && item.DataResponse.StartsWith(@"{\rtf") ? GetPlainTextFromRtf(item.DataResponse) : item.DataResponse;
                    if (item.DocType == 1) { worksheet.Cells[i, 3].Value = "Szöveges válasz"; }
                    if (item.DocType == 2) { worksheet.Cells[i, 3].Value = "Eldöntendő kérdés"; }
                    if (item.DocType == 3) { worksheet.Cells[i, 3].Value = "Címsor"; }
                    if (item.DocType == 4) { worksheet.Cells[i, 3].Value = "Fejléc"; }
                    if (item.DocType == 5) { worksheet.Cells[i, 3].Value = "MI-Válasz"; }
                    // Column D is filled only for DocType 2 rows. Other rows leave it empty, which
                    // the import reads as false.
                    if (item.DocType == 2)
                    {
                        if (item.MegjLatszik == true) { worksheet.Cells[i, 4].Value = "Megjegyzés látszik"; } else { worksheet.Cells[i, 4].Value = "Megjegyzés nem látszik"; }
                    }
                    i++;
                }
                // Legördülő listák a típus és a megjegyzés oszlopokhoz
                List<string> valueListForC = new List<string> { "Eldöntendő kérdés", "Szöveges válasz", "Címsor", "Fejléc", "MI-Válasz" };
                // The dropdown ranges reach row i. With three items, rows 2 to 4 hold data, i is 5
                // and the range is C2:C5.
                var c2v2 = worksheet.Cells["C2:C" + i.ToString()].DataValidation.AddListDataValidation();
                c2v2.Formula.ExcelFormula = "\"" + string.Join(",", valueListForC) + "\"";
                List<string> valueListForD = new List<string> { "Megjegyzés látszik", "Megjegyzés nem látszik" };
                var c3v2 = worksheet.Cells["D2:D" + i.ToString()].DataValidation.AddListDataValidation();
                c3v2.Formula.ExcelFormula = "\"" + string.Join(",", valueListForD) + "\"";
                worksheet.Cells["A2:A" + i.ToString()].Style.WrapText = true;
                worksheet.Column(1).Width = 82;
                worksheet.Column(2).Width = 28;
                worksheet.Column(3).Width = 18;
                worksheet.Column(4).Width = 18;
                var fileName = dialog.FileName;
                try
                {
                    // Any existing file is deleted first, and the bytes are then written to a new
                    // file. A write error is shown, and the method continues.
                    if (File.Exists(fileName))
                        File.Delete(fileName);

                    File.Create(fileName).Close();
                    File.WriteAllBytes(fileName, pck.GetAsByteArray());
                }
                catch (Exception ex)
                {
                    CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                }
                pck.Dispose();
                // Process.Start on a file path opens the file with the application associated with
                // its extension.
                Process.Start(dialog.FileName);
            }
        }

        /// <summary>
        /// A Windows Forms RichTextBox parses the RTF, and its Text property gives the content
        /// without formatting.
        /// </summary>
        public static string GetPlainTextFromRtf(string rtfText)
        {
            var rtb = new System.Windows.Forms.RichTextBox();
            rtb.Rtf = rtfText;
            return rtb.Text;
        }


        /// <summary>
        /// This looks up a public method of DokuEljarasok by name and calls it as static with the
        /// given arguments. It returns null when the name is not found. It also returns null when
        /// the lookup or the call throws, or when the result is not a string, because those
        /// exceptions are caught and logged.
        /// </summary>
        static string ExecuteProcedureByName(string procedureName, object[] parameters)
        {
            try
            {
                MethodInfo procedureInfo = typeof(DokuEljarasok).GetMethod(procedureName);
                if (procedureInfo != null)
                {
                    return (string)procedureInfo.Invoke(null, parameters);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Hiba történt az eljárás végrehajtása közben: " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// This works the same way as ExecuteProcedureByName, but it expects the called method to
        /// return a StringBuilder.
        /// </summary>
        static StringBuilder ExecuteProcedureByName_StringBuilder(string procedureName, object[] parameters)
        {
            try
            {
                MethodInfo procedureInfo = typeof(DokuEljarasok).GetMethod(procedureName);
                if (procedureInfo != null)
                {
                    return (StringBuilder)procedureInfo.Invoke(null, parameters);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Hiba történt az eljárás végrehajtása közben: " + ex.Message);
                return null;
            }
        }
        private RtfToDocxConverter _documentGenerator_x;
        /// <summary>
        /// The branch depends on DokumentNew.Eljaras. Elfogadas fills company facts into matching
        /// rows of section 1.1. Kornyezet builds a docx from several DokuEljarasok results. Any
        /// other procedure only turns the text answers of yes/no rows into IgenValasz.
        /// </summary>
        private void MunkaPKitolt_Click(object sender, RoutedEventArgs e)
        {
            if (DokumentNew.Eljaras.Contains("Elfogadas"))
            {


                using (Context db = new Context(Felvitel_Cegek.Connstring))
                {
                    // Company data under MunkaProgId -1 must exist, because the Masol procedures
                    // take their values from it.
                    if (db.Database.SqlQuery<int>("SELECT Count(Id) FROM File_mentes where MunkaProgId = -1").FirstOrDefault() < 1)
                    {
                        CustomMessageBox.ShowOK("Először kérem, hogy a cégkivonatot mentse el. Kattintson a MesterségesIntelligencia gombra, majd az e-cégjegyzék gombra, keresse ki a céget majd mentse a cégkivonat adatait.", "", "Rendben");
                        return;
                    }

                    // Only rows whose Path contains 1.1 are processed.
                    foreach (var item in AlapDocVM.Items.Where(x => x.Path.Contains("1.1")))
                    {
                        if (item.DocType == 2)
                        {
                            // "Igen" or any text containing + gives true. "nem" or any text
                            // containing - gives false. A text matching neither leaves IgenValasz
                            // unchanged. The yes test runs first, so a text matching both gives
                            // true.
                            if (item.DataResponse.ToLower().Contains("igen") || item.DataResponse.Contains("+"))
                            {
                                item.IgenValasz = true;
                            }
                            else if (item.DataResponse.ToLower().Contains("nem") || item.DataResponse.Contains("-"))
                            {
                                item.IgenValasz = false;
                            }
                            db.Entry(item).State = System.Data.Entity.EntityState.Modified;
                        }
                        Dictionary<string[], string> dictionary = new Dictionary<string[], string>(new ArrayEqualityComparer());
                        dictionary.Add(new string[] { "Cég neve", "Cégnév", "Cég megnevezés", "A vállalkozás neve" }, @"Másol:A cég elnevezése");
                        dictionary.Add(new string[] { "Működési formája" }, @"Másol:Cégforma");
                        dictionary.Add(new string[] { "Cég székhelye", "Székhely" }, @"Másol:A cég székhelye");
                        dictionary.Add(new string[] { "Tulajdonosok", "A vállalkozás tulajdonosai", "A cég tulajdonosai" }, @"Másol:A tag(ok) adatai");
                        dictionary.Add(new string[] { "Ügyfél legfőbb tevékenységi körei, iparága", "tevékenységi kör", "fő tevékenységi kör", "fő tevékenységi köre" }, @"Másol:Főtevékenység");
                        dictionary.Add(new string[] { "Könyvvizsgálatért személyében felelős könyvvizsgáló neve és beosztása" }, @"Másol:Könyvvizsgáló Neve");
                        // Colons are removed and the rest must equal one of the listed questions
                        // exactly, so "Cég neve:" matches "Cég neve".
                        string expression = item.DataQuestion.Replace(":", "");
                        string procedureName = GetProcedureNameByExpression(dictionary, expression);
                        if (procedureName != null)
                        {
                            // The part before the colon becomes the method name and the rest
                            // becomes its only argument. "Másol:A cég székhelye" calls Masol with
                            // "A cég székhelye".
                            string mitakar = RemoveDiacritics(procedureName.Substring(0, procedureName.IndexOf(':')));
                            object[] parameters = new object[] { procedureName.Substring(procedureName.IndexOf(':') + 1) };
                            string meghivas = ExecuteProcedureByName(mitakar, parameters);
                            if (!string.IsNullOrEmpty(meghivas))
                            {
                                string megjegyzes = "";
                                // The đ-separated result is joined into lines and empty parts are
                                // dropped. "EgyđKettőđ" becomes "Egy \r\nKettő \r\n", and the
                                // trimming below turns it into "Egy \r\nKettő ", keeping the
                                // trailing space.
                                foreach (string sor in meghivas.Split('đ').ToList())
                                {
                                    if (!string.IsNullOrEmpty(sor))
                                        megjegyzes += sor + " \r\n";
                                }
                                // Only text rows get the new answer. Yes/no rows are still marked
                                // Modified, which saves their IgenValasz.
                                if (item.DocType == 1)
                                {
                                    while (megjegyzes.EndsWith("\r\n") || megjegyzes.EndsWith("\n") || megjegyzes.EndsWith("\r"))
                                    {
                                        if (megjegyzes.EndsWith("\r\n"))
                                        {
                                            megjegyzes = megjegyzes.Substring(0, megjegyzes.Length - 2); // Remove the trailing carriage return and newline characters
                                        }
                                        else if (megjegyzes.EndsWith("\n") || megjegyzes.EndsWith("\r"))
                                        {
                                            megjegyzes = megjegyzes.Substring(0, megjegyzes.Length - 1); // Remove the trailing newline or carriage return character
                                        }
                                    }
                                    item.DataResponse = megjegyzes;
                                }
                                db.Entry(item).State = System.Data.Entity.EntityState.Modified;
                            }
                        }
                    }
                    db.SaveChanges();
                    Feladatok.ItemsSource = null;
                    Feladatok.ItemsSource = AlapDocVM.Items;
                }

            }
            else if (DokumentNew.Eljaras.Contains("Kornyezet"))
            {
                // Each of the four procedures is called through EgyediMi, and their texts are
                // combined. Then the Mutato_szamok result is added, and the whole text is passed
                // to RtfToDocxConverter to write a docx file that the user names. egyedi_hivas is
                // set to false here, while EgyediMi_Keres sets it to true.
                StringBuilder combinedContent = new StringBuilder();
                int figyelembevettHonap = 0;
                DokuEljarasok.clipboardContent.Clear();
                egyedi_hivas = false;
                List<string> eljarasok = new List<string>
                {
                    "Fobevetel",
                    "Fontosvevok",
                    "Szezonalitas",
                    "Lefedettseg"
                };
                using (Context db = new Context(Felvitel_Cegek.Connstring))
                {
                    // In LIKE, each _ matches any single character, so these patterns match the
                    // question text whatever character stands in those places.
                    string idoszakSzoveg = db.Database.SqlQuery<string>("SELECT DataResponse FROM File_mentes where MunkaProgId = -1 and DataQuestion Like 'Figyelembe vett id_szak'").FirstOrDefault();
                    if (string.IsNullOrEmpty(idoszakSzoveg))
                    {
                        idoszakSzoveg = db.Database.SqlQuery<string>("SELECT DataResponse FROM File_mentes where MunkaProgId = -1 and DataQuestion Like 'Figyelembe vett id_szak (el_zetes)'").FirstOrDefault();
                        // The preliminary text is used only when the first one is empty. Only that
                        // fallback is checked for length, and a missing fallback stops with a
                        // message.
                        if (idoszakSzoveg != null)
                        {
                            if (string.IsNullOrEmpty(idoszakSzoveg) || idoszakSzoveg.Length < 11)
                            {
                                CustomMessageBox.ShowOK("Nem tudom megállapítani a figyelembevehető időszak végét.", "", "Rendben");
                                return;
                            }
                        }
                        else
                        {
                            CustomMessageBox.ShowOK("Az előzetes lényegességet meg kell határoznia a folytatáshoz.", "", "Rendben");
                            return;
                        }
                    }
                    // This takes the end date of the period. A text shaped "yyyy.MM.dd. -
                    // yyyy.MM.dd." becomes "yyyy.MM.dd-yyyy.MM.dd." once spaces are removed and
                    // ".-" is replaced. The 10 characters from index 11 are the second date, and
                    // the dots then become dashes, giving "yyyy-MM-dd".
                    datum_feltetel = idoszakSzoveg.Replace(" ", "");
                    datum_feltetel = datum_feltetel.Replace(".-", "-");
                    datum_feltetel = datum_feltetel.Substring(11, 10);
                    datum_feltetel = datum_feltetel.Replace(".", "-");
                    // The number of saved balance rows with code Msor_e133 chooses the argument
                    // below: 4 selects teljes_ev, and any other count selects tort_ev.
                    figyelembevettHonap = db.Database.SqlQuery<int>("SELECT Count([MEvszam]) FROM MentettMerleg where MMerlegkod = 'Msor_e133'").FirstOrDefault();
                }
                foreach (var item in eljarasok)
                {
                    object[] parameters = { item };
                    // A null result appends an empty line, so a failed procedure does not stop the
                    // document from being built.
                    combinedContent.AppendLine(ExecuteProcedureByName_StringBuilder("EgyediMi", parameters)?.ToString());
                    DokuEljarasok.clipboardContent.Clear();
                }
                combinedContent.AppendLine("\n");
                object[] mutatoszamok;
                if (figyelembevettHonap == 4)
                {
                    mutatoszamok = new object[] { "teljes_ev" };
                }
                else
                {
                    mutatoszamok = new object[] { "tort_ev" };
                }
                // This method returns null for an unknown name or a failing call, and the empty
                // check below then stops.
                string mtszam = ExecuteProcedureByName_StringBuilder("Mutato_szamok", mutatoszamok)?.ToString();
                if (string.IsNullOrEmpty(mtszam)) { return; }
                combinedContent.AppendLine(mtszam);
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = "docx files (*.docx)|*.docx|All files (*.*)|*.*";
                dialog.Title = "File neve";
                dialog.FileName = "Adatok a kockázat elemzéshez";
                Nullable<bool> result = dialog.ShowDialog();
                if (result == true)
                {
                    // The lock probe runs only for an existing file, because opening a new name
                    // with FileMode.Open would throw anyway.
                    if (File.Exists(dialog.FileName))
                    {
                        try
                        {
                            using (FileStream stream = new FileStream(dialog.FileName, FileMode.Open))
                            {
                                // File
                            }
                        }
                        catch (Exception)
                        {
                            CustomMessageBox.ShowOK("A fájl meg van nyitva. A folytatáshoz kérem, hogy zárja be ezt a fájlt.", "", "Rendben");
                            return;
                        }
                    }
                    using (Context db = new Context(Felvitel_Cegek.Connstring))
                    {
                        // The converter writes the docx to the chosen path, and the text it
                        // returns is shown to the user.
                        _documentGenerator_x = new RtfToDocxConverter(db);
                        CustomMessageBox.ShowOK(_documentGenerator_x.CreateFormattedDocxFromStringBuilder(combinedContent, dialog.FileName), "", "Értem");
                    }
                }
            }
            else
            {
                // Only the yes/no rows of the current program are updated. Other rows are left
                // alone.
                using (Context db = new Context(Felvitel_Cegek.Connstring))
                {
                    foreach (var item in AlapDocVM.Items.Where(x => x.MunkaProgId == DokumentNew.Munkpid))
                    {
                        if (item.DocType == 2)
                        {
                            if (item.DataResponse.ToLower().Contains("igen") || item.DataResponse.Contains("+"))
                            {
                                item.IgenValasz = true;
                            }
                            else if (item.DataResponse.ToLower().Contains("nem") || item.DataResponse.Contains("-"))
                            {
                                item.IgenValasz = false;
                            }
                            db.Entry(item).State = System.Data.Entity.EntityState.Modified;
                        }
                    }
                    db.SaveChanges();
                    Feladatok.ItemsSource = null;
                    Feladatok.ItemsSource = AlapDocVM.Items;
                }
            }
        }

        /// <summary>
        /// This returns the value of the first key array that contains the expression as an exact,
        /// case-sensitive element, or null when none matches.
        /// </summary>
        public static string GetProcedureNameByExpression(Dictionary<string[], string> dictionary, string expression)
        {
            foreach (var kvp in dictionary)
            {
                if (kvp.Key.Contains(expression))
                {
                    return kvp.Value;
                }
            }
            return null;
        }
        /// <summary>
        /// FormD splits each accented letter into its base letter and combining marks, and the
        /// marks are dropped. The text is then recomposed and its first letter is upper-cased. So
        /// "Másol" becomes "Masol" and "ő" becomes "o", while an empty text stays empty.
        /// </summary>
        private static string RemoveDiacritics(string text)
        {
            string normalizedString = text.Normalize(NormalizationForm.FormD);
            StringBuilder stringBuilder = new StringBuilder(normalizedString.Length);

            for (int i = 0; i < normalizedString.Length; i++)
            {
                char c = normalizedString[i];
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    stringBuilder.Append(c);
                }
            }

            string withoutDiacritics = stringBuilder.ToString().Normalize(NormalizationForm.FormC);

            // Az első betű nagybetűssé alakítása
            if (!string.IsNullOrEmpty(withoutDiacritics))
            {
                withoutDiacritics = char.ToUpper(withoutDiacritics[0]) + withoutDiacritics.Substring(1);
            }

            return withoutDiacritics;
        }
        /// <summary>
        /// This stores the clicked row's Id in miIndex, runs its procedure, brings the web browser
        /// window to the front, and then reloads the list so that changed rows are shown.
        /// </summary>
        private void MI_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton tb = (ToggleButton)sender;
            if (tb != null && tb.DataContext is File_mentes)
            {
                File_mentes fileMentes = (File_mentes)tb.DataContext;
                miIndex = fileMentes.Id;
                EgyediMi_Keres(fileMentes.DataQuestion);
                var _webBrowser = _dokumentNew.GetOrCreateWebBrowser();
                if (_webBrowser != null)
                {
                    _webBrowser.Activate();
                    _webBrowser.Focus();
                }
                AlapDocVMItemsUpdate();
            }
        }
        /// <summary>
        /// This sets egyedi_hivas and datum_feltetel the same way as the Kornyezet branch. It then
        /// calls the EgyediMi procedure matched to the question and ignores the returned
        /// StringBuilder. A question with no match does nothing beyond setting those two fields.
        /// </summary>
        public static void EgyediMi_Keres(string DataQuestion)
        {
            egyedi_hivas = true;
            using (Context db = new Context(Felvitel_Cegek.Connstring))
            {
                string idoszakSzoveg = db.Database.SqlQuery<string>("SELECT DataResponse FROM File_mentes where MunkaProgId = -1 and DataQuestion Like 'Figyelembe vett id_szak'").FirstOrDefault();
                if (string.IsNullOrEmpty(idoszakSzoveg))
                {
                    idoszakSzoveg = db.Database.SqlQuery<string>("SELECT DataResponse FROM File_mentes where MunkaProgId = -1 and DataQuestion Like 'Figyelembe vett id_szak (el_zetes)'").FirstOrDefault();
                    if (idoszakSzoveg != null)
                    {
                        if (string.IsNullOrEmpty(idoszakSzoveg) || idoszakSzoveg.Length < 11)
                        {
                            CustomMessageBox.ShowOK("Nem tudom megállapítani a figyelembevehető időszak végét.", "", "Rendben");
                            return;
                        }
                    }
                    else
                    {
                        CustomMessageBox.ShowOK("Az előzetes lényegességet meg kell határoznia a folytatáshoz.", "", "Rendben");
                        return;
                    }
                }
                datum_feltetel = idoszakSzoveg.Replace(" ", "");
                datum_feltetel = datum_feltetel.Replace(".-", "-");
                datum_feltetel = datum_feltetel.Substring(11, 10);
                datum_feltetel = datum_feltetel.Replace(".", "-");
                Dictionary<string[], string> dictionary = new Dictionary<string[], string>(new ArrayEqualityComparer());
                dictionary.Add(new string[] { "A legfontosabb vevők (rangsorban az első 10%)", "A legfontosabb vevők", "Főbb vevők", "Nagyobb vevők" }, @"EgyediMi:Fontosvevok");
                dictionary.Add(new string[] { "Az ágazati tényezők és a legjelentősebb bevételi források (termékek / szolgáltatások) milyen kockázati tényezőket hordoznak?", "A fő bevételi források" }, @"EgyediMi:Fobevetel");
                dictionary.Add(new string[] { "A földrajzi lefedettség", "Földrajzi lefedettség" }, @"EgyediMi:Lefedettseg");
                dictionary.Add(new string[] { "Szezonalitás", "A vállalkozás bevételeinek szezonalitása" }, @"EgyediMi:Szezonalitas");
                dictionary.Add(new string[] { "Finanszírozás", "A vállalkozás Finanszírozása" }, @"EgyediMi:Finanszirozas");
                dictionary.Add(new string[] { "Befektetés", "A vállalkozás befektetései", "Befektetések"}, @"EgyediMi:Befektetés");
                string expression = DataQuestion.Replace(":", "");
                string procedureName = GetProcedureNameByExpression(dictionary, expression);
                if (procedureName != null)
                {
                    // Only the part before the colon goes through RemoveDiacritics. The argument
                    // is passed as written, so "Befektetés" keeps its accent.
                    string mitakar = RemoveDiacritics(procedureName.Substring(0, procedureName.IndexOf(':')));
                    object[] parameters = new object[] { procedureName.Substring(procedureName.IndexOf(':') + 1) };
                    ExecuteProcedureByName_StringBuilder(mitakar, parameters);
                }
            }
        }
        /// <summary>
        /// This opens the RTF of an answer box in a modal editor. If the editor returns true, its
        /// text replaces the box content. The box content is then saved as RTF whether or not the
        /// editor was accepted.
        /// </summary>
        private void OpenEditorWindow_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                // The box is found by layout: the button's StackPanel sits in a Grid whose second
                // child must be the RichTextBox. A different layout makes these casts throw.
                var grid = (Grid)((StackPanel)button.Parent).Parent;
                lastFocusedRichTextBox = (RichTextBox)grid.Children[1];
            }

            // Szöveg lekérése RTF formátumban
            TextRange textRange = new TextRange(lastFocusedRichTextBox.Document.ContentStart, lastFocusedRichTextBox.Document.ContentEnd);
            using (var ms = new MemoryStream())
            {
                textRange.Save(ms, DataFormats.Rtf);
                var editorWindow = new RtfSzerkeszto(Encoding.UTF8.GetString(ms.ToArray()));
                editorWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                // On cancel the box keeps its content, and the save below still runs.
                if (editorWindow.ShowDialog() == true)
                {
                    // Kijelölt szöveg eltávolítása
                    lastFocusedRichTextBox.Document.Blocks.Clear();

                    // A visszaadott szöveget visszaillesztjük a RichTextBox-ba
                    using (var ms2 = new MemoryStream(Encoding.UTF8.GetBytes(editorWindow.ReturnedFormattedText)))
                    {
                        TextRange tr = new TextRange(lastFocusedRichTextBox.Document.ContentStart, lastFocusedRichTextBox.Document.ContentEnd);
                        tr.Load(ms2, DataFormats.Rtf);
                    }
                }
            }
            // Unlike RichTextBox_LostFocus, this always stores RTF, even for a row that held plain
            // text.
            if (lastFocusedRichTextBox != null && lastFocusedRichTextBox.DataContext is File_mentes)
            {
                File_mentes fileMentes = (File_mentes)lastFocusedRichTextBox.DataContext;
                TextRange textRange2 = new TextRange(lastFocusedRichTextBox.Document.ContentStart, lastFocusedRichTextBox.Document.ContentEnd);
                // Mentés RTF formátumban
                using (MemoryStream stream = new MemoryStream())
                {
                    textRange2.Save(stream, DataFormats.Rtf);
                    fileMentes.DataResponse = Encoding.UTF8.GetString(stream.ToArray());
                }
                SaveData(fileMentes);
            }
        }
        /// <summary>
        /// This generates a docx of the current program at the chosen path, and the returned text
        /// is shown as a message.
        /// </summary>
        private void Nyomtat_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "docx files (*.docx)|*.docx|All files (*.*)|*.*";
            dialog.Title = "File neve";
            dialog.FileName = "Munkaprogram";
            Nullable<bool> result = dialog.ShowDialog();
            if (result == true)
            {
                using (Context db = new Context(Felvitel_Cegek.Connstring))
                {
                    _documentGenerator = new RtfToDocxConverter(db);
                    CustomMessageBox.ShowOK(_documentGenerator.GenerateDocument(DokumentNew.Munkpid, dialog.FileName), "", "Értem");
                }
            }
        }

        /// <summary>
        /// It is true only during command.Execute in cmdExecute, so code that reacts to the change
        /// can tell a toolbar command from user typing.
        /// </summary>
        private bool _cmdIsRun;
        public bool cmdIsRun => _cmdIsRun;
        private RtfToDocxConverter _documentGenerator;
        public void cmdExecute(RoutedUICommand command, object par = null)
        {
            // The command targets the last focused answer box, or the first ValaszTrb found.
            // _cmdIsRun is true only while it executes.
            var richTextBox = lastFocusedRichTextBox ?? FindVisualChild1<RichTextBox>(this, "ValaszTrb");
            if (richTextBox != null)
            {
                _cmdIsRun = true;
                command.Execute(par, richTextBox);
                _cmdIsRun = false;
            }
        }

        /// <summary>
        /// Focus goes back to the target box, which also raises GotFocus and sets
        /// lastFocusedRichTextBox again. The toggle then runs on that box's selection.
        /// </summary>
        private void BoldButton_Click(object sender, RoutedEventArgs e)
        {
            var richTextBox = lastFocusedRichTextBox ?? FindVisualChild1<RichTextBox>(this, "ValaszTrb");
            if (richTextBox != null)
            {
                richTextBox.Focus();
                cmdExecute(EditingCommands.ToggleBold);
            }
        }

        /// <summary>
        /// This follows the same steps as BoldButton_Click, with the italic toggle.
        /// </summary>
        private void ItalicButton_Click(object sender, RoutedEventArgs e)
        {
            var richTextBox = lastFocusedRichTextBox ?? FindVisualChild1<RichTextBox>(this, "ValaszTrb");
            if (richTextBox != null)
            {
                richTextBox.Focus();
                cmdExecute(EditingCommands.ToggleItalic);
            }
        }

        /// <summary>
        /// This follows the same steps as BoldButton_Click, with the underline toggle.
        /// </summary>
        private void UnderlineButton_Click(object sender, RoutedEventArgs e)
        {
            var richTextBox = lastFocusedRichTextBox ?? FindVisualChild1<RichTextBox>(this, "ValaszTrb");
            if (richTextBox != null)
            {
                richTextBox.Focus();
                cmdExecute(EditingCommands.ToggleUnderline);
            }
        }
    }
}
