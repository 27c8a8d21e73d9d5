/*
 * Sends configuration operations from the client to a server's root server and turns each reply
 * into a status and, for some operations, a payload. Most methods look the server up by key and
 * return UnAuthorized when the lookup yields null. They then build a request holding one operation
 * record with a parameter container, send it to the root server URL, and read the first record of
 * the response: an error record supplies its status, and an operation response record supplies its
 * status and any result values. Exceptions are logged through UILoggerUtils and reported as
 * Failure. The operations cover detached databases, adding components on existing databases, trend
 * limit files, G3 gateway devices, default component configurations and database connection tests.
 */
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Workspace;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Component;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device.G3;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Security;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Client.CoreModule.Services
{
        public partial class ConfigurationService : IConfigurationService
        {
            /// <summary>
            /// Asks the server for its detached databases and parses the DBFileNames string it
            /// returns into ComponentInfo items; on success the payload is a list, possibly empty,
            /// and on any failure the payload is null.
            /// </summary>
            public async Task<FENROBEXResultStatusPair<IEnumerable<ComponentInfo>>> GetDetachedDatabasesFromServer(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer operationConfiguration)
            {
                var server = _dataService.GetServer(serverKey);

                if (server == null)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<ComponentInfo>>(null, PQZStatus.UnAuthorized);
                }

                List<ComponentInfo> finalResult = new List<ComponentInfo>();

                try
                {
                    
                    // The first constructor argument is null here, whereas the other operations in
                    // this file pass server.ID.
                    OperationRequestRecord rec = new OperationRequestRecord(null, OperationType.GetDetachedDatabases, operationConfiguration);

                    // The session comes from server.SessionID here, while the other requests in
                    // this file use server.RootServer.SessionID.
                    FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);

                    req.AddRecord(rec);

                    // The request carries a single record, so only record 0 of the response is
                    // read; the transport status of the reply is not checked before the response
                    // is used.
                    var resultRecord = (await _communicationService.RequestAsync(req, server.RootServer.URL)).Response.GetRecord(0);


                    // An error record ends the call with its own status and a null payload.
                    if (resultRecord != null && resultRecord is ErrorRecord)
                    {
                        ErrorRecord errRec = resultRecord as ErrorRecord;
                        return new FENROBEXResultStatusPair<IEnumerable<ComponentInfo>>(null, errRec.Status);
                    }
                    // A record of any other type leaves response null, and the exception from
                    // reading its Status is caught below and reported as Failure.
                    OperationResponseRecord response = resultRecord as OperationResponseRecord;

                    if (response.Status != PQZStatus.OK)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<ComponentInfo>>(null, response.Status);
                    }

                    // The server returns the component list as one string, so it is read as a
                    // string value and split into items by the shared parser.
                    var result = Data.Component.ServerComponentInfoUtil.ParseComponentsInfoString(response.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.DBFileNames));

                    // A null parse result leaves finalResult empty, so the caller gets an empty
                    // list with OK rather than a null payload.
                    if (result != null)
                    {
                        finalResult.AddRange(result);
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                    return new FENROBEXResultStatusPair<IEnumerable<ComponentInfo>>(null, PQZStatus.Failure);
                }
                return new FENROBEXResultStatusPair<IEnumerable<ComponentInfo>>(finalResult, PQZStatus.OK);
            }

            /// <summary>
            /// Sends one AddComponent request per component, one after another, and reports each
            /// outcome through the callback. The overall status is Failure only when every
            /// component failed; otherwise it is OK even if some failed, so per-component results
            /// are only available through the callback.
            /// </summary>
            public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> AddComponentsWithExistingDataBases(ServerCompositeKey serverKey, IEnumerable<ComponentInfo> componentsToAdd, ConfigurationParameterAndValueContainer container, CancellationToken token, Action<Guid, PQZStatus, double, AddComponentOnBasedOnExistingDBState> AddComponentBasedOnFileCallback)
            {
                var server = _dataService.GetServer(serverKey);

                if (server == null)
                {
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.UnAuthorized);
                }

                // A null or empty list returns OK with an empty container at once, without sending
                // anything or calling the callback.
                if (componentsToAdd == null || componentsToAdd.Count() == 0)
                {
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(new ConfigurationParameterAndValueContainer(), PQZStatus.OK);
                }

                // Encryption is applied to the shared container once, before the loop builds the
                // per-component containers from it, so each request goes out with the same
                // credential form.
                if (server.SupportEncriptedCredentials())
                {
                    IfrastructuresUtils.EnctriptDBPaasword(container);
                }

                // The loop runs on the thread pool, so the callback is invoked from that thread
                // and not from the caller's context.
                return await Task.Run(async () =>
                {
                    ConfigurationParameterAndValueContainer resultContainer = null;
                    PQZStatus resultStatus = PQZStatus.Failure;

                    try
                    {
                        // The count is held as a double so the progress division is done in
                        // floating point; with 4 components, the third one reports 3 * 100 / 4 =
                        // 75.
                        double componentsCount = componentsToAdd.Count();
                        double processedComp = 0.0;
                        // Counts components whose final status is neither OK nor
                        // SuccessDBNotDetached; compared with the component count after the loop.
                        int fullFailureCount = 0;

                        // componentsToAdd is enumerated several times (for the counts and for this
                        // loop), so it must yield the same items on each pass.
                        foreach (var comp in componentsToAdd)
                        {
                            // Cancellation is checked before the request is built, just before it
                            // is sent and right after the reply arrives; a cancel after sending
                            // returns Cancelled with no callback for that component, even though
                            // the server has already received it.
                            if (token.IsCancellationRequested)
                            {
                                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.Cancelled);
                            }

                            // A new container is built from the shared one for each component so
                            // that ComponentGuid and DBFilePath added here stay in that
                            // component's request only.
                            var compContainer = new ConfigurationParameterAndValueContainer(container);
                            compContainer.AddParamWithValue(StandardConfigurationEnum.ComponentGuid, comp.ComponentGuid.ToString());

                            // DBFilePath is sent only when the component has a non-empty path.
                            if (!string.IsNullOrEmpty(comp.DBPath))
                            {
                                compContainer.AddParamWithValue(StandardConfigurationEnum.DBFilePath, comp.DBPath);
                            }

                            OperationRequestRecord rec = new OperationRequestRecord(null, OperationType.AddComponent, compContainer);

                            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);

                            req.AddRecord(rec);

                            if (token.IsCancellationRequested)
                            {
                                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.Cancelled);
                            }

                            var communicationResult = await _communicationService.RequestAsync(req, server.RootServer.URL);

                            if (token.IsCancellationRequested)
                            {
                                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.Cancelled);
                            }

                            // Progress counts every processed component, failed ones included, so
                            // the last callback always reports 100.
                            processedComp++;
                            var progressPercentage = (processedComp * 100.0) / componentsCount;


                            // The transport status is the result unless the transport succeeded,
                            // in which case the record's status replaces it; a null record or one
                            // of another type leaves the transport status in place.
                            PQZStatus result = communicationResult.ResponseStatus;

                            if (communicationResult.ResponseStatus == PQZStatus.OK)
                            {
                                var resultRecord = communicationResult.Response.GetRecord(0);
                                if (resultRecord != null)
                                {
                                    if (resultRecord is ErrorRecord)
                                    {
                                        result = (resultRecord as ErrorRecord).Status;
                                    }
                                    else if (resultRecord is OperationResponseRecord)
                                    {
                                        result = (communicationResult.Response.GetRecord(0) as OperationResponseRecord).Status;
                                    }
                                }


                            }

                            // SuccessDBNotDetached counts as success. For example, with three
                            // components ending OK, Failure and SuccessDBNotDetached,
                            // fullFailureCount is 1 and the overall status is OK.
                            switch (result)
                            {
                                case PQZStatus.OK:
                                case PQZStatus.SuccessDBNotDetached:
                                    break;
                                default:
                                    fullFailureCount++;
                                    break;
                            }

                            // The state passed is always Processed, for successes and failures
                            // alike.
                            AddComponentBasedOnFileCallback(comp.ComponentGuid, result, progressPercentage, AddComponentOnBasedOnExistingDBState.Processed);

                        }

                        // For example, with two components that both fail the count equals 2 and
                        // the result is Failure; with one success it would be OK.
                        if (fullFailureCount == componentsToAdd.Count())
                        {
                            resultStatus = PQZStatus.Failure;
                        }
                        else
                        {
                            resultStatus = PQZStatus.OK;
                        }

                        // On completion the container is always empty; it carries no values from
                        // the server replies.
                        resultContainer = new ConfigurationParameterAndValueContainer();
                    }
                    catch (Exception ex)
                    {
                        // An exception, including one thrown by the callback, ends the loop with a
                        // null container and Failure; callbacks already made for earlier
                        // components stand.
                        UILoggerUtils.LogException(ex);
                        resultStatus = PQZStatus.Failure;
                    }
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(resultContainer, resultStatus);
                });

            }

            /// <summary>
            /// Uploads a trend limit XML file, content and name, to the server synchronously and
            /// returns the resulting status; any transport status other than OK is reported as
            /// Failure rather than passed through.
            /// </summary>
            public PQZStatus UpdateEventConfiguration(ServerCompositeKey serverKey, string fileContent, string fileName)
            {
                var server = _dataService.GetServer(serverKey);

                if (server == null)
                {
                    _logger.Log("Server " + serverKey + " does not exist", Category.Debug, Priority.High);
                    return PQZStatus.UnAuthorized;
                }

                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                // Starts as OK and is replaced by the record status, by Failure on a transport
                // error, or by Failure on an exception.
                PQZStatus result = PQZStatus.OK;

                ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
                container.AddParamWithValue(StandardConfigurationEnum.TrendLimitXMLFile, fileContent);
                container.AddParamWithValue(StandardConfigurationEnum.TrendLimitXMLFileName, fileName);

                // The record targets server.ID, while the request uses the root server's session
                // and URL.
                OperationRequestRecord rec = new OperationRequestRecord(server.ID, OperationType.UpdateTrendLimit, container);

                req.AddRecord(rec);

                try
                {
                    var communicationResult = _communicationService.Request(req, server.RootServer.URL);

                    if (communicationResult.ResponseStatus == PQZStatus.OK)
                    {
                        var resultRecord = communicationResult.Response.GetRecord(0);
                        // Anything that is not an error record is treated as an operation
                        // response; a null or other record type raises an exception that is caught
                        // below and reported as Failure.
                        if (resultRecord is ErrorRecord)
                        {
                            result = (resultRecord as ErrorRecord).Status;
                        }
                        else
                        {
                            result = (resultRecord as OperationResponseRecord).Status;
                        }
                    }
                    else
                    {
                        result = PQZStatus.Failure;
                    }

                }
                catch (Exception ex)
                {
                    result = PQZStatus.Failure;
                    UILoggerUtils.LogException(ex);
                }

                return result;
            }

            /// <summary>
            /// The server list is read on the calling thread, and the lookup over those servers by
            /// converter code runs on the thread pool.
            /// </summary>
            public async Task<Dictionary<ServerCompositeKey, IEnumerable<Guid>>> GetServersAndComponentsSupportedConfigurationsBaseOnConverterType(string converterCode)
            {
                var servers = _dataService.GetAllRootServers();
                return await Task.Run(() => GetConverterCodesFromServers(servers, converterCode));
            }

            /// <summary>
            /// Same pattern as the converter code lookup, but matched by file extension.
            /// </summary>
            public async Task<Dictionary<ServerCompositeKey, IEnumerable<Guid>>> GetServersAndComponentsSupportedConfigurationsBaseOnFileExtention(string filesExtention)
            {
                var servers = _dataService.GetAllRootServers();
                return await Task.Run(() => GetFilesExtsFromServers(servers, filesExtention));
            }

            /// <summary>
            /// Loads the G3 devices behind a gateway, identified by its code, from the server; any
            /// failure yields a null payload, and success yields a list that may be empty.
            /// </summary>
            public async Task<FENROBEXResultStatusPair<IEnumerable<G3DeviceInfo>>> GetG3Devices(ServerCompositeKey serverKey, string gatewayCode)
            {
                var server = _dataService.GetServer(serverKey);

                if (server==null)
                {
                    _logger.Log("Server " + serverKey + " does not exist", Category.Debug, Priority.High);
                    return new FENROBEXResultStatusPair<IEnumerable<G3DeviceInfo>>(null, PQZStatus.UnAuthorized);
                }

                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
                container.AddParamWithValue(StandardConfigurationEnum.GatewayCode, gatewayCode);

                OperationRequestRecord rec = new OperationRequestRecord(server.ID, OperationType.LoadGatewayDevices, container);

                req.AddRecord(rec);

                try
                {
                    var communicationResult = await _communicationService.RequestAsync(req, server.RootServer.URL);

                    // A transport failure is reported as Failure, not as the transport status
                    // itself.
                    if (communicationResult.ResponseStatus != PQZStatus.OK)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<G3DeviceInfo>>(null, PQZStatus.Failure);
                    }

                    var resultRecord = communicationResult.Response.GetRecord(0);

                    // An error record ends the call with its status and a null payload.
                    if (resultRecord is ErrorRecord)
                    {
                        var err= resultRecord as ErrorRecord;
                        return new FENROBEXResultStatusPair<IEnumerable<G3DeviceInfo>>(null, err.Status);
                    }

                    var response = resultRecord as OperationResponseRecord;

                    // A null record or one of an unexpected type is reported as Failure.
                    if (response == null)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<G3DeviceInfo>>(null, PQZStatus.Failure);
                    }

                    // First make sure that the response was successful.

                    if (response.Status != PQZStatus.OK)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<G3DeviceInfo>>(null, response.Status);
                    }

                    // Parse the devices info received from the server.
                    List<G3DeviceInfo> devices = ParseG3Devices(response);

                    return new FENROBEXResultStatusPair<IEnumerable<G3DeviceInfo>>(devices, PQZStatus.OK);
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                    return new FENROBEXResultStatusPair<IEnumerable<G3DeviceInfo>>(null, PQZStatus.Failure);
                }

            }

            /// <summary>
            /// Never returns null: the list is empty when the result has no configuration values,
            /// lacks G3InfoString, or the parser returns null.
            /// </summary>
            private List<G3DeviceInfo> ParseG3Devices(OperationResponseRecord rec)
            {
                List<G3DeviceInfo> retVal = new List<G3DeviceInfo>();
                string gatewaysInfo;
                if (rec.OperationConfigurationResult != null &&
                    rec.OperationConfigurationResult.TryGetConfigurationValue<string>(StandardConfigurationEnum.G3InfoString, out gatewaysInfo))
                {
                    // All device information arrives as a single string value, which the utility
                    // parser turns into device items.
                    var result = G3DeviceInfoUtility.ParseG3InfoString(gatewaysInfo);

                    if (result == null)
                    {
                        result = new List<G3DeviceInfo>();
                    }

                    retVal.AddRange(result);
                }

                return retVal;

            }

            /// <summary>
            /// Synchronously asks the server to store a component's current configurations as its
            /// default and returns the server's status; unlike the trend limit upload, a failed
            /// transport status is returned unchanged.
            /// </summary>
            public PQZStatus SaveConfigurationsOfComponentAsDefault(ServerCompositeKey serverKey, Guid componentId)
            {
                // The server lookup is inside the try, so an exception from it is also logged and
                // reported as Failure.
                try
                {
                    var server = _dataService.GetServer(serverKey);

                    if (server == null)
                    {
                        _logger.Log("Server " + serverKey + " does not exist", Category.Debug, Priority.High);
                        return PQZStatus.UnAuthorized;
                    }

                    FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                    ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
                    container.AddParamWithValue(StandardConfigurationEnum.ComponentGuid, componentId.ToString());

                    OperationRequestRecord rec = new OperationRequestRecord(server.ID, OperationType.SaveComponentConfigurationsAsDefault, container);

                    req.AddRecord(rec);

                    var communicationResult = _communicationService.Request(req, server.RootServer.URL);

                    if (communicationResult.ResponseStatus != PQZStatus.OK)
                    {
                        return communicationResult.ResponseStatus;
                    }
                    
                    var resultRecord = communicationResult.Response.GetRecord(0);

                    // A missing record is reported as Failure.
                    if (resultRecord == null)
                    {
                        return PQZStatus.Failure;
                    }

                    if (resultRecord is ErrorRecord)
                    {
                        var err = resultRecord as ErrorRecord;
                        return err.Status;
                    }

                    // A record that is neither an error nor an operation response casts to null
                    // and is reported as Failure.
                    var response = resultRecord as OperationResponseRecord;

                    if (response == null)
                    {
                        return PQZStatus.Failure;
                    }

                    return response.Status;

                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                    return PQZStatus.Failure;
                }

            }

            /// <summary>
            /// Asks the server to test a database connection with the given settings and returns
            /// the server's status, or the transport status when the send fails.
            /// </summary>
            public async Task<PQZStatus> TestDBSettings(ServerCompositeKey serverKey, DBSettings dBSettings)
            {
                try
                {
                    var server = _dataService.GetServer(serverKey);

                    if (server == null)
                    {
                        _logger.Log("Server " + serverKey + " does not exist", Category.Debug, Priority.High);
                        return PQZStatus.UnAuthorized;
                    }

                    FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                    ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
                    // Type, URL and the Windows authentication flag are sent as given; only the
                    // user name and password depend on the server's encryption support.
                    container.AddParamWithValue(StandardConfigurationEnum.STD_DB_TYPE, dBSettings.DBType);
                    container.AddParamWithValue(StandardConfigurationEnum.ServerDBURL, dBSettings.ServerDBURL);
                    container.AddParamWithValue(StandardConfigurationEnum.STD_USE_WINDOWS_AUTH, dBSettings.UseWindowsAuth);

                    // When the server supports encrypted credentials, both user name and password
                    // are encrypted with TripleDES and the UserNameAndPasswordEncrypted flag tells
                    // the server to decrypt them.
                    if (server.SupportEncriptedCredentials())
                    {
                        string temp = Encryption.EncryptWithTripleDES(dBSettings.UserName);
                        container.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, temp);
                        temp = Encryption.EncryptWithTripleDES(dBSettings.Password);
                        container.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, temp);
                        container.AddParamWithValue(StandardConfigurationEnum.UserNameAndPasswordEncrypted, true);
                    }
                    else
                    {
                        // Otherwise the credentials go out as given and no encryption flag is
                        // added.
                        container.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, dBSettings.UserName);
                        container.AddParamWithValue(StandardConfigurationEnum.STD_PASSWORD, dBSettings.Password);
                    }

                    OperationRequestRecord rec = new OperationRequestRecord(server.ID, OperationType.TestDBSettings, container);

                    req.AddRecord(rec);

                    // Only record 0 of the reply is examined, matching the single record sent.
                    var communicationResult = await _communicationService.RequestAsync(req, server.RootServer.URL);

                    if (communicationResult.ResponseStatus != PQZStatus.OK)
                    {
                        return communicationResult.ResponseStatus;
                    }

                    var resultRecord = communicationResult.Response.GetRecord(0);

                    if (resultRecord == null)
                    {
                        return PQZStatus.Failure;
                    }

                    if (resultRecord is ErrorRecord)
                    {
                        var err = resultRecord as ErrorRecord;
                        return err.Status;
                    }

                    var response = resultRecord as OperationResponseRecord;

                    if (response == null)
                    {
                        return PQZStatus.Failure;
                    }

                    return response.Status;

                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                    return PQZStatus.Failure;
                }

            }
        }
}
