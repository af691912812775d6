// Stand-in for Microsoft.Office.Interop.Word, the interop assembly of the host program Microsoft
// Word, which the package registry here does not serve. It starts no Word: opening a document
// throws, which the callers catch as a failed conversion; quitting does nothing.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    public enum WdExportFormat { wdExportFormatPDF = 17 }
    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0 }
    public enum WdExportRange { wdExportAllDocument = 0 }
    public enum WdExportItem { wdExportDocumentContent = 0 }
    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks = 0 }

    public interface _Document
    {
        void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport,
            WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item,
            bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags,
            bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr);

        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public interface Document : _Document
    {
    }

    public class Documents
    {
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            // The real Documents.Open opens the file in a running Word and returns the document;
            // this stub starts no Word and throws on every call, with the file name in the
            // message.
            throw new COMException("Microsoft Word nem érhető el (csak helyettesítője van), a dokumentum nem nyitható meg: " + FileName);
        }
    }

    public class ApplicationClass
    {
        public Documents Documents { get; } = new Documents();

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }
}
