/*
 * Shared service that the setup module uses to read and change the users and groups of a server
 * picked by a ServerCompositeKey. Name, ID, component, tag, session and credential lookups go to
 * the Server object that IDataService returns for the key, and add, delete, update and refresh
 * calls are passed straight on to IDataService. Configuration reads build a FENROBEXRequest with a
 * new request ID and the root server's session ID, add one record to it, and send it through
 * ICommunicationService. The callback-style methods pack the caller's callback into an object[]
 * state, and a private handler unpacks it by position, inspects record 0 of the response and calls
 * the caller back. GetServerConfigurationsAsync instead awaits the task-returning RequestAsync
 * overload and returns the result directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Security;
using FENROBEX.Translator;

namespace FENROBEX.Client.SetupModule.Services
{
    /// <summary>
    /// Exported with the Shared policy, so one instance per MEF container serves every importer. No
    /// method writes a field, and each request carries its own state array, so concurrent calls do
    /// not share per-call data.
    /// </summary>
    [Export(typeof(IUsersAndGroupsService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class UsersAndGroupsService : IUsersAndGroupsService
    {
        /// <summary>
        /// Sends every server request. Both the callback overload (request, URL, handler, state)
        /// and the awaitable overload are used below.
        /// </summary>
        private readonly ICommunicationService _communicationService;
        /// <summary>
        /// Resolves a ServerCompositeKey to a Server object, returning null for unknown keys, and
        /// performs the add, delete, update and refresh operations.
        /// </summary>
        private readonly IDataService _dataService;
        private readonly IEventAggregator _eventAggregator;
        private ILoggerFacade _logger;

        /// <summary>
        /// MEF supplies all four dependencies. The constructor only stores them and sends nothing
        /// to any server.
        /// </summary>
        [ImportingConstructor]
        public UsersAndGroupsService(IEventAggregator eventAggregator, ICommunicationService communicationService, ILoggerFacade logger, IDataService dataService)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;
            _communicationService = communicationService;
            _dataService = dataService;
        }

        /// <summary>
        /// The callback receives (configurations, workspace state, message). It runs synchronously
        /// with FailedToLoad and a translated message when the key has no server or the server is
        /// DISCONNECTED. Otherwise it runs later from GetUserConfigurationsCallback once the
        /// request completes.
        /// </summary>
        public void GetUserConfigurationsAsync(ServerCompositeKey serverKey, Guid userID, Action<ConfigurationParameterAndValueContainer, FENROBEX.CommonUI.Enums.WorkspaceState, string> callback)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server == null)
                callback(null, FENROBEX.CommonUI.Enums.WorkspaceState.FailedToLoad, TranslationManager.Instance.TranslateOrSetDefault("Inf_Workspace_ServerDoesntExist", "Server doesn't exist"));
            else if (server.ConnectionState == ConnectionState.DISCONNECTED)
                callback(null, FENROBEX.CommonUI.Enums.WorkspaceState.FailedToLoad, TranslationManager.Instance.TranslateOrSetDefault("Inf_ConnectionState_FailedToConnect", "Failed to connect"));
            else
            {
                // The session ID comes from server.RootServer, and the request is sent to
                // serverKey.RootURL below, so both refer to the root server rather than to the
                // keyed server itself.
                FENROBEXRequest fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                // Each entry names one user parameter to fetch, together with the FENROBEXType its
                // value is expected in. Adding a parameter here is enough for it to appear in the
                // returned container, if the server supplies it.
                List<ConfigurationParameterBase> configurationParameterBases = new List<ConfigurationParameterBase>();
                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.CurrentUser, FENROBEXType.STRING));
                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.CurrentUserDomain, FENROBEXType.STRING));

                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.RemoteUsersAndGroupsUpdateEnabled, FENROBEXType.INTEGER));
                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.RemoteUsersAndGroupsUpdateHour, FENROBEXType.INTEGER));
                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.RemoteUsersAndGroupsUpdateMinute, FENROBEXType.INTEGER));

                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.GroupNames, FENROBEXType.SINGLELINESTRING));

                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.ServerAccount, FENROBEXType.STRING));
                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.ServerDomain, FENROBEXType.STRING));

                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.Signature, FENROBEXType.BINARY));
                // Requests the Users object whose key is userID. The handler later looks up this
                // same userID in the response's ObjectsAndConfigurations, so the key passed here
                // and the one stored in state must match.
                ObjectsRequestRecord objectsRequestRecord = new ObjectsRequestRecord(userID, ObjectType.Users, ObjectFilterType.KeyAsKeys, null, configurationParameterBases);
                fenrobexRequest.AddRecord(objectsRequestRecord);

                // The handler reads this array by position, with index 1 as the Guid and index 2
                // as the callback. Reordering the elements would break the casts in
                // GetUserConfigurationsCallback.
                object[] state = { serverKey, userID, callback };
                this._communicationService.RequestAsync(fenrobexRequest, serverKey.RootURL, GetUserConfigurationsCallback, state);
            }
        }

        /// <summary>
        /// Completion handler for GetUserConfigurationsAsync. It turns the transport status and
        /// record 0 of the response into the caller's three-argument callback.
        /// </summary>
        private void GetUserConfigurationsCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            object[] params_state = state as object[];
            Guid userID = (Guid)params_state[1];
            // The "as" cast yields null if the stored object is not this exact Action type. The
            // delegate types in the request method and here must therefore stay identical.
            var cbFun = params_state[2] as Action<ConfigurationParameterAndValueContainer, FENROBEX.CommonUI.Enums.WorkspaceState, string>;

            // Only a non-OK transport status gives FailedToLoad, with the translated
            // "Inf_Workspace_ResponseFailure" text.
            if (status == PQZStatus.OK)
            {
                // Stays null when record 0 is not an ObjectsResponseRecord or the user ID is
                // absent. The callback then still gets Loaded with an empty message, so callers
                // must handle a null container on Loaded.
                ConfigurationParameterAndValueContainer outConfigurations = null;
                ObjectsResponseRecord objectsResponseRcord = response.GetRecord(0) as ObjectsResponseRecord;
                if (objectsResponseRcord != null)
                    objectsResponseRcord.ObjectsAndConfigurations.TryGetValue(userID, out outConfigurations);
                cbFun(outConfigurations, FENROBEX.CommonUI.Enums.WorkspaceState.Loaded, string.Empty);
            }
            else
                cbFun(null, FENROBEX.CommonUI.Enums.WorkspaceState.FailedToLoad, TranslationManager.Instance.TranslateOrSetDefault("Inf_Workspace_ResponseFailure", "The response is empty"));
        }

        /// <summary>
        /// Same flow as GetUserConfigurationsAsync, but for one Groups object: it returns the same
        /// synchronous FailedToLoad cases and sends to the same root URL with the same state
        /// layout.
        /// </summary>
        public void GetGroupConfigurationsAsync(ServerCompositeKey serverKey, Guid groupID, Action<ConfigurationParameterAndValueContainer, FENROBEX.CommonUI.Enums.WorkspaceState, string> callback)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server == null)
                callback(null, FENROBEX.CommonUI.Enums.WorkspaceState.FailedToLoad, TranslationManager.Instance.TranslateOrSetDefault("Inf_Workspace_ServerDoesntExist", "Server doesn't exist"));
            else if (server.ConnectionState == ConnectionState.DISCONNECTED)
                callback(null, FENROBEX.CommonUI.Enums.WorkspaceState.FailedToLoad, TranslationManager.Instance.TranslateOrSetDefault("Inf_ConnectionState_FailedToConnect", "Failed to connect"));
            else
            {
                FENROBEXRequest fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                List<ConfigurationParameterBase> configurationParameterBases = new List<ConfigurationParameterBase>();
                // Group parameters requested: current user group, domain, group permissions,
                // server account and group signature.
                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.CurrentUserGroup, FENROBEXType.STRING));
                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.CurrentUserDomain, FENROBEXType.STRING));

                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.GroupPermissions, FENROBEXType.SINGLELINESTRING));
                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.ServerAccount, FENROBEXType.STRING));
                configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.GroupSignature, FENROBEXType.BINARY));

                // KeyAsKeys with groupID selects the single group. GetGroupConfigurationsCallback
                // reads ObjectsAndConfigurations with this same ID.
                ObjectsRequestRecord objectsRequestRecord = new ObjectsRequestRecord(groupID, ObjectType.Groups, ObjectFilterType.KeyAsKeys, null, configurationParameterBases);
                fenrobexRequest.AddRecord(objectsRequestRecord);

                // Same positional layout as the user request: index 1 is the ID and index 2 is the
                // callback, both read by the handler.
                object[] state = { serverKey, groupID, callback };
                this._communicationService.RequestAsync(fenrobexRequest, serverKey.RootURL, GetGroupConfigurationsCallback, state);
            }
        }

        /// <summary>
        /// Same rules as GetUserConfigurationsCallback. A missing record or missing group ID gives
        /// a null container with Loaded, and only a non-OK status gives FailedToLoad.
        /// </summary>
        private void GetGroupConfigurationsCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            object[] params_state = state as object[];
            Guid groupID = (Guid)params_state[1];
            var cbFun = params_state[2] as Action<ConfigurationParameterAndValueContainer, FENROBEX.CommonUI.Enums.WorkspaceState, string>;

            if (status == PQZStatus.OK)
            {
                ConfigurationParameterAndValueContainer outConfigurations = null;
                ObjectsResponseRecord objectsResponseRcord = response.GetRecord(0) as ObjectsResponseRecord;
                if (objectsResponseRcord != null)
                    objectsResponseRcord.ObjectsAndConfigurations.TryGetValue(groupID, out outConfigurations);
                cbFun(outConfigurations, FENROBEX.CommonUI.Enums.WorkspaceState.Loaded, string.Empty);
            }
            else
                cbFun(null, FENROBEX.CommonUI.Enums.WorkspaceState.FailedToLoad, TranslationManager.Instance.TranslateOrSetDefault("Inf_Workspace_ResponseFailure", "The response is empty"));
        }

        /// <summary>
        /// A null groupsIDs returns every group's name from server.GetGroups(). A list returns
        /// names only for the IDs that resolve, in list order. For example, IDs {A, B} where B is
        /// unknown give one name. An unknown server gives an empty list, never null.
        /// </summary>
        public IEnumerable<string> GetGroupsNames(ServerCompositeKey serverKey, List<Guid> groupsIDs = null)
        {
            List<string> retNames = new List<string>();
            Server server = _dataService.GetServer(serverKey);
            if (server != null)
            {
                if (groupsIDs == null)
                {
                    // Null entries in the server's group collection are skipped rather than
                    // failing on GetName.
                    foreach (Group group in server.GetGroups())
                    {
                        if (group != null)
                            retNames.Add(group.GetName());
                    }
                }
                else
                {
                    // Unknown IDs are skipped silently, so the result can be shorter than the
                    // input and cannot be matched to it by index.
                    foreach (Guid groupID in groupsIDs)
                    {
                        Group group = server.GetGroup(groupID);
                        if (group != null)
                            retNames.Add(group.GetName());
                    }
                }
            }
            return retNames;
        }

        /// <summary>
        /// Same contract as GetGroupsNames, for users. Null usersIDs lists all users, given IDs
        /// list only those that resolve, and an unknown server gives an empty list.
        /// </summary>
        public IEnumerable<string> GetUsersNames(ServerCompositeKey serverKey, List<Guid> usersIDs = null)
        {
            List<string> retNames = new List<string>();
            Server server = _dataService.GetServer(serverKey);
            if (server != null)
            {
                if (usersIDs == null)
                {
                    foreach (User user in server.GetUsers())
                    {
                        if (user != null)
                            retNames.Add(user.GetName());
                    }
                }
                else
                {
                    foreach (Guid userID in usersIDs)
                    {
                        User user = server.GetUser(userID);
                        if (user != null)
                            retNames.Add(user.GetName());
                    }
                }
            }
            return retNames;
        }

        /// <summary>
        /// Requires a key that resolves to a server, since the result comes straight from
        /// server.GetGroupID with the name as given.
        /// </summary>
        public Guid GetGroupID(ServerCompositeKey serverKey, string groupName)
        {
            Server server = _dataService.GetServer(serverKey);
            return server.GetGroupID(groupName);
        }

        /// <summary>
        /// Requires a key that resolves to a server. The name lookup is done by server.GetUserID.
        /// </summary>
        public Guid GetUserID(ServerCompositeKey serverKey, string userName)
        {
            Server server = _dataService.GetServer(serverKey);
            return server.GetUserID(userName);
        }

        /// <summary>
        /// Pure pass-through. IDataService builds and sends the request and invokes the callback
        /// with the result/status pair.
        /// </summary>
        public void AddUserAsync(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer userConfigs, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback)
        {
            _dataService.AddUserAsync(serverKey, userConfigs, callback);
        }

        /// <summary>
        /// Pure pass-through to IDataService.AddGroupAsync, with the same callback contract as
        /// AddUserAsync.
        /// </summary>
        public void AddGroupAsync(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer userConfigs, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback)
        {
            _dataService.AddGroupAsync(serverKey, userConfigs, callback);
        }

        /// <summary>
        /// Unlike the configuration reads above, an unknown server throws ArgumentException
        /// synchronously instead of reporting through the callback. The provider type picks the
        /// pair of parameters to fetch: InternalDB asks for RemoteAdUserName and RemoteADUsers, and
        /// ActiveDirectory asks for ADLookupDirectoryUser and ADLookupDirectoryUsers.
        /// </summary>
        public void GetUsersAccordingActiveDirecoryProviderTypeAsync(ServerCompositeKey serverKey, AuthenticationProviderType authenticationProvider, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback)
        {
            var server = _dataService.GetServer(serverKey);
            if (server == null)
                throw new ArgumentException("Server is not exist");

            var configurationFields = new List<ConfigurationParameterBase>();
            ConfigurationParameterBase internalAuthConfigParams = null, externalAuthConfigParams = null;
            if (authenticationProvider == AuthenticationProviderType.InternalDB)
            {
                // Parameter definitions come from the StandardConfigurationMapping singleton
                // instead of being built with an explicit FENROBEXType, as the methods above do.
                internalAuthConfigParams = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.RemoteAdUserName);
                externalAuthConfigParams = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.RemoteADUsers);
            }
            else if (authenticationProvider == AuthenticationProviderType.ActiveDirectory)
            {
                internalAuthConfigParams = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ADLookupDirectoryUser);
                externalAuthConfigParams = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ADLookupDirectoryUsers);
            }

            configurationFields.Add(internalAuthConfigParams);
            configurationFields.Add(externalAuthConfigParams);
            // Addressed by server.ID and sent to server.URL below, while the session ID still
            // comes from the root server.
            var getInstantConfigurationRecord = new GetInstantConfigurationRecord(server.ID, configurationFields);
            var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            fenrobexRequest.AddRecord(getInstantConfigurationRecord);
            // Only the callback is stored, at index 0, which is the index the handler reads.
            object[] state = { callback };
            _communicationService.RequestAsync(fenrobexRequest, server.URL, GetUsersAccordingauthenticationProviderCallback, state);
        }

        /// <summary>
        /// There are three outcomes for an OK transport status. An InstantConfigurationRecord with
        /// at least one configuration entry is returned with OK. An ErrorRecord's own status is
        /// passed through. Anything else, including an empty configuration, becomes Failure. A
        /// non-OK transport status is reported as Failure, not as the original status.
        /// </summary>
        private void GetUsersAccordingauthenticationProviderCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            var paramsState = state as object[];
            var cb = paramsState[0] as Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>>;
            if (status == PQZStatus.OK)
            {
                // Count > 0 is required, so a record with zero entries falls through to the
                // ErrorRecord test and then to Failure.
                if (response.GetRecord(0) is InstantConfigurationRecord hRecord && hRecord.Configuration != null && hRecord.Configuration.Count > 0)
                    cb(new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(hRecord.Configuration, PQZStatus.OK));
                else if (response.GetRecord(0) is ErrorRecord errorRecord)
                {
                    cb(new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, errorRecord.Status));
                }
                else
                    cb(new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Failure));
            }
            else
                cb(new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Failure));
        }

        /// <summary>
        /// Asks the server to run GET_USER_EXTERNAL_PQSCADA_GROUPS for the given credentials. The
        /// user name and password travel as STD_USER_NAME and STD_PASSWORD operation parameters. An
        /// unknown server throws ArgumentException before anything is sent.
        /// </summary>
        public void GetUserExternalPqscadaGroupsAsync(ServerCompositeKey serverKey, string userName, string password, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback)
        {
            var server = _dataService.GetServer(serverKey);
            if (server == null)
                throw new ArgumentException("Server is not exist");
            var operationParamContainer = new ConfigurationParameterAndValueContainer();
            operationParamContainer.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, userName);
            operationParamContainer.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, password);
            var operationRequestRecord = new OperationRequestRecord(server.ID, OperationType.GET_USER_EXTERNAL_PQSCADA_GROUPS, operationParamContainer);
            var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            fenrobexRequest.AddRecord(operationRequestRecord);
            object[] state = { callback };
            // Sent to server.URL with only the callback in state, index 0.
            _communicationService.RequestAsync(fenrobexRequest, server.URL, GetUserExternalPqscadaGroupsCallback, state);
        }

        private void GetUserExternalPqscadaGroupsCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            var paramsState = state as object[];
            var callBackFun = paramsState[0] as Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>>;

            // Both the response and the transport status go to ParseOperationResponse, which
            // produces the result/status pair in every case, so this handler adds no checks of its
            // own.
            var fenrobexResultStatus = FENROBEX.Client.Infrastructers.Utils.IfrastructuresUtils.ParseOperationResponse(response, status);
            callBackFun(fenrobexResultStatus);
        }

        /// <summary>
        /// Runs GET_GROUP_EXTERNAL_PQSCADA_USERS for one group name, passed as the
        /// PqscadaExternalGoupName parameter. It throws ArgumentException for an unknown server and
        /// parses the reply the same way as the user variant.
        /// </summary>
        public void GetGroupExternalPqscadaUsersAsync(ServerCompositeKey serverKey, string groupName, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback)
        {
            var server = _dataService.GetServer(serverKey);
            if (server == null)
                throw new ArgumentException("Server is not exist");
            var operationParamContainer = new ConfigurationParameterAndValueContainer();
            operationParamContainer.AddParamWithValue(StandardConfigurationEnum.PqscadaExternalGoupName, groupName);
            var operationRequestRecord = new OperationRequestRecord(server.ID, OperationType.GET_GROUP_EXTERNAL_PQSCADA_USERS, operationParamContainer);
            var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            fenrobexRequest.AddRecord(operationRequestRecord);
            object[] state = { callback };
            _communicationService.RequestAsync(fenrobexRequest, server.URL, GetGroupExternalPqscadaUsersCallback, state);
        }

        private void GetGroupExternalPqscadaUsersCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            var paramsState = state as object[];
            var callBackFun = paramsState[0] as Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>>;

            // Parsing is shared with GetUserExternalPqscadaGroupsCallback through
            // ParseOperationResponse.
            var fenrobexResultStatus = FENROBEX.Client.Infrastructers.Utils.IfrastructuresUtils.ParseOperationResponse(response, status);
            callBackFun(fenrobexResultStatus);
        }

        /// <summary>
        /// Mirror of GetUsersAccordingActiveDirecoryProviderTypeAsync for groups. InternalDB
        /// fetches RemoteAdUserName and RemoteADUserGroups, and ActiveDirectory fetches
        /// ADLookupDirectoryUser and ADLookupDirectoryGroups.
        /// </summary>
        public void GetGroupsAccordingActiveDirecoryProviderTypeAsync(ServerCompositeKey serverKey, AuthenticationProviderType authenticationProvider, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback)
        {
            var server = _dataService.GetServer(serverKey);
            if (server == null)
                throw new ArgumentException("Server is not exist");

            var configurationFields = new List<ConfigurationParameterBase>();
            ConfigurationParameterBase internalAuthConfigParams = null, externalAuthConfigParams = null;
            if (authenticationProvider == AuthenticationProviderType.InternalDB)
            {
                internalAuthConfigParams = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.RemoteAdUserName);
                externalAuthConfigParams = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.RemoteADUserGroups);
            }
            else if (authenticationProvider == AuthenticationProviderType.ActiveDirectory)
            {
                internalAuthConfigParams = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ADLookupDirectoryUser);
                externalAuthConfigParams = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ADLookupDirectoryGroups);
            }
            configurationFields.Add(internalAuthConfigParams);
            configurationFields.Add(externalAuthConfigParams);
            var getInstantConfigurationRecord = new GetInstantConfigurationRecord(server.ID, configurationFields);
            var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            fenrobexRequest.AddRecord(getInstantConfigurationRecord);
            object[] state = { callback };
            // Sent to server.URL like the user variant, with the callback alone at state index 0.
            _communicationService.RequestAsync(fenrobexRequest, server.URL, GetGroupsAccordingActiveDirecoryProviderTypeAsyncCallback, state);
        }

        /// <summary>
        /// Same three-way result as the users handler: a non-empty configuration gives OK, an
        /// ErrorRecord gives its status, and anything else or a non-OK transport status gives
        /// Failure.
        /// </summary>
        private void GetGroupsAccordingActiveDirecoryProviderTypeAsyncCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            var paramsState = state as object[];
            var cb = paramsState[0] as Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>>;
            if (status == PQZStatus.OK)
            {
                if (response.GetRecord(0) is InstantConfigurationRecord hRecord && hRecord.Configuration != null && hRecord.Configuration.Count > 0)
                    cb(new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(hRecord.Configuration, PQZStatus.OK));
                else if (response.GetRecord(0) is ErrorRecord errorRecord)
                {
                    cb(new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, errorRecord.Status));
                }
                else
                    cb(new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Failure));
            }
            else
                cb(new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Failure));
        }



        /// <summary>
        /// Synchronous. The result/status pair comes unchanged from IDataService.DeleteUser.
        /// </summary>
        public FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> DeleteUser(ServerCompositeKey key, Guid userID)
        {
            return _dataService.DeleteUser(key, userID);
        }

        /// <summary>
        /// Synchronous pass-through to IDataService.DeleteGroup.
        /// </summary>
        public FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> DeleteGroup(ServerCompositeKey key, Guid groupID)
        {
            return _dataService.DeleteGroup(key, groupID);
        }

        /// <summary>
        /// Synchronous. userConfigs holds the parameters to write, and IDataService performs the
        /// update and builds the returned pair.
        /// </summary>
        public FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> UpdateUser(ServerCompositeKey serverKey, Guid userID, ConfigurationParameterAndValueContainer userConfigs)
        {
            return _dataService.UpdateUser(serverKey, userID, userConfigs);
        }

        /// <summary>
        /// Synchronous pass-through to IDataService.UpdateGroup with the group's new parameters.
        /// </summary>
        public FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> UpdateGroup(ServerCompositeKey serverKey, Guid groupID, ConfigurationParameterAndValueContainer groupConfigs)
        {
            return _dataService.UpdateGroup(serverKey, groupID, groupConfigs);
        }

        /// <summary>
        /// Returns the component's virtual name. It returns null when the key has no server or
        /// TryGetComponent finds no component for the ID.
        /// </summary>
        public string GetComponentName(ServerCompositeKey serverKey, Guid componentID)
        {
            string retName = null;
            Server server = _dataService.GetServer(serverKey);
            if (server != null)
            {
                Component component = null;
                server.TryGetComponent(componentID, out component);
                if (component != null)
                    retName = component.GetVirtualName();
            }
            return retName;
        }

        /// <summary>
        /// Returns null for an unknown server or when reading the tags throws. Any exception is
        /// caught here, so callers see null in both cases and get no error detail.
        /// </summary>
        public IEnumerable<ConfigurationParameterBase> GetServerTags(ServerCompositeKey serverKey)
        {
            IEnumerable<ConfigurationParameterBase> retParams = null;
            try
            {
                Server server = _dataService.GetServer(serverKey);
                if (server != null)
                    retParams = server.Tags.GetTags();
            }
            catch (Exception)
            { }
            return retParams;
        }

        /// <summary>
        /// There is no server null check before .Tags. An unknown key raises an exception that the
        /// catch turns into a null result, the same as any failure inside GetTagValues.
        /// </summary>
        public IEnumerable<BaseValue> GetTagValues(ServerCompositeKey serverKey, ConfigurationParameterBase tag)
        {
            IEnumerable<BaseValue> retBaseValues = null;
            try
            {
                retBaseValues = _dataService.GetServer(serverKey).Tags.GetTagValues(tag);
            }
            catch (Exception)
            { }
            return retBaseValues;
        }

        /// <summary>
        /// The Server, possibly null, is handed to IDataService. Any exception, including one
        /// caused by an unknown key, is caught and nothing is reported back.
        /// </summary>
        public void InvokeUsersAndGroupsRefresh(ServerCompositeKey serverKey)
        {
            try
            {
                Server server = _dataService.GetServer(serverKey);
                _dataService.InvokeUsersAndGroupsRefresh(server);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Runs the refresh on a thread-pool task and returns at once. The task is not returned, so
        /// callers cannot await it or learn when the refresh ends, and errors are already swallowed
        /// inside InvokeUsersAndGroupsRefresh.
        /// </summary>
        public void BeginInvokeUsersAndGroupsRefresh(ServerCompositeKey serverKey)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() => { InvokeUsersAndGroupsRefresh(serverKey); });
        }

        /// <summary>
        /// Returns false for an unknown server. Otherwise the decision belongs to
        /// server.IsSessionUser.
        /// </summary>
        public bool IsSessionUser(ServerCompositeKey serverKey, string userName)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server == null)
                return false;
            return server.IsSessionUser(userName);
        }

        /// <summary>
        /// Awaitable read of server-level settings. An unknown server returns Server_Not_Available
        /// and a DISCONNECTED server returns Connecting_Waiting_For_Session_Connecting, both
        /// without sending anything. A non-OK transport status is forwarded unchanged, and record 0
        /// must be an InstantConfigurationRecord, otherwise the result is Failure. Unlike the
        /// callback handlers above, an empty configuration still counts as OK.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetServerConfigurationsAsync(ServerCompositeKey serverKey)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server == null)
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Server_Not_Available);
            if (server.ConnectionState == ConnectionState.DISCONNECTED)
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Connecting_Waiting_For_Session_Connecting);
            FENROBEXRequest fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            List<ConfigurationParameterBase> configurationParameterBases = new List<ConfigurationParameterBase>();

            // Requests RemoteAdUserName, Host, USI, Domain and Group as strings, and RealSignalID
            // as an integer.
            configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.RemoteAdUserName, FENROBEXType.STRING));
            configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.Host, FENROBEXType.STRING));
            configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.USI, FENROBEXType.STRING));
            configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.Domain, FENROBEXType.STRING));
            configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.Group, FENROBEXType.STRING));

            configurationParameterBases.Add(new StandardConfiguration(StandardConfigurationEnum.RealSignalID, FENROBEXType.INTEGER));

            var getInstantConfigurationRecord = new GetInstantConfigurationRecord(server.ID, configurationParameterBases);
            fenrobexRequest.AddRecord(getInstantConfigurationRecord);
            // Sent to server.RootServer.URL, the same root server whose session ID the request
            // carries.
            FENROBEXResultStatusPair<FENROBEXResponse> response = await _communicationService.RequestAsync(fenrobexRequest, server.RootServer.URL);
            if(response.ResponseStatus != PQZStatus.OK)
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, response.ResponseStatus);
            if (response.Response.GetRecord(0) is InstantConfigurationRecord hRecord)
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(hRecord.Configuration, PQZStatus.OK);
            return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Failure);
        }

        /// <summary>
        /// Returns false for an unknown server or empty stored credentials. Otherwise it decrypts
        /// the stored password with Encryption.DecryptWithTripleDES and compares it to oldPassword
        /// with string ==, which is ordinal and case-sensitive.
        /// </summary>
        public bool IsCurrentUserPassworValid(string oldPassword, ServerCompositeKey serverKey)
        {
            var server = _dataService.GetServer(serverKey);
            if (server == null)
                return false;
            if (server.Credentials.IsEmpty())
                return false;
            return Encryption.DecryptWithTripleDES(server.Credentials.Password) == oldPassword;
        }

        /// <summary>
        /// Same checks as IsCurrentUserPassworValid, applied to the stored user name. The
        /// comparison is ordinal, so "Admin" does not match a stored "admin".
        /// </summary>
        public bool IsCurrentUser(string userName, ServerCompositeKey serverKey)
        {
            var server = _dataService.GetServer(serverKey);
            if (server == null)
                return false;
            if (server.Credentials.IsEmpty())
                return false;
            return Encryption.DecryptWithTripleDES(server.Credentials.UserName) == userName;
        }

    }
}
