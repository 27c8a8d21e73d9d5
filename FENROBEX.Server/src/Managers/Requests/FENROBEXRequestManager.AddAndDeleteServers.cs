/*
 * Handles server administration requests for the request manager: creating, registering and
 * deleting the local server, adding and removing remote servers, querying remote status, upgrading
 * the database and managing remote server certificates. Most handlers first call IsRunningServer
 * on the target guid; when the target is this server they act through SolsaVelsManager or
 * FENROBEXSecurityManager, and otherwise they forward the unchanged request with
 * SendOperationRequestToRemoteServer. Several handlers require an admin session and return a
 * failure record before doing any work. Inside the try blocks, ErrorException keeps its own status
 * and any other exception becomes Fail_General_ReceivedExceptionFromServer; both are logged and
 * returned as a record rather than rethrown.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.Security;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using FENROBEX.Server.Managers.Tasks;
using FENROBEX.Data.Events;
using FENROBEX.Security;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Service;
using System.Collections.Concurrent;
using FENROBEX.Server.Managers.Requests;
using FENROBEX.CommonTask;
using FENROBEX.Server.Managers;

namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        /// <summary>
        /// Deletes the local server, or forwards the delete to another server. The admin check runs
        /// before the local-or-remote decision, so a non-admin session is refused even when the
        /// request would only be forwarded.
        /// </summary>
        private FENROBEXRecordBase DeleteServer(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            // Starts as null, but every branch and both catch blocks assign a record, so the
            // method never returns null.
            FENROBEXRecordBase response = null;
            try
            {
                // A non-admin session gets Fail_OnlyAdminSessionResponsibleForSecuirtyOpereation,
                // built outside the catch blocks, so nothing is logged for it.
                if(FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                {
                    // True only when the target guid is this running server; any other guid takes
                    // the forwarding branch.
                    if (IsRunningServer(objectGuid))
                    {
                        // Deletion goes ahead only when no physical or virtual component exists;
                        // otherwise the server is left untouched and
                        // Fail_ServerIsRecorderOrProxyCollector is returned.
                        if (!SolsaVelsManager.Instance.IsPhysicalOrVirtualComponentExists)
                        {
                            // The scheduler is stopped and its cached tasks are cleared before
                            // RemoveServer runs, so no scheduling is active while the server is
                            // being removed.
                            FENROBEXTaskManager.Instance.StopSchduler();
                            FENROBEXTaskManager.Instance.ClearAllTasksFromCache();
                            SolsaVelsManager.Instance.RemoveServer();
                            // Built without a status and then set to EndOfProcess, which marks a
                            // successful delete.
                            response = new OperationResponseRecord(objectGuid, OperationType.DeleteFENROBEXServer, null);
                            ((OperationResponseRecord)response).Status = PQZStatus.EndOfProcess;
                        }
                        else
                        {
                            response = new OperationResponseRecord(objectGuid, OperationType.DeleteFENROBEXServer, PQZStatus.Fail_ServerIsRecorderOrProxyCollector, null);
                        }
                    }
                    else
                    {
                        // The remote server's response record is returned as is, including any
                        // failure status it carries.
                        response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                    }
                }
                else
                    response = new OperationResponseRecord(objectGuid, OperationType.DeleteFENROBEXServer, PQZStatus.Fail_OnlyAdminSessionResponsibleForSecuirtyOpereation);
            }
            catch (ErrorException ex)
            {
                // An ErrorException supplies its own ErrorStatus, so the caller sees the specific
                // failure instead of the general one used in the next catch.
                response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                // Any other exception collapses to Fail_General_ReceivedExceptionFromServer; the
                // full exception text is kept only in the log.
                response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Fail_General_ReceivedExceptionFromServer);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
            }
            return response;
        }

        /// <summary>
        /// Removes a set of remote servers from this server, or forwards the request. The user name
        /// is resolved from the session before the local-or-remote branch and is passed to
        /// RemoveRemoteServers with the guid list.
        /// </summary>
        private FENROBEXRecordBase DeleteRemoteServers(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase response = null;
            // The empty list is replaced by the parsed keys in the local branch and is not used in
            // the forwarding branch.
            List<Guid> serversGuids = new List<Guid>();
            try
            {
                string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);

                if (IsRunningServer(objectGuid))
                {
                    // GetServersKeysFromConfiguration turns the operation configuration into the
                    // guids of the servers to remove.
                    serversGuids = GetServersKeysFromConfiguration(operationConfiguration);
                    SolsaVelsManager.Instance.RemoveRemoteServers(serversGuids, userName);
                    // EndOfProcess is returned once RemoveRemoteServers returns; any failure
                    // inside it arrives through the catch blocks.
                    response = new OperationResponseRecord(objectGuid, OperationType.DELETE_REMOTE_SERVERS, PQZStatus.EndOfProcess);
                }
                else
                {
                    response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
            }
            catch (ErrorException ex)
            {
                response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Fail_General_ReceivedExceptionFromServer);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
            }
            return response;
        }

        /// <summary>
        /// Registers a remote server on this server and returns the resulting status along with any
        /// new guid or warning, or forwards the request.
        /// </summary>
        private FENROBEXRecordBase AddRemoteServer(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase response = null;
            try
            {
                if (IsRunningServer(objectGuid))
                {
                    // serverName holds the value stored under STD_REMOTE_SERVER_USER_NAME, sysName
                    // the RemoteServerIPAddress value and password the STD_REMOTE_SERVER_PASSWORD
                    // value; all three go to AddRemoteServer.
                    string serverName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_REMOTE_SERVER_USER_NAME]);
                    string sysName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.RemoteServerIPAddress]);
                    string password = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_REMOTE_SERVER_PASSWORD]);
                    string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                    Guid virtualServerGuid;
                    string warning;
                    // The returned status decides the rest: success adds the new virtual server
                    // guid to the reply, any other status raises an event. warning is filled
                    // independently of the status.
                    PQZStatus status = SolsaVelsManager.Instance.AddRemoteServer(sysName, serverName, password, userName, out virtualServerGuid, out warning);
                    // This container becomes the optional parameters of the reply, so the caller
                    // receives the guid and warning through it.
                    ConfigurationParameterAndValueContainer configValues = new ConfigurationParameterAndValueContainer();
                    // Only EndOfProcess counts as success. For example, a status of EndOfProcess
                    // with a non-empty warning yields a reply holding both VirtualServerGuid and
                    // WARNINGMessage.
                    if (status == PQZStatus.EndOfProcess)
                        configValues.AddParamWithValue(StandardConfigurationEnum.VirtualServerGuid, virtualServerGuid.ToString());
                    else
                    {
                        // The event is attributed to the local server's guid and carries the
                        // remote address and the failure status text, so the failure is recorded
                        // on this server as well as returned.
                        SystemEvent systemEvent = new FENROBEX.Data.Events.SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid,
                        EventClass.RemoteServerStatusError, PQZDateTime.UtcNowTelroLor, new List<string>() { sysName, status.ToString() },
                        (byte)120, string.Empty, userName, string.Empty, string.Empty, EventStatusEnum.NoExceptionFound);
                        // The event is raised and stored before the reply is built; the reply
                        // still carries the failing status rather than being turned into an
                        // exception.
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);

                    }
                    // The warning is added whether or not the add succeeded.
                    if (!string.IsNullOrEmpty(warning))
                    {
                        configValues.AddParamWithValue(StandardConfigurationEnum.WARNINGMessage, warning);
                    }
                    // The reply carries the status from AddRemoteServer, not a forced
                    // EndOfProcess, so a failed add is reported with its real status.
                    response = new OperationResponseRecord(objectGuid, operationType, status, configValues);
                }
                else
                {
                    // The remote server's response is returned as is.
                    response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
                
            }
            catch (ErrorException ex)
            {
                response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Fail_General_ReceivedExceptionFromServer);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
            }
            return response;
        }

        /// <summary>
        /// Creates the local server. Both the admin check and the existence check return before the
        /// try block, so these refusals are not logged.
        /// </summary>
        private FENROBEXRecordBase AddServer(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid session)
        {
            if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(session))
            {
                return new OperationResponseRecord(objectGuid, OperationType.AddFENROBEXServer, PQZStatus.Fail_OnlyAdminSessionResponsibleForSecuirtyOpereation);
            }
            // A non-null ServerDAL is taken to mean a server already exists; the request is then
            // refused with Fail_ServerExists and nothing is created.
            if (SolsaVelsManager.Instance.ServerDAL != null )
            {
                OperationResponseRecord responses = new OperationResponseRecord(objectGuid, OperationType.AddFENROBEXServer, null);
                responses.Status = PQZStatus.Fail_ServerExists;
                return responses;
            }

            try
            {
                // Adds the virtual server name to the caller's container, so CreateServer receives
                // it together with the supplied parameters.
                operationConfiguration.AddParamWithValue(StandardConfigurationEnum.VirtualServerName, "Common_FENROBEXServer_VirtualName");
                FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(Guid.NewGuid());
                // Any failure in CreateServer lands in the catch blocks; otherwise the reply is
                // set to EndOfProcess.
                SolsaVelsManager.Instance.CreateServer(operationConfiguration);
                OperationResponseRecord response = new OperationResponseRecord(objectGuid, OperationType.AddFENROBEXServer, null);
                response.Status = PQZStatus.EndOfProcess;
                return response;             
            }
            catch (ErrorException ex)
            {
                OperationResponseRecord response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
                return response;
            }
            catch (Exception ex)
            {
                OperationResponseRecord response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Fail_General_ReceivedExceptionFromServer);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
                return response;
            }
        }

        /// <summary>
        /// Registers an already existing server from the supplied configuration. It has no admin or
        /// local-or-remote check and reports EndOfProcess when AddExistsingServer returns.
        /// </summary>
        private FENROBEXRecordBase AddExistingServer(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid session)
        {          
            try
            {
                SolsaVelsManager.Instance.AddExistsingServer(operationConfiguration);
                OperationResponseRecord response = new OperationResponseRecord(objectGuid,operationType, null);
                response.Status = PQZStatus.EndOfProcess;
                return response;
            }
            catch (ErrorException ex)
            {
                // A failing ErrorException status is returned to the caller and logged.
                OperationResponseRecord response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
                return response;
            }
            catch (Exception ex)
            {
                OperationResponseRecord response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Fail_General_ReceivedExceptionFromServer);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
                return response;
            }
        }

        private FENROBEXRecordBase ResetServer(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            throw new NotSupportedException();
        }

        private FENROBEXRecordBase StopServer(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reports a remote server's status. A directly connected server is answered from the
        /// status held in the lookup result; any other server is queried over its own session.
        /// Exceptions from the lookup or the request are not caught here and reach the caller.
        /// </summary>
        private FENROBEXRecordBase GetRemoteServerStatus(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase response;
            FENROBEXRemoteServer remoteServer;

            //Get remote server
            if (SolsaVelsManager.Instance.TryGetRemoteServer(serverGuid.Value, out remoteServer))
            {
                // For a directly connected server, the Status held in the lookup result is
                // returned as a byte under STD_SERVER_STATUS with EndOfProcess, and no request is
                // sent.
                if (SolsaVelsManager.Instance.IsDirectlyConnected(serverGuid.Value))
                {
                    ConfigurationParameterAndValueContainer optionalParameters = new ConfigurationParameterAndValueContainer();
                    optionalParameters.AddParamWithValue(StandardConfigurationEnum.STD_SERVER_STATUS, (Byte)remoteServer.Status);
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.EndOfProcess, optionalParameters);
                }
                else
                {
                    //Create command
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteServer.SessionID);
                    // The request is addressed to the same server guid and reuses the caller's
                    // configuration, so the remote side sees the same operation.
                    OperationRequestRecord operationRecord = new OperationRequestRecord(serverGuid, operationType, operationConfiguration);
                    request.AddRecord(operationRecord);

                    //Send command
                    FENROBEXResponse responses = remoteServer.Request(request);
                    // Only the first record of the remote response is returned; any further
                    // records are dropped.
                    response = responses.GetRecord(0);
                }
            }
            else
                response = new ErrorRecord(serverGuid, PQZStatus.Fail_VirtualServer_DoesntExists);

            // An unknown guid yields an ErrorRecord with Fail_VirtualServer_DoesntExists instead
            // of an operation response.
            return response;
        }

        /// <summary>
        /// Upgrades the database of the local server and then starts _manager, or forwards the
        /// request. Only the local branch is inside the try, so exceptions from forwarding are not
        /// turned into records here.
        /// </summary>
        private FENROBEXRecordBase UpgradeServer(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    // The database upgrade runs before _manager.Start; if the upgrade throws,
                    // Start is never called and the error status is returned.
                    SolsaVelsManager.Instance.UpgradeServerDB();
                    _manager.Start();
                    response = new OperationResponseRecord(serverGuid, OperationType.UpgradeServer, PQZStatus.EndOfProcess);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus, null);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(serverGuid, operationType, PQZStatus.Fail_General_ReceivedExceptionFromServer);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
                response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, serverGuid);

            return response;
        }

        /// <summary>
        /// Adds a certificate from the configuration to the whitelist, or forwards the request.
        /// Non-admin sessions are refused before the try, without logging.
        /// </summary>
        private FENROBEXRecordBase AddRemoteServerCertificate(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid session)
        {
            FENROBEXRecordBase response = null;

            if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(session))
            {
                return new OperationResponseRecord(objectGuid, operationType, PQZStatus.Fail_OnlyAdminSessionResponsibleForSecuirtyOpereation);
            }

            try
            {
                if (IsRunningServer(objectGuid))
                {
                    FENROBEXSecurityManager.Instance.AddCertificateToWhiteList(operationConfiguration);
                    // Unlike the create handlers, no Status is set after construction here.
                    response = new OperationResponseRecord(objectGuid, operationType, null);
                }
                else
                {
                    // The remote server's response is returned as is.
                    response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
            }
            catch (ErrorException ex)
            {
                response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Fail_General_ReceivedExceptionFromServer);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
            }
            return response;
        }

        /// <summary>
        /// Deletes remote server certificates by thumbprint, or forwards the request. Non-admin
        /// sessions are refused before any work is done.
        /// </summary>
        private FENROBEXRecordBase DeleteRemoteServerCertificates(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid session)
        {
            FENROBEXRecordBase response = null;
            if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(session))
            {
                return new OperationResponseRecord(objectGuid, operationType, PQZStatus.Fail_OnlyAdminSessionResponsibleForSecuirtyOpereation);
            }

            try
            {
                if (IsRunningServer(objectGuid))
                {
                    ListValuesContainer<string> certificatesThumbprints = null;
                    // The thumbprints come from the CertificatesThumbprint parameter; the boolean
                    // result of the lookup is not consulted before the list is passed on.
                    operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.CertificatesThumbprint, out certificatesThumbprints);
                    // Any failure in DeleteRemoteServerCertificate is caught below and returned as
                    // a failure record.
                    FENROBEXSecurityManager.Instance.DeleteRemoteServerCertificate(certificatesThumbprints);
                    response = new OperationResponseRecord(objectGuid, operationType, null);
                }
                else
                {
                    response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
            }
            catch (ErrorException ex)
            {
                response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus, null);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus, System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Fail_General_ReceivedExceptionFromServer);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
            }

            // Every path inside the method assigns a record before this return.
            return response;
        }
    }
}
