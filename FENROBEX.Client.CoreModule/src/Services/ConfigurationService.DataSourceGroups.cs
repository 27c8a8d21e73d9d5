/*
 * Fetches configuration group names from a connected server for a set of components, then fetches
 * the per-group configuration of one component's data source group. GetDataSourcesGroupNamesAsync
 * sends one GetDataSourcesGroupName record per component in a single request. It intersects the
 * returned group lists and adjusts them for tags, the single component's unit type and the
 * application type, then sorts them and puts "Log" first. GetGroupConfigurationAsync makes two
 * round trips: first it asks the server for the group list, then it sends one request with a
 * record per group and maps the answers back to group names by position. Its failures, including
 * caught exceptions, come back as the status of the result pair together with whatever groups were
 * filled so far.
 */
#region Using Directives

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

#endregion Using Directives

namespace FENROBEX.Client.CoreModule.Services
{
    public partial class ConfigurationService : IConfigurationService
    {
        #region IConfigurationService Members

        #region Methods
        /// <summary>
        /// Returns the groups that every selected component has, as display names. A null set gives
        /// OperationFailed, and so does a missing or disconnected server.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<string>>> GetDataSourcesGroupNamesAsync(ServerCompositeKey sk, IEnumerable<Guid> comps)
        {
            if (comps == null)
                return FENROBEXResultStatusPair<IEnumerable<string>>.GetErrorResult(PQZStatus.OperationFailed);

            // An empty set returns OK with a null value, not an empty list.
            if (comps.Count() == 0)
                return new FENROBEXResultStatusPair<IEnumerable<string>>(null, PQZStatus.OK);

            var server = this._dataService.GetServer(sk);
            if (server == null || server.ConnectionState == Infrastructers.Enums.ConnectionState.DISCONNECTED)
                return FENROBEXResultStatusPair<IEnumerable<string>>.GetErrorResult(PQZStatus.OperationFailed);

            // The request is keyed by a fresh Guid and the root server's session, and it carries
            // every component's record so the server answers in one round trip.
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

            foreach (Guid compGuid in comps)
            {
                OperationRequestRecord operationRequestRecord = new OperationRequestRecord(compGuid, OperationType.GetDataSourcesGroupName, new ConfigurationParameterAndValueContainer());

                request.AddRecord(operationRequestRecord);
            }

            var result = await this._communicationService.RequestAsync(request, server.RootServer.URL);
            if (result.ResponseStatus != PQZStatus.OK)
                return FENROBEXResultStatusPair<IEnumerable<string>>.GetErrorResult(result.ResponseStatus);

            //Now Get the data sources groups and get the common groups [intersection of the all groups]

            List<string> response = null;

            // Records that failed, carry no result or lack DATA_SOURCES_GROUPS are skipped, so
            // they do not narrow the intersection.
            foreach (OperationResponseRecord operationResponseRecord in result.Response.GetRecords().OfType<OperationResponseRecord>())
            {
                if (operationResponseRecord.Status != PQZStatus.OK ||
                    operationResponseRecord.OperationConfigurationResult == null || operationResponseRecord.OperationConfigurationResult.Count <= 0)
                    continue;

                if (!operationResponseRecord.OperationConfigurationResult.TryGetConfigurationValue
                                        (StandardConfigurationEnum.DATA_SOURCES_GROUPS, out ListValuesContainer<string> groups))
                    continue;

                // Null or empty names are dropped before intersecting.
                List<string> groupList = new List<string>();
                foreach (var group in groups.ToList())
                {
                    if (!string.IsNullOrEmpty(group))
                        groupList.Add(group);
                }

                // The first usable record seeds the list and each later one narrows it. Example:
                // [General, Energy, DataBase] then [DataBase, General] gives [General, DataBase],
                // since Intersect keeps the first list's order.
                if (response == null)
                    response = groupList;
                else
                    response = response.Intersect(groupList).ToList();
            }

            // When no record was usable, an empty list is returned as OK, without Log, Tags or
            // type-specific groups.
            if (response == null)
                return new FENROBEXResultStatusPair<IEnumerable<string>>(new List<string>(), PQZStatus.OK);

            // The Common group is not offered as a choice here.
            response.Remove(ConfigurationGroupEnum.Common.ToString());

            //If the device has any tags add tags
            if (!server.RootServer.Tags.IsEmpty)
                response.Add("Tags");

            //Next add the component specific groups if a single component is selected

            if (comps.Count() == 1)
            {
                // Type-specific groups are added only when exactly one component is selected, the
                // server knows it and it has STD_COMPONENT_TYPE. If the type text does not parse,
                // the component is treated like any type other than NonPowerQualityMeter.
                Guid compGuid = comps.First();
                string componentTypeText = null;

                if (server.TryGetComponent(compGuid, out Component found) &&
                    found.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENT_TYPE, out componentTypeText))
                {
                    if (Enum.TryParse(componentTypeText, out ComponentUnitTypeEnum componentUnitType))
                    {
                        // A NonPowerQualityMeter loses the acquisition, energy and query settings
                        // groups and gains RemoteInterface. Every other parsed type gains the
                        // advanced and power quality groups.
                        if (componentUnitType == ComponentUnitTypeEnum.NonPowerQualityMeter)
                        {
                            response.Remove("DataAcquisitionAndProcessing");
                            response.Remove("Energy");
                            response.Remove("QuerySettings");
                            response.Add("RemoteInterface");
                        }
                        else
                        {
                            response.Add("AdvancedComponentConfiguration");
                            response.Add("PowerQuality");
                        }
                    }
                    else
                    {
                        response.Add("AdvancedComponentConfiguration");
                        response.Add("PowerQuality");
                    }

                }
            }

            // In the Tracking application only these four names survive the filter below,
            // including any type-specific groups added above.
            HashSet<string> addedSettings = new HashSet<string>()
                { "DataAcquisitionAndProcessing", "DataBase", "General", "Tags"};

            if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Tracking)
            {
                // Every earlier entry was kept, so the first match of response[i] is at i itself.
                // Decrementing i then re-checks the element that shifted into that slot. Example:
                // [Energy, General] removes Energy at i=0, i becomes -1, and the next pass checks
                // General at 0.
                for (int i = 0; i < response.Count; i++)
                {
                    if (!addedSettings.Contains(response[i]))
                    {
                        response.Remove(response[i]);
                        i--;
                    }
                }
            }

            // Sorting happens before Log is inserted, so Log ends up first whatever the comparer's
            // order. It is also added after the Tracking filter, so it is never removed.
            response.Sort(new Infrastructers.Data.Configurations.GroupsComparer());

            response.Insert(0, "Log");

            return new FENROBEXResultStatusPair<IEnumerable<string>>(response, PQZStatus.OK);
        }

        /// <summary>
        /// Returns a dictionary from each group name, with COMMON_CONFIGURATIONS first, to that
        /// group's parameters for the first component of the configuration.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>> GetGroupConfigurationAsync(BaseDataSourceConfiguration configuration)
        {
            // The server lookup happens outside the try. A missing server gives ServerNotFound
            // with an empty dictionary.
            Server server = this._dataService.GetServer(configuration.ServerKey);

            Dictionary<string, ConfigurationParameterAndValueContainer> response =
                new Dictionary<string, ConfigurationParameterAndValueContainer>();

            // When configuration is not a ComponentDataSourceConfiguration or has no components,
            // compGuid stays Guid.Empty and the lookup below searches for a component with that
            // ID.
            ComponentDataSourceConfiguration componentDataSourceConfiguration
                = configuration as ComponentDataSourceConfiguration;

            ListValuesContainer<string> groupNames = new ListValuesContainer<string>(); // List of groups that will be fetched

            if (server == null)
                return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>
                    (response, PQZStatus.ServerNotFound);

            try
            {
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);

                ConfigurationParameterAndValueContainer parameterContainer = new ConfigurationParameterAndValueContainer();

                Guid compGuid = Guid.Empty;

                if (componentDataSourceConfiguration != null && componentDataSourceConfiguration.Components != null
                    && componentDataSourceConfiguration.Components.Count() > 0)
                    compGuid = componentDataSourceConfiguration.Components.FirstOrDefault();

                var component = server.GetAllComponents().Where(x => x.ID == compGuid).FirstOrDefault();

                ComponentUnitTypeEnum unitType = default(ComponentUnitTypeEnum);

                // The component must exist on the server and report a unit type, otherwise
                // InvalidParameters is returned.
                if (component == null || !component.TryGetUnitType(out unitType))
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>
                    (response, PQZStatus.InvalidParameters);

                // The first request asks for the group list of this data source group. Its record
                // is addressed to server.ID rather than to the component.
                parameterContainer.AddParamWithValue(StandardConfigurationEnum.COMPONENT_GUID, compGuid.ToString());
                parameterContainer.AddParamWithValue(StandardConfigurationEnum.STD_COMPONENT_TYPE, unitType.ToString());
                parameterContainer.AddParamWithValue(StandardConfigurationEnum.DATA_SOURCES_GROUP_NAME, componentDataSourceConfiguration.GroupCode);

                OperationRequestRecord operationRequestRecord
                    = new OperationRequestRecord(server.ID, OperationType.GetGroupListConfiguration, parameterContainer);

                request.AddRecord(operationRequestRecord);

                var result = await this._communicationService.RequestAsync(request, server.RootServer.URL);

                if (result.ResponseStatus != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>
                        (response, result.ResponseStatus);

                // Only the first response record is read. An ErrorRecord returns its own status,
                // and any other non-operation record returns OperationFailed.
                FENROBEXRecordBase record = result.Response.GetRecord(0);

                if (record is ErrorRecord)
                {
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>
                        (response, ((ErrorRecord)record).Status);
                }

                if (!(record is OperationResponseRecord operationResponseRecord))
                {
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>
                        (response, PQZStatus.OperationFailed);
                }

                // Only the first parameter/value pair of the result is used, and a missing one
                // gives InvalidParameters.
                var p = operationResponseRecord.OperationConfigurationResult.GetAllConfigurationsParameterAndValues().FirstOrDefault();

                if (p == null)
                {
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>
                       (response, PQZStatus.InvalidParameters);
                }

                // If the value is a string list, COMMON_CONFIGURATIONS is placed ahead of the
                // server's names. Otherwise groupNames stays empty and the second request carries
                // no records.
                if (p.ConfigurationValue is FENROBEXValue<ListValuesContainer<string>> groupList)
                {
                    groupNames.Add(ConfigurationParametersUtils.COMMON_CONFIGURATIONS);
                    groupNames.AddRange(groupList.Value.ToList());
                }

                if (groupNames == null)
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>
                       (response, PQZStatus.InvalidParameters);

                //Now Fetch each group configuration
                request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
           
                // Each group gets its own record in one request, addressed to the first component.
                // The record order sets which answer belongs to which group.
                foreach (string str in groupNames.ToList())
                {
                    parameterContainer = new ConfigurationParameterAndValueContainer();

                    parameterContainer.AddParamWithValue(StandardConfigurationEnum.STD_COMPONENT_TYPE, unitType.ToString());
                    parameterContainer.AddParamWithValue(StandardConfigurationEnum.DATA_SOURCES_GROUP_NAME, componentDataSourceConfiguration.GroupCode);
                    parameterContainer.AddParamWithValue(StandardConfigurationEnum.CONFIGURATION_GROUP_NAME, str);

                    operationRequestRecord
                        = new OperationRequestRecord(componentDataSourceConfiguration.Components.FirstOrDefault(), OperationType.GetDataSourceGroupConfiguration, parameterContainer);

                    request.AddRecord(operationRequestRecord);
                }

                result = await this._communicationService.RequestAsync(request, server.RootServer.URL);

                if (result.ResponseStatus != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>
                        (response, result.ResponseStatus);

                var responseList = result.Response.GetRecords();

                // Answers are matched to groupNames by index, so the server must reply in request
                // order with no more records than groups. Example: groupNames [COMMON, General]
                // puts responseList[1] under General. Any ErrorRecord or unexpected record stops
                // the loop and returns the groups filled so far.
                for (int i = 0; i < responseList.Count; i++)
                {
                    ConfigurationParameterAndValueContainer finalContainer = new ConfigurationParameterAndValueContainer();

                    if (responseList[i] is ErrorRecord)
                    {
                        return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>
                            (response, ((ErrorRecord)responseList[i]).Status);
                    }

                    if (!(responseList[i] is OperationResponseRecord orr))
                    {
                        return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>
                            (response, PQZStatus.OperationFailed);
                    }

                    foreach (ConfigurationParameterAndValue cpav in orr.OperationConfigurationResult.GetAllConfigurationsParameterAndValues())
                        finalContainer.Add(cpav);

                    // The indexer is used, so a repeated group name overwrites its earlier entry
                    // instead of throwing as Add would.
                    response[groupNames[i]] = finalContainer;
                }
            }
            catch(Exception ex)
            {
                // Any exception is logged and reported as OperationFailed, holding whatever
                // groups were filled before the failure.
                UILoggerUtils.LogException(ex, false);

                return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>
                            (response, PQZStatus.OperationFailed);
            }

            // Reached only when every answer was an operation response.
            return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>
                            (response, PQZStatus.OK);
        }
        #endregion
        #endregion

    }
}
