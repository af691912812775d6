/*
 * Converts between a string and a WPF FlowDocument for bindings: Convert puts every line into one
 * paragraph, and ConvertBack reads back the text of the whole document.
 */
using System;
using System.Windows.Data;
using System.Windows.Documents;

namespace Ixnenex.View
{
    public class StringToFlowDocumentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string text)
            {
                FlowDocument flowDocument = new FlowDocument();
                Paragraph paragraph = new Paragraph();

                // Every line, the last one included, is followed by a LineBreak, so "a" + NewLine
                // + "b" gives Run a, LineBreak, Run b, LineBreak, and an empty string gives one
                // empty Run and a LineBreak.
                foreach (var line in text.Split(new[] { Environment.NewLine }, StringSplitOptions.None))
                {
                    paragraph.Inlines.Add(new Run(line));
                    paragraph.Inlines.Add(new LineBreak());
                }

                flowDocument.Blocks.Add(paragraph);
                return flowDocument;
            }

            return new FlowDocument(); // Üres FlowDocument, ha nincs érvényes szöveg
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is FlowDocument flowDocument)
            {
                TextRange textRange = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
                return textRange.Text;
            }

            // Any value that is not a FlowDocument, null included, gives an empty string.
            return string.Empty;
        }
    }
}
