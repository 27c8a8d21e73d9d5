/*
 * Builds the Word content for chart and widget blocks of an export template. CreateChartElements
 * picks the visible charts from the view provider, stores the template's last section break and
 * its centimetre-or-pixel size mode in the instance fields _nextSectionBreak and _imageSizeInCm,
 * then hands each child template element to CreateWordElements once per chart. CreateChartLayout
 * turns one chart into tables, images or both, depending on its chart type, and CreateWidgetLayout
 * turns a widget into a single image. CreateImagePart reads those two fields, so their values come
 * from the most recent CreateChartElements call. It combines them with plot settings and optional
 * widget sizes, adds an image part to the target document part, and fills it through
 * FeedImagePartWithData before CreateImage builds the drawing paragraph.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using FENROBEX.CommonTask;
using FENROBEX.CommonUI.Data.Investigation;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Export;
using FENROBEX.Data;
using FENROBEX.Translator;
using Point = System.Windows.Point;

namespace FENROBEX.CommonUI.Data
{
   public partial class ExportToWord : IExportData
   {
      #region Methods

      /// <summary>
      /// Expands a chart container template into Word elements for either one chosen chart or every
      /// visible chart. The result is empty when no chart is visible or the template element is not
      /// a ContainerElement.
      /// </summary>
      private IEnumerable<OpenXmlElement> CreateChartElements(OpenXmlPart part, WordElementBase wordElement, Dictionary<string, WordStyle> stylesMap,
                                                              IInvestigationLayoutProvider investigationProvider, IViewLayoutProvider viewLayoutProvider)
      {
         var result = new List<OpenXmlElement>();
         // A chart counts only when its data source, its display settings and the IsChartVisible
         // flag are all present and true. The query is lazy, so each Count() and ElementAt below
         // runs this filter over GetChartProviders() again.
         var chartProviders = viewLayoutProvider.GetChartProviders().Where(cl => cl.ChartDataSource != null &&
                                                                                 cl.ChartDataSource.ChartDisplaySettings != null &&
                                                                                 cl.ChartDataSource.ChartDisplaySettings.IsChartVisible);
         if (chartProviders == null || chartProviders.Count() == 0)
            return result;
         var containerElement = wordElement as ContainerElement;
         if (containerElement == null)
            return result;

         // Only the last SectionBreak child is kept, and only when it is a ContainerElement.
         // Otherwise _nextSectionBreak keeps whatever an earlier call left in it, and
         // CreateImagePart reads margins and orientation from that value.
         if (containerElement.ElementList.LastOrDefault(x => x.ElementType == WordElementType.SectionBreak) is ContainerElement)
         {
            _nextSectionBreak = containerElement.ElementList.LastOrDefault(x => x.ElementType == WordElementType.SectionBreak) as ContainerElement;
         }

         // The size mode is reset on every call. It becomes true only when ImageSizeType is
         // present and equals "cm" in any letter case, so "CM" also selects centimetres, while
         // "px" or a missing property leaves pixel sizes.
         _imageSizeInCm = false;
         string imageSizeType;
         if (containerElement.TryGetPropertyValue(WordElementPropertyType.ImageSizeType, out imageSizeType))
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

         string chartNumberStr = String.Empty;
         // ChartNumber is 1-based. With three visible charts, "2" selects ElementAt(1), the second
         // chart. "0", "4" or a non-numeric value produces no output at all, rather than falling
         // back to every chart.
         if (containerElement.TryGetPropertyValue(WordElementPropertyType.ChartNumber, out chartNumberStr))
         {
            int chartNumber;
            if (Int32.TryParse(chartNumberStr, out chartNumber))
            {
               if (chartNumber > 0 && chartProviders.Count() > (chartNumber - 1))
               {
                  var chartProvider = chartProviders.ElementAt(chartNumber - 1);
                  foreach (WordElementBase element in containerElement.GetAllElements())
                  {
                     var element1 = CreateWordElements(part, element, stylesMap, investigationProvider, viewLayoutProvider, chartProvider);
                     // Children that yield null or an empty sequence add nothing, so the result
                     // holds only real content.
                     if (element1 != null && element1.Count() != 0)
                     {
                        result.AddRange(element1);
                     }
                  }
               }
            }
         }
         else
         {
            // Without ChartNumber, the whole child list is repeated for each chart in chart order.
            // Three charts and two children give six CreateWordElements calls: both children for
            // chart one, then both for chart two, and so on.
            foreach (IChartLayoutProvider chartProvider in chartProviders)
            {
               foreach (WordElementBase element in containerElement.GetAllElements())
               {
                  var element1 = CreateWordElements(part, element, stylesMap, investigationProvider, viewLayoutProvider, chartProvider);
                  if (element1 != null && element1.Count() != 0)
                  {
                     result.AddRange(element1);
                  }
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Renders one chart according to ChartDataSource.ChartType. Table-based types use
      /// TableLayoutSettings, image-based types use PlotLayoutSettings, and widgetHeight and
      /// widgetWidth pass through to CreateImagePart as size strings. Chart types without a case
      /// produce an empty list.
      /// </summary>
      private IEnumerable<OpenXmlElement> CreateChartLayout(OpenXmlPart part, WordElementBase wordElement, IChartLayoutProvider chartLayoutProvider, string widgetHeight = null, string widgetWidth = null)
      {
         var result = new List<OpenXmlElement>();
         if (chartLayoutProvider == null)
            return result;
         var containerElement = wordElement as ContainerElement;
         if (containerElement == null)
            return result;

         // Any exception inside the switch is swallowed. Elements already added to result before
         // the throw are still returned, so a failure midway yields partial output instead of an
         // error.
         try
         {
            // Each settings child is the first match of its type. It may be null, and the null is
            // passed on unchanged to the table and image builders.
            var chartTableSettings = containerElement.GetAllElements().FirstOrDefault(x => x.ElementType == WordElementType.TableLayoutSettings);
            var chartPlotSettings = containerElement.GetAllElements().FirstOrDefault(x => x.ElementType == WordElementType.PlotLayoutSettings);
            var trendSummaryTableSettings = containerElement.GetAllElements().FirstOrDefault(x => x.ElementType == WordElementType.TrendSummarySettings);

            WordTableData tableData;

            switch (chartLayoutProvider.ChartDataSource.ChartType)
            {
               case ChartDisplayType.Grid:
                  {
                     var gridChartTables = ChartExportDataForParametersChartDataSourceList(chartLayoutProvider);
                     // The loop stops one short of the end so that a page break goes between
                     // tables but not after the last one. Three tables give table, break, table,
                     // break, table. With an empty list, the index below becomes -1, which throws
                     // and lands in the catch.
                     for (int i = 0; i < gridChartTables.Count - 1; i++)
                     {
                        result.AddRange(CreateChartTableLayout(gridChartTables[i], chartTableSettings, true, null));

                        result.AddRange(CreatePageBreak());
                     }
                     result.AddRange(CreateChartTableLayout(gridChartTables[gridChartTables.Count - 1], chartTableSettings, true, null));
                  }
                  break;
               // Statistics charts produce the plot image followed by its grid table, both placed
               // in the same result.
               case ChartDisplayType.Statistics:
                  {
                     var image = CreateImagePart(part, chartLayoutProvider, chartPlotSettings);
                     result.Add(image);
                     var statisticsTableData = CreateStatisticsChartGridData(chartLayoutProvider);
                     result.AddRange(CreateChartTableLayout(statisticsTableData, chartTableSettings, true, null));
                  }
                  break;
               case ChartDisplayType.Event:
                  {
                     string eventTypesToFilterByValues;
                     // A missing EventTypeToFilterBy property becomes an empty string, so the
                     // event table builder always receives a non-null filter value.
                     if (!containerElement.TryGetPropertyValue(WordElementPropertyType.EventTypeToFilterBy, out eventTypesToFilterByValues))
                     {
                        eventTypesToFilterByValues = String.Empty;
                     }
                     var eventTableData = CreateChartExportDataForEventsChartDataSource(chartLayoutProvider, eventTypesToFilterByValues);
                     result.AddRange(CreateChartTableLayout(eventTableData, chartTableSettings, false, null));
                  }
                  break;
               case ChartDisplayType.Summary:
                  tableData = CreateChartDataForSummaryChart(chartLayoutProvider);
                  result.AddRange(CreateChartTableLayout(tableData, chartTableSettings, true, null));
                  break;
               case ChartDisplayType.Trend:
               case ChartDisplayType.Spectrum:
               case ChartDisplayType.ScatterParameter:
               case ChartDisplayType.ScatterEvent:
               case ChartDisplayType.Phasor:
               case ChartDisplayType.CyclicHistogram:
               case ChartDisplayType.Energy:
               case ChartDisplayType.RealTimeTrend:
               case ChartDisplayType.RealTimeSpectrum:
               case ChartDisplayType.RealTimePhasor:
               case ChartDisplayType.RealTimeWaveform:
               case ChartDisplayType.Unipede:
               case ChartDisplayType.EnergyTrend:
               case ChartDisplayType.EnergyPie:
               case ChartDisplayType.EnergyBars:
                  // When GetAdditionalData returns null, or its Result is not a UnipedeDataSource,
                  // the chart is exported as two images, requested with image indexes 0 and 1.
                  // Only real Unipede data produces the titled tables.
                  if (chartLayoutProvider.ChartDataSource.ChartType == ChartDisplayType.Unipede)
                  {
                     if (!(chartLayoutProvider.GetAdditionalData(ExportAdditionalDataType.UnipedeData)?.Result is UnipedeDataSource))
                     {
                        Paragraph image = CreateImagePart(part, chartLayoutProvider, chartPlotSettings, 0, widgetHeight, widgetWidth);
                        result.Add(image);
                        Paragraph image1 = CreateImagePart(part, chartLayoutProvider, chartPlotSettings, 1, widgetHeight, widgetWidth);
                        result.Add(image1);
                     }
                     else
                     {
                        var paragraphElement = new List<OpenXmlElement>();
                        string bodyTextStyle = String.Empty;
                        string bodyBackgroundColor = String.Empty;
                        // Style and background are read from wordElement itself. Its child
                        // settings elements are not searched. A missing style leaves the heading
                        // paragraphs unstyled.
                        wordElement.TryGetPropertyValue(WordElementPropertyType.BodyTextStyle, out bodyTextStyle);
                        wordElement.TryGetPropertyValue(WordElementPropertyType.BodyBackgroundColor, out bodyBackgroundColor);

                        // The two heading paragraphs are matched to the Unipede tables by
                        // position: index 0 gets the dips title and index 1 gets the swells title.
                        // The list holds exactly two headings.
                        Paragraph dipsParagraph = new Paragraph();
                        if (!string.IsNullOrEmpty(bodyTextStyle))
                           dipsParagraph.ParagraphProperties = new ParagraphProperties { ParagraphStyleId = new ParagraphStyleId { Val = bodyTextStyle } };

                        // TranslateOrSetDefault supplies the English text when the key has no
                        // translation.
                        string dips = TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_DipAndInterruptionsTitle", "Dips and Interruptions");
                        Run dipsRun = new Run();
                        dipsParagraph.AppendChild(dipsRun);
                        dipsRun.AppendChild(new Text(dips));
                        paragraphElement.Add(dipsParagraph);

                        Paragraph swellParagraph = new Paragraph();
                        if (!string.IsNullOrEmpty(bodyTextStyle))
                           swellParagraph.ParagraphProperties = new ParagraphProperties { ParagraphStyleId = new ParagraphStyleId { Val = bodyTextStyle } };

                        string swell = TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_SwellsTitle", "Swells");
                        Run swellRun = new Run();
                        swellParagraph.AppendChild(swellRun);
                        swellRun.AppendChild(new Text(swell));
                        paragraphElement.Add(swellParagraph);

                        List<WordTableData> unipedeCharTables = CreateChartExportDataForUnipedeChartDataSource(chartLayoutProvider);
                        for (int i = 0; i < unipedeCharTables.Count; i++)
                        {
                           result.Add(paragraphElement[i]);
                           result.AddRange(CreateChartTableLayout(unipedeCharTables[i], chartTableSettings, true, null));
                           // An empty paragraph follows each table so that the next heading, or
                           // any following content, starts outside the table.
                           var paragraph = new Paragraph();
                           Run bodyRun = new Run();
                           paragraph.Append(bodyRun);
                           result.Add(paragraph);
                        }
                     }
                  }
                  else if (chartLayoutProvider.ChartDataSource.ChartType == ChartDisplayType.Phasor)
                  {
                     // Phasor plots may carry their own size in a PhasorLayoutSettings child.
                     // Height and Width are parsed with the current culture, and any value that is
                     // missing or fails to parse stays 0.
                     float height = 0;
                     float width = 0;
                     WordElementBase phasorPlotSize = containerElement.GetAllElements().FirstOrDefault(x => x.ElementType == WordElementType.PhasorLayoutSettings);
                     if (phasorPlotSize != null)
                     {
                        foreach (WordElementPropertyType type in phasorPlotSize.GetElementProperties())
                        {
                           switch (type)
                           {
                              case WordElementPropertyType.Height:
                                 string heightStr;
                                 if (!phasorPlotSize.TryGetPropertyValue(type, out heightStr))
                                 {
                                    heightStr = String.Empty;
                                 }
                                 else
                                 {
                                    if (!float.TryParse(heightStr, out height))
                                       height = 0;
                                 }
                                 break;
                              case WordElementPropertyType.Width:
                                 string widthStr;
                                 if (!phasorPlotSize.TryGetPropertyValue(type, out widthStr))
                                 {
                                    widthStr = String.Empty;
                                 }
                                 else
                                 {
                                    if (!float.TryParse(widthStr, out width))
                                       width = 0;
                                 }
                                 break;
                           }
                        }
                     }

                     // The phasor size replaces the widget size only when both values are
                     // non-zero. The values are written back with the invariant culture because
                     // CreateImagePart parses size strings that way. For example, Height 300 and
                     // Width 400 become "300" and "400"; a lone Height with no Width falls back to
                     // widgetHeight and widgetWidth.
                     if (height != 0 && width != 0)
                     {
                        Paragraph image = CreateImagePart(part, chartLayoutProvider, chartPlotSettings, widgetHeight: height.ToString(CultureInfo.InvariantCulture), widgetWidth: width.ToString(CultureInfo.InvariantCulture));
                        result.Add(image);
                     }
                     else
                     {
                        Paragraph image = CreateImagePart(part, chartLayoutProvider, chartPlotSettings, widgetHeight: widgetHeight, widgetWidth: widgetWidth);
                        result.Add(image);
                     }
                  }
                  else
                  {
                     Paragraph image = CreateImagePart(part, chartLayoutProvider, chartPlotSettings, widgetHeight: widgetHeight, widgetWidth: widgetWidth);
                     result.Add(image);
                  }
                  // Trend and real-time trend charts add a summary table under the image, but only
                  // when the template has a TrendSummarySettings child. That same element serves
                  // as both the table settings and the last argument.
                  if (chartLayoutProvider.ChartDataSource.ChartType == ChartDisplayType.Trend || chartLayoutProvider.ChartDataSource.ChartType == ChartDisplayType.RealTimeTrend)
                  {
                     if (containerElement != null && trendSummaryTableSettings != null)
                     {
                        var trendData = this.CreateTrendSummaryData(chartLayoutProvider);
                        bool xIsSetToAuto = true;
                        string widthValueStr;
                        // Only the presence of a Width property matters here, not its value. Any
                        // Width turns the automatic flag off.
                        if (trendSummaryTableSettings.TryGetPropertyValue(WordElementPropertyType.Width, out widthValueStr))
                        {
                           xIsSetToAuto = false;
                        }
                        result.AddRange(CreateChartTableLayout(trendData.Result, trendSummaryTableSettings, xIsSetToAuto, trendSummaryTableSettings));
                     }
                  }
                  break;
            }
         }
         catch (Exception)
         {
         }
         return result;
      }

      /// <summary>
      /// Renders a widget as a single image sized by PlotLayoutSettings, with widgetHeight and
      /// widgetWidth overriding that size when given. The result is empty for a null provider or a
      /// template that is not a container.
      /// </summary>
      private IEnumerable<OpenXmlElement> CreateWidgetLayout(OpenXmlPart part, WordElementBase wordElement, IWidgetBillingLayoutProvider tableLayoutProvider, string widgetHeight = null, string widgetWidth = null)
      {
         var result = new List<OpenXmlElement>();
         if (tableLayoutProvider == null)
            return result;
         var containerElement = wordElement as ContainerElement;
         if (containerElement == null)
            return result;

         WordElementBase chartPlotSettings = containerElement.GetAllElements().FirstOrDefault(x => x.ElementType == WordElementType.PlotLayoutSettings);
         Paragraph image = CreateImagePart(part, tableLayoutProvider, chartPlotSettings, widgetHeight: widgetHeight, widgetWidth: widgetWidth);
         result.Add(image);

         return result;
      }

      /// <summary>
      /// Builds one image paragraph. It gathers page margins and orientation from _nextSectionBreak
      /// and pixel sizes from plotSettings or the widget strings. It then adds an image part to the
      /// target part, lets FeedImagePartWithData write the image and adjust the extents, and wraps
      /// the result through CreateImage.
      /// </summary>
      private Paragraph CreateImagePart(OpenXmlPart part, IImageProvider chartLayoutProvider, WordElementBase plotSettings, int? imageNum = null, string widgetHeight = null, string widgetWidth = null)
      {
         ImagePart imagePart = null;
         ImagePartType imageType = new ImagePartType();

         // width and height are extents in EMUs. They stay 0 unless a widget size is given or
         // FeedImagePartWithData sets them through its ref parameters.
         long width = 0;
         long height = 0;
         float useWidthInPixels = 0;
         float useHeightInPixels = 0;
         HorizontalRelativePositionValues imagePosition = new HorizontalRelativePositionValues();
         PageOrientationValues pageOrientation = new PageOrientationValues();
         // Each margin falls back to 3 when the section break is absent, does not define that
         // margin, or holds text that fails to parse.
         double pageRightMargin = 3;
         double pageLeftMargin = 3;
         double pageTopMargin = 3;
         double pageBottomMargin = 3;

         if (_nextSectionBreak != null)
         {
            foreach (WordElementBase element in _nextSectionBreak.GetAllElements())
            {
               if (element.ElementType == WordElementType.SectionMargins)
               {
                  foreach (var type in element.GetElementProperties())
                  {
                     switch (type)
                     {
                        case WordElementPropertyType.LeftMargin:
                           string left;
                           if (!element.TryGetPropertyValue(type, out left))
                           {
                              left = String.Empty;
                           }
                           else
                           {
                              // Double.TryParse zeroes its out value on failure, so the explicit
                              // reset is what restores the default of 3. Parsing uses the current
                              // culture, unlike the invariant parsing of sizes further down.
                              if (!Double.TryParse(left, out pageLeftMargin))
                                 pageLeftMargin = 3;
                           }
                           break;
                        case WordElementPropertyType.RightMargin:
                           string right;
                           if (!element.TryGetPropertyValue(type, out right))
                           {
                              right = String.Empty;
                           }
                           else
                           {
                              if (!Double.TryParse(right, out pageRightMargin))
                                 pageRightMargin = 3;
                           }
                           break;
                        case WordElementPropertyType.TopMargin:
                           string top;
                           if (!element.TryGetPropertyValue(type, out top))
                           {
                              top = String.Empty;
                           }
                           else
                           {
                              if (!Double.TryParse(top, out pageTopMargin))
                                 pageTopMargin = 3;
                           }
                           break;
                        case WordElementPropertyType.BottomMargin:
                           string bottom;
                           if (!element.TryGetPropertyValue(type, out bottom))
                           {
                              bottom = String.Empty;
                           }
                           else
                           {
                              if (!Double.TryParse(bottom, out pageBottomMargin))
                                 pageBottomMargin = 3;
                           }
                           break;
                     }
                  }
               }
            }

            foreach (WordElementPropertyType type in _nextSectionBreak.GetElementProperties())
            {
               if (type == WordElementPropertyType.SectionOrientation)
               {
                  string pageOrientationStr;
                  if (!_nextSectionBreak.TryGetPropertyValue(type, out pageOrientationStr))
                  {
                     pageOrientationStr = String.Empty;
                  }
                  else
                  {
                     // A failed Enum.TryParse resets orientation to the type's default value, the
                     // same value it had before the section break was read.
                     if (!Enum.TryParse(pageOrientationStr, out pageOrientation))
                        pageOrientation = new PageOrientationValues();
                  }
               }
            }
         }

         // Every listed property is fetched first. A property that is listed but cannot be read is
         // treated as an empty string, which then fails every match or parse below.
         if (plotSettings != null)
         {
            foreach (WordElementPropertyType type in plotSettings.GetElementProperties())
            {
               string str;
               if (!plotSettings.TryGetPropertyValue(type, out str))
               {
                  str = String.Empty;
               }
               switch (type)
               {
                  case WordElementPropertyType.HorizontalRelativePosition:
                     // Only the exact string "Page" changes the position. Any other value leaves
                     // the default HorizontalRelativePositionValues.
                     if (str == "Page")
                     {
                        imagePosition = HorizontalRelativePositionValues.Page;
                     }
                     break;
                  case WordElementPropertyType.Width:
                     // Sizes use the invariant culture, so "12.5" always means twelve and a half.
                     // A failed parse sets the size to 0 instead of keeping an earlier value. In
                     // centimetre mode, the number is converted to pixels by multiplying by
                     // PIXELS_PER_CENTIMETER.
                     if (float.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out useWidthInPixels))
                     {
                        if (_imageSizeInCm)
                        {
                           useWidthInPixels = (float)(useWidthInPixels * PIXELS_PER_CENTIMETER);
                        }
                     }
                     break;
                  case WordElementPropertyType.Height:
                     if (float.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out useHeightInPixels))
                     {
                        if (_imageSizeInCm)
                        {
                           useHeightInPixels = (float)(useHeightInPixels * PIXELS_PER_CENTIMETER);
                        }
                     }
                     break;
               }
            }
         }

         // Only main document, header and footer parts get an image part. Any other part leaves
         // imagePart null.
         if (part is MainDocumentPart)
         {
            imagePart = (part as MainDocumentPart).AddImagePart(imageType);
         }
         else if (part is HeaderPart)
         {
            imagePart = (part as HeaderPart).AddImagePart(imageType);
         }
         else if (part is FooterPart)
         {
            imagePart = (part as FooterPart).AddImagePart(imageType);
         }

         float plotHeight = 0;
         float plotWidth = 0;
         // Widget sizes override the plot settings. A string that fails to parse keeps the
         // plot-setting pixels, but height is still computed from them. 9525 is the number of EMUs
         // per pixel at 96 DPI, so 200 pixels become 1,905,000 EMUs.
         if (!string.IsNullOrEmpty(widgetHeight))
         {
            if (float.TryParse(widgetHeight, NumberStyles.Any, CultureInfo.InvariantCulture, out plotHeight))
            {
               useHeightInPixels = plotHeight;
               if (_imageSizeInCm)
               {
                  useHeightInPixels = (float)(useHeightInPixels * PIXELS_PER_CENTIMETER);
               }
            }
            // When widgetHeight is null or empty, height stays 0 even if plot settings set
            // useHeightInPixels. That pixel value then reaches FeedImagePartWithData only through
            // its own parameter.
            height = (long)(useHeightInPixels * 9525);
         }
         if (!string.IsNullOrEmpty(widgetWidth))
         {
            if (float.TryParse(widgetWidth, NumberStyles.Any, CultureInfo.InvariantCulture, out plotWidth))
            {
               useWidthInPixels = plotWidth;
               if (_imageSizeInCm)
               {
                  useWidthInPixels = (float)(useWidthInPixels * PIXELS_PER_CENTIMETER);
               }
            }
            width = (long)(useWidthInPixels * 9525);
         }

         // width and height are passed by ref so the feed step can replace the EMU extents.
         // imageNum selects which of a provider's images to render, such as 0 or 1 for the two
         // Unipede plots. The orientation and the left and right margins also go to the feed step.
         FeedImagePartWithData(chartLayoutProvider, imagePart, useWidthInPixels, useHeightInPixels, ref width, ref height, imageNum, pageOrientation, pageLeftMargin, pageRightMargin);
         // A fresh GUID names each drawing, so repeated charts never share a name. The
         // relationship id links the drawing to the image part just added, and the image is placed
         // inline and centred.
         return CreateImage((Guid.NewGuid()).ToString(), width, height, part.GetIdOfPart(imagePart), WordWrappingTextType.Inline, "center", imagePosition);
      }
      #endregion
   }
}
