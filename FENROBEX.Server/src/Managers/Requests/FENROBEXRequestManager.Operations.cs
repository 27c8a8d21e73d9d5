/*
 * Handles session and permission operation requests for the request manager: reading a session's
 * permitted operations, listing Active Directory groups of a user or users of a group, reading
 * license parameters, opening sessions and closing them by ID or by an administrator. Most
 * handlers first check IsRunningServer for the target object, then call the
 * FENROBEXSecurityManager singleton and wrap the outcome in an OperationResponseRecord whose
 * Status tells the client what happened. Opening and closing sessions also raise and store a
 * SystemEvent through FENROBEXEventManager. The handlers share one error pattern: an
 * ErrorException becomes a response carrying its ErrorStatus, and any other exception becomes
 * OperationFailForUnknownReason; both are written to the message log and not rethrown.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Security;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager
    {
        /// <summary>
        /// Returns the part of the requested operation configuration that the security manager
        /// authorizes for the session. When the server is not running, an ErrorRecord with
        /// ServerIsNotStartedYet is returned instead of an OperationResponseRecord, so callers must
        /// accept both record types through the FENROBEXRecordBase return type.
        /// </summary>
        private FENROBEXRecordBase GetUserPermission(ConfigurationParameterAndValueContainer requestedAuthorizedOperationsConfiguration, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            // Assigned by the success branch or by a catch branch; the early ErrorRecord return
            // bypasses it.
            OperationResponseRecord resultRecord = null;
            try
            {
                if (IsRunningServer(objectGuid))
                {
                    ConfigurationParameterAndValueContainer authorizedUserPermissions = FENROBEXSecurityManager.Instance.GetUserPermissions(sessionID, requestedAuthorizedOperationsConfiguration);

                    // The response type is fixed to GetUserPermission here, while the catch
                    // branches echo the incoming operationType.
                    resultRecord = new OperationResponseRecord(objectGuid, OperationType.GetUserPermission, authorizedUserPermissions);
                    resultRecord.Status = PQZStatus.OK;
                }
                else
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ServerIsNotStartedYet);
                }
            }
            catch (ErrorException ex)
            {
                // A known failure keeps its specific status so the client sees why it failed; no
                // payload container is attached.
                resultRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                // Any other exception is reported to the client only generically; the full
                // exception text goes to the log.
                resultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFailForUnknownReason, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }

            return resultRecord;
        }

        /// <summary>
        /// Admin-only lookup of a user's Active Directory groups, returned as a single
        /// PqscadaUserExternalGroups parameter holding a string list. Checks run in order: server
        /// running, then admin session; each failed check returns a response with its status
        /// instead of throwing.
        /// </summary>
        private FENROBEXRecordBase GetUserExternalPqscadaGroups(ConfigurationParameterAndValueContainer operationConfigurations, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            OperationResponseRecord resultRecord = null;
            try
            {
                if (IsRunningServer(objectGuid))
                {
                    if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                    {
                        // The domain path is read from the STD_USER_NAME slot and the user name
                        // from the STD_PASSWORD slot, so a client must place the values in those
                        // parameters.
                        string activeDirectoryDomainPath = operationConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.STD_USER_NAME);
                        string activeDirectoryUserName = operationConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.STD_PASSWORD);
                        ListValuesContainer<string> userGroups = new ListValuesContainer<string>(FENROBEXSecurityManager.Instance.GetUserActiveDirectoryGroups(activeDirectoryDomainPath, activeDirectoryUserName));
                        // The group list is packed as one parameter-and-value: the descriptor
                        // comes from the standard mapping and the value is tagged VSTRING so the
                        // receiver reads it as a list of strings.
                        ConfigurationParameterBase configurationParameterBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PqscadaUserExternalGroups);
                        FENROBEXValue<ListValuesContainer<string>> fenrobexValue = new FENROBEXValue<ListValuesContainer<string>>(userGroups, FENROBEXType.VSTRING);
                        ConfigurationParameterAndValue configurationParameterAndValue = new ConfigurationParameterAndValue(configurationParameterBase, fenrobexValue, PQZStatus.OK);
                        ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
                        configurationParameterAndValueContainer.Add(configurationParameterAndValue);
                        resultRecord = new OperationResponseRecord(objectGuid, operationType, configurationParameterAndValueContainer);
                        resultRecord.Status = PQZStatus.OK;
                    }
                    else
                    {
                        return new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFailBecauseNoPermission, null);
                    }

                }
                else
                {
                    return new OperationResponseRecord(objectGuid, operationType, PQZStatus.ServerIsNotStartedYet, null);
                }
            }
            catch (ErrorException ex)
            {
                resultRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                resultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFailForUnknownReason, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }

            return resultRecord;
        }

        /// <summary>
        /// Admin-only lookup of the users in an Active Directory group named by
        /// PqscadaExternalGoupName, returned as a single PqscadaGroupExternalUsers string-list
        /// parameter, following the same check order and packing as the group lookup above.
        /// </summary>
        private FENROBEXRecordBase GetGroupExternalPqscadaUsers(ConfigurationParameterAndValueContainer operationConfigurations, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            OperationResponseRecord resultRecord = null;
            try
            {
                if (IsRunningServer(objectGuid))
                {
                    if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                    {
                        // The group name is taken from the request; the security manager resolves
                        // its members.
                        string activeDirectoryGroupName = operationConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.PqscadaExternalGoupName);

                        ListValuesContainer<string> groupUsers = new ListValuesContainer<string>(FENROBEXSecurityManager.Instance.GetGroupActiveDirectoryUsers(activeDirectoryGroupName));
                        ConfigurationParameterBase configurationParameterBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PqscadaGroupExternalUsers);
                        FENROBEXValue<ListValuesContainer<string>> fenrobexValue = new FENROBEXValue<ListValuesContainer<string>>(groupUsers, FENROBEXType.VSTRING);
                        ConfigurationParameterAndValue configurationParameterAndValue = new ConfigurationParameterAndValue(configurationParameterBase, fenrobexValue, PQZStatus.OK);
                        ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
                        configurationParameterAndValueContainer.Add(configurationParameterAndValue);
                        resultRecord = new OperationResponseRecord(objectGuid, OperationType.SetGroupExternalPqscadaUsers, configurationParameterAndValueContainer);
                        resultRecord.Status = PQZStatus.OK;
                    }
                    else
                    {
                        return new OperationResponseRecord(objectGuid, OperationType.SetGroupExternalPqscadaUsers, PQZStatus.OperationFailBecauseNoPermission, null);
                    }

                }
                else
                {
                    return new OperationResponseRecord(objectGuid, OperationType.SetGroupExternalPqscadaUsers, PQZStatus.ServerIsNotStartedYet, null);
                }
            }
            catch (ErrorException ex)
            {
                resultRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                resultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFailForUnknownReason, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }

            return resultRecord;
        }

        /// <summary>
        /// Answers a license parameter request. When IsRunningServer is true, each requested
        /// parameter is looked up in licenseParameters and any match is copied into the response;
        /// requested parameters with no match are left out, not reported as errors. When it is
        /// false, the request is forwarded unchanged through SendOperationRequestToRemoteServer and
        /// that record is returned as is.
        /// </summary>
        private FENROBEXRecordBase GetServerLicense(ConfigurationParameterAndValueContainer requestedLicenseParams, OperationType operationType, Guid? objectGuid)
        {
            // Declared as the base type so the forwarding branch can assign whatever record the
            // remote call returns; this is why Status is set through a cast below.
            FENROBEXRecordBase resultRecord = null;
            try
            {
                if (IsRunningServer(objectGuid))
                {
                    ConfigurationParameterAndValueContainer licenseParameters = new ConfigurationParameterAndValueContainer();
                    ConfigurationParameterAndValueContainer usedLicenseParams = new ConfigurationParameterAndValueContainer();

                    // Only the parameter keys of the request are used; any values the client sent
                    // with them are ignored.
                    foreach (var configurationParameter in requestedLicenseParams.GetAllConfigurationsParameter())
                    {
                        ConfigurationParameterAndValue configurationParameterAndValue;
                        if (licenseParameters.TryGetValue(configurationParameter, out configurationParameterAndValue))
                        {
                            // A fresh entry is built with status OK and a null fourth argument
                            // rather than adding the stored entry object itself.
                            usedLicenseParams.Add(new ConfigurationParameterAndValue(configurationParameterAndValue.ConfigurationParameter, configurationParameterAndValue.ConfigurationValue, PQZStatus.OK, null));
                        }
                    }

                    resultRecord = new OperationResponseRecord(objectGuid, OperationType.GetLicenseParameters, usedLicenseParams);
                    ((OperationResponseRecord)resultRecord).Status = PQZStatus.OK;
                }
                else
                {
                    resultRecord = SendOperationRequestToRemoteServer(operationType, requestedLicenseParams, objectGuid);
                }
            }
            catch (ErrorException ex)
            {
                resultRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                resultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFailForUnknownReason, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }

            return resultRecord;
        }

        /// <summary>
        /// Opens a session from the credentials in the request, optionally decrypting them,
        /// enforcing the single-session-per-user setting, and returning the new session ID together
        /// with the open status. A system event records success or failure when the server DAL is
        /// available.
        /// </summary>
        private FENROBEXRecordBase HandleOpenSession(ConfigurationParameterAndValueContainer requestedOpenSessionOperationsConfiguration, OperationType operationType, Guid? objectGuid, string URL)
        {
            // Logged before any check, so every attempt is logged, including those refused because
            // the server is not running.
            WriteMessageLog("Open New Session", EventLogEntryType.Information);

            FENROBEXRecordBase resultRecord = null;
            try
            {
                if (IsRunningServer(objectGuid))
                {
                    // Missing credentials become empty strings, so the IsNullOrEmpty checks below
                    // and the security manager never receive null from here.
                    string userName = requestedOpenSessionOperationsConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_USER_NAME) ?? "";
                    string password = requestedOpenSessionOperationsConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_PASSWORD) ?? "";

                    // These copies hold the credentials actually used; they start as the received
                    // values and are replaced only by decryption.
                    string _userName = userName;
                    string _password = password;
                    bool _isPasswordEncrypted = false;

                    // Their initial empty values are replaced by whatever the out parameters of
                    // the TryGetConfigurationValue calls below receive.
                    string authenticationUserName = string.Empty;
                    string authenticationPassword = string.Empty;

                    // Stays Internal when the request carries no UserAuthenticationSource.
                    LoggedUserSourceType loggedUserSourceType = LoggedUserSourceType.Internal;

                    requestedOpenSessionOperationsConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.ActiveDirectoryUserName, out authenticationUserName);
                    requestedOpenSessionOperationsConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.ActiveDirectoryPassword, out authenticationPassword);

                    byte sourceType;
                    // When present, the source arrives as a byte and is cast directly to
                    // LoggedUserSourceType.
                    if (requestedOpenSessionOperationsConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.UserAuthenticationSource, out sourceType))
                    {
                        try
                        {
                            loggedUserSourceType = (LoggedUserSourceType)sourceType;
                        }
                        catch (Exception)
                        {
                        }
                    }

                    bool forceOpenSessionWhenAlreayOpen;
                    // A missing flag means existing sessions of the user must not be evicted.
                    if (!requestedOpenSessionOperationsConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.OpenSessionWhenAlreadyOpened, out forceOpenSessionWhenAlreayOpen))
                    {
                        forceOpenSessionWhenAlreayOpen = false;
                    }

                    // Decryption runs only when IsPasswordEncrypted is present and true and both
                    // user name and password are non-empty; for example an encrypted password sent
                    // with an empty user name is used exactly as received.
                    if (requestedOpenSessionOperationsConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IsPasswordEncrypted, out _isPasswordEncrypted) && _isPasswordEncrypted && !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
                    {
                        try
                        {
                            // Exceptions are swallowed here: if the user name decrypts but the
                            // password throws, _userName is decrypted while _password keeps the
                            // received text.
                            _userName = Encryption.DecryptWithTripleDES(userName);
                            _password = Encryption.DecryptWithTripleDES(password);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    bool canSimultaneousUserSession;
                    // With no stored AllowSimultaneousUserSession setting, simultaneous sessions
                    // are allowed and the existing-session check is skipped.
                    if (!FENROBEXConfigurationManager.Instance.TryGetLastConfiguration(StandardConfigurationEnum.AllowSimultaneousUserSession, out canSimultaneousUserSession))
                    {
                        canSimultaneousUserSession = true;
                    }

                    //Check if the user is already logged, and close all sessions opened by the user
                    if (!canSimultaneousUserSession)
                    {
                        // Uses the decrypted credentials, so the lookup targets the same user the
                        // new session is opened for.
                        List<Guid> openSessionsIDByUser = FENROBEXSecurityManager.Instance.GetOpenSessionByUser(_userName, _password);
                        if (openSessionsIDByUser.Count > 0)
                        {
                            //Hande Close session...
                            if (forceOpenSessionWhenAlreayOpen)
                            {
                                //Just remove!!!
                                foreach (var openSessionID in openSessionsIDByUser)
                                {
                                    // Closing happens before OpenSession, so if the new open then
                                    // fails the user is left with no open session.
                                    FENROBEXSecurityManager.Instance.CloseSession(openSessionID);
                                }
                            }
                            else
                            {
                                //Return Error!!!
                                return new ErrorRecord(objectGuid, PQZStatus.AlreadyExistsLoggedUser);
                            }
                        }
                    }

                    Guid sessionID;

                    // The status from OpenSession is returned to the client unchanged, and the
                    // session ID is added as a string under STD_SESSION_ID whatever that status
                    // is.
                    PQZStatus openSessionStatus = FENROBEXSecurityManager.Instance.OpenSession(_userName, _password, authenticationUserName, authenticationPassword, loggedUserSourceType, out sessionID);
                    ConfigurationParameterAndValueContainer responseSessionIDContainer = new ConfigurationParameterAndValueContainer();
                    responseSessionIDContainer.AddParamWithValue(StandardConfigurationEnum.STD_SESSION_ID, sessionID.ToString());
                    resultRecord = new OperationResponseRecord(objectGuid, OperationType.OPEN_SESSION, openSessionStatus, responseSessionIDContainer);

                    // An event is raised only when the server DAL exists, since the event needs
                    // its ServerGuid; without it the login is still answered.
                    if (SolsaVelsManager.Instance.ServerDAL != null)
                    {
                        SystemEvent openSessionEvent = null;
                        if (openSessionStatus == PQZStatus.OK)
                        {
                            // A successful login stores the user name as the only event argument;
                            // a failed one adds the status description as a second argument.
                            openSessionEvent = new SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid, EventClass.OpenSessionEvent, PQZDateTime.UtcNowTelroLor, new List<string>(new string[] { _userName }), 30, string.Empty, _userName, "", "", default(EventStatusEnum));
                        }
                        else
                        {
                            openSessionEvent = new SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid, EventClass.OpenSessionFailWithMessageEvent, PQZDateTime.UtcNowTelroLor, new List<string>(new string[] { _userName, openSessionStatus.Description() }), 30, string.Empty, _userName, "", "", default(EventStatusEnum));
                        }

                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(openSessionEvent);
                    }
                }
                else
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ServerIsNotStartedYet);
                }
            }
            catch (ErrorException ex)
            {
                resultRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                resultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFailForUnknownReason, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }

            return resultRecord;
        }

        /// <summary>
        /// Closes the session whose ID is sent in the request's STD_SESSION_ID parameter and raises
        /// a close event naming the user who owned it.
        /// </summary>
        private FENROBEXRecordBase CloseSession(ConfigurationParameterAndValueContainer requestedOpenSessionOperationsConfiguration, OperationType operationType, Guid? objectGuid)
        {
            OperationResponseRecord resultRecord = null;
            try
            {
                if (IsRunningServer(objectGuid))
                {
                    string sessionIDString = requestedOpenSessionOperationsConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_SESSION_ID);

                    // A missing or malformed ID string makes the Guid constructor throw, which the
                    // general catch turns into OperationFailForUnknownReason.
                    Guid sessionID = new Guid(sessionIDString);

                    // The user name is read before the session is closed; a null or empty name
                    // means no close event is raised.
                    string logedUserName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);

                    FENROBEXSecurityManager.Instance.CloseSession(sessionID);

                    resultRecord = new OperationResponseRecord(objectGuid, OperationType.CLOSE_SESSION, PQZStatus.OK, null);

                    if (!string.IsNullOrEmpty(logedUserName))
                    {
                        SystemEvent closeSessionEvent = new SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid, EventClass.CloseSessionEvent, PQZDateTime.UtcNowTelroLor, new List<string>(), 30, string.Empty, logedUserName, "", "", default(EventStatusEnum));

                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(closeSessionEvent);
                    }
                }
                else
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ServerIsNotStartedYet);
                }
            }
            catch (ErrorException ex)
            {
                resultRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                resultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFailForUnknownReason, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }

            return resultRecord;
        }

        /// <summary>
        /// Lets an administrator close another session identified by user name, password, machine
        /// name and thread ID. Unlike the other handlers it checks that sessionID belongs to an
        /// admin before checking whether the server is running, and a non-admin gets
        /// OperationFailBecauseNoPermission.
        /// </summary>
        private FENROBEXRecordBase CloseSessionByAdmin(ConfigurationParameterAndValueContainer requestedOpenSessionOperationsConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            OperationResponseRecord resultRecord = null;
            try
            {
                if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                {
                    if (IsRunningServer(objectGuid))
                    {
                        string userName = requestedOpenSessionOperationsConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_USER_NAME);
                        // The password is read from the ActiveDirectoryPassword slot and the
                        // machine name from the ActiveDirectoryUserName slot.
                        string password = requestedOpenSessionOperationsConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ActiveDirectoryPassword);
                        string machineName = requestedOpenSessionOperationsConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ActiveDirectoryUserName);
                        long threadID = requestedOpenSessionOperationsConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.ThreadID);

                        FENROBEXSecurityManager.Instance.CloseSessionByAdmin(userName, password, machineName, threadID);

                        resultRecord = new OperationResponseRecord(objectGuid, OperationType.CLOSE_SESSION, PQZStatus.OK, null);

                        // This name belongs to the calling admin's sessionID; the event lists the
                        // target userName and this name as its two arguments, with userName as the
                        // event's user.
                        string forceLogedUserName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                        if (!string.IsNullOrEmpty(forceLogedUserName))
                        {
                            SystemEvent forceCloseSessionEvent = new SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid, EventClass.ForceCloseSessionEvent, PQZDateTime.UtcNowTelroLor, new List<string>(new string[] { userName, forceLogedUserName }), 30, string.Empty, userName, "", "", default(EventStatusEnum));

                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(forceCloseSessionEvent);
                        }
                    }
                    else
                    {
                        return new ErrorRecord(objectGuid, PQZStatus.ServerIsNotStartedYet);
                    }
                }
                else
                {
                    // The no-permission response carries OperationType.LogOut as its type.
                    resultRecord = new OperationResponseRecord(objectGuid, OperationType.LogOut, PQZStatus.OperationFailBecauseNoPermission, null);
                }

            }
            catch (ErrorException ex)
            {
                resultRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                resultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFailForUnknownReason, null);

                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }

            return resultRecord;
        }
    }
}
