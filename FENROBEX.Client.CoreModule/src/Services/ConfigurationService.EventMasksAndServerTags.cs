/*
 * Sends configuration requests to chamber servers and turns their responses into statuses and
 * results: it masks or unmasks detected events, reads electrical map URLs and TOU definitions,
 * reads tag values and taggable parameter lists, and builds map provider records. The request
 * methods share one path: look up the server through _dataService, check that it is connected,
 * build a FENROBEXRequest with a new Guid and the session ID, send it through
 * _communicationService, then walk the returned records. Failures come back as PQZStatus values or
 * callback exceptions, and most unexpected exceptions are logged and turned into Failed.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Map;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Utils.XMLStreamer;
using FENROBEX.PQZxml;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Client.CoreModule.Services
{
    public partial class ConfigurationService: IConfigurationService
    {
        /// <summary>
        /// this method sends one request per server to mask or unmask the given events
        /// </summary>
        /// <param name="selectedEvents"></param>
        /// <param name="setUnsetMask"></param>
        /// <returns></returns>
        public async Task<PQZStatus> MaskUnmaskEvents(List<Tuple<string, Guid, long>> selectedEvents, bool setUnsetMask)
        {
            // status stays OK only when every server group ends fully valid; lastStaus keeps the
            // most recent record-level or transport-level failure for the single-server case
            // below.
            PQZStatus status = PQZStatus.OK;
            PQZStatus lastStaus = PQZStatus.OK;
            // serverRequests counts distinct servers, including ones later skipped as disconnected
            // or with no records. serverValidRequest counts servers whose records all parsed OK.
            int serverRequests = 0;
            int serverValidRequest = 0;
            bool hasAnyValidRecord = false;
            // A null or empty list returns Invalid_Argument before any server lookup or request.
            if (selectedEvents == null || selectedEvents.Count == 0)
            {
                return PQZStatus.Invalid_Argument;
            }
            // Item1 is the server URL. It is used both to find the root server and as the request
            // target, so each group becomes one request.
            var serverGroup = selectedEvents.GroupBy((et) => { return et.Item1; });
            serverRequests = serverGroup.Count();
            try
            {
                foreach (var server in serverGroup)
                {
                    Server ts = _dataService.GetRootServerByURL(server.Key);
                    // Disconnected servers are skipped but still count in serverRequests, so they
                    // pull the overall result toward Partialy_Failed or Failed.
                    if (ts.ConnectionState == Infrastructers.Enums.ConnectionState.CONNECTED)
                    {
                        // The whole server group is passed, and CreateMaskRequest splits it into
                        // one record per component.
                        FENROBEXRequest request = CreateMaskRequest(server.ToList(), ts, setUnsetMask);
                        // A request with no records is not sent, and that server is never counted
                        // as valid.
                        if (request.RecordsCount > 0)
                        {
                            var result = await _communicationService.RequestAsync(request, server.Key);
                            if (result.ResponseStatus == PQZStatus.OK)
                            {
                                int total = result.Response.RecordsCount;
                                int valid = 0;
                                foreach (var record in result.Response.GetRecords())
                                {
                                    // Each response record carries its own operation status. One
                                    // OK record anywhere sets hasAnyValidRecord, which decides
                                    // Partialy_Failed versus Failed when no server is fully valid.
                                    PQZStatus st = IfrastructuresUtils.ParseOperationRecord(record);
                                    if (st == PQZStatus.OK)
                                    {
                                        hasAnyValidRecord = true;
                                        valid++;
                                    }
                                    else
                                    {
                                        lastStaus = st;
                                        UILoggerUtils.LogError($"Investigation: MaskUnmaskEvents - server: {server.Key} component id {record.ObjectID} error {EnumHelper.Description(st)}");
                                    }
                                }
                                // A server is fully valid only when its OK count equals the
                                // response record count. A response with zero records also
                                // qualifies, since 0 equals 0.
                                if (valid == total)
                                {
                                    serverValidRequest++;
                                }
                            }
                            else
                            {
                                // A transport-level failure marks the whole server as not valid
                                // without reading any records.
                                lastStaus = result.ResponseStatus;
                                UILoggerUtils.LogError($"Server {server.Key} failed to mask/unmask events");
                            }
                        }
                    }
                }
                // Overall status: if no server answered with every record valid, the result is
                // Partialy_Failed when at least one record succeeded anywhere; otherwise a
                // single-server call passes on that server's own failure status. Any other case
                // with nothing valid is Failed.
                if (serverValidRequest == 0)
                {
                    if (hasAnyValidRecord)
                    {
                        status = PQZStatus.Partialy_Failed;
                    }
                    else if (serverRequests == 1 && lastStaus != PQZStatus.OK)
                    {
                        // Example: one server whose every record returns status X gives X here.
                        // Two servers that both fail with nothing valid give Failed instead.
                        status = lastStaus;
                    }
                    else
                    {
                        status = PQZStatus.Failed;
                    }
                        
                }
                else if (serverRequests != serverValidRequest)
                {
                    // Example: server A answers with all records OK and server B has one failing
                    // record, so 1 of 2 servers is valid and the result is Partialy_Failed.
                    status = PQZStatus.Partialy_Failed;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                // Any exception, including one from a later server after earlier ones succeeded,
                // makes the whole call report Failed.
                status = PQZStatus.Failed;
            }
            return status;


        }
        /// <summary>
        /// Creat a request to mask /unmask events to be sent to chamber server 
        /// </summary>
        /// <param name="serverEvents"></param>
        /// <param name="s"></param>
        /// <param name="setUnsetMask"></param>
        /// <returns></returns>
        private FENROBEXRequest CreateMaskRequest(IEnumerable<Tuple<string, Guid, long>> serverEvents,Server s,bool setUnsetMask)
        {
            // Item2 is the component Guid. Example: (A,g1,5), (A,g1,7), (A,g2,9) become two
            // groups, g1 with [5,7] and g2 with [9], in order of first appearance.
            var component_EventsLst = serverEvents.GroupBy((et) => { return et.Item2; });
            // The request takes a fresh Guid and the session of server s, which must be the
            // connected root server.
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), s.SessionID);
            foreach (var component_EventsID in component_EventsLst)
            {
                ConfigurationParameterAndValueContainer param = new ConfigurationParameterAndValueContainer();
                ListValuesContainer<long> componentSelectedEvents = new ListValuesContainer<long>();
                OperationRequestRecord rec;
                foreach (var et in component_EventsID)
                {
                    componentSelectedEvents.Add(et.Item3);
                }
                var maskEntt=StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DETECTED_EVENTS_TABLE_EVENT_CONFIG_ID);
                var maskTypeEntt = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EVENT_MASK);
                // Each component record carries the list of event IDs (Item3) together with the
                // single mask flag, so all events in one call are either masked or unmasked.
                param.AddParamWithValue(StandardConfigurationEnum.DETECTED_EVENTS_TABLE_EVENT_CONFIG_ID, componentSelectedEvents);
                param.AddParamWithValue(StandardConfigurationEnum.EVENT_MASK, setUnsetMask);
             
                // The record is addressed to the component Guid, not the server, so the server
                // applies the operation per component.
                rec = new OperationRequestRecord(component_EventsID.Key,OperationType.MaskUnmaskEventFromUnit,param);
                request.AddRecord(rec);
            }
            return request;
        }
        /// <summary>
        /// this method gets the electrical map url for the given components
        /// </summary>
        /// <param name="serverKey"></param>
        /// <param name="component"></param>
        /// <returns></returns>
        public async Task<FENROBEXResultStatusPair<Dictionary<Guid, string>>> GetElectricalMap(ServerCompositeKey serverKey, Dictionary<ServerCompositeKey, IEnumerable<Guid>> component)
        {

            // The dictionary is returned on every path, empty on early failures and possibly
            // partly filled when an exception stops the record loop.
            Dictionary<Guid, string> result = new Dictionary<Guid, string>();
            PQZStatus ps = PQZStatus.OK;
           
            try
            {
                var server = _dataService.GetServer(serverKey);
                if(server == null)
                {
                    return new FENROBEXResultStatusPair<Dictionary<Guid, string>>(result, PQZStatus.Server_Not_Available_Server_Returned_Null);
                }
               
                if(server.ConnectionState!= Infrastructers.Enums.ConnectionState.CONNECTED)
                {

                    return new FENROBEXResultStatusPair<Dictionary<Guid, string>>(result, PQZStatus.Not_Connected_To_Server);
                }
                // The request uses the root server's session and is sent to the root server's URL,
                // even when serverKey names a child server.
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                // Only the first entry of the component dictionary is read, and serverKey is not
                // used to choose it. An empty dictionary throws here, which the catch turns into
                // Failed.
                foreach (Guid componentID in component.First().Value)
                {
                    // One record per component asks for SLD_URL from now to the maximum date, so
                    // the server returns the current value.
                    GetBaseConfigurationRecord r = new GetBaseConfigurationRecord(componentID, TelroLor.PQZDateTime.NowTelroLor, TelroLor.PQZDateTime.MaxValue,
                        new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SLD_URL) }, false, false);
                    request.AddRecord(r);
                }

                FENROBEXResultStatusPair<FENROBEXResponse> result2 = await _communicationService.RequestAsync(request, server.RootServer.URL);
                if (result2.ResponseStatus != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<Dictionary<Guid, string>>(result, result2.ResponseStatus);
                }
                foreach (var record in result2.Response.GetRecords())
                {
                    // Records of other types, such as error records, are skipped, and their
                    // components are simply missing from the result.
                    if (record is BaseConfigurationRecord)
                    {
                        BaseConfigurationRecord cr = record as BaseConfigurationRecord;
                        if (cr.TimeToConfigurationContainerDictionary.Count > 0)
                        {
                            string val;
                           
                            // Only the first entry of the time-keyed dictionary is read. A
                            // component without an SLD_URL value there gets no map entry.
                            if(cr.TimeToConfigurationContainerDictionary.First().Value.TryGetConfigurationValue(
                                StandardConfigurationEnum.SLD_URL, out val))
                            {
                                // The indexer overwrites, so if an object ID appears twice the
                                // last value wins.
                                result[record.ObjectID.Value] = val;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ps = PQZStatus.Failed;
                UILoggerUtils.LogException(ex);
            }

            return new FENROBEXResultStatusPair<Dictionary<Guid, string>>(result, ps);
        }

        /// <summary>
        /// Reads the TOU_CONFIGURATIONS value of a server and parses each string in it into
        /// TOUConfigurationData. A null result is paired with a status that tells why.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<TOUConfigurationData>>> GetServerTous(ServerCompositeKey serverKey)
        {
            // result stays null unless every TOU document parses, and only then is the list
            // returned.
            IEnumerable<TOUConfigurationData> result = null;
            List<TOUConfigurationData> tous = null;
           
            PQZStatus ps = PQZStatus.OK;
            try
            {
                var server = _dataService.GetServer(serverKey);
                // A missing or disconnected server skips the request and ends with a null result
                // but status OK, so callers must check the result as well as the status.
                if (server != null)
                {
                    if (server.ConnectionState == Infrastructers.Enums.ConnectionState.CONNECTED)
                    {
                        FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                        GetInstantConfigurationRecord r = new GetInstantConfigurationRecord(server.ID,
                            new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TOU_CONFIGURATIONS) }
                            );
                        request.AddRecord(r);
                        // The record targets server.ID, but the request goes to the root server's
                        // URL with the root session.
                        FENROBEXResultStatusPair<FENROBEXResponse> result2 = await _communicationService.RequestAsync(request, server.RootServer.URL, null, null, true, "Energy");
                        ps = result2.ResponseStatus;
                        if (ps == PQZStatus.OK)
                        {

                            // Only the first response record is inspected, since the request holds
                            // exactly one record.
                            var record = result2.Response.GetRecord(0);
                            if (record is ErrorRecord)
                            {
                                // A server-side error record passes its own status back with a
                                // null result.
                                ps = (record as ErrorRecord).Status;
                            }
                            else if (record is InstantConfigurationRecord)
                            {
                                ListValuesContainer<string> tousStr;
                                // The value is a list of strings, and each string is one TOU XML
                                // document.
                                if ((record as InstantConfigurationRecord).Configuration.TryGetConfigurationValue(StandardConfigurationEnum.TOU_CONFIGURATIONS,out tousStr))
                                {
                                    try
                                    {
                                        tous = new List<TOUConfigurationData>();
                                        foreach (string tou in tousStr)
                                        {
                                            TOUXmlRead xmlRead = new TOUXmlRead(tou);
                                            // Documents are parsed in list order, so the output
                                            // keeps the server's order.
                                            xmlRead.ReadData(false);
                                            tous.Add(xmlRead.Data);

                                        }
                                        result = tous;
                                        return new FENROBEXResultStatusPair<IEnumerable<TOUConfigurationData>>(result,  ps);
                                    }
                                    catch (Exception ex)
                                    {
                                        // If any document fails to parse, the exception is logged
                                        // and status becomes Failed with a null result. The partial
                                        // list is dropped.
                                        UILoggerUtils.LogException(ex);
                                        ps = PQZStatus.Failed;
                                    }
                                }
                                else
                                {
                                    // A missing TOU value is treated as failure, not as an empty
                                    // list.
                                    ps = PQZStatus.Failed;
                                    UILoggerUtils.LogError("Get tou ,list of TOU is null or empty");

                                }

                            }
                            else
                            {
                                ps = PQZStatus.Failed;
                                UILoggerUtils.LogError("Get tou , response is empty or invalid");


                            }
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                // Exceptions outside the parsing block, such as request failures, log and return
                // Failed with whatever result was set, which is null at this point.
                return new FENROBEXResultStatusPair<IEnumerable<TOUConfigurationData>>(result, PQZStatus.Failed);
            }
            return new FENROBEXResultStatusPair<IEnumerable<TOUConfigurationData>>(result, ps);
        }

        /// <summary>
        /// Starts the device version refresh on the thread pool and returns without waiting, so
        /// callers cannot observe when it finishes or whether it failed.
        /// </summary>
        public void RefreshDeviceVersions(ServerCompositeKey serverCompositeKey)
        {
            Task.Run(async () =>
            {
                await _dataService.RefreshDeviceVersion(serverCompositeKey);
            });
        }

        /// <summary>
        /// Returns tag values filtered to components that still exist. A missing server or null
        /// Tags gives an empty container rather than null.
        /// </summary>
        public ConfigurationParametersAndValuesContainer GetTagsOfServer(ServerCompositeKey serverKey)
        {
            var svr = _dataService.GetServer(serverKey);
            if (svr != null && svr.Tags != null)
            {
                return svr.Tags.GetTagsValuesOnlyForExistingComponents();
            }
            return new ConfigurationParametersAndValuesContainer();
        }
        public ConfigurationParametersAndValuesContainer GetTagsOfRootServer(ServerCompositeKey serverKey)
        {
            var svr = _dataService.GetServer(serverKey);
            // Reads the root server's tags through svr.RootServer, which this method expects to be
            // non-null whenever svr is found.
            if (svr != null && svr.RootServer.Tags != null)
            {
                return svr.RootServer.Tags.GetTagsValuesOnlyForExistingComponents();
            }
            return new ConfigurationParametersAndValuesContainer();
        }
        /// <summary>
        /// Asks the root server for the TAGGABLE_PARAMETERS_LIST value of serverKey's server and
        /// parses the XML into parameter definitions. An absent or empty value gives an empty list
        /// with OK.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ConfigurationParameterBase>>> GetTaggebleConfigurationParametersAsync(
            ServerCompositeKey rootServerKey,
            ServerCompositeKey serverKey)
        {
            try
            {

                // Both servers are looked up, but only rootServer is checked for null and
                // connection. server supplies the ID the record targets.
                Server rootServer = _dataService.GetServer(rootServerKey);
                Server server = _dataService.GetServer(serverKey);
                if (rootServer == null)
                {
                    return FENROBEXResultStatusPair<IEnumerable<ConfigurationParameterBase>>.GetErrorResult(PQZStatus.Server_Not_Available_Server_Returned_Null);
                }
                if (rootServer.ConnectionState != Infrastructers.Enums.ConnectionState.CONNECTED)
                {

                    return FENROBEXResultStatusPair<IEnumerable<ConfigurationParameterBase>>.GetErrorResult(PQZStatus.Not_Connected_To_Server);
                }
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), rootServer.SessionID);
                ConfigurationParameterBase confParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TAGGABLE_PARAMETERS_LIST);
                GetInstantConfigurationRecord record = new GetInstantConfigurationRecord(
                            server.ID,
                            new List<ConfigurationParameterBase> { confParam });
                        request.AddRecord(record);
                // The request goes to the URL of rootServer's own RootServer, using rootServer's
                // session.
                FENROBEXResultStatusPair<FENROBEXResponse> result = await _communicationService.RequestAsync(request, rootServer.RootServer.URL);
                if (result.ResponseStatus != PQZStatus.OK)
                {
                    return FENROBEXResultStatusPair<IEnumerable<ConfigurationParameterBase>>.GetErrorResult(result.ResponseStatus);
                }

                // Only the first record is checked. An ErrorRecord returns its own status.
                var record2 = result.Response.GetRecord(0);
                if (record2 is ErrorRecord)
                {
                    return FENROBEXResultStatusPair<IEnumerable<ConfigurationParameterBase>>
                        .GetErrorResult((record2 as ErrorRecord).Status);

                }
                IEnumerable<ConfigurationParameterBase> confParams = new List<ConfigurationParameterBase>();
                InstantConfigurationRecord instRecord = record2 as InstantConfigurationRecord;

                // Any first record that is not an InstantConfigurationRecord, or that has no
                // configuration, gives Failed.
                if (instRecord == null || instRecord.Configuration == null)
                {
                    return FENROBEXResultStatusPair<IEnumerable<ConfigurationParameterBase>>.GetErrorResult(PQZStatus.Failed);
                }

                string listXml = string.Empty;
                // A missing value and an empty string both give an empty list with OK. Non-empty
                // XML is parsed, and a parse exception reaches the catch and becomes Failed.
                if (instRecord.Configuration.TryGetConfigurationValue(confParam, out listXml))
                {

                    if (!string.IsNullOrEmpty(listXml))
                    {
                        confParams = PQZxmlReader.ReadConfigurationList(listXml, true);
                    }
                    else
                    {
                        confParams = new List<ConfigurationParameterBase>();
                    }
                }
                else
                {
                    confParams = new List<ConfigurationParameterBase>();

                }
                return new FENROBEXResultStatusPair<IEnumerable<ConfigurationParameterBase>>(confParams, PQZStatus.OK);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return FENROBEXResultStatusPair<IEnumerable<ConfigurationParameterBase>>.GetErrorResult(PQZStatus.Failed);
            }
        }
        /// <summary>
        /// Callback variant: callback receives either the parameters or an exception. A missing
        /// record or configuration is reported as an exception, and a missing or empty list as
        /// an empty parameter list.
        /// </summary>
        public void GetTaggebleConfigurationParametersAsync(
            ServerCompositeKey rootServerKey,
            ServerCompositeKey serverKey, Action<IEnumerable<ConfigurationParameterBase>, Exception> callback)
        {
            // Unlike the Task version, this checks no connection state and sends as long as the
            // root server exists.
            var rootServer = _dataService.GetServer(rootServerKey);
            var server = _dataService.GetServer(serverKey);
            if (rootServer != null)
            {
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), rootServer.SessionID);
                ConfigurationParameterBase confParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TAGGABLE_PARAMETERS_LIST);
                GetInstantConfigurationRecord record = new GetInstantConfigurationRecord(
                            server.ID,
                            new List<ConfigurationParameterBase> { confParam });
                request.AddRecord(record);
                // This variant sends to serverKey.RootURL rather than the root server's stored
                // URL, and passes server as the state argument. The lambda runs when the response
                // arrives.
                _communicationService.RequestAsync(request, serverKey.RootURL, (resp, id, state, status) =>
                {
                    try
                    {
                        if (status == PQZStatus.OK)
                        {
                            // The first record is cast with as, so an ErrorRecord or any other
                            // type becomes null and is reported as "Failed to load tags".
                            InstantConfigurationRecord instRecord = (resp.GetRecord(0) as InstantConfigurationRecord);

                            if (instRecord != null && instRecord.Configuration != null)
                            {
                                string listXml = string.Empty;
                                if (instRecord.Configuration.TryGetConfigurationValue(confParam, out listXml))
                                {
                                    if (!string.IsNullOrEmpty(listXml))
                                    {
                                        IEnumerable<ConfigurationParameterBase> confParams = PQZxmlReader.ReadConfigurationList(listXml, true);
                                        callback(confParams, null);
                                    }
                                    else
                                    {
                                        callback(new List<ConfigurationParameterBase>(), null);
                                    }

                                }
                                else
                                {
                                    callback(new List<ConfigurationParameterBase>(), null);
                                }
                            }
                            else
                            {
                                callback(null, new Exception("Failed to load tags"));
                            }

                        }
                        else
                        {
                            callback(null, new Exception("Failed to load tags"));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions thrown while reading or parsing the response are handed to
                        // the callback instead of escaping the response handler.
                        callback(null, ex);
                    }

                }, server);
            }
            else
            {
                // A missing root server reports an ArgumentNullException to the callback right
                // away, on the calling thread, without sending a request.
                callback(null, new ArgumentNullException("Server"));
            }

        }
        /// <summary>
        /// Triggers a tag refresh on the found server, then reads all its tag values. Unlike
        /// GetTagsOfServer, values are not filtered to existing components.
        /// </summary>
        public ConfigurationParametersAndValuesContainer GetRefreshedTags(ServerCompositeKey serverCompositeKey)
        {
            var server = _dataService.GetServer(serverCompositeKey);
            if (server != null)
            {
                _dataService.InvokeTagRefresh(server);
                return server.Tags.GetTagsValues();
            }
            return new ConfigurationParametersAndValuesContainer();
        }

        private static bool HasValues<T>(IEnumerable<T> values)
        {
            // Count() walks the whole sequence. Any sequence with at least one element returns
            // true, and null or empty returns false.
            return values != null && values.Count() > 0;
        }

        /// <summary>
        /// Adds one ADD_MAP_PROVIDER record per changed provider to the existing request. The ref
        /// parameter is only added to, never replaced.
        /// </summary>
        void BuildMapProvidersRequest(Server server,
            ref FENROBEXRequest request,
            ServerChangedConfiguration serverConfiguration)
        {
            // serverConfiguration must be a ServerMapProvidersChangedConfiguration. Any other type
            // makes the as cast yield null, and the loop throws NullReferenceException.
            foreach (MapProvider provider in (serverConfiguration as ServerMapProvidersChangedConfiguration).ChangedMapProviders)
            {
                ConfigurationParameterAndValueContainer param = new ConfigurationParameterAndValueContainer();
                param.AddParamWithValue(StandardConfigurationEnum.MAP_CODE, provider.MapCode);
                param.AddParamWithValue(StandardConfigurationEnum.MAP_ENABLED, provider.IsEnabled);
                param.AddParamWithValue(StandardConfigurationEnum.MAP_KEY_LICENSE, provider.License);
                // Each record targets the server's ID and carries the provider's map code, enabled
                // flag and license key, so one request can add several providers.
                OperationRequestRecord rec = new OperationRequestRecord(server.ID, OperationType.ADD_MAP_PROVIDER,
                param);
                request.AddRecord(rec);
                
            }
        }


    }
}
