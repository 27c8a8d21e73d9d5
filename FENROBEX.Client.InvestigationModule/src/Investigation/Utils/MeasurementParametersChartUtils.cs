/*
 * Builds the chart data sources behind investigation views from measurement parameters and stored
 * chart templates, and turns charts back into template codes. Template codes are expanded for one
 * feeder by replacing '*' with a channel, network, feeder or source number.
 * MeasurementParameterFactory then parses them into parameters with quantities, which are wrapped
 * as MeasurementParameterDataSource objects with descriptors from the SystemElectricalMap and
 * added to a chart data source whose concrete class follows the ChartDisplayType. Other paths
 * group ready-made data sources into one chart per group name and calculation base, choose one
 * quantity per group for PQDIF, and merge harmonic ranges into spectrum charts. Views for a file
 * type are assembled per feeder, and extra event views are built from events fetched through
 * IInvestigationService.
 */
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.CommonUI.Template;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using TelroLor;
using Microsoft.Practices.ServiceLocation;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Client.Investigation.Utils
{
    /// <summary>
    /// All members are static and the class keeps no mutable state of its own. Besides its
    /// arguments, it reads the workspace investigation settings, the parameters template manager,
    /// the service locator, the translation manager and Globals.GetWishedNumOfPoints.
    /// </summary>
    public static class MeasurementParametersChartUtils
    {
        #region Constants

        /// <summary>
        /// Each marker decides which number replaces '*' in a template code: CH takes channel
        /// numbers, NET the feeder's network number, FEEDER the feeder number and SRC the fixed
        /// source number 1. Matching uses string.Contains, so any code that merely contains these
        /// letters is treated as carrying that marker.
        /// </summary>
        private const string FEEDER_CAPTION = "FEEDER";
        private const string NETWORK_CAPTION = "NET";
        private const string SOURCE_CAPTION = "SRC";
        private const string CHANNEL_CAPTION = "CH";
        /// <summary>
        /// A code without STD_ is copied through expansion unchanged, in addition to any expansion
        /// it gets from a caption it happens to contain.
        /// </summary>
        private const string STD_CAPTION = "STD_";

        /// <summary>
        /// Event category tokens are written by ConvertChartDataSourceToListOfParametersKeys and
        /// read back by CreateEventDataSource. The read side tests exact, case-sensitive membership
        /// in a HashSet&lt;string&gt;, so the spelling must match on both sides.
        /// </summary>
        private const string EVENTS_SYSTEM = "SYSTEM";
        private const string EVENTS_PQ = "PQ";
        private const string EVENTS_IO = "IO";
        private const string EVENTS_CUSTOM = "CustomEvents";

        /// <summary>
        /// Members take consecutive values starting at 0, so each value is the member's position in
        /// this list.
        /// </summary>
        private enum ComtradeSupportedParametersEnum
        {
            STD_WAVE_BCYC_UV1N_FEEDER_ = 0,    //Voltage L1-N (Feeder_1)
            STD_WAVE_BCYC_UV2N_FEEDER_,        //Voltage L2-N (Feeder_1)
            STD_WAVE_BCYC_UV3N_FEEDER_,        //Voltage L3-N (Feeder_1)
            STD_WAVE_BCYC_UI1_FEEDER_,         //Current L1 (Feeder_1)
            STD_WAVE_BCYC_UI2_FEEDER_,         //Current L2 (Feeder_1)
            STD_WAVE_BCYC_UI3_FEEDER_,         //Current L3 (Feeder_1)
            STD_WAVE_BCYC_UV12_FEEDER_,        //Voltage L1-L2 (Feeder_1)
            STD_WAVE_BCYC_UV23_FEEDER_,        //Voltage L2-L3 (Feeder_1)
            STD_WAVE_BCYC_UV31_FEEDER_,        //Voltage L3-L1 (Feeder_1)
            STD_WAVE_BCYC_UI12_FEEDER_,        //Current L1-L2 (Feeder_1)
            STD_WAVE_BCYC_UI23_FEEDER_,        //Current L2-L3 (Feeder_1)
            STD_WAVE_BCYC_UI31_FEEDER_,        //Current L3-L1 (Feeder_1)
        }

        #endregion

        #region Grouped Params

        /// <summary>
        /// For Grid, each component produces one chart that holds all of its parameters, and empty
        /// components are skipped. For every other type, parameters are split into one chart for
        /// each group name and calculation base. Voltage and current charts come first after
        /// frequency, with each current chart placed right after the voltage chart it matches.
        /// </summary>
        public static List<MeasurementParametersChartDataSource> CreateChartDataSourceList(Dictionary<Guid, HashSet<MeasurementParameterDataSource>> componentsWithParameters,
            ChartDisplayType chartType)
        {
            // Every helper below receives this list by ref and only appends to it. Charts
            // therefore appear component by component and, within a component, in the order of the
            // calls that follow.
            var result = new List<MeasurementParametersChartDataSource>();
            foreach (var componentID in componentsWithParameters.Keys)
            {
                var componentParams = componentsWithParameters[componentID];
                // For Grid the grouping step is skipped entirely, and all of a component's
                // parameters share one chart. The 'as' cast relies on CreateChartDataSouce
                // returning a GridChartDataSource for Grid. Items are added as they are, without
                // the null check used by the voltage and current path.
                if (chartType == ChartDisplayType.Grid)
                {
                    if (componentParams.Count != 0)
                    {
                        var gridChartData = CreateChartDataSouce(chartType) as GridChartDataSource;
                        foreach (var item in componentParams)
                        {
                            gridChartData.AddDataSourceItem(item);
                        }
                        result.Add(gridChartData);
                    }
                }
                else
                {
                    // Each of the twelve buckets is keyed by group name and calculation base, and
                    // each key becomes one chart. Frequency charts come first, then voltage and
                    // current pairs, then the digital input, digital output, analog input, analog
                    // output, relay, power, line, custom and unclassified buckets. What lands in
                    // each bucket is decided by GroupParametersByPhaseAndChannelType, not by the
                    // field names.
                    var groupedParams = GroupParametersByPhaseAndChannelType(componentParams);
                    CreateChartDataSourceListForComponent(componentID, groupedParams.FrequencyParams, ref result, chartType);
                    // The helper removes matched keys from groupedParams.CurrentParams, so this
                    // call changes that dictionary.
                    CreateChartDataSourceListForVoltageAndCurrentParams(componentID, groupedParams.VoltageParams, groupedParams.CurrentParams, ref result, chartType);
                    CreateChartDataSourceListForComponent(componentID, groupedParams.DigitalInputParams, ref result, chartType);
                    CreateChartDataSourceListForComponent(componentID, groupedParams.DigitalOutputParams, ref result, chartType);
                    CreateChartDataSourceListForComponent(componentID, groupedParams.AnalogInputParams, ref result, chartType);
                    CreateChartDataSourceListForComponent(componentID, groupedParams.AnalogOutputParams, ref result, chartType);
                    CreateChartDataSourceListForComponent(componentID, groupedParams.RelayParams, ref result, chartType);
                    CreateChartDataSourceListForComponent(componentID, groupedParams.PowerParams, ref result, chartType);
                    CreateChartDataSourceListForComponent(componentID, groupedParams.LineParams, ref result, chartType);
                    CreateChartDataSourceListForComponent(componentID, groupedParams.CustomParams, ref result, chartType);
                    CreateChartDataSourceListForComponent(componentID, groupedParams.UnclassifiedParams, ref result, chartType);
                }
            }
            return result;
        }

        /// <summary>
        /// Maps a display type to an empty chart data source of the matching class. Statistics,
        /// EnergyChart and Grid get their own classes, and every other type gets the base
        /// MeasurementParametersChartDataSource. Callers that cast the result with 'as', such as
        /// the Grid and EnergyChart paths, depend on this mapping.
        /// </summary>
        internal static MeasurementParametersChartDataSource CreateChartDataSouce(ChartDisplayType chartType)
        {
            MeasurementParametersChartDataSource result;
            switch (chartType)
            {
                case ChartDisplayType.Statistics:
                    // The grid min/max/avg values are shown only when flagged data is marked
                    // rather than handled some other way. Voltage and current statistics charts
                    // always pass true instead.
                    bool shouldShowGridMinMaxAvg = (FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggedDataMode
                        == FENROBEX.CommonUI.Enums.FlaggedDataMode.Mark);
                    // The range count is read from the workspace investigation settings each time
                    // a Statistics chart is created.
                    result = new StatisticsChartDataSource(chartType, FENROBEXClientWorkspace.Instance.InvestigationSettings.NumberOfRanges
                        , shouldShowGridMinMaxAvg);
                    break;
                case ChartDisplayType.EnergyChart:
                    result = new EnergyParametersChartDataSource(chartType);
                    break;
                case ChartDisplayType.Grid:
                    result = new GridChartDataSource(chartType);
                    break;
                default:
                    result = new MeasurementParametersChartDataSource(chartType);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Emits a chart for each voltage key and, right after it, the current chart with the same
        /// key when one exists. One chart then follows for each current key that had no voltage
        /// partner. Null entries are skipped in all three loops. Each chart comes from the same
        /// switch as CreateChartDataSouce, except that Statistics charts always show grid
        /// min/max/avg.
        /// </summary>
        private static void CreateChartDataSourceListForVoltageAndCurrentParams(Guid componentID,
            Dictionary<Tuple<string, CalculationBase>, List<MeasurementParameterDataSource>> voltageParams,
            Dictionary<Tuple<string, CalculationBase>, List<MeasurementParameterDataSource>> currentParams,
            ref List<MeasurementParametersChartDataSource> charts, ChartDisplayType chartType)
        {
            // Example: voltage keys A and B with current keys B and C give the charts V(A), V(B),
            // I(B), I(C), in that order. Among voltage keys, the order is the dictionary's
            // enumeration order.
            foreach (var groupNameAndCaclulation in voltageParams.Keys)
            {
                MeasurementParametersChartDataSource voltageChartSource;
                switch (chartType)
                {
                    case ChartDisplayType.Statistics:
                        voltageChartSource = new StatisticsChartDataSource(chartType
                            , FENROBEXClientWorkspace.Instance.InvestigationSettings.NumberOfRanges
                            , true);
                        break;
                    case ChartDisplayType.EnergyChart:
                        voltageChartSource = new EnergyParametersChartDataSource(chartType);
                        break;
                    case ChartDisplayType.Grid:
                        voltageChartSource = new GridChartDataSource(chartType);
                        break;
                    default:
                        voltageChartSource = new MeasurementParametersChartDataSource(chartType);
                        break;
                }

                foreach (var item in voltageParams[groupNameAndCaclulation])
                {
                    if (item != null)
                    {
                        voltageChartSource.AddDataSourceItem(item);
                    }
                }
                // The voltage chart is added even when every item in its list was null, and in
                // that case it holds no series.
                charts.Add(voltageChartSource);
                List<MeasurementParameterDataSource> сurrentParams;
                // Tuple keys compare by value, so a current group pairs with a voltage group only
                // when both the group name and the calculation base are equal.
                if (currentParams.TryGetValue(groupNameAndCaclulation, out сurrentParams))
                {
                    MeasurementParametersChartDataSource currentChartDataSource;
                    switch (chartType)
                    {
                        case ChartDisplayType.Statistics:
                            currentChartDataSource = new StatisticsChartDataSource(chartType
                                , FENROBEXClientWorkspace.Instance.InvestigationSettings.NumberOfRanges, true);
                            break;
                        case ChartDisplayType.EnergyChart:
                            currentChartDataSource = new EnergyParametersChartDataSource(chartType);
                            break;
                        case ChartDisplayType.Grid:
                            currentChartDataSource = new GridChartDataSource(chartType);
                            break;
                        default:
                            currentChartDataSource = new MeasurementParametersChartDataSource(chartType);
                            break;
                    }
                    foreach (var item in сurrentParams)
                    {
                        if (item != null)
                        {
                            currentChartDataSource.AddDataSourceItem(item);
                        }
                    }
                    // Removing the key here is what keeps the loop that follows limited to current
                    // groups that have no voltage group with the same name and calculation base.
                    // The removal is safe inside the voltage loop because that loop enumerates
                    // voltageParams, not currentParams.
                    currentParams.Remove(groupNameAndCaclulation);
                    charts.Add(currentChartDataSource);
                }
            }

            //creating charts that contain only current parameters
            foreach (var groupNameAndCaclulation in currentParams.Keys)
            {
                MeasurementParametersChartDataSource currentChartDataSource = null;
                switch (chartType)
                {
                    case ChartDisplayType.Statistics:
                        currentChartDataSource = new StatisticsChartDataSource(chartType
                            , FENROBEXClientWorkspace.Instance.InvestigationSettings.NumberOfRanges, true);
                        break;
                    case ChartDisplayType.EnergyChart:
                        currentChartDataSource = new EnergyParametersChartDataSource(chartType);
                        break;
                    case ChartDisplayType.Grid:
                        currentChartDataSource = new GridChartDataSource(chartType);
                        break;
                    default:
                        currentChartDataSource = new MeasurementParametersChartDataSource(chartType);
                        break;
                }
                foreach (var item in currentParams[groupNameAndCaclulation])
                {
                    if (item != null)
                    {
                        currentChartDataSource.AddDataSourceItem(item);
                    }
                }
                charts.Add(currentChartDataSource);
            }
        }

        #endregion

        #region Not Grouped Params

        /// <summary>
        /// Wraps each parameter with its quantity in a MeasurementParameterDataSource for the given
        /// server and component. Channel parameters get their channel number, type, name and units
        /// from the map, and network-feeder parameters get their feeder number and name. Any other
        /// parameter gets an empty descriptor and the item's color. Results go into a HashSet, so
        /// duplicates merge under the data source's equality, and the enumeration order is not tied
        /// to the input order.
        /// </summary>
        public static HashSet<MeasurementParameterDataSource> CreateParametersDataSources(Guid compID, string serverURL,
        SystemElectricalMap networkFeederAndChannelMap, IEnumerable<MeasurementParamBaseWithQuantity> parametersWithQuantity)
        {
            var parametersDataSources = new HashSet<MeasurementParameterDataSource>();
            foreach (var item in parametersWithQuantity)
            {
                try
                {
                    // The QuantityType carried with the item is passed to the data source
                    // unchanged, whatever the parameter's own QuantityEnum is.
                    var quantity = item.Quantity;
                    // Channel parameters whose channel is missing from the map are skipped. Every
                    // exception is swallowed, so a bad parameter is simply left out.
                    if (item.Parameter is ChannelMeasurementParameter)
                    {
                        var chParam = item.Parameter as ChannelMeasurementParameter;
                        ChannelTypeEnum ctype;
                        // The channel type is the only lookup that must succeed. A channel absent
                        // from the map's type table produces no data source for this parameter.
                        var typeRes = networkFeederAndChannelMap.TryGetChannelType(chParam.ChannelNumber, out ctype);
                        if (typeRes == true)
                        {
                            UnitBase unts;
                            // Units and name are optional: a failed lookup leaves them null and
                            // the data source is still built, so a channel with a type but no name
                            // or units still gets a series.
                            if (!networkFeederAndChannelMap.TryGetChannelUnits(chParam.ChannelNumber, out unts))
                            {
                                unts = null;
                            }
                            string name;
                            if (!networkFeederAndChannelMap.TryGetChannelName(chParam.ChannelNumber, out name))
                            {
                                name = null;
                            }

                            var paramDescriptor = new ParameterDescriptor
                            {
                                Channel = chParam.ChannelNumber,
                                ChannelType = ctype,
                                ChannelName = name,
                                CustomUnits = unts
                            };

                            var dataSource = new MeasurementParameterDataSource(serverURL, compID, chParam, quantity,
                                paramDescriptor);

                            parametersDataSources.Add(dataSource);
                        }
                    }
                    else if (item.Parameter is NetworkFeederMeasurementParameter)
                    {
                        var networkFeederParam = item.Parameter as NetworkFeederMeasurementParameter;
                        var feederNum = networkFeederParam.FeederNumber;
                        string name;
                        // A missing feeder name leaves FeederName null. The feeder number is set
                        // even when the map does not know the feeder.
                        if (!networkFeederAndChannelMap.TryGetFeederName(feederNum, out name))
                        {
                            name = null;
                        }

                        var paramDescriptor = new ParameterDescriptor
                        {
                            Feeder = feederNum,
                            FeederName = name
                        };

                        var dataSource = new MeasurementParameterDataSource(serverURL, compID, networkFeederParam, quantity,
                            paramDescriptor);

                        parametersDataSources.Add(dataSource);
                    }
                    else
                    {
                        // Only this branch forwards item.Color. The channel and feeder branches
                        // build their data sources without a color argument.
                        var dataSource = new MeasurementParameterDataSource(serverURL, compID, item.Parameter, quantity,
                            new ParameterDescriptor(), color: item.Color);

                        parametersDataSources.Add(dataSource);
                    }
                }
                catch
                {

                }
            }
            return parametersDataSources;
        }

        /// <summary>
        /// Expands the chart's template codes for one feeder, wraps the resulting parameters as
        /// data sources, and adds each one to a new chart of the requested type. The steps match
        /// the default branch of CreateDataSouceFromTemplate, with supported parameters and
        /// channels optional here. When channels is null or empty, CH codes keep their '*'.
        /// </summary>
        public static MeasurementParametersChartDataSource
        CreateChartDataSourceFromTemplateChart(string serverURL, Guid compID, SystemElectricalMap lastSystemElectricalMap,
        uint feeder, TemplateTopologyEnum templateTopology, TemplateChart chart, ChartDisplayType chdt,
        HashSet<MeasurementParameterBase> supportedParameters = null, HashSet<int> channels = null)
        {
            var chartDataSource = CreateChartDataSouce(chdt);
            var parameters = GetTemplateParametersByFeeder(chart.Parameters, feeder, lastSystemElectricalMap, templateTopology, supportedParameters, channels);
            var parametersDataSources = CreateParametersDataSources(compID, serverURL, lastSystemElectricalMap,
                parameters);

            foreach (var item in parametersDataSources)
            {
                chartDataSource.AddDataSourceItem(item);
            }

            return chartDataSource;
        }

        /// <summary>
        /// Builds one chart data source from a template chart for one component and feeder, and
        /// chooses how to build it by chart type. Parameter charts expand
        /// chartDataTemplate.Parameters through GetTemplateParametersByFeeder. Event charts read
        /// the same list as category tokens and column lists, and scatter-event charts read only
        /// its last entry as settings.
        /// </summary>
        public static ChartDataSourceBase
            CreateDataSouceFromTemplate(Guid compID, string serverURL, SystemElectricalMap lastSystemElectricalMap, HashSet<int> channels,
            uint feeder, TemplateTopologyEnum templateTopology, TemplateChart chartDataTemplate,
            ChartDisplayType chartType, HashSet<MeasurementParameterBase> supportedParameters)
        {
            switch (chartType)
            {
                case ChartDisplayType.Scatter:
                    var scatterDataSource = new ScatterParametersChartDataSource(chartType);
                    // Holds only the two axis codes, so that each can be expanded on its own in a
                    // single-item list.
                    var param3 = new List<string>();
                    // The scatter template holds exactly two parameter codes followed by a
                    // resolution token. Any other count returns a scatter chart with no data.
                    if (chartDataTemplate.Parameters.Count == 3)
                    {
                        param3.Add(chartDataTemplate.Parameters[0]);
                        param3.Add(chartDataTemplate.Parameters[1]);
                        var resolutionParam = chartDataTemplate.Parameters[2];
                        // One code can expand to several parameters, for example one per channel,
                        // but each axis keeps only the first data source its HashSet enumerates.
                        var xParameters = GetTemplateParametersByFeeder(new List<string> { param3[0] }, feeder, lastSystemElectricalMap,
                            templateTopology, supportedParameters, channels);
                        var yParameters = GetTemplateParametersByFeeder(new List<string> { param3[1] }, feeder, lastSystemElectricalMap,
                            templateTopology, supportedParameters, channels);
                        var xDatasourceCollection = CreateParametersDataSources(compID, serverURL,
                            lastSystemElectricalMap, xParameters);
                        var yDatasourceCollection = CreateParametersDataSources(compID, serverURL,
                            lastSystemElectricalMap, yParameters);

                        SyncInterval resolution;
                        IntervalSynchronized ints;
                        // The resolution is either an IntervalSynchronized name or a value that
                        // follows a 3-character prefix. double.Parse throws when the text after
                        // that prefix is not numeric.
                        if (Enum.TryParse(resolutionParam, out ints))
                            resolution = new SyncInterval(ints);
                        else
                            resolution = new SyncInterval(double.Parse(resolutionParam.Substring(3)));

                        // X comes from the first template code and Y from the second. When either
                        // code produces no data source, for example when a channel is missing from
                        // the map, the scatter chart is returned with no data.
                        if (xDatasourceCollection.Count > 0 && yDatasourceCollection.Count > 0)
                        {
                            var xyDataSource = new MeasurementParametersXYDataSource(xDatasourceCollection.First(),
                                yDatasourceCollection.First());

                            scatterDataSource.AddDataSourceItem(xyDataSource);
                        }
                        // The resolution is set whether or not an XY pair was added, so a scatter
                        // chart with no data still carries the template's interval.
                        scatterDataSource.SetResolution(resolution);
                    }
                    return scatterDataSource;
                case ChartDisplayType.ScatterEvents:
                    // CreateScatterEventDataSource reads the chart settings from the template's
                    // last code. The events container added afterwards is bound to the server and
                    // component, and no feeder filter is set in this branch.
                    var scatterEventsDataSource = CreateScatterEventDataSource(chartDataTemplate, chartType);
                    scatterEventsDataSource.SetEventsContainer(new EventsSeriesDataSource(serverURL, compID));
                    return scatterEventsDataSource;
                case ChartDisplayType.Event:
                    // The feeder map passed to the chart limits the selection to this component
                    // and the single selected feeder.
                    var networkFeederMap = new Dictionary<Guid, HashSet<uint>>();
                    networkFeederMap[compID] = new HashSet<uint>() { feeder };
                    var eventDataSource = CreateEventDataSource(chartDataTemplate, chartType, networkFeederMap);
                    var eventsSeriesSource = new ComponentEventsContainer(serverURL, compID);

                    HashSet<uint> dummyHashset;
                    HashSet<uint> feedersHashset;
                    // Every feeder that reports PQ events, other than the selected one, is added
                    // to the event filter, so only this feeder's events remain visible.
                    eventsSeriesSource.GetPQEventsNetworkAndFeeders(out dummyHashset, out feedersHashset);
                    // Example: if feeders 1, 2 and 3 report PQ events and feeder 2 is selected,
                    // feeders 1 and 3 are added to the filter. When the selected feeder reports no
                    // PQ events, every reported feeder is added.
                    foreach (var item in feedersHashset)
                    {
                        if (item != feeder)
                        {
                            // The second argument is the number of feeders that report PQ events,
                            // including the selected one, so in the example above it is 3 for both
                            // calls.
                            eventsSeriesSource.EventFilter.AddFeederToFilter(item, feedersHashset.Count);
                        }
                    }
                    eventDataSource.SetEventsContainer(eventsSeriesSource);
                    return eventDataSource;
                case ChartDisplayType.PowerQualityEvent:
                    var pqEventsFeederMap = new Dictionary<Guid, HashSet<uint>>();
                    pqEventsFeederMap[compID] = new HashSet<uint>() { feeder };
                    var pqEventDataSource = CreateEventDataSource(chartDataTemplate, chartType, pqEventsFeederMap);
                    // Unlike the Event case, no feeders are added to the events filter here. The
                    // selected feeder reaches the chart only through the map given to
                    // CreateEventDataSource.
                    var pqEventsSeriesSource = new ComponentEventsContainer(serverURL, compID);
                    pqEventDataSource.SetEventsContainer(pqEventsSeriesSource);
                    return pqEventDataSource;
                case ChartDisplayType.Statistics:
                    // Statistics charts built from a template always show grid min/max/avg,
                    // whatever flagged-data mode CreateChartDataSouce would consult. All
                    // parameters are handed over in one AddComponentParameters call with the
                    // server and component, instead of one item at a time.
                    var statisticsDataSource = new StatisticsChartDataSource(ChartDisplayType.Statistics
                        , FENROBEXClientWorkspace.Instance.InvestigationSettings.NumberOfRanges, true);
                    var statisticsParameters = GetTemplateParametersByFeeder(chartDataTemplate.Parameters, feeder, lastSystemElectricalMap,
                            templateTopology, supportedParameters, channels);
                    var parametersDataSources = CreateParametersDataSources(compID, serverURL,
                       lastSystemElectricalMap, statisticsParameters);
                    statisticsDataSource.AddComponentParameters(serverURL, compID, parametersDataSources);
                    return statisticsDataSource;

                case ChartDisplayType.Harmonic:
                    var parameters3 = GetTemplateParametersByFeeder(chartDataTemplate.Parameters, feeder, lastSystemElectricalMap, templateTopology, supportedParameters, channels);
                    // The harmonic chart collapses the expanded quantities into one Aggregated
                    // entry for each distinct parameter.
                    parameters3 = AggregateParameters(parameters3);
                    // Example: the expanded entries X with Default and X with Maximum become a
                    // single X with quantity Default, wrapped once as Aggregated, so the harmonic
                    // chart gets one series per parameter.
                    return CreateChartDataSource(serverURL, compID, lastSystemElectricalMap, parameters3, chartType);

                case ChartDisplayType.EnergyChart:
                    var parameters2 = GetTemplateParametersByFeeder(chartDataTemplate.Parameters, feeder, lastSystemElectricalMap, templateTopology, supportedParameters, channels);
                    // The 'as' cast depends on CreateChartDataSouce returning an
                    // EnergyParametersChartDataSource for EnergyChart, because the layout
                    // assignments below dereference ed.
                    var ed = CreateChartDataSource(serverURL, compID, lastSystemElectricalMap, parameters2, chartType) as FENROBEX.CommonUI.Data.EnergyParametersChartDataSource;
                    EnergyChartLayoutType ec;
                    // A layout stored in the template takes precedence over the workspace default
                    // and marks the chart as having a non-default layout.
                    if (Enum.TryParse(chartDataTemplate.ChartLayout, out ec))
                    {
                        ed.EnergyChartLayout = ec;
                        ed.IsDefaultChartLayout = false;
                    }
                    else
                    {
                        // Taking the workspace default leaves IsDefaultChartLayout at whatever
                        // value the constructor set.
                        ed.EnergyChartLayout = FENROBEXClientWorkspace.Instance.InvestigationSettings.EnergyChartLayout;
                    }
                    return ed;

                default:
                    // All other types, including Detailed and Grid, expand the codes and build the
                    // chart through CreateChartDataSource, which picks the concrete class with
                    // CreateChartDataSouce.
                    var paramsets = GetTemplateParametersByFeeder(chartDataTemplate.Parameters, feeder, lastSystemElectricalMap,
                       templateTopology, supportedParameters, channels);
                    return CreateChartDataSource(serverURL, compID, lastSystemElectricalMap, paramsets, chartType);
            }
        }

        /// <summary>
        /// Returns one Aggregated entry for each distinct parameter, whatever quantities came in.
        /// The output follows the HashSet's enumeration of the clones, not the input order.
        /// </summary>
        private static List<MeasurementParamBaseWithQuantity> AggregateParameters(List<MeasurementParamBaseWithQuantity> mesaurmentParams)
        {
            var resultParams = new List<MeasurementParamBaseWithQuantity>();

            var sampleparams = new HashSet<MeasurementParameterBase>();
            foreach (var item in mesaurmentParams)
            {
                // The parameter is cloned before the quantity is reset to DEFAULT, so the caller's
                // parameter is not changed. Parameters that differ only in quantity then become
                // equal and the HashSet removes the duplicates.
                var clone = item.Parameter.Clone() as MeasurementParameterBase;
                clone.Quantity = QuantityEnum.Default;
                sampleparams.Add(clone);
            }

            foreach (var item in sampleparams)
            {
                // Every entry gets QuantityType.Aggregated, and the QuantityType values of the
                // input entries are not consulted.
                var data = new MeasurementParamBaseWithQuantity(item, QuantityType.Aggregated);
                resultParams.Add(data);
            }

            return resultParams;
        }

        #endregion

        #region Events

        /// <summary>
        /// Builds an events chart from template tokens. When the token list is not empty, each
        /// category is on only if its exact token is present, so a template holding only a Columns
        /// entry turns all four categories off. Columns entries replace the visible columns, and
        /// ScatterEvents charts also parse settings from the last token.
        /// </summary>
        public static EventsChartDataSource CreateEventDataSource(TemplateChart chartDataTemplate, ChartDisplayType chartType,
            Dictionary<Guid, HashSet<uint>> feedersSupportedBySelection = null)
        {
            var result = new EventsChartDataSource(chartType, feedersSupportedBySelection);
            // Default columns are set before the template is read, so a Columns entry replaces
            // them rather than merging with them.
            InvestigationXMLUtility.CheckDefaultColumnsToDisplay(result);
            // An empty parameter list keeps whatever default event flags and columns the
            // constructor and CheckDefaultColumnsToDisplay set.
            var factoryDic = new HashSet<string>(chartDataTemplate.Parameters);
            if (factoryDic.Count > 0)
            {
                result.GetPQEvents = factoryDic.Contains(EVENTS_PQ);
                result.GetIOEvents = factoryDic.Contains(EVENTS_IO);
                result.GetSystemEvents = factoryDic.Contains(EVENTS_SYSTEM);
                result.GetCustomEvents = factoryDic.Contains(EVENTS_CUSTOM);

                foreach (var item in chartDataTemplate.Parameters)
                {
                    if (item.StartsWith("Columns"))
                    {
                        // A "Columns" entry holds '$'-separated column names. The first piece is
                        // the "Columns" label itself, and it is added along with the rest. An
                        // entry with no '$' leaves the default columns as they are.
                        var columns = item.Split('$');
                        // Example: "Columns$Time$Class" splits into "Columns", "Time" and "Class",
                        // and all three become the column list. When several Columns entries are
                        // present, each one clears the list again, so the last one wins.
                        if (result.ColumnsToDisplay != null && columns.Count() > 1)
                        {
                            result.ColumnsToDisplay.Clear();
                            foreach (var column in columns)
                            {
                                result.ColumnsToDisplay.Add(column);
                            }
                        }
                    }
                }
            }
            if (chartType == ChartDisplayType.ScatterEvents)
            {
                try
                {
                    // The scatter settings are read from the last template parameter. An empty
                    // list or a string that cannot be parsed falls back to Event settings instead
                    // of failing.
                    var settings = new ScatterEventsChartSettings(chartDataTemplate.Parameters.Last());
                    result.ScatterEventsChartSettings = settings;
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                    result.ScatterEventsChartSettings = new ScatterEventsChartSettings(ScatterEventChartTypeEnum.Event);
                }
            }
            return result;
        }

        /// <summary>
        /// The chart starts with Event settings, and for ScatterEvents they are replaced by
        /// settings parsed from the template's last code. On any failure, including an empty
        /// parameter list where Last throws, the exception is logged and Event settings are set
        /// again. For any other chart type the template is not read at all.
        /// </summary>
        public static ScatterEventsChartDataSource CreateScatterEventDataSource(TemplateChart chartDataTemplate,
            ChartDisplayType chartType)
        {
            var result = new ScatterEventsChartDataSource(chartType, new ScatterEventsChartSettings(ScatterEventChartTypeEnum.Event));
            if (chartType == ChartDisplayType.ScatterEvents)
            {
                try
                {
                    var settings = new ScatterEventsChartSettings(chartDataTemplate.Parameters.Last());
                    result.ScatterEventsChartSettings = settings;
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                    result.ScatterEventsChartSettings = new ScatterEventsChartSettings(ScatterEventChartTypeEnum.Event);
                }
            }
            return result;
        }

        #endregion

        #region New Params

        /// <summary>
        /// Takes parameters that are already expanded, so no '*' replacement happens here. Items
        /// come from CreateParametersDataSources, which leaves out without notice any channel
        /// parameter missing from the map and any parameter whose wrapping throws.
        /// </summary>
        public static MeasurementParametersChartDataSource CreateChartDataSource(string serverURL, Guid compID,
            SystemElectricalMap lastSystemElectricalMap,
            List<MeasurementParamBaseWithQuantity> mesaurmentParams, ChartDisplayType chdt)
        {
            var ds = CreateChartDataSouce(chdt);
            var parametersDataSources = CreateParametersDataSources(compID, serverURL, lastSystemElectricalMap,
                mesaurmentParams);

            foreach (var item in parametersDataSources)
            {
                ds.AddDataSourceItem(item);
            }

            return ds;
        }

        /// <summary>
        /// Produces the code list a template chart stores for this chart, which is the reverse of
        /// CreateDataSouceFromTemplate. Parameter charts give one code per series with the feeder
        /// number replaced by '*', and scatter charts give X, Y and an interval. Event charts give
        /// category tokens and scatter-event charts give their settings string. The list is empty
        /// when there is nothing to store.
        /// </summary>
        public static List<string> ConvertChartDataSourceToListOfParametersKeys(ChartDataSourceBase chartDataSource,
            ParametersTemplateType templateType)
        {
            var resultParametersKeysList = new List<string>();
            // Each case assumes the concrete class that goes with its ChartType, because the
            // variables cast with 'as' are dereferenced directly.
            switch (chartDataSource.ChartType)
            {
                case ChartDisplayType.Statistics:
                    var statisticsData = chartDataSource as StatisticsChartDataSource;
                    var statisticsParamList = statisticsData.GetAllParameterSeriesDataSourceList();
                    foreach (var parameterDataSource in statisticsParamList)
                    {
                        string paramCodeWithoutQuantity = ConvertParameterToTemplateCodeString(parameterDataSource, templateType);
                        resultParametersKeysList.Add(paramCodeWithoutQuantity);
                    }
                    break;
                case ChartDisplayType.Scatter:
                    var scatterData = chartDataSource as ScatterParametersChartDataSource;
                    if (scatterData.XYDataSourceList.Any())
                    {
                        // Only the first XY pair is stored, so the template keeps one pair even
                        // when the chart holds more.
                        string param1 = ConvertParameterToTemplateCodeString(scatterData.XYDataSourceList.First().XDataSource, templateType);
                        string param2 = ConvertParameterToTemplateCodeString(scatterData.XYDataSourceList.First().YDataSource, templateType);
                        resultParametersKeysList.Add(param1);
                        resultParametersKeysList.Add(param2);
                        // The third key records the X parameter's sync interval, which matches the
                        // three-entry layout that the Scatter case of CreateDataSouceFromTemplate
                        // reads.
                        resultParametersKeysList.Add(scatterData.XYDataSourceList.First().XDataSource.Parameter.SyncInterval.ToString());
                    }
                    break;
                case ChartDisplayType.Event:
                case ChartDisplayType.PowerQualityEvent:
                    var eventData = chartDataSource as EventsChartDataSource;
                    // The event flags are written in a fixed order. When reading, only whether
                    // each flag is present matters.
                    if ((chartDataSource as EventsChartDataSource).GetCustomEvents)
                    {
                        resultParametersKeysList.Add(EVENTS_CUSTOM);
                    }
                    if (eventData.GetIOEvents)
                    {
                        resultParametersKeysList.Add(EVENTS_IO);
                    }
                    if (eventData.GetPQEvents)
                    {
                        resultParametersKeysList.Add(EVENTS_PQ);
                    }
                    if (eventData.GetSystemEvents)
                    {
                        resultParametersKeysList.Add(EVENTS_SYSTEM);
                    }
                    break;
                case ChartDisplayType.ScatterEvents:
                    var scatterEventData = chartDataSource as ScatterEventsChartDataSource;
                    if (scatterEventData.ScatterEventsChartSettings != null)
                    {
                        // This single entry becomes the template's last code, which
                        // CreateScatterEventDataSource later passes to the
                        // ScatterEventsChartSettings string constructor.
                        resultParametersKeysList.Add(scatterEventData.ScatterEventsChartSettings.ToString());
                    }
                    break;
                default:
                    var data = chartDataSource as MeasurementParametersChartDataSource;
                    // A chart source that is not a MeasurementParametersChartDataSource makes 'as'
                    // return null and produces an empty list.
                    if (data != null)
                    {
                        var paramList = data.GetAllParameterSeriesDataSourceList();
                        foreach (var parameterDataSource in paramList)
                        {
                            string paramCodeWithoutQuantity = ConvertParameterToTemplateCodeString(parameterDataSource, templateType);
                            resultParametersKeysList.Add(paramCodeWithoutQuantity);
                        }
                    }
                    break;
            }

            return resultParametersKeysList;
        }

        /// <summary>
        /// Expands each template code for one feeder and parses the results. For CH codes '*'
        /// becomes each channel number, for NET codes the feeder's network number, for FEEDER codes
        /// the feeder number and for SRC codes 1. Expanded codes are collected by caption, not in
        /// template order. For example, with channels {1, 2} and feeder 3, STD_A_CH_* yields
        /// STD_A_CH_1 and STD_A_CH_2, and STD_B_FEEDER_* yields STD_B_FEEDER_3.
        /// </summary>
        public static List<MeasurementParamBaseWithQuantity>
            GetTemplateParametersByFeeder(IEnumerable<string> parametersCodes, uint feeder,
            SystemElectricalMap systemElectricalMap, TemplateTopologyEnum topology, HashSet<MeasurementParameterBase> supportedParams = null, HashSet<int> channels = null)
        {
            var resultParametersCodes = new List<string>();

            // A template code is expanded once for each matching caption, so a code that contains
            // both CH and FEEDER is added twice. Codes without STD_ are also passed through
            // unchanged by line 661.
            var paramsToPreprocess = parametersCodes.Where(x => x.Contains(CHANNEL_CAPTION));
            if (channels != null && channels.Count > 0)
            {
                foreach (var channel in channels)
                {
                    foreach (var originalCode in paramsToPreprocess)
                    {
                        // "*" stands for the number: every channel in the set produces its own
                        // copy of each CH code. When no channels are given, the codes keep "*" as
                        // it is.
                        string newCode = originalCode.Replace("*", channel.ToString());
                        resultParametersCodes.Add(newCode);
                    }
                }
            }
            else
            {
                foreach (var item in paramsToPreprocess)
                {
                    resultParametersCodes.Add(item);
                }
            }

            // Like the other Where queries here, this is evaluated lazily, so parametersCodes must
            // support being enumerated several times. Example: if feeder 3 belongs to network 1,
            // STD_C_NET_* becomes STD_C_NET_1.
            var networkNumbersCodes = parametersCodes.Where(x => x.Contains(NETWORK_CAPTION));
            uint networkNumber;
            // Network codes are dropped completely when the feeder has no network in the map.
            if (networkNumbersCodes.Count() > 0
                && systemElectricalMap.TryGetNetwork(feeder, out networkNumber))
            {
                foreach (var originalCode in networkNumbersCodes)
                {
                    string newCode = originalCode.Replace("*", networkNumber.ToString()); ;
                    resultParametersCodes.Add(newCode);
                }
            }

            var feederCodes = parametersCodes.Where(x => x.Contains(FEEDER_CAPTION));
            foreach (var originalCode in feederCodes)
            {
                // Replace swaps every '*' in the code, so a code with two '*' gets the feeder
                // number in both places.
                string newCode = originalCode.Replace("*", feeder.ToString());
                resultParametersCodes.Add(newCode);
            }

            var srcNumbersCodes = parametersCodes.Where(x => x.Contains(SOURCE_CAPTION));
            // The source number is always 1. No source is ever looked up.
            uint srcNumber = 1;
            foreach (var originalCode in srcNumbersCodes)
            {
                string newCode = originalCode.Replace("*", srcNumber.ToString()); ;
                resultParametersCodes.Add(newCode);
            }

            // Codes without STD_ pass through unchanged, for example custom parameter codes.
            var otherNonSTDParams = parametersCodes.Where(x => !x.Contains(STD_CAPTION));
            resultParametersCodes.AddRange(otherNonSTDParams);

            // The feeder number is passed on so that network-feeder parameters with a nonzero
            // SRCNumber take it.
            return GenerateParametersWithQuantittyFromTemplateParametersCode(resultParametersCodes, supportedParams, feeder);
        }

        /// <summary>
        /// Parses each expanded code into a list of parameters and pairs each kept parameter with a
        /// QuantityType: Default maps to Default, QMAX to Maximum, QMIN to Minimum and HARMONIC to
        /// HarmonicSum. Output order follows the code order first and then the factory's order
        /// within a code.
        /// </summary>
        private static List<MeasurementParamBaseWithQuantity>
            GenerateParametersWithQuantittyFromTemplateParametersCode(List<string> resultParametersCodes, HashSet<MeasurementParameterBase> supportedParameters, uint feederID
            )
        {
            var resultParametersWithQuantity = new List<MeasurementParamBaseWithQuantity>();
            foreach (var str in resultParametersCodes)
            {
                // Only DEFAULT, MAXIMUM, MINIMUM and HARMONIC quantities produce entries here. SUM
                // and any other quantity generated from the code are dropped silently.
                var parameters = MeasurementParameterFactory.GenerateListOfMeasurementParameters(str);
                foreach (var param in parameters)
                {
                    if (param.Quantity == QuantityEnum.Default)
                    {
                        AddParameterToResult(param, QuantityType.Default, feederID, ref resultParametersWithQuantity);
                    }
                    else if (param.Quantity == QuantityEnum.QMAX)
                    {
                        AddParameterToResult(param, QuantityType.Maximum, feederID, ref resultParametersWithQuantity);
                    }
                    else if (param.Quantity == QuantityEnum.QMIN)
                    {
                        AddParameterToResult(param, QuantityType.Minimum, feederID, ref resultParametersWithQuantity);
                    }
                    else if (param.Quantity == QuantityEnum.HARMONIC)
                    {
                        AddParameterToResult(param, QuantityType.HarmonicSum, feederID, ref resultParametersWithQuantity);
                    }
                }
            }
            return resultParametersWithQuantity;
        }

        /// <summary>
        /// Wraps the parameter with its quantity. For network-feeder parameters with a nonzero
        /// SRCNumber, it first sets FeederNumber on paramWithQuantity.Parameter. The list is passed
        /// by ref but only appended to, and the wrapped entry is also returned.
        /// </summary>
        private static MeasurementParamBaseWithQuantity
            AddParameterToResult(MeasurementParameterBase parameter, QuantityType quantity, uint feederID, ref List<MeasurementParamBaseWithQuantity> resultParametersWithQuantity)
        {
            var paramWithQuantity = new MeasurementParamBaseWithQuantity(parameter, quantity);

            var networkFeederParamaterBase = paramWithQuantity.Parameter as NetworkFeederMeasurementParameter;
            // For this parameter type, only parameters with a nonzero SRCNumber take the feeder
            // number. All other parameters keep the feeder number they were parsed with.
            if (networkFeederParamaterBase != null && networkFeederParamaterBase.SRCNumber != 0)
            {
                networkFeederParamaterBase.FeederNumber = feederID;
            }

            resultParametersWithQuantity.Add(paramWithQuantity);
            return paramWithQuantity;
        }

        /// <summary>
        /// Builds the stored template code for one series from three parts: the parameter's code
        /// without quantity, with '*' in place of the feeder number for network-feeder parameters,
        /// then '#' and the quantity names. Enum values are concatenated by member name, so Maximum
        /// appends "#QMAX" and Default appends "#Default#QSUM".
        /// </summary>
        private static string ConvertParameterToTemplateCodeString(MeasurementParameterDataSource parameter, ParametersTemplateType templateType)
        {
            string parameterString = parameter.Parameter.BuildCodeStrWithoutQuantity();
            string dependencyCode;

            //replace the concrete feeder number with *
            if (parameter.Parameter is NetworkFeederMeasurementParameter)
            {
                // The check is > 0 rather than >= 0 because a code that begins with FEEDER is left
                // unchanged. When the caption is absent, IndexOf returns -1 and no replacement
                // happens either.
                var netIndex = parameterString.IndexOf(FEEDER_CAPTION);
                if (netIndex > 0)
                {
                    parameterString = RemoveParmameterDependecies(parameterString, netIndex);
                }
                dependencyCode = "#";
            }
            else if (parameter.Parameter is ChannelMeasurementParameter)
            {
                if (templateType != ParametersTemplateType.Feeder)
                {
                    dependencyCode = "#";
                }
                else
                {
                    dependencyCode = "#";
                }
            }
            else
            {
                dependencyCode = "#";
            }

            // The quantity suffix appended here must match what
            // GenerateListOfMeasurementParameters expands when the template is loaded again. For
            // example, Default produces "#DEFAULT#SUM", and Aggregated adds "#MAXIMUM" on top of
            // that.
            switch (parameter.Quantity)
            {
                case QuantityType.Default:
                    parameterString += dependencyCode + QuantityEnum.Default + "#" + QuantityEnum.QSUM;
                    break;
                case QuantityType.Sum:
                    parameterString += dependencyCode + QuantityEnum.QSUM;
                    break;
                case QuantityType.Minimum:
                    parameterString += dependencyCode + QuantityEnum.QMIN;
                    break;
                case QuantityType.Maximum:
                    parameterString += dependencyCode + QuantityEnum.QMAX;
                    break;
                case QuantityType.Aggregated:
                    parameterString += dependencyCode + QuantityEnum.Default + "#" + QuantityEnum.QSUM + "#" + QuantityEnum.QMAX;
                    break;
                case QuantityType.HarmonicSum:
                    parameterString += dependencyCode + QuantityEnum.HARMONIC;
                    break;
            }
            // A QuantityType not handled above leaves the code with no quantity suffix.
            return parameterString;
        }

        /// <summary>
        /// Replaces the feeder number that follows FEEDER_ with '*', and index must be the position
        /// of FEEDER in the code.
        /// </summary>
        private static string RemoveParmameterDependecies(string parameterCode, int index)
        {
            // The offset 7 moves past the text "FEEDER_" (6 letters plus the underscore), which
            // leaves startIndex on the feeder number. For example, "STD_X_FEEDER_12_Y" becomes
            // "STD_X_FEEDER_*_Y", because the digits up to the next '_' are replaced with "*".
            int startIndex = index + 7;
            int endIndex = 0;
            // When no '_' follows the number, the loop runs to the end of the code, so everything
            // after FEEDER_ is replaced and "STD_X_FEEDER_12" becomes "STD_X_FEEDER_*". endIndex
            // counts characters, so it holds a length.
            for (int i = startIndex; i < parameterCode.Length; i++)
            {
                if (parameterCode[i] == '_')
                    break;
                else
                    endIndex++;
            }
            // startIndex may equal the code's length, as for a code ending in "FEEDER_"; nothing
            // is then removed and '*' is appended. A code that ends right after "FEEDER" puts
            // startIndex one past the end, and Remove throws ArgumentOutOfRangeException.
            parameterCode = parameterCode.Remove(startIndex, endIndex);
            parameterCode = parameterCode.Insert(startIndex, "*");
            return parameterCode;
        }

        /// <summary>
        /// Does the same replacement as RemoveParmameterDependecies, but for the number after CH_,
        /// and index must point at CH. For example "STD_X_CH_5_Y" becomes "STD_X_CH_*_Y", and a
        /// code with no '_' after the number is replaced to its end.
        /// </summary>
        private static string RemoveChannelParmameterDependecies(string parameterCode, int index)
        {
            // The offset 3 moves past the text "CH_", which leaves startIndex on the channel
            // number. The characters up to the next '_' are then replaced with "*".
            int startIndex = index + 3;
            int endIndex = 0;
            for (int i = startIndex; i < parameterCode.Length; i++)
            {
                if (parameterCode[i] == '_')
                    break;
                else
                    endIndex++;
            }
            parameterCode = parameterCode.Remove(startIndex, endIndex);
            parameterCode = parameterCode.Insert(startIndex, "*");
            return parameterCode;
        }

        /// <summary>
        /// Adds views to ids from the file type's template. Each feeder with a known topology and a
        /// non-empty chart set for that topology gets one detailed view followed by its event
        /// views. The supported-parameter strings are parsed once into a set that every feeder's
        /// charts share, and events are fetched once for all feeders before any view is built.
        /// </summary>
        public static void BuildInvestigationViewsForFileType(
        ListValuesContainer<string> supportedParametersStrContainer,
        SystemElectricalMap systemElectricalMap,
        SyncInterval resolution,
        string serverURL,
        Guid compID,
        SupportedFileFormatType fileType,
        PQZDateTime startTime,
        PQZDateTime endTime,
        InvestigationDataSource ids, string componentName)
        {
            FileExtentionParametersTemplate fept;

            HashSet<MeasurementParameterBase> supportedParameterMap =
                new HashSet<MeasurementParameterBase>(GetParametersFromContainer(supportedParametersStrContainer));

            // No views are added when the file type has no template.
            if (ParametersTemplatesManager.Instance.TemplatesMap.TryGetFileParameters
                (fileType, out fept))
            {
                Dictionary<uint, List<PQEvent>> eventsPerFeeder = null;
                // TryGetEvents catches its own exceptions. eventsPerFeeder is null when the
                // template lists no events or the request fails, and AddViews then adds only the
                // chart views.
                TryGetEvents(systemElectricalMap, compID, startTime, endTime, componentName, fept, out eventsPerFeeder);

                // A map with no feeders falls back to the V-topology charts under feeder 0.
                if (systemElectricalMap.GetAvailableFeeders().Count() > 0)
                {
                    TopologyEnum t;
                    // Feeders are visited in the map's order, which is also the order their views
                    // are added to ids.
                    foreach (var feeder in systemElectricalMap.GetAvailableFeeders())
                    {
                        // Feeders whose topology is unknown are skipped.
                        if (systemElectricalMap.TryGetTopologyByFeeder(feeder, out t))
                        {
                            // The map's TopologyEnum is converted to the template topology enum to
                            // pick the chart set, so feeders with the same topology share one
                            // template container.
                            var templateTopology = CommonUI.Template.TemplateTopologyUtility.ConvertToTemplateTopologyEnum(t);
                            var topologyContainer = fept.GetCharts(templateTopology);
                            if (!topologyContainer.IsEmpty)
                            {
                                AddViews(systemElectricalMap, serverURL, compID, startTime, endTime, ids, componentName, supportedParameterMap, eventsPerFeeder, feeder, templateTopology, topologyContainer);
                            }
                        }
                    }
                }
                else
                {
                    //add V charts
                    var topologyContainer = fept.GetCharts(TemplateTopologyEnum.V);
                    if (!topologyContainer.IsEmpty)
                    {
                        // Feeder 0 is passed here, and CreateDataSourceFromFeeder names the view
                        // from the map or, failing that, as the translated Feeder caption followed
                        // by 0.
                        AddViews(systemElectricalMap, serverURL, compID, startTime, endTime, ids, componentName, supportedParameterMap, eventsPerFeeder, 0, TemplateTopologyEnum.V, topologyContainer);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the detailed view for one feeder, adds it to ids, and then adds one view per
        /// event of that feeder. The detailed view gets its parent inside
        /// CreateDataSourceFromFeeder, while the event views get it here after they are added.
        /// </summary>
        private static void AddViews(SystemElectricalMap systemElectricalMap, string serverURL, Guid compID, PQZDateTime startTime, PQZDateTime endTime,
            InvestigationDataSource ids, string componentName, HashSet<MeasurementParameterBase> supportedParameterMap,
            Dictionary<uint, List<PQEvent>> eventsPerFeeder, uint feeder, TemplateTopologyEnum templateTopology, TemplateTopologyContainer topologyContainer)
        {
            // A failure while building one feeder's view is logged, so the remaining feeders still
            // get their views.
            try
            {
                var ivData = CreateDataSourceFromFeeder(ids, startTime, endTime, new Tuple<string, Guid>(serverURL, compID),
                    systemElectricalMap, feeder, templateTopology, topologyContainer, supportedParameterMap);

                // The feeder's detailed view goes into ids before its event views, so each
                // feeder's views stay together in that order.
                ids.ViewDataSources.Add(ivData);

                List<PQEvent> events = null;
                // Events are keyed by feeder number, and a feeder with no entry gets no event
                // views.
                if (eventsPerFeeder != null && eventsPerFeeder.TryGetValue(feeder, out events))
                {
                    var eventsList = new List<InvestigationViewDataSource>();
                    AddViewByEventsIfRequiered(ref eventsList, componentName, compID, systemElectricalMap, feeder, events, supportedParameterMap);
                    foreach (var item in eventsList)
                    {
                        ids.ViewDataSources.Add(item);
                        item.ParentInvestigationDataSource = ids;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Fetches the event kinds the template lists, for this single component over the time
        /// range, and blocks on the service task with .Result. eventsPerFeeder stays null on a
        /// non-OK status, on an empty response, or on any exception, including the
        /// AggregateException that .Result raises.
        /// </summary>
        private static void TryGetEvents(SystemElectricalMap systemElectricalMap, Guid compID, PQZDateTime startTime,
            PQZDateTime endTime, string componentName, FileExtentionParametersTemplate fept, out Dictionary<uint, List<PQEvent>> eventsPerFeeder)
        {
            eventsPerFeeder = null;
            try
            {
                var neededEvents = fept.GetAllEvents();
                if (neededEvents.Count > 0)
                {
                    var locator = ServiceLocator.Current;
                    var ids = new HashSet<Tuple<string, Guid>>();
                    var electricalMaps = new Dictionary<Guid, SystemElectricalMap>();
                    electricalMaps[compID] = systemElectricalMap;
                    ids.Add(new Tuple<string, Guid>(componentName, compID));
                    // Both the id set and the map hold only this component, so the request covers
                    // one component.
                    var resp = locator.GetInstance<IInvestigationService>().GetEvents(ids, electricalMaps,
                        startTime, endTime, neededEvents).Result;

                    if (resp.ResponseStatus == PQZStatus.OK && resp.Response.Count() > 0)
                    {
                        // Only the first response entry is read, and its Item2 maps feeder numbers
                        // to their events.
                        eventsPerFeeder = resp.Response.First().Item2;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Creates one event view for each event, using the event template found by the event's
        /// class and user tag and the configured number of points. A null or empty list adds
        /// nothing. Views are appended to result, which is passed by ref but never replaced.
        /// </summary>
        public static void AddViewByEventsIfRequiered(ref List<InvestigationViewDataSource> result, string componentName, Guid componentID,
            SystemElectricalMap map, uint feeder, List<PQEvent> events,
            HashSet<MeasurementParameterBase> supportedParameters)
        {
            if (events != null && events.Count > 0)
            {
                try
                {
                    // The list is sorted in place by SystemIndex, so the caller's list is
                    // reordered. The event views are added in that order.
                    events.Sort((e1, e2) => e1.SystemIndex.CompareTo(e2.SystemIndex));
                    foreach (var evnt in events)
                    {
                        // A failure for one event is logged and that event is skipped, so result
                        // can hold fewer views than there are events.
                        try
                        {
                            var evntDataSource = new EventDataSource(componentName, componentID, evnt);
                            EventParametersTemplate paramTemplate = null;
                            if (!ParametersTemplatesManager.Instance.TemplatesMap.TryGetEventParameters
                                (new EventTemplateKey(evnt.Class, evnt.UserTag), out paramTemplate))
                            {
                                UILoggerUtils.LogError("Topology template was not found Event Class = " + evnt.Class.ToString(), false);
                                // Throwing here skips only this event, because the inner catch
                                // logs the error and the loop moves on to the next event.
                                throw new ErrorException(PQZStatus.ClassMissing, "Event template not found.");
                            }
                            // The point count is read again for every event.
                            int points = Globals.GetWishedNumOfPoints();
                            var evntViewDataSource = InvestigationUtils.CreateInvestigationViewDataSourceFromEvent
                                (evntDataSource, map, evnt, supportedParameters, paramTemplate, points);
                            result.Add(evntViewDataSource);
                        }
                        catch (Exception ex1)
                        {
                            UILoggerUtils.LogException(ex1, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            }
        }

        /// <summary>
        /// Creates one chart for each template chart whose ChartType parses as a ChartDisplayType,
        /// all for the same component and feeder, and wraps them in a Detailed view over the time
        /// range. Channels are passed as null, so CH codes in these templates keep their '*'
        /// instead of being expanded per channel.
        /// </summary>
        public static InvestigationViewDataSource CreateDataSourceFromFeeder(InvestigationDataSource investigationData,
            PQZDateTime startTime, PQZDateTime endTime, Tuple<string, Guid> component,
            SystemElectricalMap map, uint feeder, TemplateTopologyEnum templateTopology,
            TemplateTopologyContainer topologyContainer, HashSet<MeasurementParameterBase> supportedParameters,
            SyncInterval syncInterval = null)
        {
            var resultDataSources = new List<ChartDataSourceBase>();
            if (!topologyContainer.IsEmpty)
            {
                foreach (var chartDataTemplate in topologyContainer.Charts)
                {
                    // Enum.TryParse without ignoreCase is case-sensitive and also accepts numeric
                    // strings. The call always overwrites the Detailed initial value.
                    ChartDisplayType chartType = ChartDisplayType.Detailed;
                    // Charts whose type name does not parse are skipped.
                    if (Enum.TryParse(chartDataTemplate.ChartType, out chartType))
                    {
                        var dataSource = CreateDataSouceFromTemplate(component.Item2, component.Item1, map, null, feeder,
                            templateTopology, chartDataTemplate, chartType, supportedParameters);
                        resultDataSources.Add(dataSource);
                    }
                }
            }

            // A given syncInterval is used as it is, and only a null one is derived from the time
            // span.
            var resolution = syncInterval;
            if (syncInterval == null)
            {
                // When no interval is given, the time span is divided into the configured number
                // of points. For example, 3600 s with 1000 points gives 3.6 s.
                var diff = endTime - startTime;
                int resolutionDivisor = Globals.GetWishedNumOfPoints();
                resolution = new SyncInterval(diff.TotalSeconds / resolutionDivisor);
            }

            var result = new InvestigationViewDataSource(ViewDisplayType.Detailed, startTime, endTime, resolution);
            foreach (var item in resultDataSources)
            {
                // Each chart gets its parent view before the charts are put into the container.
                item.ParentViewDataSource = result;
            }

            string feederName = string.Empty;
            // A missing feeder name falls back to the translated "Feeder" followed by the number,
            // for example "Feeder 2".
            if (!map.TryGetFeederName(feeder, out feederName))
            {
                feederName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_FeederCaption", "Feeder")
                    + " " + feeder.ToString();
            }
            result.DisplayName = feederName;
            result.ChartsContainer.AddRange(resultDataSources);
            // This runs after all charts are in the container, so every parameter picks up the
            // view's resolution.
            result.SetResolutionToAllParameters();
            // When investigationData is null, the view's parent is left unset.
            if (investigationData != null)
                result.ParentInvestigationDataSource = investigationData;
            return result;
        }

        #endregion

        #region Util Methods and structures

        /// <summary>
        /// Parses each supported-parameter code and keeps every parameter whose quantity is neither
        /// DEFAULT nor SUM, plus one parameter for a DEFAULT and SUM pair. A null or empty
        /// container gives an empty list.
        /// </summary>
        public static List<MeasurementParameterBase> GetParametersFromContainer(ListValuesContainer<string> supportedParametersStrContainer)
        {
            var resultParams = new List<MeasurementParameterBase>();
            if (supportedParametersStrContainer == null || supportedParametersStrContainer.Count == 0)
                return resultParams;
            // The container is copied into a new list before the loop, so the enumeration runs
            // over a snapshot of its codes.
            foreach (var code in new List<string>(supportedParametersStrContainer))
            {
                try
                {
                    var parameters = MeasurementParameterFactory.GenerateListOfMeasurementParameters(code);
                    var calculationsParameters = new List<MeasurementParameterBase>();
                    foreach (var item in parameters)
                    {

                        // DEFAULT and SUM are counted as a pair: the DEFAULT version is kept only
                        // when a code yields exactly both. Other quantities are kept directly.
                        // Codes that throw are skipped.
                        if (item.Quantity == QuantityEnum.Default || item.Quantity == QuantityEnum.QSUM)
                        {
                            calculationsParameters.Add(item);
                        }
                        else
                        {
                            resultParams.Add(item);
                        }
                    }
                    // Example: a code that yields Default, QSUM and QMAX adds the QMAX parameter
                    // and whichever of the pair the factory listed first. A code that yields only
                    // Default adds nothing for the pair.
                    if (calculationsParameters.Count == 2)
                    {
                        resultParams.Add(calculationsParameters.First());
                    }
                }
                catch
                {
                }
            }
            return resultParams;
        }

        /// <summary>
        /// Collects expanded template codes for every feeder in the map, parses them, and keeps the
        /// Default and QMAX parameters that supportedParameters contains. CH codes are expanded for
        /// each channel returned by GetAvailableAnalogDigitalRelayChannels, once per template
        /// topology. Feeder, network and source expansions repeat for every feeder.
        /// </summary>
        private static IEnumerable<MeasurementParameterBase> GetApprovedParametersForFileType(
            List<MeasurementParameterBase> supportedParameters, SystemElectricalMap systemElectricalMap,
            SupportedFileFormatType fileType)
        {
            var stringParams = new List<string>();
            FileExtentionParametersTemplate fept;
            ParametersTemplatesManager.Instance.TemplatesMap.TryGetFileParameters(fileType, out fept);
            var availableChannels = systemElectricalMap.GetAvailableAnalogDigitalRelayChannels();
            var processedTopologies = new HashSet<TemplateTopologyEnum>();
            TopologyEnum topology;
            foreach (var feeder in systemElectricalMap.GetAvailableFeeders())
            {
                // A feeder whose topology is unknown falls back to the V template topology.
                var templateTopologyEnum = TemplateTopologyEnum.V;
                if (systemElectricalMap.TryGetTopologyByFeeder(feeder, out topology))
                {
                    templateTopologyEnum = CommonUI.Template.TemplateTopologyUtility.ConvertToTemplateTopologyEnum(topology);
                }

                IEnumerable<string> topstr = null;

                // processedTopologies limits CH expansion to once per template topology, so a
                // second feeder with the same topology does not add its channels again.
                if (!processedTopologies.Contains(templateTopologyEnum))
                {
                    // topstr is still null at this point, so the Where call throws
                    // ArgumentNullException for every feeder that reaches this line.
                    var prStr = topstr.Where(x => x.Contains(CHANNEL_CAPTION));
                    foreach (var sss in prStr)
                    {
                        foreach (var channel in availableChannels)
                        {
                            var sstr = sss.Replace("*", channel.ToString());
                            stringParams.Add(sstr);
                        }
                    }
                    processedTopologies.Add(templateTopologyEnum);
                }

                //set paramameters that will be requested from DB and then compared with supported parameters
                foreach (var op in topstr.Where(x => x.Contains(FEEDER_CAPTION)))
                {
                    var sstt = op.Replace("*", feeder.ToString());
                    stringParams.Add(sstt);
                }

                uint netNum;
                if (systemElectricalMap.TryGetNetwork(feeder, out netNum))
                {
                    foreach (var op in topstr.Where(x => x.Contains(NETWORK_CAPTION)))
                    {
                        var sstt = op.Replace("*", netNum.ToString()); ;
                        stringParams.Add(sstt);
                    }
                }

                // The source number is fixed at 1, as in GetTemplateParametersByFeeder.
                uint srcNum = 1;
                foreach (var op in topstr.Where(x => x.Contains(SOURCE_CAPTION)))
                {
                    var sstt = op.Replace("*", srcNum.ToString()); ;
                    stringParams.Add(sstt);
                }

                // Codes without STD_ are added once per feeder, so stringParams can hold the same
                // code several times.
                var stoppst = topstr.Where(x => !x.Contains(STD_CAPTION));
                stringParams.AddRange(stoppst);
            }

            var requestedParams = new List<MeasurementParameterBase>();
            foreach (var paramCode in stringParams)
            {
                var parameters = MeasurementParameterFactory.GenerateListOfMeasurementParameters(paramCode);
                foreach (var param in parameters)
                {
                    // Only Default and QMAX quantities are requested, and every other quantity
                    // from the factory is dropped.
                    if (param.Quantity == QuantityEnum.Default || param.Quantity == QuantityEnum.QMAX)
                    {
                        requestedParams.Add(param);
                    }
                }
            }

            // Approval uses supportedParameters.Contains, which compares with the parameter type's
            // equality. The result keeps request order and can hold duplicates.
            var approvedParameters = new List<MeasurementParameterBase>();
            foreach (var par in requestedParams)
            {
                if (supportedParameters.Contains(par))
                {
                    approvedParameters.Add(par);
                }
            }

            return approvedParameters;
        }

        public static HashSet<MeasurementParamBaseWithQuantity> SelectParametersForPqdifRepresentation(
            HashSet<MeasurementParameterBase> parameters, SystemElectricalMap channelsMap)
        {
            // Parameters are grouped by group name, calculation base, channel or phase, and
            // harmonic number. The Filter methods then keep a single representative for each
            // group.
            var result = new HashSet<MeasurementParamBaseWithQuantity>();
            // Network-feeder buckets are keyed by group name, calculation base, phase and harmonic
            // number, and channel buckets by group name, calculation base, channel number and
            // harmonic number. Custom parameters are keyed only by group name and calculation
            // base. Keys that differ in any field stay apart, so each harmonic number gets its own
            // representative.
            var analogChannels = new Dictionary<PQDIFNetFeederCollectionKey, HashSet<MeasurementParameterBase>>();
            var binaryChannels = new Dictionary<PQDIFNetFeederCollectionKey, HashSet<MeasurementParameterBase>>();
            var measuredOrCalculatedChannels = new Dictionary<PQDIFNetFeederCollectionKey, HashSet<MeasurementParameterBase>>();
            var feederChannels = new Dictionary<PQDIFNetFeederCollectionKey, HashSet<MeasurementParameterBase>>();
            var allresevedChannels = new Dictionary<PQDIFNetFeederCollectionKey, HashSet<MeasurementParameterBase>>();

            var analogChannelsHarmonics = new Dictionary<PQDIFCHannelCollectionKey, HashSet<MeasurementParameterBase>>();
            var binaryChannelsHarmonics = new Dictionary<PQDIFCHannelCollectionKey, HashSet<MeasurementParameterBase>>();
            var allresevedChannelsHarmonics = new Dictionary<PQDIFCHannelCollectionKey, HashSet<MeasurementParameterBase>>();
            var logicChannelsHarmonics = new Dictionary<PQDIFCHannelCollectionKey, HashSet<MeasurementParameterBase>>();
            var measuredOrCalculatedChannelsHarmonics = new Dictionary<PQDIFCHannelCollectionKey, HashSet<MeasurementParameterBase>>();
            var modelOrModelPlusChannelsHarmonics = new Dictionary<PQDIFCHannelCollectionKey, HashSet<MeasurementParameterBase>>();
            var lineChannelsHarmonics = new Dictionary<PQDIFCHannelCollectionKey, HashSet<MeasurementParameterBase>>();
            var relayChannelsHarmonics = new Dictionary<PQDIFCHannelCollectionKey, HashSet<MeasurementParameterBase>>();
            var customCalculatedChannels = new Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, HashSet<MeasurementParameterBase>>();

            foreach (var item in parameters)
            {
                // This key is used only for custom parameters, and the other kinds build their own
                // keys below.
                var networkFeeder = new Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>(item.GetGroupName(), item.CalcultionBase);
                if (item is CustomMeasurementParameter)
                {
                    if (!customCalculatedChannels.ContainsKey(networkFeeder))
                    {
                        customCalculatedChannels[networkFeeder] = new HashSet<MeasurementParameterBase> { item };
                    }
                    else
                    {
                        customCalculatedChannels[networkFeeder].Add(item);
                    }
                }
                else
                if (item is ChannelMeasurementParameter)
                {
                    var pr = item as ChannelMeasurementParameter;
                    var key = new PQDIFCHannelCollectionKey(pr.GetGroupName(), pr.CalcultionBase, pr.ChannelNumber, pr.HarmonicNum);
                    ChannelTypeEnum chtype;
                    // Channels that the map does not know are dropped from the selection.
                    if (!channelsMap.TryGetChannelType(pr.ChannelNumber, out chtype))
                        continue;
                    // Channel types not named in this switch are dropped. Model shares a bucket
                    // with ModelPlus, and Line shares one with ModelLine.
                    switch (chtype)
                    {
                        case ChannelTypeEnum.Analog:
                            if (!analogChannelsHarmonics.ContainsKey(key))
                            {
                                analogChannelsHarmonics[key] = new HashSet<MeasurementParameterBase> { item };
                            }
                            else
                            {
                                analogChannelsHarmonics[key].Add(item);
                            }
                            break;
                        case ChannelTypeEnum.Binary:
                            if (!binaryChannelsHarmonics.ContainsKey(key))
                            {
                                binaryChannelsHarmonics[key] = new HashSet<MeasurementParameterBase> { item };
                            }
                            else
                            {
                                binaryChannelsHarmonics[key].Add(item);
                            }
                            break;
                        case ChannelTypeEnum.Reserved:
                            if (!allresevedChannelsHarmonics.ContainsKey(key))
                            {
                                allresevedChannelsHarmonics[key] = new HashSet<MeasurementParameterBase> { item };
                            }
                            else
                            {
                                allresevedChannelsHarmonics[key].Add(item);
                            }
                            break;
                        case ChannelTypeEnum.Logic:
                            if (!logicChannelsHarmonics.ContainsKey(key))
                            {
                                logicChannelsHarmonics[key] = new HashSet<MeasurementParameterBase> { item };
                            }
                            else
                            {
                                logicChannelsHarmonics[key].Add(item);
                            }
                            break;
                        case ChannelTypeEnum.MeasuredOrCalculated:
                            if (!measuredOrCalculatedChannelsHarmonics.ContainsKey(key))
                            {
                                measuredOrCalculatedChannelsHarmonics[key] = new HashSet<MeasurementParameterBase> { item };
                            }
                            else
                            {
                                measuredOrCalculatedChannelsHarmonics[key].Add(item);
                            }
                            break;
                        case ChannelTypeEnum.Model:
                        case ChannelTypeEnum.ModelPlus:
                            if (!modelOrModelPlusChannelsHarmonics.ContainsKey(key))
                            {
                                modelOrModelPlusChannelsHarmonics[key] = new HashSet<MeasurementParameterBase> { item };
                            }
                            else
                            {
                                modelOrModelPlusChannelsHarmonics[key].Add(item);
                            }
                            break;
                        case ChannelTypeEnum.Line:
                        case ChannelTypeEnum.ModelLine:
                            if (!lineChannelsHarmonics.ContainsKey(key))
                            {
                                lineChannelsHarmonics[key] = new HashSet<MeasurementParameterBase> { item };
                            }
                            else
                            {
                                lineChannelsHarmonics[key].Add(item);
                            }
                            break;
                        case ChannelTypeEnum.Relay:
                            if (!relayChannelsHarmonics.ContainsKey(key))
                            {
                                relayChannelsHarmonics[key] = new HashSet<MeasurementParameterBase> { item };
                            }
                            else
                            {
                                relayChannelsHarmonics[key].Add(item);
                            }
                            break;
                    }
                }
                else
                {
                    // Any parameter that is neither custom nor a channel parameter is handled as a
                    // network-feeder parameter, and the PhaseTypeEnum attribute on its phase picks
                    // the bucket.
                    var pr = item as NetworkFeederMeasurementParameter;
                    var phaseType = AttributeHelper.GetType<PhaseTypeEnum>(pr.Phase);
                    var key = new PQDIFNetFeederCollectionKey(pr.GetGroupName(), pr.CalcultionBase, pr.Phase, pr.HarmonicNum);
                    // Phase types not named in this switch are dropped, as are Unclassified ones.
                    switch (phaseType)
                    {
                        case PhaseTypeEnum.Unclassified:
                            // Unclassified phases are dropped from PQDIF selection.
                            continue;
                        case PhaseTypeEnum.AnalogNetwork:
                            if (!analogChannels.ContainsKey(key))
                            {
                                analogChannels[key] = new HashSet<MeasurementParameterBase> { item };
                            }
                            else
                            {
                                analogChannels[key].Add(item);
                            }
                            break;
                        case PhaseTypeEnum.BinaryNetwork:
                            if (!binaryChannels.ContainsKey(key))
                            {
                                binaryChannels[key] = new HashSet<MeasurementParameterBase> { item };
                            }
                            else
                            {
                                binaryChannels[key].Add(item);
                            }
                            break;
                        case PhaseTypeEnum.Feeder:
                            if (!feederChannels.ContainsKey(key))
                            {
                                feederChannels[key] = new HashSet<MeasurementParameterBase> { item };
                            }
                            else
                            {
                                feederChannels[key].Add(item);
                            }
                            break;
                        case PhaseTypeEnum.Phase:
                            if (pr.Group == Group.HRMS || pr.Group == Group.TODDFFT || pr.Group == Group.TODD)
                            {
                                // These harmonic-type phase parameters are moved to network 0 and
                                // to the first feeder of that network, or to feeder 1 when no
                                // feeder is found. The group key was already built from the
                                // original values.
                                pr.NetworkNumber = 0;
                                List<uint> feeders;
                                // TryGetFeeders is asked about network 0 because NetworkNumber was
                                // just set to 0. Example: if network 0 has feeders [4, 5],
                                // FeederNumber becomes 4, and when the map has no feeder list for
                                // network 0 it becomes 1. The change is made on the parameter
                                // object from the caller's set.
                                if (channelsMap.TryGetFeeders(pr.NetworkNumber, out feeders))
                                {
                                    pr.FeederNumber = feeders.First();
                                }
                                else
                                {
                                    pr.FeederNumber = 1;
                                }
                            }

                            if (!allresevedChannels.ContainsKey(key))
                            {
                                allresevedChannels[key] = new HashSet<MeasurementParameterBase> { item };
                            }
                            else
                            {
                                allresevedChannels[key].Add(item);
                            }
                            break;
                        case PhaseTypeEnum.NetworkCalculation:
                            if (!measuredOrCalculatedChannels.ContainsKey(key))
                            {
                                measuredOrCalculatedChannels[key] = new HashSet<MeasurementParameterBase> { item };
                            }
                            else
                            {
                                measuredOrCalculatedChannels[key].Add(item);
                            }
                            break;
                    }
                }
            }

            // Each bucket contributes at most one entry per key. The result is a HashSet, so
            // entries that are equal under MeasurementParamBaseWithQuantity's equality merge, and
            // the call order only decides which of the equal entries is kept.
            FilterChannelParameters(result, analogChannelsHarmonics);
            FilterChannelParameters(result, binaryChannelsHarmonics);
            FilterChannelParameters(result, allresevedChannelsHarmonics);
            FilterChannelParameters(result, logicChannelsHarmonics);
            FilterChannelParameters(result, measuredOrCalculatedChannelsHarmonics);
            FilterChannelParameters(result, modelOrModelPlusChannelsHarmonics);
            FilterChannelParameters(result, lineChannelsHarmonics);
            FilterChannelParameters(result, relayChannelsHarmonics);
            FilterNetworkFeederParameters(result, analogChannels);
            FilterNetworkFeederParameters(result, binaryChannels);
            FilterNetworkFeederParameters(result, measuredOrCalculatedChannels);
            FilterNetworkFeederParameters(result, feederChannels);
            FilterNetworkFeederParameters(result, allresevedChannels);


            FilterCustomParameters(result, customCalculatedChannels);

            return result;
        }

        /// <summary>
        /// Example: a group holding QMAX and QMIN yields one Maximum entry built from the QMAX
        /// parameter. In a group holding only QMIN, that parameter's Quantity is set to QMAX on the
        /// object from the caller's set. A group with none of the four quantities adds nothing.
        /// </summary>
        private static void FilterChannelParameters(HashSet<MeasurementParamBaseWithQuantity> result, Dictionary<PQDIFCHannelCollectionKey, HashSet<MeasurementParameterBase>> channelParams)
        {
            foreach (var colection in channelParams.Values)
            {
                // The preference order is DEFAULT, then SUM (shown as Default), then MAXIMUM, then
                // MINIMUM. MINIMUM is shown as Maximum, and the shared parameter's quantity is
                // changed to MAXIMUM.
                var rmsParam = colection.FirstOrDefault(x => x.Quantity == QuantityEnum.Default);
                if (rmsParam != null)
                {
                    result.Add(new MeasurementParamBaseWithQuantity(rmsParam, QuantityType.Default));
                }
                else
                {
                    var sumParam = colection.FirstOrDefault(x => x.Quantity == QuantityEnum.QSUM);
                    if (sumParam != null)
                    {
                        result.Add(new MeasurementParamBaseWithQuantity(sumParam, QuantityType.Default));
                    }
                    else
                    {
                        var maxParam = colection.FirstOrDefault(x => x.Quantity == QuantityEnum.QMAX);
                        if (maxParam != null)
                        {
                            result.Add(new MeasurementParamBaseWithQuantity(maxParam, QuantityType.Maximum));
                        }
                        else
                        {
                            var minParam = colection.FirstOrDefault(x => x.Quantity == QuantityEnum.QMIN);
                            if (minParam != null)
                            {
                                minParam.Quantity = QuantityEnum.QMAX;
                                result.Add(new MeasurementParamBaseWithQuantity(minParam, QuantityType.Maximum));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same preference order and the same in-place QMIN change as
        /// FilterChannelParameters, applied to network-feeder groups.
        /// </summary>
        private static void FilterNetworkFeederParameters(HashSet<MeasurementParamBaseWithQuantity> result, Dictionary<PQDIFNetFeederCollectionKey,
            HashSet<MeasurementParameterBase>> netFeederParams)
        {
            foreach (var colection in netFeederParams.Values)
            {
                var rmsParam = colection.FirstOrDefault(x => x.Quantity == QuantityEnum.Default);
                if (rmsParam != null)
                {
                    result.Add(new MeasurementParamBaseWithQuantity(rmsParam, QuantityType.Default));
                }
                else
                {
                    var sumParam = colection.FirstOrDefault(x => x.Quantity == QuantityEnum.QSUM);
                    if (sumParam != null)
                    {
                        result.Add(new MeasurementParamBaseWithQuantity(sumParam, QuantityType.Default));
                    }
                    else
                    {
                        var maxParam = colection.FirstOrDefault(x => x.Quantity == QuantityEnum.QMAX);
                        if (maxParam != null)
                        {
                            result.Add(new MeasurementParamBaseWithQuantity(maxParam, QuantityType.Maximum));
                        }
                        else
                        {
                            var minParam = colection.FirstOrDefault(x => x.Quantity == QuantityEnum.QMIN);
                            if (minParam != null)
                            {
                                minParam.Quantity = QuantityEnum.QMAX;
                                result.Add(new MeasurementParamBaseWithQuantity(minParam, QuantityType.Maximum));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same preference order and the same in-place QMIN change as
        /// FilterChannelParameters, applied to custom groups keyed by group name and calculation
        /// base.
        /// </summary>
        private static void FilterCustomParameters(HashSet<MeasurementParamBaseWithQuantity> result, Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, HashSet<MeasurementParameterBase>> customParams)
        {
            foreach (var colection in customParams.Values)
            {
                var rmsParam = colection.FirstOrDefault(x => x.Quantity == QuantityEnum.Default);
                if (rmsParam != null)
                {
                    result.Add(new MeasurementParamBaseWithQuantity(rmsParam, QuantityType.Default));
                }
                else
                {
                    var sumParam = colection.FirstOrDefault(x => x.Quantity == QuantityEnum.QSUM);
                    if (sumParam != null)
                    {
                        result.Add(new MeasurementParamBaseWithQuantity(sumParam, QuantityType.Default));
                    }
                    else
                    {
                        var maxParam = colection.FirstOrDefault(x => x.Quantity == QuantityEnum.QMAX);
                        if (maxParam != null)
                        {
                            result.Add(new MeasurementParamBaseWithQuantity(maxParam, QuantityType.Maximum));
                        }
                        else
                        {
                            var minParam = colection.FirstOrDefault(x => x.Quantity == QuantityEnum.QMIN);
                            if (minParam != null)
                            {
                                minParam.Quantity = QuantityEnum.QMAX;
                                result.Add(new MeasurementParamBaseWithQuantity(minParam, QuantityType.Maximum));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds spectrum charts from harmonic parameters. Data sources for analog channels,
        /// binary channels and three network-feeder phase kinds go into maps keyed first by
        /// calculation base and then by channel number or phase. Each calculation base in a map
        /// becomes one chart with one series per channel or phase. Parameters that share both keys
        /// merge into the first one's harmonic range, so harmonics 3, 5 and 7 of one phase end as a
        /// single series spanning 3 to 7.
        /// </summary>
        public static HashSet<MeasurementParametersChartDataSource> CreatePQDIFHarmonicParametersChartDataSourceFor(Guid compID,
            string serverURL, SystemElectricalMap networkFeederAndChannelMap, IEnumerable<MeasurementParamBaseWithQuantity> parametersWithQuantity)
        {
            var harmonicAnalogNetworkFeeders = new Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase, Dictionary<PhaseMeasurementEnum, MeasurementParameterDataSource>>();
            var harmonicBinaryNetworkFeeders = new Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase, Dictionary<PhaseMeasurementEnum, MeasurementParameterDataSource>>();
            var harmonicFeeders = new Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase, Dictionary<PhaseMeasurementEnum, MeasurementParameterDataSource>>();
            var harmonicChannels = new Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase, Dictionary<uint, MeasurementParameterDataSource>>();
            var harmonicBinaryChannels = new Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase, Dictionary<uint, MeasurementParameterDataSource>>();

            foreach (var item in parametersWithQuantity)
            {
                // A parameter that has a single harmonic number is turned into a range from that
                // number to itself. Ranges that belong to the same key are widened later. When
                // MinimumHarmonicNum is null but the maximum is set, the parameter is left as it
                // is.
                item.Parameter.IsHarmonicParameter = true;
                if (item.Parameter.MinimumHarmonicNum == null)
                {
                    if (item.Parameter.MaximumHarmonicNum == null)
                    {
                        item.Parameter.MinimumHarmonicNum = item.Parameter.HarmonicNum.Value;
                        item.Parameter.MaximumHarmonicNum = item.Parameter.HarmonicNum.Value;
                        item.Parameter.HarmonicNum = null;
                    }
                }
                try
                {
                    var quantity = item.Quantity;
                    if (item.Parameter is ChannelMeasurementParameter)
                    {
                        var channelParam = item.Parameter as ChannelMeasurementParameter;
                        ChannelTypeEnum ctype;
                        // Channels unknown to the map are skipped, and this continue moves
                        // straight to the next parameter.
                        if (!networkFeederAndChannelMap.TryGetChannelType(channelParam.ChannelNumber, out ctype))
                            continue;
                        UnitBase units;
                        if (!networkFeederAndChannelMap.TryGetChannelUnits(channelParam.ChannelNumber, out units))
                        {
                            units = null;
                        }
                        string name;
                        if (!networkFeederAndChannelMap.TryGetChannelName(channelParam.ChannelNumber, out name))
                        {
                            name = null;
                        }
                        var paramDescriptor = new ParameterDescriptor
                        {
                            Channel = channelParam.ChannelNumber,
                            ChannelType = ctype,
                            ChannelName = name,
                            CustomUnits = units
                        };

                        var dataSource = new MeasurementParameterDataSource(serverURL, compID, channelParam, quantity,
                            paramDescriptor);

                        // Only analog and binary channels are collected, so a data source built
                        // for any other channel type is dropped.
                        switch (ctype)
                        {
                            case ChannelTypeEnum.Analog:
                                PQDIFAddChannelHarmonicParameterToCollection(harmonicChannels, channelParam, dataSource);
                                break;
                            case ChannelTypeEnum.Binary:
                                PQDIFAddChannelHarmonicParameterToCollection(harmonicBinaryChannels, channelParam, dataSource);
                                break;
                        }
                    }
                    else if (item.Parameter is NetworkFeederMeasurementParameter)
                    {
                        var networkFeederParam = item.Parameter as NetworkFeederMeasurementParameter;

                        string name;
                        if (!networkFeederAndChannelMap.TryGetFeederName(networkFeederParam.FeederNumber, out name))
                        {
                            name = null;
                        }

                        var paramDescriptor = new ParameterDescriptor
                        {
                            Feeder = networkFeederParam.FeederNumber,
                            FeederName = name
                        };

                        var dataSource = new MeasurementParameterDataSource(serverURL, compID, item.Parameter, quantity,
                            paramDescriptor);

                        var phaseType = AttributeHelper.GetType<PhaseTypeEnum>(networkFeederParam.Phase);
                        // Only AnalogNetwork, BinaryNetwork and Feeder phases are collected, so a
                        // data source built for any other phase type is dropped.
                        switch (phaseType)
                        {
                            case PhaseTypeEnum.AnalogNetwork:
                                PQDIFAddNetworkFeederHarmonicParameterDataSourceToCollection(harmonicAnalogNetworkFeeders, networkFeederParam, dataSource);
                                break;
                            case PhaseTypeEnum.BinaryNetwork:
                                PQDIFAddNetworkFeederHarmonicParameterDataSourceToCollection(harmonicBinaryNetworkFeeders, networkFeederParam, dataSource);
                                break;
                            case PhaseTypeEnum.Feeder:
                                PQDIFAddNetworkFeederHarmonicParameterDataSourceToCollection(harmonicFeeders, networkFeederParam, dataSource);
                                break;
                        }
                    }
                }
                catch
                {

                }

            }
            // Charts are added in the order analog channels, binary channels, analog network,
            // binary network and feeders, but the HashSet does not promise to keep that order.
            var resultList = new HashSet<MeasurementParametersChartDataSource>();
            CreateChartDataSourceListForPQdifChannelHarmonicParams(harmonicChannels, resultList);
            CreateChartDataSourceListForPQdifChannelHarmonicParams(harmonicBinaryChannels, resultList);
            CreateChartDataSourceListForPQdifNetworkFeederHarmonicParams(harmonicAnalogNetworkFeeders, resultList);
            CreateChartDataSourceListForPQdifNetworkFeederHarmonicParams(harmonicBinaryNetworkFeeders, resultList);
            CreateChartDataSourceListForPQdifNetworkFeederHarmonicParams(harmonicFeeders, resultList);
            return resultList;
        }

        /// <summary>
        /// Stores a data source under its calculation base and channel number. The first one stored
        /// for a pair stays as it is, and later ones only widen its harmonic range.
        /// </summary>
        private static void PQDIFAddChannelHarmonicParameterToCollection(Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase, Dictionary<uint, MeasurementParameterDataSource>> channelParameters,
            ChannelMeasurementParameter channelParam, MeasurementParameterDataSource paramData)
        {
            try
            {
                if (!channelParameters.ContainsKey(paramData.Parameter.CalcultionBase))
                {
                    channelParameters[paramData.Parameter.CalcultionBase] = new Dictionary<uint, MeasurementParameterDataSource>
                    {
                        {
                            channelParam.ChannelNumber,
                            paramData
                        }
                    };
                }
                else
                if (!channelParameters[paramData.Parameter.CalcultionBase].ContainsKey(channelParam.ChannelNumber))
                {
                    channelParameters[paramData.Parameter.CalcultionBase].Add(channelParam.ChannelNumber, paramData);
                }
                else
                {
                    // The first data source kept for each key absorbs the harmonic range of later
                    // ones, which become its minimum and maximum. The later data sources are then
                    // discarded.
                    var storedData = channelParameters[paramData.Parameter.CalcultionBase][channelParam.ChannelNumber];
                    // Example: a stored range of 3 to 3 and an incoming range of 5 to 5 give a
                    // stored range of 3 to 5, and the incoming data source is not added.
                    if (paramData.Parameter.MinimumHarmonicNum.Value < storedData.Parameter.MinimumHarmonicNum.Value)
                    {
                        storedData.Parameter.MinimumHarmonicNum = paramData.Parameter.MinimumHarmonicNum.Value;
                    }
                    if (paramData.Parameter.MaximumHarmonicNum.Value > storedData.Parameter.MaximumHarmonicNum.Value)
                    {
                        storedData.Parameter.MaximumHarmonicNum = paramData.Parameter.MaximumHarmonicNum.Value;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Stores a data source under its calculation base and phase, using the same merge rule as
        /// the channel version: the first stored one keeps its place, and later ones widen its
        /// range.
        /// </summary>
        private static void PQDIFAddNetworkFeederHarmonicParameterDataSourceToCollection(Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase, Dictionary<PhaseMeasurementEnum, MeasurementParameterDataSource>> networkFeederParameters,
            NetworkFeederMeasurementParameter networkFeederParam, MeasurementParameterDataSource paramData)
        {
            try
            {
                if (!networkFeederParameters.ContainsKey(paramData.Parameter.CalcultionBase))
                {
                    networkFeederParameters[paramData.Parameter.CalcultionBase] = new Dictionary<PhaseMeasurementEnum, MeasurementParameterDataSource>
                    {
                        {
                            networkFeederParam.Phase,
                            paramData
                        }
                    };
                }
                else
                if (!networkFeederParameters[paramData.Parameter.CalcultionBase].ContainsKey(networkFeederParam.Phase))
                {
                    networkFeederParameters[paramData.Parameter.CalcultionBase].Add(networkFeederParam.Phase, paramData);
                }
                else
                {
                    var storedData = networkFeederParameters[paramData.Parameter.CalcultionBase][networkFeederParam.Phase];
                    if (paramData.Parameter.MinimumHarmonicNum.Value < storedData.Parameter.MinimumHarmonicNum.Value)
                    {
                        storedData.Parameter.MinimumHarmonicNum = paramData.Parameter.MinimumHarmonicNum.Value;
                    }
                    if (paramData.Parameter.MaximumHarmonicNum.Value > storedData.Parameter.MaximumHarmonicNum.Value)
                    {
                        storedData.Parameter.MaximumHarmonicNum = paramData.Parameter.MaximumHarmonicNum.Value;
                    }
                }
            }
            catch
            {

            }
        }

        private static void CreateChartDataSourceListForPQdifNetworkFeederHarmonicParams(Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase,
            Dictionary<PhaseMeasurementEnum, MeasurementParameterDataSource>> parametersCollection, HashSet<MeasurementParametersChartDataSource> chartsDataSourceList)
        {
            foreach (var groupedParameters in parametersCollection.Values)
            {
                // A spectrum chart is created for each calculation base, with one series for each
                // phase.
                var chartDataSource = new MeasurementParametersChartDataSource(ChartDisplayType.Spectrum);
                foreach (var parameter in groupedParameters.Values)
                {
                    chartDataSource.AddDataSourceItem(parameter);
                }
                // chartsDataSourceList is a HashSet, so a chart that is equal under the chart
                // type's equality to one already present is not added twice.
                chartsDataSourceList.Add(chartDataSource);
            }
        }

        private static void CreateChartDataSourceListForPQdifChannelHarmonicParams(Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase,
            Dictionary<uint, MeasurementParameterDataSource>> parametersCollection, HashSet<MeasurementParametersChartDataSource> chartsDataSourceList)
        {
            foreach (var groupedParameters in parametersCollection.Values)
            {
                // A spectrum chart is created for each calculation base, with one series for each
                // channel.
                var chartDataSource = new MeasurementParametersChartDataSource(ChartDisplayType.Spectrum);
                foreach (var parameter in groupedParameters.Values)
                {
                    chartDataSource.AddDataSourceItem(parameter);
                }
                chartsDataSourceList.Add(chartDataSource);
            }
        }

        public static List<MeasurementParameterBase> GetComptradeParametersByTopology(TopologyEnum topology, SyncInterval resolution,
            SystemElectricalMap networksFeedersAndChannelsMap)
        {
            var result = new List<MeasurementParameterBase>();

            return result;
        }

        /// <summary>
        /// Each map groups parameter data sources by group name and calculation base. Each key
        /// becomes one chart.
        /// </summary>
        private struct GroupedParametersByPhaseAndChannelType
        {
            /// <summary>
            /// Holds Analog channel parameters and AnalogNetwork phase parameters.
            /// </summary>
            public Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>> VoltageParams;
            /// <summary>
            /// Holds Binary channel parameters and BinaryNetwork phase parameters. Keys that have a
            /// voltage partner are removed while the charts are built.
            /// </summary>
            public Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>> CurrentParams;
            /// <summary>
            /// Holds Reserved channel parameters and NetworkCalculation phase parameters.
            /// </summary>
            public Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>> FrequencyParams;
            /// <summary>
            /// Holds Logic channel parameters.
            /// </summary>
            public Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>> DigitalInputParams;
            /// <summary>
            /// Holds MeasuredOrCalculated channel parameters.
            /// </summary>
            public Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>> DigitalOutputParams;
            /// <summary>
            /// Holds Model and ModelPlus channel parameters.
            /// </summary>
            public Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>> AnalogInputParams;
            /// <summary>
            /// Holds Line and ModelLine channel parameters.
            /// </summary>
            public Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>> AnalogOutputParams;
            /// <summary>
            /// Holds Relay channel parameters.
            /// </summary>
            public Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>> RelayParams;
            /// <summary>
            /// Holds network-feeder parameters whose phase type is Feeder.
            /// </summary>
            public Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>> PowerParams;
            /// <summary>
            /// Holds network-feeder parameters whose phase type is Phase.
            /// </summary>
            public Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>> LineParams;
            /// <summary>
            /// Holds every CustomMeasurementParameter.
            /// </summary>
            public Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>> CustomParams;
            /// <summary>
            /// Holds channel types and phase types that no other field takes.
            /// </summary>
            public Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>> UnclassifiedParams;
        }

        /// <summary>
        /// Sorts each data source into one bucket by parameter kind and by channel type or phase
        /// type, keyed by group name and calculation base. Custom parameters are checked first and
        /// channel parameters next, and everything else is treated as a network-feeder parameter.
        /// Within a key, the list order follows the HashSet's enumeration.
        /// </summary>
        private static GroupedParametersByPhaseAndChannelType GroupParametersByPhaseAndChannelType(HashSet<MeasurementParameterDataSource> parameters)
        {
            var voltageParams = new Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>>();
            var currentParams = new Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>>();
            var frequencyParams = new Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>>();
            var digitalInputsParams = new Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>>();
            var digitalOutputsParams = new Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>>();
            var analogInputParams = new Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>>();
            var analogOutputParams = new Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>>();
            var releParams = new Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>>();
            var powerParams = new Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>>();
            var lineParams = new Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>>();
            var customParams = new Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>>();
            var unclassifiedParams = new Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>>();
            foreach (var param in parameters)
            {
                var parameterBase = param.Parameter;
                // Tuple keys compare by value, so data sources with the same group name and
                // calculation base share one list in whichever bucket they fall into.
                var key = new Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>(parameterBase.GetGroupName(), parameterBase.CalcultionBase);
                if (parameterBase is CustomMeasurementParameter)
                {
                    if (!customParams.ContainsKey(key))
                    {
                        customParams[key] = new List<MeasurementParameterDataSource> { param };

                    }
                    else
                    {
                        customParams[key].Add(param);
                    }
                }
                else if (parameterBase is ChannelMeasurementParameter)
                {
                    // ChannelType.Value throws when the data source was built without a channel
                    // descriptor.
                    switch (param.ChannelType.Value)
                    {
                        case ChannelTypeEnum.Analog:
                            if (!voltageParams.ContainsKey(key))
                            {
                                voltageParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                voltageParams[key].Add(param);
                            }
                            break;
                        case ChannelTypeEnum.Binary:
                            if (!currentParams.ContainsKey(key))
                            {
                                currentParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                currentParams[key].Add(param);
                            }
                            break;
                        case ChannelTypeEnum.Reserved:
                            if (!frequencyParams.ContainsKey(key))
                            {
                                frequencyParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                frequencyParams[key].Add(param);
                            }
                            break;
                        case ChannelTypeEnum.Logic:
                            if (!digitalInputsParams.ContainsKey(key))
                            {
                                digitalInputsParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                digitalInputsParams[key].Add(param);
                            }
                            break;
                        case ChannelTypeEnum.MeasuredOrCalculated:
                            if (!digitalOutputsParams.ContainsKey(key))
                            {
                                digitalOutputsParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                digitalOutputsParams[key].Add(param);
                            }
                            break;
                        case ChannelTypeEnum.Model:
                        case ChannelTypeEnum.ModelPlus:
                            if (!analogInputParams.ContainsKey(key))
                            {
                                analogInputParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                analogInputParams[key].Add(param);
                            }
                            break;
                        case ChannelTypeEnum.Line:
                        case ChannelTypeEnum.ModelLine:
                            if (!analogOutputParams.ContainsKey(key))
                            {
                                analogOutputParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                analogOutputParams[key].Add(param);
                            }
                            break;
                        case ChannelTypeEnum.Relay:
                            if (!releParams.ContainsKey(key))
                            {
                                releParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                releParams[key].Add(param);
                            }
                            break;
                        default:
                            if (!unclassifiedParams.ContainsKey(key))
                            {
                                unclassifiedParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                unclassifiedParams[key].Add(param);
                            }
                            break;
                    }
                }
                else
                {
                    var netwFeeder = param.Parameter as NetworkFeederMeasurementParameter;
                    // Channel and phase kinds are mapped onto these buckets: Analog goes to
                    // voltage, Binary to current, and Reserved and NetworkCalculation to
                    // frequency.
                    var phaseType = AttributeHelper.GetType<PhaseTypeEnum>(netwFeeder.Phase);
                    switch (phaseType)
                    {
                        case PhaseTypeEnum.AnalogNetwork:
                            if (!voltageParams.ContainsKey(key))
                            {
                                voltageParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                voltageParams[key].Add(param);
                            }
                            break;
                        case PhaseTypeEnum.BinaryNetwork:
                            if (!currentParams.ContainsKey(key))
                            {
                                currentParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                currentParams[key].Add(param);
                            }
                            break;
                        case PhaseTypeEnum.Feeder:
                            if (!powerParams.ContainsKey(key))
                            {
                                powerParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                powerParams[key].Add(param);
                            }
                            break;
                        case PhaseTypeEnum.Phase:
                            if (!lineParams.ContainsKey(key))
                            {
                                lineParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                lineParams[key].Add(param);
                            }
                            break;
                        case PhaseTypeEnum.NetworkCalculation:
                            if (!frequencyParams.ContainsKey(key))
                            {
                                frequencyParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                frequencyParams[key].Add(param);
                            }
                            break;
                        default:
                            if (!unclassifiedParams.ContainsKey(key))
                            {
                                unclassifiedParams[key] = new List<MeasurementParameterDataSource> { param };

                            }
                            else
                            {
                                unclassifiedParams[key].Add(param);
                            }
                            break;
                    }
                }
            }

            // The struct is a value type, so the returned copy holds references to the same
            // dictionaries built above.
            var resultDictionaries = new GroupedParametersByPhaseAndChannelType();
            resultDictionaries.VoltageParams = voltageParams;
            resultDictionaries.CurrentParams = currentParams;
            resultDictionaries.FrequencyParams = frequencyParams;
            resultDictionaries.DigitalInputParams = digitalInputsParams;
            resultDictionaries.DigitalOutputParams = digitalOutputsParams;
            resultDictionaries.AnalogInputParams = analogInputParams;
            resultDictionaries.AnalogOutputParams = analogOutputParams;
            resultDictionaries.RelayParams = releParams;
            resultDictionaries.PowerParams = powerParams;
            resultDictionaries.LineParams = lineParams;
            resultDictionaries.CustomParams = customParams;
            resultDictionaries.UnclassifiedParams = unclassifiedParams;

            return resultDictionaries;
        }

        /// <summary>
        /// Adds one chart for each key, in the dictionary's enumeration order, with every data
        /// source of that key. Unlike the voltage and current helper, entries are added without a
        /// null check, and an empty dictionary adds no charts.
        /// </summary>
        private static void CreateChartDataSourceListForComponent(Guid compID, Dictionary<Tuple<string, FENROBEX.Data.Measurements.Enums.CalculationBase>, List<MeasurementParameterDataSource>> groupedParams,
            ref List<MeasurementParametersChartDataSource> charts, ChartDisplayType chartType)
        {
            foreach (var groupNameAndCaclulation in groupedParams.Keys)
            {
                var chart = CreateChartDataSouce(chartType);
                foreach (var param in groupedParams[groupNameAndCaclulation])
                {
                    chart.AddDataSourceItem(param);
                }
                charts.Add(chart);
            }
        }

        #endregion
    }
}
