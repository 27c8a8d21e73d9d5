/*
 * Refreshes the users and user groups each logged-in admin root server holds, diffs them against
 * what the local Server object already has, applies the changes to that object and publishes a
 * ServerDataUpdatedEvent only when something differs. RefreshUsersAndGroupsHandler fans out over
 * root servers and awaits SendRefreshUsersAndGroupsRequestAsync, which hands the reply through
 * OnRefreshUsersAndGroupsArrivedCallback to ParseUsersAndGroupsResponse;
 * InvokeUsersAndGroupsRefresh reaches the same parser synchronously. The parser treats record 0 as
 * users and record 1 as groups. A set of server composite keys, guarded by userGroupRefreshLock,
 * stops two refreshes of one server overlapping. The remaining methods fetch authorized-operation
 * configuration, chunk component lists, launch per-server device-version refreshes and load a
 * system topology map into component channel maps.
 */
namespace FENROBEX.Client.CoreModule.Services.DataService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.ComponentModel.Composition;
    using Microsoft.Practices.Prism.Logging;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.ServiceLocation;

    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Enums;
    using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
    using FENROBEX.Client.Infrastructers.Services;
    using FENROBEX.CommonUI.Data;

    using FENROBEX.CommonUI.Utils;
    using FENROBEX.Data;
    using FENROBEX.Service;

    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Common;

    using FENROBEX.Data.RecordsContainer;
    using FENROBEX.Data.RecordsContainer.Records;

    using FENROBEX.Data.Configurations.Utilities;
    using FENROBEX.Data.Configurations.Enums;    


    /// <summary>
    /// Handles the users and user groups data changes from all servers, calculate the updated data, 
    /// and fire an event that triggers the UI updates
    /// </summary>
    public partial class DataService : FENROBEXService, IDataService
    {
        /// <summary>
        /// Returns the OperationConfigurationResult of the first OperationResponseRecord in the
        /// reply, and null when there is no response, it has zero records, or no record is of that
        /// type.
        /// </summary>
        private async Task<ConfigurationParameterAndValueContainer> GetUserAuthorizedOperationsFromServer(ServerSettings serverSettings, Version version)
        {
            ConfigurationParameterAndValueContainer license = null;
            FENROBEXRequest request = DataServiceUtils.BuildGetUserAuthorizedOperationRequest(serverSettings.ID.Value, serverSettings.SessionID, version);
            FENROBEXResultStatusPair<FENROBEXResponse> requestResult = await _communicationService.RequestAsync(request, serverSettings.URL);
            if (requestResult.Response != null && requestResult.Response.RecordsCount > 0)
            {
                // Records that are not OperationResponseRecord are skipped, and the loop stops at
                // the first match, so later matches are ignored.
                foreach(var record in requestResult.Response.GetRecords())
                {
                    if (record is OperationResponseRecord response)
                    {
                        license = response.OperationConfigurationResult;
                        break;
                    }
                }
            }
            return license;
        }
        private void RefreshUsersAndGroupsHandler()
        {
            // Each root server is handled in its own lambda, so the checks and the in-flight set
            // below are per server.
            Parallel.ForEach(_serversContainer.GetAllRootServers(), async (server) =>
            {
                try
                {
                    ServerCompositeKey sk = server.GetServerCompositeKey();
                    // Only servers that are logged in and report admin rights are refreshed; all
                    // others are passed over silently.
                    if (server.ConnectionState == ConnectionState.LoggedIn && server.IsAdmin())
                    {
                        // The server that equals GetLocalServer() is excluded from this refresh.
                        if (server == GetLocalServer()) // Skip the local server
                            return;

                        // The check and the add happen under one lock so two concurrent handler
                        // runs cannot both send a request for the same composite key; the second
                        // one sees the key and returns.
                        lock (userGroupRefreshLock)
                        {
                            if (_serversInUsersAndGroupsRefreshRequest.Contains(sk))
                                return;
                            else
                                _serversInUsersAndGroupsRefreshRequest.Add(sk);
                        }


                        UILoggerUtils.Log("Core module " + server.RootServer.URL + ": Start to user user groups " + DateTime.Now.ToString(), FENROBEX.Data.Common.Log.LogLevel.Debug);

                        await SendRefreshUsersAndGroupsRequestAsync(server);

                        UILoggerUtils.Log("Core module " + server.RootServer.URL + ": End to user user groups " + DateTime.Now.ToString(), FENROBEX.Data.Common.Log.LogLevel.Debug);

                        // Removing the key under the same lock lets a later handler run refresh
                        // this server again.
                        lock (userGroupRefreshLock)
                        {
                            _serversInUsersAndGroupsRefreshRequest.Remove(sk);
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Exceptions are caught inside the lambda, so a failure on one server is
                    // logged and does not reach the other servers' iterations.
                    UILoggerUtils.LogException(ex);
                }
            });
        }
        /// <summary>
        /// Sends the users-and-groups request for the root server's session and passes the server
        /// along as the request state for the callback.
        /// </summary>
        private async Task SendRefreshUsersAndGroupsRequestAsync(Server server)
        {
            try
            {
                FENROBEXRequest req = DataServiceUtils.BuildGetUsersAndGroupsRequest(server.RootServer.SessionID);
                var result = await _communicationService.RequestAsync(req, server.RootServer.URL, null, null, false);
                OnRefreshUsersAndGroupsArrivedCallback(result.Response, req.ID, server, result.ResponseStatus);
            }
            catch (Exception ex)
            {
                // Failures here go to the Prism logger at high priority rather than to
                // UILoggerUtils.
                _logger.Log(ex.Message, Category.Exception, Priority.High);
            }
        }
        /// <summary>
        /// The state is cast with as, so anything that is not a Server becomes null, and
        /// ParseUsersAndGroupsResponse then returns without changes once the status check has
        /// passed.
        /// </summary>
        private void OnRefreshUsersAndGroupsArrivedCallback(FENROBEXResponse response, Guid requestID, Object requestState, PQZStatus responseStatus)
        {
            Server server = requestState as Server;
            ParseUsersAndGroupsResponse(server, response, requestID, responseStatus);
        }
        /// <summary>
        /// Diffs the user IDs in the reply against the server's current user IDs. For example, old
        /// {A, B} and new {B, C} give identical {B}, deleted {A} and new-only {C}: A is removed, C
        /// is added, and B's configuration is compared.
        /// </summary>
        private void UpdateServerUsersData(Server server, FENROBEXRecordBase record)
        {
            ObjectsResponseRecord rec = record as ObjectsResponseRecord;
            // A record of the wrong type or with a non-OK status is logged and leaves the server's
            // users untouched.
            if (rec == null)
            {
                UILoggerUtils.LogError("DataService.UpdateServerUsersData: Invalid record ");
                return;
            }
            if (rec.Status != PQZStatus.OK)
            {
                UILoggerUtils.LogError("DataService.UpdateServerUsersData: Error status " + rec.Status.ToString());
                return;
            }
            var newDataIDs = rec.ObjectsAndConfigurations.Keys;
            var oldIDs = server.GetUsersIDs();
            var identicalDataIDs = newDataIDs.Intersect(oldIDs);
            var deletedDataIDs = oldIDs.Except(identicalDataIDs);
            var newDataOnlyIDs = newDataIDs.Except(identicalDataIDs);
            List<Guid> deleted = new List<Guid>();
            // The deleted IDs are collected so the event can report exactly which users were
            // removed from the server.
            foreach (Guid id in deletedDataIDs)
            {
                server.DeleteUser(id);
                deleted.Add(id);
            }
            // Each added entry carries the new user's ID plus a list copy of every parameter/value
            // pair from its configuration container.
            List<Tuple<Guid, List<ConfigurationParameterAndValue>>> added = new List<Tuple<Guid, List<ConfigurationParameterAndValue>>>();
            foreach (Guid id in newDataOnlyIDs)
            {
                ConfigurationParameterAndValueContainer conf = rec.ObjectsAndConfigurations[id];
                User user = new User(id, conf);
                server.AddUser(user);
                List<ConfigurationParameterAndValue> lst = new List<ConfigurationParameterAndValue>();
                foreach (var pair in conf)
                {
                    lst.Add(pair);
                }
                added.Add(new Tuple<Guid, List<ConfigurationParameterAndValue>>(id, lst));
            }
            // The changed list is handed to DataServiceUtils.UpdateUserConfiguration for each ID
            // present on both sides; its entries pair each parameter/value with a
            // DataUpdatedStatus.
            List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>> changed = new List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>>();
            foreach (Guid id in identicalDataIDs)
            {
                DataServiceUtils.UpdateUserConfiguration(server, changed, rec, id);
            }

            // The event is published only if at least one list is non-empty, so a refresh that
            // finds no difference produces no UI update.
            if (deleted.Count > 0 || added.Count > 0 || changed.Count > 0)
            {
                UsersDataUpdatedEventArgs args = new UsersDataUpdatedEventArgs(server.GetServerCompositeKey(), added, deleted, changed);
                _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(args);
            }
        }
        /// <summary>
        /// Mirrors UpdateServerUsersData for groups, with one difference: a record that is not an
        /// ObjectsResponseRecord returns without logging.
        /// </summary>
        private void UpdateServerGroupsData(Server server, FENROBEXRecordBase record)
        {
            ObjectsResponseRecord rec = record as ObjectsResponseRecord;
            if (rec == null)
                return;
            if (rec.Status != PQZStatus.OK)
            {
                UILoggerUtils.LogError("Users refresh : Error status " + rec.Status.ToString());
                return;
            }
            // Same diff as for users: IDs only in the old set are deleted, IDs only in the reply
            // are added, and shared IDs go to DataServiceUtils.UpdateGroupConfiguration.
            var newDataIDs = rec.ObjectsAndConfigurations.Keys;
            var oldIDs = server.GetGroupsIDs();
            var identicalDataIDs = newDataIDs.Intersect(oldIDs);
            var deletedDataIDs = oldIDs.Except(identicalDataIDs);
            var newDataOnlyIDs = newDataIDs.Except(identicalDataIDs);
            List<Guid> deleted = new List<Guid>();
            foreach (Guid id in deletedDataIDs)
            {
                server.DeleteGroup(id);
                deleted.Add(id);
            }
            List<Tuple<Guid, List<ConfigurationParameterAndValue>>> added = new List<Tuple<Guid, List<ConfigurationParameterAndValue>>>();
            foreach (Guid id in newDataOnlyIDs)
            {
                ConfigurationParameterAndValueContainer conf = rec.ObjectsAndConfigurations[id];
                Group group = new Group(id, conf);
                server.AddGroup(group);
                List<ConfigurationParameterAndValue> lst = new List<ConfigurationParameterAndValue>();
                foreach (var pair in conf)
                {
                    lst.Add(pair);
                }
                added.Add(new Tuple<Guid, List<ConfigurationParameterAndValue>>(id, lst));
            }
            List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>> changed = new List<Tuple<Guid, List<Tuple<ConfigurationParameterAndValue, DataUpdatedStatus>>>>();
            foreach (Guid id in identicalDataIDs)
            {
                DataServiceUtils.UpdateGroupConfiguration(server, changed, rec, id);
            }
            // As with users, the groups event goes out only when a deletion, an addition or a
            // change was found.
            if (deleted.Count > 0 || added.Count > 0 || changed.Count > 0)
            {
                GroupsDataUpdatedEventArgs args = new GroupsDataUpdatedEventArgs(server.GetServerCompositeKey(), added, deleted, changed);
                _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Publish(args);
            }
        }
        /// <summary>
        /// Synchronous counterpart of SendRefreshUsersAndGroupsRequestAsync; it blocks on the
        /// request and parses the reply on the calling thread, logging any exception.
        /// </summary>
        public void InvokeUsersAndGroupsRefresh(Server server)
        {
            try
            {
                Credentials cr = server.Credentials;
                FENROBEXRequest req = DataServiceUtils.BuildGetUsersAndGroupsRequest(server.RootServer.SessionID);
                var result = _communicationService.Request(req, server.RootServer.URL);
                ParseUsersAndGroupsResponse(server, result.Response, req.ID, result.ResponseStatus);

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        /// <summary>
        /// Checks run in order: a non-OK response status is logged and stops, a null server stops
        /// silently, and a response with zero records is logged as empty.
        /// </summary>
        public void ParseUsersAndGroupsResponse(Server server, FENROBEXResponse response, Guid requestID, PQZStatus responseStatus)
        {
            if (responseStatus != PQZStatus.OK)
            {
                UILoggerUtils.LogError("CoreModule.DataService.RefreshUsersAndGroups.OnRefreshUsersAndGroupsArrivedCallback:Request failed with status " + responseStatus.ToString());
                return;
            }
            if (server == null)
                return;
            if (response.RecordsCount == 0)
            {
                UILoggerUtils.LogError("CoreModule.DataService.RefreshUsersAndGroups.OnRefreshUsersAndGroupsArrivedCallback:Empty record");
                return;
            }
            // Record 0 holds the users; an ErrorRecord here returns from the whole method, so the
            // groups in record 1 are not processed either.
            FENROBEXRecordBase record = response.GetRecord(0);
            try
            {
                if (record is ErrorRecord errRec)
                {
                    UILoggerUtils.LogError("Users refresh : Error status " + errRec.Status.ToString());
                    return;
                }
                UpdateServerUsersData(server, record);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            // Groups get their own try block, so an exception thrown while updating users does not
            // stop the groups update.
            try
            {
                // Record 1 holds the groups, and an ErrorRecord in that slot is logged and leaves
                // the groups unchanged.
                record = response.GetRecord(1);
                if (record is ErrorRecord errRec)
                {
                    UILoggerUtils.LogError("Users refresh : Error status " + errRec.Status.ToString());
                    return;
                }
                UpdateServerGroupsData(server, record);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// For each root server, stores a new CancellationTokenSource under the server's composite
        /// key and then starts RefreshDeviceVersion for that key on the thread pool without
        /// awaiting it.
        /// </summary>
        private void RefreshDeviceVersions()
        {
            var servers = GetAllRootServers();
            using (var enumrator = servers.GetEnumerator())
            {
                while (enumrator.MoveNext())
                {
                    var server = enumrator.Current;
                    // The token source is stored before the task starts, so the entry for this key
                    // already exists when RefreshDeviceVersion begins.
                    _runningServers[server.GetServerCompositeKey()] = new CancellationTokenSource();
                    _ = Task.Run(async () => await RefreshDeviceVersion(server.GetServerCompositeKey()));
                }
            }
        }

        /// <summary>
        /// Splits the list into consecutive chunks of at most nSize items, keeping their order;
        /// GetRange gives each chunk its own list. For 65 components and nSize 30 the chunks hold
        /// 30, 30 and 5 items, and an empty input gives an empty result.
        /// </summary>
        public static List<List<Component>> SplitComponentList(List<Component> compdIds, int nSize = 30)
        {
            List<List<Component>> list = new List<List<Component>>();

            for (int i = 0; i < compdIds.Count; i += nSize)
            {
                list.Add(compdIds.GetRange(i, Math.Min(nSize, compdIds.Count - i)));
            }

            return list;
        }

        /// <summary>
        /// Asks the server for its systems' topology map, parses each map, and replaces the
        /// channel, channel-name, unit and feeder-topology maps of every matching Component.
        /// Cancellation and errors end the method quietly, leaving components that were already
        /// updated in their new state.
        /// </summary>
        public async Task ParseNetworkDataFlowTopologyForEachSystem(Server server, CancellationToken cToken)
        {
            // These out targets are declared once and overwritten by each system's parse, so each
            // component receives the dictionaries produced for its own map.
            Dictionary<uint, TopologyEnum> containedArchGroupIDsToArchGroupIDs = null;
            Dictionary<uint, List<uint>> archGroupIDsToContainedArchGroupIDs = null;
            List<uint> treeStructureGroups = null;
            Dictionary<ChannelTypeEnum, List<uint>> semanticTypesToTheirMembers = null;
            Dictionary<uint, TagConfigEnum> configIDsToConfigTags = null;
            Dictionary<uint, string> containedArchGroupIDsToDisplayNames = null;
            Dictionary<uint, string> containedArchGroupIDsToSeriesNames = null;
            Dictionary<uint, string> containedArchGroupIDsToOtherNames = null;
            Dictionary<uint, FENROBEX.Data.Common.Units.UnitBase> containedArchGroupIDsToUnitBases = null;
            HashSet<uint> rootIDs = null;

            // Send request for the system list
            FENROBEXRequest sysReq = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);


            // Only the SystemTopologyMap parameter is requested, so each system's configuration in
            // the reply is expected to carry just that value.
            List<ConfigurationParameterBase> paraList = new List<ConfigurationParameterBase>() 
            { 
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemTopologyMap) 
            };

            ObjectsRequestRecord sysObjects = new ObjectsRequestRecord(server.ID, ObjectType.System, ObjectFilterType.FilterByOwnerType, null, paraList);

            sysReq.AddRecord(sysObjects);

            try
            {
                // Returns early if the server is no longer in the container or cancellation was
                // requested, so no request is sent for a removed server.
                if (_serversContainer.FindServer(serverKey: server.GetServerCompositeKey()) == null)
                {
                    return;
                }
                if (cToken.IsCancellationRequested)
                {
                    return;
                }

                var sysResult = await _communicationService.RequestAsync(sysReq, server.GetServerCompositeKey().RootURL, cToken, null, false);
                // Cancellation is checked again after the await, so a reply that arrives late is
                // discarded without touching any component.
                if (cToken.IsCancellationRequested)
                {
                    return;
                }
                if (sysResult.ResponseStatus == PQZStatus.OK)
                {
                    // Assumes the response is a FENROBEXRecordsContainer with the systems in record 0;
                    // a different type throws and is logged below.
                    ObjectsResponseRecord record = ((FENROBEXRecordsContainer)sysResult.Response).GetRecord(0) as ObjectsResponseRecord;
                    if (record != null && record.Status == PQZStatus.OK)
                    {
                        foreach (var sysPair in record.ObjectsAndConfigurations)
                        {
                            Component comp;
                            // Systems the server has no Component for, or without a topology map
                            // value, are skipped.
                            if (server.TryGetComponent(sysPair.Key, out comp))
                            {
                                string feederListStr;
                                if (sysPair.Value.TryGetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SystemTopologyMap), out feederListStr))
                                {
                                    XMLSystemElectricalMappingUtils.ReadNetworksWithFeedersMap(
                                        feederListStr,
                                        out containedArchGroupIDsToArchGroupIDs,
                                        out archGroupIDsToContainedArchGroupIDs,
                                        out treeStructureGroups,
                                        out semanticTypesToTheirMembers,
                                        out configIDsToConfigTags,
                                        out containedArchGroupIDsToDisplayNames,
                                        out containedArchGroupIDsToSeriesNames,
                                        out containedArchGroupIDsToOtherNames,
                                        out containedArchGroupIDsToUnitBases,
                                        out rootIDs);

                                    // Inverts the semantic-type-to-members map into a
                                    // member-to-type map. For example {A: [1, 2], B: [3]} becomes
                                    // {1: A, 2: A, 3: B}, and a member listed under two types
                                    // keeps the type enumerated last.
                                    Dictionary<uint, ChannelTypeEnum> newChannels = new Dictionary<uint, ChannelTypeEnum>();

                                    foreach (var semanticToFeederPair in semanticTypesToTheirMembers)
                                    {
                                        foreach (var item in semanticToFeederPair.Value)
                                        {
                                            newChannels[item] = semanticToFeederPair.Key;
                                        }
                                    }

                                    // The four maps are assigned whole, replacing the component's
                                    // previous ones rather than merging into them.
                                    comp.Channels = newChannels;
                                    comp.ChannelsToNames = containedArchGroupIDsToDisplayNames;
                                    comp.ChannelsToUnits = containedArchGroupIDsToUnitBases;
                                    comp.FeederToTopologyMap = containedArchGroupIDsToArchGroupIDs;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
    }
}
