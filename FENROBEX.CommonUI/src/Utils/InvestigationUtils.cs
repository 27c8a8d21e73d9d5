/*
 * Static helpers that turn power-quality events and chart settings into investigation-view data.
 * They build an event-centred view from a chart template, assemble per-server FENROBEX requests
 * for scatter-event, scatter-parameter and statistics charts, and copy returned measurement values
 * into chart series. Callers build requests with the Create methods, send them, and then pass the
 * returned records to the Parse, Update and SetPhasorData methods. Those methods write status and
 * points onto the same data-source objects the requests were built from. The aggregation region
 * merges PQ events that share component, class, feeder and phase kind, and overlap in time, into
 * new PQEvent objects.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.CommonUI.Template;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer;
using TelroLor;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Common.Values;
using System.ComponentModel;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.CommonUI.Utils
{
    /// <summary>
    /// Utility functions for Investigation.
    /// </summary>
    public static class InvestigationUtils
    {
        /// <summary>
        /// Factor for converting radians to degrees: 180 divided by π, about 57.2958.
        /// GetAnglePoints multiplies stored radian angles by it, so π/2 becomes 90 and 3π/2 becomes
        /// 270 before any range shift.
        /// </summary>
        private static double RAD_TO_DEGREE_CONVERTER = (180 / Math.PI);

        /// <summary>
        /// GeneratedBy text that marks a PQ event as produced on the server. Both AggregatePQEvents
        /// overloads treat a PQ event as a server event when GeneratedBy equals this text or
        /// IsGeneratedByScada is true. Every other PQ event, apart from SpecialScadaEventNoMask, is
        /// handled as a device event.
        /// </summary>
        private static readonly string GENERATED_BY_PQ_SERVER = "PQ Server";

        /// <summary>
        /// Builds a time-based investigation view around one PQ event. Feeders come from the event,
        /// or from its networks through the electrical map. Each feeder's topology selects template
        /// charts, and a chart whose type text does not parse is skipped. With no feeders the
        /// DEFAULT template is used instead. The view spans the padded event window, and its sync
        /// interval is the window length in seconds divided by wishedNumOfPoints, so a 3 s window
        /// and 1000 points give 0.003 s.
        /// </summary>
        public static InvestigationViewDataSource CreateInvestigationViewDataSourceFromEvent(EventDataSource eventDataSource, SystemElectricalMap lastSystemElectricalMap, PQEvent pqEvent,
            HashSet<MeasurementParameterBase> supportedParameters, EventParametersTemplate eventTemplate, int wishedNumOfPoints)
        {
            InvestigationViewDataSource invDS = null;

            List<ChartDataSourceBase> charts = new List<ChartDataSourceBase>();

            // When the event lists no feeders, the feeders mapped to each of its networks are
            // appended to the list object that pqEvent.Feeders returned. The feeder loop below
            // then runs over that list.
            var feeders = pqEvent.Feeders;
            if (feeders == null || feeders.Count == 0) {

                foreach (var network in pqEvent.Networks) {
                    // A network the map cannot resolve adds no feeders. If none resolve, the list
                    // stays empty and the DEFAULT-template branch below runs.
                    if (lastSystemElectricalMap.TryGetFeeders(network, out var feedersBelongsToNetwork)) {
                        foreach (var feeder in feedersBelongsToNetwork) {
                            feeders.Add(feeder);
                        }
                    }
                }

            }

            TopologyEnum feederType;
            foreach (var feeder in feeders)
            {
                // A feeder with no topology in the map produces no charts. A topology whose
                // template container is empty is skipped as well.
                if (!lastSystemElectricalMap.TryGetTopologyByFeeder(feeder, out feederType))
                    continue;

                TemplateTopologyEnum templateFeederType = TemplateTopologyUtility.ConvertToTemplateTopologyEnum(feederType);
                TemplateTopologyContainer templateTopologyContainer = eventTemplate.GetCharts(templateFeederType);

                if (templateTopologyContainer.IsEmpty)
                    continue;

                foreach (TemplateChart chart in templateTopologyContainer.Charts)
                {
                    ChartDisplayType type = ChartDisplayType.Trend;
                    // Enum.TryParse matches the template's ChartType text against ChartDisplayType
                    // member names, case-sensitively in this overload, and also accepts numeric
                    // text. A chart whose text fails to parse is left out of the view.
                    if (!Enum.TryParse(chart.ChartType, out type))
                        continue;

                    // Each chart is built for this one feeder, so a template chart listed for a
                    // topology appears once for every feeder of that topology.
                    var dataSource = MeasurementParametersChartCommonUtils.CreateDataSouceFromTemplate(eventDataSource.ComponentID, eventDataSource.ServerURL, lastSystemElectricalMap, pqEvent.Channels, feeder, templateFeederType, chart, type, supportedParameters);
                    // A template that carries no display settings gets regular display mode with
                    // the legend shown, so each chart added in this loop has ChartDisplaySettings
                    // set.
                    if (dataSource.ChartDisplaySettings == null)
                    {
                        dataSource.ChartDisplaySettings = new ChartDisplaySettings();
                        dataSource.ChartDisplaySettings.DisplayMode = ChartDisplayMode.Regular;
                        dataSource.ChartDisplaySettings.IsLegendBoxVisible = true;
                    }

                    charts.Add(dataSource);
                }
            }

            //in case we don't have channels on the electrical map
            if (feeders.Count == 0)
            {
                // Reached only when no feeder was found at all. Charts then come from the DEFAULT
                // topology and are bound to the event's channels instead of to a feeder.
                TemplateTopologyContainer templateTopologyContainer = eventTemplate.GetCharts(TemplateTopologyEnum.DEFAULT);

                if (!templateTopologyContainer.IsEmpty)
                {
                    foreach (TemplateChart chart in templateTopologyContainer.Charts)
                    {
                        ChartDisplayType type = ChartDisplayType.Trend;
                        if (!Enum.TryParse(chart.ChartType, out type))
                            continue;

                        // SagSwellComtrade, TransientComtrade and Unipede charts are built as
                        // event charts directly from the template. Every other type matches the
                        // template parameters against the event's channels and the supported
                        // parameters, and becomes a parameter chart for this component.
                        if ((type == ChartDisplayType.SagSwellComtrade) || (type == ChartDisplayType.TransientComtrade || type == ChartDisplayType.Unipede)) {
                            var eventChart = MeasurementParametersChartCommonUtils.CreateEventDataSource(chart, type);
                            charts.Add(eventChart);
                        }
                        else {
                            var templateParameters = MeasurementParametersChartCommonUtils.GetTemplateParametersByChannelOnly(chart.Parameters, lastSystemElectricalMap,
                                                                     pqEvent.Channels, supportedParameters);
                            var dataSource = MeasurementParametersChartCommonUtils.CreateChartDataSource(eventDataSource.ServerURL, eventDataSource.ComponentID, lastSystemElectricalMap,
                                                                 templateParameters, type);
                            
                            charts.Add(dataSource);
                        }

                        
                    }
                }
            }

            PQZDateTime startTime, endTime;
            // The view window is the event's start and end, widened by
            // CalculateEventViewStartTimeAndEndTime. For a 1 s event the padding is 1 s on each
            // side, which gives a 3 s window.
            CalculateEventViewStartTimeAndEndTime(eventDataSource, out startTime, out endTime);

            PQZTimeSpan duration = endTime - startTime;
            var syncInterval = new SyncInterval(duration.TotalSeconds / wishedNumOfPoints);

            invDS = new InvestigationViewDataSource(ViewDisplayType.TimeBased,
                startTime, endTime, syncInterval);
            // The view title is the text EnumHelper.Description gives for the event class, then a
            // space, then the event's system index.
            invDS.DisplayName = EnumHelper.Description(eventDataSource.Event.Class) + " " + eventDataSource.Event.SystemIndex;

            foreach (ChartDataSourceBase dataSource in charts)
            {
                // Each chart gets its parent view before the charts join the container and before
                // resolution is applied, so both of those steps see charts already tied to this
                // view.
                dataSource.ParentViewDataSource = invDS;
            }

            invDS.ChartsContainer.AddRange(charts);

            // Resolution is set once, after every chart has been added, so it covers the
            // parameters of all charts.
            invDS.SetResolutionToAllParameters();

            return invDS;
        }

        /// <summary>
        /// Builds one events request for each server that has components on this chart. Each
        /// request gets a new request ID and the session paired with that server. It holds one
        /// GetEventsRecord per component, covering the given tick range, with MaximumNumberOfEvents
        /// as the count and the order mapped through ToLimitTypeEnum. A server with no components
        /// on the chart gets no entry, so the returned list can be shorter than serversAndSessions.
        /// </summary>
        public static List<Tuple<string, FENROBEXRequest>> CreateGetChartScatterEventsDataRequestList(ScatterEventsChartDataSource chartDataSource, long startTimePQZTicks, long endTimePQZTicks, IEnumerable<Tuple<string, Guid>> serversAndSessions)
        {
            var requestList = new List<Tuple<string, FENROBEXRequest>>();
            foreach (var item in serversAndSessions)
            {
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), item.Item2);

                // The class filter depends only on the chart's scatter settings, so every record
                // of this server shares the same filter container instance.
                FiltersGroupContainer filtersContainer = CreateFilterContainer(chartDataSource);

                    HashSet<Guid> componentsIDs;
                    // Item1 is the server URL and Item2 the session ID. A server the chart does
                    // not know is skipped and no entry is created for it.
                    if (chartDataSource.TryGetServerComponents(item.Item1, out componentsIDs))
                    {
                        foreach (Guid comptID in componentsIDs)
                        {
                            GetEventsRecord eventRecord = new GetEventsRecord(comptID, startTimePQZTicks, endTimePQZTicks,
                                EventRequestTypeEnum.FilterByAllGroups, (uint)chartDataSource.ChartDisplaySettings.MaximumNumberOfEvents, ToLimitTypeEnum(chartDataSource.ChartDisplaySettings.EventsOrder), SegmentationTypeEnum.ByFENROBEXStandards,
                                filtersContainer);
                            ((FENROBEXRecordsContainer)request).AddRecord(eventRecord);
                        }

                        requestList.Add(new Tuple<string, FENROBEXRequest>(item.Item1, request));
                    }
            }

            return requestList;
        }

        /// <summary>
        /// Builds the event-class filter for a scatter-events chart as a single class filter inside
        /// a single group. Curve-type charts ask for dips, swells and interruptions. The IEEE1668
        /// and SEMI types ask for dips only, and CUSTOM asks for the user's classes. Any other
        /// type, or missing settings, leaves the class filter empty.
        /// </summary>
        private static FiltersGroupContainer CreateFilterContainer(ScatterEventsChartDataSource chartDataSource)
        {
            ClassFilter filter = new ClassFilter();

            if (chartDataSource.ScatterEventsChartSettings != null)
            {
                switch (chartDataSource.ScatterEventsChartSettings.ScatterEventChartType)
                {
                    case ScatterEventChartTypeEnum.CBEMA:
                    case ScatterEventChartTypeEnum.NRS:
                    case ScatterEventChartTypeEnum.ITIC:
                    // This switch also lists the four AS61000 types, which
                    // CreateEventsFilterContainer does not, so here they receive dips, swells and
                    // interruptions.
                    case ScatterEventChartTypeEnum.AS61000UNDER1KV:
                    case ScatterEventChartTypeEnum.AS61000FROM1TO66:
                    case ScatterEventChartTypeEnum.AS61000_11:
                    case ScatterEventChartTypeEnum.AS61000_22:
                    case ScatterEventChartTypeEnum.AS61000_66:
                        filter.AddSingleValue(EventClass.EVENT_CLASSIFICATION_DIP);
                        filter.AddSingleValue(EventClass.EVENT_CLASSIFICATION_SWELL);
                        filter.AddSingleValue(EventClass.EVENT_CLASSIFICATION_INTERRUPTION);
                        break;
                    case ScatterEventChartTypeEnum.IEEE1668:
                    case ScatterEventChartTypeEnum.SEMI_F47_0706:
                        filter.AddSingleValue(EventClass.EVENT_CLASSIFICATION_DIP);
                        break;

                    case ScatterEventChartTypeEnum.CUSTOM:
                        // A CUSTOM chart with a null class list adds no classes. The classes in
                        // the list are passed to AddSingleValue in list order, repeats included.
                        if (chartDataSource.ScatterEventsChartSettings.CustomScatterEventsClasses != null)
                        {
                            foreach (EventClass cM in (chartDataSource.ScatterEventsChartSettings.CustomScatterEventsClasses))
                            {
                                filter.AddSingleValue(cM);
                            }
                        }
                        break;

                    default:
                        break;
                }
            }

            // The class filter becomes the only filter of the only group, whether or not any class
            // was added to it.
            FiltersGroupContainer filters = new FiltersGroupContainer();
            FiltersGroup filterGropu = new FiltersGroup();
            filterGropu.AddFilter(filter);
            filters.AddFilterGroup(filterGropu);
            return filters;
        }

        /// <summary>
        /// Builds a scatter legend of the form "X legend, Y legend". Component names are added only
        /// when the chart spans more than one component and the name is in the investigation's name
        /// map. With one component on both axes, its name follows once at the end. With two
        /// components, each name follows its own axis text, for example "X, CompA, Y, CompB". The
        /// inner legend calls are told not to add component names, so names are not repeated.
        /// </summary>
        public static string CreateScatterParameterLegendName(ChartDataSourceBase chartDataSource, MeasurementParametersXYDataSource xyDS, bool displayComponentName = true,
                                                            bool displayPhase = true, bool displayCalcBase = true, bool displayQuantity = true)
        {
            string legendName = string.Empty;
            var compName = string.Empty;

            // The caller's displayCalcBase is overridden here, so both axis texts are built
            // without the calculation base.
            displayCalcBase = false;
            string xParamLegendName = CommonChartUtils.CreateParameterLegendName(chartDataSource, xyDS.XDataSource,
                  false, displayPhase, displayCalcBase, displayQuantity);
            string yParamLegendName = CommonChartUtils.CreateParameterLegendName(chartDataSource, xyDS.YDataSource,
            false, displayPhase, displayCalcBase, displayQuantity);

            // Names are shown only when the chart holds more than one component. A
            // single-component chart gets plain axis texts even when displayComponentName is true.
            bool displayNames = chartDataSource.GetAllComponentsIDs().Count() > 1;
            // Matching component IDs mean one device supplies both axes. Its name is looked up
            // once, from the X side, and placed after both texts.
            if (xyDS.XDataSource.ComponentID == xyDS.YDataSource.ComponentID)
            {
                if (displayComponentName
                    && displayNames
                    && chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap.TryGetValue(xyDS.XDataSource.ComponentID, out compName))
                {
                    legendName = xParamLegendName + ", " + yParamLegendName + ", " + compName;
                }
                else
                {
                    legendName = xParamLegendName + ", " + yParamLegendName;
                }
            }
            else
            {
                if (displayComponentName
                    && displayNames
                    && chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap.TryGetValue(xyDS.XDataSource.ComponentID, out compName))
                {
                    legendName = xParamLegendName + ", " + compName;
                }
                else
                {
                    legendName = xParamLegendName;
                }

                // The Y side is decided on its own, so a name found for only one of the two
                // components appears only after that axis text.
                if (displayComponentName
                    && displayNames
                    && chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap.TryGetValue(xyDS.YDataSource.ComponentID, out compName))
                {
                    legendName = legendName + ", " + yParamLegendName + ", " + compName;
                }
                else
                {
                    legendName = legendName + ", " + yParamLegendName;
                }
            }

            return legendName;
        }

        /// <summary>
        /// Builds one data request per server URL for a scatter-parameter chart. X and Y components
        /// are collected per server, and a filter parameter, when present, adds one more record.
        /// Records join the server's request in the order X, then Y, then filter, so a component
        /// used on both axes gets two records. XYDataSourceList must hold at least one pair,
        /// because First() throws on an empty list. Every URL involved must appear in
        /// serversAndSessions, or an ArgumentException is thrown.
        /// </summary>
        public static Dictionary<string, FENROBEXRequest> CreateGetChartScatterParameterDataRequestList(ScatterParametersChartDataSource chartDataSource, long startTimePQZTicks, long endTimePQZTicks, int whishedNumOfPoints,
            IEnumerable<Tuple<string, Guid>> serversAndSessions, PowerFactorDisplayModeEnum powerFactorDisplayMode, FlaggingApproachEnum flaggingApproach)
        {
            Dictionary<string, FENROBEXRequest> requestList = new Dictionary<string, FENROBEXRequest>();

            FENROBEXRequest request;
            GetBaseDataRecord dataRecord;
            // X and Y use separate server-to-component maps because their records carry different
            // parameter lists, even when they go to the same component. Each set drops repeated
            // components within its own axis.
            var serverToComponents = new Dictionary<string, HashSet<Guid>>();
            var serverToComponentsForYDS = new Dictionary<string, HashSet<Guid>>();

            foreach (var xyDS in chartDataSource.XYDataSourceList)
            {
                if (!serverToComponents.ContainsKey(xyDS.XDataSource.ServerURL))
                {
                    serverToComponents[xyDS.XDataSource.ServerURL] = new HashSet<Guid>()
                    {
                        xyDS.XDataSource.ComponentID
                    };
                }
                else
                {
                    serverToComponents[xyDS.XDataSource.ServerURL].Add(xyDS.XDataSource.ComponentID);
                }

                if (!serverToComponentsForYDS.ContainsKey(xyDS.YDataSource.ServerURL))
                {
                    serverToComponentsForYDS[xyDS.YDataSource.ServerURL] = new HashSet<Guid>()
                    {
                        xyDS.YDataSource.ComponentID
                    };
                }
                else
                {
                    serverToComponentsForYDS[xyDS.YDataSource.ServerURL].Add(xyDS.YDataSource.ComponentID);
                }
            }

            // Only the first XY pair's parameters are requested. Every component on the X axis is
            // asked for that same X parameter, and every Y component for that same Y parameter.
            var tempXYDS = chartDataSource.XYDataSourceList.First();
            IEnumerable<MeasurementParameterBase> xParameters = new List<MeasurementParameterBase>()
            {
                tempXYDS.XDataSource.Parameter
            };

            // Power factor parameters are swapped to their source group unless the mode is
            // MeasuredOnLineFENROBEX. UpdateScetterParameterDataSource later looks values up in
            // Source mode, which applies the same swap.
            xParameters = ChangePowerFactorParametersGroupIfNeeded(xParameters, powerFactorDisplayMode);

            IEnumerable<MeasurementParameterBase> yParameters = new List<MeasurementParameterBase>()
            {
                tempXYDS.YDataSource.Parameter
            };

            yParameters = ChangePowerFactorParametersGroupIfNeeded(yParameters, powerFactorDisplayMode);

            // Stays null when there is no filter source. It is only read inside the matching
            // FilterParamSource check below.
            IEnumerable<MeasurementParameterBase> filterParameters = null;
            if (chartDataSource.FilterParamSource != null)
            {
                filterParameters = new List<MeasurementParameterBase>() { chartDataSource.FilterParamSource.Parameter.Parameter };
                filterParameters = ChangePowerFactorParametersGroupIfNeeded(filterParameters, powerFactorDisplayMode);
            }

            uint? timeZoneID;
            long timeZoneUTCOffset;
            // The local time zone ID and UTC offset are read once and passed to every record of
            // every server.
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timeZoneID, out timeZoneUTCOffset);

            foreach (var serverURL in serverToComponents.Keys)
            {
                // The session is found by exact string comparison of the server URL. A URL missing
                // from serversAndSessions throws before any request for it is created, and the
                // requests built so far are discarded with the local dictionary.
                var componentServerAndSessionPair = serversAndSessions.FirstOrDefault(x => x.Item1.Equals(serverURL));
                if (componentServerAndSessionPair is null)
                    throw new ArgumentException("Server is not exist");
                request = new FENROBEXRequest(Guid.NewGuid(), componentServerAndSessionPair.Item2);
                foreach (var compID in serverToComponents[serverURL])
                {
                    // Each record gets its own copy of the parameter list, so no two records share
                    // one list object. whishedNumOfPoints and the time-zone values are passed
                    // unchanged to every record.
                    dataRecord = new GetBaseDataRecord(new Guid?(compID), startTimePQZTicks, endTimePQZTicks, new List<MeasurementParameterBase>(xParameters),
                        CalculationTypeEnum.AUTOMATIC, whishedNumOfPoints, timeZoneUTCOffset, null, false, timeZoneID, false, false,
                        flaggingApproach);
                    ((FENROBEXRecordsContainer)request).AddRecord(dataRecord);
                }

                // The keys come from a dictionary, so Add cannot meet a repeated URL in this loop.
                requestList.Add(serverURL, request);
            }

            foreach (var serverURL in serverToComponentsForYDS.Keys)
            {
                var componentServerAndSessionPair = serversAndSessions.FirstOrDefault(x => x.Item1.Equals(serverURL));
                if (componentServerAndSessionPair is null)
                    throw new ArgumentException("Server is not exist");

                // A Y server already used for X reuses that request, so one server gets one
                // request that carries both axes' records. A server used only for Y gets a new
                // request with a new ID.
                if (!requestList.TryGetValue(serverURL, out request))
                {
                    request = new FENROBEXRequest(Guid.NewGuid(), componentServerAndSessionPair.Item2);
                    requestList.Add(serverURL, request);
                }

                foreach (var compID in serverToComponentsForYDS[serverURL])
                {
                    dataRecord = new GetBaseDataRecord(new Guid?(compID), startTimePQZTicks, endTimePQZTicks, new List<MeasurementParameterBase>(yParameters),
                        CalculationTypeEnum.AUTOMATIC, whishedNumOfPoints, timeZoneUTCOffset, null, false, timeZoneID, false, false,
                        flaggingApproach);
                    ((FENROBEXRecordsContainer)request).AddRecord(dataRecord);
                }
            }

            if (chartDataSource.FilterParamSource != null)
            {
                var serverURL = chartDataSource.FilterParamSource.Parameter.ServerURL;
                var componentServerAndSessionPair = serversAndSessions.FirstOrDefault(x => x.Item1.Equals(serverURL));
                if (componentServerAndSessionPair is null)
                    throw new ArgumentException("Server is not exist");

                // The filter parameter's server follows the same reuse rule. Its record lands in
                // the existing request when that server already has X or Y records.
                if (!requestList.TryGetValue(serverURL, out request))
                {
                    request = new FENROBEXRequest(Guid.NewGuid(), componentServerAndSessionPair.Item2);
                    requestList.Add(serverURL, request);
                }

                // A single record for the filter component alone. filterParameters is non-null
                // here because it was filled under the same FilterParamSource check.
                dataRecord = new GetBaseDataRecord(new Guid?(chartDataSource.FilterParamSource.Parameter.ComponentID), startTimePQZTicks, endTimePQZTicks, new List<MeasurementParameterBase>(filterParameters),
                 CalculationTypeEnum.AUTOMATIC, whishedNumOfPoints, timeZoneUTCOffset, null, false, timeZoneID, false, false,
                 flaggingApproach);
                ((FENROBEXRecordsContainer)request).AddRecord(dataRecord);
            }

            return requestList;
        }

        /// <summary>
        /// Copies one component's values for one axis into that axis's series. Nothing happens
        /// unless compID is the data source's component. A parameter missing from the container
        /// also leaves everything untouched. A non-OK status is copied to both the pair and the
        /// axis, and the series is cleared. Otherwise each timestamp yields one point, and the
        /// nominal is copied only when it is present, non-zero and not NaN.
        /// </summary>
        public static void UpdateXorYDataSource(Guid compID, ComponentMeasurementParametersData measurementData, MeasurementParametersXYDataSource xyDS, MeasurementParameterDataSource dataSource, PowerFactorDisplayModeEnum powerFactorDispalayMode)
        {
            if (compID == dataSource.ComponentID)
            {
                MeasurementParameterBase paramToExtract = dataSource.Parameter;
                // In Source mode the lookup uses the power factor parameter's swapped group. This
                // is the same swap ChangePowerFactorParametersGroupIfNeeded applies when the
                // requests are built.
                if (powerFactorDispalayMode == PowerFactorDisplayModeEnum.Source)
                    paramToExtract = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(paramToExtract);
                MeasurementParameterAndValues values;
                if (measurementData.MeasurementContainer.TryGetValue(paramToExtract, out values))
                {
                    if (values.Status != PQZStatus.OK)
                    {
                        xyDS.Status = values.Status;
                        dataSource.Status = values.Status;
                        if (dataSource.Data != null)
                            dataSource.Data.Clear();
                        return;
                    }

                    List<BaseDataValue<float>> floatValues = measurementData.MeasurementContainer.GetMeasurementValues<float>(paramToExtract);
                    List<PQZDateTime> timeStamps = measurementData.DataTimeStamps;
                    // values.Status is OK at this point, so an empty value list sets both statuses
                    // to OK while the series is cleared.
                    if (floatValues == null || floatValues.Count == 0)
                    {
                        xyDS.Status = values.Status;
                        dataSource.Status = values.Status;
                        if (dataSource.Data != null)
                            dataSource.Data.Clear();
                        return;
                    }

                    List<Point> points = new List<Point>();
                    // The loop makes one point per timestamp and reads floatValues by the same
                    // index, so floatValues must hold at least as many entries as DataTimeStamps.
                    // Null, infinite or flagged values become NaN points, which keeps positions
                    // aligned with the timestamps. The point status is None either way.
                    for (int i = 0; i < timeStamps.Count; i++)
                    {
                        if (floatValues[i] == null || float.IsInfinity(floatValues[i].Value) || floatValues[i].Status == DataValueStatus.Flagged)
                            points.Add(new Point(float.NaN, DataValueStatus.None));
                        else
                            points.Add(new Point(floatValues[i].Value, DataValueStatus.None));
                    }

                    // The axis's Data is used as a SeriesData, and AssignData replaces its points.
                    SeriesData sData = dataSource.Data as SeriesData;
                    sData.AssignData(points);
                    // A nominal of 0 or NaN leaves the series' previous nominal in place.
                    if (values.MeasurementParameter.Nominal.HasValue)
                    {
                        if (values.MeasurementParameter.Nominal.Value != 0)
                        {
                            if (!float.IsNaN(values.MeasurementParameter.Nominal.Value))
                                sData.Nominal = values.MeasurementParameter.Nominal.Value;
                        }
                    }

                    // Only the axis status is set to OK here; the pair's status is left as it was.
                    dataSource.Status = PQZStatus.OK;
                }
            }
        }

        /// <summary>
        /// Spreads a batch of component results over every XY pair of a scatter chart, and then
        /// over its filter series. A component result with a non-OK status sets that status on
        /// every XY pair, and on whichever axes use that component. A result whose configuration is
        /// not measurement data marks the matching axes NO_DATA. Otherwise both axes are updated,
        /// and each one acts only if it belongs to the component.
        /// </summary>
        public static void UpdateScetterParameterDataSource(IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>> compDataList, ScatterParametersChartDataSource scatterParametersChartDataSource)
        {
            foreach (var tempCompData in compDataList)
            {
                // The as cast yields null when Configuration holds another type or is null. That
                // case is handled per pair below.
                ComponentMeasurementParametersData data = tempCompData.Configuration as ComponentMeasurementParametersData;
                foreach (var xyDS in scatterParametersChartDataSource.XYDataSourceList)
                {
                    // The pair status is set for every pair, including pairs whose axes belong to
                    // other components. Only the axes whose component matches get the status
                    // themselves.
                    if (tempCompData.Status != PQZStatus.OK)
                    {
                        xyDS.Status = tempCompData.Status;
                        if (tempCompData.Key == xyDS.XDataSource.ComponentID)
                        {
                            xyDS.XDataSource.Status = tempCompData.Status;
                        }

                        if (tempCompData.Key == xyDS.YDataSource.ComponentID)
                        {
                            xyDS.YDataSource.Status = tempCompData.Status;
                        }

                        continue;
                    }

                    if (data == null)
                    {
                        // if data is null it means that the query for meserment parameters didn't return for the component therefore the status of its data sources is no data
                        if (tempCompData.Key == xyDS.XDataSource.ComponentID)
                        {
                            xyDS.XDataSource.Status = PQZStatus.NO_DATA;
                        }

                        if (tempCompData.Key == xyDS.YDataSource.ComponentID)
                        {
                            xyDS.YDataSource.Status = PQZStatus.NO_DATA;
                        }

                        continue;
                    }

                    // Source is passed for both axes, so power factor parameters are looked up
                    // under their swapped group.
                    UpdateXorYDataSource(tempCompData.Key, data, xyDS, xyDS.XDataSource, PowerFactorDisplayModeEnum.Source);
                    UpdateXorYDataSource(tempCompData.Key, data, xyDS, xyDS.YDataSource, PowerFactorDisplayModeEnum.Source);
                }

                // The filter update runs once per component result, outside the pair loop.
                // UpdateFilterDataSource ignores results for other components and results with
                // null data.
                if (scatterParametersChartDataSource.FilterParamSource != null && scatterParametersChartDataSource.FilterParamSource.Parameter != null)
                {
                    UpdateFilterDataSource(tempCompData.Key, data, scatterParametersChartDataSource);
                }
            }
        }

        /// <summary>
        /// Fills the filter series from one component's values. It acts only when data is present,
        /// the component is the filter's component and the parameter is found. A non-OK status or
        /// an empty value list returns without touching the filter's status. Points are built the
        /// same way as for the axes.
        /// </summary>
        private static void UpdateFilterDataSource(Guid compID, ComponentMeasurementParametersData measurementData, ScatterParametersChartDataSource scatterParametersChartDataSource)
        {
            if (measurementData != null && compID == scatterParametersChartDataSource.FilterParamSource.CompID)
            {
                MeasurementParameterBase paramToExtract = scatterParametersChartDataSource.FilterParamSource.Parameter.Parameter;
                MeasurementParameterAndValues values;
                if (measurementData.MeasurementContainer != null && measurementData.MeasurementContainer.TryGetValue(paramToExtract, out values))
                {
                    // Here a failed status leaves any earlier filter points and status unchanged,
                    // whereas the axis update clears its series.
                    if (values.Status != PQZStatus.OK)
                        return;


                    List<BaseDataValue<float>> floatValues = measurementData.MeasurementContainer.GetMeasurementValues<float>(paramToExtract);
                    List<PQZDateTime> timeStamps = measurementData.DataTimeStamps;

                    if (floatValues == null || floatValues.Count == 0)
                        return;

                    List<Point> points = new List<Point>();
                    for (int i = 0; i < timeStamps.Count; i++)
                    {
                        if (floatValues[i] == null || float.IsInfinity(floatValues[i].Value) || floatValues[i].Status == DataValueStatus.Flagged)
                            points.Add(new Point(float.NaN, DataValueStatus.None));
                        else
                            points.Add(new Point(floatValues[i].Value, DataValueStatus.None));
                    }

                    // The filter data source is created here, with an empty SeriesData, the first
                    // time filter values arrive.
                    if (scatterParametersChartDataSource.FilterDataSourceList == null)
                    {
                        scatterParametersChartDataSource.FilterDataSourceList = new MeasurementParameterDataSource(scatterParametersChartDataSource.FilterParamSource.Parameter);
                        scatterParametersChartDataSource.FilterDataSourceList.Data = new SeriesData();

                    }


                    SeriesData sData = scatterParametersChartDataSource.FilterDataSourceList.Data as SeriesData;
                    sData.AssignData(points);
                    if (values.MeasurementParameter.Nominal.HasValue)
                    {
                        if (values.MeasurementParameter.Nominal.Value != 0)
                        {
                            if (!float.IsNaN(values.MeasurementParameter.Nominal.Value))
                                sData.Nominal = values.MeasurementParameter.Nominal.Value;
                        }
                    }

                    scatterParametersChartDataSource.FilterDataSourceList.Status = PQZStatus.OK;
                }
            }
        }

        /// <summary>
        /// Builds one statistics request for each server that has components on the chart, covering
        /// the parent view's start and end time. For each component with a parameter container,
        /// every data source whose Data is StatisticsData becomes a statistics parameter. Each such
        /// component gets one GetStatisticsRecord carrying the chart's range count, percentages,
        /// calculation type, mode and flags. The record is added even when the component has no
        /// statistics parameters.
        /// </summary>
        public static List<Tuple<string, FENROBEXRequest>> CreateGetChartStatisticsDataRequestList(StatisticsChartDataSource chartDataSource, IEnumerable<Tuple<string, Guid>> serversAndSessions, PowerFactorDisplayModeEnum powerFactorDisplay)
        {
            PQZDateTime startTime = chartDataSource.ParentViewDataSource.StartTime;
            PQZDateTime endTime = chartDataSource.ParentViewDataSource.EndTime;

            List<Tuple<string, FENROBEXRequest>> requestList = new List<Tuple<string, FENROBEXRequest>>();

            foreach (var item in serversAndSessions)
            {
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), item.Item2);

                HashSet<Guid> componentsIDs;
                if (chartDataSource.TryGetServerComponents(item.Item1, out componentsIDs))
                {
                    foreach (Guid compID in componentsIDs)
                    {
                        ComponentParametersContainer parametersContainer;
                        if (chartDataSource.TryGetParameterContainer(compID, out parametersContainer))
                        {
                            List<StatisticsMeasurementParameter> statisticsParameters = new List<StatisticsMeasurementParameter>();
                            foreach (var dataSource in parametersContainer.GetParameterDataSourceList())
                            {
                                StatisticsData sData = dataSource.Data as StatisticsData;
                                if (sData != null)
                                {
                                    MeasurementParameterBase paramToExtract = dataSource.Parameter;
                                    // Source mode swaps power factor parameters to their source
                                    // group before requesting them. Other modes request the
                                    // parameter as stored.
                                    if (powerFactorDisplay == PowerFactorDisplayModeEnum.Source)
                                        paramToExtract = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(paramToExtract);
                                    
                                    // Chart-level limits win over series limits. MinRange 5 with a
                                    // series LowRange of 0 requests from 5, while a null MinRange
                                    // falls back to 0.
                                    StatisticsMeasurementParameter statisticsParam = new StatisticsMeasurementParameter(paramToExtract,
                                        chartDataSource.MinRange ?? sData.LowRange, chartDataSource.MaxRange ?? sData.HighRange);
                                    statisticsParameters.Add(statisticsParam);
                                }
                            }

                            GetStatisticsRecord statisticsRecord = new GetStatisticsRecord(compID, startTime, endTime, statisticsParameters,
                                chartDataSource.NumOfRanges, chartDataSource.PercentageLow, chartDataSource.PercentageHigh, chartDataSource.CalculationType, chartDataSource.Mode,
                                chartDataSource.AutoDetectRange, chartDataSource.AutoRoundRange, chartDataSource.IncludeFlaggedData);
                            ((FENROBEXRecordsContainer)request).AddRecord(statisticsRecord);
                        }
                    }

                    // The request is added once the server has components, even if none of them
                    // had a parameter container and the request holds no records.
                    requestList.Add(new Tuple<string, FENROBEXRequest>(item.Item1, request));
                }
            }

            return requestList;
        }

        /// <summary>
        /// Turns one response record into a statistics list and a status. A null record gives a
        /// null list with OK, and an ErrorRecord gives a null list with its own status. A
        /// StatisticsRecord gives a copied list with OK. Any other record type gives
        /// UNKNOWN_RECORD_TYPE.
        /// </summary>
        public static FENROBEXResultStatusPair<List<StatisticsParameterValue>> ParseStatisticsRecordResponse(FENROBEXRecordBase resRecord)
        {
            PQZStatus status = PQZStatus.OK;
            List<StatisticsParameterValue> list = null;
            if (resRecord == null)
            {
                // A null record is reported as OK with no list, so a caller must check the list as
                // well as the status.
                return new FENROBEXResultStatusPair<List<StatisticsParameterValue>>(list, status);
            }

            if (resRecord is ErrorRecord)
            {
                status = (resRecord as ErrorRecord).Status;
            }
            else if (resRecord is StatisticsRecord)
            {
                StatisticsRecord statisticsRecord = resRecord as StatisticsRecord;
                status = PQZStatus.OK;
                list = new List<StatisticsParameterValue>(statisticsRecord.StatisticsValues);
            }
            else
            {
                status = PQZStatus.UNKNOWN_RECORD_TYPE;
            }

            return new FENROBEXResultStatusPair<List<StatisticsParameterValue>>(list, status);
        }

        /// <summary>
        /// Fills a phasor series from per-timestamp pairs in which element 0 is the angle and
        /// element 1 the magnitude. A series that is not SeriesData is left alone, with no status
        /// change. A missing container, a missing parameter or empty values give NO_DATA, and a
        /// non-OK parameter status is copied; each of these cases clears the series with
        /// AssignData(null). Otherwise the magnitude and angle series, of equal length, are
        /// assigned together.
        /// </summary>
        public static void SetPhasorData(ComponentMeasurementParametersData measurementData, MeasurementParameterDataSource paramDataSource)
        {
            //Extract data from values
            List<Point> pointsAngle = new List<Point>();
            List<Point> pointsMagnitude = new List<Point>();

            SeriesData sData = paramDataSource.Data as SeriesData;
            if (sData == null)
            {
                return;
            }

            if (measurementData.MeasurementContainer == null)
            {
                paramDataSource.Status = PQZStatus.NO_DATA;
                sData.AssignData(null);
                return;
            }

            MeasurementParameterAndValues values;
            if (!measurementData.MeasurementContainer.TryGetValue(paramDataSource.Parameter, out values))
            {
                paramDataSource.Status = PQZStatus.NO_DATA;
                sData.AssignData(null);
                return;
            }

            if (values.Status != PQZStatus.OK)
            {
                paramDataSource.Status = values.Status;
                sData.AssignData(null);
                return;
            }

            List<BaseDataValue<ListValuesContainer<float>>> listValues = measurementData.MeasurementContainer.GetMeasurementValues<ListValuesContainer<float>>(paramDataSource.Parameter);
            List<PQZDateTime> timeStamps = measurementData.DataTimeStamps;
            if (listValues == null || listValues.Count == 0)
            {
                paramDataSource.Status = PQZStatus.NO_DATA;
                sData.AssignData(null);
                return;
            }

            // Indexing follows the timestamps, so listValues must have at least as many entries.
            // An entry that is null, flagged, holds infinity, or does not have exactly two
            // elements becomes a NaN pair, which keeps both series aligned.
            for (int i = 0; i < timeStamps.Count; i++)
            {
                if (listValues[i] == null || listValues[i].Value.Count != 2 || float.IsInfinity(listValues[i].Value.ElementAt(0)) || float.IsInfinity(listValues[i].Value.ElementAt(1)) || listValues[i].Status == DataValueStatus.Flagged)
                {
                    pointsAngle.Add(new Point(float.NaN, DataValueStatus.None));
                    pointsMagnitude.Add(new Point(float.NaN, DataValueStatus.None));
                }
                else
                {
                    pointsMagnitude.Add(new Point(listValues[i].Value.ElementAt(1), DataValueStatus.None));
                    pointsAngle.Add(new Point(listValues[i].Value.ElementAt(0), DataValueStatus.None));
                }
            }

            // Status is set before the nominal and data. It is OK here, since non-OK statuses
            // returned earlier.
            paramDataSource.Status = values.Status;

            if (values.MeasurementParameter.Nominal.HasValue)
            {
                if (values.MeasurementParameter.Nominal.Value != 0)
                {
                    if (!float.IsNaN(values.MeasurementParameter.Nominal.Value))
                        sData.Nominal = values.MeasurementParameter.Nominal.Value;
                }
            }

            // Magnitudes go first and angles second, in the order AssignData receives them.
            sData.AssignData(pointsMagnitude, pointsAngle);
        }

        /// <summary>
        /// Turns one response record into an events container, a total event count and a status. A
        /// null record gives null data with OK, and an ErrorRecord gives its own status. An
        /// EventsRecord gives its own status, together with its container and NumberOfEntireEvents.
        /// Any other type gives UNKNOWN_RECORD_TYPE.
        /// </summary>
        public static FENROBEXResultStatusPair<Tuple<EventsContainer, uint>> ParseEventsRecordResponse(FENROBEXRecordBase resRecord)
        {
            PQZStatus status = PQZStatus.OK;
            Tuple<EventsContainer, uint> data = null;
            if (resRecord == null)
            {
                return new FENROBEXResultStatusPair<Tuple<EventsContainer, uint>>(data, status);
            }

            if (resRecord is ErrorRecord)
            {
                status = (resRecord as ErrorRecord).Status;
            }
            else if (resRecord is EventsRecord)
            {
                EventsRecord eventRecord = resRecord as EventsRecord;
                status = eventRecord.Status;
                // NumberOfEntireEvents travels beside the container as the tuple's second item.
                data = new Tuple<EventsContainer, uint>(eventRecord.GetEventsContainer(), eventRecord.NumberOfEntireEvents);
            }
            else
            {
                status = PQZStatus.UNKNOWN_RECORD_TYPE;
            }

            return new FENROBEXResultStatusPair<Tuple<EventsContainer, uint>>(data, status);
        }

        /// <summary>
        /// Decides, from class membership and the SCADA flag, whether an event belongs to the
        /// current mode. No object ID gives false, and an object missing from supportedByComp gives
        /// true. If the object's set contains the event class, only events flagged as
        /// SCADA-generated pass. If it does not, SCADA-generated events are dropped and all others
        /// pass, including those with no flag. For example, with IsGeneratedByScada null, a class
        /// in the set returns false and a class outside it returns true.
        /// </summary>
        public static bool IsEventBelongsForCurrentCalcMode(EventBase e, Guid? objectID, Dictionary<Guid, HashSet<uint>> supportedByComp)
        {
            if (objectID.HasValue)
            {
                HashSet<uint> supportedByObj;
                if (supportedByComp.TryGetValue(objectID.Value, out supportedByObj))
                {
                    if (supportedByObj.Contains((uint)e.Class))
                    {
                        if (e.IsGeneratedByScada.HasValue)
                        {
                            if (e.IsGeneratedByScada.Value)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (e.IsGeneratedByScada.HasValue)
                        {
                            if (e.IsGeneratedByScada.Value)
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Five-argument variant. Events that are not PQEvent pass. A SCADA-generated event passes
        /// only when the object's entry in supportedByComp contains its ConfigurationID;
        /// objectID.Value is read directly on this path, which throws InvalidOperationException
        /// when objectID is null. For other events, no object ID gives false, and
        /// AfterUserCustomEvent passes. A class the server knows passes only if fetchedFromDevice
        /// lists it for the object; a class the server does not know passes.
        /// </summary>
        public static bool IsEventBelongsForCurrentCalcMode(EventBase e, Guid? objectID, Dictionary<Guid, HashSet<uint>> supportedByComp, Dictionary<Guid, HashSet<EventClass>> fetchedFromDevice, HashSet<EventClass> supportedByServerEventClasses)
        {
            PQEvent pqEvent = e as PQEvent;
            if (pqEvent == null)
                return true;

            if (e.IsGeneratedByScada.HasValue)
            {
                if (e.IsGeneratedByScada.Value)
                {

                    HashSet<uint> supportedByObj;
                    if (supportedByComp.TryGetValue(objectID.Value, out supportedByObj))
                    {
                        // The lookup key here is ConfigurationID, not Class. This matches the raw
                        // codes kept by the GetEventsTypesSupportedByComponent overload with out
                        // parameters.
                        if (supportedByObj.Contains((uint)pqEvent.ConfigurationID))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            if (objectID.HasValue)
            {
                if (e.Class == EventClass.AfterUserCustomEvent)
                    return true;

                // A class the server knows is accepted only if fetchedFromDevice records it for
                // this object. An object with no entry there rejects it.
                if (supportedByServerEventClasses.Contains(e.Class))
                {
                    HashSet<EventClass> fetchedFromDeviceClasses;
                    if (fetchedFromDevice.TryGetValue(objectID.Value, out fetchedFromDeviceClasses))
                    {
                        return fetchedFromDeviceClasses.Contains(e.Class);
                    }

                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the class filter for an events chart. Event charts add code ranges for each
        /// enabled flag, and the flags combine. Unipede asks for dips, swells and interruptions,
        /// IEEE1366 for interruptions, and other chart types fall through to the scatter settings.
        /// Chart type is checked first, so scatter settings are ignored for these three types. The
        /// result is one group holding one class filter.
        /// </summary>
        public static FiltersGroupContainer CreateEventsFilterContainer(EventsChartDataSource chartDataSource)
        {
            ClassFilter filter = new ClassFilter();

            if (chartDataSource.ChartType == ChartDisplayType.Event)
            {
                if (chartDataSource.GetPQEvents)
                {
                    // The PQ-events range is split: the first part ends at 30989 and the second
                    // starts at 30991. The two named classes are added on top of these ranges.
                    filter.AddMinMaxValues(30000, 30989);
                    filter.AddMinMaxValues(30991, 30999);
                    filter.AddSingleValue(EventClass.AfterUserCustomEvent);
                    filter.AddSingleValue(EventClass.MaxOrAverageValues);
                }
                if (chartDataSource.GetSystemEvents)
                {
                    filter.AddMinMaxValues(0, 22999);
                    filter.AddMinMaxValues(24000, 27999);
                }
                if (chartDataSource.GetIOEvents)
                {
                    filter.AddMinMaxValues(31000, 32999);
                }
                if (chartDataSource.GetCustomEvents)
                {
                    filter.AddMinMaxValues(40000, 42000);
                }
            }
            else if (chartDataSource.ChartType == ChartDisplayType.Unipede)
            {
                filter.AddSingleValue(EventClass.EVENT_CLASSIFICATION_DIP);
                filter.AddSingleValue(EventClass.EVENT_CLASSIFICATION_SWELL);
                filter.AddSingleValue(EventClass.EVENT_CLASSIFICATION_INTERRUPTION);
            }
            else if (chartDataSource.ChartType == ChartDisplayType.IEEE1366)
            {
                filter.AddSingleValue(EventClass.EVENT_CLASSIFICATION_INTERRUPTION);
            }
            else if (chartDataSource.ScatterEventsChartSettings != null)
            {
                // Only CBEMA, NRS, ITIC, IEEE1668, SEMI and CUSTOM are listed here. The AS61000
                // types reach default and leave the filter empty.
                switch (chartDataSource.ScatterEventsChartSettings.ScatterEventChartType)
                {
                    case ScatterEventChartTypeEnum.CBEMA:
                    case ScatterEventChartTypeEnum.NRS:
                    case ScatterEventChartTypeEnum.ITIC:
                        filter.AddSingleValue(EventClass.EVENT_CLASSIFICATION_DIP);
                        filter.AddSingleValue(EventClass.EVENT_CLASSIFICATION_SWELL);
                        filter.AddSingleValue(EventClass.EVENT_CLASSIFICATION_INTERRUPTION);
                        break;
                    case ScatterEventChartTypeEnum.IEEE1668:
                    case ScatterEventChartTypeEnum.SEMI_F47_0706:
                        filter.AddSingleValue(EventClass.EVENT_CLASSIFICATION_DIP);
                        break;

                    case ScatterEventChartTypeEnum.CUSTOM:
                        if (chartDataSource.ScatterEventsChartSettings.CustomScatterEventsClasses != null)
                        {
                            foreach (EventClass cM in (chartDataSource.ScatterEventsChartSettings.CustomScatterEventsClasses))
                            {
                                filter.AddSingleValue(cM);
                            }
                        }
                        break;

                    default:
                        break;
                }
            }


            FiltersGroupContainer filters = new FiltersGroupContainer();
            FiltersGroup filterGropu = new FiltersGroup();
            filterGropu.AddFilter(filter);
            filters.AddFilterGroup(filterGropu);
            return filters;
        }

        /// <summary>
        /// Widens the event's time span by the same margin on both sides. A zero-length event gets
        /// one minute. An event shorter than 30 s gets a margin equal to its length, but at least
        /// 200 ms, and a longer event gets half its length. For example, a 50 ms event gets 200 ms
        /// each side, a 450 ms window. A 10 s event gets a 30 s window, and a 2 min event a 4 min
        /// window.
        /// </summary>
        public static void CalculateEventViewStartTimeAndEndTime(EventDataSource eventDataSource, out PQZDateTime startTime, out PQZDateTime endTime)
        {
            PQZTimeSpan extraTimeToEventStart;

            var eventDuration = eventDataSource.Event.EndTime - eventDataSource.Event.StartTime;
            // Zero length is tested on the raw tick count, so only an exact zero takes the
            // one-minute branch.
            if (eventDuration.TicksTelroLor == 0)
            {
                extraTimeToEventStart = PQZTimeSpan.FromMinutes(1);
            }
            else
            {
                if (eventDuration < PQZTimeSpan.FromMinutes(0.5))
                {
                    if (eventDuration < PQZTimeSpan.FromMilliseconds(200))
                    {
                        // Raising eventDuration changes only the margin; the event's own start and
                        // end are untouched.
                        eventDuration = PQZTimeSpan.FromMilliseconds(200);
                    }
                    extraTimeToEventStart = eventDuration;
                }
                else
                {
                    // Half the duration is computed in ticks with integer division, so an odd tick
                    // count rounds down.
                    extraTimeToEventStart = PQZTimeSpan.FromPQZTicks(eventDuration.TicksTelroLor / 2);
                }
            }

            startTime = eventDataSource.Event.StartTime - extraTimeToEventStart;
            endTime = eventDataSource.Event.EndTime + extraTimeToEventStart;
        }

        /// <summary>
        /// Builds a GetEventsRecord for one component with a single filter group that holds a class
        /// filter and a feeder filter. start and end are only read for their tick values. The
        /// record uses 2000 as its count and MaximumEvents as its limit type, and comp.Item2 is
        /// used as the component ID.
        /// </summary>
        public static GetEventsRecord CreateEventRecord(ref PQZDateTime start, ref PQZDateTime end, HashSet<EventClass> filter, Tuple<string, Guid> comp, SystemElectricalMap em)
        {
            var container = new FiltersGroupContainer();

            var group = new FiltersGroup();
            var classFilter = new ClassFilter();
            foreach (var item in filter)
            {
                classFilter.AddSingleValue(item);
            }
            group.AddFilter(classFilter);

            // Every feeder the map reports goes into one feeder filter, placed in the same group
            // as the class filter.
            var feederFilter = new FeederFilter();
            foreach (var item in em.GetAvailableFeeders())
            {
                feederFilter.AddFeeder(item);
            }
            group.AddFilter(feederFilter);
            container.AddFilterGroup(group);

            return new GetEventsRecord(comp.Item2, start.TicksTelroLor, end.TicksTelroLor, EventRequestTypeEnum.FilterByAllGroups, (uint)2000, LimitTypeEnum.MaximumEvents, SegmentationTypeEnum.ByFENROBEXStandards, container);
        }

        /// <summary>
        /// Reads configuration records into a map from component ID to supported event classes.
        /// Records without an object ID carry the server's code-and-name table, parsed into
        /// code-to-class pairs. Records with an object ID carry that component's list of codes.
        /// After all records are read, each component's codes are translated through the table, and
        /// codes with no entry are dropped. For example, a component listing codes 5 and 7, where
        /// only 5 is in the table, ends with just the class for 5.
        /// </summary>
        public static Dictionary<Guid, HashSet<uint>> GetEventsTypesSupportedByComponent(List<FENROBEXRecordBase> records)
        {
            var eventsTypesSupportedByComponent = new Dictionary<Guid, HashSet<uint>>();
            var oldCodeNameToNewClass = new Dictionary<int, EventClass>();

            foreach (var item in records)
            {
                if (item is InstantConfigurationRecord)
                {
                    InstantConfigurationRecord tempRecord = item as InstantConfigurationRecord;
                    if (!tempRecord.ObjectID.HasValue)
                    {
                        ListValuesContainer<string> fullRawConfiguration;
                        if (tempRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_SUPPORTED_EVENTS_ID_AND_NAME, out fullRawConfiguration))
                        {
                            foreach (var tempCode in EventsDataUtility.ParseEventsCodeAndNames(fullRawConfiguration))
                            {
                                // A code repeated in the table keeps the class from its last
                                // occurrence.
                                oldCodeNameToNewClass[tempCode.Item1] = tempCode.Item3;
                            }
                        }
                    }
                    else
                    {
                        ListValuesContainer<uint> listOfEventsIDs;
                        if (tempRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEXEventsList, out listOfEventsIDs))
                        {
                            // A later record for the same component replaces the earlier list
                            // instead of merging with it.
                            eventsTypesSupportedByComponent[item.ObjectID.Value] = new HashSet<uint>(listOfEventsIDs);
                        }
                    }
                }
            }

            // The keys are copied with ToList so entries can be replaced while iterating.
            foreach (var key in eventsTypesSupportedByComponent.Keys.ToList())
            {
                var oldSupportedCodes = eventsTypesSupportedByComponent[key];
                var newSupportedClasses = new HashSet<uint>();
                foreach (var tempCode in oldSupportedCodes)
                {
                    EventClass temp;
                    if (oldCodeNameToNewClass.TryGetValue((int)tempCode, out temp))
                    {
                        newSupportedClasses.Add((uint)temp);
                    }
                }

                eventsTypesSupportedByComponent[key] = newSupportedClasses;
            }

            return eventsTypesSupportedByComponent;
        }

        /// <summary>
        /// Variant that also reports server-wide classes and per-component device-side classes, and
        /// returns each component's raw code list without translating it.
        /// allSuppotedByServerClasses gets every class in the server table. Codes whose fifth tuple
        /// item is true are collected. For each component, fetchedFromDevice gets the classes of
        /// collected codes that the component's own list does not contain. A component without a
        /// code list gets no fetchedFromDevice entry.
        /// </summary>
        public static Dictionary<Guid, HashSet<uint>> GetEventsTypesSupportedByComponent(List<FENROBEXRecordBase> records, out Dictionary<Guid, HashSet<EventClass>> fetchedFromDevice, out HashSet<EventClass> allSuppotedByServerClasses)
        {
            var eventsTypesSupportedByComponent = new Dictionary<Guid, HashSet<uint>>();
            var oldCodeNameToNewClass = new Dictionary<int, EventClass>();
            allSuppotedByServerClasses = new HashSet<EventClass>();
            HashSet<int> systemDevidedEvents = new HashSet<int>();
            fetchedFromDevice = new Dictionary<Guid, HashSet<EventClass>>();
            foreach (var item in records)
            {
                if (item is InstantConfigurationRecord)
                {
                    InstantConfigurationRecord tempRecord = item as InstantConfigurationRecord;
                    if (!tempRecord.ObjectID.HasValue)
                    {
                        ListValuesContainer<string> fullRawConfiguration;
                        if (tempRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_SUPPORTED_EVENTS_ID_AND_NAME, out fullRawConfiguration))
                        {
                            foreach (var tempCode in EventsDataUtility.ParseEventsCodeAndNames(fullRawConfiguration))
                            {
                                allSuppotedByServerClasses.Add(tempCode.Item3);
                                oldCodeNameToNewClass[tempCode.Item1] = tempCode.Item3;
                                if (tempCode.Item5)
                                {
                                    systemDevidedEvents.Add(tempCode.Item1);
                                }
                            }

                        }
                    }
                    else
                    {
                        ListValuesContainer<uint> listOfEventsIDs;
                        if (tempRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.FENROBEXEventsList, out listOfEventsIDs))
                        {
                            eventsTypesSupportedByComponent[item.ObjectID.Value] = new HashSet<uint>(listOfEventsIDs);
                        }
                    }
                }
            }

            foreach (var key in eventsTypesSupportedByComponent.Keys.ToList())
            {
                var oldSupportedCodes = eventsTypesSupportedByComponent[key];
                var supportedByDevice = new HashSet<EventClass>();
                // Example: with collected codes 10 and 11 and a component list of {10}, only 11 is
                // absent, so the class mapped from 11 is recorded for this component.
                foreach (var tempCode in systemDevidedEvents)
                {
                    EventClass newClass;
                    if (!oldSupportedCodes.Contains((uint)tempCode) && oldCodeNameToNewClass.TryGetValue(tempCode, out newClass))
                    {
                        supportedByDevice.Add(newClass);
                    }
                }

                fetchedFromDevice[key] = supportedByDevice;
            }

            return eventsTypesSupportedByComponent;
        }

        /// <summary>
        /// Returns an axis margin scaled to the span, max minus min: 10% below 100, 5% below 10000,
        /// otherwise 2.5%. Spans of 50, 1000 and 20000 give 5, 50 and 500. NaN or infinite limits
        /// give 0, as do min equal to float.MaxValue or max equal to float.MinValue. If min exceeds
        /// max, the negative span falls in the first band and the margin is negative.
        /// </summary>
        public static float CalculateMargin(float min, float max)
        {
            if (float.IsNaN(min) || float.IsNaN(max) || float.IsInfinity(min) || float.IsInfinity(max) ||
                min == float.MaxValue || max == float.MinValue)
                return 0;

            float delta = max - min;

            if (delta < 100)
                return delta * 0.1f;

            if (delta < 10000)
                return delta * 0.05f;

            return delta * 0.025f;
        }

        /// <summary>
        /// Wraps CommonChartUtils.CreateParameterLegendName and hides the calculation base when
        /// calcBase is UndefinedBase. Every other mode passes displayCalcBase through unchanged.
        /// </summary>
        public static string CreateParameterLegendName(ChartDataSourceBase chartDataSource, MeasurementParameterDataSource paramDS, bool displayComponentName = true,
                                                            bool displayPhase = true, bool displayCalcBase = true, bool displayQuantity = true, CalculationBaseMode calcBase = CalculationBaseMode.Auto)
        {
            if (calcBase == CalculationBaseMode.UndefinedBase)
            {
                displayCalcBase = false;
            }

            return CommonChartUtils.CreateParameterLegendName(chartDataSource, paramDS, displayComponentName,
                                                            displayPhase, displayCalcBase, displayQuantity);
        }

        /// <summary>
        /// Converts each point's Y, read as an angle in radians, into the requested form.
        /// From0ToTwoPiRadians copies Y. FromMinusPiToPiRadians subtracts 2π from values above π,
        /// so 4 becomes about -2.283. The degree modes multiply by about 57.2958, and
        /// FromMinus180ToPlus180Degrees then subtracts 360 above 180, so 270 becomes -90. Only one
        /// turn is removed, values below the range are left as they are, and NaN passes through. An
        /// unknown mode returns an empty list.
        /// </summary>
        public static List<float> GetAnglePoints(List<FENROBEX.CommonUI.Data.Point> points, AngleModeEnum angleMode)
        {
            List<float> radians = new List<float>();

            switch (angleMode)
            {
                case AngleModeEnum.From0ToTwoPiRadians:
                    foreach (var point in points)
                    {
                        radians.Add(point.Y);
                    }
                    break;
                case AngleModeEnum.FromMinusPiToPiRadians:
                    foreach (var point in points)
                    {
                        float temp = point.Y;
                        if (temp > Math.PI)
                        {
                            temp -= (float)(2 * Math.PI);
                        }
                        radians.Add(temp);
                    }
                    break;
                case AngleModeEnum.From0To360Degrees:
                    foreach (var point in points)
                    {
                        float temp = (float)(point.Y * RAD_TO_DEGREE_CONVERTER);

                        radians.Add(temp);
                    }
                    break;
                case AngleModeEnum.FromMinus180ToPlus180Degrees:
                    foreach (var point in points)
                    {
                        float temp = (float)(point.Y * RAD_TO_DEGREE_CONVERTER);
                        if (temp > 180)
                        {
                            temp -= 360;
                        }

                        radians.Add(temp);
                    }
                    break;
                default:
                    break;
            }

            return radians;
        }

        /// <summary>
        /// Maps event order to the server's limit type. OldestFirst gives MinimumEvents;
        /// NewestFirst and any other value give MaximumEvents.
        /// </summary>
        public static LimitTypeEnum ToLimitTypeEnum(EventsOrderType eventsOrderType)
        {
            switch (eventsOrderType)
            {
                case EventsOrderType.NewestFirst:
                    return LimitTypeEnum.MaximumEvents;
                case EventsOrderType.OldestFirst:
                    return LimitTypeEnum.MinimumEvents;
                default:
                    return LimitTypeEnum.MaximumEvents;
            }
        }

        #region Aggregation

        /// <summary>
        /// Merges PQ events into aggregated events using a time window of the given length; a zero
        /// duration switches to the overload without a window. Non-PQ and SpecialScadaEventNoMask
        /// events are passed through first, then server and device events with neither feeders nor
        /// networks. The rest are grouped by component, class, configuration (server events only)
        /// and feeder text. Each group is split into single- and multi-phase current and voltage
        /// subsets, which merge separately. An event with both current and voltage phases feeds one
        /// aggregate in each kind.
        /// </summary>
        public static IEnumerable<EventDataSource> AggregatePQEvents(IEnumerable<EventDataSource> eventDSList, PQZTimeSpan duration)
        {
            if (duration.Equals(PQZTimeSpan.Zero))
                return AggregatePQEvents(eventDSList);

            List<EventDataSource> result = new List<EventDataSource>();

            // Server events carry the server's GeneratedBy text or a true SCADA flag; device
            // events have neither. SpecialScadaEventNoMask is excluded from both and travels with
            // the non-PQ events.
            IEnumerable<EventDataSource> serverEventsDS = eventDSList.Where(eDS => eDS.GetEventType() == EventType.PQ
                && (eDS.Event.GeneratedBy == GENERATED_BY_PQ_SERVER || (eDS.Event.IsGeneratedByScada.HasValue && eDS.Event.IsGeneratedByScada.Value))
                && eDS.Event.Class != EventClass.SpecialScadaEventNoMask);

            IEnumerable<EventDataSource> deviceEventsDS = eventDSList.Where(eDS => eDS.GetEventType() == EventType.PQ
                && eDS.Event.GeneratedBy != GENERATED_BY_PQ_SERVER
                && (!eDS.Event.IsGeneratedByScada.HasValue || !eDS.Event.IsGeneratedByScada.Value)
                && eDS.Event.Class != EventClass.SpecialScadaEventNoMask);

            IEnumerable<EventDataSource> nonPQEventsDS = eventDSList.Where(eDS => eDS.GetEventType() != EventType.PQ || eDS.Event.Class == EventClass.SpecialScadaEventNoMask);
            result.AddRange(nonPQEventsDS);

            // PQ-type events are cast to PQEvent here. Events with no feeders and no networks
            // cannot be grouped by feeder and are returned as they are.
            var serverEventsWithoutFeeders = serverEventsDS.Where(eDS => ((PQEvent)eDS.Event).Feeders.Count == 0 && ((PQEvent)eDS.Event).Networks.Count == 0);
            if (serverEventsWithoutFeeders.Count() > 0)
            {
                result.AddRange(serverEventsWithoutFeeders);
                serverEventsDS = serverEventsDS.ToList().Where(eDS => ((PQEvent)eDS.Event).Feeders.Count != 0 || ((PQEvent)eDS.Event).Networks.Count != 0);
            }

            var deviceEventsWithoutFeeders = deviceEventsDS.Where(eDS => ((PQEvent)eDS.Event).Feeders.Count == 0 && ((PQEvent)eDS.Event).Networks.Count == 0);
            if (deviceEventsWithoutFeeders.Count() > 0)
            {
                result.AddRange(deviceEventsWithoutFeeders);
                deviceEventsDS = deviceEventsDS.ToList().Where(eDS => ((PQEvent)eDS.Event).Feeders.Count != 0 || ((PQEvent)eDS.Event).Networks.Count != 0);
            }

            // With nothing left to merge, only the passed-through events are returned.
            if ((serverEventsDS == null || serverEventsDS.Count() == 0) && (deviceEventsDS == null || deviceEventsDS.Count() == 0))
                return result;

            if (serverEventsDS != null && serverEventsDS.Count() > 0)
            {
                // The server URL is taken from the component's first event, and every aggregate of
                // that component gets this URL.
                foreach (var compGroup in serverEventsDS.GroupBy(eDS => eDS.ComponentID))
                {
                    string serverURL = compGroup.First().ServerURL;
                    IEnumerable<PQEvent> compEvents = compGroup.Select(eDS => eDS.Event as PQEvent);
                    // An exception inside one component's grouping is caught and ignored.
                    // Aggregates already added for that component stay in result, and the loop
                    // moves on to the next component.
                    try
                    {
                        foreach (var classGroup in compEvents.GroupBy(ev => ev.Class))
                        {
                            // Server events are also split by ConfigurationID, so events of one
                            // class from different configurations stay in separate aggregates.
                            // Device events skip this level.
                            foreach (var configurationGroup in classGroup.GroupBy(ev => ev.ConfigurationID))
                            {
                                foreach (var feederGroup in configurationGroup.GroupBy(ev => ev.FeedersToString()))
                                {
                                    // IsSinglePhase is judged on the first listed phase only. The
                                    // single-phase subset is then removed from the phase-bearing
                                    // events with Except to form the multi-phase subset.
                                    var currentEvents = feederGroup.Where(ev => ev.CurrentPhases.NamePhases.Count != 0);
                                    var singlePhaseCurrentEvents = currentEvents.Where(ev => FENROBEX.Data.Common.Utils.IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                    // The last argument false marks current phases and true marks
                                    // voltage phases. It decides which phase field of the
                                    // aggregated event is filled.
                                    AggregateEventsOrOperator(duration, result, compGroup, serverURL, classGroup, feederGroup, singlePhaseCurrentEvents, false);
                                    var multiPhaseCurrentEvents = currentEvents.Except(singlePhaseCurrentEvents);
                                    AggregateEventsOrOperator(duration, result, compGroup, serverURL, classGroup, feederGroup, multiPhaseCurrentEvents, false);

                                    var voltageEvents = feederGroup.Where(ev => ev.VoltagePhases.NamePhases.Count != 0);
                                    var singlePhaseVoltageEvents = voltageEvents.Where(ev => FENROBEX.Data.Common.Utils.IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                    AggregateEventsOrOperator(duration, result, compGroup, serverURL, classGroup, feederGroup, singlePhaseVoltageEvents, true);
                                    var multiPhaseVoltageEvents = voltageEvents.Except(singlePhaseVoltageEvents);
                                    AggregateEventsOrOperator(duration, result, compGroup, serverURL, classGroup, feederGroup, multiPhaseVoltageEvents, true);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Device events follow the same steps, without the ConfigurationID grouping level.
            if (deviceEventsDS != null && deviceEventsDS.Count() > 0)
            {
                foreach (var compGroup in deviceEventsDS.GroupBy(eDS => eDS.ComponentID))
                {
                    string serverURL = compGroup.First().ServerURL;
                    IEnumerable<PQEvent> compEvents = compGroup.Select(eDS => eDS.Event as PQEvent);
                    try
                    {
                        foreach (var classGroup in compEvents.GroupBy(ev => ev.Class))
                        {
                            foreach (var feederGroup in classGroup.GroupBy(ev => ev.FeedersToString()))
                            {
                                var currentEvents = feederGroup.Where(ev => ev.CurrentPhases.NamePhases.Count != 0);
                                var singlePhaseCurrentEvents = currentEvents.Where(ev => FENROBEX.Data.Common.Utils.IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                AggregateEventsOrOperator(duration, result, compGroup, serverURL, classGroup, feederGroup, singlePhaseCurrentEvents, false);
                                var multiPhaseCurrentEvents = currentEvents.Except(singlePhaseCurrentEvents);
                                AggregateEventsOrOperator(duration, result, compGroup, serverURL, classGroup, feederGroup, multiPhaseCurrentEvents, false);

                                var voltageEvents = feederGroup.Where(ev => ev.VoltagePhases.NamePhases.Count != 0);
                                var singlePhaseVoltageEvents = voltageEvents.Where(ev => FENROBEX.Data.Common.Utils.IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                AggregateEventsOrOperator(duration, result, compGroup, serverURL, classGroup, feederGroup, singlePhaseVoltageEvents, true);
                                var multiPhaseVoltageEvents = voltageEvents.Except(singlePhaseVoltageEvents);
                                AggregateEventsOrOperator(duration, result, compGroup, serverURL, classGroup, feederGroup, multiPhaseVoltageEvents, true);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Window-less aggregation with the same split into server, device and non-PQ events,
        /// except that multi-phase events are passed through instead of merged. Remaining events
        /// merge when a start falls on or before the running end time. The output order is:
        /// feederless server events, feederless device events, multi-phase device events,
        /// multi-phase server events, non-PQ events, and then either the narrowed input list or the
        /// aggregates.
        /// </summary>
        private static IEnumerable<EventDataSource> AggregatePQEvents(IEnumerable<EventDataSource> eventDSList)
        {
            List<EventDataSource> result = new List<EventDataSource>();
            if (eventDSList == null || eventDSList.Count() == 0)
                return result;

            IEnumerable<EventDataSource> serverEventsDS = eventDSList.Where(eDS => eDS.GetEventType() == EventType.PQ
                && (eDS.Event.GeneratedBy == GENERATED_BY_PQ_SERVER || (eDS.Event.IsGeneratedByScada.HasValue && eDS.Event.IsGeneratedByScada.Value))
                && eDS.Event.Class != EventClass.SpecialScadaEventNoMask);

            IEnumerable<EventDataSource> deviceEventsDS = eventDSList.Where(eDS => eDS.GetEventType() == EventType.PQ
                && eDS.Event.GeneratedBy != GENERATED_BY_PQ_SERVER
                && (!eDS.Event.IsGeneratedByScada.HasValue || !eDS.Event.IsGeneratedByScada.Value)
                && eDS.Event.Class != EventClass.SpecialScadaEventNoMask);

            IEnumerable<EventDataSource> nonPQEventsDS = eventDSList.Where(eDS => eDS.GetEventType() != EventType.PQ || eDS.Event.Class == EventClass.SpecialScadaEventNoMask);

            // eventDSList is narrowed to PQ events other than SpecialScadaEventNoMask. It is used
            // only when nothing is left to aggregate, and then it is appended as it stands.
            eventDSList = eventDSList.Where(p => p.Event.Class != EventClass.SpecialScadaEventNoMask);
            eventDSList = eventDSList.Where(p => !nonPQEventsDS.Contains(p));

            var serverEventsWithoutFeeders = serverEventsDS.Where(eDS => ((PQEvent)eDS.Event).Feeders.Count == 0 && ((PQEvent)eDS.Event).Networks.Count == 0);
            if (serverEventsWithoutFeeders.Count() > 0)
            {
                result.AddRange(serverEventsWithoutFeeders);
                serverEventsDS = serverEventsDS.ToList().Where(eDS => ((PQEvent)eDS.Event).Feeders.Count != 0 || ((PQEvent)eDS.Event).Networks.Count != 0);
            }

            var deviceEventsWithoutFeeders = deviceEventsDS.Where(eDS => ((PQEvent)eDS.Event).Feeders.Count == 0 && ((PQEvent)eDS.Event).Networks.Count == 0);
            if (deviceEventsWithoutFeeders.Count() > 0)
            {
                result.AddRange(deviceEventsWithoutFeeders);
                deviceEventsDS = deviceEventsDS.ToList().Where(eDS => ((PQEvent)eDS.Event).Feeders.Count != 0 || ((PQEvent)eDS.Event).Networks.Count != 0);
            }

            // The two tests differ. A server event with one voltage and one current phase sums to
            // 2 and is passed through. A device event with the same phases has no single count
            // above 1, so it stays for merging.
            var multiPhaseDeviceEvents = deviceEventsDS.Where(eDS => ((PQEvent)eDS.Event).VoltagePhases.NamePhases.Count > 1 || ((PQEvent)eDS.Event).CurrentPhases.NamePhases.Count > 1);
            if (multiPhaseDeviceEvents.Count() > 0)
            {
                result.AddRange(multiPhaseDeviceEvents);
                // The narrowed list keeps PQ events with exactly one voltage phase or exactly one
                // current phase.
                eventDSList = eventDSList.Where(eDS => eDS.GetEventType() == EventType.PQ
                    && (((PQEvent)eDS.Event).VoltagePhases.NamePhases.Count == 1 || ((PQEvent)eDS.Event).CurrentPhases.NamePhases.Count == 1));
                deviceEventsDS = deviceEventsDS.Where(eDS => ((PQEvent)eDS.Event).VoltagePhases.NamePhases.Count == 1 || ((PQEvent)eDS.Event).CurrentPhases.NamePhases.Count == 1);
            }

            var multiPhaseServerEvents = serverEventsDS.Where(eDS => ((PQEvent)eDS.Event).VoltagePhases.NamePhases.Count + ((PQEvent)eDS.Event).CurrentPhases.NamePhases.Count > 1);
            if (multiPhaseServerEvents.Count() > 0)
            {
                result.AddRange(multiPhaseServerEvents);
                serverEventsDS = serverEventsDS.Where(eDS => ((PQEvent)eDS.Event).VoltagePhases.NamePhases.Count + ((PQEvent)eDS.Event).CurrentPhases.NamePhases.Count <= 1);
            }

            // Non-PQ events are added here, after the passed-through PQ events, so in this
            // overload they come later in the output than in the windowed one.
            result.AddRange(nonPQEventsDS);

            if ((serverEventsDS == null || serverEventsDS.Count() == 0) && (deviceEventsDS == null || deviceEventsDS.Count() == 0))
            {
                result.AddRange(eventDSList);
                return result;
            }

            if (serverEventsDS != null && serverEventsDS.Count() > 0)
            {
                foreach (var compGroup in serverEventsDS.GroupBy(eDS => eDS.ComponentID))
                {
                    string serverURL = compGroup.First().ServerURL;
                    IEnumerable<PQEvent> compEvents = compGroup.Select(eDS => eDS.Event as PQEvent);
                    try
                    {
                        foreach (var classGroup in compEvents.GroupBy(ev => ev.Class))
                        {
                            foreach (var configurationGroup in classGroup.GroupBy(ev => ev.ConfigurationID))
                            {
                                foreach (var feederGroup in configurationGroup.GroupBy(ev => ev.FeedersToString()))
                                {
                                    var currentEvents = feederGroup.Where(ev => ev.CurrentPhases.NamePhases.Count != 0);
                                    var singlePhaseCurrentEvents = currentEvents.Where(ev => FENROBEX.Data.Common.Utils.IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                    // This call uses the overload without a duration, which merges
                                    // by overlap between a group's start and the running end time.
                                    AggregateEventsOrOperator(result, compGroup, serverURL, classGroup, feederGroup, singlePhaseCurrentEvents, false);
                                    var multiPhaseCurrentEvents = currentEvents.Except(singlePhaseCurrentEvents);
                                    AggregateEventsOrOperator(result, compGroup, serverURL, classGroup, feederGroup, multiPhaseCurrentEvents, false);

                                    var voltageEvents = feederGroup.Where(ev => ev.VoltagePhases.NamePhases.Count != 0);
                                    var singlePhaseVoltageEvents = voltageEvents.Where(ev => FENROBEX.Data.Common.Utils.IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                    AggregateEventsOrOperator(result, compGroup, serverURL, classGroup, feederGroup, singlePhaseVoltageEvents, true);
                                    var multiPhaseVoltageEvents = voltageEvents.Except(singlePhaseVoltageEvents);
                                    AggregateEventsOrOperator(result, compGroup, serverURL, classGroup, feederGroup, multiPhaseVoltageEvents, true);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            if (deviceEventsDS != null && deviceEventsDS.Count() > 0)
            {
                foreach (var compGroup in deviceEventsDS.GroupBy(eDS => eDS.ComponentID))
                {
                    string serverURL = compGroup.First().ServerURL;
                    IEnumerable<PQEvent> compEvents = compGroup.Select(eDS => eDS.Event as PQEvent);
                    try
                    {
                        foreach (var classGroup in compEvents.GroupBy(ev => ev.Class))
                        {
                            foreach (var feederGroup in classGroup.GroupBy(ev => ev.FeedersToString()))
                            {
                                var currentEvents = feederGroup.Where(ev => ev.CurrentPhases.NamePhases.Count != 0);
                                var singlePhaseCurrentEvents = currentEvents.Where(ev => FENROBEX.Data.Common.Utils.IsSinglePhase(ev.CurrentPhases.NamePhases.First()));
                                AggregateEventsOrOperator(result, compGroup, serverURL, classGroup, feederGroup, singlePhaseCurrentEvents, false);
                                var multiPhaseCurrentEvents = currentEvents.Except(singlePhaseCurrentEvents);
                                AggregateEventsOrOperator(result, compGroup, serverURL, classGroup, feederGroup, multiPhaseCurrentEvents, false);

                                var voltageEvents = feederGroup.Where(ev => ev.VoltagePhases.NamePhases.Count != 0);
                                var singlePhaseVoltageEvents = voltageEvents.Where(ev => FENROBEX.Data.Common.Utils.IsSinglePhase(ev.VoltagePhases.NamePhases.First()));
                                AggregateEventsOrOperator(result, compGroup, serverURL, classGroup, feederGroup, singlePhaseVoltageEvents, true);
                                var multiPhaseVoltageEvents = voltageEvents.Except(singlePhaseVoltageEvents);
                                AggregateEventsOrOperator(result, compGroup, serverURL, classGroup, feederGroup, multiPhaseVoltageEvents, true);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Merges one subset of events without a window. Events are grouped by exact start time in
        /// ascending order, and each group's values are combined. A group then seeds the first
        /// aggregate, starts a new one when its start lies after the running end time, or merges
        /// into the current one. Dips keep the lowest deviation and value, other classes the
        /// highest, and severity keeps the highest. A group or aggregate ending at MinValue never
        /// triggers a close, so the next group merges into it.
        /// </summary>
        private static void AggregateEventsOrOperator(List<EventDataSource> result, IGrouping<Guid, EventDataSource> compGroup, string serverURL, IGrouping<EventClass, PQEvent> classGroup,
            IGrouping<string, PQEvent> feederGroup, IEnumerable<PQEvent> phasesEvents, bool isVoltagePhases)
        {
            // Example for dips: groups start at 0 ms (ending 100 ms, deviation -30), at 50 ms
            // (ending 200 ms, deviation -50) and at 300 ms. The second starts before 100 ms and
            // merges, giving end 200 ms and deviation -50. The third starts after 200 ms, so the
            // first aggregate closes and a new one begins.
            var startTimeGroups = phasesEvents.GroupBy(ev => ev.StartTime).OrderBy(g => g.Key);

            bool searchForMaxValue = true;
            if (classGroup.Key == EventClass.EVENT_CLASSIFICATION_DIP)
                searchForMaxValue = false;

            float deviation, value;
            int severity = int.MinValue;
            string attachments = string.Empty;
            string additionalData = string.Empty;
            string lastAdditionalData = string.Empty;
            long eventID = 0;
            bool isMasked = true;
            if (searchForMaxValue)
            {
                deviation = float.MinValue;
                value = float.MinValue;
            }
            else
            {
                deviation = float.MaxValue;
                value = float.MaxValue;
            }

            PQZDateTime startTime = PQZDateTime.MaxValue;
            PQZDateTime endTime = PQZDateTime.MinValue;
            HashSet<long> systemIndexSet = null;
            HashSet<EventsPhasesEnum> phases = new HashSet<EventsPhasesEnum>();
            HashSet<int> channels = new HashSet<int>();
            HashSet<uint> networks = new HashSet<uint>();
            float activateThreshold = 0;
            string description = string.Empty;

            float currDeviation, currValue;
            int currSeverity = int.MinValue;
            if (searchForMaxValue)
            {
                currDeviation = float.MinValue;
                currValue = float.MinValue;
            }
            else
            {
                currDeviation = float.MaxValue;
                currValue = float.MaxValue;
            }

            PQZDateTime currStartTime = PQZDateTime.MaxValue;
            // currEndTime starts at MaxValue to mean no end seen yet. MinValue is a distinct
            // state, meaning an event reported MinValue as its end.
            PQZDateTime currEndTime = PQZDateTime.MaxValue;
            HashSet<EventsPhasesEnum> currPhases = new HashSet<EventsPhasesEnum>();
            HashSet<long> currSystemIndexSet = new HashSet<long>();
            HashSet<int> currChannels = new HashSet<int>();
            HashSet<uint> currNetworks = new HashSet<uint>();
            float currActivateThreshold = 0;
            string currDescription = string.Empty;
            string currAttachments = string.Empty;
            string generatedBy = string.Empty;
            bool currIsMasked = true;
            long currSystemIndex = 0;

            foreach (var startTimeGroup in startTimeGroups)
            {
                // Every event in a group shares the key, so the group's start is set once.
                if (currStartTime == PQZDateTime.MaxValue)
                    currStartTime = startTimeGroup.Key;

                foreach (var ev in startTimeGroup)
                {
                    // generatedBy holds the value of the last event processed. When a later group
                    // triggers a close, that group's events have already set it.
                    generatedBy = ev.GeneratedBy;
                    if (!ev.IsMask)
                        currIsMasked = false;

                    if (searchForMaxValue)
                    {
                        // The first event of a group, or a NaN running deviation, takes the
                        // deviation unconditionally. The activate threshold follows whichever
                        // event supplied the deviation.
                        if (ev.Deviation > currDeviation || currDeviation == float.MinValue || float.IsNaN(currDeviation))
                        {
                            currDeviation = ev.Deviation;
                            currActivateThreshold = ev.ActivateThreshold;
                        }

                        if (ev.Value > currValue)
                            currValue = ev.Value;
                    }
                    else
                    {
                        if (ev.Deviation < currDeviation || currDeviation == float.MaxValue || float.IsNaN(currDeviation))
                        {
                            currDeviation = ev.Deviation;
                            currActivateThreshold = ev.ActivateThreshold;
                        }

                        if (ev.Value < currValue)
                            currValue = ev.Value;
                    }

                    if (ev.Severity > currSeverity)
                        currSeverity = ev.Severity;

                    // Attachments are joined with commas. A non-empty text is skipped only when it
                    // equals the whole accumulated string.
                    if (!string.IsNullOrEmpty(ev.Attachments) && currAttachments != ev.Attachments)
                    {
                        if (!string.IsNullOrEmpty(currAttachments))
                            currAttachments += ",";

                        currAttachments += ev.Attachments;
                    }

                    // Only events explicitly flagged as not SCADA-generated contribute additional
                    // data. lastAdditionalData keeps the latest of them across the subset, and the
                    // final close uses it.
                    if (ev.IsGeneratedByScada.HasValue && !ev.IsGeneratedByScada.Value && !string.IsNullOrEmpty(ev.AdditionalData))
                    {
                        additionalData = additionalData + ev.AdditionalData + " ";
                        lastAdditionalData = ev.AdditionalData;
                    }

                    // End time within a group: the first event sets it, and any event ending at
                    // MinValue forces MinValue, which later events do not change. Otherwise the
                    // later end wins.
                    if (currEndTime == PQZDateTime.MaxValue)
                        currEndTime = ev.EndTime;
                    else if (ev.EndTime == PQZDateTime.MinValue)
                        currEndTime = PQZDateTime.MinValue;
                    else if (currEndTime != PQZDateTime.MinValue && currEndTime < ev.EndTime)
                        currEndTime = ev.EndTime;

                    currDescription = ev.Description;
                    currSystemIndex = ev.SystemIndex;
                    // currSystemIndex ends as the last event's index and becomes the aggregate's
                    // event ID, while the set keeps every index.
                    currSystemIndexSet.Add(currSystemIndex);

                    // Only the phase kind this subset was split on is collected.
                    if (isVoltagePhases)
                    {
                        foreach (EventsPhasesEnum tempPhase in ev.VoltagePhases.NamePhases)
                        {
                            currPhases.Add(tempPhase);
                        }
                    }
                    else
                    {
                        foreach (EventsPhasesEnum tempPhase in ev.CurrentPhases.NamePhases)
                        {
                            currPhases.Add(tempPhase);
                        }
                    }

                    foreach (var tempNetwork in ev.Networks)
                    {
                        currNetworks.Add(tempNetwork);
                    }

                    foreach (var tempChannel in ev.Channels)
                    {
                        currChannels.Add(tempChannel);
                    }
                }

                // startTime still at MaxValue means no aggregate is open, so this group seeds one.
                if (startTime == PQZDateTime.MaxValue)
                {
                    deviation = currDeviation;
                    value = currValue;
                    // The aggregate takes over the group's set objects, and fresh sets are
                    // allocated below, so the next group cannot write into the aggregate's sets.
                    phases = currPhases;
                    severity = currSeverity;
                    startTime = currStartTime;
                    endTime = currEndTime;
                    channels = currChannels;
                    networks = currNetworks;
                    activateThreshold = currActivateThreshold;
                    description = currDescription;
                    attachments = currAttachments;
                    isMasked = currIsMasked;
                    eventID = currSystemIndex;
                    systemIndexSet = currSystemIndexSet;

                    if (searchForMaxValue)
                    {
                        currDeviation = float.MinValue;
                        currValue = float.MinValue;
                    }
                    else
                    {
                        currDeviation = float.MaxValue;
                        currValue = float.MaxValue;
                    }

                    currPhases = new HashSet<EventsPhasesEnum>();
                    currSystemIndexSet = new HashSet<long>();
                    currSeverity = int.MinValue;
                    currStartTime = PQZDateTime.MaxValue;
                    currEndTime = PQZDateTime.MaxValue;
                    currChannels = new HashSet<int>();
                    currNetworks = new HashSet<uint>();
                    currActivateThreshold = 0;
                    currAttachments = string.Empty;
                    currIsMasked = true;
                    additionalData = string.Empty;
                }
                else if (currEndTime != PQZDateTime.MinValue && endTime != PQZDateTime.MinValue && currStartTime > endTime)
                {
                    // The group starts after the aggregate's end and neither end is MinValue, so
                    // the aggregate closes and this group seeds the next one. The accumulated
                    // additionalData, not lastAdditionalData, is passed here.
                    CloseAggregateEvent(result, compGroup, serverURL, classGroup, feederGroup, isVoltagePhases, searchForMaxValue, deviation, value, severity, attachments, additionalData,
                        eventID, isMasked, startTime, endTime, systemIndexSet, phases, channels, networks, activateThreshold, description, generatedBy);

                    deviation = currDeviation;
                    value = currValue;
                    phases = currPhases;
                    severity = currSeverity;
                    startTime = currStartTime;
                    endTime = currEndTime;
                    channels = currChannels;
                    networks = currNetworks;
                    activateThreshold = currActivateThreshold;
                    attachments = currAttachments;
                    isMasked = currIsMasked;
                    eventID = currSystemIndex;
                    systemIndexSet = currSystemIndexSet;

                    if (searchForMaxValue)
                    {
                        currDeviation = float.MinValue;
                        currValue = float.MinValue;
                    }
                    else
                    {
                        currDeviation = float.MaxValue;
                        currValue = float.MaxValue;
                    }

                    currPhases = new HashSet<EventsPhasesEnum>();
                    currSystemIndexSet = new HashSet<long>();
                    currSeverity = int.MinValue;
                    currStartTime = PQZDateTime.MaxValue;
                    currEndTime = PQZDateTime.MaxValue;
                    currChannels = new HashSet<int>();
                    currNetworks = new HashSet<uint>();
                    currActivateThreshold = 0;
                    currAttachments = string.Empty;
                    currIsMasked = true;
                    additionalData = string.Empty;
                }
                else
                {
                    // Overlapping group: its extremes, severity, end time, mask flag, phases,
                    // channels, networks, attachments and indices are folded into the open
                    // aggregate.
                    if (searchForMaxValue)
                    {
                        if (currDeviation > deviation)
                        {
                            deviation = currDeviation;
                            activateThreshold = currActivateThreshold;
                        }

                        if (currValue > value)
                            value = currValue;
                    }
                    else
                    {
                        if (currDeviation < deviation)
                        {
                            deviation = currDeviation;
                            activateThreshold = currActivateThreshold;
                        }

                        if (currValue < value)
                            value = currValue;
                    }

                    if (currSeverity > severity)
                        severity = currSeverity;

                    // A group ending at MinValue sets the aggregate's end to MinValue. An
                    // aggregate already at MinValue takes the group's real end, because MinValue
                    // is less than any other time.
                    if (endTime == PQZDateTime.MaxValue)
                        endTime = currEndTime;
                    else if (currEndTime == PQZDateTime.MinValue)
                        endTime = PQZDateTime.MinValue;
                    else if (currEndTime != PQZDateTime.MinValue && endTime < currEndTime)
                        endTime = currEndTime;

                    if (!currIsMasked)
                        isMasked = false;

                    foreach (EventsPhasesEnum tempPhase in currPhases)
                    {
                        phases.Add(tempPhase);
                    }

                    foreach (var tempChannel in currChannels)
                    {
                        channels.Add(tempChannel);
                    }

                    foreach (var tempNetwork in currNetworks)
                    {
                        networks.Add(tempNetwork);
                    }

                    // Attachments from separate groups are concatenated without a comma.
                    attachments += currAttachments;
                    systemIndexSet.UnionWith(currSystemIndexSet);

                    if (searchForMaxValue)
                    {
                        currDeviation = float.MinValue;
                        currValue = float.MinValue;
                    }
                    else
                    {
                        currDeviation = float.MaxValue;
                        currValue = float.MaxValue;
                    }

                    currPhases = new HashSet<EventsPhasesEnum>();
                    currSystemIndexSet = new HashSet<long>();
                    currChannels = new HashSet<int>();
                    currSeverity = int.MinValue;
                    currStartTime = PQZDateTime.MaxValue;
                    currEndTime = PQZDateTime.MaxValue;
                    currActivateThreshold = 0;
                    currAttachments = string.Empty;
                    currIsMasked = true;
                    additionalData = string.Empty;
                }
            }

            // startTime stays MaxValue only when the subset was empty, so an empty subset adds
            // nothing.
            if (startTime != PQZDateTime.MaxValue)
            {
                CloseAggregateEvent(result, compGroup, serverURL, classGroup, feederGroup, isVoltagePhases, searchForMaxValue, deviation, value, severity, attachments, lastAdditionalData,
                    eventID, isMasked, startTime, endTime, systemIndexSet, phases, channels, networks, activateThreshold, description, generatedBy);
            }
        }

        /// <summary>
        /// Merges one subset of events with a sliding window. An aggregate opened at start S runs
        /// until the later of S plus duration and its end time. Each start-time group beginning
        /// before that point merges and may push the point further through its end time. A group
        /// beginning at or after it closes the aggregate and opens a new one. Dips keep the lowest
        /// deviation and value, other classes the highest.
        /// </summary>
        private static void AggregateEventsOrOperator(PQZTimeSpan duration, List<EventDataSource> result, IGrouping<Guid, EventDataSource> compGroup, string serverURL, IGrouping<EventClass, PQEvent> classGroup,
            IGrouping<string, PQEvent> feederGroup, IEnumerable<PQEvent> phasesEvents, bool isVoltagePhases)
        {
            // Example with a 1 s window: groups start at 0 s (ending 0.2 s), at 0.8 s (ending 1.5
            // s) and at 1.6 s. The window ends at 1 s. The second group merges and moves the
            // window end to 1.5 s. The third starts after that, so it opens a second aggregate.
            var startTimeGroups = phasesEvents.GroupBy(ev => ev.StartTime).OrderBy(g => g.Key);
            int groupsCount = startTimeGroups.Count();

            bool searchForMaxValue = true;
            if (classGroup.Key == EventClass.EVENT_CLASSIFICATION_DIP)
                searchForMaxValue = false;

            float deviation = float.MinValue;
            float value = float.MinValue;
            int severity = int.MinValue;
            string attachments = string.Empty;
            string additionalData = string.Empty;
            long eventID = 0;
            bool isMasked = true;
            PQZDateTime startTime = PQZDateTime.MaxValue;
            PQZDateTime endTime = PQZDateTime.MinValue;
            HashSet<long> systemIndexSet = null;
            HashSet<EventsPhasesEnum> phases = null;
            HashSet<int> channels = null;
            HashSet<uint> networks = null;
            float activateThreshold = 0;
            string description = string.Empty;

            float currDeviation, currValue, currActivateThreshold;
            int currSeverity;
            PQZDateTime currEndTime;
            HashSet<EventsPhasesEnum> currPhases;
            HashSet<long> currSystemIndexSet;
            HashSet<int> currChannels;
            HashSet<uint> currNetworks;
            string currDescription, currAttachments, currAdditionalData;
            bool currIsMasked;
            long currSystemIndex;
            string generatedBy = string.Empty;
            PQZDateTime aggregationEndTime = PQZDateTime.MaxValue;

            if (groupsCount > 0)
            {
                // The first group seeds the aggregate with the combined values
                // UpdateAggregatedCurrGroupValues returns for it.
                var firstGroup = startTimeGroups.ElementAt(0);
                UpdateAggregatedCurrGroupValues(firstGroup, isVoltagePhases, searchForMaxValue, out currDeviation, out currValue, out currSeverity, out currEndTime, out currPhases,
                    out currSystemIndexSet, out currChannels, out currNetworks, out currActivateThreshold, out currDescription, out currAttachments, out currAdditionalData, out currIsMasked, out currSystemIndex);

                startTime = firstGroup.Key;
                generatedBy = firstGroup.First().GeneratedBy;
                deviation = currDeviation;
                value = currValue;
                phases = currPhases;
                severity = currSeverity;
                endTime = currEndTime;
                channels = currChannels;
                networks = currNetworks;
                activateThreshold = currActivateThreshold;
                description = currDescription;
                attachments = currAttachments;
                additionalData = currAdditionalData;
                isMasked = currIsMasked;
                eventID = currSystemIndex;
                systemIndexSet = currSystemIndexSet;

                aggregationEndTime = startTime + duration;
                // Keeping the later of the two means an end time of MinValue cannot shorten the
                // window below start plus duration.
                aggregationEndTime = aggregationEndTime > endTime ? aggregationEndTime : endTime;
            }

            for (int groupIndex = 1; groupIndex < groupsCount; groupIndex++)
            {
                var startTimeGroup = startTimeGroups.ElementAt(groupIndex);
                PQZDateTime groupStartTime = startTimeGroup.Key;
                UpdateAggregatedCurrGroupValues(startTimeGroup, isVoltagePhases, searchForMaxValue, out currDeviation, out currValue, out currSeverity, out currEndTime, out currPhases,
                    out currSystemIndexSet, out currChannels, out currNetworks, out currActivateThreshold, out currDescription, out currAttachments, out currAdditionalData, out currIsMasked, out currSystemIndex);

                // A group starting exactly at the window end does not merge.
                if (groupStartTime < aggregationEndTime)
                {
                    UpdateAggregatedValues(searchForMaxValue, ref deviation, ref value, ref severity, ref attachments, ref additionalData, ref isMasked, ref endTime, systemIndexSet, phases, channels, networks,
                        ref activateThreshold, currDeviation, currValue, currSeverity, currEndTime, currPhases, currSystemIndexSet, currChannels, currNetworks, currActivateThreshold,
                        currAttachments, currAdditionalData, currIsMasked);
                    aggregationEndTime = aggregationEndTime > endTime ? aggregationEndTime : endTime;
                }
                else
                {
                    CloseAggregateEvent(result, compGroup, serverURL, classGroup, feederGroup, isVoltagePhases, searchForMaxValue, deviation, value, severity, attachments, additionalData,
                        eventID, isMasked, startTime, endTime, systemIndexSet, phases, channels, networks, activateThreshold, description, generatedBy);

                    // The new aggregate takes its start from this group and its generatedBy from
                    // the group's first event. All its other values, description included, come
                    // from this group.
                    startTime = groupStartTime;
                    generatedBy = startTimeGroup.First().GeneratedBy;
                    deviation = currDeviation;
                    value = currValue;
                    phases = currPhases;
                    severity = currSeverity;
                    endTime = currEndTime;
                    channels = currChannels;
                    networks = currNetworks;
                    activateThreshold = currActivateThreshold;
                    description = currDescription;
                    attachments = currAttachments;
                    additionalData = currAdditionalData;
                    isMasked = currIsMasked;
                    eventID = currSystemIndex;
                    systemIndexSet = currSystemIndexSet;

                    aggregationEndTime = startTime + duration;
                    aggregationEndTime = aggregationEndTime > endTime ? aggregationEndTime : endTime;
                }
            }

            // aggregationEndTime stays MaxValue only when there were no groups, so an empty subset
            // closes nothing.
            if (aggregationEndTime != PQZDateTime.MaxValue)
            {
                CloseAggregateEvent(result, compGroup, serverURL, classGroup, feederGroup, isVoltagePhases, searchForMaxValue, deviation, value, severity, attachments, additionalData,
                    eventID, isMasked, startTime, endTime, systemIndexSet, phases, channels, networks, activateThreshold, description, generatedBy);
            }
        }

        /// <summary>
        /// Merges one subset into fixed, back-to-back periods of length duration, starting at
        /// startTimePeriod and stopping before endTimePeriod. All start-time groups whose start
        /// falls in one period merge into one aggregate for that period. Groups that start before
        /// startTimePeriod are stepped over and never used. Example: periods from 0 to 3 s with a 1
        /// s duration and groups at 0.2, 0.7 and 2.5 s give one aggregate for 0.2 and 0.7, nothing
        /// for 1 to 2 s, and one for 2.5 s.
        /// </summary>
        private static void AggregateEventsOrOperator(PQZDateTime startTimePeriod, PQZDateTime endTimePeriod, PQZTimeSpan duration, List<EventDataSource> result, IGrouping<Guid, EventDataSource> compGroup,
            string serverURL, IGrouping<EventClass, PQEvent> classGroup, IGrouping<string, PQEvent> feederGroup, IEnumerable<PQEvent> phasesEvents, bool isVoltagePhases)
        {
            var startTimeGroups = phasesEvents.GroupBy(ev => ev.StartTime).OrderBy(g => g.Key);
            int groupsCount = startTimeGroups.Count();

            bool searchForMaxValue = true;
            if (classGroup.Key == EventClass.EVENT_CLASSIFICATION_DIP)
                searchForMaxValue = false;

            float deviation = float.MinValue;
            float value = float.MinValue;
            int severity = int.MinValue;
            string attachments = string.Empty;
            string additionalData = string.Empty;
            long eventID = 0;
            bool isMasked = true;
            PQZDateTime startTime = PQZDateTime.MaxValue;
            PQZDateTime endTime = PQZDateTime.MinValue;
            HashSet<long> systemIndexSet = null;
            HashSet<EventsPhasesEnum> phases = null;
            HashSet<int> channels = null;
            HashSet<uint> networks = null;
            float activateThreshold = 0;
            string description = string.Empty;

            float currDeviation, currValue, currActivateThreshold;
            int currSeverity;
            PQZDateTime currEndTime;
            HashSet<EventsPhasesEnum> currPhases;
            HashSet<long> currSystemIndexSet;
            HashSet<int> currChannels;
            HashSet<uint> currNetworks;
            string currDescription, currAttachments, currAdditionalData;
            bool currIsMasked;
            long currSystemIndex;
            string generatedBy = string.Empty;

            int groupIndex = 0;
            PQZDateTime periodStart = startTimePeriod;
            // The loop ends when periods reach endTimePeriod, or earlier, after an empty period,
            // once every group has been consumed.
            while (periodStart < endTimePeriod)
            {
                PQZDateTime periodEnd = periodStart + duration;
                startTime = PQZDateTime.MaxValue;

                // groupIndex carries over between periods, so each group is read once. The break
                // leaves it pointing at the first group of a later period.
                for (; groupIndex < groupsCount; groupIndex++)
                {
                    var startTimeGroup = startTimeGroups.ElementAt(groupIndex);
                    PQZDateTime groupStartTime = startTimeGroup.Key;
                    if (periodEnd <= groupStartTime)
                        break;

                    // A group before the current period's start can only be one that starts
                    // earlier than startTimePeriod. Such groups fall through and are skipped.
                    if (periodStart <= groupStartTime)
                    {
                        UpdateAggregatedCurrGroupValues(startTimeGroup, isVoltagePhases, searchForMaxValue, out currDeviation, out currValue, out currSeverity, out currEndTime, out currPhases,
                            out currSystemIndexSet, out currChannels, out currNetworks, out currActivateThreshold, out currDescription, out currAttachments, out currAdditionalData, out currIsMasked, out currSystemIndex);

                        if (startTime == PQZDateTime.MaxValue)
                        {
                            startTime = groupStartTime;
                            generatedBy = startTimeGroup.First().GeneratedBy;
                            deviation = currDeviation;
                            value = currValue;
                            phases = currPhases;
                            severity = currSeverity;
                            endTime = currEndTime;
                            channels = currChannels;
                            networks = currNetworks;
                            activateThreshold = currActivateThreshold;
                            description = currDescription;
                            attachments = currAttachments;
                            additionalData = currAdditionalData;
                            isMasked = currIsMasked;
                            eventID = currSystemIndex;
                            systemIndexSet = currSystemIndexSet;
                        }
                        else
                        {
                            UpdateAggregatedValues(searchForMaxValue, ref deviation, ref value, ref severity, ref attachments, ref additionalData, ref isMasked, ref endTime, systemIndexSet, phases, channels, networks,
                                ref activateThreshold, currDeviation, currValue, currSeverity, currEndTime, currPhases, currSystemIndexSet, currChannels, currNetworks, currActivateThreshold,
                                currAttachments, currAdditionalData, currIsMasked);
                        }
                    }
                }

                // Each non-empty period produces one aggregate; startTime is reset at the top of
                // each period.
                if (startTime != PQZDateTime.MaxValue)
                {
                    CloseAggregateEvent(result, compGroup, serverURL, classGroup, feederGroup, isVoltagePhases, searchForMaxValue, deviation, value, severity, attachments, additionalData,
                        eventID, isMasked, startTime, endTime, systemIndexSet, phases, channels, networks, activateThreshold, description, generatedBy);
                }
                else if (groupIndex == groupsCount)
                {
                    break;
                }

                periodStart = periodEnd;
            }
        }

        /// <summary>
        /// Creates the aggregated PQEvent, wraps it in an EventDataSource and adds it to result.
        /// Duration is end minus start, or zero when the end is MinValue. Phases are sorted and go
        /// to the voltage or current field depending on isVoltagePhases, leaving the other field
        /// null. Channels and networks are passed as sorted lists. Feeders come from the feeder
        /// group's first event, class and component from the grouping keys, and the given system
        /// index set is attached.
        /// </summary>
        private static void CloseAggregateEvent(List<EventDataSource> result, IGrouping<Guid, EventDataSource> compGroup, string serverURL, IGrouping<EventClass, PQEvent> classGroup,
            IGrouping<string, PQEvent> feederGroup, bool isVoltagePhases, bool searchForMaxValue, float deviation, float value, int severity, string attachments, string additionalData,
            long eventID, bool isMasked, PQZDateTime startTime, PQZDateTime endTime, HashSet<long> systemIndexSet, HashSet<EventsPhasesEnum> phases, HashSet<int> channels,
            HashSet<uint> networks, float activateThreshold, string description, string generatedBy)
        {
            PQZTimeSpan duration = endTime == PQZDateTime.MinValue ? PQZTimeSpan.Zero : endTime - startTime;

            List<EventsPhasesEnum> sortedPhases = new List<EventsPhasesEnum>(phases);
            sortedPhases.Sort();
            phases = new HashSet<EventsPhasesEnum>(sortedPhases);

            EventPhases voltagePhases = null;
            EventPhases currentPhases = null;
            if (isVoltagePhases)
                voltagePhases = new EventPhases(phases);
            else
                currentPhases = new EventPhases(phases);

            List<int> sortedChannels = new List<int>(channels);
            sortedChannels.Sort();
            List<uint> sortedNetworks = new List<uint>(networks);
            sortedNetworks.Sort();

            // Severity is narrowed to byte. By the time an aggregate closes, it holds at least one
            // event's byte severity.
            PQEvent aggregatedEvent = new PQEvent(eventID, compGroup.Key, classGroup.Key, startTime, endTime, duration, 0, voltagePhases, value, 0, (byte)severity, deviation,
                sortedChannels, sortedNetworks, feederGroup.First().Feeders, additionalData, isMasked, 0, generatedBy, string.Empty, attachments, default(EventStatusEnum),
                currentPhases, activateThreshold, false, null);
            aggregatedEvent.Description = description;
            aggregatedEvent.SystemIndexSet = systemIndexSet;

            EventDataSource aggregatedEventDS = new EventDataSource(serverURL, compGroup.Key, aggregatedEvent, null, true);
            result.Add(aggregatedEventDS);
        }

        /// <summary>
        /// Folds one start-time group's combined values into the open aggregate. Scalars come back
        /// through ref parameters, and the aggregate's phase, channel, network and system index
        /// sets are changed in place. Dips keep the lower deviation and value, others the higher,
        /// and the activate threshold follows the chosen deviation; severity keeps the higher. A
        /// group ending at MinValue sets the end to MinValue. Otherwise the later end wins, which
        /// also replaces an end of MinValue.
        /// </summary>
        private static void UpdateAggregatedValues(bool searchForMaxValue, ref float deviation, ref float value, ref int severity, ref string attachments, ref string additionalData,
            ref bool isMasked, ref PQZDateTime endTime, HashSet<long> systemIndexSet, HashSet<EventsPhasesEnum> phases, HashSet<int> channels, HashSet<uint> networks, ref float activateThreshold,
            float currDeviation, float currValue, int currSeverity, PQZDateTime currEndTime,
             HashSet<EventsPhasesEnum> currPhases, HashSet<long> curSystemIndexSet, HashSet<int> currChannels, HashSet<uint> currNetworks, float currActivateThreshold,
            string currAttachemnts, string currAdditionalData, bool currIsMasked)
        {
            if (searchForMaxValue)
            {
                if (currDeviation > deviation)
                {
                    deviation = currDeviation;
                    activateThreshold = currActivateThreshold;
                }

                if (currValue > value)
                    value = currValue;
            }
            else
            {
                if (currDeviation < deviation)
                {
                    deviation = currDeviation;
                    activateThreshold = currActivateThreshold;
                }

                if (currValue < value)
                    value = currValue;
            }

            if (currSeverity > severity)
                severity = currSeverity;

            if (endTime == PQZDateTime.MaxValue)
                endTime = currEndTime;
            else if (currEndTime == PQZDateTime.MinValue)
                endTime = PQZDateTime.MinValue;
            else if (currEndTime != PQZDateTime.MinValue && endTime < currEndTime)
                endTime = currEndTime;

            if (!currIsMasked)
                isMasked = false;

            foreach (EventsPhasesEnum tempCurrPhase in currPhases)
            {
                phases.Add(tempCurrPhase);
            }

            foreach (var tempChannel in currChannels)
            {
                channels.Add(tempChannel);
            }

            foreach (var tempNetwork in currNetworks)
            {
                networks.Add(tempNetwork);
            }

            // Attachments are concatenated without a separator. additionalData gets the group's
            // text plus a space, even when that text is empty.
            attachments += currAttachemnts;
            additionalData += currAdditionalData + " ";
            systemIndexSet.UnionWith(curSystemIndexSet);
        }

        /// <summary>
        /// Compares two PQ events field by field: start, end, duration, severity, configuration ID,
        /// user tag, value, deviation, channels, networks, feeders and both phase sets.
        /// float.Equals treats two NaN values as equal, unlike ==. Channels are compared by count
        /// and membership. Networks and feeders are compared only by every item of A being in B,
        /// with no count check.
        /// </summary>
        private static bool IsEventsEquals(PQEvent eventA, PQEvent eventB)
        {
            PQZDateTime start = eventA.StartTime;
            if (!start.Equals(eventB.StartTime))
            {
                return false;
            }
            start = eventA.EndTime;
            if (!start.Equals(eventB.EndTime))
            {
                return false;
            }

            PQZTimeSpan duration = eventA.Duration;
            if (!duration.Equals(eventB.Duration))
            {
                return false;
            }

            byte severity = eventA.Severity;
            if (!severity.Equals(eventB.Severity))
            {
                return false;
            }
            int configurationID = eventA.ConfigurationID;
            if (!configurationID.Equals(eventB.ConfigurationID))
            {
                return false;
            }

            byte userTag = eventA.UserTag;
            if (!userTag.Equals(eventB.UserTag))
            {
                return false;
            }

            float deviation = eventA.Value;
            if (!deviation.Equals(eventB.Value))
            {
                return false;
            }

            deviation = eventA.Deviation;
            if (!deviation.Equals(eventB.Deviation))
            {
                return false;
            }

            if (eventA.Channels.Count != eventB.Channels.Count)
            {
                return false;
            }


            foreach (var channel in eventA.Channels)
            {
                if (!eventB.Channels.Contains(channel))
                    return false;
            }

            foreach (var network in eventA.Networks)
            {
                if (!eventB.Networks.Contains(network))
                    return false;
            }

            foreach (var feeder in eventA.Feeders)
            {
                if (!eventB.Feeders.Contains(feeder))
                    return false;
            }

            if (!eventA.VoltagePhases.Equals(eventB.VoltagePhases))
            {
                return false;
            }

            if (!eventA.CurrentPhases.Equals(eventB.CurrentPhases))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Swaps power factor parameters for their source-group twins in every mode except
        /// MeasuredOnLineFENROBEX. A null or empty input is returned as it is. Any other input
        /// returns a new list, so the caller's list is never changed.
        /// </summary>
        private static IEnumerable<MeasurementParameterBase> ChangePowerFactorParametersGroupIfNeeded(IEnumerable<MeasurementParameterBase> parameters, PowerFactorDisplayModeEnum powerFactorMode)
        {
            if (powerFactorMode == PowerFactorDisplayModeEnum.MeasuredOnLineFENROBEX)
                return parameters;

            if (parameters == null || parameters.Count() == 0)
                return parameters;

            List<MeasurementParameterBase> changedParameters = new List<MeasurementParameterBase>();
            foreach (var tempParam in parameters)
            {
                var resParamToExtract = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(tempParam);
                changedParameters.Add(resParamToExtract);
            }

            return changedParameters;
        }

        /// <summary>
        /// Combines all events sharing one start time into single values for the aggregation
        /// overloads that take a duration. It starts from neutral values and keeps the lowest
        /// deviation and value for dips, the highest otherwise, and the highest severity. Any event
        /// ending at MinValue makes the group's end MinValue. Attachments are concatenated without
        /// a separator. additionalData keeps the last non-empty text from an event flagged as not
        /// SCADA-generated. Description and system index come from the last event.
        /// </summary>
        private static void UpdateAggregatedCurrGroupValues(IEnumerable<PQEvent> startTimeGroup, bool isVoltagePhases, bool searchForMaxValue
            , out float currDeviation, out float currValue, out int currSeverity, out PQZDateTime currEndTime, out HashSet<EventsPhasesEnum> currPhases, out HashSet<long> curSystemIndexSet, out HashSet<int> currChannels,
            out HashSet<uint> currNetworks, out float currActivateThreshold, out string curDescription, out string currAttachemnts, out string currAdditionalData, out bool currIsMasked, out long curSystemIndex)
        {
            currPhases = new HashSet<EventsPhasesEnum>();
            curSystemIndexSet = new HashSet<long>();
            currChannels = new HashSet<int>();
            currNetworks = new HashSet<uint>();
            currSeverity = int.MinValue;
            currEndTime = PQZDateTime.MaxValue;
            currActivateThreshold = 0;
            currAttachemnts = string.Empty;
            currAdditionalData = string.Empty;
            currIsMasked = true;
            curDescription = null;
            curSystemIndex = 0;

            if (searchForMaxValue)
            {
                currDeviation = float.MinValue;
                currValue = float.MinValue;
            }
            else
            {
                currDeviation = float.MaxValue;
                currValue = float.MaxValue;
            }

            foreach (var ev in startTimeGroup)
            {
                if (!ev.IsMask)
                    currIsMasked = false;

                if (searchForMaxValue)
                {
                    // The first event, or a NaN running deviation, takes the deviation
                    // unconditionally, and the threshold goes with it.
                    if (ev.Deviation > currDeviation || currDeviation == float.MinValue || float.IsNaN(currDeviation))
                    {
                        currDeviation = ev.Deviation;
                        currActivateThreshold = ev.ActivateThreshold;
                    }

                    if (ev.Value > currValue)
                        currValue = ev.Value;
                }
                else
                {
                    if (ev.Deviation < currDeviation || currDeviation == float.MaxValue || float.IsNaN(currDeviation))
                    {
                        currDeviation = ev.Deviation;
                        currActivateThreshold = ev.ActivateThreshold;
                    }

                    if (ev.Value < currValue)
                        currValue = ev.Value;
                }

                if (ev.Severity > currSeverity)
                    currSeverity = ev.Severity;

                if (!string.IsNullOrEmpty(ev.Attachments))
                {
                    currAttachemnts += ev.Attachments;
                }

                if (ev.IsGeneratedByScada.HasValue && !ev.IsGeneratedByScada.Value && !string.IsNullOrEmpty(ev.AdditionalData))
                {
                    currAdditionalData = ev.AdditionalData;
                }

                if (currEndTime == PQZDateTime.MaxValue)
                    currEndTime = ev.EndTime;
                else if (ev.EndTime == PQZDateTime.MinValue)
                    currEndTime = PQZDateTime.MinValue;
                else if (currEndTime != PQZDateTime.MinValue && currEndTime < ev.EndTime)
                    currEndTime = ev.EndTime;
                curDescription = ev.Description;
                curSystemIndex = ev.SystemIndex;
                curSystemIndexSet.Add(curSystemIndex);
                // Phases are collected from both the voltage and the current lists, skipping a
                // null list. The caller's isVoltagePhases only decides which field they land in
                // when the aggregate is closed.
                if (ev.VoltagePhases.NamePhases != null)
                {
                    foreach (EventsPhasesEnum tempCurrPhase in ev.VoltagePhases.NamePhases)
                    {
                        currPhases.Add(tempCurrPhase);
                    }
                }

                if (ev.CurrentPhases.NamePhases != null)
                {
                    foreach (EventsPhasesEnum tempCurrPhase in ev.CurrentPhases.NamePhases)
                    {
                        currPhases.Add(tempCurrPhase);
                    }
                }

                foreach (var tempChannel in ev.Channels)
                {
                    currChannels.Add(tempChannel);
                }

                foreach (var tempNetwork in ev.Networks)
                {
                    currNetworks.Add(tempNetwork);
                }
            }
        }

        #endregion
    }
}
