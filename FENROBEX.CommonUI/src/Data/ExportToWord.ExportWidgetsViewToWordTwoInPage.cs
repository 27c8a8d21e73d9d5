/*
 * Writes a Word document to the given stream that places widget outputs two per page, each pair in
 * a two-column table followed by a page break. Every other template element goes through
 * CreateWordElements in the normal flow. The method walks the template's document structure in
 * order and sets shared instance fields, such as the next section break and the image size unit,
 * just before each builder call. Once the body is built, paragraph direction is pushed backward
 * from section properties and the package is saved and closed. Only after that are the table of
 * contents and the trailing blank page handled on the stream.
 */
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;

namespace FENROBEX.CommonUI.Data
{
    public partial class ExportToWord : IExportData
    {
        #region Export Widgets View To Word
        /// <summary>
        /// Returns PQZStatus.OK whenever it completes, so failures surface only as exceptions.
        /// widgetHeight and widgetWidth go unchanged to every widget call unless the lone-widget
        /// case below clears them; after that they stay null for the rest of the method.
        /// </summary>
        private PQZStatus ExportWidgetsViewToWordTwoInPage(Stream stream, List<IChartLayoutProvider> widgetsLayoutProvider, List<IWidgetBillingLayoutProvider> tableWidgetsLayoutProvider, List<IWidgetTableLayoutProvider> tableLayout, List<IWidgetCommonLayoutProvider> commonLayoutProviderList, WordTemplate wordTemplate, string widgetHeight = null, string widgetWidth = null)//TwoInPage
        {
            // Set only when a TableOfContents element is met, and passed to AddTOC once the
            // package is closed.
            bool tocAttached = false;
            using (var wordDocument = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
            {
                var mainPart = DefineDocumentMainPart(wordTemplate, wordDocument);
                mainPart.Document = new DocumentFormat.OpenXml.Wordprocessing.Document(new Body());

                AddBodySectionProperties(mainPart);

                AddHeaderElement(mainPart, wordTemplate.Header, wordTemplate.StylesMap);
                AddFooterElement(mainPart, wordTemplate.Footer, wordTemplate.StylesMap);

                // Widget entries are stripped from the first DocumentContent container only, so
                // that container carries no widget children when it is rendered through
                // CreateWordElements. Widgets are emitted by the paired-table loop instead.
                var containerElement = wordTemplate.DocumentStructure.Where(w => w.ElementType == WordElementType.DocumentContent).FirstOrDefault() as ContainerElement;
                if (containerElement != null)
                {
                    containerElement.ElementList.RemoveAll(elem => elem.ElementType == WordElementType.Widget);
                }

                foreach (var wordElement in wordTemplate.DocumentStructure)
                {
                    if (wordElement.ElementType == WordElementType.TableOfContents)
                    {
                        tocAttached = SetNeedAddTOC(mainPart);
                        _afterContentTable = true; // protection from widget after table of content - prevent adding explicit section break before widgets element
                    }

                    if (wordElement.ElementType == WordElementType.Widget)
                    {
                        // Widget elements take the first SectionContainer as the next break, while
                        // every other element takes the first SectionBreak after it.
                        _nextSectionBreak = wordTemplate.DocumentStructure.FirstOrDefault(s => s.ElementType == WordElementType.SectionContainer) as ContainerElement;

                        List<OpenXmlElement> elementList = new List<OpenXmlElement>();
                        string value;
                        // A case-insensitive "cm" value selects centimetres. Any other value, or a
                        // missing property, resets the flag so that a setting from an earlier
                        // widget element does not carry over.
                        if (wordElement.TryGetPropertyValue(WordElementPropertyType.ImageSizeType, out value))
                        {
                            if (value.ToLower() == "cm")
                            {
                                _imageSizeInCm = true;
                            }
                            else
                            {
                                _imageSizeInCm = false;
                            }
                        }
                        else
                        {
                            _imageSizeInCm = false;
                        }

                        // The counter advances inside the CreateWidgetElement argument lists: by
                        // two on a normal pass, and by one on the final pass of an odd count.
                        // Example: 5 providers give passes starting at i = 0, 2 and 4. The third
                        // pass places provider 4 alone and leaves i at 5, which ends the loop. An
                        // empty list produces no tables.
                        for (int i = 0; i < commonLayoutProviderList.Count;)
                        {
                            // Each pass builds a two-row table. The top row holds the first
                            // element returned for each widget, and the bottom row holds the
                            // remaining elements, so the two widgets' leading parts sit side by
                            // side above their bodies. Only the bottom-row cells get the fixed
                            // DEFAULT_WIDTH_FOR_WIDGETS_TABLE width, in dxa (twentieths of a
                            // point).
                            Table mainTable = new Table(new TableProperties(new TableBorders()));
                            TableRow tableRow = new TableRow();
                            TableRow tableRow1 = new TableRow();
                            TableCell CellOne = new TableCell(new TableCellProperties(new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = DEFAULT_WIDTH_FOR_WIDGETS_TABLE }));
                            TableCell CellTwo = new TableCell(new TableCellProperties(new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = DEFAULT_WIDTH_FOR_WIDGETS_TABLE }));
                            TableCell CellThree = new TableCell();
                            TableCell CellFour = new TableCell();

                            // True only for the last provider of an odd count, which is the widget
                            // that sits alone in its table. If the current widget element holds a
                            // WidgetsAndTables widget container with at least one inner widget,
                            // the explicit size is dropped and this lone widget is created with
                            // null height and width.
                            if (i + 1 == commonLayoutProviderList.Count && commonLayoutProviderList.Count % 2 != 0)
                            {
                                var documentContentContainerElement = wordElement as ContainerElement;
                                var widgetsAndTablesLayoutProvider = documentContentContainerElement.GetAllElements().Where(s => s.DataSourseType == DataSourceType.WidgetsAndTables && s.ElementType == WordElementType.Widget).FirstOrDefault() as ContainerElement;
                                if (widgetsAndTablesLayoutProvider != null)
                                {
                                    var innerWidgets = widgetsAndTablesLayoutProvider.ElementList;
                                    if (innerWidgets.Where(s => s.ElementType == WordElementType.Widget).FirstOrDefault() != null)
                                    {
                                        widgetHeight = null;
                                        widgetWidth = null;
                                    }
                                }
                            }
                            var elementFromTable = CreateWidgetElement(mainPart, wordElement, wordTemplate.StylesMap, null, null, widgetsLayoutProvider, tableWidgetsLayoutProvider, tableLayout, commonLayoutProviderList[i++], widgetHeight, widgetWidth);
                            // When the builder returns nothing, neither of this widget's cells is
                            // added to the rows.
                            if (elementFromTable != null && elementFromTable.Count() > 0)
                            {
                                CellThree.Append(elementFromTable.First());
                                List<OpenXmlElement> list = elementFromTable.ToList();
                                list.RemoveAt(0);
                                CellOne.Append(list);
                                tableRow.Append(CellThree);
                                tableRow1.Append(CellOne);
                            }

                            // On the odd tail, an empty paragraph fills the second top-row cell,
                            // because a Word table cell needs at least one block-level element.
                            // The bottom row then holds only CellOne.
                            if (i < commonLayoutProviderList.Count)
                            {
                                var elementFromTable2 = CreateWidgetElement(mainPart, wordElement, wordTemplate.StylesMap, null, null, widgetsLayoutProvider, tableWidgetsLayoutProvider, tableLayout, commonLayoutProviderList[i++], widgetHeight, widgetWidth);
                                if (elementFromTable2 != null && elementFromTable2.Count() > 0)
                                {
                                    CellFour.Append(elementFromTable2.First());
                                    List<OpenXmlElement> list = elementFromTable2.ToList();
                                    list.RemoveAt(0);
                                    CellTwo.Append(list);
                                    tableRow.Append(CellFour);
                                    tableRow1.Append(CellTwo);
                                }
                            }
                            else
                            {
                                CellTwo.Append(new Paragraph());
                                tableRow.Append(CellTwo);
                            }

                            mainTable.Append(tableRow);
                            mainTable.Append(tableRow1);
                            mainPart.Document.Body.Append(mainTable);
                            // A page break follows every table, including the last one, which
                            // gives the two-per-page layout.
                            mainPart.Document.Body.Append(new Paragraph(new Run(new Break() { Type = BreakValues.Page })));
                        }
                    }
                    else
                    {
                        // For non-widget elements, the next break is the first SectionBreak after
                        // this exact element in the structure. The element is matched by
                        // reference, so equal-looking entries elsewhere are not confused with it.
                        // The result is null when no break follows.
                        _nextSectionBreak = wordTemplate.DocumentStructure.SkipWhile(w => !ReferenceEquals(w, wordElement)).Skip(1).FirstOrDefault(w => w.ElementType == WordElementType.SectionBreak) as ContainerElement;

                        // The single-provider arguments take the first entry of each list, or null
                        // when a list is empty. A null or empty result appends nothing.
                        var elements = CreateWordElements(mainPart, wordElement, wordTemplate.StylesMap, null, null, widgetsLayoutProvider.FirstOrDefault(),
                                            tableWidgetsLayoutProvider.FirstOrDefault(), tableLayout.FirstOrDefault(), widgetsLayoutProvider, tableWidgetsLayoutProvider, tableLayout, commonLayoutProviderList, null, null);

                        if (elements != null && elements.Count() != 0)
                            mainPart.Document.Body.Append(elements);
                    }
                }

                if (_sectionBreakData != null)
                {
                    bool rtl = _rtl;

                    // The walk runs backward because a section's SectionProperties sit in the
                    // paragraph that ends it, so each section's setting is met before its own
                    // paragraphs. rtl starts from _rtl for the trailing paragraphs. A
                    // ParagraphProperties holding SectionProperties, outside the last body child,
                    // resets rtl according to whether it has BiDi and stops checking that
                    // paragraph. Every other ParagraphProperties gets a BiDi appended while rtl is
                    // true.
                    for (int r = mainPart.Document.Body.ChildElements.Count - 1; r >= 0; r--)
                    {
                        if (mainPart.Document.Body.ChildElements[r] is Paragraph)
                        {
                            foreach (var element in mainPart.Document.Body.ChildElements[r].ChildElements)
                            {
                                if (element is ParagraphProperties)
                                {
                                    if (element.ChildElements.Any(e => e is SectionProperties) && r != mainPart.Document.Body.ChildElements.Count - 1)
                                    {
                                        foreach (var child in element.ChildElements)
                                        {
                                            if (child is SectionProperties)
                                            {
                                                if ((child as SectionProperties).ChildElements.Any(c => c is BiDi))
                                                {
                                                    rtl = true;
                                                }
                                                else
                                                {
                                                    rtl = false;
                                                }
                                            }
                                        }

                                        break;
                                    }
                                    if (rtl)
                                    {
                                        element.Append(new BiDi());
                                    }
                                }
                            }
                        }
                    }

                    // Runs only when section-break data exists, and after the direction pass, so
                    // that pass sees the body exactly as the builders left it.
                    CreateLastSectionPropertiesForSectionBreak(mainPart);
                }

                mainPart.Document.Save();
            }

            // Disposing the document at the end of the using block flushes the package into the
            // stream. These two calls therefore work on the finished stream content rather than on
            // the open package.
            AddTOC(stream, tocAttached, _tocRTL);
            RemoveLastBlankPageFromDoc(stream);

            return PQZStatus.OK;
        }
        #endregion

    }
}
