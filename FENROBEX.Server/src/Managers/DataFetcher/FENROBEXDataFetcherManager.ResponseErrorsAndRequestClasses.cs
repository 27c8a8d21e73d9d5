/*
 * Handles gateway responses and request failures for the device data fetcher. Successful burst
 * responses refresh each component's last fetch time and pass instant data records on, and they
 * close connections that no fetch still needs. Failed requests go through HandleErrorRecord, which
 * either resends the tracked request, sometimes after splitting it into smaller pieces, or gives
 * it up through HandleErrorsInSendingRequest, which clears the bookkeeping and "fetching" flags
 * for that request type. The shared state is _sentRequests and the per-request fetch-info maps,
 * all guarded by _sentRequestsLock, plus two mirrored component/connection dictionaries guarded by
 * _gatewyLock. GetResponseCallBack hands ResponseCallBack and ResponseBurst to the gateway, so
 * these handlers run on gateway callback threads.
 */
using Npgsql;
using FENROBEX.AddOn.HostView;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.FileFetcher;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace FENROBEX.Server.Managers.DataFetcher
{
    /// <summary>
    /// Singelton manager handling all the physical dervices gateways connections and actions
    /// </summary>
    public partial class FENROBEXDataFetcherManager : FENROBEXService
    {
        #region Private consts and Members

        /// <summary>
        /// Singleton reference; volatile keeps a write from one thread visible to reads on other
        /// threads without stale caching.
        /// </summary>
        private static volatile FENROBEXDataFetcherManager instance = null;

        #endregion // Private consts and Members

        #region Private Methods
        /// <summary>
        /// Keeps the two status fields of a component consistent with whether data acquisition is
        /// enabled for it, and leaves states that this method does not own untouched.
        /// </summary>
        private static void UpdateConnectionStatus(FENROBEXPhysicalComponent localComp)
        {
            // Enabled means connected: the fetching status becomes Connected and the file fetcher
            // is raised to Online.
            if (IsDataAcquisitionEnabled(localComp))
            {
                // Connected
                if (localComp.FileFetcherStatus != FileFetcherStatusEnum.FileFetcherStatus_Initialize)
                {
                    // A file fetcher still in Initialize is left there rather than being reported
                    // as Online before it has finished initializing.
                    localComp.FileFetcherStatus = FileFetcherStatusEnum.FileFetcherStatus_Online;
                }
                localComp.FetchingDataStatus = FetchingDataStatusEnum.Connected;
            }
            else
            {
                // Disconnected
                if (localComp.FetchingDataStatus != FetchingDataStatusEnum.NotConnected)
                {
                    // Assignment only happens on an actual change; the end state is NotConnected
                    // either way.
                    localComp.FetchingDataStatus = FetchingDataStatusEnum.NotConnected;
                }
                if (localComp.FileFetcherStatus == FileFetcherStatusEnum.FileFetcherStatus_Online)
                {
                    // Only Online drops back to Open; Initialize and any other file fetcher state
                    // are kept while disconnected.
                    localComp.FileFetcherStatus = FileFetcherStatusEnum.FileFetcherStatus_Open;
                }
            }
        }
        /// <summary>
        /// Handling response
        /// </summary>
        /// <param name="connectionID">Relevant connection ID</param>
        /// <param name="response">Response itself</param>
        /// <param name="status">Operation status od the call</param>
        /// <param name="ex">Exception raised if any</param>
        private void ResponseBurst(Guid connectionID, FENROBEXRecordsContainer response, IOperationStatus status, Exception ex)
        {
            #region Response Null

            // With no container there is nothing to route, so only the gateway's exception is
            // logged; connectionID is not used, and the component for each record comes from the
            // record's ObjectID instead.
            if (response == null)
            {
                WriteMessageLog(string.Format("Data Fetcher - ResponseBurst, response is null, Exception: {0}", ex), EventLogEntryType.Error);
                return;
            }

            #endregion // Response Null

            // Each record is processed on its own, but the status belongs to the whole burst, so a
            // failed burst writes one log entry per record.
            foreach (FENROBEXRecordBase record in response.GetRecords())
            {
                Guid compGuid = record.ObjectID.Value;
                // The record's ObjectID selects the physical component that is used for the
                // timestamp, the connection decisions and the logging below.
                FENROBEXPhysicalComponent localComp = SolsaVelsManager.Instance.GetPhysicalComponent(compGuid);
                #region Process Record

                // Only a Success status processes records; any other code is logged with the
                // gateway exception and the record is otherwise ignored.
                if (status.StatusCode == FENROBEX.AddOn.HostView.StatusCode.Success)
                {
                    try
                    {
                        #region Update Last Commincation
                        // A component still fetching instant data gets its last fetch time set to
                        // now in UTC. Otherwise the record is skipped, and the connection is
                        // closed unless file downloading still needs it.
                        if (IsComponentNeedToFetchInstantData(localComp))
                            ComponentsToLastFetchingTime[localComp.CompGuid] = PQZDateTime.UtcNowTelroLor;
                        else
                        {
                            if (!IsComponentFilesDownloadingEnable(localComp))
                                CloseConnection(compGuid);
                            // Skips to the next record, so a record for a component that no longer
                            // fetches instant data is not forwarded.
                            continue;
                        }

                        #endregion // Update Last Commincation

                        // Only InstantDataRecord entries are forwarded; other record types in a
                        // successful burst just refresh the timestamp.
                        if (record is InstantDataRecord)
                        {
                            InstantReportDataResponse(localComp, ((InstantDataRecord)record));
                        }
                    }
                    catch (Exception e)
                    {
                        // Catching per record lets one failing record be logged without abandoning
                        // the rest of the burst.
                        WriteReqResDetailToLog(localComp, string.Format("ResponseBurst, Exception2: {0}", e), response, null, e);
                    }
                }
                else
                {
                    // The non-success status code goes into the log text, and the gateway's
                    // exception is passed along for detail.
                    WriteReqResDetailToLog(localComp, string.Format("ResponseBurst - StatusCode: {0}", status.StatusCode), response, null, ex);
                }

                #endregion // Process Record
            }
        }

        /// <summary>
        /// Handling error record in response
        /// </summary>
        /// <param name="localComp">Relevant component</param>
        /// <param name="reqID">RequestId of the error record</param>
        /// <param name="errorRecordStatus">Error record status</param>
        private void HandleErrorRecord(FENROBEXPhysicalComponent localComp, Guid reqID, PQZStatus errorRecordStatus, string methodNameToLog,
            FENROBEXRecordsContainer container, SentRequestItem reqItemSent, Exception exFromDevice)
        {
            // Holds the tracked entry for reqID when there is one; a null item is never retried
            // below and goes straight to cleanup.
            SentRequestItem reqItem;
            // Retry limit comes from the FetchDataFromDevice_Attempts configuration and defaults
            // to 1. With 1, a first failure (Attempts 1) is retried, and the next one (Attempts 2
            // > 1) is given up; with 3, attempts 1 to 3 are retried and the fourth failure ends
            // it.
            byte maximumAttempt;
            if (!localComp.TryGetLastConfiguration
                (StandardConfigurationEnum.FetchDataFromDevice_Attempts, out maximumAttempt))
                maximumAttempt = 1;

            // Defaults to 1, the value a new SentRequestItem starts with, when the request is not
            // tracked.
            int currentAttemptNum = 1;

            // The read lock covers only the lookup; the item's Attempts and Request are changed
            // later, outside the lock.
            _sentRequestsLock.EnterReadLock();
            try
            {
                if (_sentRequests.TryGetValue(reqID, out reqItem))
                    currentAttemptNum = reqItem.Attempts;
            }
            finally
            {
                _sentRequestsLock.ExitReadLock();
            }

            // A forcibly closed TCP connection is never retried here: the gateway is asked to
            // reopen, the failure is logged, and the request is abandoned whatever its attempt
            // count.
            if (errorRecordStatus == PQZStatus.TCP_Connection_Forcibly_Closed)
            {
                localComp.DeviceGateway.TryOpenConnection();
                WriteReqResDetailToLog(localComp, methodNameToLog, container, reqItemSent, exFromDevice);

                HandleErrorsInSendingRequest(localComp, reqItem, reqID);
            }
            else
            {
                bool isPQES = IsDataAcquisitionEnabled(localComp);
                // Gives up when the request is untracked, the retry limit is passed, or data
                // acquisition is disabled for the component.
                if (reqItem == null || currentAttemptNum > maximumAttempt || !isPQES)
                {
                    // A null container means no response came back at all, so the component's
                    // connection statuses are set to failed before cleanup.
                    if (container == null)
                        UpdateConnectionsStatusToFailed(localComp);
                    WriteReqResDetailToLog(localComp, methodNameToLog, container, reqItemSent, exFromDevice);
                    HandleErrorsInSendingRequest(localComp, reqItem, reqID);
                    return;
                }

                // Incremented before resending, so the next failure of this request is compared
                // against the higher count.
                reqItem.Attempts++;
                try
                {
                    FENROBEXRequest reqAfterChange;
                    #region if BaseData

                    // The first record decides the request kind. First() throws on an empty
                    // request, and the catch below turns that into a RetryFetchFailed event and
                    // cleanup.
                    if (reqItem.Request.GetRecords().First() is GetBaseDataRecord)
                    {
                        // A pending stop of the historical fetch means the failed base data
                        // request is dropped instead of resent.
                        if (localComp.IsNeedToStopHistoricalDataFetch)
                        {
                            HandleErrorsInSendingRequest(localComp, reqItem, reqID);
                            return;
                        }

                        GetBaseDataRecord baseDataReq = (GetBaseDataRecord)reqItem.Request.GetRecords().First();
                        // A reshaped request starts again at 0 attempts. With a limit of 1, it can
                        // fail at 0 and at 1 and still be resent; it is given up at 2.
                        if (ChangeBaseDataRequestIfNeeded(localComp, reqItem.Request, errorRecordStatus, out reqAfterChange))
                        {
                            reqItem.Request = reqAfterChange;
                            reqItem.Attempts = 0;
                        }
                    }

                    #endregion // if BaseData

                    #region if Configuration

                    else if (ChangeConfigurationRequestIfNeeded(reqItem.Request, errorRecordStatus, out reqAfterChange))
                    {
                        // Same reset as for base data: the split configuration request replaces
                        // the old one in the tracked item and starts its count at 0.
                        reqItem.Request = reqAfterChange;
                        reqItem.Attempts = 0;
                    }

                    #endregion // if Configuration 

                    // Blocks the calling thread for TIME_BETWEEN_REQUESTS_AFTER_RESPONSE_FAILURE
                    // before resending, which spaces retries apart.
                    System.Threading.Thread.Sleep((int)TIME_BETWEEN_REQUESTS_AFTER_RESPONSE_FAILURE.TotalMilliseconds);
                    // Resends over the already open connection; the same tracked item keeps the
                    // updated Request and Attempts for the next failure.
                    SendRequestAsyncWithoutOpenningNewConnection(localComp, reqItem.Request);
                }
                catch (Exception e)
                {
                    // Any exception while preparing or resending is logged, raised and stored as a
                    // RetryFetchFailed system event that carries the exception message, and then
                    // the request is abandoned.
                    WriteReqResDetailToLog(localComp, methodNameToLog, container, reqItemSent, e);

                    SystemEvent systemEvent = new SystemEvent(
                        localComp.CompGuid,
                        EventClass.RetryFetchFailed,
                        PQZDateTime.UtcNowTelroLor,
                        new List<string>() { e.Message },
                        120,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        EventStatusEnum.New);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);

                    HandleErrorsInSendingRequest(localComp, reqItem, reqID);
                }
            }
        }

        /// <summary>
        /// Write To log detals on request that fail and thier respond
        /// </summary>
        /// <param name="localComp"></param>
        /// <param name="methodNameToLog"></param>
        /// <param name="container"></param>
        /// <param name="reqItemSent"></param>
        /// <param name="ex"></param>
        private void WriteReqResDetailToLog(FENROBEXPhysicalComponent localComp, string methodNameToLog,
            FENROBEXRecordsContainer container, SentRequestItem reqItemSent, Exception ex)
        {
            // Writes to the log only when an exception with a non-empty message is supplied;
            // otherwise nothing is logged.
            string resString = string.Empty;
            string reqString = string.Empty;
            try
            {
                if (ex != null && !string.IsNullOrEmpty(ex.Message))
                    WriteMessageLog(string.Format("Data Fetcher - {0}, " +
                        "compGuid: {1}, Exception From Device: {2}",
                        methodNameToLog,
                        localComp.CompGuid, ex), EventLogEntryType.Error);
            }
            catch (Exception ex2)
            {
                // A failure while formatting the entry is logged separately with the method name,
                // so logging never throws to the caller.
                WriteMessageLog(string.Format("Data Fetcher - {0}, Fail to parse request or response: {1}, compGuid: {2}",
                    methodNameToLog, ex2, localComp.CompGuid), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Change configuration reques in combine request
        /// </summary>
        /// <param name="request">Configuration request need to be changed</param>
        /// <param name="errorRecordStatus">Response status records</param>
        /// <param name="newRequest">new configuration request not combine request</param>
        /// <returns> true - if need to change the request </returns>
        private bool ChangeConfigurationRequestIfNeeded(FENROBEXRequest request, PQZStatus errorRecordStatus,
            out FENROBEXRequest newRequest)
        {
            // Stays null on every false return; only the split path assigns a new request.
            newRequest = null;
            // Only the first record is checked. A request that does not start with a configuration
            // record is left unchanged.
            GetBaseConfigurationRecord configReq = request.GetRecords().First()
                        as GetBaseConfigurationRecord;

            if (configReq == null)
                return false;

            // Not supported received in device, need to ask less configuration
            if (errorRecordStatus == PQZStatus.FetchConfig_Device_NotSupported ||
                errorRecordStatus == PQZStatus.Value_Error)
            {
                // Assumes the request is a FENROBEXRecordsContainer. The rebuilt request keeps the
                // original ID and SessionID and the original record order.
                List<FENROBEXRecordBase> records = (request as FENROBEXRecordsContainer).GetRecords();
                newRequest = new FENROBEXRequest(request.ID, request.SessionID);
                bool isAnyRecordSplit = false;
                foreach (var rec in records)
                {
                    configReq = rec as GetBaseConfigurationRecord;
                    if (configReq != null)
                    {
                        // Divide these configurations to two
                        List<ConfigurationParameterBase> firstConfig = new List<ConfigurationParameterBase>();
                        List<ConfigurationParameterBase> secondConfig = new List<ConfigurationParameterBase>();
                        // Splits at half the parameter count. With 5 parameters, middleIndex is 2:
                        // indexes 0 to 1 go to the first record and 2 to 4 to the second. With 1
                        // parameter, middleIndex is 0 and the record is copied unchanged.
                        int middleIndex = configReq.Parameters.Count / 2;
                        if (0 < middleIndex)
                        {
                            isAnyRecordSplit = true;
                            for (int i = 0; i < middleIndex; i++)
                            {
                                firstConfig.Add(configReq.Parameters[i]);
                            }
                            // Both halves copy the object ID, time range and the all-configuration
                            // and only-changes flags, so only the parameter list differs.
                            GetBaseConfigurationRecord firstRecord =
                                new GetBaseConfigurationRecord(configReq.ObjectID, configReq.StartTime, configReq.EndTime, firstConfig, configReq.IsAllConfigurationNeeded, configReq.IsOnlyChangesNeeded);
                            newRequest.AddRecord(firstRecord);
                            for (int i = middleIndex; i < configReq.Parameters.Count; i++)
                            {
                                secondConfig.Add(configReq.Parameters[i]);
                            }
                            GetBaseConfigurationRecord secondRecord =
                                new GetBaseConfigurationRecord(configReq.ObjectID, configReq.StartTime, configReq.EndTime, secondConfig, configReq.IsAllConfigurationNeeded, configReq.IsOnlyChangesNeeded);
                            newRequest.AddRecord(secondRecord);
                        }
                        else
                        {
                            // A configuration record that is too small to split is carried over as
                            // it is.
                            newRequest.AddRecord(rec);
                        }
                    }
                    else
                    {
                        // Records of other types are carried over in their original position.
                        newRequest.AddRecord(rec);
                    }
                }

                // This returns true only when at least one record was split, so the caller resets
                // the attempt count only then.
                return isAnyRecordSplit;
            }

            return false;
        }

        /// <summary>
        /// Change base data reques in combine request
        /// </summary>
        /// <param name="request">Base data request need to be changed</param>
        /// <param name="errorRecordStatus">Response status records</param>
        /// <param name="newRequest">new base data request not combine request</param>
        /// <returns> true - if need to change the request </returns>
        private bool ChangeBaseDataRequestIfNeeded(FENROBEXPhysicalComponent localComp, FENROBEXRequest request, PQZStatus errorRecordStatus,
            out FENROBEXRequest newRequest)
        {
            // Unlike the configuration variant, this returns true whenever the status matches,
            // even if no base data record was present to change.
            newRequest = null;
            // Not supported received in device, need to ask less configuration
            if (errorRecordStatus == PQZStatus.FetchConfig_Device_NotSupported ||
                errorRecordStatus == PQZStatus.Value_Error)
            {
                // The rebuilt request keeps the original ID and SessionID; non-base-data records
                // are copied across unchanged.
                List<FENROBEXRecordBase> records = (request as FENROBEXRecordsContainer).GetRecords();
                newRequest = new FENROBEXRequest(request.ID, request.SessionID);

                foreach (var rec in records)
                {
                    GetBaseDataRecord baseDataReq =
                        rec as GetBaseDataRecord;

                    if (baseDataReq != null)
                    {
                        // Divide these configurations to two
                        List<MeasurementParameterBase> firstConfig = new List<MeasurementParameterBase>();
                        List<MeasurementParameterBase> secondConfig = new List<MeasurementParameterBase>();
                        // Fewer than 20 parameters (middleIndex below 10) shrinks the time range
                        // instead of the parameter list. With 12 parameters, middleIndex is 6 and
                        // the time range is halved; with 40, two records of 20 parameters each are
                        // built.
                        int middleIndex = baseDataReq.Parameters.Count / 2;

                        if (middleIndex < 10)
                        {
                            // try fetch smaller interval
                            long timeDif = (baseDataReq.EndTime - baseDataReq.StartTime);
                            // Halves the span. Start 1000 and end 5000 give a difference of 2000
                            // and a temporary end of 3000.
                            timeDif /= 2;


                            long tempEndTime = baseDataReq.StartTime + timeDif;
                            // The first parameter's sync interval sets the alignment. First()
                            // throws if the record has no parameters, and HandleErrorRecord's
                            // catch handles that.
                            double min = baseDataReq.Parameters.First().SyncInterval.TimeIntervalInSec;
                            long shiftedRequestStart;
                            long shiftedRequestEnd;
                            // Only the shifted end is used; the new record keeps the original
                            // StartTime. Only the first half of the range is requested here.
                            SyncRequestTime(localComp, min, out shiftedRequestStart, out shiftedRequestEnd,
                                baseDataReq.StartTime, tempEndTime);
                            GetBaseDataRecord getBaseDataRecord = new GetBaseDataRecord(baseDataReq.ObjectID, baseDataReq.StartTime,
                            shiftedRequestEnd, baseDataReq.Parameters, baseDataReq.CalculationType,
                            baseDataReq.WhishedPoints, baseDataReq.UTCOffset, baseDataReq.Filter, baseDataReq.IsRTA,
                            baseDataReq.TimeZoneID, baseDataReq.IsMaxNumOfPoints, baseDataReq.IsMondayStartOfWeek, baseDataReq.FlaggingApproach, true);
                            newRequest.AddRecord(getBaseDataRecord);
                        }
                        else
                        {
                            for (int i = 0; i < middleIndex; i++)
                            {
                                firstConfig.Add(baseDataReq.Parameters[i]);
                            }
                            for (int i = middleIndex; i < baseDataReq.Parameters.Count; i++)
                            {
                                secondConfig.Add(baseDataReq.Parameters[i]);
                            }

                            // Both halves keep the full original time range and every other field,
                            // and differ only in their parameter lists.
                            GetBaseDataRecord firstBaseDataReq =
                            new GetBaseDataRecord(baseDataReq.ObjectID, baseDataReq.StartTime,
                            baseDataReq.EndTime, firstConfig, baseDataReq.CalculationType,
                            baseDataReq.WhishedPoints, baseDataReq.UTCOffset, baseDataReq.Filter, baseDataReq.IsRTA,
                            baseDataReq.TimeZoneID, baseDataReq.IsMaxNumOfPoints, baseDataReq.IsMondayStartOfWeek, baseDataReq.FlaggingApproach, true);

                            GetBaseDataRecord secondBaseDataReq =
                                new GetBaseDataRecord(baseDataReq.ObjectID, baseDataReq.StartTime,
                                baseDataReq.EndTime, secondConfig, baseDataReq.CalculationType,
                                baseDataReq.WhishedPoints, baseDataReq.UTCOffset, baseDataReq.Filter, baseDataReq.IsRTA,
                                baseDataReq.TimeZoneID, baseDataReq.IsMaxNumOfPoints, baseDataReq.IsMondayStartOfWeek, baseDataReq.FlaggingApproach,true);

                            // Added in order, first half then second, in place of the original
                            // record.
                            newRequest.AddRecord(firstBaseDataReq);

                            newRequest.AddRecord(secondBaseDataReq);
                        }
                    }
                    else
                    {
                        newRequest.AddRecord(rec);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Handling errors while sending request
        /// </summary>
        /// <param name="localComp">Relevant physical component</param>
        /// <param name="reqItem">The request that failed to send</param>
        /// <param name="responseID">The response ID of same request</param>
        private void HandleErrorsInSendingRequest(FENROBEXPhysicalComponent localComp, SentRequestItem reqItem, Guid responseID)
        {
            // An untracked request has no bookkeeping to undo, so nothing is cleared.
            if (reqItem == null)
                return;

            // The first record's type decides which per-type maps and component flags are reset
            // below.
            FENROBEXRecordBase firstInRequest = reqItem.Request.GetRecords().First();

            _sentRequestsLock.EnterWriteLock();
            try
            {
                // The request is no longer tracked once this runs, so a later error for the same
                // ID finds no item and is not retried.
                _sentRequests.Remove(responseID);
            }
            finally
            {
                _sentRequestsLock.ExitWriteLock();
            }

            // Configuration requests of both kinds drop their fetch-info entry, clear the fetching
            // flag, and stamp the fetch time as now.
            if (firstInRequest is GetBaseConfigurationRecord || firstInRequest is GetInstantConfigurationRecord)
            {
                _sentRequestsLock.EnterWriteLock();
                try
                {
                    // This map is guarded by the same lock as _sentRequests.
                    _reqIDToFetchConfsInfo.Remove(responseID);
                }
                finally
                {
                    _sentRequestsLock.ExitWriteLock();
                }

                // Clearing the flag and setting the time together mark the configuration fetch as
                // finished, even though it failed.
                localComp.IsComponentFetchingConfiguration = false;
                localComp.LastTimeFetchingConfigurations = PQZDateTime.UtcNowTelroLor;
            }
            else if (firstInRequest is GetBasePQZRecord)
            {
                // Binary data requests only need their in-progress flag cleared.
                localComp.IsComponentFetchingBinaryData = false;
            }
            else if (firstInRequest is GetInstantDataRecord)
            {
                FetchParametersInfo fetchParameters;
                _sentRequestsLock.EnterWriteLock();
                try
                {
                    // The fetch parameters recorded for this request pick which interval's flag
                    // and last fetching time are updated.
                    fetchParameters = _reqIDToTimePeriod[responseID];
                    _reqIDToTimeInterval.Remove(responseID);
                }
                finally
                {
                    _sentRequestsLock.ExitWriteLock();
                }

                // The interval's last fetching time is set to now even on failure, and its
                // in-progress flag is then cleared.
                UpdateLastFetchingTimeForFetchingInterval(localComp, fetchParameters, PQZDateTime.UtcNowTelroLor);

                localComp.IsComponentFetchingInstanceData[fetchParameters] = false;
            }
            else if (firstInRequest is GetBaseDataRecord)
            {
                FetchParametersInfo fetchParameters;
                _sentRequestsLock.EnterWriteLock();
                try
                {
                    // The stored fetch parameters are taken out of the map under the write lock
                    // before the historical fetch status is updated.
                    fetchParameters = _reqIDToTimeInterval[responseID];
                    _reqIDToTimeInterval.Remove(responseID);
                }
                finally
                {
                    _sentRequestsLock.ExitWriteLock();
                }

                // Cleared before the finish-status update, so that update sees the flag as false.
                fetchParameters.IsInfoIsDifferentDueToPartNum = false;
                UpdateToFinishHistoricalDataFetchingStatus(fetchParameters, localComp);
            }
            else if (firstInRequest is GetEventsRecord)
            {
                // Event requests clear their flag and record the time of this failed attempt as
                // the last event fetch.
                localComp.IsComponentFetchingEvents = false;
                localComp.LastTimeFetchingEvents = PQZDateTime.UtcNowTelroLor;
            }
        }

        /// <summary>
        /// Handling configuration changes events
        /// </summary>
        /// <param name="eventBase">Relevant event</param>
        private void OnConfigurationChanged(EventBase eventBase)
        {
            SystemEvent systemEvent = eventBase as SystemEvent;

            if (systemEvent != null && systemEvent.ConfigurationArgs != null)
            {
                // Looks up the ComponentHandlerEnable parameter in the event's configuration
                // values; a null result means the event does not carry it.
                ConfigurationParameterAndValue tempEnabledConfParamAndVal = systemEvent.ConfigurationArgs.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ComponentHandlerEnable));

                if (tempEnabledConfParamAndVal != null)
                {
                    FENROBEXValue<bool> tempEnabletValue = tempEnabledConfParamAndVal.ConfigurationValue as FENROBEXValue<bool>;
                    bool isEnable = tempEnabletValue.Value;
                }
            }
        }

        #endregion // Private Methods

        #region Public Methods

        /// <summary>
        /// Insert to maps connectionID to componenetGuid
        /// </summary>
        /// <param name="compGuid">Guid of component</param>
        /// <param name="connectionID">Connection id of device</param>
        public void InsertComponentConnectionID(Guid compGuid, Guid connectionID)
        {
            // Both directions are written under one write lock so readers never see only one side;
            // the indexers overwrite any existing entry for the same key.
            _gatewyLock.EnterWriteLock();
            try
            {
                _componentsToConnectionIDs[compGuid] = connectionID;
                _connectionsIDsToComponents[connectionID] = compGuid;
            }
            finally
            {
                _gatewyLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Remove component from maps
        /// </summary>
        /// <param name="compGuid">Guid of component</param>
        /// <param name="connectionID">Connection id of device</param>
        public void RemoveComponentFromMappings(Guid compGuid, Guid connectionID)
        {
            _gatewyLock.EnterWriteLock();
            try
            {
                // Removes both directions together with the component's last fetch time and its
                // summary entries, all under the gateway lock.
                _componentsToConnectionIDs.Remove(compGuid);
                _connectionsIDsToComponents.Remove(connectionID);
                ComponentsToLastFetchingTime.Remove(compGuid);

                // Each summary map is checked first, so a component without an entry is simply
                // skipped.
                if (_compToIntantDataSummaryMap.ContainsKey(compGuid))
                    _compToIntantDataSummaryMap.Remove(compGuid);
                if (_compToReportDataSummaryMap.ContainsKey(compGuid))
                    _compToReportDataSummaryMap.Remove(compGuid);
                if (_compToHistoricalDataSummaryMap.ContainsKey(compGuid))
                    _compToHistoricalDataSummaryMap.Remove(compGuid);
            }
            finally
            {
                _gatewyLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Getting callbacks to send to gateway
        /// </summary>
        /// <param name="callback">Callback for usual responses</param>
        /// <param name="burstCallback">Callback for burst responses (Historical data)</param>
        public void GetResponseCallBack(out Action<Guid, Guid,
            FENROBEXRecordsContainer, IOperationStatus, Exception> callback,
            out Action<Guid, FENROBEXRecordsContainer,
            IOperationStatus, Exception> burstCallback)
        {
            // Hands out method groups bound to this instance: ResponseCallBack for regular
            // responses and ResponseBurst for burst responses.
            callback = ResponseCallBack;
            burstCallback = ResponseBurst;
        }
        #endregion // Public Methods

        #region Private Classes

        /// <summary>
        /// Thread-safe FIFO of serialized requests. Writers take the exclusive lock, and Peek takes
        /// the shared lock so several threads can peek at once.
        /// </summary>
        private class RequestQueue
        {
            #region Private Members
            private Queue<byte[]> _queue;

            private ReaderWriterLockSlim _queueLock;
            #endregion // Private Members

            #region Ctor
            /// <summary>
            /// Create new queue empty request queue
            /// </summary>
            public RequestQueue()
            {
                _queue = new Queue<byte[]>();
                _queueLock = new ReaderWriterLockSlim();
            }
            #endregion // Ctor

            #region Properties
            /// <summary>
            /// Number of requests in the queue
            /// </summary>
            public int Count
            {
                get
                {
                    return _queue.Count;
                }
            }
            #endregion // Properties

            #region Public Methods
            /// <summary>
            /// Push request to queue
            /// </summary>
            /// <param name="request">Request in byte format</param>
            public void Enqueue(byte[] request)
            {
                _queueLock.EnterWriteLock();
                try
                {
                    _queue.Enqueue(request);
                }
                finally
                {
                    _queueLock.ExitWriteLock();
                }
            }

            /// <summary>
            /// Poll the first request in the queue
            /// </summary>
            /// <returns> First request in the queue </returns>
            public byte[] Dequeue()
            {
                // Takes the write lock because it changes the queue. Queue.Dequeue throws
                // InvalidOperationException when the queue is empty, so callers check Count first.
                _queueLock.EnterWriteLock();
                try
                {
                    return _queue.Dequeue();
                }
                finally
                {
                    _queueLock.ExitWriteLock();
                }
            }

            /// <summary>
            /// Peek the first request in the queue
            /// </summary>
            /// <returns> First request in the queue </returns>
            public byte[] Peek()
            {
                // Queue.Peek also throws on an empty queue; the read lock lets concurrent peeks
                // run while excluding Enqueue and Dequeue.
                _queueLock.EnterReadLock();
                try
                {
                    return _queue.Peek();
                }
                finally
                {
                    _queueLock.ExitReadLock();
                }
            }
            #endregion // Public Methods
        }

        /// <summary>
        /// Tracks one outgoing request in _sentRequests. HandleErrorRecord compares Attempts with
        /// the configured limit, increments it before each resend, and may replace Request with a
        /// split version.
        /// </summary>
        private class SentRequestItem
        {
            #region Properties

            /// <summary>
            /// Request outgoing to device, relevant to this reponse
            /// </summary>
            public FENROBEXRequest Request { get; set; }

            /// <summary>
            /// Number of attempts to handle the request
            /// </summary>
            public int Attempts { get; set; }

            #endregion // Properties

            #region Ctor

            /// <summary>
            /// Initialization
            /// </summary>
            /// <param name="request">Request outgoing to device, relevant to this reponse </param>
            public SentRequestItem(FENROBEXRequest request)
            {
                Request = request;
                // The first send counts as attempt 1, so the configured limit is the number of
                // retries after that send.
                Attempts = 1;
            }

            #endregion // Ctor
        }

        /// <summary>
        /// Groups a historical data request, possibly split into several records by measurement
        /// parameters, with its fetch parameters and the end time of the last request.
        /// </summary>
        private class DataRequestAndInterval
        {
            #region Properties

            public List<GetBaseDataRecord> GetBaseDataRecordList { get; private set; }

            public FetchParametersInfo RequestTimeInterval { get; private set; }

            /// <summary>
            /// Settable, unlike the other members, so the end time can move after construction.
            /// </summary>
            public long LastRequestEnd { get; set; }

            #endregion // Properties

            #region Ctor

            /// <summary>
            /// Initialization
            /// </summary>
            /// <param name="getBaseDataRecordList">Historical data request. may be seperated to sereval records by measurements parameters</param>
            /// <param name="lastRequestEnd">Fetching interval after time shifting</param>
            public DataRequestAndInterval(List<GetBaseDataRecord> getBaseDataRecordList, long lastRequestEnd, FetchParametersInfo timeInterval)
            {
                GetBaseDataRecordList = getBaseDataRecordList;
                LastRequestEnd = lastRequestEnd;
                RequestTimeInterval = timeInterval;
            }

            #endregion // Ctor
        }

        /// <summary>
        /// Pairs a configuration request record with the fetch-configurations info it was built
        /// from.
        /// </summary>
        private class ConfRequestAndInterval
        {
            #region Properties

            public GetBaseConfigurationRecord RequestRecord { get; private set; }

            public FetchConfsInfo FetchConfigurationsInfo { get; private set; }

            #endregion // Properties

            #region Ctor
            /// <summary>
            /// Initialization
            /// </summary>
            /// <param name="confRec"> Request reccord for configurations</param>
            /// <param name="fetchConfigurationsInfo"> All add present configurations of reccord and relevant start and end dates</param>
            public ConfRequestAndInterval(GetBaseConfigurationRecord confRec, FetchConfsInfo fetchConfigurationsInfo)
            {
                RequestRecord = confRec;
                FetchConfigurationsInfo = fetchConfigurationsInfo;
            }

            #endregion // Ctor
        }

        /// <summary>
        /// Pairs an event request record with the start time it fetches from; both are read-only
        /// after construction.
        /// </summary>
        private class EventRequest
        {
            #region Properties

            public GetEventsRecord RequestRecord { get; private set; }

            public long LastRequestEnd { get; private set; }

            #endregion // Properties

            #region Ctor
            /// <summary>
            /// Initialization
            /// </summary>
            /// <param name="getEventsRecord"> Request reccord for events</param>
            /// <param name="lastRequestEnd"> Relevant start date for fetching</param>
            public EventRequest(GetEventsRecord getEventsRecord, long lastRequestEnd)
            {
                RequestRecord = getEventsRecord;
                LastRequestEnd = lastRequestEnd;
            }

            #endregion // Ctor
        }
        #endregion // Private Classes
    }
}
