/*
 * Handles admin requests that add, edit, delete and read event definitions, and requests that read
 * a feeder's topology, network nominal value and nominal current. Each method either does the work
 * on this server or passes the same operation type and parameters to
 * SendOperationRequestToRemoteServer. The event-definition methods first require a session opened
 * by an admin, call FENROBEXEventDetectionManager, and raise a success SystemEvent for the changes
 * that modify definitions. The feeder methods resolve a local component through SolsaVelsManager,
 * query it over a time window built from EndTime (and StartTime for the network nominal), and pack
 * one typed value into a ConfigurationParameterAndValueContainer. Exceptions become
 * OperationResponseRecord error statuses and are written to the message log.
 */
using System;
using System.Diagnostics;
using System.Linq;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Service;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Exceptions;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ConfigurationValues;
using TelroLor;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.Managers.Events;

namespace FENROBEX.Server.Managers.Requests
{
    /// <summary>
    /// Class that admin requests to server like login connect and others
    /// </summary>
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        /// <summary>
        /// add event configurations from file current machine
        /// </summary>
        /// <param name="operationConfiguration">add event configurations data</param>
        /// <param name="operationType">operation type</param>
        /// <param name="sessionID">Retrieved from start sesstion</param>
        /// <param name="objectGuid">component guid</param>
        /// <returns>BaseOperationResponseRecord container object, if ok container operation parameters</returns>
        private FENROBEXRecordBase AddEventConfigurationsFromFile(
    ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType,
    Guid sessionID, Guid? objectGuid)
        {
            // Starts as null and gets a value on every path below: local success, either catch
            // block, or the remote call.
            FENROBEXRecordBase baseOperationResponse = null;
            // Non-admin sessions are rejected with NoAdminAccess before any parameter is read or
            // any request is forwarded, so remote servers never see them.
            if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
            {
                return new ErrorRecord(objectGuid, PQZStatus.NoAdminAccess);
            }
            // True means this server handles objectGuid itself; otherwise the whole request, with
            // its original parameters, goes to a remote server in the else branch.
            if (IsRunningServer(objectGuid))
            {
                // The user name is looked up outside the try, so an exception thrown here is not
                // turned into an error response by the catch blocks below.
                var userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                try
                {
                    // Both values come from the caller's container: the XML file name to load and
                    // the category name that is passed on with it.
                    var xmlFileName = operationConfiguration.GetConfigurationValue<string>(
                        StandardConfigurationEnum.AddEventConfigurationFileName);
                    var categoryNamePopUpMessage = operationConfiguration.GetConfigurationValue<string>(
                        StandardConfigurationEnum.AddEventConfigurationCategoryNameOfMessagePopUp);

                    // The detection manager does the actual loading and receives the session's
                    // user name; any failure it throws is handled by the catch blocks below.
                    FENROBEXEventDetectionManager.Instance.AddEventConfigurationFromFile(xmlFileName,
                        categoryNamePopUpMessage, userName);
                    // A success response carries no payload (null data); the status is whatever
                    // this constructor sets.
                    baseOperationResponse = new OperationResponseRecord(objectGuid, operationType, null);
                    // The system event is raised only when the new response reports OK, and only
                    // if nothing above it threw, so failed loads leave no success event.
                    if (baseOperationResponse is OperationResponseRecord operationResponse &&
                        operationResponse.Status == PQZStatus.OK)
                    {
                        // Records the file name in the event text, stamped with this server's guid
                        // and the current UTC time, with status Success.
                        var eventRecord = new SystemEvent(
                            FENROBEXGlobalConfigurations.Instance.ServerGuid,
                            EventClass.AddEventConfigurationFromFile,
                            PQZDateTime.UtcNowTelroLor,
                            30,
                            $"Add/edit event definition from file {xmlFileName}",
                            "admin", "", ""
                            , EventStatusEnum.Success);
                        // Raised after the definitions are already applied, so an exception here
                        // makes the caller get an error even though the load itself succeeded.
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventRecord);
                    }
                }
                catch (ErrorException hex)
                {
                    // ErrorException carries its own status, which is passed to the caller
                    // unchanged. This catch must stay before the general Exception catch, because
                    // C# rejects a derived-type catch placed after its base type.
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, hex.ErrorStatus, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " + hex +
                        ". Error Status : " +
                        hex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    // Any other exception is reported only as GenericError; the exception text
                    // goes to the log and not to the caller.
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, PQZStatus.GenericError, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " +
                        ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // Forwarded unchanged. Local state is not touched and no system event is raised
                // here; the remote side handles that.
                baseOperationResponse = this.SendOperationRequestToRemoteServer(operationType,
                    operationConfiguration, objectGuid);
            }

            return baseOperationResponse;
        }

        /// <summary>
        /// Edit event and its configurations
        /// </summary>
        /// <param name="operationConfiguration">data</param>
        /// <param name="operationType">operation type</param>
        /// <param name="sessionID">Retrieved from stat</param>
        /// <param name="objectGuid">component guid</param>
        /// <returns>response</returns>
        private FENROBEXRecordBase EditEvent(ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            // Same admin gate as AddEventConfigurationsFromFile, here checked before the response
            // variable is declared; the behavior is the same.
            if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
            {
                return new ErrorRecord(objectGuid, PQZStatus.NoAdminAccess);
            }

            FENROBEXRecordBase baseOperationResponse = null;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    // The target event is identified by the UInt32 EventID parameter from the same
                    // container that holds the new settings.
                    var eventIDToChangeConfigurations =
                        operationConfiguration.GetConfigurationValue<UInt32>(StandardConfigurationEnum.EventID);
                    // The whole container, EventID included, is handed to the detection manager,
                    // which picks out the settings it applies.
                    FENROBEXEventDetectionManager.Instance.EditEvent(eventIDToChangeConfigurations, operationConfiguration);
                    baseOperationResponse = new OperationResponseRecord(objectGuid, operationType, null);
                    if (baseOperationResponse is OperationResponseRecord operationResponse &&
                        operationResponse.Status == PQZStatus.OK)
                    {
                        // The event text records the edited ID, so the log shows which definition
                        // changed, for example "Edited event definition: ID 7".
                        var eventRecord = new SystemEvent(
                            FENROBEXGlobalConfigurations.Instance.ServerGuid,
                            EventClass.EditEvent,
                            PQZDateTime.UtcNowTelroLor,
                            30,
                            $"Edited event definition: ID {eventIDToChangeConfigurations}",
                            "admin", "", ""
                            , EventStatusEnum.Success);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventRecord);
                    }
                }
                catch (ErrorException hex)
                {
                    // Passes on the detection manager's status, for example when the EventID is
                    // not known to it.
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, hex.ErrorStatus, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " + hex +
                        ". Error Status : " +
                        hex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    // Unexpected failures collapse to GenericError so the caller always gets an
                    // OperationResponseRecord.
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, PQZStatus.GenericError, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " +
                        ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // Non-local targets are forwarded with the same operation type, so the remote
                // server runs its own EditEvent path.
                baseOperationResponse = this.SendOperationRequestToRemoteServer(operationType,
                    operationConfiguration, objectGuid);
            }

            return baseOperationResponse;
        }

        /// <summary>
        /// Delete event and its configurations
        /// </summary>
        /// <param name="operationConfiguration">data</param>
        /// <param name="operationType">operation type</param>
        /// <param name="sessionID">Retrieved from stat</param>
        /// <param name="objectGuid">component guid</param>
        /// <returns>response</returns>
        private FENROBEXRecordBase DeleteEvent(ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            // Deletion is admin-only; the check comes before the EventID is read.
            if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
            {
                return new ErrorRecord(objectGuid, PQZStatus.NoAdminAccess);
            }

            FENROBEXRecordBase baseOperationResponse = null;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    // Only EventID is needed here; other entries in the container are ignored by
                    // this method.
                    var eventIDToDelete =
                        operationConfiguration.GetConfigurationValue<UInt32>(StandardConfigurationEnum.EventID);
                    // A failure to delete (for example an unknown ID) is expected to come back as
                    // an exception, which the catch blocks turn into a status.
                    FENROBEXEventDetectionManager.Instance.DeleteEvent(eventIDToDelete);
                    baseOperationResponse = new OperationResponseRecord(objectGuid, operationType, null);
                    if (baseOperationResponse is OperationResponseRecord operationResponse &&
                        operationResponse.Status == PQZStatus.OK)
                    {
                        // Logged as a DeleteEvent system event with the removed ID in its text,
                        // stamped with the current UTC time.
                        var eventRecord = new SystemEvent(
                            FENROBEXGlobalConfigurations.Instance.ServerGuid,
                            EventClass.DeleteEvent,
                            PQZDateTime.UtcNowTelroLor,
                            30,
                            $"Deleted event definition: ID {eventIDToDelete}",
                            "admin", "", ""
                            , EventStatusEnum.Success);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(eventRecord);
                    }
                }
                catch (ErrorException hex)
                {
                    // A status raised by the detection manager reaches the caller as is, and the
                    // error is also written to the message log.
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, hex.ErrorStatus, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " + hex +
                        ". Error Status : " +
                        hex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    // Non-ErrorException failures become GenericError, and the exception text is
                    // logged.
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, PQZStatus.GenericError, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " +
                        ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // Deletes aimed at another server are passed there without being tried locally.
                baseOperationResponse = this.SendOperationRequestToRemoteServer(operationType,
                    operationConfiguration, objectGuid);
            }

            return baseOperationResponse;
        }
        /// <summary>
        /// Get a event configurations
        /// </summary>
        /// <param name="operationConfiguration">Empty configurations</param>
        /// <param name="operationType">operation type</param>
        /// <param name="sessionID">Retrieved from stat</param>
        /// <param name="objectGuid">component guid</param>
        /// <returns>BaseOperationResponseRecord container object, if ok container operation parameters</returns>
        private FENROBEXRecordBase GetEventConfigurations(ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            // Reading definitions is also admin-only, even though nothing is changed.
            if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
            {
                return new ErrorRecord(objectGuid, PQZStatus.NoAdminAccess);
            }

            FENROBEXRecordBase baseOperationResponse = null;
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    // Despite its name, this variable holds the EventID parameter and is used as
                    // the lookup key for one event's configurations.
                    var configurationCategoryValue =
                        operationConfiguration.GetConfigurationValue<UInt32>(StandardConfigurationEnum.EventID);
                    // Whatever the detection manager returns becomes the response payload
                    // directly.
                    var result =
                        FENROBEXEventDetectionManager.Instance.GetEventConfigurations(configurationCategoryValue);
                    // Read operations raise no system event; only add, edit and delete do.
                    baseOperationResponse = new OperationResponseRecord(objectGuid, operationType, result);
                }
                catch (ErrorException hex)
                {
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, hex.ErrorStatus, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " + hex +
                        ". Error Status : " +
                        hex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, PQZStatus.GenericError, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " +
                        ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // Forwarded like the others when the target component is not handled locally.
                baseOperationResponse = this.SendOperationRequestToRemoteServer(operationType,
                    operationConfiguration, objectGuid);
            }

            return baseOperationResponse;
        }

        /// <summary>
        /// Get topology of feeder, most common topology in a range
        /// </summary>
        /// <param name="operationConfiguration">operation parameters</param>
        /// <param name="operationType">operation type</param>
        /// <param name="sessionID">Retrieved from stat</param>
        /// <param name="objectGuid">component guid</param>
        /// <returns>BaseOperationResponseRecord container object, if ok container operation parameters</returns>
        public FENROBEXRecordBase GetTopologyOfFeeder(
    ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType,
    Guid sessionID, Guid? objectGuid)
        {
            // Unlike the event methods, no admin check is made here; sessionID is not read.
            FENROBEXRecordBase baseOperationResponse = null;
            // objectGuid.Value is read before the try, so a null objectGuid throws
            // InvalidOperationException to the caller instead of becoming an error response. A
            // guid that is not a local component is sent to the remote server.
            if (SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out var component))
            {
                try
                {
                    // StartTime and EndTime are read as PQZDateTime and FeederId as UInt32; a
                    // failure to read them is handled by the catch blocks.
                    var startDateTime =
                        operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum
                            .StartTime);
                    var endDateTime =
                        operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.EndTime);
                    var feederId =
                        operationConfiguration.GetConfigurationValue<UInt32>(StandardConfigurationEnum.FeederId);
                    var fenroBexLocalComponent = component;
                    // The feeder-to-network mapping is requested for the one-second window ending
                    // at EndTime. For example, EndTime 12:00:10 gives ticks from 12:00:09 to
                    // 12:00:10.
                    fenroBexLocalComponent.GetElectricalMappingFeederToNetwork(
                        (endDateTime - PQZTimeSpan.FromSeconds(1)).TicksTelroLor,
                        endDateTime.TicksTelroLor,
                        out var feederToNetwork);
                    // The bool result of TryGetValue is not checked.
                    feederToNetwork.TryGetValue(feederId, out var networkId);

                    // Topology is looked up for the same one-second window before EndTime, not
                    // across the StartTime–EndTime range.
                    if (!component.TryGetTopologyForFeederInTimeStamp(feederId,
                        (endDateTime - PQZTimeSpan.FromSeconds(1)).TicksTelroLor, endDateTime.TicksTelroLor,
                        out var pQZTopologyEnum))
                    {
                        // Returns directly from inside the try, with the fixed
                        // GET_TOPOLOGY_OF_FEEDER type rather than the operationType argument.
                        return new OperationResponseRecord(objectGuid, OperationType.GET_TOPOLOGY_OF_FEEDER, PQZStatus.CantFindValueInPeriod);
                    }


                    // The reply holds a single parameter, STD_TOPOLOGY_TYPE.
                    var responseData = new ConfigurationParameterAndValueContainer();
                    // The topology enum is narrowed to a byte and tagged UINT8, so its numeric
                    // value has to fit in 0–255 to arrive unchanged.
                    var fenrobexItem = new FENROBEXValue<byte>((byte)pQZTopologyEnum, FENROBEXType.UINT8);
                    var parameter = new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_TOPOLOGY_TYPE, fenrobexItem, null);
                    responseData.Add(parameter);
                    // The success response also uses the fixed operation type, while the catch
                    // blocks below use the operationType argument.
                    baseOperationResponse = new OperationResponseRecord(objectGuid, OperationType.GET_TOPOLOGY_OF_FEEDER, responseData);

                }

                catch (ErrorException hex)
                {
                    // Errors from reading parameters or from the component lookups end up here
                    // with their own status.
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, hex.ErrorStatus, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " + hex + ". Error Status : " +
                        hex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, PQZStatus.GenericError, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " +
                        ex, EventLogEntryType.Error);
                }
            }

            else
            {
                // Used when the guid is not a local component, so the remote server does the
                // topology lookup.
                baseOperationResponse =
                    this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return baseOperationResponse;
        }

        /// <summary>
        /// Get nominal network of feeder, in a range
        /// </summary>
        /// <param name="operationConfiguration">operation parameters</param>
        /// <param name="operationType">operation type</param>
        /// <param name="sessionID">Retrieved from stat</param>
        /// <param name="objectGuid">component guid</param>
        /// <returns>BaseOperationResponseRecord container object, if ok container operation parameters</returns>
        public FENROBEXRecordBase GetNominalNetworkOfFeeder(
    ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType,
    Guid sessionID, Guid? objectGuid)
        {
            // No admin check is made; as in GetTopologyOfFeeder, any session may call this.
            FENROBEXRecordBase baseOperationResponse = null;
            // objectGuid must not be null: .Value is read outside the try.
            if (SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out var component))
            {
                try
                {
                    var startDateTime =
                        operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum
                            .StartTime);
                    var endDateTime =
                        operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.EndTime);
                    var feederId =
                        operationConfiguration.GetConfigurationValue<UInt32>(StandardConfigurationEnum.FeederId);
                    var fenroBexLocalComponent = component;
                    // The mapping uses the one-second window before EndTime, while the nominal
                    // lookup below uses the full StartTime–EndTime range.
                    fenroBexLocalComponent.GetElectricalMappingFeederToNetwork(
                        (endDateTime - PQZTimeSpan.FromSeconds(1)).TicksTelroLor,
                        endDateTime.TicksTelroLor,
                        out var feederToNetwork);
                    // The result bool is ignored, so a feeder missing from the mapping goes on
                    // with whatever networkId TryGetValue left.
                    feederToNetwork.TryGetValue(feederId, out var networkId);

                    // Both networkId and feederId are passed, over ticks from StartTime to
                    // EndTime; the final true argument is passed as is to the component.
                    if (!component.TryGetNetworkNominalOfNetworkInTimeStamp(networkId, feederId,
                            startDateTime.TicksTelroLor, endDateTime.TicksTelroLor,
                            out var feederIdNetworkNominal, true))
                    {
                        // A false lookup becomes CantFindValueInPeriod under the fixed
                        // GetNominalNetworkOfFeeder type.
                        return new OperationResponseRecord(objectGuid, OperationType.GetNominalNetworkOfFeeder, PQZStatus.CantFindValueInPeriod);
                    }


                    var responseData = new ConfigurationParameterAndValueContainer();
                    // The nominal value is cast to double and tagged REAL4 under NetworkNominal.
                    var fenrobexItem =
                        new FENROBEXValue<double>((double)feederIdNetworkNominal, FENROBEXType.REAL4);
                    var parameter = new ConfigurationParameterAndValue(
                        StandardConfigurationEnum.NetworkNominal, fenrobexItem, null);
                    responseData.Add(parameter);
                    // Built with the fixed GetNominalNetworkOfFeeder type, not the operationType
                    // argument.
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        OperationType.GetNominalNetworkOfFeeder, responseData);

                }
                catch (ErrorException hex)
                {
                    // Status-carrying failures are passed on; other failures fall to the
                    // GenericError catch.
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, hex.ErrorStatus, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " + hex +
                        ". Error Status : " +
                        hex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, PQZStatus.GenericError, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " +
                        ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // A non-local target is forwarded with the caller's original parameters.
                baseOperationResponse =
                    this.SendOperationRequestToRemoteServer(operationType, operationConfiguration,
                        objectGuid);
            }

            return baseOperationResponse;
        }
        /// <summary>
        /// Get Nominal current ba feeder, in a range
        /// </summary>
        /// <param name="operationConfiguration">operation parameters</param>
        /// <param name="operationType">operation type</param>
        /// <param name="sessionID">Retrieved from stat</param>
        /// <param name="objectGuid">component guid</param>
        /// <returns>BaseOperationResponseRecord container object, if ok container operation parameters</returns>
        public FENROBEXRecordBase GetCurrentByFeederNominal(
            ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType,
            Guid sessionID, Guid? objectGuid)
        {
            // No admin check; sessionID is not read.
            FENROBEXRecordBase baseOperationResponse = null;
            // A null objectGuid throws before the try; a guid that is not local goes to the remote
            // server.
            if (SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out var component))
            {
                try
                {
                    var startDateTime =
                        operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum
                            .StartTime);
                    var endDateTime =
                        operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.EndTime);
                    var feederId =
                        operationConfiguration.GetConfigurationValue<UInt32>(StandardConfigurationEnum.FeederId);
                    // The window is a single tick, from EndTime minus one tick to EndTime. For
                    // example, EndTime ticks 1000 queries 999–1000. StartTime is read above but
                    // does not affect this query.
                    if (component.GetCurrentNominal(endDateTime.TicksTelroLor - 1, endDateTime.TicksTelroLor,
                        feederId, out var result))
                    {
                        // Only the last entry of the returned collection is used, narrowed from
                        // double to float and then stored again as a double. The cast assumes that
                        // entry's Value is a FENROBEXValue<double>. Any other type makes the cast null
                        // and throws, which the generic catch below reports as GenericError.
                        var nominalValue = (float)(result.Last().Value as FENROBEXValue<double>).Value;
                        // The reply holds one STD_CURRENT_NOMINAL parameter.
                        var responseData = new ConfigurationParameterAndValueContainer();
                        var fenrobexItem =
                            new FENROBEXValue<double>(nominalValue, FENROBEXType.REAL4);
                        var parameter = new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_CURRENT_NOMINAL, fenrobexItem, null);
                        responseData.Add(parameter);

                        // Success is reported under the fixed GET_CURRENT_NOMINAL type.
                        baseOperationResponse = new OperationResponseRecord(objectGuid,
                            OperationType.GET_CURRENT_NOMINAL, responseData);
                    }
                    else
                    {
                        // When no nominal current is found, the response has null data and
                        // whatever status the constructor sets, not CantFindValueInPeriod as in
                        // the other feeder methods.
                        baseOperationResponse = new OperationResponseRecord(objectGuid,
                            OperationType.GET_CURRENT_NOMINAL, null);
                    }
                }
                catch (ErrorException hex)
                {
                    // ErrorException statuses are passed on to the caller, and the error is
                    // logged.
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, hex.ErrorStatus, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " + hex + ". Error Status : " +
                        hex.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    // Everything else, including a failed cast of the last entry, is reported as
                    // GenericError.
                    baseOperationResponse = new OperationResponseRecord(objectGuid,
                        operationType, PQZStatus.GenericError, null);
                    this.WriteMessageLog(
                        "Operation request fail : " + operationType + ". Exception : " +
                        ex, EventLogEntryType.Error);
                }
            }

            else
            {
                // The remote server handles the request when the component is not local.
                baseOperationResponse =
                    this.SendOperationRequestToRemoteServer(operationType, operationConfiguration,
                        objectGuid);
            }

            // Returns the local result, an error response, or whatever the remote server returned.
            return baseOperationResponse;
        }
    }
}
