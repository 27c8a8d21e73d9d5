/*
 * Turns template chart definitions, whose parameter codes carry "*" placeholders, into chart data
 * sources bound to one component (server URL plus Guid) and one feeder, and turns chart data
 * sources back into such code lists. CreateDataSourceFromFeeder walks the template charts and
 * hands each to CreateDataSouceFromTemplate, which dispatches on the chart type. Parameter charts
 * go through a fixed chain: GetTemplateParametersByFeeder substitutes channel, network, feeder and
 * source numbers into the codes. GenerateParametersWithQuantittyFromTemplateParametersCode then
 * turns the codes into parameters with a quantity, and CreateParametersDataSources wraps each one
 * with names and units from the SystemElectricalMap. ConvertChartDataSourceToListOfParametersKeys
 * goes the other way and puts "*" back in place of the feeder number. Everything is static; the
 * only shared data are the constant captions, which select code groups by substring match.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows.Media;
using FENROBEX.CommonUI.Template;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Measurements;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.Utils
{
    /// <summary>
    /// Holds no mutable state, so its methods can be called in any order; each one builds its
    /// result from its arguments.
    /// </summary>
    public static class MeasurementParametersChartCommonUtils
    {
        #region const data

        /// <summary>
        /// Used both to pick feeder codes by substring and to find where the feeder number starts
        /// when a code is turned back into a template; RemoveParmameterDependecies expects "FEEDER"
        /// to be followed by one separator character before the number.
        /// </summary>
        private const string FEEDER_CAPTION = "FEEDER";
        private const string NETWORK_CAPTION = "NET";
        private const string SOURCE_CAPTION = "SRC";
        private const string CHANNEL_CAPTION = "CH";
        /// <summary>
        /// Codes that do not contain this text are passed through unchanged as "other" codes. Codes
        /// that do contain it are kept only when they also match one of the captions above.
        /// </summary>
        private const string STD_CAPTION = "STD_";
        /// <summary>
        /// These four tokens are read from an event chart's template parameters as on/off flags and
        /// written back in the same form by ConvertChartDataSourceToListOfParametersKeys.
        /// </summary>
        private const string EVENTS_SYSTEM = "SYSTEM";
        private const string EVENTS_PQ = "PQ";
        private const string EVENTS_IO = "IO";
        private const string EVENTS_CUSTOM = "CustomEvents";
        /// <summary>
        /// Passed as the range count whenever a StatisticsChartDataSource is built here, on both
        /// the template path and the plain factory path.
        /// </summary>
        public const int DEFAULT_NUMBER_OF_RANGES = 20;
        #endregion
        #region Public methodes

        /// <summary>
        /// Fills the supplied view data source in place and returns that same instance.
        /// component.Item1 is used as the server URL and Item2 as the component Guid. Channels are
        /// passed as null, so channel codes keep their "*" unexpanded. An empty topology container
        /// still sets the display name, the view settings and the parent.
        /// </summary>
        public static InvestigationViewDataSource CreateDataSourceFromFeeder(InvestigationViewDataSource viewDataSource,
            InvestigationDataSource investigationData,
            Tuple<string, Guid> component, 
            SystemElectricalMap map,
            uint feeder, 
            TemplateTopologyEnum templateTopology,
            TemplateTopologyContainer topologyContainer,
            HashSet<MeasurementParameterBase> supportedParameters)
        {
            List<ChartDataSourceBase> chartsToAdd = new List<ChartDataSourceBase>();
            if (!topologyContainer.IsEmpty)
            {
                foreach (TemplateChart templateChart in topologyContainer.Charts)
                {
                    ChartDisplayType chartType = ChartDisplayType.Trend;
                    // Enum.TryParse is case-sensitive here, and the initial Trend value is
                    // overwritten either way. A chart type string that does not name a
                    // ChartDisplayType skips that chart silently, without an error.
                    if (!Enum.TryParse(templateChart.ChartType, out chartType)) continue;

                    ChartDataSourceBase chartToAdd = CreateDataSouceFromTemplate(component.Item2, component.Item1, map, null, feeder, templateTopology, templateChart, chartType, supportedParameters);
                    // Display settings are defaulted only when the created data source carries
                    // none, so settings that CreateDataSouceFromTemplate did set are kept.
                    if (chartToAdd.ChartDisplaySettings == null)
                    {
                        chartToAdd.ChartDisplaySettings = new ChartDisplaySettings();
                        chartToAdd.ChartDisplaySettings.DisplayMode = ChartDisplayMode.Regular;
                        chartToAdd.ChartDisplaySettings.IsLegendBoxVisible = true;
                    }
                    chartsToAdd.Add(chartToAdd);
                }
            }

            // The parent link is set on each chart before the charts join the view's container.
            foreach (var chartDataSource in chartsToAdd)
            {
                chartDataSource.ParentViewDataSource = viewDataSource;
            }
            
            string feederName = string.Empty;
            // When the map has no name for the feeder, the caption is the translated "Feeder" word
            // plus the number; for example, feeder 3 gives "Feeder 3" with the default text.
            if (!map.TryGetFeederName(feeder, out feederName))
            {
                feederName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_FeederCaption", "Feeder") + " " + feeder;
            }

            viewDataSource.DisplayName = feederName;
            viewDataSource.ChartsContainer.AddRange(chartsToAdd);
            // Runs after AddRange so that the newly added charts are in the container when
            // resolutions are applied.
            viewDataSource.SetResolutionToAllParameters();

            if (viewDataSource.ViewDisplaySettings == null)
            {
                viewDataSource.ViewDisplaySettings = new ViewDisplaySettings();
            }

            // A null investigation leaves any parent the view already had unchanged.
            if (investigationData != null)
            {
                viewDataSource.ParentInvestigationDataSource = investigationData;
            }
            
            return viewDataSource;
        }

        /// <summary>
        /// Dispatches on chartType. Scatter, event and statistics charts are built here by hand;
        /// the other parameter charts go through CreateChartDataSource. serverURL and compID tie
        /// every parameter data source and event container to one component. channels, when given,
        /// expands "*" in channel codes once per channel.
        /// </summary>
        public static ChartDataSourceBase CreateDataSouceFromTemplate(Guid compID,string serverURL,SystemElectricalMap lastSystemElectricalMap, HashSet<int> channels, uint feeder, TemplateTopologyEnum templateTopology, TemplateChart chartDataTemplate, ChartDisplayType chartType, HashSet<MeasurementParameterBase> supportedParameters)
        {
            switch (chartType)
            {
                case ChartDisplayType.ScatterParameter:
                    ScatterParametersChartDataSource scatterParamsChartDataSource = new ScatterParametersChartDataSource(chartType);
                    List<string> xyParamsCodes = new List<string>();
                    // A scatter template must have exactly three parameters. With any other count,
                    // an empty scatter chart comes back with no XY item and no resolution set.
                    if (chartDataTemplate.Parameters.Count == 3)
                    {
                        //First 2 are for XY the 3'rd is for sync by
                        xyParamsCodes.Add(chartDataTemplate.Parameters[0]);
                        xyParamsCodes.Add(chartDataTemplate.Parameters[1]);
                        // ConvertChartDataSourceToListOfParametersKeys writes the X parameter's
                        // SyncInterval.ToString() into this third slot, which is the value read
                        // back here.
                        string syncBy = chartDataTemplate.Parameters[2];
                        var xyMeasurmentParams = GetTemplateParametersByFeeder(xyParamsCodes, feeder, lastSystemElectricalMap, templateTopology, supportedParameters, channels);
                        var parameterDataSources = CreateParametersDataSources(compID, serverURL, lastSystemElectricalMap, xyMeasurmentParams);
                        SyncInterval sync;
                        IntervalSynchronized enumSync;
                        // A value that names an IntervalSynchronized member is used directly.
                        // Otherwise the first three characters are skipped and the rest is parsed
                        // as a double in the current culture, so a shorter string or a non-numeric
                        // tail throws.
                        if (Enum.TryParse(syncBy, out enumSync))
                        {
                            sync = new SyncInterval(enumSync);
                        }
                        else
                        {
                            sync = new SyncInterval(double.Parse(syncBy.Substring(3)));
                        }                 
                        // Fewer than two data sources can result when codes yield no parameters or
                        // when items are dropped by CreateParametersDataSources. In that case no
                        // XY pair is added, but the resolution below is still applied.
                        if (parameterDataSources.Count >= 2)
                        {
                            MeasurementParametersXYDataSource paramsXYDS = new MeasurementParametersXYDataSource(parameterDataSources.ElementAt(0), parameterDataSources.ElementAt(1), null, null);
                            scatterParamsChartDataSource.AddDataSourceItem(paramsXYDS);
                        }
                        scatterParamsChartDataSource.SetResolution(sync);
                    }
                    return scatterParamsChartDataSource;
                // Scatter-event charts read their events through an EventsSeriesDataSource, while
                // Event and Unipede charts share the ComponentEventsContainer setup below.
                case ChartDisplayType.ScatterEvent:
                    ScatterEventsChartDataSource scatterEventSource = CreateScatterEventDataSource(chartDataTemplate, chartType);
                    scatterEventSource.SetEventsContainer(new EventsSeriesDataSource(serverURL, compID));

                    return scatterEventSource;
                case ChartDisplayType.Event:
                    EventsChartDataSource events = CreateEventDataSource(chartDataTemplate, chartType);
                    events.SetEventsContainer(new ComponentEventsContainer(serverURL, compID));
                    return events;
                case ChartDisplayType.Unipede:
                    EventsChartDataSource unipedeEventDataSource = CreateEventDataSource(chartDataTemplate, chartType);
                    unipedeEventDataSource.SetEventsContainer(new ComponentEventsContainer(serverURL, compID));
                    return unipedeEventDataSource;
                case ChartDisplayType.Statistics:
                    // Statistics charts are built directly rather than through
                    // CreateChartDataSource, because their parameters are attached with the server
                    // URL and component Guid through AddComponentParameters.
                    StatisticsChartDataSource statisticsParamsChartDataSource = new StatisticsChartDataSource(ChartDisplayType.Statistics, DEFAULT_NUMBER_OF_RANGES, true);
                    var statisticsParams = GetTemplateParametersByFeeder(chartDataTemplate.Parameters, feeder, lastSystemElectricalMap, templateTopology, supportedParameters, channels);
                    var statisticsParameterDataSources = CreateParametersDataSources(compID, serverURL, lastSystemElectricalMap, statisticsParams);
                    statisticsParamsChartDataSource.AddComponentParameters(serverURL, compID, statisticsParameterDataSources);
                    
                    return statisticsParamsChartDataSource;
                case ChartDisplayType.Summary:
                    var mesaurmentParamsForSummary = GetTemplateParametersByFeeder(chartDataTemplate.Parameters, feeder, lastSystemElectricalMap, templateTopology, supportedParameters, channels);
                    // Summary charts show each parameter once with MinMaxAvg, whatever quantities
                    // the template codes listed.
                    mesaurmentParamsForSummary = AggregateParameters(mesaurmentParamsForSummary);
                    return CreateChartDataSource(serverURL, compID, lastSystemElectricalMap, mesaurmentParamsForSummary, chartType);
                case ChartDisplayType.Energy:
                    var mesaurmentParamsForEnerty = GetTemplateParametersByFeeder(chartDataTemplate.Parameters, feeder, lastSystemElectricalMap, templateTopology, supportedParameters, channels);
                    // For Energy, CreateChartDataSouce returns an EnergyParametersChartDataSource,
                    // so this as-cast yields a non-null instance.
                    EnergyParametersChartDataSource energyParameterDataSource = CreateChartDataSource(serverURL, compID, lastSystemElectricalMap, mesaurmentParamsForEnerty, chartType) as EnergyParametersChartDataSource;
                    EnergyChartLayoutType energyLayoutType;
                    // A layout named in the template is applied and marked as non-default.
                    // Otherwise StackedBars is used and IsDefaultChartLayout keeps its constructor
                    // value.
                    if (Enum.TryParse(chartDataTemplate.ChartLayout, out energyLayoutType))
                    {
                        energyParameterDataSource.EnergyChartLayout = energyLayoutType;
                        energyParameterDataSource.IsDefaultChartLayout = false;
                    }
                    else
                    {
                        energyParameterDataSource.EnergyChartLayout = EnergyChartLayoutType.StackedBars;
                    }
                    return energyParameterDataSource;
                default:
                    // Any type not handled above, such as Trend, Grid, Spectrum, Phasor or
                    // CyclicHistogram, gets its concrete class from CreateChartDataSouce.
                    var mesaurmentParams = GetTemplateParametersByFeeder(chartDataTemplate.Parameters, feeder, lastSystemElectricalMap, templateTopology, supportedParameters, channels);
                    return CreateChartDataSource(serverURL, compID, lastSystemElectricalMap, mesaurmentParams, chartType);
            }
        }

        /// <summary>
        /// Creates an empty chart of the requested type, then adds one data source item per built
        /// parameter data source. Because those come from a HashSet, equal data sources are added
        /// only once.
        /// </summary>
        public static MeasurementParametersChartDataSource  CreateChartDataSource(string serverURL,Guid compID, SystemElectricalMap lastSystemElectricalMap, List<MeasurementParamBaseWithQuantity> mesaurmentParams, ChartDisplayType chdt)
        {
            MeasurementParametersChartDataSource paramsDSBase = CreateChartDataSouce(chdt);
            var measurementParams = CreateParametersDataSources(compID, serverURL, lastSystemElectricalMap, mesaurmentParams);
            foreach (var measurmentParameter in measurementParams)
            {
                paramsDSBase.AddDataSourceItem(measurmentParameter);
            }
            return paramsDSBase;
        }

        /// <summary>
        /// Maps a chart type to the concrete measurement-parameter chart class. Types not listed in
        /// the switch leave the result null.
        /// </summary>
        public static MeasurementParametersChartDataSource CreateChartDataSouce(ChartDisplayType chartType)
        {
            MeasurementParametersChartDataSource paramsDSBase = null;
            switch (chartType)
            {
                case ChartDisplayType.Statistics:
                    paramsDSBase = new StatisticsChartDataSource(chartType,DEFAULT_NUMBER_OF_RANGES,true);
                    break;
                case ChartDisplayType.Energy:
                    paramsDSBase = new EnergyParametersChartDataSource(chartType);
                    break;
                case ChartDisplayType.Grid:
                    paramsDSBase = new GridChartDataSource(chartType);
                    break;
                case ChartDisplayType.CyclicHistogram:
                    paramsDSBase = new CyclicHistogramChartDataSource(chartType);
                    break;
                case ChartDisplayType.Trend:
                    paramsDSBase = new MeasurementParametersChartDataSource(chartType);
                    break;
                case ChartDisplayType.Spectrum:
                    paramsDSBase = new SpectrumChartDataSource(chartType);
                    break;
                case ChartDisplayType.Phasor:
                    paramsDSBase = new PhasorChartDataSource(chartType);
                    break;
                case ChartDisplayType.Summary:
                    paramsDSBase = new SummaryChartDataSource(chartType);
                    break;
            }
            
            return paramsDSBase;
        }

        #region CreateDataSources

        /// <summary>
        /// Builds concrete parameter codes from template codes in group order: channel, network,
        /// feeder, source, then other. Each "*" is replaced with that group's number; Replace
        /// changes every "*" in the code, not just the first. Groups are found by substring, so a
        /// code containing two captions is added once for each group it matches. The codes are then
        /// handed to the quantity generator.
        /// </summary>
        public static List<MeasurementParamBaseWithQuantity> GetTemplateParametersByFeeder(IEnumerable<string> parametersCodes, uint feeder,SystemElectricalMap systemElectricalMap, 
                                                                                            TemplateTopologyEnum topology, HashSet<MeasurementParameterBase> supportedParams = null, HashSet<int> channels = null)
        {
            List<string> resultParametersCodes = new List<string>();
            
            #region Handle Channel params

            IEnumerable<string> channelParams = parametersCodes.Where(x => x.Contains(CHANNEL_CAPTION));

            // With channels {1, 3} and two channel codes, four codes come out, ordered by channel
            // first and code second. With no channels given, the codes are kept verbatim with "*"
            // in them.
            if (channels != null && channels.Count > 0)
            {
                foreach (var channel in channels)
                {
                    foreach (var channelParam in channelParams)
                    {
                        string str = channelParam.Replace("*", channel.ToString());
                        resultParametersCodes.Add(str);
                    }
                }
            }
            else
            {
                foreach (var channelParam in channelParams)
                {
                    resultParametersCodes.Add(channelParam);
                }
            }

            #endregion

            #region Handle Network params

            IEnumerable<string> networksParams = parametersCodes.Where(x => x.Contains(NETWORK_CAPTION));
            uint networkNumber = 0;
            // Count() is checked first so the map lookup runs only when network codes exist. If
            // the feeder has no network in the map, every network code is dropped from this group.
            if (networksParams.Count() > 0 && systemElectricalMap.TryGetNetwork(feeder, out networkNumber))
            {
                foreach (var netWorkParam in networksParams)
                {
                    string str = netWorkParam.Replace("*", networkNumber.ToString());
                    resultParametersCodes.Add(str);
                }
            }

            #endregion

            #region Handle Feeder params

            // Feeder codes take the requested feeder number; for example, feeder 2 turns every "*"
            // into "2".
            IEnumerable<string> feedersParams = parametersCodes.Where(x => x.Contains(FEEDER_CAPTION));
            foreach (var feederParam in feedersParams)
            {
                string str = feederParam.Replace("*", feeder.ToString());
                resultParametersCodes.Add(str);
            }

            #endregion

            #region Handle Src params

            IEnumerable<string> srcParams = parametersCodes.Where(x => x.Contains(SOURCE_CAPTION));
            foreach (var srcParam in srcParams)
            {
                // Source codes always get "1", whatever feeder is requested.
                string str = srcParam.Replace("*", "1");
                resultParametersCodes.Add(str);
            }

            #endregion

            #region Handle any other groups params

            // Codes without "STD_" are appended unchanged, including ones already expanded above,
            // so such a code can appear both substituted and raw. A "STD_" code that matches no
            // caption is dropped.
            IEnumerable<string> stdOtherParams = parametersCodes.Where(x => !x.Contains(STD_CAPTION));
            resultParametersCodes.AddRange(stdOtherParams);
            #endregion


            return GenerateParametersWithQuantittyFromTemplateParametersCode(resultParametersCodes, supportedParams, feeder);
        }

        /// <summary>
        /// Wraps each parameter in a MeasurementParameterDataSource for the given component.
        /// Channel and feeder parameters get a ParameterDescriptor filled from the map, and other
        /// parameters get the colour carried in the input instead. Results go into a HashSet, so
        /// items equal under the data source's equality collapse to one.
        /// </summary>
        public static HashSet<MeasurementParameterDataSource> CreateParametersDataSources(Guid compID, string serverURL, SystemElectricalMap networkFeederAndChannelMap, IEnumerable<MeasurementParamBaseWithQuantity> parametersWithQuantity)
        {
            HashSet<MeasurementParameterDataSource> measurementParametersList = new HashSet<MeasurementParameterDataSource>();
            foreach (var paramWithQuantity in parametersWithQuantity)
            {
                // An exception while building one item skips only that item; the rest of the list
                // is still processed.
                try
                {
                    QuantityType quantity = paramWithQuantity.Quantity;
                    if (paramWithQuantity.Parameter is ChannelMeasurementParameter)
                    {
                        ChannelMeasurementParameter channelParam = paramWithQuantity.Parameter as ChannelMeasurementParameter;
                        ChannelTypeEnum channelType = ChannelTypeEnum.ElectricalVoltage;
                        // A channel parameter whose channel has no type in the map produces no
                        // data source at all.
                        if (networkFeederAndChannelMap.TryGetChannelType(channelParam.ChannelNumber, out channelType))
                        {
                            FENROBEX.Data.Common.Units.UnitBase unitBase = null;
                            // Missing units or names are stored as null in the descriptor, not as
                            // defaults.
                            if (!networkFeederAndChannelMap.TryGetChannelUnits(channelParam.ChannelNumber, out unitBase))
                            {
                                unitBase = null;
                            }
                            //In case that there is no specific name for this channel then the channel type name would be used
                            string channelName;
                            if (!networkFeederAndChannelMap.TryGetChannelName(channelParam.ChannelNumber, out channelName))                            
                            {
                                channelName = null;
                            }
                            ParameterDescriptor measurmentParameterDescriptor = new ParameterDescriptor();
                            measurmentParameterDescriptor.Channel = channelParam.ChannelNumber;
                            measurmentParameterDescriptor.ChannelType = channelType;
                            measurmentParameterDescriptor.ChannelName = channelName;
                            measurmentParameterDescriptor.CustomUnits = unitBase;
                            MeasurementParameterDataSource measurementParam = new MeasurementParameterDataSource(serverURL, compID, channelParam, quantity, measurmentParameterDescriptor, null);
                            measurementParametersList.Add(measurementParam);
                        }
                    }
                    else if (paramWithQuantity.Parameter is NetworkFeederMeasurementParameter)
                    {
                        // Only the feeder number and its map name are put into the descriptor;
                        // other descriptor fields stay at their defaults.
                        uint feederNumber = (paramWithQuantity.Parameter as NetworkFeederMeasurementParameter).FeederNumber;
                        string feederNumberName = null;
                        if (!networkFeederAndChannelMap.TryGetFeederName(feederNumber, out feederNumberName))
                        {
                            feederNumberName = null;
                        }
                        ParameterDescriptor measurmentParameterDescriptor = new ParameterDescriptor();
                        measurmentParameterDescriptor.Feeder = feederNumber;
                        measurmentParameterDescriptor.FeederName = feederNumberName;
                        MeasurementParameterDataSource measurementParam = new MeasurementParameterDataSource(serverURL, compID, paramWithQuantity.Parameter, quantity, measurmentParameterDescriptor, null);
                        measurementParametersList.Add(measurementParam);
                    }
                    else
                    {
                        // This branch gets no descriptor and is the only one that passes the
                        // template colour on.
                        MeasurementParameterDataSource measurementParam = new MeasurementParameterDataSource(serverURL, compID, paramWithQuantity.Parameter, quantity, null, paramWithQuantity.Color);
                        measurementParametersList.Add(measurementParam);
                    }
                }
                catch
                {
                    continue;
                }
            }
            return measurementParametersList;
        }

        /// <summary>
        /// Scatter-event settings come from the template's last parameter. Any failure falls back
        /// to CBEMA settings, including an empty parameter list, where Last() throws.
        /// </summary>
        public static ScatterEventsChartDataSource CreateScatterEventDataSource(TemplateChart chartDataTemplate, ChartDisplayType chartType)
        {
            ScatterEventsChartDataSource scatterEvents = new ScatterEventsChartDataSource(chartType, null);
            if (chartType == ChartDisplayType.ScatterEvent)
            {
                try
                {
                    ScatterEventsChartSettings settings = new ScatterEventsChartSettings(chartDataTemplate.Parameters.Last());
                    scatterEvents.ScatterEventsChartSettings = settings;
                }
                catch (Exception)
                {
                    // Settings are assigned only for ScatterEvent; for any other chart type they
                    // are left as the constructor set them.
                    scatterEvents.ScatterEventsChartSettings = new ScatterEventsChartSettings(ScatterEventChartTypeEnum.CBEMA);
                }
            }
            return scatterEvents;
        }

        /// <summary>
        /// The event-type flags come from exact, case-sensitive token matches in the template
        /// parameters, and duplicate tokens collapse in the set.
        /// </summary>
        public static EventsChartDataSource CreateEventDataSource(TemplateChart chartDataTemplate, ChartDisplayType chartType)
        {
            EventsChartDataSource events = new EventsChartDataSource(chartType);
            HashSet<string> eventsSettings = new HashSet<string>(chartDataTemplate.Parameters);
            // An empty parameter list leaves all four flags at the EventsChartDataSource defaults
            // instead of turning them off.
            if (eventsSettings.Count > 0)
            {
                events.GetPQEvents = eventsSettings.Contains(EVENTS_PQ);
                events.GetIOEvents = eventsSettings.Contains(EVENTS_IO);
                events.GetSystemEvents = eventsSettings.Contains(EVENTS_SYSTEM);
                events.GetCustomEvents = eventsSettings.Contains(EVENTS_CUSTOM);
            }
            if (chartType == ChartDisplayType.ScatterEvent)
            {
                try
                {
                    ScatterEventsChartSettings settings = new ScatterEventsChartSettings(chartDataTemplate.Parameters.Last());
                    events.ScatterEventsChartSettings = settings;
                }
                catch (Exception)
                {
                    events.ScatterEventsChartSettings = new ScatterEventsChartSettings(ScatterEventChartTypeEnum.CBEMA);
                }
            }
            return events;
        }

        /// <summary>
        /// Builds a short label for a parameter. For a feeder parameter it is the group description
        /// followed by the phase description. For a channel parameter it is "CH", the channel
        /// number and the group description. For any other parameter it is the translated group
        /// name.
        /// </summary>
        public static string GetParameterDetails(MeasurementParameterDataSource paramDataSource)
        {
            string paramDetails = string.Empty;
            if (paramDataSource.Parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter feederParam = paramDataSource.Parameter as NetworkFeederMeasurementParameter;
                paramDetails = EnumHelper.Description(((StandardMeasurementParameter)feederParam).Group);
                paramDetails = paramDetails + " " + EnumHelper.Description(feederParam.Phase);
            }
            else if (paramDataSource.Parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter channelParameter = paramDataSource.Parameter as ChannelMeasurementParameter;
                paramDetails = "CH " + channelParameter.ChannelNumber.ToString() + " " + EnumHelper.Description(((StandardMeasurementParameter)channelParameter).Group);
            }
            else
            {
                // A null default is passed here, so a group name with no translation yields
                // whatever TranslationManager returns for a missing default.
                paramDetails = TranslationManager.Instance.TranslateOrSetDefault(paramDataSource.Parameter.GetGroupName(), null);
            }
            return paramDetails;
        }

        /// <summary>
        /// Produces the template code list for a chart, the reverse of CreateDataSouceFromTemplate.
        /// Parameter charts give one code per parameter, event charts give flag tokens, and scatter
        /// charts give X, Y and sync. A chart of an unexpected class yields an empty list.
        /// </summary>
        public static List<string> ConvertChartDataSourceToListOfParametersKeys(ChartDataSourceBase chartDataSource,ParametersTemplateType templateType)
        {
            List<string> paramsKeys = new List<string>();
            switch (chartDataSource.ChartType)
            {
                case ChartDisplayType.Statistics:
                    var statisticsParams = (chartDataSource as StatisticsChartDataSource).GetAllParameterSeriesDataSourceList();
                    foreach (var param in statisticsParams)
                    {
                        string key = ConvertParameterToTemplateCodeString(param,templateType);
                        paramsKeys.Add(key);
                    }
                    break;
                case ChartDisplayType.ScatterParameter:
                    ScatterParametersChartDataSource scatterParamsChartDataSource = chartDataSource as ScatterParametersChartDataSource;

                    // Only the first XY pair is saved, which matches the three-parameter layout
                    // the scatter template reader expects.
                    if (scatterParamsChartDataSource.XYDataSourceList.Any())
                    {
                        string xKey = ConvertParameterToTemplateCodeString(scatterParamsChartDataSource.XYDataSourceList.First().XDataSource,templateType);
                        string yKey = ConvertParameterToTemplateCodeString(scatterParamsChartDataSource.XYDataSourceList.First().YDataSource,templateType);
                        paramsKeys.Add(xKey);
                        paramsKeys.Add(yKey);
                        paramsKeys.Add(scatterParamsChartDataSource.XYDataSourceList.First().XDataSource.Parameter.SyncInterval.ToString());
                    }
                    break;
                case ChartDisplayType.Event:
                case ChartDisplayType.Unipede:
                    EventsChartDataSource events = chartDataSource as EventsChartDataSource;
                    // Tokens are written in the order custom, IO, PQ, system.
                    // CreateEventDataSource matches by set membership, so this order does not
                    // matter when the list is read back.
                    if (events.GetCustomEvents)
                    {
                        paramsKeys.Add(EVENTS_CUSTOM);
                    }
                    if (events.GetIOEvents)
                    {
                        paramsKeys.Add(EVENTS_IO);
                    }
                    if (events.GetPQEvents)
                    {
                        paramsKeys.Add(EVENTS_PQ);
                    }
                    if (events.GetSystemEvents)
                    {
                        paramsKeys.Add(EVENTS_SYSTEM);
                    }
                    if (events.ColumnsToDisplay != null)
                    {
                        // Columns are joined with "$" after a "Columns" prefix; for example,
                        // columns A and B give "Columns$A$B". CreateEventDataSource checks only
                        // the four event tokens, so this entry does not change the flags when read
                        // back.
                        StringBuilder sb = new StringBuilder("Columns");
                        foreach (string column in events.ColumnsToDisplay)
                        {
                            sb.Append("$" + column);
                        }
                        paramsKeys.Add(sb.ToString());
                    }
                    break;
                case ChartDisplayType.ScatterEvent:
                    ScatterEventsChartDataSource scatterEvents = chartDataSource as ScatterEventsChartDataSource;
                    if (scatterEvents.ScatterEventsChartSettings != null)
                    {
                        paramsKeys.Add(scatterEvents.ScatterEventsChartSettings.ToString());
                    }
                    break;
                default:
                    // The as-cast gives null for charts that are not measurement-parameter charts,
                    // and those add no keys.
                    var parameters = chartDataSource as MeasurementParametersChartDataSource;
                    if (parameters != null)
                    {
                        var Params = parameters.GetAllParameterSeriesDataSourceList();
                        foreach (var param in Params)
                        {
                            string key = ConvertParameterToTemplateCodeString(param,templateType);
                            paramsKeys.Add(key);
                        }
                    }
                    break;
            }
            return paramsKeys;
        }

        /// <summary>
        /// Expands only channel codes, once per given channel. A null or empty channel set produces
        /// an empty list. Feeder 0 is passed on to the generator.
        /// </summary>
        public static List<MeasurementParamBaseWithQuantity> GetTemplateParametersByChannelOnly(List<string> parametersCodes, SystemElectricalMap lastSystemElectricalMap, HashSet<int> channels, HashSet<MeasurementParameterBase> supportedParameters)
        {
            List<string> resultParametersCodes = new List<string>();
            #region Handle Channel params

            IEnumerable<string> channelParams = parametersCodes.Where(x => x.Contains(CHANNEL_CAPTION));

            if (channels != null && channels.Count > 0)
            {
                foreach (var channel in channels)
                {
                    foreach (var channelParam in channelParams)
                    {
                        string str = channelParam.Replace("*", channel.ToString());
                        resultParametersCodes.Add(str);
                    }
                }
            }

            #endregion

            return GenerateParametersWithQuantittyFromTemplateParametersCode(resultParametersCodes, supportedParameters, 0);
        }

        #endregion

        #endregion
        #region Private methodes

        /// <summary>
        /// Wraps the parameter with its quantity and appends it to the list. For a feeder parameter
        /// with a non-zero source number, the FeederNumber on the wrapped object is overwritten
        /// with feederID.
        /// </summary>
        private static MeasurementParamBaseWithQuantity AddParameterToResult(MeasurementParameterBase parameter, QuantityType quantity, uint feederID, ref List<MeasurementParamBaseWithQuantity> resultParametersWithQuantity)
        {
            MeasurementParamBaseWithQuantity param = new MeasurementParamBaseWithQuantity( parameter, quantity);
            NetworkFeederMeasurementParameter feederParam = param.Parameter as NetworkFeederMeasurementParameter;
            if (feederParam != null && feederParam.SRCNumber != 0)
            {
                feederParam.FeederNumber = feederID;
            }
            resultParametersWithQuantity.Add(param);
            return param;
        }

        /// <summary>
        /// Each code can expand into several parameters through the factory. Each parameter's
        /// QuantityEnum is mapped to a QuantityType: QMIN to MinMax, QAVG to Avg, QSAMPLE to
        /// Sample, and QSUM to Sum.
        /// </summary>
        private static List<MeasurementParamBaseWithQuantity> GenerateParametersWithQuantittyFromTemplateParametersCode(List<string> resultParametersCodes, HashSet<MeasurementParameterBase> supportedParameters, uint feederID)
        {
            List<MeasurementParamBaseWithQuantity> resultParametersWithQuantity = new List<MeasurementParamBaseWithQuantity>();

            foreach (var paramCode in resultParametersCodes)
            {

                var measParams = MeasurementParameterFactory.GenerateListOfMeasurementParameters(paramCode);
                foreach (var param in measParams)
                {
                    // Any other quantity, such as QMAX, is not added, so a MinMax entry comes only
                    // from the QMIN parameter.
                    if (param.Quantity == QuantityEnum.QMIN)
                    {
                        AddParameterToResult(param, QuantityType.MinMax, feederID, ref resultParametersWithQuantity);
                    }
                    else if (param.Quantity == QuantityEnum.QAVG)
                    {
                        AddParameterToResult(param, QuantityType.Avg, feederID, ref resultParametersWithQuantity);
                    }
                    else if (param.Quantity == QuantityEnum.QSAMPLE)
                    {
                        AddParameterToResult(param, QuantityType.Sample, feederID, ref resultParametersWithQuantity);
                    }
                    else if (param.Quantity == QuantityEnum.QSUM)
                    {
                        AddParameterToResult(param, QuantityType.Sum, feederID, ref resultParametersWithQuantity);
                    }
                }
            }
            return resultParametersWithQuantity;
        }

        /// <summary>
        /// Gives every parameter the same QMIN quantity before it goes into a set. Entries that
        /// then compare equal under the parameter's equality are kept once, and each survivor gets
        /// MinMaxAvg. Output order follows the set's enumeration.
        /// </summary>
        private static List<MeasurementParamBaseWithQuantity> AggregateParameters(List<MeasurementParamBaseWithQuantity> mesaurmentParams)
        {
            List<MeasurementParamBaseWithQuantity> aggredParameters = new List<MeasurementParamBaseWithQuantity>();
            HashSet<MeasurementParameterBase> stopsecond = new HashSet<MeasurementParameterBase>();
            foreach (var paramWithQuantity in mesaurmentParams)
            {
                // The quantity is set on the object returned by Clone, not on the parameter object
                // held by the input list.
                MeasurementParameterBase param = paramWithQuantity.Parameter.Clone() as MeasurementParameterBase;
                param.Quantity = QuantityEnum.QMIN;
                stopsecond.Add(param);
            }
            foreach (var param in stopsecond)
            {
                MeasurementParamBaseWithQuantity paramWithQuantity = new MeasurementParamBaseWithQuantity(param, QuantityType.MinMaxAvg);
                aggredParameters.Add(paramWithQuantity);
            }
            return aggredParameters;
        }

        /// <summary>
        /// Builds a parameter's code without its quantity, replaces a feeder number with "*", then
        /// appends the quantity suffix. For example, MinMaxAvg appends "#QMIN#QMAX#QAVG" and Avg
        /// appends "#QAVG". A quantity not listed in the switch adds no suffix.
        /// </summary>
        private static string ConvertParameterToTemplateCodeString(MeasurementParameterDataSource parameter, ParametersTemplateType templateType)
        {
            string result = parameter.Parameter.BuildCodeStrWithoutQuantity();
            string charSeperator = "#";
            if (parameter.Parameter is NetworkFeederMeasurementParameter)
            {

                int chIndex = result.IndexOf(FEEDER_CAPTION);
                // When "FEEDER" is at index 0 or absent, the code keeps its number unchanged; only
                // a match after the first character is rewritten.
                if (chIndex > 0)
                {
                    result = RemoveParmameterDependecies(result, chIndex);
                }
                else
                {
                    charSeperator = "#";
                }
            }
            else if (parameter.Parameter is ChannelMeasurementParameter)
            {
                if (templateType == ParametersTemplateType.LibraryTemplate)
                {
                    charSeperator = "#";
                }
            }
            else charSeperator = "#";
            switch (parameter.Quantity)
            {
                case QuantityType.MinMax:
                    result += charSeperator + QuantityEnum.QMIN.ToString() + "#" + QuantityEnum.QMAX.ToString();
                    break;
                case QuantityType.Avg:
                    result += charSeperator + QuantityEnum.QAVG.ToString();
                    break;
                case QuantityType.Sample:
                    result += charSeperator + QuantityEnum.QSAMPLE.ToString();
                    break;
                case QuantityType.Max:
                    result += charSeperator + QuantityEnum.QMAX.ToString();
                    break;
                case QuantityType.MinMaxAvg:
                    result += charSeperator + QuantityEnum.QMIN.ToString() + "#" + QuantityEnum.QMAX.ToString() + "#" + QuantityEnum.QAVG.ToString();
                    break;
                case QuantityType.Sum:
                    result += charSeperator + QuantityEnum.QSUM.ToString();
                    break;
            }
            return result;
        }

        /// <summary>
        /// Replaces the characters from seven places after index up to the next '_' (or the end of
        /// the string) with a single "*". For example, "X_FEEDER_12_Y" with index 2 starts at 9,
        /// counts "12" as length 2, and returns "X_FEEDER_*_Y".
        /// </summary>
        private static string RemoveParmameterDependecies(string parameterCode,int index)
        {
            int start = index + 7; // 7 for "FEEDER_" before the feeder number
            int length = 0;
            for (int i = start; i < parameterCode.Length; i++)
            {
                if (parameterCode[i] == '_')
                {
                    break;
                }
                else
                {
                    length++;
                }
            }
            // Remove needs start to be no larger than the string length, so the code must have at
            // least seven characters from index onward.
            parameterCode = parameterCode.Remove(start, length);
            parameterCode = parameterCode.Insert(start, "*");
            return parameterCode;
        }
       
        #endregion
    }
}
