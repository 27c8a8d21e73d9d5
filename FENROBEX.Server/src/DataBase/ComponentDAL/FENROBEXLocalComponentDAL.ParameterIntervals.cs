/*
 * Reports which historical data exists for measurement parameters, using the history-data mapping
 * and a cache of historical keys. GetPrmsDataPercentInTimeRange groups parameters by index table
 * and sync interval and counts them per data table. It then has each group's duration in a time
 * range filled in and adds every count and duration to the caller's PrmsDataPercentage. The other
 * two methods call LoadHistoryCache first and then search _historicalCache keys, falling back to
 * related swell groups when a parameter's own group has no entries. One returns distinct sync
 * intervals per parameter; the other groups them by calculation base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.PowerQuality;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        /// <summary>
        /// Adds nothing when paramList is empty. paramList must not be null, because Count is read
        /// before any other check. prmsDataPercentage is only added to, never reset, so totals from
        /// earlier calls stay in it.
        /// </summary>
        public void GetPrmsDataPercentInTimeRange(long startTime, long endTime, List<MeasurementParameterBase> paramList,
            ref PrmsDataPercentage prmsDataPercentage)
        {
            if (paramList.Count == 0)
                return;
            List<TableNameAndColumnNameAndIndex> ParameterColumnDatas;
            Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> mappingColumn2Param;
            // Maps each parameter to its history column. Only mappingColumn2Param is used below,
            // one entry per mapped column.
            this.GetHistoryDataMapping(paramList, false, out ParameterColumnDatas, out mappingColumn2Param);

            //每台注册设备中的一类采样第类参数量有多少个
            List<DurationOfSelectedPrmInDataTable> listOfStatisticInDataTables = null;

            // Grouping relies on IndexTableAndSync equality. Two parameters with the same sync
            // interval and index table share one list only if that type compares by value.
            Dictionary<IndexTableAndSync, List<DurationOfSelectedPrmInDataTable>> indexTableToListOfStatisticInDataTables = new Dictionary<IndexTableAndSync, List<DurationOfSelectedPrmInDataTable>>();
                    //每类采样类参数量，对于每个Index，各采样类参数分布状况的表，List的Index对应于采样类别

            foreach (var map in mappingColumn2Param)
            {

                TableNameAndColumnNameAndIndex tna = map.Key;
                // The key pairs the parameter's sync interval with the column's historical index
                // table, so the same table at two intervals gives two groups.
                IndexTableAndSync its = new IndexTableAndSync(map.Value.SyncInterval, tna.HistoricalIndexTableName);

                // The first column seen for a key starts its list with one entry for that column's
                // data table.
                if (!indexTableToListOfStatisticInDataTables.TryGetValue(its, out listOfStatisticInDataTables))
                {//if its not included add new index
                    listOfStatisticInDataTables = new List<DurationOfSelectedPrmInDataTable>();
                    listOfStatisticInDataTables.Add(new DurationOfSelectedPrmInDataTable(tna.TableNameAndColumnName.TableName));
                    indexTableToListOfStatisticInDataTables.Add(its, listOfStatisticInDataTables);
                }
                else
                {//if its already included in listOfStatisticInDataTables, add 1
                    var tableStatistic = new DurationOfSelectedPrmInDataTable(tna.TableNameAndColumnName.TableName);
                    // A fresh entry built from the table name is used as the probe. Find matches
                    // an existing entry through DurationOfSelectedPrmInDataTable.Equals.
                    var dt = listOfStatisticInDataTables.Find(x => x.Equals(tableStatistic));
                    if (dt == null)
                    {
                        listOfStatisticInDataTables.Add(new DurationOfSelectedPrmInDataTable(tna.TableNameAndColumnName.TableName));
                    }
                    else
                    {
                        // A second parameter in an already-listed table bumps that entry's count
                        // instead of adding a duplicate entry.
                        dt.NumOfPrms++;
                    }
                }
            }
            //能得到每个Index对应表中，每类参数有几个
            GetHistoricalParametersDuration(ref indexTableToListOfStatisticInDataTables, startTime, endTime);

            // Runs after GetHistoricalParametersDuration has been given the grouped dictionary, so
            // each entry's DurationInSec is read only after that call.
            foreach(var pair in indexTableToListOfStatisticInDataTables)
            {
                foreach (var v in pair.Value)
                    prmsDataPercentage.AddMsrPrmNumAndDuration(v.NumOfPrms, v.DurationInSec);
            }

        }



        /// <summary>
        /// Every parameter in paramList gets an entry, with an empty list when nothing matches. A
        /// repeated parameter makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<MeasurementParameterBase, List<SyncInterval>> GetIntervalListForParamList(List<MeasurementParameterBase> paramList)
        {
            // The cache is loaded before the empty-input check, so even an empty call loads it.
            LoadHistoryCache();

            var retDic = new Dictionary<MeasurementParameterBase, List<SyncInterval>>();

            if (paramList == null || paramList.Count == 0)
            {
                return retDic;
            }

            foreach (var param in paramList)
            {
                // The primary match requires both the same GroupCode and the same CalcultionBase.
                var fr = _historicalCache.Where(kv => kv.Key.GroupCode == param.GroupCode && kv.Key.CalcultionBase == param.CalcultionBase).ToList();
                var hashSet = new HashSet<SyncInterval>();
                if (fr.Count()==0)          //Need to unify the param group during query
                {
                    // SwellCount fallback: "PER" is removed from the group code and keys are
                    // matched on group code alone, so any calculation base counts here.
                    if (param.GroupCode.Contains(Group.SwellCount.ToString()))
                    {
                        string newParamGroup = param.GroupCode.Replace("PER","");
                        fr = _historicalCache.Where(kv => kv.Key.GroupCode == newParamGroup).ToList();
                    }
                    else if (param.GroupCode.Equals(Group.MeanAmplitudeOfSwell.ToString()))
                    {
                        // A clone is changed so the caller's parameter keeps its own interval and
                        // base. Its text at 15 minutes and Per1s is the pattern that cache keys
                        // must equal exactly, with only the group name swapped.
                        var newParam = param.Clone() as MeasurementParameterBase;
                        newParam.SyncInterval = new SyncInterval(IntervalSynchronized.IS15MIN);
                        newParam.CalcultionBase = CalculationBase.Per1s;
                        var tmpPer1Pp = _historicalCache.Where(kv => kv.Key.ToString().Equals(newParam.ToString().Replace(Group.MeanAmplitudeOfSwell.ToString(), Group.HighThresholdForSwell.ToString()))).ToList();
                        var tmpPer1Th = _historicalCache.Where(kv => kv.Key.ToString().Equals(newParam.ToString().Replace(Group.MeanAmplitudeOfSwell.ToString(), Group.LowThresholdForSwell.ToString()))).ToList();
                        // Both threshold groups must be present. If either is missing, fr stays
                        // empty and the parameter maps to an empty list.
                        if (tmpPer1Pp.Count()>0 && tmpPer1Th.Count()>0)
                        {
                            fr = tmpPer1Pp.Union(tmpPer1Th).ToList();
                        }
                    }
                    else if (param.GroupCode.Equals(Group.DurationOfSwell.ToString()))
                    {
                        var newParam = param.Clone() as MeasurementParameterBase;
                        newParam.SyncInterval = new SyncInterval(IntervalSynchronized.IS15MIN);
                        newParam.CalcultionBase = CalculationBase.Per1s;
                        var tmpPer1Pp = _historicalCache.Where(kv => kv.Key.ToString().Equals(newParam.ToString().Replace(Group.DurationOfSwell.ToString(), Group.DurationAboveThresholdForSwell.ToString()))).ToList();
                        var tmpPer1Th = _historicalCache.Where(kv => kv.Key.ToString().Equals(newParam.ToString().Replace(Group.DurationOfSwell.ToString(), Group.LowThresholdForSwell.ToString()))).ToList();
                        if (tmpPer1Pp.Count()>0 && tmpPer1Th.Count()>0)
                        {
                            fr = tmpPer1Pp.Union(tmpPer1Th).ToList();
                        }
                    }
                }
                // The HashSet drops repeated intervals. For example, three matched keys at 15
                // minutes, 15 minutes and 10 minutes give a list of two intervals.
                foreach (var kv in fr)
                {
                    hashSet.Add(kv.Key.SyncInterval);
                }
                retDic.Add(param, hashSet.ToList());
            }
            return retDic;
        }

        /// <summary>
        /// Matches on GroupCode alone, so keys of every calculation base are collected, keyed by
        /// base, each with its own set of intervals.
        /// </summary>
        public Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>> GetAllBaseAndIntervalForParam(List<MeasurementParameterBase> paramList)
        {
            LoadHistoryCache();

            var retDic = new Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>>();

            if (paramList == null || paramList.Count == 0)
            {
                return retDic;
            }

            foreach (var param in paramList)
            {
                // fr stays a deferred query here. Count() and the loop below each enumerate
                // _historicalCache again.
                var fr = _historicalCache.Where(kv => kv.Key.GroupCode == param.GroupCode);
                if (fr.Count()==0)          //Need to unify the param group during query
                {
                    if (param.GroupCode.Contains(Group.SwellCount.ToString()))
                    {
                        string newParamGroup = param.GroupCode.Replace("PER", "");
                        fr = _historicalCache.Where(kv => kv.Key.GroupCode == newParamGroup);
                    }
                    else if (param.GroupCode.Equals(Group.MeanAmplitudeOfSwell.ToString()))
                    {
                        var newParam = param.Clone() as MeasurementParameterBase;
                        newParam.SyncInterval = new SyncInterval(IntervalSynchronized.IS15MIN);
                        newParam.CalcultionBase = CalculationBase.Per1s;
                        var tmpPer1Pp = _historicalCache.Where(kv => kv.Key.ToString().Equals(newParam.ToString().Replace(Group.MeanAmplitudeOfSwell.ToString(), Group.HighThresholdForSwell.ToString()))).ToList();
                        var tmpPer1Th = _historicalCache.Where(kv => kv.Key.ToString().Equals(newParam.ToString().Replace(Group.MeanAmplitudeOfSwell.ToString(), Group.LowThresholdForSwell.ToString()))).ToList();
                        if (tmpPer1Pp.Count()>0 && tmpPer1Th.Count()>0)
                        {
                            // Same swell fallbacks as in GetIntervalListForParamList. If either
                            // threshold group is absent, fr keeps the empty primary query.
                            fr = tmpPer1Pp.Union(tmpPer1Th);
                        }
                    }
                    else if (param.GroupCode.Equals(Group.DurationOfSwell.ToString()))
                    {
                        var newParam = param.Clone() as MeasurementParameterBase;
                        newParam.SyncInterval = new SyncInterval(IntervalSynchronized.IS15MIN);
                        newParam.CalcultionBase = CalculationBase.Per1s;
                        var tmpPer1Pp = _historicalCache.Where(kv => kv.Key.ToString().Equals(newParam.ToString().Replace(Group.DurationOfSwell.ToString(), Group.DurationAboveThresholdForSwell.ToString()))).ToList();
                        var tmpPer1Th = _historicalCache.Where(kv => kv.Key.ToString().Equals(newParam.ToString().Replace(Group.DurationOfSwell.ToString(), Group.LowThresholdForSwell.ToString()))).ToList();
                        if (tmpPer1Pp.Count()>0 && tmpPer1Th.Count()>0)
                        {
                            fr = tmpPer1Pp.Union(tmpPer1Th).ToList();
                        }
                    }
                }
                var calBaseDic = new Dictionary<CalculationBase, HashSet<SyncInterval>>();
                // The parameter is added before any match is read. An unmatched parameter
                // therefore maps to an empty dictionary instead of being left out.
                retDic.Add(param, calBaseDic);
                foreach (var kv in fr)
                {
                    HashSet<SyncInterval> syncSet;
                    // A base's set is created the first time that base appears, so bases with no
                    // matching keys never show up in the result.
                    if (!calBaseDic.TryGetValue(kv.Key.CalcultionBase, out syncSet))
                    {
                        syncSet = new HashSet<SyncInterval>();
                        calBaseDic.Add(kv.Key.CalcultionBase, syncSet);
                    }
                    syncSet.Add(kv.Key.SyncInterval);
                }
            }
            return retDic;
        }
    }
}
