/*
 * Handles a physical component's replies to configuration fetch requests, and builds any follow-up
 * requests. ConfigurationResponse looks up the sent request and its FetchConfsInfo under
 * _sentRequestsLock and merges duplicate base configuration records. It then either applies the
 * collected values to the component or queues another request through FinishHandleConfiguration.
 * Follow-up requests come from three sources: PrepareEnabledConfsForReq, which walks a fixed index
 * space of enable flags; GetAllEnabledConfs, which lists parameters for the enabled channels,
 * feeders and networks; and PrepareBaseConfRecord, which drains that list in bounded batches.
 * FetchConfsInfo carries the progress between rounds: counters, enabled sets, remaining parameters
 * and accumulated values. Smaller helpers read the device clock and mark a component's connection
 * as failed.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using FENROBEX.AddOn.HostView;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Server.Components.Enums;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using FENROBEX.Service;
using TelroLor;
using HostViewStatusCode = FENROBEX.AddOn.HostView.StatusCode;

#endregion

namespace FENROBEX.Server.Managers.DataFetcher
{
    public partial class FENROBEXDataFetcherManager : FENROBEXService
    {
        /// <summary>
        /// Processes one response for reqID. The id must be registered in both
        /// _reqIDToFetchConfsInfo and _sentRequests, because the indexers throw
        /// KeyNotFoundException otherwise. The records list is changed in place: duplicate base
        /// configuration records are merged and removed. Each base record either continues the
        /// fetch with a new request, which returns early and leaves the component flagged as
        /// fetching, or completes it.
        /// </summary>
        private void ConfigurationResponse(FENROBEXPhysicalComponent localComp, Guid reqID, List<FENROBEXRecordBase> records)
        {
            // The read lock only covers the lookup. If an indexer throws, the finally block still
            // releases the lock.
            _sentRequestsLock.EnterReadLock();
            SentRequestItem sentRequest;
            FetchConfsInfo fetchConfsInfo;
            try
            {
                fetchConfsInfo = _reqIDToFetchConfsInfo[reqID];
                sentRequest = _sentRequests[reqID];
            }
            finally
            {
                _sentRequestsLock.ExitReadLock();
            }


            // check if need to set new configurations
            #region MergeConfigurationRecords

            BaseConfigurationRecord fullConfigurationRecord = null;
            // Walks backwards so that RemoveAt(i) never shifts an index still to be visited. The
            // highest-index base record becomes the accumulator, and every earlier one is folded
            // into it and removed. Example: [A(base), X, B(base)] gives B as the accumulator; at
            // i=0, A's entries merge into B and A is removed, leaving [X, B].
            for (int i = records.Count - 1; 0 <= i; i--)
                if (records[i].RecordType == RecordType.GetBaseConfigurationRecord)
                {
                    // Records that carry this RecordType but are not BaseConfigurationRecord
                    // instances are left untouched in the list.
                    if (records[i] is BaseConfigurationRecord bcRecord)
                    {
                        if (null == fullConfigurationRecord)
                        {
                            fullConfigurationRecord = bcRecord;
                        }
                        else
                        {
                            foreach (var kvPair in bcRecord.TimeToConfigurationContainerDictionary)
                            {
                                var issuedTime = kvPair.Key;
                                // Entries with the same issued time are merged by appending values
                                // to the accumulator's container. A new time adds the incoming
                                // container object itself, not a copy.
                                if (false ==
                                    fullConfigurationRecord.TimeToConfigurationContainerDictionary.TryGetValue(
                                        issuedTime,
                                        out var configurationParameterAndValueContainer))
                                {
                                    fullConfigurationRecord.TimeToConfigurationContainerDictionary.Add(issuedTime,
                                        kvPair.Value);
                                }
                                else
                                {
                                    configurationParameterAndValueContainer.AddRange(kvPair.Value);
                                }
                            }

                            //removing bcRecord from records
                            records.RemoveAt(i);
                        }
                    }
                }

            #endregion

            // The flag records that at least one base record was handled. The time stays MinValue
            // unless some round reaches the completion branch. Together they decide at the end
            // whether the component's fetching state is cleared.
            bool fLastTimeOfFetchConfigurationsReceived = false;
            var lastReceivedConfigurationTime = PQZDateTime.MinValue;
            foreach (FENROBEXRecordBase record in records)
            {
                if (record is BaseConfigurationRecord record2)
                {
                    fLastTimeOfFetchConfigurationsReceived = true;
                    // The first record of the original request supplies the time window. Every
                    // follow-up request reuses stc's StartTime and EndTime, so the window stays
                    // the same across all rounds of one fetch.
                    var stc = sentRequest.Request.GetRecord(0) as GetBaseConfigurationRecord;
                    PQZDateTime fetchedTimeConfEndTime = stc.EndTime;
                    PQZDateTime fetchConfStartTime = stc.StartTime;

                    //gets all the channel configs that we need
                    HashSet<uint> chConfsSet = null;
                    HashSet<uint> foSet = null;
                    HashSet<uint> netSet = null;
                    // In FetchOnlyEnabled mode the response holds enable flags. GetAllEnabledCh
                    // turns them into channel, feeder and network sets, which are published on the
                    // component at once.
                    if (fetchConfsInfo.FetchConf == FetchConfEnum.FetchOnlyEnabled)
                    {
                        GetAllEnabledCh(localComp, record2.TimeToConfigurationContainerDictionary,
                            fetchConfsInfo,
                            out chConfsSet, out foSet, out netSet);
                        localComp.EnabledChannelSet = chConfsSet;
                        localComp.EnabledNetSet = netSet;
                        localComp.EnabledFeederSet = foSet;
                    }
                    else if (fetchConfsInfo.FetchConf == FetchConfEnum.FetchAllEnabled ||
                             fetchConfsInfo.FetchConf == FetchConfEnum.FetchAllChangesEnabled)
                    {
                        // Values are gathered by issued time into DateToConfsAndVals, merging
                        // containers that share a time. They are only applied once ConfBaseList
                        // shows that nothing remains to ask for.
                        if (fetchConfsInfo.DateToConfsAndVals == null)
                            fetchConfsInfo.DateToConfsAndVals = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
                        foreach (var kvPair in record2.TimeToConfigurationContainerDictionary)
                        {
                            var issuedTime = kvPair.Key;
                            if (false ==
                                fetchConfsInfo.DateToConfsAndVals.TryGetValue(
                                    issuedTime,
                                    out var configurationParameterAndValueContainer))
                            {
                                fetchConfsInfo.DateToConfsAndVals.Add(issuedTime,
                                    kvPair.Value);
                            }
                            else
                            {
                                configurationParameterAndValueContainer.AddRange(kvPair.Value);
                            }
                        }

                        // there is no more next requests need to be initiated. because we did one request that brings us ALL configurations every time period.
                        if (0 == fetchConfsInfo.ConfBaseList.Count)
                        {
                            var orderDateToConfVal = this.FilterConfsBeforeSavingToDB(localComp,
                                fetchConfsInfo.DateToConfsAndVals, fetchConfsInfo);
                            // Tracks the earliest issued time whose application changed validity.
                            // MaxValue means no change occurred, and then
                            // UpdateFetchingPrmDueToConfsChange is not called.
                            PQZDateTime toStart = PQZDateTime.MaxValue;


                            var leftoversToSetManualy =
                                new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
                            // FeederTopologyType values are pulled out of each container into
                            // leftoversToSetManualy. They are applied below as channel topology
                            // rather than directly.
                            var customSupportedConfigurations = new HashSet<StandardConfigurationEnum>()
                                {StandardConfigurationEnum.FeederTopologyType};

                            foreach (var kvp in orderDateToConfVal)
                            {
                                // filtering configurations that needs to be updated seperately
                                this.FilterConfigurationsThatNeedToBeHandeledSeperately(kvp.Key, kvp.Value,
                                    customSupportedConfigurations,
                                    ref leftoversToSetManualy);

                                // A container emptied by the filtering above is skipped, so
                                // nothing is set for that time.
                                if (kvp.Value.Count == 0)
                                    continue;
                                localComp.SetConfigurationWithoutIsValidChange(kvp.Value, kvp.Key,
                                    out var isValidChanged);
                                // Keeps the minimum over all times. Example: if validity changes
                                // at both T2 and an earlier T1, toStart ends as T1.
                                if (isValidChanged == true && kvp.Key < toStart)
                                    toStart = kvp.Key;
                            }

                            // setting the leftovers using proper channel topology set, using memery back up of the feeder topology
                            {
                                // The leftover feeder topology values are sorted and expanded into
                                // channel topology configurations inside the request window.
                                var feederTopologySorted =
                                    this.GetFeederTopologyTypeSorted(leftoversToSetManualy);
                                var chTopConf =
                                    this.AddChTopologyFromFeederTopologyType(localComp, fetchConfStartTime,
                                        fetchedTimeConfEndTime, feederTopologySorted);

                                foreach (var chTopVal in chTopConf)
                                {
                                    // Each converted entry goes through both setters. Only the
                                    // first one reports a validity change, and that report feeds
                                    // toStart.
                                    localComp.SetConfigurationWithoutIsValidChange(chTopVal.Value, chTopVal.Key,
                                        out var isValidChanged);
                                    localComp.SetConfigurations(chTopVal.Value, chTopVal.Key, "");
                                    if (isValidChanged == true && chTopVal.Key < toStart)
                                        toStart = chTopVal.Key;
                                }

                                // Fetching parameters are rewound to the earliest time whose
                                // validity changed, and only when such a time exists.
                                if (toStart != PQZDateTime.MaxValue)
                                    UpdateFetchingPrmDueToConfsChange(localComp, toStart);
                            }
                        }
                    }

                    // need to ask configurations from device again because there is more to ask
                    // create new request for configurations
                    var newRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);

                    // channel configurations
                    if (fetchConfsInfo.FetchConf == FetchConfEnum.FetchOnlyEnabled)
                    {
                        // The enabled sets are kept on the fetch info for later rounds. The next
                        // enable-flag batch continues after the NumOfConfsTillNow positions
                        // already requested.
                        fetchConfsInfo.EnabledCh = chConfsSet;
                        fetchConfsInfo.EnabledFeeders = foSet;
                        fetchConfsInfo.EnabledNetworks = netSet;
                        var confs = this.PrepareEnabledConfsForReq(fetchConfsInfo.NumOfConfsTillNow,
                            FENROBEXDataFetcherManager.MAX_CONF_IN_SINGLE_REC);
                        // A non-empty batch advances the counter by its size and sends one base
                        // record over the same window. An empty batch means every enable flag has
                        // been requested.
                        if (0 < confs.Count)
                        {
                            fetchConfsInfo.NumOfConfsTillNow += (uint) confs.Count;

                            if (fetchConfsInfo.FetchConf == FetchConfEnum.FetchOnlyEnabled)
                                stc = new GetBaseConfigurationRecord(null, fetchConfStartTime,
                                    fetchedTimeConfEndTime, confs, false, false);
                            newRequest.AddRecord(stc);
                        }
                        else
                        {
                            // With enable flags exhausted, the fetch switches to a fresh
                            // FetchAllEnabled info. Its parameter list covers everything enabled,
                            // including the enable flags themselves. The first batch is sent
                            // together with an instant-configuration request.
                            fetchConfsInfo = new FetchConfsInfo(fetchConfsInfo.FetchStartTime,
                                FetchConfEnum.FetchAllEnabled);
                            fetchConfsInfo.EnabledCh = chConfsSet;
                            fetchConfsInfo.EnabledFeeders = foSet;
                            fetchConfsInfo.EnabledNetworks = netSet;
                            var allEnabledConfs = this.GetAllEnabledConfs(chConfsSet, foSet, netSet, true);
                            fetchConfsInfo.ConfBaseList = allEnabledConfs;

                            var instantConfs = this.GetInstantConfs();

                            // Stamped when the instant request is built, not when its response
                            // arrives.
                            localComp.LastTimeOfFetchInstantConfigurations = PQZDateTime.UtcNowTelroLor;

                            // Moves up to 200 parameters from the new ConfBaseList into base
                            // records on newRequest.
                            PrepareBaseConfRecord(fetchConfsInfo, stc.StartTime,
                                fetchedTimeConfEndTime, newRequest);
                            var instRecord = new GetInstantConfigurationRecord(localComp.CompGuid,
                                instantConfs);
                            newRequest.AddRecord(instRecord);
                        }

                        // Both branches reach this call, so FetchOnlyEnabled mode always continues
                        // with another request and never completes in this pass.
                        this.FinishHandleConfiguration(localComp, newRequest, fetchConfsInfo);
                    }
                    else
                    {
                        // In FetchOnlyChanges mode, a response listing change times triggers a
                        // follow-up FetchAllChangesEnabled round. That round covers the channels
                        // and networks GetRelevantNetCh picks out. With no change times the code
                        // falls through to completion.
                        if (fetchConfsInfo.FetchConf == FetchConfEnum.FetchOnlyChanges)
                        {
                            if (0 < record2.TimeToConfigurationContainerDictionary.Count)
                            {
                                GetAllEnabledCh(localComp, record2.TimeToConfigurationContainerDictionary,
                                    fetchConfsInfo,
                                    out chConfsSet, out foSet, out netSet);
                                localComp.EnabledChannelSet = chConfsSet;
                                localComp.EnabledNetSet = netSet;
                                localComp.EnabledFeederSet = foSet;

                                GetRelevantNetCh(record2.TimeToConfigurationContainerDictionary,
                                    chConfsSet, netSet, out var chSetToAsk,
                                    out var netSetToAsk);

                                // The new info takes the narrowed channel set from
                                // GetRelevantNetCh. Feeders and the stored network set come from
                                // GetAllEnabledCh unchanged.
                                fetchConfsInfo = new FetchConfsInfo(fetchConfsInfo.FetchStartTime,
                                    FetchConfEnum.FetchAllChangesEnabled);
                                fetchConfsInfo.EnabledCh = chSetToAsk;
                                fetchConfsInfo.EnabledFeeders = foSet;
                                fetchConfsInfo.EnabledNetworks = netSet;
                                var allEnabledConfs2 =
                                    this.GetAllEnabledConfs(chSetToAsk, foSet, netSetToAsk, true);
                                fetchConfsInfo.ConfBaseList = allEnabledConfs2;

                                if (0 < allEnabledConfs2.Count)
                                {
                                    PrepareBaseConfRecord(fetchConfsInfo, stc.StartTime, fetchedTimeConfEndTime,
                                        newRequest);
                                    this.FinishHandleConfiguration(localComp, newRequest, fetchConfsInfo);
                                    // continue skips the completion steps, so the fetch stays open
                                    // and lastReceivedConfigurationTime stays MinValue for this
                                    // record.
                                    continue;
                                }
                            }
                        }
                        else if ((fetchConfsInfo.FetchConf == FetchConfEnum.FetchAllEnabled ||
                                  fetchConfsInfo.FetchConf == FetchConfEnum.FetchAllChangesEnabled) &&
                                 0 < fetchConfsInfo.ConfBaseList.Count) // there are more configs to ask
                        {
                            // FetchAll modes with parameters still left in ConfBaseList send the
                            // next batch of up to 200 and stay open.
                            PrepareBaseConfRecord(fetchConfsInfo, stc.StartTime, fetchedTimeConfEndTime,
                                newRequest);
                            this.FinishHandleConfiguration(localComp, newRequest, fetchConfsInfo);
                            continue;
                        }

                        // Reaching this point means no further round is needed. The request's end
                        // time becomes the component's last response time and the end of its
                        // historical configuration interval.
                        lastReceivedConfigurationTime = fetchedTimeConfEndTime;

                        localComp.InsertHistoricalDataLastTimeInInterval(0,
                            lastReceivedConfigurationTime.TicksTelroLor,
                            FetchTypeEnum.Configurations);
                        localComp.LastResponseTimeOfFetchConfigurations =
                            lastReceivedConfigurationTime;
                    }
                }
                else if (record is InstantConfigurationRecord configurationRecord)
                {
                    // Instant values are applied at the current UTC time, and any validity change
                    // they cause is ignored.
                    localComp.SetConfigurationWithoutIsValidChange(configurationRecord.Configuration,
                        PQZDateTime.UtcNowTelroLor, out var _);
                }
            }

            // The entries for this reqID are removed in every case. Follow-up requests carry new
            // Guids and do not reuse it.
            this._sentRequestsLock.EnterWriteLock();
            try
            {
                this._reqIDToFetchConfsInfo.Remove(reqID);
                this._sentRequests.Remove(reqID);
            }
            finally
            {
                _sentRequestsLock.ExitWriteLock();
            }

            // A base record was handled but no round completed, so a follow-up request is pending.
            // The component stays marked as fetching. A response holding only instant records
            // falls through and clears the flag.
            if (fLastTimeOfFetchConfigurationsReceived && lastReceivedConfigurationTime == PQZDateTime.MinValue)
            {
                return;
            }

            localComp.LastTimeFetchingConfigurations = PQZDateTime.UtcNowTelroLor;
            localComp.IsComponentFetchingConfiguration = false;
        }

        /// <summary>
        /// Reads the device clock with a single blocking instant-configuration request for
        /// TimeMsSource. Returns true only when the first response record is an
        /// InstantConfigurationRecord that holds that value. Error records and exceptions are
        /// logged as warnings and yield false.
        /// </summary>
        private bool TryGetCurDeviceTime(FENROBEXPhysicalComponent localComp, out PQZDateTime curDeviceTime)
        {
            // Assigned first so the out parameter already has a value on the exception path and
            // the error-record path.
            curDeviceTime = PQZDateTime.MinValue;
            var deviceClockSource =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.TimeMsSource);
            var confs = new List<ConfigurationParameterBase> {deviceClockSource};

            var request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            var getTimeRecord = new GetInstantConfigurationRecord(Guid.Empty, confs);
            request.AddRecord(getTimeRecord);
            try
            {
                var response = localComp.DeviceGateway.RequestDevice(request, true, false,
                    GatewayConnectionTypeEnum.LongTerm, DeviceGatewayRequestAproach.RequestDevice);
                if (response.GetRecord(0) is InstantConfigurationRecord rec)
                {
                    if (rec.Configuration.TryGetConfigurationValue(deviceClockSource, out curDeviceTime))
                    {
                        return true;
                    }
                }
                else
                {
                    // Error records are logged with their status. Any other record type falls
                    // through silently to false.
                    if (response.GetRecord(0) is ErrorRecord errRec)
                    {
                        WriteMessageLog(
                            $"Fetcing configurations from G5: Failed to get device time {errRec.Status}",
                            EventLogEntryType.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                // A thrown request may mean a lost connection, so the exception text is checked
                // before logging.
                UpdateConnectStatusToFailIfNeeded(localComp, ex.Message);
                WriteMessageLog("Fetcing configurations from G5: Failed to get device time " + ex.Message,
                    EventLogEntryType.Warning);
            }

            return false;
        }

        /// <summary>
        /// Matches by substring: the message must contain the name of PQZStatus.MemberNotFound or
        /// of HostView ConnectionTimeout. A null message would throw from Contains.
        /// </summary>
        internal static void UpdateConnectStatusToFailIfNeeded(FENROBEXPhysicalComponent localComp, string message)
        {
            if (message.Contains(PQZStatus.MemberNotFound.ToString()) ||
                message.Contains(HostViewStatusCode.ConnectionTimeout
                    .ToString()))
                UpdateConnectionsStatusToFailed(localComp);
        }

        /// <summary>
        /// Has no effect if the component is already in the errors-occurred status, so repeated
        /// calls leave it unchanged. An active file fetch is moved to waiting, or to completed when
        /// FetchFilesOnDemandOnly is true, before the status is set.
        /// </summary>
        internal static void UpdateConnectionsStatusToFailed(FENROBEXPhysicalComponent localComp)
        {
            if (localComp.FetchingDataStatus !=
                FetchingDataStatusEnum.ConnectedButUnableToFetchContinuouslyAndErrorsOccurred)
            {
                if (localComp.FileFetcherStatus == FileFetcherStatusEnum.FetchingFilesFromDevice)
                {
                    localComp.TryGetLastConfiguration(StandardConfigurationEnum.FetchFilesOnDemandOnly, out bool val);
                    if (val == false)
                        localComp.FileFetcherStatus = FileFetcherStatusEnum.WaitingToFetchFilesFromDevice;
                    else
                        localComp.FileFetcherStatus = FileFetcherStatusEnum.FetchingFilesFromDeviceCompletedSuccessFully;
                }
                localComp.FetchingDataStatus = 
                    FetchingDataStatusEnum.ConnectedButUnableToFetchContinuouslyAndErrorsOccurred;

            }
        }

        #region Config Requests

        #region Helpers

        /// <summary>
        /// Fills newRequest with GetBaseConfigurationRecords until 200 parameters have been taken
        /// in total or ConfBaseList is empty. Each record holds at most MAX_CONF_IN_SINGLE_REC
        /// parameters. Example: with 250 parameters left, exactly 200 move into the request and 50
        /// remain for the next response.
        /// </summary>
        private static void PrepareBaseConfRecord(FetchConfsInfo fetchConfsInfo, PQZDateTime prevReqStartTime,
            PQZDateTime prevReqEndTime, FENROBEXRequest newRequest)
        {
            int maxNumOfConfRemainingForSingleNonBuffReq = 200;
            while (true)
            {
                var remainingConfNumAddToReq = maxNumOfConfRemainingForSingleNonBuffReq;
                // Stops once the 200-parameter budget is spent. The subtraction below can bring it
                // exactly to zero.
                if (0 >= remainingConfNumAddToReq)
                    break;
                var configRecords = AddConfigurationsUntillMax(fetchConfsInfo, MAX_CONF_IN_SINGLE_REC,
                    remainingConfNumAddToReq);
                // An empty batch means ConfBaseList is drained, or the per-record limit is not
                // positive, so the loop ends.
                if (0 == configRecords.Count)
                    break;

                maxNumOfConfRemainingForSingleNonBuffReq -= configRecords.Count;
                var stc = new GetBaseConfigurationRecord(null, prevReqStartTime,
                    prevReqEndTime, configRecords, false, false);
                newRequest.AddRecord(stc);
            }
        }

        /// <summary>
        /// Takes parameters from the end of ConfBaseList backwards and removes each one as it is
        /// taken. The list therefore shrinks permanently, and the last-added parameters are
        /// requested first. The batch size is the smaller of maxConfsInSingleReq and
        /// remainingConfNumAddToReq.
        /// </summary>
        private static List<ConfigurationParameterBase> AddConfigurationsUntillMax(FetchConfsInfo fetchConfsInfo,
            int maxConfsInSingleReq, int remainingConfNumAddToReq)
        {
            var configRecords = new List<ConfigurationParameterBase>(maxConfsInSingleReq);
            var recsInCurrentRequest = 0;

            for (var i = fetchConfsInfo.ConfBaseList.Count - 1; 0 <= i; i--)
            {
                if (recsInCurrentRequest >= maxConfsInSingleReq || recsInCurrentRequest >= remainingConfNumAddToReq)
                    break;
                configRecords.Add(fetchConfsInfo.ConfBaseList[i]);
                fetchConfsInfo.ConfBaseList.RemoveAt(i);
                recsInCurrentRequest++;
            }

            return configRecords;
        }

        /// <summary>
        /// Walks a flat 1-based index space: positions 1–368 are channel EnableEvaluation, 369–400
        /// are network/feeder indices 1–32 with the flag false, and 401–432 are indices 1–32 with
        /// the flag true. It returns at most maxConfsInSingleReq items. Past 432 it returns an
        /// empty list, which makes the caller switch modes.
        /// </summary>
        private List<ConfigurationParameterBase> PrepareEnabledConfsForReq(uint currentNumOfConfToContinueWith,
            int maxConfsInSingleReq)
        {
            var confs = new List<ConfigurationParameterBase>();
            // The argument counts positions already requested, so the increment turns it into the
            // first position still to ask. The caller adds the returned Count to its own counter,
            // since this is a copy.
            currentNumOfConfToContinueWith++;

            for (uint ch = currentNumOfConfToContinueWith; ch <= 368u; ch++)
            {
                var confEnableEv =
                    new ChannelConfiguration(StandardConfigurationEnum.EnableEvaluation, FENROBEXType.BOOL,
                        ch);
                if (confs.Count < maxConfsInSingleReq)
                {
                    confs.Add(confEnableEv);
                    currentNumOfConfToContinueWith++;
                }
                else
                    return confs;
            }

            // Subtracting 368 maps the running position onto 1–32. Example: 360 already requested
            // with a limit of 20 gives channels 361–368 (8), then indices 1–12 here, and the
            // method returns at index 13. The caller's counter becomes 380, and the next call
            // resumes at index 13.
            for (uint foNetTopIndx = currentNumOfConfToContinueWith - 368u;
                foNetTopIndx <= 32u;
                foNetTopIndx++)
            {
                var confEnableEv =
                    new NetworkFeederConfiguration(StandardConfigurationEnum.EnableEvaluation, FENROBEXType.BOOL,
                        foNetTopIndx, false);
                if (confs.Count < maxConfsInSingleReq)
                {
                    confs.Add(confEnableEv);
                    currentNumOfConfToContinueWith++;
                }
                else
                    return confs;
            }

            // After the previous loop completes, the position is at least 401, so this start is at
            // least 1. Once the position passes 432 the start exceeds 32 and nothing is added.
            for (var foNetIsolatedTopIndx = currentNumOfConfToContinueWith - 32u - 368u;
                foNetIsolatedTopIndx <= 32u;
                foNetIsolatedTopIndx++)
            {
                var confEnableEv =
                    new NetworkFeederConfiguration(StandardConfigurationEnum.EnableEvaluation, FENROBEXType.BOOL,
                        foNetIsolatedTopIndx, true);
                if (confs.Count < maxConfsInSingleReq)
                {
                    confs.Add(confEnableEv);
                    currentNumOfConfToContinueWith++;
                }
                else
                    return confs;
            }

            return confs;
        }


        /// <summary>
        /// Builds the full parameter list for one FetchAll round. Each call passes a parameter, the
        /// enabled set and an index range to GetChConfs, GetFeederConfs or GetNetConfs, which
        /// append to allEnabledConfs. Order matters: AddConfigurationsUntillMax consumes from the
        /// end, so the network descriptions are requested first.
        /// </summary>
        private List<ConfigurationParameterBase> GetAllEnabledConfs(HashSet<uint> enabledCh,
            HashSet<uint> enabledFeeders, HashSet<uint> enabledNetworks, bool withEnableConfFlag)
        {
            var allEnabledConfs = new List<ConfigurationParameterBase>();
            var confBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
               .EnableEvaluation);

            // withEnableConfFlag adds EnableEvaluation for channels, feeders and networks. Without
            // it only the descriptive and setting parameters are listed.
            if (withEnableConfFlag)
                GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 368u); // EnableEvaluation

            //CtPrimaryCurrent
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .CtPrimaryCurrent);
            // Index ranges vary by parameter: 49–208 for this group, 33–208 and 1–32 for later
            // groups, and 1–368 for channel descriptions.
            GetChConfs(confBase, enabledCh, allEnabledConfs, 49u, 208u);
            //CtSecondaryCurrent
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(
                    StandardConfigurationEnum.CtSecondaryCurrent);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 49u, 208u);
            //VtPrimaryVoltage
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .VtPrimaryVoltage);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 49u, 208u);
            //VtSecondaryVoltage
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .VtSecondaryVoltage);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 49u, 208u);
            //VtConnection
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.VtConnection);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 49u, 208u);
            //PhaseAngleUnbalance
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .PhaseAngleUnbalance);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 33u, 208u);
            //VoltageUnbalance
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .VoltageUnbalance);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 33u, 208u);
            //NominalVoltage
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NominalVoltage);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 33u, 208u);
            //NominalFrequency
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .STD_NOMINAL_FREQUENCY);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 33u, 208u);
            //HarmonicsSubGroups
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .HarmonicsSubGroups);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 32u);
            //GetMeasuremtnsInFormatITI
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .GetMeasuremtnsInFormatITI);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 33u, 208u);
            //GetHistogramInFormatITI
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .GetHistogramInFormatITI);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 33u, 208u);
            //UserDescription
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .UserDescription);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 368u);

            confBase = 
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .GetWavesOnTrigger);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 32u);
            confBase = 
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .TriggerTypeForWavesByTimer);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 32u);

            confBase = 
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .ClientDescriptionSN);
            // Added once, outside any channel range. The returned list therefore always holds at
            // least this entry, whatever the enabled sets are.
            allEnabledConfs.Add(confBase);
            confBase = 
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .ClientDescriptionHW);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 368u);
            confBase = 
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .ClientDescriptionSW);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 32u);
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .ClientDescriptionFW);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 32u);
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .ClientDescriptionBOOT);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 32u);
            confBase = 
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .ProbeDescriptionWB);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 32u);
            confBase = 
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .ProbeDescriptionMCT);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 32u);
            confBase = 
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .ProbeDescriptionSC);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 32u);
            confBase = 
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .ProbeDescriptionLF);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 32u);
            confBase = 
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .ProbeDescriptionHF);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 32u);
            confBase = 
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                .ProbeDescriptionSF);
            GetChConfs(confBase, enabledCh, allEnabledConfs, 1u, 32u);
            confBase =
                StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .FeederTopologyType);
            // The feeder parameters follow the channel ones and use the feeder set with indices
            // 1–32.
            GetFeederConfs(confBase, enabledFeeders, allEnabledConfs, 1u, 32u);

            if (withEnableConfFlag)
            {
                confBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .EnableEvaluation);
                GetFeederConfs(confBase, enabledFeeders, allEnabledConfs, 1u, 32u); //EnableEvaluation
            }

            confBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                .UserDescription);
            GetFeederConfs(confBase, enabledFeeders, allEnabledConfs, 1u, 32u); //UserDescript
            if (withEnableConfFlag)
            {
                confBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .EnableEvaluation);
                GetNetConfs(confBase, enabledNetworks, allEnabledConfs, 1u, 32u); //EnableEvaluation
            }

            confBase = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                .UserDescription);
            GetNetConfs(confBase, enabledNetworks, allEnabledConfs, 1u, 32u); //UserDescript

            return allEnabledConfs;
        }

        /// <summary>
        /// Returns the channels, among those numbered 32 or below in chSet, for which the component
        /// has no stored TOPOLOGY value at the earliest time. An empty chSet gives an empty result.
        /// </summary>
        private HashSet<uint> FindTopologyNotExistInCh(FENROBEXPhysicalComponent localComp, HashSet<uint> chSet)
        {
            // Queries the one-tick window [MinValue, MinValue+1) of stored configuration.
            var prevTime = PQZDateTime.MinValue.TicksTelroLor;
            var topConf =
                (StandardConfiguration) StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum
                    .TOPOLOGY);
            var chSetToRemove = new HashSet<uint>();
            
            var allTopologyConfigs = new List<ConfigurationParameterBase>();
            foreach (var chIndex in chSet)
            {
                if(chIndex > 32) // Not topology
                    continue;
                var topologyConfigChannel = new ChannelConfiguration(topConf, chIndex);
                allTopologyConfigs.Add(topologyConfigChannel);
            }
            // All topology keys are fetched in one call. A channel is then reported when the
            // result lacks an entry for its key.
            var confVals = localComp.GetConfigurationByTime(allTopologyConfigs, prevTime, prevTime + 1);
                   
            foreach (var allTopologyConfig in allTopologyConfigs)
            {
                if (confVals.ContainsKey(allTopologyConfig) == false)
                {
                    var chIndex = ((ChannelConfiguration) allTopologyConfig).Channel;
                    chSetToRemove.Add(chIndex);
                }
            }

            return chSetToRemove;
        }

        #endregion

        #endregion
    }
}
