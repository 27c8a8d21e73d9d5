/*
 * Manages server licenses. When the single shared instance is built, it starts a background loop
 * that waits five minutes and then repeats every six hours until an ApplicationExitEvent cancels
 * the shared token source. On each pass it goes through the logged-in root servers: if a server
 * says it needs its license reloaded, it fetches that server's secret code, asks the license
 * server for a fresh license, hands the result back to the server and then pushes the configured
 * black list. The other methods work on demand. They install a license from a license code, always
 * fetching the secret code first because the activation request embeds it. They also check whether
 * a server has a usable license, validate a code through a callback, sync licenses and request a
 * trial.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.License;
using FENROBEX.Data.License.Common;
using FENROBEX.Data.License.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Security.License;

using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.CoreModule.Services
{
    /// <summary>
    /// With the Shared creation policy the MEF container hands out one instance, so the constructor
    /// and its background loop run once per container rather than once per import.
    /// </summary>
    [Export(typeof(ILicenseService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LicenseService : ILicenseService
    {
        #region Fields
        /// <summary>
        /// Delay before the first refresh pass after the service is constructed.
        /// </summary>
        private const int WAIT_FOR_LICENSE_UPDATE_TO_START_IN_MINUTES = 5;
        /// <summary>
        /// Pause between passes, counted from the end of one pass. The time spent talking to
        /// servers therefore adds to it: a pass that takes ten minutes means passes start about
        /// 6h10m apart.
        /// </summary>
        private const int WAIT_FOR_NEXT_LICENSE_UPDATE_IN_HOURS = 6;

        private readonly ICommunicationService _communicationService;
        private readonly ILoggerFacade _logger;
        private readonly IEventAggregator _eventAggregater;
        private readonly IDataService _dataService;

        /// <summary>
        /// Its token is passed only to the Task.Delay calls. Cancelling it ends a pending wait, but
        /// it does not interrupt requests already in flight during a pass.
        /// </summary>
        private readonly CancellationTokenSource _cancelSource;
        #endregion
        [ImportingConstructor]
        public LicenseService(IDataService dataService, IEventAggregator eventAggregator,
            ICommunicationService communicationService, ILoggerFacade logger)
        {
            _dataService = dataService;
            _communicationService = communicationService;
            _logger = logger;
            _eventAggregater = eventAggregator;
            _cancelSource = new CancellationTokenSource();

            // The subscription is made before the loop starts, so an application exit at any point
            // after construction cancels the pending wait.
            _eventAggregater.GetEvent<ApplicationExitEvent>().Subscribe(StopRefresh);

            // Fire-and-forget: the constructor returns at once and the task is never awaited.
            // Every exception in it, including the cancellation of a delay, ends up in the outer
            // catch, which stops the loop without logging.
            Task.Run(async () =>
            {
                try
                {
                    CancellationToken ct = _cancelSource.Token;
                    // If the application exits within these five minutes, the delay throws on
                    // cancellation and no pass ever runs.
                    await Task.Delay(TimeSpan.FromMinutes(WAIT_FOR_LICENSE_UPDATE_TO_START_IN_MINUTES), ct);

                    // The token is checked only here, between passes. A cancellation during a pass
                    // is noticed either at the next delay or at this check.
                    while (!ct.IsCancellationRequested)
                    {
                        // Each server has its own try/catch, so an exception for one server is
                        // logged and the remaining servers in the pass are still handled.
                        foreach (Server server in _dataService.GetAllRootServers())
                        {
                            try
                            {
                                if (server.ConnectionState != ConnectionState.LoggedIn)
                                    continue;

                                var licenseID = server.LicenseID;
                                // An empty license ID skips the server completely, black list
                                // included.
                                if (string.IsNullOrEmpty(licenseID))
                                    continue;
                                // Only an ID that parses as a non-empty Guid goes through the
                                // license exchange. Any other non-empty ID, such as "abc" or an
                                // all-zero Guid, falls through to the black-list step below.
                                if (Guid.TryParse(licenseID, out Guid guid) && guid != Guid.Empty)
                                {
                                    // Resolved through the service locator on every pass instead
                                    // of being injected in the constructor.
                                    IConfigurationService configService = ServiceLocator.Current.GetInstance<IConfigurationService>();
                                    // Asks the server only for its ReloadLicenseRequired flag. The
                                    // rest of the exchange happens only when this flag is present
                                    // and true.
                                    var getConfigResp =  await configService.GetInstantConfigurations(server.GetServerCompositeKey(),
                                        new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance[StandardConfigurationEnum.ReloadLicenseRequired] });

                                    if (getConfigResp.ResponseStatus != PQZStatus.OK)
                                    {
                                        UILoggerUtils.LogError("Update server license:Failed to get response about update license status from server :" + server.URL + " status: " + getConfigResp.ResponseStatus.ToString(), false);
                                        continue;
                                    }
                                    // A missing or false flag moves on to the next server with
                                    // continue, so that server gets no black-list update on this
                                    // pass.
                                    if (!getConfigResp.Response.TryGetConfigurationValue(StandardConfigurationEnum.ReloadLicenseRequired, out bool isReloadLicenseRequired))
                                        continue;

                                    if (!isReloadLicenseRequired)
                                        continue;

                                    // First leg of the exchange: the server itself is asked for
                                    // its secret code, which the license server needs in order to
                                    // issue a license for that server.
                                    FENROBEXRequest fenroBexRequest = new FENROBEXRequest();
                                    OperationRequestRecord operation = new OperationRequestRecord(server.ID, OperationType.GetSecretCode, null);
                                    fenroBexRequest.AddRecord(operation);


                                    var result = await _communicationService.RequestAsync(fenroBexRequest, server.URL);
                                    if (result.ResponseStatus != PQZStatus.OK)
                                        continue;
                                    // Only the first record of the response is parsed, and the
                                    // secret code must come back as a string under the CS
                                    // parameter.
                                    var secretCodeRequestResponse = IfrastructuresUtils.ParseOperationResponseRecord(result.Response.GetRecord(0));
                                    if (secretCodeRequestResponse.ResponseStatus != PQZStatus.OK)
                                        continue;
                                    if ((!secretCodeRequestResponse.Response.TryGetConfigurationValue<string>(StandardConfigurationEnum.CS, out string sectreteCodeStr)))
                                        continue;


                                    // Second leg: the record has no server ID because it goes to
                                    // the license server. It carries the secret code, the server's
                                    // license ID and the license file version this client uses.
                                    FENROBEXRequest request = new FENROBEXRequest();
                                    ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
                                    container.AddParamWithValue(StandardConfigurationEnum.CS, sectreteCodeStr);
                                    container.AddParamWithValue(StandardConfigurationEnum.STD_LICENSE_ID, server.LicenseID);
                                    container.AddParamWithValue(StandardConfigurationEnum.LicenseFileVersion, LicenseGlobals.CurrentLicenseFileVersionFENROBEX);
                                    OperationRequestRecord operationRequest = new OperationRequestRecord(null, OperationType.License_Install_On_Servers_Request, container);
                                    request.AddRecord(operationRequest);

                                    var respForRemoteServer = await _communicationService.RequestToLicenseSerevrAsyncTask(request, null);

                                    var res = IfrastructuresUtils.ParseOperationResponseRecord(respForRemoteServer.Response.GetRecord(0));

                                    var responseParams = new ConfigurationParameterAndValueContainer();
                                    // OK forwards the license server's payload to the server. The
                                    // two NoActionRequired codes only tell the server that its
                                    // license is up to date. Any other status is logged, and the
                                    // continue moves on to the next server without sending the
                                    // black list.
                                    switch (res.ResponseStatus)
                                    {
                                        case PQZStatus.OK:
                                            var updateLicResult = await configService.SendOperation(server.GetServerCompositeKey(), OperationType.License_Install_On_Servers_Request, res.Response);
                                            // When the server reports RestartRequired as true
                                            // after installing, the license server is sent a
                                            // restart request with the same secret code and
                                            // license ID, and its reply is discarded.
                                            if (updateLicResult.Item2.TryGetConfigurationValue(StandardConfigurationEnum.RestartRequired, out bool isRestartRequired))
                                            {
                                                if (isRestartRequired)
                                                {
                                                    FENROBEXRequest reqForLicenseServer = new FENROBEXRequest();
                                                    ConfigurationParameterAndValueContainer containerForLicenseServer = new ConfigurationParameterAndValueContainer();
                                                    containerForLicenseServer.AddParamWithValue(StandardConfigurationEnum.CS, sectreteCodeStr);
                                                    containerForLicenseServer.AddParamWithValue(StandardConfigurationEnum.STD_LICENSE_ID, server.LicenseID);
                                                    OperationRequestRecord operationRecordForLicense = new OperationRequestRecord(null, OperationType.License_Restart_On_Servers_Request, containerForLicenseServer);
                                                    reqForLicenseServer.AddRecord(operationRecordForLicense);
                                                    _ = await _communicationService.RequestToLicenseSerevrAsyncTask(reqForLicenseServer, null);
                                                }
                                            }
                                            break;
                                        case PQZStatus.NoActionRequired_007:
                                        case PQZStatus.NoActionRequired_011:
                                            responseParams = new ConfigurationParameterAndValueContainer();
                                            responseParams.AddParamWithValue(StandardConfigurationEnum.LicenseIsUpToDate, true);
                                            await configService.SendOperation(server.GetServerCompositeKey(), OperationType.License_Install_On_Servers_Request, responseParams);
                                            break;
                                        default:
                                            UILoggerUtils.LogError("Update server license: License server sent error response " + res.ResponseStatus.ToString(), false);
                                            continue;
                                    }
                                }

                                // Reached after a completed exchange or when the license ID is not
                                // a usable Guid. The global black list string is sent as a single
                                // AddBlackListItem custom string value.
                                if (!string.IsNullOrEmpty(FENROBEXClientGlobals.BlackList))
                                {
                                    var configContainer = new ConfigurationParameterAndValueContainer();
                                    configContainer.AddParamWithValue(new CustomConfiguration(CustomConfigurationEnum.AddBlackListItem, FENROBEXType.STRING), FENROBEXClientGlobals.BlackList);
                                    await ServiceLocator.Current.GetInstance<IConfigurationService>().SendOperation(server.GetServerCompositeKey(), OperationType.UPDATE_BLACK_LIST, configContainer);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logged without interrupting the loop. The next server in the
                                // pass is still processed.
                                UILoggerUtils.LogException(ex, false);
                            }
                        }

                        // A cancellation during this wait throws, which leaves the while loop
                        // through the outer catch.
                        await Task.Delay(TimeSpan.FromHours(WAIT_FOR_NEXT_LICENSE_UPDATE_IN_HOURS), ct);
                    }
                }

                catch (Exception)
                {
                }
            });
        }

        #region ILicenseService
        /// <summary>
        /// Handler for ApplicationExitEvent. The event payload is ignored, and cancelling the
        /// source wakes any pending Task.Delay in the refresh loop with a cancellation exception.
        /// </summary>
        private void StopRefresh(object o)
        {
            try
            {
                _cancelSource.Cancel();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Asks one server for its secret code synchronously. An unknown server gives a null
        /// response with ServerError; a failed request or an unexpected record type gives an empty
        /// string with FENROBEX_Protocol_Invalid_Format.
        /// </summary>
        public FENROBEXResultStatusPair<string> GetSecretCode(ServerCompositeKey serverKey)
        {
            var at = string.Empty;
            // The server is looked up by its composite key, and the request is sent to
            // serverKey.RootURL rather than to the server's own URL.
            var server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                _logger.Log($"LicenseService:GetSecreteCode: Server {serverKey} was not found in _serversContainer", Category.Debug, Priority.Medium);
                return new FENROBEXResultStatusPair<string>(null, PQZStatus.ServerError);
            }

            var request = new FENROBEXRequest();
            var getInstantSecreteCodeRequest = new OperationRequestRecord(server.ID, OperationType.GetSecretCode, null);
            request.AddRecord(getInstantSecreteCodeRequest);

            var result =  _communicationService.Request(request, serverKey.RootURL);

            // Any transport failure, whatever its status, is reported as
            // FENROBEX_Protocol_Invalid_Format with an empty string, so callers cannot tell the
            // original status.
            if (result.ResponseStatus != PQZStatus.OK)
            { 
                return new FENROBEXResultStatusPair<string>(string.Empty, PQZStatus.FENROBEX_Protocol_Invalid_Format);
            }

            // Only the first record counts. It must be an OperationResponseRecord, whose
            // configuration result is read for the CS value as a string.
            if (result.Response.GetRecord(0) is OperationResponseRecord operationResponse)
            {
                at = operationResponse.OperationConfigurationResult.GetConfigurationValue<string>(
                    new StandardConfiguration(StandardConfigurationEnum.CS, FENROBEXType.STRING));
            }
            else
            {
                return new FENROBEXResultStatusPair<string>(string.Empty, PQZStatus.FENROBEX_Protocol_Invalid_Format);
            }

            return new FENROBEXResultStatusPair<string>(at, PQZStatus.OK);
        }
        /// <summary>
        /// Sends a license to a server as a SetG5License operation, with the license text placed
        /// under the FileLicensePath parameter. The call is synchronous with a one-minute timeout,
        /// and the response is parsed into a container/status pair.
        /// </summary>
        public FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> SendLicenseFileToServer(ServerCompositeKey serverKey, string license)
        {
            var server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                _logger.Log($"LicenseService:GetSecreteCode: Server {serverKey} was not found in _serversContainer", Category.Debug, Priority.Medium);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.ServerError);
            }

            var request = new FENROBEXRequest();
            var operationContainer = new ConfigurationParameterAndValueContainer();
            operationContainer.AddParamWithValue(StandardConfigurationEnum.FileLicensePath, license);
            OperationRequestRecord operation = new OperationRequestRecord(server.ID, OperationType.SetG5License, operationContainer);
            request.AddRecord(operation);

            var result = IfrastructuresUtils.ParseOperationResponse(_communicationService.Request(request, serverKey.RootURL, TimeSpan.FromMinutes(1)));

            // Not awaited, and issued whether or not the install succeeded. The parsed result goes
            // back to the caller without waiting for the license refresh.
            _dataService.SendRefreshLicenseRequestAsync(server);

            return result;
        }
        /// <summary>
        /// Installs a license from a license code in three steps: get the server's secret code, ask
        /// the license server to create a license from that code and the secret code, then forward
        /// the product secret code it returns to the server through SendLicenseFileToServer.
        /// </summary>
        public FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> InstallServerLicence(ServerCompositeKey serverKey, string serverLicenseCode)
        {
            var result = FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.Empty;
            try
            {
                var secretCodeResult = GetSecretCode(serverKey);
                // A failed secret-code fetch is reported as FAILED_TO_GET_LICENSE_SECRET_CODE
                // instead of the status GetSecretCode returned.
                if (secretCodeResult.ResponseStatus != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.FAILED_TO_GET_LICENSE_SECRET_CODE);

                // serverLicenseCode must parse as a Guid. Otherwise Guid.Parse in
                // CreateActivateLicenseRequest throws, and the catch below turns that into
                // ServerError.
                var activateLicenseRequest = CreateActivateLicenseRequest(serverLicenseCode, secretCodeResult.Response);
                var licenceFromLicenceServerResponse = _communicationService.RequestToLicenceServer(activateLicenseRequest, string.Empty);
                
                if (licenceFromLicenceServerResponse.ResponseStatus != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, licenceFromLicenceServerResponse.ResponseStatus);

                FENROBEXRecordBase record = licenceFromLicenceServerResponse.Response.GetRecord(0);
                OperationResponseRecord licenceResponseRecord;

                // An ErrorRecord from the license server passes its own status straight through to
                // the caller.
                if (record is ErrorRecord)
                {
                    ErrorRecord errRecord = record as ErrorRecord;
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, errRecord.Status);
                }
                else
                {
                    licenceResponseRecord = record as OperationResponseRecord;
                }

                // Both a record of another type (the as-cast gives null) and an operation record
                // without configuration data end as ServerError.
                if (licenceResponseRecord == null || licenceResponseRecord.OperationConfigurationResult == null)
                {
                    _logger.Log("LicenseService.InstallServerLicence: Invalid response - there is no operation record with data", Category.Debug, Priority.Low);
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.ServerError);
                }
                else
                {
                    if (licenceResponseRecord.Status != PQZStatus.OK)
                        return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, licenceResponseRecord.Status);

                    // The product secret code returned by the license server is what gets
                    // installed on the server, as the license argument of SendLicenseFileToServer.
                    var productSecretCodeString = licenceResponseRecord.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.ProductSecretCode);
                    result = SendLicenseFileToServer(serverKey, productSecretCodeString);
                }

                return result;
            }

            catch (Exception ex)
            {
                // Any exception in the chain is logged and reported as ServerError with a null
                // container.
                UILoggerUtils.LogException(ex, false);
                result = new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.ServerError);
            }

            return result;
        }
        /// <summary>
        /// Sends a SyncLicense operation, with no server ID, through NotifyRemoteServer. It then
        /// refreshes the server running on this machine whatever the notify status was, and returns
        /// that status.
        /// </summary>
        public async Task<PQZStatus> UpdateServerLicenceInService()
        {
            OperationRequestRecord updateLicenseRequestRecord = new OperationRequestRecord(null, OperationType.SyncLicense, null);
            var updateLicRequest = new FENROBEXRequest();
            updateLicRequest.AddRecord(updateLicenseRequestRecord);
            var fenrobexResp = await _communicationService.NotifyRemoteServer(updateLicRequest);

            await TryRefreshLocalRemoteServer();

            return fenrobexResp.ResponseStatus;
        }
        /// <summary>
        /// Refreshes at most one server: the first root server running on the local machine. It
        /// refreshes that server first and then awaits its license refresh. Errors are logged and
        /// never reach the caller.
        /// </summary>
        private async Task TryRefreshLocalRemoteServer()
        {
            try
            {
                foreach (Server server in _dataService.GetAllRootServers())
                {
                    if (server.IsRunningOnLocalMashine)
                    {
                        _dataService.InvokeServerRefresh(server.GetServerCompositeKey());
                        await _dataService.SendRefreshLicenseRequestAsync(server);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Asks the server for three values in one instant-configuration request: the LicenseNull
        /// flag, the license range end and the license type. These decide between
        /// LICENSE_NOT_INSTALLED, LICENSE_EXPIRED, an error status or OK.
        /// </summary>
        public PQZStatus CheckIfServerHasInstalledLicense(Server server)
        {
            if (server == null)
                return PQZStatus.MethodCalledWithNullParams;

            PQZStatus status = PQZStatus.OK;
            
            // A new request ID is generated on each call, and the server's current session ID is
            // attached.
            var request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
            var getConfigurationRecord = new GetInstantConfigurationRecord(server.ID, new List<ConfigurationParameterBase>()
                        { new StandardConfiguration(StandardConfigurationEnum.LicenseNull, FENROBEXType.BOOL),
                          StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.RangeEnd),
                          StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_LICENSE_TYPE)});
            request.AddRecord(getConfigurationRecord);
            var result = _communicationService.Request(request, server.URL);

            // Checked in order: transport status, then a null response, then the content of the
            // single record.
            if (result.ResponseStatus != PQZStatus.OK)
            {
                status = result.ResponseStatus;
            }
            else if (result.Response == null)
            {
                status = PQZStatus.ServerError;
            }
            else
            {
                List<FENROBEXRecordBase> records = result.Response.GetRecords();
                if (records.Count == 1)
                {
                    if (records[0] is InstantConfigurationRecord icr)
                    {
                        // LicenseNull being true wins over every other value; the range and type
                        // are not examined.
                        if (icr.Configuration.GetConfigurationValue<bool>(StandardConfigurationEnum.LicenseNull))
                        {
                            status = PQZStatus.LICENSE_NOT_INSTALLED;
                            return status;
                        }

                        // Defaults used when the server omits a value: the license type counts as
                        // Trial and the range end as MinValue.
                        FENROBEXLicenseType licenseType = FENROBEXLicenseType.Trial;
                        TelroLor.PQZDateTime endRange = TelroLor.PQZDateTime.MinValue;
                        if (!icr.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.RangeEnd, out endRange))
                        {
                            endRange = TelroLor.PQZDateTime.MinValue;
                        }
                        // The license type arrives as a byte and is cast to FENROBEXLicenseType.
                        if (icr.Configuration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_LICENSE_TYPE, out byte v_LicenseType))
                        {
                            licenseType = (FENROBEXLicenseType)v_LicenseType;
                        }

                        // Expiry applies only when all three hold: a known range end, a Trial
                        // license and an end earlier than now. A trial that ended yesterday gives
                        // LICENSE_EXPIRED. A non-trial license with the same end date, or a trial
                        // with no range end, stays OK.
                        if (endRange > TelroLor.PQZDateTime.MinValue && licenseType == FENROBEXLicenseType.Trial && endRange < TelroLor.PQZDateTime.NowTelroLor)
                        {
                            return PQZStatus.LICENSE_EXPIRED;
                        }
                    }
                    else if (records[0] is ErrorRecord errorRecord)
                    {
                        // An ErrorRecord passes its own status back to the caller.
                        status = errorRecord.Status;
                    }
                    else
                    {
                        status = PQZStatus.ServerError;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Validates a license code with the license server without blocking. The caller's callback
        /// is wrapped as the only element of an object array and passed as state, so
        /// ValidateLicenseCallback can retrieve it and call it with a single status.
        /// </summary>
        public void ValidateLicenseAsync(Guid licenseCode, Action<PQZStatus> callback)
        {
            var containerWithCode = new ConfigurationParameterAndValueContainer();
            containerWithCode.AddParamWithValue(StandardConfigurationEnum.STD_LICENSE_SECRET_CODE, licenseCode);

            // The operation record gets a new Guid as its ID on each call.
            var operationRecordToServer = new OperationRequestRecord(Guid.NewGuid(), OperationType.License_Validation_Request, containerWithCode);
            var fenrobexReqToServer = new FENROBEXRequest();
            fenrobexReqToServer.AddRecord(operationRecordToServer);
            _communicationService.RequestToLicenseSerevrAsync(fenrobexReqToServer, string.Empty, ValidateLicenseCallback, new object[] { callback });
        }
        #endregion
        #region private methods
        /// <summary>
        /// Builds the license-creation request for InstallServerLicence. It decrypts the server's
        /// secret code into XML, parses the license ID as a Guid and rebuilds the secret code for
        /// the product type. It then combines them with the current license file version,
        /// serializes the result back to XML, encrypts it with Version3_OpenSSLAES and places it
        /// under the CS parameter.
        /// </summary>
        private static FENROBEXRequest CreateActivateLicenseRequest(string serverLicenseID, string serverSecreteCode)
        {
            var productSecretCodeXML = LicenseSecurityUtils.DecryptLicenseData(serverSecreteCode);
            // Throws FormatException for an ID that is not a Guid. The caller catches this.
            var serverID = Guid.Parse(serverLicenseID);
            var productType = ProductType.Unknown;
            // The product type is FENROBEX only when the application type is Client; any other
            // application type sends ProductType.Unknown.
            if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Client)
            {
                productType = ProductType.FENROBEX;
            }

            var secretCode = LicenseXMLUtility.XMLToLicenseSecretCode(productSecretCodeXML, productType) as FENROBEXSecretCode;
            var licenseInfoAndSecretCodeToEncrypt = new LicenseInfoAndSecretCode(serverID, productType, secretCode, LicenseGlobals.CurrentLicenseFileVersionFENROBEX);

            string encryptedFENROBEXProductLicense = LicenseSecurityUtils.EncryptLicenseData(
                LicenseXMLUtility.LicenseInfoAndSecertCodeToXML(licenseInfoAndSecretCodeToEncrypt, false), LicenseVersionEnum.Version3_OpenSSLAES);
            

            var container = new ConfigurationParameterAndValueContainer();
            container.AddParamWithValue(StandardConfigurationEnum.CS, encryptedFENROBEXProductLicense);


            // The record has no server ID because the request goes to the license server.
            var operationReq = new OperationRequestRecord(null, OperationType.License_Create_File_Request, container);
            var activateLicenseCodeRequest = new FENROBEXRequest();
            activateLicenseCodeRequest.AddRecord(operationReq);
            return activateLicenseCodeRequest;
        }
        private void ValidateLicenseCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            // state is the object array built in ValidateLicenseAsync, and its first element is
            // the caller's callback.
            var callback = (state as object[])[0] as Action<PQZStatus>;
            // The raw response and the transport status are folded into one status before the
            // caller's callback is invoked.
            var licenseStatus = IfrastructuresUtils.ParseOperationResponseToPQZStatus(new FENROBEXResultStatusPair<FENROBEXResponse>(response, status));
            callback(licenseStatus);
        }

        /// <summary>
        /// Sends the four contact fields to the license server as a trial request, with a 60-second
        /// timeout, and returns a single status.
        /// </summary>
        public async Task<PQZStatus> SendRequestForTrialVersion(string fullName, string email, string phone, string country)
        {
            var parameters = new ConfigurationParameterAndValueContainer();
            var operationStatus = PQZStatus.OK;
            parameters.AddParamWithValue(StandardConfigurationEnum.FullName, fullName);
            parameters.AddParamWithValue(StandardConfigurationEnum.EMail, email);
            parameters.AddParamWithValue(StandardConfigurationEnum.Phone, phone);
            parameters.AddParamWithValue(StandardConfigurationEnum.Country, country);
            OperationRequestRecord operationRecord = new OperationRequestRecord(Guid.NewGuid(), OperationType.TrialRequestToLicenseServer, parameters);
            FENROBEXRequest request = new FENROBEXRequest();
           request.AddRecord(operationRecord);

            var callServerResp = await _communicationService.RequestToLicenseSerevrAsyncTask(request, TimeSpan.FromSeconds(60));
            // A transport failure returns its status directly. Otherwise only the first record is
            // examined.
            if (callServerResp.ResponseStatus == PQZStatus.OK)
            {
                var serverResponseRecord = callServerResp.Response.GetRecord(0);
                // An ErrorRecord returns its own status.
                if (serverResponseRecord is ErrorRecord)
                {
                    ErrorRecord errorRecord = serverResponseRecord as ErrorRecord;
                    return errorRecord.Status;
                }
                else if (serverResponseRecord is OperationResponseRecord opResponRec)
                {
                    // An operation response returns the status it carries.
                    operationStatus = opResponRec.Status;
                }
                else
                {
                    // Any other record type is logged with its type name and reported as
                    // ServerError.
                    operationStatus = PQZStatus.ServerError;
                    UILoggerUtils.LogError("Unexpected type of request:" + serverResponseRecord.GetType().ToString(), false);
                }
            }
            else
            {
                return callServerResp.ResponseStatus;
            }
            return operationStatus;
        }
        #endregion
    }
}
