/*
 * Handles several client operation requests for the request manager: adding a TOU definition,
 * parsing comtrade buffers, setting and reading a device's basic network settings through the
 * gateway, reporting a device firmware version, looking up task compliances, a no-op, fetching a
 * map icon by unit type and scanning the network for devices. Most handlers first call
 * IsRunningServer(objectGuid) to decide whether to do the work locally or to forward the same
 * configuration to a remote server through SendOperationRequestToRemoteServer. NopOperation and
 * GetMapIconPerUnitType never forward and answer a non-local target with an InvalidTarget error,
 * while GetDeviceVersion routes by the kind of component it finds. Most handlers turn exceptions
 * into response records carrying a PQZStatus, but the two network configuration handlers have no
 * try block.
 */
#region Uses

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZIP;
using FENROBEX.Security;
using FENROBEX.PowerQuality;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Components;
using FENROBEX.Server.EmbededGateway;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Tasks;
using FENROBEX.Service;
using TelroLor;

using CommTask = FENROBEX.CommonTask;
#endregion

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    /// <summary>
    /// Register and handle the requests from the client side.
    /// </summary>
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        #region Class Methods

        #region Private Methods



        /// <summary>
        /// Add TOU definition in the PQ System based on installed service pack.
        /// </summary>
        /// <param name="operationConfiguration">TOU Source to send as record message.(simple text)</param>
        /// <param name="operationType">The type of operation sent by the client.</param>
        /// <param name="sessionID">The session (user+local machine key) which GUID by generated in initialization.</param>
        /// <param name="objectGuid">The operation target object guid.</param>
        /// <returns>Return response record that contain operation error/response parameters.</returns>
        private FENROBEXRecordBase AddTOUConfig(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            // Assigned on every path below and returned once at the end, so a caught exception
            // still yields a response record instead of escaping to the caller.
            FENROBEXRecordBase rc_record = null;

            try
            {
                #region energy module

                // The license check comes before the session and server checks and answers with an
                // ErrorRecord, not an OperationResponseRecord, so a client sees a different record
                // type for this failure.
                if (!FENROBEXLicenseManager.Instance.IsEnergyModuleEnabled)
                    return new ErrorRecord(objectGuid, PQZStatus.PQZERR_Commands_LicenseNotSupportControl);

                #endregion energy module


                // Only a session opened by an admin may add a TOU. The check runs before routing,
                // so a forwarded request also needs an admin session on this server.
                if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                    return new ErrorRecord(objectGuid, PQZStatus.PQZERR_Permission_General);

                // True means this server handles the request itself. Otherwise the request is
                // passed on unchanged in the else branch.
                if (IsRunningServer(objectGuid))
                {
                    String touFileServerPath = String.Empty;
                    String comptroller = String.Empty;
                    String touFileName = String.Empty;
                    // The user name is looked up from the session here so it can be attached to
                    // the TOU event raised after a successful add.
                    String userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                    // All three values must be present. Because && short-circuits, a missing path
                    // stops the lookup early. Any missing value gives
                    // PQZERR_Parse_FailLoad_Configurations, and no TOU is added and no event is
                    // raised.
                    if (operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.TOU_FILE_SERVER_PATH, out touFileServerPath) &&
                                    operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.COMPTROLLER, out comptroller) &&
                                    operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.TOU_FILE_NAME, out touFileName))
                    {
                        // Only the path and comptroller go to the component manager. The file name
                        // is used solely as the event parameter.
                        SolsaVelsManager.Instance.AddTOU(touFileServerPath, comptroller);
                        // The OK response is built before the event is raised. If raising or
                        // storing the event throws, the catches replace it with an error response
                        // even though the TOU was already added.
                        rc_record = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK);

                        //Raise TOU installed event
                        SystemEvent tou_added_sys_event = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.TOU_ADD_EVENT, PQZDateTime.UtcNowTelroLor, new List<string>() { touFileName }, 30, string.Empty, userName);
                        // The event is raised under the server's own guid rather than objectGuid,
                        // with the file name as its single parameter and the requesting user's
                        // name.
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(tou_added_sys_event);
                    }
                    else
                    {
                        rc_record = new OperationResponseRecord(objectGuid, operationType, PQZStatus.PQZERR_Parse_FailLoad_Configurations);
                    }
                }
                else
                {
                    // The remote server receives the original operation type and configuration,
                    // after the license and admin checks have already passed on this server.
                    rc_record = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
            }
            catch (ErrorException ex)
            {
                // An ErrorException keeps its own status in the response, so the client sees the
                // specific error rather than the general one.
                rc_record = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                // Any other exception is reduced to PQZERR_General, and the full exception text
                // goes only to the log.
                rc_record = new OperationResponseRecord(objectGuid, operationType, PQZStatus.PQZERR_General);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }

            return rc_record;
        }


        /// <summary>
        /// Parse file in comtrade format for transient analysis
        /// </summary>
        /// <param name="operationConfiguration">The comtrade configuration and data buffers.</param>
        /// <param name="operationType">The type of operation sent by the client.</param>
        /// <param name="sessionID">The session (user+local machine key) which GUID by generated in initialization.</param>
        /// <param name="objectGuid">The operation target object guid.</param>
        /// <returns>Return response record that contain operation error/response parameters.</returns>
        private FENROBEXRecordBase ParseComtrade(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            // The IsRunningServer call and the forwarding call sit outside the try block, so
            // exceptions thrown there are not converted into a response record by this method.
            FENROBEXRecordBase rc_record = null;

            if (IsRunningServer(objectGuid))
            {
                try
                {
                    String setupDataBuf = String.Empty;
                    String datDataBuf = String.Empty;
                    // Both the setup and the data buffer must be present. Their values are not
                    // used here; the whole container is handed on whole at the next step.
                    if (!operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.COMTRADE_CFG_BUF, out setupDataBuf) ||
                        !operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.COMTRADE_DAT_BUF, out datDataBuf))
                    {
                        // This rejection always uses the fixed PARSE_COMTRADE type and an empty
                        // container, not the incoming operationType.
                        return new OperationResponseRecord(objectGuid, OperationType.PARSE_COMTRADE, PQZStatus.PQZERR_Operation_InvalidParams, new ConfigurationParameterAndValueContainer());
                    }

                    // The add-on manager does the parsing and builds the response record itself,
                    // so this method only validates and wraps errors.
                    rc_record = FENROBEXAddOnManager.Instance.ParseComtrade(operationConfiguration);
                }
                catch (ErrorException ex)
                {
                    // Unlike the other handlers in this class, neither catch here writes to the
                    // message log.
                    rc_record = new OperationResponseRecord(objectGuid, OperationType.PARSE_COMTRADE, ex.ErrorStatus);
                }
                catch (Exception)
                {
                    rc_record = new OperationResponseRecord(objectGuid, OperationType.PARSE_COMTRADE, PQZStatus.PQZERR_General);
                }
            }
            else
            {
                rc_record = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return rc_record;
        }

        /// <summary>
        /// Set Network Configuration on target time synchronization device
        /// </summary>
        /// <param name="operationConfiguration">The network configurations to set.</param>
        /// <param name="objectGuid">The operation target object guid.</param>
        /// <param name="sessionID">The session (user+local machine key) which GUID by generated in initialization.</param>
        /// <returns>Return response record that contain operation error/response parameters.</returns>
        private FENROBEXRecordBase SetDeviceNetworkConfiguration(ConfigurationParameterAndValueContainer operationConfiguration, Guid? objectGuid, Guid sessionID)
        {
            // On the local path, if PROTOCOL is missing this stays null and the method returns
            // null. No error record is produced in that case.
            FENROBEXRecordBase rc_record = null;

            if(IsRunningServer(objectGuid))
            {
                String protocol;
                if(operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.PROTOCOL,out protocol))
                {
                    ProtocolMapping mapping;
                    
                    // A protocol mapping is built afresh on every call and passed to the gateway
                    // alongside the settings.
                    _manager.BuildPQZProtocolMapping(out mapping);

                    // A copy is edited so that removing keys does not change the caller's
                    // container. Credentials are still read from the original below.
                    ConfigurationParameterAndValueContainer configs =new ConfigurationParameterAndValueContainer(operationConfiguration);
                    // Protocol and unit type are stripped from the copy so that, of the keys sent,
                    // only the network settings themselves reach the gateway as configurations.
                    configs.Remove(StandardConfigurationMapping.Instance[StandardConfigurationEnum.PROTOCOL]);
                    configs.Remove(StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_UNIT_TYPE]);

                    string password = "<gateway-password>";
                    string username =   "user0";
                    //Get username and password
                    operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.GATEWAY_PASSWORD, out password);
                    // Credentials come from the original container and are then removed from the
                    // copy. That way they travel to the gateway as separate arguments rather than
                    // as settings to apply.
                    operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.GATEWAY_USERNAME, out username);
                    configs.Remove(StandardConfigurationMapping.Instance[StandardConfigurationEnum.GATEWAY_PASSWORD]);
                    configs.Remove(StandardConfigurationMapping.Instance[StandardConfigurationEnum.GATEWAY_USERNAME]);

                    //decrypt username and password
                    bool isToDecrypt = false;
                    // The encryption flag is read from the copy and removed whenever it is
                    // present, even when false, so it is never sent on as a setting.
                    if (configs.TryGetConfigurationValue<bool>(StandardConfigurationEnum.AES_ENCRYPTED, out isToDecrypt))
                    {
                        configs.Remove(StandardConfigurationMapping.Instance[StandardConfigurationEnum.AES_ENCRYPTED]);
                        if (isToDecrypt)
                        {
                            try
                            {
                                // Username and password are decrypted in separate try blocks. If
                                // one fails, that variable keeps the value as received and the
                                // call to the gateway still goes ahead.
                                username = Encryption.DecryptWithTripleDES(username);
                            }
                            catch (Exception)
                            { 

                            }
                            try
                            {
                                password = Encryption.DecryptWithTripleDES(password);
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }

                    // The gateway applies the remaining settings for the given protocol. It
                    // returns either an ErrorRecord or, on the other branch, an
                    // InstantConfigurationRecord.
                    FENROBEXRecordBase result = PQZGateway.SetPureNetworkConfigurations(protocol,configs, username , password , mapping);

                    // A gateway error record is returned to the client unchanged.
                    if (result is ErrorRecord)
                    {
                        rc_record = result;
                    }
                    else
                    {
                        InstantConfigurationRecord configRecord = result as InstantConfigurationRecord;
                        // Each returned parameter carries its own status. One non-OK entry, for
                        // example a rejected mask while IP and gateway succeed, turns the whole
                        // answer into InvalidParams. The full configuration is still attached, so
                        // the client can see which entry failed.
                        foreach (ConfigurationParameterAndValue config in configRecord.Configuration.GetAllConfigurationsParameterAndValues())
                        {
                            if (config.Status != PQZStatus.OK)
                            {
                                return new OperationResponseRecord(null, OperationType.CFG_RESPONSE, PQZStatus.PQZERR_Operation_InvalidParams, configRecord.Configuration);
                            }
                        }

                        // The response uses a null guid and CFG_RESPONSE on both outcomes, not the
                        // requested objectGuid.
                        rc_record = new OperationResponseRecord(null, OperationType.CFG_RESPONSE, configRecord.Configuration);
                    }
                }
            }
            else
            {
                // On the forward path the caller's own container is changed. Decrypted credentials
                // are written back into it with AddParamWithValue, and the AES_ENCRYPTED flag is
                // left in it.
                bool isToEncrypt = false;
                operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.AES_ENCRYPTED, out isToEncrypt);
                if (isToEncrypt)
                {
                    try
                    {
                        string username = String.Empty;
                        //Get username and password
                        if (operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.GATEWAY_USERNAME, out username))
                        {
                            // One try covers both credentials here. If username decryption throws,
                            // the password is not attempted, and the request is still forwarded.
                            username = Encryption.DecryptWithTripleDES(username);
                            operationConfiguration.AddParamWithValue(StandardConfigurationEnum.GATEWAY_USERNAME, username);
                        }
                        string password = String.Empty;
                        if (operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.GATEWAY_PASSWORD, out password))
                        {
                            password = Encryption.DecryptWithTripleDES(password);
                            operationConfiguration.AddParamWithValue(StandardConfigurationEnum.GATEWAY_PASSWORD, password);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                // The request is forwarded as CFG_RESPONSE rather than under an incoming operation
                // type, since this method receives none.
                rc_record = this.SendOperationRequestToRemoteServer(OperationType.CFG_RESPONSE, operationConfiguration, objectGuid);
            }

            return rc_record;
        }

        /// <summary>
        /// Get the device version.
        /// </summary>
        /// <param name="operationConfiguration">Component Attributes</param>
        /// <param name="operationType">The type of operation.</param>
        /// <param name="objectGuid">The component Guid</param>
        /// <param name="sessionID">The session key that identified each remote client.</param>
        /// <returns>Return operation response/error record</returns>
        private FENROBEXRecordBase GetDeviceVersion(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            // No IsRunningServer check is made here. Routing depends on whether the component
            // found is local or remote.
            FENROBEXRecordBase rec = null;

            try
            {
                SolsaVel comp;
                // objectGuid.Value throws InvalidOperationException when objectGuid is null. That
                // lands in the general catch and yields PQZERR_General.
                if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out comp))
                {
                    // A local component must also be physical to report a version. Any other local
                    // component gets PQZERR_Commands_DevProtocolNotSupported.
                    FENROBEXLocalComponent localComp = comp as FENROBEXLocalComponent;
                    if (localComp != null)
                    {
                        FENROBEXPhysicalComponent physicalComp = localComp as FENROBEXPhysicalComponent;
                        if (physicalComp != null)
                        {
                            String protocol;

                            // A missing protocol is treated the same as an empty one, which skips
                            // the device query below.
                            if (!physicalComp.TryGetLastConfiguration<String>(StandardConfigurationEnum.PROTOCOL, out protocol))
                                protocol = String.Empty;

                            // A default Version prints as "0.0", so a device with an empty
                            // protocol is reported with firmware version "0.0".
                            Version actualVersion = new Version();
                            //TOU devices are returning empty string as protocol 
                            if (!String.IsNullOrEmpty(protocol))
                            {
                                // The device is asked for its version only when a protocol is
                                // known.
                                actualVersion = physicalComp.GetDeviceVersion();
                            }


                            //Prepare the version answer
                            ConfigurationParameterAndValueContainer versionContainer = new ConfigurationParameterAndValueContainer();
                            // The version goes back as its string form under FIRMWARE_VERSION in
                            // an otherwise empty container.
                            versionContainer.AddParamWithValue(StandardConfigurationEnum.FIRMWARE_VERSION, actualVersion.ToString());
                            rec = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, versionContainer);
                        }
                        else
                        {
                            rec = new OperationResponseRecord(objectGuid, operationType, PQZStatus.PQZERR_Commands_DevProtocolNotSupported);
                        }
                    }
                    else
                    {
                        // Any found component that is not local is treated as remote. The request
                        // is rebuilt with the component's own guid and the same operation type and
                        // configuration.
                        FENROBEXRemoteComponent remoteComp = comp as FENROBEXRemoteComponent;
                        OperationRequestRecord operationRequest = new OperationRequestRecord(new Guid?(remoteComp.CompGuid), operationType, operationConfiguration);

                        FENROBEXRequest request = new FENROBEXRequest();
                        request.AddRecord(operationRequest);

                        // The first record of the remote server's reply is returned directly,
                        // bypassing rec. Exceptions from the remote call are still caught below.
                        return remoteComp.RemoteServer.Request(request).GetRecord(0);
                    }
                }
                else
                {
                    // An unknown guid gives an ErrorRecord rather than an OperationResponseRecord.
                    rec = new ErrorRecord(objectGuid, PQZStatus.PQZERR_Operation_ComponentNotFound);
                }
            }
            catch (ErrorException ex)
            {
                rec = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                rec = new OperationResponseRecord(objectGuid, operationType, PQZStatus.PQZERR_General);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }

            return rec;
        }
        /// <summary>
        /// Get Network Configuration on target time synchronization device
        /// </summary>
        /// <param name="operationConfiguration">The protocol, fetch type and gateway credentials.</param>
        /// <param name="objectGuid">The operation target object guid.</param>
        /// <param name="sessionID">The session (user+local machine key) which GUID by generated in initialization.</param>
        /// <returns>Return response record that contain operation error/response parameters.</returns>
        private FENROBEXRecordBase GetDeviceNetworkConfiguration(ConfigurationParameterAndValueContainer operationConfiguration, Guid? objectGuid, Guid sessionID)
        {
            // This method has no try block, so exceptions from the gateway or the forward reach
            // the caller. On the local path with no PROTOCOL it returns null.
            FENROBEXRecordBase rc_record = null;
            if (IsRunningServer(objectGuid))
            {
                String protocol;
                if (operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.PROTOCOL, out protocol))
                {
                    String fetchType = String.Empty;
                    // The fetch type is optional. It only matters through the string comparison in
                    // the gateway call below.
                    operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.FETCH_TYPE, out fetchType);
                    //we want to fetch basic info only. ip + mask + gateway + port
                    List<ConfigurationParameterBase> configsToFetch = new List<ConfigurationParameterBase>();
                    // The same four parameters, IP, mask, gateway and communication port, are
                    // always requested, whatever else the client sends.
                    configsToFetch.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IP));
                    configsToFetch.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MASK));
                    configsToFetch.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GATEWAY));
                    configsToFetch.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMMUNICATION_PORT));



                    string password = "<gateway-password>";
                    string username = "user0";
                    ProtocolMapping mapping;

                    _manager.BuildPQZProtocolMapping(out mapping);
                    //Get username and password
                    operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.GATEWAY_PASSWORD, out password);
                    // Unlike the set operation, credentials here are passed exactly as received,
                    // with no decryption step.
                    operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.GATEWAY_USERNAME, out username);

                    // A partial fetch is requested only when the fetch type exactly equals the
                    // name of PartialInstantConfigurationFetch. An empty or missing fetch type
                    // gives false, meaning a full fetch.
                    FENROBEXRecordBase result = PQZGateway.GetConfigurations(protocol, configsToFetch ,username , password , mapping, fetchType == FetchTypeEnum.PartialInstantConfigurationFetch.ToString());
                    if (result is ErrorRecord)
                    {
                        rc_record = result;
                    }
                    else
                    {
                        InstantConfigurationRecord configRecord = result as InstantConfigurationRecord;
                        // Per-parameter statuses are not checked here. The configuration is
                        // returned with a null guid and CFG_REQUEST.
                        rc_record = new OperationResponseRecord(null, OperationType.CFG_REQUEST, configRecord.Configuration);
                    }
                }
            }
            else
            {
                // The request is forwarded as CFG_REQUEST with the caller's container unchanged,
                // including its credentials.
                rc_record = this.SendOperationRequestToRemoteServer(OperationType.CFG_REQUEST, operationConfiguration, objectGuid);
            }

            return rc_record;
        }


        /// <summary>
        /// Get All user defined task indication.
        /// </summary>
        /// <param name="operationConfiguration">The task guids to get the compliance for.</param>
        /// <param name="operationType">The type of operation sent by the client.</param>
        /// <param name="sessionID">The session (user+local machine key) which GUID by generated in initialization.</param>
        /// <param name="objectGuid">The operation target object guid.</param>
        /// <returns>Return response record that contain operation error/response parameters.</returns>
        private FENROBEXRecordBase GetTaskCompliances(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase rc_record = null;

            if (IsRunningServer(objectGuid))
            {
                try
                {
                    String strTaskGuids;
                    // The task guids arrive as one string joined with the ListValuesContainer
                    // separator, not as a list value.
                    if (operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.TaskGuid, out strTaskGuids))
                    {
                        List<Guid> taskGuids = new List<Guid>();
                        foreach (String strTaskGuid in strTaskGuids.Split(ListValuesContainer<String>.SEPERATOR))
                        {
                            Guid tg;
                            // Entries that do not parse as a guid are skipped silently. For
                            // example, two entries of which one is malformed produce a list of one
                            // guid.
                            if (Guid.TryParse(strTaskGuid, out tg))
                            {
                                taskGuids.Add(tg);
                            }
                        }

                        // The task manager resolves the parsed guids to their compliance text. The
                        // result is keyed by task guid.
                        Dictionary<Guid, String> guidCompliancePairs = FENROBEXTaskManager.Instance.GetTasksAndCompliance(taskGuids);

                        ListValuesContainer<string> lvc = new ListValuesContainer<string>();

                        foreach (KeyValuePair<Guid, String> pair in guidCompliancePairs)
                        {
                            // Each pair is encoded into one string by TaskIDAndComplianceTostring,
                            // with compliance passed first and the guid second.
                            lvc.Add(ConfigurationParametersUtils.TaskIDAndComplianceTostring(pair.Value, pair.Key));
                        }

                        ConfigurationParameterAndValueContainer compliancesContainer = new ConfigurationParameterAndValueContainer();
                        // All pairs travel as a single TASK_GUIDS_COMPLIANCE list. If no task
                        // matched, that list is empty and the status is still OK.
                        compliancesContainer.AddParamWithValue(StandardConfigurationEnum.TASK_GUIDS_COMPLIANCE, lvc);
                        rc_record = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, compliancesContainer);
                    }
                    else
                    {
                        // A request without the TaskGuid parameter is answered with InvalidParams
                        // and no container.
                        rc_record = new OperationResponseRecord(objectGuid, operationType, PQZStatus.PQZERR_Operation_InvalidParams);
                    }
                }
                catch (ErrorException ex)
                {
                    rc_record = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    rc_record = new OperationResponseRecord(objectGuid, operationType, PQZStatus.PQZERR_General);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                rc_record = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return rc_record;
        }

        /// <summary>
        /// Initializes the NOP operation
        /// </summary>
        /// <param name="operationConfiguration">Component Attributes</param>
        /// <param name="operationType">The type of operation</param>
        /// <param name="objectGuid">The component Guid</param>
        /// <returns>Return operation response/error record</returns>
        private FENROBEXRecordBase NopOperation(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase rec = null;

            if (IsRunningServer(objectGuid))
            {
                try
                {
                    ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
                    // The local answer is always OK with an empty container. The incoming
                    // configuration is ignored.
                    rec = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, container);
                }
                catch (ErrorException ex)
                {
                    rec = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    rec = new OperationResponseRecord(objectGuid, operationType, PQZStatus.PQZERR_General);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // A no-op aimed at another server is not forwarded; it is rejected as an invalid
                // target.
                rec = new ErrorRecord(objectGuid, PQZStatus.PQZERR_Operation_InvalidTarget);
            }

            return rec;
        }


        /// <summary>
        /// Get the MapIcon dictionary according to unit type
        /// </summary>
        /// <param name="operationConfiguration">Unit Type attribute</param>
        /// <param name="operationType">Operation type</param>
        /// <param name="serverGuid">requested server guid</param>
        /// <returns></returns>
        private FENROBEXRecordBase GetMapIconPerUnitType(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? serverGuid)
        {
            FENROBEXRecordBase rec = null;
            if (IsRunningServer(serverGuid))
            {
                try
                {
                    // The unit type is read with GetConfigurationValue rather than the Try form,
                    // so any failure there is handled by the catches below.
                    String unitType = operationConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.STD_UNIT_TYPE);

                    List<byte> iconBinaryContainer = FENROBEXConfigurationManager.Instance.GetMapIconByUnitType(unitType);
                    ListValuesContainer<byte> iconBinaryContainerForSend = new ListValuesContainer<byte>();
                    // A null icon from the configuration manager becomes an empty list, so the
                    // response is still OK with an empty blob.
                    if (iconBinaryContainer != null)
                    {
                        iconBinaryContainerForSend.AddRange(iconBinaryContainer);
                    }

                    var configContainer = new ConfigurationParameterAndValueContainer();

                    ConfigurationParameterBase cpb = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UNIT_TYPE_MAP_ICON_BLOB);
                    // The bytes are wrapped as a VINT1-typed value with OK status under
                    // UNIT_TYPE_MAP_ICON_BLOB. This is the only entry in the container.
                    configContainer.Add(new ConfigurationParameterAndValue(cpb, new FENROBEXValue<ListValuesContainer<byte>>(iconBinaryContainerForSend, FENROBEXType.VINT1), PQZStatus.OK));

                    rec = new OperationResponseRecord(serverGuid, operationType, PQZStatus.OK, configContainer);
                }
                catch (ErrorException ex)
                {
                    rec = new OperationResponseRecord(serverGuid, operationType, ex.ErrorStatus);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    rec = new OperationResponseRecord(serverGuid, operationType, PQZStatus.PQZERR_General);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }

            }
            else
            {
                // The icon is served only by the running server; other targets are rejected as
                // invalid, not forwarded.
                rec = new ErrorRecord(serverGuid, PQZStatus.PQZERR_Operation_InvalidTarget);
            }

            return rec;
        }

        /// <summary>
        /// Scan network for PQZ manageable devices.
        /// </summary>
        /// <param name="operationConfiguration">Target node network configurations, including node type. Note: valid IP address can complete missing octets</param>
        /// <param name="operationType">The type of operation sent by the client.</param>
        /// <param name="objectGuid">Requested server Guid</param>
        /// <returns>Return operation response/error record</returns>
        private FENROBEXRecordBase ScanNetworkForDevices(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase rec = null;

            if (IsRunningServer(objectGuid))
            {
                try
                {

                    // The container starts empty and receives at most one entry, the scan result.
                    ConfigurationParameterAndValueContainer lastToken = new ConfigurationParameterAndValueContainer();
                    String unitType = operationConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.STD_UNIT_TYPE);
                    // The scan is filtered by the requested unit type and returns a single
                    // parameter-and-value holding what was found.
                    ConfigurationParameterAndValue newTokens = SolsaVelsManager.Instance.ScanNetworkForDevices(unitType);

                    if (newTokens != null)
                    {
                        lastToken.Add(newTokens);
                        // Every local answer uses NET_SCAN_RESPONSE rather than the incoming
                        // operation type.
                        rec = new OperationResponseRecord(objectGuid, OperationType.NET_SCAN_RESPONSE, PQZStatus.OK, lastToken);
                    }
                    else
                    {
                        // A null scan result is reported as
                        // PQZERR_Operation_NoConfigurationProvided, with no container.
                        rec = new OperationResponseRecord(objectGuid, OperationType.NET_SCAN_RESPONSE, PQZStatus.PQZERR_Operation_NoConfigurationProvided);
                    }
                }
                catch (ErrorException ex)
                {
                    // As in ParseComtrade, failures here are mapped to statuses without writing to
                    // the message log.
                    rec = new OperationResponseRecord(objectGuid, OperationType.NET_SCAN_RESPONSE, ex.ErrorStatus);
                }
                catch (Exception)
                {
                    rec = new OperationResponseRecord(objectGuid, OperationType.NET_SCAN_RESPONSE, PQZStatus.PQZERR_General);
                }
            }
            else
            {
                // Unlike the local answers, the forward uses the incoming operationType and the
                // original configuration.
                rec = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return rec;
        }


       #endregion Private Methods
    #endregion Class Methods
    }
}
