/*
 * Connects the client to a root server and keeps that server's state in step with the refresh
 * responses it sends back. TryToConnectToRootServer identifies the server at its URL, rewrites the
 * client config file entry when the server reports a different URL, and opens a session. It then
 * calls InitServerConfigurations, which loads configurations, license, authorized operations,
 * icons and components, publishes update events and can start refreshing. Each refresh reply
 * reaches OnRefreshArrivedCallback, which derives a connection state from the reply's error
 * records and either clears the server or applies records through UpdateServer.
 * Server.ConnectionState is the shared state, and subscribers learn of each change through
 * ServerDataUpdatedEvent.
 */
#region using

using FENROBEX.PowerQuality;
using FENROBEX.Security;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.LicenseChangedEvent;
using FENROBEX.Client.Infrastructers.Events.LicenseUpdateEvent;
using FENROBEX.Client.Infrastructers.Events.UserAuthorizedOperationsUpdatedEvent;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.CoreModule.Views;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.License;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.FTP;
using FENROBEX.PQZxml;
using FENROBEX.Service;
using TelroLor;
using GMap.NET;
using FENROBEX.CommonUI.Views;
using System.Xml.XPath;

#endregion using

namespace FENROBEX.Client.CoreModule.Services.DataService
{
    public partial class DataService : FENROBEXService, IDataService
    {
        #region Private Methods

        /// <summary>
        /// Returns true for seven states that leave no usable session: FailToConnect, UnAuthorized,
        /// ServerIsBusy, ServerNotExists, WrongDatabase, ModuleNotLoaded and Initializing. Every
        /// other state returns false, including LoggedIn, FailToRetrieveData and
        /// WaitingForInitConfigurations. OnRefreshArrivedCallback tests the same seven states
        /// inline.
        /// </summary>
        private static bool IsServerStateInvalid(Server server)
        {
            return server.ConnectionState == ConnectionState.FailToConnect ||
                    server.ConnectionState == ConnectionState.UnAuthorized ||
                    server.ConnectionState == ConnectionState.ServerIsBusy ||
                    server.ConnectionState == ConnectionState.ServerNotExists ||
                    server.ConnectionState == ConnectionState.WrongDatabase ||
                    server.ConnectionState == ConnectionState.ModuleNotLoaded ||
                    server.ConnectionState == ConnectionState.Initializing;
        }

        /// <summary>
        /// Sends one synchronous request for all components of the given server and applies the
        /// first response record. A non-OK status or an empty response changes nothing. Exceptions
        /// are logged and not rethrown, so callers go on regardless.
        /// </summary>
        private void GetComponetsOfServer(Server server)
        {
            try
            {
                // The request carries the root server's session ID and is sent to the root
                // server's URL below. The target server is named only by server.ID inside the
                // record, so this also works for remote servers reached through a root.
                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                // Passes true to the refresh configuration lookup only when the application type
                // is QualityAnalyzer.
                var configurationParameters = GlobalConfigurations.GetComponentRefreshConfigurations(FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.QualityAnalyzer);
                var objRequest = new ObjectsRequestRecord(server.ID, ObjectType.AllComponents, ObjectFilterType.NoFilter, null, configurationParameters);
                request.AddRecord(objRequest);

                PQZxmlWriter.WriteMessage(request, false);

                var result = _communicationService.Request(request, server.RootServer.URL);

                // Only record 0 is applied. Any further records in the response are ignored.
                if (result.ResponseStatus == PQZStatus.OK && result.Response.RecordsCount > 0)
                {
                    UpdateServerComponentsBasicData(server, result.Response.GetRecord(0));
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }


        /// <summary>
        /// Connects in three steps: identify, open a session, then initialize configurations. Every
        /// failure path publishes the new state before returning. Exceptions are caught and logged,
        /// and resultStatus still holds OK at that point, so an exception returns OK.
        /// </summary>
        private async Task<PQZStatus> TryToConnectToRootServer(Server server, bool launchRefresh = true)
        {
            var resultStatus = PQZStatus.OK;

            try
            {
                var identifyRequest = new IdentifyRequest(Guid.NewGuid());
                var identifyResponseObject = await _communicationService.IdentifyRequestAsync(identifyRequest, server.URL);
                var identifyResponse = identifyResponseObject.Response;

                // A busy server is marked WaitingForInitConfigurations and returns SERVER_IS_BUSY.
                // Any other non-OK identify status becomes FailToConnect.
                if (identifyResponseObject.ResponseStatus != PQZStatus.OK)
                {
                    if (identifyResponseObject.ResponseStatus == PQZStatus.SERVER_IS_BUSY)
                    {
                        server.ConnectionState = ConnectionState.WaitingForInitConfigurations;
                        FireConnectionStateUpdated(server.GetServerCompositeKey(), server.ConnectionState);
                        return PQZStatus.SERVER_IS_BUSY;
                    }
                    server.ConnectionState = ConnectionState.FailToConnect;
                    FireConnectionStateUpdated(server.GetServerCompositeKey(), server.ConnectionState);
                    return PQZStatus.FailToConnect;
                }

                var serverConfigurationNeedToPersist = false;
                // When the server answers with a URL different from the one dialed, the old entry
                // is removed from the client config file now. A new entry is written after the
                // server ID is known, so the file ends up holding the reported URL together with
                // the ID.
                if (server.URL != identifyResponseObject.Response.URL)
                {
                    IfrastructuresUtils.RemoveServerFromFile(server, FENROBEXClientGlobals.FENROBEXClientConfigFilePath, _logger);
                    server.URL = identifyResponseObject.Response.URL;
                    serverConfigurationNeedToPersist = true;
                }

                server.URL = identifyResponseObject.Response.URL;
                // identifyResponse is already the response object, so the server GUID is read from
                // its nested Response.
                server.ID = identifyResponse.Response.ServerGuid;
                // This settings snapshot is passed to OpenSession and then updated by ref, so
                // later steps read the session ID and connection state from it rather than from
                // server.
                var serverSettings = new ServerSettings(server.ID, server.URL, server.Credentials, connectionState: server.ConnectionState, sessionID: server.RootServer.SessionID);
                if (serverConfigurationNeedToPersist)
                {
                    IfrastructuresUtils.AddServerToFile(serverSettings, FENROBEXClientGlobals.FENROBEXClientConfigFilePath, _logger);
                }

                UILoggerUtils.Log("Start open session " + server.GetVirtualName(), LogLevel.Debug);
                var openSessionResult = await OpenSession(serverSettings);
                // Item1 of the open-session result is the status and Item2 is the session ID, as
                // logged here.
                UILoggerUtils.Log("End open session " + server.GetVirtualName() + " result :" + openSessionResult.Item1 + ".  Session ID:" + openSessionResult.Item2, LogLevel.Debug);

                UpdateServerSettings(ref serverSettings, openSessionResult);
                // Any state other than LoggedIn is copied to the server and published, and the
                // OpenSession status is returned. No configuration is loaded in that case.
                if (serverSettings.ConnectionState != ConnectionState.LoggedIn)
                {
                    server.ConnectionState = serverSettings.ConnectionState;
                    FireConnectionStateUpdated(server.GetServerCompositeKey(), serverSettings.ConnectionState);
                    resultStatus = openSessionResult.Item1;
                    return resultStatus;
                }

                // This is a reference comparison against the local server instance. Only that
                // instance marks the local service as loaded.
                if (server == GetLocalServer())
                {
                    FENROBEXClientGlobals.SetLocalServiceLoaded();
                }

                UILoggerUtils.Log("Start to init basic configurations " + server.GetVirtualName() + " result :" + openSessionResult.Item1, LogLevel.Debug);
                // launchRefresh is passed through as startRefresh, so a caller can connect without
                // starting periodic refresh.
                await InitServerConfigurations(server, serverSettings, launchRefresh);
                UILoggerUtils.Log("End to init basic configurations " + server.GetVirtualName() + " result :" + openSessionResult.Item1, LogLevel.Debug);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }

            return resultStatus;
        }

        /// <summary>
        /// The flags let a caller skip notifications, the components request or the license fetch.
        /// On a failed login the caller gets an empty container. After an exception it gets
        /// whatever configuration had been filled so far, which may be null.
        /// </summary>
        private async Task<ConfigurationParameterAndValueContainer> InitServerConfigurations(Server server, ServerSettings serverSettings, bool startRefresh,
            bool fireNotifications = true, bool addComponents = true, bool includeLicense = true)
        {
            ConfigurationParameterAndValueContainer configuration = null;
            try
            {
                // The new session ID is stored on the server first, so every request below is sent
                // with it.
                server.SessionID = serverSettings.SessionID;
                // Fills both configuration and serverSettings.ConnectionState by ref.
                GetServerInitialConfigurationAndConnectionState(ref serverSettings, ref configuration);
                if (serverSettings.ConnectionState != ConnectionState.LoggedIn)
                {
                    server.ConnectionState = serverSettings.ConnectionState;
                    if (fireNotifications)
                    {
                        // Subscribers receive the configuration exactly as obtained, even though
                        // the caller is returned an empty container.
                        FireServerDataUpdatedEvent(server.GetServerCompositeKey(), serverSettings.ConnectionState, configuration);
                    }
                    return new ConfigurationParameterAndValueContainer();
                }

                foreach (var configurationParameterAndValue in configuration.GetAllConfigurationsParameterAndValues())
                {
                    server.SetConfiguration(configurationParameterAndValue);
                }
                
                // The license fetch has its own catch. A license failure, including reading
                // serverSettings.ID.Value while ID is null, is only logged, and authorized
                // operations, icons, components and refresh still proceed.
                try
                {
                    if (includeLicense)
                    {
                        var licensePermissions = await GetLicenseFromServer(serverSettings.ID.Value, serverSettings.URL, serverSettings.SessionID);
                        // Tuple order: Item1 permissions, Item2 expiry date, Item3 license type,
                        // Item4 maintenance expiry date, Item5 issued-to, Item6 license ID.
                        server.SetLicensePermisions(licensePermissions.Item1);
                        server.LicenseExpiredDate = licensePermissions.Item2;
                        server.LicenseType = licensePermissions.Item3;
                        server.LicenseMaintenanceExpiredDate = licensePermissions.Item4;
                        server.IssuedTo = licensePermissions.Item5;
                        server.LicenseID = licensePermissions.Item6;
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
                
                // The authorized operations are requested with the server's version passed along.
                var authorizedOperations = await GetUserAuthorizedOperationsFromServer(serverSettings, server.GetVersion());
                server.SetUserAuthorizedOperations(authorizedOperations);

                server.SetConfigurationParameterAndValueRange(configuration);
                
                InvokeTagRefresh(server);
                await GetComponentIconsFromServer(server);
                // The connection state is copied to the server only after tags and icons are
                // requested. The components check that follows reads this value.
                server.ConnectionState = serverSettings.ConnectionState;
                if (addComponents && server.ConnectionState == ConnectionState.LoggedIn)
                {
                    GetComponetsOfServer(server);
                }
                // Three events are published. The data event carries the configuration, while the
                // license and authorized-operations events carry null, so their subscribers read
                // from the server itself.
                if (fireNotifications)
                {
                    UILoggerUtils.Log("InitServerConfigurations:Start notify on updates" + server.GetVirtualName() + " " + DateTime.Now, LogLevel.Debug);
                    FireServerDataUpdatedEvent(server.GetServerCompositeKey(), server.ConnectionState, configuration);
                    _eventAggregator.GetEvent<ServerLicenseUpdatedEvent>().Publish(new ServerDataUpdatedEventArgs(server.GetServerCompositeKey(),  server.ConnectionState, null));
                    _eventAggregator.GetEvent<UserAuthorizedOperationsUpdatedEvent>().Publish(new ServerDataUpdatedEventArgs(server.GetServerCompositeKey(),  server.ConnectionState, null));
                    UILoggerUtils.Log("InitServerConfigurations:Finish notify on updates" + server.GetVirtualName() + " " + DateTime.Now, LogLevel.Debug);
                }
                // Refresh starts last, so its responses are applied to a server that already holds
                // configurations, license and components.
                if (startRefresh)
                {
                    StartRefreshServer(server);
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }

            return configuration;
        }

        private void FireServerDataUpdatedEvent(ServerCompositeKey severID, ConnectionState state, ConfigurationParameterAndValueContainer configuration)
        {
            var args = new ServerDataUpdatedEventArgs(severID, state, configuration);
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(args);
        }
        
        /// <summary>
        /// Publishes on the same event as FireServerDataUpdatedEvent but with a null configuration,
        /// which signals a state-only change.
        /// </summary>
        private void FireConnectionStateUpdated(ServerCompositeKey severID, ConnectionState state)
        {
            var args = new ServerDataUpdatedEventArgs(severID, state, null);
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(args);
        }

        /// <summary>
        /// requestState must be a ServerRefreshAsyncState. Any other object makes the cast yield
        /// null, and reading Server from it throws. Statuses without a case below are ignored.
        /// </summary>
        private void OnRefreshArrivedCallback(FENROBEXResponse response, Guid requestID, object requestState, PQZStatus responseStatus)
        {
            var refreshState = requestState as ServerRefreshAsyncState;
            var server = refreshState.Server;
            switch (responseStatus)
            {
                case PQZStatus.OK:
                    // The starting state is kept because both the FailToRetrieveData branch and
                    // the ServerNotExists notification below depend on it.
                    var initialServerConnectionState = server.ConnectionState;
                    PQZStatus? errorStatus = null;
                    var suggestedConnectionState = GetConnectionStateFromResponse(server.ConnectionState, response, ref errorStatus);
                    var notify = false;
                    // notify is set only when the error records move the state. A reply with no
                    // error records leaves the suggested state equal to the current one.
                    if (suggestedConnectionState != server.ConnectionState)
                    {
                        server.ConnectionState = suggestedConnectionState;
                        notify = true;
                    }
                    if (notify)
                    {
                        // A change into any of these seven states clears the server's data,
                        // publishes the error status and applies none of the reply's records.
                        if (server.ConnectionState == ConnectionState.FailToConnect ||
                            server.ConnectionState == ConnectionState.UnAuthorized ||
                            server.ConnectionState == ConnectionState.ServerIsBusy ||
                            server.ConnectionState == ConnectionState.ServerNotExists ||
                            server.ConnectionState == ConnectionState.WrongDatabase ||
                            server.ConnectionState == ConnectionState.ModuleNotLoaded ||
                            server.ConnectionState == ConnectionState.Initializing)
                        {
                            _logger.Log("OnRefreshArrivedCallback:Clear data - not connected status", Category.Debug, Priority.None);
                            ClearServerAndNotifyOnErrorState(server, errorStatus);
                            return;
                        }
                    }
                    // Both branches apply the records through UpdateServer. Only the second can
                    // also publish a state change. Example: starting in ServerNotExists, a reply
                    // with no error records keeps notify false and enters the else branch.
                    // UpdateServer then sets LoggedIn, and the event announces LoggedIn.
                    if(notify && initialServerConnectionState == ConnectionState.FailToRetrieveData)
                    {
                        UpdateServer(response, server, refreshState.FromIDtoRequestTypeEnumMap);
                    }
                    else
                    {
                        UpdateServer(response, server, refreshState.FromIDtoRequestTypeEnumMap);
                        if (initialServerConnectionState == ConnectionState.ServerNotExists)
                        {
                            FireConnectionStateUpdated(server.GetServerCompositeKey(), server.ConnectionState);
                        }
                    }
                    break;
                case PQZStatus.SERVER_IS_BUSY:
                    // A busy server has its data cleared and is shown as
                    // WaitingForInitConfigurations rather than as failed.
                    server.ConnectionState = ConnectionState.WaitingForInitConfigurations;
                    server.ClearData(false);
                    FireConnectionStateUpdated(server.GetServerCompositeKey(), ConnectionState.WaitingForInitConfigurations);
                    _logger.Log("DataService.Refresh.OnRefreshArrivedCallback server connection state: Initializing, server URL = " + server.RootServer.URL, Category.Debug, Priority.None);
                    break;
                case PQZStatus.FailToConnect:
                    server.ConnectionState = ConnectionState.FailToConnect;
                    server.ClearData(false);
                    FireConnectionStateUpdated(server.GetServerCompositeKey(), ConnectionState.FailToConnect);
                    _logger.Log("DataService.Refresh.OnRefreshArrivedCallback server connection state: FailToConnect, server URL = " + server.RootServer.URL, Category.Debug, Priority.None);
                    break;
                case PQZStatus.SERVER_NOT_EXISTS:
                    // Unlike the busy and fail cases, ServerNotExists keeps the server's data and
                    // only changes and publishes the state.
                    server.ConnectionState = ConnectionState.ServerNotExists;
                    FireConnectionStateUpdated(server.GetServerCompositeKey(), ConnectionState.ServerNotExists);
                    _logger.Log("DataService.Refresh.OnRefreshArrivedCallback server connection ServerNotExists, server URL = " + server.RootServer.URL, Category.Debug, Priority.None);
                    break;
                case PQZStatus.FailToReceiveMessage:
                    // A timeout is only logged. The state and data stay as they were until the
                    // next reply.
                    UILoggerUtils.LogError("DataService.Refresh.OnRefreshArrivedCallback server error : Timeout, server URL = " + server.RootServer.URL);
                    break;
            }
        }

        /// <summary>
        /// One args object, whose Status is set to the error status, is published on the data,
        /// authorized-operations and license events. The state it carries is whatever the caller
        /// already set on the server.
        /// </summary>
        private void ClearServerAndNotifyOnErrorState(Server server, PQZStatus? errorStatus)
        {
            try
            {
                server.ClearData(false);
                var eventArgs =
                    new ServerDataUpdatedEventArgs(server.GetServerCompositeKey(),
                        server.ConnectionState, null) {Status = errorStatus};
                _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(eventArgs);
                _eventAggregator.GetEvent<UserAuthorizedOperationsUpdatedEvent>().Publish(eventArgs);
                _eventAggregator.GetEvent<ServerLicenseUpdatedEvent>().Publish(eventArgs);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Walks every record and maps error records to a connection state, starting from the
        /// current state. InvalidSession returns FailToConnect at once. UnAuthorized, WrongDatabase
        /// and ObjectNotExists overwrite the running result. TooManySessions does not override
        /// UnAuthorized, and SERVER_NOT_EXISTS overrides neither UnAuthorized nor ServerIsBusy.
        /// Example: errors [TooManySessions, UnAuthorized] give ServerIsBusy and then UnAuthorized,
        /// while [UnAuthorized, TooManySessions] stay UnAuthorized.
        /// </summary>
        private ConnectionState GetConnectionStateFromResponse(ConnectionState initialConnectionState, FENROBEXResponse response, ref PQZStatus? errorStatus)
        {
            var badResultStatus = PQZStatus.OK;
            // errorStatus is reset so that it ends up holding the status of the last error record
            // seen, or null when there is none.
            errorStatus = null;
            var resultConnectionState = initialConnectionState;

            // A null response leaves the state unchanged and errorStatus null.
            if (response == null)
            {
                _logger.Log("GetConnectionStateFromResponse:response is null", Category.Debug, Priority.None);
                return resultConnectionState;
            }

            var records = response.GetRecords();

            foreach (var record in records)
            {
                if (record is ErrorRecord errorRecord)
                {
                    errorStatus = errorRecord.Status;
                    _logger.Log("GetConnectionStateFromResponse: Error state " + errorRecord.Status, Category.Warn, Priority.None);
                    // An error record whose status is OK still sets errorStatus but never changes
                    // the state.
                    if (errorRecord.Status != badResultStatus)
                    {
                        switch (errorRecord.Status)
                        {
                            case PQZStatus.InvalidSession:
                                {
                                    resultConnectionState = ConnectionState.FailToConnect;
                                    return resultConnectionState;
                                }
                            case PQZStatus.UnAuthorized:
                                {
                                    resultConnectionState = ConnectionState.UnAuthorized;
                                    break;
                                }
                            case PQZStatus.TooManySessions:
                                {
                                    if (resultConnectionState != ConnectionState.UnAuthorized)
                                    {
                                        resultConnectionState = ConnectionState.ServerIsBusy;
                                    }
                                    break;
                                }
                            case PQZStatus.SERVER_NOT_EXISTS:
                            {
                                if (resultConnectionState != ConnectionState.UnAuthorized && resultConnectionState != ConnectionState.ServerIsBusy)
                                {
                                    resultConnectionState = ConnectionState.ServerNotExists;
                                }
                                break;
                            }
                            case PQZStatus.WrongDatabase:
                                {
                                    resultConnectionState = ConnectionState.WrongDatabase;
                                    break;
                                }
                            case PQZStatus.ObjectNotExists:
                                {
                                    resultConnectionState = ConnectionState.FailToConnect;
                                    break;
                                }
                        }
                    }
                }
            }
            return resultConnectionState;
        }

        /// <summary>
        /// Applies each record whose index has an entry in the map, routing it by request type.
        /// Unmapped records are skipped. The server is set to LoggedIn only if the loop finishes
        /// without an exception or an early return.
        /// </summary>
        private async Task UpdateServerAsync(FENROBEXResponse response, Server server, Dictionary<int, RequestTypeEnum> fromIDtoRequestTypeEnumMap, CancellationToken cToken)
        {
            try
            {
                var records = response.GetRecords();
                for (var recordIndex = 0; recordIndex < records.Count; recordIndex++)
                {
                    var record = records[recordIndex];
                    if (fromIDtoRequestTypeEnumMap.TryGetValue(recordIndex, out var type))
                    {
                        // SERVER_NOT_EXISTS marks the server and stops. Any other error record
                        // stops only while the server is in FailToRetrieveData. Otherwise the
                        // error record goes to its type's handler; for Objects,
                        // UpdateRemoteServersAsync handles it.
                        if (record is ErrorRecord)
                        {
                            if ((record as ErrorRecord).Status == PQZStatus.SERVER_NOT_EXISTS)
                            {
                                server.ConnectionState = ConnectionState.ServerNotExists;
                                return;
                            }
                            if (server.ConnectionState == ConnectionState.FailToRetrieveData)
                            {
                                return;
                            }
                        }

                        // On the first refresh of the local server, asks once whether the server
                        // can update the license. The stored flag is the inverse of that answer.
                        // _firstLocalRefresh is cleared only on an OK reply, so the question is
                        // asked again for the next mapped record or refresh.
                        if (_firstLocalRefresh && server == GetLocalServer())
                        {
                            try
                            {
                                var setAdminPermissionsOption = await IsServerCanUpdateLicense();
                                if (setAdminPermissionsOption.ResponseStatus == PQZStatus.OK)
                                {
                                    server.IsAdminPermissionsRequiredForLicense = !setAdminPermissionsOption.Response;
                                    _eventAggregator.GetEvent<UpdateLicensePermissionEvent>()
                                        .Publish(new LicensePermissionEventArgs(setAdminPermissionsOption.Response));
                                    _firstLocalRefresh = false;
                                }
                            }
                            catch (Exception e)
                            {
                                UILoggerUtils.LogException(e);
                            }
                        }
                        switch (type)
                        {
                            case RequestTypeEnum.Regular:
                                UpdateServerBaseData(server, record);
                                break;
                            case RequestTypeEnum.Configurations:
                                UpdateServerComponentsBasicData(server, record);
                                break;
                            case RequestTypeEnum.Objects:
                                await UpdateRemoteServersAsync(server, record, cToken);
                                break;
                        }
                    }
                }
                server.ConnectionState = ConnectionState.LoggedIn;
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Synchronous counterpart of UpdateServerAsync with the same index mapping, error handling
        /// and final LoggedIn. It makes no license-permission check and updates remote servers
        /// synchronously.
        /// </summary>
        private void UpdateServer(FENROBEXResponse response, Server server, Dictionary<int, RequestTypeEnum> fromIDtoRequestTypeEnumMap)
        {
            try
            {
                var records = response.GetRecords();
                for (var recordIndex = 0; recordIndex < records.Count; recordIndex++)
                {
                    var record = records[recordIndex];
                    if (fromIDtoRequestTypeEnumMap.TryGetValue(recordIndex, out var type))
                    {
                        if (record is ErrorRecord)
                        {
                            if ((record as ErrorRecord).Status == PQZStatus.SERVER_NOT_EXISTS)
                            {
                                server.ConnectionState = ConnectionState.ServerNotExists;
                                return;
                            }
                            if (server.ConnectionState == ConnectionState.FailToRetrieveData)
                            {
                                return;
                            }
                        }

                        switch (type)
                        {
                            case RequestTypeEnum.Regular:
                                UpdateServerBaseData(server, record);
                                break;
                            case RequestTypeEnum.Configurations:
                                UpdateServerComponentsBasicData(server, record);
                                break;
                            case RequestTypeEnum.Objects:
                                UpdateRemoteServers(server, record);
                                break;
                        }
                    }
                }
                server.ConnectionState = ConnectionState.LoggedIn;
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Reconciles the parent's direct remote servers with the IDs in the reply. An ErrorRecord
        /// is passed to the error handler, and any other record type that is not
        /// ObjectsResponseRecord is ignored. Example: current {A, B} and reply {B, C} delete A, add
        /// C and update B's status.
        /// </summary>
        private async Task UpdateRemoteServersAsync(Server parentServer, FENROBEXRecordBase record, CancellationToken cToken)
        {
            if (record is ErrorRecord)
            {
                ProcessOnResreshComponentsErrorRecord(parentServer, record);
                return;
            }
            var objRecord = record as ObjectsResponseRecord;
            if (objRecord == null)
            {
                return;
            }
            var newChildServers = objRecord.ObjectsAndConfigurations.Keys;
            var initialRemoteServer = parentServer.GetDirectRemoteServersIDs();

            // These are deferred LINQ queries over the two ID sequences, so each one is evaluated
            // only when its loop runs.
            var newAndInitial = newChildServers.Intersect(initialRemoteServer);
            var initialOnly = initialRemoteServer.Except(newAndInitial);
            var newOnly = newChildServers.Except(newAndInitial);

            foreach (var removableServerId in initialOnly)
            {
                DeleteRemoteServer(parentServer, removableServerId);
            }
            foreach (var removableServerId in newOnly)
            {
                AddRemoteServer(parentServer, objRecord, removableServerId);
            }
            foreach (var removableServerId in newAndInitial)
            {
                UpdateRemoteServerConnectionStatus(parentServer, objRecord,
                    removableServerId);
            }
            // Remote servers are refreshed only after the add, delete and update passes have
            // finished.
            await LaunchRemoteServersRefreshAsync(parentServer, cToken);
        }
    }


    #endregion Private Methods
}
