/*
 * Turns client-side server objects and settings into FENROBEX request messages, and turns the
 * answers back into connection states and configuration changes. The Build methods each create a
 * request with a new Guid and a session ID, add one or more typed records, and return it without
 * sending it. The parsing methods read error records and server status values and map them to
 * ConnectionState. The Update methods compare a server-held component, user or group with the
 * configuration that arrived in an ObjectsResponseRecord. They apply the difference to that object
 * and report each change with a DataUpdatedStatus.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.License.Enums;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.RecordsContainer;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.License;

namespace FENROBEX.Client.CoreModule
{
    /// <summary>
    /// Stateless helpers: each method works only on its arguments and on shared singletons such as
    /// StandardConfigurationMapping.Instance and FENROBEXClientGlobals, so it can be called in any
    /// order.
    /// </summary>
    static class DataServiceUtils
    {
        #region Building Service Call
        /// <summary>
        /// Builds one request holding three records for a server refresh, each added at an explicit
        /// index. The out map links each index to the kind of request stored there, so a response
        /// record carrying the same index can be handled correctly.
        /// </summary>
        internal static FENROBEXRequest BuildRefreshServerRequest(Server server, out Dictionary<int, RequestTypeEnum> fromIDtoRequestTypeEnumMap)
        {
            // The map is created before anything else so that it is always assigned, as an out
            // parameter must be.
            fromIDtoRequestTypeEnumMap = new Dictionary<int, RequestTypeEnum>();
            // The session comes from the root server, so a refresh of a nested server still runs
            // under the root session.
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            // The index starts at 0 and is incremented after each record, giving 0, 1 and 2 for
            // the three records below; each map key must match the index passed to
            // AddRecordWithIndex.
            int recordIndex = 0;

            // CfgTypeID is built directly as a STRING parameter, while the others are taken from
            // the standard mapping. This list is also reused below as the parameter set returned
            // for monitors.
            List<ConfigurationParameterBase> getInstantConfigurationParameters = new List<ConfigurationParameterBase>
            {
                new StandardConfiguration(StandardConfigurationEnum.CfgTypeID, FENROBEXType.STRING),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseName),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ProjectName),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SERVER_STATUS),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MasterScale),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.RemoteEMLLinkSupport),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DesignatedServer),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ServerCapabilities)
            };

            GetInstantConfigurationRecord serverInstantConfigurationRecord = new GetInstantConfigurationRecord(server.ID, getInstantConfigurationParameters);
            request.AddRecordWithIndex(serverInstantConfigurationRecord, recordIndex);

            // Index 0 is the server's own configuration.
            fromIDtoRequestTypeEnumMap.Add(recordIndex, RequestTypeEnum.GetServerConfiguration);
            recordIndex++;

            // The parameter set for sites depends on whether the running application type is
            // Client, so other application types may ask for a different set.
            List<ConfigurationParameterBase> parametersToReturn = GlobalConfigurations.GetComponentRefreshConfigurations(FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Client);
            // Requests every Site object of the server, filtered by type only; the filter values
            // argument is null.
            ObjectsRequestRecord filteredSitesRecord = new ObjectsRequestRecord(server.ID, ObjectType.Site, ObjectFilterType.TypeIDs, null, parametersToReturn);
            request.AddRecordWithIndex(filteredSitesRecord, recordIndex);
            fromIDtoRequestTypeEnumMap.Add(recordIndex, RequestTypeEnum.ObjectConfigurationRequest);
            recordIndex++;

            // Index 2 requests monitors and reuses the instant-configuration parameter list built
            // above instead of the component refresh set.
            ObjectsRequestRecord filteredMonitorsRecord = new ObjectsRequestRecord(server.ID, ObjectType.Monitor, ObjectFilterType.TypeIDs, null, getInstantConfigurationParameters);
            request.AddRecordWithIndex(filteredMonitorsRecord, recordIndex);
            fromIDtoRequestTypeEnumMap.Add(recordIndex, RequestTypeEnum.MonitorsRequest);
            recordIndex++;

            return request;
        }


        /// <summary>
        /// Builds a single AddRemoteServer operation that carries the remote server's URL, user
        /// name and password as STRING values.
        /// </summary>
        internal static FENROBEXRequest BuildAddRemoteServerRequest(Server server, Guid parentServerID, Guid sessionID, string url, string userName, string password)
        {
            ConfigurationParameterAndValueContainer operationParameters = new ConfigurationParameterAndValueContainer();

            StandardConfiguration serverURLParameter = new StandardConfiguration(StandardConfigurationEnum.ServerURL, FENROBEXType.STRING);
            FENROBEXValue<string> serverURLValue = new FENROBEXValue<string>(url, FENROBEXType.STRING);
            operationParameters.Add(serverURLParameter, serverURLValue);

            StandardConfiguration serverUserNameParameter = new StandardConfiguration(StandardConfigurationEnum.STD_USER_NAME, FENROBEXType.STRING);
            FENROBEXValue<string> serverUserNameValue = new FENROBEXValue<string>(userName, FENROBEXType.STRING);
            operationParameters.Add(serverUserNameParameter, serverUserNameValue);

            StandardConfiguration serverPasswordParameter = new StandardConfiguration(StandardConfigurationEnum.STD_PASSWORD, FENROBEXType.STRING);
            FENROBEXValue<string> serverPasswordValue = new FENROBEXValue<string>(password, FENROBEXType.STRING);
            operationParameters.Add(serverPasswordParameter, serverPasswordValue);

            // The operation is addressed to the parent server under which the remote server is
            // added, not to the server being added.
            OperationRequestRecord aserListRecord = new OperationRequestRecord(parentServerID, OperationType.AddRemoteServer, operationParameters);

            // Unlike the refresh request, the session ID here is passed in by the caller rather
            // than read from a root server.
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), sessionID);
            request.AddRecord(aserListRecord);

            return request;
        }

        /// <summary>
        /// Builds a request for a server that is being set up from settings. It asks for the same
        /// status and identity parameters as the refresh, without MasterScale.
        /// </summary>
        internal static FENROBEXRequest BuildInitialConfigurationServerRequest(ServerSettings newServerSettings)
        {
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), newServerSettings.SessionID);

            // ID is nullable, so reading Value throws InvalidOperationException when the settings
            // have no ID; the settings must hold an ID before this is called.
            GetInstantConfigurationRecord serverInstantConfigurationRecord = new GetInstantConfigurationRecord(newServerSettings.ID.Value, new List<ConfigurationParameterBase>
            {
                StandardConfigurationMapping.Instance.GetParameterBase( StandardConfigurationEnum.CfgTypeID),
                StandardConfigurationMapping.Instance.GetParameterBase( StandardConfigurationEnum.DataBaseName),
                StandardConfigurationMapping.Instance.GetParameterBase( StandardConfigurationEnum.ProjectName),
                StandardConfigurationMapping.Instance.GetParameterBase( StandardConfigurationEnum.STD_SERVER_STATUS),
                StandardConfigurationMapping.Instance.GetParameterBase( StandardConfigurationEnum.RemoteEMLLinkSupport),
                StandardConfigurationMapping.Instance.GetParameterBase( StandardConfigurationEnum.DesignatedServer),
                StandardConfigurationMapping.Instance.GetParameterBase( StandardConfigurationEnum.ServerCapabilities)
            });

            request.AddRecord(serverInstantConfigurationRecord);
            return request;
        }
        #endregion Building Service Call

        #region Parsing Service Response
        /// <summary>
        /// Maps an ErrorRecord status to a connection state. Four statuses have their own state and
        /// any other status becomes ServerConnectionFailure.
        /// </summary>
        internal static ConnectionState DefineServerErrorState(ErrorRecord errorRecord)
        {
            // When errorRecord is null this default value is returned unchanged, which is the
            // enum's zero value and not ServerConnectionFailure.
            ConnectionState serverState = default(ConnectionState);

            if(errorRecord !=null)
            {
                switch(errorRecord.Status)
                {
                    case PQZStatus.CannotFindServerServer:
                        serverState = ConnectionState.ServerCannotFindServer;
                        break;
                    case PQZStatus.OldClient:
                        serverState = ConnectionState.OldClient;
                        break;
                    case PQZStatus.NewClient:
                        serverState = ConnectionState.NewClient;
                        break;
                    case PQZStatus.AlreadyInitialized:
                        serverState = ConnectionState.ServerAlreadyInitialized;
                        break;
                    default:
                        serverState = ConnectionState.ServerConnectionFailure;
                        break;
                }
            }

            return serverState;
        }
        /// <summary>
        /// Reads STD_SERVER_STATUS from a server configuration and turns it into a connection
        /// state. Every failure, including a missing value, a failed conversion or an unknown
        /// status, ends as ServerConnectionFailure.
        /// </summary>
        internal static ConnectionState DefineConnectionState(ConfigurationParameterAndValueContainer serverConfiguration)
        {
            // Starting at the failure state means that only a recognised status can move the
            // result away from failure.
            ConnectionState connectionState = ConnectionState.ServerConnectionFailure;
            try
            {
                // The status is read as a one-byte UINT1 value and cast to ServerStatus, so the
                // requested parameter type must match the type stored in the container.
                ServerStatus serverState = (ServerStatus)serverConfiguration.GetConfigurationValue<byte>(
                    new FENROBEX.Data.Configurations.StandardConfiguration(StandardConfigurationEnum.STD_SERVER_STATUS, FENROBEXType.UINT1));

                switch (serverState)
                {
                    case ServerStatus.NotInitalized:
                        connectionState = ConnectionState.ServerIsNotInitalized;
                        break;
                    // A server that is still in the Inalizing state is treated like a failed
                    // connection, because it cannot be used yet.
                    case ServerStatus.Inalizing:
                        connectionState = ConnectionState.ServerConnectionFailure;
                        break;
                    case ServerStatus.Initalized:
                        connectionState = ConnectionState.ServerIsInitalized;
                        break;
                    case ServerStatus.Running:
                    // RunningWithErrors falls through to the same state as Running, whereas
                    // RunningWithAlarms has its own state.
                    case ServerStatus.RunningWithErrors:
                        connectionState = ConnectionState.ServerIsConnected;
                        break;
                    case ServerStatus.RunningWithAlarms:
                        connectionState = ConnectionState.ServerHasAlarms;
                        break;
                    default:
                        // This throw never leaves the method: the catch below turns it into
                        // ServerConnectionFailure.
                        throw new NotSupportedException(serverState.ToString());
                }
            }
            catch 
            {
                connectionState = ConnectionState.ServerConnectionFailure;
            }

            return connectionState;
        }

        /// <summary>
        /// Reads only the first record of a response. An InstantConfigurationRecord gives LoggedIn
        /// plus its configuration; any other record is handed to DefineServerErrorState, with null
        /// when it is not an ErrorRecord.
        /// </summary>
        internal static Tuple<ConnectionState, ConfigurationParameterAndValueContainer> GetConfigurationAndConnectionState(FENROBEXResponse response)
        {
            // If the response has no records, this initial state is returned together with the
            // empty container created below.
            ConnectionState connectionState = ConnectionState.ServerIsInitalized;

            // The container is never null, so callers can read from it even on the error path.
            ConfigurationParameterAndValueContainer parameters = new ConfigurationParameterAndValueContainer();
            List<FENROBEXRecordBase> serverListRes = response.GetRecords();

            if (serverListRes.Count > 0)
            {
                // The as cast returns null for any other record type, and that null selects the
                // error branch.
                InstantConfigurationRecord record = serverListRes[0] as InstantConfigurationRecord;
                if (record != null)
                {
                    // The session that asked is logged in: InitServerConfigurations goes on only in this state.
                    connectionState = ConnectionState.LoggedIn;
                    // The record's configuration is wrapped in a new container rather than
                    // returned directly.
                    parameters = new ConfigurationParameterAndValueContainer(record.Configuration);
                }
                else
                {
                    // If the first record is neither an InstantConfigurationRecord nor an
                    // ErrorRecord, null is passed and the default ConnectionState comes back.
                    connectionState = DefineServerErrorState(serverListRes[0] as ErrorRecord);
                }
            }

            return new Tuple<ConnectionState, ConfigurationParameterAndValueContainer>(connectionState, parameters);
        }

        /// <summary>
        /// Brings one component's configuration in line with what arrived for it and records every
        /// change. For example, with current parameters {A, B} and arrived {B, C}, A is removed, C
        /// is added and B is compared by value in FillComponentUpdatedProperties.
        /// </summary>
        internal static void UpdateComponentConfiguration(Server server,
            List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>> componentsToUpdate, ObjectsResponseRecord ObjectRes, Guid componentID)
        {
            // The indexer expects componentID to be a key of the response's
            // ObjectsAndConfigurations.
            ConfigurationParameterAndValueContainer newConfigs = ObjectRes.ObjectsAndConfigurations[componentID];
            Component component = server.GetDirectComponent(componentID);

            IEnumerable<ConfigurationParameterBase> updatedConfigurationParameters = component.GetAllConfigurationParameters();
            List<ConfigurationParameterBase> arrivedConfigurationParameters = newConfigs.GetAllConfigurationsParameter();

            // Intersect and Except are deferred LINQ set operations that use the parameters'
            // Equals and GetHashCode and drop duplicates. They are evaluated each time they are
            // enumerated: in the loops below and again inside the Fill method.
            IEnumerable<ConfigurationParameterBase> existingParameterIntersection = arrivedConfigurationParameters.Intersect(updatedConfigurationParameters);
            IEnumerable<ConfigurationParameterBase> parametersToRemove = updatedConfigurationParameters.Except(existingParameterIntersection);
            IEnumerable<ConfigurationParameterBase> parametersToAdd = arrivedConfigurationParameters.Except(existingParameterIntersection);

            List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> changedConfigurations = new List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>();

            foreach (ConfigurationParameterBase configurationParameter in parametersToRemove)
            {
                component.RemoveConfiguration(configurationParameter);
                // A removal is reported with a parameter that has no value and status OK, because
                // only the parameter identity is left to report.
                changedConfigurations.Add(new Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>(new ConfigurationParameterAndValue(configurationParameter, PQZStatus.OK), DataUpdatedStatus.RemovedConfigurationValue));
            }
            foreach (ConfigurationParameterBase configurationParameter in parametersToAdd)
            {
                // The arrived value object is stored in the component and is also the value
                // reported in the change list.
                component.SetConfiguration(newConfigs.GetConfigurationValue(configurationParameter));
                changedConfigurations.Add(new Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>(newConfigs.GetConfigurationValue(configurationParameter), DataUpdatedStatus.NewConfigurationValue));
            }

            // Only parameters present on both sides reach the value comparison; added and removed
            // parameters were handled above.
            FillComponentUpdatedProperties(newConfigs, component, existingParameterIntersection, changedConfigurations);

            // A component is listed only if something changed, so an unchanged component adds no
            // entry to componentsToUpdate.
            if (changedConfigurations.Count > 0)
            {
                componentsToUpdate.Add(new
                    Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>(componentID, changedConfigurations));
            }
        }

        /// <summary>
        /// Does the same add, remove and compare steps as UpdateComponentConfiguration, but for a
        /// user fetched with server.GetUser.
        /// </summary>
        internal static void UpdateUserConfiguration(
            Server server,
            List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>> usersToUpdate,
            ObjectsResponseRecord ObjectRes, Guid userID)
        {
            ConfigurationParameterAndValueContainer newConfigs = ObjectRes.ObjectsAndConfigurations[userID];
            User user = server.GetUser(userID);
            IEnumerable<ConfigurationParameterBase> updatedConfigurationParameters = user.GetAllConfigurationParameters();
            // Parameters reported by the server for the user; those not already on the user become
            // additions.
            List<ConfigurationParameterBase> arivedConfigurationParameters = newConfigs.GetAllConfigurationsParameter(); 

            IEnumerable<ConfigurationParameterBase> existingParameterIntersection = arivedConfigurationParameters.Intersect(updatedConfigurationParameters);
            IEnumerable<ConfigurationParameterBase> parametersToRemove = updatedConfigurationParameters.Except(existingParameterIntersection);
            IEnumerable<ConfigurationParameterBase> parametersToAdd =  arivedConfigurationParameters.Except(existingParameterIntersection);

            List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> changedConfigurations = new List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>();

            foreach (ConfigurationParameterBase configurationParameter in parametersToRemove)
            {
                user.RemoveConfiguration(configurationParameter);
                // A removed user parameter is reported without a value and with status OK.
                changedConfigurations.Add(new Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>(new ConfigurationParameterAndValue(configurationParameter, PQZStatus.OK), DataUpdatedStatus.RemovedConfigurationValue));
            }
            foreach(ConfigurationParameterBase configurationParameter in parametersToAdd)
            {
                user.SetConfiguration(newConfigs.GetConfigurationValue(configurationParameter));
                changedConfigurations.Add(new Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>(newConfigs.GetConfigurationValue(configurationParameter), DataUpdatedStatus.NewConfigurationValue));
            }

            // FillUserUpdatedProperties compares the values of the shared parameters directly,
            // without the null cases that the component version handles.
            FillUserUpdatedProperties(newConfigs, user, existingParameterIntersection, changedConfigurations);

            // The user is added to usersToUpdate only when at least one change was recorded.
            if (changedConfigurations.Count > 0)
            {
                usersToUpdate.Add(new
                        Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>(userID, changedConfigurations));
            }
        }


        /// <summary>
        /// Does the same add, remove and compare steps as UpdateComponentConfiguration, but for a
        /// group fetched with server.GetGroup.
        /// </summary>
        internal static void UpdateGroupConfiguration(
             Server server,
             List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>> groupsToUpdate,
             ObjectsResponseRecord ObjectRes, Guid groupID)
        {
            ConfigurationParameterAndValueContainer newConfigs = ObjectRes.ObjectsAndConfigurations[groupID];
            Group group = server.GetGroup(groupID);
            IEnumerable<ConfigurationParameterBase> updatedConfigurationParameters = group.GetAllConfigurationParameters();
            List<ConfigurationParameterBase> arivedConfigurationParameters = newConfigs.GetAllConfigurationsParameter();

            // Intersection of arrived and current group parameters, re-evaluated lazily on each
            // enumeration.
            IEnumerable<ConfigurationParameterBase> existingParameterIntersection = arivedConfigurationParameters.Intersect(updatedConfigurationParameters);
            IEnumerable<ConfigurationParameterBase> parametersToRemove = updatedConfigurationParameters.Except(existingParameterIntersection);
            IEnumerable<ConfigurationParameterBase> parametersToAdd = arivedConfigurationParameters.Except(existingParameterIntersection);

            List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> changedConfigurations = new List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>();

            foreach (ConfigurationParameterBase configurationParameter in parametersToRemove)
            {
                group.RemoveConfiguration(configurationParameter);
                changedConfigurations.Add(new Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>(new ConfigurationParameterAndValue(configurationParameter, PQZStatus.OK), DataUpdatedStatus.RemovedConfigurationValue));
            }
            foreach (ConfigurationParameterBase configurationParameter in parametersToAdd)
            {
                group.SetConfiguration(newConfigs.GetConfigurationValue(configurationParameter));
                changedConfigurations.Add(new Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>(newConfigs.GetConfigurationValue(configurationParameter), DataUpdatedStatus.NewConfigurationValue));
            }

            // The group comparison checks the parameter-and-value wrappers for null but not their
            // inner values.
            FillGroupUpdatedProperties(newConfigs, group, existingParameterIntersection, changedConfigurations);

            // The group is listed only when at least one of its parameters was added, removed or
            // changed.
            if (changedConfigurations.Count > 0)
            {
                groupsToUpdate.Add(new
                        Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>(groupID, changedConfigurations));
            }
        }
        /// <summary>
        /// Builds one instant-configuration request for the server's license, version, locked
        /// tools, demo settings and time zone.
        /// </summary>
        internal static FENROBEXRequest BuildGetLicenseRequest(Guid serverID, Guid sessionID)
        {
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), sessionID);

            GetInstantConfigurationRecord serverInstantConfigurationRecord = new GetInstantConfigurationRecord(serverID, new List<ConfigurationParameterBase>
            {
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.License),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Version),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LockedTools),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DemoServerType),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DemoTimeLimitation),
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TimeZone)
            });

            request.AddRecord(serverInstantConfigurationRecord);
            return request;
        }

        /// <summary>
        /// Builds one request with two records, users first and then groups. Neither record names
        /// an object, since the object ID is null, and each asks for its own parameter list.
        /// </summary>
        internal static FENROBEXRequest BuildGetUsersAndGroupsRequest(Guid sessionID)
        {
            List<ConfigurationParameterBase> userParameters = new List<ConfigurationParameterBase>();
            userParameters.Add(new StandardConfiguration(StandardConfigurationEnum.UserLoginName, FENROBEXType.STRING));
            // DataBaseName is requested with the FENROBEXGuid type here, while the server requests
            // above take it from the standard mapping.
            userParameters.Add(new StandardConfiguration(StandardConfigurationEnum.DataBaseName, FENROBEXType.FENROBEXGuid));
            userParameters.Add(new StandardConfiguration(StandardConfigurationEnum.UserGroupIDs, FENROBEXType.FENROBEXGuid));
            ObjectsRequestRecord usersRecord = new ObjectsRequestRecord(null, ObjectType.Users, ObjectFilterType.TypeIDs, null, userParameters);

            List<ConfigurationParameterBase> groupParameters = new List<ConfigurationParameterBase>();
            groupParameters.Add(new StandardConfiguration(StandardConfigurationEnum.STD_GROUP_NAME, FENROBEXType.STRING));
            groupParameters.Add(new StandardConfiguration(StandardConfigurationEnum.GroupUserIDs, FENROBEXType.FENROBEXGuid));
            // Group records return the group name and the IDs of member users, matching the
            // UserGroupIDs asked for on users.
            ObjectsRequestRecord groupsRecord = new ObjectsRequestRecord(null, ObjectType.Groups, ObjectFilterType.TypeIDs, null, groupParameters);

            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), sessionID);
            // Users are added before groups, so the response records are expected in that order
            // when the request records are added without an index.
            request.AddRecord(usersRecord);
            request.AddRecord(groupsRecord);
            return request;
        }

        #endregion Parsing Service Response

        #region private methods

        /// <summary>
        /// Compares current and arrived values for each shared parameter. Both present and
        /// different, or only the arrived value present, counts as an update. A current value with
        /// no arrived value is replaced by a NoValue of the parameter's type, and an equal pair or
        /// two missing values are skipped.
        /// </summary>
        private static void FillComponentUpdatedProperties(
             ConfigurationParameterAndValueContainer containerOfArrivedParams,
             Component compToUpdate,
             IEnumerable<ConfigurationParameterBase> configParamsToUpdate,
             List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> changedConfigurations)
        {
            foreach (ConfigurationParameterBase configParam in configParamsToUpdate)
            {
                ConfigurationParameterAndValue currentValueInContainer = compToUpdate.GetConfigurationValue(configParam);
                ConfigurationParameterAndValue arivedConfigValue = containerOfArrivedParams.GetConfigurationValue(configParam);

                bool isUpdated = false;
                // A wrapper that exists but holds a null value counts as missing, on both sides.
                if (currentValueInContainer != null && currentValueInContainer.ConfigurationValue != null)
                {
                    if (arivedConfigValue != null && arivedConfigValue.ConfigurationValue != null)
                    {
                        // Equality is decided by the value's own Equals, so two distinct objects
                        // with equal content are not reported.
                        if (!currentValueInContainer.ConfigurationValue.Equals(arivedConfigValue.ConfigurationValue))
                        {
                            isUpdated = true;
                        }
                    }
                    else
                    {
                        // When the arrived value is missing, NoValue typed with the parameter's
                        // type clears the component's value while keeping the parameter present.
                        arivedConfigValue = new ConfigurationParameterAndValue(
                                configParam,
                                new NoValue(configParam.ParameterType),
                                PQZStatus.OK);

                        isUpdated = true;
                    }
                }
                else
                {
                    // The current value is missing and a value arrived, so it is stored as an
                    // update rather than as a new parameter.
                    if (arivedConfigValue != null && arivedConfigValue.ConfigurationValue != null)
                    {
                        isUpdated = true;
                    }
                }

                if (isUpdated)
                {
                    // The stored object and the reported object are the same instance.
                    compToUpdate.SetConfiguration(arivedConfigValue);
                    changedConfigurations.Add(new Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>(arivedConfigValue, DataUpdatedStatus.UpdatedConfigurationValue));
                }
            }
        }

        /// <summary>
        /// Unlike the component and group versions, this compares the two values directly, so both
        /// lookups must return a wrapper with a non-null value for every shared parameter.
        /// </summary>
        private static void FillUserUpdatedProperties(
            ConfigurationParameterAndValueContainer containerOfArrivedParams,
            User userToUpdate,
            IEnumerable<ConfigurationParameterBase> configParamsToUpdate,
            List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> changedConfigurations)
        {
            foreach (ConfigurationParameterBase configParam in configParamsToUpdate)
            {
                ConfigurationParameterAndValue currentValueInContainer = userToUpdate.GetConfigurationValue(configParam);
                ConfigurationParameterAndValue arivedConfigValue = containerOfArrivedParams.GetConfigurationValue(configParam);

                if (!currentValueInContainer.ConfigurationValue.Equals(arivedConfigValue.ConfigurationValue))
                {
                    // The arrived value is looked up again from the container, both for storing
                    // and for the change list.
                    userToUpdate.SetConfiguration(containerOfArrivedParams.GetConfigurationValue(configParam));
                    changedConfigurations.Add(new Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>(containerOfArrivedParams.GetConfigurationValue(configParam), DataUpdatedStatus.UpdatedConfigurationValue));
                }
            }
        }

        /// <summary>
        /// Follows the same decision table as FillComponentUpdatedProperties, but null is checked
        /// only on the parameter-and-value wrappers, so a present wrapper must carry a non-null
        /// ConfigurationValue for Equals to be called.
        /// </summary>
        private static void FillGroupUpdatedProperties(
            ConfigurationParameterAndValueContainer containerOfArrivedParams, 
            Group groupToUpdate, 
            IEnumerable<ConfigurationParameterBase> configParamsToUpdate, 
            List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>> changedConfigurations)
        {
            foreach (ConfigurationParameterBase configParam in configParamsToUpdate)
            {
                ConfigurationParameterAndValue currentValueInContainer = groupToUpdate.GetConfigurationValue(configParam);
                ConfigurationParameterAndValue arivedConfigValue = containerOfArrivedParams.GetConfigurationValue(configParam);

                bool isUpdated = false;
                if (currentValueInContainer != null)
                {
                    if (arivedConfigValue != null)
                    {
                        if (!currentValueInContainer.ConfigurationValue.Equals(arivedConfigValue.ConfigurationValue))
                        {
                            isUpdated = true;
                        }
                    }
                    else
                    {
                        // A missing arrived wrapper becomes NoValue of the parameter's type and is
                        // treated as an update.
                        arivedConfigValue = new ConfigurationParameterAndValue(
                                configParam,
                                new NoValue(configParam.ParameterType),
                                PQZStatus.OK);

                        isUpdated = true;
                    }
                }
                else
                {
                    // A parameter with no current wrapper is updated whenever any arrived wrapper
                    // exists.
                    if (arivedConfigValue != null)
                    {
                        isUpdated = true;
                    }
                }

                if (isUpdated)
                {
                    groupToUpdate.SetConfiguration(arivedConfigValue);
                    changedConfigurations.Add(new Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>(arivedConfigValue, DataUpdatedStatus.UpdatedConfigurationValue));
                }
            }
        }
        /// <summary>
        /// Returns the parameters that exist in both containers with different values, each copied
        /// with status OK. Parameters found only in the new container are skipped. For example, old
        /// {X=1, Y=2} and new {X=1, Y=3, Z=4} give {Y=3}.
        /// </summary>
        internal static ConfigurationParameterAndValueContainer GetUpdatedParameters(ConfigurationParameterAndValueContainer newPArameters, ConfigurationParameterAndValueContainer oldParameters)
        {
            ConfigurationParameterAndValueContainer updatedConfigurationParameters = new ConfigurationParameterAndValueContainer();
            // With no old parameters there is nothing to compare against, so the result is empty
            // rather than a copy of the new parameters.
            if (oldParameters == null)
            {
                return updatedConfigurationParameters;
            }
            ConfigurationParameterAndValue cpav;
            foreach (ConfigurationParameterAndValue newParameter in newPArameters)
            {
                if (oldParameters.TryGetValue(newParameter.ConfigurationParameter, out cpav))
                {
                    // The new value's Equals decides whether it differs from the old one.
                    if (!newParameter.ConfigurationValue.Equals(cpav.ConfigurationValue))
                    {
                        updatedConfigurationParameters.Add(new ConfigurationParameterAndValue(newParameter.ConfigurationParameter, newParameter.ConfigurationValue, PQZStatus.OK));
                    }
                }
            }

            return updatedConfigurationParameters;
        }

  
        /// <summary>
        /// Builds a GetUserAuthorizedOperations operation whose parameters have no values and only
        /// name the columns to return. InspReportAuthorized is added only for servers newer than
        /// the version compared below.
        /// </summary>
        internal static FENROBEXRequest BuildGetUserAuthorizedOperationRequest( Guid serverID, Guid sessionID, Version serverVersion)
        {
            ConfigurationParameterAndValueContainer operationParameters = new ConfigurationParameterAndValueContainer();
            // Each parameter is added with status OK and no value, so the server receives only the
            // list of fields it should fill.
            operationParameters.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ID), PQZStatus.OK));
            operationParameters.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_USER_NAME), PQZStatus.OK));
            operationParameters.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OperationName), PQZStatus.OK));
            operationParameters.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ObjectName), PQZStatus.OK));
            operationParameters.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ParamSetName), PQZStatus.OK));
            operationParameters.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ParameterValue), PQZStatus.OK));
            operationParameters.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ObjectType_Op), PQZStatus.OK));

            if (serverVersion > new Version(1, 0, 4, 29))
            {
                operationParameters.Add(new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.InspReportAuthorized), PQZStatus.OK));
            }

            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), sessionID);
            // The operation is addressed to the given server ID under the given session.
            OperationRequestRecord operation = new OperationRequestRecord(serverID, OperationType.GetUserAuthorizedOperations, operationParameters);
            request.AddRecord(operation);
            return request;
        }



        #endregion private methods

        /// <summary>
        /// Checks whether the license has been changed.
        /// </summary>
        internal static bool IsLicenseChanged(FENROBEXServerLicense newLicense, FENROBEXServerLicense oldLicense)
        {
            // Two missing licenses count as unchanged.
            if (oldLicense == null && newLicense == null)
            {
                return false;
            }

            // Exactly one missing license counts as a change; otherwise the license's own Equals
            // decides.
            return oldLicense == null || newLicense == null || !oldLicense.Equals(newLicense);
        }
    }
}
