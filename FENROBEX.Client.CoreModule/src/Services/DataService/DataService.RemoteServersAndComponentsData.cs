/*
 * Keeps the client's tree of servers and their components in step with refresh responses, and
 * sends refresh and license requests. An ObjectsResponseRecord is compared with the IDs a server
 * already holds, which splits them into delete, add and update sets that are applied in that
 * order. Each change to the tree is published as a ServerDataUpdatedEvent through the Prism event
 * aggregator. ErrorRecords with a license status move the server into a license connection state.
 * The two license refresh paths share _serversInLicenseRequest under _licenseLock, so a server key
 * has at most one license request in flight from them.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Service;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Client.CoreModule.Services.DataService
{
    public partial class DataService : FENROBEXService, IDataService
    {
        /// <summary>
        /// Syncs the direct remote servers of parentServer with a response. Error records go to
        /// license handling, and any record other than an ObjectsResponseRecord is ignored.
        /// </summary>
        private void UpdateRemoteServers(Server parentServer, FENROBEXRecordBase record)
        {
            if (record is ErrorRecord)
            {
                ProcessOnResreshComponentsErrorRecord(parentServer, record);
                return;
            }
            var objectRes = record as ObjectsResponseRecord;
            if (objectRes == null)
            {
                return;
            }

            var serversIDFromRecord = objectRes.ObjectsAndConfigurations.Keys;
            var existsServersIDs = parentServer.GetDirectRemoteServersIDs();
            // These are LINQ set operations over IDs. With record keys {A,B} and existing IDs
            // {B,C}, update is {B}, delete is {C} and add is {A}.
            var updateServersIDs = serversIDFromRecord.Intersect(existsServersIDs);
            var deleteServersIDs = existsServersIDs.Except(updateServersIDs);
            var addServersIDs = serversIDFromRecord.Except(updateServersIDs);

            // Servers missing from the record are removed first. New ones are added next, and
            // servers on both sides only get a connection-state check.
            foreach (var serverID in deleteServersIDs)
            {
                DeleteRemoteServer(parentServer, serverID);
            }

            foreach (var serverID in addServersIDs)
            {
                AddRemoteServer(parentServer, objectRes, serverID);
            }

            foreach (var serverID in updateServersIDs)
            {
                UpdateRemoteServerConnectionStatus(parentServer, objectRes, serverID);
            }
        }

        /// <summary>
        /// The indexer lookup needs serverID to be a key of the record. This holds because only IDs
        /// from the intersection are passed in. Nothing is published unless the derived state
        /// differs from the one stored on the server.
        /// </summary>
        private void UpdateRemoteServerConnectionStatus(Server parentServer, ObjectsResponseRecord ObjectRes, Guid serverID)
        {
            var serverConfiguration = ObjectRes.ObjectsAndConfigurations[serverID];
            var connectionState = DataServiceUtils.DefineConnectionState(serverConfiguration);

            var updateServer = parentServer.GetDirectRemoteServerByServerID(serverID);
            if (updateServer.ConnectionState != connectionState)
            {
                updateServer.ConnectionState = connectionState;
                // In these four states the server cannot serve data, so its cached data is cleared
                // before subscribers are told about the new state.
                if (updateServer.ConnectionState == ConnectionState.ServerIsNotReady
                    || updateServer.ConnectionState == ConnectionState.ServerDoesntExist
                    || updateServer.ConnectionState == ConnectionState.AuthorizationRequired
                    || updateServer.ConnectionState == ConnectionState.SessionCloused)
                {
                    updateServer.ClearData();
                }
                var eventArgs = new ServerDataUpdatedEventArgs(updateServer.GetServerCompositeKey(), updateServer.ConnectionState, serverConfiguration, parentServer.GetServerCompositeKey());
                _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(eventArgs);
            }
        }

        /// <summary>
        /// Refreshes direct remote servers one at a time, awaiting each before the next.
        /// Cancellation is checked before each server, so a cancel stops the loop before the next
        /// server starts.
        /// </summary>
        private async Task LaunchRemoteServersRefreshAsync(Server parentServer, CancellationToken cToken)
        {
            var remoteServers = parentServer.GetDirectRemoteServers();
            foreach (var remoteServer in remoteServers)
            {
                if (cToken.IsCancellationRequested)
                {
                    return;
                }
                await RefreshServerDataAsyncAwait(remoteServer, cToken);
            }
        }

        /// <summary>
        /// If the ID is not found, nothing is removed and no event is sent. The event carries every
        /// component ID of the removed server so subscribers can drop them too.
        /// </summary>
        private void DeleteRemoteServer(Server parentServer, Guid serverID)
        {
            var deleteServer = parentServer.GetDirectRemoteServerByServerID(serverID);
            if (deleteServer != null)
            {
                parentServer.DeleteDirectRemoteServerByInnerID(deleteServer.InnerID);
                var eventArgs = new ServerRemovedEventArgs(deleteServer.GetServerCompositeKey(),
                    parentServer.GetServerCompositeKey(), deleteServer.GetAllComponentsIDs());
                _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(eventArgs);
            }
        }

        /// <summary>
        /// The new server gets Credentials.Empty and shares the parent's RootServer. Its URL is
        /// read from the ServerURL entry of its configuration, and its state is derived the same
        /// way as for updated servers.
        /// </summary>
        private void AddRemoteServer(Server parentServer, ObjectsResponseRecord objectRes, Guid serverID)
        {
            var serverConfiguration = objectRes.ObjectsAndConfigurations[serverID];
            var connectionState = DataServiceUtils.DefineConnectionState(serverConfiguration);
            var url = serverConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ServerURL);
            var addServer = new Server(serverID, url, Credentials.Empty, parentServer.RootServer, connectionState, serverConfiguration);
            parentServer.AddDirectRemoteServer(addServer);
            var eventArgs = new ServerAddedEventArgs(addServer.GetServerCompositeKey(), addServer.ConnectionState,
                serverConfiguration, parentServer.GetServerCompositeKey());
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(eventArgs);
        }

        /// <summary>
        /// Applies an InstantConfigurationRecord to a server. Other non-error records are ignored.
        /// hasChanges is set by a name change, a changed log level, or a new or changed license
        /// type, and only then is one event published.
        /// </summary>
        private void UpdateServerBaseData(Server server, FENROBEXRecordBase record)
        {
            if (record is ErrorRecord)
            {
                ProcessOnResreshComponentsErrorRecord(server, record);
                return;
            }

            var instantRecord = record as InstantConfigurationRecord;
            if (instantRecord != null)
            {
                var serverNameParameter = new StandardConfiguration(StandardConfigurationEnum.ServerName, FENROBEXType.STRING);
                var stationName = instantRecord.Configuration.GetConfigurationValue<string>(serverNameParameter);
                // The raw name is passed as its own default, so a name without a translation stays
                // unchanged.
                var translatedName = TranslationManager.Instance.TranslateOrSetDefault(stationName, stationName);
                var hasChanges = false;
                if (translatedName != server.GetVirtualName())
                {
                    BaseValue baseValue = new FENROBEXValue<string>(translatedName, FENROBEXType.STRING);
                    var configVal = new ConfigurationParameterAndValue(serverNameParameter, baseValue);
                    server.SetConfiguration(configVal);
                    hasChanges = true;
                }
                // The translated name is written back into the record even when it did not change,
                // so the container published below carries the translated name and not the raw
                // one.
                instantRecord.Configuration.AddParamWithValue(StandardConfigurationEnum.ServerName, translatedName);

                var logLevelParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SERVER_LOG_LEVEL);
                var serverLogLevelConfiguration = instantRecord.Configuration.GetConfigurationValue(logLevelParameter);
                // The log level is applied only when the record carries both the parameter and a
                // value.
                if (serverLogLevelConfiguration != null && serverLogLevelConfiguration.ConfigurationValue != null)
                {
                    var existsConfiguration = server.GetConfigurationValue(logLevelParameter);
                    // A log level seen for the first time is stored but does not set hasChanges,
                    // so it alone raises no event.
                    if (existsConfiguration == null)
                    {
                        server.SetConfiguration(serverLogLevelConfiguration);                      
                    }
                    else if (!existsConfiguration.ConfigurationValue.Equals(serverLogLevelConfiguration.ConfigurationValue))
                    {
                        server.SetConfiguration(serverLogLevelConfiguration);
                        hasChanges = true;
                    }
                }

                // The license type is read as a byte and stored as a UINT1 value.
                if (instantRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_LICENSE_TYPE,out byte licensTypeByte))
                {
                    var existsConfiguration = server.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_LICENSE_TYPE));
                    if (existsConfiguration == null)
                    {
                        var baseValue = new FENROBEXValue<byte>(licensTypeByte, FENROBEXType.UINT1);
                        // The variable serverLogLevelConfiguration is reused here to hold the
                        // license-type parameter and value.
                        serverLogLevelConfiguration = new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_LICENSE_TYPE), baseValue);
                        server.SetConfiguration(serverLogLevelConfiguration);
                        hasChanges = true;
                    }
                    else
                    {
                        // The new pair uses the existing parameter, so the check below compares
                        // only the values.
                        serverLogLevelConfiguration = new ConfigurationParameterAndValue(existsConfiguration.ConfigurationParameter, new FENROBEXValue<byte>(licensTypeByte, FENROBEXType.UINT1));
                        if (!existsConfiguration.ConfigurationValue.Equals(serverLogLevelConfiguration.ConfigurationValue))
                        {
                            server.SetConfiguration(serverLogLevelConfiguration);
                            hasChanges = true;
                        }
                    }

                }


                if (hasChanges)
                {
                    var conf = new ConfigurationParameterAndValueContainer(instantRecord.Configuration);
                    ServerDataUpdatedEventArgs e;
                    // Root servers have no parent key, so their event is built without one.
                    if (!server.IsRoot)
                    {
                        e = new ServerDataUpdatedEventArgs(server.GetServerCompositeKey(), server.ConnectionState, conf, server.ParentServerKey);
                    }
                    else
                    {
                        e = new ServerDataUpdatedEventArgs(server.GetServerCompositeKey(), server.ConnectionState, conf);
                    }
                    _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(e);
                }
            }
        }

        /// <summary>
        /// Callers pass only records that are ErrorRecords. Just the three license statuses are
        /// handled and every other status is ignored.
        /// </summary>
        private void ProcessOnResreshComponentsErrorRecord(Server server, FENROBEXRecordBase record)
        {
            var errorRecord = record as ErrorRecord;
            switch (errorRecord.Status)
            {
                case PQZStatus.LICENSE_EXPIRED:
                case PQZStatus.LICENSE_CORRUPTED:
                case PQZStatus.LICENSE_INVALID:
                    ConnectionState connectionState = ConvertInvalidPQZStatusToLicenseState(errorRecord.Status);
                    // The state is set and the server cleared only on a change, so repeated error
                    // responses while the license stays bad do not clear and notify again.
                    if (server.ConnectionState != connectionState)
                    {
                        server.ConnectionState = connectionState;
                        ClearServerAndNotifyOnErrorState(server, null);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Syncs the direct components of a server with a response, using the same delete, add and
        /// update split as for remote servers. A response whose status is not OK is logged and
        /// dropped.
        /// </summary>
        private void UpdateServerComponentsBasicData(Server server, FENROBEXRecordBase record)
        {
            if (record is ErrorRecord)
            {
                ProcessOnResreshComponentsErrorRecord(server, record);
                return;
            }

            var objectRes = record as ObjectsResponseRecord;
            if (objectRes == null)
            {
                return;
            }

            if (objectRes.Status != PQZStatus.OK)
            {
                UILoggerUtils.LogError("DataService.UpdateServerComponentsBasicData: error status " + objectRes.Status.ToString());
                return;
            }

            var allComponentsIDsFromRecord = objectRes.ObjectsAndConfigurations.Keys;
            var existsComponentsIDs = server.GetDirectComponentsIDs();
            var updateComponentsIDs = allComponentsIDsFromRecord.Intersect(existsComponentsIDs);
            var deleteComponentsIDs = existsComponentsIDs.Except(updateComponentsIDs);
            var addComponentsIDs = allComponentsIDsFromRecord.Except(updateComponentsIDs);

            List<Guid> deletedIDs = new List<Guid>();
            foreach (var deleteCompID in deleteComponentsIDs)
            {
                server.DeleteDirectComponent(deleteCompID);
                deletedIDs.Add(deleteCompID);
            }


            var updatedList = new List<Tuple<Guid, List<ConfigurationParameterAndValue>>>();
            // Each new component is built from its configurations. The same configurations are
            // copied into a list so that the event has the full configuration of each added
            // component.
            foreach (var addComponentId in addComponentsIDs)
            {
                var newConfigurations = objectRes.ObjectsAndConfigurations[addComponentId];
                var component = new Component(addComponentId, server, newConfigurations);
                server.AddDirectComponent(component);
                List<ConfigurationParameterAndValue> conf = new List<ConfigurationParameterAndValue>();
                foreach (var item in newConfigurations)
                {
                    conf.Add(item);
                }
                updatedList.Add(new Tuple<Guid, List<ConfigurationParameterAndValue>>(addComponentId, conf));
            }

            var updatedConfList = new List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue,DataUpdatedStatus>>>>();
            // In the Client application type, a non-root server returns here. The deletes and adds
            // above are already applied to the tree, but existing components are not updated and
            // no event is published.
            if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Client)
            {
                if (!server.IsRoot)
                {
                    return;
                }
            }

            foreach (var compID in updateComponentsIDs)
            {
                // updatedConfList is passed in and read by the count check below to decide whether
                // an event is needed.
                DataServiceUtils.UpdateComponentConfiguration(server, updatedConfList, objectRes, compID);
            }


            // A single event covers the whole response, and it is sent only if something was
            // deleted, added or reconfigured. The debug log lines around it record the root URL
            // and a timestamp.
            if (deletedIDs.Count > 0 || updatedList.Count > 0 || updatedConfList.Count>0)
            {
                var eventArgs = new ComponentsDataUpdatedEventArgs(server.GetServerCompositeKey(), updatedList, deletedIDs, updatedConfList);
                UILoggerUtils.Log("Components update started " + server.RootServer.URL + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss.fff"), FENROBEX.Data.Common.Log.LogLevel.LOG_LEVEL_DEBUG, true);
                _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(eventArgs);
                UILoggerUtils.Log("Components update ended " + server.RootServer.URL + DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss.fff"), FENROBEX.Data.Common.Log.LogLevel.LOG_LEVEL_DEBUG, true);
            }
        }
        #region IDataService

        /// <summary>
        /// Synchronous refresh that runs only for a server in the Valid state. requestDictionary
        /// records the request type for each sub-request so that OnRefreshArrivedCallback can route
        /// the parts of the response. A response that is not OK is dropped, and any exception is
        /// swallowed without logging.
        /// </summary>
        public void InvokeServerRefresh(ServerCompositeKey serverKey)
        {
            var server = GetServer(serverKey);
            if (server != null && server.ConnectionState == ConnectionState.Valid)
            {
                try
                {

                    Dictionary<int, RequestTypeEnum> requestDictionary;
                    var request = DataServiceUtils.BuildRefreshServerRequest(server, out requestDictionary);
                    var state = new ServerRefreshAsyncState(server, requestDictionary);
                    var response = _communicationService.Request(request, server.RootServer.URL);
                    if (response.ResponseStatus == PQZStatus.OK)
                    {
                        OnRefreshArrivedCallback(response.Response, request.ID, state, response.ResponseStatus);
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Async refresh for any known server. A server whose session is closed is initialized
        /// again instead of refreshed. Exceptions are logged.
        /// </summary>
        public async Task InvokeServerRefreshAsync(ServerCompositeKey serverKey)
        {
            var server = GetServer(serverKey);
            if (server != null)
            {
                try
                {
                    if (server.ConnectionState == ConnectionState.SessionCloused)
                    {
                        // The settings are rebuilt from the server's own ID, URL, credentials,
                        // state and session ID, with no parent key.
                        var settings = new ServerSettings(server.ID, server.URL, server.Credentials, default(ServerCompositeKey?), server.ConnectionState, sessionID:server.SessionID);
                        await InitServerConfigurations(server, settings, false, true);
                    }else
                    {
                        Dictionary<int, RequestTypeEnum> requestDictionary;
                        var request = DataServiceUtils.BuildRefreshServerRequest(server, out requestDictionary);
                        var state = new ServerRefreshAsyncState(server, requestDictionary);
                        var response = await _communicationService.RequestAsync(request, server.RootServer.URL);
                        if (response.ResponseStatus == PQZStatus.OK)
                        {
                            OnRefreshArrivedCallback(response.Response, request.ID, state, response.ResponseStatus);
                        }
                    }

                }
                catch(Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
            }
        }

        /// <summary>
        /// Initializes the server's configurations again whatever its connection state. An unknown
        /// key does nothing.
        /// </summary>
        public async Task InitServerAsync(ServerCompositeKey serverKey)
        {
            var server = GetServer(serverKey);
            if (server != null)
            {
                var settings = new ServerSettings(server.ID, server.URL, server.Credentials, default(ServerCompositeKey?), server.ConnectionState, sessionID:server.SessionID);
                await InitServerConfigurations(server, settings, false, true);
            }
        }

        /// <summary>
        /// Starts a license refresh for each root server in the Valid state. The lambda is async,
        /// so Parallel.ForEach returns once each body reaches its first await, and the requests
        /// finish later.
        /// </summary>
        private void RefreshLicenseHandler()
        {
            Parallel.ForEach(_serversContainer.GetAllRootServers(), async (server) =>
            {
                try
                {
                    if (server.ConnectionState == ConnectionState.Valid)
                    {
                        var serverKey = server.GetServerCompositeKey();
                        // The check and the add happen under one lock, so two ticks cannot both
                        // claim the same server key.
                        lock (_licenseLock)
                        {
                            if (_serversInLicenseRequest.Contains(serverKey))
                            {
                                return;
                            }
                            _serversInLicenseRequest.Add(serverKey); //To Prevent multiple license request. Refresh timer tick before callback from previous request    
                        }
                        UILoggerUtils.Log("Core module " + server.RootServer.URL + ": Start to send license refresh " +  DateTime.Now.ToString(), LogLevel.LOG_LEVEL_INFORMATION,false);
                        await RefreshLicenseHandler(server);
                        UILoggerUtils.Log("Core module " + server.RootServer.URL + ": End to send license refresh " + DateTime.Now.ToString(), LogLevel.LOG_LEVEL_INFORMATION,false);
                        // RefreshLicenseHandler(server) catches its own exceptions, so this
                        // removal is reached after a failed request too. That lets the next tick
                        // try again.
                        lock (_licenseLock)
                        {
                            _serversInLicenseRequest.Remove(serverKey);
                        }
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
            });
        }

        /// <summary>
        /// Builds a license request from the server ID and the root server's session ID, and sends
        /// it to the root URL. The callback receives the response and status whether or not the
        /// status is OK. Exceptions are logged.
        /// </summary>
        private async Task RefreshLicenseHandler(Server server)
        {
            try
            {
                var licReq = DataServiceUtils.BuildGetLicenseRequest(server.ID, server.RootServer.SessionID);
                var responseWithStatus = await _communicationService.RequestAsync(licReq, server.RootServer.URL);
                OnRefreshLicenseArrivedCallback(responseWithStatus.Response, licReq.ID, server, responseWithStatus.ResponseStatus);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Refreshes the license of one server on demand. It shares the key set and lock with the
        /// timer path, so it returns at once if a request for this key is already running.
        /// </summary>
        public async Task SendRefreshLicenseRequestAsync(Server server)
        {
            try
            {
                var serverKey = server.GetServerCompositeKey();
                lock (_licenseLock)
                {
                    if (_serversInLicenseRequest.Contains(serverKey))
                    {
                        return;
                    }
                    _serversInLicenseRequest.Add(serverKey);
                }
                await RefreshLicenseHandler(server);
                lock (_licenseLock)
                {
                    _serversInLicenseRequest.Remove(serverKey);
                }
            
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }
        #endregion IDataService
    }
}
