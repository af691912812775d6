/*
 * Defines an attached RtfText string property that pushes RTF markup into a RichTextBox. When the
 * value changes, the callback loads the markup into the box's entire document. If the value is
 * empty or cannot be parsed, the box gets a blank FlowDocument instead. The callback returns early
 * when the box's Tag is a File_mentes held in _recursionProtection.
 */
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Ixnenex.ViewModel
{
    public class RichTextBoxHelper : DependencyObject
    {
        /// <summary>
        /// Static, so a single list is shared by every box using the property; a box is skipped
        /// while its Tag is in it.
        /// </summary>
        private static List<File_mentes> _recursionProtection = new List<File_mentes>();
        public static string GetRtfText(DependencyObject obj)
        {
            return (string)obj.GetValue(RtfTextProperty);
        }

        public static void SetRtfText(DependencyObject obj, string value)
        {
            // Üres, nem szükséges az adatkötéshez
        }

        // A Dependency Property, amit a binding kezel
        public static readonly DependencyProperty RtfTextProperty =
            DependencyProperty.RegisterAttached(
                "RtfText",
                typeof(string),
                typeof(RichTextBoxHelper),
                new FrameworkPropertyMetadata(
                    "",
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback((obj, e) =>
                    {
                        // The property must be attached only to a RichTextBox, since this cast
                        // throws on any other element.
                        var richTextBox = (RichTextBox)obj;

                        if (richTextBox.Tag != null && _recursionProtection.Contains((File_mentes)richTextBox.Tag))
                        {
                            return; // Megakadályozza a magától változó rekurziót
                        }

                        try {
                            string rtfText = GetRtfText(richTextBox);

                            if (!string.IsNullOrEmpty(rtfText)) {
                                // The range spans the whole document, so Load replaces all
                                // existing content rather than inserting. The string is encoded to
                                // UTF-8 bytes because Load reads from a stream.
                                var documentRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);

                                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(rtfText)))
                                {
                                    documentRange.Load(stream, DataFormats.Rtf);
                                }
                            }
                            else {
                                richTextBox.Document = new FlowDocument();
                            }
                        }
                        catch (Exception)
                        {
                            // A hibás adat nem dobhatona az egészet,
                            richTextBox.Document = new FlowDocument();
                        }
                    })
                )
            );
    }
}
