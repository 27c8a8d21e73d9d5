using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.PowerQuality;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Components;
using System.Threading.Tasks;
using FENROBEX.Service;
using FENROBEX.Server.Managers.HistoryCalc.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements.StandardParameter;
using System.Xml.Serialization;
using FENROBEX.CommonTask;



namespace FENROBEX.Server.Managers.HistoryCalc
{
    public partial class FENROBEXHistoryCalcManager : FENROBEXService
    {
        #region PROCESS HISTORY EVENTS


        

        #region OTHER METHODS

        async private Task CalcResulotion1ParametersAsync(FENROBEXLocalComponent comp, List<MeasurementParameterBase> parameters,
            List<long> startTimeList, List<long> endTimeList, ConfigSelectedForRecalc<string> configSelectedForRecalcPrms,
            bool isCalcDigitalIO)
        {
            // Get calc results state and data values from database to perform processing for parameters
            List<StateAndDataValues> dataResolution1 = null;
            if (configSelectedForRecalcPrms.IsSkipLoadingFromDB == false)
            {
                // Resolution 1 is loaded for every time range in startTimeList/endTimeList; the
                // two lists are paired by index.
                var dataResolution1Task = comp.PQDIFGatherData.GetDataOfSingleResolutionAsync(startTimeList, endTimeList, parameters, 1);

                // The TPP load is started only when digital I/O is calculated, so it runs
                // alongside the resolution 1 load instead of after it.
                var dataTppTask = isCalcDigitalIO ? comp.PQDIFGatherData.GetDataOfTppDataAsync(startTimeList, endTimeList) : null;

                // When digital I/O is off there is no second task, so only the resolution 1 task
                // is awaited below.
                if (dataTppTask != null)
                {
                    await Task.WhenAll(dataResolution1Task, dataTppTask);
                }

                dataResolution1 = await dataResolution1Task;

                if (isCalcDigitalIO)
                {
                    DateTime startTime = comp.LogicSystemTime.Now;

                    double pulseIndication = 1000000000;

                    // Digital I/O is skipped when the first range is longer than seven days; only
                    // the first start/end pair is checked. For example, an eight-day first range
                    // clears DigitalIO_CalcDataStartTime and leaves dataResolution1 as loaded.
                    if (TelroLor.PQZTimeSpan.FromDays(7) < TelroLor.PQZTimeSpan.FromPQZTicks(endTimeList[0] - startTimeList[0]))
                    {
                        // A null start time here marks that no digital I/O data was calculated for
                        // this request.
                        configSelectedForRecalcPrms.DigitalIO_CalcDataStartTime = null;
                    }
                    else
                    {
                        // Only dataTpp[0] is used below, so the TPP result must hold at least one
                        // entry for the first range.
                        var dataTpp = await dataTppTask;
                        List<digitalIO_configs_by_configver> digitalIO_configs_by_configvers = comp.PQDIFGatherData.GetDigitalIOAnalogPulseIndications(startTimeList[0], endTimeList[0]);

                        // CalcFullDigitalIO replaces dataResolution1, so the grouping below works
                        // on the list that includes the digital I/O values.
                        dataResolution1 = comp.PQCalcToolsManager.CalcFullDigitalIO(dataResolution1, dataTpp[0], digitalIO_configs_by_configvers, null, null, pulseIndication);
                    }

                    // The logged duration covers only the digital I/O step, measured from the
                    // system time read before the seven-day check.
                    Log(LogType.INFORMATION, "GetTPPDataOfResolutionOneTime", $"ResolutionCalcValuesComponent.GetTPPDataOfResolutionOneTime executed  activated in {comp.TimeSpanFromDateTime(startTime, comp.LogicSystemTime.Now).TotalMilliseconds}ms");
                }
            }
            else
            {
                // uses for recalc mode only
                dataResolution1 = configSelectedForRecalcPrms.DataRes1;
            }

            // Group resolution 1 data values according to aggregation
            var groupResult = dataResolution1.GroupBy(c => c.CalcIntervalList.First().StartTime);
            var tasks = new List<Task>();
            // The array is sized from the group count, so runIndex always stays within bounds as
            // the loop fills one slot per group.
            var tasks2 = new ConcurrentDictionary[groupResult.Count()];
            int runIndex = 0;
            foreach (var groupData in groupResult)
            {
                List<StateAndDataValues> tmpDataResolution1 = groupData.ToList();

                // Each group is aggregated on its own; SilentTime selection switches the
                // aggregation mode of every group.
                tasks2[runIndex] = ProcessData.CreateOneTimeAggregation_GanStorageModeAsync(tmpDataResolution1, configSelectedForRecalcPrms.ConfigurationVersionSelection == ConfigurationVersionSelection.SilentTime);
                tasks.Add(tasks2[runIndex]);
                runIndex++;
            }

            // The continuation runs only when all groups finished without fault or cancellation;
            // otherwise awaiting it throws.
            _ = await Task.WhenAll(tasks).ContinueWith(t => tasks2.Select(t => (List<StatValue>)t.ReturnObjValue).ToList(), TaskContinuationOptions.OnlyOnRanToCompletion);

            // Only groups where at least one stat value has a MasterDataValue are kept, but from
            // those groups every value is taken, so null entries can still appear.
            List<MasterDataValue> val_OneTime = tasks2.Where(t => ((List<StatValue>)t.ReturnObjValue).Any(v => v.StatValue_OneTime.MasterDataValue != null)).SelectMany(t => ((List<StatValue>)t.ReturnObjValue).Select(v => v.StatValue_OneTime.MasterDataValue)).ToList();
        }

        #region Update DB

        /// <summary>
        /// Keys are cloned and each value is rebuilt from Value, Type and Status, so the update
        /// task holds its own copies. Add throws on a key already present in the target dictionary.
        /// </summary>
        private static void CopyNotSyncParametersDataForUpdateDataTask(
            Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> tenMinParamData,
            ref Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> TaskTenMinParamData)
        {
            foreach (var tenKVP in tenMinParamData)
            {
                StandardMeasurementParameter key = tenKVP.Key.Clone() as StandardMeasurementParameter;

                List<BaseDataValue<double>> vals = new List<BaseDataValue<double>>();

                for (int i = 0; i < tenKVP.Value.Count; i++)
                {
                    var val = tenKVP.Value[i];

                    vals.Add(new BaseDataValue<double>(val.Value, val.Type, val.Status));
                }

                // If two source dictionaries copied into the same target share a key, this Add
                // throws ArgumentException.
                TaskTenMinParamData.Add(key, vals);
            }
        }

        /// <summary>
        /// Same copy as for non-sync data, with each SyncValue rebuilt through its copy
        /// constructor.
        /// </summary>
        private static void CopySyncParametersDataForUpdateDataTask(
            Dictionary<StandardMeasurementParameter, List<SyncValue>> paramData,
            ref Dictionary<StandardMeasurementParameter, List<SyncValue>> TaskParamData)
        {
            foreach (var paramKVP in paramData)
            {
                StandardMeasurementParameter key = paramKVP.Key.Clone() as StandardMeasurementParameter;

                List<SyncValue> vals = new List<SyncValue>();

                for (int i = 0; i < paramKVP.Value.Count; i++)
                {
                    var val = paramKVP.Value[i];

                    vals.Add(new SyncValue(val));
                }

                // Both sync sources are merged into one target, so a parameter present in both
                // sources makes this Add throw.
                TaskParamData.Add(key, vals);
            }
        }

        async private Task UpdateDBAsync(FENROBEXLocalComponent comp, ConfigSelectedForRecalc<string> configSelectedForRecalcPrms,
            Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> tenMinParamData,
            Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> pstParamData,
            Dictionary<StandardMeasurementParameter, List<SyncValue>> historicalSyncData,
            Dictionary<StandardMeasurementParameter, List<SyncValue>> historicalSyncData_WaveCycStat,
            Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> task3SecSampleParamData,
            Dictionary<StandardMeasurementParameter, List<BaseDataValue<double>>> task10SecSampleParamData,
            double swCalculationsSec,
            StartEndTimeData currGroupStartEndTime, List<long> group1MinFinalStartTimeList, List<long> group1MinFinalEndTimeList,
            List<long> pstGroupFinalStartTimeList, List<long> pstGroupFinalEndTimeList,
            List<long> group10MinFinalStartTimeList, List<long> group10MinFinalEndTimeList,
            List<long> group3SecSampleFinalStartTimeList, List<long> group3SecSampleFinalEndTimeList,
            List<long> group10SecSampleFinalStartTimeList, List<long> group10SecSampleFinalEndTimeList,
            double totalGroupDurationInSec)
        {
            double insertCalcIntervalSec = swCalculationsSec;

            // Update database using comq
            // Should calculate next data first, as next data time stamps are different for run id
            long totalStart = FastDateTime.Now.PQZTicks;

            #region TASK OPTIMIZATION

            List<Task> taskList = new List<Task>();

            // A fresh TaskHistoryCalc is created for every call, so the copies below never mix
            // with data from an earlier group.
            updateDataTask.TaskParamData = new TaskHistoryCalc();

            // Copy to data for data fetch task

            // SYNC PAR - not dynamic

            CopySyncParametersDataForUpdateDataTask(historicalSyncData, ref updateDataTask.TaskParamData.TaskParamData);

            // Wave cycle statistics share the same sync dictionary as the historical sync data.
            CopySyncParametersDataForUpdateDataTask(historicalSyncData_WaveCycStat, ref updateDataTask.TaskParamData.TaskParamData);

            // OTHER  PAR
            CopyNotSyncParametersDataForUpdateDataTask(tenMinParamData, ref updateDataTask.TaskParamData.TaskTenMinParamData);

            // PST data goes into the ten-minute dictionary together with ten-minute data, so their
            // keys must not overlap.
            CopyNotSyncParametersDataForUpdateDataTask(pstParamData, ref updateDataTask.TaskParamData.TaskTenMinParamData);

            CopyNotSyncParametersDataForUpdateDataTask(task3SecSampleParamData, ref updateDataTask.TaskParamData.Task3SecSampleParamData);

            CopyNotSyncParametersDataForUpdateDataTask(task10SecSampleParamData, ref updateDataTask.TaskParamData.Task10SecSampleParamData);

            // The stopwatch is sized from the total group duration and started before the tasks,
            // so it also counts task start-up time.
            updateDataTask.TaskParamData.sw = new StopWatch(totalGroupDurationInSec);
            updateDataTask.TaskParamData.sw.Start();

            updateDataTask.TaskParamData.ConfigSelectedForRecalcPrms = configSelectedForRecalcPrms;
            updateDataTask.TaskParamData.CurrGroupStartEndTime = currGroupStartEndTime;

            // 1 MIN
            updateDataTask.TaskParamData.Group1MinFinalStartTimeList = group1MinFinalStartTimeList;
            updateDataTask.TaskParamData.Group1MinFinalEndTimeList = group1MinFinalEndTimeList;

            // PST
            updateDataTask.TaskParamData.PstGroupFinalStartTimeList = pstGroupFinalStartTimeList;
            updateDataTask.TaskParamData.PstGroupFinalEndTimeList = pstGroupFinalEndTimeList;

            // 10 MIN
            updateDataTask.TaskParamData.Group10MinFinalStartTimeList = group10MinFinalStartTimeList;
            updateDataTask.TaskParamData.Group10MinFinalEndTimeList = group10MinFinalEndTimeList;

            // 3 SEC SAMPLE
            updateDataTask.TaskParamData.Group3SecSampleFinalStartTimeList = group3SecSampleFinalStartTimeList;
            updateDataTask.TaskParamData.Group3SecSampleFinalEndTimeList = group3SecSampleFinalEndTimeList;

            // 10 SEC SAMPLE
            updateDataTask.TaskParamData.Group10SecSampleFinalStartTimeList = group10SecSampleFinalStartTimeList;
            updateDataTask.TaskParamData.Group10SecSampleFinalEndTimeList = group10SecSampleFinalEndTimeList;


            updateDataTask.TaskParamData.TotalGroupDurationInSec = totalGroupDurationInSec;

            // The dynamic-parameter bulk task and the regular update task are started in parallel
            // with the same context, codec and name.
            total_dynamic_param_updateDataTask.StartParallel(comp.GlobalServicesVariables, comp.PQZFactory.DBContextHandler, comp.DataCodec, new TaskHistoryCalcComDbBulk(comp.OutOfLimitParametersManager), "FENROBEXServerHistoryCalc", ipServer);
            total_updateDataTask.StartParallel(comp.GlobalServicesVariables, comp.PQZFactory.DBContextHandler, comp.DataCodec, new TaskHistoryCalcCom(comp.OutOfLimitParametersManager), "FENROBEXServerHistoryCalc", ipServer);

            #endregion

            // ParametersCalcAsync gets the copied sync data, not the caller's dictionaries, so the
            // caller may change its own data afterwards.
            taskList.Add(ParametersCalcAsync(comp, updateDataTask.TaskParamData.ConfigSelectedForRecalcPrms, updateDataTask.TaskParamData.TaskParamData));

            _ = await TaskCombinators.WaitForAll(taskList);

            #region paramsGroup_summary1

            #region summary1ParamData

            // The summary1 group map is rebuilt on each call, one entry per configured summary1
            // group for the selected configuration.
            paramsGroup_summary1 = new Dictionary<byte, List<MeasurementParameterBase>>();

            foreach (var groupNum in groupSummary1SettingDict.Keys)
            {
                paramsGroup_summary1.Add(groupNum, MeasurementParameterArrangerForDbWrite.GetParamsOfGroupAndConfigVer(comp, configSelectedForRecalcPrms.SelectedConfigStr, groupNum));
            }
            #endregion

            #region summary1Values_WaveCycStatParams
            // Create output summary1Values_WaveCycStatParams
            Dictionary<StandardMeasurementParameter, List<SyncValue>> waveCyceStatisticsData = new Dictionary<StandardMeasurementParameter, List<SyncValue>>();

            // Wave statistics are read back from total_updateDataTask, not from the data copied
            // above.
            foreach (var item in total_updateDataTask.TaskParamData.TaskParamData)
            {
                foreach (var param in CalcDigitalIO.wavesStatParams)
                {
                    // A parameter that matches several wave stat lists is added more than once,
                    // and Add then throws on the duplicate key.
                    if (param.Contains(item.Key))
                    {
                        waveCyceStatisticsData.Add(item.Key, item.Value);
                    }
                }
            }

            // The field is reset first, so when no wave statistics are found it stays null rather
            // than keeping the previous group's values.
            summary1Values_WaveCycStatParams = null;
            List<MeasurementParameterBase> waveParameters = new List<MeasurementParameterBase>();

            if (waveCyceStatisticsData != null && waveCyceStatisticsData.Count != 0)
            {
                GetParametersAndValuesFromCollection(waveCyceStatisticsData, out summary1Values_WaveCycStatParams, out waveParameters);
            }
            #endregion
            #endregion
        }

    #endregion

    #endregion

    #region CALC SUMMARY1 PARAMETERS

    void InsertRes2EventsAndComplianceCalcRecords(FENROBEXLocalComponent comp, ConfigSelectedForRecalc<string> configSelectedForRecalcPrms,
            List<long> group1MinFinalStartTimeList, List<long> group1MinFinalEndTimeList, CalcHistoricalSourceTypeEnum calcType,
            bool isNeedToInsertEventsCalcAfterFetch, bool isNeedToInsertComplianceCalcAfterFetch, bool isIgnoreDelete = false)
        {
            // Insert new calc records for res2, events and compliance results
            long greoupDuration = group1MinFinalEndTimeList.First() - group1MinFinalStartTimeList.First();
            // Comq has critical regression for dynamic aggregation - recalc process will be taken actully for minute records
            TelroLor.PQZTimeSpan hourTimeSpan = TelroLor.PQZTimeSpan.FromHours(1);
            // The group length comes only from the first start/end pair.
            TelroLor.PQZTimeSpan groupLength = TelroLor.PQZTimeSpan.FromPQZTicks(greoupDuration);

            // Groups shorter than one hour get a resolution 2 recalc record over the hourly sync
            // range built from them. For example, a 10-minute group gets a record for the full
            // hour that holds it.
            if ((hourTimeSpan > groupLength))
            {

                List<long> group1HourStartTimeList = null;
                List<long> group1HourEndTimeList = null;

                Build1HourSyncTimeRange(group1MinFinalStartTimeList, group1MinFinalEndTimeList, out group1HourStartTimeList, out group1HourEndTimeList);

                // Add record for recalc for packing sync
                comp.InsertCalcTable(2, group1HourStartTimeList, group1HourEndTimeList, configSelectedForRecalcPrms.RecalcGroupNum, CalcEnum.NeedToCalc, configSelectedForRecalcPrms.SelectedConfigStr);
            }

            // In recalc mode, events and compliance records are added only for Fetch and Refetch
            // sources.
            if (configSelectedForRecalcPrms.IsReclacMode == false

                || calcType == CalcHistoricalSourceTypeEnum.Fetch
                || calcType == CalcHistoricalSourceTypeEnum.Refetch)
            {
                // Events calc on fetch only
                if (comp.GetLastConfiguration<bool>(StandardConfigurationEnum.EventsCalcEnabled) && isNeedToInsertEventsCalcAfterFetch)
                {
                    // A group ending before the last calc record time is flagged so the newer
                    // record is known to exist.
                    if (group1MinFinalEndTimeList.First() < comp.LastCalcRecordTime)
                    {
                        comp.IsNewInTimeCalcRecordExist = true;
                    }

                    comp.InsertCalcTable(RESOLUTION_OF_EVENTS, group1MinFinalStartTimeList, group1MinFinalEndTimeList, configSelectedForRecalcPrms.RecalcGroupNum, CalcEnum.NeedToCalc, null);
                }



                // Insert compliance calc request on fetch - reclc will be performed only for cycle interval calc requests

                byte complianceMonitoringEnabled;
                // Compliance is requested only when the setting can be read and equals 1; a
                // missing setting counts as disabled.
                if (isNeedToInsertComplianceCalcAfterFetch && comp.TryGetLastConfiguration<byte>(StandardConfigurationEnum.ComplianceMonitoringEnabled, out complianceMonitoringEnabled) && complianceMonitoringEnabled == 1)
                {
                    comp.InsertCalcTable(100, group1MinFinalStartTimeList, group1MinFinalEndTimeList, configSelectedForRecalcPrms.RecalcGroupNum, CalcEnum.NeedToCalc, null);
                }
            }

            // Remove record for current group time interval
            if (isIgnoreDelete == false)
            {
                // The in-calc resolution 1 records from the first start to the last end are
                // removed once the follow-up records above are in place.
                comp.RemoveMultipleRecordsForCalculation(group1MinFinalStartTimeList.First(), group1MinFinalEndTimeList.Last(), 1, configSelectedForRecalcPrms.RecalcGroupNum, CalcEnum.InCalc);
            }
        }

        /// <summary>
        /// The outer list has one entry per parameter, in the same order as waveParameters; each
        /// inner list has one entry per value.
        /// </summary>
        private void GetParametersAndValuesFromCollection(Dictionary<StandardMeasurementParameter, List<SyncValue>> waveCyceStatisticsData,
            out List<List<List<float>>> summary1Values_WaveCycStatParams, out List<MeasurementParameterBase> waveParameters)
        {
            summary1Values_WaveCycStatParams = new List<List<List<float>>>();
            waveParameters = new List<MeasurementParameterBase>();

            foreach (var item in waveCyceStatisticsData)
            {
                StandardMeasurementParameter param = item.Key;
                // The parameter keys are changed in place to COMQ, so the dictionary passed in
                // sees the change too.
                param.CalcultionBase = CalculationBase.COMQ;

                waveParameters.Add(param);

                List<List<float>> items = new List<List<float>>();

                for (int i = 0; i < item.Value.Count; i++)
                {
                    // The final value must be a float list container; any other type gives null
                    // and the next line throws.
                    var val = item.Value[i].FinalValue(SyncAction.Val) as BaseDataValue<ListValuesContainer<float>>;

                    List<float> values = val.Value.ToList();

                    // An empty value list is stored as null, so a consumer sees null rather than
                    // an empty list.
                    if (values.Count == 0)
                        values = null;

                    items.Add(values);                    
                }

                summary1Values_WaveCycStatParams.Add(items);
            }
        }

        /// <summary>
        /// The parameter is changed in place. Harmonic power groups map to their base harmonic
        /// groups, and COMA4 voltage harmonics are calculated as COMQ.
        /// </summary>
        private static void ConvertParamBeforeCalc(ref MeasurementParameterBase parameter)
        {
            if (parameter is StandardMeasurementParameter stdPar)
            {
                if (stdPar.Group == Group.HarmonicPower)
                {
                    stdPar.Group = Group.Harmonic;
                }
                else if (stdPar.Group == Group.DirectionalInterHarmonicHarmonicPower)
                {
                    stdPar.Group = Group.DirectionalInterHarmonic;
                }
                else if (stdPar.Group == Group.InterHarmonicHarmonicPower)
                {
                    stdPar.Group = Group.InterHarmonic;
                }
                
                else if (stdPar.Group == Group.AverageSingleCycle)
                {
                    // Average single cycle keeps its group and only switches to DSP calculation.
                    stdPar.CalcultionBase = CalculationBase.DSP;
                    // handled on pqsdsp
                }
                else if(stdPar.Group == Group.VoltageHarmonic && stdPar.CalcultionBase == CalculationBase.COMA4)
                {
                    stdPar.CalcultionBase = CalculationBase.COMQ;
                }
            }
        }

        #endregion
    }
        #endregion
}
