// Stand-in for Microsoft.Office.Interop.Excel, the interop assembly of the host program Microsoft
// Excel, which the package registry here does not serve. It starts no Excel: opening a workbook
// throws, which the callers catch as a failed conversion; quitting does nothing.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType { xlTypePDF = 0 }
    public enum XlFileFormat { xlOpenXMLWorkbook = 51 }
    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    public interface _Workbook
    {
        void ExportAsFixedFormat(XlFixedFormatType Type, object Filename);

        void SaveAs(object Filename, object FileFormat, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange);

        void Close(object SaveChanges = null);
    }

    public interface Workbook : _Workbook
    {
    }

    public class Workbooks
    {
        public Workbook Open(string Filename)
        {
            throw new COMException("Microsoft Excel nem érhető el (csak helyettesítője van), a munkafüzet nem nyitható meg: " + Filename);
        }
    }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
        }
    }
}
