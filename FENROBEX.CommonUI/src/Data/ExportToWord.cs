/*
 * Turns a Word template and view or widget layout providers into a Word document written to a
 * stream. The template is read first through ReadWordTemplate, and any status other than OK is
 * returned at once with nothing written. For widget export, the template's top-level structure is
 * scanned for a Widget container. That container's ImageSizeType sets _imageSizeInCm, and the
 * Mode, Wrapping, Height and Width of its WidgetSettings element choose the layout routine: two
 * widgets per page, automatic placement, or the default layout. BaseDir resolves a folder from the
 * SCADA_ENV environment variable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Win32;
using FENROBEX.CommonUI.Data.Investigation.Export;
using FENROBEX.CommonUI.Data.Investigation.Export.Word;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Excel;
using FENROBEX.PowerQuality;
using Word = DocumentFormat.OpenXml.Wordprocessing;
using Color = DocumentFormat.OpenXml.Wordprocessing.Color;
using DataGrid = System.Windows.Controls.DataGrid;
using Drawing = DocumentFormat.OpenXml.Drawing;
using Wp = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using Pic = DocumentFormat.OpenXml.Drawing.Pictures;
using ListBox = System.Windows.Controls.ListBox;
using Paragraph = System.Windows.Documents.Paragraph;

namespace FENROBEX.CommonUI.Data
{
    public partial class ExportToWord : IExportData
    {
        private const float ONE_HUNDRED_PERCENTAGE = 100f;
        /// <summary>
        /// Page sizes are in twentieths of a point: 11905 × 16838 is 21 × 29.7 cm, and landscape
        /// swaps the same two values.
        /// </summary>
        private const uint DEFAULT_PAGE_WIDTH_IN_PORTRAIT = 11905;
        private const uint DEFAULT_PAGE_HEIGHT_IN_PORTRAIT = 16838;
        private const uint DEFAULT_PAGE_WIDTH_IN_LANDSCAPE = 16838;
        private const uint DEFAULT_PAGE_HEIGHT_IN_LANDSCAPE = 11905;
        private const string DEFAULT_WIDTH_FOR_WIDGETS_TABLE = "6120";
        /// <summary>
        /// 914400 EMU per inch divided by 96 pixels per inch gives 9525 EMU for each pixel.
        /// </summary>
        private const int PIXELTOEMU = 9525;
        /// <summary>
        /// The 1440 units per inch match the twentieth-of-a-point unit used by the page size
        /// constants above.
        /// </summary>
        private const int POINTS_PER_INCH = 1440;
        /// <summary>
        /// The value is 1/2.54, so multiplying centimeters by it gives inches. For example, 21 cm ×
        /// 0.3937 ≈ 8.27 in.
        /// </summary>
        private const double CENTIMETERS_PER_INCH = 0.393700787;
        /// <summary>
        /// The value is 96 pixels per inch divided by 2.54, giving pixels per centimeter at 96 DPI.
        /// </summary>
        private const double PIXELS_PER_CENTIMETER = 37.79527559055118;
        private const double REDUCE_PNG_IMAGE_SIZE = 1.33;

        private bool _tocRTL;
        private bool _rtl;
        private SectionBreakData _sectionBreakData;
        private bool _afterContentTable;
        private ContainerElement _nextSectionBreak;
        /// <summary>
        /// Set by ExportFromWidgets from the Widget container's ImageSizeType. It becomes false
        /// whenever such a container has no "cm" value, so a value from an earlier export carries
        /// over only when no Widget container is found.
        /// </summary>
        private bool _imageSizeInCm;

        private const double DEFAULT_PAGE_WIDTH_IN_CM_PORTRAIT = 21d;
        private const double DEFAULT_PAGE_WIDTH_IN_CM_LANDSCAPE = 29.7;
        /// <summary>
        /// The pixel widths and heights are the centimeter sizes times 37.795. For example, 21 ×
        /// 37.795 ≈ 793.70 and 29.7 × 37.795 ≈ 1122.52.
        /// </summary>
        private const double DEFAULT_PAGE_WIDTH_IN_PIXELS_PORTRAIT = 793.7007874015748;
        private const double DEFAULT_PAGE_WIDTH_IN_PIXELS_LANDSCAPE = 1122.51968503937;
        private const double DEFAULT_PAGE_HEIGHT_IN_CM_PORTRAIT = 29.7;
        private const double DEFAULT_PAGE_HEIGHT_IN_CM_LANDSCAPE = 21d;
        private const double DEFAULT_PAGE_HEIGHT_IN_PIXELS_PORTRAIT = 1122.51968503937;
        private const double DEFAULT_PAGE_HEIGHT_IN_PIXELS_LANDSCAPE = 793.7007874015748;

        /// <summary>
        /// In development, the base directory is the "bin" folder under the directory returned by
        /// TryGetSolutionDirectoryInfo. Otherwise it is the current user's roaming application data
        /// folder.
        /// </summary>
        public static string BaseDir
        {
            get
            {
                var environment = Environment.GetEnvironmentVariable("SCADA_ENV");
                // The comparison is case-sensitive, so a value such as "Development" falls through
                // to the application data folder.
                if (!string.IsNullOrEmpty(environment) && environment == "development")
                    return Path.Combine(TryGetSolutionDirectoryInfo(null).FullName, "bin");

                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
        }

        public PQZStatus ExportFromChart(Stream stream, IChartLayoutProvider chartLayoutProvider, bool scaleUnits, string templatePath = null)
        {
            return PQZStatus.OK;
        }

        /// <summary>
        /// Reads the template, stops on a failing status, and otherwise passes the stream, the
        /// layout provider and the parsed template to ExportViewToWord.
        /// </summary>
        public PQZStatus ExportFromView(Stream stream, IViewLayoutProvider viewLayoutProvider, bool scaleUnits,
                                        string templatePath = null, IEnumerable<MeasurementParametersChartDataSource> trendCharts = null)
        {
            WordTemplate wordTemplate;
            var status = ReadWordTemplate(templatePath, out wordTemplate);
            if (status != PQZStatus.OK)
                return status;
            
            return ExportViewToWord(stream, viewLayoutProvider, wordTemplate);
        }

        public PQZStatus ExportFromWidgets(Stream stream, bool scaleUnits, List<IChartLayoutProvider> widgetsLayoutProvider, List<IWidgetBillingLayoutProvider> billingWidgetsLayoutProvider, 
            List<IWidgetTableLayoutProvider> tableLayout, List<IWidgetCommonLayoutProvider> commonLayoutProviderList, List<int> numOfWidgetsOnPage, string templatePath = null)
        {
            PQZStatus status = PQZStatus.OK;
            WordTemplate wordTemplate;
            status = this.ReadWordTemplate(templatePath, out wordTemplate);
            if (status != PQZStatus.OK)
                return status;

            // Containers are examined in template order. The first Widget container whose settings
            // select a layout ends the method with that routine's status.
            foreach (WordElementBase selectedElement in wordTemplate.DocumentStructure)
            {
                if (selectedElement is ContainerElement)
                {
                    var containerElement = selectedElement as ContainerElement;
                    if (containerElement is ContainerElement && containerElement.ElementType == WordElementType.Widget)
                    {
                        //vrsta velicine slike
                        if (containerElement.TryGetPropertyValue(WordElementPropertyType.ImageSizeType, out string imageSizeValue))
                        {
                            // Matching ignores case, so "CM" and "Cm" also select centimeters. A
                            // missing property or any other value selects false.
                            if (imageSizeValue.ToLower() == "cm")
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

                        // The container's elements are scanned in the order GetAllElements yields
                        // them. Only WidgetSettings elements are acted on.
                        List<WordElementBase> elementsToProcess = containerElement.GetAllElements().ToList();

                        foreach (WordElementBase elementToProcess in elementsToProcess)
                        {

                            //komponentica za widgete - mode i inline
                            if (elementToProcess.ElementType == WordElementType.WidgetSettings)
                            {
                                var properties = elementToProcess.GetElementProperties().ToList();
                                // Mode and Wrapping must both be present to choose a layout; if
                                // either is missing, the default ExportWidgetsViewToWord is used.
                                // Height and Width are optional.
                                if (properties.Contains(FENROBEX.CommonUI.Enums.WordElementPropertyType.Mode) && properties.Contains(WordElementPropertyType.Wrapping))
                                {
                                    elementToProcess.TryGetPropertyValue(WordElementPropertyType.Mode, out string modeValue);
                                    elementToProcess.TryGetPropertyValue(WordElementPropertyType.Wrapping, out string wrappingValue);
                                    elementToProcess.TryGetPropertyValue(WordElementPropertyType.Height, out string heightValue);
                                    elementToProcess.TryGetPropertyValue(WordElementPropertyType.Width, out string widthValue);
                                    // The mode names are compared case-sensitively. A Mode other
                                    // than "Manual" or "Auto" returns nothing here, so the scan
                                    // moves on to the next element and can end at the default
                                    // export below.
                                    if (modeValue == "Manual")
                                    {

                                        // Manual mode with "Inline" wrapping uses the two-per-page
                                        // routine. Manual mode with any other wrapping uses the
                                        // default layout.
                                        if (wrappingValue == "Inline")
                                        {
                                            // Height and Width are passed only as a pair. For
                                            // example, Height "8" with an empty Width sends null
                                            // for both, leaving the size to the routine's own
                                            // handling.
                                            if (!string.IsNullOrEmpty(heightValue) && !string.IsNullOrEmpty(widthValue))
                                            {
                                                return ExportWidgetsViewToWordTwoInPage(stream, widgetsLayoutProvider, billingWidgetsLayoutProvider, tableLayout, commonLayoutProviderList, wordTemplate, heightValue, widthValue);
                                            }
                                            else
                                            {
                                                return ExportWidgetsViewToWordTwoInPage(stream, widgetsLayoutProvider, billingWidgetsLayoutProvider, tableLayout, commonLayoutProviderList, wordTemplate, null, null);
                                            }


                                        }
                                        else
                                        {
                                            return ExportWidgetsViewToWord(stream, widgetsLayoutProvider, billingWidgetsLayoutProvider, tableLayout, commonLayoutProviderList,
                                                  wordTemplate);
                                        }
                                    }
                                    else if (modeValue == "Auto")
                                    {
                                        // Auto mode applies the same pairing rule to Height and
                                        // Width. Only this path receives numOfWidgetsOnPage.
                                        if (!string.IsNullOrEmpty(heightValue) && !string.IsNullOrEmpty(widthValue))
                                        {
                                            return ExportWidgetsViewToWordAutoMode(stream, widgetsLayoutProvider, billingWidgetsLayoutProvider, tableLayout, commonLayoutProviderList, numOfWidgetsOnPage, wordTemplate, heightValue, widthValue);
                                        }
                                        else
                                        {
                                            return ExportWidgetsViewToWordAutoMode(stream, widgetsLayoutProvider, billingWidgetsLayoutProvider, tableLayout, commonLayoutProviderList, numOfWidgetsOnPage, wordTemplate, null, null);
                                        }
                                    }
                                }
                                else
                                {
                                    return ExportWidgetsViewToWord(stream, widgetsLayoutProvider, billingWidgetsLayoutProvider, tableLayout, commonLayoutProviderList,
                                        wordTemplate);
                                }
                            }
                        }


                    }

                }


            }
            // Reached when the structure is empty, holds no Widget container, or no WidgetSettings
            // element selected a layout. In each case the default widget layout is used.
            return ExportWidgetsViewToWord(stream, widgetsLayoutProvider, billingWidgetsLayoutProvider, tableLayout, commonLayoutProviderList,
                wordTemplate);
        }



    }
}
