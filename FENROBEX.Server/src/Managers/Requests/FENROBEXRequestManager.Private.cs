/*
 * Handles server-side operation requests for components, virtual-component membership, device
 * names, configuration details, task groups and tasks. Most handlers first call IsRunningServer
 * with the target object GUID. When it is true they act locally through singleton managers such as
 * SolsaVelsManager, FENROBEXSecurityManager and FENROBEXTaskManager; otherwise they forward the
 * same configuration container to SendOperationRequestToRemoteServer and return its record
 * unchanged. Local failures are turned into records rather than rethrown: an ErrorException
 * becomes an OperationResponseRecord carrying its ErrorStatus, any other exception becomes
 * ErrorOccuredUnknow, and both are written to the message log as errors. GetTasksByGroup never
 * forwards, and GetConfigurationDetails always works locally without catching exceptions.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.AddOn.HostView;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Server.Components;
using FENROBEX.Server.Components.VirtualComponent;
using FENROBEX.Server.EmbededGateway;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Tasks;
using FENROBEX.Security;
using FENROBEX.CommonTask;

using TelroLor;
using FENROBEX.PQZxml;
using FENROBEX.PQZIP;
using FENROBEX.FTP;
using FENROBEX.G4.Json;
namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class FENROBEXRequestManager
    {
        #region COMPONENT
        /// <summary>
        /// Deletes one component named by the STD_GUID parameter, which may differ from objectGuid;
        /// objectGuid only selects where the request runs and is echoed in the response. The
        /// security manager is asked first, and the component is removed only when that check
        /// returns OK.
        /// </summary>
        private FENROBEXRecordBase DeleteComponent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase response = null;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    var selectedComponentGuid = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_GUID);

                    bool deleteFromConfiguration;
                    // STD_DELETE_FROM_CONFIG is optional; when present its value is passed
                    // unchanged as the second argument of SolsaVelsManager.DeleteComponent.
                    if (!operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.STD_DELETE_FROM_CONFIG, out deleteFromConfiguration))
                    {
                        deleteFromConfiguration = true; //By default delete from configutation
                    }

                    // The Guid constructor throws FormatException for a malformed string such as
                    // "abc" and ArgumentNullException for null; neither is an ErrorException, so
                    // both end in the general catch and produce ErrorOccuredUnknow.
                    var selectedComponentGuidAsGuid = new Guid(selectedComponentGuid);

                    var deleteStatus =
                        FENROBEXSecurityManager.Instance.CanDeleteComponent(sessionID, selectedComponentGuidAsGuid);

                    // A refused permission is returned directly as the response status without
                    // throwing, so a denial is not written to the message log.
                    if (deleteStatus != PQZStatus.OK)
                    {
                        // Success and denial records use the fixed OT_DeleteComponent, while the
                        // catch blocks below echo the operationType argument.
                        return new OperationResponseRecord(objectGuid, OperationType.OT_DeleteComponent,
                            deleteStatus);
                    }
                    SolsaVelsManager.Instance.DeleteComponent(selectedComponentGuidAsGuid, deleteFromConfiguration, true, sessionID);
                    response = new OperationResponseRecord(objectGuid, OperationType.OT_DeleteComponent,
                        PQZStatus.OK);
                }
                catch (ErrorException ex)
                {
                    // The status carried by the ErrorException becomes the response status, so the
                    // caller sees the specific failure instead of a generic one.
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorOccuredUnknow);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // On a remote server the request is forwarded with the original operationType, and
                // the remote record, success or error, is what this method returns.
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);

                OperationResponseRecord operationResponse = response as OperationResponseRecord;
                if (operationResponse != null && operationResponse.Status == PQZStatus.OK)
                {
                    var selectedComponentGuid =
                        operationConfiguration.GetConfigurationValue<string>(
                            StandardConfigurationMapping.Instance[StandardConfigurationEnum.STD_GUID]);
                    var selectedComponentGuidAsGuid = new Guid(selectedComponentGuid);
                }
            }
            return response;
        }

        /// <summary>
        /// Removes every local component for the session; nothing is read from the configuration,
        /// which is used only when the request is forwarded to another server.
        /// </summary>
        private FENROBEXRecordBase RemoveAllComponents(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase response = null;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    // The session ID is handed to SolsaVelsManager unchanged; unlike
                    // DeleteComponent, no security check is made here before the call.
                    SolsaVelsManager.Instance.DeleteAllLocalComponents(sessionID);
                    response = new OperationResponseRecord(objectGuid, OperationType.OT_RemoveAllComponents,
                        PQZStatus.OK);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorOccuredUnknow);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }


        /// <summary>
        /// Detaches a child component, named by STD_GUID, from the virtual component identified by
        /// objectGuid. Both STD_GUID and STD_OPERATION_START_TIME must be present, and the start
        /// time is passed to RemoveComp so the removal is tied to that moment.
        /// </summary>
        private FENROBEXRecordBase DeleteComponentFromVirtualComp(ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase response = null;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    SolsaVel component;
                    // If objectGuid is null, reading .Value throws InvalidOperationException,
                    // which the general catch turns into ErrorOccuredUnknow.
                    if (!SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, false, true, out component))
                        throw new ErrorException(PQZStatus.Stat_ComponentNotFoundByGUID,
                            objectGuid.Value.ToString());
                    // A component that exists but is not a FENROBEXVirtualComponent reports the
                    // same Stat_ComponentNotFoundByGUID status as a missing one, so callers cannot
                    // tell the two cases apart.
                    var virtualComp = component as FENROBEXVirtualComponent;
                    if (virtualComp == null)
                        throw new ErrorException(PQZStatus.Stat_ComponentNotFoundByGUID,
                            objectGuid.Value.ToString());
                    string compGuidStr;
                    if (!operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_GUID,
                        out compGuidStr))
                        throw new ErrorException(PQZStatus.ErrorOccuredInSatandardConfiguration,
                            StandardConfigurationEnum.STD_GUID.ToString());
                    // A missing start time is an error, but a present value of zero is accepted
                    // and replaced with the current tick count below.
                    long operationStart;
                    if (
                        !operationConfiguration.TryGetConfigurationValue<long>(StandardConfigurationEnum.STD_OPERATION_START_TIME,
                            out operationStart))
                        throw new ErrorException(PQZStatus.ErrorOccuredInSatandardConfiguration,
                            StandardConfigurationEnum.STD_OPERATION_START_TIME.ToString());
                    // For example, a request sent with start time 0 is treated as starting now,
                    // using PQZDateTime.NowTelroLor.TicksTelroLor at the moment this line runs.
                    if (operationStart == 0)
                        operationStart = PQZDateTime.NowTelroLor.TicksTelroLor;
                    Guid guid;
                    // TryParse is used rather than the Guid constructor, so a malformed child GUID
                    // reports ErrorOccuredInSatandardConfiguration with the parameter name instead
                    // of the generic unknown error.
                    if (!Guid.TryParse(compGuidStr, out guid))
                        throw new ErrorException(PQZStatus.ErrorOccuredInSatandardConfiguration,
                            StandardConfigurationEnum.STD_GUID.ToString());
                    SolsaVel childComp;
                    // The child is looked up with the same flag arguments as the parent; a child
                    // that cannot be found raises Stat_ComponentNotFoundByGUID with the child's
                    // GUID as detail.
                    if (SolsaVelsManager.Instance.TryGetComponent(guid, false, true, out childComp))
                    {
                        virtualComp.RemoveComp(childComp, operationStart);
                        response = new OperationResponseRecord(objectGuid, OperationType.OT_DeleteComponentFromVirtual,
                            PQZStatus.OK);
                    }
                    else
                    {
                        throw new ErrorException(PQZStatus.Stat_ComponentNotFoundByGUID, guid.ToString());
                    }
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorOccuredUnknow);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // Forwarding uses the fixed OT_DeleteComponentFromVirtual rather than the
                // operationType argument.
                response = SendOperationRequestToRemoteServer(OperationType.OT_DeleteComponentFromVirtual, operationConfiguration, objectGuid);
            }
            return response;
        }

        /// <summary>
        /// Attaches a child component, named by STD_GUID, to the virtual component identified by
        /// objectGuid. It follows the same lookup and validation steps as
        /// DeleteComponentFromVirtualComp but needs no start time.
        /// </summary>
        private FENROBEXRecordBase AddComponentToVirtualComp(ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase response = null;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    SolsaVel component;
                    if (!SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, false, true, out component))
                        throw new ErrorException(PQZStatus.Stat_ComponentNotFoundByGUID,
                            objectGuid.Value.ToString());
                    // A non-virtual component found under objectGuid is reported as not found,
                    // matching the missing-component case.
                    var virtualComp = component as FENROBEXVirtualComponent;
                    if (virtualComp == null)
                        throw new ErrorException(PQZStatus.Stat_ComponentNotFoundByGUID,
                            objectGuid.Value.ToString());
                    string compGuidStr;
                    if (!operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_GUID,
                        out compGuidStr))
                        throw new ErrorException(PQZStatus.ErrorOccuredInSatandardConfiguration,
                            StandardConfigurationEnum.STD_GUID.ToString());
                    Guid guid;
                    if (!Guid.TryParse(compGuidStr, out guid))
                        throw new ErrorException(PQZStatus.ErrorOccuredInSatandardConfiguration,
                            StandardConfigurationEnum.STD_GUID.ToString());
                    SolsaVel childComp;
                    if (SolsaVelsManager.Instance.TryGetComponent(guid, false, true, out childComp))
                    {
                        // The child is only added after both the parent and the child lookups have
                        // succeeded and the child GUID has parsed.
                        virtualComp.AddComponent(childComp);
                        response = new OperationResponseRecord(objectGuid, OperationType.OT_AddComponentToVirtual,
                            PQZStatus.OK);
                    }
                    else
                    {
                        throw new ErrorException(PQZStatus.Stat_ComponentNotFoundByGUID, guid.ToString());
                    }
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorOccuredUnknow);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // Forwarding uses the fixed OT_AddComponentToVirtual rather than the operationType
                // argument.
                response = SendOperationRequestToRemoteServer(OperationType.OT_AddComponentToVirtual, operationConfiguration, objectGuid);
            }
            return response;
        }

        /// <summary>
        /// Reads the device address from STD_APPLIED_DEVICE_IP and awaits
        /// G4JsonUtils.GetCodeNoConnection with the fixed argument "35". The returned string is
        /// sent back as STD_NAME in a one-entry configuration container.
        /// </summary>
        private async Task<FENROBEXRecordBase> GetG4DeviceName(ConfigurationParameterAndValueContainer operationConfiguration,OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(objectGuid))
            {
                string deviceIP;
                try
                {
                    // A missing address is raised as an ErrorException, so it returns
                    // ErrorOccuredInSatandardConfiguration and is logged.
                    if (!operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_APPLIED_DEVICE_IP, out deviceIP))
                    {
                        throw new ErrorException(PQZStatus.ErrorOccuredInSatandardConfiguration,"STD_DEVICE_IP");
                    }
                    string appliedSiteName = await G4JsonUtils.GetCodeNoConnection(deviceIP, "35");

                    ConfigurationParameterAndValueContainer returnedOperationConfigurations = new ConfigurationParameterAndValueContainer();
                    returnedOperationConfigurations.AddParamWithValue(StandardConfigurationEnum.STD_NAME, appliedSiteName);
                    // This overload takes only the result container, so no status argument is
                    // passed here.
                    response = new OperationResponseRecord(objectGuid, operationType, returnedOperationConfigurations);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorOccuredUnknow);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // The remote call is synchronous; only the local branch awaits anything.
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }
        /// <summary>
        /// Asks the device at STD_APPLIED_DEVICE_IP for its identify response and returns the site
        /// name as STD_NAME. There is no await in the body, so the returned Task has already
        /// completed when the method returns.
        /// </summary>
        private async Task<FENROBEXRecordBase> GetG5DeviceName(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase response;

            if (IsRunningServer(objectGuid))
            {
                string deviceIP;
                try
                {
                    if (!operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_APPLIED_DEVICE_IP, out deviceIP))
                    {
                        throw new ErrorException(PQZStatus.ErrorOccuredInSatandardConfiguration,
                            "STD_DEVICE_IP");
                    }

                    // The first request passes false; only when it yields null or empty is it
                    // repeated once with true.
                    string reponse = PQZGateway.GetIdentifyResponse(deviceIP, false);
                    if (string.IsNullOrEmpty(reponse))
                    {
                        reponse = PQZGateway.GetIdentifyResponse(deviceIP, true);
                    }
                    // Both attempts empty means the device did not answer, which becomes an
                    // ErrorRecord with DeviceUnreachable rather than an OperationResponseRecord.
                    if (!string.IsNullOrEmpty(reponse))
                    {
                        IdentifyDeviceResponse identifyResponse = PQZxmlReader.ReadDeviceIdentifyResponseXML(reponse);
                        // A response that parses to null or has no site name is reported as
                        // ErrorOccuredInSatandardConfiguration.
                        if (identifyResponse != null && !String.IsNullOrEmpty(identifyResponse.SiteName))
                        {
                            ConfigurationParameterAndValueContainer returnedOperationConfigurations = new ConfigurationParameterAndValueContainer();
                            returnedOperationConfigurations.AddParamWithValue(StandardConfigurationEnum.STD_NAME, identifyResponse.SiteName);
                            response = new OperationResponseRecord(objectGuid, operationType, returnedOperationConfigurations);
                        }
                        else
                        {
                            // These ErrorRecords pass null as the object GUID, unlike the catch
                            // blocks, which echo objectGuid.
                            response = new ErrorRecord(null, PQZStatus.ErrorOccuredInSatandardConfiguration);
                        }
                    }
                    else
                    {
                        response = new ErrorRecord(null, PQZStatus.DeviceUnreachable);
                    }
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorOccuredUnknow);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }
        #endregion COMPONENT

        #region CONFIGURATION
        /// <summary>
        /// Builds a container with one entry per input parameter, in the order
        /// GetAllConfigurationsParameter returns them. Each entry holds the configuration manager's
        /// detailed description paired with a NoValue of its ParameterType, so the response
        /// describes the parameters without carrying values. There is no try/catch, so any
        /// exception reaches the caller.
        /// </summary>
        private FENROBEXRecordBase GetConfigurationDetails(ConfigurationParameterAndValueContainer configurations)
        {
            ConfigurationParameterAndValueContainer returnedConfigurations = new ConfigurationParameterAndValueContainer();

            foreach (ConfigurationParameterBase configurationsType in configurations.GetAllConfigurationsParameter())
            {
                // The as cast gives null for any parameter that is not a CustomConfiguration, and
                // that null is what is passed to GetConfigurationWithDetails.
                var selectedConfigurationType = configurationsType as CustomConfiguration;
                var foundConfigurationDetails = FENROBEXConfigurationManager.Instance.GetConfigurationWithDetails(selectedConfigurationType);
                returnedConfigurations.Add(foundConfigurationDetails, new NoValue(foundConfigurationDetails.ParameterType));
            }

            // The response carries no object GUID and always uses OT_GetConfigurationDetails.
            return new OperationResponseRecord(null, OperationType.OT_GetConfigurationDetails, returnedConfigurations);
        }
        #endregion CONFIGURATION

        #region Sequence

        /// <summary>
        /// Returns the task names of the group named in WV_STD_GROUPNAME as a string list under
        /// WV_STD_GROUP_TASKS. It takes no session ID and is never forwarded.
        /// </summary>
        private FENROBEXRecordBase GetTasksByGroup(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase response;

            if (IsRunningServer(objectGuid))
            {
                try
                {
                    string groupName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.WV_STD_GROUPNAME);

                    ConfigurationParameterAndValueContainer resultContainer = new ConfigurationParameterAndValueContainer();
                    // The list from FENROBEXAddOnManager is wrapped in a ListValuesContainer and
                    // tagged VSTRING so that it fits a single configuration value.
                    var tasksNameValue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(FENROBEXAddOnManager.Instance.GetTasksByGroup(groupName)),FENROBEXType.VSTRING);
                    ConfigurationParameterAndValue resultParam = new ConfigurationParameterAndValue(StandardConfigurationEnum.WV_STD_GROUP_TASKS, tasksNameValue);
                    resultContainer.Add(resultParam);
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, resultContainer);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorOccuredUnknow);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // A request aimed at another server gets Info_Invalid instead of being forwarded
                // as the other handlers do.
                response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Info_Invalid);
            }

            return response;
        }
        #endregion

        #region Task
        /// <summary>
        /// Creates a task from the given configuration on behalf of the session's user and returns
        /// the new task ID under STD_TASK_ID. The session ID and the object GUID are taken in the
        /// opposite order from the other handlers.
        /// </summary>
        private FENROBEXRecordBase AddTask(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    // This adds STD_SESSION_ID to the caller's own container, so the container
                    // carries it after the call returns; the remote branch forwards the container
                    // without it.
                    operationConfiguration.AddParamWithValue(StandardConfigurationEnum.STD_SESSION_ID, sessionID.ToString());
                    // The user name is looked up from the session and passed to the task manager
                    // together with the configuration.
                    string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                    // The task manager reports its result as a tuple instead of throwing: Item1 is
                    // the task ID and Item2 is the status.
                    Tuple<Guid, PQZStatus> taskResult = FENROBEXTaskManager.Instance.AddTask(operationConfiguration, userName);
                    var taskID = taskResult.Item1;
                    var taskStatus = taskResult.Item2;
                    ConfigurationParameterAndValueContainer resultContainer = new ConfigurationParameterAndValueContainer();
                    resultContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_ID, taskID.ToString());

                    // A non-OK status becomes an ErrorRecord with that status, and the container
                    // holding the task ID is not returned.
                    if (taskStatus != PQZStatus.OK)
                    {
                        response = new ErrorRecord(objectGuid, taskStatus);
                    }
                    else
                    {
                        response = new OperationResponseRecord(objectGuid, operationType, taskStatus, resultContainer);
                    }
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorOccuredUnknow);

                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }

        /// <summary>
        /// Passes the configuration straight to FENROBEXTaskManager.UpdateTask and returns whatever
        /// status it reports, including a non-OK one, with a null result container; no session ID
        /// is added.
        /// </summary>
        private FENROBEXRecordBase UpdateTask(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase response;

            if (IsRunningServer(objectGuid))
            {
                try
                {
                    var taskStatus = FENROBEXTaskManager.Instance.UpdateTask(operationConfiguration);
                    // A failed update that returns a status, rather than throwing, still produces
                    // an OperationResponseRecord and is not written to the message log.
                    response = new OperationResponseRecord(objectGuid, operationType, taskStatus, null);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorOccuredUnknow);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }
        #endregion
    }
}
