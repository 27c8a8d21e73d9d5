/*
 * Rebuilds a saved investigation chart from XML with a forward-only XmlReader.
 * ReadInvestigationViewChart reads an optional ID and Name, a required Type and an optional
 * ChartDisplaySettings block. It then picks a data-source reader from the name of the next
 * element, or calls CreateChartDataSourceByType when that element is empty. Each read step expects
 * the reader on the element it consumes and calls MoveToContent afterwards, so elements must
 * appear in the order the checks run; an element out of that order is left unread. One
 * ChartDisplaySettings object is filled by ReadChartDisplaySettings, also receives the filter flag
 * from the scatter-parameters path, and is attached to the returned chart.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;
using System.IO;
using System.Xml;
using System.Collections;
using System.Globalization;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Data;
using FENROBEX.Common.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events.Enums;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Data.Investigation;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Items;
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.ServiceLocation;
using System.Windows;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Investigation.Utils
{
    /// <summary>
    /// Investigation XML Utility class.
    /// </summary>
    public static partial class InvestigationXMLUtility
    {
        #region Methods

        /// <summary>
        /// Reads the saved Chart from the XML.
        /// </summary>
        /// <param name="reader"> XML Reader object.</param>
        /// <param name="dataService"><see cref="IDataService"/></param>
        /// <returns>Chart data source.</returns>
        /// <exception cref="System.IO.InvalidDataException">The chart state doesn't meet the requirements.</exception>
        private static ChartDataSourceBase ReadInvestigationViewChart(XmlReader reader, IDataService dataService)
        {
            // chartID stays Guid.Empty and chartName stays empty when their optional elements are
            // absent; these values still reach the created data source.
            Guid chartID = Guid.Empty;
            string chartName = string.Empty;
            ChartDataSourceBase curChartDataSourceBase = null;

            // ID is optional, but when present it must hold text. Empty text throws
            // FormatException here, and text that is not a GUID makes the Guid constructor throw.
            if (reader.Name == InvestigationXMLAttributes.ID.ToString())
            {
                string tmpTextID = reader.ReadElementString(InvestigationXMLAttributes.ID.ToString());
                // MoveToContent skips whitespace and comments between elements, so the next
                // reader.Name test sees the following element rather than a whitespace node. Every
                // read in this file is followed by it for that reason.
                reader.MoveToContent();

                if (string.IsNullOrEmpty(tmpTextID))
                {
                    throw new FormatException("Chart ID value is missing");
                }

                chartID = new Guid(tmpTextID);
            }

            if (reader.Name == InvestigationXMLAttributes.Name.ToString())
            {
                chartName = reader.ReadElementString(InvestigationXMLAttributes.Name.ToString());
                reader.MoveToContent();
            }

            // Type is mandatory and must be the current element. ReadElementString with a name
            // throws XmlException if the reader is on any other element, so a chart saved without
            // Type fails here.
            string tmpTextType = reader.ReadElementString(InvestigationXMLAttributes.Type.ToString());
            reader.MoveToContent();

            ChartDisplayType tmpType;
            // Enum.TryParse is case-sensitive and also accepts numeric text. "3" parses even if no
            // member has that value, while "dailyplot" fails and throws FormatException.
            if (string.IsNullOrEmpty(tmpTextType) || !Enum.TryParse(tmpTextType, out tmpType))
            {
                throw new FormatException("Chart type element is missing");
            }

            // Created even when no settings node exists, so every non-null result gets a settings
            // object. Its fields keep their default values for any setting not found in the XML.
            var curChartDisplaySettings = new ChartDisplaySettings();
            //if the ChartDisplaySettings node does not exist then the ChartDisplaySettings will get default (null) values.
            if (reader.Name == InvestigationXMLAttributes.ChartDisplaySettings.ToString())
            {
                reader.ReadStartElement(InvestigationXMLAttributes.ChartDisplaySettings.ToString());
                reader.MoveToContent();

                // Reads the settings elements one after another. If one is out of the expected
                // order, it is left unread and the ReadEndElement below throws XmlException
                // because the reader is not on the closing tag.
                ReadChartDisplaySettings(reader, curChartDisplaySettings);

                //</ChartDisplaySettings>
                reader.ReadEndElement();
                reader.MoveToContent();
            }

            //Epmty Chart
            if (reader.IsEmptyElement)
            {
                // The empty-element test runs before any name test, so an empty element of any
                // name, for example <GridChartDataSource/>, is consumed here. The chart is then
                // built from its Type alone, without data items.
                reader.Read();
                reader.MoveToContent();

                curChartDataSourceBase = CreateChartDataSourceByType(chartID, tmpType, chartName);
            }
            else if (reader.Name == InvestigationXMLAttributes.MeasurementParametersChartDataSource.ToString())
            {
                // ReadStartElement consumes the opening tag, and the type-specific reader must
                // stop on the matching closing tag so that ReadEndElement can consume it. The same
                // three-step pattern is used by every branch below.
                reader.ReadStartElement(InvestigationXMLAttributes.MeasurementParametersChartDataSource.ToString());
                reader.MoveToContent();

                curChartDataSourceBase = ReadMeasurementParametersChartDataSource(reader, chartID, tmpType, chartName, dataService);

                //</MeasurementParametersChartDataSource>
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            else if (reader.Name == InvestigationXMLAttributes.GridChartDataSource.ToString())
            {
                reader.ReadStartElement(InvestigationXMLAttributes.GridChartDataSource.ToString());
                reader.MoveToContent();

                curChartDataSourceBase = ReadGridChartDataSource(reader, chartID, tmpType, chartName, dataService);

                //</GridChartDataSource>
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            else if (reader.Name == InvestigationXMLAttributes.EnergyParametersChartDataSource.ToString())
            {
                reader.ReadStartElement(InvestigationXMLAttributes.EnergyParametersChartDataSource.ToString());
                reader.MoveToContent();

                curChartDataSourceBase = ReadEnergyParametersChartDataSource(reader, chartID, tmpType, chartName, dataService);

                //</EnergyParametersChartDataSource>
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            else if (reader.Name == InvestigationXMLAttributes.EventsChartDataSource.ToString() && (tmpType == ChartDisplayType.EventStatistics || tmpType == ChartDisplayType.EventsHistogram))
            {
                reader.ReadStartElement(InvestigationXMLAttributes.EventsChartDataSource.ToString());
                reader.MoveToContent();

                curChartDataSourceBase = ReadEventsChartDataSource(reader, chartID, tmpType, chartName, dataService);

                //</EventsChartDataSource>
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            //this is a deprecated configuration that we have to support for backward compatibility
            else if (reader.Name == InvestigationXMLAttributes.EventsChartDataSource.ToString() && tmpType == ChartDisplayType.EventsScatterPlot)
            {
                // Element name EventsChartDataSource combined with type EventsScatterPlot selects
                // the old-layout scatter reader. Any other type under this element name matches no
                // branch, so the element is left unread and null is returned.
                reader.ReadStartElement(InvestigationXMLAttributes.EventsChartDataSource.ToString());
                reader.MoveToContent();

                curChartDataSourceBase = ReadScatterEventsChartDataSourceOldConfig(reader, chartID, tmpType, chartName, dataService);

                //</EventsChartDataSource>
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            else if (reader.Name == InvestigationXMLAttributes.ScatterEventsChartDataSource.ToString())
            {
                reader.ReadStartElement(InvestigationXMLAttributes.ScatterEventsChartDataSource.ToString());
                reader.MoveToContent();

                curChartDataSourceBase = ReadScatterEventsChartDataSource(reader, chartID, tmpType, chartName, dataService);

                //</ScatterEventsChartDataSource>
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            else if (reader.Name == InvestigationXMLAttributes.StatisticsChartDataSource.ToString())
            {
                reader.ReadStartElement(InvestigationXMLAttributes.StatisticsChartDataSource.ToString());
                reader.MoveToContent();

                curChartDataSourceBase = ReadStatisticsChartDataSource(reader, chartID, tmpType, chartName, dataService);

                //</StatisticsChartDataSource>
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            else if (reader.Name == InvestigationXMLAttributes.ScatterParametersChartDataSource.ToString())
            {
                reader.ReadStartElement(InvestigationXMLAttributes.ScatterParametersChartDataSource.ToString());
                reader.MoveToContent();

                // Only this reader receives the settings object, because it writes the scatter
                // filter flag into it. That change survives because the same object is attached to
                // the result below.
                curChartDataSourceBase = ReadScatterParametersChartDataSource(reader, chartID, tmpType, chartName, dataService, curChartDisplaySettings);

                //</ScatterParametersChartDataSource>
                reader.ReadEndElement();
                reader.MoveToContent();
            }

            // Null means no branch matched. The reader then stays on the unmatched element, and
            // the settings read above are discarded.
            if (curChartDataSourceBase != null)
            {
                // Set after the type-specific reader returns, so these two values override
                // anything that reader assigned to them.
                curChartDataSourceBase.ISNeedSendRequestForDataOnLoading = false;
                curChartDataSourceBase.ChartDisplaySettings = curChartDisplaySettings;
            }

            return curChartDataSourceBase;
        }

        /// <summary>
        /// Read the ChartDisplaySettings from the XML reader
        /// </summary>
        /// <param name="reader">the reader with the XML</param>
        /// <param name="chartdisplaySettings">the settings to fill</param>
        private static void ReadChartDisplaySettings(XmlReader reader, ChartDisplaySettings chartdisplaySettings)
        {
            // Every setting is optional, but the checks run in a fixed sequence and each one looks
            // only at the current element. A setting that appears earlier than its check has
            // already passed is never read.
            if (reader.Name == InvestigationXMLAttributes.IsLegendBoxVisible.ToString())
            {
                string isLegendBoxVisibleText = reader.ReadElementString(InvestigationXMLAttributes.IsLegendBoxVisible.ToString());
                reader.MoveToContent();

                // TryParse writes straight into the field. On failure an out argument is set to
                // its default, so unparseable text such as "yes" sets the field to false instead
                // of leaving its previous value.
                Boolean.TryParse(isLegendBoxVisibleText, out chartdisplaySettings.IsLegendBoxVisible);
            }

            if (reader.Name == InvestigationXMLAttributes.IsCurveModeEnabled.ToString())
            {
                string curveLineTypeText = reader.ReadElementString(InvestigationXMLAttributes.IsCurveModeEnabled.ToString());
                reader.MoveToContent();

                // A failed parse sets CurveMode to the enum's zero value. The element name and the
                // enum it fills differ, and both are kept exactly as shown.
                Enum.TryParse(curveLineTypeText, out chartdisplaySettings.CurveMode);
            }

            if (reader.Name == InvestigationXMLAttributes.IsCrosshairVisible.ToString())
            {
                string isCrosshairVisibleText = reader.ReadElementString(InvestigationXMLAttributes.IsCrosshairVisible.ToString());
                reader.MoveToContent();

                Boolean.TryParse(isCrosshairVisibleText, out chartdisplaySettings.IsCrosshairVisible);
            }

            if (reader.Name == InvestigationXMLAttributes.IsGridLinesVisible.ToString())
            {
                string isGridLinesVisibleText = reader.ReadElementString(InvestigationXMLAttributes.IsGridLinesVisible.ToString());
                reader.MoveToContent();

                // The same false-on-failure rule applies to each boolean below. Text must be
                // "true" or "false" in any letter case; "1" gives false.
                Boolean.TryParse(isGridLinesVisibleText, out bool isGridLinesVisible);
                chartdisplaySettings.IsGridLinesVisible = isGridLinesVisible;
            }

            if (reader.Name == InvestigationXMLAttributes.DisplayMode.ToString())
            {
                string displayMode = reader.ReadElementString(InvestigationXMLAttributes.DisplayMode.ToString());
                reader.MoveToContent();

                // Each Enum.TryParse in this method yields the enum's zero value when the text is
                // not a member name or a number.
                Enum.TryParse(displayMode, out ChartDisplayMode curveMode);
                chartdisplaySettings.DisplayMode = curveMode;
            }

            if (reader.Name == InvestigationXMLAttributes.IsMinMaxValuesVisible.ToString())
            {
                string isMinMaxValuesVisibleText = reader.ReadElementString(InvestigationXMLAttributes.IsMinMaxValuesVisible.ToString());
                reader.MoveToContent();

                Boolean.TryParse(isMinMaxValuesVisibleText, out bool isMinMaxValuesVisible);
                chartdisplaySettings.IsMinMaxValuesVisible = isMinMaxValuesVisible;
            }

            if (reader.Name == InvestigationXMLAttributes.IsChartVisible.ToString())
            {
                string isChartVisibleText = reader.ReadElementString(InvestigationXMLAttributes.IsChartVisible.ToString());
                reader.MoveToContent();

                bool.TryParse(isChartVisibleText, out bool isChartVisible);
                chartdisplaySettings.IsChartVisible = isChartVisible;
            }

            if (reader.Name == InvestigationXMLAttributes.ParametersSortingType.ToString())
            {
                string parametersSortingType = reader.ReadElementString(InvestigationXMLAttributes.ParametersSortingType.ToString());
                reader.MoveToContent();

                Enum.TryParse(parametersSortingType, out MeasurementParameterSortingType parametersSortingTypeEnum);
                chartdisplaySettings.ParametersSortingType = parametersSortingTypeEnum;
            }

            if (reader.Name == InvestigationXMLAttributes.IsDisplayTotal.ToString())
            {
                string isDisplayTotal = reader.ReadElementString(InvestigationXMLAttributes.IsDisplayTotal.ToString());
                reader.MoveToContent();

                Boolean.TryParse(isDisplayTotal, out bool isDisplayTotalBool);
                chartdisplaySettings.IsDisplayTotal = isDisplayTotalBool;
            }

            if (reader.Name == InvestigationXMLAttributes.IsFundamentalEnabled.ToString())
            {
                string isFundamentalEnabled = reader.ReadElementString(InvestigationXMLAttributes.IsFundamentalEnabled.ToString());
                reader.MoveToContent();

                Boolean.TryParse(isFundamentalEnabled, out bool isFundamentalEnabledBool);
                chartdisplaySettings.IsFundamentalEnabled = isFundamentalEnabledBool;
            }

            //Phasor chart settings
            if (reader.Name == InvestigationXMLAttributes.PhasorLimitSeriesRadius.ToString())
            {
                string phasorLimitCircleRadius = reader.ReadElementString(InvestigationXMLAttributes.PhasorLimitSeriesRadius.ToString());
                reader.MoveToContent();

                // Parsing uses the invariant culture with NumberStyles.Any, so "1.5" reads as 1.5
                // on any machine. "1,5" is taken as a group separator and reads as 15. A failed
                // parse stores 0.
                float.TryParse(phasorLimitCircleRadius, NumberStyles.Any, CultureInfo.InvariantCulture, out chartdisplaySettings.PhasorLimitSeriesRadius);
            }

            //Phasor chart settings & NegativeSequenceBands
            if (reader.Name == InvestigationXMLAttributes.ZeroOrigin.ToString())
            {
                string zeroOrigin = reader.ReadElementString(InvestigationXMLAttributes.ZeroOrigin.ToString());
                reader.MoveToContent();

                Enum.TryParse(zeroOrigin, out ZeroOriginEnum zeroOriginEnum);
                chartdisplaySettings.ZeroOrigin = zeroOriginEnum;
            }

            //CyclicHistogram chart settings
            if (reader.Name == InvestigationXMLAttributes.IsStatisticsDataVisible.ToString())
            {
                string isStatisticsDataVisibleText = reader.ReadElementString(InvestigationXMLAttributes.IsStatisticsDataVisible.ToString());
                reader.MoveToContent();

                Boolean.TryParse(isStatisticsDataVisibleText, out bool isStatisticsDataVisibleBool);
                chartdisplaySettings.IsStatisticsDataVisible = isStatisticsDataVisibleBool;
            }

            if (reader.Name == InvestigationXMLAttributes.BackgroundColor.ToString())
            {
                string tmpTextBackgroundColor = reader.ReadElementString(InvestigationXMLAttributes.BackgroundColor.ToString());
                reader.MoveToContent();

                // Unlike the booleans, an empty color throws. Non-empty text that is not a
                // recognized color, for example anything other than a named color or
                // "#RRGGBB"/"#AARRGGBB", makes ColorConverter throw.
                if (string.IsNullOrEmpty(tmpTextBackgroundColor))
                {
                    throw new FormatException("BackgroundColor type element is missing");
                }

                chartdisplaySettings.BackgroundColor = (Color)ColorConverter.ConvertFromString(tmpTextBackgroundColor);
            }

            if (reader.Name == InvestigationXMLAttributes.GridLinesColor.ToString())
            {
                string tmpTextGridLinesColor = reader.ReadElementString(InvestigationXMLAttributes.GridLinesColor.ToString());
                reader.MoveToContent();

                if (string.IsNullOrEmpty(tmpTextGridLinesColor))
                {
                    throw new FormatException("GridLinesColor type element is missing");
                }

                chartdisplaySettings.GridLinesColor = (Color)ColorConverter.ConvertFromString(tmpTextGridLinesColor);
            }

            if (reader.Name == InvestigationXMLAttributes.GridLinesSpacing.ToString())
            {
                string gridLinesSpacing = reader.ReadElementString(InvestigationXMLAttributes.GridLinesSpacing.ToString());
                reader.MoveToContent();

                Enum.TryParse(gridLinesSpacing, out CyclicHistogramGridLinesSpacingEnum gridLinesSpacingEnum);
                chartdisplaySettings.GridLinesSpacing = gridLinesSpacingEnum;
            }

            if (reader.Name == InvestigationXMLAttributes.AxisYScalingType.ToString())
            {
                string axisYScalingType = reader.ReadElementString(InvestigationXMLAttributes.AxisYScalingType.ToString());
                reader.MoveToContent();

                Enum.TryParse(axisYScalingType, out CyclicHistogramAxisYScalingType axisYScalingTypeEnum);
                chartdisplaySettings.AxisYScalingType = axisYScalingTypeEnum;
            }

            if (reader.Name == InvestigationXMLAttributes.EventsOrder.ToString())
            {
                string EventsOrder = reader.ReadElementString(InvestigationXMLAttributes.EventsOrder.ToString());
                reader.MoveToContent();

                Enum.TryParse(EventsOrder, out EventsOrderType EventsOrderEnum);
                chartdisplaySettings.EventsOrder = EventsOrderEnum;
            }

            if (reader.Name == InvestigationXMLAttributes.MaximumNumberOfEvents.ToString())
            {
                string maximumNumberOfEventsText = reader.ReadElementString(InvestigationXMLAttributes.MaximumNumberOfEvents.ToString());
                reader.MoveToContent();

                // Text that is not an integer stores 0 in MaximumNumberOfEvents.
                int.TryParse(maximumNumberOfEventsText, out int maximumNumberOfEvents);
                chartdisplaySettings.MaximumNumberOfEvents = maximumNumberOfEvents;
            }

            if (reader.Name == InvestigationXMLAttributes.ShowPercentileValues.ToString())
            {
                string showPercentileValuesText = reader.ReadElementString(InvestigationXMLAttributes.ShowPercentileValues.ToString());
                reader.MoveToContent();
                bool.TryParse(showPercentileValuesText, out bool showPercentileValues);
                chartdisplaySettings.ShowPercentileValues = showPercentileValues;
            }

            if (reader.Name == InvestigationXMLAttributes.UnitsToAxisSettingsMap.ToString())
            {
                string unitsToAxisSettingsMap = reader.ReadElementString(InvestigationXMLAttributes.UnitsToAxisSettingsMap.ToString());
                reader.MoveToContent();

                try
                {
                    // The text is a flat ';'-separated list of four-part groups:
                    // unit;min;max;step. "V;0;250;50;A;0;10;1;" splits into nine items, the last
                    // one empty. The loop runs while i < 8, at i = 0 and i = 4, and adds entries
                    // for "V" and "A".
                    string[] unitsToAxSetAsArr = unitsToAxisSettingsMap.Split(new char[] { ';' });

                    // The bound Length - 1 tolerates a trailing separator. An unfinished group
                    // such as "V;0;250;50;A;0" still starts at i = 4 and then indexes past the
                    // end. The resulting exception is caught below, and the "V" entry added before
                    // it is kept.
                    for (int i = 0; i < unitsToAxSetAsArr.Length - 1; i += 4)
                    {
                        string unit;
                        // IsAutoSettings = false marks each loaded axis as manually set. Any part
                        // that fails to parse becomes 0.
                        var axisSetting = new AxisSettings { IsAutoSettings = false };
                        float min = 0;
                        float max = 10;
                        float step = 1;
                        unit = unitsToAxSetAsArr[i];
                        float.TryParse(unitsToAxSetAsArr[i + 1], NumberStyles.Any, CultureInfo.InvariantCulture, out min);
                        float.TryParse(unitsToAxSetAsArr[i + 2], NumberStyles.Any, CultureInfo.InvariantCulture, out max);
                        float.TryParse(unitsToAxSetAsArr[i + 3], NumberStyles.Any, CultureInfo.InvariantCulture, out step);
                        axisSetting.Min = min;
                        axisSetting.Max = max;
                        axisSetting.Step = step;
                        // Assignment through the indexer means a unit listed twice keeps the
                        // values of its last group.
                        chartdisplaySettings.UnitsToAxisSettingsMap[unit] = axisSetting;
                    }
                }
                catch
                {
                    //Do nothing. Unable to read the UnitsToAxisSettingsMap
                }
            }

            // Both scatter axis settings use the three-part "min;max;step" format of
            // GetAxisSettingsFromString. Unlike the units map they are not wrapped in try/catch,
            // so a value with fewer than three parts throws out of this method.
            if (reader.Name == InvestigationXMLAttributes.ScatterParametersChartAxisXSettings.ToString())
            {
                string scatterParametersChartAxisXSettings = reader.ReadElementString(InvestigationXMLAttributes.ScatterParametersChartAxisXSettings.ToString());
                reader.MoveToContent();

                AxisSettings axisXSettings = GetAxisSettingsFromString(scatterParametersChartAxisXSettings);
                chartdisplaySettings.ScatterParmAxisXSettings = axisXSettings;
            }

            if (reader.Name == InvestigationXMLAttributes.ScatterParametersChartAxisYSettings.ToString())
            {
                string scatterParametersChartAxisYSettings = reader.ReadElementString(InvestigationXMLAttributes.ScatterParametersChartAxisYSettings.ToString());
                reader.MoveToContent();

                AxisSettings axisYSettings = GetAxisSettingsFromString(scatterParametersChartAxisYSettings);
                chartdisplaySettings.ScatterParmAxisYSettings = axisYSettings;
            }

            if (reader.Name == InvestigationXMLAttributes.ShowValuesStatuses.ToString())
            {
                string showValuesStatusesString = reader.ReadElementString(InvestigationXMLAttributes.ShowValuesStatuses.ToString());
                reader.MoveToContent();

                bool.TryParse(showValuesStatusesString, out bool showValuesStatuses);
                chartdisplaySettings.ShowValuesStatus = showValuesStatuses;
            }
            // These four elements are read and their values discarded. Consuming them keeps the
            // reader aligned, so the PercentileSettings check and the caller's ReadEndElement
            // still find what follows.
            if (reader.Name == InvestigationXMLAttributes.SummaryDataPercentageLow.ToString())
            {
                reader.ReadElementString(InvestigationXMLAttributes.SummaryDataPercentageLow.ToString());
                reader.MoveToContent();
            }
            if (reader.Name == InvestigationXMLAttributes.SummaryDataPercentageHigh.ToString())
            {
                reader.ReadElementString(InvestigationXMLAttributes.SummaryDataPercentageHigh.ToString());
                reader.MoveToContent();
            }
            if (reader.Name == InvestigationXMLAttributes.IncludeFlaggedData.ToString())
            {
                reader.ReadElementString(InvestigationXMLAttributes.IncludeFlaggedData.ToString());
                reader.MoveToContent();
            }
            if (reader.Name == InvestigationXMLAttributes.AutoRange.ToString())
            {
                reader.ReadElementString(InvestigationXMLAttributes.AutoRange.ToString());
                reader.MoveToContent();
            }

            //percentile data
            if (reader.Name == InvestigationXMLAttributes.PercentileSettings.ToString())
            {
                // This is the last setting checked; any element after it is left for the caller.
                string percentileDataText = reader.ReadElementString(InvestigationXMLAttributes.PercentileSettings.ToString());
                chartdisplaySettings.PercentileSettings = PercentileSettings.FromString(percentileDataText);
                reader.MoveToContent();
            }
        }

        /// <summary>
        /// Splits "min;max;step" on ';' and parses each part with the invariant culture, so
        /// "0.5;2;0.25" gives Min 0.5, Max 2 and Step 0.25. Parts beyond the third are ignored, and
        /// a part that fails to parse becomes 0. Fewer than three parts, including an empty string,
        /// throws IndexOutOfRangeException.
        /// </summary>
        private static AxisSettings GetAxisSettingsFromString(string axisSettingsStr)
        {
            string[] axSettingsStrs = axisSettingsStr.Split(new char[] { ';' });

            float min = 0;
            float max = 10;
            float step = 1;

            float.TryParse(axSettingsStrs[0], NumberStyles.Any, CultureInfo.InvariantCulture, out min);
            float.TryParse(axSettingsStrs[1], NumberStyles.Any, CultureInfo.InvariantCulture, out max);
            float.TryParse(axSettingsStrs[2], NumberStyles.Any, CultureInfo.InvariantCulture, out step);

            var axisSetting  = new AxisSettings
            {
                IsAutoSettings = false,
                Min = min,
                Max = max,
                Step = step
            };
            return axisSetting;
        }

        /// <summary>
        /// Create an empty chart with the right type.
        /// </summary>
        /// <param name="chartID">Chart ID.</param>
        /// <param name="chartType">Chart type.</param>
        /// <param name="chartName">Chart name.</param>
        /// <returns>Created chart.</returns>
        /// <exception cref="System.IO.InvalidDataException">A wrong data source type.</exception>
        private static ChartDataSourceBase CreateChartDataSourceByType(Guid chartID, ChartDisplayType chartType, string chartName)
        {
            ChartDataSourceBase curChartDataSourceBase = null;

            // Several display types share one data-source class. The five measurement chart types
            // all map to MeasurementParametersChartDataSource, and the three event types to
            // EventsChartDataSource. Any type not listed throws InvalidDataException, so a valid
            // enum value without a case here still fails to load.
            switch (chartType)
            {
                case ChartDisplayType.DailyPlot:
                case ChartDisplayType.DailyHistogram:
                case ChartDisplayType.CyclicHistogram:
                case ChartDisplayType.PhasorDiagram:
                case ChartDisplayType.NegativeSequenceBands:
                    curChartDataSourceBase = new MeasurementParametersChartDataSource(chartType);
                    break;
                case ChartDisplayType.Survey:
                    curChartDataSourceBase = new GridChartDataSource(chartType);
                    break;
                case ChartDisplayType.EnergyIntegrationIndices:
                    curChartDataSourceBase = new EnergyParametersChartDataSource(chartType);
                    break;
                case ChartDisplayType.TrendPlot:
                    curChartDataSourceBase = new ScatterParametersChartDataSource(chartType);
                    break;
                case ChartDisplayType.EventsScatterPlot:
                case ChartDisplayType.EventStatistics:
                case ChartDisplayType.EventsHistogram:
                    curChartDataSourceBase = new EventsChartDataSource(chartType);
                    break;
                case ChartDisplayType.StatisticsCurves:
                    // The number of ranges comes from the global workspace's current investigation
                    // settings, not from the XML. It therefore depends on the settings in effect
                    // at load time.
                    curChartDataSourceBase = new StatisticsChartDataSource(chartType, FENROBEXClientWorkspace.Instance.InvestigationSettings.NumberOfRanges, true);
                    break;
                default:
                    throw new InvalidDataException("Unknown Chart Type");
            }

            // Applied after the switch, so an absent ID or name in the XML becomes Guid.Empty or
            // "" on the created chart.
            curChartDataSourceBase.ID = chartID;
            curChartDataSourceBase.DisplayName = chartName;

            return curChartDataSourceBase;
        }

        /// <summary>
        /// Reads the saved scatter parameters chart from the XML.
        /// </summary>
        /// <param name="reader">XML reader.</param>
        /// <param name="chartID">Chart ID.</param>
        /// <param name="chartType">Chart type.</param>
        /// <param name="chartName">Chart name.</param>
        /// <param name="dataService"><see cref="IDataService"/></param>
        /// <param name="chartdisplaySettings">the settings to fill</param>
        /// <returns>Chart data source.</returns>
        private static ChartDataSourceBase ReadScatterParametersChartDataSource(XmlReader reader, Guid chartID, ChartDisplayType chartType, string chartName
            , IDataService dataService, ChartDisplaySettings chartdisplaySettings)
        {
            // ID and name are set here because the caller only attaches the display settings and
            // the loading flag. Everything else on this chart comes from the elements read below,
            // each of which is optional and expected in this order.
            var scatterParametersChartDataSource = new ScatterParametersChartDataSource(chartType);
            scatterParametersChartDataSource.ID = chartID;
            scatterParametersChartDataSource.DisplayName = chartName;

            // The filter flag is stored in the shared display settings rather than on the data
            // source. A failed parse sets it to false.
            if (reader.Name == InvestigationXMLAttributes.ScatterParametersChartIsFilterOn.ToString())
            {
                string isFilterOnText = reader.ReadElementString(InvestigationXMLAttributes.ScatterParametersChartIsFilterOn.ToString());
                reader.MoveToContent();

                bool.TryParse(isFilterOnText, out chartdisplaySettings.IsFilterOn);
            }

            //<ScatterParametersChartFilterDataSource>
            if (reader.IsStartElement(InvestigationXMLAttributes.ScatterParametersChartFilterDataSource.ToString()))
            {
                // IsStartElement(name) moves to content and checks both node type and name, so the
                // block is skipped when the filter element is absent. The filter reader must stop
                // on the filter's closing tag.
                reader.ReadStartElement(InvestigationXMLAttributes.ScatterParametersChartFilterDataSource.ToString());
                reader.MoveToContent();

                scatterParametersChartDataSource.FilterParamSource = ReadScatterParametersChartFilterSource(reader, chartType, dataService);

                //</ScatterParametersChartFilterDataSource>
                reader.ReadEndElement();
                reader.MoveToContent();
            }

            //<ParametersXYDataSourceList>
            if (reader.IsStartElement(InvestigationXMLAttributes.ParametersXYDataSourceList.ToString()))
            {
                reader.ReadStartElement(InvestigationXMLAttributes.ParametersXYDataSourceList.ToString());
                reader.MoveToContent();

                // Reads consecutive ParametersXYDataSource elements and adds each point in
                // document order. The loop stops at the first element with another name, which
                // must be the list's closing tag for ReadEndElement to succeed.
                while (reader.IsStartElement(InvestigationXMLAttributes.ParametersXYDataSource.ToString()))
                {
                    reader.ReadStartElement(InvestigationXMLAttributes.ParametersXYDataSource.ToString());
                    reader.MoveToContent();

                    scatterParametersChartDataSource.AddDataSourceItem(ReadXYDataSource(reader, dataService));

                    //</ParametersXYDataSource>
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }

                //</ParametersXYDataSourceList>
                reader.ReadEndElement();
                reader.MoveToContent();
            }

            if (reader.Name == InvestigationXMLAttributes.IsRegressionLineVisible.ToString())
            {
                string isRegressionLineVisibleText = reader.ReadElementString(InvestigationXMLAttributes.IsRegressionLineVisible.ToString());
                reader.MoveToContent();

                // Compared after lowercasing, so "True" and "TRUE" give true, while "1", "yes" or
                // empty text give false.
                scatterParametersChartDataSource.IsRegressionLineVisible = isRegressionLineVisibleText.ToLower().Equals("true");
            }

            return scatterParametersChartDataSource;
        }

        /// <summary>
        /// Read the saved filter data source from the XML file.
        /// </summary>
        /// <param name="reader">XML reader.</param>
        /// <param name="chartType">Chart type.</param>
        /// <param name="dataService"><see cref="IDataService"/></param>
        /// <returns>Filter data source.</returns>
        private static FilterParameterDataSource ReadScatterParametersChartFilterSource(XmlReader reader, ChartDisplayType chartType
            , IDataService dataService)
        {
            // Defaults used when an element is missing are Guid.Empty, the Equal operator, empty
            // deviations and a null parameter source. All of them are passed to
            // FilterParameterDataSource as they stand.
            Guid id = Guid.Empty;
            CustomEventOperatorEnum logicOperator = CustomEventOperatorEnum.Equal;
            string devA = "";
            string devB = "";
            MeasurementParameterDataSource meterParameterDataSource = null;

            if (reader.Name == InvestigationXMLAttributes.CompID.ToString())
            {
                string tmpTextEclipseID = reader.ReadElementString(InvestigationXMLAttributes.CompID.ToString());
                reader.MoveToContent();
                // There is no empty check here, so empty or non-GUID CompID text makes the Guid
                // constructor throw.
                id = new Guid(tmpTextEclipseID);
            }

            if (reader.Name == InvestigationXMLAttributes.DeviationA.ToString())
            {
                devA = reader.ReadElementString(InvestigationXMLAttributes.DeviationA.ToString());
                reader.MoveToContent();
            }

            if (reader.Name == InvestigationXMLAttributes.DeviationB.ToString())
            {
                devB = reader.ReadElementString(InvestigationXMLAttributes.DeviationB.ToString());
                reader.MoveToContent();
            }

            if (reader.Name == InvestigationXMLAttributes.LogicOperator.ToString())
            {
                string tmpTextLogicOperator = reader.ReadElementString(InvestigationXMLAttributes.LogicOperator.ToString());
                reader.MoveToContent();

                // The operator is saved as its description text, not its enum name. It is matched
                // exactly against each value's description, the first match wins, and text
                // matching none keeps Equal.
                IEnumerable<ValueAndDescription> operatorEnumValues
                    = EnumHelper.GetAllValuesAndDescriptions<CustomEventOperatorEnum>();
                foreach (ValueAndDescription enumValueAndDesc in operatorEnumValues)
                {
                    if (enumValueAndDesc.Description == tmpTextLogicOperator)
                    {
                        logicOperator = (CustomEventOperatorEnum)enumValueAndDesc.Value;
                        break;
                    }
                }
            }

            //<ParameterDataSource>
            if (reader.IsStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString()))
            {
                reader.ReadStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString());
                reader.MoveToContent();

                // The parameter source is read with the chart's own type. The X and Y sources of a
                // point are always read as TrendPlot instead.
                meterParameterDataSource = ReadMeasurementParameterDataSource(reader, dataService, chartType);

                //</ParameterDataSource>
                reader.ReadEndElement();
                reader.MoveToContent();
            }

            var curFilterParameterDataSource = new FilterParameterDataSource(meterParameterDataSource, logicOperator, devA, devB, id);

            return curFilterParameterDataSource;
        }

        /// <summary>
        /// Read the saved point on the chart
        /// </summary>
        /// <param name="reader">the reader with the XML</param>
        /// <param name="dataService"><see cref="IDataService"/></param>
        /// <returns>Point on the chart</returns>
        private static MeasurementParametersXYDataSource ReadXYDataSource(XmlReader reader, IDataService dataService)
        {
            // Status, Color and IsVisible are optional, but if present they must be non-empty and
            // valid or a FormatException is thrown. When absent, the point gets TripActive status,
            // no color and is visible.
            PQZStatus _status = PQZStatus.TripActive;
            Color? _color = null;
            bool _isVisible = true;
            string customName = string.Empty;
            string regressionLineCustomName = string.Empty;

            // custom names for the data source
            if (reader.Name == InvestigationXMLAttributes.CustomName.ToString())
            {
                customName = reader.ReadElementString(InvestigationXMLAttributes.CustomName.ToString());
                reader.MoveToContent();
            }

            if (reader.Name == InvestigationXMLAttributes.RegressionLineCustomName.ToString())
            {
                regressionLineCustomName = reader.ReadElementString(InvestigationXMLAttributes.RegressionLineCustomName.ToString());
                reader.MoveToContent();
            }

            if (reader.Name == InvestigationXMLAttributes.Status.ToString())
            {
                string tmpTextStatus = reader.ReadElementString(InvestigationXMLAttributes.Status.ToString());
                reader.MoveToContent();

                // Enum.TryParse failure also throws here, so text that is not a PQZStatus member
                // name or number is rejected, not defaulted.
                if (string.IsNullOrEmpty(tmpTextStatus) || !Enum.TryParse(tmpTextStatus, out _status))
                {
                    throw new FormatException("Status type element is missing");
                }
            }

            if (reader.Name == InvestigationXMLAttributes.Color.ToString())
            {
                string tmpTextColor = reader.ReadElementString(InvestigationXMLAttributes.Color.ToString());
                reader.MoveToContent();

                if (string.IsNullOrEmpty(tmpTextColor))
                {
                    throw new FormatException("Color type element is missing");
                }

                _color = (Color)ColorConverter.ConvertFromString(tmpTextColor);
            }

            if (reader.Name == InvestigationXMLAttributes.IsVisible.ToString())
            {
                string tmpTextIsVisible = reader.ReadElementString(InvestigationXMLAttributes.IsVisible.ToString());
                reader.MoveToContent();

                // Only "true" or "false" in any letter case pass; any other text throws instead of
                // defaulting to false.
                if (string.IsNullOrEmpty(tmpTextIsVisible) || !bool.TryParse(tmpTextIsVisible, out _isVisible))
                {
                    throw new FormatException("IsVisible type element is missing");
                }
            }

            //<XDataSource>
            reader.ReadStartElement(InvestigationXMLAttributes.XDataSource.ToString());
            reader.MoveToContent();

            // XDataSource and then YDataSource are required in that order. ReadStartElement throws
            // XmlException if either is missing or they are swapped. Both are parsed as TrendPlot
            // parameters whatever the enclosing chart's type.
            MeasurementParameterDataSource xDataSource = ReadMeasurementParameterDataSource(reader, dataService, ChartDisplayType.TrendPlot);

            //</XDataSource>
            reader.ReadEndElement();
            reader.MoveToContent();

            //<YDataSource>
            reader.ReadStartElement(InvestigationXMLAttributes.YDataSource.ToString());
            reader.MoveToContent();

            MeasurementParameterDataSource yDataSource = ReadMeasurementParameterDataSource(reader, dataService, ChartDisplayType.TrendPlot);

            //</YDataSource>
            reader.ReadEndElement();
            reader.MoveToContent();

            var measurementParametersXyDataSource = new MeasurementParametersXYDataSource(xDataSource, yDataSource, null, null);

            // Custom names are assigned only when non-empty, so an absent or empty element leaves
            // whatever name the new data source already has.
            if (!string.IsNullOrEmpty(customName))
            {
                measurementParametersXyDataSource.CustomName = customName;
            }
            
            if (!string.IsNullOrEmpty(regressionLineCustomName))
            {
                measurementParametersXyDataSource.RegressionLineCustomName = regressionLineCustomName;
            }

            // Status, color and visibility are always assigned, so the defaults chosen at the top
            // of this method apply when their elements were absent.
            measurementParametersXyDataSource.Status = _status;
            measurementParametersXyDataSource.Color = _color;
            measurementParametersXyDataSource.IsVisible = _isVisible;

            return measurementParametersXyDataSource;
        }

        #endregion Methods

    }
}
