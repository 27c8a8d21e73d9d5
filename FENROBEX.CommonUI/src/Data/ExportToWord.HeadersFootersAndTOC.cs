/*
 * Builds parts of a Word document with the Open XML SDK: page sections with margins, orientation
 * and right-to-left direction, default header and footer parts, text paragraphs, widget content,
 * and a table of contents added afterwards. The widget, header, footer and text methods turn
 * WordElementBase trees into OpenXml elements, and most of them hand each child to
 * CreateWordElements. Instance fields carry state from call to call: HEADER_MARGIN and
 * FOOTER_MARGIN are set while the header and footer are built and are read by each later section
 * break, and _rtl, _afterContentTable and _tocRTL pass text direction from one section to the next
 * and on to the table of contents. The table of contents takes two steps: SetNeedAddTOC marks a
 * body element, and AddTOC later reopens the written stream and inserts the table at that marker.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Win32;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Data.Investigation.Export.Word;
using FENROBEX.CommonUI.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media;
using Table = DocumentFormat.OpenXml.Wordprocessing.Table;

namespace FENROBEX.CommonUI.Data
{
    public partial class ExportToWord : IExportData
    {
        #region IPtExportData

        /// <summary>
        /// Expands a widget container once for each provider in commonLayoutProviderList that
        /// matches one of the three provider interfaces. Every child of the container is rendered
        /// with that provider placed in its own argument slot, and the results are concatenated. If
        /// two providers match, the children appear twice; if one provider implements several of
        /// the interfaces, it renders them once for each interface. If the element is not a
        /// ContainerElement, the result is an empty list.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateWidgetElements(OpenXmlPart part, WordElementBase wordElement, Dictionary<string, WordStyle> stylesMap,
            IInvestigationLayoutProvider investigationProvider, IViewLayoutProvider viewLayoutProvider, List<IChartLayoutProvider> widgetsLayoutProviders,
            List<IWidgetBillingLayoutProvider> billingWidgetsLayoutProvider, List<IWidgetTableLayoutProvider> tableLayout, 
            List<IWidgetCommonLayoutProvider> commonLayoutProviderList,  string widgetHeight = null, string widgetWidth = null)
        {
            List<OpenXmlElement> result = new List<OpenXmlElement>();
            ContainerElement containerElement = wordElement as ContainerElement;
            if (containerElement == null)
            {
                return result;
            }

            // _nextSectionBreak is replaced only when the last section-break child is a
            // ContainerElement. Otherwise it keeps the value left by an earlier call.
            if ((containerElement.ElementList.LastOrDefault(x => x.ElementType == WordElementType.SectionBreak)) is ContainerElement) 
            {                  
                _nextSectionBreak = containerElement.ElementList
                    .LastOrDefault(x => x.ElementType == WordElementType.SectionBreak) 
                    as ContainerElement;
            }
            // The cm flag is reset on every call, so one widget's image size type does not carry
            // over to the next. It is true only when ImageSizeType equals "cm", ignoring case; any
            // other value or a missing property means false.
            _imageSizeInCm = false;
            if (wordElement.TryGetPropertyValue(WordElementPropertyType.ImageSizeType, out var imageSizeType))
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

            foreach (IWidgetCommonLayoutProvider widgetsProvider in commonLayoutProviderList)
            {
                #region IChartLayoutProvider

                if (widgetsProvider is IChartLayoutProvider)
                {
                    IChartLayoutProvider widgetsLayoutProvider
                    = widgetsProvider as IChartLayoutProvider;
                    foreach (WordElementBase wordEl in containerElement.GetAllElements())
                    {
                        var blockElements = CreateWordElements(part, wordEl, stylesMap, investigationProvider, viewLayoutProvider, widgetsLayoutProvider, null, null, null, null, null, null, widgetHeight, widgetWidth);
                        if (blockElements != null && blockElements.Count() != 0)
                        {
                            result.AddRange(blockElements);
                        }
                    }
                }
                #endregion

                #region IWidgetBillingLayoutProvider

                if (widgetsProvider is IWidgetBillingLayoutProvider)
                {
                    IWidgetBillingLayoutProvider billingLayoutProvider
                   = widgetsProvider as IWidgetBillingLayoutProvider;
                    foreach (WordElementBase wordEl in containerElement.GetAllElements())
                    {
                        var billingElement = CreateWordElements(part, wordEl, stylesMap, investigationProvider,
                            viewLayoutProvider, null, billingLayoutProvider, null, null, null, null, null, widgetHeight, widgetWidth);
                        if (billingElement != null &&
                            billingElement.Count() != 0)
                        {
                            result.AddRange(billingElement);
                        }
                    }
                }
                #endregion

                #region IWidgetTableLayoutProvider

                if (widgetsProvider is IWidgetTableLayoutProvider)
                {

                    // Unlike the chart and billing branches, the table branch also passes the
                    // whole tableLayout list through to CreateWordElements.
                    IWidgetTableLayoutProvider tableWidgetsLayout = widgetsProvider as IWidgetTableLayoutProvider;
                    foreach (WordElementBase wordEl in containerElement.GetAllElements())
                    {
                        var billingElement = CreateWordElements(part, wordEl, stylesMap, investigationProvider,
                            viewLayoutProvider, null, null, tableWidgetsLayout, null, null, tableLayout, null, widgetHeight, widgetWidth);
                        if (billingElement != null &&
                            billingElement.Count() != 0)
                        {
                            result.AddRange(billingElement);
                        }
                    }

                 }
                #endregion
            }

            return result;
        }



        /// <summary>
        /// Returns a single empty paragraph whose paragraph properties hold a SectionProperties. In
        /// WordprocessingML this ends the current section at that paragraph. It sets the shared
        /// section data (orientation and four margins), and it can also change _rtl and _tocRTL,
        /// which later sections and the table of contents read. The container's first child
        /// supplies the margins.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateSectionBreak(MainDocumentPart mainPart,  WordElementBase wordElement)
        {
            var containerElement = wordElement as ContainerElement;
            var elements = new List<WordElementBase>(containerElement.GetAllElements());
            List<WordElementPropertyType> properties = new List<WordElementPropertyType>(containerElement.GetElementProperties());

            // Orientation is reset to portrait on every break. A break without an orientation
            // property is therefore portrait even if the previous section was landscape.
            if (_sectionBreakData == null) _sectionBreakData = new SectionBreakData();
            _sectionBreakData.Orientation = PageOrientationValues.Portrait;
            foreach (var element in properties)
            {
                if (element == WordElementPropertyType.SectionDirection)
                {
                    containerElement.TryGetPropertyValue(element, out var dir);
                    if (!string.IsNullOrEmpty(dir))
                    {
                        // _rtl changes only when a non-empty direction is given. Any value other
                        // than "RTL" clears it, and a break with no direction keeps the direction
                        // of the previous section.
                        _rtl = dir == "RTL";
                    }
                }
                else if (element == WordElementPropertyType.SectionOrientation)
                {
                    containerElement.TryGetPropertyValue(element, out var orientaiton);

                    if (orientaiton != null)
                    {
                        switch (orientaiton)
                        {
                            case "Landscape":
                                _sectionBreakData.Orientation = PageOrientationValues.Landscape;
                                break;
                            case "Portrait":
                                _sectionBreakData.Orientation = PageOrientationValues.Portrait;
                                break;
                            default:
                                _sectionBreakData.Orientation = PageOrientationValues.Portrait;
                                break;
                        }
                    }

                }
            }

            // _afterContentTable marks the first section break after the table of contents. If
            // that section is right-to-left, the table is built right-to-left as well. The flag is
            // cleared afterwards, so only that one break can set _tocRTL.
            if (_afterContentTable
                && _rtl)
            {
                _tocRTL = true;
            }
            _afterContentTable = false;

            List<string> topValues = new List<string>();
            // The first child's properties are read in their stored order, and each value becomes
            // one margin. The code below treats the first four as top, bottom, left and right.
            if (elements.Count > 0)
            {
                var margins = new List<WordElementPropertyType>(elements[0].GetElementProperties());
                topValues.Clear();

                for (int i = 0; i < margins.Count; i++)
                {
                    elements[0].TryGetPropertyValue(margins[i], out var m);
                    topValues.Add(m);
                }
            }
            List<uint> marginsList = new List<uint>();

            foreach (var item in topValues)
            {
                // TryParse leaves margin at 0 on failure, so an unreadable entry gives a zero
                // margin instead of stopping the export.
                float.TryParse(item, NumberStyles.Float, CultureInfo.InvariantCulture, out var margin);
                // The margin is parsed as a decimal number with a dot on every locale, so a value
                // such as "2.5" is kept and only an unparsable value yields 0; CENTIMETERS_PER_INCH
                // times POINTS_PER_INCH turns centimetres into the twentieths of a point that
                // PageMargin expects.
                uint m = (uint)(margin * CENTIMETERS_PER_INCH * POINTS_PER_INCH);
                marginsList.Add(m);
            }
            List<int> marginsListInt = new List<int>();

            foreach (uint margin in marginsList)
            {
                // Each margin is converted from uint to int by formatting and reparsing it,
                // because PageMargin's Top and Bottom are signed while Left and Right are
                // unsigned.
                marginsListInt.Add(int.Parse(margin.ToString()));
            }

            _sectionBreakData.TopMargin = int.Parse(marginsList[0].ToString());
            _sectionBreakData.BottomMargin = int.Parse(marginsList[1].ToString());
            _sectionBreakData.LeftMargin = int.Parse(marginsList[2].ToString());
            _sectionBreakData.RightMargin = int.Parse(marginsList[3].ToString());

            var newSectionBreak = new Paragraph();
            var newSectionProperties = new ParagraphProperties();
            var newSection = new SectionProperties();
            // Header and footer distances come from HEADER_MARGIN and FOOTER_MARGIN. Whatever
            // AddHeader and AddFooter stored before this break is what gets written here.
            var newPageMargin = new PageMargin
            {
                Top = marginsListInt[0],
                Right = marginsList[3],
                Bottom = marginsListInt[1],
                Left = marginsList[2],
                Header = HEADER_MARGIN,
                Footer = FOOTER_MARGIN,
                Gutter = 0U
            };

            // Width and height use the same two numbers and swap them by orientation, so a
            // landscape page is wider than it is tall and a portrait page is the opposite.
            PageSize newPageSize = new PageSize()
            {
                Width = (UInt32)(_sectionBreakData.Orientation ==
                    PageOrientationValues.Landscape ? 16838 : 11905),
                Height = (UInt32)(_sectionBreakData.Orientation ==
                    PageOrientationValues.Landscape ? 11905 : 16838),
                Orient = _sectionBreakData.Orientation
            };

            newSection.Append(newPageSize, newPageMargin);
            // BiDi on the section makes the page layout right-to-left. Whether it is added depends
            // on _rtl, which may have been set by this break or inherited from an earlier one.
            if (_rtl)
            {
                newSection.Append(new BiDi());
            }

            newSectionProperties.Append(newSection);
            newSectionBreak.Append(newSectionProperties);

            return new List<OpenXmlElement> { newSectionBreak };
        }

        /// <summary>
        /// Adds the main document part with settings, an empty font table, the styles built from
        /// the template and an empty styles-with-effects part, and saves each one. The Document
        /// itself is not created here; the caller must set it before the body-section, header and
        /// footer methods use mainPart.Document.Body.
        /// </summary>
        private MainDocumentPart DefineDocumentMainPart(WordTemplate wordTemplate,
                        WordprocessingDocument doc)
        {
            MainDocumentPart mainPart = doc.AddMainDocumentPart();

            DocumentSettingsPart settingsPart = mainPart.AddNewPart<DocumentSettingsPart>();
            settingsPart.Settings = new Settings();
            settingsPart.Settings.Save();

            FontTablePart fontPart = mainPart.AddNewPart<FontTablePart>();
            fontPart.Fonts = new DocumentFormat.OpenXml.Wordprocessing.Fonts();
            fontPart.Fonts.Save();

            StyleDefinitionsPart stylePart = mainPart.AddNewPart<StyleDefinitionsPart>();
            stylePart.Styles = GetStyles(wordTemplate);
            stylePart.Styles.Save();

            StylesWithEffectsPart stylesWithEffectsPart = mainPart.AddNewPart<StylesWithEffectsPart>();
            stylesWithEffectsPart.Styles = new Styles();
            stylesWithEffectsPart.Styles.Save();

            return mainPart;
        }
        /// <summary>
        /// Finds the first SectionProperties anywhere in the body, or appends a new one at the end
        /// of the body. It then adds a PageMargin with fixed values to it.
        /// </summary>
        private void AddBodySectionProperties(MainDocumentPart mainPart)
        {
            var sec = mainPart.Document.Body.Descendants<SectionProperties>().FirstOrDefault();
            if (sec == null)
            {
                sec = new SectionProperties();
                mainPart.Document.Body.Append(sec);
            }

            PageMargin p = new PageMargin
            {
                Top = POINTS_PER_INCH,
                Right = 1430U,
                Bottom = POINTS_PER_INCH,
                Left = 1800U,

                Header = 720U,
                Footer = 720U,
                Gutter = 0U
            };
            sec.Append(p);
        }
        /// <summary>
        /// Links a default header to the document: a HeaderReference is added to the body's first
        /// SectionProperties, and a HeaderPart is created with the same relationship id. A null
        /// header element adds nothing.
        /// </summary>
        private void AddHeaderElement(MainDocumentPart mainPart, ContainerElement headerElement, Dictionary<string, WordStyle> stylesMap)
        {
            if (headerElement == null)
            {
                return;
            }

            var sec = mainPart.Document.Body.Descendants<SectionProperties>().FirstOrDefault();
            if (sec == null)
            {
                sec = new SectionProperties();
                mainPart.Document.Body.Append(sec);
            }
            sec.Append(new HeaderReference() { Type = HeaderFooterValues.Default, Id = WordStandardID.DefaultPageHeader.ToString() });

            // The part's relationship id must equal the reference's Id, or Word cannot resolve the
            // header.
            HeaderPart hp = mainPart.AddNewPart<HeaderPart>(WordStandardID.DefaultPageHeader.ToString());

            AddHeader(hp, headerElement, stylesMap);
        }
        /// <summary>
        /// Renders every child of the header container into a new Header without any layout
        /// providers, then assigns the result to the part. Only the first MarginFromTop property is
        /// used. It sets HEADER_MARGIN, which section breaks created later read; an unparsable
        /// value sets it to 0.
        /// </summary>
        private void AddHeader(HeaderPart headerPart, ContainerElement headerElement, Dictionary<string, WordStyle> stylesMap)
        {
            Header header = new Header();

            foreach (WordElementBase wordEl in headerElement.GetAllElements())
            {
                var blockElements = CreateWordElements(headerPart, wordEl, stylesMap, null, null, null, null, null, null, null, null, null, null, null);
                if (blockElements != null &&
                    blockElements.Count() != 0)
                {
                    header.Append(blockElements);
                }
            }

            foreach (var el in headerElement.GetElementProperties())
            {
                if (el == WordElementPropertyType.MarginFromTop)
                {
                    headerElement.TryGetPropertyValue(el, out var headerMargin);
                    if (float.TryParse(headerMargin, out var headerMarginValue))
                    {
                        HEADER_MARGIN = (uint)(headerMarginValue * CENTIMETERS_PER_INCH * POINTS_PER_INCH);
                    }
                    else
                    {
                        HEADER_MARGIN = 0;
                    }
                    break;
                }
            }
            headerPart.Header = header;
        }

        /// <summary>
        /// Works like AddHeaderElement, but adds a FooterReference and a FooterPart that share the
        /// default footer id. A null footer element adds nothing.
        /// </summary>
        private void AddFooterElement(MainDocumentPart mainPart, ContainerElement footerElement, Dictionary<string, WordStyle> stylesMap)
        {
            if (footerElement == null)
            {
                return;
            }

            var sec = mainPart.Document.Body.Descendants<SectionProperties>().FirstOrDefault();
            if (sec == null)
            {
                sec = new SectionProperties();
                mainPart.Document.Body.Append(sec);
            }
            sec.Append(new FooterReference() { Type = HeaderFooterValues.Default, Id = WordStandardID.DefaultPageFooter.ToString() });

            FooterPart fp = mainPart.AddNewPart<FooterPart>(WordStandardID.DefaultPageFooter.ToString());

            AddFooter(fp, footerElement, stylesMap);
        }
        /// <summary>
        /// Works like AddHeader. The first MarginFromBottom property sets FOOTER_MARGIN, which
        /// later section breaks read, and an unparsable value gives 0.
        /// </summary>
        private void AddFooter(FooterPart footerPart, ContainerElement footerElement, Dictionary<string, WordStyle> stylesMap)
        {
            Footer footer = new Footer();

            foreach (WordElementBase wordEl in footerElement.GetAllElements())
            {
                var blockElements = CreateWordElements(footerPart, wordEl, stylesMap, null, null, null, null, null, null, null, null, null, null, null);
                if (blockElements != null &&
                    blockElements.Count() != 0)
                {
                    footer.Append(blockElements);
                }
            }

            foreach (var el in footerElement.GetElementProperties())
            {
                if (el == WordElementPropertyType.MarginFromBottom)
                {
                    footerElement.TryGetPropertyValue(el, out var footerMargin);
                    if (float.TryParse(footerMargin, out var footerMarginValue))
                    {
                        FOOTER_MARGIN = (uint)(footerMarginValue * CENTIMETERS_PER_INCH * POINTS_PER_INCH);
                    }
                    else
                    {
                        FOOTER_MARGIN = 0;
                    }
                    break;
                }
            }
            footerPart.Footer = footer;
        }
        private static void AddTOC(Stream stream, bool needAddTOC, bool tocRTL)
        {
            if (!needAddTOC)
            {
                return;
            }
            // Any exception during opening or insertion is caught by the empty handler. In that
            // case the document keeps no table of contents and no error is reported.
            try
            {
                using (WordprocessingDocument wordDocument = WordprocessingDocument.Open(stream, true))
                {
                    var el = wordDocument.MainDocumentPart.GetXDocument().Descendants().
                            FirstOrDefault(x => x.HasAttributes && x.Attribute("beforeTOCElement") != null);
                    if (el != null)
                    {
                        TocAdder.AddToc(wordDocument, el, "TOC \\o '1-3' \\h \\z \\u", null, null, tocRTL);
                    }
                }
            }
            catch
            {}
        }

        /// <summary>
        /// Puts the marker attribute on the body's current last child, or on the body itself when
        /// it is empty. AddTOC later uses that element to place the table, so the table is
        /// positioned relative to whatever was last in the body when this was called. It always
        /// returns true.
        /// </summary>
        private static bool SetNeedAddTOC(MainDocumentPart mainPart)
        {
            var el = mainPart.Document.Body.LastChild;
            if (el == null)
            {
                el = mainPart.Document.Body;
            }
            el.SetAttribute(new OpenXmlAttribute() { LocalName = "beforeTOCElement", Value = "beforeTOCElement" });
            return true;
        }

        /// <summary>
        /// Builds one paragraph by applying the element's properties in their stored order.
        /// Indentation sets a first-line indent, Content adds a text run after replacing
        /// placeholders, and Style sets the paragraph style. A paragraph with several Content
        /// properties gets one run for each.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateTextElement(WordElementBase wordElement, IInvestigationLayoutProvider investigationProvider,
           IViewLayoutProvider viewLayoutProvider, IChartLayoutProvider chartLayoutProvider, IWidgetBillingLayoutProvider tableWidgetLayoutProvider,
           IWidgetTableLayoutProvider tableLayout)
        {
            Paragraph paragraph = new Paragraph();

            foreach (var item in wordElement.GetElementProperties())
            {
                wordElement.TryGetPropertyValue(item, out var val);
                switch (item)
                {
                    case WordElementPropertyType.Indentation:
                        double indentationFactor;
                        int indentation = -1;
                        // The factor is multiplied by DEFAULT_INDENTATION; for example, "2" gives
                        // twice DEFAULT_INDENTATION. An unparsable value leaves -1, and only a
                        // positive result adds an Indentation, so zero and negative factors add
                        // nothing.
                        if (double.TryParse(val, out indentationFactor))
                        {
                            indentation = (int)(indentationFactor * DEFAULT_INDENTATION);
                        }
                        if (paragraph.ParagraphProperties == null)
                        {
                            paragraph.ParagraphProperties = new ParagraphProperties();
                        }
                        if (indentation > 0)
                        {
                            Indentation ind = new Indentation() { FirstLine = indentation.ToString(CultureInfo.InvariantCulture) };
                            paragraph.ParagraphProperties.Append(ind);
                        }
                        break;

                    case WordElementPropertyType.Content:
                        val = ReplaceStandardNamesWithActualValues(val, investigationProvider, viewLayoutProvider,
                            chartLayoutProvider, tableWidgetLayoutProvider, tableLayout);
                        if (paragraph.ParagraphProperties == null)
                        {
                            paragraph.ParagraphProperties = new ParagraphProperties();
                        }
                        // The BiDi check runs on the text after placeholders are replaced, so
                        // inserted values can make the paragraph right-to-left.
                        if (IsStringContainsRTLCharacter(val))
                        {
                            BiDi rtl = new BiDi();
                            paragraph.ParagraphProperties.Append(rtl);
                        }
                        Run r1 = new Run(new Text(val));
                        paragraph.Append(r1);
                        break;

                    case WordElementPropertyType.Style:
                        string sRef = GetAdjustedStyleID(val);
                        if (paragraph.ParagraphProperties == null)
                        {
                            paragraph.ParagraphProperties = new ParagraphProperties();
                        }
                        paragraph.ParagraphProperties.ParagraphStyleId = new ParagraphStyleId()
                        {
                            Val = sRef
                        };
                        break;

                }
            }
            return new List<OpenXmlElement> { paragraph };
        }
        /// <summary>
        /// Returns true as soon as any character lies between 0x5D0 and 0x6FF inclusive, and false
        /// for an empty string.
        /// </summary>
        private bool IsStringContainsRTLCharacter(string text)
        {
            foreach (var item in text)
            {
                if (item >= 0x5d0 && item <= 0x6FF)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
