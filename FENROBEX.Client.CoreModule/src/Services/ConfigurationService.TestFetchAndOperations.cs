/*
 * Sends configuration-related requests for one server through the communication service and turns
 * each reply into a PQZStatus, sometimes paired with a payload. Nearly every method follows the
 * same path. It looks the server up by key in _dataService, builds a FENROBEXRequest with a fresh
 * Guid and the root server's session ID, adds a single record, and posts it to the root server
 * URL. It then inspects only the first record of the response: an ErrorRecord yields its own
 * status, and a record of an unexpected type yields TK_UnknownError. TestFetchConfiguration adds a
 * certificate-approval round trip, which runs through CertificateValidationEvent on the event
 * aggregator and then SendTest. Most methods catch exceptions, log them, and return
 * TK_UnknownError.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.CertificateValidation;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Network.Certificate;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;

namespace FENROBEX.Client.CoreModule.Services
{
    public partial class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Runs a trial request against a server and returns only the status. For ServerConnection
        /// it is a plain configuration fetch, for UserPermission a fetch without the password, and
        /// for LicenseCheck a license fetch. If the server asks for admin confirmation of a
        /// certificate and the user approves it, the approval is sent and the original request is
        /// retried once.
        /// </summary>
        public async Task<PQZStatus> TestFetchConfiguration(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurations,
            TestConnectionType testType)
        {
            try
            {
                // An unknown key is logged at debug level and reported as TK_Component_Not_Exist,
                // and no request is sent.
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                {
                    _logger.Log($"Server {serverKey} does not exist", Category.Debug, Priority.Medium);
                    return PQZStatus.TK_Component_Not_Exist;
                }
                // The request carries the root server's session even when serverKey names another
                // server, because every request travels through the root URL. SendTest later
                // resends this same request object after a certificate approval.
                var requestContainer = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                // FetchServerConfigurations is the default, and only LicenseCheck replaces it.
                // ServerConnection and any other value send the caller's container unchanged.
                var configurationOperation = OperationType.FetchServerConfigurations;
                switch (testType)
                {
                    case TestConnectionType.UserPermission:
                        // Remove is called on the container the caller passed in, so the password
                        // parameter is dropped from that container before the record is built.
                        configurations.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PASSWORD));
                        break;
                    case TestConnectionType.LicenseCheck:
                        // LicenseCheck switches the operation to FetchLicense and also drops the
                        // password parameter.
                        configurationOperation = OperationType.FetchLicense;
                        configurations.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PASSWORD));
                        break;
                    case TestConnectionType.ServerConnection:
                    default:
                        break;
                }

                // The record addresses server.ID, which may be a child of the root server that
                // actually receives the request.
                var operationRequestRecord = new OperationRequestRecord(server.ID, configurationOperation, configurations);
                requestContainer.AddRecord(operationRequestRecord);

                // A transport-level failure status is returned unchanged, and no record is
                // inspected.
                var response = await _communicationService.RequestAsync(requestContainer, server.RootServer.URL, null, null, true);
                if (response.ResponseStatus != PQZStatus.OK)
                {
                    return response.ResponseStatus;
                }

                // Only record 0 is examined, because the request holds exactly one record.
                var recordResult = response.Response.GetRecord(0);
                if (recordResult == null)
                {
                    return PQZStatus.TK_UnknownError;
                }
                // A server-side error arrives as an ErrorRecord, and its status is passed through
                // to the caller.
                if (recordResult is ErrorRecord)
                {
                    return (recordResult as ErrorRecord).Status;
                }
                var operationResult = recordResult as OperationResponseRecord;
                if (operationResult == null)
                {
                    return PQZStatus.TK_UnknownError;
                }
                // This status means the server wants a certificate approved. The certificate
                // string is looked up first under CertificateValueMessage and then under
                // DelivererCertificateValueMessage, and the first key found decides the branch.
                if (operationResult.Status == PQZStatus.TK_requires_admin_confirmation)
                {
                    string certificateString;
                    //Confirm custom certificate
                    if (operationResult.OperationConfigurationResult
                                .TryGetConfigurationValue(StandardConfigurationEnum.CertificateValueMessage,
                                    out certificateString))
                    {
                        // The full string is parsed into a certificate object so that subscribers
                        // to CertificateValidationEvent can show or check it.
                        var certificateObj = CertificateUtility.GetCertificateFromFullString(certificateString);
                        var certificateValidationArgs = new CertificateValidationArgs()
                        {
                            CertificateObj = certificateObj
                        };
                        // Approved is read as soon as Publish returns. Only a subscriber that sets
                        // it during the Publish call can change the outcome.
                        _eventAggregator.GetEvent<CertificateValidationEvent>().Publish(certificateValidationArgs);
                        if (certificateValidationArgs.Approved)
                        {
                            // The approval sends the same certificate string back under the same
                            // key, using ApproveCertificateValidation against this server.
                            var certConfiguration = new ConfigurationParameterAndValueContainer();
                            certConfiguration.AddParamWithValue(StandardConfigurationEnum.CertificateValueMessage, certificateString);
                            // This three-argument SendOperation overload returns a pair, and its
                            // Item1 holds the status of the approval request.
                            var operationResult_2 = await SendOperation(server.GetServerCompositeKey(), OperationType.ApproveCertificateValidation, certConfiguration);
                            // When the approval succeeds, the original request is sent again and
                            // that result wins. Otherwise the approval's failure status is
                            // returned.
                            if (operationResult_2.Item1 == PQZStatus.OK)
                            {
                                return await SendTest(requestContainer, server);
                            }
                            return operationResult_2.Item1;
                        }
                    }
                    //Confirm deliver certificate
                    else if (operationResult.OperationConfigurationResult
                                .TryGetConfigurationValue(StandardConfigurationEnum.DelivererCertificateValueMessage,
                                    out certificateString))
                    {
                        // Same flow as the branch above, but the certificate comes from
                        // DelivererCertificateValueMessage and is approved under that key.
                        var certificateObj = CertificateUtility.GetCertificateFromFullString(certificateString);
                        var certificateValidationArgs = new CertificateValidationArgs()
                        {
                            CertificateObj = certificateObj
                        };
                        _eventAggregator.GetEvent<CertificateValidationEvent>().Publish(certificateValidationArgs);
                        if (certificateValidationArgs.Approved)
                        {
                             var certConfiguration = new ConfigurationParameterAndValueContainer();
                            // The deliverer key is echoed back so the server knows which
                            // certificate was approved.
                            certConfiguration.AddParamWithValue(StandardConfigurationEnum.DelivererCertificateValueMessage, certificateString);
                            var operationResult_2 = await SendOperation(server.GetServerCompositeKey(), OperationType.ApproveCertificateValidation, certConfiguration);
                            if (operationResult_2.Item1 == PQZStatus.OK)
                            {
                                return await SendTest(requestContainer, server);
                            }
                            return operationResult_2.Item1;
                        }
                    }
                }
                // Reached on a normal reply and also when approval is declined or no certificate
                // string is present. In the declined case the caller receives
                // TK_requires_admin_confirmation itself.
                return operationResult.Status;
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside SendTest, is logged and mapped to
                // TK_UnknownError.
                UILoggerUtils.LogException(ex);
                return PQZStatus.TK_UnknownError;
            }
        }

        /// <summary>
        /// Resends an already built request and maps the reply the same way TestFetchConfiguration
        /// does, but without the certificate branch. A second admin-confirmation reply is therefore
        /// simply returned as a status. It has no catch of its own, so exceptions reach the
        /// caller's handler.
        /// </summary>
        private async Task<PQZStatus> SendTest(FENROBEXRequest requestContainer, Server server)
        {
            var response = await _communicationService.RequestAsync(requestContainer, server.RootServer.URL, null, null, true);
            if (response.ResponseStatus != PQZStatus.OK)
            {
                return response.ResponseStatus;
            }

            // As in the first attempt, only the single record the request produces is examined.
            var recordResult = response.Response.GetRecord(0);
            if (recordResult == null)
            {
                return PQZStatus.TK_UnknownError;
            }
            if (recordResult is ErrorRecord)
            {
                return (recordResult as ErrorRecord).Status;
            }
            var operationResult = recordResult as OperationResponseRecord;
            if (operationResult == null)
            {
                return PQZStatus.TK_UnknownError;
            }
            return operationResult.Status;
        }

        /// <summary>
        /// Reads the writable tags from the server object held by _dataService. No request is sent
        /// to the server.
        /// </summary>
        public IEnumerable<ConfigurationParameterBase> GetWritebleTagsOfServer(ServerCompositeKey serverKey)
        {
            var server = _dataService.GetServer(serverKey);
            return server.WritableTags.GetTags();
        }

        /// <summary>
        /// Defines a string-typed custom configuration with a description, editability flags and a
        /// value list, and sends it as UPDATE_CUSTOM_CONFIGURATIONS. The request is posted through
        /// rootServerKey's server and addressed to serverKey's server. On success the locally built
        /// definition is returned, not a copy read back from the server.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterBase>> CreateUpdateCustomConfiguration
            (ServerCompositeKey rootServerKey, ServerCompositeKey serverKey, string configurationName,
            string description, bool isExtendable, bool isEditable, IEnumerable<string> values, bool isUpdatedConf = false)
        {
            try
            {                
                var rootServer = _dataService.GetServer(rootServerKey);
                var server = _dataService.GetServer(serverKey);
                // The root server must exist and be LoggedIn. Otherwise the matching error is
                // returned before any request is built.
                if (rootServer == null)
                {
                    return FENROBEXResultStatusPair<ConfigurationParameterBase>
                        .GetErrorResult(PQZStatus.TK_Component_Not_Exist);
                }

                if (rootServer.ConnectionState != ConnectionState.LoggedIn)
                {
                    return FENROBEXResultStatusPair<ConfigurationParameterBase>.
                        GetErrorResult(PQZStatus.TK_Non_Exist_Session_Error);
                }

                // The session comes from rootServer itself, while the URL below is taken from
                // rootServer.RootServer.
                var requestContainer = new FENROBEXRequest(Guid.NewGuid(), rootServer.SessionID);
                var configurationParameterDetails = new ConfigurationParameterDetails();
                configurationParameterDetails.Description = description;
                configurationParameterDetails.IsValuesExtendable = isExtendable;
                configurationParameterDetails.IsAdminCanEdit = isEditable;
                configurationParameterDetails.Values = new List<BaseValue>();

                // Each value is wrapped as a STRING value. An empty sequence produces a
                // configuration with an empty value list.
                foreach (var value in values)
                {
                    configurationParameterDetails.Values.Add(new FENROBEXValue<string>(value, FENROBEXType.STRING));
                }
               
                OperationType operationRequest = OperationType.UPDATE_CUSTOM_CONFIGURATIONS;
                var customConf = new CustomConfiguration(configurationName, FENROBEXType.STRING, configurationParameterDetails);
                
                var configurationAndValueContainer = new ConfigurationParameterAndValueContainer();
                // The definition carries its values inside its details, so the container pairs it
                // with a STRING NoValue rather than a concrete value.
                configurationAndValueContainer.Add(customConf, new NoValue(FENROBEXType.STRING));

                var operationRequestRecord = new OperationRequestRecord(server.ID, operationRequest, configurationAndValueContainer);
                requestContainer.AddRecord(operationRequestRecord);

                var response = await _communicationService.RequestAsync(requestContainer, rootServer.RootServer.URL);
                if (response.ResponseStatus != PQZStatus.OK)
                {
                    return FENROBEXResultStatusPair<ConfigurationParameterBase>.GetErrorResult(response.ResponseStatus);
                }

                // A null record fails the ErrorRecord test and the as-cast, so it ends in
                // TK_UnknownError at the check below.
                var recordResult = response.Response.GetRecord(0);
                if (recordResult is ErrorRecord)
                {
                    return FENROBEXResultStatusPair<ConfigurationParameterBase>.GetErrorResult((recordResult as ErrorRecord).Status);
                }
                var operationResult = recordResult as OperationResponseRecord;
                if (operationResult == null)
                {
                    return FENROBEXResultStatusPair<ConfigurationParameterBase>.GetErrorResult(PQZStatus.TK_UnknownError);
                }
                // A well-formed reply with a non-OK status is still reported as an error result.
                if (operationResult.Status != PQZStatus.OK)
                {
                    return FENROBEXResultStatusPair<ConfigurationParameterBase>.GetErrorResult(operationResult.Status);
                }
                // The result pairs the customConf created above with OK.
                return new FENROBEXResultStatusPair<ConfigurationParameterBase>(customConf, PQZStatus.OK);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return FENROBEXResultStatusPair<ConfigurationParameterBase>.GetErrorResult(PQZStatus.TK_UnknownError);
            }
        }

        /// <summary>
        /// Sends an arbitrary operation with its parameters to a component Guid and returns only
        /// the status. The component may differ from the server, which only supplies the session
        /// and URL.
        /// </summary>
        public async Task<PQZStatus> SendOperationAsync(ServerCompositeKey serverKey, Guid component, ConfigurationParameterAndValueContainer configuration, OperationType operation)
        {
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                {
                    return PQZStatus.TK_Component_Not_Exist;
                }
                var requestContainer = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                
                var operationRequestRecord = new OperationRequestRecord(component, operation, configuration);
                requestContainer.AddRecord(operationRequestRecord);

                // The status-mapping chain that follows matches TestFetchConfiguration's, but has
                // no certificate handling.
                var response = await _communicationService.RequestAsync(requestContainer, server.RootServer.URL);
                if (response.ResponseStatus != PQZStatus.OK)
                {
                    return response.ResponseStatus;
                }

                var recordResult = response.Response.GetRecord(0);
                if (recordResult == null)
                {
                    return PQZStatus.TK_UnknownError;
                }
                if (recordResult is ErrorRecord)
                {
                    return (recordResult as ErrorRecord).Status;
                }
                var operationResult = recordResult as OperationResponseRecord;
                if (operationResult == null)
                {
                    return PQZStatus.TK_UnknownError;
                }
                return operationResult.Status;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return PQZStatus.TK_UnknownError;
            }
        }        

        /// <summary>
        /// Blocking counterpart of SendOperationAsync. It calls Request instead of RequestAsync and
        /// holds the calling thread until the reply arrives, with identical status mapping.
        /// </summary>
        public PQZStatus SendOperation(ServerCompositeKey serverKey, Guid component, ConfigurationParameterAndValueContainer configuration, OperationType operation)
        {
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                {
                    return PQZStatus.TK_Component_Not_Exist;
                }
                var requestContainer = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                var operationRequestRecord = new OperationRequestRecord(component, operation, configuration);
                requestContainer.AddRecord(operationRequestRecord);

                var response = _communicationService.Request(requestContainer, server.RootServer.URL);
                if (response.ResponseStatus != PQZStatus.OK)
                {
                    return response.ResponseStatus;
                }

                var recordResult = response.Response.GetRecord(0);
                if (recordResult == null)
                {
                    return PQZStatus.TK_UnknownError;
                }
                if (recordResult is ErrorRecord)
                {
                    return (recordResult as ErrorRecord).Status;
                }
                var operationResult = recordResult as OperationResponseRecord;
                if (operationResult == null)
                {
                    return PQZStatus.TK_UnknownError;
                }
                return operationResult.Status;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return PQZStatus.TK_UnknownError;
            }
        }

        /// <summary>
        /// Returns image bytes for a component. A buttonIndex of zero or below reads the current
        /// image as an instant configuration. A positive index first executes that button, and the
        /// image comes back inside the operation response.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<byte[]>> GetG3Screen(ServerCompositeKey serverKey, Guid componentID, int buttonIndex)
        {
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                {
                    return FENROBEXResultStatusPair<byte[]>.GetErrorResult(PQZStatus.TK_Component_Not_Exist);
                }
                var requestContainer = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                // The same buttonIndex test is repeated when reading the reply, so the expected
                // record type always matches the record that was sent.
                if (buttonIndex <= 0)
                {
                    var instantConfigurationRecord = new GetInstantConfigurationRecord(componentID,
                        new List<ConfigurationParameterBase>()
                           { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.G3ImageCreationString) });
                    requestContainer.AddRecord(instantConfigurationRecord);
                }
                else
                {                    
                    var operationConfigurations = new ConfigurationParameterAndValueContainer();
                    // The index is narrowed to byte. In an unchecked context, values above 255
                    // wrap around, so 256 becomes 0 and 300 becomes 44.
                    operationConfigurations.AddParamWithValue(StandardConfigurationEnum.G3ButtonIndex, (byte)buttonIndex);

                    var operationRequestRecord = new OperationRequestRecord(componentID,
                        OperationType.ExecuteG3ButtonIndex, operationConfigurations);
                    requestContainer.AddRecord(operationRequestRecord);
                }

                Stopwatch sw = new Stopwatch();
                sw.Start();
                var response = await _communicationService.RequestAsync(requestContainer, server.RootServer.URL);
                sw.Stop();

                if (response.ResponseStatus != PQZStatus.OK)
                {
                    return FENROBEXResultStatusPair<byte[]>.GetErrorResult(response.ResponseStatus);
                }

                // The as-cast makes any record that is not a FENROBEXRecordBase count as missing,
                // which yields TK_UnknownError.
                var recordResult = response.Response.GetRecord(0) as FENROBEXRecordBase;
                if (recordResult == null)
                {
                    return FENROBEXResultStatusPair<byte[]>.GetErrorResult(PQZStatus.TK_UnknownError);
                }
                if (recordResult is ErrorRecord)
                {
                    return FENROBEXResultStatusPair<byte[]>.GetErrorResult((recordResult as ErrorRecord).Status);
                }

                byte[] results = null;
                ListValuesContainer<byte> secQueueResult = null;

                ConfigurationParameterAndValueContainer confFile;
                // The read path expects an InstantConfigurationRecord, while the button path
                // expects an OperationResponseRecord. Each yields its own configuration container.
                if (buttonIndex <= 0)
                {
                    var operationResult = recordResult as InstantConfigurationRecord;
                    if (operationResult == null)
                    {
                        return FENROBEXResultStatusPair<byte[]>.GetErrorResult(PQZStatus.TK_UnknownError);
                    }
                    confFile = operationResult.Configuration;
                }
                else
                {
                    var operationResult = recordResult as OperationResponseRecord;
                    if (operationResult == null)
                    {
                        return FENROBEXResultStatusPair<byte[]>.GetErrorResult(PQZStatus.TK_UnknownError);
                    }
                    confFile = operationResult.OperationConfigurationResult;
                }

                // In both paths the image sits under G3ImageCreationString as a list of bytes. If
                // it is absent, the result is TK_UnknownError rather than an empty array.
                if (confFile.TryGetConfigurationValue(StandardConfigurationEnum.G3ImageCreationString,
                        out secQueueResult))
                {
                    results = secQueueResult.ToArray();
                }
                else
                {
                    return FENROBEXResultStatusPair<byte[]>.GetErrorResult(PQZStatus.TK_UnknownError);
                }
                return new FENROBEXResultStatusPair<byte[]>(results, PQZStatus.OK);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return FENROBEXResultStatusPair<byte[]>.GetErrorResult(PQZStatus.TK_UnknownError);
            }
        }

        /// <summary>
        /// Requests the LoggedUsers instant configuration of a server and parses each returned
        /// string into a LoggedUser.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<LoggedUser>>> GetLoggedUsers(ServerCompositeKey serverKey)
        {
            try
            {
                Server server = _dataService.GetServer(serverKey);
                if (server == null)
                {
                    return FENROBEXResultStatusPair<IEnumerable<LoggedUser>>.GetErrorResult(PQZStatus.TK_Component_Not_Exist);
                }

                var requestContainer = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                var instantConfigurationRecord = new GetInstantConfigurationRecord(server.ID,
                   new List<ConfigurationParameterBase>()
                      { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LoggedUsers) });
                requestContainer.AddRecord(instantConfigurationRecord);

                var response = await _communicationService.RequestAsync(requestContainer, server.RootServer.URL);
                if (response.ResponseStatus != PQZStatus.OK)
                {
                    return FENROBEXResultStatusPair<IEnumerable<LoggedUser>>.GetErrorResult(response.ResponseStatus);
                }

                var recordResult = response.Response.GetRecord(0);
                if (recordResult == null)
                {
                    return FENROBEXResultStatusPair<IEnumerable<LoggedUser>>.GetErrorResult(PQZStatus.TK_UnknownError);
                }
                if (recordResult is ErrorRecord)
                {
                    return FENROBEXResultStatusPair<IEnumerable<LoggedUser>>.GetErrorResult((recordResult as ErrorRecord).Status);
                }
                var users = new List<LoggedUser>();
                var instantResult = recordResult as InstantConfigurationRecord;
                if (instantResult == null)
                {
                    return FENROBEXResultStatusPair<IEnumerable<LoggedUser>>.GetErrorResult(PQZStatus.TK_UnknownError);
                }

                // Only LoggedUsers was requested, so the first entry is its result. An empty
                // container makes First throw, and the outer catch turns that into
                // TK_UnknownError.
                var operationConfiguration = instantResult.Configuration.GetAllConfigurationsParameterAndValues().First();
                if (operationConfiguration.Status != PQZStatus.OK)
                {
                    return FENROBEXResultStatusPair<IEnumerable<LoggedUser>>.GetErrorResult(operationConfiguration.Status);
                }

                ListValuesContainer<string> secResult;
                // If the value is absent, the method still returns OK with an empty list.
                if (instantResult.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.LoggedUsers, out secResult))
                {
                    foreach (string result in secResult)
                    {
                        // Each entry is parsed separately. A string the LoggedUser constructor
                        // rejects is logged and skipped, and the remaining users are still
                        // returned.
                        try
                        {
                            var user = new LoggedUser(result);
                            users.Add(user);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                    }
                }
                return new FENROBEXResultStatusPair<IEnumerable<LoggedUser>>(users, PQZStatus.OK);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return FENROBEXResultStatusPair<IEnumerable<LoggedUser>>.GetErrorResult(PQZStatus.TK_UnknownError);
            }
        }

        /// <summary>
        /// Validates the server referenced by the data-source configuration, then dispatches on the
        /// configuration's runtime type to the server-level or component-level group fetch. Any
        /// other subtype is reported as TK_Component_Not_Exist.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>> GetConfiguration(BaseDataSourceConfiguration configuration)
        {

            var server = _dataService.GetServer(configuration.ServerKey);
            if (server == null)
            {
                return FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>.
                    GetErrorResult(PQZStatus.TK_Component_Not_Exist);
            }

            // A server that is known but not LoggedIn has no usable session, so no fetch is
            // attempted.
            if (server.ConnectionState != ConnectionState.LoggedIn)
            {
                return FENROBEXResultStatusPair
                    <IEnumerable<IClientConfigurationParameterAndValue>>.GetErrorResult
                    (PQZStatus.TK_Non_Exist_Session_Error);
            }

            // The is-check and the as-cast test the same type, so the cast handed to the helper
            // cannot be null.
            if (configuration is ServerDataSourceConfiguration)
            {
                var result = await GetServerConfigurationsByGroup(configuration as ServerDataSourceConfiguration, server);
                return result;
            }
            else if (configuration is ComponentDataSourceConfiguration)
            {
                var result = await GetComponentConfigurationsByGroup(configuration as ComponentDataSourceConfiguration, server);
                return result;
            }
            return FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>.
                GetErrorResult(PQZStatus.TK_Component_Not_Exist);

        }

    }
}
