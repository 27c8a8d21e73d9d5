/*
 * Sends component, database and user or group management operations to a server the client already
 * knows, and handles login and logout against that server. Nearly every operation follows one
 * path: look the server up in _serversContainer by its composite key, pack the arguments into a
 * ConfigurationParameterAndValueContainer, and wrap it in one OperationRequestRecord inside a
 * FENROBEXRequest. That request carries a fresh request Guid and the root server's session ID, and
 * _communicationService sends it. IfrastructuresUtils then turns the response into a result and
 * status pair or a bare status. Login must run before the other calls, because the session ID it
 * stores on the server is what every later request carries.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Service;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Client.Infrastructers.Globals;
using System.Diagnostics;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.CoreModule.Services.DataService
{
    public partial class DataService : FENROBEXService, IDataService
    {
        #region Methods

        /// <summary>
        /// Sends a DELETE_COMPONENT operation for one component and returns the parsed operation
        /// result. deleteDB travels as the IsDeleteComponentDB parameter next to the component id.
        /// A missing server gives a null result with PQZStatus.UnhandledException, and no request
        /// is sent.
        /// </summary>
        public FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> DeleteComponent(ServerCompositeKey serverKey,Guid componentsId,bool deleteDB)
        {
            #region Validation

            if (String.IsNullOrEmpty(componentsId.ToString()))
                throw new ArgumentNullException("componentsIds");

            // Looks the server up before building anything, so an unknown key never reaches the
            // communication service.
            Server server = _serversContainer.FindServer(serverKey);
            if (server == null)
            {
                _logger.Log("DataService.DeleteComponents: Server with URL " + serverKey.RootURL + " was not found in _serversContainer", Category.Debug, Priority.Medium);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.UnhandledException);
            }
            #endregion

            ConfigurationParameterAndValueContainer parameters = new ConfigurationParameterAndValueContainer();
            // The Guid goes out in its string form under ItemsID, the same key UpdateUser uses to
            // name the user it changes.
            parameters.AddParamWithValue(StandardConfigurationEnum.ItemsID, componentsId.ToString());
            parameters.AddParamWithValue(StandardConfigurationEnum.IsDeleteComponentDB, deleteDB);

            OperationRequestRecord deleteComponentRequest = new OperationRequestRecord(server.ID, OperationType.DELETE_COMPONENT, parameters);
            // Each request gets a new Guid as its ID, and the session ID comes from the root
            // server, not the child server. A server reached through a root therefore uses the
            // root's login session.
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            request.AddRecord(deleteComponentRequest);
            // This is a blocking call: the method returns only after the response and its
            // transport status come back, and the parser gets both as one pair.
            FENROBEXResultStatusPair<FENROBEXResponse> responseAndStatus = _communicationService.Request(request, server.URL);

            return IfrastructuresUtils.ParseOperationResponse(responseAndStatus);
        }

        /// <summary>
        /// Asks the server to delete its database and returns only a status, not a parameter
        /// container. A missing server gives UnhandledException.
        /// </summary>
        public PQZStatus DeleteServerDataBase(ServerCompositeKey serverKey)
        {
            #region Validation
            Server server = _serversContainer.FindServer(serverKey);
            if (server == null)
            {
                _logger.Log("DataService.DeleteServerDataBase: Server with URL " + serverKey.RootURL + " was not found in _serversContainer", Category.Debug, Priority.Medium);
                return PQZStatus.UnhandledException;
            }
            #endregion

            // The operation takes no parameters, so null is passed in place of a parameter
            // container. The server ID alone names the target.
            OperationRequestRecord deleteServerDataBaseRequest = new OperationRequestRecord(server.ID, OperationType.DELETE_SERVER_DATA_BASE, null);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            request.AddRecord(deleteServerDataBaseRequest);
            FENROBEXResultStatusPair<FENROBEXResponse> responseAndStatus = _communicationService.Request(request, server.URL);

            return IfrastructuresUtils.ParseOperationResponseToPQZStatus(responseAndStatus);
        }

        /// <summary>
        /// Requests a database upgrade for one component and reduces the parsed result to its
        /// status. Any exception thrown on the way, including from lookup, parsing or transport, is
        /// logged through the UI logger and becomes UnhandledException, so callers never see an
        /// exception.
        /// </summary>
        public PQZStatus UpgradeComponent(ServerCompositeKey serverKey, Guid componentsId)
        {
            try
            {
                if (String.IsNullOrEmpty(componentsId.ToString()))
                    return PQZStatus.OK;

                Server server = _serversContainer.FindServer(serverKey);
                if (server == null)
                {
                    _logger.Log("DataService.DeleteComponents: Server with URL " + serverKey.RootURL + " was not found in _serversContainer", Category.Debug, Priority.Medium);
                    // Unlike the other methods here, a missing server yields
                    // ServerGeneratedException rather than UnhandledException. Callers that
                    // compare statuses must allow for that difference.
                    return PQZStatus.ServerGeneratedException;
                }

                ConfigurationParameterAndValueContainer parameters = new ConfigurationParameterAndValueContainer();
                // The component id goes under OPERATION_UPGRADE_DB_COMPONENT_GUID, not ItemsID as
                // in DeleteComponent.
                parameters.AddParamWithValue(StandardConfigurationEnum.OPERATION_UPGRADE_DB_COMPONENT_GUID, componentsId.ToString());

                OperationRequestRecord upgradeComponentRequest = new OperationRequestRecord(server.ID, OperationType.UPGRADE_COMPONENT_DB, parameters);
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                request.AddRecord(upgradeComponentRequest);
                FENROBEXResultStatusPair<FENROBEXResponse> responseAndStatus = _communicationService.Request(request, server.URL);

                // Only ResponseStatus is kept. Any parameters the server returns with the upgrade
                // are dropped.
                return IfrastructuresUtils.ParseOperationResponse(responseAndStatus).ResponseStatus;
            }
            catch (Exception ex)
            {
                CommonUI.Utils.UILoggerUtils.LogException(ex, false);
                return PQZStatus.UnhandledException;
            }
        }

        /// <summary>
        /// Override run by the base service before it starts. It runs the operations numbered 2, 3,
        /// 5 and 4, one after another in that written order.
        /// </summary>
        protected override void BeforeStart()
        {
            RunOperation(2);
            RunOperation(3);
            RunOperation(5);
            RunOperation(4);
        }

        /// <summary>
        /// Opens a session with the given credentials and, on success, stores the session ID and
        /// loads the server's configuration. It returns PQZStatus.OK on success, the session status
        /// on a refused login, UnhandledException for an unknown server, and Exception if anything
        /// throws.
        /// </summary>
        public async Task<PQZStatus> Login(ServerCompositeKey serverKey, string userName, string password, bool stayLoggedIn)
        {
            PQZStatus operationStatus = PQZStatus.OK;
            Server server = null;
            try
            {
                // The lookup runs inside the try, so the finally below handles a null server. It
                // only resets the reconnect flag when a server was found.
                server = _serversContainer.FindServer(serverKey);
                if (server == null)
                {
                    _logger.Log("DataService.Login: Server with URL " + serverKey.RootURL + " was not found in _serversContainer", Category.Debug, Priority.Medium);
                    return PQZStatus.UnhandledException;
                }

                //Pause Reconnect Operation
                server.StopToReconect = true;

                // Both user name and password are TripleDES-encrypted before they are stored on
                // the server object. Plain text is never put into Credentials.
                string userNameEnc = FENROBEX.Security.Encryption.EncryptWithTripleDES(userName);
                string passwordEnc = FENROBEX.Security.Encryption.EncryptWithTripleDES(password);

                server.Credentials = new Credentials(userNameEnc,passwordEnc);
                
                // Settings are built from the server's current state, carrying the root server's
                // existing session ID into OpenSession.
                ServerSettings serverSettings = new ServerSettings(server.ID, server.URL, server.Credentials,null,server.ConnectionState,false,server.RootServer.SessionID);
                Tuple<PQZStatus, Guid> OpenSessionResult = await OpenSession(serverSettings);

                // serverSettings is passed by ref, so the connection state and session ID read on
                // the next lines are the values after UpdateServerSettings has applied the
                // OpenSession result.
                UpdateServerSettings(ref serverSettings, OpenSessionResult);

                // The connection state is copied back even when login fails, so the server object
                // reflects a rejected attempt as well.
                server.ConnectionState = serverSettings.ConnectionState;
                //Login succeed
                if (OpenSessionResult.Item1 == PQZStatus.OK)
                {
                    server.SessionID = serverSettings.SessionID;

                    // Only when the user asks to stay logged in is the server written to the
                    // client configuration file. A failed save is logged as an error but does not
                    // change the login status.
                    if (stayLoggedIn)
                    {
                        string userNameE = FENROBEX.Security.Encryption.EncryptWithTripleDES(userName);
                        string passwordE = FENROBEX.Security.Encryption.EncryptWithTripleDES(password);

                        // The saved entry is marked IsAuthorized with a null session ID, so the
                        // file keeps the encrypted credentials but no session token.
                        ServerSettings settings = new ServerSettings(server.ID, server.URL, new Credentials(userNameE,passwordE), null,ConnectionState.IsAuthorized,false,null);
                        if (IfrastructuresUtils.AddServerToFile(settings, FENROBEXClientGlobals.FENROBEXClientConfigFilePath, _logger, stayLoggedIn) == false)
                        {
                            CommonUI.Utils.UILoggerUtils.LogError("DataService.Login: Failed to save FENROBEXClient configuration file: ", false);
                        }
                    }
                    // Configuration loading is awaited only on the success path. An exception
                    // thrown here is caught below and turns a successful session into
                    // PQZStatus.Exception.
                    await InitServerConfigurations(server, serverSettings, true, true, true, true);
                }
                else
                {
                    operationStatus = OpenSessionResult.Item1;
                    // On a refused login, listeners are told the server's new connection state. On
                    // success no such event is raised here.
                    FireConnectionStateUpdated(server.GetServerCompositeKey(), server.ConnectionState);
                }
            }
            catch (Exception ex)
            {
                _logger.Log("DataService.Login: Failed to Login to server " + ex.Message, Category.Exception, Priority.Medium);
                operationStatus = PQZStatus.Exception;
            }
            finally
            {
                // Clearing StopToReconect in finally lets the reconnect operation resume whether
                // login succeeded, failed or threw.
                if(server != null)
                    server.StopToReconect = false;
            }
            
            return operationStatus;
        }

        /// <summary>
        /// Closes the session, clears the server's in-memory data, and on success removes the
        /// stored credentials from the configuration file. The status returned is always the one
        /// from CloseSession, whatever happens to the file.
        /// </summary>
        public PQZStatus Logout(ServerCompositeKey serverKey)
        {
            Server server = GetServer(serverKey);

            PQZStatus operationStatus = CloseSession(serverKey);
            // Data is cleared before the status is checked, so a failed CloseSession still leaves
            // the server object emptied.
            server.ClearData(true);

            try//remove  Session Token From file
            {
                if (operationStatus == PQZStatus.OK)
                {
                    List<ServerSettings> serversData = IfrastructuresUtils.LoadServersDataFromFile(FENROBEXClientGlobals.FENROBEXClientConfigFilePath, _logger);

                    // Entries are matched on URL against the key's RootURL. Only the first match
                    // is rewritten, because of the break.
                    for (int i = 0; i < serversData.Count; i++)
                        if (serversData[i].URL == serverKey.RootURL)
                        {
                            // The entry is replaced with empty credentials, DISCONNECTED and a
                            // null session, keeping only its ID and URL. A later start will not
                            // log in with it on its own.
                            serversData[i] = new ServerSettings(serversData[i].ID, serversData[i].URL, Credentials.Empty, null, ConnectionState.DISCONNECTED, false, null);

                            IfrastructuresUtils.AddServerToFile(serversData[i], FENROBEXClientGlobals.FENROBEXClientConfigFilePath, _logger, false);

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // File errors are logged and swallowed so they cannot change the returned logout
                // status.
                CommonUI.Utils.UILoggerUtils.LogException(ex, false);
            }

            return operationStatus;
        }
        /// <summary>
        /// Blocking variant of adding a component. It sends the caller's configuration as the
        /// operation parameters and returns the parsed result. A missing server gives a null result
        /// with UnhandledException.
        /// </summary>
        public FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> AddComponent(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer componentConfiguration)
        {
            FENROBEX.Client.Infrastructers.Data.Server server = GetServer(serverKey);
            if (server == null)
            {
                _logger.Log("DataService.AddComponent: Server with URL " + serverKey.RootURL + " was not found in _serversContainer", Category.Debug, Priority.Medium);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.UnhandledException);
            }

            // If the server supports encrypted credentials, the database password inside the
            // caller's container is encrypted in place. The container passed in is therefore
            // changed by this call.
            if (server.SupportEncriptedCredentials()) 
                IfrastructuresUtils.EnctriptDBPaasword(componentConfiguration);

            OperationRequestRecord addComponentRequest = new OperationRequestRecord(server.ID, OperationType.AddComponent, componentConfiguration);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            request.AddRecord(addComponentRequest);

            // All three AddComponent variants send to the root server's URL, while the other
            // operations in this file send to server.URL.
            FENROBEXResultStatusPair<FENROBEXResponse> responseAndStatus = _communicationService.Request(request, server.RootServer.URL);
            _logger.Log("Try to add component with " + responseAndStatus.ResponseStatus.ToString(), Category.Info, Priority.Low);
            return IfrastructuresUtils.ParseOperationResponse(responseAndStatus);
        }

        /// <summary>
        /// Callback variant of AddComponent. The callback receives the result, including the
        /// UnhandledException result when the server is missing, and the method itself returns at
        /// once.
        /// </summary>
        public void AddComponentAsync(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer componentConfiguration, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback)
        {
            Server server = GetServer(serverKey);
            if (server == null)
            {
                _logger.Log("DataService.AddComponent: Server with URL " + serverKey.RootURL + " was not found in _serversContainer", Category.Debug, Priority.Medium);
                callback(new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.UnhandledException));
                return;
            }

            if (server.SupportEncriptedCredentials())
                IfrastructuresUtils.EnctriptDBPaasword(componentConfiguration);

            OperationRequestRecord addComponentRequest = new OperationRequestRecord(server.ID, OperationType.AddComponent, componentConfiguration);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            request.AddRecord(addComponentRequest);

            // The lambda reaches callback through the closure, so the callback also passed as the
            // state argument is not read here. The result is logged only after the callback has
            // run.
            _communicationService.RequestAsync(request, server.RootServer.URL, (resp, requestID, state, status) =>
                {
                    FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> responseAndStatus = IfrastructuresUtils.ParseOperationResponse(resp, status);
                    callback(responseAndStatus);
                    _logger.Log("Try to add component with " + responseAndStatus.ResponseStatus.ToString(), Category.Info, Priority.Low);
                }, callback);

            return ;
        }

        /// <summary>
        /// Task-based variant of AddComponent. It awaits the transport and parses the response and
        /// status separately instead of as a pair.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> AddComponentAsync(
            ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer componentConfiguration)
            
        {
            FENROBEX.Client.Infrastructers.Data.Server server = GetServer(serverKey);
            if (server == null)
            {
                _logger.Log("DataService.AddComponent: Server with URL " + serverKey.RootURL + " was not found in _serversContainer", Category.Debug, Priority.Medium);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.UnhandledException);
            }

            if (server.SupportEncriptedCredentials())
                IfrastructuresUtils.EnctriptDBPaasword(componentConfiguration);

            OperationRequestRecord addComponentRequest = new OperationRequestRecord(server.ID, OperationType.AddComponent, componentConfiguration);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            request.AddRecord(addComponentRequest);

            // The two null arguments leave out a completion handler and state, so the result comes
            // only through the awaited task. The remaining arguments are passed through unchanged.
            FENROBEXResultStatusPair<FENROBEXResponse> responseAndStatus = await _communicationService.RequestAsync(request, server.RootServer.URL, null, null, true, "Create comp");

            return IfrastructuresUtils.ParseOperationResponse(responseAndStatus.Response, responseAndStatus.ResponseStatus);
        }

     

        /// <summary>
        /// Sends an ADD_NEW_USER operation without waiting. The result reaches callback through
        /// AddUserCallback. When the server is missing, the method logs and returns without calling
        /// the callback.
        /// </summary>
        public void AddUserAsync(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer userConfiguration, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback)
        {
            Server server = GetServer(serverKey);
            if (server == null)
            {
                _logger.Log("DataService.AddUserAsync: Server with URL " + serverKey.RootURL + " was not found in _serversContainer", Category.Debug, Priority.Medium);
                return;
            }

            OperationRequestRecord addUserRequest = new OperationRequestRecord(server.ID, OperationType.ADD_NEW_USER, userConfiguration);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            request.AddRecord(addUserRequest);
            // The callback is wrapped as the first element of an object array, the shape
            // AddUserCallback unpacks.
            object state = new object[] { callback };
            _communicationService.RequestAsync(request, server.URL, AddUserCallback, state);
        }

        /// <summary>
        /// Completion handler for AddUserAsync. It takes element 0 of the state array as the
        /// caller's callback, parses the response with its transport status, and passes the result
        /// on.
        /// </summary>
        private void AddUserCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            // This cast relies on the state built in AddUserAsync. Any other state shape leaves
            // callback null or throws on indexing.
            Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback = (state as object[])[0] as Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>>;

            FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> responseAndStatus = IfrastructuresUtils.ParseOperationResponse(response, status);

            callback(responseAndStatus);
        }

        /// <summary>
        /// Same pattern as AddUserAsync, using ADD_NEW_GROUP with the caller's group configuration.
        /// The result reaches callback through AddGroupCallback, and a missing server returns with
        /// only a log entry.
        /// </summary>
        public void AddGroupAsync(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer groupConfiguration, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback)
        {
            Server server = GetServer(serverKey);
            if (server == null)
            {
                _logger.Log("DataService.AddGroupAsync: Server with URL " + serverKey.RootURL + " was not found in _serversContainer", Category.Debug, Priority.Medium);
                return;
            }

            OperationRequestRecord addUserRequest = new OperationRequestRecord(server.ID, OperationType.ADD_NEW_GROUP, groupConfiguration);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            request.AddRecord(addUserRequest);
            object state = new object[] { callback };
            _communicationService.RequestAsync(request, server.URL, AddGroupCallback, state);
        }

        /// <summary>
        /// Completion handler for AddGroupAsync. It unpacks the callback from element 0 of the
        /// state array, as AddUserCallback does.
        /// </summary>
        private void AddGroupCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback = (state as object[])[0] as Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>>;

            FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> responseAndStatus = IfrastructuresUtils.ParseOperationResponse(response, status);

            callback(responseAndStatus);
        }

        /// <summary>
        /// Removes one user by sending a REMOVE_USERS operation and returns the parsed result. A
        /// missing server gives a null result with UnhandledException.
        /// </summary>
        public FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> DeleteUser(ServerCompositeKey serverKey, Guid userID)
        {
            #region Validation
            FENROBEX.Client.Infrastructers.Data.Server server = _serversContainer.FindServer(serverKey);
            if (server == null)
            {
                _logger.Log("DataService.DeleteUser: Server with URL " + serverKey.RootURL + " was not found in _serversContainer", Category.Debug, Priority.Medium);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.UnhandledException);
            }
            #endregion
            // The parameter is a string collection even for one user. The single Guid string
            // becomes a one-element list typed FENROBEXType.StringCollection under
            // UsersGuidsToRemove.
            FENROBEXValue<ListValuesContainer<string>> userIDs = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string> { userID.ToString() }, FENROBEXType.StringCollection);
            ConfigurationParameterAndValue userIDsParam = new ConfigurationParameterAndValue(StandardConfigurationEnum.UsersGuidsToRemove, userIDs);
            ConfigurationParameterAndValueContainer parameters = new ConfigurationParameterAndValueContainer();
            // Add is used with a prebuilt parameter because the value is a typed collection rather
            // than a single value passed to AddParamWithValue.
            parameters.Add(userIDsParam);

            OperationRequestRecord DeleteUserRequest = new OperationRequestRecord(server.ID, OperationType.REMOVE_USERS, parameters);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            request.AddRecord(DeleteUserRequest);
            FENROBEXResultStatusPair<FENROBEXResponse> responseAndStatus = _communicationService.Request(request, server.URL);

            return IfrastructuresUtils.ParseOperationResponse(responseAndStatus);
        }

        /// <summary>
        /// Removes one group through REMOVE_GROUPS, built the same way as DeleteUser but under
        /// GroupsGuidsToRemove.
        /// </summary>
        public FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> DeleteGroup(ServerCompositeKey serverKey, Guid groupID)
        {
            #region Validation
            FENROBEX.Client.Infrastructers.Data.Server server = _serversContainer.FindServer(serverKey);
            if (server == null)
            {
                _logger.Log("DataService.DeleteGroup: Server with URL " + serverKey.RootURL + " was not found in _serversContainer", Category.Debug, Priority.Medium);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.UnhandledException);
            }
            #endregion
            // The group Guid is wrapped as a one-element string collection, the same shape
            // DeleteUser sends.
            FENROBEXValue<ListValuesContainer<string>> userIDs = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string> { groupID.ToString() }, FENROBEXType.StringCollection);
            ConfigurationParameterAndValue userIDsParam = new ConfigurationParameterAndValue(StandardConfigurationEnum.GroupsGuidsToRemove, userIDs);
            ConfigurationParameterAndValueContainer parameters = new ConfigurationParameterAndValueContainer();
            parameters.Add(userIDsParam);

            OperationRequestRecord DeleteGroupRequest = new OperationRequestRecord(server.ID, OperationType.REMOVE_GROUPS, parameters);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            request.AddRecord(DeleteGroupRequest);
            FENROBEXResultStatusPair<FENROBEXResponse> responseAndStatus = _communicationService.Request(request, server.URL);

            return IfrastructuresUtils.ParseOperationResponse(responseAndStatus);
        }

        /// <summary>
        /// Sends UPDATE_USER with the caller's configuration plus the user's id and returns the
        /// parsed result. A missing server gives a null result with UnhandledException, before the
        /// container is touched.
        /// </summary>
        public FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> UpdateUser(ServerCompositeKey serverKey, Guid userID, ConfigurationParameterAndValueContainer userConfigs)
        {
            #region Validation
            FENROBEX.Client.Infrastructers.Data.Server server = _serversContainer.FindServer(serverKey);
            if (server == null)
            {
                _logger.Log("DataService.UpdateUser: Server with URL " + serverKey.RootURL + " was not found in _serversContainer", Category.Debug, Priority.Medium);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.UnhandledException);
            }

            // The id is added to the caller's own container under ItemsID, so the container passed
            // in keeps this entry after the call returns.
            userConfigs.AddParamWithValue(StandardConfigurationEnum.ItemsID, userID.ToString());
            #endregion

            OperationRequestRecord UpdateUserRequest = new OperationRequestRecord(server.ID, OperationType.UPDATE_USER, userConfigs);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            request.AddRecord(UpdateUserRequest);
            FENROBEXResultStatusPair<FENROBEXResponse> responseAndStatus = _communicationService.Request(request, server.URL);

            return IfrastructuresUtils.ParseOperationResponse(responseAndStatus);
        }

        #endregion

    }
}
