/*
 * Builds .docx files from a parsed Word template for three sources: a widgets view, a view and an
 * investigation. Each private exporter creates a WordprocessingDocument on the caller's stream,
 * prepares the main part, body section properties, header and footer, then walks the template's
 * DocumentStructure and appends whatever CreateWordElements returns for each element. When a
 * custom section break has set _sectionBreakData, a backward pass over the body spreads
 * right-to-left settings into paragraphs, and a final body section is appended. The package is
 * saved and closed before AddTOC and RemoveLastBlankPageFromDoc run on the same stream.
 * CreateWordElements dispatches on element type, and CreateWidgetTableLayout turns a provider's
 * DataTable into string headers and rows.
 */
using FENROBEX.CommonTask;
using FENROBEX.CommonUI.Data.Investigation;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Data.Investigation.Export.Word;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Path = System.IO.Path;

namespace FENROBEX.CommonUI.Data
{
    public partial class ExportToWord : IExportData
    {
        /// <summary>
        /// Exports widgets view to Word.
        /// </summary>
        private PQZStatus ExportWidgetsViewToWord(Stream stream, List<IChartLayoutProvider> widgetsLayoutProvider, List<IWidgetBillingLayoutProvider> tableWidgetsLayoutProvider, List<IWidgetTableLayoutProvider> tableLayout, List<IWidgetCommonLayoutProvider> commonLayoutProviderList, WordTemplate wordTemplate)
        {
            // Stays false unless the template holds a TableOfContents element; it is only read
            // after the package has been closed.
            var needAddToc = false;

            // The package writes to the caller's stream, and closing it at the end of the using
            // block comes before the TOC and blank-page steps, which work on that same stream.
            using (var wordPackage = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
            {
                // Assigning a new Document on the next line replaces whatever root the main part
                // held, so body content comes only from the loop below.
                var mainPart = DefineDocumentMainPart(wordTemplate, wordPackage);
                mainPart.Document = new Document(new Body());
                AddBodySectionProperties(mainPart);
                AddHeaderElement(mainPart, wordTemplate.Header, wordTemplate.StylesMap);
                AddFooterElement(mainPart, wordTemplate.Footer, wordTemplate.StylesMap);
                foreach (var wordElement in wordTemplate.DocumentStructure)
                {
                    // A TableOfContents element adds no body content here; it only records that a
                    // TOC is needed and sets _afterContentTable, which stays set for every later
                    // element of this export.
                    if (wordElement.ElementType == WordElementType.TableOfContents)
                    {
                        needAddToc = SetNeedAddTOC(mainPart);
                        _afterContentTable = true;
                        continue;//toc will be added after all the elemennts are in the doc (when closing the document)
                    }

                    // The first SectionBreak that appears later in DocumentStructure is looked up
                    // for each element, or null if none follows. For [Text, SectionBreak A, Text,
                    // SectionBreak B], the first Text sees A and the second Text sees B.
                    _nextSectionBreak = wordTemplate.DocumentStructure.FirstOrDefault(x => x.ElementType == WordElementType.SectionBreak && wordTemplate.DocumentStructure.IndexOf(x) > wordTemplate.DocumentStructure.IndexOf(wordElement)) as ContainerElement;

                    // Only the first provider of each list is passed as the current chart, billing
                    // and table provider; the full lists travel along for Widget elements.
                    var main = CreateWordElements(mainPart, wordElement, wordTemplate.StylesMap, null, null, widgetsLayoutProvider.FirstOrDefault(), tableWidgetsLayoutProvider.FirstOrDefault(), tableLayout.FirstOrDefault(), widgetsLayoutProvider, tableWidgetsLayoutProvider, tableLayout, commonLayoutProviderList);
                    // Element types that CreateWordElements does not handle yield null and are
                    // skipped, as are empty results.
                    if (main != null && main.Count() > 0)
                    {
                        mainPart.Document.Body.Append(main);
                    }
                }
                // Runs only when building the elements set _sectionBreakData; otherwise no RTL
                // pass is made and no final section is appended.
                if (_sectionBreakData != null)
                {
                    //define rtl if first custom section break is rtl
                    var docRtl = _rtl;
                    //look for the section breaks
                    var isRtlCount = mainPart.Document.Body.ChildElements.Count - 1;
                    // Walks the body from the end: a paragraph whose properties carry
                    // SectionProperties closes its section, so the paragraphs before it belong to
                    // that section. docRtl starts as _rtl for the trailing section, and each break
                    // paragraph met resets it from whether its SectionProperties holds BiDi.
                    // Example: body [P1, P2(sectPr with BiDi), P3, P4] with _rtl false: P4 and P3
                    // get nothing, P2 switches docRtl to true, and P1 receives BiDi. The last body
                    // child is never treated as a break.
                    for (int i = isRtlCount; i >= 0; i--)
                    {

                        // Only paragraphs are examined; tables and other blocks get no BiDi here,
                        // and a paragraph without ParagraphProperties is left as it is.
                        if (mainPart.Document.Body.ChildElements[i] is Paragraph)
                        {
                            foreach (var prop in mainPart.Document.Body.ChildElements[i].ChildElements)
                            {
                                if (prop is ParagraphProperties)
                                {
                                    // The break below leaves the loop over this paragraph's
                                    // children, so the section-break paragraph itself never gets
                                    // BiDi appended.
                                    if (prop.ChildElements.Any(x => x is SectionProperties) && i != mainPart.Document.Body.ChildElements.Count - 1)
                                    {
                                        //if it's the first we find that means there is no more than one, ignor the rest
                                        foreach (var item in prop.ChildElements)
                                        {
                                            if (item is SectionProperties)
                                            {
                                                if ((item as SectionProperties).ChildElements.Any(x => x is BiDi))
                                                {
                                                    docRtl = true;
                                                }
                                                else
                                                {
                                                    docRtl = false;
                                                }
                                            }
                                        }
                                        break;
                                    }
                                    //add rtl to paragraph properties
                                    if (docRtl) prop.Append(new BiDi());
                                }
                            }
                        }

                    }
                    // The section after the last custom break gets its own body-level properties
                    // built from _sectionBreakData and _rtl, the same value the pass above started
                    // with.
                    CreateLastSectionPropertiesForSectionBreak(mainPart); //last custom sectionbreak
                }
                // Writes the document part before the package is closed at the end of the using
                // block.
                mainPart.Document.Save();
            }

            // The TOC is inserted on the saved stream, once all body content exists, with _tocRTL
            // for its direction.
            AddTOC(stream, needAddToc, _tocRTL);

            RemoveLastBlankPageFromDoc(stream);
            // OK is returned whenever no exception escapes; errors during the build reach the
            // caller as exceptions, not as a status.
            return PQZStatus.OK;
        }

        /// <summary>
        /// Exports investigation to Word.
        /// </summary>
        public PQZStatus ExportFromInvestigation(Stream stream, IInvestigationLayoutProvider investigationLayoutProvider, bool scaleUnits, string templatePath = null)
        {
            WordTemplate wordTemplate;
            var status = ReadWordTemplate(templatePath, out wordTemplate);
            // A failed read or parse stops the export before anything is written to the stream.
            if (status != PQZStatus.OK)
            {
                return status;
            }

            return ExportInvestigationToWord(stream, investigationLayoutProvider, wordTemplate);
        }

        /// <summary>
        /// Exports investigation to Word.
        /// </summary>
        public PQZStatus ExportFromInvestigation(Stream stream, IInvestigationLayoutProvider investigationLayoutProvider, object wordTemplate)
        {
            // A null template also fails this check and gives FAILED_TO_PARSE_TEMPLATE instead of
            // an exception.
            if (!(wordTemplate is WordTemplate))
            {
                return PQZStatus.FAILED_TO_PARSE_TEMPLATE;
            }

            return ExportInvestigationToWord(stream, investigationLayoutProvider, wordTemplate as WordTemplate);
        }

        private PQZStatus ReadWordTemplate(string templatePath, out WordTemplate wordTemplate)
        {
            wordTemplate = null;
            var res = PQZStatus.OK;
            // Any exception from reading the file, including one for a null or missing path, or
            // from parsing is caught and turned into FAILED_TO_PARSE_TEMPLATE, with wordTemplate
            // left null.
            try
            {
                string templateString = System.IO.File.ReadAllText(templatePath);
                wordTemplate = WordTemplateXMLUtility.ReadWordTemplate(templateString);
            }
            catch
            {
                res = PQZStatus.FAILED_TO_PARSE_TEMPLATE;
            }
            return res;

        }


        #region View To Word
        /// <summary>
        /// Exports view to Word.
        /// </summary>
        private PQZStatus ExportViewToWord(Stream stream, IViewLayoutProvider viewLayoutProvider, WordTemplate wordTemplate)
        {
            // Same build sequence as the widgets export; only the section-break lookup for charts
            // and the providers passed differ.
            var needAddToc = false;

            using (var wordPackage = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
            {
                var mainPart = DefineDocumentMainPart(wordTemplate, wordPackage);
                mainPart.Document = new Document(new Body());
                AddBodySectionProperties(mainPart);
                AddHeaderElement(mainPart, wordTemplate.Header, wordTemplate.StylesMap);
                AddFooterElement(mainPart, wordTemplate.Footer, wordTemplate.StylesMap);
                foreach (var wordElement in wordTemplate.DocumentStructure)
                {
                    if (wordElement.ElementType == WordElementType.TableOfContents)
                    {
                        needAddToc = SetNeedAddTOC(mainPart);
                        _afterContentTable = true;
                        continue;//toc will be added after all the elements are in the doc (when closing the document)
                    }

                    _nextSectionBreak = wordTemplate.DocumentStructure.FirstOrDefault(x => x.ElementType == WordElementType.SectionBreak && wordTemplate.DocumentStructure.IndexOf(x) > wordTemplate.DocumentStructure.IndexOf(wordElement)) as ContainerElement;
                    // When no later top-level SectionBreak exists and the element is a Chart
                    // container, the last SectionBreak nested in its own ElementList is used
                    // instead. For [Text, Chart{..., SectionBreak X}], the Chart sees X.
                    if (_nextSectionBreak == null && wordElement.ElementType == WordElementType.Chart)
                    {
                        var ce = wordElement as ContainerElement;
                        if (ce != null) _nextSectionBreak = ce.ElementList.LastOrDefault(x => x.ElementType == WordElementType.SectionBreak) as ContainerElement;
                    }

                    // Only the view provider is passed; the investigation and widget providers
                    // stay null for every builder.
                    var main = CreateWordElements(mainPart, wordElement, wordTemplate.StylesMap, viewLayoutProvider: viewLayoutProvider);
                    if (main != null && main.Count() > 0)
                    {
                        mainPart.Document.Body.Append(main);
                    }
                }
                // Same backward RTL pass as in the widgets export: docRtl starts from _rtl and is
                // reset at each section-break paragraph met from the end.
                if (_sectionBreakData != null)
                {
                    //define rtl if first custom section break is rtl
                    var docRtl = _rtl;
                    //look for the section breaks
                    var isRtlCount = mainPart.Document.Body.ChildElements.Count - 1;
                    for (int i = isRtlCount; i >= 0; i--)
                    {

                        if (mainPart.Document.Body.ChildElements[i] is Paragraph)
                        {
                            foreach (var prop in mainPart.Document.Body.ChildElements[i].ChildElements)
                            {
                                if (prop is ParagraphProperties)
                                {
                                    if (prop.ChildElements.Any(x => x is SectionProperties) && i != mainPart.Document.Body.ChildElements.Count - 1)
                                    {
                                        //if it's the first we find that means there is no more than one, ignor the rest
                                        foreach (var item in prop.ChildElements)
                                        {
                                            if (item is SectionProperties)
                                            {
                                                if ((item as SectionProperties).ChildElements.Any(x => x is BiDi))
                                                {
                                                    docRtl = true;
                                                }
                                                else
                                                {
                                                    docRtl = false;
                                                }
                                            }
                                        }
                                        break;
                                    }
                                    //add rtl to paragraph properties
                                    if (docRtl) prop.Append(new BiDi());
                                }
                            }
                        }

                    }
                    CreateLastSectionPropertiesForSectionBreak(mainPart); //last custom sectionbreak
                }
                mainPart.Document.Save();
            }

            AddTOC(stream, needAddToc, _tocRTL);

            RemoveLastBlankPageFromDoc(stream);
            return PQZStatus.OK;
        }



        #endregion

        #region Investigation To Word


        /// <summary>
        /// Exports Investigation to Word.
        /// </summary>
        private PQZStatus ExportInvestigationToWord(Stream stream, IInvestigationLayoutProvider investigationLayoutProvider, WordTemplate wordTemplate, bool exportfromTask = false)
        {
            // Same build sequence again, driven by an investigation provider.
            var needAddToc = false;

            using (var wordPackage = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
            {
                var mainPart = DefineDocumentMainPart(wordTemplate, wordPackage);
                mainPart.Document = new Document(new Body());
                AddBodySectionProperties(mainPart);
                AddHeaderElement(mainPart, wordTemplate.Header, wordTemplate.StylesMap);
                AddFooterElement(mainPart, wordTemplate.Footer, wordTemplate.StylesMap);
                foreach (var wordElement in wordTemplate.DocumentStructure)
                {
                    if (wordElement.ElementType == WordElementType.TableOfContents)
                    {
                        needAddToc = SetNeedAddTOC(mainPart);
                        _afterContentTable = true;
                        continue;//toc will be added after all the elements are in the doc (when closing the document)
                    }

                    _nextSectionBreak = wordTemplate.DocumentStructure.FirstOrDefault(x => x.ElementType == WordElementType.SectionBreak && wordTemplate.DocumentStructure.IndexOf(x) > wordTemplate.DocumentStructure.IndexOf(wordElement)) as ContainerElement;
                    // The investigation provider is passed positionally as the fourth argument;
                    // view and widget providers stay null.
                    var main = CreateWordElements(mainPart, wordElement, wordTemplate.StylesMap, investigationLayoutProvider);
                    if (main != null && main.Count() > 0)
                    {
                        mainPart.Document.Body.Append(main);
                    }
                }
                // Same backward RTL pass, followed by the final section properties.
                if (_sectionBreakData != null)
                {
                    //define rtl if first custom section break is rtl
                    var docRtl = _rtl;
                    //look for the section breaks
                    var isRtlCount = mainPart.Document.Body.ChildElements.Count - 1;
                    for (int i = isRtlCount; i >= 0; i--)
                    {

                        if (mainPart.Document.Body.ChildElements[i] is Paragraph)
                        {
                            foreach (var prop in mainPart.Document.Body.ChildElements[i].ChildElements)
                            {
                                if (prop is ParagraphProperties)
                                {
                                    if (prop.ChildElements.Any(x => x is SectionProperties) && i != mainPart.Document.Body.ChildElements.Count - 1)
                                    {
                                        //if it's the first we find that means there is no more than one, ignor the rest
                                        foreach (var item in prop.ChildElements)
                                        {
                                            if (item is SectionProperties)
                                            {
                                                if ((item as SectionProperties).ChildElements.Any(x => x is BiDi))
                                                {
                                                    docRtl = true;
                                                }
                                                else
                                                {
                                                    docRtl = false;
                                                }
                                            }
                                        }
                                        break;
                                    }
                                    //add rtl to paragraph properties
                                    if (docRtl) prop.Append(new BiDi());
                                }
                            }
                        }

                    }



                    CreateLastSectionPropertiesForSectionBreak(mainPart); //last custom sectionbreak
                }
                mainPart.Document.Save();
            }

            AddTOC(stream, needAddToc, _tocRTL);

            RemoveLastBlankPageFromDoc(stream);
            return PQZStatus.OK;
        }


        /// <summary>
        /// Builds the body-level SectionProperties for content after the last custom section break;
        /// it reads _sectionBreakData, so it is only called once that is non-null.
        /// </summary>
        private void CreateLastSectionPropertiesForSectionBreak(MainDocumentPart mainPartDoc)
        {
            var sectionPropLast = new SectionProperties();

            // Top and bottom margins are used as given while left and right are cast to uint;
            // header and footer distances come from the class constants and the gutter is zero.
            sectionPropLast.Append(new PageMargin() { Top = _sectionBreakData.TopMargin, Right = (uint)_sectionBreakData.RightMargin, Bottom = _sectionBreakData.BottomMargin, Left = (uint)_sectionBreakData.LeftMargin, Header = HEADER_MARGIN, Footer = FOOTER_MARGIN, Gutter = (uint)0 });

            // Portrait takes the smaller value as width and the larger as height; any other
            // orientation swaps them, so the page is wider than tall.
            sectionPropLast.Append(new PageSize()
            {
                Width = (UInt32Value)(uint)_sectionBreakData.Orientation == (uint)PageOrientationValues.Portrait ? (uint)11905 : (uint)16838,
                Height = (UInt32Value)(uint)_sectionBreakData.Orientation == (uint)PageOrientationValues.Portrait ? (uint)16838 : (uint)11905,
                Orient = (EnumValue<PageOrientationValues>)_sectionBreakData.Orientation
            });
            // BiDi follows _rtl, matching the starting value of the backward pass for the trailing
            // section.
            if (_rtl) sectionPropLast.Append(new BiDi());
            // Appended as the last body child, the place where WordprocessingML reads the settings
            // of the document's final section.
            mainPartDoc.Document.Body.Append(sectionPropLast);
        }
        #endregion

        /// <summary>
        /// Maps one template element to Open XML elements by its ElementType and returns null for
        /// types not listed, which callers must check. widgetHeight and widgetWidth are only
        /// forwarded to the widget and widget-layout builders.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateWordElements(OpenXmlPart part, WordElementBase wordElement, Dictionary<string, WordStyle> stylesMap, IInvestigationLayoutProvider investigationProvider = null, IViewLayoutProvider viewLayoutProvider = null, IChartLayoutProvider chartLayoutProvider = null, IWidgetBillingLayoutProvider billingWidgetLayoutProvider = null, IWidgetTableLayoutProvider currTableProvider = null, List<IChartLayoutProvider> widgetProviders = null, List<IWidgetBillingLayoutProvider> tableProviders = null, List<IWidgetTableLayoutProvider> tableLayout = null, List<IWidgetCommonLayoutProvider> commonLayoutProviderList = null, string widgetHeight = null, string widgetWidth = null)
        {
            IEnumerable<OpenXmlElement> result = null;
            IWidgetTableLayoutProvider tableLayoutProvider = null;
            // The first entry of tableLayout only decides whether the WidgetLayout case reaches
            // its table branch; the table itself is built from currTableProvider.
            if (tableLayout != null)
            {
                tableLayoutProvider = tableLayout.FirstOrDefault();
            }

            switch (wordElement.ElementType)
            {
                case WordElementType.Text: result = CreateTextElement(wordElement, investigationProvider, viewLayoutProvider, chartLayoutProvider, billingWidgetLayoutProvider, currTableProvider); break;
                case WordElementType.TextBlock: result = CreateTextBlockElement(part, wordElement, stylesMap, investigationProvider, viewLayoutProvider, chartLayoutProvider); break;
                case WordElementType.TextBlockItem: result = CreateTextBlockItemElement(part, wordElement, stylesMap, investigationProvider, viewLayoutProvider, chartLayoutProvider, billingWidgetLayoutProvider, currTableProvider); break;
                case WordElementType.Image: result = CreateImageElement(part, wordElement, stylesMap); break;
                case WordElementType.PageNumber: result = CreatePageNumber(wordElement); break;
                // A section break needs part to be the MainDocumentPart; for any other part, such
                // as a header, the cast throws InvalidCastException.
                case WordElementType.SectionBreak: result = CreateSectionBreak((MainDocumentPart)part, wordElement); break;
                case WordElementType.PageBreak: result = CreatePageBreak(); break;
                case WordElementType.EmptyRows: result = CreateEmtyRows(wordElement); break;
                case WordElementType.Chart: result = CreateChartElements(part, wordElement, stylesMap, investigationProvider, viewLayoutProvider); break;
                case WordElementType.Widget: result = CreateWidgetElements(part, wordElement, stylesMap, investigationProvider, viewLayoutProvider, widgetProviders, tableProviders, tableLayout, commonLayoutProviderList, widgetHeight, widgetWidth); break;
                // One builder is picked by priority: billing provider first, then chart provider,
                // then table; when none is present result stays null.
                case WordElementType.WidgetLayout:
                    if (billingWidgetLayoutProvider != null)
                        result = CreateWidgetLayout(part, wordElement, billingWidgetLayoutProvider, widgetHeight, widgetWidth);
                    else if (chartLayoutProvider != null)
                        result = CreateChartLayout(part, wordElement, chartLayoutProvider, widgetHeight, widgetWidth);
                    else if (tableLayoutProvider != null)
                        result = CreateWidgetTableLayout(part, wordElement, currTableProvider);
                    break;
                // Unlike the chart branch of WidgetLayout, no height or width is passed here.
                case WordElementType.ChartLayout: result = CreateChartLayout(part, wordElement, chartLayoutProvider); break;
                case WordElementType.View: result = CreateViewElements(part, wordElement, stylesMap, investigationProvider); break;
                case WordElementType.ViewImage: result = CreateViewImage(part, wordElement, viewLayoutProvider); break;
                case WordElementType.Table: result = CreateTable(part, wordElement); break;
            }

            return result;
        }

        /// <summary>
        /// Returns an empty list rather than null when there is no provider or the element is not a
        /// container, so callers append nothing.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateWidgetTableLayout(OpenXmlPart part, WordElementBase wordElement, IWidgetTableLayoutProvider tableLayout)
        {
            var elements = new List<OpenXmlElement>();
            if (tableLayout == null)
                return elements;

            var container = wordElement as ContainerElement;
            if (container == null)
                return elements;

            // Searched among all nested elements of the container; it is null when the template
            // has no TableLayoutSettings.
            var layoutSetting = container.GetAllElements().FirstOrDefault(x => x.ElementType == WordElementType.TableLayoutSettings);
            var wordData = new WordTableData();
            var dt = tableLayout.GetDataTable();

            // Headers follow DataTable column order, which is also the order of each row's
            // ItemArray, so cells line up with their headers.
            foreach (var item in dt.Columns)
            {
                if (item is DataColumn)
                {
                    var column = item as DataColumn;
                    wordData.ColumnsHeaders.Add(column.ColumnName);
                }
            }

            foreach (var item in dt.Rows)
            {
                if (item is DataRow)
                {
                    var row = item as DataRow;
                    List<string> stringRow = new List<string>();
                    // Every cell is kept in its column. Non-string values are converted to text,
                    // and null or DBNull become an empty string, so each row matches the header list.
                    foreach (var data in row.ItemArray)
                    {
                        if (data is string)
                        {
                            var dataString = data as string;
                            stringRow.Add(dataString);
                        }
                        else
                        {
                            // For example an int 42 becomes "42"; dates and decimals follow the
                            // current culture's formatting.
                            stringRow.Add(Convert.ToString(data));
                        }
                    }

                    wordData.DataRows.Add(stringRow);
                }
            }

            // The collected data and settings go to CreateChartTableLayout, whose output is the
            // only content returned.
            elements.AddRange(CreateChartTableLayout(wordData, layoutSetting, true, null));
            return elements;

        }
    }

}
