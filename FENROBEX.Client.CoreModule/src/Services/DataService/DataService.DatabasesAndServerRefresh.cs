/*
 * Sends configuration and database operations to servers and keeps each registered server's
 * connection state current through background loops. Most request methods put one
 * OperationRequestRecord into a FENROBEXRequest that carries the root server's session ID, send it
 * through _communicationService, and read the first response record as either an ErrorRecord or an
 * OperationResponseRecord. StartRefreshServer stores a cancellation source in
 * _serverCancelationTokenSourceMap and runs a loop that, depending on the server's
 * ConnectionState, either polls with RefreshServerDataAsyncAwait or retries
 * TryToConnectToRootServer. It also starts a slower loop that rebuilds network topology while the
 * server is logged in. RefreshServerDataAsyncAwait maps each refresh response to a new
 * ConnectionState, clears data on failure states and raises connection-state notifications.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Security;
using FENROBEX.Service;
using Microsoft.Practices.Prism.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ConnectionState = FENROBEX.Client.Infrastructers.Enums.ConnectionState;

namespace FENROBEX.Client.CoreModule.Services.DataService
{
    public partial class DataService : FENROBEXService, IDataService
    {
        /// <summary>
        /// Resolves the server by composite key and sends an UPDATE_GROUP operation synchronously
        /// to the chosen server's own URL, returning the parsed operation result. An unknown key
        /// yields a null result with InvalidInput, and no request is sent.
        /// </summary>
        public FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> UpdateGroup(ServerCompositeKey serverKey,
            Guid groupID, ConfigurationParameterAndValueContainer userConfigs)
        {
            var chosenServer = _serversContainer.FindServer(serverKey);
            if (chosenServer == null)
            {
                _logger.Log(
                    $"DataService.UpdateGroup: Server with root URL {serverKey.RootURL} was not found in _serversContainer",
                    Category.Debug, Priority.Medium);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.InvalidInput);
            }
            // The group ID is written into the caller's container itself, so userConfigs still
            // holds the GroupID entry after the call returns.
            userConfigs.AddParamWithValue(StandardConfigurationEnum.GroupID, groupID.ToString());
            var operationRecord = new OperationRequestRecord(chosenServer.ID, OperationType.UPDATE_GROUP, userConfigs);
            // Each request gets a fresh GUID and carries the root server's session ID, while the
            // target URL is the chosen server's own URL.
            var request = new FENROBEXRequest(Guid.NewGuid(), chosenServer.RootServer.SessionID);
            request.AddRecord(operationRecord);
            return IfrastructuresUtils.ParseOperationResponse(_communicationService.Request(request, chosenServer.URL));
        }

        /// <summary>
        /// Asks the local server whether the signed-in user is an admin. The result defaults to
        /// false with InvalidInput and is replaced only when the call returns OK, at least one
        /// record, and an OperationResponseRecord as the first record. Exceptions are logged and
        /// that default is returned.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<bool>> IsServerCanUpdateLicense()
        {
            var result = new FENROBEXResultStatusPair<bool>(false, PQZStatus.InvalidInput);
            try
            {
                var server = GetLocalServer();
                var operationRecord = new OperationRequestRecord(null,
                    OperationType.IsServerCanUpdateLicensePrivilege, new ConfigurationParameterAndValueContainer());
                var request = new FENROBEXRequest();
                request.SessionID = server.SessionID;
                request.AddRecord(operationRecord);
                var resultPair = await _communicationService.RequestAsync(request, server.URL);
                if (resultPair.ResponseStatus == PQZStatus.OK &&
                    resultPair.Response.RecordsCount > 0)
                {
                    var fenrobexRecordBase = resultPair.Response.GetRecord(0);
                    if (fenrobexRecordBase is OperationResponseRecord operationResult)
                    {
                        // The boolean returned by TryGetConfigurationValue is ignored, so whatever
                        // it writes to the out value is used even when IsAdminUser is absent.
                        operationResult.OperationConfigurationResult.TryGetConfigurationValue(
                            StandardConfigurationEnum.IsAdminUser, out bool signedInUserIsAdmin);
                        // The server object records that license changes need admin permissions
                        // exactly when the signed-in user is not an admin; the same flag is also
                        // returned, inverted, to the caller.
                        server.IsAdminPermissionsRequiredForLicense = !signedInUserIsAdmin;
                        result = new FENROBEXResultStatusPair<bool>(signedInUserIsAdmin, PQZStatus.OK);
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
            return result;
        }
        /// <summary>
        /// Sends a CREATE_SERVER_DATA_BASE request to the root server's URL without blocking and
        /// reports the outcome only through callback. After an OK operation response, the chosen
        /// server's configuration is reloaded before callback runs with the response status.
        /// </summary>
        public void CreateServerDataBaseAsync(ServerCompositeKey serverKey, DataBaseType dbEngine, string dbURL,
            string userName, string password, bool useWindowsAuth, Action<PQZStatus> callback)
        {
            var chosenServer = GetServer(serverKey);
            var request = new FENROBEXRequest();
            var parameters = new ConfigurationParameterAndValueContainer();
            parameters.AddParamWithValue(StandardConfigurationEnum.DataBaseType, dbEngine.ToString());
            // Connection details are sent only for TimeScaleDB, SQL Server Express and SQL Server.
            // Any other engine sends just DataBaseType, and dbURL, userName, password and
            // useWindowsAuth are then ignored.
            if (dbEngine == DataBaseType.TimeScaleDB ||
                dbEngine == DataBaseType.SQLServerExpress ||
                dbEngine == DataBaseType.SQLServer)
            {
                parameters.AddParamWithValue(StandardConfigurationEnum.DataBaseURL, dbURL);
                parameters.AddParamWithValue(StandardConfigurationEnum.DataBaseUser, userName);
                parameters.AddParamWithValue(StandardConfigurationEnum.UseWindowsAuthentication,
                    useWindowsAuth);
                // The password is stored under DataBasePassword in its Triple DES encrypted form,
                // not as the plain string.
                var encryptedPswd = Encryption.EncryptWithTripleDES(password);
                parameters.AddParamWithValue(StandardConfigurationEnum.DataBasePassword, encryptedPswd);
            }
            var operationRecord = new OperationRequestRecord(chosenServer.ID,
                OperationType.CREATE_SERVER_DATA_BASE, parameters);
            request.AddRecord(operationRecord);
            request.SessionID = chosenServer.RootServer.SessionID;
            var strURL = chosenServer.RootServer.URL;
            // callback is passed as the state argument and comes back as o, so the lambda casts it
            // instead of capturing it. A null callback turns every ?.Invoke into a no-op.
            _communicationService.RequestAsync(request, strURL, async (p, id, o, status) =>
            {
                var clbk = o as Action<PQZStatus>;
                if (status != PQZStatus.OK)
                {
                    clbk?.Invoke(status);
                    return;
                }
                // Only the first record is inspected. Any type other than ErrorRecord or
                // OperationResponseRecord falls through to InvalidInput.
                var rec = p.GetRecord(0);
                if (rec is ErrorRecord err)
                {
                    clbk?.Invoke(err.Status);
                    return;
                }
                if (rec is OperationResponseRecord or)
                {
                    if (or.Status == PQZStatus.OK)
                    {
                        // The new settings copy the server's current ID, URL, credentials and
                        // connection state, and reuse the root session so the reload runs under
                        // the same login.
                        var newSettings = new ServerSettings(chosenServer.ID, chosenServer.URL,
                            chosenServer.Credentials,
                            connectionState: chosenServer.ConnectionState, sessionID: chosenServer.RootServer.SessionID);
                        // The reload is awaited before the callback fires, so a caller told OK
                        // already sees the new database configuration.
                        await InitServerConfigurations(chosenServer, newSettings, false, true, true, true);
                    }
                    clbk?.Invoke(or.Status);
                    return;
                }
                clbk?.Invoke(PQZStatus.InvalidInput);

            }, callback);
        }

        /// <summary>
        /// Task-based query for the database services the chosen server offers for an engine. A
        /// transport failure, an ErrorRecord or an unexpected record type each becomes an error
        /// result. An OperationResponseRecord returns its configuration container with its own
        /// status, which can itself be non-OK.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetDBServersAsync(
            ServerCompositeKey serverKey, DataBaseType dbEngine)
        {
            var chosenServer = GetServer(serverKey);
            var request = CreateDBServersRequest(dbEngine, chosenServer);
            var taskResult =
                await _communicationService.RequestAsync(request, chosenServer.RootServer.URL);
            if (taskResult.ResponseStatus != PQZStatus.OK)
            {
                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(taskResult
                    .ResponseStatus);
            }
            var rec = taskResult.Response.GetRecord(0);
            if (rec is ErrorRecord err)
            {
                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(err.Status);
            }
            if (rec is OperationResponseRecord or)
            {
                UILoggerUtils.Log("DB services arrived ", LogLevel.Debug);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(
                    or.OperationConfigurationResult, or.Status);
            }
            return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(
                PQZStatus.InvalidInput);
        }

        /// <summary>
        /// Callback form of the same GET_DB_SERVICES query; the callback gets a null container on
        /// every failure path. An exception while building or sending the request is logged and
        /// reported as InvalidInput on the calling thread. An exception inside the response handler
        /// is only logged.
        /// </summary>
        public void GetDBServersAsync(ServerCompositeKey serverKey, DataBaseType dbEngine, Action<PQZStatus, ConfigurationParameterAndValueContainer> callback)
        {
            try
            {
                var chosenServer = GetServer(serverKey);
                var request = CreateDBServersRequest(dbEngine, chosenServer);

                UILoggerUtils.Log("DB services sending requests", LogLevel.Debug);
                _communicationService.RequestAsync(request, chosenServer.RootServer.URL, (p, id, o, status) =>
                {
                    try
                    {
                        var clbk = o as Action<PQZStatus, ConfigurationParameterAndValueContainer>;
                        UILoggerUtils.Log("DB services Response is returned", LogLevel.Debug);
                        if (status != PQZStatus.OK)
                        {
                            UILoggerUtils.LogError("DB services Invalid status: " + status);
                            clbk?.Invoke(status, null);
                            return;
                        }
                        var rec = p.GetRecord(0);

                        if (rec is ErrorRecord err)
                        {
                            UILoggerUtils.LogError("DB services Error  record" +err.Status);
                            clbk?.Invoke(err.Status, null);
                            return;
                        }
                        if (rec is OperationResponseRecord or)
                        {
                            UILoggerUtils.Log("DB services arrived ", LogLevel.Debug);
                            clbk?.Invoke(or.Status, or.OperationConfigurationResult);
                            return;
                        }
                        UILoggerUtils.LogError("Not recognized type of record " + rec.GetType());
                        clbk?.Invoke(PQZStatus.InvalidInput, null);
                        return;
                    }
                    catch (Exception e)
                    {
                        UILoggerUtils.LogException(e);
                    }
                }, callback);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
                callback(PQZStatus.InvalidInput, null);
            }
        }

        /// <summary>
        /// Builds the GET_DB_SERVICES request shared by both GetDBServersAsync overloads: one
        /// OperationRequestRecord carrying only the engine name, addressed to the chosen server's
        /// ID and sent under the root server's session.
        /// </summary>
        private static FENROBEXRequest CreateDBServersRequest(DataBaseType dbEngine, Server chosenServer)
        {
            var request = new FENROBEXRequest();
            var parameters = new ConfigurationParameterAndValueContainer();
            parameters.AddParamWithValue(StandardConfigurationEnum.DataBaseType, dbEngine.ToString());
            var operationRecord = new OperationRequestRecord(chosenServer.ID,
                OperationType.GET_DB_SERVICES, parameters);
            request.AddRecord(operationRecord);
            request.SessionID = chosenServer.RootServer.SessionID;
            return request;
        }

        /// <summary>
        /// Sends an UpgradeServer operation synchronously to the root server URL. It returns the
        /// transport status when that is not OK, otherwise the status parsed from the operation
        /// response. Any exception yields InvalidInput.
        /// </summary>
        public PQZStatus UpgradeServer(ServerCompositeKey serverKey)
        {
            var status = PQZStatus.OK;
            try
            {
                var chosenServer = GetServer(serverKey);
                var request = new FENROBEXRequest(Guid.NewGuid(), chosenServer.SessionID);
                var parameters = new ConfigurationParameterAndValueContainer();
                var operationRecord = new OperationRequestRecord(chosenServer.ID, OperationType.UpgradeServer, parameters);
                request.AddRecord(operationRecord);
                // This assignment replaces the session given to the constructor, so the request
                // carries the root server's session.
                request.SessionID = chosenServer.RootServer.SessionID;
                var resultPair = _communicationService.Request(request, chosenServer.RootServer.URL);
                if (resultPair.ResponseStatus != PQZStatus.OK)
                    return resultPair.ResponseStatus;
                status = IfrastructuresUtils.ParseOperationResponseToPQZStatus(resultPair);
                if (status == PQZStatus.OK)
                {
                    // After a successful upgrade the server is treated as LoggedIn and its
                    // configuration reload is started. The returned Task is not awaited, so the
                    // method can return before the reload finishes.
                    var serverSettings = new ServerSettings(chosenServer.ID, chosenServer.URL, chosenServer.Credentials, connectionState: ConnectionState.LoggedIn, sessionID: chosenServer.SessionID);
                    InitServerConfigurations(chosenServer, serverSettings, false, true, true, true);
                }
            }
            catch (Exception e)
            {
                status = PQZStatus.InvalidInput;
            }
            return status;
        }

        /// <summary>
        /// Collects the host names of every server in _serversContainer in lower case so that
        /// comparisons ignore case. Null or empty names are skipped, and the set drops duplicates.
        /// </summary>
        public HashSet<string> GetUsedHostNames()
        {
            var result = new HashSet<string>();
            foreach (var rs in _serversContainer.GetAllServers())
            {
                if (!string.IsNullOrEmpty(rs.HostName))
                    result.Add(rs.HostName.ToLower());
            }
            return result;
        }
        /// <summary>
        /// Moves a server to a new URL by deleting it and adding it back as a root server with the
        /// same ID, credentials and session. The work runs on the thread pool. Any exception is
        /// logged and returned as InvalidInput; otherwise the result is OK.
        /// </summary>
        public async Task<PQZStatus> UpdateServerURL(Server server, string newURL, Credentials cd, Guid session)
        {
            var resultStatus = PQZStatus.OK;
            try
            {
                resultStatus = await Task.Run(async () =>
                {
                    // Deletion comes first, so the old entry is removed before AddOldRootServer
                    // registers the same ID under the new URL.
                    DeleteServer(server.GetServerCompositeKey(), false);
                    await AddOldRootServer(true, newURL, cd, session, server.ID);
                    return PQZStatus.OK;

                });
            }
            catch (Exception e)
            {
                resultStatus = PQZStatus.InvalidInput;
                UILoggerUtils.LogException(e);
            }
            return resultStatus;
        }
        /// <summary>
        /// Gathers lower-case host names for a server's tree: the root's host name, the server's
        /// own resolved host when it is not the root, and the resolved host of each remote server
        /// under it. Resolving also records on each server whether it runs on the local machine. An
        /// unknown key yields an empty set.
        /// </summary>
        public async Task<HashSet<string>> GetUsedHostNamesOfParentServer(ServerCompositeKey serverKey)
        {
            var domainNames = new HashSet<string>();
            var server = GetServer(serverKey);
            if (server != null)
            {
                domainNames.Add(server.RootServer.HostName.ToLower());
                if (server.RootServer != server)
                {
                    // Item1 of the resolved pair is the host name and Item2 is the local-machine
                    // flag. A failure here is not caught and reaches the caller, unlike failures
                    // for the remote servers below.
                    var _result = await ResolveHostNameAsync(server.URL);
                    domainNames.Add(_result.Item1.ToLower());
                    server.IsRunningOnLocalMashine = _result.Item2;
                }
                foreach (var rs in server.GetAllRemoteServers())
                {
                    try
                    {
                        var result = await ResolveHostNameAsync(rs.URL);
                        domainNames.Add(result.Item1.ToLower());
                        rs.IsRunningOnLocalMashine = result.Item2;
                    }
                    catch (Exception e)
                    {
                        // A remote server that cannot be resolved is logged and skipped, so the
                        // remaining servers still add their names.
                        UILoggerUtils.LogException(e, false);
                    }
                }
            }
            return domainNames;
        }

        /// <summary>
        /// Runs a background loop until ct is cancelled. While the server is LoggedIn, each pass
        /// waits 30 seconds and then rebuilds the network data flow topology for each system; in
        /// any other state it only waits 30 seconds and checks again.
        /// </summary>
        private void StartRefreshServerComponentsElectricalMaps(Server server, CancellationToken ct)
        {
            // Task.Factory.StartNew with an async lambda hands back at the lambda's first await,
            // so the caller does not wait for the loop to finish.
            Task.Factory.StartNew(async () =>
            {
                var rootServerKey = server.GetServerCompositeKey();
                while (!ct.IsCancellationRequested)
                {
                    if (server.ConnectionState == ConnectionState.LoggedIn )
                    {
                        await Task.Delay(30000);
                        // Cancellation is checked again after the delay, so a stopped server is
                        // not parsed one more time.
                        if (ct.IsCancellationRequested)
                            return;
                        await ParseNetworkDataFlowTopologyForEachSystem(server, ct);
                    }
                    else
                    {
                        await Task.Delay(30000);
                    }
                }
            });
        }
        /// <summary>
        /// Starts the background loop that keeps one server connected. The new cancellation source
        /// is stored under the server's composite key and replaces any earlier entry. Cancelling
        /// that stored source stops both this loop and the topology loop, which uses the same
        /// token.
        /// </summary>
        private void StartRefreshServer(Server server)
        {
            var cSource = new CancellationTokenSource();
            _serverCancelationTokenSourceMap[server.GetServerCompositeKey()] = cSource;
            Task.Factory.StartNew(async () =>
            {
                var rootServerKey = server.GetServerCompositeKey();
                var ct = cSource.Token;
                StartRefreshServerComponentsElectricalMaps(server, ct);
                while (!ct.IsCancellationRequested)
                {
                    // Each pass depends on the current state. LoggedIn, ServerNotExists and
                    // InitializationInProgreess poll data every 10 seconds. Connection and
                    // authentication states retry the connection every 10 seconds. DISCONNECTED
                    // and Initializing retry after 2 seconds. NoServerReachable and any other
                    // state only wait 10 seconds.
                    switch (server.ConnectionState)
                    {
                        case ConnectionState.LoggedIn:
                        case ConnectionState.ServerNotExists:
                        case ConnectionState.InitializationInProgreess:
                            {
                                if (ct.IsCancellationRequested)
                                    return;
                                await Task.Delay(10000);
                                if (ct.IsCancellationRequested)
                                    return;
                                // The refresh can change ConnectionState itself, which sends the
                                // next pass into a different branch.
                                await RefreshServerDataAsyncAwait(server, ct);
                            }
                            break;
                        case ConnectionState.NoListenersReachable:
                        case ConnectionState.NotAuthenticated:
                        case ConnectionState.Authenticated:
                        case ConnectionState.AuthenticatingInProgress:
                        case ConnectionState.InitilizationCompleted:
                            {
                                // The loop ends for good when reconnecting has been stopped, or
                                // when a server that is not the local one is logged out. The local
                                // server keeps retrying after logout.
                                if ((server.StopToReconect) || ((GetLocalServer() != server) && (server.IsLoggedOut())))
                                    return;
                                if (ct.IsCancellationRequested)
                                    return;
                                await Task.Delay(10000);
                                if (ct.IsCancellationRequested)
                                    return;
                                await TryToConnectToRootServer(server, false);
                            }
                            break;
                        case ConnectionState.DISCONNECTED:
                        case ConnectionState.Initializing:
                            {
                                if (ct.IsCancellationRequested)
                                    return;
                                await Task.Delay(2000);
                                if (ct.IsCancellationRequested)
                                    return;
                                // StopToReconect is checked after the short delay, so a stop
                                // requested during the wait takes effect before the next reconnect
                                // attempt.
                                if (server.StopToReconect)
                                    return;
                                await TryToConnectToRootServer(server, false);
                            }
                            break;
                        case ConnectionState.NoServerReachable:
                            {
                                await Task.Delay(10000);
                            }
                            break;
                        default:
                            {
                                await Task.Delay(10000);
                            }
                            break;
                    }
                }
            });
        }
        /// <summary>
        /// Performs one refresh round trip and turns the response into a connection-state change, a
        /// data update and notifications. The server's presence in _serversContainer is checked
        /// before sending and again after the response, so a server removed in the meantime is left
        /// untouched. Any exception marks the server NoListenersReachable.
        /// </summary>
        private async Task RefreshServerDataAsyncAwait(Server server, CancellationToken cToken)
        {
            try
            {
                var serverKey = server.GetServerCompositeKey();
                // The out map from IDs to request types is built together with the request and
                // passed to UpdateServerAsync along with the response.
                var request = DataServiceUtils.BuildRefreshServerRequest(server, out var fromIDtoRequestTypeEnumMap);
                if (_serversContainer.FindServer(serverKey) == null)
                    return;
                if (cToken.IsCancellationRequested)
                    return;
                // The request goes to the key's root URL with a 20-second timeout and passes the
                // refresh token along.
                var _result = await _communicationService.RequestAsync(request, serverKey.RootURL, cToken,
                    new TimeSpan(0, 0, 20));
                if (cToken.IsCancellationRequested)
                    return;
                if (_serversContainer.FindServer(serverKey) == null)
                {
                    UILoggerUtils.LogError("Server was removed");
                    return;
                }

                switch (_result.ResponseStatus)
                {
                    case PQZStatus.OK:
                        try
                        {
                            var oldState = server.ConnectionState;
                            PQZStatus? err = null;
                            // GetConnectionStateFromResponse can set err, which is then passed to
                            // ClearServerAndNotifyOnErrorState when the new state is invalid.
                            ConnectionState newState =
                                GetConnectionStateFromResponse(server.ConnectionState, _result.Response, ref err);
                            var hasStateChanged = false;
                            if (newState != server.ConnectionState)
                            {
                                server.ConnectionState = newState;
                                hasStateChanged = true;
                            }

                            // Data is cleared only on a transition into an invalid state. A server
                            // that is already in such a state is not cleared again on every poll.
                            if (hasStateChanged && IsServerStateInvalid(server))
                            {
                                UILoggerUtils.LogError("OnRefreshArrivedCallback:Clear data - not connected status");
                                ClearServerAndNotifyOnErrorState(server, err);
                            }
                            else
                            {
                                // Leaving InitializationInProgreess goes straight to a data
                                // update. Leaving ServerNotExists instead runs a full
                                // configuration reload. For example, ServerNotExists turning into
                                // LoggedIn calls InitServerConfigurations, while LoggedIn staying
                                // LoggedIn only calls UpdateServerAsync.
                                if (hasStateChanged && oldState == ConnectionState.InitializationInProgreess)
                                {
                                    if (cToken.IsCancellationRequested)
                                        return;
                                    await UpdateServerAsync(_result.Response, server,
                                        fromIDtoRequestTypeEnumMap, cToken);
                                }
                                else
                                {
                                    if (hasStateChanged && oldState == ConnectionState.ServerNotExists)
                                    {
                                        if (cToken.IsCancellationRequested)
                                            return;
                                        var serverSettings = new ServerSettings(server.ID, server.URL, server.Credentials, connectionState: server.ConnectionState, sessionID: server.SessionID);
                                        await InitServerConfigurations(server, serverSettings, false, true,
                                            true, true);
                                    }
                                    else
                                    {
                                        if (cToken.IsCancellationRequested)
                                            return;
                                        await UpdateServerAsync(_result.Response, server,
                                            fromIDtoRequestTypeEnumMap, cToken);
                                        // This branch sees oldState ServerNotExists only when the
                                        // state did not change, so listeners are still told the
                                        // unchanged state after the update.
                                        if (oldState == ConnectionState.ServerNotExists)
                                        {
                                            FireConnectionStateUpdated(server.GetServerCompositeKey(),
                                                server.ConnectionState);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                            // A failure while applying the response downgrades the server to
                            // NoListenersReachable, which sends StartRefreshServer into its
                            // reconnect branch on the next pass.
                            server.ConnectionState = ConnectionState.NoListenersReachable;
                        }
                        break;
                    // A connection failure clears cached data and notifies listeners. The new
                    // state makes the refresh loop retry the connection every 10 seconds.
                    case PQZStatus.FailToConnect:
                        if (cToken.IsCancellationRequested)
                            return;
                        server.ConnectionState = ConnectionState.NoListenersReachable;
                        server.ClearData();
                        FireConnectionStateUpdated(server.GetServerCompositeKey(),
                            server.ConnectionState);
                        UILoggerUtils.LogError(
                            $"DataService.Refresh.OnRefreshArrivedCallback server connection state: FailToConnect, server URL = {server.RootServer.URL}");
                        break;
                    // ServerNotExists keeps the data, and the refresh loop keeps polling in this
                    // state. A later OK response that changes the state triggers a full
                    // configuration reload.
                    case PQZStatus.SERVER_NOT_EXISTS:
                        if (cToken.IsCancellationRequested)
                            return;
                        server.ConnectionState = ConnectionState.ServerNotExists;
                        FireConnectionStateUpdated(server.GetServerCompositeKey(),
                            server.ConnectionState);
                        UILoggerUtils.LogError(
                            $"DataService.Refresh.OnRefreshArrivedCallback server connection ServerNotExists, server URL = {server.RootServer.URL}");
                        break;
                    // Unlike the other cases, the state and data change before the cancellation
                    // check, and only the notification is skipped when cancelled. Initializing
                    // makes the refresh loop retry the connection every 2 seconds.
                    case PQZStatus.ServerIsInitializing:
                        server.ConnectionState = ConnectionState.Initializing;
                        server.ClearData();
                        if (cToken.IsCancellationRequested)
                            return;
                        FireConnectionStateUpdated(server.GetServerCompositeKey(),
                            server.ConnectionState);
                        UILoggerUtils.LogError(
                            $"DataService.Refresh.OnRefreshArrivedCallback server connection state: Initializing, server URL = {server.RootServer.URL}");
                        break;
                    // A timeout is only logged and leaves state and data unchanged, so the next
                    // poll simply tries again. Any status not listed here causes no action.
                    case PQZStatus.ConnectTimeout:
                        UILoggerUtils.LogError(
                            $"DataService.Refresh.OnRefreshArrivedCallback server error : Timeout, server URL = {server.RootServer.URL}");
                        break;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                server.ConnectionState = ConnectionState.NoListenersReachable;
            }
        }
    }
}
