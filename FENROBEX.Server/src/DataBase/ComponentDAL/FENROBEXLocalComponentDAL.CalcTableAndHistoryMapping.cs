/*
 * Turns time ranges into whole-minute slots and queues calculation records for them in the history
 * calculation table, and maps measurement parameters to the history index tables and columns that
 * hold their data. The two InsertResolutionRecordToCalcTable overloads split their ranges into
 * one-minute slots through CreateTimeListsForRecalcSummary, then queue either one-minute records
 * alone or one-hour, events and summary records, depending on whether a summary exists. The
 * lookups read the shared _historicalCache after LoadHistoryCache, with harmonic numbers cleared,
 * because cache keys carry no harmonic. AddDataOfRowsOfSameTime combines the per-harmonic values
 * read for one time group into one value per parameter and harmonic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using TelroLor;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.Managers.HistoryCalc;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        /// <summary>
        /// The Resolution values of the HistoricalCalc records, as FENROBEXHistoryCalcManager
        /// processes them; the summary of a range is its compliance results.
        /// </summary>
        protected enum ResolutionEnum
        {
            /// <summary>
            /// Each member takes its value from a FENROBEXHistoryCalcManager constant, so casting a
            /// member to int gives the resolution code that InsertNewRecordForCalculation stores
            /// for the history calculation manager.
            /// </summary>
            Resolution1Minute = FENROBEXHistoryCalcManager.RESOLUTION_1,
            Resolution1hour = FENROBEXHistoryCalcManager.RESOLUTION_2,
            Day = FENROBEXHistoryCalcManager.RESOLUTION_3,
            ResolutionSummary = FENROBEXHistoryCalcManager.RESOLUTION_OF_COMPLIANCE,
            ResolutionEvents = FENROBEXHistoryCalcManager.RESOLUTION_OF_EVENTS
        }

        #region Miscellaneous

        /// <summary>
        /// Resolves the parameters to their history table columns, then hands those columns and the
        /// time range to the overload that takes the column list. Harmonic parameters yield one
        /// base column each, because the mapping is built without a per-harmonic expansion.
        /// </summary>
        public void HistoricalDataNoneAndDelete(long startTime, long endTime, List<MeasurementParameterBase> paramList)
        {
            List<TableNameAndColumnNameAndIndex> paramsForHistoricalData;
            Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramsForMapping;
            GetHistoryDataMapping(paramList, false, out paramsForHistoricalData, out paramsForMapping);
            HistoricalDataNoneAndDelete(startTime, endTime, paramsForHistoricalData);

        }

        #endregion




        /// <summary>
        /// In recalc mode the slots come from GetBinaryOverlpaedSyncedTimeRanges; otherwise the
        /// range is cut into one-minute slots. The group number and group configuration passed in
        /// are stored on every queued record.
        /// </summary>
        public void InsertResolutionRecordToCalcTable(long startTime, long endTime, bool isInRecalcMode, byte recalcGroupNum, string recalcGroupConf, bool isSummaryExists)
        {
            HashSet<long> syncedOverlapedTimeSet = new HashSet<long>();
            List<long> startTimeList;
            List<long> endTimeList;
            if (isInRecalcMode)
            {
                List<long> syncedOverlapedStartTimeList;
                List<long> syncedOverlapedEndTimeList;
                GetSyncedOverlapedTimeForResolution1(startTime, endTime, out syncedOverlapedStartTimeList, out syncedOverlapedEndTimeList);
                startTimeList = syncedOverlapedStartTimeList;
                endTimeList = syncedOverlapedEndTimeList;
            }
            else
            {
                SyncTimeForResolution1(startTime, endTime, out startTimeList, out endTimeList);   
            }
            // Without a summary, only one-minute records are queued and the call returns. With a
            // summary, one-hour, events and summary records are queued instead, and no one-minute
            // records.
            if (!isSummaryExists)
            {
                InsertNewRecordForCalculation((int) ResolutionEnum.Resolution1Minute, startTimeList, endTimeList, recalcGroupNum, groupConf:recalcGroupConf);
                 return;
            }

            List<long> syncedStartDateTimeList1Hour;
            List<long> syncedEndDateTimeList1Hour;
            // The one-hour ranges are derived from the minute slots, so the hourly records cover
            // the same span as the events and summary records queued after them.
            FENROBEXHistoryCalcManager.Build1HourSyncTimeRange(startTimeList,  endTimeList,  out syncedStartDateTimeList1Hour,  out  syncedEndDateTimeList1Hour);
           
            InsertNewRecordForCalculation((int)ResolutionEnum.Resolution1hour, syncedStartDateTimeList1Hour, syncedEndDateTimeList1Hour, recalcGroupNum, groupConf: recalcGroupConf);
            InsertNewRecordForCalculation((int)ResolutionEnum.ResolutionEvents, startTimeList, endTimeList, recalcGroupNum, groupConf: recalcGroupConf);           
            InsertNewRecordForCalculation((int)ResolutionEnum.ResolutionSummary, startTimeList, endTimeList, recalcGroupNum, groupConf: recalcGroupConf);
           
        }

        /// <summary>
        /// Recalc-mode counterpart of SyncTimeForResolution1; it only forwards to
        /// GetBinaryOverlpaedSyncedTimeRanges and returns its two lists unchanged.
        /// </summary>
        public void GetSyncedOverlapedTimeForResolution1(long startTime, long endTime, out List<long> overlapStartTimeList, out List<long> overlapEndTimeList)
        {
            GetBinaryOverlpaedSyncedTimeRanges(startTime, endTime, out overlapStartTimeList, out overlapEndTimeList);
        }
        public void SyncTimeForResolution1(long startTime, long endTime, out List<long> roundedStartTimeList, out List<long> roundedEndTimeList)
        {
            // Sets are used so that a minute produced twice is kept once; the lists returned pair
            // starts and ends by position.
            HashSet<long> syncedStartDateTimeSet = new HashSet<long>();
            HashSet<long> syncedEndDateTimeSet = new HashSet<long>();
            CreateTimeListsForRecalcSummary(startTime, endTime, ref syncedStartDateTimeSet, ref syncedEndDateTimeSet);
                 roundedStartTimeList = syncedStartDateTimeSet.ToList();
            roundedEndTimeList =  syncedEndDateTimeSet.ToList();
        }
        // create list of 1 mintus rounded to minute to associate with summary.
        public static void CreateTimeListsForRecalcSummary(long curStartTime, long curEndTime, ref HashSet<long> syncedStartDateTimeSet, ref HashSet<long> syncedEndDateTimeSet)
        {
            var startTime = new PQZDateTime(curStartTime);
            var endTime = new PQZDateTime(curEndTime);

            // Seconds and smaller units are dropped, so 10:05:30 becomes 10:05:00.
            var roundedStartTime1 = new PQZDateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour,
                startTime.Minute, 0);
            var roundedEndTime1 = roundedStartTime1.AddMinutes(1);

            // add to list
            syncedStartDateTimeSet.Add(roundedStartTime1.TicksTelroLor);
            syncedEndDateTimeSet.Add(roundedEndTime1.TicksTelroLor);

            // The loop stops once a slot's end reaches or passes the range end, so the last slot
            // checked is the one that holds curEndTime.
            while (endTime > roundedEndTime1)
            {
                roundedStartTime1 = roundedStartTime1.AddMinutes(1);
                roundedEndTime1 = roundedEndTime1.AddMinutes(1);
                // The gap is measured from the raw curEndTime ticks, not from the rounded end, so
                // a short tail inside the last minute does not get its own slot.
                if (curEndTime - roundedStartTime1.TicksTelroLor > MINIMUM_TIME_TO_FRAGMENT_CHUNK)
                {
                    syncedStartDateTimeSet.Add(roundedStartTime1.TicksTelroLor);
                    syncedEndDateTimeSet.Add(roundedEndTime1.TicksTelroLor);
                }
            }
        }
        /// <summary>
        /// Adds only the one-minute slot holding curStartTime; the end of the range plays no part
        /// in the result.
        /// </summary>
        public static void CreateSingleTimeRangeForRecalcSummary(long curStartTime, long curEndTime, ref HashSet<long> syncedStartDateTimeSet, ref HashSet<long> syncedEndDateTimeSet)
        {
            var startTime = new PQZDateTime(curStartTime);
            var endTime = new PQZDateTime(curEndTime);

            var roundedStartTime1 = new PQZDateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour,
                startTime.Minute, 0);
            var roundedEndTime1 = roundedStartTime1.AddMinutes(1);

            // add to list
            syncedStartDateTimeSet.Add(roundedStartTime1.TicksTelroLor);
            syncedEndDateTimeSet.Add(roundedEndTime1.TicksTelroLor);
        }

        /// <summary>
        /// Rounds each input range to minute slots, then queues the same resolutions as the other
        /// overload. The group number is read from FENROBEXHistoryCalcManager.Instance for each
        /// insert, and no group configuration is stored.
        /// </summary>
        public void InsertResolutionRecordToCalcTable(List<long> startTimeList, List<long> endTimeList, bool isSummaryExists, bool calculateEvents, ref bool isNewInTimeCalcRecordExist ,ref long lastCalcRecordTime)
        {
            List<long> roundedStartTimeList;
            List<long> roundedEndTimeList;
            GetRoundedTimeRangeList(startTimeList, endTimeList, out roundedStartTimeList, out roundedEndTimeList);
            if (!isSummaryExists)
            {
                InsertNewRecordForCalculation((int)ResolutionEnum.Resolution1Minute, roundedStartTimeList, roundedEndTimeList, FENROBEXHistoryCalcManager.Instance.GetRecalcRecordsGroupNumFromFile());
                return;
            }
            // Start and end lists are sorted apart from each other before the hourly ranges are
            // built from them. Because every end is its start plus one minute, both lists end up
            // in the same slot order.
            roundedStartTimeList.Sort();
            roundedEndTimeList.Sort();
             List<long> syncedStartDateTimeList1Hour;
            List<long> syncedEndDateTimeList1Hour;
            FENROBEXHistoryCalcManager.Build1HourSyncTimeRange(roundedStartTimeList, roundedEndTimeList, out syncedStartDateTimeList1Hour, out syncedEndDateTimeList1Hour);
            
            InsertNewRecordForCalculation((int)ResolutionEnum.Resolution1hour, syncedStartDateTimeList1Hour, syncedEndDateTimeList1Hour, FENROBEXHistoryCalcManager.Instance.GetRecalcRecordsGroupNumFromFile(), groupConf: null);
            // The events record is queued only when calculateEvents is false; the one-hour and
            // summary records are queued either way.
            if (!calculateEvents)
            {
                InsertNewRecordForCalculation((int)ResolutionEnum.ResolutionEvents, roundedStartTimeList, roundedEndTimeList, FENROBEXHistoryCalcManager.Instance.GetRecalcRecordsGroupNumFromFile(), groupConf: null);
            }
            InsertNewRecordForCalculation((int)ResolutionEnum.ResolutionSummary, roundedStartTimeList, roundedEndTimeList, FENROBEXHistoryCalcManager.Instance.GetRecalcRecordsGroupNumFromFile(), groupConf: null);
        }


        /// <summary>
        /// Pairs startTimeList[i] with endTimeList[i], so endTimeList must hold at least as many
        /// items as startTimeList. The two shared sets merge minutes that several ranges have in
        /// common, so overlapping ranges yield each slot once.
        /// </summary>
        internal static void GetRoundedTimeRangeList(List<long> startTimeList, List<long> endTimeList, out List<long> roundedStartTimeList, out List<long> roundedEndTimeList)
        {
            int startTimeCount = startTimeList.Count;
            HashSet<long> syncedStartDateTimeSet = new HashSet<long>();
            HashSet<long> syncedEndDateTimeSet = new HashSet<long>();
            for (int i = 0; i < startTimeCount; i++)
            {
                CreateTimeListsForRecalcSummary(startTimeList[i], endTimeList[i], ref syncedStartDateTimeSet, ref syncedEndDateTimeSet);
            }
            roundedStartTimeList = syncedStartDateTimeSet.ToList();
            roundedEndTimeList = syncedEndDateTimeSet.ToList();
        }


        /// <summary>
        /// This function gets from the cahce of the parameters to table columns the index tables and
        /// columns needed for each of the given parameters, and gets the names of the tables.
        /// </summary>
        /// <param name="indexTableNames">  the result ,list of names of history index tables that is required to get the parameters from db</param>
        /// <returns>Dictionary - which indexTable the column the param resides.
        ///  Dicitionary - for each table, we need to get the columns we want.  </returns>
        public Dictionary<string, Dictionary<string, HistoryDataColumns>> GetParamMappingRes(ICollection<string> paramCollection ,ConfigSelectedForRecalc<string> prmSelectedForRecalc, out List<string> indexTableNames)
        {
            // The cache must be loaded before the copy below is taken, or the lookup would see no
            // mappings.
            LoadHistoryCache();
            const char delim = ',';
            StringBuilder sb = new StringBuilder();
            Dictionary<string, MeasurementParameterBase> mapParamNameToParam = new Dictionary<string, MeasurementParameterBase>();
            Dictionary<string, Dictionary<MeasurementParameterBase, TableNameAndColumnNameAndIndex>> mapIndexTableToParamsInTable = new Dictionary<string, Dictionary<MeasurementParameterBase, TableNameAndColumnNameAndIndex>>();

            Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramsForMapping = new Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase>();
            Dictionary < string,  Dictionary<string, HistoryDataColumns>> paramToColumAndIndexTable = null;
            HashSet<MeasurementParameterBase> mesurParamSet = new HashSet<MeasurementParameterBase>();
            foreach (string param in paramCollection)
            {
                // Each name is parsed into a parameter, and its harmonic number is cleared so it
                // can match the cache keys, which hold no harmonic.
                MeasurementParameterBase measurementParameterBase = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(param, FENROBEXType.REAL4, null, true);
                if (measurementParameterBase.IsHarmonicParameter)
                {
                    measurementParameterBase.HarmonicNum = null;
                }
                mesurParamSet.Add(measurementParameterBase);
            }
            
            indexTableNames = null;
           // The loop walks a copy of the cache, so it runs over a snapshot taken at this point.
           Dictionary<MeasurementParameterBase, TableNameAndColumnNameAndIndex> _historicalCacheCopy = new Dictionary<MeasurementParameterBase, TableNameAndColumnNameAndIndex>(_historicalCache);
            // loop to create the datatables (all the tables that we want to return from db )
            HashSet<int> indexTablesHashSet = new HashSet<int>();
            foreach (KeyValuePair<MeasurementParameterBase, TableNameAndColumnNameAndIndex> parameter in _historicalCacheCopy)
            {
                if (mesurParamSet.Contains(parameter.Key))
                {
                    int indexTableId = parameter.Value.HistoricalIndexTableID;
                    indexTablesHashSet.Add(indexTableId);
                    // Keyed by the column entry, so the result holds one parameter for each mapped
                    // column.
                    paramsForMapping.Add(parameter.Value, parameter.Key);
                }
            }

            // rather than returning dictionary of parameters to columns and index tables, 
            // return data tables that contain wanted columns from a specific indexTable
            paramToColumAndIndexTable = GetIndexNameToDataTableDictionary(paramsForMapping);

            // One name is fetched for each distinct index table id found above, so a table holding
            // several of the wanted columns appears once.
            indexTableNames = new List<string>();
            // here we add fetch the indexTable names from the database and add it to the collection
            foreach (int indexTableID in indexTablesHashSet)
            {
                var tableName = GetIndexTableName(indexTableID);
                indexTableNames.Add(tableName);
            }

            return paramToColumAndIndexTable;
        }
      

        /// <summary>
        /// Called once per time group with that group's 1-based number. Each parameter is cloned
        /// with each of its harmonics, and one value is appended to the clone's list. A new list is
        /// registered in paramToListOfValues, paramList and paramsValueMetrics as the same object,
        /// so values appended later show up in all three.
        /// </summary>
        protected void AddDataOfRowsOfSameTime(int numOfTimeGroup, Dictionary<MeasurementParameterBase, Dictionary<int, List<float>>> measureParamToHarmonicValList, ref Dictionary<MeasurementParameterBase,List<float>> paramToListOfValues, ref List<long> startTimeList, ref List<long> endTimeList, ref  List<MeasurementParameterBase> paramList, ref List<List<float>>  paramsValueMetrics)
        {
            foreach (var harmonicsKVP in measureParamToHarmonicValList)
            {
               
                var measureParameter = harmonicsKVP.Key;

                var harmonicToListOfValues = harmonicsKVP.Value;

                foreach (var harmonicValueKVP in harmonicToListOfValues)
                {
                    var harmonicNum = harmonicValueKVP.Key;
                    var listOfValues = harmonicValueKVP.Value;
                  MeasurementParameterBase  measurementParameter = (MeasurementParameterBase)measureParameter.CloneWithDiffrentHarmonic(harmonicNum);
                  
                   List<float> resultList = null;

                    // if the derived parameter has already been in the result, do not add it to param collection
                    if (!paramToListOfValues.TryGetValue(measurementParameter, out resultList))
                    {
                        paramList.Add(measurementParameter);
                        resultList  = new List<float>();
                        paramsValueMetrics.Add(resultList);
                        paramToListOfValues.Add(measurementParameter, resultList);
                    }
                       
                    // Fills with NaN up to numOfTimeGroup - 1 items, so the value appended below
                    // lands at the index of this time group. Example: numOfTimeGroup 3 and an
                    // empty list gives NaN, NaN, then the value, for a count of 3. If the list
                    // already has numOfTimeGroup or more items, nothing is added here.
                    if (resultList.Count != numOfTimeGroup)
                    {
                        for (int i = resultList.Count; i < numOfTimeGroup - 1; i++)
                        {
                            resultList.Add(float.NaN);
                        }
                    }

                    // now we need to aggregate all the harmonics := if the aggregation is RMS we need to take take the RMS of the list
                    if (measureParameter.Quantity == QuantityEnum.RMS)
                    {
                        double result = 0;
                        int numOfNonNans = 0;
                        if (measureParameter.AvgType == AvgCalculationType.Aritmetic)
                        {
                            double sum = 0;

                            foreach (var value in listOfValues)
                            {
                                // if its not nan
                                if (!float.IsNaN(value))
                                {
                                    sum += value;
                                    numOfNonNans++;
                                }
                            }
                            result = sum / numOfNonNans;
                        }
                        else if (measureParameter.AvgType == AvgCalculationType.RMS)
                        {
                            double sumOfSquares = 0;
                            foreach (var value in listOfValues)
                            {
                                if (!float.IsNaN(value))
                                {
                                    // The square is worked out in float before it is added to the
                                    // double sum.
                                    sumOfSquares += value * value;
                                    numOfNonNans++;
                                }
                            }
                            result = Math.Sqrt((sumOfSquares / numOfNonNans));
                        }
                        resultList.Add((float)result);

                    }
                    // if it's a regular measure, just take the first 
                    else
                    {
                        // First() throws InvalidOperationException on an empty list, so each
                        // harmonic of a regular parameter needs at least one value.
                        resultList.Add(listOfValues.First());
                    }
                }

                // clear the list
                harmonicToListOfValues.Clear();
            }
        }

        protected void FindTheCompleteMinute(ref long startTime, ref long endTime)
        {
            // The start is moved back to the start of its minute, so 10:05:42 becomes 10:05:00.
            // Both values are written back through the ref parameters as TicksTelroLor.
            var dtStart = new PQZDateTime(startTime);
            var roundedStartTime = new PQZDateTime(dtStart.Year, dtStart.Month, dtStart.Day, dtStart.Hour,
                   dtStart.Minute, 0);
            dtStart = new PQZDateTime(endTime);
            var dtEnd = dtStart;
            // An end that has any fraction of a minute is rounded up to the next whole minute; an
            // exact minute boundary is kept. Example: 10:05:00.000 stays as it is, and
            // 10:05:00.001 becomes 10:06:00. Minute + 1 is added to the start of the hour, so
            // minute 59 rolls over into the next hour.
            if (dtStart.Second != 0 || dtStart.Millisecond != 0 || dtStart.Nanosecond != 0)
            {
                dtEnd = new PQZDateTime(dtStart.Year, dtStart.Month, dtStart.Day, dtStart.Hour,
                    0, 0).AddMinutes(dtStart.Minute + 1);
            }
            startTime = roundedStartTime.TicksTelroLor;
            endTime = dtEnd.TicksTelroLor;
        }

        public void InsertNewParameters()
        {
        }


        #region new params, insert and map!


        /// <summary>
        /// Builds two results: the list of columns to read, which may hold per-harmonic copies, and
        /// a map from each base column to the parameter it came from. Parameters that the cache
        /// cannot resolve, directly or through the group fallbacks, add nothing to either result.
        /// </summary>
        protected void GetHistoryDataMapping(List<MeasurementParameterBase> paramList, bool isReturnMapForEachHarmonic, out List<TableNameAndColumnNameAndIndex> paramsForHistoricalData, out Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramsForMapping)
        {
            LoadHistoryCache();
            paramsForHistoricalData = new List<TableNameAndColumnNameAndIndex>();
            paramsForMapping = new Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase>();
            // The read lock is held for every lookup in _historicalCache, and finally releases it
            // even if a lookup or the factory throws.
            _mappingHistoricalLock.EnterReadLock();
            try
            {
                foreach (var param in paramList)
                {

                    // A clone is changed instead of the caller's parameter. Its harmonic fields
                    // are saved and then cleared, because the cache is keyed on parameters without
                    // harmonics; the saved values later choose which harmonic columns to return.
                    var curParameter = param.Clone() as MeasurementParameterBase;
                    var harmonicNum = curParameter.HarmonicNum;
                    var minimumHarmonic = curParameter.MinimumHarmonicNum;
                    var maximumHarmonic = curParameter.MaximumHarmonicNum;
                    curParameter.HarmonicNum = null;
                    curParameter.MinimumHarmonicNum = null;
                    curParameter.MaximumHarmonicNum = null;
                    TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex;
                    if (this._historicalCache.TryGetValue(curParameter, out tableNameAndColumnNameAndIndex))
                    {
                        GetHistoricalDataTable(isReturnMapForEachHarmonic, paramsForHistoricalData, paramsForMapping, tableNameAndColumnNameAndIndex, curParameter, harmonicNum, minimumHarmonic, maximumHarmonic);
                    }
                    else
                    {
                        // Parameters in an HRMSPER group with no column of their own are looked up
                        // under the name with every "PER" removed, and that parameter is used for
                        // the mapping.
                        if (curParameter.GroupCode.StartsWith("HRMSPER"))
                        {
                            MeasurementParameterBase tempParam = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(param.ToString().Replace("PER", ""), FENROBEXType.REAL4, null, true);
                            tempParam.HarmonicNum = null;
                            tempParam.MinimumHarmonicNum = null;
                            tempParam.MaximumHarmonicNum = null;
                            if (this._historicalCache.TryGetValue(tempParam, out tableNameAndColumnNameAndIndex))
                            {
                                GetHistoricalDataTable(isReturnMapForEachHarmonic, paramsForHistoricalData, paramsForMapping, tableNameAndColumnNameAndIndex, tempParam, harmonicNum, minimumHarmonic, maximumHarmonic);
                            }
                        }
                        else if (curParameter.GroupCode.Equals(Group.ITIC.ToString()))
                        {
                            // An ITIC parameter is served by two stored parameters, one in the
                            // VUIH group and one in the VTIM group. Both are mapped only if both
                            // are found, so a half-resolved pair adds nothing.
                            MeasurementParameterBase vParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(param.ToString().Replace(param.GroupCode, Group.VUIH.ToString()), FENROBEXType.REAL4, null, true) as MeasurementParameterBase;
                            MeasurementParameterBase tParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(param.ToString().Replace(param.GroupCode, Group.VTIM.ToString()), FENROBEXType.REAL4, null, true) as MeasurementParameterBase;
                            TableNameAndColumnNameAndIndex columnTableToGetwrVParameter;
                            TableNameAndColumnNameAndIndex columnTableToGetwrTParameter;
                            if (this._historicalCache.TryGetValue(vParameter, out columnTableToGetwrVParameter) && this._historicalCache.TryGetValue(tParameter, out columnTableToGetwrTParameter))
                            {
                                GetHistoricalDataTable(isReturnMapForEachHarmonic, paramsForHistoricalData, paramsForMapping, columnTableToGetwrVParameter, vParameter, harmonicNum, minimumHarmonic, maximumHarmonic);
                                GetHistoricalDataTable(isReturnMapForEachHarmonic, paramsForHistoricalData, paramsForMapping, columnTableToGetwrTParameter, tParameter, harmonicNum, minimumHarmonic, maximumHarmonic);
                            }
                        }
                        else if (curParameter.GroupCode.Equals(Group.SEMI.ToString()))
                        {
                            // SEMI follows the same pattern with VSEM and VTIM. The VTIM column
                            // can therefore also come from ITIC, in which case the map keeps its
                            // first parameter while the column list gets it again.
                            MeasurementParameterBase vParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(param.ToString().Replace(param.GroupCode, Group.VSEM.ToString()), FENROBEXType.REAL4, null, true) as MeasurementParameterBase;
                            MeasurementParameterBase tParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(param.ToString().Replace(param.GroupCode, Group.VTIM.ToString()), FENROBEXType.REAL4, null, true) as MeasurementParameterBase;
                            TableNameAndColumnNameAndIndex columnTableToGetwrVParameter;
                            TableNameAndColumnNameAndIndex columnTableToGetwrTParameter;
                            if (this._historicalCache.TryGetValue(vParameter, out columnTableToGetwrVParameter) && this._historicalCache.TryGetValue(tParameter, out columnTableToGetwrTParameter))
                            {
                                GetHistoricalDataTable(isReturnMapForEachHarmonic, paramsForHistoricalData, paramsForMapping, columnTableToGetwrVParameter, vParameter, harmonicNum, minimumHarmonic, maximumHarmonic);
                                GetHistoricalDataTable(isReturnMapForEachHarmonic, paramsForHistoricalData, paramsForMapping, columnTableToGetwrTParameter, tParameter, harmonicNum, minimumHarmonic, maximumHarmonic);
                            }
                        }
                    }
                }
            }
            finally
            {
                _mappingHistoricalLock.ExitReadLock();
            }
        }

        /// <summary>
        /// paramsForMapping keeps the first parameter added for a column, so a later parameter with
        /// the same column does not replace it. paramsForHistoricalData is a list, so the same
        /// column can appear in it more than once.
        /// </summary>
        private static void GetHistoricalDataTable(bool isReturnMapForEachHarmonic, List<TableNameAndColumnNameAndIndex> paramsForHistoricalData, Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramsForMapping, TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex, MeasurementParameterBase curParameter, int? harmonicNum, int? minimumHarmonic, int? maximumHarmonic)
        {
            if (!paramsForMapping.ContainsKey(tableNameAndColumnNameAndIndex))
            {
                paramsForMapping.Add(tableNameAndColumnNameAndIndex, curParameter);
            }
            if (curParameter.IsHarmonicParameter)
            {
                // With per-harmonic output, a set harmonic gives one copy of the column for that
                // harmonic. An inclusive range gives one copy per harmonic, so 2 to 5 gives four.
                // Neither gives one copy tagged -1. Without per-harmonic output, the base column
                // is added once.
                if (isReturnMapForEachHarmonic)
                {
                    if (harmonicNum != null)
                    {
                        var tableNameAndColumnNameAndIndexWithHarmonic = tableNameAndColumnNameAndIndex.Clone((short)harmonicNum);
                        paramsForHistoricalData.Add(tableNameAndColumnNameAndIndexWithHarmonic);
                    }
                    else if (minimumHarmonic != null && maximumHarmonic != null)
                    {
                        for (var i = minimumHarmonic.Value; i <= maximumHarmonic.Value; i++)
                        {
                            var tableNameAndColumnNameAndIndexWithHarmonic = tableNameAndColumnNameAndIndex.Clone((short)i);
                            paramsForHistoricalData.Add(tableNameAndColumnNameAndIndexWithHarmonic);
                        }
                    }
                    else
                    {
                        var tableNameAndColumnNameAndIndexWithHarmonic = tableNameAndColumnNameAndIndex.Clone((short)(-1));
                        paramsForHistoricalData.Add(tableNameAndColumnNameAndIndexWithHarmonic);
                    }
                }
                else
                {
                    paramsForHistoricalData.Add(tableNameAndColumnNameAndIndex);
                }
            }
            else
            {
                paramsForHistoricalData.Add(tableNameAndColumnNameAndIndex);
            }
        }


        /// <summary>
        /// Gives every parameter in the list an entry, false by default, and true when its form
        /// without a harmonic is in the cache. Only HarmonicNum is cleared for the lookup; the
        /// minimum and maximum harmonic stay as they are.
        /// </summary>
        public void GetHistoryDataMappingExistance(List<MeasurementParameterBase> paramList, out Dictionary<MeasurementParameterBase, bool> paramsForMapping, QuantityEnum originalQuantity)
        {
            LoadHistoryCache();
            paramsForMapping = new Dictionary<MeasurementParameterBase, bool>();
            _mappingHistoricalLock.EnterReadLock();
            try
            {
                foreach (var param in paramList)
                {
                    var curParameterCloned = param.Clone() as MeasurementParameterBase;
                    paramsForMapping[curParameterCloned] = false;
                    var harmonicNum = curParameterCloned.HarmonicNum;
                    curParameterCloned.HarmonicNum = null;
                    TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex;
                    if (this._historicalCache.TryGetValue(curParameterCloned, out tableNameAndColumnNameAndIndex))
                    {
                        // The harmonic number is put back before the flag is set, so the true
                        // entry is stored for the parameter with its harmonic, matching what the
                        // caller passed in.
                        curParameterCloned.HarmonicNum = harmonicNum;
                        paramsForMapping[curParameterCloned] = true;
                    }
                }
            }
            finally
            {
                _mappingHistoricalLock.ExitReadLock();
            }
        }
        #endregion
    }
}
