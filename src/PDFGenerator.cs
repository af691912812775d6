/*
 * Builds a payment-request document from a XAML FlowDocument template, fills its named controls
 * with customer data and line items, and then tries to turn it into a PDF through a temporary XPS
 * file. GeneratePDFFromTemplate runs the sequence: load the template, fill it, write the XPS file,
 * then print that file to the platform PDF printer when a PDF-capable queue exists. When no such
 * queue exists, or the conversion throws, it falls back to the print dialog. The temporary file is
 * removed in a finally block. FindChild walks the visual tree depth-first to find template
 * elements by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Windows.Controls;
using System.Printing;

namespace Ixnenex
{
    /// <summary>
    /// One line item bound to the template's item list; quantities and amounts are strings, so the
    /// caller formats them before they arrive here.
    /// </summary>
    public class Dijbekero_Tetel
    {
        public int Sorszam { get; set; }
        public string Megnevezes { get; set; }
        public string Mennyiseg { get; set; }
        public string Egysegar { get; set; }
        public string Osszesen { get; set; }
    }

    public class PDFGenerator
    {
        /// <summary>
        /// FillDocument must run before CreateXPS, because the XPS file holds the document as it is
        /// at that moment. Failures while loading or filling happen outside the try block and
        /// propagate with no message box. Failures inside it show a message and are rethrown,
        /// except conversion errors, which are handled by the print fallback.
        /// </summary>
        public void GeneratePDFFromTemplate(string outputPath, string hivatkozasiSzam, string vevoNev, string vevoCim, string vevoAdoszam, DateTime fizetesiHatarido, List<Dijbekero_Tetel> tetelek, string osszesen)
        {
            var doc = LoadFlowDocument();
            FillDocument(doc, hivatkozasiSzam, vevoNev, vevoCim, vevoAdoszam, fizetesiHatarido, tetelek, osszesen);

            // A fresh GUID in the file name keeps repeated or parallel calls from sharing one
            // temporary file.
            string tempXpsPath = Path.Combine(Path.GetTempPath(), $"temp_{Guid.NewGuid()}.xps");
            try
            {
                CreateXPS(doc, tempXpsPath);

                // The queue returned here only decides whether to convert; ConvertXPSToPDF runs
                // its own search.
                if (FindPdfPrinter() != null)
                {
                    try
                    {
                        ConvertXPSToPDF(tempXpsPath, outputPath);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"A PDF konverzió sikertelen volt: {ex.Message}\nA dokumentumot egy másik formátumban mentem el.");
                        // The fallback prints the filled FlowDocument itself, not the XPS file.
                        PrintDijbekero(doc);
                    }
                }
                else
                {
                    PrintDijbekero(doc);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Hiba történt a dokumentum létrehozása során: {ex.Message}");
                throw;
            }
            finally
            {
                // Delete failures are swallowed so that a locked temporary file cannot hide the
                // outcome or the rethrown exception.
                if (File.Exists(tempXpsPath))
                {
                    try { File.Delete(tempXpsPath); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Searches in three passes and returns the first hit: an exact match on the platform PDF
        /// printer, then the first queue whose name contains any listed name, and otherwise the
        /// last queue whose name contains "PDF". Returns null when nothing matches.
        /// </summary>
        private PrintQueue FindPdfPrinter()
        {
            PrintServer printServer = new LocalPrintServer();
            PrintQueue foundPdfPrinter = null;

            // Compared as case-insensitive substrings, so a queue whose name contains one of these
            // with a suffix still matches.
            string[] commonPdfPrinters = new[]
            {
            "Microsoft Print to PDF",
            "Adobe PDF",
            "Bullzip PDF Printer",
            "PDF24",
            "PDFCreator",
            "Foxit PDF Printer"
        };

            foreach (PrintQueue printer in printServer.GetPrintQueues())
            {
                if (printer.Name == "Microsoft Print to PDF")
                {
                    return printer;
                }
            }

            foreach (PrintQueue printer in printServer.GetPrintQueues())
            {
                foreach (var pdfPrinterName in commonPdfPrinters)
                {
                    if (printer.Name.ToUpper().Contains(pdfPrinterName.ToUpper()))
                    {
                        return printer;
                    }
                }

                // Reached only when no listed name matched this queue. Later generic hits
                // overwrite earlier ones, so with queues "A PDF" and "B PDF" in that order, "B
                // PDF" is returned.
                if (printer.Name.ToUpper().Contains("PDF"))
                {
                    foundPdfPrinter = printer;
                }
            }

            return foundPdfPrinter;
        }

        /// <summary>
        /// A cancelled dialog prints nothing and shows no message. Print errors are shown to the
        /// user and not rethrown, so callers cannot tell success from failure.
        /// </summary>
        public void PrintDijbekero(FlowDocument document)
        {
            try
            {
                var printDialog = new PrintDialog();
                if (printDialog.ShowDialog() == true)
                {
                    IDocumentPaginatorSource idpSource = document;
                    printDialog.PrintDocument(idpSource.DocumentPaginator, "Díjbekérő");
                    MessageBox.Show($"A nyomtatás elvégeztem.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Hiba történt a nyomtatás során: {ex.Message}");
            }
        }

        private FlowDocument LoadFlowDocument()
        {
            // The template is read from the assembly's resources, so the XAML must be built into
            // the assembly at this exact path.
            using (var stream = Application.GetResourceStream(new Uri("/Ixnenex;component/Modszerek/DiagbekeroTemplate.xaml", UriKind.Relative)).Stream)
            {
                // The template's root element must be a FlowDocument; any other root yields null
                // here.
                return System.Windows.Markup.XamlReader.Load(stream) as FlowDocument;
            }
        }

        private void FillDocument(FlowDocument doc, string hivatkozasiSzam, string vevoNev, string vevoCim, string vevoAdoszam, DateTime fizetesiHatarido, List<Dijbekero_Tetel> tetelek, string osszesen)
        {
            // Requires the template's first block to be a BlockUIContainer whose child is a Grid
            // that holds every named field.
            var grid = (doc.Blocks.FirstBlock as BlockUIContainer).Child as Grid;

            var hivatkozasiSzamText = FindChild<TextBlock>(grid, "HivatkozasiSzam");
            // Each lookup is null-checked, so a field missing from the template is left unfilled
            // and does not cause an error.
            if (hivatkozasiSzamText != null)
                hivatkozasiSzamText.Text = $"Hivatkozási szám: {hivatkozasiSzam}";

            var datumText = FindChild<TextBlock>(grid, "DatumText");
            // The issue date is always the current local date, not a parameter. The format gives
            // year.month.day with a trailing dot.
            if (datumText != null)
                datumText.Text = $"Kelt: {DateTime.Now:yyyy.MM.dd.}";

            var vevoNevText = FindChild<TextBlock>(grid, "VevoNev");
            if (vevoNevText != null)
                vevoNevText.Text = vevoNev;

            var vevoCimText = FindChild<TextBlock>(grid, "VevoCim");
            if (vevoCimText != null)
                vevoCimText.Text = vevoCim;

            var vevoAdoszamText = FindChild<TextBlock>(grid, "VevoAdoszam");
            if (vevoAdoszamText != null)
                vevoAdoszamText.Text = $"Adószám: {vevoAdoszam}";

            var fizetesiHataridoText = FindChild<TextBlock>(grid, "FizetesiHataridoText");
            if (fizetesiHataridoText != null)
                fizetesiHataridoText.Text = $"{fizetesiHatarido:yyyy.MM.dd.}";

            var tetelekLista = FindChild<ItemsControl>(grid, "TetelekLista");
            // The list is bound by reference, and the template's item template decides how each
            // item is shown.
            if (tetelekLista != null)
                tetelekLista.ItemsSource = tetelek;

            var osszesenText = FindChild<TextBlock>(grid, "OsszesenText");
            if (osszesenText != null)
                osszesenText.Text = osszesen ?? "";
        }

        /// <summary>
        /// Depth-first pre-order search that returns the first element of type T whose Name equals
        /// childName, or null.
        /// </summary>
        private T FindChild<T>(DependencyObject parent, string childName)
            where T : DependencyObject
        {
            if (parent == null) return null;

            T foundChild = null;
            int childrenCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);

                if (child is T typedChild)
                {
                    if (child is FrameworkElement feChild && feChild.Name == childName)
                    {
                        foundChild = (T)child;
                        break;
                    }
                }

                // Recursion also runs below a typed child whose name did not match, so a matching
                // descendant under it is still found.
                foundChild = FindChild<T>(child, childName);
                if (foundChild != null)
                    break;
            }

            return foundChild;
        }

        private void CreateXPS(FlowDocument document, string xpsPath)
        {
            // The existing file is removed first so the package starts empty.
            if (File.Exists(xpsPath))
            {
                File.Delete(xpsPath);
            }

            // Disposing the package flushes and closes the file; ConvertXPSToPDF reopens it
            // read-only, so it must be closed before that.
            using (var package = new XpsDocument(xpsPath, FileAccess.ReadWrite))
            {
                XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(package);
                writer.Write(((IDocumentPaginatorSource)document).DocumentPaginator);
            }
        }

        /// <summary>
        /// Reopens the XPS file and prints its fixed document sequence to the first queue whose
        /// name contains the platform PDF printer name. When none is found it only shows a message
        /// and returns normally, so the caller's print fallback does not run.
        /// </summary>
        private void ConvertXPSToPDF(string xpsPath, string pdfPath)
        {
            using (var doc = new XpsDocument(xpsPath, FileAccess.Read))
            {
                var printServer = new LocalPrintServer();
                PrintQueue pdfPrinterQueue = null;

                foreach (var printer in printServer.GetPrintQueues())
                {
                    if (printer.Name.Contains("Microsoft Print to PDF"))
                    {
                        pdfPrinterQueue = printer;
                        break;
                    }
                }

                if (pdfPrinterQueue != null)
                {
                    // Forces A4 portrait whatever the template's page size.
                    var ticket = new PrintTicket
                    {
                        PageOrientation = PageOrientation.Portrait,
                        PageMediaSize = new PageMediaSize(PageMediaSizeName.ISOA4)
                    };

                    PrintQueue.CreateXpsDocumentWriter(pdfPrinterQueue).Write(doc.GetFixedDocumentSequence(), ticket);
                }
                else
                {
                    MessageBox.Show("Nem található Microsoft Print to PDF nyomtató a rendszeren.");
                }
            }
        }
    }
}
