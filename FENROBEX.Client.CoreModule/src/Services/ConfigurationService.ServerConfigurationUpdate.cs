/*
 * Sends one changed server configuration to the server as a single request and turns the reply
 * into a result. The server is looked up by key, and records are built according to the
 * configuration group. Tags and map providers go through helper builders, communication settings
 * are built inline, and any other group becomes one instant-configuration record. After sending,
 * transport errors, error records and failed operations end the call with their status, while
 * parameters the server rejected one by one are collected and returned under an OK status.
 * Depending on the outcome, the client then moves to a new URL, refreshes tags and refreshes the
 * server.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace FENROBEX.Client.CoreModule.Services
{
    public partial class ConfigurationService : IConfigurationService
    {
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> UpdateServerConfigurationAsync(ServerChangedConfiguration serverConfiguration)
        {
            // The lookup runs before the try block, so only a missing server is turned into
            // ClientNotSpecified here; an exception from the lookup itself is not caught below.
            Server server = _dataService.GetServer(serverConfiguration.ServerKey);

            if (server == null)
                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.ClientNotSpecified);

            try
            {
                // The request carries the root server's session and is later posted to the root
                // server's URL, while each record names the target by server.ID, so a child
                // server's settings travel through its root.
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                ConfigurationParameterAndValueContainer errorConfigurations = new ConfigurationParameterAndValueContainer();

                bool isTagConfiguration = false;
                bool connectionChanged = false;
                string newURL = string.Empty;

                // Credentials and session are read once, before anything is sent, and handed
                // unchanged to UpdateServerURL further down.
                Credentials credentials = server.Credentials;
                Guid sessionID = server.SessionID;

                switch (serverConfiguration.Group)
                {
                    case ServerConfigurationGroup.Tags:
                        // The request is passed by reference, so the builder may replace it, and
                        // it sets isTagConfiguration to ask for a tag refresh after the reply.
                        BuildTagsRequest(server, ref request, server.ID, serverConfiguration, ref isTagConfiguration);
                        break;
                    case ServerConfigurationGroup.ServerMapProviders:
                        BuildMapProvidersRequest(server, ref request, serverConfiguration);
                        break;
                    case ServerConfigurationGroup.ServerCommunication:
                        {
                            // The group value stands for the derived type here, so this cast
                            // relies on communication changes arriving as
                            // ServerCommunicationChangedConfiguration.
                            var comConfiguration = serverConfiguration as ServerCommunicationChangedConfiguration;

                            // When the server name is among the updated values, it is sent in a
                            // record of its own.
                            if (comConfiguration.UpdatedValues != null && comConfiguration.UpdatedValues.TryGetConfigurationParameterandValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NameOfServer), out ConfigurationParameterAndValue nameOfServerParam))
                            {
                                var paramContainer = new ConfigurationParameterAndValueContainer();
                                paramContainer.Add(nameOfServerParam);

                                SetInstantConfigurationRecord communcationSettingRecord = new SetInstantConfigurationRecord(server.ID, paramContainer);
                                request.AddRecord(communcationSettingRecord);
                            }

                            // When the connection changed, the whole set of updated values is sent
                            // as well, including the name again if present.
                            if (comConfiguration.ConnectionChanged)
                            {
                                // newURL receives the address derived from the new values, and
                                // connectionChanged records whether it differs from the current
                                // one.
                                connectionChanged = comConfiguration.IsURLChanged(server, out newURL);

                                SetInstantConfigurationRecord communcationSettingRecord = new SetInstantConfigurationRecord(server.ID, serverConfiguration.UpdatedValues);
                                request.AddRecord(communcationSettingRecord);
                            }
                            // Settings changed without a connection change, such as clearing the
                            // stored SSH fingerprints, are sent as they are.
                            else if (comConfiguration.UpdatedValues != null && !comConfiguration.UpdatedValues.Contains(StandardConfigurationEnum.NameOfServer))
                            {
                                request.AddRecord(new SetInstantConfigurationRecord(server.ID, serverConfiguration.UpdatedValues));
                            }

                            if (comConfiguration.NewCertificates != null)
                            {
                                // Each added thumbprint becomes its own Add operation, so two new
                                // certificates yield two records.
                                foreach (string thumbPrint in comConfiguration.NewCertificates)
                                {
                                    ConfigurationParameterAndValueContainer cont = new ConfigurationParameterAndValueContainer();
                                    cont.AddParamWithValue(StandardConfigurationEnum.CertificateThumbprint, thumbPrint);
                                    OperationRequestRecord addCertRecord = new OperationRequestRecord(server.ID, OperationType.AddCertificateAvailableToClients, cont);
                                    request.AddRecord(addCertRecord);
                                }
                            }

                            if (comConfiguration.DeletedCertificates != null)
                            {
                                // Deletions are batched: three deleted thumbprints yield one
                                // operation carrying a list of three; a non-null empty collection
                                // still sends one record with an empty list.
                                ListValuesContainer<string> delete = new ListValuesContainer<string>();
                                foreach (string thumbPrint in comConfiguration.DeletedCertificates)
                                {
                                    delete.Add(thumbPrint);
                                }

                                ConfigurationParameterAndValueContainer cont = new ConfigurationParameterAndValueContainer();
                                cont.AddParamWithValue(StandardConfigurationEnum.CertificateThumbprints, delete);
                                OperationRequestRecord deleteCertRecord = new OperationRequestRecord(server.ID, OperationType.DeleteCertificateAvailableToClients, cont);
                                request.AddRecord(deleteCertRecord);
                            }
                        }
                        break;

                    default:
                        // Every other group sends its updated values unchanged as one
                        // instant-configuration record.
                        SetInstantConfigurationRecord defaultRecord = new SetInstantConfigurationRecord(server.ID, serverConfiguration.UpdatedValues);
                        request.AddRecord(defaultRecord);
                        break;
                }

                var response = await _communicationService.RequestAsync(request, server.RootServer.URL, null, null, true, "Server configuration");
                // A non-OK transport status is returned as is, without reading any records from
                // the reply.
                if (response.ResponseStatus != PQZStatus.OK)
                    return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(response.ResponseStatus);

                // handle error
                foreach (FENROBEXRecordBase responseRecord in response.Response.GetRecords())
                {
                    // The first error record or failed operation ends the loop with its status,
                    // dropping any rejected parameters gathered so far and skipping the URL update
                    // and both refreshes.
                    if (responseRecord.RecordType == RecordType.ErrorMessage)
                        return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult((responseRecord as ErrorRecord).Status);
                    else if (responseRecord is OperationResponseRecord operationResponse)
                    {
                        if (operationResponse.Status == PQZStatus.OK)
                            continue;

                        return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(operationResponse.Status);
                    }
                    else if (responseRecord is InstantConfigurationRecord configurationRecord)
                    {
                        // Per-parameter statuses do not stop processing; each non-OK parameter is
                        // kept so the caller can see which ones the server refused.
                        foreach (ConfigurationParameterAndValue config in configurationRecord.Configuration.GetAllConfigurationsParameterAndValues())
                        {
                            if (config.Status != PQZStatus.OK)
                            {
                                errorConfigurations.Add(config);
                            }
                        }
                    }
                }

                // The client moves to the new address when the server accepted the settings the
                // address is built from (see IsURLChanged), even if it rejected another parameter
                // such as the server name. Otherwise it keeps using the old URL, which still
                // matches the server's state.
                if (connectionChanged && !errorConfigurations.Contains(StandardConfigurationEnum.STD_SERVER_IS_ENABLE_HTTPS)
                    && !errorConfigurations.Contains(StandardConfigurationEnum.STD_SERVER_HTTPS_PORT) && !errorConfigurations.Contains(StandardConfigurationEnum.STD_SERVER_HTTP_PORT))
                {
                    // The credentials and session captured before the request go along with the
                    // new address.
                    await _dataService.UpdateServerURL(server, newURL, credentials, sessionID);
                }

                // The tag refresh runs even when some parameters were rejected.
                if (isTagConfiguration)
                    _dataService.InvokeTagRefresh(server);

                // The full server refresh happens only when the server accepted every parameter.
                if (errorConfigurations.Count == 0)
                    await _dataService.InvokeServerRefreshAsync(serverConfiguration.ServerKey);

                // OK here means the exchange succeeded; callers must still inspect the container,
                // which lists any rejected parameters.
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(errorConfigurations, PQZStatus.OK);
            }
            catch (Exception ex)
            {
                // Any exception from the builders, the request, the URL update or the refreshes is
                // logged and reported as Failed.
                UILoggerUtils.LogException(ex);
                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.Failed);
            }
        }
    }
}
