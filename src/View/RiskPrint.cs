/*
 * Builds Word (.docx) risk-matrix reports with the Open XML SDK from lists of risk items supplied
 * by two view models. Each public method creates the file at the given path and reads the client
 * name and the preparer from File_mentes records through the shared Context. It then writes two
 * centred title paragraphs and a five-row header table, and appends one bordered table per list
 * item, with a page break between item tables. The static helpers turn nullable flags and byte
 * codes into Hungarian labels and build every table cell with its span, width, vertical centring
 * and paragraph justification. Both methods return a Hungarian status string, and
 * CreateWordDocument returns "Hiba" when an existing file cannot be opened.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Ixnenex.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using static Ixnenex.ViewModel.KockazatJelentVM;

namespace Ixnenex.View
{
    /// <summary>
    /// Holds only the Context it is given, and each call builds a new document from scratch, so one
    /// instance can write several reports one after another.
    /// </summary>
    internal class RiskPrint
    {
        /// <summary>
        /// Database context used only for the two File_mentes lookups; this class reads from it and
        /// never writes to it.
        /// </summary>
        private readonly Context _context;

        /// <summary>
        /// Stores the context without checking it, so a null context fails only later, when a
        /// report method runs its File_mentes query.
        /// </summary>
        public RiskPrint(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// Writes the report for the KockazatJelentVM item type, which the using static directive
        /// brings into scope. The steps are: check the existing file, create the package, add a
        /// default Normal style, add the titles and the header table, then add one table per item.
        /// It returns "Hiba" or a success message that contains filePath.
        /// </summary>
        public string CreateWordDocument(string filePath, List<File_kockazat> kockazat_List)
        {
            // Opens an existing file and closes it at once, only to learn whether it can be
            // opened. If FileStream throws, for example because another program holds the file
            // open, the method returns "Hiba" before Create could overwrite it.
            if (File.Exists(filePath))
            {
                try
                {
                    using (Stream stream = new FileStream(filePath, FileMode.Open))
                    {
                    }
                }
                catch
                {
                    return "Hiba";
                }
            }

            // Create replaces any file already at filePath. Leaving the using block disposes the
            // package, which finishes writing it to disk.
            using (WordprocessingDocument wordDoc = WordprocessingDocument.Create(filePath, WordprocessingDocumentType.Document))
            {
                // FirstOrDefault gives null when no record with MunkaProgId -1 has a question
                // containing this text, and the header rows then print an empty cell instead of
                // failing. If several records match, the first one the query returns is used. The
                // next line does the same for the company-name question.
                var fileAlap = _context.File_mentes.Where(x => x.MunkaProgId == -1 && x.DataQuestion.Contains("Könyvvizsgáló Neve")).FirstOrDefault();
                var fileAlap2 = _context.File_mentes.Where(x => x.MunkaProgId == -1 && x.DataQuestion.Contains("A cég elnevezése")).FirstOrDefault();
                // Create the main document part
                MainDocumentPart mainPart = wordDoc.AddMainDocumentPart();
                mainPart.Document = new Document();

                // Create the body of the document
                Body body = mainPart.Document.AppendChild(new Body());

                // Define the style for the document
                StyleDefinitionsPart stylesPart = mainPart.AddNewPart<StyleDefinitionsPart>();
                stylesPart.Styles = new DocumentFormat.OpenXml.Wordprocessing.Styles();
                // The style is marked Default, so every paragraph without its own style is set in
                // this font and size, table cell text included.
                Style style = new Style()
                {
                    Type = StyleValues.Paragraph,
                    StyleId = "Normal",
                    Default = true
                };
                // StyleId is what paragraphs refer to; Name is the label Word shows for the style.
                style.Append(new Name() { Val = "Normal" });
                // FontSize counts half-points, so Val 20 is 10 pt. Calibri is set only for the
                // ASCII and high-ANSI character ranges.
                style.Append(new RunProperties(new RunFonts() { Ascii = "Calibri", HighAnsi = "Calibri" }, new FontSize() { Val = "20" }));
                stylesPart.Styles.Append(style);

                // Variable to track the first page
                bool firstPage = true;

                // Title
                Paragraph titleParagraph = new Paragraph();
                Run titleRun = new Run();
                RunProperties titleRunProperties = new RunProperties();
                // Val 28 half-points makes a 14 pt title, overriding the 10 pt Normal size for
                // this run only.
                titleRunProperties.FontSize = new FontSize() { Val = "28" };
                titleRun.Append(titleRunProperties);
                titleRun.Append(new Text("Kockázati mátrix"));
                ParagraphProperties titleParagraphProperties = new ParagraphProperties();
                titleParagraphProperties.Justification = new Justification() { Val = JustificationValues.Center };
                // The properties are appended before the run, so they become the paragraph's first
                // child, which is where Word expects paragraph properties.
                titleParagraph.Append(titleParagraphProperties);
                titleParagraph.Append(titleRun);
                body.Append(titleParagraph);

                Paragraph titleParagraph2 = new Paragraph();
                Run titleRun2 = new Run();
                RunProperties titleRunProperties2 = new RunProperties();
                titleRunProperties2.FontSize = new FontSize() { Val = "28" };
                titleRun2.Append(titleRunProperties2);
                titleRun2.Append(new Text("Az eredendő kockázat meghatározása"));
                ParagraphProperties titleParagraphProperties2 = new ParagraphProperties();
                titleParagraphProperties2.Justification = new Justification() { Val = JustificationValues.Center };
                // PrependChild puts the properties first even though the run is appended
                // afterwards, giving the same order as the first title by another route.
                titleParagraph2.PrependChild(titleParagraphProperties2);
                titleParagraph2.Append(titleRun2);
                body.Append(titleParagraph2);

                // An empty paragraph leaves one blank line between the titles and the header
                // table.
                Paragraph spacerParagraph = new Paragraph();
                body.Append(spacerParagraph);

                // Main table
                Table mainTable = new Table();
                // Border Size is in eighths of a point. Size 8 draws 1 pt outer sides and column
                // lines, and Size 1 draws the thin top, bottom and row lines.
                mainTable.AppendChild(new TableProperties(
                    new TableBorders(
                        new TopBorder { Val = BorderValues.Single, Size = 1 },
                        new BottomBorder { Val = BorderValues.Single, Size = 1 },
                        new LeftBorder { Val = BorderValues.Single, Size = 8 },
                        new RightBorder { Val = BorderValues.Single, Size = 8 },
                        new InsideHorizontalBorder { Val = BorderValues.Single, Size = 1 },
                        new InsideVerticalBorder { Val = BorderValues.Single, Size = 8 }
                    )
                ));

                // Every header row is one label cell plus one cell spanning four grid columns, so
                // each row covers five columns like the item tables below. Rows appear in append
                // order (Ügyfél, Dátum, Készítette, Készült, Időszak), not in the order of the
                // variable names.
                TableRow row1 = new TableRow();
                row1.Append(CreateTableCell("Ügyfél:", JustificationValues.Left, 1));
                // fileAlap2 comes from the "A cég elnevezése" query. A missing record or a null
                // DataResponse gives an empty client cell.
                row1.Append(CreateTableCell(fileAlap2?.DataResponse ?? "", JustificationValues.Left, 4));
                mainTable.Append(row1);

                TableRow row2 = new TableRow();
                row2.Append(CreateTableCell("Dátum:", JustificationValues.Left, 1));
                // The Dátum, Készült and Időszak rows are always written with an empty value cell.
                row2.Append(CreateTableCell("", JustificationValues.Left, 4));
                mainTable.Append(row2);

                TableRow row5 = new TableRow();
                row5.Append(CreateTableCell("Készítette:", JustificationValues.Left, 1));
                // The Készítette row shows the answer to the "Könyvvizsgáló Neve" query, or stays
                // empty when there is none.
                row5.Append(CreateTableCell(fileAlap?.DataResponse ?? "", JustificationValues.Left, 4));
                mainTable.Append(row5);

                TableRow row3 = new TableRow();
                row3.Append(CreateTableCell("Készült:", JustificationValues.Left, 1));
                row3.Append(CreateTableCell("", JustificationValues.Left, 4));
                mainTable.Append(row3);

                TableRow row4 = new TableRow();
                row4.Append(CreateTableCell("Időszak:", JustificationValues.Left, 1));
                row4.Append(CreateTableCell("", JustificationValues.Left, 4));
                mainTable.Append(row4);

                body.Append(mainTable);

                // An empty paragraph separates the header table from the first item table. Without
                // it, Word would join the two adjacent tables into one.
                var row8 = new Paragraph();
                body.Append(row8);

                // Each item becomes one table. An empty list leaves only the titles and the header
                // table. With three items, two page-break paragraphs are written, one before the
                // second table and one before the third.
                foreach (var item in kockazat_List)
                {
                    // firstPage is cleared after the first pass, so the break is skipped only for
                    // the first item, which stays on the same page as the header table.
                    if (!firstPage)
                    {
                        // The break sits in its own paragraph, which also keeps one item table
                        // apart from the next.
                        Paragraph pageBreakParagraph = new Paragraph(new Run(new Break() { Type = BreakValues.Page }));
                        body.Append(pageBreakParagraph);
                    }

                    firstPage = false;

                    Table table = new Table();
                    table.AppendChild(new TableProperties(
                        new TableBorders(
                            new TopBorder { Val = BorderValues.Single, Size = 1 },
                            new BottomBorder { Val = BorderValues.Single, Size = 1 },
                            new LeftBorder { Val = BorderValues.Single, Size = 8 },
                            new RightBorder { Val = BorderValues.Single, Size = 8 },
                            new InsideHorizontalBorder { Val = BorderValues.Single, Size = 1 },
                            new InsideVerticalBorder { Val = BorderValues.Single, Size = 8 }
                        )
                    ));

                    // Megnevezés spans four grid columns and Összeg takes the fifth. Every later
                    // row also adds up to five columns: 4+1, 1+1+3, five single cells, or one cell
                    // spanning all five.
                    TableRow tableHeader = new TableRow();
                    tableHeader.Append(CreateTableCell("Megnevezés", JustificationValues.Left, 4));
                    tableHeader.Append(CreateTableCell("Összeg", JustificationValues.Right, 1));
                    table.Append(tableHeader);

                    // Writes one row per saved balance line of the item. An empty MentettMerleg
                    // leaves only the header row.
                    foreach (var merleg in item.MentettMerleg)
                    {
                        TableRow tableRow = new TableRow();
                        tableRow.Append(CreateTableCell(merleg.MMerlegSorNev, JustificationValues.Left, 4));
                        // For a numeric balance, N0 uses the current culture's group separator and
                        // rounds to no decimals; under en-US, 1234567.6 becomes 1,234,568.
                        tableRow.Append(CreateTableCell($"{String.Format("{0:N0}", merleg.MEgyenlegE)}", JustificationValues.Right, 1));
                        table.Append(tableRow);
                    }

                    TableRow relevansHeader1 = new TableRow();
                    relevansHeader1.Append(CreateTableCell("Vh.lényeg felett?", JustificationValues.Center));
                    relevansHeader1.Append(CreateTableCell("Azon. kockázat?", JustificationValues.Center));
                    // Spans of 1, 1 and 3 fill the five columns, so the ÜSZEK cell lines up with
                    // the row below it.
                    var cell = CreateTableCell("ÜSZEK", JustificationValues.Center, 3);
                    relevansHeader1.Append(cell);
                    table.Append(relevansHeader1);

                    TableRow relevansRow1 = new TableRow();
                    // Only the exact lowercase string "true" prints Igen. Null, "True" or any
                    // other text prints Nem. The next line applies the same rule to AzonKockazat.
                    relevansRow1.Append(CreateTableCell(item.LenyegFeletti == "true" ? "Igen" : "Nem", JustificationValues.Center));
                    relevansRow1.Append(CreateTableCell(item.AzonKockazat == "true" ? "Igen" : "Nem", JustificationValues.Center));
                    // Uszek is printed exactly as stored, spanning the same three columns as its
                    // header.
                    relevansRow1.Append(CreateTableCell(item.Uszek, JustificationValues.Center, 3));
                    table.Append(relevansRow1);

                    TableRow relevansHeader2 = new TableRow();
                    // From here on, every value row has five cells in a fixed order: Előf.,
                    // Teljesség, Pontosság, Elhatárolás, Besorolás. Each item field with the
                    // prefix Elof, Telj, Pont, Elhat or Bes must go in the matching column.
                    relevansHeader2.Append(CreateTableCell("Előf./Lét./Jog-Köt.", JustificationValues.Center));
                    relevansHeader2.Append(CreateTableCell("Teljesség", JustificationValues.Center));
                    relevansHeader2.Append(CreateTableCell("Pontosság", JustificationValues.Center));
                    relevansHeader2.Append(CreateTableCell("Elhatárolás", JustificationValues.Center));
                    relevansHeader2.Append(CreateTableCell("Besorolás/Bemutatás", JustificationValues.Center));
                    table.Append(relevansHeader2);

                    TableRow relevansRow2 = new TableRow();
                    // Width is in dxa (twentieths of a point), so 2000 is 100 pt per cell, and the
                    // five cells of the row take 10000 dxa, or 500 pt.
                    relevansRow2.Append(CreateTableCell(item.Elof_Leiras, JustificationValues.Left, 1, 2000));
                    relevansRow2.Append(CreateTableCell(item.Telj_Leiras, JustificationValues.Left, 1, 2000));
                    relevansRow2.Append(CreateTableCell(item.Pont_Leiras, JustificationValues.Left, 1, 2000));
                    relevansRow2.Append(CreateTableCell(item.Elhat_Leiras, JustificationValues.Left, 1, 2000));
                    relevansRow2.Append(CreateTableCell(item.Bes_Leiras, JustificationValues.Left, 1, 2000));
                    table.Append(relevansRow2);

                    TableRow relevansHeader3 = new TableRow();
                    // A single cell spanning all five columns is the heading for the value row
                    // below it. The same heading-then-values pattern repeats for each later
                    // section.
                    TableCell cell1 = CreateTableCell("Releváns állítás?", JustificationValues.Center, 5);
                    relevansHeader3.Append(cell1);
                    table.Append(relevansHeader3);

                    TableRow relevansRow3 = new TableRow();
                    // GetBoolString prints Igen or Nem, or n/a when the flag is null.
                    relevansRow3.Append(CreateTableCell(GetBoolString(item.Elof_rel), JustificationValues.Center, 1, 2000));
                    relevansRow3.Append(CreateTableCell(GetBoolString(item.Telj_rel), JustificationValues.Center, 1, 2000));
                    relevansRow3.Append(CreateTableCell(GetBoolString(item.Pont_rel), JustificationValues.Center, 1, 2000));
                    relevansRow3.Append(CreateTableCell(GetBoolString(item.Elhat_rel), JustificationValues.Center, 1, 2000));
                    relevansRow3.Append(CreateTableCell(GetBoolString(item.Bes_rel), JustificationValues.Center, 1, 2000));
                    table.Append(relevansRow3);

                    TableRow csalasHeader1 = new TableRow();
                    TableCell cell2 = CreateTableCell("Csalási kockázat, ami lényeges, hibás állításhoz vezet?", JustificationValues.Center, 5);
                    csalasHeader1.Append(cell2);
                    table.Append(csalasHeader1);

                    TableRow csalasKockRow = new TableRow();
                    // The fraud-risk flags follow the same three-way Igen, Nem or n/a mapping as
                    // the relevance row.
                    csalasKockRow.Append(CreateTableCell(GetBoolString(item.Elof_csalas), JustificationValues.Center, 1, 2000));
                    csalasKockRow.Append(CreateTableCell(GetBoolString(item.Telj_csalas), JustificationValues.Center, 1, 2000));
                    csalasKockRow.Append(CreateTableCell(GetBoolString(item.Pont_csalas), JustificationValues.Center, 1, 2000));
                    csalasKockRow.Append(CreateTableCell(GetBoolString(item.Elhat_csalas), JustificationValues.Center, 1, 2000));
                    csalasKockRow.Append(CreateTableCell(GetBoolString(item.Bes_csalas), JustificationValues.Center, 1, 2000));
                    table.Append(csalasKockRow);

                    TableRow valoszHeader1 = new TableRow();
                    TableCell cell3 = CreateTableCell("Valószínűség (az eredendő kockázat spektrumán)", JustificationValues.Center, 5);
                    valoszHeader1.Append(cell3);
                    table.Append(valoszHeader1);

                    TableRow valoszRow = new TableRow();
                    // The likelihood and magnitude scales use GetByteString; the risk levels below
                    // use GetKockazatSzint.
                    valoszRow.Append(CreateTableCell(GetByteString(item.Elof_Valosz), JustificationValues.Center, 1, 2000));
                    valoszRow.Append(CreateTableCell(GetByteString(item.Telj_Valosz), JustificationValues.Center, 1, 2000));
                    valoszRow.Append(CreateTableCell(GetByteString(item.Pont_Valosz), JustificationValues.Center, 1, 2000));
                    valoszRow.Append(CreateTableCell(GetByteString(item.Elhat_Valosz), JustificationValues.Center, 1, 2000));
                    valoszRow.Append(CreateTableCell(GetByteString(item.Bes_Valosz), JustificationValues.Center, 1, 2000));
                    table.Append(valoszRow);

                    TableRow nagysagHeader1 = new TableRow();
                    TableCell cell4 = CreateTableCell("Nagyságrend (az eredendő kockázat spektrumán)", JustificationValues.Center, 5);
                    nagysagHeader1.Append(cell4);
                    table.Append(nagysagHeader1);

                    TableRow nagysagRow = new TableRow();
                    // The magnitude row uses the same 0 to 2 scale as the likelihood row above,
                    // and a byte of 3 or more shows n/a.
                    nagysagRow.Append(CreateTableCell(GetByteString(item.Elof_Nagys), JustificationValues.Center, 1, 2000));
                    nagysagRow.Append(CreateTableCell(GetByteString(item.Telj_Nagys), JustificationValues.Center, 1, 2000));
                    nagysagRow.Append(CreateTableCell(GetByteString(item.Pont_Nagys), JustificationValues.Center, 1, 2000));
                    nagysagRow.Append(CreateTableCell(GetByteString(item.Elhat_Nagys), JustificationValues.Center, 1, 2000));
                    nagysagRow.Append(CreateTableCell(GetByteString(item.Bes_Nagys), JustificationValues.Center, 1, 2000));
                    table.Append(nagysagRow);

                    TableRow jelentoHeader1 = new TableRow();
                    TableCell cell5 = CreateTableCell("Jelentős kockázat?", JustificationValues.Center, 5);
                    jelentoHeader1.Append(cell5);
                    table.Append(jelentoHeader1);

                    TableRow jelentoRow = new TableRow();
                    // The significance flags use the same nullable mapping, in the same
                    // five-column order.
                    jelentoRow.Append(CreateTableCell(GetBoolString(item.Elof_jelentos), JustificationValues.Center, 1, 2000));
                    jelentoRow.Append(CreateTableCell(GetBoolString(item.Telj_jelentos), JustificationValues.Center, 1, 2000));
                    jelentoRow.Append(CreateTableCell(GetBoolString(item.Pont_jelentos), JustificationValues.Center, 1, 2000));
                    jelentoRow.Append(CreateTableCell(GetBoolString(item.Elhat_jelentos), JustificationValues.Center, 1, 2000));
                    jelentoRow.Append(CreateTableCell(GetBoolString(item.Bes_jelentos), JustificationValues.Center, 1, 2000));
                    table.Append(jelentoRow);

                    TableRow eredHeader = new TableRow();
                    TableCell cell6 = CreateTableCell("Eredendő kockázat", JustificationValues.Center, 5);
                    eredHeader.Append(cell6);
                    table.Append(eredHeader);

                    TableRow eredRow = new TableRow();
                    // GetKockazatSzint maps 0-2 to the Standard, Fokozott and Jelentős levels.
                    eredRow.Append(CreateTableCell(GetKockazatSzint(item.Elof_Ered), JustificationValues.Center, 1, 2000));
                    eredRow.Append(CreateTableCell(GetKockazatSzint(item.Telj_Ered), JustificationValues.Center, 1, 2000));
                    eredRow.Append(CreateTableCell(GetKockazatSzint(item.Pont_Ered), JustificationValues.Center, 1, 2000));
                    eredRow.Append(CreateTableCell(GetKockazatSzint(item.Elhat_Ered), JustificationValues.Center, 1, 2000));
                    eredRow.Append(CreateTableCell(GetKockazatSzint(item.Bes_Ered), JustificationValues.Center, 1, 2000));
                    table.Append(eredRow);

                    // The finished table goes into the body after its page-break paragraph, if
                    // there is one, so each item after the first starts on a new page.
                    body.Append(table);
                }

                // Save the document
                mainPart.Document.Save();
            }
            // Reached only after the using block has closed the package, so the message is
            // returned once the file has been written.
            return "A dokumetumot létrehoztam: " + filePath;
        }

        /// <summary>
        /// Writes the report for KockazatLenyegVM.File_kockazat, a different type from the one
        /// CreateWordDocument takes, despite the same simple name. It goes straight to creating the
        /// file at filePath. It uses 18 pt titles (Val 36) and 1.5 pt borders (Size 12) throughout.
        /// </summary>
        public string CreateWordDocumentLenyeg(string filePath, List<Ixnenex.ViewModel.KockazatLenyegVM.File_kockazat> kockazat_List)
        {
            // Both queries run before the package is created, so a failing query throws before
            // anything is written to filePath.
            var fileAlap = _context.File_mentes.Where(x => x.MunkaProgId == -1 && x.DataQuestion.Contains("Könyvvizsgáló Neve")).FirstOrDefault();
            var fileAlap2 = _context.File_mentes.Where(x => x.MunkaProgId == -1 && x.DataQuestion.Contains("A cég elnevezése")).FirstOrDefault();

            using (WordprocessingDocument wordDoc = WordprocessingDocument.Create(filePath, WordprocessingDocumentType.Document))
            {
                // Create the main document part
                MainDocumentPart mainPart = wordDoc.AddMainDocumentPart();
                // No styles part is added here, so cell text takes the application's default font
                // and size; only the two titles set a size.
                mainPart.Document = new Document();

                // Create the body of the document
                Body body = mainPart.Document.AppendChild(new Body());

                // Variable to track the first page
                bool firstPage = true;

                // Title
                Paragraph titleParagraph = new Paragraph();
                Run titleRun = new Run();
                RunProperties titleRunProperties = new RunProperties();
                // Val 36 half-points makes an 18 pt title.
                titleRunProperties.FontSize = new FontSize() { Val = "36" };
                titleRun.Append(titleRunProperties);
                titleRun.Append(new Text("Kockázati mátrix"));
                ParagraphProperties titleParagraphProperties = new ParagraphProperties();
                titleParagraphProperties.Justification = new Justification() { Val = JustificationValues.Center };
                titleParagraph.Append(titleParagraphProperties);
                titleParagraph.Append(titleRun);
                body.Append(titleParagraph);

                Paragraph titleParagraph2 = new Paragraph();
                Run titleRun2 = new Run();
                RunProperties titleRunProperties2 = new RunProperties();
                titleRunProperties2.FontSize = new FontSize() { Val = "36" };
                titleRun2.Append(titleRunProperties2);
                titleRun2.Append(new Text("Lényeges hibás állítás kockázata"));
                ParagraphProperties titleParagraphProperties2 = new ParagraphProperties();
                titleParagraphProperties2.Justification = new Justification() { Val = JustificationValues.Center };
                titleParagraph2.PrependChild(titleParagraphProperties2);
                titleParagraph2.Append(titleRun2);
                body.Append(titleParagraph2);

                Paragraph spacerParagraph = new Paragraph();
                body.Append(spacerParagraph);

                // Main table
                Table mainTable = new Table();
                // Size 12 eighths of a point gives 1.5 pt lines on every outer edge and between
                // every row and column.
                mainTable.AppendChild(new TableProperties(
                    new TableBorders(
                        new TopBorder { Val = BorderValues.Single, Size = 12 },
                        new BottomBorder { Val = BorderValues.Single, Size = 12 },
                        new LeftBorder { Val = BorderValues.Single, Size = 12 },
                        new RightBorder { Val = BorderValues.Single, Size = 12 },
                        new InsideHorizontalBorder { Val = BorderValues.Single, Size = 12 },
                        new InsideVerticalBorder { Val = BorderValues.Single, Size = 12 }
                    )
                ));

                TableRow row1 = new TableRow();
                row1.Append(CreateTableCell("Ügyfél:", JustificationValues.Left, 1));
                row1.Append(CreateTableCell(fileAlap2?.DataResponse ?? "", JustificationValues.Left, 4));
                mainTable.Append(row1);

                TableRow row2 = new TableRow();
                row2.Append(CreateTableCell("Dátum:", JustificationValues.Left, 1));
                row2.Append(CreateTableCell("", JustificationValues.Left, 4));
                mainTable.Append(row2);

                TableRow row5 = new TableRow();
                row5.Append(CreateTableCell("Készítette:", JustificationValues.Left, 1));
                row5.Append(CreateTableCell(fileAlap?.DataResponse ?? "", JustificationValues.Left, 4));
                mainTable.Append(row5);

                TableRow row3 = new TableRow();
                row3.Append(CreateTableCell("Készült:", JustificationValues.Left, 1));
                row3.Append(CreateTableCell("", JustificationValues.Left, 4));
                mainTable.Append(row3);

                TableRow row4 = new TableRow();
                row4.Append(CreateTableCell("Időszak:", JustificationValues.Left, 1));
                row4.Append(CreateTableCell("", JustificationValues.Left, 4));
                mainTable.Append(row4);

                body.Append(mainTable);

                var row8 = new Paragraph();
                body.Append(row8);

                foreach (var item in kockazat_List)
                {
                    if (!firstPage)
                    {
                        Paragraph pageBreakParagraph = new Paragraph(new Run(new Break() { Type = BreakValues.Page }));
                        body.Append(pageBreakParagraph);
                    }

                    firstPage = false;

                    Table table = new Table();
                    table.AppendChild(new TableProperties(
                        new TableBorders(
                            new TopBorder { Val = BorderValues.Single, Size = 12 },
                            new BottomBorder { Val = BorderValues.Single, Size = 12 },
                            new LeftBorder { Val = BorderValues.Single, Size = 12 },
                            new RightBorder { Val = BorderValues.Single, Size = 12 },
                            new InsideHorizontalBorder { Val = BorderValues.Single, Size = 12 },
                            new InsideVerticalBorder { Val = BorderValues.Single, Size = 12 }
                        )
                    ));


                    TableRow tableHeader = new TableRow();
                    tableHeader.Append(CreateTableCell("Megnevezés", JustificationValues.Left, 4));
                    // Összeg has no span here and takes the fifth column next to the four-wide
                    // Megnevezés.
                    tableHeader.Append(CreateTableCell("Összeg", JustificationValues.Left));
                    table.Append(tableHeader);

                    foreach (var merleg in item.MentettMerleg)
                    {
                        TableRow tableRow = new TableRow();
                        tableRow.Append(CreateTableCell(merleg.MMerlegSorNev, JustificationValues.Left, 4));
                        // The balance is interpolated with its default ToString, so no thousands
                        // grouping or rounding is applied, unlike in the other report.
                        tableRow.Append(CreateTableCell($"{merleg.MEgyenlegE}", JustificationValues.Right));
                        table.Append(tableRow);
                    }

                    TableRow relevansHeader1 = new TableRow();
                    // The labels here are shorter than in the other report, but the column order
                    // Elof, Telj, Pont, Elhat, Bes stays the same for every row below.
                    relevansHeader1.Append(CreateTableCell("Előfordulás", JustificationValues.Center));
                    relevansHeader1.Append(CreateTableCell("Teljesség", JustificationValues.Center));
                    relevansHeader1.Append(CreateTableCell("Pontosság", JustificationValues.Center));
                    relevansHeader1.Append(CreateTableCell("Elhatárolás", JustificationValues.Center));
                    relevansHeader1.Append(CreateTableCell("Besorolás", JustificationValues.Center));
                    table.Append(relevansHeader1);

                    TableRow relevansRow1 = new TableRow();
                    relevansRow1.Append(CreateTableCell(item.Elof_Leiras, JustificationValues.Left, 1, 2000));
                    relevansRow1.Append(CreateTableCell(item.Telj_Leiras, JustificationValues.Left, 1, 2000));
                    relevansRow1.Append(CreateTableCell(item.Pont_Leiras, JustificationValues.Left, 1, 2000));
                    relevansRow1.Append(CreateTableCell(item.Elhat_Leiras, JustificationValues.Left, 1, 2000));
                    relevansRow1.Append(CreateTableCell(item.Bes_Leiras, JustificationValues.Left, 1, 2000));
                    table.Append(relevansRow1);

                    TableRow eredHeader = new TableRow();
                    TableCell cell1 = CreateTableCell("Eredendő kockázat", JustificationValues.Center, 5);
                    eredHeader.Append(cell1);
                    table.Append(eredHeader);

                    TableRow eredRow = new TableRow();
                    // The level rows are left-justified in this report. GetKockazatSzint turns 0
                    // to 2 into Standard, Fokozott and Jelentős, and any other byte into n/a.
                    eredRow.Append(CreateTableCell(GetKockazatSzint(item.Elof_Ered), JustificationValues.Left, 1, 2000));
                    eredRow.Append(CreateTableCell(GetKockazatSzint(item.Telj_Ered), JustificationValues.Left, 1, 2000));
                    eredRow.Append(CreateTableCell(GetKockazatSzint(item.Pont_Ered), JustificationValues.Left, 1, 2000));
                    eredRow.Append(CreateTableCell(GetKockazatSzint(item.Elhat_Ered), JustificationValues.Left, 1, 2000));
                    eredRow.Append(CreateTableCell(GetKockazatSzint(item.Bes_Ered), JustificationValues.Left, 1, 2000));
                    table.Append(eredRow);

                    TableRow ellHeader = new TableRow();
                    TableCell cell2 = CreateTableCell("Ellenőrzési kockázat", JustificationValues.Center, 5);
                    ellHeader.Append(cell2);
                    table.Append(ellHeader);

                    TableRow ellRow = new TableRow();
                    // The Ellkock and Lenyeg rows use the same level mapping as Ered, one column
                    // per field prefix.
                    ellRow.Append(CreateTableCell(GetKockazatSzint(item.Elof_Ellkock), JustificationValues.Left, 1, 2000));
                    ellRow.Append(CreateTableCell(GetKockazatSzint(item.Telj_Ellkock), JustificationValues.Left, 1, 2000));
                    ellRow.Append(CreateTableCell(GetKockazatSzint(item.Pont_Ellkock), JustificationValues.Left, 1, 2000));
                    ellRow.Append(CreateTableCell(GetKockazatSzint(item.Elhat_Ellkock), JustificationValues.Left, 1, 2000));
                    ellRow.Append(CreateTableCell(GetKockazatSzint(item.Bes_Ellkock), JustificationValues.Left, 1, 2000));
                    table.Append(ellRow);

                    TableRow lenHeader = new TableRow();
                    TableCell cell3 = CreateTableCell("Lényeges hibás állítás kockázata", JustificationValues.Center, 5);
                    lenHeader.Append(cell3);
                    table.Append(lenHeader);

                    TableRow lenRow = new TableRow();
                    lenRow.Append(CreateTableCell(GetKockazatSzint(item.Elof_Lenyeg), JustificationValues.Left, 1, 2000));
                    lenRow.Append(CreateTableCell(GetKockazatSzint(item.Telj_Lenyeg), JustificationValues.Left, 1, 2000));
                    lenRow.Append(CreateTableCell(GetKockazatSzint(item.Pont_Lenyeg), JustificationValues.Left, 1, 2000));
                    lenRow.Append(CreateTableCell(GetKockazatSzint(item.Elhat_Lenyeg), JustificationValues.Left, 1, 2000));
                    lenRow.Append(CreateTableCell(GetKockazatSzint(item.Bes_Lenyeg), JustificationValues.Left, 1, 2000));
                    table.Append(lenRow);

                    TableRow kontHeader = new TableRow();
                    TableCell cell4 = CreateTableCell("Kontrollok tesztelései", JustificationValues.Center, 5);
                    kontHeader.Append(cell4);
                    table.Append(kontHeader);

                    TableRow kontRow = new TableRow();
                    // The Kont and Vizsg fields are free text, printed exactly as stored, one
                    // field per column at 2000 dxa.
                    kontRow.Append(CreateTableCell(item.Elof_Kont, JustificationValues.Left, 1, 2000));
                    kontRow.Append(CreateTableCell(item.Telj_Kont, JustificationValues.Left, 1, 2000));
                    kontRow.Append(CreateTableCell(item.Pont_Kont, JustificationValues.Left, 1, 2000));
                    kontRow.Append(CreateTableCell(item.Elhat_Kont, JustificationValues.Left, 1, 2000));
                    kontRow.Append(CreateTableCell(item.Bes_Kont, JustificationValues.Left, 1, 2000));
                    table.Append(kontRow);

                    TableRow vizHeader = new TableRow();
                    TableCell cell5 = CreateTableCell("Alapvető vizsgálati eljárások", JustificationValues.Center, 5);
                    vizHeader.Append(cell5);
                    table.Append(vizHeader);

                    TableRow vizRow = new TableRow();
                    vizRow.Append(CreateTableCell(item.Elof_Vizsg, JustificationValues.Left, 1, 2000));
                    vizRow.Append(CreateTableCell(item.Telj_Vizsg, JustificationValues.Left, 1, 2000));
                    vizRow.Append(CreateTableCell(item.Pont_Vizsg, JustificationValues.Left, 1, 2000));
                    vizRow.Append(CreateTableCell(item.Elhat_Vizsg, JustificationValues.Left, 1, 2000));
                    vizRow.Append(CreateTableCell(item.Bes_Vizsg, JustificationValues.Left, 1, 2000));
                    table.Append(vizRow);

                    body.Append(table);
                }

                // Save the document
                mainPart.Document.Save();
            }
            // Returned after the using block has finished writing the package.
            return "A dokumetumot létrehoztam: " + filePath;
        }

        /// <summary>
        /// Maps a nullable flag in three ways: true gives Igen, false gives Nem, and null gives
        /// n/a. Comparing bool? with == never reads Value, so null cannot throw here.
        /// </summary>
        private static string GetBoolString(bool? value)
        {
            if (value == true)
                return "Igen";
            else if (value == false)
                return "Nem";
            else
                return "n/a";
        }

        /// <summary>
        /// Maps the 0 to 2 scale to Alacsony, Közepes and Magas. Every other byte value, from 3 to
        /// 255, returns n/a. Used for the likelihood and magnitude rows.
        /// </summary>
        private static string GetByteString(byte value)
        {
            if (value == 0)
                return "Alacsony";
            else if (value == 1)
                return "Közepes";
            else if (value == 2)
                return "Magas";
            else
                return "n/a";
        }

        /// <summary>
        /// Has the same shape as GetByteString but returns level names. Both reports use it for the
        /// Ered, Ellkock and Lenyeg fields.
        /// </summary>
        private static string GetKockazatSzint(byte value)
        {
            if (value == 0)
                return "Standard";
            else if (value == 1)
                return "Fokozott";
            else if (value == 2)
                return "Jelentős";
            else
                return "n/a";
        }

        /// <summary>
        /// Builds one cell holding one paragraph with one run of text. A columnSpan above 1 adds a
        /// GridSpan. A width above 0 sets a fixed width in dxa, while 0 leaves the width to Word's
        /// layout. For example, ("Összeg", Right, 1) gives an unspanned, auto-width, vertically
        /// centred, right-justified cell.
        /// </summary>
        private static TableCell CreateTableCell(string text, JustificationValues justification, int columnSpan = 1, int width = 0)
        {
            TableCell cell = new TableCell(new Paragraph(new Run(new Text(text))));
            TableCellProperties properties = new TableCellProperties();

            if (columnSpan > 1)
            {
                properties.Append(new GridSpan() { Val = columnSpan });
            }

            if (width > 0)
            {
                // PrependChild puts the width ahead of any GridSpan added above, matching the
                // order the cell-properties schema requires: width, then span, then vertical
                // alignment.
                properties.PrependChild(new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = width.ToString() });
            }

            // Appended last, so vertical alignment comes after width and span inside the
            // properties.
            properties.Append(new TableCellVerticalAlignment() { Val = TableVerticalAlignmentValues.Center });

            // Create and set paragraph alignment
            var paragraphProperties = new ParagraphProperties(new Justification() { Val = justification });
            // Inserted at index 0 so the justification properties come before the run, as the
            // paragraph schema requires.
            cell.GetFirstChild<Paragraph>().InsertAt(paragraphProperties, 0);

            // Cell properties must be the cell's first child, ahead of its paragraph, hence
            // PrependChild rather than Append.
            cell.PrependChild(properties);
            return cell;
        }
    }
}
