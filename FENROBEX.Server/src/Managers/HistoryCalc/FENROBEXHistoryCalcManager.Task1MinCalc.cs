/*
 * Writes one recalculation group's prepared results for a component to the database: 1-minute
 * synchronized summaries, 10-minute and PST-group values, waveform cycle statistics, and 3-second
 * and 10-second samples, each in its own try block. If a block fails while the database is still
 * connected, the failure becomes a closed RecalculationError system event and the next block still
 * runs. If it fails while the database is disconnected, the exception is rethrown to the outer
 * handler, which logs it and skips every later step. The finally block always clears the
 * component's inserting flag and signals its reset event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Service;
using System.Diagnostics;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.HistoryCalc.Enums;
using FENROBEX.Data.Events.Enums;
using TelroLor;
using FENROBEX.Data.Events;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Synchronize;
using FENROBEX.Data.Configurations.Enums;
using System.Threading.Tasks;
using FENROBEX.Data.Common.Enums;

namespace FENROBEX.Server.Managers.HistoryCalc
{
    public partial class FENROBEXHistoryCalcManager : FENROBEXService
    {
        /*---- Enums -----------*/
        private enum FENROBEXHistoryCalcManagerOperation
        {
            RecalcHistoricalData
        }

        /// <summary>
        /// Each data dictionary arrives with its own pair of start and end time lists.
        /// swCalculationsSec is computation time already spent by the caller, and it is added to
        /// the time measured here. comp must not be null, because the finally block dereferences it
        /// unconditionally.
        /// </summary>
        private async Task Task1MinCalc_ExecMain(FENROBEXLocalComponent comp, StartEndTimeData currGroupStartEndTime,
            Dictionary<StandardMeasurementParameter, List<SyncValue>> historicalSyncData,
            List<long> group1MinFinalStartTimeList, List<long> group1MinFinalEndTimeList,
            Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> tenMinParamData,
            List<long> group10MinFinalStartTimeList, List<long> group10MinFinalEndTimeList,
            Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> pstParamData,
            List<long> pstGroupFinalStartTimeList, List<long> pstGroupFinalEndTimeList,
            Dictionary<StandardMeasurementParameter, List<SyncValue>> historicalSyncData_WaveCycStat,
            Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> task3SecSampleParamData,
            List<long> group3SecSampleFinalStartTimeList, List<long> group3SecSampleFinalEndTimeList,
            Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> task10SecSampleParamData,
            List<long> group10SecSampleFinalStartTimeList, List<long> group10SecSampleFinalEndTimeList,
            double swCalculationsSec, double totalGroupDurationInSec,
            ConfigSelectedForRecalc<string> configSelectedForRecalcPrms)
        {
            try
            {
                // Times only the work done in this method: the configuration lookup, the inserts
                // and the clearing of the collections.
                Stopwatch stopWatchSummaryExec = new Stopwatch();
                stopWatchSummaryExec.Start();

                bool monitorEvents = false;
                // A missing RecalcHistoricalDataMonitorEvent setting counts as monitoring off.
                if (!comp.TryGetLastConfiguration(StandardConfigurationEnum.RecalcHistoricalDataMonitorEvent, out monitorEvents))
                {
                    // Resets explicitly so the out value from a failed lookup is never used.
                    monitorEvents = false;
                }

                #region Data summary

                // When the group is flagged BuildCyclesOnly, none of the inserts in this region
                // run. The collections below are still cleared and the performance ratio is still
                // recorded.
                if (!currGroupStartEndTime.BuildCyclesOnly)
                {
                    //-----------------------------------------------
                    //--------------- SYNC --------------------------
                    //-----------------------------------------------
                    try
                    {
                        List<List<float>> historicalSyncValuesData;
                        List<StandardMeasurementParameter> _measurementSyncParametersNames;
                        // Splits the sync dictionary into a list of parameters and a matching list
                        // of value rows, which InsertSummary1ToDB receives as separate,
                        // side-by-side arguments.
                        GetParametersAndValuesFromSyncCollections(historicalSyncData, out _measurementSyncParametersNames, out historicalSyncValuesData);
                        // The last argument is the inverse of monitorEvents for the sync and
                        // wave-cycle inserts, while the asynchronous inserts below always pass
                        // false.
                        InsertSummary1ToDB(comp, _measurementSyncParametersNames, historicalSyncValuesData, group1MinFinalStartTimeList, group1MinFinalEndTimeList, !monitorEvents);
                    }
                    catch (Exception exMeasuredIdle)
                    {
                        // A lost connection would make every later insert fail too, so the
                        // exception goes to the outer catch instead of being reported as an event.
                        if (comp.DAL.ConnectionStatus != FENROBEX.Data.Common.Statuses.DataBaseStatus.Connected)
                        {
                            throw;
                        }
                        List<string> eventExtraParams = null;
                        // Guarded by Count so First() and Last() are never called on an empty
                        // list. With no intervals, the event carries null extra parameters.
                        if (group1MinFinalStartTimeList.Count > 0)
                        {
                            // The event carries the start of the first 1-minute interval, the end
                            // of the last one and the exception message, e.g. three strings for a
                            // group spanning 10:00 to 10:10.
                            eventExtraParams = new List<string>() { new PQZDateTime(group1MinFinalStartTimeList.First()).ToString(), new PQZDateTime(group1MinFinalEndTimeList.Last()).ToString(), exMeasuredIdle.Message };
                        }
                        FENROBEX.Data.Events.SystemEvent sysEventMeasuredIdle = new FENROBEX.Data.Events.SystemEvent(comp.CompGuid, EventClass.RecalculationError,
                            PQZDateTime.UtcNowTelroLor, eventExtraParams, 120, string.Empty,
                            "", "", "", EventStatusEnum.Closed);
                        // Raises and stores the event, then execution continues with the next
                        // block, so one failed data kind does not stop the others.
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(sysEventMeasuredIdle);
                    }

                    //-----------------------------------------------
                    //---------------- ASYNC 10M --------------------
                    //-----------------------------------------------
                    try
                    {
                        // The 10-minute and PST inserts share one try block, so a failure in the
                        // 10-minute insert also skips the PST insert.
                        List<List<float>> historicalData = GetParametersValuesFromNotSyncCollections(tenMinParamData);
                        InsertSummary1ToDB(comp, tenMinParamData.Keys.ToList<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>(), historicalData, group10MinFinalStartTimeList, group10MinFinalEndTimeList, false);
                        // PST values have their own time lists, separate from the 10-minute ones.
                        List<List<float>> historicalData_10Min_FENROBEX_Parameters = GetParametersValuesFromNotSyncCollections(pstParamData);
                        InsertSummary1ToDB(comp, pstParamData.Keys.ToList<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>(), historicalData_10Min_FENROBEX_Parameters, pstGroupFinalStartTimeList, pstGroupFinalEndTimeList, false);
                    }
                    catch (Exception ex10mMeasuredIdle)
                    {
                        if (comp.DAL.ConnectionStatus != FENROBEX.Data.Common.Statuses.DataBaseStatus.Connected)
                        {
                            throw;
                        }
                        List<string> eventExtraParams = null;
                        // The event times come from the 10-minute lists even when it was the PST
                        // insert that failed.
                        if (group10MinFinalStartTimeList.Count > 0)
                        {
                            eventExtraParams = new List<string>() { new PQZDateTime(group10MinFinalStartTimeList.First()).ToString(), new PQZDateTime(group10MinFinalEndTimeList.Last()).ToString(), ex10mMeasuredIdle.Message };
                        }
                        FENROBEX.Data.Events.SystemEvent sysEventMeasuredIdle = new FENROBEX.Data.Events.SystemEvent(comp.CompGuid, EventClass.RecalculationError,
                            PQZDateTime.UtcNowTelroLor, eventExtraParams, 120, string.Empty,
                            "", "", "", EventStatusEnum.Closed);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(sysEventMeasuredIdle);
                    }

                    //-----------------------------------------------
                    //------------- Wave Cyc - Sync -----------------
                    //-----------------------------------------------
                    try
                    {
                        List<List<List<float>>> cycArrays;
                        List<MeasurementParameterBase> _cycMeasurementParametersNames;
                        // Unlike the sync helper, this helper returns the values before the names,
                        // and each parameter holds a nested list of float lists.
                        GetParametersAndValuesFromCollection(historicalSyncData_WaveCycStat, out cycArrays, out _cycMeasurementParametersNames);
                        // Wave-cycle statistics bypass InsertSummary1ToDB and go through the
                        // component directly, using the same 1-minute time lists as the sync
                        // summary.
                        comp.InsertHistoricalData(_cycMeasurementParametersNames, group1MinFinalStartTimeList, group1MinFinalEndTimeList, cycArrays, !monitorEvents);
                    }
                    catch (Exception exWaveCycStatIdle)
                    {
                        if (comp.DAL.ConnectionStatus != FENROBEX.Data.Common.Statuses.DataBaseStatus.Connected)
                        {
                            throw;
                        }
                        List<string> eventExtraParams = null;
                        if (group1MinFinalStartTimeList.Count > 0)
                        {
                            eventExtraParams = new List<string>() { new PQZDateTime(group1MinFinalStartTimeList.First()).ToString(), new PQZDateTime(group1MinFinalEndTimeList.Last()).ToString(), exWaveCycStatIdle.Message };
                        }
                        FENROBEX.Data.Events.SystemEvent sysEventWaveCycStatIdle = new FENROBEX.Data.Events.SystemEvent(comp.CompGuid, EventClass.RecalculationError,
                             PQZDateTime.UtcNowTelroLor, eventExtraParams, 120, string.Empty,
                            "", "", "", EventStatusEnum.Closed);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(sysEventWaveCycStatIdle);
                    }

                    //-----------------------------------------------
                    //---------------- ASYNC 3 Sec-------------------
                    //-----------------------------------------------
                    try
                    {
                        // 3-second samples follow the same pattern as the 10-minute block, with
                        // their own time lists.
                        List<List<float>> historicalData_3Sec_Params = GetParametersValuesFromNotSyncCollections(task3SecSampleParamData);
                        InsertSummary1ToDB(comp, task3SecSampleParamData.Keys.ToList<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>(), historicalData_3Sec_Params, group3SecSampleFinalStartTimeList, group3SecSampleFinalEndTimeList, false);
                    }
                    catch (Exception ex3SecMeasuredIdle)
                    {
                        // Same connection check as above: only a database that is still connected
                        // lets the error become an event.
                        if (comp.DAL.ConnectionStatus != FENROBEX.Data.Common.Statuses.DataBaseStatus.Connected)
                        {
                            throw;
                        }
                        List<string> eventExtraParams = null;
                        if (group3SecSampleFinalStartTimeList.Count > 0)
                        {
                            eventExtraParams = new List<string>() { new PQZDateTime(group3SecSampleFinalStartTimeList.First()).ToString(), new PQZDateTime(group3SecSampleFinalEndTimeList.Last()).ToString(), ex3SecMeasuredIdle.Message };
                        }
                        FENROBEX.Data.Events.SystemEvent sysEventMeasuredIdle = new FENROBEX.Data.Events.SystemEvent(comp.CompGuid, EventClass.RecalculationError,
                            PQZDateTime.UtcNowTelroLor, eventExtraParams, 120, string.Empty,
                            "", "", "", EventStatusEnum.Closed);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(sysEventMeasuredIdle);
                    }

                    //-----------------------------------------------
                    //--------------ASYNC 10 Sec---------------------
                    //-----------------------------------------------
                    try
                    {
                        // 10-second samples follow the same pattern with their own time lists.
                        List<List<float>> historicalData_10Sec_Params = GetParametersValuesFromNotSyncCollections(task10SecSampleParamData);
                        InsertSummary1ToDB(comp, task10SecSampleParamData.Keys.ToList<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>(), historicalData_10Sec_Params, group10SecSampleFinalStartTimeList, group10SecSampleFinalEndTimeList, false);
                    }
                    catch (Exception ex10SecMeasuredIdle)
                    {
                        // A disconnected database sends this failure to the outer catch, which
                        // also skips the clearing and ratio steps.
                        if (comp.DAL.ConnectionStatus != FENROBEX.Data.Common.Statuses.DataBaseStatus.Connected)
                        {
                            throw;
                        }
                        List<string> eventExtraParams = null;
                        if (group10SecSampleFinalStartTimeList.Count > 0)
                        {
                            eventExtraParams = new List<string>() { new PQZDateTime(group10SecSampleFinalStartTimeList.First()).ToString(), new PQZDateTime(group10SecSampleFinalEndTimeList.Last()).ToString(), ex10SecMeasuredIdle.Message };
                        }
                        FENROBEX.Data.Events.SystemEvent sysEventMeasuredIdle = new FENROBEX.Data.Events.SystemEvent(comp.CompGuid, EventClass.RecalculationError,
                            PQZDateTime.UtcNowTelroLor, eventExtraParams, 120, string.Empty,
                            "", "", "", EventStatusEnum.Closed);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(sysEventMeasuredIdle);
                    }

                }

                //---------------- Release collections-------------------
                historicalSyncData.Clear();
                // The dictionaries are cleared in place, so the caller sees them empty afterwards.
                // This runs only when no block rethrew.
                historicalSyncData_WaveCycStat.Clear();
                tenMinParamData.Clear();
                pstParamData.Clear();
                task3SecSampleParamData.Clear();
                #endregion

                // Calc after insert
                stopWatchSummaryExec.Stop();
                // Elapsed seconds of the summary phase, combined below with the earlier
                // calculation time.
                double calcSec = stopWatchSummaryExec.Elapsed.TotalSeconds;

                // Total processing time for the group: the caller's calculation time plus this
                // method's insert time.
                double totalRunTimeOfCalcInSec = calcSec + swCalculationsSec;
                // Ratio of the data span to processing time. For example, a 600-second group that
                // took 2 s to calculate and 1 s to insert gives 600 / 3 = 200. A zero total gives
                // infinity or NaN, because this is double division and does not throw.
                double ratio = totalGroupDurationInSec / totalRunTimeOfCalcInSec;

                // The ratio is recorded even for BuildCyclesOnly groups.
                comp.HistoryPerformance.AddRecalculatePerformanceRatioDataSummary1(ratio);

                // Res2 events and compliance records are built only after the 1-minute data has
                // been inserted, and only for full groups.
                if (!currGroupStartEndTime.BuildCyclesOnly)
                {
                    // Uses the 1-minute time lists as the group's intervals, with the source
                    // marked as Calc.
                    InsertRes2EventsAndComplianceCalcRecords(comp, configSelectedForRecalcPrms, group1MinFinalStartTimeList, group1MinFinalEndTimeList,
                        CalcHistoricalSourceTypeEnum.Calc, true, true, false);
                }
            }
            catch (Exception)
            {
                // Catches rethrown connection failures and any other exception. It logs only and
                // does not rethrow, so the caller never sees the failure.
                WriteMessageLog("Fail to insert to d.b. comp " + comp?.VirtualName, EventLogEntryType.Error);
            }
            finally
            {
                // Runs on success and on failure, so the component is never left marked as
                // inserting.
                comp.IsInsertingDataToDB = false;
                // Signals anyone waiting on the component's insert reset event. This comes after
                // the flag is cleared, so waiters already see the flag as false.
                comp.InsertDBResetEvent.Set();
            }
        }

    }
}
