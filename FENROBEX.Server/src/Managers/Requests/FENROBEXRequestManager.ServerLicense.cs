/*
 * Private request handlers for license, database-allocation, admin-credential and blacklist
 * operations, each keyed by a target server GUID. Every handler first asks IsRunningServer; when
 * it answers false, the operation type and configuration go unchanged to
 * SendOperationRequestToRemoteServer and that reply is returned as is. Otherwise the work is done
 * locally through the singleton license, security, database, event and global-configuration
 * managers, and the result is wrapped in an OperationResponseRecord. Local failures become
 * responses instead of propagating: an ErrorException supplies its own ErrorStatus, and any other
 * exception maps to UnexpctedExceptionAtRequestManagerLayer and is logged. The license-changing
 * handlers share one tail: conditional _manager.UpdateLicense and UninstallLicense calls, then a
 * stored system event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.License;
using FENROBEX.Data.License.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Security;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Security;
using TelroLor;

namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager : FENROBEX.Service.FENROBEXService
    {
        #region private method
        /// <summary>
        /// Finds a free database service of the type named in the request and returns it as the
        /// only entry of the response container. Local responses are always tagged
        /// OperationType.DBAllocation, whatever operationType was passed in, while a forwarded
        /// request keeps operationType.
        /// </summary>
        private FENROBEXRecordBase GetDBServices(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {

            FENROBEXRecordBase operationResponse;

            // The whole branch choice rests on IsRunningServer; a false answer skips the local
            // lookup entirely and forwards the request.
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    ConfigurationParameterAndValueContainer containerToSend = new ConfigurationParameterAndValueContainer();
                    DataBaseType DataBaseType;
                    // The DataBaseType string is parsed by Enum.TryParse. A null or unrecognised
                    // name takes the else branch, while a numeric string such as "7" parses even
                    // when no member has that value and is passed on to the database manager as
                    // is.
                    if (Enum.TryParse(operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.DataBaseType), out DataBaseType))
                    {
                        // A null result means no service of that type is currently available,
                        // which is reported as DBAllocationFail with no container.
                        ConfigurationParameterAndValue emptyServer = FENROBEXDataBaseManager.Instance.GetAvailableDBServices(DataBaseType);

                        if (emptyServer != null)
                        {
                            containerToSend.Add(emptyServer);

                            operationResponse = new OperationResponseRecord(objectGuid, OperationType.DBAllocation, PQZStatus.OK, containerToSend);
                        }
                        else
                        {
                            // There are no DB that available
                            operationResponse = new OperationResponseRecord(objectGuid, OperationType.DBAllocation, PQZStatus.DBAllocationFail, null);
                        }
                    }
                    else
                    {
                        // An unparsable database type produces the same DBAllocationFail status as
                        // "no free service", so the caller cannot tell the two cases apart from
                        // the status alone.
                        operationResponse = new OperationResponseRecord(objectGuid, OperationType.DBAllocation, PQZStatus.DBAllocationFail, null);
                    }

                }
                catch (ErrorException exc)
                {
                    // In this handler an ErrorException is turned into a response using its own
                    // status without writing to the log; only unexpected exceptions are logged.
                    operationResponse = new OperationResponseRecord(objectGuid, OperationType.DBAllocation, exc.ErrorStatus, null);
                }
                catch (Exception exc)
                {
                    WriteMessageLog(exc.ToString(), EventLogEntryType.Error);
                    operationResponse = new OperationResponseRecord(objectGuid, OperationType.DBAllocation, PQZStatus.UnexpctedExceptionAtRequestManagerLayer, null);
                }
            }
            else
            {
                operationResponse = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return operationResponse;
        }

        /// <summary>
        /// Reports whether the encrypted user name and password in the request match the master
        /// admin credentials. A wrong password is not an error: the response status stays OK and
        /// the answer is carried as a boolean under IsLicenseMasterAdminPasswordCorrect.
        /// </summary>
        private FENROBEXRecordBase CheckMasterAdminPassword(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase operationResponse;

            if (IsRunningServer(serverGuid))
            {
                try
                {
                    // Both values are looked up through StandardConfigurationMapping, and both
                    // arrive Triple-DES encrypted; they are decrypted before the comparison, so a
                    // value that fails to decrypt ends in one of the catch blocks, not in a false
                    // answer.
                    string tempMasterAdminEncryptedUser = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.LicenseEditUserName]);
                    string tempMasterAdminEncryptedPassword = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.LicenseEditPassword]);
                    string tempMasterAdminUser = Encryption.DecryptWithTripleDES(tempMasterAdminEncryptedUser);
                    string tempMasterAdminPassword = Encryption.DecryptWithTripleDES(tempMasterAdminEncryptedPassword);
                    // The plain-text user name and password exist only as locals and are passed
                    // straight to the security manager; they are not placed in the response.
                    bool IsMasterAdminPasswordCorrect = FENROBEXSecurityManager.Instance.IsMasterAdminUserAndPassword(tempMasterAdminUser, tempMasterAdminPassword);

                    ConfigurationParameterAndValueContainer containerToSend = new ConfigurationParameterAndValueContainer();

                    containerToSend.AddParamWithValue(StandardConfigurationEnum.IsLicenseMasterAdminPasswordCorrect, IsMasterAdminPasswordCorrect);

                    operationResponse = new OperationResponseRecord(serverGuid, operationType, PQZStatus.OK, containerToSend);

                }
                catch (ErrorException exc)
                {
                    operationResponse = new OperationResponseRecord(serverGuid, operationType, exc.ErrorStatus, null);
                    // The full exception text and its ErrorStatus are logged together with the
                    // operation type, so the log entry shows which request failed.
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc + ". Error Status : " + exc.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception exc)
                {
                    operationResponse = new OperationResponseRecord(serverGuid, operationType, PQZStatus.UnexpctedExceptionAtRequestManagerLayer, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc, EventLogEntryType.Error);
                }
            }
            else
            {
                operationResponse = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }

            return operationResponse;
        }

        /// <summary>
        /// Returns the license manager's server secret code under the CS key with status OK. No
        /// session or admin check is made here, and a remote target receives the request unchanged.
        /// </summary>
        private FENROBEXRecordBase GetServerSecretCode(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase operationResponse;

            if (IsRunningServer(serverGuid))
            {
                try
                {
                    string serverCS = FENROBEXLicenseManager.Instance.GetServerSecretCode();

                    ConfigurationParameterAndValueContainer containerToSend = new ConfigurationParameterAndValueContainer();

                    containerToSend.AddParamWithValue(StandardConfigurationEnum.CS, serverCS);

                    operationResponse = new OperationResponseRecord(serverGuid, operationType, PQZStatus.OK, containerToSend);

                }
                catch (ErrorException exc)
                {
                    operationResponse = new OperationResponseRecord(serverGuid, operationType, exc.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc + ". Error Status : " + exc.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception exc)
                {
                    operationResponse = new OperationResponseRecord(serverGuid, operationType, PQZStatus.UnexpctedExceptionAtRequestManagerLayer, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc, EventLogEntryType.Error);
                }
            }
            else
            {
                operationResponse = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }

            return operationResponse;
        }

        /// <summary>
        /// Applies the license string from the request and returns the old and new license types,
        /// then reacts to the change of type. The failure catches use operationType, while a
        /// success is reported under a fixed operation type.
        /// </summary>
        private FENROBEXRecordBase SetServerLicense(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase operationResponse;

            if (IsRunningServer(serverGuid))
            {
                try
                {
                    // Both current types are read before SetLicense is called, so the decisions
                    // below and the OldLicenseType sent back reflect the state before the new
                    // license is applied.
                    FENROBEXLicenseType serverLicenseType = FENROBEXLicenseManager.Instance.ServerType;
                    FENROBEXLicenseType serverLicenseFileType = FENROBEXLicenseManager.Instance.FileLicenseType;

                    // The value stored under FileLicensePath is passed to SetLicense as it is;
                    // SetLicense returns the type of the license it applied.
                    string licesne = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.FileLicensePath]);
                    FENROBEXLicenseType newLicenseType = FENROBEXLicenseManager.Instance.SetLicense(licesne);

                    bool updateLicenseInfo = true;
                    bool uninstallLicense = false;
                    // UpdateLicense is skipped only when no license was active, this machine is
                    // the local server, and the new license is HistoricalAndDataLogger. Example:
                    // None to HistoricalAndDataLogger on the local machine leaves
                    // updateLicenseInfo false, while None to UserServer keeps it true.
                    if (serverLicenseType == FENROBEXLicenseType.None &&
                        FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer &&
                        newLicenseType == FENROBEXLicenseType.HistoricalAndDataLogger &&
                        serverLicenseType != FENROBEXLicenseType.UserServer
                        )
                    {
                        updateLicenseInfo = false;
                    }

                    // The file license type, not the server type, decides uninstalling: only a
                    // move from a HistoricalAndDataLogger file license to a UserServer license
                    // sets the flag.
                    if (serverLicenseFileType == FENROBEXLicenseType.HistoricalAndDataLogger &&
                        newLicenseType == FENROBEXLicenseType.UserServer
                        )
                    {
                        uninstallLicense = true;
                    }
                    // UpdateLicense always runs before UninstallLicense when both flags are set.
                    // Example: file type HistoricalAndDataLogger and new type UserServer leave
                    // updateLicenseInfo true and set uninstallLicense, so both calls run in that
                    // order.
                    if (updateLicenseInfo)
                    {
                        _manager.UpdateLicense();
                    }

                    if(uninstallLicense)
                    {
                        _manager.UninstallLicense();
                    }
                    ConfigurationParameterAndValueContainer containerToSend = new ConfigurationParameterAndValueContainer();
                    // The license types are sent as bytes, so each FENROBEXLicenseType value has
                    // to fit in a byte for the receiver to read it back.
                    containerToSend.AddParamWithValue(StandardConfigurationEnum.NewLicenseType, (byte)newLicenseType);
                    containerToSend.AddParamWithValue(StandardConfigurationEnum.OldLicenseType, (byte)serverLicenseType);

                    // The event is stamped with this machine's ServerGuid from global
                    // configuration, not with the serverGuid argument, and carries the new type's
                    // name as its only string.
                    SystemEvent licenseChangedEvent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.LicenseChangedTachyonServerID, PQZDateTime.UtcNowTelroLor, new List <String>() {(newLicenseType).ToString()});
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(licenseChangedEvent);

                    // The event has already been raised at this point; only the response status
                    // changes with the license state afterwards.
                    PQZStatus statusToSendToEvent = PQZStatus.OK;

                    // When the license manager reports Grace after the change, the status becomes
                    // GracePeriodStarted, yet the response still carries the filled container, so
                    // that status accompanies a completed license change.
                    if (FENROBEXLicenseManager.Instance.LicenseStatus == LicenseStatus.Grace)
                    {
                        statusToSendToEvent = PQZStatus.GracePeriodStarted;
                    }

                    operationResponse = new OperationResponseRecord(serverGuid, OperationType.BN, statusToSendToEvent, containerToSend);
                }
                catch (ErrorException exc)
                {
                    // If SetLicense throws, neither manager call nor event happens; if a later
                    // step throws, the new license has already been applied but no event is
                    // stored.
                    operationResponse = new OperationResponseRecord(serverGuid, operationType, exc.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc + ". Error Status : " + exc.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception exc)
                {
                    operationResponse = new OperationResponseRecord(serverGuid, operationType, PQZStatus.UnexpctedExceptionAtRequestManagerLayer, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc, EventLogEntryType.Error);
                }
            }
            else
            {
                operationResponse = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }

            return operationResponse;
        }

        /// <summary>
        /// Removes the active license and restarts the manager, returning the removed license and
        /// secret code. The admin session check comes before IsRunningServer, so a non-admin
        /// request is neither handled locally nor forwarded.
        /// </summary>
        private FENROBEXRecordBase DeactivateServerLicense(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid, Guid sessionID)
        {
            FENROBEXRecordBase operationResponse;

            if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
            {
                if (IsRunningServer(serverGuid))
                {
                    try
                    {
                        // This informational log entry is written before any work, so it appears
                        // even when the deactivation then fails.
                        WriteMessageLog("Deactivate licesnse", EventLogEntryType.Information);
                        // The old license and secret code are read before DeleteLicnese so the
                        // response can hand them back under DeactivateOldLicense.
                        string oldLicense = FENROBEXLicenseManager.Instance.GetLicenseFileAndSecretCode();

                        FENROBEXLicenseManager.Instance.DeleteLicnese();
                        // Init and then Start are called after the license has been deleted, so
                        // the manager is brought up again with the license already removed.
                        _manager.Init();
                        _manager.Start();

                        ConfigurationParameterAndValueContainer containerToSend = new ConfigurationParameterAndValueContainer();
                        // The deactivation event is raised only after the restart has succeeded
                        // and carries no string arguments.
                        SystemEvent licenseDeactivateEvent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.LicenseDeactivateTachyonID, PQZDateTime.UtcNowTelroLor, new List <string>());
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(licenseDeactivateEvent);

                        containerToSend.AddParamWithValue(StandardConfigurationEnum.DeactivateOldLicense, oldLicense);

                        // This overload passes no explicit status, unlike the error paths, which
                        // set one.
                        operationResponse = new OperationResponseRecord(serverGuid, operationType, containerToSend);
                    }
                    catch (ErrorException exc)
                    {
                        operationResponse = new OperationResponseRecord(serverGuid, operationType, exc.ErrorStatus, null);
                        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc + ". Error Status : " + exc.ErrorStatus, EventLogEntryType.Error);
                    }
                    catch (Exception exc)
                    {
                        operationResponse = new OperationResponseRecord(serverGuid, operationType, PQZStatus.UnexpctedExceptionAtRequestManagerLayer, null);
                        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc, EventLogEntryType.Error);
                    }
                }
                else
                {
                    operationResponse = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
                }
            }
            else
            {
                // A session not opened by an admin yields an ErrorRecord with
                // ConnectToSessionManagementFail instead of an OperationResponseRecord.
                operationResponse = new ErrorRecord(serverGuid, PQZStatus.ConnectToSessionManagementFail);
            }

            return operationResponse;
        }

        /// <summary>
        /// Either deletes the license or applies a new one only when it differs from the current
        /// one. The container is created before the branch so every local success path returns it,
        /// even when nothing changed and it stays empty.
        /// </summary>
        private FENROBEXRecordBase UpdateLicenseIfNeeded(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase operationResponse;
            ConfigurationParameterAndValueContainer containerToSend = new ConfigurationParameterAndValueContainer();

            if (IsRunningServer(serverGuid))
            {
                try
                {
                    // The license manager's update statuses are reset before either path runs,
                    // including a request that ends up changing nothing.
                    FENROBEXLicenseManager.Instance.LicenseResetUpdtaeStatuses();

                    bool isDeleteLicense = false;
                    // The delete path runs only when IsDeleteLicense is present and true; a
                    // missing or false value falls through to the compare-and-set path.
                    if (operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IsDeleteLicense, out isDeleteLicense) && isDeleteLicense)
                    {
                        // Same delete, Init, Start and event order as DeactivateServerLicense, but
                        // without an admin check and without returning the old license.
                        FENROBEXLicenseManager.Instance.DeleteLicnese();
                        _manager.Init();
                        _manager.Start();

                        SystemEvent licenseDeactivateEvent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.LicenseDeactivateTachyonID, PQZDateTime.UtcNowTelroLor, new List <string>());
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(licenseDeactivateEvent);
                    }
                    else
                    {
                        FENROBEXLicenseType serverLicenseType = FENROBEXLicenseManager.Instance.ServerType;
                        FENROBEXLicenseType serverLicenseFileType = FENROBEXLicenseManager.Instance.FileLicenseType;

                        string licesne = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.FileLicensePath]);
                        FENROBEXLicenseType newLicenseType;
                        // CheckIfNotEqualAndSetLicense reports whether it applied a different
                        // license; when it returns false nothing below runs and the response is
                        // the empty container.
                        bool isLicenseChanged = FENROBEXLicenseManager.Instance.CheckIfNotEqualAndSetLicense(licesne, out newLicenseType);
                        if (isLicenseChanged)
                        {
                            bool updateLicenseInfo = true;
                            bool uninstallLicense = false;
                            // These are the same skip and uninstall rules as in SetServerLicense,
                            // applied only when the license actually changed.
                            if (serverLicenseType == FENROBEXLicenseType.None &&
                                FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer &&
                                newLicenseType == FENROBEXLicenseType.HistoricalAndDataLogger &&
                                serverLicenseType != FENROBEXLicenseType.UserServer
                                )
                            {
                                updateLicenseInfo = false;
                            }

                            if (serverLicenseFileType == FENROBEXLicenseType.HistoricalAndDataLogger &&
                                newLicenseType == FENROBEXLicenseType.UserServer
                                )
                            {
                                uninstallLicense = true;
                            }
                            if (updateLicenseInfo)
                            {
                                _manager.UpdateLicense();
                            }

                            if (uninstallLicense)
                            {
                                _manager.UninstallLicense();
                            }

                            containerToSend.AddParamWithValue(StandardConfigurationEnum.NewLicenseType, (byte)newLicenseType);
                            containerToSend.AddParamWithValue(StandardConfigurationEnum.OldLicenseType, (byte)serverLicenseType);
                            // LicenseChangedToGreater is written only inside this branch, so
                            // whenever it is present its value is true.
                            containerToSend.AddParamWithValue(StandardConfigurationEnum.LicenseChangedToGreater, isLicenseChanged);

                            // The change event carries the new license type name, stamped with
                            // this machine's ServerGuid.
                            SystemEvent licenseChangedEvent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.LicenseChangedTachyonServerID, PQZDateTime.UtcNowTelroLor, new List <string>() {newLicenseType.ToString()});
                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(licenseChangedEvent);
                        }
                    }

                    // The response status is left to the constructor overload without an explicit
                    // status, for both the changed and unchanged cases.
                    operationResponse = new OperationResponseRecord(serverGuid, operationType, containerToSend);
                }
                catch (ErrorException exc)
                {
                    operationResponse = new OperationResponseRecord(serverGuid, operationType, exc.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc + ". Error Status : " + exc.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception exc)
                {
                    operationResponse = new OperationResponseRecord(serverGuid, operationType, PQZStatus.UnexpctedExceptionAtRequestManagerLayer, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc, EventLogEntryType.Error);
                }
            }
            else
            {
                operationResponse = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }

            return operationResponse;
        }

        /// <summary>
        /// Runs the license manager's DoSetup and returns an OK response with no container; a
        /// successful response is tagged with a fixed operation type, while the failure paths use
        /// operationType.
        /// </summary>
        private FENROBEXRecordBase RunServiceSetup(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase operationResponse;

            if (IsRunningServer(serverGuid))
            {
                try
                {
                    FENROBEXLicenseManager.Instance.DoSetup();
                    operationResponse = new OperationResponseRecord(serverGuid, OperationType.BT, PQZStatus.OK, null);
                }
                catch (ErrorException exc)
                {
                    operationResponse = new OperationResponseRecord(serverGuid, operationType, exc.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc + ". Error Status : " + exc.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception exc)
                {
                    operationResponse = new OperationResponseRecord(serverGuid, operationType, PQZStatus.UnexpctedExceptionAtRequestManagerLayer, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc, EventLogEntryType.Error);
                }
            }
            else
            {
                operationResponse = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }


            return operationResponse;
        }

        /// <summary>
        /// Answers under CanEditLicense whether the license can be edited, using the boolean
        /// returned by ReanemLicense. As in DeactivateServerLicense, a non-admin session gets an
        /// ErrorRecord before any routing.
        /// </summary>
        private FENROBEXRecordBase CheckIfServerCanEditLicense(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid, Guid sessionID)
        {
            FENROBEXRecordBase operationResponse;
            if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
            {
                if (IsRunningServer(serverGuid))
                {
                    try
                    {
                        bool canEdit = FENROBEXLicenseManager.Instance.ReanemLicense();

                        ConfigurationParameterAndValueContainer containerToSend = new ConfigurationParameterAndValueContainer();
                        containerToSend.AddParamWithValue(StandardConfigurationEnum.CanEditLicense, canEdit);
                        operationResponse = new OperationResponseRecord(serverGuid, operationType, containerToSend);
                    }
                    catch (ErrorException exc)
                    {
                        operationResponse = new OperationResponseRecord(serverGuid, operationType, exc.ErrorStatus, null);
                        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc + ". Error Status : " + exc.ErrorStatus, EventLogEntryType.Error);
                    }
                    catch (Exception exc)
                    {
                        operationResponse = new OperationResponseRecord(serverGuid, operationType, PQZStatus.UnexpctedExceptionAtRequestManagerLayer, null);
                        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc, EventLogEntryType.Error);
                    }
                }
                else
                {
                    operationResponse = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
                }
            }
            else
            {
                operationResponse = new ErrorRecord(serverGuid, PQZStatus.ConnectToSessionManagementFail);
            }

            return operationResponse;
        }

        /// <summary>
        /// Adds entries to the global blacklist from a '$'-separated string and makes the
        /// components reload it. Entries are only ever added here, never removed.
        /// </summary>
        private FENROBEXRecordBase UpdateBlackList(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase operationResponse;
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    List<string> toAdd = new List<string>();
                    string s;

                    // The items are read as a custom STRING configuration; when the value is
                    // absent nothing changes and the handler still returns an empty container.
                    if (operationConfiguration.TryGetConfigurationValue(new CustomConfiguration (CustomConfigurationEnum.AddBlackListItem, FENROBEXType.STRING), out s))
                    {
                        // Splitting keeps empty pieces, so a trailing or doubled '$' adds an empty
                        // string entry. Example: "b$c$" splits into "b", "c" and "".
                        toAdd = s.Split(new[] { '$' }).ToList();
                        // Union keeps the existing entries in order, appends only new distinct
                        // ones and drops duplicates. Example: existing a, b plus b, c, "" gives a,
                        // b, c, "".
                        FENROBEXGlobalConfigurations.Instance.BlackList = FENROBEXGlobalConfigurations.Instance.BlackList.Union(toAdd).ToList();

                        // The refresh runs after the new list is assigned, so the components read
                        // the merged list.
                        SolsaVelsManager.Instance.RefreshComponentBlackList();
                    }

                    ConfigurationParameterAndValueContainer containerToSend = new ConfigurationParameterAndValueContainer();

                    operationResponse = new OperationResponseRecord(serverGuid, operationType, containerToSend);
                }
                catch (ErrorException exc)
                {
                    operationResponse = new OperationResponseRecord(serverGuid, operationType, exc.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc + ". Error Status : " + exc.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception exc)
                {
                    operationResponse = new OperationResponseRecord(serverGuid, operationType, PQZStatus.UnexpctedExceptionAtRequestManagerLayer, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + exc, EventLogEntryType.Error);
                }
            }
            else
            {
                operationResponse = SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);
            }

            return operationResponse;
        }
        #endregion
    }
}
