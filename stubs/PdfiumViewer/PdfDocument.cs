// Stand-in for PdfiumViewer (the PDF renderer built on PDFium), which the package registry here
// does not serve. It keeps the loaded file and renders every page as a blank white A4 page at the
// asked resolution; it lays out none of the PDF's content.
using System;
using System.Drawing;
using System.IO;

namespace PdfiumViewer
{
    public class PdfDocument : IDisposable
    {
        private readonly byte[] tartalom;

        private PdfDocument(byte[] tartalom)
        {
            this.tartalom = tartalom;
        }

        // Like the real one, an empty or missing path throws here.
        public static PdfDocument Load(string path)
        {
            return new PdfDocument(File.ReadAllBytes(path));
        }

        public Image Render(int page, float dpiX, float dpiY, bool forPrinting)
        {
            // An A4 page is 595 x 842 points of 1/72 inch.
            Bitmap kep = new Bitmap((int)(595 * dpiX / 72), (int)(842 * dpiY / 72));
            kep.SetResolution(dpiX, dpiY);
            using (Graphics g = Graphics.FromImage(kep))
            {
                g.Clear(Color.White);
            }
            return kep;
        }

        public void Dispose()
        {
        }
    }
}
