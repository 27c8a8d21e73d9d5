/*
 * Builds protocol requests that push tag and configuration changes to a server, and queries
 * servers and their external databases for configuration data. Every remote call follows the same
 * path: the server is looked up through _dataService, a FENROBEXRequest is created with a fresh
 * Guid and a session ID, one record is added, and _communicationService sends it to a root URL.
 * The first response record is then checked for an error or operation status. BuildTagsRequest is
 * the entry point for tag edits; it fills one shared request with add, remove and changed records
 * in that order. The builders also change the tags' Details.Values lists in place, so the
 * parameter objects leave with their merged values.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common;
using FENROBEX.PQZxml;

namespace FENROBEX.Client.CoreModule.Services
{
    public partial class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Fills request with up to three operation records and sets refreshTags to true when any
        /// of them is added; it never sets refreshTags back to false, so the caller's earlier value
        /// survives when there is nothing to send. serverConfiguration must be a
        /// ServerTagsChangedConfigurations, otherwise the cast gives null and the first query
        /// throws. The Where queries are deferred, so each one is evaluated again by HasValues and
        /// by the builder that consumes it.
        /// </summary>
        private void BuildTagsRequest(Server server, ref FENROBEXRequest request, Guid iD, ServerChangedConfiguration serverConfiguration, ref bool refreshTags)
        {
            ServerTagsChangedConfigurations tagsConfiguration = serverConfiguration as ServerTagsChangedConfigurations;
            IEnumerable<ConfigurationParameterBase> tagsToAdd = tagsConfiguration.TagConfiguration.Values
                .Where(n => n.State == TagConfigurationState.Added)
                .Select(n => n.Parameter);
            if (HasValues<ConfigurationParameterBase>(tagsToAdd))
            {
                refreshTags = true;
                BuildNewTagsToAdd(server, tagsConfiguration, ref request, tagsToAdd);
            }
            IEnumerable<ConfigurationParameterBase> tagsToRemove = tagsConfiguration.TagConfiguration.Values
                .Where(n => n.State == TagConfigurationState.Removed)
                .Select(n => n.Parameter);
            if (HasValues<ConfigurationParameterBase>(tagsToRemove))
            {
                refreshTags = true;
                BuildTagsToRemove(server, request, tagsToRemove);
            }
            // Added tags with IsConfigurationChanged set are picked up here as well as in
            // tagsToAdd, so their settings are sent both in the add record and in a
            // changed-configuration record.
            IEnumerable<TagConfigurationContainer> changedTags = tagsConfiguration.TagConfiguration.Values
                .Where(n => n.State == TagConfigurationState.Changed
                            || (n.State == TagConfigurationState.Added && n.IsConfigurationChanged));
            if (HasValues<TagConfigurationContainer>(changedTags))
            {
                refreshTags = true;
                BuildTagConfigurationsChangedRequest(server, ref request, changedTags);
            }
        }

        /// <summary>
        /// Sends serverConfigurations as one SetInstantConfigurationRecord and reduces the reply to
        /// a single status. An unknown server yields the combined flags NoSuchSession |
        /// InvalidDataGiven, a transport failure returns the transport status, the first
        /// ErrorRecord found among the response records returns its own status, and any exception
        /// is logged and becomes GeneralFailure.
        /// </summary>
        public PQZStatus UpdateServerConfigurations(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer serverConfigurations)
        {
            Server server = this._dataService.GetServer(serverKey);
            if (null == server) return PQZStatus.NoSuchSession | PQZStatus.InvalidDataGiven;
            try
            {
                // The request uses the root server's session even when server is a secondary one,
                // while the record addresses server.ID.
                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                SetInstantConfigurationRecord recordToSend = new SetInstantConfigurationRecord(
                    server.ID, serverConfigurations);
                req.AddRecord(recordToSend);
                FENROBEXResultStatusPair<FENROBEXResponse> responce = _communicationService.Request(
                    req,
                    serverKey.RootURL);
                if (responce.ResponseStatus != PQZStatus.OK)
                {
                    return responce.ResponseStatus;
                }
                else
                {
                    // Only ErrorRecords affect the result; any other record type is ignored, and
                    // an empty response counts as OK.
                    foreach (FENROBEXRecordBase rec in responce.Response.GetRecords())
                    {
                        if (rec.RecordType == RecordType.ErrorRecord)
                        {
                            return (rec as ErrorRecord).Status;
                        }
                    }
                    return PQZStatus.OK;
                }
            }
            catch (Exception x)
            {
                UILoggerUtils.LogException(x);
                return PQZStatus.GeneralFailure;
            }
        }

        /// <summary>
        /// Sends the removed tags as one XML string under PQZxmlParametersToRemove instead of as
        /// separate parameters. The List copy runs the deferred query once, so the writer works on
        /// a fixed snapshot.
        /// </summary>
        private static void BuildTagsToRemove(Server server, FENROBEXRequest req, IEnumerable<ConfigurationParameterBase> tagsToRemove)
        {
            ConfigurationParameterAndValueContainer operationParams = new ConfigurationParameterAndValueContainer();
            string tagsXml = PQZxmlWriter.WriteConfigurationParametersList(
                new List<ConfigurationParameterBase>(tagsToRemove), false, false);
            operationParams.AddParamWithValue<string>(StandardConfigurationEnum.PQZxmlParametersToRemove, tagsXml);
            OperationRequestRecord recordToSend = new OperationRequestRecord(server.ID,
                                                                             OperationType.RemoveParametersOperation,
                                                                             operationParams);
            req.AddRecord(recordToSend);
        }

        /// <summary>
        /// Builds the AddParametersOperation record: for each new tag, value edits held in
        /// TagValuesMap are merged into tag.Details.Values before the tag is added. For example,
        /// with Values [A, B] and map {B: Removed, C: Added}, B is removed first and C then
        /// appended, giving [A, C]. It ends by adding a changed-configuration record for the added
        /// tags that carry settings or value edits.
        /// </summary>
        private static void BuildNewTagsToAdd(Server server, ServerTagsChangedConfigurations serverConfiguration, ref FENROBEXRequest req, IEnumerable<ConfigurationParameterBase> tagsToAdd)
        {
            ConfigurationParameterAndValueContainer operationParams = new ConfigurationParameterAndValueContainer();
            foreach (ConfigurationParameterBase tag in tagsToAdd)
            {
                try
                {
                    TagConfigurationContainer tagConfiguration;
                    // A tag with no entry in TagConfiguration is still sent, just with its values
                    // unchanged.
                    if (serverConfiguration.TagConfiguration.TryGetValue(tag, out tagConfiguration))
                    {
                        // A null list is replaced before the merge so that the later Add calls
                        // have a list to work on.
                        if (tag.Details.Values == null)
                        {
                            tag.Details.Values = new List<BaseValue>();
                        }
                        TagConfigurationState valueState;
                        // Looping over a copy lets values be removed from the real list without
                        // breaking the enumeration.
                        foreach (BaseValue value in new List<BaseValue>(tag.Details.Values))
                        {
                            if (tagConfiguration.TagValuesMap.TryGetValue(value, out valueState) && valueState == TagConfigurationState.Removed)
                            {
                                tag.Details.Values.Remove(value);
                            }
                        }
                        foreach (KeyValuePair<BaseValue, TagConfigurationState> valueAndState in tagConfiguration.TagValuesMap)
                        {
                            if (valueAndState.Value == TagConfigurationState.Added)
                            {
                                tag.Details.Values.Add(valueAndState.Key);
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    // A failed merge is logged and does not stop the loop; the tag is still added
                    // below with whatever values it holds at that point.
                    UILoggerUtils.LogException(x);
                }
                // The value is null; the tag's data travels in the parameter object itself.
                operationParams.Add(new ConfigurationParameterAndValue(tag, PQZStatus.OK, null));
            }
            OperationRequestRecord recordToSend = new OperationRequestRecord(server.ID,
                                                                             OperationType.AddParametersOperation,
                                                                             operationParams);
            req.AddRecord(recordToSend);
            // Collects every Added entry in the whole configuration, not just those in tagsToAdd,
            // whose settings changed or that carry value edits.
            IEnumerable<TagConfigurationContainer> changedTags = serverConfiguration.TagConfiguration.Values
                .Where(n => n.State == TagConfigurationState.Added && (n.IsConfigurationChanged || n.TagValuesMap.Count > 0));
            if (changedTags.Count() > 0)
            {
                BuildTagConfigurationsChangedRequest(server, ref req, changedTags);
            }
        }

        /// <summary>
        /// Builds a ParametersConfigurationChangedOperation record from each container's parameter
        /// after applying its value edits. Added values are appended only if missing and Removed
        /// values are dropped; other states leave the list alone. For example, Values [A, C] with
        /// map {A: Added, B: Added, C: Removed} becomes [A, B].
        /// </summary>
        private static void BuildTagConfigurationsChangedRequest(Server server, ref FENROBEXRequest req, IEnumerable<TagConfigurationContainer> tagAndValues)
        {
            ConfigurationParameterAndValueContainer operationParams = new ConfigurationParameterAndValueContainer();
            foreach (TagConfigurationContainer tagAndValue in tagAndValues)
            {
                // A null list gets an empty one so that the Contains, Add and Remove calls below
                // have a list to work on.
                if (tagAndValue.Parameter.Details.Values == null)
                {
                    tagAndValue.Parameter.Details.Values = new List<BaseValue>();
                }
                if (tagAndValue.TagValuesMap.Count > 0)
                {
                    foreach (KeyValuePair<BaseValue, TagConfigurationState> valueAndState in tagAndValue.TagValuesMap)
                    {
                        switch (valueAndState.Value)
                        {
                            case TagConfigurationState.Added:
                                if (!tagAndValue.Parameter.Details.Values.Contains(valueAndState.Key))
                                {
                                    tagAndValue.Parameter.Details.Values.Add(valueAndState.Key);
                                }
                                break;
                            case TagConfigurationState.Removed:
                                // Removing a value that is not in the list leaves the list
                                // unchanged.
                                tagAndValue.Parameter.Details.Values.Remove(valueAndState.Key);
                                break;
                        }
                    }
                }
                // Each parameter is added with a null value, and this happens even when
                // TagValuesMap is empty, so parameters whose only change is in their settings are
                // still sent.
                operationParams.Add(tagAndValue.Parameter, (BaseValue)null);
            }
            OperationRequestRecord recordToSend = new OperationRequestRecord(server.ID,
                                                                             OperationType.ParametersConfigurationChangedOperation,
                                                                             operationParams);
            req.AddRecord(recordToSend);
        }

        /// <summary>
        /// Returns an empty list rather than null when the parent server is unknown, so callers can
        /// enumerate the result directly.
        /// </summary>
        public IEnumerable<Server> GetRemoteServers(ServerCompositeKey parentServerKey)
        {
            Server server = this._dataService.GetServer(parentServerKey);
            if (server != null)
                return server.GetDirectRemoteServers();
            else
                return new List<Server>();
        }

        /// <summary>
        /// Delegates to the data service and passes its status through unchanged.
        /// </summary>
        public PQZStatus DeleteSecondaryServer(ServerCompositeKey serverKey)
        {
            return this._dataService.DeleteServer(serverKey, true);
        }

        /// <summary>
        /// Asks the server for the instant value of EnableRunSession only. An unknown server, a
        /// non-OK transport status or a first record that is not an InstantConfigurationRecord all
        /// return quietly without raising anything.
        /// </summary>
        public void GetServerConfiguration(
            ServerCompositeKey serverCompositeKey,
            ref IServerConfigurationDataSource serverConfiguration)
        {
            Server sel_serv = _dataService.GetServer(serverCompositeKey);
            if (null != sel_serv)
            {
                try
                {
                    FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), sel_serv.RootServer.SessionID);
                    ConfigurationParameterBase parameterBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EnableRunSession);
                    GetInstantConfigurationRecord recordToSend = new GetInstantConfigurationRecord(
                        sel_serv.ID,
                        new List<ConfigurationParameterBase> { parameterBase });

                    req.AddRecord(recordToSend);
                    // This overload of Request takes three more arguments, and the last one is the
                    // string "GetServerConfiguration".
                    FENROBEXResultStatusPair<FENROBEXResponse> responce = _communicationService.Request(
                        req,
                        serverCompositeKey.RootURL,
                        null,
                        true,
                        "GetServerConfiguration");
                    if (responce.ResponseStatus != PQZStatus.OK)
                    {
                        return;
                    }
                    else
                    {
                        InstantConfigurationRecord retrievedRecord = responce.Response.GetRecord(0) as InstantConfigurationRecord;
                        if (null != retrievedRecord)
                        {
                            if (null != retrievedRecord.Configuration)
                            {
                                string strValue = string.Empty;
                                retrievedRecord.Configuration.TryGetConfigurationValue<string>(
                                        parameterBase,
                                        out strValue);
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    // Exceptions are logged and not rethrown, so callers get no sign of a failure.
                    UILoggerUtils.LogException(x);
                }
            }
        }

        /// <summary>
        /// Sends addedTags to the server as a HandlingParametersToAddOperation and turns the
        /// returned PQZxml string into a map from each parameter to its values. The request is
        /// built with the server and session found by rootServerKey, but it is sent to
        /// serverKey.RootURL. Every failure path, including an unknown server, a bad status, an
        /// unexpected record or an exception, returns an empty dictionary and never null.
        /// </summary>
        public Dictionary<ConfigurationParameterBase, List<BaseValue>> GetTagsWithComponentValues(ServerCompositeKey rootServerKey,
            ServerCompositeKey serverKey,
            IEnumerable<ConfigurationParameterBase> addedTags)
        {
            Server server = this._dataService.GetServer(rootServerKey);
            if (null != server)
            {
                try
                {
                    FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    ConfigurationParameterAndValueContainer additionalPram = new ConfigurationParameterAndValueContainer();
                    foreach (var item in addedTags)
                    {
                        // Each tag goes in with OK status and a null value; only its definition is
                        // sent for the server to work on.
                        additionalPram.Add(new ConfigurationParameterAndValue(item, PQZStatus.OK,null));
                    }

                    OperationRequestRecord recordToSend = new OperationRequestRecord(server.ID,
                                                                                     OperationType.HandlingParametersToAddOperation,
                                                                                     additionalPram);

                    req.AddRecord(recordToSend);
                    FENROBEXResultStatusPair<FENROBEXResponse> response = _communicationService.Request(
                        req,
                        serverKey.RootURL);
                    if (response.ResponseStatus == PQZStatus.OK)
                    {
                        // Only the first response record is read; if it is not an
                        // OperationResponseRecord with a result container, control falls through
                        // to the empty result at the end.
                        OperationResponseRecord operationResult = response.Response.GetRecord(0) as OperationResponseRecord;
                        if (operationResult != null && operationResult.OperationConfigurationResult != null)
                        {
                            // The reply holds a single STRING parameter,
                            // PQZxmlWithAdditionalParameters, which contains the XML the reader
                            // parses.
                            var val = operationResult.OperationConfigurationResult.GetConfigurationValue<string>(
                                new StandardConfiguration(StandardConfigurationEnum.PQZxmlWithAdditionalParameters, FENROBEXType.STRING));
                            if (!string.IsNullOrEmpty(val))
                            {
                                return PQZxmlReader.GetConfiguerationAndValues(val);
                            }
                            return new Dictionary<ConfigurationParameterBase, List<BaseValue>>();
                        }
                    }
                }
                catch (Exception x)
                {
                    UILoggerUtils.LogException(x);
                }
            }
            return new Dictionary<ConfigurationParameterBase, List<BaseValue>>();
        }

        public Server GetServer(ServerCompositeKey serverKey)
        {
            return this._dataService.GetServer(serverKey);
        }

        /// <summary>
        /// Asks the server to list the database names reachable with the given connection settings,
        /// using a DataBaseNamesFromServerRecalc operation. The request uses the server's own
        /// SessionID and is sent to its root server's URL. Failures are checked in order: transport
        /// status, an ErrorRecord's status, a first record that is not an operation response
        /// (GeneralFailure), then the operation's own status.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<string>>> GetDBNamesOfServer(
            ServerCompositeKey server,
            DataBaseType databaseType,
            string DBURL,
            string userName,
            string password,
            string unitType)
        {
            Server s = GetServer(server);
            if (null == s)
            {
                return new FENROBEXResultStatusPair<IEnumerable<string>>(null,
                                                                    PQZStatus.NoSuchSession | PQZStatus.InvalidDataGiven);
            }
            try
            {
                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), s.SessionID);
                ConfigurationParameterAndValueContainer operationParamsContainer = new ConfigurationParameterAndValueContainer();
                // The database type enum is sent as its name string, and the URL, user name,
                // password and unit type are sent as plain string parameters.
                operationParamsContainer.AddParamWithValue<string>(
                    StandardConfigurationEnum.OpDBType,
                    databaseType.ToString());
                operationParamsContainer.AddParamWithValue<string>(StandardConfigurationEnum.OpServerURL, DBURL);
                operationParamsContainer.AddParamWithValue<string>(StandardConfigurationEnum.OpDBUserName, userName);
                operationParamsContainer.AddParamWithValue<string>(StandardConfigurationEnum.OpDBPassword, password);
                operationParamsContainer.AddParamWithValue<string>(StandardConfigurationEnum.RdtUnitType, unitType);
                OperationRequestRecord recordToSend = new OperationRequestRecord(s.ID, 
                                                                                 OperationType.DataBaseNamesFromServerRecalc,
                                                                                 operationParamsContainer);
                req.AddRecord(recordToSend);
                FENROBEXResultStatusPair<FENROBEXResponse> respons = await _communicationService.RequestAsync(req, s.RootServer.URL);
                if (respons.ResponseStatus != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<string>>(null, respons.ResponseStatus);
                }
                FENROBEXRecordBase responseRecord = respons.Response.GetRecord(0);
                if (responseRecord is ErrorRecord)
                {
                    ErrorRecord errorRecordSent = responseRecord as ErrorRecord;
                    return new FENROBEXResultStatusPair<IEnumerable<string>>(null, errorRecordSent.Status);
                }
                var opRecord = responseRecord as OperationResponseRecord;
                if (opRecord == null)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<string>>(null, PQZStatus.GeneralFailure);
                }
                if (opRecord.Status != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<string>>(null, opRecord.Status);
                }
                ListValuesContainer<string> databaseNames;
                // If ServerDbNameList is missing from the result, control goes on to the final
                // return.
                if (opRecord.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.ServerDbNameList, out databaseNames))
                {
                    return new FENROBEXResultStatusPair<IEnumerable<string>>(databaseNames, PQZStatus.OK);
                }
            }
            catch (Exception error)
            {
                UILoggerUtils.LogException(error);
            }
            // Reached when the name list is missing or an exception was logged; both cases report
            // OK with an empty list, so the caller cannot tell them apart from a server that has
            // no databases.
            return new FENROBEXResultStatusPair<IEnumerable<string>>(new List<string>(), PQZStatus.OK);
        }

        /// <summary>
        /// Requests the feeder and device map from one named external database through a
        /// FeederDeviceMapRecalc operation and returns the operation's whole result container. The
        /// parameters and status checks match GetDBNamesOfServer, with OpDBName added. There is no
        /// try/catch here, so an exception from building the request or from RequestAsync reaches
        /// the code that awaits this task rather than being logged.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetDeviceAndFeederMapFromExternalDB(
            ServerCompositeKey server,
            DataBaseType databaseType,
            string DBURL,
            string userName,
            string password,
            string unitType, string dbName)
        {
            Server s = GetServer(server);
            if (null == s)
            {
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null,
                                                                    PQZStatus.NoSuchSession | PQZStatus.InvalidDataGiven);
            }
            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), s.SessionID);
            ConfigurationParameterAndValueContainer operationParamsContainer = new ConfigurationParameterAndValueContainer();
            operationParamsContainer.AddParamWithValue<string>(
                StandardConfigurationEnum.OpDBType,
                databaseType.ToString());
            operationParamsContainer.AddParamWithValue<string>(StandardConfigurationEnum.OpServerURL, DBURL);
            operationParamsContainer.AddParamWithValue<string>(StandardConfigurationEnum.OpDBUserName, userName);
            operationParamsContainer.AddParamWithValue<string>(StandardConfigurationEnum.OpDBPassword, password);
            operationParamsContainer.AddParamWithValue<string>(StandardConfigurationEnum.RdtUnitType, unitType);
            operationParamsContainer.AddParamWithValue<string>(StandardConfigurationEnum.OpDBName, dbName);
            OperationRequestRecord recordToSend = new OperationRequestRecord(s.ID,
                                                                             OperationType.FeederDeviceMapRecalc,
                                                                             operationParamsContainer);
            req.AddRecord(recordToSend);
            FENROBEXResultStatusPair<FENROBEXResponse> response = await _communicationService.RequestAsync(req, s.RootServer.URL);
            if (response.ResponseStatus != PQZStatus.OK)
            {
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, response.ResponseStatus);
            }
            // Only the first record is examined; any further records in the response are ignored.
            FENROBEXRecordBase responseRecord = response.Response.GetRecord(0);
            if (responseRecord is ErrorRecord)
            {
                ErrorRecord errorRecordSent = responseRecord as ErrorRecord;
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, errorRecordSent.Status);
            }
            OperationResponseRecord opRecord = responseRecord as OperationResponseRecord;
            if (opRecord == null)
            {
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.GeneralFailure);
            }
            if (opRecord.Status != PQZStatus.OK)
            {
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, opRecord.Status);
            }
            // The container is returned as the server sent it, and callers pull the map entries
            // out of it themselves.
            return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(opRecord.OperationConfigurationResult, PQZStatus.OK);
        }
    }
}
