/*
 * Builds the investigation data source for an uploaded COMTRADE recording.
 * TestandSetPresetConfiguration first finds the .cfg/.dat pair among the uploaded names,
 * downloading both into a temporary folder when the upload went over FTP. It then asks the
 * investigation service for a preset and stores it in _presetConfigurations, in the Busy case only
 * after the user confirms it and it is sent back to the server. BuildDataSource polls the
 * component's instant configuration every two seconds until a record time range is known, widens
 * that range with AddMargins, derives a sampling interval and calls CreateDataSource.
 * CreateDataSource fetches the electrical map, sorts the preset's channels with ParseParameters
 * and fills one Comtrade view with per-feeder voltage and current charts, grouped digital and
 * relay charts, and one chart per custom-measurement unit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.CommonUI.Data;
using System.Windows.Media;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Protocols.PQDIF;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Common;
using FENROBEX.Client.Infrastructers.Enums.Upload;
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.FTP;
using FENROBEX.PQZxml;
using TelroLor;

namespace FENROBEX.Client.Investigation.Data.FileToInvestigationBuilder.DataSourceBuilders
{
    /// <summary>
    /// Component-based builder for COMTRADE uploads; the preset gathered during the preset step is
    /// kept in a field and later drives which channels become charts.
    /// </summary>
    public class ComtradeBuilder : ComponentBasedFileBuilder
    {
        #region Const
        /// <summary>
        /// Digital inputs, digital outputs and relays are split into charts of at most this many
        /// channels each.
        /// </summary>
        private const int MAX_NUMBER_OF_CHANNLE_SIN_1_CHART=5;
        /// <summary>
        /// Cap on the number of digital-input, digital-output and relay charts together; feeder and
        /// custom-measurement charts are not counted against it.
        /// </summary>
        private const int MAX_CHARTS_TO_SHOW = 20;
        /// <summary>
        /// Number of polls that see a non-empty PQDIF record XML and still keep waiting before that
        /// XML is parsed and its first record's times are used.
        /// </summary>
        private const int NUMBER_OF_TIMES_TO_WAIT_FOR_HISTORICAL_BEFORE_USE_PQDIF_REC = 2;
        #endregion
        #region Members
        /// <summary>
        /// Set to a fresh container at the start of TestandSetPresetConfiguration and replaced by
        /// the service's preset on OK or Busy; CreateDataSource reads its channel configurations
        /// and fails with InputOutputException while it is null.
        /// </summary>
        private ConfigurationParameterAndValueContainer _presetConfigurations;
        /// <summary>
        /// Palette for custom-measurement parameters: within one unit group the n-th parameter
        /// takes COLORS[n % 10], so the eleventh parameter of a unit reuses Blue.
        /// </summary>
        private readonly List<Color> COLORS = new List<Color>() { Colors.Blue, Colors.Red, Colors.Green, Colors.Yellow, Colors.Black,Colors.Purple,Colors.Pink,Colors.Brown,Colors.Coral,Colors.Cyan };
        #endregion
        #region Constructors
        public ComtradeBuilder(UploadFilesObject filesToUpload, System.Threading.CancellationToken cancellationToken) : base(filesToUpload, cancellationToken) { }
        #endregion

        #region Overrides
        /// <summary>
        /// A location for the heaviest mathematic computation in order to create investigation view data source
        /// </summary>
        protected override FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>> BuildDataSource(ConfigurationParameterAndValueContainer presetConfigurations)
        {
            //waiting for the processing to finish and figure out start& end - which is alos part of the presets
            PQZDateTime startTime = PQZDateTime.MaxValue, endTime=PQZDateTime.MinValue;
            // Filled only once the PQDIF record XML has been seen on more polls than
            // NUMBER_OF_TIMES_TO_WAIT_FOR_HISTORICAL_BEFORE_USE_PQDIF_REC allows.
            PQDifRecordIfoContainer pdifRecords = null;
            string iso;
            // Counts polls on which the PQDIF XML was present but deliberately not used yet.
            int historicalRetryCount=0;
            var sw = new Stopwatch();
            sw.Start();
            // The loop keeps polling while no start time is known, the processing timeout has not
            // elapsed and UploadingFilesIsFinished is false; leaving with startTime still at
            // MaxValue leads to the InputOutputException return below.
            while ((startTime == PQZDateTime.MaxValue) && (sw.Elapsed < TIMEOUT_FOR_INVESTIGATION_FILE_PROCESSING) && (!UploadingFilesIsFinished))
            {
                // Cancellation is checked before the sleep, before the network request and after
                // handling each OK response, so a cancel is noticed within at most one two-second
                // wait or one request.
                if (CancellationToken.IsCancellationRequested)
                {                    
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Cancel);
                }
                // An error state reported by the base builder ends the wait at once with an
                // input/output status rather than waiting for the timeout.
                if(InErrorState)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.InputOutputException);
                }
                // Fixed two-second pause between polls; with the timeout this bounds how many
                // requests are sent.
                System.Threading.Thread.Sleep(2000); //wait for 2 seconds
                //ask for current intervel of parsed record by dates
                var parameters = new List<ConfigurationParameterBase>()
                {
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONFIG_PARAM_IS_RECORD_PARSING_IN_DONE),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONFIG_PARAM_IS_RECORD_PROCESSING_IN_DONE),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONFIG_PARAM_CURRENT_START_TIME_IN_RECORDS),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONFIG_PARAM_CURRENT_END_TIME_IN_RECORDS),
                    StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONFIG_PARAM_PQ_DIF_REACORDS_XML)
                };

                // One record asks for all five parameters at once, so the completion flags, the
                // current time range and the PQDIF XML in the reply come from the same snapshot.
                var request = new FENROBEX.Data.RecordsContainer.Records.GetInstantConfigurationRecord(_componentID.Value, parameters);
                // This poll goes to _server with its own session ID, whereas CreateDataSource and
                // the preset request use _server.RootServer.
                var instantConfigurationFENROBEXRequest = new FENROBEXRequest(Guid.NewGuid(), _server.SessionID);
                instantConfigurationFENROBEXRequest.AddRecord(request);

                if (CancellationToken.IsCancellationRequested)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Cancel);
                }
                //ask for instant configuration
                var requestInstantconfigurationResponse = this._investigationService.GetCommunicationService().Request(instantConfigurationFENROBEXRequest, _server.URL);

                // A non-OK reply is ignored and the loop simply polls again after the next sleep.
                if (requestInstantconfigurationResponse.ResponseStatus == PQZStatus.OK)
                {
                    // Only the first record of the reply is examined; if it is not an
                    // InstantConfigurationRecord the cast yields null and this poll changes
                    // nothing.
                    var record = requestInstantconfigurationResponse.Response.GetRecords().First() as FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord;                    
                    if(record != null)
                    {                       
                        // The two completion parameters are read as PQZDateTime values; while the
                        // first one is still MaxValue the current start/end parameters are not
                        // consulted at all.
                        startTime = record.Configuration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.CONFIG_PARAM_IS_RECORD_PARSING_IN_DONE);
                        endTime = record.Configuration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.CONFIG_PARAM_IS_RECORD_PROCESSING_IN_DONE);
                        // Once the completion value is no longer MaxValue, the time range is taken
                        // from the current start and end times reported in the records, which also
                        // ends the loop.
                        if(startTime != PQZDateTime.MaxValue)
                        {
                            startTime = record.Configuration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.CONFIG_PARAM_CURRENT_START_TIME_IN_RECORDS);
                            endTime = record.Configuration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.CONFIG_PARAM_CURRENT_END_TIME_IN_RECORDS);
                        }
                        // The PQDIF record XML can supply a time range even when the completion
                        // value never changes.
                        iso = record.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.CONFIG_PARAM_PQ_DIF_REACORDS_XML);
                        if (!string.IsNullOrEmpty(iso))
                        {
                            // Example: with the limit at 2, the first and second polls that see
                            // XML raise the count to 1 and 2; the third such poll parses the XML.
                            if(historicalRetryCount < NUMBER_OF_TIMES_TO_WAIT_FOR_HISTORICAL_BEFORE_USE_PQDIF_REC)
                            {
                                historicalRetryCount++;
                            }
                            else
                            {
                                // Only the first parsed PQDIF record is used for the range; its
                                // start and end replace any times read above on this poll.
                                pdifRecords = PQZxmlReader.ReadPQDifRecords(iso);
                                startTime = new PQZDateTime(pdifRecords.Records.First().StartTime);
                                endTime = new PQZDateTime(pdifRecords.Records.First().EndTime);
                            }
                        }
                    }
                    if (CancellationToken.IsCancellationRequested)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Cancel);
                    }
                }
            }
            // Copies of the discovered range that AddMargins receives by reference.
            PQZDateTime stWithMargin, endWithMargin;
            // startTime still at MaxValue means neither the completion flags nor the PQDIF XML
            // produced a range before the loop ended.
            if(startTime != PQZDateTime.MaxValue)
            {
                stWithMargin = startTime;
                endWithMargin = endTime;
            }
            else
            {
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.InputOutputException);
            }            
            // These initial values are placeholders; AddMargins assigns both through its out
            // parameters.
            var st = PQZDateTime.MaxValue;
            var end = PQZDateTime.MinValue;
            AddMargins(ref stWithMargin, ref endWithMargin, out st, out end);
            var result = FENROBEX.CommonUI.Data.FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>.Empty;
            try
            {
                // The interval is the margin-widened span divided evenly into the wished number of
                // points, e.g. a 600-second span with 1200 points gives a 0.5-second interval.
                var numOfPoints = Globals.GetWishedNumOfPoints(null);
                var interval = (double)(end - st).TotalSeconds / numOfPoints;
                // This single SyncInterval becomes the resolution of every chart parameter built
                // in CreateDataSource.
                var insResoultion = new SyncInterval(interval);
                // The presetConfigurations argument is passed on, but CreateDataSource reads the
                // _presetConfigurations field.
                result = CreateDataSource(insResoultion, st, end, presetConfigurations);
            }
            catch(Exception ex)
            {
                // Exceptions raised while building the charts are also caught inside
                // CreateDataSource, so this catch mainly covers the interval arithmetic and the
                // resolution construction.
                UILoggerUtils.LogException(ex);
                return new FENROBEXResultStatusPair<IEnumerable<CommonUI.Data.InvestigationDataSource>>(null, PQZStatus.InputOutputException);
            }           
            // A cancel that arrives while the data source is being built discards the finished
            // result and reports Cancel instead.
            if (CancellationToken.IsCancellationRequested)
            {
                return new FENROBEXResultStatusPair<IEnumerable<CommonUI.Data.InvestigationDataSource>>(null, PQZStatus.Cancel);
            }
            return result;
        }

        /// <summary>
        /// Produces a single InvestigationDataSource holding at most one Comtrade view; the view is
        /// attached only if at least one chart was built, so an OK result can carry a data source
        /// with no views.
        /// </summary>
        protected override FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>> CreateDataSource(SyncInterval resolution, PQZDateTime startTime, PQZDateTime endTime,ConfigurationParameterAndValueContainer presetConfigurations)
        {
            // Requires the preset step to have stored a configuration; without it there are no
            // channel definitions to chart.
            if (this._presetConfigurations == null)
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.InputOutputException);
            // The data source is keyed by the server URL and component ID pair used to fetch its
            // measurements.
            InvestigationDataSource investigationData = new InvestigationDataSource(new HashSet<Tuple<string,Guid>>() { new Tuple<string, Guid>(_server.URL,_componentID.Value) });            
            try
            {
                //get configuration
                var configurationFENROBEXRequest = new FENROBEXRequest(Guid.NewGuid(), this._server.RootServer.SessionID);
                // First record: the component's current electrical map configuration, which is
                // needed to resolve channels and feeders in each chart.
                var getInstantConfigurationRecord = new GetInstantConfigurationRecord(_componentID.Value, new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONFIG_PARAM_CURRENT_MAP_CONFIGURATION) });
                var prameterContainer = new ConfigurationParameterAndValueContainer();
                prameterContainer.AddParamWithValue(StandardConfigurationEnum.CONFIG_PARM_INTERNAL_REQUEST_START_TIME, PQZDateTime.MinValue);
                prameterContainer.AddParamWithValue(StandardConfigurationEnum.CONFIG_PARM_INTERNAL_REQUEST_END_TIME, PQZDateTime.MaxValue);
                // Second record: a reanalyse operation over the widest possible range, MinValue to
                // MaxValue; its response carries the custom measurement map read further down.
                var operationRequest = new OperationRequestRecord(_componentID.Value, OperationType.ReanalyseOperation, prameterContainer);
                configurationFENROBEXRequest.AddRecord(getInstantConfigurationRecord);
                configurationFENROBEXRequest.AddRecord(operationRequest);

                // Both records travel in one request to the root server, and their responses are
                // read back by position (0 and 1) in the order the records were added.
                var requestConfigurationRespons = this._investigationService.GetCommunicationService().Request(configurationFENROBEXRequest, this._server.RootServer.URL);
                // A failed request returns its own status, not InputOutputException, so the caller
                // can see why it failed.
                if(requestConfigurationRespons.ResponseStatus != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<CommonUI.Data.InvestigationDataSource>>(null, requestConfigurationRespons.ResponseStatus);
                }
                var getInstantConfigRecord = requestConfigurationRespons.Response.GetRecord(0) as FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord;
                var operationRespose = requestConfigurationRespons.Response.GetRecord(1) as OperationResponseRecord;
                string stringElectricalMap;
                SystemElectricalMap networksFeedersAndChannelsMap = null;
                // A missing configuration record, a missing map parameter or an empty map string
                // all end with InputOutputException; charting does not proceed without a map.
                if (getInstantConfigRecord != null && getInstantConfigRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.CONFIG_PARAM_CURRENT_MAP_CONFIGURATION, out stringElectricalMap))
                {
                    if (!string.IsNullOrEmpty(stringElectricalMap))
                    {
                        networksFeedersAndChannelsMap = new SystemElectricalMap(stringElectricalMap);
                    }
                    else
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.InputOutputException);
                    }
                }
                else
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.InputOutputException);
                }
                Dictionary<uint, List<TagConfigEnum>> voltageByFeeder;
                Dictionary<uint, List<TagConfigEnum>> currentByFeeder;
                List<uint> digitalInputs;
                List<uint> digitalOutputs;
                List<uint> relays;
                // Only preset entries whose parameter is a ChannelConfiguration are kept, grouped
                // by channel number, so each group holds every setting of one channel.
                ParseParameters(_presetConfigurations.GetAllConfigurationsParameterAndValues().Where(conf => conf.ConfigurationParameter is ChannelConfiguration).GroupBy(conf => ((ChannelConfiguration)conf.ConfigurationParameter).Channel),
                    out voltageByFeeder, out currentByFeeder, out digitalInputs, out digitalOutputs, out relays);
                // The feeder set is the union of feeders that have voltage tags and feeders that
                // have current tags, so a feeder with only one kind still gets its chart.
                var feeders = new HashSet<uint>(voltageByFeeder.Keys);
                foreach(uint key in currentByFeeder.Keys)
                {
                    feeders.Add(key);
                }
                //voltage/current by feeder
                var viewDataSource = new InvestigationViewDataSource(ViewDisplayType.Comtrade, startTime, endTime, resolution);
                // The argument 1 is passed to SetDefaultName for the single view this builder
                // creates.
                viewDataSource.SetDefaultName(1);
                // Feeder charts are added first and do not count toward MAX_CHARTS_TO_SHOW.
                AddViewPerFeeder(resolution, startTime, endTime, investigationData, networksFeedersAndChannelsMap, voltageByFeeder, currentByFeeder, feeders, viewDataSource);
                //digital inputs, digital outputs and relays
                int numOfCharts = 0;
                // Each pass builds one chart; index advances inside the body, and numOfCharts
                // rises in the for-increment even on passes that end with continue.
                for (int index = 0; (index < digitalInputs.Count && numOfCharts < MAX_CHARTS_TO_SHOW); numOfCharts++)
                {
                    var measurementParams = new List<MeasurementParamBaseWithQuantity>();
                    // The strict < means a full chunk is taken only while more channels remain
                    // beyond it. Example: 12 inputs give charts of 5 (0-4), 5 (5-9) and 2 (10-11);
                    // exactly 5 inputs go through the else branch and form one chart of 5.
                    if (index + MAX_NUMBER_OF_CHANNLE_SIN_1_CHART < digitalInputs.Count)
                    {
                        for (int i = 0; i < MAX_NUMBER_OF_CHANNLE_SIN_1_CHART; i++)
                        {
                            MeasurementParamBaseWithQuantity param = new MeasurementParamBaseWithQuantity(new ChannelMeasurementParameter(digitalInputs[index], Group.CommufacRMS_AMPLITUDE, resolution,
                                CalculationBase.BAUTO, QuantityEnum.QAVG, AvgCalculationType.Weighted), QuantityType.MeasurementData);
                            measurementParams.Add(param);
                            index++;
                        }
                    }
                    else
                    {
                        // The remainder branch drains every leftover channel into this chart,
                        // which ends the outer loop on its next test.
                        for (; index < digitalInputs.Count; index++)
                        {
                            MeasurementParamBaseWithQuantity param = new MeasurementParamBaseWithQuantity(new ChannelMeasurementParameter(digitalInputs[index], Group.CommufacRMS_AMPLITUDE, resolution,
                                CalculationBase.BAUTO, QuantityEnum.QAVG, AvgCalculationType.Weighted), QuantityType.MeasurementData);
                            measurementParams.Add(param);
                        }
                    }
                    // A pass that collected no parameters adds no chart but has still used one of
                    // the chart slots.
                    if (measurementParams.Count <= 0)
                    {
                        continue;
                    }
                    // Every chart is built against the root server URL and the component ID, with
                    // the electrical map used to resolve the channels.
                    var chart = MeasurementParametersChartUtils.CreateChartDataSource(_server.RootServer.URL, _componentID.Value, networksFeedersAndChannelsMap, measurementParams, ChartDisplayType.Trend);
                    // The chart is linked back to its view before it is added to the view's
                    // container.
                    chart.ParentViewDataSource = viewDataSource;
                    viewDataSource.ChartsContainer.Add(chart);
                }
                // Digital outputs follow the same chunking as digital inputs but use a different
                // Group value for their parameters and continue the shared chart count.
                for (int index = 0; (index < digitalOutputs.Count && numOfCharts < MAX_CHARTS_TO_SHOW); numOfCharts++)
                {
                    var measurementParams = new List<MeasurementParamBaseWithQuantity>();
                    // Same full-chunk test as for inputs: a full chunk of 5 is taken only while
                    // more than 5 outputs remain from index.
                    if (index + MAX_NUMBER_OF_CHANNLE_SIN_1_CHART < digitalOutputs.Count)
                    {
                        for (int i = 0; i < MAX_NUMBER_OF_CHANNLE_SIN_1_CHART; i++)
                        {
                            MeasurementParamBaseWithQuantity param = new MeasurementParamBaseWithQuantity(new ChannelMeasurementParameter(digitalOutputs[index], Group.CommufacDIF_AMPLITUDE, resolution,
                                CalculationBase.BAUTO, QuantityEnum.QAVG, AvgCalculationType.Weighted), QuantityType.MeasurementData);
                            measurementParams.Add(param);
                            index++;
                        }
                    }
                    else
                    {
                        // Leftover outputs, 5 or fewer, all go into this final chart.
                        for (; index < digitalOutputs.Count; index++)
                        {
                            MeasurementParamBaseWithQuantity param = new MeasurementParamBaseWithQuantity(new ChannelMeasurementParameter(digitalOutputs[index], Group.CommufacDIF_AMPLITUDE, resolution,
                                CalculationBase.BAUTO, QuantityEnum.QAVG, AvgCalculationType.Weighted), QuantityType.MeasurementData);
                            measurementParams.Add(param);
                        }
                    }
                    // Same skip as for inputs; the chart slot is used anyway.
                    if (measurementParams.Count <= 0)
                    {
                        continue;
                    }
                    // The output chart is built and linked the same way as the input charts.
                    var chart = MeasurementParametersChartUtils.CreateChartDataSource(_server.RootServer.URL, _componentID.Value, networksFeedersAndChannelsMap, measurementParams, ChartDisplayType.Trend);
                    chart.ParentViewDataSource = viewDataSource;
                    viewDataSource.ChartsContainer.Add(chart);
                }
                // Relays use the same chunking again, with the Group.LF_DIGITAL parameter group,
                // and can only use the chart slots that inputs and outputs have left below 20.
                for (int index = 0; (index < relays.Count && numOfCharts < MAX_CHARTS_TO_SHOW); numOfCharts++)
                {
                    var measurementParams = new List<MeasurementParamBaseWithQuantity>();
                    // A full chunk of 5 relays is taken only while more than 5 remain from index.
                    if (index + MAX_NUMBER_OF_CHANNLE_SIN_1_CHART < relays.Count)
                    {
                        for (int i = 0; i < MAX_NUMBER_OF_CHANNLE_SIN_1_CHART; i++)
                        {
                            MeasurementParamBaseWithQuantity param = new MeasurementParamBaseWithQuantity(new ChannelMeasurementParameter(relays[index], Group.LF_DIGITAL, resolution,
                                CalculationBase.BAUTO, QuantityEnum.QAVG, AvgCalculationType.Weighted), QuantityType.MeasurementData);
                            measurementParams.Add(param);
                            index++;
                        }
                    }
                    else
                    {
                        // The remaining relays form the last relay chart.
                        for (; index < relays.Count; index++)
                        {
                            MeasurementParamBaseWithQuantity param = new MeasurementParamBaseWithQuantity(new ChannelMeasurementParameter(relays[index], Group.LF_DIGITAL, resolution,
                                CalculationBase.BAUTO, QuantityEnum.QAVG, AvgCalculationType.Weighted), QuantityType.MeasurementData);
                            measurementParams.Add(param);
                        }
                    }
                    // Same skip as in the other two loops.
                    if (measurementParams.Count <= 0)
                    {
                        continue;
                    }
                    // Each relay chart is built against the root server URL with the same map as
                    // the other charts.
                    var chart = MeasurementParametersChartUtils.CreateChartDataSource(_server.RootServer.URL, _componentID.Value, networksFeedersAndChannelsMap, measurementParams, ChartDisplayType.Trend);
                    chart.ParentViewDataSource = viewDataSource;
                    viewDataSource.ChartsContainer.Add(chart);
                }
                //Display Custom
                string customMap;
                // The custom measurement map comes from the reanalyse operation's result, not from
                // the preset; the success flag of this lookup is not checked before the string is
                // parsed.
                operationRespose.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.CONFIG_PARAM_CUSTOM_MEASURMENTS_MAP_DEFITINITION, out customMap);
                IEnumerable<CustomMeasurementParameter> customMeasurementParameters = PQZxmlReader.ReadCustomMeasurmentsParameters(customMap);
                // Custom parameters are grouped by the string returned from GetUnits, and each
                // group becomes one chart, so quantities sharing a unit are plotted together.
                var customerParametersByType = new Dictionary<string, HashSet<MeasurementParamBaseWithQuantity>>();
                foreach (CustomMeasurementParameter customParam in customMeasurementParameters)
                {
                    // Each parameter is cloned before its interval and quantity are changed, so
                    // the objects returned by the reader are not modified.
                    CustomMeasurementParameter customParamToDisplay = customParam.Clone() as CustomMeasurementParameter;
                    // Custom parameters are forced onto the same resolution and the QAVG quantity
                    // as the channel and feeder charts.
                    customParamToDisplay.SyncInterval = resolution;
                    customParamToDisplay.Quantity = QuantityEnum.QAVG;
                    HashSet<MeasurementParamBaseWithQuantity> setOfCustomParametersByType;
                    // The first parameter seen with a given unit creates that unit's set; later
                    // ones join it.
                    if (!customerParametersByType.TryGetValue(customParamToDisplay.GetUnits(), out setOfCustomParametersByType))
                    {
                        setOfCustomParametersByType = new HashSet<MeasurementParamBaseWithQuantity>();
                        customerParametersByType.Add(customParamToDisplay.GetUnits(), setOfCustomParametersByType);
                    }
                    // The colour index is the set's size before this parameter is added. Example:
                    // the third parameter of a unit finds two in the set and gets COLORS[2],
                    // Green.
                    MeasurementParamBaseWithQuantity paramWithType = new MeasurementParamBaseWithQuantity(customParamToDisplay, QuantityType.MeasurementData,0,null,COLORS[setOfCustomParametersByType.Count%COLORS.Count]);
                    // HashSet membership depends on MeasurementParamBaseWithQuantity's equality,
                    // so parameters it considers equal are kept only once.
                    setOfCustomParametersByType.Add(paramWithType);
                }
                // One chart per unit group; these charts are not limited by MAX_CHARTS_TO_SHOW.
                foreach (KeyValuePair<string, HashSet<MeasurementParamBaseWithQuantity>> pair in customerParametersByType)
                {
                    var chart = MeasurementParametersChartUtils.CreateChartDataSource(_server.RootServer.URL, _componentID.Value, networksFeedersAndChannelsMap, pair.Value.ToList(), ChartDisplayType.Trend);
                    chart.ParentViewDataSource = viewDataSource;
                    viewDataSource.ChartsContainer.Add(chart);
                }
                // A view without charts is dropped, but the data source is still returned with OK
                // status.
                if (viewDataSource.ChartsContainer.Count > 0)
                {
                    viewDataSource.ParentInvestigationDataSource = investigationData;
                    // Called after all charts are added so that every parameter in the view
                    // receives the view's resolution.
                    viewDataSource.SetResolutionToAllParameters();
                    investigationData.ViewDataSources.Add(viewDataSource);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building is logged and reported as an input/output failure.
                UILoggerUtils.LogException(ex);
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.InputOutputException);
            }
            return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(new List<InvestigationDataSource>() { investigationData }, PQZStatus.OK);
        }

        /// <summary>
        /// Always answers true for this builder.
        /// </summary>
        protected override bool NeedCheckForAPreset()
        {
            return true;
        }

        /// <summary>
        /// Gets the COMTRADE preset for the uploaded file pair. OK stores it as is; Busy shows it
        /// to the user and, if confirmed, sends it back to the component; any other status is
        /// returned unchanged. Exceptions are only logged, so the method then returns the value res
        /// held at that point.
        /// </summary>
        protected override async System.Threading.Tasks.Task<PQZStatus> TestandSetPresetConfiguration()
        {
            PQZStatus res = PQZStatus.OK;
            // Reset first so a previous preset is never reused when this call fails before the
            // service answers.
            this._presetConfigurations = new ConfigurationParameterAndValueContainer();
            try
            {
                var datFileName = string.Empty;
                var cfgFileName = string.Empty;
                // Only the COMTRADE entry of the uploaded files is used, and only the first
                // .cfg/data pair found in its response list.
                this.ExtractFirstFilesNames(_filesToUpload.Files[SupportedFileFormatType.COMTRADE].Response, out cfgFileName, out datFileName);
                DirectoryInfo localDownloadFolderPathInfo = null;
                if (this._filesToUpload.UploadMethod == UploadMethodType.FTPUpload)
                {
                    // A unique folder name per call keeps concurrent or repeated downloads from
                    // colliding.
                    var localDownloadFolderPath = Path.Combine(Globals.FENROBEXClientPath, "Temp_" + Guid.NewGuid().ToString());
                    localDownloadFolderPathInfo = new DirectoryInfo(localDownloadFolderPath);
                    localDownloadFolderPathInfo.Create();
                    var remoteFTPServer = _filesToUpload.FTPConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.CONFIG_PARM_FTP_SERVER);
                    var user = _filesToUpload.FTPConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.CONFIG_PARM_FTP_USER);
                    var password = _filesToUpload.FTPConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.CONFIG_PARM_FTP_PASSWORD);
                    var fetchType = _filesToUpload.FTPConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.CONFIG_PARAM_FETCH_TYPE);
                    // The FTP paths are plain concatenations of the prefix, the configured server
                    // string and the uploaded file name, with no separator added.
                    var datFileFtpFullPath = FTP_PREFIX + remoteFTPServer + datFileName;
                    var cfgFileFtpFullPath = FTP_PREFIX + remoteFTPServer + cfgFileName;
                    // Windows fetching is chosen when the configured fetch type string equals the
                    // enum member's name exactly.
                    var windowsFetching = fetchType.Equals(FetchTypeEnum.WindowsFetching.ToString()) ? true : false;
                    FTPClient.Download(user, password, datFileFtpFullPath, true, localDownloadFolderPath, true, windowsFetching);
                    FTPClient.Download(user, password, cfgFileFtpFullPath, true, localDownloadFolderPath, true, windowsFetching);
                    // After the download the file names are rewritten to the local copies, keeping
                    // only the file name part of each remote path.
                    cfgFileName = Path.Combine(localDownloadFolderPathInfo.FullName, Path.GetFileName(cfgFileName));
                    datFileName = Path.Combine(localDownloadFolderPathInfo.FullName, Path.GetFileName(datFileName));
                }
                var startTime = PQZDateTime.MinValue;
                // The service receives local paths in both upload modes: the original names, or
                // the temporary copies for FTP.
                var presetRes = await _investigationService.TryGetComtradePreset(cfgFileName, datFileName);
                switch (presetRes.ResponseStatus)
                {
                    case PQZStatus.OK:
                        this._presetConfigurations = presetRes.Response;
                        res = PQZStatus.OK;
                        break;
                    case PQZStatus.Busy:
                        {
                            this._presetConfigurations = presetRes.Response;
                            // The preset's internal request start time becomes the start of the
                            // configuration record sent below; the preset itself is sent until
                            // MaxValue.
                            _presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.CONFIG_PARM_INTERNAL_REQUEST_START_TIME, out startTime);
                            // The preset is sent to the server only when the dialog returns OK;
                            // any other outcome turns the whole result into Cancel.
                            if (_investigationDialogController.DisplayPresetConfigurationWindowCommand.Invoke(_presetConfigurations, true, false, SupportedFileFormatType.COMTRADE).ResponseStatus == PQZStatus.OK)
                            {
                                // Marks the processed data as not to be cleaned before the preset
                                // is sent back.
                                this._presetConfigurations.AddParamWithValue(StandardConfigurationEnum.CONFIG_PARAM_IS_CLEAN_PROCESSED_DATA, false);
                                var allremoteDevicesIDSettings = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
                                // The preset is registered under a single MinValue key, so it is
                                // one setting for the whole time range.
                                allremoteDevicesIDSettings.Add(PQZDateTime.MinValue, this._presetConfigurations);
                                var preset = new FENROBEXRequest(Guid.NewGuid(), this._server.RootServer.SessionID);
                                var setConfigurationRecord = new BaseConfigurationRecord(this._componentID.Value, startTime, PQZDateTime.MaxValue, allremoteDevicesIDSettings);
                                preset.AddRecord(setConfigurationRecord);
                                // The send is fire-and-forget: the response status is not
                                // inspected and res stays OK.
                                this._investigationService.GetCommunicationService().Request(preset, _server.RootServer.URL);
                            }
                            else
                            {
                                res = PQZStatus.Cancel;
                            }
                        }
                        break;
                    default:
                        res = presetRes.ResponseStatus;
                        break;
                }
                // The temporary folder is removed once the preset has been fetched, since the
                // service has already read the local copies by then.
                if (this._filesToUpload.UploadMethod == UploadMethodType.FTPUpload &&
                    localDownloadFolderPathInfo != null && localDownloadFolderPathInfo.Exists)
                {
                    localDownloadFolderPathInfo.Delete(true);
                }
            }
            catch(Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return res;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Adds, for each feeder in the set, a voltage chart and then a current chart, each only
        /// when that feeder has tags of that kind; the feeder set's order decides the order of
        /// these charts in the view.
        /// </summary>
        private void AddViewPerFeeder(SyncInterval resolution,PQZDateTime startTime,PQZDateTime endTime,InvestigationDataSource investigationData,SystemElectricalMap networksFeedersAndChannelsMap, Dictionary<uint, List<TagConfigEnum>> voltageByFeeder,Dictionary<uint, List<TagConfigEnum>> currentByFeeder,HashSet<uint> feeders,InvestigationViewDataSource viewDataSource)
        {
            foreach(uint feeder in feeders)
            {
                List<TagConfigEnum> voltagesPhases;
                if(voltageByFeeder.TryGetValue(feeder, out voltagesPhases))
                {                    
                    AddChart(resolution, networksFeedersAndChannelsMap, feeder, viewDataSource, voltagesPhases);
                }
                List<TagConfigEnum> currenttPhases;
                if (currentByFeeder.TryGetValue(feeder, out currenttPhases))
                {
                    AddChart(resolution, networksFeedersAndChannelsMap, feeder, viewDataSource, currenttPhases);
                }
            }
        }

        /// <summary>
        /// Sorts the preset's channel groups into per-feeder voltage and current phase tags and
        /// into lists of digital-input, digital-output and relay channel numbers. Channels without
        /// a readable type are ignored, and Analog or Phasor channels without a network ID, feeder
        /// ID or phase tag are skipped.
        /// </summary>
        private static void ParseParameters(IEnumerable<IGrouping<uint, ConfigurationParameterAndValue>> result,
            out Dictionary<uint, List<TagConfigEnum>> voltageByFeeder,
            out Dictionary<uint, List<TagConfigEnum>> currentByFeeder,
            out List<uint> digitalInputs,
            out List<uint> digitalOutputs,
            out List<uint> relays)
        {
            voltageByFeeder = new Dictionary<uint, List<TagConfigEnum>>();
            currentByFeeder = new Dictionary<uint, List<TagConfigEnum>>();
            digitalInputs = new List<uint>();
            digitalOutputs = new List<uint>();
            relays = new List<uint>();
            // Holds voltage tags of Analog channels whose feeder ID is 0, keyed by network ID,
            // until a feeder for that network is known.
            var voltageByNetworkAndChannel = new Dictionary<uint, List<TagConfigEnum>>();
            // Maps a network ID to the feeder of the first Phasor channel seen on that network;
            // later phasors on the same network do not change it.
            var needToMatchFeederByChannelID = new Dictionary<uint, uint>();
            foreach(var pair in result)
            {
                // The channel's settings are wrapped in their own container so lookups below only
                // see this channel's values.
                ConfigurationParameterAndValueContainer channelConfigValues = new ConfigurationParameterAndValueContainer(new List<ConfigurationParameterAndValue>(pair));
                var channelTypeConfig = new ChannelConfiguration(StandardConfigurationEnum.CONFIG_PARM_CHANNEL_TYPE, FENROBEXType.ByteType, pair.Key);
                byte num;
                // The channel type is stored as a byte; a channel lacking it takes no part in any
                // output.
                if (channelConfigValues.TryGetConfigurationValue(channelTypeConfig, out num))
                {
                    var channelType = (ChannelTypeEnum)num;
                    var networkID = new ChannelConfiguration(StandardConfigurationEnum.CONFIG_PARM_INPUT_CHANNEL_NETWORK_ID, FENROBEXType.UINT4, pair.Key);
                    var feederID = new ChannelConfiguration(StandardConfigurationEnum.CONFIG_PARM_INPUT_CHANNEL_FEEDER_ID, FENROBEXType.UINT4, pair.Key);
                    switch (channelType)
                    {
                        case ChannelTypeEnum.Analog:
                        case ChannelTypeEnum.Phasor:
                            {
                                uint feederIDVal, netWorkIDVal;
                                if (!channelConfigValues.TryGetConfigurationValue(networkID, out netWorkIDVal) ||
                                    !channelConfigValues.TryGetConfigurationValue(feederID, out feederIDVal))
                                {
                                    // Analog and Phasor channels need both IDs; continue here
                                    // moves on to the next channel group.
                                    continue;
                                }
                                var phases = new ChannelConfiguration(StandardConfigurationEnum.CONFIG_PARAM_PHASE_TAG, FENROBEXType.UINT4, pair.Key);
                                byte val;
                                if (!channelConfigValues.TryGetConfigurationValue(phases, out val))
                                {
                                    continue;
                                }
                                // The phase tag is read as a byte and cast to TagConfigEnum; one
                                // channel contributes exactly one tag.
                                var tag = (TagConfigEnum)val;
                                List<TagConfigEnum> addTo;
                                if(channelType == ChannelTypeEnum.Analog)
                                {
                                    // Feeder ID 0 on an Analog channel means it is attached to the
                                    // network as a whole, so its tag waits in the per-network
                                    // list.
                                    if (feederIDVal == 0)
                                    {
                                        if (!voltageByNetworkAndChannel.TryGetValue(netWorkIDVal, out addTo))
                                        {
                                            addTo = new List<TagConfigEnum>();
                                            voltageByNetworkAndChannel[netWorkIDVal] = addTo;
                                        }
                                    }
                                    else
                                    {
                                        if (!voltageByFeeder.TryGetValue(feederIDVal, out addTo))
                                        {
                                            addTo = new List<TagConfigEnum>();
                                            voltageByFeeder[feederIDVal] = addTo;
                                        }
                                    }
                                    addTo.Add(tag);
                                }
                                else
                                {
                                    // Phasor channels are always stored by their feeder ID,
                                    // including feeder 0.
                                    if (!currentByFeeder.TryGetValue(feederIDVal, out addTo))
                                    {
                                        addTo = new List<TagConfigEnum>();
                                        currentByFeeder[feederIDVal] = addTo;
                                    }
                                    addTo.Add(tag);
                                    // Records which feeder a network's phasors belong to, so
                                    // network-level voltages can be assigned to that feeder
                                    // afterwards.
                                    if (!needToMatchFeederByChannelID.ContainsKey(netWorkIDVal))
                                    {
                                        needToMatchFeederByChannelID.Add(netWorkIDVal, feederIDVal);
                                    }
                                }
                            }
                            break;
                        case ChannelTypeEnum.Digital:
                            digitalInputs.Add(pair.Key);break;
                        case ChannelTypeEnum.DigitalOut:
                            digitalOutputs.Add(pair.Key);break;
                        case ChannelTypeEnum.Relay:
                            relays.Add(pair.Key);
                            break;
                    }
                }
            }
            // Example: channel 3 Analog on network 1 with feeder 0 and tag A, and channel 7 Phasor
            // on network 1 with feeder 2 and tag A, give voltageByFeeder[2] = [A] and
            // currentByFeeder[2] = [A]. Network voltages with no matching phasor are dropped.
            foreach(var keyVal in voltageByNetworkAndChannel)
            {
                uint feeder;
                if(needToMatchFeederByChannelID.TryGetValue(keyVal.Key, out feeder))
                {
                    // If the feeder already has a voltage list from directly assigned channels,
                    // the network-level tags are appended to it.
                    List<TagConfigEnum> existing;
                    if (voltageByFeeder.TryGetValue(feeder, out existing))
                        existing.AddRange(keyVal.Value);
                    else
                        voltageByFeeder.Add(feeder, keyVal.Value);
                }
            }
        }

        /// <summary>
        /// Builds one trend chart with one RMS parameter per tag for the feeder. An empty tag list
        /// adds nothing, and a tag GetPhase does not map throws, which CreateDataSource's catch
        /// turns into InputOutputException.
        /// </summary>
        private void AddChart(SyncInterval resolution, SystemElectricalMap networksFeedersAndChannelsMap, uint feeder, InvestigationViewDataSource viewDataSource, List<TagConfigEnum> voltagesPhases)
        {
            var units = new List<MeasurementParamBaseWithQuantity>();
            foreach (var addfeeder in voltagesPhases)
            {
                var phase = GetPhase(addfeeder);
                // Each parameter receives the result of resolution.Clone() rather than the shared
                // SyncInterval instance used by the digital-channel parameters.
                var param = new MeasurementParamBaseWithQuantity(new NetworkFeederMeasurementParameter(0,0,feeder,phase,
                        Group.RMS, resolution.Clone() as SyncInterval, CalculationBase.BAUTO, QuantityEnum.QAVG, AvgCalculationType.Weighted), QuantityType.MeasurementData);
                units.Add(param);
            }
            if (units.Count > 0)
            {
                var chart = MeasurementParametersChartUtils.CreateChartDataSource(_server.RootServer.URL, _componentID.Value, networksFeedersAndChannelsMap, units, ChartDisplayType.Trend);
                chart.ParentViewDataSource = viewDataSource;
                viewDataSource.ChartsContainer.Add(chart);
            }
        }

        /// <summary>
        /// Translates a channel phase tag into the phase enum used by measurement parameters.
        /// Phase3 maps to the AggregatePhase3_Mes member, and No and AllChannles both map to
        /// No_Phase_Mes.
        /// </summary>
        private PhaseMeasurementEnum GetPhase(TagConfigEnum tag)
        {
            switch(tag)
            {
                case TagConfigEnum.A:
                    return PhaseMeasurementEnum.A_Mes;
                case TagConfigEnum.B:
                    return PhaseMeasurementEnum.B_Mes;
                case TagConfigEnum.C:
                    return PhaseMeasurementEnum.C_Mes;
                case TagConfigEnum.N:
                    return PhaseMeasurementEnum.N_Mes;
                case TagConfigEnum.A1:
                    return PhaseMeasurementEnum.A1_Mes;
                case TagConfigEnum.A2:
                    return PhaseMeasurementEnum.A2_Mes;
                case TagConfigEnum.A3:
                    return PhaseMeasurementEnum.A3_Mes;
                case TagConfigEnum.A4:
                    return PhaseMeasurementEnum.A4_Mes;
                case TagConfigEnum.A5:
                    return PhaseMeasurementEnum.A5_Mes;
                case TagConfigEnum.A6:
                    return PhaseMeasurementEnum.A6_Mes;
                case TagConfigEnum.A7:
                    return PhaseMeasurementEnum.A7_Mes;
                case TagConfigEnum.A8:
                    return PhaseMeasurementEnum.A8_Mes;
                case TagConfigEnum.A9:
                    return PhaseMeasurementEnum.A9_Mes;
                case TagConfigEnum.A10:
                    return PhaseMeasurementEnum.A10_Mes;
                case TagConfigEnum.A11:
                    return PhaseMeasurementEnum.A11_Mes;
                case TagConfigEnum.A12:
                    return PhaseMeasurementEnum.A12_Mes;
                case TagConfigEnum.A13:
                    return PhaseMeasurementEnum.A13_Mes;
                case TagConfigEnum.A14:
                    return PhaseMeasurementEnum.A14_Mes;
                case TagConfigEnum.A15:
                    return PhaseMeasurementEnum.A15_Mes;
                case TagConfigEnum.Phase1:
                    return PhaseMeasurementEnum.Phase1_Mes;
                case TagConfigEnum.Phase2:
                    return PhaseMeasurementEnum.Phase2_Mes;
                case TagConfigEnum.Phase3:
                    return PhaseMeasurementEnum.AggregatePhase3_Mes;
                case TagConfigEnum.AB:
                    return PhaseMeasurementEnum.AB_Mes;
                case TagConfigEnum.BC:
                    return PhaseMeasurementEnum.BC_Mes;
                case TagConfigEnum.No:
                case TagConfigEnum.AllChannles:
                    return PhaseMeasurementEnum.No_Phase_Mes;
            }
            // Reached for any tag not listed above, including values cast from unexpected bytes in
            // ParseParameters.
            throw new ArgumentOutOfRangeException(nameof(tag), tag.ToString());
        }

        /// <summary>
        /// The first entry decides the pairing. If it ends in .cfg (any case), it is the
        /// configuration file and the first other non-.cfg entry whose path contains its base name
        /// becomes the data file; otherwise the first entry is the data file and the first matching
        /// .cfg entry is the configuration file. When no partner is found, that output stays empty.
        /// </summary>
        private void ExtractFirstFilesNames(List<string> response, out string confFile, out string dataFile)
        {
            dataFile = string.Empty;
            confFile = string.Empty;
            // First() throws on an empty list; in TestandSetPresetConfiguration that exception is
            // caught and logged.
            var fileName = response.First();
            var fileInf = new FileInfo(fileName);
            var nameWithoutEtention = Path.GetFileNameWithoutExtension(fileName);
            if (fileInf.Extension.ToLower() == ".cfg")
            {
                confFile = fileName;
                foreach(string name in response)
                {
                    // The match is a substring test on the full path against the first file's base
                    // name, not an equality of base names. Example: ["rec.cfg", "rec.dat"] yields
                    // confFile "rec.cfg" and dataFile "rec.dat".
                    if(name.Contains(nameWithoutEtention))
                    {
                        FileInfo info = new FileInfo(name);
                        // This test skips the .cfg entry itself, which also contains its own base
                        // name.
                        if (info.Extension.ToLower() != ".cfg")
                        {
                            dataFile = name;
                            return;
                        }
                    }
                }
            }
            else
            {
                dataFile = fileName;
                foreach(string name in response)
                {
                    // The data file itself also contains the base name; the extension test below
                    // is what skips it.
                    if (name.Contains(nameWithoutEtention))
                    {
                        FileInfo info = new FileInfo(name);
                        if (info.Extension.ToLower() == ".cfg")
                        {
                            confFile = name;
                            return;
                        }
                    }
                }
            }            
        }
        #endregion
    }
}
