/*
 * Builds .docx files with the Open XML SDK from stored question and answer records read through
 * the context. GenerateDocument loads the rows for one program id and hands them to
 * CreateFormattedDocx. That method writes a heading, then for each row a bold question, an
 * optional three-way answer marker, and the response as either plain text or an embedded RTF
 * chunk. CreateFormattedDocxFromStringBuilder instead writes a sentence built from two records
 * stored under program id -1. It then turns each blank-line-separated block of text into a title
 * paragraph plus a bordered table. Both paths return a status string rather than the document.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Ixnenex.View;

internal class RtfToDocxConverter
{
    /// <summary>
    /// GenerateDocument reads the rows for one program from this context, and the summary sentence
    /// reads the program id -1 records from it.
    /// </summary>
    private readonly Context _context;

    public RtfToDocxConverter(Context context)
    {
        _context = context;
    }

    /// <summary>
    /// Only rows whose MunkaProgId equals munkpid are used, in the order the query returns them.
    /// Any exception, including one from writing the file or parsing RTF, is caught and returned as
    /// a message string. Callers must therefore inspect the returned text to tell success from
    /// failure.
    /// </summary>
    public string GenerateDocument(int munkpid, string outputFileName)
    {
        try
        {
            var file_Mentess = _context.File_mentes
                .Where(f => f.MunkaProgId == munkpid)
                .Select(f => new File_mentes_seged
                {
                    DocType = f.DocType,
                    IgenValasz = f.IgenValasz,
                    DataQuestion = f.DataQuestion,
                    DataResponse = f.DataResponse
                })
                .ToList();

            return CreateFormattedDocx(file_Mentess, outputFileName);
        }
        catch (Exception ex)
        {
            return "Hiba történt: " + ex.Message;
        }
    }

    /// <summary>
    /// Unlike GenerateDocument, this method has no catch, so exceptions from the query or from
    /// writing the file reach the caller. The whole builder content is passed as one string, with
    /// bold text at size "22".
    /// </summary>
    public string CreateFormattedDocxFromStringBuilder(StringBuilder data, string fileName)
    {
        using (WordprocessingDocument wordDoc = WordprocessingDocument.Create(fileName, WordprocessingDocumentType.Document))
        {
            MainDocumentPart mainPart = wordDoc.AddMainDocumentPart();
            mainPart.Document = new Document();
            Body body = mainPart.Document.AppendChild(new Body());
            AddSimpleTextWithFormattingWithEnter(body, data.ToString(), true, "22");
            // The document is saved before the using block disposes the package, so the body is
            // written to the file.
            mainPart.Document.Save();
        }

        return "A dokumetumot létrehoztam: " + fileName;
    }

    /// <summary>
    /// FontSize values are in half-points, so "24" is 12 pt for the heading and "22" is 11 pt for
    /// the questions and answers.
    /// </summary>
    private string CreateFormattedDocx(List<File_mentes_seged> data, string fileName)
    {
        using (WordprocessingDocument wordDoc = WordprocessingDocument.Create(fileName, WordprocessingDocumentType.Document))
        {
            MainDocumentPart mainPart = wordDoc.AddMainDocumentPart();
            mainPart.Document = new Document();
            Body body = mainPart.Document.AppendChild(new Body());

            AddSimpleTextWithFormatting(body, DokumentNew.MunkpSzoveg, true, "24");

            foreach (var entry in data)
            {
                AddSimpleTextWithFormatting(body, entry.DataQuestion, true, "22");

                // Only rows with DocType 2 get the centred answer marker under the question.
                if (entry.DocType == 2)
                {
                    AddIgenValasz(body, entry.IgenValasz);
                }

                if (IsRtf(entry.DataResponse))
                {
                    // The RTF chunk is appended to the same body through wordDoc, so it stays in
                    // order between this question and the next.
                    AddFormattedRtfText(wordDoc, entry.DataResponse);

                    // Soremelés hozzáadása
                    var lineBreakParagraph = new Paragraph(new Run(new Text("\n")));
                    body.AppendChild(lineBreakParagraph);
                }
                else if (entry.DataResponse != "+" && entry.DataResponse != "-")
                    AddSimpleTextWithFormatting(body, entry.DataResponse, false, "22");
            }

            mainPart.Document.Save();
        }

        return "A dokumetumot létrehoztam: " + fileName;
    }

    /// <summary>
    /// Writes a leading sentence, then splits text into blocks at blank lines. In each block, the
    /// first line containing ':' becomes its own paragraph, and the remaining non-blank lines
    /// become table rows whose cells are separated by tabs.
    /// </summary>
    private void AddSimpleTextWithFormattingWithEnter(Body body, string text, bool isBold, string fontSize)
    {
        // The first lookup matches any question containing the substring, while the second needs
        // an exact match. Both take the first record found under program id -1.
        var check = _context.File_mentes.Where(x => x.MunkaProgId == -1 && x.DataQuestion.Contains("A cég elnevezése")).FirstOrDefault();
        var checkt = _context.File_mentes.Where(x => x.MunkaProgId == -1 && x.DataQuestion == "Főtevékenység").FirstOrDefault();

        string[] split = null;

        if (checkt != null)
        {
            // The response is split on '|', and the third part is used. For example, "a|b|c" gives
            // ["a","b","c"] and prints "c"; with fewer than three parts, the placeholder text is
            // printed.
            split = checkt.DataResponse.Split('|');
        }

        var paragraphtt = new Paragraph();
        var runtt = new Run();
        var runPropertiestt = new RunProperties();
        if (isBold)
            runPropertiestt.Bold = new Bold();
        runPropertiestt.FontSize = new FontSize { Val = fontSize };
        runtt.Append(runPropertiestt);

        // With no company-name record the name is left empty.
        runtt.Append(new Text($"A {check?.DataResponse} fő tevékenységi köre a {(split != null && split.Length > 2 ? split[2] : "(A fő tevékenység kitöltendő)")}"));
        paragraphtt.Append(runtt);
        body.AppendChild(paragraphtt);

        // For example, "Title:\na\tb\nc\td\n\nNext" gives two blocks: "Title:\na\tb\nc\td" and
        // "Next".
        var lines = text.Split(new[] { "\r\n\r\n", "\n\n" }, StringSplitOptions.None);

        foreach (var line in lines)
        {
            string[] lines2 = line.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);

            // Line that contains ':' symbol
            var descriptionLine = lines2.FirstOrDefault(line => line.Contains(":"));
            if (descriptionLine != null)
            {
                var paragraph = new Paragraph();
                var run = new Run();
                var runProperties = new RunProperties();
                if (isBold)
                    runProperties.Bold = new Bold();
                runProperties.FontSize = new FontSize { Val = fontSize };
                run.Append(runProperties);

                run.Append(new Text(descriptionLine));
                paragraph.Append(run);
                body.AppendChild(paragraph);
            }

            // Remaining non-empty lines go into the table
            var tableLines = lines2.Where(line => !line.Equals(descriptionLine) && !string.IsNullOrWhiteSpace(line)).ToArray();
            if (tableLines.Length > 0)
            {
                Table table = new Table();
                // Border Size is given in eighths of a point, so 4 draws half-point single lines
                // on the outer edges and between all cells.
                OpenXmlElement[] child = new OpenXmlElement[]
               {
                            new TableBorders(new OpenXmlElement[]
                                { new TopBorder()
                                {
                                    Val=new EnumValue<BorderValues>(BorderValues.Single),
                                    Size=(uint)4
                                },
                                    new BottomBorder()
                                    {
                                            Val = new EnumValue<BorderValues>(BorderValues.Single),
                                    Size=(uint)4
                                },
                                    new LeftBorder()
                                    {
                                        Val = new EnumValue<BorderValues>(BorderValues.Single),
                                    Size=(uint)4
                                },
                                    new RightBorder()
                                    {
                                        Val = new EnumValue<BorderValues>(BorderValues.Single),
                                    Size=(uint)4
                                },
                                    new InsideHorizontalBorder()
                                    {
                                        Val = new EnumValue<BorderValues>(BorderValues.Single),
                                    Size=(uint)4
                                },
                                    new InsideVerticalBorder()
                                    {
                                        Val = new EnumValue<BorderValues>(BorderValues.Single),
                                        Size=(uint)4
                                    }
                                })
               };

                var tableProperties = new TableProperties(child);
                table.AppendChild(tableProperties);
                

                foreach (var tlln in tableLines)
                {
                    var rowNew = new TableRow();
                    // Each row gets as many cells as its line has tab-separated parts, so rows in
                    // one table can have different cell counts. An empty part still yields a cell
                    // with an empty paragraph.
                    var rowLine = tlln.Split(new[] { "\t" }, StringSplitOptions.None);
                    foreach (var rw in rowLine)
                    {
                        var cell = new TableCell();

                        var tableCellProperties = new TableCellProperties();
                        cell.Append(tableCellProperties);

                        var paragraph = new Paragraph();
                        var run = new Run();
                        var runProperties = new RunProperties();
                        if (isBold)
                            runProperties.Bold = new Bold();
                        runProperties.FontSize = new FontSize { Val = fontSize };
                        run.Append(runProperties);

                        run.Append(new Text(rw));
                        paragraph.Append(run);
                        cell.Append(paragraph);
                        rowNew.Append(cell);
                    }
                    table.Append(rowNew);
                }
                //Tábla beszúrása
                body.AppendChild(table);

                //Sortörés Tábla után
                var paragraphB = new Paragraph(new Run(new Break()));
                // An empty paragraph with a break after each table keeps the tables of consecutive
                // blocks from touching in the body.
                body.AppendChild(paragraphB);
            }
        }
    }

    private void AddSimpleTextWithFormatting(Body body, string text, bool isBold, string fontSize)
    {
        var paragraph = new Paragraph();
        var run = new Run();
        var runProperties = new RunProperties();
        if (isBold)
            runProperties.Bold = new Bold();
        runProperties.FontSize = new FontSize { Val = fontSize };
        run.Append(runProperties);
        run.Append(new Text(text));
        paragraph.Append(run);
        body.AppendChild(paragraph);
    }

    /// <summary>
    /// Renders a nullable answer as a centred, shaded word. True and false each get their own text
    /// and fill and are bold; null gets a third fill and normal weight.
    /// </summary>
    private void AddIgenValasz(Body body, bool? igenValasz)
    {
        var text = igenValasz == true ? " igen " : igenValasz == false ? " nem " : " n/a ";

        var fillColor = igenValasz == true ? "00FF00" : igenValasz == false ? "FF0000" : "C0C0C0";

        var isBold = igenValasz == true || igenValasz == false;

        var paragraph = new Paragraph();

        // Set justification to center
        var paragraphProperties = new ParagraphProperties();
        paragraphProperties.Justification = new Justification() { Val = JustificationValues.Center };
        paragraph.Append(paragraphProperties);

        var run = new Run();

        var runProperties = new RunProperties();
        if (isBold)
            runProperties.Bold = new Bold();
        // A Clear pattern shows the Fill colour as a solid background behind the run's text only.
        runProperties.Shading = new Shading()
        {
            Color = "auto",
            Fill = fillColor,
            Val = ShadingPatternValues.Clear
        };

        runProperties.FontSize = new FontSize { Val = "22" };
        run.Append(runProperties);
        run.Append(new Text(text));
        paragraph.Append(run);
        body.AppendChild(paragraph);
    }

    /// <summary>
    /// The RTF is loaded into a WinForms RichTextBox and saved back out as RTF, then stored as an
    /// alternative-format part. An AltChunk at the end of the body points to that part, and Word
    /// converts it to document content when the file is opened. Text that is not valid RTF makes
    /// the Rtf setter throw, which in the GenerateDocument path turns into the returned error
    /// message.
    /// </summary>
    private void AddFormattedRtfText(WordprocessingDocument wordDoc, string rtfText)
    {
        using (var richTextBox = new System.Windows.Forms.RichTextBox())
        {
            richTextBox.Rtf = rtfText;

            using (var stream = new MemoryStream())
            {
                richTextBox.SaveFile(stream, System.Windows.Forms.RichTextBoxStreamType.RichText);
                // Rewinding is required, or ReadToEnd would start at the end of the written data
                // and return an empty string.
                stream.Position = 0;

                using (StreamReader reader = new StreamReader(stream))
                {
                    string result = reader.ReadToEnd();

                    MainDocumentPart mainPart = wordDoc.MainDocumentPart;

                    // Alternatív formátumú RTF rész hozzáadása
                    AlternativeFormatImportPart chunk = mainPart.AddAlternativeFormatImportPart(AlternativeFormatImportPartType.Rtf);

                    using (MemoryStream i = new MemoryStream(Encoding.UTF8.GetBytes(result)))
                    {
                        chunk.FeedData(i);
                    }

                    AltChunk altChunk = new AltChunk();
                    // The AltChunk refers to the part by its relationship id, so this id must come
                    // from the same main part that owns the chunk.
                    altChunk.Id = mainPart.GetIdOfPart(chunk);
                    mainPart.Document.Body.AppendChild(altChunk);
                }
            }
        }
    }

    /// <summary>
    /// Leading whitespace is ignored, so "  {\rtf1 ..." counts as RTF, while null, empty text or
    /// text with any other prefix does not.
    /// </summary>
    private bool IsRtf(string text)
    {
        if (string.IsNullOrEmpty(text))
            return false;

        return text.TrimStart().StartsWith("{\\rtf");
    }
}
