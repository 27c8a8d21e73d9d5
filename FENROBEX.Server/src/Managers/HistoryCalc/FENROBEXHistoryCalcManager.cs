/*
 * Runs a singleton background service that periodically scans components and drives a staged
 * historical calculation for each one that needs it. A timer operation calls HistroricalCalcOpp
 * every 5 seconds. For each qualifying component it queues the first CalcDataAsync overload on the
 * historical-calculation task scheduler without awaiting it. That overload picks one or, for
 * fetch-capable unit types, up to two record groups and passes each to the second overload. The
 * second overload claims and processes the group's records stage by stage: resolution 1, 2 and 3,
 * events, aggregated events, compliance, then none-and-delete. Progress and state are reported
 * through the component's IsComponentCalcHistorical, CalculationState and
 * CalculateHistoricalDataProgress properties.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Service;
using FENROBEX.Server.Common.Scheduler;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.Compliance;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Server.Managers.HistoryCalc.Enums;
using TelroLor;
using FENROBEX.Server.Common.GlobalConfigurations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Exceptions;

namespace FENROBEX.Server.Managers.HistoryCalc
{
    public partial class FENROBEXHistoryCalcManager : FENROBEXService
    {
        /// <summary>
        /// Lock object used only by Instance, so that two threads racing on first access cannot
        /// create two managers.
        /// </summary>
        private static Object _Lock = new Object();
        /// <summary>
        /// Period of the operation registered in the constructor; HistroricalCalcOpp is scheduled
        /// at this interval.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_HISTORY_RECALC = PQZTimeSpan.FromSeconds(5);
        private readonly PQZTimeSpan MIN_FETCH_DURATION_TO_START_CALC = PQZTimeSpan.FromSeconds(118);
        private const int MINIMUM_NUM_RECORDS_TO_CALC_HISTORICAL_AND_PROCESS_FILES_IN_PARALLEL = 100;
        /// <summary>
        /// Stage codes for the three data resolutions. They are passed to
        /// UpdateRecordForCalculation, GetCalcTimeRange, RemoveRecalcRecords and
        /// GetSelectedGroupRecalcConfigurations to select one stage's records. The resolution-1
        /// stage claims its records with FILE_RECORDS_GROUP_NUM, which has the same value, 1.
        /// </summary>
        public const int RESOLUTION_1 = 1;
        public const int RESOLUTION_2 = 2;
        public const int RESOLUTION_3 = 3;
        /// <summary>
        /// Interval names are parsed with Enum.TryParse into IntervalSynchronized. In the
        /// none-and-delete stage, RES2_INTERVAL and RES3_INTERVAL retarget the deletion to the
        /// hourly and daily series.
        /// </summary>
        public const string RES1_INTERVAL_1Min = "IS1MIN";
        public const string RES1_INTERVAL_10Min = "IS10MIN";
        public const string RES2_INTERVAL = "IS1HOUR";
        public const string RES3_INTERVAL = "IS1DAY";
        public const string RESX_INTERVAL = "ISX";
        public const string RESN_INTERVAL = "ISN";
        /// <summary>
        /// Stage codes for the later stages, used in the same record calls as the resolution codes.
        /// The 1000–1200 refetch codes are looked up in the following group during a recalc. Code
        /// 1200 is the resolution under which refetch records are moved into group 251.
        /// </summary>
        public const int RESOLUTION_OF_COMPLIANCE = 100;
        public const int RESOLUTION_OF_EVENTS = 200;
        public const int RESOLUTION_OF_AGG_EVENTS = 400;
        public const int RESOLUTION_OF_NONE_AND_DELETE = 300;
        public const int RESOLUTION_OF_REFETCH = 1000;
        public const int RESOLUTION_OF_REFETCH_PRMS = 1100;
        public const int RESOLUTION_OF_REFETCH_PRMS_READY_TO_HISTORICAL_CALC = 1200;
        public const int RESOLUTION_OF_FETCH_PRMS = 1300;
        public const int RESOLUTION_OF_FETCH_PRMS_READY_TO_HISTORICAL_CALC = 1400;
        public const byte FETCH_GROUP_NUM = 250;
        /// <summary>
        /// Group number that a refetch group is moved into while it is calculated. A group that
        /// already has this number is calculated in place without being moved again.
        /// </summary>
        public const byte REFETCH_GROUP_NUM_CALCULATING = 251;
        private const long RES1_SYNC_DURATION_TICKS = 60000000000;// 60S*1000000000
        private const long RES1_DURATION_FOR_SYNC_GROUPS = RES1_SYNC_DURATION_TICKS;
        private const long MARGIN_TICKS_TO_EXTRACT_DATA_FROM_DB = 40000000;
        private const byte FILE_RECORDS_GROUP_NUM = 1;
        private const int MIN_NUM_OF_ROWS_TO_START_CALC = 400;
        private const int NUMBER_OF_ROWS_TO_RECALC_TOGETHER = 20;
        private const int NUMBER_OF_ROWS_TO_RECALC_TOGETHER_SUMMARY_1 = 30;
        /// <summary>
        /// Progress weights per stage; they add up to 100. Cumulative progress after each stage is
        /// 60, 65, 70, 88 and 90. The compliance share of 10 is not added on its own; the final
        /// assignment jumps straight to 100.
        /// </summary>
        private const float PROGRESS_FOR_CALCULATE_RESULTION_1 = 60f;
        private const float PROGRESS_FOR_CALCULATE_RESULTION_2 = 5f;
        private const float PROGRESS_FOR_CALCULATE_RESULTION_3 = 5f;
        private const float PROGRESS_FOR_CALCULATE_EVENTS = 18f;
        private const float PROGRESS_FOR_CALCULATE_AGG_EVENTS = 2f;
        private const float PROGRESS_FOR_CALCULATE_COMPLIANCE = 10f;
        private const int ANALOG_32_FACTOR = 32;
        private const int ANALOG_16_FACTOR = 16;
        /// <summary>
        /// Set for the duration of one scan so that a timer tick arriving mid-scan returns at once.
        /// It is cleared when the loop finishes dispatching, not when the queued component
        /// calculations finish.
        /// </summary>
        private bool _CurrentlyRecalc = false;

        /// <summary>
        /// Double-checked creation: the outer null test avoids taking the lock once the instance
        /// exists. The inner test stops a second thread that waited on the lock from creating
        /// another instance.
        /// </summary>
        public static FENROBEXHistoryCalcManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_Lock)
                    {
                        if (instance == null)
                        {
                            instance = new FENROBEXHistoryCalcManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Registers HistroricalCalcOpp as operation 0 with the 5-second period; OnStart later
        /// starts it with RunOperation(0).
        /// </summary>
        private FENROBEXHistoryCalcManager() : base(FENROBEXServiceType.FENROBEXHistoryCalcManager.ToString())
        {
            AddOperation(0, HistroricalCalcOpp, PERIODIC_TIME_FOR_HISTORY_RECALC, false);
        }

        /// <summary>
        /// A failed license check leaves the status at BadLicence. HistroricalCalcOpp returns
        /// immediately unless the status is IsRunning, so no calculation happens in that state.
        /// </summary>
        public override void Init()
        {
            if (!FENROBEXGlobalConfigurations.Instance.IsServerIsLocalOrLicenseIsValid())
            {
                _serviceStatus = FENROBEXServiceStatusEnum.BadLicence;
                return;
            }
            _serviceStatus = FENROBEXServiceStatusEnum.Initialized;
        }

        public override bool IsManagerCanRunWithoutLicense => false;

        protected override void OnStart()
        {
            RunOperation(0);
        }

        /// <summary>
        /// Forwards the requested range and the three recalculation flags unchanged to the
        /// component.
        /// </summary>
        public void InsertRecordForRecalculate(FENROBEXLocalComponent comp, long requestStartTime, long requestEndTime, bool isResolution1Recalc, bool isEventRecalc, bool isComplianceRecalc, ConfigurationParameterAndValueContainer operationConfiguration)
        {
            comp.RecalculateDataForResolution1(requestStartTime, requestEndTime, isResolution1Recalc, isEventRecalc, isComplianceRecalc, operationConfiguration);
        }

        /// <summary>
        /// Entry point of the periodic scan. Each component is checked inside its own try, so a
        /// component that throws is skipped and the rest are still examined. A Stopped status ends
        /// the scan partway, and the finally still clears _CurrentlyRecalc.
        /// </summary>
        private async void HistroricalCalcOpp()
        {
            if (_CurrentlyRecalc || _serviceStatus != FENROBEXServiceStatusEnum.IsRunning) return;

            _CurrentlyRecalc = true;
            try
            {
                var comps = SolsaVelsManager.Instance.GetVirtualAndPhysicalComponents(false);
                foreach (var localComponent in comps)
                {
                    try
                    {
                        if (_serviceStatus == FENROBEXServiceStatusEnum.Stopped)
                        {
                            return;
                        }
                        if (IsComponentNeedsToCalcHistoricalData(localComponent))
                        {
                            // Not awaited: the call only queues work on another scheduler and
                            // returns, so the loop goes straight on to the next component.
                            CalcHistoricalDataAsync(localComponent);
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                _CurrentlyRecalc = false;
            }
        }
        /// <summary>
        /// Marks the component as calculating before queuing, so the flag is already set when this
        /// method returns. The flag is cleared by the finally block of the single-argument
        /// CalcDataAsync.
        /// </summary>
        private async Task CalcHistoricalDataAsync(FENROBEXLocalComponent localComponent)
        {

            localComponent.IsComponentCalcHistorical = true;
            TaskFactory ts = new TaskFactory(PQTaskScheduler.HistoricalCalculation);

            // StartNew with an async lambda yields a task that completes at the lambda's first
            // await. The returned task is discarded, so failures inside CalcDataAsync are not
            // observed here.
            ts.StartNew(async (LocalCompObj) =>
            {
                var component = (LocalCompObj as FENROBEXLocalComponent);
                if (component != null)
                {
                    await CalcDataAsync(component);
                }
            }, localComponent);
        }

        /// <summary>
        /// Classifies the component by parsing UnitType; a value that does not parse becomes
        /// Unknown, and both flags stay false. G4DFR and G5DFR take the two-pass fetch path. DR,
        /// DFRDevice, G4M and G5M are treated as continuous binary recordings, a flag passed down
        /// to event detection.
        /// </summary>
        public async Task CalcDataAsync(FENROBEXLocalComponent comp)
        {
            bool isHistoricalFetchDataMayExist = false;
            try
            {
                ComponentUnitTypeEnum unitType;
                if (!Enum.TryParse(comp.UnitType, out unitType))
                {
                    unitType = ComponentUnitTypeEnum.Unknown;
                }
                if (unitType == ComponentUnitTypeEnum.G4DFR || unitType == ComponentUnitTypeEnum.G5DFR)
                {
                    isHistoricalFetchDataMayExist = true;
                }

                bool isContinuesBinaryRecording = false;
                if (unitType == ComponentUnitTypeEnum.DR || unitType == ComponentUnitTypeEnum.DFRDevice || unitType == ComponentUnitTypeEnum.G4M || unitType == ComponentUnitTypeEnum.G5M)
                {
                    isContinuesBinaryRecording = true;
                }

                if (!isHistoricalFetchDataMayExist)
                {
                    // A result of -1 means there is no group to calculate. The method returns, and
                    // the finally still resets the component's flags.
                    var recalcGroupNum = GetNextGroupForCalculate(comp, isHistoricalFetchDataMayExist);

                    if (recalcGroupNum == -1)
                    {
                        return;
                    }
                    comp.SetRecalcGroupNum(recalcGroupNum);
                    var calcType = FindHistoricalCalcType(comp, isHistoricalFetchDataMayExist, recalcGroupNum);

                    // Before calculating, removes the group's NeedToCalc file records whose range
                    // runs from the minimum time up to the start of the component's binary data.
                    var chunkStartTime = comp.GetBinaryDataStartTime();
                    if (chunkStartTime != null)
                    {
                        comp.RemoveMultipleRecordsForCalculation(PQZDateTime.MinValue.TicksTelroLor, chunkStartTime.Value.TicksTelroLor, FILE_RECORDS_GROUP_NUM, (byte)recalcGroupNum, CalcEnum.NeedToCalc);
                    }
                    await CalcDataAsync(comp, (int)recalcGroupNum, isContinuesBinaryRecording, calcType, false);
                }
                else
                {
                    // Up to two passes over fetch-capable components. Pass 0 calculates a default
                    // or Recalc group and falls through to pass 1. A Fetch or Refetch group found
                    // in pass 0 is calculated and ends the method. Pass 1 returns if the next
                    // group is again default or Recalc; otherwise it calculates that fetch or
                    // refetch group. For example, a Recalc group followed by a Refetch group 7 is
                    // handled as: recalc in pass 0, then group 7 moved to 251 and calculated in
                    // pass 1.
                    for (int calcNum = 0; calcNum < 2; calcNum++)
                    {
                        var recalcGroupNum = GetNextGroupForCalculate(comp, isHistoricalFetchDataMayExist);
                        // Also stops when historical processing has been disabled for the
                        // component, even though a group is waiting.
                        if (recalcGroupNum == -1 || !comp.IsComponentHistoricalProcessEnable)
                        {
                            return;
                        }
                        var calcType = FindHistoricalCalcType(comp, isHistoricalFetchDataMayExist, recalcGroupNum);
                        switch (calcNum)
                        {
                            case 0:
                                if (calcType == default(CalcHistoricalSourceTypeEnum) || calcType == CalcHistoricalSourceTypeEnum.Recalc)
                                {
                                    bool isRefetchPrmsExists = false;
                                    if (calcType == CalcHistoricalSourceTypeEnum.Recalc)
                                    {
                                        // Looks for refetch markers in group recalcGroupNum + 1.
                                        // The result is passed to event detection and compliance
                                        // as isRefetchPrmsExists.
                                        isRefetchPrmsExists = comp.IsSomeOfResolutionsExistsInGroup(new HashSet<int>()
                                        {
                                            RESOLUTION_OF_REFETCH,
                                            RESOLUTION_OF_REFETCH_PRMS,
                                            RESOLUTION_OF_REFETCH_PRMS_READY_TO_HISTORICAL_CALC,
                                        }, recalcGroupNum + 1);
                                    }
                                    comp.SetRecalcGroupNum(recalcGroupNum);
                                    var chunkStartTime = comp.GetBinaryDataStartTime();
                                    if (chunkStartTime != null)
                                    {
                                        comp.RemoveMultipleRecordsForCalculation(PQZDateTime.MinValue.TicksTelroLor, chunkStartTime.Value.TicksTelroLor, FILE_RECORDS_GROUP_NUM, (byte)recalcGroupNum, CalcEnum.NeedToCalc);
                                    }
                                    await CalcDataAsync(comp, (int)recalcGroupNum, isContinuesBinaryRecording, calcType, true, isRefetchPrmsExists);
                                }
                                else
                                {
                                    // Moves the refetch group's resolution-1200 records into group
                                    // 251 and continues with that number. If the group already is
                                    // 251, the move is skipped.
                                    if (calcType == CalcHistoricalSourceTypeEnum.Refetch && recalcGroupNum != REFETCH_GROUP_NUM_CALCULATING)
                                    {
                                        comp.UpdateRecordGroupAndResolution(RESOLUTION_OF_REFETCH_PRMS_READY_TO_HISTORICAL_CALC, FILE_RECORDS_GROUP_NUM,
                                            recalcGroupNum, REFETCH_GROUP_NUM_CALCULATING);
                                        recalcGroupNum = REFETCH_GROUP_NUM_CALCULATING;
                                    }
                                    comp.SetRecalcGroupNum(recalcGroupNum);
                                    await CalcDataAsync(comp, (int)recalcGroupNum, isContinuesBinaryRecording, calcType, true, false);
                                    return;
                                }
                                break;
                            case 1:
                                if (calcType == default(CalcHistoricalSourceTypeEnum) || calcType == CalcHistoricalSourceTypeEnum.Recalc)
                                {
                                    return;
                                }
                                else if (calcType == CalcHistoricalSourceTypeEnum.Refetch && recalcGroupNum != REFETCH_GROUP_NUM_CALCULATING)
                                {
                                    comp.UpdateRecordGroupAndResolution(RESOLUTION_OF_REFETCH_PRMS_READY_TO_HISTORICAL_CALC, FILE_RECORDS_GROUP_NUM,
                                        recalcGroupNum, REFETCH_GROUP_NUM_CALCULATING);
                                    recalcGroupNum = REFETCH_GROUP_NUM_CALCULATING;
                                }
                                comp.SetRecalcGroupNum(recalcGroupNum);
                                await CalcDataAsync(comp, (int)recalcGroupNum, isContinuesBinaryRecording, calcType, true, false);
                                break;
                        }
                    }
                }
            }
            finally
            {


                // Runs on every exit path, including the early returns and exceptions.
                // CalculationState becomes Calculated even when no group was found.
                comp.IsComponentCalcHistorical = false;

                comp.CalculationState = CalculationStateEnum.Calculated;
            }
        }

        /// <summary>
        /// Runs the stages in a fixed order. For each stage, UpdateRecordForCalculation returns how
        /// many records it claimed, and a count of zero skips the stage. The stage then reads and
        /// removes its records by the InCalc state. Between stages the component must still be
        /// Started with historical processing enabled; otherwise the method returns, skipping the
        /// remaining stages and the final system event.
        /// </summary>
        public async Task CalcDataAsync(FENROBEXLocalComponent comp, int recalcGroupNum, bool isContinuesBinaryRecording, CalcHistoricalSourceTypeEnum calcType,
        bool isHistoricalFetchDataExist, bool isRefetchPrmsExists = false)
        {
            if (comp.CompStatus != ComponentStatus.Started)
            {
                return;
            }
            comp.IsComponentCalcHistorical = true;

            // Channel set filled by the events stage and handed to compliance. It stays null when
            // event detection is disabled or the events stage has no records.
            HashSet<uint> chSet = null;
            int recordNum;

            if ((recordNum = comp.UpdateRecordForCalculation(FILE_RECORDS_GROUP_NUM, (byte)recalcGroupNum)) > 0)
            {
                if (comp.CompStatus != ComponentStatus.Started)
                {
                    return;
                }
                comp.CalculationState = CalculationStateEnum.CalculatingResolution1;

                comp.CalculateHistoricalDataProgress = 0;
                try
                {
                    var configSelectedForRecalcPrms = GetSelectedGroupRecalcConfigurations<string>(comp, (int)recalcGroupNum, RESOLUTION_1);
                    var timeRangeContainerRes1 = comp.GetCalcTimeRange((int)RESOLUTION_1, recalcGroupNum, CalcEnum.InCalc);
                    // An empty time range skips the calculation entirely.
                    if (timeRangeContainerRes1.StartTimeList.Count > 0)
                    {
                        await CalculateResolution1Async(comp, recalcGroupNum, configSelectedForRecalcPrms, calcType, timeRangeContainerRes1);
                        // In recalc mode the resolution-1 InCalc records are removed after
                        // success. On any exception they are removed in the catch below.
                        if (configSelectedForRecalcPrms.IsReclacMode)
                        {
                            comp.RemoveRecalcRecords((int)RESOLUTION_1, recalcGroupNum, CalcEnum.InCalc);
                        }
                    }
                }
                catch
                {
                    comp.RemoveRecalcRecords((int)RESOLUTION_1, recalcGroupNum, CalcEnum.InCalc);
                }
                // Progress reaches 60 whether the stage succeeded or failed.
                comp.CalculateHistoricalDataProgress = PROGRESS_FOR_CALCULATE_RESULTION_1;
            }


            //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
            if (comp.CompStatus != ComponentStatus.Started || !comp.IsComponentHistoricalProcessEnable)
            {
                // Stopping between stages leaves the later stages' records unclaimed.
                return;
            }
            if ((recordNum = comp.UpdateRecordForCalculation((int)RESOLUTION_2, (byte)recalcGroupNum)) > 0)
            {
                if (comp.CompStatus != ComponentStatus.Started)
                {
                    return;
                }
                comp.CalculateHistoricalDataProgress = PROGRESS_FOR_CALCULATE_RESULTION_1;

                comp.CalculationState = CalculationStateEnum.CalculatingResolution2;
                try
                {
                    var configSelectedForRecalcRMS = GetSelectedGroupRecalcConfigurations<string>(comp, (int)recalcGroupNum, RESOLUTION_2);
                    var timeRangeContainerRes2 = comp.GetCalcTimeRange((int)RESOLUTION_2, recalcGroupNum, CalcEnum.InCalc);
                    // Receives the claimed record count together with the resolution-2 time range.
                    CalculateResolution2(comp, recordNum, recalcGroupNum, timeRangeContainerRes2,
                            configSelectedForRecalcRMS);
                }
                catch
                {
                    comp.RemoveRecalcRecords((int)RESOLUTION_2, recalcGroupNum, CalcEnum.InCalc);
                }

                comp.CalculateHistoricalDataProgress = PROGRESS_FOR_CALCULATE_RESULTION_1 + PROGRESS_FOR_CALCULATE_RESULTION_2;
            }

            //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
            if (comp.CompStatus != ComponentStatus.Started || !comp.IsComponentHistoricalProcessEnable)
            {
                return;
            }
            if ((recordNum = comp.UpdateRecordForCalculation((int)RESOLUTION_3, (byte)recalcGroupNum)) > 0)
            {
                if (comp.CompStatus != ComponentStatus.Started)
                {
                    return;
                }
                comp.CalculateHistoricalDataProgress = PROGRESS_FOR_CALCULATE_RESULTION_1 + PROGRESS_FOR_CALCULATE_RESULTION_2;

                comp.CalculationState = CalculationStateEnum.CalculatingResolution3;
                try
                {
                    var configSelectedForRecalcSummaryOne =
                        GetSelectedGroupRecalcConfigurations<string>(comp, (int)recalcGroupNum, RESOLUTION_3);
                    // Unlike resolution 2, no time range is read here; only the count and
                    // configuration are passed.
                    CalculateResolution3(comp, recordNum, recalcGroupNum, configSelectedForRecalcSummaryOne);
                }
                catch
                {
                    comp.RemoveRecalcRecords((int)RESOLUTION_3, recalcGroupNum, CalcEnum.InCalc);
                }
                comp.CalculateHistoricalDataProgress = PROGRESS_FOR_CALCULATE_RESULTION_1 + PROGRESS_FOR_CALCULATE_RESULTION_2 + PROGRESS_FOR_CALCULATE_RESULTION_3;
            }
            //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
            if (comp.CompStatus != ComponentStatus.Started || !comp.IsComponentHistoricalProcessEnable)
            {
                return;
            }
            // Events stage. The detection flag defaults to true when no EventDetectionEnable
            // configuration can be read.
            if ((recordNum = comp.UpdateRecordForCalculation(RESOLUTION_OF_EVENTS, (byte)recalcGroupNum)) > 0)
            {
                comp.CalculateHistoricalDataProgress = PROGRESS_FOR_CALCULATE_RESULTION_1 + PROGRESS_FOR_CALCULATE_RESULTION_2 + PROGRESS_FOR_CALCULATE_RESULTION_3;
                comp.CalculationState = CalculationStateEnum.CalculatingEvents;
                if (!comp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.EventDetectionEnable, out var isEventDetectionEnabled))
                {
                    isEventDetectionEnabled = true;
                }

                if (isEventDetectionEnabled)
                {
                    try
                    {
                        var isEventsDetected = false;
                        var timeRangeContainerEvents = comp.GetCalcTimeRange(RESOLUTION_OF_EVENTS, recalcGroupNum, CalcEnum.InCalc);
                        var configSelectedForRecalcEveDetection = GetSelectedGroupRecalcConfigurations<int>(comp,
                            recalcGroupNum, RESOLUTION_OF_EVENTS);

                        // Detection reports through isEventsDetected whether any event was found.
                        // That flag, or recalc mode, decides whether the InCalc records are
                        // removed afterwards.
                        FENROBEXEventDetectionManager.Instance.DetectEvents(comp, timeRangeContainerEvents, isContinuesBinaryRecording, PROGRESS_FOR_CALCULATE_EVENTS, configSelectedForRecalcEveDetection, calcType, isHistoricalFetchDataExist, out isEventsDetected, isRefetchPrmsExists);

                        chSet = configSelectedForRecalcEveDetection.VoltCurrentChSet;
                        if (isEventsDetected || configSelectedForRecalcEveDetection.IsReclacMode)
                        {
                            comp.RemoveRecalcRecords((int)RESOLUTION_OF_EVENTS, recalcGroupNum, CalcEnum.InCalc);
                        }
                    }
                    catch (ErrorException ex)
                    {
                        // A user interruption keeps the InCalc records; any other error removes
                        // them.
                        if (ex.ErrorStatus != FENROBEX.Data.Common.PQZStatus.CompInterruptedByUser)
                        {
                            comp.RemoveRecalcRecords((int)RESOLUTION_OF_EVENTS, recalcGroupNum, CalcEnum.InCalc);
                        }
                    }
                    catch (Exception)
                    {
                        comp.RemoveRecalcRecords((int)RESOLUTION_OF_EVENTS, recalcGroupNum, CalcEnum.InCalc);
                    }
                }
                else
                {
                    // With detection disabled, the records are removed without any detection.
                    comp.RemoveRecalcRecords((int)RESOLUTION_OF_EVENTS, recalcGroupNum, CalcEnum.InCalc);
                }

                comp.CalculateHistoricalDataProgress = PROGRESS_FOR_CALCULATE_RESULTION_1 + PROGRESS_FOR_CALCULATE_RESULTION_2 + PROGRESS_FOR_CALCULATE_RESULTION_3 + PROGRESS_FOR_CALCULATE_EVENTS;
            }


            //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
            if ((recordNum = comp.UpdateRecordForCalculation(RESOLUTION_OF_AGG_EVENTS, (byte)recalcGroupNum)) > 0)
            {
                comp.CalculateHistoricalDataProgress = PROGRESS_FOR_CALCULATE_RESULTION_1 + PROGRESS_FOR_CALCULATE_RESULTION_2 + PROGRESS_FOR_CALCULATE_RESULTION_3 + PROGRESS_FOR_CALCULATE_EVENTS;
                comp.CalculationState = CalculationStateEnum.CalculatingEvents;
                // Reads the configuration directly, without the true default used by the events
                // stage. When it is false, no detection runs, no records are removed, and only
                // progress advances to 90.
                if (comp.GetLastConfiguration<bool>(StandardConfigurationEnum.EventDetectionEnable))
                {
                    try
                    {
                        var timeRangeContainerEvents = comp.GetCalcTimeRange(RESOLUTION_OF_AGG_EVENTS, recalcGroupNum, CalcEnum.InCalc);

                        var configSelectedForRecalcEveDetection = GetSelectedGroupRecalcConfigurations<uint>(comp,
                                recalcGroupNum, RESOLUTION_OF_AGG_EVENTS);
                        FENROBEXEventDetectionManager.Instance.DetectAggregatedEvents(comp, timeRangeContainerEvents, configSelectedForRecalcEveDetection);
                        comp.RemoveRecalcRecords((int)RESOLUTION_OF_AGG_EVENTS, recalcGroupNum, CalcEnum.InCalc);
                    }
                    catch (ErrorException ex)
                    {
                        if (ex.ErrorStatus != FENROBEX.Data.Common.PQZStatus.CompInterruptedByUser)
                        {
                            // On failure other than user interruption, aggregated events already
                            // written for the range are removed before the records are dropped.
                            comp.RemoveAllSingleAggPQEventsInTimeRange();
                            comp.RemoveRecalcRecords((int)RESOLUTION_OF_AGG_EVENTS, recalcGroupNum, CalcEnum.InCalc);
                        }
                    }
                    catch
                    {
                        comp.RemoveAllSingleAggPQEventsInTimeRange();
                        comp.RemoveRecalcRecords((int)RESOLUTION_OF_AGG_EVENTS, recalcGroupNum, CalcEnum.InCalc);

                    }
                }

                comp.CalculateHistoricalDataProgress = PROGRESS_FOR_CALCULATE_RESULTION_1 + PROGRESS_FOR_CALCULATE_RESULTION_2 + PROGRESS_FOR_CALCULATE_RESULTION_3 + PROGRESS_FOR_CALCULATE_EVENTS + PROGRESS_FOR_CALCULATE_AGG_EVENTS;

            }//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
            if (comp.CompStatus != ComponentStatus.Started || !comp.IsComponentHistoricalProcessEnable)
            {
                return;
            }
            if ((recordNum = comp.UpdateRecordForCalculation((int)RESOLUTION_OF_COMPLIANCE, (byte)recalcGroupNum)) > 0)
            {
                comp.CalculateHistoricalDataProgress = PROGRESS_FOR_CALCULATE_RESULTION_1 + PROGRESS_FOR_CALCULATE_RESULTION_2 + PROGRESS_FOR_CALCULATE_RESULTION_3
                    + PROGRESS_FOR_CALCULATE_EVENTS + PROGRESS_FOR_CALCULATE_AGG_EVENTS;
                try
                {
                    comp.CalculationState = CalculationStateEnum.CalculatingCompliance;
                    // Compliance is computed only when ContractTypeEnable equals 1. Any other
                    // value leaves the claimed records in place and computes nothing.
                    var contractTypeCompliance = comp.GetLastConfiguration<byte>(StandardConfigurationEnum.ContractTypeEnable);
                    var configSelectedForRecalcRMS = GetSelectedGroupRecalcConfigurations<string>(comp, (int)recalcGroupNum, RESOLUTION_OF_COMPLIANCE);
                    if (contractTypeCompliance == 1)
                    {
                        var timeRangeContainerEvents = comp.GetCalcTimeRange(RESOLUTION_OF_COMPLIANCE, recalcGroupNum, CalcEnum.InCalc);
                        FENROBEXComplianceManager.Instance.GetComponentComplianceMeasurePointAndTimeListForFiles(comp, configSelectedForRecalcRMS, calcType, isHistoricalFetchDataExist, chSet, timeRangeContainerEvents, isRefetchPrmsExists);
                        comp.RemoveRecalcRecords((int)RESOLUTION_OF_COMPLIANCE, recalcGroupNum, CalcEnum.InCalc);
                    }
                }
                catch (ErrorException ex)
                {
                    // A HistoricalProcessDisabled error keeps the records and is not logged. Every
                    // other failure removes the records and writes an error log entry.
                    if (ex.ErrorStatus != FENROBEX.Data.Common.PQZStatus.HistoricalProcessDisabled)
                    {
                        comp.RemoveRecalcRecords((int)RESOLUTION_OF_COMPLIANCE, recalcGroupNum, CalcEnum.InCalc);
                        WriteMessageLog($"Exception calc and store compliance {ex}", EventLogEntryType.Error);
                    }
                }
                catch (Exception ex)
                {
                    comp.RemoveRecalcRecords((int)RESOLUTION_OF_COMPLIANCE, recalcGroupNum, CalcEnum.InCalc);
                    WriteMessageLog($"Exception calc and store compliance {ex}", EventLogEntryType.Error);
                }
            }
            //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
            if (comp.CompStatus != ComponentStatus.Started || !comp.IsComponentHistoricalProcessEnable)
            {
                return;
            }
            // None-and-delete stage. It deletes the selected parameters over the span from the
            // first start time to the last end time, three times: with the parameters as returned,
            // then with their interval set to RES2_INTERVAL, then to RES3_INTERVAL. An empty time
            // range makes First() throw, and the catch removes the records.
            if ((recordNum = comp.UpdateRecordForCalculation(RESOLUTION_OF_NONE_AND_DELETE, (byte)recalcGroupNum)) > 0)
            {
                try
                {
                    var configSelectedForRecalcRMS = GetSelectedGroupRecalcConfigurations<string>(comp, (int)recalcGroupNum, RESOLUTION_OF_NONE_AND_DELETE);
                    var timeRangeContainerRes1 = comp.GetCalcTimeRange((int)RESOLUTION_OF_NONE_AND_DELETE, recalcGroupNum, CalcEnum.InCalc);

                    var requestStartTime = timeRangeContainerRes1.StartTimeList.First();
                    var requestEndTime = timeRangeContainerRes1.EndTimeList.Last();
                    var parametersForDelete = comp.GetParametersForNoneAndDelete(requestStartTime, requestEndTime, configSelectedForRecalcRMS).Cast<MeasurementParameterBase>().ToList();
                    comp.NoneAndDeleteHistoricalData(requestStartTime, requestEndTime, parametersForDelete);//Delete all measurements in given time

                    foreach (var measurementParameter in parametersForDelete)
                    {
                        Enum.TryParse(RES2_INTERVAL, out IntervalSynchronized intervalSynchronized);
                        measurementParameter.SyncInterval = new SyncInterval(intervalSynchronized);
                    }
                    comp.NoneAndDeleteHistoricalData(requestStartTime, requestEndTime, parametersForDelete);//Delete all measurements in given time

                    foreach (var measurementParameter in parametersForDelete)
                    {
                        Enum.TryParse(RES3_INTERVAL, out IntervalSynchronized intervalSynchronized);
                        measurementParameter.SyncInterval = new SyncInterval(intervalSynchronized);
                    }
                    comp.NoneAndDeleteHistoricalData(requestStartTime, requestEndTime, parametersForDelete);//Delete all measurements in given time

                    comp.RemoveRecalcRecords((int)RESOLUTION_OF_NONE_AND_DELETE, recalcGroupNum, CalcEnum.InCalc);
                }
                catch
                {
                    comp.RemoveRecalcRecords((int)RESOLUTION_OF_NONE_AND_DELETE, recalcGroupNum, CalcEnum.InCalc);
                }
            }
            // Raised once all stages have been reached; any early return above skips it.
            var systemEvent = new SystemEvent(comp.CompGuid, (EventClass)25011, PQZDateTime.UtcNowTelroLor, 30,
                string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.Unknown);

            FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);

            // Ends with progress forced to 100, even when some stages had nothing to do.
            comp.IsComponentCalcHistorical = false;
            comp.CalculateHistoricalDataProgress = 100;
        }


        /// <summary>
        /// For default or Recalc groups, outside recalc mode all parameters are recalculated. In
        /// recalc mode, if no parameter needs recalculation, the parameters are not recalculated;
        /// only the follow-up records for resolution 2, events and compliance are inserted. Fetch
        /// and Refetch groups skip resolution-1 calculation and only get event and compliance
        /// records inserted for their time range.
        /// </summary>
        private async Task CalculateResolution1Async(FENROBEXLocalComponent comp, int recalcGroupNum, ConfigSelectedForRecalc<string> configSelectedForRecalcPrms,
            CalcHistoricalSourceTypeEnum calcType,
            TimeRangeContainer timeRangeContainer)
        {
            if (calcType == default(CalcHistoricalSourceTypeEnum) || calcType == CalcHistoricalSourceTypeEnum.Recalc)
            {
                bool isRecalcRes1AllPrms = !configSelectedForRecalcPrms.IsReclacMode;
                var parametersForRecalcRes1 = comp.GetParametersForRecalcRes1((long)timeRangeContainer.StartTimeList.First(),
                    (long)timeRangeContainer.EndTimeList.Last(),
                    configSelectedForRecalcPrms);

                if (parametersForRecalcRes1.Count > 0 || isRecalcRes1AllPrms)
                {
                    // The parameters are updated and cloned for the selected configuration before
                    // CalcParameters works on the full list of start and end times.
                    var clonedPrms =
                        UpdateParametersForRes1Calc(parametersForRecalcRes1, configSelectedForRecalcPrms, comp);
                    await CalcParameters(comp, configSelectedForRecalcPrms, clonedPrms, isRecalcRes1AllPrms,
                        timeRangeContainer.StartTimeList, timeRangeContainer.EndTimeList);
                }
                else
                {
                    InsertRes2EventsAndComplianceCalcRecords(comp, configSelectedForRecalcPrms,
                        timeRangeContainer.StartTimeList, timeRangeContainer.EndTimeList, calcType, true, true, false);
                }
            }
            else
            {
                InsertCalcEventAndComplianceRecordsInFetch(comp, configSelectedForRecalcPrms, calcType, (int)recalcGroupNum, timeRangeContainer);
            }
        }
    }
}
