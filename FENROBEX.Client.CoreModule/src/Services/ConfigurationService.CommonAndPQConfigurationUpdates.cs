/*
 * Sends component configuration reads and writes to a server and collects the parameters the
 * server rejects. Each public method first looks up the Server through _dataService and returns
 * status 456 when no server is found. It then builds FENROBEXRequest objects that carry one record
 * per component, sends them through _communicationService.RequestAsync, and scans the response
 * records. An ErrorRecord ends the method with its status. Any parameter whose own status is not
 * OK is added to a list of (parameter, status) tuples, which goes back to the caller. Most
 * requests carry the root server's session ID and go to the root server's URL.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using FENROBEX.Data.Configurations.Enums;
using Microsoft.Win32;
using FENROBEX.Security;
using FENROBEX.Translator;
using System.Windows.Threading;
using FENROBEX.Data.Device.G3;
using System.Data.Common;
using System.Xml.Schema;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;

namespace FENROBEX.Client.CoreModule.Services
{
    /// <summary>
    /// Provides methods for working with communicationService with server or trance server
    /// </summary>
    public partial class ConfigurationService : IConfigurationService
    {
        #region Methods
        /// <returns>(int)456 - Server not found int the system</returns>
        public async Task<FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>> UpdateCommonComponentsConfigurationAsync(ServerCompositeKey serverCompositeKey, IEnumerable<Guid> componentIDs, ComponentChangedConfiguration dataSource)
        {
            // Set when any updated parameter is also a tag parameter of the root server. After a
            // successful update it triggers _dataService.InvokeTagRefresh on the root server.
            bool invokeMapRewfresh = false;

            // FindCustomParameters fills these two through ref. When the flag is set,
            // UpdateCoordinates gets coordVal once the instance configuration request succeeds.
            bool updateGeoCoordinate = false;
            BaseValue coordVal = null;
            // Holds the parameters the server reported with a non-OK status. The early returns
            // below hand it back empty rather than null.
            List<Tuple<ConfigurationParameterBase, PQZStatus>> listOfWrangConfigurations = new List<Tuple<ConfigurationParameterBase, PQZStatus>>();

            Server server = _dataService.GetServer(serverCompositeKey);

            if (server == null)
            {
                // This method returns an empty list when the server is missing, while
                // UpdateComponentPQConfigurations returns null in the same case.
                return new FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>(listOfWrangConfigurations, (PQZStatus)456);
            }

            var parametersToUpdate = dataSource.UpdatedValues;

            // Root server tag parameters. They are used only to decide whether a tag refresh is
            // needed.
            var configuartionWithNoBase = GetTagsOfRootServer(serverCompositeKey).GetConfigurationParameters().Select(v => { return v; });

            // LINQ Intersect compares with the default equality of ConfigurationParameterBase.
            // Count() then enumerates the result once to see if it is non-empty.
            var intersectedElements = parametersToUpdate.GetAllConfigurationsParameter().Intersect(configuartionWithNoBase);
            if (intersectedElements != null && intersectedElements.Count() > 0)
            {
                invokeMapRewfresh = true;
            }

            // Carries the root server's session but is sent to server.URL, the component server's
            // own address, not the root URL.
            FENROBEXRequest fenrobexRequestParams = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

            // 3-rd for tag time zone
            ConfigurationParameterBase currentPrmDateTimeFormat = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ThirdPartyNames_V02_PartyDateTimeFormat1);
            // Gets the date-time format parameter together with the updated values. It returns the
            // parameters that must go out as a SetParametrValues operation, and it may set
            // updateGeoCoordinate and coordVal.
            ConfigurationParameterAndValueContainer currentOperationParametersContainer = FindCustomParameters(ref updateGeoCoordinate, ref coordVal, parametersToUpdate, currentPrmDateTimeFormat);


            //UpdaterTag
            if (currentOperationParametersContainer.Count > 0)
            {
                // One operation record addressed to the server's ID, not to each component.
                var opReq = new OperationRequestRecord(server.ID, OperationType.SetParametrValues, currentOperationParametersContainer);
                fenrobexRequestParams.AddRecord(opReq);

                // If this request fails, the method returns at once with its status. Neither the
                // instance configuration request nor the time configuration request is sent.
                FENROBEXResultStatusPair<FENROBEXResponse> respAsync = await _communicationService.RequestAsync(fenrobexRequestParams, server.URL, logRequest: true, prefix: "Component configuration");

                if (respAsync.ResponseStatus != PQZStatus.OK )
                {
                    return new FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>(listOfWrangConfigurations, respAsync.ResponseStatus);
                }
            }


            // Stays OK unless a later request returns a non-OK transport status. Exceptions in
            // those steps are only logged and leave it unchanged.
            PQZStatus responseResult = PQZStatus.OK;
            if (parametersToUpdate != null && parametersToUpdate.Count > 0)
            {
                FENROBEXRequest fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                // One record per component, each carrying the same parameter set, all in a single
                // request. For example, three IDs give three SetInstantConfigurationRecords.
                foreach (Guid currID in componentIDs)
                {
                    SetInstantConfigurationRecord rec = new SetInstantConfigurationRecord(currID, parametersToUpdate);
                    fenrobexRequest.AddRecord(rec);
                }

                try
                {
                    FENROBEXResultStatusPair<FENROBEXResponse> respAsync = await _communicationService.RequestAsync(fenrobexRequest, server.RootServer.URL);
                    if (respAsync.ResponseStatus == PQZStatus.OK)
                    {
                        try
                        {


                            // The tag refresh and the coordinate update run before the response
                            // records are examined. They happen even if a record turns out to be
                            // an ErrorRecord.
                            if (invokeMapRewfresh)
                            {
                                _dataService.InvokeTagRefresh(server.RootServer);
                            }

                            if (updateGeoCoordinate)
                            {
                                serverCompositeKey = UpdateCoordinates(serverCompositeKey, componentIDs, coordVal);
                            }

                            foreach (FENROBEXRecordBase record in respAsync.Response.GetRecords())
                            {
                                // The first ErrorRecord returns a null list with its status. This
                                // drops any failures already collected and skips the time
                                // configuration request.
                                if (record is ErrorRecord)
                                {
                                    ErrorRecord error = record as ErrorRecord;
                                    return new FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>(null, error.Status);
                                }

                                InstantConfigurationRecord irec = record as InstantConfigurationRecord;
                                if (irec != null)
                                {
                                    // Only parameters the server marked non-OK are kept. Accepted
                                    // ones leave no trace in the result.
                                    foreach (ConfigurationParameterAndValue currEl in irec.Configuration.GetAllConfigurationsParameterAndValues())
                                    {
                                        if (currEl.Status != PQZStatus.OK)
                                        {
                                            listOfWrangConfigurations.Add(new Tuple<ConfigurationParameterBase, PQZStatus>(currEl.ConfigurationParameter, currEl.Status));
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception while processing is logged. Execution then goes on to
                            // the time configurations with responseResult still OK.
                            UILoggerUtils.LogException(ex, false);
                        }
                    }
                    else
                    {
                        // The time configuration request is still sent after this. If it also
                        // fails, its status overwrites this one.
                        responseResult = respAsync.ResponseStatus;
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            }

            // Time configurations go in a separate request after the main parameters. For this
            // request only InstantConfigurationRecords are read and ErrorRecords are ignored.
            if (dataSource.TimeConfigurations != null && dataSource.TimeConfigurations.Count > 0)
            {
                FENROBEXRequest fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                foreach (Guid currID in componentIDs)
                {
                    SetInstantConfigurationRecord rec = new SetInstantConfigurationRecord(currID, dataSource.TimeConfigurations);
                    fenrobexRequest.AddRecord(rec);
                }
                try
                {
                    // This request goes to the root server URL, like the instance configuration
                    // request above.
                    FENROBEXResultStatusPair<FENROBEXResponse> respAsync = await _communicationService.RequestAsync(fenrobexRequest, server.RootServer.URL);
                    if (respAsync.ResponseStatus == PQZStatus.OK)
                    {
                        foreach (FENROBEXRecordBase fenrobexRecord in respAsync.Response.GetRecords())
                        {
                            if (fenrobexRecord is InstantConfigurationRecord)
                            {
                                InstantConfigurationRecord record = fenrobexRecord as InstantConfigurationRecord;
                                if (record != null)
                                {

                                    foreach (ConfigurationParameterAndValue currEl in record.Configuration.GetAllConfigurationsParameterAndValues())
                                    {
                                        if (currEl.Status != PQZStatus.OK)
                                        {
                                            listOfWrangConfigurations.Add(new Tuple<ConfigurationParameterBase, PQZStatus>(currEl.ConfigurationParameter, currEl.Status));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Overwrites any failure status left by the earlier instance configuration
                        // request.
                        responseResult = respAsync.ResponseStatus;
                    }


                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }

            }

            // Returns the failures gathered from both requests together with the last non-OK
            // transport status, or OK.
            return new FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>(listOfWrangConfigurations, responseResult);
        }

        /// <summary>
        /// Gets product type of PQZIP3 component
        /// </summary>
        public async Task<FENROBEXResultStatusPair<G3ProductTypeEnum>> GetG3ProductType(ServerCompositeKey serverKey, Guid componentID)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                return new FENROBEXResultStatusPair<G3ProductTypeEnum>(G3ProductTypeEnum.Unknown, (PQZStatus)456);
            }

            FENROBEXRequest fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            // Asks for one parameter only, PADevice_ProductType, of a single component.
            GetInstantConfigurationRecord rec = new GetInstantConfigurationRecord(componentID, new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PADevice_ProductType) });
            fenrobexRequest.AddRecord(rec);

            FENROBEXResultStatusPair<FENROBEXResponse> respAsync = await _communicationService.RequestAsync(fenrobexRequest, server.RootServer.URL);
            if (respAsync.ResponseStatus == PQZStatus.OK)
            {
                // Stays None when the response has no records or the value cannot be read. The
                // missing-server case uses Unknown instead.
                G3ProductTypeEnum g3ProductType = G3ProductTypeEnum.None;

                if (respAsync.Response.RecordsCount > 0)
                {
                    // Only the first response record is looked at.
                    FENROBEXRecordBase records = respAsync.Response.GetRecord(0);
                    if (records is ErrorRecord)
                    {
                        ErrorRecord error = records as ErrorRecord;
                        // Returns None with the error record's status.
                        return new FENROBEXResultStatusPair<G3ProductTypeEnum>(g3ProductType, error.Status);
                    }

                    InstantConfigurationRecord instantConfigurationRecord = records as InstantConfigurationRecord;

                    int val;
                    // Reads the product type as an int from the returned configuration.
                    if (instantConfigurationRecord != null && instantConfigurationRecord.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.PADevice_ProductType, out val))
                    {
                        try
                        {
                            // A C# enum cast accepts any int, so a value with no named member
                            // passes through unchanged.
                            g3ProductType = (G3ProductTypeEnum)val;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }

                // OK is returned even when g3ProductType is still None.
                return new FENROBEXResultStatusPair<G3ProductTypeEnum>(g3ProductType, PQZStatus.OK);

            }
            else
            {
                // Any non-OK transport status is reported as 456 with None. The actual response
                // status is not passed on.
                return new FENROBEXResultStatusPair<G3ProductTypeEnum>(G3ProductTypeEnum.None, (PQZStatus)456);
            }
        }

        /// <summary>
        /// Returns PQ config values, if met error - returns null
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ComponentConfigurationContainer>>> GetPQConfigurations(ComponentDataSourceConfiguration componentDataSourceConfiguration)
        {
            Server server = _dataService.GetServer(componentDataSourceConfiguration.ServerKey);
            if (server == null)
            {
                return new FENROBEXResultStatusPair<IEnumerable<ComponentConfigurationContainer>>(null, (PQZStatus)456);
            }

            // Pre-fills one empty container per component, with OK status, for
            // GetPQComponentConfigurations to fill in. A duplicate component ID makes
            // Dictionary.Add throw ArgumentException.
            Dictionary<Guid, ComponentConfigurationContainer> responseMap = new Dictionary<Guid, ComponentConfigurationContainer>();
            foreach (Guid currID in componentDataSourceConfiguration.Components)
            {
                responseMap.Add(currID, new ComponentConfigurationContainer(currID, new Dictionary<string, ConfigurationParameterAndValueContainer>(), PQZStatus.OK));
            }

            PQZStatus status = PQZStatus.OK;
            // The helper receives the same map and component list. Its status is returned next to
            // the map's values whether it succeeded or not.
            status = await GetPQComponentConfigurations(componentDataSourceConfiguration.ServerKey, responseMap, componentDataSourceConfiguration.Components, CancellationToken.None);

            return new FENROBEXResultStatusPair<IEnumerable<ComponentConfigurationContainer>>(responseMap.Values, status);
        }

        /// <summary>
        /// Returns List of Tuples
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>> UpdateComponentPQConfigurations(PQComponentConfigurations configurations)
        {

            Server server = _dataService.GetServer(configurations.ServerKey);

            UpdateConfigurationResponceObject resultObject = new UpdateConfigurationResponceObject();

            List<Tuple<ConfigurationParameterBase, PQZStatus>> listOfWrongConfigurations = new List<Tuple<ConfigurationParameterBase, PQZStatus>>();

            // The missing-server case returns null here, not an empty list.
            if (server == null)
            {
                return new FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>(null, (PQZStatus)456);
            }

            // Steps run in this order: updated values, measurement settings, recalculation with
            // historical enable, then time configurations. Any exception is logged and falls
            // through to the final OK return.
            try
            {
                FENROBEXRequest fenrobexRequestParams = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                // One SetInstantConfigurationRecord per component carries the same updated values,
                // all in a single request.
                if (configurations.UpdatedValues != null && configurations.UpdatedValues.Count > 0)
                {
                    foreach (Guid currComponentId in configurations.Components)
                    {
                        SetInstantConfigurationRecord rec = new SetInstantConfigurationRecord(currComponentId, configurations.UpdatedValues);
                        fenrobexRequestParams.AddRecord(rec);
                    }


                    FENROBEXResultStatusPair<FENROBEXResponse> respAsync = await _communicationService.RequestAsync(fenrobexRequestParams, server.RootServer.URL, null, null, true, "PQ_updatedValues");
                    if (respAsync.ResponseStatus == PQZStatus.OK)
                    {
                        foreach (FENROBEXRecordBase record in respAsync.Response.GetRecords())
                        {
                            if (record is ErrorRecord)
                            {
                                ErrorRecord error = record as ErrorRecord;
                                // The first ErrorRecord aborts with a null list. Measurement
                                // settings, recalculation and time configurations are then
                                // skipped.
                                return new FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>(null, error.Status);
                            }

                            InstantConfigurationRecord irec = record as InstantConfigurationRecord;
                            if (irec != null)
                            {
                                foreach (ConfigurationParameterAndValue currEl in irec.Configuration.GetAllConfigurationsParameterAndValues())
                                {
                                    if (currEl.Status != PQZStatus.OK)
                                    {
                                        listOfWrongConfigurations.Add(new Tuple<ConfigurationParameterBase, PQZStatus>(currEl.ConfigurationParameter, currEl.Status));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A failed transport status here also aborts before every later step.
                        return new FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>(null, respAsync.ResponseStatus);
                    }
                }

                // The measurement settings XML goes out as a RAID_ChangeMeasurementSettings
                // operation, one record per component. Each record has its own container holding
                // only that XML.
                if (!string.IsNullOrEmpty(configurations.ChangedMeasurmentParametersXml))
                {
                    // Sent to the root server's URL, so it carries the root server's session.
                    FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                    foreach (Guid currComponentId in configurations.Components)
                    {
                        ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
                        container.AddParamWithValue(StandardConfigurationEnum.PADevice_MeasurementSettings, configurations.ChangedMeasurmentParametersXml);
                        OperationRequestRecord rec = new OperationRequestRecord(currComponentId, OperationType.RAID_ChangeMeasurementSettings, container);
                        req.AddRecord(rec);
                    }
                    // The response is not inspected. A failure here does not stop the
                    // recalculation or time configuration steps.
                    FENROBEXResultStatusPair<FENROBEXResponse> respAsync = await _communicationService.RequestAsync(req, server.RootServer.URL, null, null, true, "PQ_Changed_MeasurementParams");
                }

                // Any one of the three recalculation flags is enough to run this block.
                if (configurations.RecalculateParameters || configurations.RecalculateCompliance || configurations.RecalulateEvents)
                {
                    if (configurations.ClearOLdRecordsOnRecalc)
                    {
                        // Old records are cleared only when requested, and always before
                        // Recalculate runs.
                        FENROBEXResultStatusPair<Dictionary<Guid, PQZStatus>> resultStatus = await ClearOldRecalcRecords(server, configurations.Components);
                        resultObject.DeleteOldRecordsSatus = resultStatus.ResponseStatus;
                    }

                    // must recalc here
                    var recalcResult = await Recalculate(configurations);
                    // Historical data is enabled for every component only after a successful
                    // recalculation.
                    if (recalcResult.ResponseStatus == PQZStatus.OK)
                    {
                        ConfigurationParameterAndValueContainer enableHistoricalConfig = new ConfigurationParameterAndValueContainer();
                        enableHistoricalConfig.AddParamWithValue(StandardConfigurationEnum.PQDevice_EnableHistorical_V01_EnableHistolarical, true);
                        FENROBEXRequest fenrobexRequestParamsEnableHisotrical = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                        foreach (Guid currComponentId in configurations.Components)
                        {
                            SetInstantConfigurationRecord rec = new SetInstantConfigurationRecord(currComponentId, enableHistoricalConfig);
                            fenrobexRequestParamsEnableHisotrical.AddRecord(rec);
                        }
                        FENROBEXResultStatusPair<FENROBEXResponse> respAsync = await _communicationService.RequestAsync(fenrobexRequestParamsEnableHisotrical, server.RootServer.URL, null, null, true, "PQ_Recalc_Enable_Historical");
                        if (respAsync.ResponseStatus != PQZStatus.OK)
                        {
                            // A failure to enable historical data is only logged. The method's
                            // returned status does not reflect it.
                            UILoggerUtils.LogError(respAsync.ResponseStatus.Description(), false);
                        }
                    }
                }

                //SetInstantConfigurations
                if (configurations.TimeConfigurations != null && configurations.TimeConfigurations.Count > 0)
                {
                    // Time configurations are sent only for the first component. Components must
                    // be non-empty here, or First throws InvalidOperationException, which the
                    // catch below logs.
                    var result = await SetInstantConfigurations(configurations.ServerKey, configurations.Components.First(), configurations.TimeConfigurations);
                    if (result.ResponseStatus == PQZStatus.OK)
                    {
                        // Response is a parameter container. Its entries marked non-OK are added
                        // to the same failure list as the updated values.
                        foreach (ConfigurationParameterAndValue currEl in result.Response.GetAllConfigurationsParameterAndValues())
                        {
                            if (currEl.Status != PQZStatus.OK)
                            {
                                listOfWrongConfigurations.Add(new Tuple<ConfigurationParameterBase, PQZStatus>(currEl.ConfigurationParameter, currEl.Status));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            // Reports OK whenever execution gets here, including after logged exceptions or a
            // failed historical enable. Callers learn about problems only through the tuples.
            return new FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>(listOfWrongConfigurations, PQZStatus.OK);
        }

        /// <summary>
        /// Intended to use when create configuration window to know what we should allow to configure and what should be found is card.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>> GetHeadersAndConfigurationsByGroup(BaseDataSourceConfiguration configuration)
        {
            // Delegates straight to GetGroupConfigurationAsync with the same argument.
            return await GetGroupConfigurationAsync(configuration);
        }

        /// <summary>
        /// Intended to use when create configuration window to know what we should allow to configure and what should be found is card.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>> GetAllHeadersAndConfigurationsByGroup(BaseDataSourceConfiguration configuration)
        {
            // Same delegation as GetHeadersAndConfigurationsByGroup, so both return the same
            // result for the same configuration.
            return await GetGroupConfigurationAsync(configuration);
        }
        #endregion
    }
}
