/*
 * Checks that MunkaProgPrint.CreateTableCell puts the cell's properties first, with width before
 * grid span inside them, and its paragraph last, the child order the Open XML schema requires.
 */
using DocumentFormat.OpenXml.Wordprocessing;
using Ixnenex.View;
using Xunit;

namespace Ixnenex.Tests
{
    public class DokumentacioTests
    {
        [Fact]
        public void WorkProgrammeTableCell_PropertiesComeFirstInSchemaOrder()
        {
            TableCell cell = MunkaProgPrint.CreateTableCell("Kockázat", JustificationValues.Left, 4, 8000);

            var tulajdonsagok = Assert.IsType<TableCellProperties>(cell.FirstChild);
            Assert.IsType<TableCellWidth>(tulajdonsagok.FirstChild);
            Assert.IsType<GridSpan>(tulajdonsagok.ChildElements[1]);
            Assert.IsType<Paragraph>(cell.LastChild);
        }
    }
}
