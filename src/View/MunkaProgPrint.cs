/*
 * Builds an audit work program as a Word document with the Open XML SDK, writes it to a given
 * path, and returns a status message for the caller to show. The engagement data comes from
 * `File_mentes` rows in the shared `Context`; the caller supplies the balance-sheet risk items and
 * the program points as lists. `CreateWordDocument` first checks that the target file can be
 * opened and that the auditor name and company name exist, returning "Hiba" if not. It then
 * appends, in order, the title paragraphs, the client header table, the materiality table, the
 * summary sign-off table, one table per risk item and the program-point table. The static helpers
 * `CreateTableCell` and `CreateTableCell1` build every cell, and `GetKockazatSzint` turns risk
 * bytes into labels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Ixnenex.Model;
using static Ixnenex.ViewModel.Merleg_Tetel_Elteres;

namespace Ixnenex.View
{
    /// <summary>
    /// Holds only the database context, so each call to `CreateWordDocument` reads fresh data and
    /// builds an independent document.
    /// </summary>
    public class MunkaProgPrint
    {
        /// <summary>
        /// Queried only for `File_mentes` rows whose `MunkaProgId` is -1; those rows supply the
        /// auditor, company and materiality values.
        /// </summary>
        private readonly Context _context;

        public MunkaProgPrint(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns "Hiba" after showing a message box when the file is locked or required data is
        /// missing. Otherwise it returns a success text containing `filePath`. Every table is laid
        /// out on a five-column grid, so that rows with different spans line up. An existing file
        /// at `filePath` is replaced once the checks pass.
        /// </summary>
        public string CreateWordDocument(string filePath, List<File_kockazat1> Merleg_List, List<File_mentes> Vizsg_List)
        {
            
            // Check if the file is already open
            if (File.Exists(filePath))
            {
                // Opening an existing file with `FileMode.Open` requests read/write access with no
                // sharing, so it throws if another process holds the file. The catch takes any
                // exception, including a permissions error, as "file is open".
                try
                {
                    // The stream is disposed immediately, releasing the handle before
                    // `WordprocessingDocument.Create` needs the same path.
                    using (var fileStream = new FileStream(filePath, FileMode.Open))
                    {
                        // File is not locked
                    }
                }
                catch
                {
                    // The user is asked to close the file, and nothing is written.
                    CustomMessageBox.ShowOK("A fájl meg van nyitva. A folytatáshoz kérem, hogy zárja be ezt a fájlt.", "", "Rendben");
                    // Returning here leaves the existing file untouched, because `Create` has not
                    // yet run.
                    return "Hiba"; // File is already open
                }
            }

            // These name lookups use `Contains`, so a stored question with extra text around the
            // phrase still matches. When several rows match, `FirstOrDefault` takes the first one
            // the query returns.
            var Konyvvizsgalo = _context.File_mentes.Where(x=>x.MunkaProgId== -1 && x.DataQuestion.Contains("Könyvvizsgáló Neve")).FirstOrDefault();
            var Cég = _context.File_mentes.Where(x=>x.MunkaProgId== -1 && x.DataQuestion.Contains("A cég elnevezése")).FirstOrDefault();

            // Both checks run before the document is created, so a missing name never produces a
            // half-written file.
            if (Konyvvizsgalo== null)
            {
                // The message asks the user to enter the auditor's name on the main screen.
                CustomMessageBox.ShowOK("Kérem, hogy töltse ki a könyvvizsgáló nevét a Fő képrnyőn.", "", "Rendben");
                return "Hiba";
            }
            if (Cég == null)
            {
                // The message asks the user to fetch the company data.
                CustomMessageBox.ShowOK("Kérem, hogy kérje le a cég adatait.", "", "Rendben");
                return "Hiba";
            }


            // Create a new Word document
            using (WordprocessingDocument document =
                   WordprocessingDocument.Create(filePath, WordprocessingDocumentType.Document))
            {
                // A new document part
                MainDocumentPart mainPart = document.AddMainDocumentPart();
                // `Document` must be assigned before a `Body` can be appended to it.
                mainPart.Document = new Document();

                // A new document paragraph and content.
                Body body = mainPart.Document.AppendChild(new Body());
                // `FontSize` is in half-points, so "36" gives an 18 pt centred title.
                Paragraph para1 = new Paragraph(
                    new Run(
                        new RunProperties(
                            new DocumentFormat.OpenXml.Wordprocessing.FontSize() { Val = "36" }),
                        new Text("Könyvvizsgálati munkaprogram")))
                {
                    ParagraphProperties = new ParagraphProperties()
                    {
                        Justification = new Justification() { Val = JustificationValues.Center }
                    }
                };
                // The second title line uses the same 18 pt centred format, but its text is read
                // from `DokumentNew.MunkpSzoveg`.
                Paragraph para12 = new Paragraph(
                            new Run(
                                new RunProperties(
                                    new DocumentFormat.OpenXml.Wordprocessing.FontSize() { Val = "36" }),
                                new Text(DokumentNew.MunkpSzoveg)))
                {
                    ParagraphProperties = new ParagraphProperties()
                    {
                        Justification = new Justification() { Val = JustificationValues.Center }
                    }
                };
                body.Append(para1);
                body.Append(para12);
                // The empty paragraph separates the titles from the first table. Without it, Word
                // would place the table directly under the text.
                body.Append(new Paragraph());


                // Start creating the table
                int columnWidth = 10200 / 3;

                // Create the table
                Table table = new Table(
                    new TableProperties(
                        new TableBorders(
                            new TopBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                            new BottomBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                            new LeftBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                            new RightBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                            new InsideHorizontalBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                            new InsideVerticalBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 }
                        )
                    )
                );

                // Table header
                TableRow headerRow = new TableRow(
                    CreateTableCell1("Ügyfél: " + (!string.IsNullOrEmpty(Cég.DataResponse) ? Cég.DataResponse : ""), JustificationValues.Left, columnWidth, MergedCellValues.Restart), // Merge first cell
                     CreateTableCell1("Dátum: ", JustificationValues.Left, columnWidth),
                     CreateTableCell1("Készítette: " + (!string.IsNullOrEmpty(Konyvvizsgalo.DataResponse) ? Konyvvizsgalo.DataResponse : ""), JustificationValues.Left, columnWidth)
                );

                // The first cell uses `Continue` to merge vertically with the `Restart` cell
                // above, so the client name spans both header rows. The empty text is hidden by
                // the merge. Both rows print the auditor's name, once as "Készítette" and once as
                // "Jóváhagyta".
                TableRow headerRow2 = new TableRow(
                    CreateTableCell1("", JustificationValues.Left, columnWidth, MergedCellValues.Continue),
                     CreateTableCell1("Dátum: ", JustificationValues.Left, columnWidth),
                     CreateTableCell1("Jóváhagyta: " + (!string.IsNullOrEmpty(Konyvvizsgalo.DataResponse) ? Konyvvizsgalo.DataResponse : ""), JustificationValues.Left, columnWidth)
                ); 

                // Append header and data rows
                table.Append(headerRow);
                // Row order matters, because the `Continue` cell must follow the `Restart` cell in
                // the row directly above it.
                table.Append(headerRow2);

                // The empty paragraph after the table keeps it separate from the next one;
                // adjacent tables with no paragraph between them join in Word.
                body.Append(table);
                body.Append(new Paragraph());


                // Materiality table, with label cells spanning four grid columns and a
                // right-aligned value cell in the fifth.
                Table table2 = new Table(
                    new TableProperties(
                        new TableBorders(
                            new TopBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                            new BottomBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                            new LeftBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                            new RightBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                            new InsideHorizontalBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                            new InsideVerticalBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 }
                        )
                    )
                );


                // These questions are matched exactly, unlike the name lookups above, so the
                // stored text must be identical. If a row is missing, l_file is null, and its
                // value cell below is left empty.
                var l_file = _context.File_mentes.Where(x => x.MunkaProgId == -1 && x.DataQuestion == "Átfogó lényegesség értéke").FirstOrDefault();
                var l_file2 = _context.File_mentes.Where(x => x.MunkaProgId == -1 && x.DataQuestion == "Végrehajtási lényegesség értéke").FirstOrDefault();
                var l_file3 = _context.File_mentes.Where(x => x.MunkaProgId == -1 && x.DataQuestion == "E. elhanyagolható hiba értéke").FirstOrDefault();


                // The value cell falls back to an empty string through `?.` and `??` when the
                // matching row is missing.
                TableRow headerRow3 = new TableRow(
                    CreateTableCell("A pénzügyi kimutatások egészére vonatkozó lényegesség (eFt):", JustificationValues.Left, 4), // Merge first cell
                     CreateTableCell(l_file?.DataResponse ?? "", JustificationValues.Right)
                );

                TableRow headerRow4 = new TableRow(
                    CreateTableCell("Végrehajtási lényegesség (eFt):", JustificationValues.Left, 4), // Merge first cell
                     CreateTableCell(l_file2?.DataResponse ?? "", JustificationValues.Right)
                );

                // Only this row gives explicit widths: 8000 + 2000 = 10000 dxa. The other rows
                // have no width and take their column sizes from the grid.
                TableRow headerRow5 = new TableRow(
                    CreateTableCell("Elhanyagolható hiba (eFt):", JustificationValues.Left, 4, 8000)
                , CreateTableCell(l_file3?.DataResponse ?? "", JustificationValues.Right, 1, 2000)
                );

                // Append header and data rows
                table2.Append(headerRow3);
                table2.Append(headerRow4);
                table2.Append(headerRow5);
                body.Append(table2);

                body.Append(new Paragraph());



                // Summary sign-off table: a three-column statement, then a date cell and a
                // signature cell, five grid columns in all.
                Table table3 = new Table(
                         new TableProperties(
                            new TableBorders(
                                new TopBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                                new BottomBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                                new LeftBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                                new RightBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                                new InsideHorizontalBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                                new InsideVerticalBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 }
                        )));


                    // Spans are 3 + 1 + 1 = 5, matching the five-column grid used by the other
                    // tables.
                    TableRow headerRow6 = new TableRow(
                        CreateTableCell("Összegzés:", JustificationValues.Left, 3), // Merge first cell
                         CreateTableCell("Dátum", JustificationValues.Right, 1),
                         CreateTableCell("Aláírás", JustificationValues.Center, 1)
                    );
                    // The date cell is left empty. The signature cell is filled with the auditor's
                    // name, or an empty string when the stored response is null or empty.
                    TableRow dataRow41 = new TableRow(
                        CreateTableCell("A területen feltárt hibás állításokat felvezették a nem helyesbített hibás állítások összesítő lapjára ", JustificationValues.Left, 3), // Merge first cell
                         CreateTableCell("", JustificationValues.Right, 1),
                         CreateTableCell(!string.IsNullOrEmpty(Konyvvizsgalo.DataResponse) ? Konyvvizsgalo.DataResponse : "", JustificationValues.Center, 1)
                    );
                    // From this row on, widths are 6000 + 2000 + 2000 = 10000 dxa, the same total
                    // as the materiality table.
                    TableRow dataRow42 = new TableRow(
                        CreateTableCell("A területen feltárt rendszerbeli gyengeségeket felvezették a Vezetőségi levél pontok összesítő lapjára ", JustificationValues.Left, 3, 6000), // Merge first cell
                         CreateTableCell("", JustificationValues.Center, 1, 2000),
                         CreateTableCell(!string.IsNullOrEmpty(Konyvvizsgalo.DataResponse) ? Konyvvizsgalo.DataResponse : "", JustificationValues.Center, 1, 2000)
                    );
                    TableRow dataRow43 = new TableRow(
                        CreateTableCell("A területen kijelölt eljárásokat teljeskörűen elvégezték", JustificationValues.Left, 3, 6000), // Merge first cell
                         CreateTableCell("", JustificationValues.Right, 1, 2000),
                         CreateTableCell(!string.IsNullOrEmpty(Konyvvizsgalo.DataResponse) ? Konyvvizsgalo.DataResponse : "", JustificationValues.Center, 1, 2000)
                    );
                    TableRow dataRow44 = new TableRow(
                        CreateTableCell("A területen elegendő és megfelelő könyvvizsgálati bizonyítékot szereztek az összes releváns állítás tekintetében ", JustificationValues.Left, 3, 6000), // Merge first cell
                         CreateTableCell("", JustificationValues.Right, 1, 2000),
                         CreateTableCell(!string.IsNullOrEmpty(Konyvvizsgalo.DataResponse) ? Konyvvizsgalo.DataResponse : "", JustificationValues.Center, 1, 2000)
                    );

                    // Rows appear in the order they are appended, so the header row must come
                    // first.
                    table3.Append(headerRow6);
                    table3.Append(dataRow41);
                    table3.Append(dataRow42);
                    table3.Append(dataRow43);
                    table3.Append(dataRow44);

             // `AppendChild` adds the table as the next child of the body, the same as the
             // `Append` calls elsewhere.
             body.AppendChild(table3);
             body.Append(new Paragraph());


                
                // Adds one bordered table per risk item, with no paragraph between them. An empty
                // `Merleg_List` adds no tables here.
                foreach (File_kockazat1 File_Items in Merleg_List)
                {
                    Table teruletTabla = new Table(
              new TableProperties(
                  new TableBorders(
                      new TopBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                      new BottomBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                      new LeftBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                      new RightBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                      new InsideHorizontalBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                      new InsideVerticalBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 }
              )
                )
            );


                    // The name column spans 3, and the previous-year and current-year columns take
                    // 1 each, for 5 in total.
                    TableRow headerRow02 = new TableRow(
                                    CreateTableCell("Megnevezés", JustificationValues.Left, 3), // Merge first cell
                                     CreateTableCell("ElőzőÉv", JustificationValues.Right),
                                    CreateTableCell("TárgyÉv", JustificationValues.Right)
                    );

                    teruletTabla.Append(headerRow02);

                // Each balance-sheet item becomes one row under that item's header. "N0" formats
                // the values with the current culture's group separator and no decimal places.
                foreach (var File_Item_TetelAlap in File_Items.BalanceSheetItem)
                    {
                        TableRow File_Item1 = new TableRow(
                    CreateTableCell(File_Item_TetelAlap.Name, JustificationValues.Left, 3), // Merge first cell 
                    CreateTableCell(File_Item_TetelAlap.PreviousValue.ToString("N0"), JustificationValues.Right),
                    CreateTableCell(File_Item_TetelAlap.CurrentValue.ToString("N0"), JustificationValues.Right)
                );
                        teruletTabla.Append(File_Item1);

                    }

                    // A single cell with a span of 5 covers the full width as the risk section
                    // title.
                    TableRow riskTitleRow = new TableRow(
                                                CreateTableCell("Lényeges hibás állítások kockázata", JustificationValues.Center, 5) // Merge first cell
                    );

                    // Five assertion headers, one per grid column, in the same order as the five
                    // values in the next row.
                    TableRow riskColumnsRow = new TableRow(
                                    CreateTableCell("Előfordulás", JustificationValues.Center),
                     
                                    CreateTableCell("Teljesség", JustificationValues.Center),
                                     CreateTableCell("Pontosság", JustificationValues.Center),
                                      CreateTableCell("Elhatárolás", JustificationValues.Center),
                                       CreateTableCell("Besorolás", JustificationValues.Center)
                    );

                    // Each risk byte passes through `GetKockazatSzint`. For example, an
                    // `Elof_Lenyeg` value of 1 shows "Fokozott", and a value of 7 shows "n/a".
                    TableRow riskValuesRow = new TableRow(
                                              CreateTableCell(GetKockazatSzint(File_Items.Elof_Lenyeg), JustificationValues.Center, 1, 2000),
                                              CreateTableCell(GetKockazatSzint(File_Items.Telj_Lenyeg), JustificationValues.Center, 1, 2000),
                                              CreateTableCell(GetKockazatSzint(File_Items.Pont_Lenyeg), JustificationValues.Center, 1, 2000),
                                              CreateTableCell(GetKockazatSzint(File_Items.Elhat_Lenyeg), JustificationValues.Center, 1, 2000),

                                              CreateTableCell(GetKockazatSzint(File_Items.Bes_Lenyeg), JustificationValues.Center, 1, 2000)
                    );

                    // The title, column and value rows follow the balance rows, so the risk block
                    // closes each item's table.
                    teruletTabla.Append(riskTitleRow);
                    teruletTabla.Append(riskColumnsRow);
                    teruletTabla.Append(riskValuesRow);

                    // Each table is appended to the body inside the loop, so the item tables
                    // appear in `Merleg_List` order.
                    body.Append(teruletTabla);
                }
                body.Append(new Paragraph());
                // Program-point table, with one header row and one row per entry in `Vizsg_List`.
                Table table4 = new Table(
                         new TableProperties(
                            new TableBorders(
                                new TopBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                                new BottomBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                                new LeftBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                                new RightBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                                new InsideHorizontalBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 },
                                new InsideVerticalBorder { Val = new EnumValue<BorderValues>(BorderValues.Single), Size = 12 }
                        )));



                    // Spans are 2 + 1 + 1 + 1 = 5 columns, with widths 4000 + 3 × 2000 = 10000
                    // dxa.
                    TableRow programHeaderRow = new TableRow(
                        CreateTableCell("Programpontok ", JustificationValues.Center, 2, 4000), // Merge first cell
                         CreateTableCell("Állítások", JustificationValues.Center, 1, 2000),
                         CreateTableCell("Elvégezte ", JustificationValues.Center, 1, 2000),
                         CreateTableCell("Dátum/Ref.Szám ", JustificationValues.Center, 1, 2000)
                    );

                    table4.Append(programHeaderRow);

                    // Each row shows the question text in the merged first column and
                    // `OriginalName` under "Állítások". The "Elvégezte" and date cells are left
                    // empty. An empty list leaves only the header row.
                    foreach (Model.File_mentes programPont in Vizsg_List)
                    {
                        TableRow dataRow1 = new TableRow(
                   CreateTableCell(programPont.DataQuestion, JustificationValues.Left, 2), // Merge first cell
                    CreateTableCell(programPont.OriginalName, JustificationValues.Left),
                    CreateTableCell("", JustificationValues.Left, 1),
                    CreateTableCell("", JustificationValues.Left, 1)
                    );
                        table4.Append(dataRow1);
                    }

                // This table is the last element of the body; no spacer paragraph follows it.
                body.AppendChild(table4);

                // `Save` writes the document part before the `using` block disposes the package
                // and closes the file.
                mainPart.Document.Save();
                return "A dokumetumot létrehoztam: " + filePath;
            }
        }


        /// <summary>
        /// Maps the stored risk level: 0 to "Standard", 1 to "Fokozott", 2 to "Jelentős". Any other
        /// byte value prints "n/a" instead of throwing.
        /// </summary>
        private static string GetKockazatSzint(byte value)
        {
            if (value == (byte)0) return "Standard";
            else if (value == (byte)1) return "Fokozott";
            else if (value == (byte)2) return "Jelentős";
            else return "n/a";
        }



        /// <summary>
        /// Builds a cell with one paragraph. A `columnSpan` above 1 adds a `GridSpan`. A `width` of
        /// 0 or less writes no width element, so Word sizes the cell from the grid. Vertical
        /// alignment is always centred.
        /// </summary>
        public static TableCell CreateTableCell(string text, JustificationValues justification, int columnSpan = 1, int width = 0)
        {
            TableCell cell = new TableCell(new Paragraph(new Run(new Text(text))));
            TableCellProperties cellProperties = new TableCellProperties();

            // Merge cells if required
            if (columnSpan > 1)
            {
                // `GridSpan` counts grid columns, so a span of 3 makes one cell as wide as three
                // single cells.
                cellProperties.Append(new GridSpan() { Val = columnSpan });
            }

            // Set cell width if provided
            if (width > 0)
            {
                // `PrependChild` places the width before `GridSpan`, because the schema requires
                // `tcW` to come first in cell properties. Appending it instead would put the
                // elements out of order.
                cellProperties.PrependChild(new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = width.ToString() });
            }

            // Set cell alignment: Vertical
            cellProperties.Append(new TableCellVerticalAlignment() { Val = TableVerticalAlignmentValues.Center });

            // Set cell alignment: Horizontal
            ParagraphProperties paragraphProperties = new ParagraphProperties();
            // Horizontal alignment belongs to the paragraph, not to the cell properties.
            paragraphProperties.Justification = new Justification() { Val = justification };
            // Paragraph properties must be the paragraph's first child, before the run, so they
            // are inserted at index 0.
            cell.GetFirstChild<Paragraph>().InsertAt(paragraphProperties, 0);

            // Cell properties must be the first child of the cell, so they are prepended after the
            // paragraph already exists.
            cell.PrependChild(cellProperties);
            return cell;
        }


        /// <summary>
        /// Used only for the client header table. It always writes a width and can add vertical
        /// merging instead of a column span. Pass `Restart` on the top cell and `Continue` on the
        /// cells below it.
        /// </summary>
        public static TableCell CreateTableCell1(string text, JustificationValues justification, int width, MergedCellValues? merge = null)
        {
            TableCell tableCell = new TableCell();
            Paragraph tableCellText1 = new Paragraph(new Run(new Text(text)));
            ParagraphProperties paragraphProperties = new ParagraphProperties
            {
                Justification = new Justification() { Val = justification }
            };

            // `PrependChild` puts the paragraph properties ahead of the run, as the schema
            // requires.
            tableCellText1.PrependChild(paragraphProperties);

            TableCellProperties tableCellProperties = new TableCellProperties(
                new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = width.ToString() }
            );

            if (merge.HasValue)
            {
                // `VerticalMerge` follows `TableCellWidth` inside the properties, which keeps the
                // schema order.
                tableCellProperties.Append(new VerticalMerge() { Val = merge.Value });
            }

            tableCell.Append(tableCellProperties);

            // The properties are appended before the paragraph, so they stay the cell's first
            // child.
            tableCell.Append(tableCellText1);
            return tableCell;
        }









    }
}
