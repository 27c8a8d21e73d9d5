/*
 * Builds and parses the investigation chart summary requests and the system electrical map
 * requests. For chart summaries, each server gets one request for each component's parameters and
 * a second request for only its power factor parameters. ParseChartSummaryDataResponse turns the
 * first response into per-component measurement data. When the second response succeeds, it
 * overwrites the first value of each feeder's QMIN and QMAX parameters with bounds computed from
 * the power factor series. For electrical maps, GetComponentsSystemElectricalMapAsync sends one
 * configuration request per server concurrently and collects every parsed result in one shared
 * container, while the two single-component methods read a schematic from a server or a feeder map
 * from locally held component configuration.
 */
namespace FENROBEX.Client.Investigation.Services
{
    using FENROBEX.Client.Investigation.Data;
    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Services;
    using FENROBEX.CommonUI.Data;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.ElectricalMapping;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Configurations.Utilities;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Measurements.StandardParameter;
    using FENROBEX.Data.RecordsContainer;
    using FENROBEX.Data.RecordsContainer.Records;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Log;
    using FENROBEX.Data.LocalizationSettings;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.Data.Common.Values;
    using TelroLor;
    using FENROBEX.Client.Infrastructers.Utils;
    using FENROBEX.CommonUI.Enums;
    using FENROBEX.Data.Common.Units;
    using FENROBEX.Translator;
    using FENROBEX.Data.Measurements.Utils;

    public partial class InvestigationService : IInvestigationService
    {
        #region ChartDataSource

        /// <summary>
        /// Adds one entry per component to paramSeriesContainer under serverKey. On success each
        /// response record becomes a ComponentMeasurementParametersData carrying that record's own
        /// parse status. On failure each record of the request is added with the overall status and
        /// null data, so callers still see every requested component. The power factor response is
        /// only read when the main response succeeded, and its failure never fails the main data.
        /// </summary>
        private static void ParseChartSummaryDataResponse(SyncronizedMultiServerComponentDataContainer paramSeriesContainer, string serverKey, FENROBEXRequest request, FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus, FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatusPF)
        {
            PQZStatus status = responseWithStatus.ResponseStatus;
            FENROBEXResponse response = responseWithStatus.Response;

            FENROBEXResponse responsePF = responseWithStatusPF.Response;
            PQZStatus responseStatusPF = responseWithStatusPF.ResponseStatus;

            List<ObjectConfigurationContainer<Guid, IComponentData>> responseList = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            if (status == PQZStatus.OK)
            {
                // The response is cast to FENROBEXRecordsContainer without a check, so a successful
                // response must be of that type.
                foreach (FENROBEXRecordBase rec in ((FENROBEXRecordsContainer)response).GetRecords())
                {
                    FENROBEXResultStatusPair<Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>> parRes = IfrastructuresUtils.ParseBaseDataRecordResponse(rec);
                    ComponentMeasurementParametersData compData = new ComponentMeasurementParametersData();
                    // A record that fails to parse still gets an entry, holding empty data and the
                    // parse status rather than being dropped.
                    if (parRes.Response != null)
                    {
                        compData.MeasurementContainer = parRes.Response.Item1;
                        compData.DataTimeStamps = parRes.Response.Item2;
                    }

                    responseList.Add(new ObjectConfigurationContainer<Guid, IComponentData>(rec.ObjectID.Value, parRes.ResponseStatus, compData));
                }

                // When the power factor request did not succeed, the main values are passed on
                // unchanged.
                if (responseStatusPF == PQZStatus.OK)
                {
                    List<FENROBEXRecordBase> recsPF = ((FENROBEXRecordsContainer)responsePF).GetRecords();
                    // Collects (component ID, parameter, new value) triples. They are applied only
                    // after every PF record is read, against the containers already built from the
                    // main response.
                    List<Tuple<Guid, MeasurementParameterBase, BaseValue>> settingsValues = new List<Tuple<Guid, MeasurementParameterBase, BaseValue>>();
                    foreach (FENROBEXRecordBase rec in recsPF)
                    {
                        FENROBEXResultStatusPair<Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>> parRes = IfrastructuresUtils.ParseBaseDataRecordResponse(rec);
                        // PF records that fail to parse are skipped, leaving that component's main
                        // values untouched.
                        if (parRes.ResponseStatus == PQZStatus.OK)
                        {
                            // Only feeder parameters take part, grouped by feeder number, so all
                            // of one feeder's parameters fall into one group and share one
                            // computed minimum and maximum.
                            foreach (IGrouping<uint, MeasurementParameterBase> group in parRes.Response.Item1.GetAllMeasurementsParameter().Where(p => p is NetworkFeederMeasurementParameter).GroupBy(p => ((NetworkFeederMeasurementParameter)p).FeederNumber, newGroup => newGroup))
                            {
                                // The min/max accumulators start at the opposite extremes. If no
                                // non-NaN value is found in the group, no Min or Max is written
                                // below and the server's own values stay.
                                float minFeedetImpBalanceReal = float.MaxValue;
                                float maxFeedetImpBalanceReal = float.MinValue;
                                float minFeedetImpBalanceRealPF = float.MaxValue;
                                float maxFeedetImpBalanceRealPF = float.MinValue;
                                // Only the first two parameters of each feeder group are scanned.
                                // A group with fewer than two members is scanned only as far as
                                // it goes, in the order GroupBy keeps from
                                // GetAllMeasurementsParameter.
                                for (int i = 0; i < 2 && i < group.Count(); i++)
                                {
                                    // group.ToList() builds a new list on each pass; the index
                                    // follows the group's enumeration order.
                                    MeasurementParameterBase parameter = group.ToList()[i];
                                    MeasurementParameterAndValues parValues;
                                    if (parRes.Response.Item1.TryGetValue(parameter, out parValues))
                                    {
                                        foreach (BaseValue val in parValues.MeasurementValues)
                                        {
                                            // The cast result is not checked for null. Every value
                                            // of these parameters must be an FENROBEXValue<float>.
                                            FENROBEXValue<float> data = val as FENROBEXValue<float>;
                                            string axisTextUnit = EnumHelper.Description(UnitsEnum.PowerFactor);
                                            double valueToDisplay = data.Value;
                                            // NaN samples are skipped, so gaps in the series do
                                            // not move either bound.
                                            if (!float.IsNaN((float)valueToDisplay))
                                            {
                                                // In CosPhi mode the comparison uses the converted
                                                // value but the raw value is what gets stored. The
                                                // stored minimum is therefore the raw sample whose
                                                // converted form is smallest, which need not be the
                                                // smallest raw sample.
                                                if (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.CosPhi)
                                                {
                                                    float valuePF = CommonChartUtils.ConvertPFValue((float)valueToDisplay);
                                                    if (valuePF < minFeedetImpBalanceRealPF)
                                                    {
                                                        minFeedetImpBalanceRealPF = valuePF;
                                                        minFeedetImpBalanceReal = (float)valueToDisplay;
                                                    }
                                                    if (valuePF > maxFeedetImpBalanceRealPF)
                                                    {
                                                        maxFeedetImpBalanceRealPF = valuePF;
                                                        maxFeedetImpBalanceReal = (float)valueToDisplay;
                                                    }
                                                }
                                                else
                                                {
                                                    // Worked example: raw samples 0.95, NaN, 0.87 give a
                                                    // minimum of 0.87 and a maximum of 0.95, since the
                                                    // NaN never reaches this branch. The PF accumulators
                                                    // are not used in this mode.
                                                    minFeedetImpBalanceReal = valueToDisplay < minFeedetImpBalanceReal ? (float)valueToDisplay : minFeedetImpBalanceReal;
                                                    maxFeedetImpBalanceReal = valueToDisplay > maxFeedetImpBalanceReal ? (float)valueToDisplay : maxFeedetImpBalanceReal;
                                                }
                                            }
                                        }
                                    }
                                }
                                // In CosPhi mode the raw accumulators are assigned together with
                                // the PF ones, so this test detects an empty scan in both modes.
                                if (minFeedetImpBalanceReal == float.MaxValue && maxFeedetImpBalanceReal == float.MinValue)
                                {
                                    continue;
                                }
                                // Every parameter of the feeder group is visited here, not only
                                // the first two that were scanned. QMIN receives the minimum and
                                // QMAX the maximum, while QAVG and any other quantity receive
                                // nothing.
                                foreach (var p in group)
                                {
                                    switch (p.Quantity)
                                    {
                                        case QuantityEnum.QMIN:
                                            // The key is the PF record's object ID, which is later
                                            // matched against the component IDs of the main
                                            // response.
                                            settingsValues.Add(new Tuple<Guid, MeasurementParameterBase, BaseValue>(rec.ObjectID.Value, p, new BaseDataValue<float>(minFeedetImpBalanceReal, FENROBEXType.REAL4, DataValueStatus.OK)));
                                            break;
                                        case QuantityEnum.QMAX:
                                            settingsValues.Add(new Tuple<Guid, MeasurementParameterBase, BaseValue>(rec.ObjectID.Value, p, new BaseDataValue<float>(maxFeedetImpBalanceReal, FENROBEXType.REAL4, DataValueStatus.OK)));
                                            break;
                                        case QuantityEnum.QAVG:
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    #region Replace settings measurements

                    // Maps each component ID to its main-response measurement container; if the
                    // same ID appears twice, the later entry wins.
                    var responseDic = new Dictionary<Guid, MeasurementParameterAndValuesContainer>();
                    foreach (var r in responseList)
                    {
                        responseDic[r.Key] = (r.Configuration as ComponentMeasurementParametersData).MeasurementContainer;
                    }

                    foreach (var info in settingsValues)//go to the values in settings with the new real values
                    {
                        MeasurementParameterAndValuesContainer result;
                        MeasurementParameterAndValues vals;
                        if (responseDic.TryGetValue(info.Item1, out result))
                        {
                            // The PF parameter object is looked up in the main container, so it
                            // has to match the main response's parameter for a replacement to
                            // happen. Only the first value of the series is replaced. Parameters
                            // with no values, or absent from the main response, are left as they
                            // are.
                            if (result.TryGetValue(info.Item2, out vals) && vals.MeasurementValues.Count > 0)
                            {
                                vals.MeasurementValues[0] = info.Item3;
                            }
                        }
                    }
                    #endregion
                }
                // The main status is reported for the whole server, while each entry keeps its own
                // record status.
                paramSeriesContainer.AddItems(serverKey, status, responseList);
            }
            else
            {
                if (status == PQZStatus.OperationCancelled)
                {
                    // Marks the shared container as cancelled; the entries below are still added
                    // so every requested component stays present.
                    paramSeriesContainer.SetOperationCancelStatus();
                }
                // Failure entries come from the request because a failed response cannot be read.
                // The cast requires the request to be a FENROBEXRecordsContainer.
                foreach (FENROBEXRecordBase rec in ((FENROBEXRecordsContainer)request).GetRecords())
                {
                    responseList.Add(new ObjectConfigurationContainer<Guid, IComponentData>(rec.ObjectID.Value, status, null));
                }

                paramSeriesContainer.AddItems(serverKey, status, responseList);
            }
        }

        /// <summary>
        /// Builds one summary data request for each server in serversURLs that the data service
        /// resolves and the chart data source lists components for. Each component with a parameter
        /// container and at least one remaining parameter contributes one GetBaseDataRecord for the
        /// given PQZ tick range and whishedNumOfPoints. A server's request is added even when none
        /// of its components yields a record, while servers that are not resolved or have no listed
        /// components get no request.
        /// </summary>
        private List<Tuple<string, FENROBEXRequest>> CreateGetChartSummaryDataRequestList(MeasurementParametersChartDataSource chartDataSource, int whishedNumOfPoints, long startTimePQZTicks, long endTimePQZTicks, IEnumerable<string> serversURLs, bool isForceBinary = false)
        {
            // Delta is the default calculation; isForceBinary switches every record of every
            // request to Binary.
            CalculationTypeEnum calculationType = CalculationTypeEnum.Delta;
            if (isForceBinary)
            {
                calculationType = CalculationTypeEnum.Binary;
            }

            List<Tuple<string, FENROBEXRequest>> requestsList = new List<Tuple<string, FENROBEXRequest>>();
            foreach (var serverKey in serversURLs)
            {
                var server = _dataService.GetRootServerByURL(serverKey);
                if (server != null)
                {
                    // Each request gets a fresh request ID and the root server's session ID.
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    HashSet<Guid> dummyDes = new HashSet<Guid>(); ;
                    if (chartDataSource.TryGetServerComponents(serverKey, out dummyDes))
                    {
                        foreach (Guid componentID in dummyDes)
                        {
                            ComponentParametersContainer paramsContainer;
                            if (chartDataSource.TryGetParameterContainer(componentID, out paramsContainer))
                            {
                                List<MeasurementParameterBase> parameters = paramsContainer.GetAllParameters().ToList();
                                // Drops the QMIN and QMAX parameters of the IMPIMG, IMPREAL,
                                // ADMREAL and ADMIMG groups, keeping their other quantities and
                                // every other parameter. For example, an IMPREAL QMIN is removed
                                // while an IMPREAL QAVG is kept.
                                parameters.RemoveAll(x => (x.GroupCode.Equals("IMPIMG") || x.GroupCode.Equals("IMPREAL") || x.GroupCode.Equals("ADMREAL") || x.GroupCode.Equals("ADMIMG")) && (x.Quantity == QuantityEnum.QMIN || x.Quantity == QuantityEnum.QMAX));
                                // The same regrouping is applied in
                                // CreateGetChartSummaryPFDataRequestList, so the power factor
                                // parameters of both requests go through the same change.
                                parameters = ChangePowerFactorParametersGroupIfNeeded(parameters).ToList();

                                if (parameters != null && parameters.Count() != 0)
                                {
                                    uint? timeZoneID;
                                    long utcOffset;
                                    // Time zone and UTC offset are read again for each component,
                                    // and every record carries them.
                                    LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timeZoneID, out utcOffset);

                                    // The flagging approach is taken from the workspace's
                                    // investigation settings at the moment the request is built,
                                    // not when it is sent.
                                    GetBaseDataRecord getSummariesDataRec = new GetBaseDataRecord(componentID, startTimePQZTicks, endTimePQZTicks, parameters, calculationType, whishedNumOfPoints, utcOffset, null, false, timeZoneID, false, false, FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggingApproach, true);
                                    request.AddRecord(getSummariesDataRec);
                                }
                            }
                        }
                        requestsList.Add(new Tuple<string, FENROBEXRequest>(serverKey, request));
                    }
                }
            }

            return requestsList;
        }

        /// <summary>
        /// Builds the companion request whose response ParseChartSummaryDataResponse uses to
        /// recompute feeder minima and maxima. It selects servers and components exactly as
        /// CreateGetChartSummaryDataRequestList does. It keeps only the parameters that
        /// IsPowerFactorParameter accepts, applies no IMP or ADM filter, and passes 0 where the
        /// other builder passes whishedNumOfPoints.
        /// </summary>
        private List<Tuple<string, FENROBEXRequest>> CreateGetChartSummaryPFDataRequestList(MeasurementParametersChartDataSource chartDataSource, long startTimePQZTicks, long endTimePQZTicks, IEnumerable<string> serversURLs, bool isForceBinary = false)
        {
            CalculationTypeEnum calculationType = CalculationTypeEnum.Delta;
            if (isForceBinary)
            {
                calculationType = CalculationTypeEnum.Binary;
            }

            List<Tuple<string, FENROBEXRequest>> requestsList = new List<Tuple<string, FENROBEXRequest>>();
            foreach (var serverKey in serversURLs)
            {
                var server = _dataService.GetRootServerByURL(serverKey);
                if (server != null)
                {
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    HashSet<Guid> dummyDes = new HashSet<Guid>(); ;
                    if (chartDataSource.TryGetServerComponents(serverKey, out dummyDes))
                    {
                        foreach (Guid componentID in dummyDes)
                        {
                            ComponentParametersContainer paramsContainer;
                            if (chartDataSource.TryGetParameterContainer(componentID, out paramsContainer))
                            {
                                // Starts empty, so a component with no power factor parameters
                                // adds no record.
                                List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>();
                                foreach (var par in paramsContainer.GetAllParameters())
                                {
                                    if (FENROBEX.Data.Measurements.Utils.IsGroupTypeUtil.IsPowerFactorParameter(par))
                                    {
                                        parameters.Add(par);
                                    }
                                }
                                parameters = ChangePowerFactorParametersGroupIfNeeded(parameters).ToList();

                                if (parameters != null && parameters.Count() != 0)
                                {
                                    uint? timeZoneID;
                                    long utcOffset;
                                    LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timeZoneID, out utcOffset);

                                    GetBaseDataRecord getSummariesDataRec = new GetBaseDataRecord(componentID, startTimePQZTicks, endTimePQZTicks, parameters, calculationType, 0, utcOffset, null, false, timeZoneID, false, false, FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggingApproach, true);
                                    request.AddRecord(getSummariesDataRec);
                                }
                            }
                        }
                        // A server's request is added even when no component contributed a record.
                        requestsList.Add(new Tuple<string, FENROBEXRequest>(serverKey, request));
                    }
                }
            }

            return requestsList;
        }

        #endregion

        #region System Electrical Map
        /// <summary>
        /// Fetches the electrical schematic configuration of the given components over the time
        /// range, grouped by server. Every per-server request runs concurrently and parses its
        /// response into one shared container, which collects the entries and the combined status.
        /// Any exception from building, sending or parsing returns Failed with null instead of
        /// partial results. A cancelled status returned by the communication service is recorded
        /// through the container rather than raised.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetComponentsSystemElectricalMapAsync(PQZDateTime startTime, PQZDateTime endTime, IEnumerable<Tuple<string, Guid>> components, CancellationToken ct)
        {
            SyncronizedMultiServerComponentDataContainer paramSeriesContainer = null;

            try
            {
                paramSeriesContainer = new SyncronizedMultiServerComponentDataContainer();
                // The async lambdas are invoked by the trailing () as WhenAll enumerates the
                // query, so all server requests are in flight before any is awaited.
                await Task.WhenAll(from serverKeyAndRequest in CreateGetComponentsSystemElectricalMapRequestList(startTime, endTime, components)
                                   select new Func<Task>(async () =>
                                   {
                                       string serverURL = serverKeyAndRequest.Item1;
                                       var request = serverKeyAndRequest.Item2;
                                       var response = await _communicationService.RequestAsync(request, serverURL, ct);
                                       ParseComponentsSystemElectricalMappingResponse(paramSeriesContainer, serverURL, request, response);
                                   })());
            }
            catch
            {
                return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(null, PQZStatus.Failed);
            }

            // The status comes from the container, combining the statuses each parse reported and
            // any cancellation mark.
            return new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>(paramSeriesContainer.GetItems(), paramSeriesContainer.Status);
        }

        /// <summary>
        /// Builds one configuration request per resolved server, with one
        /// GetBaseConfigurationRecord for each component listed under that server. Each record asks
        /// for the ElectricalSchematic parameter from startTime to endTime. Components whose server
        /// URL does not resolve get no request, and so no entry in the result.
        /// </summary>
        private List<Tuple<string, FENROBEXRequest>> CreateGetComponentsSystemElectricalMapRequestList(PQZDateTime startTime, PQZDateTime endTime, IEnumerable<Tuple<string, Guid>> components)
        {
            // This one-parameter list is shared by every record of every request.
            List<ConfigurationParameterBase> parameters = new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ElectricalSchematic) };

            Dictionary<string, List<Tuple<string, Guid>>> serversURLsAndCompsIDsMap = GetServersUrlsAndComponentsIDsMap(components);

            List<Tuple<string, FENROBEXRequest>> requestsList = new List<Tuple<string, FENROBEXRequest>>();
            foreach (var serverKey in serversURLsAndCompsIDsMap.Keys)
            {
                var server = _dataService.GetRootServerByURL(serverKey);
                if (server != null)
                {
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    foreach (var serverKeyAndCompID in serversURLsAndCompsIDsMap[serverKey])
                    {
                        GetBaseConfigurationRecord getBaseConfigRecord = new GetBaseConfigurationRecord(serverKeyAndCompID.Item2, startTime, endTime, parameters, false, false);
                        request.AddRecord(getBaseConfigRecord);
                    }

                    requestsList.Add(new Tuple<string, FENROBEXRequest>(serverKey, request));
                }
            }

            return requestsList;
        }

        /// <summary>
        /// Follows the same pattern as ParseChartSummaryDataResponse without the power factor step.
        /// Each record becomes a ComponentBaseConfigurationData holding configurations keyed by
        /// time. On failure, each requested component is added with the overall status and null
        /// data.
        /// </summary>
        private static void ParseComponentsSystemElectricalMappingResponse(SyncronizedMultiServerComponentDataContainer componentDataContainer, string serverKey, FENROBEXRequest request, FENROBEXResultStatusPair<FENROBEXResponse> responseWithStatus)
        {
            PQZStatus status = responseWithStatus.ResponseStatus;
            FENROBEXResponse response = responseWithStatus.Response;

            List<ObjectConfigurationContainer<Guid, IComponentData>> responseList = new List<ObjectConfigurationContainer<Guid, IComponentData>>();

            if (status == PQZStatus.OK)
            {
                foreach (FENROBEXRecordBase rec in ((FENROBEXRecordsContainer)response).GetRecords())
                {
                    FENROBEXResultStatusPair<Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>> parRes = IfrastructuresUtils.ParseBaseConfigurationResponseRecord(rec);
                    ComponentBaseConfigurationData compData = new ComponentBaseConfigurationData();
                    // A record that fails to parse still yields an entry whose data has no
                    // dictionary assigned, carrying its parse status.
                    if (parRes.Response != null)
                    {
                        compData.TimeToConfigurationContainerDictionary = parRes.Response;
                    }

                    responseList.Add(new ObjectConfigurationContainer<Guid, IComponentData>(rec.ObjectID.Value, parRes.ResponseStatus, compData));
                }
                componentDataContainer.AddItems(serverKey, status, responseList);
            }
            else
            {
                if (status == PQZStatus.OperationCancelled)
                {
                    componentDataContainer.SetOperationCancelStatus();
                }
                foreach (FENROBEXRecordBase rec in ((FENROBEXRecordsContainer)request).GetRecords())
                {
                    responseList.Add(new ObjectConfigurationContainer<Guid, IComponentData>(rec.ObjectID.Value, status, null));
                }

                componentDataContainer.AddItems(serverKey, status, responseList);
            }
        }

        /// <summary>
        /// Reads the current ElectricalSchematic of one component with an instant configuration
        /// request and builds a SystemElectricalMap from its string value. Unlike the batch method,
        /// it uses the server's own session ID and URL and takes no cancellation token. It returns
        /// null when the server is unknown, the request fails, the first record is not an instant
        /// configuration or lacks the value, or an exception is caught and logged.
        /// </summary>
        public async Task<SystemElectricalMap> GetComponentSystemElectricalMapAsync(string serverURL, Guid componentID)
        {
            SystemElectricalMap electricalMap = null;

            Server server = _dataService.GetRootServerByURL(serverURL);
            try
            {
                if (server != null)
                {
                    GetInstantConfigurationRecord getInstantConfigRecord = new GetInstantConfigurationRecord(componentID, new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ElectricalSchematic) });
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
                    request.AddRecord(getInstantConfigRecord);

                    var serverResponse = await _communicationService.RequestAsync(request, server.URL);
                    if (serverResponse.ResponseStatus == PQZStatus.OK)
                    {
                        // Only the first record is read, matching the single record this request
                        // carries.
                        InstantConfigurationRecord instantConfigRecord = serverResponse.Response.GetRecord(0) as InstantConfigurationRecord;
                        if (instantConfigRecord != null)
                        {
                            string serVal;
                            if (instantConfigRecord.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.ElectricalSchematic, out serVal))
                            {
                                electricalMap = new SystemElectricalMap(serVal);
                            }
                        }
                        else
                        {
                            // An error record is logged without its details; any other record type
                            // is ignored without a log entry.
                            ErrorRecord errRecord = serverResponse.Response.GetRecord(0) as ErrorRecord;
                            if (errRecord != null)
                            {
                                UILoggerUtils.Log("Investigation: Failed to get system electrical map", LogLevel.Error, false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            return electricalMap;
        }

        /// <summary>
        /// Builds a feeder map from the ELECTRICAL_MAPPING string in the locally held component
        /// configuration, with no server request. The XML is read into a uint-keyed dictionary of
        /// (string, uint) pairs, which SimpleElectricalFeederMap is built from. Returns null when
        /// the server or component is unknown or the value is absent. If reading or building
        /// throws, the exception is swallowed without logging and null is returned.
        /// </summary>
        public SimpleElectricalFeederMap GetComponentSimpleSystemElectricalMap(string serverKey, Guid compID)
        {
            SimpleElectricalFeederMap electricalMap = null;
            var server = _dataService.GetRootServerByURL(serverKey);
            if (server == null)
                return null;

            Component comp;
            if (!server.TryGetComponent(compID, out comp))
                return null;

            string serVal;
            if (comp.TryGetConfigurationValue<string>(StandardConfigurationEnum.ELECTRICAL_MAPPING, out serVal))
            {
                try
                {
                    Dictionary<uint, Tuple<string, uint>> feedersNamesAndNetwork;
                    XMLSystemElectricalMappingUtils.ReadFeedersNamesAndNetworks(serVal, out feedersNamesAndNetwork);
                    electricalMap = new SimpleElectricalFeederMap(feedersNamesAndNetwork);
                }
                catch (Exception)
                {
                }
            }

            return electricalMap;
        }


        #endregion

    }
}
