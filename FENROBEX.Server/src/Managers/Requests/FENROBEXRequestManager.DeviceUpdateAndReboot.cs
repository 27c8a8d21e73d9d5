/*
 * Handles server-side operation requests that open device sessions, add unit parameters, change
 * user passwords, push configurations to devices, reboot devices, check upgrade connections and
 * remove TOU profiles. Each handler receives the operation's configuration container and target
 * GUID and returns one record: an OperationResponseRecord, an ErrorRecord, or the first record of
 * a remote server's reply. Component handlers look the target up in SolsaVelsManager. Local
 * physical components are handled here, and remote ones are forwarded to their RemoteServer as an
 * OperationRequestRecord. Handlers keyed on a server GUID use IsRunningServer to choose between
 * local work and forwarding, or refusal. Exceptions are caught and turned into status-bearing
 * response records, and most handlers log them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using FENROBEX.Data.Common;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.FileFetcher;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Security;
using TelroLor;

namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager : FENROBEX.Service.FENROBEXService
    {
        /// <summary>
        /// Opens a session on the target device through SolsaVelsManager and returns whatever
        /// record that call produces. On failure it builds an OperationResponseRecord for the given
        /// operation type instead, so the caller always gets a record and never an exception.
        /// </summary>
        private FENROBEXRecordBase GetSessionFromDevice(ConfigurationParameterAndValueContainer operationConfiguration,
            FENROBEX.Data.RecordsContainer.OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase operationResponse;
            try
            {
                // objectGuid.Value is read inside the try, so a null GUID raises
                // InvalidOperationException here. The general catch below turns it into a
                // GeneralUnknownError response and logs it.
                operationResponse =
                    SolsaVelsManager.Instance.OpenSessionOnDevice(operationConfiguration, objectGuid.Value);
            }
            catch (Exception exp)
            {
                // An ErrorException already carries a status, and that status is passed straight
                // to the response without logging. Only other exception types are written to the
                // event log.
                if (exp is FENROBEX.Data.Exceptions.ErrorException) // If an internal error has been occured.
                {
                    // Create operation response record.
                    operationResponse = new OperationResponseRecord(objectGuid, operationType,
                        ((FENROBEX.Data.Exceptions.ErrorException)exp).ErrorStatus);
                }
                else // if it is something else.
                {
                    // Create operation response record.
                    operationResponse = new OperationResponseRecord(objectGuid, operationType,
                        PQZStatus.PQZEXP_GeneralUnknownError);

                    // Write log error.
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exp,
                        EventLogEntryType.Error);
                }
            }

            return operationResponse;
        }

        /// <summary>
        /// Adds unit parameters from the configuration to a physical component. Only parameters the
        /// component does not already have are added. The response is the same status-less
        /// OperationResponseRecord whether the component was found, was physical, or neither.
        /// </summary>
        private FENROBEXRecordBase SetGatewayParametersOfUnit(ConfigurationParameterAndValueContainer operationConfiguration,
            FENROBEX.Data.RecordsContainer.OperationType operationType, Guid? objectGuid)
        {
            // A null objectGuid is turned into Guid.Empty here, so a lookup is still attempted
            // rather than throwing on .Value as the other handlers do.
            if (SolsaVelsManager.Instance.TryGetComponent(objectGuid ?? Guid.Empty, true, true, out var component))
            {
                if (component is FENROBEXPhysicalComponent physicalComponent)
                {
                    var currentParameters = physicalComponent.GetAllComponentParameters();
                    // The ParameterOfUnit configuration value is read as a single string and
                    // parsed into parameter objects by ParameterOfUnitUtils.
                    var newParameters = ParameterOfUnitUtils.ReadParameterOfUnits(operationConfiguration
                        .GetConfigurationValue<string>(StandardConfigurationEnum.ParameterOfUnit));
                    // LINQ Except returns distinct elements of the new set that are absent from
                    // the current set, using their equality. For example, new parameters {A, B, B,
                    // C} against current {A} insert only {B, C}.
                    physicalComponent.InsertParameters(newParameters.Except(currentParameters));
                }
            }

            // Create operation response record.
            return new OperationResponseRecord(objectGuid, operationType);
        }

        /// <summary>
        /// Changes a user's password through the security manager, but only when objectGuid names
        /// this running server. The password data comes from operationConfiguration and the caller
        /// is identified by sessionID.
        /// </summary>
        private FENROBEXRecordBase UpdateUserPassword(ConfigurationParameterAndValueContainer operationConfiguration,
            FENROBEX.Data.RecordsContainer.OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase operationResponse = null;

            // Unlike ValidateUpgradeConnection and RemoveTOUConfig, a request aimed at another
            // server is not forwarded. It is refused in the else branch.
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    // Update user's password.
                    FENROBEXSecurityManager.Instance.UpdateUserPassword(operationConfiguration, sessionID);
                    // The success response carries an empty configuration container alongside the
                    // OK status.
                    var returnedConfigurations = new ConfigurationParameterAndValueContainer();

                    // Create operation response record.
                    operationResponse = new OperationResponseRecord(objectGuid,
                        FENROBEX.Data.RecordsContainer.OperationType.UpdateUserPassword, PQZStatus.OK,
                        returnedConfigurations);
                }
                catch (FENROBEX.Data.Exceptions.ErrorException exp)
                {
                    // Create operation response record.
                    operationResponse = new OperationResponseRecord(objectGuid, operationType,
                        exp.ErrorStatus);

                    // Write a log error.
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exp + ". Error Status : " + exp.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception exp)
                {
                    // Create operation response record.
                    operationResponse = new OperationResponseRecord(objectGuid, operationType,
                                           PQZStatus.PQZEXP_GeneralUnknownError);

                    // Write a log error.
                    WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " + exp,
                        EventLogEntryType.Error);
                }
            }
            else
            {
                // Returned directly, bypassing operationResponse, with WrongServerGuid as the
                // status.
                return new OperationResponseRecord(objectGuid,
                    FENROBEX.Data.RecordsContainer.OperationType.UpdateUserPassword, PQZStatus.PQZEXP_WrongServerGuid);
            }

            return operationResponse;
        }
        /// <summary>
        /// Pushes a new configuration set to a device. A local physical IQ4K unit is updated
        /// directly when the session has Admin permission on it. A remote component gets the
        /// request forwarded to its server. The status reported is taken from the first parameter
        /// the device returns.
        /// </summary>
        private FENROBEXRecordBase UpdateDeviceConfigurations(ConfigurationParameterAndValueContainer operationConfiguration,
            Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase operationResponse;
            try
            {
                // objectGuid.Value is read inside the try, so a null GUID ends in the general
                // catch as GeneralUnknownError.
                if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out var component))
                {
                    if (component is FENROBEXLocalComponent) // if component is a local component
                    {
                        var localComponent = component as FENROBEXLocalComponent;
                        // A local component that is not a FENROBEXPhysicalComponent yields a
                        // SameUnitGUID response and nothing is sent.
                        var physicalComponent = localComponent as FENROBEXPhysicalComponent;
                        if (physicalComponent != null)
                        {
                            var returnedConfigurations = new ConfigurationParameterAndValueContainer();
                            string deviceMode;
                            var status = PQZStatus.OK;

                            string unitType = String.Empty;
                            // Three gates come before any permission check: the last known
                            // DeviceModel must exist, parse as ComponentUnitTypeEnum and equal
                            // IQ4K. Failing any of them gives UnitNotConnected.
                            if (!physicalComponent.TryGetLastConfiguration(StandardConfigurationEnum.DeviceModel,
                                                                            out unitType))
                            {
                                status = PQZStatus.PQZEXP_UnitNotConnected;
                            }
                            else if (!Enum.TryParse(unitType, out ComponentUnitTypeEnum unitTypeEnum))
                            {
                                status = PQZStatus.PQZEXP_UnitNotConnected;
                            }
                            else if (unitTypeEnum != ComponentUnitTypeEnum.IQ4K)
                            {
                                status = PQZStatus.PQZEXP_UnitNotConnected;
                            }
                            else
                            {
                                // Both failing to find a permission level for this session and
                                // component, and finding one below Admin, give PrivilegeViolation.
                                if (FENROBEXSecurityManager.Instance.TryGetComponentPermissionLevel(sessionID,
                                    objectGuid.Value,
                                    out var permissionLevel))
                                {
                                    if (permissionLevel == PermissionLevel.Admin)
                                    {
                                        // The device's current mode must be known. If it cannot be
                                        // read, deviceMode is forced to empty so the IsNullOrEmpty
                                        // test below has a defined value.
                                        if (!physicalComponent.TryGetLastConfiguration(
                                            StandardConfigurationEnum.DeviceCurrentMode,
                                            out deviceMode))
                                        {
                                            deviceMode = String.Empty;
                                            status = PQZStatus.PQZEXP_UnitNotConnected;
                                        }
                                        // Only a non-empty mode leads to sending. When the mode is
                                        // missing or empty, no request reaches the device and the
                                        // else branch sets the status to OK.
                                        if (!String.IsNullOrEmpty(deviceMode))
                                        {
                                            FENROBEXRequest operationRequest = new FENROBEXRequest();
                                            // The caller's own configuration container is wrapped
                                            // unchanged in a SetInstantConfigurationRecord
                                            // addressed to objectGuid.
                                            var operationConfigurations = operationConfiguration;
                                            var sessionRecord =
                                                new FENROBEX.Data.RecordsContainer.Records.SetInstantConfigurationRecord(
                                                    objectGuid, operationConfigurations);
                                            operationRequest.AddRecord(sessionRecord);

                                            // The device reply is read positionally. Only its
                                            // first record decides the outcome.
                                            var response = physicalComponent.UpdateDeviceConfigurations(operationRequest);
                                            // A null reply or a reply with no records becomes
                                            // NoResponse.
                                            if ((response == null) || (response.RecordsCount == 0))
                                            {
                                                status = PQZStatus.PQZEXP_NoResponse;
                                            }
                                            else
                                            {
                                                status = PQZStatus.OK;
                                                FENROBEXRecordBase responseRecord = response.GetRecord(0);
                                                if (responseRecord is FENROBEX.Data.RecordsContainer.Records.ErrorRecord)
                                                {
                                                    // An ErrorRecord from the device supplies its own
                                                    // status as the operation status.
                                                    status = ((FENROBEX.Data.RecordsContainer.Records.ErrorRecord)responseRecord).Status;
                                                }
                                                else if (responseRecord is FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord defConfigRecord)
                                                {
                                                    // The device's returned configuration is copied into
                                                    // the response container, so the caller sees the
                                                    // values the device reported back.
                                                    returnedConfigurations.AddRange(defConfigRecord.Configuration);
                                                    if (defConfigRecord.Configuration != null && defConfigRecord.Configuration.Count > 0)
                                                    {
                                                        // The status of the first parameter in the returned
                                                        // set becomes the operation status. For example, if
                                                        // the device echoes two parameters with statuses X
                                                        // and OK in that order, the response reports X. An
                                                        // empty set leaves the OK set above.
                                                        status = defConfigRecord.Configuration.GetAllConfigurationsParameterAndValues().First().Status;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            status = PQZStatus.OK;
                                        }
                                    }
                                    else
                                        status = PQZStatus.PQZEXP_PrivilegeViolation;
                                }
                                else
                                    status = PQZStatus.PQZEXP_PrivilegeViolation;

                            }
                            // Every local physical path, whether it succeeded or was rejected by a
                            // gate, reaches this single response built with the status chosen
                            // above and the possibly empty returned configurations.
                            operationResponse =
                                new OperationResponseRecord(objectGuid, FENROBEX.Data.RecordsContainer.OperationType.UpdateDeviceConfigurations, status, returnedConfigurations);
                        }
                        else
                            operationResponse =
                                new OperationResponseRecord(objectGuid, FENROBEX.Data.RecordsContainer.OperationType.UpdateDeviceConfigurations, PQZStatus.PQZEXP_SameUnitGUID);
                    }
                    else // if component is a remote component.
                    {
                        // Any component that is not local is handled as remote. The original
                        // configuration is wrapped in an OperationRequestRecord for the remote
                        // component's GUID and sent to its server.
                        var remoteComponent = component as FENROBEXRemoteComponent;
                        // Create a connection operation request record.
                        var operationRequestRecord = new FENROBEX.Data.RecordsContainer.Records.OperationRequestRecord(
                            remoteComponent.CompGuid,
                            FENROBEX.Data.RecordsContainer.OperationType.UpdateDeviceConfigurations, operationConfiguration);

                        // Create a FENROBEXRequest for the operation request to get the unit's data.
                        var operationRequest = new FENROBEXRequest();
                        // The remote server's first reply record is returned as is, without being
                        // wrapped in an OperationResponseRecord. Exceptions from the call still
                        // fall into the catches below.
                        operationRequest.AddRecord(operationRequestRecord);

                        // Send connect to remote server.
                        return remoteComponent.RemoteServer
                            .Request(operationRequest).GetRecord(0);
                    }
                }
                else // failed to get component from components manager.
                {
                    // A failed component lookup produces an ErrorRecord rather than an
                    // OperationResponseRecord, so callers may receive either record type from this
                    // method.
                    operationResponse =
                        new FENROBEX.Data.RecordsContainer.Records.ErrorRecord(objectGuid, PQZStatus.PQZEXP_UnitNotConnected);
                }
            }
            catch (FENROBEX.Data.Exceptions.ErrorException exp)
            {
                // Create operation response record.
                operationResponse = new OperationResponseRecord(objectGuid, FENROBEX.Data.RecordsContainer.OperationType.UpdateDeviceConfigurations,
                    exp.ErrorStatus);

                // Write a log error.
                WriteMessageLog(
                    "Operation request fail : " + FENROBEX.Data.RecordsContainer.OperationType.UpdateDeviceConfigurations + ". Exception : " + exp +
                    ". Error Status : " + exp.ErrorStatus, EventLogEntryType.Error);
            }
            catch (Exception exp)
            {
                // Create operation response record.
                operationResponse = new OperationResponseRecord(objectGuid, FENROBEX.Data.RecordsContainer.OperationType.UpdateDeviceConfigurations,
                                PQZStatus.PQZEXP_GeneralUnknownError);

                // Write a log error.
                WriteMessageLog(
                    "Operation request fail : " + FENROBEX.Data.RecordsContainer.OperationType.UpdateDeviceConfigurations + ". Exception : " + exp,
                    EventLogEntryType.Error);
            }

            return operationResponse;
        }

        /// <summary>
        /// Reboots a device by sending it a DataAndConfigurationReset value of 1. The lookup,
        /// permission and forwarding structure matches UpdateDeviceConfigurations, but the
        /// supported models, the no-reply and empty-mode outcomes, and the device call used all
        /// differ.
        /// </summary>
        private FENROBEXRecordBase RebootDevice(ConfigurationParameterAndValueContainer operationConfiguration,
            Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase operationResponse;
            try
            {
                // A null objectGuid throws on .Value here and is reported as GeneralUnknownError
                // by the general catch.
                if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out var component))
                {
                    if (component is FENROBEXLocalComponent) // if component is a local component
                    {
                        var localComponent = component as FENROBEXLocalComponent;
                        var physicalComponent = localComponent as FENROBEXPhysicalComponent;
                        if (physicalComponent != null)
                        {
                            string deviceMode;
                            var status = PQZStatus.OK;

                            string unitType = String.Empty;
                            ConfigurationParameterAndValueContainer returnedConfigurations;
                            // The DeviceModel last configuration must exist and parse. Failing
                            // either gives UnitNotConnected.
                            if (!physicalComponent.TryGetLastConfiguration(StandardConfigurationEnum.DeviceModel,
                                    out unitType))
                            {
                                status = PQZStatus.PQZEXP_UnitNotConnected;
                            }
                            else if (!Enum.TryParse(unitType, out ComponentUnitTypeEnum unitTypeEnum))
                            {
                                status = PQZStatus.PQZEXP_UnitNotConnected;
                            }
                            else if ((unitTypeEnum != ComponentUnitTypeEnum.IQ4K) && (unitTypeEnum != ComponentUnitTypeEnum.IQ400Lite))
                            {
                                // Both IQ4K and IQ400Lite are accepted. Any other parsed model is
                                // reported as PrivilegeViolation rather than UnitNotConnected.
                                status = PQZStatus.PQZEXP_PrivilegeViolation;
                            }
                            else
                            {
                                if (FENROBEXSecurityManager.Instance.TryGetComponentPermissionLevel(sessionID,
                                    objectGuid.Value,
                                    out var permissionLevel))
                                {
                                    if (permissionLevel == PermissionLevel.Admin)
                                    {
                                        // If the current mode cannot be read, deviceMode is set to
                                        // empty, which routes to the UnitAlreadyMonitored branch
                                        // below and overwrites the UnitNotConnected set here.
                                        if (!physicalComponent.TryGetLastConfiguration(
                                            StandardConfigurationEnum.DeviceCurrentMode,
                                            out deviceMode))
                                        {
                                            deviceMode = String.Empty;
                                            status = PQZStatus.PQZEXP_UnitNotConnected;
                                        }
                                        if (!String.IsNullOrEmpty(deviceMode))
                                        {
                                            FENROBEXRequest operationRequest = new FENROBEXRequest();
                                            // A fresh container is built for the local device, so
                                            // the caller's operationConfiguration is not sent
                                            // locally. Only the remote path below forwards it.
                                            var operationConfigurations = new ConfigurationParameterAndValueContainer();
                                            var sessionRecord =
                                                new FENROBEX.Data.RecordsContainer.Records.SetInstantConfigurationRecord(
                                                    objectGuid, operationConfigurations);
                                            // The reset flag is written as a byte with value 1
                                            // into the container already wrapped by sessionRecord.
                                            operationConfigurations.AddParamWithValue(
                                                StandardConfigurationEnum.DataAndConfigurationReset, (byte)1);
                                            operationRequest.AddRecord(sessionRecord);

                                            // The record goes out through RequestDevice, not
                                            // through the UpdateDeviceConfigurations call used by
                                            // the configuration handler.
                                            var response = physicalComponent.RequestDevice(operationRequest);
                                            if ((response == null) || (response.RecordsCount == 0))
                                            {
                                                // A null reply or a reply with no records counts as
                                                // success here, unlike UpdateDeviceConfigurations,
                                                // which reports NoResponse.
                                                status = PQZStatus.OK;
                                            }
                                            else
                                            {
                                                status = PQZStatus.OK;
                                                FENROBEXRecordBase responseRecord = response.GetRecord(0);
                                                if (responseRecord is FENROBEX.Data.RecordsContainer.Records.ErrorRecord)
                                                {
                                                    status = ((FENROBEX.Data.RecordsContainer.Records.ErrorRecord)responseRecord).Status;
                                                }
                                                else if (responseRecord is FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord defConfigRecord)
                                                {
                                                    // Returned parameters are not copied to the
                                                    // response. Only the first parameter's status is
                                                    // kept, when at least one parameter came back.
                                                    if (defConfigRecord.Configuration != null && defConfigRecord.Configuration.Count > 0)
                                                    {
                                                        status = defConfigRecord.Configuration.GetAllConfigurationsParameterAndValues().First().Status;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // An empty or unreadable current mode gives
                                            // UnitAlreadyMonitored and no reset is sent.
                                            status = PQZStatus.PQZEXP_UnitAlreadyMonitored;
                                        }
                                    }
                                    else
                                        status = PQZStatus.PQZEXP_PrivilegeViolation;
                                }
                                else
                                    status = PQZStatus.PQZEXP_PrivilegeViolation;

                            }
                            // The reboot response always carries an empty configuration container,
                            // whatever the device returned.
                            returnedConfigurations = new ConfigurationParameterAndValueContainer();
                            operationResponse =
                                new OperationResponseRecord(objectGuid, FENROBEX.Data.RecordsContainer.OperationType.REBOOT_DEVICE, status, returnedConfigurations);
                        }
                        else
                            operationResponse =
                                new OperationResponseRecord(objectGuid, FENROBEX.Data.RecordsContainer.OperationType.REBOOT_DEVICE, PQZStatus.PQZEXP_SameUnitGUID);
                    }
                    else // if component is a remote component.
                    {
                        // Non-local components are forwarded as a REBOOT_DEVICE
                        // OperationRequestRecord that carries the caller's configuration
                        // unchanged, and the remote server's first record is returned directly.
                        var remoteComponent = component as FENROBEXRemoteComponent;
                        // Create a connection operation request record.
                        var operationRequestRecord = new FENROBEX.Data.RecordsContainer.Records.OperationRequestRecord(
                            remoteComponent.CompGuid,
                            FENROBEX.Data.RecordsContainer.OperationType.REBOOT_DEVICE, operationConfiguration);

                        // Create a FENROBEXRequest for the operation request to get the unit's data.
                        var operationRequest = new FENROBEXRequest();
                        operationRequest.AddRecord(operationRequestRecord);

                        // Send connect to remote server.
                        return remoteComponent.RemoteServer
                            .Request(operationRequest).GetRecord(0);
                    }
                }
                else // failed to get component from components manager.
                {
                    // A failed lookup yields an ErrorRecord with UnitNotConnected.
                    operationResponse =
                        new FENROBEX.Data.RecordsContainer.Records.ErrorRecord(objectGuid, PQZStatus.PQZEXP_UnitNotConnected);
                }
            }
            catch (FENROBEX.Data.Exceptions.ErrorException exp)
            {
                // Create operation response record.
                operationResponse = new OperationResponseRecord(objectGuid, FENROBEX.Data.RecordsContainer.OperationType.REBOOT_DEVICE,
                    exp.ErrorStatus);

                // Write a log error.
                WriteMessageLog(
                    "Operation request fail : " + FENROBEX.Data.RecordsContainer.OperationType.REBOOT_DEVICE + ". Exception : " + exp +
                    ". Error Status : " + exp.ErrorStatus, EventLogEntryType.Error);
            }
            catch (Exception exp)
            {
                // Create operation response record.
                operationResponse = new OperationResponseRecord(objectGuid, FENROBEX.Data.RecordsContainer.OperationType.REBOOT_DEVICE,
                                PQZStatus.PQZEXP_GeneralUnknownError);

                // Write a log error.
                WriteMessageLog(
                    "Operation request fail : " + FENROBEX.Data.RecordsContainer.OperationType.REBOOT_DEVICE + ". Exception : " + exp,
                    EventLogEntryType.Error);
            }

            return operationResponse;
        }

        /// <summary>
        /// Checks an upgrade connection described by operationConfiguration. The check runs locally
        /// when objectGuid names this server and is forwarded to a remote server otherwise.
        /// </summary>
        private FENROBEXRecordBase ValidateUpgradeConnection(ConfigurationParameterAndValueContainer operationConfiguration,
            FENROBEX.Data.RecordsContainer.OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase operationResponse;

            // When the GUID is not this server's, the request is relayed through
            // SendOperationRequestToRemoteServer outside the try, so exceptions from that call are
            // not caught here.
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    // The status from the file fetcher manager becomes the response status
                    // unchanged. A failed check is therefore returned as a normal response
                    // carrying that status, not as an exception.
                    PQZStatus authenticationStatus = FENROBEXFileFetcherManager.Instance.ValidateUpgradeConnection(operationConfiguration);

                    // Check authentication result.
                    var returnedConfigurations = new ConfigurationParameterAndValueContainer();
                    operationResponse = new OperationResponseRecord(objectGuid, operationType,
                        authenticationStatus, returnedConfigurations);
                }
                catch (FENROBEX.Data.Exceptions.ErrorException exp)
                {
                    // Create operation response record.
                    operationResponse = new OperationResponseRecord(objectGuid, operationType,
                        exp.ErrorStatus);

                    // Write a log error.
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exp + ". Error Status : " + exp.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception exp)
                {
                    // Create operation response record.
                    operationResponse = new OperationResponseRecord(objectGuid, operationType,
                                           PQZStatus.PQZEXP_GeneralUnknownError);

                    // Write a log error.
                    WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " + exp,
                        EventLogEntryType.Error);
                }
            }
            else
            {
                // Send operation request to remote server.
                operationResponse = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return operationResponse;
        }

        /// <summary>
        /// Removes a TOU profile on this server, or forwards the request to the server that
        /// objectGuid names. The energy-module license and an Admin-opened session are required in
        /// all cases.
        /// </summary>
        private FENROBEXRecordBase RemoveTOUConfig(ConfigurationParameterAndValueContainer operationConfiguration,
            FENROBEX.Data.RecordsContainer.OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase operationResponse = null;

            try
            {
                // The license check runs first. Without the energy module, an ErrorRecord with
                // LicenseEnergyModuleViolation is returned before the session is checked.
                if (!FENROBEXLicenseManager.Instance.IsEnergyModuleEnabled)
                {
                    return new FENROBEX.Data.RecordsContainer.Records.ErrorRecord(objectGuid, PQZStatus.PQZEXP_LicenseEnergyModuleViolation);
                }

                // The admin check runs before local versus remote routing, so even forwarded
                // requests require an Admin session here.
                if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                {
                    return new FENROBEX.Data.RecordsContainer.Records.ErrorRecord(objectGuid, PQZStatus.PQZEXP_PrivilegeViolation);

                }

                // The remote branch forwards inside the try, so a failure there becomes a status
                // response through the catches.
                if (IsRunningServer(objectGuid))
                {
                    var sheetNameStr = String.Empty;
                    var xmlFileName = string.Empty;
                    // Both SheetName and TOUProfileName must be present. The sheet name drives the
                    // removal and the profile name is only recorded in the event. If either is
                    // missing, WrongPasswordFiles is returned and nothing is removed.
                    if (operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.SheetName, out sheetNameStr) &&
                        operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.TOUProfileName, out xmlFileName))
                    {
                        // RemoveTOU is called before the response and the event are created. If it
                        // throws, no event is raised and the catches build the response.
                        SolsaVelsManager.Instance.RemoveTOU(sheetNameStr);

                        // Create operation response record.
                        operationResponse = new OperationResponseRecord(objectGuid, operationType,
                            PQZStatus.OK);

                        // The user name is resolved from the session so the event records who
                        // performed the removal.
                        string UserName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);

                        // The system event is stamped with this server's GUID, the AdminSetting
                        // class and the current UTC time, and carries the profile name as its only
                        // argument.
                        var eventRecord = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid,
                            EventClass.AdminSetting, PQZDateTime.UtcNowTelroLor,
                            new List<string>() { xmlFileName }, (byte)30, string.Empty, UserName, "", "", 0);

                        // Send event to event manager.

                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventRecord);
                    }
                    else
                    {
                        // Create operation response record.
                        operationResponse = new OperationResponseRecord(objectGuid, operationType,
                            PQZStatus.PQZEXP_WrongPasswordFiles);
                    }

                }
                else
                {
                    // Send operation request to remote server.
                    operationResponse = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
            }
            catch (FENROBEX.Data.Exceptions.ErrorException exp)
            {
                // Create operation response record.
                operationResponse = new OperationResponseRecord(objectGuid, operationType,
                    exp.ErrorStatus);

                // Write a log error.
                WriteMessageLog(
                    "Operation request fail : " + operationType + ". Exception : " + exp + ". Error Status : " +
                    exp.ErrorStatus, EventLogEntryType.Error);
            }
            catch (Exception exp)
            {
                // Create operation response record.
                operationResponse = new OperationResponseRecord(objectGuid, operationType,
                    PQZStatus.PQZEXP_GeneralUnknownError);

                // Write a log error.
                WriteMessageLog(
                    "Operation request fail : " + operationType + ". Exception : " + exp,
                    EventLogEntryType.Error);
            }

            // operationResponse holds the result of the local removal, the forwarded reply or a
            // catch block. The license and admin failures have already returned earlier.
            return operationResponse;
        }
    }
}
