/*
 * Plans and tracks historical data fetching for one physical component. The code works out the
 * next request window from the last response, the device database bounds, the limit window and the
 * processing status. It snaps each window to the fetch interval grid and to configuration-change
 * times, then splits the parameter list into records to build a request. Per-fetch state, such as
 * fetching flags, last fetch times and last data end times, lives in separate dictionaries for
 * normal and refetch mode, chosen by DataFetchInfo.IsRefetchMode. The code also decides when every
 * relevant sync has delivered enough data to start historical calculation, and it guards the
 * shared maps with historicalDataPrmsLock.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace FENROBEX.Server.Managers.DataFetcher
{
    public partial class FENROBEXDataFetcherManager : FENROBEXService
    {
        #region historical case
        /// <summary>
        /// build next request times
        /// according to status, start times , duration and limit times
        /// </summary>
        /// <param name="isCloseToDBEndTime">set to false when call the mehtod</param>
        /// <returns> </returns>
        private bool BuildNextHistoricalDataStartAndEndTimeRequest(FENROBEXPhysicalComponent comp, PQZStatus status, FetchParametersInfo fetchParametersInfo,
            long maxRequestDurationForHistoricalData, long requestStartTime, long requestEndTime, long responseStartTime, long responseEndTime,
            long deviceDBStartTime, long deviceDBEndTime, long limitStartTime, long limitEndTime, out bool isCloseToDBEndTime, out long nextRequestSyncStartTime, out long nextRequestSyncEndTime)
        {
            bool result = false;
            // Both sync outputs stay 0 on every early false return, so callers must check the
            // returned bool before using them.
            nextRequestSyncStartTime = 0;
            nextRequestSyncEndTime = 0;
            long nextRequestStartTime = 0;
            long nextRequestEndTime = 0;
            isCloseToDBEndTime = false;
            // start and end request time values for next request, are should not cut by limit times (because window can be shift)
            if (comp.DataFetchInfo.IsRefetchMode == false)
            {
                //decision if close to end time of the device and goto another case if needed            
                if (deviceDBEndTime < responseEndTime || fetchParametersInfo.IsNeedToAskLastSampleAgain)
                {
                    // mark device db is updated, call recalc, go to readTime-Length for last phase
                    fetchParametersInfo.IsNeedToAskLastSampleAgain = true;
                    // The flag is both set here and tested in the condition above, so once it is
                    // true every later normal-mode call returns false at this point for as long as
                    // it stays true.
                    return false;
                }
                else if (responseEndTime == deviceDBEndTime)
                {
                    // The response already reaches exactly the device end time, so there is
                    // nothing newer to ask for.
                    return false;
                }
                else if (responseEndTime >= limitEndTime)
                {
                    // The response has reached the end of the limit window; any further request
                    // would fall outside it.
                    return false;
                }

                //deviceDBEndTime initialized at other place (see BuildFetchCompaignParams)
                if (deviceDBEndTime < responseEndTime + PQZTimeSpan.FromSeconds(40).TicksTelroLor)
                {
                    // By this point responseEndTime is below deviceDBEndTime, so this marks a gap
                    // of under 40 seconds. For example, a response ending 10:00:00 with the device
                    // end at 10:00:30 gives 30 s < 40 s, so the flag is true.
                    isCloseToDBEndTime = true;
                }
            }
            else
            {
                // Refetch stops once the response reaches the device end, reaches the refetch end,
                // or runs more than two minutes past the current UTC time.
                if (responseEndTime >= deviceDBEndTime || responseEndTime >= comp.DataFetchInfo.RefetchEndTimeInTicks ||
                    responseEndTime > PQZDateTime.UtcNowTelroLor.TicksTelroLor + PQZTimeSpan.FromMinutes(2).TicksTelroLor)
                {
                    // The caller sees false together with this flag and can mark this fetch
                    // parameter's refetch as done.
                    fetchParametersInfo.IsMarkFinishedRefetch = true;
                    return false;
                }

                // The same 40-second closeness test as in normal mode; the checks above guarantee
                // that responseEndTime is below deviceDBEndTime here.
                if (deviceDBEndTime < responseEndTime + PQZTimeSpan.FromSeconds(40).TicksTelroLor)
                {
                    isCloseToDBEndTime = true;
                }
            }

            //response/request case
            switch (status)
            {
                case PQZStatus.InPQZipProcessing:
                    // The exception propagates to the caller, because this method does not catch
                    // it.
                    if (responseStartTime > responseEndTime)
                    {
                        throw new ArgumentException("Start time can not be bigger than end time");
                    }
                    // The next window continues from the response end and is at most
                    // maxRequestDurationForHistoricalData wide, clipped to the device end. For
                    // example, responseEnd 100, max 50 and deviceEnd 130 give [100,130].
                    nextRequestStartTime = responseEndTime;
                    nextRequestEndTime = responseEndTime + maxRequestDurationForHistoricalData;
                    if (deviceDBEndTime < nextRequestEndTime)
                    {
                        nextRequestEndTime = deviceDBEndTime;
                    }
                    result = true;
                    break;
                case PQZStatus.BinProcessingDBAccess:
                    // This case continues from the response end only while the response is still
                    // before the device end; otherwise no request is built.
                    if (responseEndTime < deviceDBEndTime)
                    {
                        nextRequestStartTime = responseEndTime;
                        nextRequestEndTime = responseEndTime + maxRequestDurationForHistoricalData;
                        if (deviceDBEndTime < nextRequestEndTime)
                        {
                            nextRequestEndTime = deviceDBEndTime;
                        }
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case PQZStatus.InPQZipPostProcessing:
                    // A zero device start time means that start is not known, so no window can be
                    // anchored and the method returns false.
                    if (deviceDBStartTime == 0)
                    {
                        return false;
                    }
                    // After post-processing, the window restarts from the device database start
                    // rather than from the response.
                    nextRequestStartTime = deviceDBStartTime;
                    nextRequestEndTime = deviceDBStartTime + maxRequestDurationForHistoricalData;
                    if (deviceDBEndTime < nextRequestEndTime)
                    {
                        nextRequestEndTime = deviceDBEndTime;
                    }
                    result = true;
                    break;
                case PQZStatus.BinProcessingNoFile:
                    // When the last request ended before the device database even starts, the next
                    // window jumps forward to the database start.
                    if (requestEndTime < deviceDBStartTime)
                    {
                        // means is was requested but no data was arrived                    
                        nextRequestStartTime = deviceDBStartTime;
                        nextRequestEndTime = deviceDBStartTime + maxRequestDurationForHistoricalData;
                        if (deviceDBEndTime < nextRequestEndTime)
                        {
                            nextRequestEndTime = deviceDBEndTime;
                        }
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                default:
                    // Any other status yields no request, leaving the sync outputs at 0.
                    result = false;
                    break;
            }


            // The candidate window is now clamped to the limit window (normal mode only) and to
            // the current time. It is then snapped to the interval grid and cut at an electrical
            // configuration change.
            if (result)
            {
                List<long> electricalChanges;

                if (comp.DataFetchInfo.IsRefetchMode == false)
                {
                    // Normal and refetch mode keep separate lists of electrical configuration
                    // change times.
                    electricalChanges = comp.ElectricalConfsChangedTime;

                    // wait until window is shift - also the second condition is needed
                    if (nextRequestStartTime < limitStartTime)
                    {
                        // A start before the limit window is moved to the limit start, and the
                        // window is rebuilt and clipped to both the device end and the limit end.
                        // For example, start 50, limitStart 80, max 30, deviceEnd 200 and limitEnd
                        // 100 give [80,100].
                        nextRequestStartTime = limitStartTime;
                        nextRequestEndTime = nextRequestStartTime + maxRequestDurationForHistoricalData;
                        if (nextRequestEndTime > deviceDBEndTime)
                        {
                            nextRequestEndTime = deviceDBEndTime;
                        }
                        if (nextRequestEndTime > limitEndTime)
                        {
                            nextRequestEndTime = limitEndTime;
                        }
                        if (nextRequestEndTime <= nextRequestStartTime)
                        {
                            result = false;
                        }
                    }
                    else if (nextRequestStartTime >= limitEndTime)
                    {
                        // A start at or beyond the limit end cannot produce a window inside the
                        // limit.
                        result = false;
                    }
                    else if (nextRequestEndTime > limitEndTime)
                    {
                        // The end is trimmed so the request does not run past the limit window.
                        nextRequestEndTime = limitEndTime;
                    }
                }
                else
                {
                    // Refetch mode skips the limit-window clamping and only uses its own
                    // configuration-change list.
                    electricalChanges = comp.ElectricalConfsChangedTimeForRefetch;
                }

                // The end is capped at now plus four minutes, so the request does not ask for time
                // that has not happened yet.
                nextRequestEndTime = BiggerThanCurTimeCase(nextRequestEndTime);

                // Capping can leave an empty or inverted window, and that is rejected here.
                if (nextRequestEndTime <= nextRequestStartTime)
                {
                    result = false;
                }

                if (result)
                {
                    // The window is first snapped to the fetch interval grid, and then its end may
                    // be moved by the configuration-change lookup. If the returned end differs,
                    // the window is synced again from the already synced start, so both bounds
                    // stay on the grid.
                    SyncRequestTime(comp, fetchParametersInfo, responseStartTime, out nextRequestSyncStartTime, out nextRequestSyncEndTime, nextRequestStartTime, nextRequestEndTime);
                    nextRequestEndTime = FindEndTimeAccordingToConfChange(nextRequestSyncStartTime, nextRequestSyncEndTime, fetchParametersInfo, electricalChanges);
                    if (nextRequestEndTime != nextRequestSyncEndTime)
                    {
                        // not syncronized values
                        SyncRequestTime(comp, fetchParametersInfo, responseStartTime, out nextRequestSyncStartTime, out nextRequestSyncEndTime, nextRequestSyncStartTime, nextRequestEndTime);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the group number unchanged while any refetch entry is still unfinished. When
        /// every entry in HistoricalRefetchDataParams reports IsFinishedRefetch, including the case
        /// of an empty map, it finalizes the refetch and returns the next group.
        /// </summary>
        private int HandleFinishRefetchAndGetNewGroup(FENROBEXPhysicalComponent component, int nextGroupToCalculate)
        {
            bool isCalcNeeded = false;
            // The read lock covers only the scan; the finalize step runs after the lock is
            // released.
            historicalDataPrmsLock.EnterReadLock();
            try
            {
                if (component.HistoricalRefetchDataParams != null)
                {
                    foreach (FetchParametersInfo fetchParametersInfo in component.HistoricalRefetchDataParams.Keys)
                    {
                        if (fetchParametersInfo.IsFinishedRefetch == false)
                        {
                            isCalcNeeded = true;
                            break;
                        }
                    }
                }
                else
                {
                    // A null refetch map means there is nothing to finish; the finally block still
                    // releases the read lock on this return.
                    return nextGroupToCalculate;
                }

            }
            finally
            {
                historicalDataPrmsLock.ExitReadLock();
            }

            if (isCalcNeeded == false)
            {
                nextGroupToCalculate = ChangeStatusAndClearDataInfoAfterRefetch(component, nextGroupToCalculate);
            }

            return nextGroupToCalculate;
        }

        /// <summary>
        /// change status needed after refetch, clear data and calc fields
        /// </summary>
        /// <param name="component"></param>
        /// <param name="recalcGroupNum"></param>
        /// <returns> the next group to calculate, or -1 in case no group was found </returns>
        private int ChangeStatusAndClearDataInfoAfterRefetch(FENROBEXPhysicalComponent component, int recalcGroupNum)
        {
            // The in-memory refetch info is cleared before the stored records are updated.
            ClearRefetchInfoInMemory(component);

            // The returned count decides the branch below: a positive count removes the group's
            // in-calc recalc records, and zero instead updates the time range and resolution with
            // zero times.
            int recordCount = component.UpdateRecordsResolution(1100, 1200, recalcGroupNum, 1000);

            if (0 < recordCount)
            {
                component.RemoveRecalcRecords(1000, recalcGroupNum, CalcEnum.InCalc);
            }
            else
            {
                component.UpdateRecordTimeRangeAndResolution(1000, 1200, 0, 0, recalcGroupNum);
            }
            int nextGroupToCalculate = GetNextGroupForCalculate(component);
            // A result of -1 means no group is left to calculate, so the component leaves refetch
            // mode.
            if (nextGroupToCalculate == -1)
                component.DataFetchInfo.IsRefetchMode = false;
            return nextGroupToCalculate;
        }

        /// <summary>
        /// Returns the intersection of the first in-calc time range of the group with the
        /// configured coverage start and end times. A missing coverage setting leaves that side
        /// unbounded at long.MinValue or long.MaxValue.
        /// </summary>
        private void GetSmallerTimeRange(FENROBEXPhysicalComponent component, int recalcGroupNum, out long startTimeToUpdate, out long endTimeToUpdate)
        {
            TimeRangeContainer timeRange = component.GetCalcTimeRange(1000, recalcGroupNum, CalcEnum.InCalc);
            long configurationStartCoverageTime = long.MinValue;
            long configurationEndCoverageTime = long.MaxValue;

            StandardConfiguration intallatonStartConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CoverageStartTime);
            StandardConfiguration intallatonEndConf = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CoverageEndTime);
            ConfigurationParameterAndValue confAndValue;
            component.TryGetSpecialConfiguration(intallatonStartConf, Guid.Empty, out confAndValue);
            FENROBEXValue<PQZDateTime> installationStartTime = confAndValue.ConfigurationValue as FENROBEXValue<PQZDateTime>;
            if (installationStartTime != null)
            {
                configurationStartCoverageTime = installationStartTime.Value.TicksTelroLor;
            }
            component.TryGetSpecialConfiguration(intallatonEndConf, Guid.Empty, out confAndValue);
            FENROBEXValue<PQZDateTime> installationEndTime = confAndValue.ConfigurationValue as FENROBEXValue<PQZDateTime>;
            if (installationEndTime != null)
            {
                configurationEndCoverageTime = installationEndTime.Value.TicksTelroLor;
            }

            // The later start and the earlier end are taken. For example, a range [10,50] with
            // coverage start 20 and no coverage end gives [20,50]; First throws if either time
            // list is empty.
            startTimeToUpdate = timeRange.StartTimeList.First() > configurationStartCoverageTime ? timeRange.StartTimeList.First() : configurationStartCoverageTime;
            endTimeToUpdate = timeRange.EndTimeList.First() < configurationEndCoverageTime ? timeRange.EndTimeList.First() : configurationEndCoverageTime;

        }
        #endregion historical case


        /// <summary>
        /// findungoodtimerange with offset because sync by time range can lead to different times
        /// </summary>
        private void SyncRequestTime(FENROBEXPhysicalComponent comp, double timeIntervalInSec, out long nextRequestSyncStartTime, out long nextRequestSyncEndTime, long nextRequestStartTime, long nextRequestEndTime)
        {
            // A two-hour interval takes the GMT-offset-aware path; every other interval is snapped
            // with SynchronizeUtils.FindSyncTimeRange.
            PQZTimeSpan timeInterval = PQZTimeSpan.FromSeconds(timeIntervalInSec);
            if (timeInterval.TotalHours == 2)
            {
                //Daylight saving case 
                PQZDateTime curTimePqz = new PQZDateTime(nextRequestStartTime);
                // The internal tick value is converted to .NET DateTime ticks and marked as UTC
                // before the component is asked for its local offset at that moment.
                DateTime curTime = new DateTime(curTimePqz.TicksDateTimeFormat, DateTimeKind.Utc);
                bool shiftOccurred;
                TimeSpan gmtOffsetInUtc = comp.GetLocalGMTOffset(curTime, out shiftOccurred);
                SynchronizeUtils.SyncTwoHours(gmtOffsetInUtc, shiftOccurred, nextRequestStartTime, nextRequestEndTime, long.MinValue, out nextRequestSyncStartTime, out nextRequestSyncEndTime);
                return;
            }

            SynchronizeUtils.FindSyncTimeRange(nextRequestStartTime, nextRequestEndTime, timeInterval, out nextRequestSyncStartTime, out nextRequestSyncEndTime);
            return;
        }

        private void SyncRequestTime(FENROBEXPhysicalComponent comp, FetchParametersInfo fetchParametersInfo, long responseStartTime,
            out long nextRequestSyncStartTime, out long nextRequestSyncEndTime, long nextRequestStartTime, long nextRequestEndTime)
        {
            // The interval comes from the fetch parameters, so each fetch is snapped to its own
            // grid.
            PQZTimeSpan timeInterval = PQZTimeSpan.FromSeconds(fetchParametersInfo.FetchIntervalInSeconds);

            if (timeInterval.TotalHours == 2)
            {
                //Daylight saving case 
                PQZDateTime curTimePqz = new PQZDateTime(nextRequestStartTime);
                DateTime curTime = new DateTime(curTimePqz.TicksDateTimeFormat, DateTimeKind.Utc);
                bool shiftOccurred;
                TimeSpan gmtOffsetInUtc = comp.GetLocalGMTOffset(curTime, out shiftOccurred);
                SynchronizeUtils.SyncTwoHours(gmtOffsetInUtc, shiftOccurred, nextRequestStartTime, nextRequestEndTime, long.MinValue, out nextRequestSyncStartTime, out nextRequestSyncEndTime);
            }
            else
            {
                SynchronizeUtils.FindSyncTimeRange(nextRequestStartTime, nextRequestEndTime, timeInterval, out nextRequestSyncStartTime, out nextRequestSyncEndTime);
            }

            //problem when response start is equal to request start time - then it is same sync time
            if (responseStartTime == nextRequestSyncStartTime)
            {
                // If the synced start equals the last response start, the request would repeat the
                // same slot. The window is moved one interval forward and made exactly one
                // interval wide. For example, with a 600 s interval and both starts at 10:00, the
                // result is 10:10 to 10:20. The end uses the already updated start.
                nextRequestSyncStartTime = nextRequestSyncStartTime + timeInterval.TicksTelroLor;
                nextRequestSyncEndTime = nextRequestSyncStartTime + timeInterval.TicksTelroLor;
            }
        }

        /// <summary>
        /// Caps a time at now plus four minutes and returns it unchanged otherwise. For example,
        /// with now at 12:00, an input of 12:10 becomes 12:04 and 12:02 stays 12:02.
        /// </summary>
        private static long BiggerThanCurTimeCase(long refetchEndTimeInTicks)
        {
            //case when data is still not collected to be in time that not arrived till now
            if (refetchEndTimeInTicks > PQZDateTime.UtcNowTelroLor.TicksTelroLor +
                PQZTimeSpan.FromMinutes(4).TicksTelroLor)
            {
                refetchEndTimeInTicks = PQZDateTime.UtcNowTelroLor.TicksTelroLor + PQZTimeSpan.FromMinutes(4).TicksTelroLor;
            }

            return refetchEndTimeInTicks;
        }

        /// <summary>
        /// Builds one request whose records all cover the same time window, each carrying one chunk
        /// of the parameter list. An empty parameter list yields a request with no records.
        /// </summary>
        private FENROBEXRequest BuildHistoricalDataRequest(Guid reqID, long reqStartTime, long reqEndTime,
            List<MeasurementParameterBase> measurementParameterList)
        {
            List<GetBaseDataRecord> records = GetBaseDataRecordList(reqStartTime, reqEndTime, measurementParameterList);

            //create fenrobex request
            FENROBEXRequest request = new FENROBEXRequest(reqID, Guid.Empty);
            foreach (GetBaseDataRecord record in records)
            {
                request.AddRecord(record);
            }

            return request;
        }

        private void UpdateEndTimeIfNeeded(FENROBEXPhysicalComponent localComp, FetchParametersInfo fetchParametersInfo,
            int nextReqNumOfPrms, ref long nextRequestMaxEndTime, long nextRequestMinStartTime)
        {
            //number of params should return the maximum event response definition
            long timeBetweenHistoricalDataFetching = ComputeTimeBetweenHistoricalDataFetching(nextReqNumOfPrms, fetchParametersInfo.FetchIntervalInSeconds);
            long ideaNextRequestEndTimeInTicks = nextRequestMinStartTime + timeBetweenHistoricalDataFetching;

            // The max end is replaced only when the ideal end falls before it.
            if (ideaNextRequestEndTimeInTicks < nextRequestMaxEndTime)
            {
                long nextRequestSyncStartTime;
                long nextRequestSyncEndTime;

                SyncRequestTime(localComp, fetchParametersInfo.FetchIntervalInSeconds, out nextRequestSyncStartTime, out nextRequestSyncEndTime,
                    nextRequestMinStartTime, ideaNextRequestEndTimeInTicks);

                // The snapped end is used only if it lies past LastElectricalConfTime + 1;
                // otherwise nextRequestMaxEndTime keeps its value.
                if (fetchParametersInfo.LastElectricalConfTime + 1 < nextRequestSyncEndTime)
                {
                    nextRequestMaxEndTime = nextRequestSyncEndTime;
                }
            }
        }

        /// <summary>
        /// Picks the parameter list from the normal or refetch map depending on mode, under the
        /// read lock. A missing key returns null through TryGetValue.
        /// </summary>
        private List<MeasurementParameterBase> GetHistoricalPrmsOfFetch(FENROBEXPhysicalComponent localComp, FetchParametersInfo fetchParametersInfo)
        {
            List<MeasurementParameterBase> result;
            historicalDataPrmsLock.EnterReadLock();
            try
            {
                if (localComp.DataFetchInfo.IsRefetchMode == false)
                {
                    localComp.HistoricalDataParams.TryGetValue(fetchParametersInfo, out result);
                }
                else
                {
                    localComp.HistoricalRefetchDataParams.TryGetValue(fetchParametersInfo, out result);
                }
            }
            finally
            {
                historicalDataPrmsLock.ExitReadLock();
            }
            return result;
        }

        private void UpdateToFinishHistoricalDataFetchingStatus(FetchParametersInfo fetchParametersInfo, FENROBEXPhysicalComponent localComp)
        {
            if (localComp.DataFetchInfo.IsRefetchMode == false)
            {
                // Indexer assignment adds or overwrites the entry, so the first call for a fetch
                // parameter creates it.
                localComp.LastHistoricalDataFetchingTime[fetchParametersInfo] = PQZDateTime.UtcNowTelroLor;
                localComp.IsComponentFetchingHistoricalData[fetchParametersInfo] = false;
            }
            else
            {
                localComp.LastHistoricalDataRefetchingTime[fetchParametersInfo] = PQZDateTime.UtcNowTelroLor;
                localComp.IsComponentRefetchingHistoricalData[fetchParametersInfo] = false;
            }
        }

        private void UpdateIsComponentFetchingHistoricalData(FENROBEXPhysicalComponent localComp, FetchParametersInfo fetchParametersInfo, bool isComponentFetchingHistoricalData)
        {
            if (localComp.DataFetchInfo.IsRefetchMode == false)
            {
                // Only the dictionary of the current mode is touched; the other mode's flag keeps
                // its value.
                localComp.IsComponentFetchingHistoricalData[fetchParametersInfo] = isComponentFetchingHistoricalData;
            }
            else
            {
                localComp.IsComponentRefetchingHistoricalData[fetchParametersInfo] = isComponentFetchingHistoricalData;
            }
        }

        private void UpdateLastDataFetchingTime(FENROBEXPhysicalComponent localComp, FetchParametersInfo fetchParametersInfo)
        {
            if (localComp.DataFetchInfo.IsRefetchMode == false)
            {
                localComp.LastHistoricalDataFetchingTime[fetchParametersInfo] = PQZDateTime.UtcNowTelroLor;
            }
            else
            {
                localComp.LastHistoricalDataRefetchingTime[fetchParametersInfo] = PQZDateTime.UtcNowTelroLor;
            }
        }

        /// <summary>
        /// The FENROBEX Worker limits the amount of response data based on the depth of the requested data.
        /// The number of parameters depend on the fetch level.
        /// Select the value between the number of requested parameters (each measurement is equal to 4 parameters) and the
        /// maximal number of parametrs in the single record - "MAX_NUM_OF_PRMS_TO_ASK_IN_SINGLE_RECORD". 
        /// </summary>
        /// <param name="requestStartTime"></param>
        /// <param name="requestEndTime"></param>
        /// <param name="currentFetchInfoPrmList"></param>
        /// <returns></returns>
        private List<GetBaseDataRecord> GetBaseDataRecordList(long requestStartTime, long requestEndTime, List<MeasurementParameterBase> currentFetchInfoPrmList)
        {
            // Splits the parameters into consecutive chunks of at most
            // MAX_NUM_OF_PRMS_TO_ASK_IN_SINGLE_RECORD, keeping their order. For example, 25
            // parameters with a limit of 10 give records of 10, 10 and 5. Each record uses the
            // same start and end time.
            List<GetBaseDataRecord> recordList = new List<GetBaseDataRecord>();
            int i = 0;
            while (i < currentFetchInfoPrmList.Count)
            {
                List<MeasurementParameterBase> smallPrmList = null;
                int numOfpamsToCopy = currentFetchInfoPrmList.Count - i;
                int numOfPramsInRecord = numOfpamsToCopy >= MAX_NUM_OF_PRMS_TO_ASK_IN_SINGLE_RECORD ? MAX_NUM_OF_PRMS_TO_ASK_IN_SINGLE_RECORD : numOfpamsToCopy;
                smallPrmList = new List<MeasurementParameterBase>(numOfPramsInRecord);
                smallPrmList.AddRange(currentFetchInfoPrmList.GetRange(i, numOfPramsInRecord));
                // The index advances by the chunk size, so the loop ends exactly after the last
                // parameter.
                i += numOfPramsInRecord;
                GetBaseDataRecord requestPrmListRecord = new GetBaseDataRecord(null, requestStartTime, requestEndTime, smallPrmList, CalculationTypeEnum.AUTOMATIC);
                recordList.Add(requestPrmListRecord);
            }
            return recordList;
        }

        public void UpdateParametersAndCollectionsOfHistoricalDataFetch(FENROBEXPhysicalComponent comp,
            long loadConfStartTimeInTicks, long loadConfEndTimeInTicks, float prmInterval, IntervalSynchronized syncEnum, bool isRecalc, List<Group> groupList, List<CalculationBase> calcBaseList)
        {
            // Waits for up to five sleeps while another initialization is running; if it is still
            // busy afterwards, this call does nothing. The flag check and set are done under a lock.
            for (int i = 0; i < 5 && comp.IsInsertingHistoricalPrmsToInit; i++)
            {
                Thread.Sleep(MAX_NUM_EVENTS_IN_RESPONSE);
            }
            lock (comp)
            {
                if (comp.IsInsertingHistoricalPrmsToInit == true)
                {
                    return;
                }
                comp.IsInsertingHistoricalPrmsToInit = true;
            }
            try
            {
                Dictionary<FetchParametersInfo, List<MeasurementParameterBase>> measuerementParams = null;

                Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> instantEnumToMeasuerementParams = null;
                // Fills both maps for the given interval, sync, recalc flag, groups and
                // calculations within the configuration time range; only the per-instant-parameter
                // sets are used below.
                comp.GetMeasuerementParams(prmInterval, syncEnum, isRecalc, groupList, calcBaseList, out measuerementParams, out instantEnumToMeasuerementParams, loadConfStartTimeInTicks, loadConfEndTimeInTicks);


                Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData> summaryTuple;
                foreach (KeyValuePair<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> enumVsFromMeasurements in instantEnumToMeasuerementParams)
                {
                    // Empty parameter sets are skipped, so a component with no instant parameters
                    // never gets a summary entry.
                    if (enumVsFromMeasurements.Value.Count > 0)
                    {
                        // The summary tuple and the average-angle flag are created once per
                        // component on first need and reused afterwards.
                        if (!_compToHistoricalDataSummaryMap.TryGetValue(comp.CompGuid, out summaryTuple))
                        {
                            summaryTuple = new Tuple<InstantDataSummaryBuilder, CalcEnergyHistoricalData>(new InstantDataSummaryBuilder(), new CalcEnergyHistoricalData());
                            // The angle flag is read from the component's last configuration when
                            // the summary is first created and cached per component guid.
                            bool isAvgAngleSupported = (comp.GetLastConfiguration(StandardConfigurationEnum.Configure_AngleABAugmentsModeAlign).ConfigurationValue as FENROBEXValue<bool>).Value;
                            _isAvgAngleSupportedDictionary[comp.CompGuid] = isAvgAngleSupported;
                            _compToHistoricalDataSummaryMap.Add(comp.CompGuid, summaryTuple);
                        }

                        bool isShortTrendMeasurement = false;
                        // Only PowerTrend and RmsVoltageTrendByEvents are passed to Init as
                        // short-trend measurements.
                        if (enumVsFromMeasurements.Key == SupportInstantParameterEnum.PowerTrend ||
                            enumVsFromMeasurements.Key == SupportInstantParameterEnum.RmsVoltageTrendByEvents)
                        {
                            isShortTrendMeasurement = true;
                        }
                        // Init is called on the same builder once for each non-empty parameter
                        // set.
                        summaryTuple.Item1.Init(enumVsFromMeasurements.Value, _isAvgAngleSupportedDictionary[comp.CompGuid], isShortTrendMeasurement);

                    }
                }
            }            
            finally
            {
                // The flag is cleared in finally, so an exception during initialization does not
                // block later calls.
                comp.IsInsertingHistoricalPrmsToInit = false;
            }
        }

        /// <summary>
        /// Records this fetch's data end time and, under the write lock, checks whether calculation
        /// can advance to the binary end time. If every relevant sync has reached that time, the
        /// calc marker moves there. Otherwise, when allowed, it moves to the earliest sync end if
        /// that is far enough ahead. Returns true when the marker moved and calc records were
        /// inserted.
        /// </summary>
        private bool TryToStartHistoricalCalcAfterNewBinaryArrived(FENROBEXPhysicalComponent localComp, long lastRequestEndTimeInTicks,
            long endBinaryDataTime, FetchParametersInfo fetchParametersInfo, bool isConsiderAlsoFetchDuration)
        {
            bool wasCalcStarted = false;
            long startCalcTimeInTicks = 0;

            PQZDateTime lastReqeustEndTimePqz = new PQZDateTime(lastRequestEndTimeInTicks);
            bool isWaitAlsoFor10Minutes = false;
            // A request ending on a ten-minute boundary, for example 10:20, also lets the
            // 180-cycle event syncs take part in the check.
            if (lastReqeustEndTimePqz.Minute % 10 == 0)
            {
                isWaitAlsoFor10Minutes = true;
            }

            // The previous marker is captured before the lock, so the partial-minute step at the
            // end can use the old value.
            long lastUpdateToStartCalcBeforeTrying = localComp.LastDataTimeUpdateFetchToStartHistoricalCalc;

            historicalDataPrmsLock.EnterWriteLock();
            try
            {
                // This fetch's end time is stored before the check, so it counts among the syncs
                // being compared.
                localComp.LastHistoricalDataEndTime[fetchParametersInfo] = lastRequestEndTimeInTicks;

                // Only a binary end newer than the current calc marker can move the marker
                // forward.
                if (localComp.LastDataTimeUpdateFetchToStartHistoricalCalc < endBinaryDataTime)
                {
                    Dictionary<FetchParametersInfo, long> fetchInfoToDataEndTime;
                    // A result other than long.MaxValue means at least one relevant sync exists
                    // and all of them have data up to endBinaryDataTime.
                    if (FindMaxTimeThatDataArrivedFromRelevantSyncs(localComp, endBinaryDataTime, isWaitAlsoFor10Minutes, out fetchInfoToDataEndTime) != long.MaxValue)
                    {
                        //Check small syncs that giving fake information that data arrive stop calc
                        startCalcTimeInTicks = endBinaryDataTime;
                        localComp.LastDataTimeUpdateFetchToStartHistoricalCalc = startCalcTimeInTicks;
                    }
                    else if (isConsiderAlsoFetchDuration && fetchInfoToDataEndTime.Count > 0)
                    {
                        long minTimeToCalcAccorinToSyncs = fetchInfoToDataEndTime.Values.Min();
                        long diffInTicksFromLastCalc = minTimeToCalcAccorinToSyncs - localComp.LastDataTimeUpdateFetchToStartHistoricalCalc;


                        // The marker moves to the earliest sync end only when that end is more
                        // than MINIMUM_TIME_DURATION_TO_START_CALC_WHEN_BINARY_EXISTS past the
                        // current marker.
                        if (MINIMUM_TIME_DURATION_TO_START_CALC_WHEN_BINARY_EXISTS < PQZTimeSpan.FromPQZTicks(diffInTicksFromLastCalc))
                        {
                            startCalcTimeInTicks = minTimeToCalcAccorinToSyncs;
                            localComp.LastDataTimeUpdateFetchToStartHistoricalCalc = startCalcTimeInTicks;
                        }
                    }                    
                }                
            }
            finally
            {
                historicalDataPrmsLock.ExitWriteLock();
            }

            // A value of 0 means the marker did not move, so no calc records are inserted.
            if (startCalcTimeInTicks != 0)
            {
                wasCalcStarted = true;
                localComp.LastTimeTryingToInsertCalcBinaryCase = PQZDateTime.UtcNowTelroLor;
                localComp.LastTimeTryingToInsertCalcGeneralCase = PQZDateTime.UtcNowTelroLor;
                localComp.UpdateRecordResolutionInTimeRange(1300, 1400, 250, startCalcTimeInTicks, true, true);
                localComp.InsertHistoricalDataLastTimeInInterval(-1, startCalcTimeInTicks, FetchTypeEnum.HistoricalLastUpdateToCalc);
                // Zero means there was no earlier marker, so there is no partial minute to cover.
                if (lastUpdateToStartCalcBeforeTrying != 0)
                {
                    //the current data is not updated, try to calc also the missing interval 
                    PQZDateTime lastDataPqz = new PQZDateTime(lastUpdateToStartCalcBeforeTrying);
                    // The old marker is truncated to its minute. For example, 10:03:20 becomes
                    // 10:03:00, and the one-minute range 10:03:00 to 10:04:00 is queued for
                    // calculation.
                    PQZDateTime startTime = new PQZDateTime(lastDataPqz.Year, lastDataPqz.Month, lastDataPqz.Day, lastDataPqz.Hour, lastDataPqz.Minute, 0);
                    if (lastDataPqz != startTime)
                    {
                        //Calculate time rnage that wasn't calculated
                        PQZDateTime endTime = startTime.AddMinutes(1);
                        localComp.InsertCalcTable(1400, new List<long>() { startTime.TicksTelroLor }, new List<long>() { endTime.TicksTelroLor },
                            250, CalcEnum.NeedToCalc);
                    }
                }
            }
            return wasCalcStarted;
        }
        /// <summary>
        /// fetch info to data end time can give hit about fetch parameters that should be waited
        /// </summary>
        /// <returns></returns>
        private long FindMaxTimeThatDataArrivedFromRelevantSyncs(FENROBEXPhysicalComponent localComp, long endBinaryDataTime, bool isWaitAlsoFor10Minutes, out Dictionary<FetchParametersInfo, long> fetchInfoToDataEndTime)
        {            

            // Only part 0 fetches outside the energy sync are compared. Without the ten-minute
            // boundary, the 180-cycle event sync is excluded too.
            if (isWaitAlsoFor10Minutes)
            {
                fetchInfoToDataEndTime = localComp.LastHistoricalDataEndTime
                    .Where(fetchPrm => fetchPrm.Key.PartNum == 0 && fetchPrm.Key.SyncCase != SyncCasesEnum.EnergyCase).ToDictionary(x => x.Key, x => x.Value);
            }
            else
            {
                // must wait the evet have 10 minutes (ignore 10 minutes here)
                fetchInfoToDataEndTime = localComp.LastHistoricalDataEndTime
                    .Where(fetchPrm => fetchPrm.Key.PartNum == 0 && fetchPrm.Key.SyncCase != SyncCasesEnum.EnergyCase && fetchPrm.Key.IntervalSync != IntervalSynchronized.EventTimeSyncedTo180Cycles).ToDictionary(x => x.Key, x => x.Value);
            }

            // long.MaxValue is the result both when some fetch is behind the given time and when
            // no fetch qualifies. Callers then take Min over the map, which throws if it is empty,
            // unless the caller skips an empty map.
            long maxTime = long.MaxValue;
            foreach (KeyValuePair<FetchParametersInfo, long> fetchTimePair in fetchInfoToDataEndTime)
            {
                // If any sync has data ending before the given time, the method returns
                // long.MaxValue at once.
                if (endBinaryDataTime > fetchTimePair.Value)
                {
                    return long.MaxValue;
                }

                // all are bigger or equal, the check one can be ignored
                if (fetchTimePair.Value < maxTime)
                {
                    // Keeps the smallest end time, so the result is the earliest sync end. For
                    // example, ends {10:05, 10:07} with a given time of 10:04 return 10:05, while
                    // a given time of 10:06 returns long.MaxValue.
                    maxTime = fetchTimePair.Value;
                }
            }
            return maxTime;
        }

        /// <summary>
        /// only in case there is new insert to the server,
        /// binary file is fetched (even without data) if device time is synced (even if there is no change)
        /// if reaches 00:00:19 from end time (the current data) and there is binary file after 5 minutes, 
        /// start to calc also the current file (up to 00:00:19)
        /// </summary>
        /// <param name="localComp"></param>
        private void TryToStartHistoricalCalcAfterWaitingSomeTime(FENROBEXPhysicalComponent localComp)
        {
            // A throttled fallback for when no new binary pushes calculation forward. At most once
            // per MINIMUM_TIME_BETWEEN_START_HISTORICAL_CALC_AFTER_FETCH_DATA, it aims for marker
            // plus that interval minus 11 minutes and moves the marker there if every sync has
            // reached it. Otherwise it moves the marker to the earliest sync end if that is later,
            // or logs a warning naming the lagging sync.
            long startCalcTimeInTicks = 0;
            historicalDataPrmsLock.EnterWriteLock();
            try
            {
                if (localComp.LastTimeTryingToInsertCalcGeneralCase + MINIMUM_TIME_BETWEEN_START_HISTORICAL_CALC_AFTER_FETCH_DATA < PQZDateTime.UtcNowTelroLor)
                {
                    // The attempt time is stamped before the check, so the throttle applies even
                    // when nothing is started.
                    localComp.LastTimeTryingToInsertCalcGeneralCase = PQZDateTime.UtcNowTelroLor;
                    long endCalcTime = localComp.LastDataTimeUpdateFetchToStartHistoricalCalc + MINIMUM_TIME_BETWEEN_START_HISTORICAL_CALC_AFTER_FETCH_DATA.TicksTelroLor -
                        PQZTimeSpan.FromMinutes(11).TicksTelroLor;// 11 minutes (waiting also for the small sync), (the event 10 minutes time 180 cycles)
                    Dictionary<FetchParametersInfo, long> fetchInfoToDataEndTime;

                    // Passing true always includes the 180-cycle event syncs in this fallback
                    // check.
                    if (FindMaxTimeThatDataArrivedFromRelevantSyncs(localComp, endCalcTime, true, out fetchInfoToDataEndTime) != long.MaxValue)
                    {
                        //Check small syncs that giving fake information that data arrive stop calc
                        startCalcTimeInTicks = endCalcTime;
                        localComp.LastDataTimeUpdateFetchToStartHistoricalCalc = startCalcTimeInTicks;
                    }
                    else if (fetchInfoToDataEndTime.Count > 0)
                    {
                        long minTimeToCalcAccorinToSyncs = fetchInfoToDataEndTime.Values.Min();
                        long diffInTicksFromLastCalc = minTimeToCalcAccorinToSyncs - localComp.LastDataTimeUpdateFetchToStartHistoricalCalc;

                        // Unlike the binary path, any positive gap is enough to move the marker
                        // here.
                        if (diffInTicksFromLastCalc > 0)
                        {
                            startCalcTimeInTicks = minTimeToCalcAccorinToSyncs;
                            localComp.LastDataTimeUpdateFetchToStartHistoricalCalc = startCalcTimeInTicks;                            
                        }
                        else
                        {
                            // The first sync whose end equals the minimum is the one holding
                            // calculation back, and it is named in the warning.
                            FetchParametersInfo notUpdatedSync = null;
                            foreach (KeyValuePair<FetchParametersInfo, long> fetchTimePair in fetchInfoToDataEndTime)
                            {
                                if (fetchTimePair.Value == minTimeToCalcAccorinToSyncs)
                                {
                                    notUpdatedSync = fetchTimePair.Key;
                                    break;
                                }
                            }
                            if (notUpdatedSync != null)
                            {
                                WriteMessageLog("Data Fetcher - TryToStartHistoricalCalcAfterWaitingSomeTime, No new data, compGuid: " + localComp.CompGuid + ", sync: " + notUpdatedSync.IntervalSync
                                    + ", FetchIntervalInSeconds: " + notUpdatedSync.FetchIntervalInSeconds, EventLogEntryType.Warning);
                            }

                        }
                    }                    
                }
            }
            finally
            {
                historicalDataPrmsLock.ExitWriteLock();
            }

            if (startCalcTimeInTicks != 0)
            {
                // Inserts the same calc records as the binary path, except that one boolean
                // argument is false here.
                localComp.UpdateRecordResolutionInTimeRange(1300, 1400, 250, startCalcTimeInTicks, false, true);
                localComp.InsertHistoricalDataLastTimeInInterval(-1, startCalcTimeInTicks, FetchTypeEnum.HistoricalLastUpdateToCalc);
            }
        }

        /// <summary>
        /// Returns the request duration in ticks for a parameter count and an interval in seconds,
        /// where a zero interval counts as 60 seconds.
        /// </summary>
        private long ComputeTimeBetweenHistoricalDataFetching(int numOfParams, float timeInterval)
        {
            if (0 == timeInterval)
            {
                timeInterval = 60;
            }

            //Max record length divided by number of records should be 1500.
            //measurement = 4 values of 8 bytes + 4 (quality) + 2 (size of instVal struct) = 38
            //time - 8, fenrobex request prefix = 1 + 2, data count - 2, instantRecord count - 11, record count - 4///
            //if more than 25 - devided response
            //event = 1448 - 38 = 1410
            int maxRequestDurationForHistoricalData = 200;
            // Fewer parameters than one full record shorten the base of 200: one parameter divides
            // it by 3 (integer result 66), and other counts below the limit divide it by 2 (100).
            if (numOfParams < MAX_NUM_OF_PRMS_TO_ASK_IN_SINGLE_RECORD)
            {
                if (numOfParams == 1)
                {
                    maxRequestDurationForHistoricalData /= 3;
                }
                else
                {
                    maxRequestDurationForHistoricalData /= 2;
                }
            }
            // The part before the interval uses integer arithmetic. For example, two parameters, a
            // limit above two and a 60 s interval give 100*1024/8 = 12800, times 60 = 768000
            // seconds.
            return PQZTimeSpan.FromSeconds(maxRequestDurationForHistoricalData * 1024 / (4 * numOfParams) * timeInterval).TicksTelroLor;
        }

    }
}
