/*
 * Fetches every configuration group of one component from its server and returns them keyed by
 * group name, each parameter carrying the component's current value. It makes three requests in
 * order: one for the group names, one for the current values, and one batch asking for the
 * parameters of each name. Each later request depends on what the earlier ones returned. Replies
 * of the last batch are matched to names by position. Every exit after the server lookup returns
 * the dictionary as filled so far, paired with the status that ended the run; that dictionary is
 * empty unless the final loop has started.
 */
#define TRACE 



namespace FENROBEX.Client.CoreModule.Services
{
    using FENROBEX.Client.Infrastructers;
    using FENROBEX.Client.Infrastructers.Data;
    using FENROBEX.Client.Infrastructers.Data.Configurations;
    using FENROBEX.Client.Infrastructers.Events;
    using FENROBEX.Client.Infrastructers.Services;
    using FENROBEX.CommonUI.Data;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.Data;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Values;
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



    using Properties;
    using ConfigurationParameterAndValueContainer = FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer;


    public partial class ConfigurationService : IConfigurationService
    {
        public async Task<FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>> GetComponentConfigurationsAsync(BaseDataSourceConfiguration configuration)
        {
            // The configuration is dereferenced before the try block, so a null argument raises to
            // the caller instead of being logged and turned into a status.
            Server server = _dataService.GetServer(configuration.ServerKey);
            var configurations = new Dictionary<string, ConfigurationParameterAndValueContainer>();
            var componentConfiguration = configuration as ComponentDataSourceConfiguration;
            // Group names are collected here in the same order as the records of the third
            // request, because record i of that response is stored under configurationNames[i].
            var configurationNames = new ListValuesContainer<string>();
            if (server == null)
            {
                return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, PQZStatus.ServerNotFound);
            }

            // If the second response carries no record, this stays empty, and every parameter then
            // gets a NoValue instead of a current value.
            var currentValues = new ConfigurationParameterAndValueContainer();
            try
            {
                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                var parameters = new ConfigurationParameterAndValueContainer();
                // Guid.Empty stays as the id when the configuration is not a
                // ComponentDataSourceConfiguration or lists no components; only the first listed
                // component is ever queried.
                Guid componentId = Guid.Empty;
                if (componentConfiguration != null && componentConfiguration.Components != null && componentConfiguration.Components.Count() > 0)
                {
                    componentId = componentConfiguration.Components.FirstOrDefault();
                }

                Component component = null;
                // The boolean result is ignored; the null check below decides whether the
                // component was found.
                server.TryGetComponent(componentId, out component);
                if (component == null)
                {
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, PQZStatus.ComponentNotFound);
                }

                // The component's serial-number value is the identifier, and it is sent with each
                // of the three requests.
                ConfigurationParameterAndValue identifier = component.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SerialNumber));
                parameters.AddParamWithValue<string>(StandardConfigurationEnum.ComponentID, componentId.ToString());
                parameters.Add(identifier.ConfigurationParameter, identifier.ConfigurationValue);
                parameters.AddParamWithValue<string>(StandardConfigurationEnum.GroupCode, componentConfiguration.GroupCode);
                // The names request is addressed to the server's ID, while the two later requests
                // are addressed to the component id.
                var record = new OperationRequestRecord(server.ID, OperationType.GetConfigurationNames, parameters);
                request.AddRecord(record);

                FENROBEXResultStatusPair<FENROBEXResponse> response = await _communicationService.RequestAsync(request, server.RootServer.URL, null, null, false, null);
                if (response.ResponseStatus != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, response.ResponseStatus);
                }

                // Only the first record of the names response is examined; any further records are
                // ignored.
                FENROBEXRecordBase firstRecord = response.Response.GetRecord(0);
                if (firstRecord is ErrorRecord)
                {
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, (firstRecord as ErrorRecord).Status);
                }

                var operationResponse = firstRecord as OperationResponseRecord;
                if (operationResponse == null)
                {
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, PQZStatus.UnexpectedResponse);
                }

                // The names are expected as the first parameter of the result, and any further
                // parameters are not read.
                ConfigurationParameterAndValue namesValue = operationResponse.OperationConfigurationResult.GetAllConfigurationsParameterAndValues().FirstOrDefault();
                if (namesValue == null)
                {
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, PQZStatus.ConfigurationNotFound);
                }

                // When the value is not a string list, configurationNames stays empty, the third
                // request is sent with no records, and an OK reply yields an empty dictionary.
                var names = namesValue.ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>;
                if (names != null)
                {
                    // The common group is put first, so it takes index 0. For example, reported
                    // names A and B give [COMMON, A, B], and the third request then holds three
                    // records.
                    configurationNames.Add(ConfigurationParametersUtils.COMMON_CONFIGURATIONS);
                    configurationNames.AddRange(names.Value.ToList());
                }

                if (configurationNames == null)
                {
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, PQZStatus.ConfigurationNotFound);
                }

                request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                parameters = new ConfigurationParameterAndValueContainer();
                parameters.Add(identifier.ConfigurationParameter, identifier.ConfigurationValue);
                parameters.AddParamWithValue<string>(StandardConfigurationEnum.GroupCode, componentConfiguration.GroupCode);
                // The same first component id as componentId is used as the record target, now
                // with no ComponentID parameter.
                record = new OperationRequestRecord(componentConfiguration.Components.FirstOrDefault(), OperationType.GetCurrentConfiguration, parameters);
                request.AddRecord(record);

                response = await _communicationService.RequestAsync(request, server.RootServer.URL, null, null, false, null);
                if (response.ResponseStatus != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, response.ResponseStatus);
                }

                // A reply with no record is accepted, so the groups are still built, just without
                // current values.
                FENROBEXRecordBase valuesRecord = response.Response.GetRecords().FirstOrDefault();
                if (valuesRecord != null)
                {
                    if (valuesRecord is ErrorRecord)
                    {
                        return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, (valuesRecord as ErrorRecord).Status);
                    }

                    operationResponse = valuesRecord as OperationResponseRecord;
                    if (operationResponse == null)
                    {
                        return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, PQZStatus.UnexpectedResponse);
                    }

                    // This fresh container holds every parameter and value the component reported,
                    // and it is later searched by parameter for each group entry.
                    currentValues = new ConfigurationParameterAndValueContainer();
                    foreach (ConfigurationParameterAndValue parameterAndValue in operationResponse.OperationConfigurationResult.GetAllConfigurationsParameterAndValues())
                    {
                        currentValues.Add(parameterAndValue);
                    }
                }

                // All groups are requested in one batch, one GetConfigurationParameters record per
                // name, so a single round trip answers every group.
                request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                foreach (string configurationName in configurationNames.ToList())
                {
                    parameters = new ConfigurationParameterAndValueContainer();
                    parameters.Add(identifier.ConfigurationParameter, identifier.ConfigurationValue);
                    parameters.AddParamWithValue<string>(StandardConfigurationEnum.GroupCode, componentConfiguration.GroupCode);
                    parameters.AddParamWithValue<string>(StandardConfigurationEnum.ConfigurationName, configurationName);
                    record = new OperationRequestRecord(componentConfiguration.Components.FirstOrDefault(), OperationType.GetConfigurationParameters, parameters);
                    request.AddRecord(record);
                }

                response = await _communicationService.RequestAsync(request, server.RootServer.URL, null, null, false, null);
                if (response.ResponseStatus != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, response.ResponseStatus);
                }

                List<FENROBEXRecordBase> records = response.Response.GetRecords();
                // The loop walks the response records, not the names. With fewer records than
                // names, the later names are left out of the dictionary. With more records,
                // configurationNames[i] throws, and the catch reports UnexpectedResponse.
                for (int i = 0; i < records.Count; i++)
                {
                    // An error in any record aborts the whole call, returning only the groups
                    // already stored at lower indexes.
                    if (records[i] is ErrorRecord)
                    {
                        return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, (records[i] as ErrorRecord).Status);
                    }

                    operationResponse = records[i] as OperationResponseRecord;
                    if (operationResponse == null)
                    {
                        return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, PQZStatus.UnexpectedResponse);
                    }

                    var groupValues = new ConfigurationParameterAndValueContainer();
                    foreach (ConfigurationParameterAndValue parameter in operationResponse.OperationConfigurationResult.GetAllConfigurationsParameterAndValues())
                    {
                        // The parameter is copied so that setting its value does not touch the
                        // record it came from; the value is then taken from the current-value
                        // lookup.
                        var parameterWithValue = new ConfigurationParameterAndValue(parameter);
                        if (currentValues != null)
                        {
                            BaseValue value = null;
                            if (currentValues.TryGetConfigurationValue(parameter.ConfigurationParameter, out value))
                            {
                                parameterWithValue.ConfigurationValue = value;
                            }
                            else
                            {
                                // A parameter the component reported no current value for gets a
                                // NoValue of its own type, so the group still lists it.
                                parameterWithValue.ConfigurationValue = new NoValue(parameter.ConfigurationParameter.ParameterType);
                            }

                            groupValues.Add(parameterWithValue);
                        }
                    }

                    // The indexer overwrites rather than adds, so a name that appears twice keeps
                    // only the group of its later position.
                    configurations[configurationNames[i]] = groupValues;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged without being rethrown, and the method then returns
                // the groups filled before the failure with a non-OK status.
                UILoggerUtils.LogException(ex, false);
                return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, PQZStatus.UnexpectedResponse);
            }

            // OK is returned only when every record of the batch was an OperationResponseRecord
            // and was stored.
            return new FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>(configurations, PQZStatus.OK);
        }
    }
}
