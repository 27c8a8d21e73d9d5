/*
 * Deep-copies ten-minute and sync parameter data into task dictionaries, queues follow-up
 * calculation records after a minute group is processed, and prepares wave-cycle statistics and
 * parameter groups for calculation. The copy helpers clone each key and rebuild each value list,
 * so the task holds its own key objects and lists. InsertRes2EventsAndComplianceCalcRecords sizes
 * the group from only the first start/end pair. It then inserts hour-range, events and compliance
 * records, and removes the group's in-calc records unless told not to. The wave-statistics and
 * conversion helpers change parameter objects in place.
 */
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

        #region Update DB

        /// <summary>
        /// Each source entry becomes a cloned key with a new list of values rebuilt from Value,
        /// Type and Status, in the same order. Dictionary.Add throws if the target already holds an
        /// equal key, so the target must not contain these parameters yet.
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

                TaskTenMinParamData.Add(key, vals);
            }
        }

        /// <summary>
        /// Works like the ten-minute copy, but each value is rebuilt through the SyncValue
        /// constructor that takes an existing SyncValue. Keys already present in the target make
        /// Add throw.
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

                TaskParamData.Add(key, vals);
            }
        }

    #endregion

    #endregion

    #region CALC SUMMARY1 PARAMETERS

    /// <summary>
    /// The end and start lists are read pairwise at their first entries to get the group length.
    /// Removal then spans from the first start to the last end.
    /// </summary>
    void InsertRes2EventsAndComplianceCalcRecords(FENROBEXLocalComponent comp, ConfigSelectedForRecalc<string> configSelectedForRecalcPrms,
            List<long> group1MinFinalStartTimeList, List<long> group1MinFinalEndTimeList, CalcHistoricalSourceTypeEnum calcType,
            bool isNeedToInsertEventsCalcAfterFetch, bool isNeedToInsertComplianceCalcAfterFetch, bool isIgnoreDelete = false)
        {
            // Insert new calc records for res2, events and compliance results
            long greoupDuration = group1MinFinalEndTimeList.First() - group1MinFinalStartTimeList.First();
            // Comq has critical regression for dynamic aggregation - recalc process will be taken actully for minute records
            TelroLor.PQZTimeSpan hourTimeSpan = TelroLor.PQZTimeSpan.FromHours(1);
            // The group length is in PQZ ticks. For example, a 10-minute group is shorter than one
            // hour, so the branch below runs.
            TelroLor.PQZTimeSpan groupLength = TelroLor.PQZTimeSpan.FromPQZTicks(greoupDuration);

            // Groups shorter than an hour also queue a resolution 2 record. Its time ranges come
            // from Build1HourSyncTimeRange and it carries the selected configuration string.
            if ((hourTimeSpan > groupLength))
            {

                List<long> group1HourStartTimeList = null;
                List<long> group1HourEndTimeList = null;

                Build1HourSyncTimeRange(group1MinFinalStartTimeList, group1MinFinalEndTimeList, out group1HourStartTimeList, out group1HourEndTimeList);

                // Add record for recalc for packing sync
                comp.InsertCalcTable(2, group1HourStartTimeList, group1HourEndTimeList, configSelectedForRecalcPrms.RecalcGroupNum, CalcEnum.NeedToCalc, configSelectedForRecalcPrms.SelectedConfigStr);
            }

            // Events and compliance records are queued when not in recalc mode, or for Fetch and
            // Refetch even in recalc mode. Any other recalc source skips both.
            if (configSelectedForRecalcPrms.IsReclacMode == false

                || calcType == CalcHistoricalSourceTypeEnum.Fetch
                || calcType == CalcHistoricalSourceTypeEnum.Refetch)
            {
                // Events calc on fetch only
                if (comp.GetLastConfiguration<bool>(StandardConfigurationEnum.EventsCalcEnabled) && isNeedToInsertEventsCalcAfterFetch)
                {
                    // When the group's first end time is earlier than the component's last calc
                    // record time, the component flag is set before the events record is inserted.
                    if (group1MinFinalEndTimeList.First() < comp.LastCalcRecordTime)
                    {
                        comp.IsNewInTimeCalcRecordExist = true;
                    }

                    comp.InsertCalcTable(RESOLUTION_OF_EVENTS, group1MinFinalStartTimeList, group1MinFinalEndTimeList, configSelectedForRecalcPrms.RecalcGroupNum, CalcEnum.NeedToCalc, null);
                }



                // Insert compliance calc request on fetch - reclc will be performed only for cycle interval calc requests

                byte complianceMonitoringEnabled;
                // Compliance records need the caller's flag and a stored configuration value equal
                // to 1. A missing configuration or any other value skips the insert.
                if (isNeedToInsertComplianceCalcAfterFetch && comp.TryGetLastConfiguration<byte>(StandardConfigurationEnum.ComplianceMonitoringEnabled, out complianceMonitoringEnabled) && complianceMonitoringEnabled == 1)
                {
                    comp.InsertCalcTable(100, group1MinFinalStartTimeList, group1MinFinalEndTimeList, configSelectedForRecalcPrms.RecalcGroupNum, CalcEnum.NeedToCalc, null);
                }
            }

            // Remove record for current group time interval
            if (isIgnoreDelete == false)
            {
                // Only resolution 1 records in the InCalc state for this recalc group between the
                // first start and last end are removed.
                comp.RemoveMultipleRecordsForCalculation(group1MinFinalStartTimeList.First(), group1MinFinalEndTimeList.Last(), 1, configSelectedForRecalcPrms.RecalcGroupNum, CalcEnum.InCalc);
            }
        }

        /// <summary>
        /// The dictionary's own keys are reused, not cloned, so setting CalcultionBase changes the
        /// caller's parameter objects.
        /// </summary>
        private void GetParametersAndValuesFromCollection(Dictionary<StandardMeasurementParameter, List<SyncValue>> waveCyceStatisticsData,
            out List<List<List<float>>> summary1Values_WaveCycStatParams, out List<MeasurementParameterBase> waveParameters)
        {
            summary1Values_WaveCycStatParams = new List<List<List<float>>>();
            waveParameters = new List<MeasurementParameterBase>();

            foreach (var item in waveCyceStatisticsData)
            {
                StandardMeasurementParameter param = item.Key;
                param.CalcultionBase = CalculationBase.COMQ;

                waveParameters.Add(param);

                // One inner list per sync value keeps positions aligned with item.Value.
                List<List<float>> items = new List<List<float>>();

                for (int i = 0; i < item.Value.Count; i++)
                {
                    var val = item.Value[i].FinalValue(SyncAction.Val) as BaseDataValue<ListValuesContainer<float>>;

                    List<float> values = val.Value.ToList();

                    // An empty sequence is stored as null rather than an empty list, and the slot
                    // is kept so indexes stay aligned.
                    if (values.Count == 0)
                        values = null;

                    items.Add(values);                    
                }

                // Both output lists are appended in the same loop, so entry n of
                // summary1Values_WaveCycStatParams belongs to waveParameters[n].
                summary1Values_WaveCycStatParams.Add(items);
            }
        }

        /// <summary>
        /// The parameter is changed in place. The ref variable is never reassigned, and
        /// non-standard parameters are left as they are. Because the branches form an else-if
        /// chain, at most one change applies.
        /// </summary>
        private static void ConvertParamBeforeCalc(ref MeasurementParameterBase parameter)
        {
            if (parameter is StandardMeasurementParameter stdPar)
            {
                // The three harmonic-power groups map to their base groups: Harmonic,
                // DirectionalInterHarmonic and InterHarmonic.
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
                    stdPar.CalcultionBase = CalculationBase.DSP;
                    // handled on pqsdsp
                }
                else if(stdPar.Group == Group.VoltageHarmonic && stdPar.CalcultionBase == CalculationBase.COMA4)
                {
                    // Only VoltageHarmonic with COMA4 moves to COMQ. Any other calculation base
                    // for that group stays unchanged.
                    stdPar.CalcultionBase = CalculationBase.COMQ;
                }
            }
        }

        #endregion
    }
        #endregion
}
