/*
 * Maps investigation settings to and from XML whose element names are the names of the
 * InvestigationXMLAttributes members, turned into text with ToString when writing and when
 * reading. WriteScatterParametersChartDataSource writes a scatter chart's optional filter and its
 * list of X/Y parameter pairs, and hands each parameter to WriteParameterDataSource. The Read
 * helpers each take one text-only element from an XmlReader, skip to the next content node and
 * convert the text, throwing InvalidXmlFormatException when the value is empty or cannot be
 * converted. ScanToEndAttribute skips the rest of an element, and the two structs bundle values
 * that are handled together.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Items;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.PQZxml;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using System.Xml;

namespace FENROBEX.Client.Investigation.Utils
{
    public static partial class InvestigationXMLUtility
    {
        /// <summary>
        /// Each member's name is written and matched word for word as an XML element name through
        /// ToString, so renaming a member changes the tag and stops files that still carry the old
        /// tag from matching.
        /// </summary>
        private enum InvestigationXMLAttributes
        {
            //Investigation
            Investigation,
            ID,
            ServerURL,
            Name,
            SelectedComponents,

            //View
            Views,
            View,
            StartTime,
            EndTime,
            Resolution,

            //Charts
            Charts,
            Chart,
            Type,
            MeasurementParametersChartDataSource,
            GridChartDataSource,
            EnergyChartLayoutType,
            EnergyParametersChartDataSource,
            EventsChartDataSource,
            StatisticsChartDataSource,
            ScatterParametersChartDataSource,

            ParameterDataSource,
            XDataSource,
            YDataSource,
            ParametersXYDataSource,
            ParametersXYDataSourceList,

            EventDataSource,
            EventChartSettings,
            GetSystemEvents,
            GetPQEvents,
            GetIOEvents,
            GetCustomEvents,
            VisibleColumns,
            ScatterEventsChartSettings,
            ScatterEventChartType,
            CustomScatterEventAreaType,
            CustomScatterEventsClasses,
            IEEE1668Type,

            //Channels - Feeders
            Status,
            Color,
            IsVisible,

            Parameter,
            Event,
            Details,
            Units,
            Description,
            Quantity,
            Channel,
            ChannelType,
            ChannelName,
            Feeder,
            FeederName,

            //SelectedComponents
            Servers,
            Server,
            Components,
            Component,
            CompID,

            //SeriesData
            SeriesData,
            GalleryType,
            Points,
            TimeVector,
            UseViewResolution,
            MaxPoints,
            NetworksFeedersMap,
            Mode,

            // statistics
            CalculationType,
            AutoRange,
            AutoRound,
            NumOfRanges,
            PercentageLow,
            PercentageHigh,

            StatisticsData,
            CyclicHistogramData,
            SummaryData,

            StatisticsInfo,
            GlobalStatisticsInfo,
            RangeStatisticsInfo,
            Count,
            FlaggedCount,
            AvgValue,
            MinValue,
            MaxValue,
            StandardDeviation,
            PercentageLowValue,
            PercentageHighValue,
            SummaryDataPercentageLow,
            SummaryDataPercentageHigh,
            IncludeFlaggedData,
            CountPreviousValues,
            LowRange,
            HighRange,
            CountSubRanges,
            
            WaveCycStatInfo,
            Format,
            Nominal,
            MaxPossibleBucketIndex,
            MaxRange,
            MinRange,
            NumOfWaveSamples,
            Data,
            Sample,
            BucketIndex,
            Counter,
            IsLastActive,

            // ChartDisplaySettings
            ChartDisplaySettings,
            IsLegendBoxVisible,
            IsCrosshairVisible,
            IsGridLinesVisible,
            DisplayMode,
            IsHorizontalCrosshair,
            NavigationMode,
            BestFitMode,
            IsMinMaxValuesVisible,
            IsChartVisible,
            ParametersSortingType,
            IsDisplayTotal,
            IsFundamentalEnabled,
            PhasorLimitSeriesRadius,
            ZeroOrigin,
            IsStatisticsDataVisible,
            UnitsToAxisSettingsMap,
            ScatterParametersChartAxisXSettings,
            ScatterParametersChartAxisYSettings,
            ScatterParametersChartIsFilterOn,
            ScatterParametersChartFilterDataSource,
            BackgroundColor,
            GridLinesColor,
            GridLinesSpacing,
            AxisYScalingType,
            MaximumNumberOfEvents,
            EventsOrder,
            ViewDisplaySettings,
            StartOfRealTimeData,
            ShowValuesStatuses,
            IsDayLightSavingLinesVisible,
            IsCurveModeEnabled,
            EventsSeriesDataSource,
            ScatterEventsChartDataSource,
            IsFeederSeries,
            ViewContainer,

            //TimeRanges
            TimeRanges,
            TimeRange,
            TimeRangeID,

            //DataSource
            DeviationA,
            DeviationB,
            LogicOperator,
            CustomName,
            RelativeSeriesCustomLegendName,
            CumulativeSeriesCustomLegendName,
            IsRegressionLineVisible,
            RegressionLineCustomName,

            // Percentiles
            ShowPercentileValues,
            PercentileSettings,

            PercentileParameterDataSources
        }

        /// <summary>
        /// Writes the scatter parameters chart data source.
        /// </summary>
        /// <param name="writer">The xml writer.</param>
        /// <param name="scatterParametersChartDataSource">The scatter parameters chart data source to write.</param>
        private static void WriteScatterParametersChartDataSource(XmlTextWriter writer, ScatterParametersChartDataSource scatterParametersChartDataSource)
        {
            // IsFilterOn is written even when false, as "True" or "False" from bool.ToString, and
            // Convert.ToBoolean in ReadBoolean parses that text back.
            writer.WriteElementString(InvestigationXMLAttributes.ScatterParametersChartIsFilterOn.ToString(), scatterParametersChartDataSource.ChartDisplaySettings.IsFilterOn.ToString());

            FilterParameterDataSource filterParamSource = scatterParametersChartDataSource.FilterParamSource;
            // The filter block appears only when the filter is on and a filter source exists; with
            // the filter on but FilterParamSource null, the output holds IsFilterOn True and no
            // ScatterParametersChartFilterDataSource element.
            if (scatterParametersChartDataSource.ChartDisplaySettings.IsFilterOn && filterParamSource != null)
            {
                writer.WriteStartElement(InvestigationXMLAttributes.ScatterParametersChartFilterDataSource.ToString());
                writer.WriteElementString(InvestigationXMLAttributes.CompID.ToString(), filterParamSource.CompID.ToString());
                writer.WriteElementString(InvestigationXMLAttributes.DeviationA.ToString(), filterParamSource.DeviationA.ToString());
                writer.WriteElementString(InvestigationXMLAttributes.DeviationB.ToString(), filterParamSource.DeviationB.ToString());
                writer.WriteElementString(InvestigationXMLAttributes.LogicOperator.ToString(), filterParamSource.Operator.ToString());

                // The parameter sits inside its own ParameterDataSource element; the two
                // WriteEndElement calls that follow close it and then the enclosing filter
                // element, so they must match the two starts.
                writer.WriteStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString());
                WriteParameterDataSource(scatterParametersChartDataSource.ChartType, filterParamSource.Parameter, writer, false);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            // The list wrapper is written even when XYDataSourceList is empty, which gives an
            // empty ParametersXYDataSourceList element.
            writer.WriteStartElement(InvestigationXMLAttributes.ParametersXYDataSourceList.ToString());
            foreach (MeasurementParametersXYDataSource parametersXYDataSource in scatterParametersChartDataSource.XYDataSourceList)
            {
                writer.WriteStartElement(InvestigationXMLAttributes.ParametersXYDataSource.ToString());

                // Both optional names are left out when null or empty, so a reader must allow them
                // to be absent and, when present, expect them before Status.
                if (string.IsNullOrEmpty(parametersXYDataSource.CustomName) == false)
                {
                    writer.WriteElementString(InvestigationXMLAttributes.CustomName.ToString(), parametersXYDataSource.CustomName);
                }
                if (string.IsNullOrEmpty(parametersXYDataSource.RegressionLineCustomName) == false)
                {
                    writer.WriteElementString(InvestigationXMLAttributes.RegressionLineCustomName.ToString(), parametersXYDataSource.RegressionLineCustomName);
                }

                writer.WriteElementString(InvestigationXMLAttributes.Status.ToString(), parametersXYDataSource.Status.ToString());
                // Color is a nullable value; when it holds none, this entry gets no Color element.
                if (parametersXYDataSource.Color != null)
                {
                    var color = parametersXYDataSource.Color.Value;
                    string hexColor = ToHexColor(color);
                    writer.WriteElementString(InvestigationXMLAttributes.Color.ToString(), hexColor);
                }

                writer.WriteElementString(InvestigationXMLAttributes.IsVisible.ToString(), parametersXYDataSource.IsVisible.ToString());

                // X and Y are each wrapped in their own element so a reader can tell the two
                // parameter descriptions apart; both are written with the chart's ChartType, not a
                // per-pair type.
                writer.WriteStartElement(InvestigationXMLAttributes.XDataSource.ToString());
                WriteParameterDataSource(scatterParametersChartDataSource.ChartType, parametersXYDataSource.XDataSource, writer, false);
                writer.WriteEndElement();

                writer.WriteStartElement(InvestigationXMLAttributes.YDataSource.ToString());
                WriteParameterDataSource(scatterParametersChartDataSource.ChartType, parametersXYDataSource.YDataSource, writer, false);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // This is written after the list closes, so it is a sibling of
            // ParametersXYDataSourceList and not part of any pair.
            writer.WriteElementString(InvestigationXMLAttributes.IsRegressionLineVisible.ToString(), scatterParametersChartDataSource.IsRegressionLineVisible.ToString());
        }



        /// <summary>
        /// Converts <see cref="Color"/> structure to string with format "#AARRGGBB".
        /// </summary>
        /// <param name="color"><see cref="Color"/> structure to convert.</param>
        /// <param name="alphaChannel">Specify if the alpha channel should be printed.</param>
        /// <returns></returns>
        static string ToHexColor(Color color, bool alphaChannel = true)
        {
            // Each channel becomes two uppercase hex digits. For example, A=255, R=16, G=32, B=0
            // gives "#FF102000", or "#102000" when alphaChannel is false.
            return string.Format("#{0}{1}{2}{3}", alphaChannel ? $"{color.A:X2}" : string.Empty, $"{color.R:X2}", $"{color.G:X2}", $"{color.B:X2}");
        }

        /// <summary>
        /// Reads the unsigned integer.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <param name="xmlAttribute">The XML attribute.</param>
        /// <returns></returns>
        /// <exception cref="FENROBEX.PQZxml.InvalidXmlFormatException">
        /// </exception>
        private static uint ReadUint(XmlReader dataReader, InvestigationXMLAttributes xmlAttribute)
        {
            // Returns 0 without moving the reader when it is not on the named element, so to the
            // caller a missing element looks the same as an explicit 0.
            uint result = 0;
            if (dataReader.Name == xmlAttribute.ToString())
            {
                // ReadElementString consumes the start tag, the text and the end tag;
                // MoveToContent then skips whitespace and comments so the next Read helper sees
                // the name of the following element.
                var resultStr = dataReader.ReadElementString(xmlAttribute.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(resultStr))
                {
                    throw new InvalidXmlFormatException(xmlAttribute + " element value is missing");
                }
                // Convert.ToUInt32 parses with the current culture and throws FormatException or
                // OverflowException, not InvalidXmlFormatException, for text such as "abc" or
                // "-1".
                result = Convert.ToUInt32(resultStr);
            }
            return result;
        }

        /// <summary>
        /// Reads the float.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <param name="xmlAttribute">The XML attribute.</param>
        /// <returns></returns>
        /// <exception cref="FENROBEX.PQZxml.InvalidXmlFormatException">
        /// </exception>
        private static float ReadFloat(XmlReader dataReader, InvestigationXMLAttributes xmlAttribute)
        {
            float result = 0;
            // As in ReadUint, an element with another name leaves the reader where it is and
            // yields 0.
            if (dataReader.Name == xmlAttribute.ToString())
            {
                var resultStr = dataReader.ReadElementString(xmlAttribute.ToString());
                dataReader.MoveToContent();
                if (string.IsNullOrEmpty(resultStr))
                {
                    throw new InvalidXmlFormatException(xmlAttribute + " value is missing");
                }
                // Parsing uses the invariant culture, so the decimal separator is always '.', and
                // NumberStyles.Any also accepts signs, exponents, thousands separators and
                // surrounding whitespace; for example, "1,234.5" becomes 1234.5.
                if (!float.TryParse(resultStr, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    throw new InvalidXmlFormatException(xmlAttribute + " can't be converted to float");
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the PQZ status.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <param name="xmlAttribute">The XML attribute.</param>
        /// <returns></returns>
        /// <exception cref="FENROBEX.PQZxml.InvalidXmlFormatException">
        /// </exception>
        private static PQZStatus ReadPQZStatus(XmlReader dataReader, InvestigationXMLAttributes xmlAttribute)
        {
            PQZStatus statusType = new PQZStatus();
            // Unlike ReadUint and ReadFloat, there is no name check first: ReadElementString
            // throws XmlException when the current element is not the named one, so the caller
            // must already be on it.
            var statusStr = dataReader.ReadElementString(xmlAttribute.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(statusStr))
            {
                throw new InvalidXmlFormatException(xmlAttribute + " is missing");
            }
            // The comparison is case-sensitive, so text that differs from a member name only in
            // letter case fails; Enum.TryParse also accepts a numeric string.
            if (!Enum.TryParse(statusStr, false, out statusType))
            {
                throw new InvalidXmlFormatException(xmlAttribute + " not supported");
            }

            return statusType;
        }

        /// <summary>
        /// Reads the boolean.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <param name="xmlAttribute">The XML attribute.</param>
        /// <returns></returns>
        /// <exception cref="FENROBEX.PQZxml.InvalidXmlFormatException">
        /// </exception>
        private static bool ReadBoolean(XmlReader dataReader, InvestigationXMLAttributes xmlAttribute)
        {
            // As with ReadPQZStatus, the reader must already be on the named element, or
            // ReadElementString throws.
            var result = dataReader.ReadElementString(xmlAttribute.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(result))
            {
                throw new InvalidXmlFormatException(xmlAttribute + "value is missing");
            }
            // Convert.ToBoolean accepts "True" or "False" in any letter case, with surrounding
            // whitespace, which matches what bool.ToString writes; other text such as "1" throws
            // FormatException.
            return Convert.ToBoolean(result);
        }

        /// <summary>
        /// Scans to end attribute.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <param name="xmlAttribute">The XML attribute.</param>
        /// <param name="currentDepth">The current depth.</param>
        private static void ScanToEndAttribute(XmlReader dataReader, InvestigationXMLAttributes xmlAttribute, int currentDepth)
        {
            // Reads forward until the depth falls to currentDepth or below, or the input ends; an
            // end tag has the same depth as its start tag, so passing the element's own depth
            // stops on its closing tag.
            while (!dataReader.EOF && dataReader.Depth > currentDepth)
            {
                dataReader.Read();
                dataReader.MoveToContent();
            }
            // The end tag is consumed only when it is this element's EndElement; otherwise the
            // reader stays where the loop stopped, for example on a sibling start element at the
            // same depth.
            if (dataReader.Name == xmlAttribute.ToString() && dataReader.NodeType == XmlNodeType.EndElement)
            {
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }
        }

        /// <summary>
        /// Bundles the selected component set with per-component name and electrical map lookups
        /// keyed by Guid; because the struct holds collection references, a copy of it shares the
        /// same collections.
        /// </summary>
        private struct SelectedComponentsStruct
        {
            /// <summary>
            /// Tuple compares by value, so adding the same string and Guid pair twice keeps a
            /// single entry.
            /// </summary>
            public HashSet<Tuple<string, Guid>> SelectedComponents;
            public Dictionary<Guid, string> ComponentsNames;
            public Dictionary<Guid, SystemElectricalMap> CpmponentsSystemElectricalMaps;
        }

        /// <summary>
        /// Groups the statistics calculation choices so they can be passed or returned as one
        /// value; being a struct, it is copied on assignment.
        /// </summary>
        private struct StatisticsFlags
        {
            public FENROBEX.Data.Configurations.Enums.CalculationTypeEnum CalculationType;
            public FENROBEX.Data.Configurations.Enums.GetStatisticModeEnum StatisticMode;
            public bool AutoDetectRange;
            public bool AutoRoundRange;
        }
    }
}
