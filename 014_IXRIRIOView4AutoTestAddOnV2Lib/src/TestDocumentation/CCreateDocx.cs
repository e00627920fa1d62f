/*
 * Builds a German-language Word test report at one file path with the Open XML SDK.
 * CreateWordprocessingDocument writes a package holding an empty body. GenerateCoversheet,
 * GenerateInfoSheet and GenerateOverviewSheet each reopen that file for editing, collect headings,
 * text and tables in a fresh Body, append it to the document's body and save, so the order of
 * calls sets the order of chapters 1 to 3. GenerateSubTestTable instead works on a document the
 * caller already holds open and leaves it open. Paragraphs, rows, cells and table properties come
 * from helper classes, and the two nested enums pick their styles.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestDoku;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestDocumentation
{
    /// <summary>
    /// Holds only the target path. The file must exist before any Generate method runs, because
    /// those methods call Open rather than Create.
    /// </summary>
    public class CCreateDocx
    {
        /// <summary>
        /// Path shared by every method except GenerateSubTestTable, which works on the document
        /// object it is passed instead.
        /// </summary>
        public string m_strfilePath { get; set; }
        /// <summary>
        /// Only stores the path. Nothing is written to disk until CreateWordprocessingDocument
        /// runs.
        /// </summary>
        public CCreateDocx(string a_strFilePath) 
        {
            m_strfilePath = a_strFilePath;
        }

        /// <summary>
        /// Writes a new package whose main part holds a Document with one empty Body. Disposing at
        /// the end of the using block saves and closes the file, so later Open calls on the same
        /// path can see it.
        /// </summary>
        public void CreateWordprocessingDocument()
        {
            // The using block must close before any Generate method opens the same path, because a
            // package is written out when it is disposed.
            using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument document = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Create(m_strfilePath, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                // Add a main document part.
                DocumentFormat.OpenXml.Packaging.MainDocumentPart mainPart = document.AddMainDocumentPart();
                // Create the document structure and add some text.
                mainPart.Document = new DocumentFormat.OpenXml.Wordprocessing.Document();
                // The Generate methods call doc.Body.Append. Without this Body element,
                // Document.Body would be null and those calls would throw.
                mainPart.Document.AppendChild(new DocumentFormat.OpenXml.Wordprocessing.Body());
            }
        }

        /// <summary>
        /// Adds chapter 1: a title, the introduction, the purpose, the referenced documents with
        /// their table, and the abbreviations table, ending with a BreakPage paragraph. Elements
        /// appear in the document in the order they are appended to body.
        /// </summary>
        public void GenerateCoversheet()
        {
            // Open a WordprocessingDocument based on a file path.
            using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument wordDocument = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(m_strfilePath, true))
            {
                // Assign a reference to the existing document body.
                DocumentFormat.OpenXml.Wordprocessing.Document doc = wordDocument.MainDocumentPart.Document;
                // Collects everything for this chapter. It is appended to the existing body in one
                // step just before saving.
                DocumentFormat.OpenXml.Wordprocessing.Body body = new DocumentFormat.OpenXml.Wordprocessing.Body();
                // Builds header and data rows for both tables below.
                CTableRowCreater c_TableRowCreater = new CTableRowCreater();
                // Builds each paragraph from its text and a ParagraphStyleenum value.
                CCreateParagraph c_Paragraph = new CCreateParagraph();


                //definiert in welcher Form die Tabelle angezeigt wird
                DocumentFormat.OpenXml.Wordprocessing.Table table2 = new DocumentFormat.OpenXml.Wordprocessing.Table();
                table2.Append(new CGetTableProperties().GetReferenceTablePropoerties());//definiert die Eigenschaften der Tabelle ("Tabellenfomat")
                // The three columns add up to 882 + 6597 + 2143 = 9622.
                table2.Append(new CGetTableProperties().ReferenceTableGrid("882", "6597", "2143"));//Definiert die Breiten der einzelnen Spalten; mit 1/20 points multiplizieren um centimeter in mm zu ergeben


                // The three head labels match the three grid columns declared above.
                table2.Append(c_TableRowCreater.createReferenceHeadRow("Ref.No.", "Beschreibung", "Datum"));
                // The single reference entry. The last argument is false here, as in the blank row
                // below.
                table2.Append(c_TableRowCreater.createReferenceTableRow("[1]", "ISO/IEC/IEEE FDIS 29119-3:2013(E)", "04/2014",false));
                // A row of empty strings, which leaves a blank row under the reference entry.
                table2.Append(c_TableRowCreater.createReferenceTableRow("", "", "",false));

                // The abbreviations table uses the invisible property set and, unlike table2, gets
                // no TableGrid.
                DocumentFormat.OpenXml.Wordprocessing.Table table = new DocumentFormat.OpenXml.Wordprocessing.Table();
                table.Append(new CGetTableProperties().GetInvisibleTableProperties());
                // The head row takes no arguments, so its labels come from CTableRowCreater.
                table.Append(c_TableRowCreater.createShortcutHeadRow());
                // Each call adds one row made of an abbreviation and its meaning.
                table.Append(c_TableRowCreater.createShortcutTableRow("ID", "Eindeutiger Name des gesamten Tests"));
                table.Append(c_TableRowCreater.createShortcutTableRow("sID", "Eindeutiger Name des Sub-Tests"));

                // Texte
                string Text1 = "Auf nachfolgenden Seiten werden die durchgeführten Softwaretests detailliert beschrieben. Die erste Seite der Dokumentation dient der Erklärung des Zwecks der Tests, den verwendeten Richtlinien sowie eine Beschreibung der verwendeten Abkürzungen.";
                // Body text for section 1.1.
                string Text1_Headline1 = "Die nachfolgenden Tests werden durchgeführt um zu gewährleisten, dass eine neue Software oder an einer bestehenden Software durchgeführte Änderungen, den Ihnen zugedachten Zweck erfüllen und keine Fehler aufweisen. Mithilfe dieser automatisierten Tests soll eine möglichst hohe Prüftiefe erzielt werden. ";
                // Body text for section 1.2. It leads into table2, which is appended right after
                // it.
                string Text2_Headline1 = "Diese Dokumentation wurde entsprechend den Empfehlungen der in der nachfolgenden Tabelle aufgelisteten Schriften angefertigt";
                // Add paragraphs
                body.Append(c_Paragraph.createParagraph("Testdokumentation, Softwaretest", CCreateDocx.ParagraphStyleenum.CapitalHeadline));

                // Paragraphs 65 to 79 are appended in reading order. Each heading is followed by
                // its Standard text.
                body.Append(c_Paragraph.createParagraph("1. Einleitung", CCreateDocx.ParagraphStyleenum.Headline));
                body.Append(c_Paragraph.createParagraph(Text1, CCreateDocx.ParagraphStyleenum.Standard));
                
                body.Append(c_Paragraph.createParagraph("1.1 Zweck des Tests", CCreateDocx.ParagraphStyleenum.Headline));
                body.Append(c_Paragraph.createParagraph(Text1_Headline1, CCreateDocx.ParagraphStyleenum.Standard));

                body.Append(c_Paragraph.createParagraph("1.2 Bezogene Dokumente", CCreateDocx.ParagraphStyleenum.Headline));
                body.Append(c_Paragraph.createParagraph(Text2_Headline1, CCreateDocx.ParagraphStyleenum.Standard));
                // The references table is placed directly after the text of section 1.2 that
                // introduces it.
                body.Append(table2);

                // Empty Standard paragraph that keeps the references table apart from the next
                // heading.
                body.Append(c_Paragraph.createParagraph("", CCreateDocx.ParagraphStyleenum.Standard));

                body.Append(c_Paragraph.createParagraph("1.3 Abkürzungen", CCreateDocx.ParagraphStyleenum.Headline));
                body.Append(table);
                // An empty paragraph with the BreakPage style closes the chapter. The same pattern
                // ends every section in this file.
                body.Append(c_Paragraph.createParagraph("", CCreateDocx.ParagraphStyleenum.BreakPage));

                // Add save
                doc.Body.Append(body);

                // Save changes to the main document part.
                doc.Save();
            }
        }

        /// <summary>
        /// Adds chapter 2. It writes an intro, then one single-row table for each of the seven test
        /// steps, then a prose description, then a BreakPage paragraph. No data is passed in, so
        /// the content is the same on every call.
        /// </summary>
        public void GenerateInfoSheet()
        {

            using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument wordDocument = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(m_strfilePath, true))
            {
                
                // The open package's document. The new body is attached to its Body below.
                DocumentFormat.OpenXml.Wordprocessing.Document doc = wordDocument.MainDocumentPart.Document;
                // Local container for this chapter's elements.
                DocumentFormat.OpenXml.Wordprocessing.Body body = new DocumentFormat.OpenXml.Wordprocessing.Body();
                // Only createSubTestTableParamHeadRow is used from this helper here.
                CTableRowCreater c_TableRowCreater = new CTableRowCreater();
                // Builds every paragraph of this chapter.
                CCreateParagraph c_Paragraph = new CCreateParagraph();




                // Add paragraphs

                body.Append(c_Paragraph.createParagraph("2. Testablauf", CCreateDocx.ParagraphStyleenum.Headline));
                // Intro paragraph. The single-space paragraph after it acts as a spacer.
                body.Append(c_Paragraph.createParagraph("Nachfolgend wird der Ablauf eines Tests dargestellt. Es wird aufgezeigt, in welcher Reihenfolge die einzelnen Parameter gelesen, geschrieben und überwacht werden.", CCreateDocx.ParagraphStyleenum.Standard));
                // Holds a single space rather than an empty string. The code uses the same
                // single-space spacer inside the loop below.
                body.Append(c_Paragraph.createParagraph(" ", CCreateDocx.ParagraphStyleenum.Standard));

                // Seven step labels in run order. Each becomes its own boxed one-row table.
                string[] list = { "1. Verbindung zum Gerät aufbauen",
                "2. Konfigurationsparameter (ConfigureParams) in das Gerät schreiben",
                "3. Anfangswerte(PreValues) der Überwachungsparameter(WatchParams) prüfen",
                "4. Startparameter (StartParam) in das Gerät schreiben",
                "5. Aktive Werte (ActiveValues) der Überwachungsparameter prüfen bis die Funktion nicht mehr aktiv ist",
                "6. Die Erwarteten Werte (Expected Values) der Überwachungsparameter prüfen",
                "7. Die Verbindung zum Gerät trennen"};

                // A new Table is created on each pass, so the steps come out as separate boxes
                // with a spacer paragraph after each one.
                foreach (string name in list)
                {
                    // Fresh table per step. It gets no properties or grid here, only the head row.
                    DocumentFormat.OpenXml.Wordprocessing.Table table4 = new DocumentFormat.OpenXml.Wordprocessing.Table();
                    // "9354" and 16 are the same full-width and span values used for the section
                    // headings in GenerateSubTestTable.
                    table4.Append(c_TableRowCreater.createSubTestTableParamHeadRow(name, "9354", 16));
                    // The table goes into body before its spacer, which keeps each box and its gap
                    // together.
                    body.Append(table4);
                    // Spacer after each box. With the extra one after the loop, the last box is
                    // followed by two.
                    body.Append(c_Paragraph.createParagraph(" ", CCreateDocx.ParagraphStyleenum.Standard));
                }
                // Extra spacer before the description heading.
                body.Append(c_Paragraph.createParagraph(" ", CCreateDocx.ParagraphStyleenum.Standard));
                // Section 2.1 heading.
                body.Append(c_Paragraph.createParagraph("2.1 Beschreibung", CCreateDocx.ParagraphStyleenum.Headline));
                // Prose form of the seven steps above, as a single Standard paragraph. The
                // trailing + "" adds nothing to the text.
                body.Append(c_Paragraph.createParagraph("Zu Beginn wird die Verbindung zum Gerät aufgebaut. Daraufhin werden die Konfigurationsparameter ins Gerät geschrieben und gegebenenfalls werden die Parameter nach dem Schreiben erneut ausgelesen um zu überprüfen ob das Schreiben erfolgreich war. Anschließend wird kontrolliert ob alle Pre-Values erfüllt sind, falls nicht wird der Test abgebrochen.  Mit dem Schreiben der Start Parameter wird der Test gestartet. Es werden zyklisch alle Parameter, welche einen Eintrag im Feld ActiveValues haben, gelesen und der Wert mit dem eingetragenen Wert verglichen.  Sobald ein Parameter nicht mehr “Active“ signalisiert ist dieser Schritt beendet. Des Weiteren ist es möglich, mit dem Parameter “PostActionDelay“ eine Start-Verzögerung eines Parameters hinzuzufügen.  Der Parameter TimeOut stellt eine Zeit dar, innerhalb derer der Active-Value erreicht werden muss. Geschieht dies nicht wird der Test beendet." +
                    "", CCreateDocx.ParagraphStyleenum.Standard));

                // Page break ends chapter 2, so the overview starts on a new page.
                body.Append(c_Paragraph.createParagraph("", CCreateDocx.ParagraphStyleenum.BreakPage));

                // Add save
                doc.Body.Append(body);

                // Save changes to the main document part.
                doc.Save();
            }
        }

        
        
        /// <summary>
        /// Adds chapter 3: the test name, the totals and a status table with one row per entry in
        /// a_SubTestDicitionary. The name is read from Children[0], so that collection must hold at
        /// least one element. The total is taken from a_NumberofTests as given and is not counted
        /// from the dictionary.
        /// </summary>
        public void GenerateOverviewSheet(CFunctionTestXML a_GeneralTestData, Dictionary<string, CSubTestData> a_SubTestDicitionary, int a_NumberofTests)
        {
            

            using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument wordDocument = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(m_strfilePath, true))
            {
                // Assign a reference to the existing document body.
                DocumentFormat.OpenXml.Wordprocessing.Document doc = wordDocument.MainDocumentPart.Document;
                // Local container for this chapter, attached to the document's body at the end.
                DocumentFormat.OpenXml.Wordprocessing.Body body = new DocumentFormat.OpenXml.Wordprocessing.Body();
                // Builds the reference-style head and data rows of the status table.
                CTableRowCreater c_TableRowCreater = new CTableRowCreater();
                // Builds the heading, the three summary lines and the closing page break.
                CCreateParagraph c_Paragraph = new CCreateParagraph();


                //Überschrift
                body.Append(c_Paragraph.createParagraph("3. Übersicht", CCreateDocx.ParagraphStyleenum.Headline));
                // Takes the first child's name. An empty Children collection makes this line throw
                // before anything is saved.
                body.Append(c_Paragraph.createParagraph("Name des Tests: " + a_GeneralTestData.Children[0].name, CCreateDocx.ParagraphStyleenum.Standard));
                // The caller's count, printed as a decimal string.
                body.Append(c_Paragraph.createParagraph("Anzahl Tests insgesamt: " + a_NumberofTests.ToString(), CCreateDocx.ParagraphStyleenum.Standard));
                // The failed count is taken from the general test data, not from the TestState
                // values in the dictionary.
                body.Append(c_Paragraph.createParagraph("Anzahl der nicht erfolgreichen Tests: " + a_GeneralTestData.FailedChildrenCounter.ToString(), CCreateDocx.ParagraphStyleenum.Standard));

                //definiert in welcher Form die Tabelle angezeigt wird
                DocumentFormat.OpenXml.Wordprocessing.Table table3 = new DocumentFormat.OpenXml.Wordprocessing.Table();
                table3.Append(new CGetTableProperties().GetReferenceTablePropoerties());//definiert die Eigenschaften der Tabelle ("Tabellenfomat")
                // Column labels: number, name and status.
                table3.Append(c_TableRowCreater.createReferenceHeadRow("Nr.", "Name", "Status"));

                // Rows come out in the dictionary's enumeration order. Nothing here sorts them by
                // m_nTestSequentialNumber.
                foreach (KeyValuePair<string,CSubTestData> kvp in a_SubTestDicitionary)
                {
                    // Regular subtests show their number and state. Control entries show a fixed
                    // label and a blank status.
                    if (!kvp.Value.m_bIsTestControl)
                    {
                        // For number 3, name "Reset" and state Success, the row reads "3", "
                        // Reset", " Success". The enum's ToString gives the member name.
                        table3.Append(c_TableRowCreater.createReferenceTableRow(kvp.Value.m_nTestSequentialNumber.ToString(), " " + kvp.Value.m_strTestName, " " + kvp.Value.TestState.ToString(),true));
                    }
                    else
                    {
                        // A control entry has "Steuerung" in the number column, two spaces as its
                        // status and false as the last argument.
                        table3.Append(c_TableRowCreater.createReferenceTableRow("Steuerung", " " + kvp.Value.m_strTestName, "  ", false));
                    }
                   
                }
                // The table is appended after the three summary paragraphs and before the page
                // break.
                body.Append(table3);
                // Page break ends the overview chapter.
                body.Append(c_Paragraph.createParagraph("", CCreateDocx.ParagraphStyleenum.BreakPage));

                // Add save
                doc.Body.Append(body);

                // Save changes to the main document part.
                doc.Save();
            }

        }

        /// <summary>
        /// Style selector passed together with each text to CCreateParagraph.createParagraph. In
        /// this file Headline, CapitalHeadline, Standard and BreakPage are passed.
        /// </summary>
        public enum ParagraphStyleenum
        {
            Headline,
            CapitalHeadline,
            Standard,
            SmallTable,
            BreakPage,
            BreakColumn,
            TabChar
        }
        /// <summary>
        /// Cell style selector passed to CTableCellCreater.createNewTableCell. Here Head marks
        /// label cells, Standard marks value cells and HeadParam marks the full-width description
        /// label.
        /// </summary>
        public enum CellStyle
        {
            Head,
            Standard,
            StandardParam,
            HeadParam,
            TabCell
        }



        /// <summary>
        /// Appends one bordered table for a single subtest to an already open document and saves
        /// it. The caller opens Document and disposes it, since nothing here closes it. Elements go
        /// in this order: properties, numbered headline, grid, header rows, description, optional
        /// parameter sections, result, and an optional data-logger picture followed by a page
        /// break.
        /// </summary>
        public void GenerateSubTestTable(CSubTestData a_SubTestData, DocumentFormat.OpenXml.Packaging.WordprocessingDocument Document)
        {
            

                // Assign a reference to the existing document body.
                DocumentFormat.OpenXml.Wordprocessing.Document doc = Document.MainDocumentPart.Document;

                //Container
                DocumentFormat.OpenXml.Wordprocessing.Table VisibleTableContainer = new DocumentFormat.OpenXml.Wordprocessing.Table();
                // Builds the numbered headline and the closing page break.
                CCreateParagraph c_Paragraph = new CCreateParagraph();
                // Builds the parameter section heads and the parameter rows.
                CTableRowCreater c_TableRowCreater = new CTableRowCreater();
                


                // Create the Table.
                DocumentFormat.OpenXml.Wordprocessing.TableProperties c_TableProperty = new DocumentFormat.OpenXml.Wordprocessing.TableProperties();
                // Six border kinds cover the outer edges and the inner horizontal and vertical
                // lines, so every cell is boxed.
                DocumentFormat.OpenXml.Wordprocessing.TableBorders c_TableBorders = new DocumentFormat.OpenXml.Wordprocessing.TableBorders();
                // One instance of each border element is appended once, so the same object is
                // never added twice.
                DocumentFormat.OpenXml.Wordprocessing.BorderType[] borders = {
                                                        new DocumentFormat.OpenXml.Wordprocessing.TopBorder(),
                                                        new DocumentFormat.OpenXml.Wordprocessing.BottomBorder(),
                                                        new DocumentFormat.OpenXml.Wordprocessing.LeftBorder(),
                                                        new DocumentFormat.OpenXml.Wordprocessing.RightBorder(),
                                                        new DocumentFormat.OpenXml.Wordprocessing.InsideHorizontalBorder(),
                                                        new DocumentFormat.OpenXml.Wordprocessing.InsideVerticalBorder()};

                foreach (var border in borders)
                {
                    // All six borders use a single solid line.
                    border.Val = new DocumentFormat.OpenXml.EnumValue<DocumentFormat.OpenXml.Wordprocessing.BorderValues>(DocumentFormat.OpenXml.Wordprocessing.BorderValues.Single);
                    // Hex RGB colour; "000000" is black.
                    border.Color = "000000";
                    c_TableBorders.Append(border);
                }

                c_TableProperty.Append(c_TableBorders);
                // Points at a table style by its id.
                c_TableProperty.Append(new DocumentFormat.OpenXml.Wordprocessing.TableStyle() { Val = "Tabellenraster" });
                // Width in dxa (twentieths of a point). 9354 equals the sum of the fourteen grid
                // columns below.
                c_TableProperty.Append(new DocumentFormat.OpenXml.Wordprocessing.TableWidth() { Width = "9354", Type = DocumentFormat.OpenXml.Wordprocessing.TableWidthUnitValues.Dxa });
                // Fixed layout keeps the given column widths instead of resizing to fit the
                // content.
                c_TableProperty.Append(new DocumentFormat.OpenXml.Wordprocessing.TableLayout() { Type = DocumentFormat.OpenXml.Wordprocessing.TableLayoutValues.Fixed });
                // Val 04A0 is the hex bitmask of the flags set below: first row 0x0020 + first
                // column 0x0080 + no vertical banding 0x0400 = 0x04A0.
                c_TableProperty.Append(new DocumentFormat.OpenXml.Wordprocessing.TableLook()
                {
                    Val = "04A0",
                    FirstRow = true,
                    LastRow = false,
                    FirstColumn = true,
                    LastColumn = false,
                    NoHorizontalBand = false,
                    NoVerticalBand = true
                });




                // Fourteen grid columns. Their widths add up to 9354, matching TableWidth.
                DocumentFormat.OpenXml.Wordprocessing.TableGrid c_TableGrid = new DocumentFormat.OpenXml.Wordprocessing.TableGrid();
                // Summed in order: 1101 + 1134 + 850 + 567 + 522 + 187 + 567 + 425 + 142 + 929 +
                // 205 + 709 + 221 + 1795 = 9354.
                string[] widths = { "1101", "1134", "850","567","522", "187","567","425", "142", "929", "205", "709", "221", "1795" };
                foreach (string width in widths)
                {
                    // Each width string becomes one GridColumn, in the order listed.
                    DocumentFormat.OpenXml.Wordprocessing.GridColumn gridColumn = new DocumentFormat.OpenXml.Wordprocessing.GridColumn();
                    gridColumn.Width = width;
                    c_TableGrid.Append(gridColumn);
                }

                
                // Table properties are appended first as the table's first child.
                VisibleTableContainer.Append(c_TableProperty);
                

                // The headline joins the number and name. For example, 4 and "Reset" give "4.
                // Reset".
                VisibleTableContainer.Append(c_Paragraph.createParagraph(a_SubTestData.m_nTestSequentialNumber+". " + a_SubTestData.m_strTestName, CCreateDocx.ParagraphStyleenum.Headline));
                
                

                // First header row: sID label, sID value and "Subtest" label. Widths 1101 + 2551 +
                // 5702 = 9354 and spans 3 + 3 + 10 = 16.
                DocumentFormat.OpenXml.Wordprocessing.TableRow HeadRow0 = new DocumentFormat.OpenXml.Wordprocessing.TableRow();
                // Row properties carrying a GridSpan of 16 are appended before the cells.
                DocumentFormat.OpenXml.Wordprocessing.TableRowProperties HeadRowpropertys0 = new DocumentFormat.OpenXml.Wordprocessing.TableRowProperties(new DocumentFormat.OpenXml.Wordprocessing.GridSpan() { Val = 16 });
                HeadRow0.Append(HeadRowpropertys0);
                HeadRow0.Append(CTableCellCreater.createNewTableCell("sID", "1101", 3, CCreateDocx.CellStyle.Head));
                HeadRow0.Append(CTableCellCreater.createNewTableCell(a_SubTestData.m_strSiD, "2551", 3, CCreateDocx.CellStyle.Standard)); //sID-Titel
                HeadRow0.Append(CTableCellCreater.createNewTableCell("Subtest", "5702", 10, CCreateDocx.CellStyle.Head));//Text :"Subtest"
                // Date and time row. Widths 1101 + 2551 + 1276 + 4426 = 9354 and spans 3 + 3 + 3 +
                // 7 = 16.
                DocumentFormat.OpenXml.Wordprocessing.TableRow HeadRow1 = new DocumentFormat.OpenXml.Wordprocessing.TableRow();
                HeadRow1.Append(CTableCellCreater.createNewTableCell("Datum", "1101", 3, CCreateDocx.CellStyle.Head));
                HeadRow1.Append(CTableCellCreater.createNewTableCell(a_SubTestData.m_strDate, "2551", 3, CCreateDocx.CellStyle.Standard));
                HeadRow1.Append(CTableCellCreater.createNewTableCell("Uhrzeit", "1276", 3, CCreateDocx.CellStyle.Head));
                HeadRow1.Append(CTableCellCreater.createNewTableCell(a_SubTestData.m_strTime, "4426", 7, CCreateDocx.CellStyle.Standard));
                // A single full-width HeadParam cell labels the description rows that follow.
                DocumentFormat.OpenXml.Wordprocessing.TableRow HeadRow2 = new DocumentFormat.OpenXml.Wordprocessing.TableRow();
                HeadRow2.Append(CTableCellCreater.createNewTableCell("Beschreibung", "9354", 16, CCreateDocx.CellStyle.HeadParam));


                // The grid is appended after the headline, and all three header rows follow it in
                // order.
                VisibleTableContainer.Append(c_TableGrid);
                VisibleTableContainer.Append(HeadRow0);
                VisibleTableContainer.Append(HeadRow1);
                VisibleTableContainer.Append(HeadRow2);
                // One full-span row per description string. An empty list yields the label row and
                // no text rows.
                foreach (string strText in a_SubTestData.m_strDescriptionList)
                {
                    DocumentFormat.OpenXml.Wordprocessing.TableRow normalRow = new DocumentFormat.OpenXml.Wordprocessing.TableRow();
                    normalRow.Append(CTableCellCreater.createNewTableCell(strText, "2338", 16, CCreateDocx.CellStyle.Standard));
                    VisibleTableContainer.Append(normalRow);
                }

                // When this flag is false, all three parameter sections are left out. The results
                // section below is always written.
                if (a_SubTestData.documentateParamLists)
                {
                    //Start-Parameter
                    VisibleTableContainer.Append(c_TableRowCreater.createSubTestTableParamHeadRow("Start Parameter", "9354", 16));
                    // Column labels for the start parameters come from CTableRowCreater.
                    VisibleTableContainer.Append(c_TableRowCreater.createStartParamTableHeadRow());
                    // Each inner list is turned into one row by createParamTableRow.
                    foreach (List<string> strParamList in a_SubTestData.m_strStartParamValueLists)
                    {
                        VisibleTableContainer.Append(c_TableRowCreater.createParamTableRow(strParamList));
                    }
                    //Vorkonfiguration

                    VisibleTableContainer.Append(c_TableRowCreater.createSubTestTableParamHeadRow("Vorkonfiguration", "9354", 14));
                    // Column heads for the preconfiguration rows.
                    VisibleTableContainer.Append(c_TableRowCreater.createPreConfigTableHeadRow());
                    // One row per preconfiguration value list.
                    foreach (List<string> strParamList in a_SubTestData.m_strPreConfigValueLists)
                    {
                        VisibleTableContainer.Append(c_TableRowCreater.createParamTableRow(strParamList));
                    }

                    //Beobachtungswerte

                    VisibleTableContainer.Append(c_TableRowCreater.createSubTestTableParamHeadRow("Beobachtungswerte", "9354", 16));
                    // Column heads for the watched parameters.
                    VisibleTableContainer.Append(c_TableRowCreater.createWatchParamTableHeadRow());
                    // One row per watched-parameter list.
                    foreach (List<string> strParamList in a_SubTestData.m_strWatchParamLists)
                    {
                        VisibleTableContainer.Append(c_TableRowCreater.createParamTableRow(strParamList));
                    }
                }






                // The data logger table is read from the subtest data into dt.
                DataTable dt = a_SubTestData.DataloggerData;

                //Ergebnisse
                VisibleTableContainer.Append(c_TableRowCreater.createSubTestTableParamHeadRow("Ergebnisse:", "9354", 16));
                // Only Success prints the fixed no-error text. Every other state prints
                // m_strErrorText in a single full-width row.
                if (a_SubTestData.TestState == CFunctionTestXML.MyTestStatus.Success)
                {
                    // Fixed text for a passed subtest.
                    DocumentFormat.OpenXml.Wordprocessing.TableRow ErrorRow = new DocumentFormat.OpenXml.Wordprocessing.TableRow();
                    ErrorRow.Append(CTableCellCreater.createNewTableCell("Es sind keine Fehler aufgetreten", "9354", 16, CCreateDocx.CellStyle.Standard));
                    VisibleTableContainer.Append(ErrorRow);
                }
                else
                {
                    // Failure row built from the subtest's error text.
                    DocumentFormat.OpenXml.Wordprocessing.TableRow ErrorRow = new DocumentFormat.OpenXml.Wordprocessing.TableRow();
                    ErrorRow.Append(CTableCellCreater.createNewTableCell(a_SubTestData.m_strErrorText, "9354", 16, CCreateDocx.CellStyle.Standard));
                    VisibleTableContainer.Append(ErrorRow);
                }

                //bild aus datenlogger: 

                if (a_SubTestData.DataLoggerPicFile != null)
                {
                    // The picture goes into the document through the main part and is then
                    // appended to the container.
                    VisibleTableContainer.Append(CCreatePicture.InsertAPictureFromFile(Document.MainDocumentPart, a_SubTestData.DataLoggerPicFile));
                    // Page break after the picture, so the next subtest starts on a new page.
                    VisibleTableContainer.Append(c_Paragraph.createParagraph("", CCreateDocx.ParagraphStyleenum.BreakPage));
                    // The image file is deleted only after it has been handed to the insert call,
                    // since it is passed by path.
                    if (File.Exists(a_SubTestData.DataLoggerPicFile))
                    {
                        File.Delete(a_SubTestData.DataLoggerPicFile);
                    }
                }

                

                // Add save
                
                doc.Body.Append(VisibleTableContainer);

                // Save changes to the main document part.
                doc.Save();
        }
    
    
    }
}
