/*
 * Fetches configuration parameter sets for components and server groups, finds the configuration
 * groups of components, and sends unit configuration updates to a server. Component groups are
 * read by putting one GetParameters record per component into a single request and merging the
 * successful responses into one group object. The "Tags" group is the exception: when the server's
 * cached tags hold anything, it is answered from that cache. Server groups are not fetched; a
 * fixed parameter list is chosen by group, by local versus remote server and by server version,
 * then filled from cached tags or NoValue. Requests carry the root server's session ID and go to
 * its URL through _communicationService; a unit update sends one configuration record, then
 * optionally recalculates and applies time configurations, in that order.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelroLor;

namespace FENROBEX.Client.CoreModule.Services
{
    public partial class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Returns the component configurations of one group. Any exception in the body is logged
        /// and turned into DataRetrievingFailed, including the one First() throws on an empty
        /// component list in the tag path. A non-OK transport status also ends as
        /// DataRetrievingFailed rather than as the status the server returned.
        /// </summary>
        private async Task<FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>> GetComponentConfigurationsByGroup(
         ComponentDataSourceConfiguration componentConfigurationDataSouceConfiguration
         , Client.Infrastructers.Data.Server server)
        {

            try
            {
                // The request is built before the tag check, so it is only sent when the Tags
                // branch does not return.
                var Prequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);



                // Each component gets its own GetParameters record carrying DataType as the
                // component's string form and the requested GroupCode. Two components give two
                // records in one request.
                foreach (var component in componentConfigurationDataSouceConfiguration.Components)
                {
                    var configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
                    configurationParameterAndValueContainer.AddParamWithValue(StandardConfigurationEnum.DataType,
                        component.ToString());
                    configurationParameterAndValueContainer.AddParamWithValue(StandardConfigurationEnum.GroupCode,
                        componentConfigurationDataSouceConfiguration.GroupCode);
                    var precord = new OperationRequestRecord(component, OperationType.GetParameters
                         , configurationParameterAndValueContainer);
                    Prequest.AddRecord(precord);
                }

                // The "Tags" group is answered locally from RootServer.Tags when that cache is
                // present and non-empty. With a null or empty cache, control falls through to the
                // server request below.
                if (componentConfigurationDataSouceConfiguration.GroupCode == "Tags")
                {
                    var res = new List<IClientConfigurationParameterAndValue>();
                    if (server.RootServer.Tags != null && !server.RootServer.Tags.IsEmpty)
                    {
                        var t = new ConfigurationParameterAndValueContainer();
                        // Only the first component's tags are read, even when several components
                        // were requested.
                        var tagvals = server.RootServer.Tags.GetComponentTagsAndValues(
                            componentConfigurationDataSouceConfiguration.Components.First());
                        // Keyed by parameter, so a parameter listed twice keeps only its last
                        // value.
                        var hs = new Dictionary<ConfigurationParameterBase, BaseValue>();
                        foreach (var ctd in tagvals)
                        {
                            hs[ctd.ConfigurationParameter] = ctd.ConfigurationValue;
                        }
                        // Loops over a copy of the keys.
                        foreach (var parameter in new List<ConfigurationParameterBase>(hs.Keys))
                        {
                            var bv = hs[parameter];
                            t.Add(parameter, bv);
                            // Gets every value the cached tags hold for this parameter; these
                            // widen the parameter's list of values below.
                            var l = server.RootServer.Tags.GetTagValues(parameter);


                            if (parameter.Details != null)
                            {
                                if (parameter.Details.Values != null)
                                {
                                    // Union drops duplicates by BaseValue equality: existing
                                    // values A, B and tag values B, C give A, B, C. The merged
                                    // list is set on the parameter object itself.
                                    var newVal= parameter.Details.Values.Union(l).ToList();
                                    parameter.Details.Values= newVal;
                                }
                                else
                                {
                                    parameter.Details.Values = new List<BaseValue>(l);
                                }

                            }
                            else
                            {
                                // A parameter without Details gets a new one holding just the tag
                                // values.
                                parameter.Details = new ConfigurationParameterDetails();
                                parameter.Details.Values = new List<BaseValue>(l);
                            }
                        }
                        foreach (var ctd in t.GetAllConfigurationsParameterAndValues())
                        {
                            // Each tag entry is wrapped with flags false and true, the same flags
                            // the server-group path uses for values taken from tags.
                            res.Add(new ClientConfigurationParameterAndValue(ctd, false, true));
                        }
                        return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(res,
                            PQZStatus.OK);
                    }
                }


                // The same set is passed to the group constructor and to every AddComponent call,
                // so all components in this response share it.
                var comptags = new HashSet<ConfigurationParameterBase>();
                var result =
               await _communicationService.RequestAsync(Prequest, server.RootServer.URL);

                if (result.ResponseStatus == PQZStatus.OK)
                {
                    Client.Infrastructers.Data.Configurations.MultipleComponentConfiguration.MultipleComponentConfigurationGroup
                        mccGroup = null;
                    // Error records, record types other than OperationResponseRecord, and
                    // responses with a non-OK status are skipped.
                    foreach (var component in result.Response.GetRecords())
                    {
                        if (!(component is ErrorRecord))
                        {
                            if (component is OperationResponseRecord)
                            {
                                var r = component as OperationResponseRecord;
                                if (r.Status == PQZStatus.OK)
                                {
                                    // The first successful response creates the group with the
                                    // requested GroupCode; later ones are added to it.
                                    if (mccGroup == null)
                                    {
                                        mccGroup =
                                            new Client.Infrastructers.Data.Configurations.MultipleComponentConfiguration.MultipleComponentConfigurationGroup(
                                                r.ObjectID.Value, r.OperationConfigurationResult
                                                , comptags, componentConfigurationDataSouceConfiguration.GroupCode);
                                    }
                                    else
                                    {
                                        mccGroup.AddComponent(r.ObjectID.Value, r.OperationConfigurationResult,comptags);
                                    }
                                }
                            }
                        }
                    }
                    // When no component response succeeded there is no group, and the result is
                    // DataRetrievingFailed.
                    if (mccGroup == null) return
                        FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>.
                        GetErrorResult(PQZStatus.DataRetrievingFailed);
                    return             new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(mccGroup.GetConfigurations(), PQZStatus.OK);
                }
            }
            catch (Exception Ex)
            {
                UILoggerUtils.LogException(Ex);
                return FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>.GetErrorResult(PQZStatus.DataRetrievingFailed);
            }
            // Reached only when the transport status was not OK.
            return FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>.GetErrorResult(PQZStatus.DataRetrievingFailed);
        }

        /// <summary>
        /// Builds the parameter list for a server group. A value found in the cached tags is used
        /// with the third flag set to true. Otherwise a NoValue of the parameter's type is used. The
        /// status is always Success.
        /// </summary>
        private async Task<FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>> GetServerConfigurationsByGroup(
    ServerDataSourceConfiguration serverDataSouceConfiguration
    , Client.Infrastructers.Data.Server server)
        {
            var res = new List<IClientConfigurationParameterAndValue>();



            // The parameter list comes from the synchronous overload, which looks the server up
            // again by ServerKey rather than using the server argument.
            foreach (var parameter in GetServerConfigurationsByGroup(serverDataSouceConfiguration))
            {

                // With a null Tags cache the ?. stops the whole chain, so val is null and NoValue
                // is used. When the tags hold several values, only the first is taken.
                var val = server.RootServer.Tags?.GetTagValues(parameter).FirstOrDefault();
                if (val != null)
                {
                    res.Add(new ClientConfigurationParameterAndValue(
                            new ConfigurationParameterAndValue(parameter, val),
                            false,true));
                }
                else
                {
                    // Without a tag value, the entry is built with only the false flag.
                    res.Add(new ClientConfigurationParameterAndValue(
                            new ConfigurationParameterAndValue(parameter, new NoValue(parameter.ParameterType)),
                            false));
                }

            }
            return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(res, PQZStatus.OK);
        }

        /// <summary>
        /// Chooses the parameter list for a server group from fixed sets. Groups with no case give
        /// an empty list, and so does RemoteLog on the local server.
        /// </summary>
        private IEnumerable<ConfigurationParameterBase>
    GetServerConfigurationsByGroup(
        ServerDataSourceConfiguration serverDataSouceConfiguration
    )
        {
            var res = new List<ConfigurationParameterBase>();


            var server = _dataService.GetServer(serverDataSouceConfiguration.ServerKey);
            switch (serverDataSouceConfiguration.ServerGroup)
            {
                case ServerConfigurationGroup.ServiceShared:
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IsActive));
                    res.Add(
                        StandardConfigurationMapping.Instance.GetParameterBase(
                            StandardConfigurationEnum.PQZonLogFileTimeFormat));
                    // The remote log level is offered only when the server is not the local
                    // server.
                    if (_dataService.GetLocalServer() != server)
                    {
                        res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                            .PQZRemoteLogLevel));
                    }

                    if (server.GetVersion() >= new Version(1, 0, 3, 0))
                    {
                        res.Add(
                            StandardConfigurationMapping.Instance.GetParameterBase(
                                StandardConfigurationEnum.BestBytesPerTimeSpan));
                    }


                    if (server.GetVersion() >= new Version(1, 0, 5, 22))
                    {
                        res.Add(
                            StandardConfigurationMapping.Instance.GetParameterBase(
                                StandardConfigurationEnum.FirstVidoeScriptTimeout));
                        res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                            .VideoScriptRunTimeOut));
                        res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                            .VideoScriptDistance));
                    }
                    break;
                case ServerConfigurationGroup.Sound:
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .AudioerrorScriptTimeout));
                    break;
                case ServerConfigurationGroup.GridAlert:
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .AddVNSTAlert));
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .AllEventsAlerts));
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .BestLogicAlert));
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .ConsiderConnectivityAlert));
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .GetAverageValueAlert));
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .UsingInstantAlert));
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .AlphaAlert));
                    break;
                case ServerConfigurationGroup.MonitorAlert:
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .statisticalAlarmLowMonitorAlert));
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .AbsoluteLowMonitorAlert));
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .StatisticalAlarmHighMonitorAlert));
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .AbsoluteHighMonitorAlert));
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .AlphaMonitorAlert));
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .BestLogicMonitorAlert));
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .ConsiderConnectivity));
                    break;
                case ServerConfigurationGroup.RemoteLog:
                    // Remote log settings apply only to a remote server; on the local server this
                    // group stays empty.
                    if (_dataService.GetLocalServer() != server)
                    {
                        res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                            .PQZonLogFolder));
                        res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                            .PQZonLogFileMaxSize));
                        res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                            .PQZonLogFilesMaxCount));
                        res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                            .PQZonLogCompression));
                        res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                            .PQZonLogRetentionDays));
                    }
                    break;
                case ServerConfigurationGroup.Communication:
                    res.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                        .FloydControlMap));
                    break;

                default:
                    break;
            }

            return res;
        }

        /// <summary>
        /// Finds the distinct configuration group codes of the given components on one server. An
        /// unknown server key gives ServerNotFound with a null list, and a failed transport status
        /// is passed through as the result status.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<string>>> GetGroupsOfComponents(
            ServerCompositeKey sk, IEnumerable<Guid> comps)
        {
            var d = _dataService.GetServer(sk);
            if (d == null)
            {
                return
                    new FENROBEXResultStatusPair<IEnumerable<string>>(null, PQZStatus.ServerNotFound);
            }

            var Prequest = new FENROBEXRequest(Guid.NewGuid(), d.RootServer.SessionID);

            // Each component gets its own record in the one request, each asking for DataType.
            foreach (var component in comps)
            {
                var p = new ConfigurationParameterAndValueContainer();
                // NoValue serves as the requested value for DataType in this GetParameters
                // request.
                var dataType = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataType);
                p.Add(dataType, new NoValue(dataType.ParameterType));
                var precord = new OperationRequestRecord(component, OperationType.GetParameters, p);
                Prequest.AddRecord(precord);
            }
            var result =
           await _communicationService.RequestAsync(Prequest, d.RootServer.URL);

            if (result.ResponseStatus == PQZStatus.OK)
            {
                // A set, so components sharing a group code are reported once: groups A, A and B
                // give A and B. Responses without a GroupCode value add nothing.
                HashSet<string> res = new HashSet<string>();
                foreach (var component in result.Response.GetRecords())
                {
                    if (!(component is ErrorRecord))
                    {
                        if (component is OperationResponseRecord)
                        {
                            var r = component as OperationResponseRecord;
                            if (r.Status == PQZStatus.OK)
                            {
                                if (r.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.GroupCode, out string groupCode))
                                {
                                    res.Add(groupCode);
                                }
                            }
                        }
                    }
                }
                return
                    new FENROBEXResultStatusPair<IEnumerable<string>>(res, PQZStatus.OK);
            }
            // Unlike GetComponentConfigurationsByGroup, the transport's own failure status is
            // returned here.
            return
                FENROBEXResultStatusPair<IEnumerable<string>>.GetErrorResult(result.ResponseStatus);
        }

        /// <summary>
        /// The method to update configuration for unit, all data in the old configurations and recalculations is included.
        /// </summary>
        /// <param name="serverCompositeKey">key of server that conatins the sent component</param>
        /// <param name="componentID">The component to change configuration for it</param>
        /// <param name="dataSource">The changed configuration info with updated values and timerange of recalculation if needed</param>
        /// <returns></returns>
        public async Task<FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>> UpdateUnitConfigurationAsync(ServerCompositeKey serverCompositeKey, Guid componentID,
            ComponentChangedConfiguration dataSource)
        {
            // An unknown server gives ServerNotFound, and nothing is sent.
            var server = _dataService.GetServer(serverCompositeKey);
            if (server == null)
            {
                return new FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>(null,
                    PQZStatus.ServerNotFound);
            }
            FENROBEXRequest Prequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            var listOfWrongConfigurations = new List<Tuple<ConfigurationParameterBase, PQZStatus>>();

           // The record holds a single time-keyed entry: the updated values stored under the
           // recalculation start. The record itself spans Start to End of that range.
           Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> fullConfigsByTime = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
            fullConfigsByTime[dataSource.RecalcTimeRange.Start] = dataSource.UpdatedValues ;

            var record = new BaseConfigurationRecord(componentID,dataSource.RecalcTimeRange.Start,dataSource.RecalcTimeRange.End, fullConfigsByTime);
            Prequest.AddRecord(record);


            // The status of this request becomes the returned status. The steps below run whether
            // or not it succeeded.
            var res = await _communicationService.RequestAsync(Prequest, server.RootServer.URL,null,default(TimeSpan?),true, "Unit configuration");


            // Recalculation runs only when requested and when the start lies before the current
            // time. It covers Start up to PQZDateTime.MaxValue rather than to the range End, and
            // its result is not checked.
            if (dataSource.Recalculate && dataSource.RecalcTimeRange.Start< PQZDateTime.UtcNowTelroLor)
            {
                await RecalculateParameters(server.GetServerCompositeKey(), new List<Guid>() { componentID },
                    dataSource.RecalcTimeRange.Start, PQZDateTime.MaxValue, dataSource.IgnoreFetchFromDevice);
            }

            // Time configurations are sent with the data source's own ServerKey and its first
            // component, not with serverCompositeKey and componentID.
            if (dataSource.TimeConfigurations != null && dataSource.TimeConfigurations.Count>0)
            {
                var instconfres = await SetInstantConfigurations(dataSource.ServerKey, dataSource.Components.First(),
                    dataSource.TimeConfigurations);
                if (instconfres.ResponseStatus == PQZStatus.OK)
                {

                    // Collects each parameter whose own status is not OK; if three are sent and
                    // one fails, the list holds one tuple with that parameter and its status. A
                    // failed SetInstantConfigurations call as a whole adds nothing.
                    foreach (var configurationParameterAndValue in instconfres.Response
                                 .GetAllConfigurationsParameterAndValues())
                    {
                        if (configurationParameterAndValue.Status != PQZStatus.OK)
                        {
                            listOfWrongConfigurations.Add(new Tuple<ConfigurationParameterBase, PQZStatus>(
                                configurationParameterAndValue.ConfigurationParameter,
                                configurationParameterAndValue.Status));
                        }
                    }
                }
            }


            // The list holds only time-configuration failures, so a failed recalculation does not
            // show here.
            return new FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>(
                listOfWrongConfigurations, res.ResponseStatus);
        }


    }
}
