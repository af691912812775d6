/*
 * Prints a FlowDocument through the print dialog without changing the document on screen. The
 * content is copied as XAML into a fresh FlowDocument, and only that copy gets the page size,
 * padding and single-column width taken from the chosen printer's imageable area before its
 * paginator is written to the XPS writer. When the dialog is cancelled nothing is printed.
 */
using System;
using System.Linq;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using System.Windows.Xps;
using System.IO;

namespace Ixnenex
{
    public class CustomDgPrint
    {
        public static void DoThePrint(System.Windows.Documents.FlowDocument document)
        {
            // The round trip through XAML makes a separate copy, so the pagination settings below
            // never touch the caller's document.
            MemoryStream stream = new MemoryStream();
            TextRange source = new TextRange(document.ContentStart, document.ContentEnd);

            source.Save(stream, DataFormats.Xaml);
            // Rewinding is needed because Save leaves the position at the end, and Load would
            // otherwise read nothing.
            stream.Seek(0, SeekOrigin.Begin);

            FlowDocument clonedDoc = new FlowDocument();
            TextRange dest = new TextRange(clonedDoc.ContentStart, clonedDoc.ContentEnd);

            dest.Load(stream, DataFormats.Xaml);

            PrintDocumentImageableArea printDocImgArea = null;

            // This call shows the print dialog; on cancel it returns null, and the check below
            // then skips printing.
            XpsDocumentWriter xpsdw =
                PrintQueue.CreateXpsDocumentWriter(ref printDocImgArea);

            if (xpsdw != null && printDocImgArea != null)
            {
                DocumentPaginator paginator =
                    ((IDocumentPaginatorSource)clonedDoc).DocumentPaginator;

                paginator.PageSize = new Size(
                    printDocImgArea.MediaSizeWidth,
                    printDocImgArea.MediaSizeHeight);

                // 72 device-independent units is three quarters of an inch; each side takes the
                // larger of this margin and the printer's unprintable edge.
                Thickness pageMargin = new Thickness(72);
                clonedDoc.PagePadding = new Thickness(
                    Math.Max(printDocImgArea.OriginWidth, pageMargin.Left),
                    Math.Max(printDocImgArea.OriginHeight, pageMargin.Top),
                    Math.Max(printDocImgArea.MediaSizeWidth -
                        (printDocImgArea.OriginWidth + printDocImgArea.ExtentWidth),
                        pageMargin.Right),
                    Math.Max(printDocImgArea.MediaSizeHeight -
                        (printDocImgArea.OriginHeight + printDocImgArea.ExtentHeight),
                        pageMargin.Bottom));

                // An infinite column width keeps the text in one column across the page instead of
                // several.
                clonedDoc.ColumnWidth = double.PositiveInfinity;

                xpsdw.Write(paginator);
            }
        }
    }
}
