/*
 * Reads the scatter-event and statistics chart sections of an investigation XML file with a
 * forward-only XmlReader, and writes the selected-components and view sections with an
 * XmlTextWriter. Each reader method expects the reader to sit on a known element. It consumes that
 * element and calls MoveToContent so the next read lands on the next element, so the order of
 * reads must match the element order in the file. Optional elements are detected by comparing
 * reader.Name before reading them. Old-config scatter reading groups event sources by component
 * and builds the chart series from those groups, while statistics reading builds a chart from
 * flags, ranges and parameter data sources.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Interfaces;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZxml;

namespace FENROBEX.Client.Investigation.Utils
{
    public static partial class InvestigationXMLUtility
    {
        #region Private Functions >> ScatterEventsChart Methods

        /// <summary>
        /// Expects the reader on the ScatterEventsChartSettings start element, followed by zero or
        /// more EventDataSource elements. Returns a chart with one events series per component,
        /// plus one feeder series per feeder when that component's events carry two or more
        /// distinct feeders.
        /// </summary>
        private static ChartDataSourceBase ReadScatterEventsChartDataSourceOldConfig(
            XmlReader reader, Guid chartID, ChartDisplayType chartType, string chartName,
            IDataService dataService)
        {
            var chartSettings = ReadScatterEventsChartSettings(reader, chartType);

            ScatterEventsChartDataSource investigationChart = new ScatterEventsChartDataSource(chartType, chartSettings)
            {
                ID = chartID,
                DisplayName = chartName
            };

            // Groups event sources by ComponentID so each component gets a single series. For
            // example, events from components A, A, B become A:[e1,e2] and B:[e3].
            Dictionary<Guid, List<EventDataSource>> eventsPerComponent = new Dictionary<Guid, List<EventDataSource>>();
            // The EventDataSource block is optional. If the reader is on any other element, no
            // event sources are read and the chart is returned without series.
            if (reader.Name == InvestigationXMLAttributes.EventDataSource.ToString())
            {
                while (reader.IsStartElement(InvestigationXMLAttributes.EventDataSource.ToString()))
                {
                    // ReadStartElement consumes the wrapper tag, and MoveToContent skips
                    // whitespace so ReadEventDataSource starts on the wrapper's first child.
                    reader.ReadStartElement(InvestigationXMLAttributes.EventDataSource.ToString());
                    reader.MoveToContent();
                    var eventDataSource = ReadEventDataSource(reader, dataService);

                    if (eventsPerComponent.ContainsKey(eventDataSource.ComponentID))
                    {
                        eventsPerComponent[eventDataSource.ComponentID].Add(eventDataSource);
                    }
                    else
                    {
                        eventsPerComponent.Add(eventDataSource.ComponentID, new List<EventDataSource>() {eventDataSource});
                    }

                    reader.ReadEndElement();
                    reader.MoveToContent();
                }
            }

            //Create Series from the events per component
            foreach (Guid compID in eventsPerComponent.Keys)
            {
                // Each list is created holding one event, so firstEvent is non-null here. Its
                // ServerURL and ComponentID identify the component series and the feeder series.
                var firstEvent = eventsPerComponent[compID].FirstOrDefault();

                // Yields an empty set unless this component's events reference at least two
                // distinct feeders.
                var eventsFeeders = GetEventsSeriesFedders(eventsPerComponent[compID]);

                if (firstEvent != null)
                {
                    // The component series holds every event of the component. The third to fifth
                    // arguments are null; the fourth is the position where
                    // ReadEventSeriesDataSource passes the series color.
                    var eventsSeries = new EventsSeriesDataSource(firstEvent.ServerURL, firstEvent.ComponentID,
                        null, null,null,eventsPerComponent[compID]);

                    investigationChart.AddDataSourceItem(eventsSeries);
                }

                if (eventsFeeders.Count > 0)
                {
                    foreach (uint feederId in eventsFeeders)
                    {
                        // Feeder series get no event list. The two true arguments sit where
                        // ReadEventSeriesDataSource passes isVisible and isFeederSeries. For
                        // example, events with feeders {1, 2} add two feeder series, giving three
                        // series for the component in total.
                        var feederSeries = new EventsSeriesDataSource(firstEvent.ServerURL, firstEvent.ComponentID,
                            null, null, null, null, true, true, feederId);


                        investigationChart.AddDataSourceItem(feederSeries);
                    }
                }
            }

            return investigationChart;
        }

        /// <summary>
        /// Collects the distinct feeder IDs of the events whose Event is a PQEvent; other events
        /// and events with no feeders are ignored. Null input yields an empty set.
        /// </summary>
        private static HashSet<uint> GetEventsSeriesFedders(IEnumerable<EventDataSource> events)
        {
            HashSet<uint> feeders = new HashSet<uint>();

            if (events == null)
            {
                return feeders;
            }

            foreach (var @event in events)
            {
                var pqEvent = @event.Event as PQEvent;

                if (pqEvent != null && pqEvent.Feeders != null && pqEvent.Feeders.Count > 0)
                {
                    foreach (uint feeder in pqEvent.Feeders)
                    {
                        if (!feeders.Contains(feeder))
                        {
                            feeders.Add(feeder);
                        }
                    }
                }
            }

            // A single feeder produces no separate feeder series. For example, feeders [3] and [3]
            // give {3}, which has count 1 and is replaced by an empty set, while [1] and [2,1]
            // give {1,2} and are kept.
            if (feeders.Count <= 1)
            {
                feeders = new HashSet<uint>();
            }

            return feeders;
        }

        /// <summary>
        /// Reads the required ScatterEventChartType element. It then reads
        /// CustomScatterEventAreaType and CustomScatterEventsClasses only for CUSTOM, IEEE1668Type
        /// only for IEEE1668, and an optional Color, before closing the settings element. The reads
        /// must follow this element order.
        /// </summary>
        private static ScatterEventsChartSettings ReadScatterEventsChartSettings(XmlReader reader,
            ChartDisplayType chartType)
        {
            reader.ReadStartElement(InvestigationXMLAttributes.ScatterEventsChartSettings.ToString());
            reader.MoveToContent();

            string eventChatSettingsValue =
                reader.ReadElementString(InvestigationXMLAttributes.ScatterEventChartType.ToString());
            reader.MoveToContent();

            ScatterEventChartTypeEnum eventChatSettingsType;
            // Enum.TryParse also accepts numeric text. An empty value and an unparsable value both
            // throw the same "missing" FormatException.
            if (string.IsNullOrEmpty(eventChatSettingsValue) ||
                !Enum.TryParse(eventChatSettingsValue, out eventChatSettingsType))
            {
                throw new FormatException("Scatter event chart type element is missing");
            }

            var scatterEventsChartSettings = new ScatterEventsChartSettings(eventChatSettingsType);

            // Only CUSTOM charts carry the two custom elements, and they must appear in this
            // order, area type first and then the event classes.
            if (eventChatSettingsType == ScatterEventChartTypeEnum.CUSTOM)
            {
                string customAreaTypeValue =
                    reader.ReadElementString(InvestigationXMLAttributes.CustomScatterEventAreaType.ToString());
                reader.MoveToContent();
                ChartAreaLayerType customAreaType;
                if (string.IsNullOrEmpty(customAreaTypeValue) ||
                    !Enum.TryParse(customAreaTypeValue, out customAreaType))
                {
                    // An area type that is empty or not a ChartAreaLayerType member stops the load
                    // before the event classes are read.
                    throw new FormatException("Chart area layer type element is missing");
                }

                //Read custom event types
                string customEventTypesValue =
                    reader.ReadElementString(InvestigationXMLAttributes.CustomScatterEventsClasses.ToString());
                reader.MoveToContent();

                //Parse events classes from string
                List<EventClass> eventsClasses = ParseEventsClassesFromString(customEventTypesValue);

                //Create new chart settings and set the custom properties
                scatterEventsChartSettings.CustomScatterEventAreaType = customAreaType;
                scatterEventsChartSettings.CustomScatterEventsClasses = eventsClasses;
            }

            // This check is separate from the CUSTOM branch, so at most one of the two branches
            // runs for any chart type.
            if (eventChatSettingsType == ScatterEventChartTypeEnum.IEEE1668)
            {
                string ieee1668Type =
                    reader.ReadElementString(InvestigationXMLAttributes.IEEE1668Type.ToString());
                reader.MoveToContent();
                IEEE1668Type ieeeType;
                if (string.IsNullOrEmpty(ieee1668Type) ||
                    !Enum.TryParse(ieee1668Type, out ieeeType))
                {
                    throw new FormatException("IEEE1668  type element is missing");
                }

                scatterEventsChartSettings.IEEE1668Type = ieeeType;
            }

            // Color is optional, but when present it is consumed so that ReadEndElement below
            // meets the closing tag. An empty value throws.
            if (reader.Name == InvestigationXMLAttributes.Color.ToString())
            {
                //Read Color
                string colorValue = reader.ReadElementString(InvestigationXMLAttributes.Color.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(colorValue))
                {
                    throw new FormatException("Color type element is missing");
                }
            }

            // ReadEndElement requires the reader to be on the settings end tag, so any unexpected
            // leftover child element makes it throw.
            reader.ReadEndElement();
            reader.MoveToContent();
            return scatterEventsChartSettings;
        }

        /// <summary>
        /// Reads one events series in this element order: optional ServerURL, required CompID, then
        /// optional Color, IsVisible, IsFeederSeries, Feeder, and any number of EventDataSource
        /// elements. Absent optional elements keep the defaults below: an empty URL, no color,
        /// visible, not a feeder series, and feeder 0.
        /// </summary>
        private static EventsSeriesDataSource ReadEventSeriesDataSource(XmlReader reader,
            IDataService dataService)
        {
            string serverUrl = string.Empty;
            uint feederId = 0;
            Guid compId = Guid.Empty;
            Color? color = null;
            bool isVisible = true;
            bool isFeederSeries = false;

            List<EventDataSource> events = new List<EventDataSource>();


            if (reader.Name == InvestigationXMLAttributes.ServerURL.ToString())
            {
                //read server url
                serverUrl = reader.ReadElementString(InvestigationXMLAttributes.ServerURL.ToString());
                reader.MoveToContent();
            }

            //Read Component ID
            string compValue = reader.ReadElementString(InvestigationXMLAttributes.CompID.ToString());
            reader.MoveToContent();
            if (string.IsNullOrEmpty(compValue))
            {
                throw new FormatException("Component ID value is missing");
            }

            // new Guid throws FormatException when the text is not a valid GUID.
            compId = new Guid(compValue);

            if (reader.Name == InvestigationXMLAttributes.Color.ToString())
            {
                //Read Color
                string colorValue = reader.ReadElementString(InvestigationXMLAttributes.Color.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(colorValue))
                {
                    throw new FormatException("Color type element is missing");
                }

                // ColorConverter accepts WPF color text such as a known color name or a
                // "#AARRGGBB" or "#RRGGBB" value, and the result is unboxed to Color.
                color = (Color) ColorConverter.ConvertFromString(colorValue);
            }

            if (reader.Name == InvestigationXMLAttributes.IsVisible.ToString())
            {
                //Read isVisble Value
                string isVisbleValue = reader.ReadElementString(InvestigationXMLAttributes.IsVisible.ToString());
                reader.MoveToContent();
                // bool.TryParse accepts "True" or "false" in any letter case, but "1" or "yes"
                // fail and throw.
                if (string.IsNullOrEmpty(isVisbleValue) || !bool.TryParse(isVisbleValue, out isVisible))
                {
                    throw new FormatException("IsVisible type element is missing");
                }
            }

            if (reader.Name == InvestigationXMLAttributes.IsFeederSeries.ToString())
            {
                //Read isFeederSeries Value
                string isFeederSeriesValue =
                    reader.ReadElementString(InvestigationXMLAttributes.IsFeederSeries.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(isFeederSeriesValue) || !bool.TryParse(isFeederSeriesValue, out isFeederSeries))
                {
                    throw new FormatException("IsFeederSeries type element is missing");
                }
            }

            if (reader.Name == InvestigationXMLAttributes.Feeder.ToString())
            {
                //Read feeder ID Value
                string feederIDValue = reader.ReadElementString(InvestigationXMLAttributes.Feeder.ToString());
                reader.MoveToContent();
                // uint.TryParse rejects negative numbers and values above 4294967295, so those
                // throw here.
                if (string.IsNullOrEmpty(feederIDValue) || !uint.TryParse(feederIDValue, out feederId))
                {
                    throw new FormatException("Feeder type element is missing");
                }
            }

            if (reader.Name == InvestigationXMLAttributes.EventDataSource.ToString())
            {
                while (reader.IsStartElement(InvestigationXMLAttributes.EventDataSource.ToString()))
                {
                    reader.ReadStartElement(InvestigationXMLAttributes.EventDataSource.ToString());
                    reader.MoveToContent();

                    var eventDataSource = ReadEventDataSource(reader, dataService);

                    events.Add(eventDataSource);

                    reader.ReadEndElement();
                    reader.MoveToContent();
                }
            }


            // When the Feeder element is absent, the series is created with feederId 0.
            return new EventsSeriesDataSource(serverUrl, compId, null, color, null, events, isVisible, isFeederSeries,
                feederId);
        }



        #endregion

        #region Private Functions >> Statistics Methods

        /// <summary>
        /// Expects this element order: CalculationType, Mode, optional AutoRange and AutoRound,
        /// then NumOfRanges, PercentageLow, PercentageHigh, followed by any number of
        /// ParameterDataSource elements.
        /// </summary>
        private static ChartDataSourceBase ReadStatisticsChartDataSource(XmlReader reader, Guid chartID,
            ChartDisplayType chartType, string chartName, IDataService dataService)
        {
            // The range count taken from the workspace settings is only the constructor value; the
            // NumOfRanges read from the file replaces it below.
            StatisticsChartDataSource investigationChart = new StatisticsChartDataSource(chartType,
                FENROBEXClientWorkspace.Instance.InvestigationSettings.NumberOfRanges, true)
            {
                ID = chartID,
                DisplayName = chartName
            };

            StatisticsFlags statisticsFlags = ReadStatisticsFlags(reader);
            investigationChart.AutoDetectRange = statisticsFlags.AutoDetectRange;
            investigationChart.AutoRoundRange = statisticsFlags.AutoRoundRange;
            investigationChart.CalculationType = statisticsFlags.CalculationType;
            // ReadUint, ReadFloat and ReadBoolean consume one named element each, so these calls
            // must stay in file order.
            investigationChart.NumOfRanges = ReadUint(reader, InvestigationXMLAttributes.NumOfRanges);
            investigationChart.PercentageLow = ReadFloat(reader, InvestigationXMLAttributes.PercentageLow);
            investigationChart.PercentageHigh = ReadFloat(reader, InvestigationXMLAttributes.PercentageHigh);

            // Each ParameterDataSource wrapper is opened and closed here, and its children are
            // parsed by ReadMeasurementParameterDataSource using the chart type.
            while (reader.IsStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString()))
            {
                reader.ReadStartElement(InvestigationXMLAttributes.ParameterDataSource.ToString());
                reader.MoveToContent();

                var parameterDataSource = ReadMeasurementParameterDataSource(reader, dataService, chartType);
                investigationChart.AddDataSourceItem(parameterDataSource);

                reader.ReadEndElement();
                reader.MoveToContent();
            }

            return investigationChart;
        }

        /// <summary>
        /// CalculationType and Mode are required and must parse to their enums, otherwise
        /// InvalidXmlFormatException is thrown. AutoRange and AutoRound are read only when the
        /// reader is on them and otherwise stay false.
        /// </summary>
        private static StatisticsFlags ReadStatisticsFlags(XmlReader dataReader)
        {
            CalculationTypeEnum calculationType = default(CalculationTypeEnum);
            GetStatisticModeEnum statisticMode = default(GetStatisticModeEnum);
            bool autoDetectRange = false;
            bool autoRoundRange = false;

            string calculationTypeValue =
                dataReader.ReadElementString(InvestigationXMLAttributes.CalculationType.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(calculationTypeValue))
            {
                throw new InvalidXmlFormatException("calculation type element is missing");
            }

            if (!Enum.TryParse(calculationTypeValue, out calculationType))
            {
                throw new InvalidXmlFormatException("Con't calculation type to enum type :" + calculationTypeValue);
            }

            string modeValue = dataReader.ReadElementString(InvestigationXMLAttributes.Mode.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(modeValue))
            {
                throw new InvalidXmlFormatException("mode type element is missing");
            }

            if (!Enum.TryParse(modeValue, out statisticMode))
            {
                throw new InvalidXmlFormatException("Con't convert mode string to enum type :" + modeValue);
            }

            // AutoRange must come before AutoRound. If the order is reversed, AutoRange is left
            // unread and no longer matches the next element.
            if (dataReader.Name == InvestigationXMLAttributes.AutoRange.ToString())
            {
                autoDetectRange = ReadBoolean(dataReader, InvestigationXMLAttributes.AutoRange);
            }

            if (dataReader.Name == InvestigationXMLAttributes.AutoRound.ToString())
            {
                autoRoundRange = ReadBoolean(dataReader, InvestigationXMLAttributes.AutoRound);
            }

            return new StatisticsFlags()
            {
                CalculationType = calculationType,
                StatisticMode = statisticMode,
                AutoDetectRange = autoDetectRange,
                AutoRoundRange = autoRoundRange
            };
        }

        /// <summary>
        /// Reads GlobalStatisticsInfo, RangeStatisticsInfo, LowRange, HighRange, Nominal and
        /// CountSubRanges in that order into a StatisticsData.
        /// </summary>
        private static IItemData ReadStatisticsData(XmlReader dataReader)
        {
            var globalStatistics =
                ReadMeasurementStatisticsInfo(dataReader, InvestigationXMLAttributes.GlobalStatisticsInfo);
            var rangeStatistics =
                ReadMeasurementStatisticsInfo(dataReader, InvestigationXMLAttributes.RangeStatisticsInfo);
            float lowRange = ReadFloat(dataReader, InvestigationXMLAttributes.LowRange);
            float highRange = ReadFloat(dataReader, InvestigationXMLAttributes.HighRange);
            float nominal = ReadFloat(dataReader, InvestigationXMLAttributes.Nominal);

            List<uint> subRangesCounts = new List<uint>();
            // CountSubRanges is a comma-separated list of counts parsed with the invariant
            // culture. For example, "3,0,12" gives [3,0,12], and an empty element gives an empty
            // list.
            string countSubRangesValue =
                dataReader.ReadElementString(InvestigationXMLAttributes.CountSubRanges.ToString());
            dataReader.MoveToContent();
            if (!string.IsNullOrEmpty(countSubRangesValue))
            {
                foreach (string subRangeValue in countSubRangesValue.Split(new char[] {','}))
                {
                    uint subRangeCount = 0;
                    // NumberStyles.Any tolerates surrounding whitespace. An empty item, as in
                    // "3,,4", or a negative item fails and throws.
                    if (!uint.TryParse(subRangeValue, NumberStyles.Any, CultureInfo.InvariantCulture,
                        out subRangeCount))
                    {
                        throw new InvalidXmlFormatException("The SubRange can't be converted to uint");
                    }

                    subRangesCounts.Add(subRangeCount);
                }
            }

            return new StatisticsData()
            {
                GlobalStatistics = globalStatistics,
                RangeStatistics = rangeStatistics,
                LowRange = lowRange,
                HighRange = highRange,
                Nominal = nominal,
                Values = subRangesCounts
            };
        }

        /// <summary>
        /// Handles three cases. An empty element of any name is skipped and default info is
        /// returned. An element with the expected name is read field by field. Any other element is
        /// left unconsumed and default info is returned.
        /// </summary>
        private static StatisticsMeasurementInfo ReadMeasurementStatisticsInfo(XmlReader dataReader,
            InvestigationXMLAttributes attribute)
        {
            StatisticsMeasurementInfo statisticsInfo = new StatisticsMeasurementInfo();

            // IsEmptyElement is checked before the name, so an empty element is consumed even when
            // it is not the requested one.
            if (dataReader.IsEmptyElement)
            {
                dataReader.Read();
                dataReader.MoveToContent();
            }
            else if (dataReader.Name == attribute.ToString())
            {
                dataReader.ReadStartElement(attribute.ToString());
                dataReader.MoveToContent();
                // The nine fields are read in fixed order: Count, FlaggedCount, AvgValue,
                // MinValue, MaxValue, StandardDeviation, PercentageLowValue, PercentageHighValue,
                // CountPreviousValues.
                statisticsInfo.Count = ReadUint(dataReader, InvestigationXMLAttributes.Count);
                statisticsInfo.CountFlagged = ReadUint(dataReader, InvestigationXMLAttributes.FlaggedCount);
                statisticsInfo.AvgValue = ReadFloat(dataReader, InvestigationXMLAttributes.AvgValue);
                statisticsInfo.MinValue = ReadFloat(dataReader, InvestigationXMLAttributes.MinValue);
                statisticsInfo.MaxValue = ReadFloat(dataReader, InvestigationXMLAttributes.MaxValue);
                statisticsInfo.StdDeviation = ReadFloat(dataReader, InvestigationXMLAttributes.StandardDeviation);
                statisticsInfo.PercentageLowValue =
                    ReadFloat(dataReader, InvestigationXMLAttributes.PercentageLowValue);
                statisticsInfo.PercentageHighValue =
                    ReadFloat(dataReader, InvestigationXMLAttributes.PercentageHighValue);
                statisticsInfo.CountPreviousValues =
                    ReadUint(dataReader, InvestigationXMLAttributes.CountPreviousValues);
                dataReader.ReadEndElement();
                dataReader.MoveToContent();
            }

            return statisticsInfo;
        }

        /// <summary>
        /// The info element must be read first because its NumOfWaveSamples sets the size of the
        /// sample array for the data element.
        /// </summary>
        private static IItemData ReadCyclicHistogramData(XmlReader dataReader)
        {
            CyclicHistogramData cyclicHistogramData = new CyclicHistogramData();
            cyclicHistogramData.Info = ReadMeasurementWaveCycStatisticsInfo(dataReader);
            cyclicHistogramData.Data =
                ReadMeasurementWaveCycStatisticsData(dataReader, cyclicHistogramData.Info.NumOfWaveSamples);
            return cyclicHistogramData;
        }

        /// <summary>
        /// Allocates numOfWaveSamples samples and maps each Sample element, in document order, to
        /// the next index. Each Sample holds repeated BucketIndex and Counter pairs. With 2
        /// expected samples and 3 Sample elements, the third element's pairs are read and dropped.
        /// With fewer elements, the trailing samples stay empty.
        /// </summary>
        private static WaveCycStatValueSampleData[] ReadMeasurementWaveCycStatisticsData(XmlReader dataReader,
            uint numOfWaveSamples)
        {
            // A count of zero gives an empty array, but the Data element must still be present,
            // because ReadStartElement requires it.
            WaveCycStatValueSampleData[] samples = new WaveCycStatValueSampleData[numOfWaveSamples];
            for (int index = 0; index < numOfWaveSamples; index++)
            {
                samples[index] = new WaveCycStatValueSampleData();
            }

            dataReader.ReadStartElement(InvestigationXMLAttributes.Data.ToString());
            dataReader.MoveToContent();

            int sampleIndex = 0;
            while (dataReader.IsStartElement(InvestigationXMLAttributes.Sample.ToString()))
            {
                dataReader.ReadStartElement(InvestigationXMLAttributes.Sample.ToString());
                dataReader.MoveToContent();

                while (dataReader.IsStartElement(PQZXMLAttributes.BucketIndex.ToString()))
                {
                    uint bucketIndex = ReadUint(dataReader, InvestigationXMLAttributes.BucketIndex);
                    uint counter = ReadUint(dataReader, InvestigationXMLAttributes.Counter);
                    // Surplus Sample elements are still consumed so that the reader stays aligned
                    // for ReadEndElement.
                    if (sampleIndex < samples.Length)
                    {
                        samples[sampleIndex].AddIndexAndCounter(bucketIndex, counter);
                    }
                }

                dataReader.ReadEndElement();
                dataReader.MoveToContent();
                sampleIndex++;
            }

            dataReader.ReadEndElement();
            dataReader.MoveToContent();
            return samples;
        }

        /// <summary>
        /// Reads WaveCycStatInfo in this fixed order: required Format, then Nominal,
        /// MaxPossibleBucketIndex, MaxRange, MinRange and NumOfWaveSamples.
        /// </summary>
        private static WaveCycleStatisticMeasurmentInfo ReadMeasurementWaveCycStatisticsInfo(XmlReader dataReader)
        {
            WaveCycleStatisticMeasurmentInfo waveCycStatInfo = new WaveCycleStatisticMeasurmentInfo();

            dataReader.ReadStartElement(InvestigationXMLAttributes.WaveCycStatInfo.ToString());
            dataReader.MoveToContent();

            string formatValue = dataReader.ReadElementString(InvestigationXMLAttributes.Format.ToString());
            dataReader.MoveToContent();
            if (string.IsNullOrEmpty(formatValue))
            {
                throw new InvalidXmlFormatException("Format element is missing");
            }

            WaveCycStatFormat format;
            // A Format value that is empty or not a WaveCycStatFormat member throws
            // InvalidXmlFormatException before any numeric field is read.
            if (!Enum.TryParse(formatValue, out format))
            {
                throw new InvalidXmlFormatException("cant convert " + formatValue + " to WaveCycStatFormat");
            }

            waveCycStatInfo.Format = format;
            waveCycStatInfo.Nominal = ReadFloat(dataReader, InvestigationXMLAttributes.Nominal);
            waveCycStatInfo.MaxPossibleBucketIndex =
                ReadUint(dataReader, InvestigationXMLAttributes.MaxPossibleBucketIndex);
            waveCycStatInfo.MaxRange = ReadFloat(dataReader, InvestigationXMLAttributes.MaxRange);
            waveCycStatInfo.MinRange = ReadFloat(dataReader, InvestigationXMLAttributes.MinRange);
            waveCycStatInfo.NumOfWaveSamples = ReadUint(dataReader, InvestigationXMLAttributes.NumOfWaveSamples);

            dataReader.ReadEndElement();
            dataReader.MoveToContent();
            return waveCycStatInfo;
        }

        /// <summary>
        /// Object initializers run in written order, so the file must list MinValue, MaxValue,
        /// AvgValue and Nominal in exactly that sequence.
        /// </summary>
        private static IItemData ReadSummaryData(XmlReader dataReader)
        {
            return new SummaryData()
            {
                Min = ReadFloat(dataReader, InvestigationXMLAttributes.MinValue),
                Max = ReadFloat(dataReader, InvestigationXMLAttributes.MaxValue),
                Avg = ReadFloat(dataReader, InvestigationXMLAttributes.AvgValue),
                Nominal = ReadFloat(dataReader, InvestigationXMLAttributes.Nominal)
            };
        }

        #endregion

        #region Private Functions >> Common

        /// <summary>
        /// Writes SelectedComponents containing one Server element per server URL. Each Server
        /// holds the URL and a Components list, and each Component holds its ID, plus a Name and a
        /// NetworksFeedersMap when they are known.
        /// </summary>
        private static void WriteSelectedComponents(InvestigationDataSource investigationDataSource, XmlTextWriter writer)
        {
            writer.WriteStartElement(InvestigationXMLAttributes.SelectedComponents.ToString());

            Dictionary<string, HashSet<Guid>> serversComponentsDictionary =
                investigationDataSource.GetInvestigationServersWithComponents();

            foreach (string serverURL in serversComponentsDictionary.Keys)
            {
                writer.WriteStartElement(InvestigationXMLAttributes.Server.ToString());
                writer.WriteElementString(InvestigationXMLAttributes.ServerURL.ToString(), serverURL.ToString());
                writer.WriteStartElement(InvestigationXMLAttributes.Components.ToString());
                foreach (var compID in serversComponentsDictionary[serverURL])
                {
                    writer.WriteStartElement(InvestigationXMLAttributes.Component.ToString());
                    writer.WriteElementString(InvestigationXMLAttributes.ID.ToString(), compID.ToString());

                    if (investigationDataSource.ComponentsNamesMap != null)
                    {
                        //Get Component Name and Save it to the xml file
                        string compName = string.Empty;
                        if (investigationDataSource.ComponentsNamesMap.TryGetValue(compID, out compName))
                        {
                            // A name is written only when the map has an entry for the component
                            // and that entry is non-empty.
                            if (!string.IsNullOrEmpty(compName))
                            {
                                writer.WriteElementString(InvestigationXMLAttributes.Name.ToString(),
                                    compName.ToString());
                            }
                        }
                    }

                    if (investigationDataSource.SystemElectricalMapPerComponent != null)
                    {
                        //Save if there is any used elctrical map
                        SystemElectricalMap systemMap = null;
                        if (investigationDataSource.SystemElectricalMapPerComponent.TryGetValue(compID, out systemMap))
                        {
                            // WriteElementString escapes the map's XML text, so the electrical map
                            // is stored as escaped text content rather than as nested elements.
                            var systemMapXMLStr = systemMap.GetXML();
                            if (!string.IsNullOrEmpty(systemMapXMLStr))
                            {
                                writer.WriteElementString(InvestigationXMLAttributes.NetworksFeedersMap.ToString(),
                                    systemMapXMLStr);
                            }
                        }
                    }

                    writer.WriteEndElement();
                }

                // Closes Components and then Server. The writes must stay in this order to match
                // the two start elements opened for each server.
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the master view as a View element. A second View for the slave is written only
        /// for table views whose container is an InvestigationViewContainerViewModel with a visible
        /// slave. The slave uses the same display name and always passes false for
        /// saveRealTimeAsTimeBased.
        /// </summary>
        private static void WriteInvestigationView(InvestigationViewContainerViewModelBase view,
            XmlTextWriter writer, bool saveRealTimeAsTimeBased)
        {
            writer.WriteStartElement(InvestigationXMLAttributes.View.ToString());
            WriteViewFromContainer(view.MasterVM, writer, view.DisplayName, saveRealTimeAsTimeBased);
            writer.WriteEndElement();

            if (view.MasterVM.ViewDataSource.ViewType == ViewDisplayType.Table)
            {
                var viewModel = view as InvestigationViewContainerViewModel;
                if (viewModel != null && viewModel.SlaveVM != null && viewModel.IsSlaveVisible)
                {
                    writer.WriteStartElement(InvestigationXMLAttributes.View.ToString());
                    WriteViewFromContainer(viewModel.SlaveVM, writer, view.DisplayName, false);
                    writer.WriteEndElement();
                }
            }
        }

        #endregion
    }
}
