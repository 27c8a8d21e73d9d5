/*
 * Handles client requests about a component's stored data: upgrading outdated component databases,
 * deleting data in a time range, reporting how much of a time window holds data, reporting the
 * time of the last saved data, and reporting a component's UTC offset. Apart from the database
 * upgrade, each handler looks up the component by objectGuid. If it is held locally, the handler
 * does the work and returns an OperationResponseRecord; if not, it forwards the unchanged request
 * through SendOperationRequestToRemoteServer. An ErrorException becomes a response carrying its
 * own status, any other exception becomes OPERATION_FAIL, and both are written to the message log.
 * The availability handlers choose between historical data and binary data using the IS_HISTORICAL
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using TelroLor;

namespace FENROBEX.Server.Managers.Requests
{
    /// <summary>
    /// This class implements operation on the system requsted by the clients.
    /// An operation like GetComponentUTCOffset which asked by the client, will be implemented here
    /// </summary>
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        #region Private methodes

        /// <summary>
        /// Update Component DB
        /// </summary>
        /// <param name="operationType">Type of opeartion which asked by the client</param>
        /// <param name="sessionID">ID of client session</param>
        /// <param name="objectGuid">Required function, will be done on the component.</param>
        /// <returns></returns>
        private FENROBEXRecordBase UpgradeAllOutdatedComponentDB(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, System.Guid sessionID, Guid? objectGuid)
        {
            // Always ends up assigned: the success path sets it, and so does each catch block, so
            // the method returns a record rather than throwing.
            FENROBEXRecordBase response = null;
            try
            {
                // Works at manager level for the given session only. There is no component lookup
                // and no forwarding to a remote server, so objectGuid is only echoed back in the
                // response.
                SolsaVelsManager.Instance.UpgradeAllOutdatedComponentsDB(sessionID);
                // The success record reports the fixed OPERATION_UPDATE_DB_REQUEST type, while the
                // failure records below echo the incoming operationType.
                response = new OperationResponseRecord(objectGuid, OperationType.OPERATION_UPDATE_DB_REQUEST, PQZStatus.OK);
            }
            catch (ErrorException ex)
            {
                // ErrorException carries a specific PQZStatus, so the client gets that status
                // rather than the generic OPERATION_FAIL used for other exceptions.
                response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                // Catches everything that is not an ErrorException, so no exception escapes to the
                // request dispatcher; the full exception text goes only to the log.
                response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OPERATION_FAIL);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }
            return response;
        }

        /// <summary>
        /// Delete data from database in time range
        /// </summary>
        /// <param name="operationConfiguration">configuration</param>
        /// <param name="operationType">Type of opertion which requestd by the client</param>
        /// <param name="sessionID">ID of client session</param>
        /// <param name="objectGuid">Required function, will be done on the component.</param>
        /// <returns></returns>
        private FENROBEXRecordBase DeleteDataFromDBInTimeRange(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, System.Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase response = null;
            FENROBEXLocalComponent comp;
            // Only components held on this server are deleted here; any other GUID goes to the
            // remote server in the else branch.
            if (SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out comp))
            {
                try
                {
                    #region Get start, end and other configurations
                    //MSS and other data
                    long startTimeTicks = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.START_TIME).TicksTelroLor;
                    long endTimeTicks = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.END_TIME).TicksTelroLor;
                    bool isDeleteSystemEvents;
                    // STD_IS_DELETE_SYSTEM_EVENTS is optional: if it is absent, system events in
                    // the range are deleted along with the other events.
                    if (!operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.STD_IS_DELETE_SYSTEM_EVENTS, out isDeleteSystemEvents))
                        isDeleteSystemEvents = true;

                    #endregion

                    // Runs without awaiting, so the OK response below is built as soon as the task
                    // is queued. OK therefore means the deletion was started, not that it
                    // finished, and the task's outcome never reaches the client.
                    Task.Run(() =>
                    {
                        // An exception in any step skips all later steps in this block. The catch
                        // only clears the delete flag, so the delete event is not raised in that
                        // case.
                        try
                        {
                            #region Operate physical component
                            // Binary data exists only on physical components. For a purely logical
                            // component the cast yields null, and the binary and log-file steps
                            // are skipped.
                            FENROBEXPhysicalComponent mss = comp as FENROBEXPhysicalComponent;
                            // Marks the component as busy deleting for the whole run. The flag is
                            // cleared on both the normal path and the exception path so it cannot
                            // stay set.
                            comp.IsInDeleteDataStatus = true;
                            if (mss != null)
                            {
                                mss.RemoveBinaryData(startTimeTicks, endTimeTicks, false, false);
                                // Runs after the removal, so the cached binary time is reset to
                                // match data that no longer includes the deleted range.
                                mss.CleareBinaryTime();
                            }
                            #endregion

                            #region Operate logical component
                            // The logical steps run for every component type, whether or not the
                            // binary removal above took place.
                            comp.RemoveHistoricalData(startTimeTicks, endTimeTicks, false);
                            comp.RemoveEventsInTimeRange(startTimeTicks, endTimeTicks, isDeleteSystemEvents, true);
                            comp.RemoveComplianceInTimeRange(startTimeTicks, endTimeTicks, null, false);
                            // Runs after the history, event and compliance removals, then the
                            // historical time cache is cleared so later availability queries see
                            // the reduced data.
                            comp.ChangeStatusProcessedToProcessedAlredy();
                            comp.CleareHistoricalTime();
                            #endregion

                            if (mss != null)
                            {
                                // Runs only after every removal is done, so the shrink happens
                                // once over the final state of the log.
                                mss.ShrinkLogFile();
                            }

                            // Resolves the requesting user from the session so the audit event
                            // records who asked for the deletion.
                            string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                            // The event stores the deleted range as two strings, start first then
                            // end, each built from the same ticks used for the removal.
                            var removeAllDataEvent = new SystemEvent(objectGuid.Value, FENROBEX.Data.Events.Enums.EventClass.DELETE_DATA, PQZDateTime.UtcNowTelroLor, new List<string>() { (new PQZDateTime(startTimeTicks).ToString()), new PQZDateTime(endTimeTicks).ToString() }, (byte)30, string.Empty, userName);
                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(removeAllDataEvent);

                            // Cleared only after the event is stored, so the busy state covers the
                            // whole operation, including the audit record.
                            comp.IsInDeleteDataStatus = false;
                        }
                        catch (Exception)
                        {
                            comp.IsInDeleteDataStatus = false;
                        }
                    });

                    response = new OperationResponseRecord(objectGuid, OperationType.OPERATION_DELETE_DATA_IN_REQUEST, PQZStatus.OK);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OPERATION_FAIL);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // Forwards the original configuration, so the remote server receives the same
                // START_TIME, END_TIME and flag values; its response is returned as is.
                response = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }

        /// <summary>
        /// Get Data Availability according to time
        /// </summary>
        /// <param name="operationConfiguration">configuration</param>
        /// <param name="operationType">Type of opertion which requestd by the client</param>
        /// <param name="sessionID">ID of client session</param>
        /// <param name="objectGuid">Required function, will be done on the component.</param>
        /// <returns></returns>
        private FENROBEXRecordBase GetDataAvailability(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, System.Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase response = null;
            FENROBEXLocalComponent comp;
            if (SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out comp))
            {
                try
                {
                    // UtcNow survives only when operationConfiguration is null, because the ?.
                    // call is skipped then. When the call runs, the callee must write the out
                    // parameter, so a missing key leaves whatever value TryGetConfigurationValue
                    // assigns on failure.
                    PQZDateTime startTime = PQZDateTime.UtcNowTelroLor;
                    operationConfiguration?.TryGetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.START_TIME, out startTime);

                    PQZDateTime endTime = PQZDateTime.UtcNowTelroLor;
                    operationConfiguration?.TryGetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.END_TIME, out endTime);

                    // Source of the historical flag, in order: the request's own IS_HISTORICAL
                    // value, then the component's last stored configuration, then false. For
                    // example, a request without the key on a component last configured as
                    // historical takes the historical branch.
                    bool isHistorical = false;
                    bool isHistoricalFromCommand = false;
                    if (operationConfiguration != null && operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IS_HISTORICAL, out isHistorical))
                        isHistoricalFromCommand = true;

                    // Runs only when the request supplied no flag, so a value sent by the client
                    // is never overridden by the component's stored setting.
                    if (!isHistoricalFromCommand && !comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.IS_HISTORICAL, out isHistorical))
                        isHistorical = false;

                    double percentageAvilabilty;
                    if (isHistorical)
                    {
                        // Historical and binary data are measured by different component methods,
                        // but both take the same tick range and return a double percentage.
                        percentageAvilabilty = comp.GetHistoricalDataPercentageInTimeRange(startTime.TicksTelroLor, endTime.TicksTelroLor);
                    }
                    else
                    {
                        percentageAvilabilty = comp.GetDataAvilabiltyInTimeRange(startTime.TicksTelroLor, endTime.TicksTelroLor);
                    }

                    ConfigurationParameterAndValueContainer responseConfig = new ConfigurationParameterAndValueContainer();
                    // The percentage is always returned under DATA_AVALABILITY as a REAL8,
                    // whichever data kind was measured.
                    responseConfig.Add(new StandardConfiguration(StandardConfigurationEnum.DATA_AVALABILITY, FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL8), new FENROBEXValue<double>(percentageAvilabilty, FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL8));
                    if (isHistorical)
                    {
                        #region Get End Time Of Historical Data availability

                        StandardConfiguration historicalEndTimeConfiguration = new StandardConfiguration(StandardConfigurationEnum.End_Time_Historical_Data, FENROBEX.Data.Configurations.Enums.FENROBEXType.PQZTIME);
                        ConfigurationParameterAndValue historicalEndTimeValue;
                        // GetHistoricalEndTime fills in a value for the given
                        // End_Time_Historical_Data key, which is added to the response exactly as
                        // returned.
                        comp.GetHistoricalEndTime(historicalEndTimeConfiguration, out historicalEndTimeValue);
                        responseConfig.Add(historicalEndTimeValue);

                        #endregion
                    }
                    else
                    {
                        #region Get End Time Of Binary Data availability
                        // When the database has no binary end time, a default-constructed
                        // PQZDateTime is sent under End_Time_Binary_Data instead of leaving the
                        // key out.
                        PQZDateTime binaryDataEndTime = new PQZDateTime();
                        PQZDateTime? binaryDataEndTimeFromDB = comp.GetBinaryDataEndTime();
                        if (binaryDataEndTimeFromDB.HasValue)
                            binaryDataEndTime = binaryDataEndTimeFromDB.Value;
                        responseConfig.Add(new StandardConfiguration(StandardConfigurationEnum.End_Time_Binary_Data, FENROBEX.Data.Configurations.Enums.FENROBEXType.PQZTIME), new FENROBEXValue<PQZDateTime>(binaryDataEndTime, FENROBEX.Data.Configurations.Enums.FENROBEXType.PQZTIME));
                        #endregion
                    }
                    // The response always carries two entries: the percentage and one end time
                    // whose key tells the client which data kind was measured.
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, responseConfig);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OPERATION_FAIL);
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
        /// Get Data availability according to time in seond in DB
        /// (now time/available time in DB)
        /// </summary>
        /// <param name="operationConfiguration">configuration</param>
        /// <param name="operationType">Type of opertion which requestd by the client</param>
        /// <param name="sessionID">ID of client session</param>
        /// <param name="objectGuid">Required function, will be done on the component.</param>
        /// <returns></returns>
        private FENROBEXRecordBase GetDataAvailabilityAcoordingToTimeInDB(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, System.Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase response = null;
            FENROBEXLocalComponent comp;
            if (SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out comp))
            {
                try
                {
                    // The window length in seconds comes from AVAILABLE_TIME_IN_Second. As with
                    // the time values above, the zero default is certain to remain only when
                    // operationConfiguration is null.
                    long availableTimeInSecond = 0;
                    operationConfiguration?.TryGetConfigurationValue<long>(StandardConfigurationEnum.AVAILABLE_TIME_IN_Second, out availableTimeInSecond);

                    ConfigurationParameterAndValueContainer responseConfig = new ConfigurationParameterAndValueContainer();

                    bool isHistorical;
                    // Unlike GetDataAvailability, the historical flag here comes only from the
                    // component's last configuration, never from the request.
                    if (!comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.IS_HISTORICAL, out isHistorical))
                        isHistorical = false;

                    // These stay zero if the binary branch finds no end time in the database; the
                    // response then reports zero availability and both window bounds as new
                    // PQZDateTime(0).
                    double percentageAvilabilty = 0;
                    long endTicks = 0;
                    long startTicks = 0;

                    if (isHistorical)
                    {
                        #region Get End Time Of Historical Data availability

                        StandardConfiguration historicalEndTimeConfigurationMax = new StandardConfiguration(StandardConfigurationEnum.END_TIME, FENROBEX.Data.Configurations.Enums.FENROBEXType.PQZTIME);
                        ConfigurationParameterAndValue historicalEndTimeValueMax;
                        // The END_TIME key is requested here, but the value is read back through a
                        // cast below. If the value is not a FENROBEXValue<PQZDateTime>, the cast
                        // yields null and the next access throws, which the general catch turns
                        // into OPERATION_FAIL.
                        comp.GetHistoricalEndTime(historicalEndTimeConfigurationMax, out historicalEndTimeValueMax);

                        FENROBEXValue<PQZDateTime> endTimeMax = historicalEndTimeValueMax.ConfigurationValue as FENROBEXValue<PQZDateTime>;

                        endTicks = endTimeMax.Value.TicksTelroLor;
                        // The window ends at the last stored historical time and reaches back the
                        // requested number of seconds. For example, with 3600 seconds and an end
                        // time T, startTicks is T minus FromSeconds(3600) expressed in
                        // TicksTelroLor units.
                        startTicks = endTicks - PQZTimeSpan.FromSeconds(availableTimeInSecond).TicksTelroLor;
                        percentageAvilabilty = comp.GetHistoricalDataPercentageInTimeRange(startTicks, endTicks);

                        StandardConfiguration historicalStartTimeConfigurationMin = new StandardConfiguration(StandardConfigurationEnum.End_Time_Historical_Data, FENROBEX.Data.Configurations.Enums.FENROBEXType.PQZTIME);

                        // The historical end time is reported under the End_Time_Historical_Data
                        // key, matching the key GetDataAvailability uses for the same data.
                        responseConfig.AddParamWithValue(historicalStartTimeConfigurationMin, endTimeMax.Value);

                        #endregion
                    }
                    else
                    {
                        #region Get End Time Of Binary Data availability
                        StandardConfiguration binaryDataEndTimeConfigurationMax = new StandardConfiguration(StandardConfigurationEnum.End_Time_Binary_Data, FENROBEX.Data.Configurations.Enums.FENROBEXType.PQZTIME);

                        // Binary data is measured only when the database knows its end time; the
                        // window is built the same way as in the historical branch, ending at that
                        // time.
                        PQZDateTime? binaryDataEndTimeFromDB = comp.GetBinaryDataEndTime();
                        PQZDateTime binaryDataEndTime = new PQZDateTime();
                        if (binaryDataEndTimeFromDB.HasValue)
                        {
                            binaryDataEndTime = binaryDataEndTimeFromDB.Value;
                            endTicks = binaryDataEndTimeFromDB.Value.TicksTelroLor;
                            startTicks = endTicks - PQZTimeSpan.FromSeconds(availableTimeInSecond).TicksTelroLor;
                            percentageAvilabilty = comp.GetDataAvilabiltyInTimeRange(startTicks, endTicks);
                        }

                        // Added even when no end time exists, in which case the
                        // default-constructed PQZDateTime is sent.
                        responseConfig.AddParamWithValue(binaryDataEndTimeConfigurationMax, binaryDataEndTime);
                        #endregion
                    }

                    responseConfig.Add(new StandardConfiguration(StandardConfigurationEnum.DATA_AVALABILITY, FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL8), new FENROBEXValue<double>(percentageAvilabilty, FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL8));

                    // The computed window is echoed back, so the client can see exactly which
                    // range the percentage covers.
                    responseConfig.AddParamWithValue(new StandardConfiguration(StandardConfigurationEnum.START_TIME, FENROBEX.Data.Configurations.Enums.FENROBEXType.PQZTIME), new PQZDateTime(startTicks));

                    responseConfig.AddParamWithValue(new StandardConfiguration(StandardConfigurationEnum.END_TIME, FENROBEX.Data.Configurations.Enums.FENROBEXType.PQZTIME), new PQZDateTime(endTicks));

                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, responseConfig);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OPERATION_FAIL);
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
        /// Get last saved data for data avilability
        /// </summary>
        /// <param name="operationConfiguration">configuration</param>
        /// <param name="operationType">Type of opertion which requestd by the client</param>
        /// <param name="sessionID">ID of client session</param>
        /// <param name="objectGuid">Required function, will be done on the component.</param>
        /// <returns></returns>
        private FENROBEXRecordBase GetLastSavedDataForDataAvailability(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, System.Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase response = null;
            FENROBEXLocalComponent comp;
            if (SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out comp))
            {
                try
                {
                    // The flag comes only from the component's stored configuration; a missing
                    // value means binary data is reported.
                    bool isHistorical;
                    if (!comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.IS_HISTORICAL, out isHistorical))
                        isHistorical = false;

                    // Both branches use the same END_TIME key, so the client reads the last saved
                    // time from one place whichever data kind applies.
                    StandardConfiguration endTimeConfigurationMax = new StandardConfiguration(StandardConfigurationEnum.END_TIME, FENROBEX.Data.Configurations.Enums.FENROBEXType.PQZTIME);
                    ConfigurationParameterAndValue endTime;

                    if (isHistorical)
                    {
                        // GetHistoricalEndTime fills endTime directly for the END_TIME key, so no
                        // conversion is done here.
                        comp.GetHistoricalEndTime(endTimeConfigurationMax, out endTime);
                    }
                    else
                    {
                        PQZDateTime? binaryDataEndTimeFromDB = comp.GetBinaryDataEndTime();
                        if (binaryDataEndTimeFromDB.HasValue)
                        {
                            endTime = new ConfigurationParameterAndValue(endTimeConfigurationMax, new FENROBEXValue<PQZDateTime>(binaryDataEndTimeFromDB.Value, endTimeConfigurationMax.ParameterType));
                        }
                        else
                        {
                            // With no binary data in the database, PQZDateTime.MinValue is sent.
                            // This differs from the availability handlers, which send a
                            // default-constructed PQZDateTime in the same situation.
                            endTime = new ConfigurationParameterAndValue(endTimeConfigurationMax, new FENROBEXValue<PQZDateTime>(PQZDateTime.MinValue, endTimeConfigurationMax.ParameterType));
                        }
                    }

                    ConfigurationParameterAndValueContainer responseConfig = new ConfigurationParameterAndValueContainer();
                    // The response holds exactly one entry, the end time built by whichever branch
                    // ran.
                    responseConfig.Add(endTime);

                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, responseConfig);
                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OPERATION_FAIL);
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
        /// Get Component UTC Offset
        /// </summary>
        /// <param name="operationConfiguration">configuration</param>
        /// <param name="operationType">Type of opertion which requestd by the client</param>
        /// <param name="sessionID">ID of client session</param>
        /// <param name="objectGuid">Required function, will be done on the component.</param>
        /// <returns></returns>
        private FENROBEXRecordBase GetCompUTCOffset(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, System.Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase response = null;
            FENROBEXPhysicalComponent comp;
            // The offset comes from a physical component, so a GUID not found among local physical
            // components is forwarded to the remote server, even if it names a local logical
            // component.
            if (SolsaVelsManager.Instance.TryGetPhysicalComponent(objectGuid.Value, out comp))
            {
                try
                {
                    // The reference time defaults to the current UTC time. A TIME value in the
                    // request, given as PQZDateTime ticks, replaces it only when the lookup
                    // succeeds, because a separate variable receives the out value.
                    DateTime currentTime = DateTime.UtcNow;
                    long time;
                    if (operationConfiguration != null && operationConfiguration.TryGetConfigurationValue<long>(StandardConfigurationEnum.TIME, out time))
                        currentTime = (new PQZDateTime(time)).DateTime;

                    bool isDST;
                    // The offset depends on the reference date because it accounts for daylight
                    // saving; the isDST result is not added to the response.
                    TimeSpan getLocalGMTOffset = comp.GetLocalGMTOffset(currentTime, out isDST);
                    // TimeSpan.Ticks are .NET 100-nanosecond ticks; FromDateTimeTicks converts
                    // them so the offset is sent in the TicksTelroLor unit used by the other time
                    // values.
                    long retUTCOffset = PQZTimeSpan.FromDateTimeTicks(getLocalGMTOffset.Ticks).TicksTelroLor;

                    ConfigurationParameterAndValueContainer responseConfig = new ConfigurationParameterAndValueContainer();
                    // The offset travels as an INT8 holding the long tick count, under
                    // STD_UTC_OFFSET.
                    FENROBEXValue<long> retValue = new FENROBEXValue<long>(retUTCOffset, FENROBEX.Data.Configurations.Enums.FENROBEXType.INT8);
                    ConfigurationParameterAndValue paramTime = new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_UTC_OFFSET, retValue);

                    responseConfig.Add(paramTime);
                    // As in the database upgrade, the success record uses a fixed operation type,
                    // while the failure records echo the incoming operationType.
                    response = new OperationResponseRecord(objectGuid, OperationType.OPERATION_GET_COMP_UTC_OFFSET, FENROBEX.Data.Common.PQZStatus.OK, responseConfig);

                }
                catch (ErrorException ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OPERATION_FAIL);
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
