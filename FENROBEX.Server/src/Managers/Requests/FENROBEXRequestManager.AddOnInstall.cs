/*
 * Handles add-on operation requests for the request manager: installing an uploaded add-on
 * package, uninstalling one, asking an add-on gateway chosen by device type for feeder-map or
 * database-name data, and sending a test mail. Install, uninstall and test mail first call
 * IsRunningServer on the target object; when it is not this server, the unchanged configuration
 * goes to SendOperationRequestToRemoteServer. Local work goes through the security, add-on,
 * notification and event manager singletons. Install and uninstall outcomes are stored as system
 * events before the response record is built. Exceptions become response records with an error
 * status and a log entry instead of propagating to the caller.
 */
#region Namespaces
using Common.Logging;
using FENROBEX.AddOn;
using FENROBEX.CommonUI;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.AddOns;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.G4.Json;
using FENROBEX.Service;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.AddOn.AddOnWrappers;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.Notifications;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Tasks;
using FENROBEX.PQZIP;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
#endregion

namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        #region Request

        /// <summary>
        /// Handles one upload chunk of an add-on package and installs the package once the add-on
        /// manager has the whole file. Returns an ErrorRecord for non-admin sessions, an
        /// OperationResponseRecord with a status otherwise, or the remote server's reply when the
        /// object is not local.
        /// </summary>
        private FENROBEXRecordBase InstallAddOn(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase response;

            // The admin check sits inside the local branch, so a request forwarded to a remote
            // server is not checked against this session here.
            if (IsRunningServer(objectGuid))
            {
                if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                {
                    // Privilege failures return an ErrorRecord rather than an
                    // OperationResponseRecord, so callers must handle both record types.
                    return new ErrorRecord(objectGuid, PQZStatus.SN_CMND_FIL_ADMIN_PRVLGS_NT_SFFCNT);
                }
                var userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                // Declared outside the try so both catch blocks can still name the add-on in the
                // failure event, even when the exception happens before installation begins.
                var addonName = string.Empty;
                AddOnConfiguration addOnDetails = null;
                try
                {
                    // Stays empty; the success response carries no data, only the OK status.
                    ConfigurationParameterAndValueContainer operationConfigurationContainer = new ConfigurationParameterAndValueContainer();
                    addonName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.AddOnFileName);

                    // Position, total length and job ID tell the add-on manager where this chunk's
                    // bytes belong within the upload.
                    long fileLocationPosition = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.AddOnFileLocationPosition);
                    long fileLength = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.AddOnFileLength);
                    string fileUploadJobID = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.AddOnFileUploadJobID);
                    // The byte list from the request is copied into a plain array, because the
                    // upload call takes a byte array.
                    var buffer = operationConfiguration.GetConfigurationValue<ListValuesContainer<byte>>(StandardConfigurationEnum.AddOnByteArray).ToList().ToArray();

                    byte[] fileData;
                    // fileData is filled through the out parameter; it is only used when
                    // uploadStatus is true, and it is then the package handed to InstallAddOn.
                    var uploadStatus = FENROBEXAddOnManager.Instance.UploadAddOnInstalation(
                        addonName,
                        buffer,
                        fileLocationPosition,
                        fileLength,
                        fileUploadJobID,
                        out fileData);

                    if (uploadStatus)
                    {
                        // The returned configuration can be null, so the event below falls back to
                        // the file name sent with the request.
                        addOnDetails = FENROBEXAddOnManager.Instance.InstallAddOn(fileData, true);

                        ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
                        container.Add(StandardConfigurationEnum.STD_ADD_ON_NAME, new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>() { addOnDetails != null ? addOnDetails.AddOnName : addonName }));
                        // Success events carry the session's user name so the stored event shows
                        // who installed the add-on; the failure events below are raised without
                        // it.
                        var evtObj = new SystemEvent(
                            FENROBEXGlobalConfigurations.Instance.ServerGuid,
                            EventClass.EVT_ADDON_INSTALLED,
                            PQZDateTime.UtcNowTelroLor,
                            container,
                            (byte)30,string.Empty, userName);

                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(evtObj);
                    }
                 
                    // Reached whether or not this chunk triggered an installation, so every chunk
                    // that uploads without an exception gets an OK response of type APP_SND_RSPNS.
                    response = new OperationResponseRecord(objectGuid, OperationType.APP_SND_RSPNS, PQZStatus.OK, operationConfigurationContainer);
                }
                catch (ErrorException exception)
                {
                    // An ErrorException keeps its own status and echoes the request's operation
                    // type instead of APP_SND_RSPNS.
                    response = new OperationResponseRecord(objectGuid, operationType, exception.ErrorStatus, null);
                    var container = new ConfigurationParameterAndValueContainer();
                    // The failure event's list holds two entries, the add-on name followed by the
                    // exception message.
                    container.Add(StandardConfigurationEnum.STD_ADD_ON_NAME, new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>() { addOnDetails != null ? addOnDetails.AddOnName : addonName, exception.Message }));
                    var evtObj = new SystemEvent(
                        FENROBEXGlobalConfigurations.Instance.ServerGuid,
                        EventClass.EVT_ADDON_INSTALL_FAIL,
                        PQZDateTime.UtcNowTelroLor,
                        container,
                        (byte)120);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(evtObj);

                    // The log line includes the full exception and its ErrorStatus, so the event
                    // can stay short.
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exception + ". Error Status : " + exception.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception exception)
                {
                    // Any other exception is reported to the client as the generic FL_OPERATION
                    // status.
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.FL_OPERATION, null);

                    var container = new ConfigurationParameterAndValueContainer();
                    container.Add(StandardConfigurationEnum.STD_ADD_ON_NAME, new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>() { addOnDetails != null ? addOnDetails.AddOnName : addonName, exception.Message }));
                    var evtObj = new SystemEvent(
                        FENROBEXGlobalConfigurations.Instance.ServerGuid,
                        EventClass.EVT_ADDON_INSTALL_FAIL,
                        PQZDateTime.UtcNowTelroLor,
                        container,
                        (byte)120);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(evtObj);

                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exception, EventLogEntryType.Error);
                }
            }
            else
            {
                // For a remote object the whole request, chunk bytes included, is passed on as
                // received.
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return response;
        }

        /// <summary>
        /// Builds a request with a single APP_RQST_RFRSH_ADDONS record whose object ID is null,
        /// carrying the add-on's type, version, name and compliance path. The type is sent as a
        /// byte and the version as its string form.
        /// </summary>
        private FENROBEXRequest CreateRefreshAfterInstallRequest(AddOnConfiguration addonDetails)
        {
            FENROBEXRequest instance = new FENROBEXRequest();
            var op2 = new ConfigurationParameterAndValueContainer();

            op2.AddParamWithValue(StandardConfigurationEnum.STD_ADD_ON_TYPE, (Byte)addonDetails.AddOnType);
            op2.AddParamWithValue(StandardConfigurationEnum.STD_ADD_ON_VERSION, addonDetails.AddOnVersion.ToString());
            op2.AddParamWithValue(StandardConfigurationEnum.STD_ADD_ON_NAME, addonDetails.AddOnName);
            op2.AddParamWithValue(StandardConfigurationEnum.STD_ADD_ON_COMPLIANCE_PATH, addonDetails.CompliancePath);
            instance.AddRecord(new OperationRequestRecord(null, OperationType.APP_RQST_RFRSH_ADDONS, op2));
            return instance;
        }

        /// <summary>
        /// Uninstalls the add-on named in the request, records the outcome as a system event and
        /// returns the resulting status. Unlike InstallAddOn, the admin check runs before routing,
        /// so forwarded requests also need an admin session here.
        /// </summary>
        private FENROBEXRecordBase UninstallAddon(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
            {
                return new ErrorRecord(objectGuid, PQZStatus.SN_CMND_FIL_ADMIN_PRVLGS_NT_SFFCNT);
            }

            FENROBEXRecordBase response;

            // Looked up before routing, but only the local success event uses it.
            var userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);

            if (IsRunningServer(objectGuid))
            {
                try
                {
                    ConfigurationParameterAndValueContainer operationConfigurationContainer = new ConfigurationParameterAndValueContainer();

                    // The add-on is identified by the first entry of the AddOnJobIDs list; any
                    // further entries are ignored.
                    var addonName = operationConfiguration.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.AddOnJobIDs);
                   
                    var status = PQZStatus.OK;
                    AddOnDetails addonDetails = null;
                    // A null or empty list yields ADDON_NT_SPCFD. It is still sent back as a
                    // normal response, not as an exception.
                    if (addonName != null && addonName.Count > 0)
                    {

                        WriteMessageLog("Delete the add-n from local server", EventLogEntryType.Information);
                        addonDetails = new AddOnDetails(addonName.First());
                        // Failures can come back as a status instead of an exception; the else
                        // branch below raises the failure event for any non-OK status.
                        status = FENROBEXAddOnManager.Instance.UninstallAddon(addonDetails, true);

                        if (status == PQZStatus.OK)
                        {
                            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
                            container.Add(StandardConfigurationEnum.STD_ADD_ON_NAME, new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>() { addonDetails.DisplayName }));
                            var evtObj = new SystemEvent(
                                FENROBEXGlobalConfigurations.Instance.ServerGuid,
                                EventClass.EVT_ADDON_UNINSTALLED,
                                PQZDateTime.UtcNowTelroLor,
                                container,
                                (byte)30,string.Empty, userName);

                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(evtObj);
                        }
                        else
                        {
                            // addonDetails is always set on this path, so the event names the
                            // add-on by its DisplayName.
                            var evtObj = CreateSystemErrorEvent(addonDetails != null ? addonDetails.DisplayName : "Addon", status.Description(), EventClass.ERR_ADDON_UNINSTALL_FAIL);
                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(evtObj);
                        }
                    }
                    else
                    {
                        status = PQZStatus.ADDON_NT_SPCFD;
                        // addonDetails is still null in this branch, so the event always uses the
                        // generic "Addon" label.
                        var evtObj = CreateSystemErrorEvent(addonDetails != null ? addonDetails.DisplayName : "Addon", status.Description(), EventClass.ERR_ADDON_UNINSTALL_FAIL);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(evtObj);
                    }

                    // The status, OK or not, goes back in an APP_SND_RSPNS response, so a failed
                    // uninstall reaches the client as a response status rather than an exception.
                    WriteMessageLog("Delete the add-n from local server : Status " + status, EventLogEntryType.Information);
                    response = new OperationResponseRecord(objectGuid, OperationType.APP_SND_RSPNS, status, operationConfigurationContainer);
                }
                catch (ErrorException exception)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, exception.ErrorStatus, null);
                    // The add-on name is out of scope in the catch blocks, so exception events use
                    // the generic "Addon" label.
                    var evtObj = CreateSystemErrorEvent("Addon", exception.Message, EventClass.ERR_ADDON_UNINSTALL_FAIL);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(evtObj);

                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exception + ". Error Status : " + exception.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception exception)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.FL_OPERATION, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exception, EventLogEntryType.Error);

                    var evtObj = CreateSystemErrorEvent("Addon", exception.Message, EventClass.ERR_ADDON_UNINSTALL_FAIL);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(evtObj);
                }
            }
            else
            {
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return response;
        }

        /// <summary>
        /// Builds a failure event of class err whose STD_ADD_ON_NAME value is a two-entry list, the
        /// name followed by the error description. It uses the same severity byte as the install
        /// failure events and carries no user name.
        /// </summary>
        private SystemEvent CreateSystemErrorEvent(string addonName, string errDesc, EventClass err)
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            container.Add(StandardConfigurationEnum.STD_ADD_ON_NAME, new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>() { addonName, errDesc }));

            return new SystemEvent(
                FENROBEXGlobalConfigurations.Instance.ServerGuid,
                err,
                PQZDateTime.UtcNowTelroLor,
                container,
                (byte)120);
        }

        /// <summary>
        /// The delegate may be unassigned; checking for null first makes the method return false
        /// instead of throwing.
        /// </summary>
        private bool HasEnterprisesServer()
        {
            return HasEnterprisesInstalledOnLocalMachine != null && HasEnterprisesInstalledOnLocalMachine();
        }

        /// <summary>
        /// Forwards a feeder-map query to the add-on gateway mapped to the request's device type
        /// and returns the gateway's first response record. Any failure becomes a response with an
        /// error status.
        /// </summary>
        private FENROBEXRecordBase GetExternalDeviceFeederMap(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase response = null;

            try
            {
                ConfigurationParameterAndValueContainer operationConfigurationContainer = new ConfigurationParameterAndValueContainer();

                string deviceType;
                // The return value is ignored; if the parameter is absent, deviceType stays null
                // and is still used as the unit key for the lookup below.
                operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.PhysicalDeviceType, out deviceType);
                // The gateway name is the default value of AddOnGatewayNames for this device type.
                // If that value is not a string value, the "as" cast gives null, .Value throws,
                // and the general catch reports FL_OPERATION.
                string gatewayName = (FENROBEXConfigurationManager.Instance.GetConfigurationDefaultValueOfUnit(new CustomConfiguration(CustomConfigurationEnum.AddOnGatewayNames, FENROBEXType.List),
                   deviceType).ConfigurationValue as FENROBEXValue<string>).Value;

                // Four list-typed parameters (serial numbers, page number, maximum record count
                // and report type) are found by their enum names and copied as-is into the
                // container sent to the gateway.
                ConfigurationParameterAndValue evaluator = operationConfiguration.GetConfigurationValue(ConfigurationParametersUtils.GetConfigurationBase(FENROBEXType.List, StandardConfigurationEnum.DeviceFeederMap_Serial_Numbers.ToString()));
                operationConfigurationContainer.Add(evaluator);
                evaluator = operationConfiguration.GetConfigurationValue(ConfigurationParametersUtils.GetConfigurationBase(FENROBEXType.List, StandardConfigurationEnum.DeviceFeederMapPageNo.ToString()));
                operationConfigurationContainer.Add(evaluator);
                evaluator = operationConfiguration.GetConfigurationValue(ConfigurationParametersUtils.GetConfigurationBase(FENROBEXType.List, StandardConfigurationEnum.DeviceFeederMapMaxNoOfRecords.ToString()));
                operationConfigurationContainer.Add(evaluator);
                evaluator = operationConfiguration.GetConfigurationValue(ConfigurationParametersUtils.GetConfigurationBase(FENROBEXType.List, StandardConfigurationEnum.DeviceFeederMapReportType.ToString()));
                operationConfigurationContainer.Add(evaluator);
               
                // The add-on manager looks the gateway up by the configured name; a missing
                // gateway surfaces through the catch blocks as an error response.
                var instance = FENROBEXAddOnManager.Instance.GetGatewayByName(gatewayName);

                //Create records container for request
                FENROBEXRecordBase container = new OperationRequestRecord(null, operationType, operationConfigurationContainer);
                // The forwarded request gets a fresh ID, and the same ID is passed to
                // RequestDevice below as the request identifier.
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                request.AddRecord(container);
                FENROBEXRecordsContainer responcontainer;
                // Session and object GUIDs are passed as Guid.Empty, so the gateway receives no
                // caller context beyond the copied parameters.
                instance.RequestDevice(Guid.Empty,
                    Guid.Empty,
                    request.ID,
                    request,
                    out responcontainer);
                // Only the first record is used. If it is not an OperationResponseRecord, the cast
                // throws and the general catch reports FL_OPERATION. On success the gateway's
                // record is returned unchanged, including its own object ID rather than
                // objectGuid.
                response = (OperationResponseRecord)responcontainer.GetRecord(0);
                return response;

            }
            catch (ErrorException exception)
            {
                response = new OperationResponseRecord(objectGuid, operationType, exception.ErrorStatus, null);
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exception + ". Error Status : " + exception.ErrorStatus, EventLogEntryType.Error);
            }
            catch (Exception exception)
            {

                response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.FL_OPERATION, null);
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exception, EventLogEntryType.Error);
            }

            return response;
        }

        /// <summary>
        /// Same gateway flow as GetExternalDeviceFeederMap. It forwards only serial numbers,
        /// maximum record count and report type, without a page number.
        /// </summary>
        private FENROBEXRecordBase GetExternalDBNames(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase response = null;

            try
            {
                ConfigurationParameterAndValueContainer operationConfigurationContainer = new ConfigurationParameterAndValueContainer();

                string deviceType;
                operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.PhysicalDeviceType, out deviceType);
                // Same device-type-to-gateway lookup as above; a missing or non-string default
                // ends in the general catch with FL_OPERATION.
                string gatewayName = (FENROBEXConfigurationManager.Instance.GetConfigurationDefaultValueOfUnit(new CustomConfiguration(CustomConfigurationEnum.AddOnGatewayNames, FENROBEXType.List),
                   deviceType).ConfigurationValue as FENROBEXValue<string>).Value;

                operationConfigurationContainer.Add(operationConfiguration.GetConfigurationValue(ConfigurationParametersUtils.GetConfigurationBase(FENROBEXType.List, StandardConfigurationEnum.DeviceFeederMap_Serial_Numbers.ToString())));
                operationConfigurationContainer.Add(operationConfiguration.GetConfigurationValue(ConfigurationParametersUtils.GetConfigurationBase(FENROBEXType.List, StandardConfigurationEnum.DeviceFeederMapMaxNoOfRecords.ToString())));
                operationConfigurationContainer.Add(operationConfiguration.GetConfigurationValue(ConfigurationParametersUtils.GetConfigurationBase(FENROBEXType.List, StandardConfigurationEnum.DeviceFeederMapReportType.ToString())));

                // The gateway is resolved here, after the forwarded parameters are assembled and
                // before the request is built.
                var instance = FENROBEXAddOnManager.Instance.GetGatewayByName(gatewayName);

                //Create records container for request
                FENROBEXRecordBase container = new OperationRequestRecord(null, operationType, operationConfigurationContainer);
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                request.AddRecord(container);
                FENROBEXRecordsContainer responcontainer;
                // The call is made with Guid.Empty for session and object, and the reply arrives
                // through the out container.
                instance.RequestDevice(Guid.Empty,
                    Guid.Empty,
                    request.ID,
                    request,
                    out responcontainer);
                // The first record must be an OperationResponseRecord; any other type throws and
                // is reported as FL_OPERATION.
                response = (OperationResponseRecord)responcontainer.GetRecord(0);
                return response;
            }
            catch (ErrorException exception)
            {
                response = new OperationResponseRecord(objectGuid, operationType, exception.ErrorStatus, null);
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exception + ". Error Status : " + exception.ErrorStatus, EventLogEntryType.Error);
            }
            catch (Exception exception)
            {

                response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.FL_OPERATION, null);
                WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exception, EventLogEntryType.Error);
            }

            return response;
        }

        /// <summary>
        /// Sends a test mail with the request's configuration through the notification manager. No
        /// session or admin check is made; the only result is the response status.
        /// </summary>
        private FENROBEXRecordBase TestMail(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase response;

            if (IsRunningServer(objectGuid))
            {
                try
                {
                    ConfigurationParameterAndValueContainer operationConfigurationContainer = new ConfigurationParameterAndValueContainer();

                    // Success is signalled only by this call returning normally, and failures
                    // arrive as exceptions handled below.
                    FENROBEXNotificationManager.Instance.TestMail(operationConfiguration);
               
                    // Unlike install and uninstall, the success response echoes the request's
                    // operation type.
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, operationConfigurationContainer);
                }
                catch (ErrorException exception)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, exception.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exception + ". Error Status : " + exception.ErrorStatus, EventLogEntryType.Error);
                }
                catch (FormatException exception)
                {
                    //Invalid Email Format Exception
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ADDON_NT_SPCFD, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exception, EventLogEntryType.Error);
                }
                catch (Exception exception)
                {
                    // Anything that is neither ErrorException nor FormatException lands here. The
                    // two specific catches must stay above this one, because C# rejects a catch
                    // for a derived type placed after its base type.
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.FL_OPERATION, null);
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exception, EventLogEntryType.Error);
                }
            }
            else
            {
                // A remote target receives the unchanged mail configuration, and its reply is
                // returned as-is.
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return response;
        }

        #endregion Request
    }
}
