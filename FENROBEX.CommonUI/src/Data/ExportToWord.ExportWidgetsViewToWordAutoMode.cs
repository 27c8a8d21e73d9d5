/*
 * Builds a Word document into the given stream from a template, placing widgets automatically
 * according to a list of per-page widget counts. The template's top-level elements are walked in
 * order: widget elements are expanded once per page count, while every other element goes to the
 * general element builder together with the upcoming section break. Layout providers are used in
 * list order through a running index, and instance fields such as _imageSizeInCm,
 * _afterContentTable and _nextSectionBreak are set here before the builders run. After the body is
 * built, paragraphs may be marked right-to-left section by section, and the saved package is
 * handed on for table-of-contents insertion and blank-page removal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using FENROBEX.Data.Common;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Data
{
    public partial class ExportToWord : IExportData
    {
        #region Private methods
        
        /// <summary>
        /// Writes the whole document into the stream and returns PQZStatus.OK whenever it returns
        /// at all, since exceptions from the builders are not caught. AddTOC and
        /// RemoveLastBlankPageFromDoc receive the same stream only after the using block has saved
        /// and disposed the package, so they work on the finished content.
        /// </summary>
        private PQZStatus ExportWidgetsViewToWordAutoMode(Stream stream,
                                                          List<IChartLayoutProvider> widgetsLayoutProvider,
                                                          List<IWidgetBillingLayoutProvider> tableWidgetsLayoutProvider,
                                                          List<IWidgetTableLayoutProvider> tableLayout,
                                                          List<IWidgetCommonLayoutProvider> commonLayoutProviderList,
                                                          List<Int32> numOfWidgetsOnPage,
                                                          WordTemplate wordTemplate,
                                                          String widgetHeight = null,
                                                          String widgetWidth = null)
        {
            // Holds the result of SetNeedAddTOC. It is only consumed by AddTOC after the package
            // is closed.
            Boolean tocWasAdded = false;

            // Create a Wordprocessing document.
            MainDocumentPart mainDocumentPart;
            // Right-to-left flag carried while paragraphs are walked backwards in the section pass
            // below. It is seeded from _rtl, so the trailing section follows that setting.
            Boolean del = false;

            using (WordprocessingDocument wordDocument = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
            {
                // Returns the main document part, which is also kept in mainDocumentPart for the
                // final section step.
                var mainPartMemoryStream = DefineDocumentMainPart(wordTemplate, wordDocument);

                mainDocumentPart = mainPartMemoryStream;

                // Replaces the part's root with an empty body, so all content comes from the
                // appends below.
                mainPartMemoryStream.Document = new Document(new Body());

                // Definition of the final section.
                AddBodySectionProperties(mainPartMemoryStream);

                // Header and footer are attached before any body content, using the same styles
                // map as the body elements.
                AddHeaderElement(mainPartMemoryStream, wordTemplate.Header, wordTemplate.StylesMap);
                AddFooterElement(mainPartMemoryStream, wordTemplate.Footer, wordTemplate.StylesMap);


                // Only the first ReportList container is affected, and its SectionBreak children
                // are removed from the template object itself. That change therefore persists for
                // any later use of the same WordTemplate instance.
                ContainerElement reportListElement = wordTemplate.DocumentStructure.Where(element => element.ElementType == WordElementType.ReportList).FirstOrDefault() as ContainerElement;
                if (reportListElement != null)
                    reportListElement.ElementList.RemoveAll(e => e.ElementType == WordElementType.SectionBreak);

                // Elements are emitted in template order, so body order matches DocumentStructure
                // order.
                foreach (var wordElement in wordTemplate.DocumentStructure)
                {
                    // A TableOfContents element does not hit the continue below, so it also falls
                    // through to the general builder after the flags are set.
                    if (wordElement.ElementType == WordElementType.TableOfContents)
                    {
                        tocWasAdded = SetNeedAddTOC(mainPartMemoryStream);
                        _afterContentTable = true;
                    }

                    if (wordElement.ElementType == WordElementType.Widget)
                    {
                        // Index into commonLayoutProviderList, reset for each widget element, so
                        // every widget element consumes the list from the start. For example, page
                        // counts [2, 1, 2] use providers 0 to 4, and a shorter list throws
                        // ArgumentOutOfRangeException. Counts other than 1 or 2 match no case and
                        // consume nothing.
                        Int32 step = 0;

                        String imageSizeType;
                        // The comparison ignores case, so "CM" also counts, and a missing property
                        // means false. The field is overwritten for each widget element before its
                        // widgets are built.
                        if (wordElement.TryGetPropertyValue(WordElementPropertyType.ImageSizeType, out imageSizeType))
                        {
                            if (imageSizeType.ToLower() == "cm")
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

                        foreach (var numOfWidget in numOfWidgetsOnPage)
                        {
                            switch (numOfWidget)
                            {
                                case 1:
                                    {
                                        // A single widget is built without the height and width
                                        // overrides and appended straight into the body.
                                        IEnumerable<OpenXmlElement> currentElements = CreateWidgetElement(mainPartMemoryStream,
                                                                                   wordElement,
                                                                                   wordTemplate.StylesMap,
                                                                                   null,
                                                                                   null,
                                                                                   widgetsLayoutProvider,
                                                                                   tableWidgetsLayoutProvider,
                                                                                   tableLayout,
                                                                                   commonLayoutProviderList[step++]);
                                        if (currentElements != null && currentElements.Count() > 0)
                                        {
                                            mainPartMemoryStream.Document.Body.Append(currentElements);
                                        }

                                        break;
                                    }
                                case 2:
                                    {
                                        // Define the structure of the table.
                                        Table table = new Table();

                                        // The table gets properties holding an empty TableBorders
                                        // element before any rows are added.
                                        TableProperties tblProp = new TableProperties(
                                            new TableBorders());
                                        // Append the TableProperties object to the empty table.
                                        table.Append(tblProp);

                                        // Layout: the top row holds the first element of each
                                        // widget, and the bottom row holds the remaining elements.
                                        // Only the bottom cells get an explicit width in dxa
                                        // (twentieths of a point).
                                        TableRow tableRow1 = new TableRow();
                                        TableRow tableRow2 = new TableRow();
                                        TableCell tableCell1 = new TableCell();
                                        TableCell tableCell2 = new TableCell();
                                        TableCell tableCell3 = new TableCell();
                                        TableCell tableCell4 = new TableCell();

                                        tableCell3.Append(
                                            new TableCellProperties(
                                                new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = DEFAULT_WIDTH_FOR_WIDGETS_TABLE })
                                        );
                                        tableCell4.Append(
                                            new TableCellProperties(
                                                new TableCellWidth() { Type = TableWidthUnitValues.Dxa, Width = DEFAULT_WIDTH_FOR_WIDGETS_TABLE })
                                        );
                                        IEnumerable<OpenXmlElement> content1 = CreateWidgetElement(mainPartMemoryStream,
                                                                                   wordElement,
                                                                                   wordTemplate.StylesMap,
                                                                                   null,
                                                                                   null,
                                                                                   widgetsLayoutProvider,
                                                                                   tableWidgetsLayoutProvider, tableLayout, commonLayoutProviderList[step++], widgetHeight, widgetWidth);
                                        // When a widget yields nothing, its cells are never added,
                                        // so the other widget shifts into the first column. If
                                        // both are empty, a table with two empty rows and a page
                                        // break is still appended.
                                        if (content1 != null && content1.Count() > 0)
                                        {
                                            // Example: a widget yielding three elements puts the
                                            // first in tableCell1 and the other two in tableCell3.
                                            // Removing index 0 from the copied list is needed
                                            // because that element now has a parent, and appending
                                            // it again would throw in the Open XML SDK.
                                            tableCell1.Append(content1.First());
                                            var tableCellContent1 = content1.ToList();
                                            tableCellContent1.RemoveAt(0);
                                            tableCell3.Append(tableCellContent1);

                                            tableRow1.Append(tableCell1);
                                            tableRow2.Append(tableCell3);
                                        }

                                        IEnumerable<OpenXmlElement> content2 = CreateWidgetElement(mainPartMemoryStream,
                                                                                   wordElement,
                                                                                   wordTemplate.StylesMap,
                                                                                   null,
                                                                                   null,
                                                                                   widgetsLayoutProvider,
                                                                                   tableWidgetsLayoutProvider, tableLayout, commonLayoutProviderList[step++], widgetHeight, widgetWidth);
                                        if (content2 != null && content2.Count() > 0)
                                        {
                                            // Same split as for the first widget, filling the
                                            // second column.
                                            tableCell2.Append(content2.First());
                                            var tableCellContent2 = content2.ToList();
                                            tableCellContent2.RemoveAt(0);
                                            tableCell4.Append(tableCellContent2);

                                            tableRow1.Append(tableCell2);
                                            tableRow2.Append(tableCell4);
                                        }

                                        table.Append(tableRow1);
                                        table.Append(tableRow2);
                                        mainPartMemoryStream.Document.Body.Append(table);
                                        // Each two-widget table is followed by a page break
                                        // paragraph, so every pair ends its page. Single widgets
                                        // get no such break.
                                        mainPartMemoryStream.Document.Body.Append(new Paragraph(new Run(new Break() { Type = BreakValues.Page })));
                                        break;
                                    }
                            }
                        }
                        // Widget elements skip the section-break lookup and the general builder
                        // below.
                        continue;
                    }


                    // The first top-level section break after the current element is taken for
                    // every non-widget element.
                    _nextSectionBreak = wordTemplate.DocumentStructure.SkipWhile(element => !ReferenceEquals(element, wordElement)).Skip(1).FirstOrDefault(element => element.ElementType == WordElementType.SectionBreak) as ContainerElement;

                    // Non-widget elements receive the first provider of each list, or null when a
                    // list is empty, along with the full lists.
                    var elements = CreateWordElements(mainPartMemoryStream, wordElement, wordTemplate.StylesMap, null, null,
                                                      widgetsLayoutProvider.FirstOrDefault(), tableWidgetsLayoutProvider.FirstOrDefault(), tableLayout.FirstOrDefault(), widgetsLayoutProvider, tableWidgetsLayoutProvider, tableLayout, commonLayoutProviderList);
                    if (elements != null && elements.Count() != 0)
                    {
                        mainPartMemoryStream.Document.Body.Append(elements);
                    }
                }

                // _sectionBreakData is only checked here; when it is set, a right-to-left pass
                // runs over the body from last child to first. Tables and other non-paragraph
                // children are skipped, and only paragraphs that already have ParagraphProperties
                // can receive BiDi.
                if (_sectionBreakData != null)
                {
                    del = _rtl;
                    for (int i = mainPartMemoryStream.Document.Body.ChildElements.Count - 1; i >= 0; --i)
                    {
                        if (mainPartMemoryStream.Document.Body.ChildElements[i] is Paragraph)
                        {
                            foreach (var cc in mainPartMemoryStream.Document.Body.ChildElements[i].ChildElements)
                            {
                                if (cc is ParagraphProperties)
                                {
                                    // A paragraph whose properties hold SectionProperties closes
                                    // the section made of the paragraphs before it, and the last
                                    // body child is excluded from this test. Trace: body [p0, p1
                                    // with a BiDi section, p2]; p2 uses _rtl, p1 sets del to true,
                                    // and p0 gets BiDi.
                                    if (cc.ChildElements.Any(x => x is SectionProperties) && i != mainPartMemoryStream.Document.Body.ChildElements.Count - 1)
                                    {
                                        foreach (var dd in cc.ChildElements)
                                        {
                                            if (dd is SectionProperties)
                                            {
                                                // del takes the BiDi state of this section's
                                                // properties and applies to every earlier paragraph
                                                // until the next boundary is met.
                                                if (((dd as SectionProperties).ChildElements).Any(x => x is BiDi))
                                                {
                                                    del = true;
                                                }
                                                else
                                                {
                                                    del = false;
                                                }
                                            }
                                        }
                                        // Stops scanning this paragraph's children, so the
                                        // boundary paragraph itself never receives BiDi.
                                        break;
                                    }

                                    if (del)
                                    {
                                        cc.Append(new BiDi());
                                    }
                                }
                            }
                        }
                    }

                    // Runs only when section breaks were recorded, after the BiDi pass has
                    // finished.
                    CreateLastSectionPropertiesForSectionBreak(mainDocumentPart);
                }

                // Saving inside the using block makes the document content available in the stream
                // before the post-processing steps read it.
                mainPartMemoryStream.Document.Save();
            }
            // Called after disposal, with the flag captured while building and the _tocRTL field.
            AddTOC(stream, tocWasAdded, _tocRTL);
            RemoveLastBlankPageFromDoc(stream);

            return PQZStatus.OK;
        }

        /// <summary>
        /// Expands a widget container by building each of its child elements with one layout
        /// provider. It returns an empty list, never null, when the element is not a container or
        /// the provider matches none of the three interfaces. The provider's runtime type decides
        /// which argument slot of CreateWordElements it fills. A provider that implements several
        /// of these interfaces runs several passes, and their elements are concatenated in chart,
        /// billing, table order.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateWidgetElement(OpenXmlPart part, 
                                                                WordElementBase wordElement, 
                                                                Dictionary<String, WordStyle> stylesMap,
                                                                IInvestigationLayoutProvider investigationProvider,
                                                                IViewLayoutProvider viewLayoutProvider,
                                                                List<IChartLayoutProvider> widgetsLayoutProviders,
                                                                List<IWidgetBillingLayoutProvider> billingWidgetsLayoutProvider,
                                                                List<IWidgetTableLayoutProvider> tableLayout,
                                                                IWidgetCommonLayoutProvider layoutProvider,
                                                                String widgetHeight = null,
                                                                String widgetWidth = null)
        {
            List<OpenXmlElement> elements = new List<OpenXmlElement>();
            ContainerElement container = wordElement as ContainerElement;
            if (container == null)
            {
                return elements;
            }

            // Chart pass: the provider fills the chart slot and every list argument is null, with
            // the size overrides passed through.
            if (layoutProvider is IChartLayoutProvider)
            {
                IChartLayoutProvider chartProvider = layoutProvider as IChartLayoutProvider;
                foreach (var element in container.GetAllElements())
                {
                    var newElements = CreateWordElements(part, element, stylesMap, investigationProvider, viewLayoutProvider, chartProvider, null, null, null, null, null, null, widgetHeight, widgetWidth);

                    if (newElements != null && newElements.Count() != 0)
                    {
                        elements.AddRange(newElements);
                    }
                }
            }
            // Billing pass: same shape as the chart pass, with the provider in the billing slot.
            if (layoutProvider is IWidgetBillingLayoutProvider)
            {
                IWidgetBillingLayoutProvider billingLayoutProvider = layoutProvider as IWidgetBillingLayoutProvider;
                foreach (var element in container.GetAllElements())
                {
                    var newElements = CreateWordElements(part, element, stylesMap, investigationProvider, viewLayoutProvider, null, billingLayoutProvider, null, null, null, null, null, widgetHeight, widgetWidth);

                    if (newElements != null && newElements.Count() != 0)
                    {
                        elements.AddRange(newElements);
                    }
                }
            }
            // Table pass: besides the single provider, the full tableLayout list is also passed
            // on, unlike the other two passes.
            if (layoutProvider is IWidgetTableLayoutProvider)
            {
                IWidgetTableLayoutProvider layout = layoutProvider as IWidgetTableLayoutProvider;
                foreach (var element in container.GetAllElements())
                {
                    var newElements = CreateWordElements(part, element, stylesMap, investigationProvider, viewLayoutProvider, null, null, layout, null, null, tableLayout, null, widgetHeight, widgetWidth);

                    if (newElements != null && newElements.Count() != 0)
                    {
                        elements.AddRange(newElements);
                    }
                }
            }

            // Elements keep child order within each pass.
            return elements;
        }
        #endregion
    }
}
