/*
 * Answers object queries for the request manager by turning user, group, task and stored-chunk
 * data into response records. The user and group lookups both check for a server data layer and an
 * administrator session, then fill a dictionary from object ID to a container holding one
 * parameter/value pair for each requested additional configuration. Task configurations are built
 * locally when the target is the running server, or else the same request is forwarded to the
 * matching remote server and its first record is returned. Chunk data for a physical component is
 * read over a time window that is shifted by a configured offset and shifted back, while a remote
 * component gets the request forwarded with the window unchanged. Most failures inside these
 * methods are turned into a status on the returned record rather than thrown.
 */
using Common.Logging;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Binary.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Tasks;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Service;
using FENROBEX.Server.Common.Tasks;
using FENROBEX.Common;                       
using System.Text.RegularExpressions;
using FENROBEX.Data.RecordsContainer;

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    /// <summary>
    /// data manager
    /// </summary>
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        /// <summary>
        /// Builds an objects response for users: all users when objectGuid is null, or the single
        /// user it names, with the requested parameters filled per user. filterConfigurations is
        /// accepted but not read here.
        /// </summary>
        private FENROBEXRecordBase GetUsers(ObjectType objectType, ObjectFilterType filterType, ConfigurationParameterAndValueContainer filterConfigurations, List<ConfigurationParameterBase> aditionalConfigurations, Guid? objectGuid, Guid sessionID)
        {
            // Without a server data layer no user data can be read, so a server-does-not-exist
            // record is returned at once.
            if (SolsaVelsManager.Instance.ServerDAL == null)
            {
                return CreateServerDoesNotExistRecord(objectGuid);
            }
            else
            {
                // This admin check runs before the try block, so unlike the steps below, an
                // exception thrown here is not turned into a status record.
                if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                {
                    return new ErrorRecord(objectGuid, PQZStatus.Sec_Denied);
                }
                FENROBEXRecordBase response = null;
                try
                {
                    List<Security.Data.Users.User> users = null;
                    // The full list comes from the security manager, and the session's own user is
                    // appended if it is not already in it. This way the caller always sees itself,
                    // even when the list call leaves it out.
                    if (objectGuid == null)
                    {
                        users = FENROBEXSecurityManager.Instance.GetUsers(true, true, false);
                        Security.Data.Users.User sessionUser;
                        if (FENROBEXSecurityManager.Instance.TryGetUserFromSessionID(sessionID, out sessionUser))
                        {
                            bool sessionUserAdded = false;
                            foreach (Security.Data.Users.User user in users)
                            {
                                // Names are compared after ToLower, so "Admin" and "admin" count
                                // as the same user and the session user is not added twice.
                                if (sessionUser.Credentials.UserName.ToLower() == user.Credentials.UserName.ToLower())
                                {
                                    sessionUserAdded = true;
                                    break;
                                }
                            }
                            // The session user is only appended once, after the whole list has
                            // been scanned without a name match.
                            if (!sessionUserAdded)
                            {
                                users.Add(sessionUser);
                            }
                        }
                    }
                    else
                    {
                        users = new List<Security.Data.Users.User>();
                        // A master-admin ID is not looked up as a normal user; the user bound to
                        // the session is returned in its place. If the session has no user, the
                        // list stays empty.
                        if (FENROBEXSecurityManager.Instance.IsMasterAdmin(objectGuid.Value))
                        {
                            Security.Data.Users.User sessionUser;
                            if (FENROBEXSecurityManager.Instance.TryGetUserFromSessionID(sessionID, out sessionUser))
                            {
                                users.Add(sessionUser);
                            }
                        }
                        else
                        {
                            // An unknown ID leaves the list empty, which still yields an OK
                            // response with no entries.
                            Security.Data.Users.User user = FENROBEXSecurityManager.Instance.GetUser(objectGuid.Value, true, true, false);
                            if (user != null)
                            {
                                users.Add(user);
                            }
                        }
                    }

                    // Keyed by user ID. Dictionary.Add throws on a duplicate key, so two users
                    // sharing an ID end in the catch block and an UnknownPrivateStatus response.
                    Dictionary<Guid, ConfigurationParameterAndValueContainer> objectInformations = new Dictionary<Guid, ConfigurationParameterAndValueContainer>(users.Count);
                    // When no additional configurations are requested, the dictionary stays empty,
                    // so the OK response lists no users at all, not users with empty containers.
                    if (aditionalConfigurations != null)
                    {
                        foreach (Security.Data.Users.User user in users)
                        {
                            ConfigurationParameterAndValueContainer configs = new ConfigurationParameterAndValueContainer();
                            foreach (ConfigurationParameterBase config in aditionalConfigurations)
                            {
                                ConfigurationParameterAndValue newConfigAndValue = null;
                                // Only StandardConfiguration parameters can be answered; any other
                                // parameter type reaches the throw below, and the catch turns the
                                // whole request into an error response.
                                StandardConfiguration standardConfiguration = config as StandardConfiguration;
                                if (standardConfiguration != null)
                                {
                                    switch (standardConfiguration.ParameterEnum)
                                    {
                                        case StandardConfigurationEnum.STD_USER_NAME:
                                            {
                                                // The stored user name is returned exactly as held,
                                                // without the lower-casing used for the comparison
                                                // above.
                                                FENROBEXValue<string> userNameValue = new FENROBEXValue<string>(user.Credentials.UserName, FENROBEXType.STRING);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, userNameValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.STD_AUTHENTICATION_PROVIDER_TYPE:
                                            {
                                                // The provider type is resolved from the user name
                                                // and sent as the enum's name string, not its
                                                // numeric value.
                                                AuthenticationProviderType authType = FENROBEXSecurityManager.Instance.GetUserGroupAuthenticationProviderType(user.Credentials.UserName);
                                                FENROBEXValue<string> authProviderValue = new FENROBEXValue<string>(authType.ToString(), FENROBEXType.STRING);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, authProviderValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.IsAdmin:
                                            {
                                                FENROBEXValue<bool> isAdminValue = new FENROBEXValue<bool>(user.Permissions.IsAdmin, FENROBEXType.BOOL);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, isAdminValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.IsDevice:
                                            {
                                                FENROBEXValue<bool> isDeviceValue = new FENROBEXValue<bool>(user.Permissions.IsDevice, FENROBEXType.BOOL);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, isDeviceValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.IsMasterAdmin:
                                            {
                                                // Master-admin status is decided by the user's ID
                                                // through the security manager, not by a flag on the
                                                // user object.
                                                FENROBEXValue<bool> isAdminValue = new FENROBEXValue<bool>(FENROBEXSecurityManager.Instance.IsMasterAdmin(user.ID), FENROBEXType.BOOL);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, isAdminValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.Groups:
                                            {
                                                // Group IDs are sent as strings in a VSTRING list. A
                                                // user with null Groups gets an empty list, not a
                                                // missing value.
                                                ListValuesContainer<string> groupList = new ListValuesContainer<string>();
                                                if (user.Groups != null)
                                                {
                                                    foreach (Security.Data.Groups.Group group in user.Groups)
                                                    {
                                                        groupList.Add(group.ID.ToString());
                                                    }
                                                }
                                                FENROBEXValue < ListValuesContainer<string>> groupsValue = new FENROBEXValue<ListValuesContainer<string>>(groupList, FENROBEXType.VSTRING);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, groupsValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.ADDGroups:
                                            {
                                                // Active Directory groups are fetched live using the
                                                // user's stored user name and password, so this case
                                                // depends on that lookup succeeding; a thrown
                                                // exception fails the whole response.
                                                FENROBEXValue<ListValuesContainer<string>> groupsValue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(FENROBEXSecurityManager.Instance.GetUserActiveDirectoryGroups(user.Credentials.UserName, user.Credentials.Password)), FENROBEXType.VSTRING);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, groupsValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.STD_PERMISSIONS:
                                            {
                                                // The permission set is sent as a single XML string
                                                // produced by the permissions object.
                                                FENROBEXValue<string> permissionsValue = new FENROBEXValue<string>(user.Permissions.GetXMLString(), FENROBEXType.STRING);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, permissionsValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.EMail:
                                            {
                                                string email = string.Empty;
                                                // The source of the address depends on the user:
                                                // Active Directory users are looked up in the
                                                // directory, the master admin gets the configured
                                                // master-admin address, and every other user gets
                                                // the Mail property.
                                                if (FENROBEXSecurityManager.Instance.GetUserGroupAuthenticationProviderType(user.Credentials.UserName) == AuthenticationProviderType.ActiveDirectory)
                                                {
                                                    email = FENROBEXSecurityManager.Instance.GetUserActiveDirectoryUserEmail(user);
                                                }
                                                else
                                                {
                                                    if (FENROBEXSecurityManager.Instance.IsMasterAdmin(user.ID))
                                                    {
                                                        email = FENROBEXSecurityManager.Instance.GetMasterAdminMail();
                                                    }
                                                    else
                                                    {
                                                        email = user.Mail;
                                                    }
                                                }

                                                BaseValue emailValue = null;
                                                // A null or empty address is sent as a typed NoValue
                                                // of STRING rather than as an empty string, so the
                                                // client can tell "no address" from a real value.
                                                if (!string.IsNullOrEmpty(email))
                                                {
                                                    emailValue = new FENROBEXValue<string>(email, FENROBEXType.STRING);
                                                }
                                                else
                                                {
                                                    emailValue = new NoValue(FENROBEXType.STRING);
                                                }

                                                newConfigAndValue = new ConfigurationParameterAndValue(config, emailValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.Priority:
                                            {
                                                // Priority is sent as a 4-byte integer (INT4).
                                                FENROBEXValue<int> isAdminValue = new FENROBEXValue<int>(user.Priority, FENROBEXType.INT4);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, isAdminValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        default:
                                            {
                                                // Any standard parameter without a case here throws;
                                                // the catch below then replaces the whole response,
                                                // so one unsupported parameter loses the values for
                                                // all users.
                                                throw new NotSupportedException("Not supported standart parameter" + standardConfiguration.ParameterEnum.ToString());
                                            }
                                    }
                                }
                                else
                                {
                                    throw new NotSupportedException("Not supported parameter" + config.ToString());
                                }
                                // Each case above assigns a value or throws, so in practice every
                                // requested parameter adds one entry, in the order the parameters
                                // were requested.
                                if (newConfigAndValue != null)
                                {
                                    configs.Add(newConfigAndValue);
                                }
                            }
                            // Each user gets its own container, even when it ends up empty because
                            // the request held an empty parameter list.
                            objectInformations.Add(user.ID, configs);
                        }
                    }
                    // The response carries the caller's objectGuid, which is null for a list of
                    // all users, along with the object and filter types.
                    response = new ObjectsResponseRecord(objectGuid, objectType, filterType, objectInformations);
                    ((ObjectsResponseRecord)response).Status = PQZStatus.OK;
                }
                catch (Exception)
                {
                    // On any failure the response keeps the same identifiers but carries no
                    // dictionary and the UnknownPrivateStatus status, and the exception itself is
                    // dropped.
                    response = new ObjectsResponseRecord(objectGuid, objectType, filterType, null, PQZStatus.UnknownPrivateStatus);
                }
                return response;
            }
        }

        /// <summary>
        /// Same shape as GetUsers but for groups: all groups when objectGuid is null, otherwise the
        /// single group it names. filterConfigurations is not read.
        /// </summary>
        private FENROBEXRecordBase GetGroups(ObjectType objectType, ObjectFilterType filterType, ConfigurationParameterAndValueContainer filterConfigurations, List<ConfigurationParameterBase> aditionalConfigurations, Guid? objectGuid, Guid sessionID)
        {
            if (SolsaVelsManager.Instance.ServerDAL == null)
            {
                return CreateServerDoesNotExistRecord(objectGuid);
            }
            else
            {
                // Here the admin check sits inside the try, so an exception from it yields
                // UnknownPrivateStatus instead of escaping.
                FENROBEXRecordBase response = null;
                try
                {
                    if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                    {
                        // A non-admin session gets a Sec_Denied error record rather than an
                        // objects response.
                        return new ErrorRecord(objectGuid, PQZStatus.Sec_Denied);
                    }

                    List<Security.Data.Groups.Group> groups = null;
                    if (objectGuid == null)
                    {
                        groups = FENROBEXSecurityManager.Instance.GetGroups(true, true);
                    }
                    else
                    {
                        groups = new List<Security.Data.Groups.Group>();
                        // A group ID that is not found leaves the list empty, and the response is
                        // still OK, just with no entries.
                        Security.Data.Groups.Group group = FENROBEXSecurityManager.Instance.GetGroup(objectGuid.Value, true, true);
                        if (group != null)
                        {
                            groups.Add(group);
                        }
                    }

                    // Keyed by group ID; a duplicate ID makes Add throw, which ends in the error
                    // response below.
                    Dictionary<Guid, ConfigurationParameterAndValueContainer> objectInformations = new Dictionary<Guid, ConfigurationParameterAndValueContainer>(groups.Count);
                    // With no requested parameters the dictionary stays empty, as in GetUsers.
                    if (aditionalConfigurations != null)
                    {
                        foreach (Security.Data.Groups.Group group in groups)
                        {
                            ConfigurationParameterAndValueContainer configs = new ConfigurationParameterAndValueContainer();
                            foreach (ConfigurationParameterBase config in aditionalConfigurations)
                            {
                                ConfigurationParameterAndValue newConfigAndValue = null;
                                StandardConfiguration standardConfiguration = config as StandardConfiguration;
                                if (standardConfiguration != null)
                                {
                                    switch (standardConfiguration.ParameterEnum)
                                    {
                                        case StandardConfigurationEnum.STD_GROUP_NAME:
                                            {
                                                FENROBEXValue<string> groupNameValue = new FENROBEXValue<string>(group.Name, FENROBEXType.STRING);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, groupNameValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.STD_AUTHENTICATION_PROVIDER_TYPE:
                                            {
                                                // The group name is passed to the same provider-type
                                                // lookup that GetUsers calls with a user name.
                                                AuthenticationProviderType authType = FENROBEXSecurityManager.Instance.GetUserGroupAuthenticationProviderType(group.Name);
                                                FENROBEXValue<string> authProviderValue = new FENROBEXValue<string>(authType.ToString(), FENROBEXType.STRING);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, authProviderValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.GroupIsAdmin:
                                            {
                                                FENROBEXValue<bool> isAdminValue = new FENROBEXValue<bool>(group.Permissions.IsAdmin, FENROBEXType.BOOL);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, isAdminValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        // Member user IDs are sent as strings. A null Users
                                        // collection gives an empty list.
                                        case StandardConfigurationEnum.Users:
                                            {
                                                ListValuesContainer<string> userList = new ListValuesContainer<string>();
                                                if (group.Users != null)
                                                {
                                                    foreach (Security.Data.Users.User user in group.Users)
                                                    {
                                                        userList.Add(user.ID.ToString());
                                                    }
                                                }
                                                FENROBEXValue<ListValuesContainer<string>> groupsValue = new FENROBEXValue<ListValuesContainer<string>>(userList, FENROBEXType.VSTRING);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, groupsValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.ADDUsers:
                                            {
                                                // Active Directory members are looked up live by
                                                // group name; a failure here fails the whole
                                                // response.
                                                FENROBEXValue<ListValuesContainer<string>> groupsValue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(FENROBEXSecurityManager.Instance.GetGroupActiveDirectoryUsers(group.Name)), FENROBEXType.VSTRING);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, groupsValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.STD_PERMISSIONS:
                                            {
                                                FENROBEXValue<string> permissionsValue = new FENROBEXValue<string>(group.Permissions.GetXMLString(), FENROBEXType.STRING);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, permissionsValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        case StandardConfigurationEnum.STD_GROUP_PRIORITY:
                                            {
                                                // Group priority is sent as INT4, like user
                                                // priority.
                                                FENROBEXValue<int> isAdminValue = new FENROBEXValue<int>(group.Priority, FENROBEXType.INT4);
                                                newConfigAndValue = new ConfigurationParameterAndValue(config, isAdminValue, PQZStatus.OK, null);
                                                break;
                                            }
                                        default:
                                            {
                                                // An unsupported standard parameter throws and,
                                                // through the catch, discards the values already
                                                // built for every group.
                                                throw new NotSupportedException("Not supported standart parameter" + standardConfiguration.ParameterEnum.ToString());
                                            }
                                    }
                                }
                                else
                                {
                                    throw new NotSupportedException("Not supported parameter" + config.ToString());
                                }
                                if (newConfigAndValue != null)
                                {
                                    configs.Add(newConfigAndValue);
                                }
                            }
                            objectInformations.Add(group.ID, configs);
                        }
                    }
                    response = new ObjectsResponseRecord(objectGuid, objectType, filterType, objectInformations);
                    ((ObjectsResponseRecord)response).Status = PQZStatus.OK;
                }
                catch (Exception)
                {
                    // The error response is built without a dictionary and its status is set to
                    // UnknownPrivateStatus afterwards.
                    response = new ObjectsResponseRecord(objectGuid, objectType, filterType);
                    ((ObjectsResponseRecord)response).Status = PQZStatus.UnknownPrivateStatus;
                }
                return response;
            }
        }

        /// <summary>
        /// Returns task configurations for the running server or forwards the query to a remote
        /// server. It has no try block, so exceptions from here reach the caller.
        /// </summary>
        private FENROBEXRecordBase GetTasksConfigurations(ObjectFilterType filterType, ConfigurationParameterAndValueContainer filterConfigurations, List<ConfigurationParameterBase> aditionalConfigurations, Guid? objectGuid)
        {
            FENROBEXRecordBase response = null;
            // objectGuid chooses the branch: the local server builds the answer itself, while any
            // other ID is treated as a remote server ID.
            if (IsRunningServer(objectGuid))
            {
                Dictionary<Guid, ConfigurationParameterAndValueContainer> configs = new Dictionary<Guid, ConfigurationParameterAndValueContainer>();

                // Only the list-of-all-configurations filter is supported locally; any other
                // filter throws NotSupportedException to the caller.
                if (filterType == ObjectFilterType.ListOfAllObjectConfigurations)
                {
                    var tasks = FENROBEXTaskManager.Instance.GetAllTasks();
                    foreach (FENROBEXTask task in tasks)
                    {
                        ConfigurationParameterAndValueContainer confs = new ConfigurationParameterAndValueContainer();
                        // Each task is described by five fixed parameters whatever
                        // aditionalConfigurations asks for: ID, name, type, trigger type and
                        // script code.
                        confs.AddParamWithValue<string>(StandardConfigurationEnum.STD_TASK_ID, task.ID.ToString());
                        confs.AddParamWithValue<string>(StandardConfigurationEnum.STD_TASK_NAME, task.Name);
                        confs.AddParamWithValue<string>(StandardConfigurationEnum.STD_TASK_TYPE, task.TaskType);
                        // The trigger type enum is sent as a byte, so its underlying value must
                        // fit in 0–255 to be kept intact.
                        confs.AddParamWithValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, (byte)task.TriggerType);
                        confs.AddParamWithValue<string>(StandardConfigurationEnum.TaskPQZScript, task.TaskCode);

                        // Keyed by task ID; two tasks with the same ID would make Add throw.
                        configs.Add(task.ID, confs);
                    }
                }
                else
                {
                    throw new NotSupportedException();
                }
                // The object type is set to Tasks here rather than taken from the caller.
                response = new ObjectsResponseRecord(objectGuid, ObjectType.Tasks, filterType, configs) { Status = PQZStatus.OK };
            }
            else
            {
                FENROBEXRemoteServer remoteServer;
                // The Boolean result of the lookup is ignored; a null remoteServer afterwards is
                // what signals "not found".
                SolsaVelsManager.Instance.TryGetRemoteServer(objectGuid.Value, out remoteServer);
                if (remoteServer != null)
                {
                    // The remote server must report OK for its connection before anything is sent;
                    // any other status is passed back unchanged inside an ErrorRecord.
                    PQZStatus status = IsRemoteServerConnected(remoteServer);
                    if (status == PQZStatus.OK)
                    {
                        // The forwarded request gets a new request ID and the remote server's own
                        // session ID, not the caller's session.
                        FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteServer.SessionID);
                        // The same filter type, filter configurations and additional
                        // configurations are forwarded, so filtering is left to the remote side.
                        ObjectsRequestRecord subrequest = new ObjectsRequestRecord(objectGuid, ObjectType.Tasks, filterType, filterConfigurations, aditionalConfigurations);
                        request.AddRecord(subrequest);

                        //send request
                        FENROBEXResponse responseRequest = remoteServer.Request(request);
                        // Only the first record of the remote response is used, and it is returned
                        // as is, whether it is an objects response or an error record.
                        response = responseRequest.GetRecord(0);
                    }
                    else
                    {
                        response = new ErrorRecord(objectGuid, status);
                    }
                }
                else
                {
                    // An objectGuid that names neither the running server nor a known remote
                    // server gives ObjectNotFound.
                    response = new ErrorRecord(objectGuid, PQZStatus.ObjectNotFound);
                }
            }
            return response;
        }

        /// <summary>
        /// Reads all channel data of a component between startTime and endTime and packs it into a
        /// BasePQZRecord, one chunk per stored chunk.
        /// </summary>
        private FENROBEXRecordBase GetHandlePQZBase(Guid? objectGuid, long startTime, long endTime)
        {
            if (SolsaVelsManager.Instance.ServerDAL == null)
            {
                return CreateServerDoesNotExistRecord(objectGuid);
            }
            else
            {
                FENROBEXRecordBase response = null;
                try
                {
                    SolsaVel comp;
                    // If no component is found, no branch assigns response and the method returns
                    // null.
                    if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out comp))
                    {
                        FENROBEXPhysicalComponent physComp = comp as FENROBEXPhysicalComponent;
                        if (physComp != null)
                        {
                            // The record is created first and its fields are then filled step by
                            // step.
                            response = new BasePQZRecord(objectGuid);


                            List<long> chunkStartTime;
                            List<long> chunkEndTime;
                            List<string> chunkSyncQuality;
                            long dbStartTime, dbEndtTime;

                            // The offset stays 0 unless the component holds a
                            // DataChunkStartTimeOffset configuration with OK status and a long
                            // value.
                            long chunkTimeOffset = 0;
                            var confOffset = (physComp as FENROBEXPhysicalComponent).GetLastConfiguration(StandardConfigurationEnum.DataChunkStartTimeOffset);
                            if (confOffset != null && confOffset.Status == PQZStatus.OK && confOffset.ConfigurationValue != null)
                            {
                                var offsetValue = confOffset.ConfigurationValue as FENROBEXValue<long>;
                                if (offsetValue != null)
                                {
                                    chunkTimeOffset = offsetValue.Value;
                                }
                            }

                            // The requested window is moved into the stored time base before
                            // querying. For example, a request for 1000–2000 with offset 50
                            // queries 1050–2050.
                            startTime = startTime + chunkTimeOffset;
                            endTime = endTime + chunkTimeOffset;

                            // Returns per-channel lists of chunk data plus parallel lists of chunk
                            // start times, end times and sync quality, and the overall stored
                            // start and end times.
                            var binaryData = physComp.GetAllBinaryData(startTime, endTime, out chunkStartTime, out chunkEndTime, out chunkSyncQuality, out dbStartTime, out dbEndtTime);

                            // The window is shifted back so the record reports the times the
                            // caller asked for, 1000–2000 in the example above.
                            startTime = startTime - chunkTimeOffset;
                            endTime = endTime - chunkTimeOffset;
                            // 0 and long.MaxValue are left as they are, so they keep their meaning
                            // and long.MaxValue is not shifted to another value. A real stored
                            // start of 1050 with offset 50 becomes 1000.
                            if (dbStartTime != 0 && dbStartTime != long.MaxValue)
                            {
                                dbStartTime = dbStartTime - chunkTimeOffset;
                            }
                            if (dbEndtTime != 0 && dbEndtTime != long.MaxValue)
                            {
                                dbEndtTime = dbEndtTime - chunkTimeOffset;
                            }

                            ((BasePQZRecord)response).StartTime = new PQZDateTime(startTime);
                            ((BasePQZRecord)response).EndTime = new PQZDateTime(endTime);
                            ((BasePQZRecord)response).DBStartTime = new PQZDateTime(dbStartTime);
                            ((BasePQZRecord)response).DBEndTime = new PQZDateTime(dbEndtTime);

                            // Position i refers to the same chunk in the time lists, the quality
                            // list and each channel's data list, so all of them must hold at least
                            // as many entries as chunkStartTime.
                            for (int i = 0; i < chunkStartTime.Count; i++)
                            {
                                // Each chunk's bounds are moved back by the offset too, so chunk
                                // times and record times share one base.
                                long chunkStart = chunkStartTime[i] - chunkTimeOffset;
                                long chunkEnd = chunkEndTime[i] - chunkTimeOffset;
                                string syncQuality = chunkSyncQuality[i];
                                // -1 marks "no cycle count yet". The count is read from the first
                                // channel with data in this chunk, and later channels are asked
                                // again only while the value is still -1.
                                int numOfCycles = -1;
                                ChannelBaseDataContainer channelsData = new ChannelBaseDataContainer();
                                foreach (var chData in binaryData)
                                {
                                    // A channel with no data for this chunk has a null entry and
                                    // is left out of the chunk.
                                    if (chData.Value[i] != null)
                                    {
                                        channelsData.AddChannel(chData.Key, physComp.CompGuid, chData.Value[i]);
                                        if (numOfCycles == -1)
                                        {
                                            chData.Value[i].TryGetNumberOfCycles(out numOfCycles);
                                        }
                                    }
                                }

                                ChunkData chunkData = new ChunkData(channelsData);
                                chunkData.StartTime = new PQZDateTime(chunkStart);
                                chunkData.EndTime = new PQZDateTime(chunkEnd);

                                DataChunkSyncQuality chunkSyncQ;
                                // The parse result is ignored; an unparsable or null quality
                                // string leaves chunkSyncQ at the enum's default value.
                                Enum.TryParse(syncQuality, out chunkSyncQ);
                                chunkData.SyncQuality = chunkSyncQ;

                                // NumOfCycles is only set when a count was found; the cast to uint
                                // assumes the count is not negative.
                                if (numOfCycles != -1)
                                {
                                    chunkData.NumOfCycles = (uint)numOfCycles;
                                }

                                // Channels left without data are removed before the chunk is added
                                // to the record.
                                chunkData.RemoveChaneelsWithNoData();

                                ((BasePQZRecord)response).Chunks.Add(chunkData);
                            }
                        }
                        else if (comp is FENROBEXRemoteComponent)
                        {
                            // A remote component is answered by forwarding the request to its
                            // remote server. The original, unshifted times are sent, because no
                            // offset has been applied on this path.
                            FENROBEXRemoteComponent remoteComp = comp as FENROBEXRemoteComponent;

                            GetBasePQZRecord getRecord = new GetBasePQZRecord(objectGuid, startTime, endTime);

                            // The request uses a new ID and the remote server's session ID.
                            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteComp.RemoteServer.SessionID);
                            request.AddRecord(getRecord);

                            // The first record of the remote response is returned unchanged.
                            response = remoteComp.RemoteServer.Request(request).GetRecord(0);
                        }
                        else
                        {
                            // Components that are neither physical nor remote cannot supply chunk
                            // data.
                            response = new ErrorRecord(objectGuid, PQZStatus.ObjectIsNotOfRequiredType);
                        }
                    }

                }
                catch (Exception)
                {
                    // Any exception, including one from the remote request, is replaced by an
                    // UnknownPrivateStatus error record.
                    response = new ErrorRecord(objectGuid, PQZStatus.UnknownPrivateStatus);
                }
                return response;
            }
        }
    }
}
