/*
 * Reads configuration from servers through the communication service and reshapes it for the
 * client. GetConfigurationForAddAsync requests one configuration group for a channel, then filters
 * and translates the returned parameters. For the Channel group it also appends the channel's
 * path, ID and offset. GetAllFetchedFromDeviceParameters asks for a component's supported
 * parameters and keeps the ones that pass its recalculation filters. The two private lookups query
 * each logged-in server in turn for components, matching either a converter code or a permitted
 * file extension. Each request carries a single record, and only record 0 of each response is
 * read.
 */
namespace FENROBEX.Client.CoreModule.Services
{
    using FENROBEX.Client.CoreModule.Services;
    using FENROBEX.Client.CoreModule.ViewModels;
    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Data.Configurations;
    using FENROBEX.Client.Infrastructers.Enums;
    using FENROBEX.Client.Infrastructers.Events;
    using FENROBEX.Client.Infrastructers.Services;
    using FENROBEX.CommonUI.Data;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Measurements.ParameterOfUnit;
    using FENROBEX.Data.RecordsContainer;
    using FENROBEX.Data.RecordsContainer.Records;
    using FENROBEX.Translator;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using Group = FENROBEX.Data.Measurements.Enums.Group;

    /// <summary>
    /// Configuration Service Implementation
    /// using Translation manager instance - to translate the converter code to a friendly name
    /// using CommunicationService instance - to send/receive messages to/from the server application
    /// </summary>
    public partial class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Get transmit channel parameter names and connection type
        /// </summary>
        /// <param name="server">channel</param>
        /// <param name="serverDataSouceConfiguration">configuration group to read</param>
        /// <returns></returns>
        public async Task<FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>> GetConfigurationForAddAsync(Server server, ServerDataSourceConfiguration serverDataSouceConfiguration)
        {
            // The session ID comes from the root server and the request goes to the root server's
            // URL, while the record below addresses the channel itself by server.ID.
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            GetInstantConfigurationRecord cfr = new GetInstantConfigurationRecord(server.ID, GetServerConfigurationsByGroup(serverDataSouceConfiguration));
            // If the group maps to no parameters, an empty OK result is returned and no request is
            // sent.
            if (cfr.RequestedParameters.Count == 0)
            {
                IEnumerable<IClientConfigurationParameterAndValue> values = new List<IClientConfigurationParameterAndValue>();
                return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(values, FENROBEX.Data.Common.PQZStatus.OK);
            }
            request.AddRecord(cfr);
            FENROBEXResponse response = (await this._communicationService.RequestAsync(request, server.RootServer.URL)).Response;

            // Only record 0 is read, matching the single record added above. A missing record maps
            // to NoSuchRecord, and an ErrorRecord passes its own status through.
            FENROBEXRecordBase record = response.GetRecord(0);
            if (record == null)
                return FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>.GetErrorResult(PQZStatus.NoSuchRecord);
            else if (record is ErrorRecord)
            {
                return FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>.GetErrorResult(((ErrorRecord)record).Status);
            }
            // Any other record type also yields NoSuchRecord.
            InstantConfigurationRecord cr = record as InstantConfigurationRecord;
            if (cr == null)
                return FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>.GetErrorResult(PQZStatus.NoSuchRecord);
            List<IClientConfigurationParameterAndValue> values1 = new List<IClientConfigurationParameterAndValue>();
            // OffsetValue is held back during the loop and added only for the Channel group, so it
            // ends up after the ChannelPath and session entries.
            ConfigurationParameterAndValue offsetValue = null;

            ConfigurationParameterAndValue customSiteId;
            ConfigurationParameterAndValue dataSourceChannelImplementationTypeValue;
            // Only the presence of these parameters matters here. If CustomSiteId is present,
            // Prefix and PgdTimeout are dropped. Otherwise, if PgdTimeout is present, only Prefix
            // is dropped. As a result, Prefix is kept only when neither of the other two came
            // back.
            if (cr.Configuration.TryGetConfigurationParameterandValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CustomSiteId), out dataSourceChannelImplementationTypeValue))
            {
                cr.Configuration.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Prefix));
                cr.Configuration.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PgdTimeout));
            }
            else if (cr.Configuration.TryGetConfigurationParameterandValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PgdTimeout), out customSiteId))
            {
                cr.Configuration.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Prefix));
            }
            // Most entries pass server.IsAdmin() as the third constructor argument. MonitorName
            // and the entries added for the Channel group pass false instead.
            foreach (var item in cr.Configuration.GetAllConfigurationsParameterAndValues())
            {
                //has to stay as a string for now till we strap security
                if (item.ConfigurationParameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MonitorName)))
                {
                    // MonitorName gets false for both flags, whatever the server's admin state.
                    values1.Add(new ClientConfigurationParameterAndValue(item, false, false));
                    continue;
                }

                // The value is cast directly to FENROBEXValue<string>, so a value of another type
                // throws InvalidCastException and faults the returned task.
                if (item.ConfigurationParameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ConverterCode)))
                {
                    // translate the converterCode to a friendly name
                    string converterCode = ((FENROBEXValue<string>)(item.ConfigurationValue)).Value;
                    // The code itself is the fallback, so a code with no translation is shown
                    // unchanged. For example, "X" with no entry stays "X".
                    string converterFriendlyName = TranslationManager.Instance.TranslateOrSetDefault(converterCode, converterCode);
                    // A new pair is built from the enum rather than reusing item, so the shown
                    // value is the friendly name instead of the raw code.
                    ConfigurationParameterAndValue convertToFriendlyName =
                        new ConfigurationParameterAndValue(StandardConfigurationEnum.ConverterCode, new FENROBEXValue<string>(converterFriendlyName, FENROBEXType.STRING));
                    values1.Add(new ClientConfigurationParameterAndValue(convertToFriendlyName, false, server.IsAdmin()));
                    continue;
                }

                if (item.ConfigurationParameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.OffsetValue)))
                {
                    // If OffsetValue appears more than once, the last one is kept.
                    offsetValue = item;
                    continue;
                }

                if (item.ConfigurationParameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CustomSiteId)))
                {
                    // A value that is not a string counts as empty. A null or "" site ID is left
                    // out of the result.
                    string converterCode = item.ConfigurationValue is FENROBEXValue<string> ? ((FENROBEXValue<string>)(item.ConfigurationValue)).Value : String.Empty;
                    if (converterCode != null && converterCode.ToString() != "")
                    {
                        values1.Add(new ClientConfigurationParameterAndValue(item, false, server.IsAdmin()));
                    }
                    continue;
                }

                if (item.ConfigurationParameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PgdTimeout)))
                {
                    // A value that is not a double counts as 0. The timeout is listed only when it
                    // is greater than 0, so 30.0 is shown and 0 or -1 is hidden.
                    Double converterCode = item.ConfigurationValue is FENROBEXValue<Double> ? ((FENROBEXValue<Double>)(item.ConfigurationValue)).Value : 0;
                    if (converterCode > 0)
                    {
                        values1.Add(new ClientConfigurationParameterAndValue(item, false, server.IsAdmin()));
                    }
                    continue;
                }

                if (item.ConfigurationParameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Prefix)))
                {
                    // Prefix is listed only when it is an int greater than 0. Any other type
                    // counts as 0 and is hidden.
                    int converterCode = item.ConfigurationValue is FENROBEXValue<int> ? ((FENROBEXValue<int>)(item.ConfigurationValue)).Value : 0;
                    if (converterCode > 0)
                    {
                        values1.Add(new ClientConfigurationParameterAndValue(item, false, server.IsAdmin()));
                    }
                    continue;
                }

                // Any parameter not matched above is passed through unchanged.
                values1.Add(new ClientConfigurationParameterAndValue(item, false, server.IsAdmin()));
            }
            // Only the Channel group adds entries. Every other group, listed or not, leaves the
            // list as built.
            switch (serverDataSouceConfiguration.ServerGroup)
            {
                case ServerConfigurationGroup.Channel:
                    // ChannelPath carries the channel's own URL, not the root server's, with
                    // status WriteSucceeded.
                    ConfigurationParameterAndValue channelPathValue = new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ChannelPath), new FENROBEXValue<string>(server.URL, FENROBEXType.STRING), PQZStatus.WriteSucceeded);
                    values1.Add(new ClientConfigurationParameterAndValue(channelPathValue, false, false));

                    // Despite the STD_SESSION_ID parameter, the value stored is the text of
                    // server.ID.
                    ConfigurationParameterAndValue channelId = new ConfigurationParameterAndValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SESSION_ID), new FENROBEXValue<string>(server.ID.ToString(), FENROBEXType.STRING), PQZStatus.WriteSucceeded);
                    values1.Add(new ClientConfigurationParameterAndValue(channelId, false, false));

                    // The offset held back in the loop goes last, and only if the server returned
                    // one.
                    if (offsetValue != null)
                        values1.Add(new ClientConfigurationParameterAndValue(offsetValue, false, server.IsAdmin()));

                    break;
                case ServerConfigurationGroup.General:
                case ServerConfigurationGroup.Communication:
                case ServerConfigurationGroup.Storage:
                case ServerConfigurationGroup.Exception:
                case ServerConfigurationGroup.RetentionPolicy:
                case ServerConfigurationGroup.Security:
                case ServerConfigurationGroup.DataManipulationTask:
                case ServerConfigurationGroup.Reports:
                case ServerConfigurationGroup.InterruptionsGathering:
                case ServerConfigurationGroup.InterruptionsAnalysis:
                case ServerConfigurationGroup.Alarms:
                case ServerConfigurationGroup.MailServerSettings:
                default:
                    // no changes
                    break;
            }

            return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(values1, PQZStatus.OK);
        }

        #region Private Methods

        /// <summary>
        /// Asks for the supported parameters of component compID and keeps those that pass the
        /// filters below. A non-OK status, a record that is not an InstantConfigurationRecord, or a
        /// missing ParametersUnits value all yield an empty ParameterRecalcObject. The session is
        /// server.SessionID, but the URL is the root server's.
        /// </summary>
        public async Task<ParameterRecalcObject> GetAllFetchedFromDeviceParameters(Guid compID, Server server, bool includeAll = false)
        {
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);

            request.AddRecord(CreateSupportedParametersComponentRequest(compID));

            var res = await this._communicationService.RequestAsync(request, server.RootServer.URL);
           

            String groupStr;
            FENROBEX.Data.Measurements.Enums.CalculationBase calcBase;
            List<MeasurementParameterBase> mpl = new List<MeasurementParameterBase>();

            // Any status other than OK falls through to the empty result at the end.
            if (res.ResponseStatus == FENROBEX.Data.Common.PQZStatus.OK)
            {
                var records = res.Response.GetRecord(0);
                var obj = records as FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord;
                if (obj != null)
                {
                    List<MeasurementParameterBase> mbs = new List<MeasurementParameterBase>();
                    Group dummyGroup; // Shoter won't have group value defined
                    String strUnitsNames;
                    // ParametersUnits holds a string that ReadParameterOfUnits parses into the
                    // list of ParameterOfUnit entries. Without it, mbs stays empty.
                    if (obj.Configuration.TryGetConfigurationValue(FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.ParametersUnits), out strUnitsNames))
                    {
                        List<ParameterOfUnit> pouL = ParameterOfUnitUtils.ReadParameterOfUnits(strUnitsNames);

                        // Parameters whose group is one of these three are excluded.
                        HashSet<Group> hsGS = new HashSet<Group>()
                        {
                            Group.Periodic10Minutes,
                            Group.Periodic3Seconds,
                            Group.CurrentStatus
                        };

                        foreach (var v in pouL)
                        {
                            // The first filter is IsParameterCanBeRecalculated with includeAll.
                            // Entries it rejects never reach the group and calculation-base
                            // checks.
                            if (IsParameterCanBeRecalculated(includeAll, v))
                            {
                                try
                                {
                                    v.GetGroupAndCalcBase(out groupStr, out calcBase);

                                    // Entries whose calculation base is CycBase or NrmBase are
                                    // skipped.
                                    if ((calcBase == CalculationBase.CycBase) || (calcBase == CalculationBase.NrmBase))
                                        continue;

                                    // The group string must parse as a Group value, or the entry
                                    // is dropped. Enum.TryParse is case-sensitive here and also
                                    // accepts numeric strings. For example, "Foo" is dropped,
                                    // while "Periodic3Seconds" parses but is then excluded by
                                    // hsGS.
                                    var groupStrParced = Enum.TryParse<Group>(groupStr, out dummyGroup); // parce the grup to see it Shoter is needed
                                    if (!groupStrParced)
                                        continue;

                                    if (hsGS.Contains(dummyGroup))
                                        continue;

                                    MeasurementParameterBase pmb = v.GetParameterBase();
                                    mbs.Add(pmb);
                                }
                                catch (Exception exc)
                                {
                                    // An exception from one entry skips only that entry, so a
                                    // single bad entry does not abort the whole list.
                                    continue;
                                }
                            }
                        }
                    }

                    // The result is returned even when no entry passed the filters.
                    return new ParameterRecalcObject(mbs);
                }
            }

            // mpl is never filled, so this path always returns an empty set.
            return new ParameterRecalcObject(mpl);
        }

        /// <summary>
        /// Maps each connected server to the components whose ConverterCode matches
        /// converterCode or is NOT_SPECIFY_STRING. Servers that are not connected, that
        /// fail, or that have no match get no entry, so callers must handle a missing key. Each
        /// server is queried synchronously in turn, so the total wait grows with the server count.
        /// </summary>
        private Dictionary<ServerCompositeKey, IEnumerable<Guid>> GetConverterCodesFromServers(IEnumerable<Server> servers, string converterCode)
        {
            Dictionary<ServerCompositeKey, IEnumerable<Guid>> retVal = new Dictionary<ServerCompositeKey, IEnumerable<Guid>>();

            // The same parameter object is used for the request and for the lookup in each
            // returned configuration, so the two must match as keys.
            var baseConfig = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ConverterCode);

            foreach (Server sr in servers)
            {
                if (sr.ConnectionState == ConnectionState.LoggedIn)
                {
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), sr.SessionID);

                    List<ConfigurationParameterBase> parameters = new List<ConfigurationParameterBase>()
                    {
                        baseConfig,
                    };
                    // One request per server asks only for the ConverterCode value of components,
                    // using ComponentAndChildren and a null argument in the fourth position.
                    ObjectsRequestRecord cr = new ObjectsRequestRecord(sr.ID, ObjectType.ComponentAndChildren, ObjectFilterType.Components, null, parameters);
                    request.AddRecord(cr);
                    // This is a blocking Request call, so each server is waited on before the next
                    // is queried.
                    var response = this._communicationService.Request(request, sr.URL);

                    if (response.ResponseStatus == PQZStatus.OK)
                    {
                        FENROBEXRecordBase record = response.Response.GetRecord(0);
                        if (record != null)
                        {
                            var ocr = record as ObjectsResponseRecord;
                            if (ocr != null)
                            {
                                List<Guid> comps = new List<Guid>();
                                foreach (var entry in ocr.ObjectsAndConfigurations)
                                {
                                    ConfigurationParameterAndValue parametersA;
                                    if (entry.Value.TryGetValue(baseConfig, out parametersA))
                                    {
                                        // Null values are skipped, and values that are not strings
                                        // are ignored by the cast below.
                                        if (parametersA.ConfigurationValue == null)
                                            continue;
                                        FENROBEXValue<string> ds = parametersA.ConfigurationValue as FENROBEXValue<string>;
                                        if (ds != null)
                                        {
                                            // Plain string equality is used, so the match is exact
                                            // and case-sensitive. With converterCode "A", values
                                            // "A" and NOT_SPECIFY_STRING match, but "a" does not.
                                            if (ds.Value == converterCode || ds.Value == NOT_SPECIFY_STRING)
                                            {
                                                comps.Add(entry.Key);
                                            }
                                        } 
                                    }
                                }

                                if (comps.Count > 0)
                                {
                                    // The indexer overwrites, so if two servers produce the same
                                    // composite key, the later server's list wins.
                                    retVal[sr.GetServerCompositeKey()] = comps;
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }
      
        /// <summary>
        /// Follows the same per-server pattern as the converter-code lookup, but keeps components
        /// whose PermittedFileExtensions list contains filesExtention. Only logged-in servers are
        /// queried, one after another and synchronously. A server that fails, returns no
        /// ObjectsResponseRecord, or has no match gets no key.
        /// </summary>
        private Dictionary<ServerCompositeKey, IEnumerable<Guid>> GetFilesExtsFromServers(IEnumerable<Server> servers, string filesExtention)
        {
            Dictionary<ServerCompositeKey, IEnumerable<Guid>> retVal = new Dictionary<ServerCompositeKey, IEnumerable<Guid>>();

            var baseConfig = FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PermittedFileExtensions);

            foreach (Server sr in servers)
            {
                if (sr.ConnectionState == ConnectionState.LoggedIn)
                {
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), sr.SessionID);

                    List<ConfigurationParameterBase> parameters = new List<ConfigurationParameterBase>()
                    {
                        baseConfig,
                    };
                    ObjectsRequestRecord cr = new ObjectsRequestRecord(sr.ID, ObjectType.ComponentAndChildren, ObjectFilterType.Components, null, parameters);
                    request.AddRecord(cr);
                    var response = this._communicationService.Request(request, sr.URL);

                    if (response.ResponseStatus == PQZStatus.OK)
                    {
                        FENROBEXRecordBase record = response.Response.GetRecord(0);
                        if (record != null)
                        {
                            var ocr = record as ObjectsResponseRecord;
                            if (ocr != null)
                            {
                                List<Guid> comps = new List<Guid>();
                                foreach (var entry in ocr.ObjectsAndConfigurations)
                                {
                                    ConfigurationParameterAndValue parametersA;
                                    if (entry.Value.TryGetValue(baseConfig, out parametersA))
                                    {
                                        if (parametersA.ConfigurationValue == null)
                                            continue;

                                        // Values that are not a string list container are ignored,
                                        // as are null values above.
                                        FENROBEXValue<FENROBEX.Data.Common.Values.ListValuesContainer<string>> ds = parametersA.ConfigurationValue as FENROBEXValue<FENROBEX.Data.Common.Values.ListValuesContainer<string>>;

                                        if (ds != null)
                                        {
                                            // Each listed extension is compared exactly and
                                            // case-sensitively. A component whose list holds the
                                            // extension twice is added twice. For example, ["csv",
                                            // "csv"] with "csv" adds its Guid two times.
                                            foreach (string s in ds.Value)
                                            {
                                                if (s == filesExtention)
                                                    comps.Add(entry.Key);
                                            }
                                        }
                                    }
                                }

                                if (comps.Count > 0)
                                {
                                    // As in the converter lookup, a repeated composite key keeps
                                    // the last server's list.
                                    retVal[sr.GetServerCompositeKey()] = comps;
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        #endregion
    }
}
