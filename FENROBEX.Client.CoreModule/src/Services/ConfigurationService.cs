/*
 * Builds and sends configuration and recalculation requests for units on a FENROBEX server, and
 * turns the server's reply records into per-component statuses. The mandatory-configuration and
 * recalculation methods look up the server from its key through the data service and check it
 * first. Each request gets one record per component, carries the root server's session ID and goes
 * to the root server's URL through the communication service. Recalculate relies on
 * BuildRecalculateRequest, which may call AddIgnoreFetchParams, and both recalculation paths pass
 * the reply to ParseFinalResults. Location changes are published through the event aggregator
 * rather than returned, and AddComponentAsync only forwards to the data service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Compression;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;


namespace FENROBEX.Client.CoreModule.Services
{
    /// <summary>
    /// Configuration service.
    /// </summary>
    [Export(typeof(IConfigurationService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ConfigurationService : IConfigurationService
    {
        #region Constructors

        /// <summary>
        /// MEF calls this constructor with the exported services; because the part is Shared, the
        /// container gives the same instance, and so the same service references, to every
        /// importer.
        /// </summary>
        [ImportingConstructor]
        public ConfigurationService(IEventAggregator eventAggregator, ICommunicationService communicationService, ILoggerFacade logger, IDataService dataService, IMapProviderService mapProviderService)
        {
            _communicationService = communicationService;
            _dataService = dataService;
            _eventAggregator = eventAggregator;
            _mapProviderService = mapProviderService;
            _logger = logger;
        }
        #endregion

        #region Constants


        private const string NOT_SPECIFY_STRING = "NOT_SPECIFY";


        #endregion

        #region Service Fields

        private readonly ICommunicationService _communicationService;
        private readonly IDataService _dataService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IMapProviderService _mapProviderService;

        #endregion

        #region Fields
        /// <summary>
        /// 5242880 equals 5 × 1024 × 1024 bytes.
        /// </summary>
        private const Int64 FILE_CHUNK_SIZE = 5242880; //5 MB
        
        private ILoggerFacade _logger; 
        #endregion
        #region Methods for Get Maps


        /// <summary>
        /// Gets the per mandatory configuration on creation component asynchronous.
        /// </summary>
        /// <param name="serverKey">The server key.</param>
        /// <param name="unitType">Type of the unit.</param>
        /// <param name="callback">The callback.</param>
        public async void GetUnitMandatoryConfigurationOnCreationComponentAsync(ServerCompositeKey serverKey, string unitType, Action<Dictionary<string, ConfigurationParameterAndValueContainer>, PQZStatus> callback)
        {
            // The method is async void, so the caller cannot await it; every outcome, including
            // the missing-server case below, reaches the caller only through the callback.
            var server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                // A missing server is reported as CommunicationError, and the callback runs before
                // the debug line is logged.
                callback(null, PQZStatus.CommunicationError);
                _logger.Log($"ConfigurationService.GetUnitConfigurationAsync:Server with  {serverKey}", Category.Debug, Priority.Medium);
                return;
            }

            // The callback, key and unit type are packed in this order into the state array that
            // is passed to GetMandatorGroupsCallback along with the reply.
            var state = new object[] { callback, serverKey, unitType };
            var configurations = new ConfigurationParameterAndValueContainer();
            // The only parameter sent is the unit indicator set to unitType, and the record
            // targets the server's own ID rather than a component.
            configurations.AddParamWithValue(StandardConfigurationEnum.UnitIndicator, unitType);
            var taskGetConf = new OperationRequestRecord(server.ID, OperationType.GetUnitMandatoryOnCreationGroups, configurations);

            // This request uses the root server's session ID, as the recalculation requests do.
            var req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            req.AddRecord(taskGetConf);

            // The reply, the request ID and the transport status are handed on even when the
            // status is not OK, so handling a failed reply is left to GetMandatorGroupsCallback.
            var requestResultPair = await _communicationService.RequestAsync(req, server.RootServer.URL, null, null, false, null);
            GetMandatorGroupsCallback(requestResultPair.Response, req.ID, state, requestResultPair.ResponseStatus);

        }

        /// <summary>
        /// Updates the coordinates.
        /// </summary>
        /// <param name="serverKey">The server key.</param>
        /// <param name="componentIDs">The component i ds.</param>
        /// <param name="coordVal">The coord value.</param>
        /// <returns></returns>
        private ServerCompositeKey UpdateCoordinates(ServerCompositeKey serverKey, IEnumerable<Guid> componentIDs, BaseValue coordVal)
        {
            var updatedLocations = new List<Tuple<Guid, ComponentLocation, ServerCompositeKey>>();

            // Coordinates are used only when they are a list of doubles with at least two entries;
            // for example [31.5, 35.2, 7.0] becomes ComponentLocation(31.5, 35.2) and the third
            // value is ignored.
            var coord = coordVal as FENROBEXValue<ListValuesContainer<double>>;
            if (coord != null && coord.Value.Count > 1)
            {
                var val = coord.Value.ToList();
                foreach (var cID in componentIDs)
                {
                    updatedLocations.Add(
                        new Tuple<Guid, ComponentLocation, ServerCompositeKey>(cID, new ComponentLocation(val[0], val[1]), serverKey));
                }
            }
            else
            {
                // A null value, a value of another type or a list with fewer than two entries sets
                // every component to ComponentLocation.Empty instead.
                foreach (var cID in componentIDs)
                {
                    updatedLocations.Add(
                        new Tuple<Guid, ComponentLocation, ServerCompositeKey>(cID, ComponentLocation.Empty, serverKey));
                }
            }

            // The event is published even when componentIDs is empty, in which case subscribers
            // receive an empty list; the method then returns the same key it was given.
            var arg = new ComponentsLocationChangedArgs(updatedLocations);
            _eventAggregator.GetEvent<ComponentsLocationChangedEvent>().Publish(arg);
            return serverKey;
        }


        /// <summary>
        /// Finds the custom parameters.
        /// </summary>
        /// <param name="updateGeoCoordinate"></param>
        /// <param name="coordVal"></param>
        /// <param name="parametersToUpdate">The parameters to update.</param>
        /// <param name="geo">The geo.</param>
        /// <returns></returns>
        private static ConfigurationParameterAndValueContainer FindCustomParameters(ref bool updateGeoCoordinate,
            ref BaseValue coordVal, ConfigurationParameterAndValueContainer parametersToUpdate,
            ConfigurationParameterBase geo)
        {
            // Only parameters whose details gain a new allowed value are copied into the returned
            // container; all others are left out.
            var ret = new ConfigurationParameterAndValueContainer();
            foreach (var paramToUpdate in parametersToUpdate)
            {
                // These checks make sure a custom parameter's Details and Values are not null
                // before Values is read.
                if (paramToUpdate.ConfigurationParameter is CustomConfiguration && paramToUpdate.ConfigurationParameter.Details != null && paramToUpdate.ConfigurationParameter.Details.Values != null)
                {
                    // A value is appended to an extendable list only when it is absent, so a
                    // duplicate is neither added again nor returned; the parameter's own
                    // Details.Values is changed in place.
                    if (paramToUpdate.ConfigurationParameter.Details.IsValuesExtendable && !paramToUpdate.ConfigurationParameter.Details.Values.Contains(paramToUpdate.ConfigurationValue))
                    {
                        paramToUpdate.ConfigurationParameter.Details.Values.Add(paramToUpdate.ConfigurationValue);
                        ret.Add(paramToUpdate);
                    }
                }
                // The geo check runs for every parameter, custom or not; if several match, the
                // last one's value wins, and if none matches, both ref arguments keep what the
                // caller passed in.
                if (paramToUpdate.ConfigurationParameter.Equals(geo))
                {
                    updateGeoCoordinate = true;
                    coordVal = paramToUpdate.ConfigurationValue;
                }
            }
            return ret;
        }

        #endregion

        #region Option Management

        private async Task<FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>> RecalculateParameters(ServerCompositeKey serverKey, IEnumerable<Guid> componentIDs, PQZDateTime start, PQZDateTime end, bool ignoreFetchFromDevice)
        {
            // A key with no server gives ServerNotFoundClientSide, and a server not in the
            // LoggedIn state gives a status converted from its connection state; both return a
            // null result list.
            var server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>(null, PQZStatus.ServerNotFoundClientSide);
            }
            if (server.ConnectionState != Infrastructers.Enums.ConnectionState.LoggedIn)
            {
                var status = IfrastructuresUtils.ConvertConnectionStateToPQZStatus(server.ConnectionState);
                return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>(null, status);
            }

            var result = new List<Tuple<Guid, PQZStatus>>();

            // CommunicationError is the starting status and is also what the catch block sets;
            // only a reply that gets through to parsing replaces it.
            var retStatus = PQZStatus.CommunicationError;
            try
            {
                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                var instConfigurations = new ConfigurationParameterAndValueContainer();
                // This container goes to each component in a SetInstantConfigurationRecord to
                // request recalculation of instant parameters.
                instConfigurations.AddParamWithValue(StandardConfigurationEnum.PQZ_RECALCULATE_INST_PARAMS, true);
                var configurations = new ConfigurationParameterAndValueContainer();
                // Historical recalculation here always asks for resolution-1 data from start to
                // end, with events and compliance turned off.
                configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_START_TIME, start);
                configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_END_TIME, end);
                configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_RESOLUTION_1, true);
                configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_EVENTS, false);
                configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_COMPLIANCE, false);
                // Every record built in this loop is given the same configurations object, and
                // when ignoreFetchFromDevice is true, FillRecalcParams is called on that one
                // object once per component.
                foreach (var cid in componentIDs)
                {
                    if (ignoreFetchFromDevice)
                    {
                        var allFetchedFromDeviceParameters = await GetAllFetchedFromDeviceParameters(cid, server, true);
                        allFetchedFromDeviceParameters.FillRecalcParams(configurations);
                    }   
               
                    // Each component adds two records, a RECALCULATE_DATA operation and then the
                    // instant-configuration record, so the reply can hold a status for each.
                    var recalcTask = new OperationRequestRecord(cid, OperationType.RECALCULATE_DATA, configurations);
                    request.AddRecord(recalcTask);
                    var recalcInstantTask = new SetInstantConfigurationRecord(cid, instConfigurations);
                    request.AddRecord(recalcInstantTask);
                }
                // The session and the URL come from the root server, because requests are routed
                // through the root.
                var response = await _communicationService.RequestAsync(request, server.RootServer.URL, null, null, true, "Unit configuration Recalc params");
                // A non-OK transport status returns a null list with that status, whereas the
                // exception path below returns the list object itself.
                if (response.ResponseStatus != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>(null, response.ResponseStatus);
                }
                ParseFinalResults(ref result, response);
                retStatus = response.ResponseStatus;
            }
            catch (Exception ex)
            {
                // Any exception while building, sending or parsing is logged and reported as
                // CommunicationError; entries parsed before the failure stay in the returned list.
                retStatus = PQZStatus.CommunicationError;
                UILoggerUtils.LogException(ex, false);
            }

            return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>(result, retStatus);
        }

        private async Task<FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>> Recalculate(PQComponentConfigurations dataSource)
        {
            // The guards and their statuses match RecalculateParameters; what to recalculate comes
            // entirely from dataSource.
            var server = _dataService.GetServer(dataSource.ServerKey);
            if (server == null)
            {
                return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>(null, PQZStatus.ServerNotFoundClientSide);
            }
            if (server.ConnectionState != Infrastructers.Enums.ConnectionState.LoggedIn)
            {
                var status = IfrastructuresUtils.ConvertConnectionStateToPQZStatus(server.ConnectionState);
                return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>(null, status);
            }

            var retStatus = PQZStatus.ServerNotFoundClientSide;
            var result = new List<Tuple<Guid, PQZStatus>>();
            try
            {
                // Building the request can itself await server calls through AddIgnoreFetchParams,
                // so a failure while building is caught by the same handler as a failure while
                // sending.
                var request = await BuildRecalculateRequest(dataSource, server);

                var response = await _communicationService.RequestAsync(request, server.RootServer.URL, null, null, true, "PQ_Recalc");
                if (response.ResponseStatus != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>(null, response.ResponseStatus);
                }
                ParseFinalResults(ref result, response);
                retStatus = response.ResponseStatus;
            }
            catch (Exception ex)
            {
                retStatus = PQZStatus.CommunicationError;
                UILoggerUtils.LogException(ex, false);
            }
            return new FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>(result, retStatus);
        }

        /// <summary>
        /// Appends one tuple per ErrorRecord or OperationResponseRecord in reply order; other
        /// record types are skipped and entries with the same ID are not merged. Reading
        /// ObjectID.Value throws InvalidOperationException when a record has no ID, and the
        /// callers' catch blocks turn that into CommunicationError.
        /// </summary>
        private static void ParseFinalResults(ref List<Tuple<Guid, PQZStatus>> result, FENROBEXResultStatusPair<FENROBEXResponse> response)
        {
            foreach (var record in response.Response.GetRecords())
            {
                // Each record's ObjectID is paired with the status of that record.
                if (record is ErrorRecord)
                {
                    var error = record as ErrorRecord;
                    result.Add(new Tuple<Guid, PQZStatus>(record.ObjectID.Value, error.Status));
                }
                else if (record is OperationResponseRecord)
                {
                    var opResponse = record as OperationResponseRecord;
                    result.Add(new Tuple<Guid, PQZStatus>(record.ObjectID.Value, opResponse.Status));
                }
            }
        }
        /// <summary>
        /// Builds one request with a RECALCULATE_DATA record per component, all sharing one
        /// container that holds the time range, the three kind flags and whichever parameter lists
        /// dataSource selects.
        /// </summary>
        private async Task<FENROBEXRequest> BuildRecalculateRequest(PQComponentConfigurations dataSource, Server server)
        {
            var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

            var configurations = new ConfigurationParameterAndValueContainer();

            configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_START_TIME, dataSource.RecalcTimeRange.Start);
            configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_END_TIME, dataSource.RecalcTimeRange.End);
            // The server reads all three kinds; those chosen below are set again to true.
            configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_RESOLUTION_1, false);
            configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_EVENTS, false);
            configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_COMPLIANCE, false);


            // Compliances and events each set both the recalculate flag and the specific list.
            // An empty collection leaves the flag false and adds no list.
            if (dataSource.CompliancesToRecalculate.Count > 0)
            {
                configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_COMPLIANCE, true);
                // Compliances are sent as a string list of names and events as a list of uint
                // codes.
                var compliances = new ListValuesContainer<string>(dataSource.CompliancesToRecalculate);
                configurations.AddParamWithValue(StandardConfigurationEnum.FENROBEX_CONFIG_COMPLIANCE_TO_RECALCULATE, compliances);
            }
            if (dataSource.EventsToRecalc.Count > 0)
            {
                configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_EVENTS, true);
                var events = new ListValuesContainer<uint>(dataSource.EventsToRecalc);
                configurations.AddParamWithValue(StandardConfigurationEnum.FENROBEX_CONFIG_EVENTS_TO_RECALCULATE, events);
            }
            // With parameters listed and both RecalculateAllParameters and IgnoreFetchFromDevice
            // set, the device-fetched set replaces the listed parameters; with parameters listed
            // otherwise, the listed ones are encoded; with none listed, only the all-and-ignore
            // case adds anything, and otherwise the resolution flag stays false.
            if (dataSource.ParametersToRecalculate.Count > 0)
            {
                if (dataSource.RecalculateAllParameters && dataSource.IgnoreFetchFromDevice)
                {
                    await AddIgnoreFetchParams(dataSource, server, configurations);
                }
                else
                {
                    // Resolution-1 recalculation is switched on here even if every listed
                    // parameter goes to the refetch list, and the recalculate list below is added
                    // even when it is empty.
                    configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_RESOLUTION_1, true);
                    var paramListToRecalc = new ListValuesContainer<string>();
                    // When device fetching is kept, ROWSDevice parameters go to
                    // CLIENT_DATA_REFETCH_PARAMETERS for refetching and all other groups go to the
                    // recalculate list; for example ROWSDevice→[a] and Custom→[b, c] give refetch
                    // [code(a)] and recalculate [code(b), code(c)].
                    if (!dataSource.IgnoreFetchFromDevice)
                    {
                        foreach (var keyPair in dataSource.ParametersToRecalculate)
                        {
                            if (keyPair.Key == FetchingMethodEnum.ROWSDevice)
                            {
                                var fetchedParameters = new ListValuesContainer<string>();
                                foreach (var parameter in keyPair.Value)
                                {
                                    var buildFromParameter = parameter.BuidCodeFromParameter();
                                    fetchedParameters.Add(buildFromParameter);
                                }
                                configurations.AddParamWithValue(
                                    StandardConfigurationEnum.CLIENT_DATA_REFETCH_PARAMETERS,
                                    fetchedParameters);
                            }
                            else
                            {
                                foreach (var parameter in keyPair.Value)
                                {
                                    paramListToRecalc.Add(parameter.BuidCodeFromParameter());
                                }
                            }
                        }
                    }
                    else
                    {
                        // When device fetching is ignored, every group, ROWSDevice included, goes
                        // to the recalculate list, and AutoFetchParams, if not null, are appended
                        // to the same list.
                        foreach (var keyPair in dataSource.ParametersToRecalculate)
                        {
                            foreach (var parameter in keyPair.Value)
                            {
                                paramListToRecalc.Add(parameter.BuidCodeFromParameter());
                            }
                        }
                        if (dataSource.AutoFetchParams != null)
                        {
                            foreach (var parameter in dataSource.AutoFetchParams)
                            {
                                var buildFromParameter = parameter.BuidCodeFromParameter();
                                paramListToRecalc.Add(buildFromParameter);
                            }
                        }
                    }

                    configurations.AddParamWithValue(
                        StandardConfigurationEnum.FENROBEX_CONFIG_PARAMETER_GROUP_TO_RECALCULATE,
                        paramListToRecalc);

                }
                
            }
            else if (dataSource.RecalculateAllParameters && dataSource.IgnoreFetchFromDevice)
            {
                await AddIgnoreFetchParams(dataSource, server, configurations);
            }
            // Parameters to be set to none and deleted are added whichever branch ran above; an
            // empty sequence adds no entry.
            var allNonAndDeleteParameters = dataSource.NonAndDeleteParameters;
            if (allNonAndDeleteParameters.Count() > 0)
            {
                var paramListNotToRecalc = new ListValuesContainer<string>();
                foreach (var parameter in allNonAndDeleteParameters)
                {
                    paramListNotToRecalc.Add(parameter.BuidCodeFromParameter());
                }
                configurations.AddParamWithValue(StandardConfigurationEnum.FENROBEX_CONFIG_PARAMTERS_TO_NONE_AND_DELETE, paramListNotToRecalc);
            }
            // Every component gets a record carrying the same container, so all of them are
            // recalculated with the same settings; an empty Components list gives a request with
            // no records.
            foreach (var cid in dataSource.Components)
            {
                var recalcTask = new OperationRequestRecord(cid, OperationType.RECALCULATE_DATA, configurations);
                request.AddRecord(recalcTask);
            }
            return request;
        }

        /// <summary>
        /// Takes the device-fetched parameter set of the first component only and applies it to all
        /// of them; First() throws InvalidOperationException when Components is empty, which
        /// Recalculate's catch block turns into CommunicationError.
        /// </summary>
        private async Task AddIgnoreFetchParams(PQComponentConfigurations dataSource, Server server, ConfigurationParameterAndValueContainer configurations)
        {
            var allFetchedFromDeviceParameters = await GetAllFetchedFromDeviceParameters(dataSource.Components.First(), server, true);
            configurations.AddParamWithValue(StandardConfigurationEnum.DATA_FETCHER_RECALCULATE_IS_RESOLUTION_1, true);
            allFetchedFromDeviceParameters.FillRecalcParams(configurations);
        }

        /// <summary>
        /// A parameter qualifies only if HasCalcHistorical() is true; Custom and ROWSDevice then
        /// always qualify, while Instant and ROWSDatabase qualify only when includeAll is true, so
        /// an Instant parameter with history gives false for includeAll false and true for
        /// includeAll true.
        /// </summary>
        private static bool IsParameterCanBeRecalculated(bool includeAll, ParameterOfUnit item)
        {
            return item.HasCalcHistorical() &&
                   (item.FetchingMethod == FetchingMethodEnum.Custom ||
                    item.FetchingMethod == FetchingMethodEnum.ROWSDevice ||
                    (includeAll &&
                     (item.FetchingMethod == FetchingMethodEnum.Instant ||
                      item.FetchingMethod == FetchingMethodEnum.ROWSDatabase)));
        }

        #region Old Values Managment

        /// <summary>
        /// Sends one ClearRecalculateData operation with an empty container per component in a
        /// single request and maps each replying ID to its status; the Server is passed in directly
        /// instead of being looked up by key.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<Dictionary<Guid, PQZStatus>>> ClearOldRecalcRecords(Server server, IEnumerable<Guid> components)
        {
            var result = new Dictionary<Guid, PQZStatus>();
            var overallStatus = PQZStatus.OK;
            try
            {
                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                foreach (var compId in components)
                {
                    var recalcTask = new OperationRequestRecord(compId, OperationType.ClearRecalculateData, new ConfigurationParameterAndValueContainer());
                    request.AddRecord(recalcTask);
                }
                var responseResult = await _communicationService.RequestAsync(request, server.RootServer.URL, null, null, true, "PQ_Recalc_ClearOldValues");
                // A non-OK transport status returns an empty dictionary rather than null, together
                // with that status.
                if (responseResult.ResponseStatus != PQZStatus.OK)
                {
                    overallStatus = responseResult.ResponseStatus;
                    return new FENROBEXResultStatusPair<Dictionary<Guid, PQZStatus>>(result, overallStatus);
                }
                // Records without an ObjectID are skipped, and a later record for the same ID
                // overwrites an earlier one, so each component keeps only its last status.
                foreach (var record in responseResult.Response.GetRecords())
                {
                    if (record is ErrorRecord)
                    {
                        var error = record as ErrorRecord;
                        if (error.ObjectID.HasValue)
                        {
                            result[error.ObjectID.Value] = error.Status;
                        }
                    }
                    else if (record is OperationResponseRecord)
                    {
                        var opResponse0 = record as OperationResponseRecord;
                        if (opResponse0.ObjectID.HasValue)
                        {
                            result[opResponse0.ObjectID.Value] = opResponse0.Status;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; the dictionary built so far is returned.
                UILoggerUtils.LogException(ex, false);
            }
            return new FENROBEXResultStatusPair<Dictionary<Guid, PQZStatus>>(result, overallStatus);
        }
        #endregion

        #endregion





        #region Implementation of IConfigurationService

        /// <summary>
        /// Adds the ASYNC.
        /// </summary>
        /// <param name="serverKey">The server key.</param>
        /// <param name="componentConfiguration">The component configuration.</param>
        /// <param name="callback">The callback.</param>
        public void AddComponentAsync(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer componentConfiguration, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback)
        {
            // The arguments, callback included, are passed through unchanged, so when and how the
            // callback runs is decided by IDataService.AddComponentAsync.
            _dataService.AddComponentAsync(serverKey, componentConfiguration, callback);
        }

        #endregion
    }
}
