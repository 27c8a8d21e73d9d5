/*
 * Keeps historical fetch progress and recalculation work in SQL Server tables: the last end time
 * fetched per interval and fetch type, which intervals a parameter is stored under, which index
 * tables belong to an interval, and the pending ranges in HistoricalCalc. Every method creates its
 * own data agent in a using block and disposes it before returning, so calls share no connection;
 * the only shared state is the _connectionCounter and _connectionStatus fields. For a
 * recalculation, FindIndexTablesAndPrepareMapping runs first, and its two out values feed
 * RecalcGivenParameters. That method builds temporary tables inside one transaction and returns
 * lists that are aligned by position, one entry per index table. The HistoricalCalc queries return
 * group numbers, the earliest pending range and covered durations.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using FENROBEX.Compression;
using FENROBEX.Data;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;

using FENROBEX.Server.Managers.DataFetcher.Enum;
using FENROBEX.Server.DataBase.Data;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// microsoft sql based local database access
    /// </summary>
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {

        #region -- Override Methods --

        /// <summary>
        /// Records the newest end time reached for one interval and fetch type, creating the row
        /// the first time that pair is seen.
        /// </summary>
        public override void InsertHistoricalDataLastTimeInInterval(float timeInterval, long lastTimeInInterval, FetchTypeEnum fetchingType)
        {
            // The UPDATE runs first, and the INSERT runs only when @@ROWCOUNT shows that no row
            // matched, so repeated calls keep one row per pair. The INSERT uses positional VALUES,
            // so it depends on the table's columns being ordered TimeInterval, EndTime, FetchType.
            ScriptQuery queryUpdateHistoricalDataLastTime = new ScriptQuery(
                "UPDATE LastTimeReceivedDataForInterval" +
                " SET EndTime = @lastTimeInInterval" +
                " WHERE TimeInterval = @timeInterval AND FetchType = @fetchingType" +
                " IF @@ROWCOUNT = 0 BEGIN" +
                " INSERT LastTimeReceivedDataForInterval" +
                " VALUES (@timeInterval, @lastTimeInInterval, @fetchingType)" +
                " END");
            queryUpdateHistoricalDataLastTime.AddParameter("lastTimeInInterval", lastTimeInInterval);
            // The float is widened to double before binding. For example, 0.1f binds as
            // 0.100000001490116, so the WHERE matches only rows whose TimeInterval was written
            // from the same widened value.
            queryUpdateHistoricalDataLastTime.AddParameter("timeInterval", (double)timeInterval);
            // The enum is stored by its integer value.
            queryUpdateHistoricalDataLastTime.AddParameter("fetchingType", (int)fetchingType);
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(queryUpdateHistoricalDataLastTime);
            }
        }

        /// <summary>
        /// Returns the smallest EndTime recorded for any of the given fetch types, or long.MaxValue
        /// when none of them has a row yet.
        /// </summary>
        public override long GetMinLastFetchHistoricalTime(List<FetchTypeEnum> fetchingTypeList)
        {
            long startTime = long.MaxValue;
            // Cast<byte>() unboxes each enum value as a byte, which succeeds only if
            // FetchTypeEnum's underlying type is byte. Two types with values 1 and 3 become the
            // text "1,3", which is placed inside the IN list.
            string fetchingTypeStr = String.Join(",", fetchingTypeList.Cast<byte>());

            SelectQuery querylastestDate = new SelectQuery("SELECT MIN(EndTime) FROM LastTimeReceivedDataForInterval WHERE FetchType IN (" + fetchingTypeStr + ");");
            // Counts connections opened by this class. The matching decrement runs after the agent
            // has been disposed.
            _connectionCounter++;
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(querylastestDate))
                {
                    // MIN over no matching rows still returns one row, holding NULL. The IsDBNull
                    // check keeps long.MaxValue in that case instead of throwing.
                    if (dataReader.Read() && !dataReader.IsDBNull(0))
                    {
                        startTime = dataReader.GetInt64(0);
                    }
                }
            }
            _connectionCounter--;
            return startTime;
        }

        /// <summary>
        /// Lists every interval under which the same parameter is stored in
        /// Historicaly_DataMapping. It replaces the interval segment of the parameter's code with a
        /// LIKE wildcard, then parses the interval segment of each matching name.
        /// </summary>
        public override List<SyncInterval> GetIntervalForParameter(MeasurementParameterBase param)
        {
            List<SyncInterval> result = new List<SyncInterval>();
            // The code is split on '_', and any segment that starts with "IS" is treated as the
            // interval part.
            string[] prmStrApi = param.BuidCodeFromParameter().Split('_');
            StringBuilder prmWithoutInterval = new StringBuilder();

            for(int i = 0; i < prmStrApi.Length; i++)
            {
                if (!prmStrApi[i].StartsWith("IS"))
                {
                    prmWithoutInterval.Append("_" + prmStrApi[i]);
                }
                else
                {
                    // "[_]" in a LIKE pattern matches a literal underscore, and "%" matches any
                    // run of characters. For example, code "V_ISX60_A" builds "_V[_]IS%_A", which
                    // becomes "V[_]IS%_A" after the trim below. That pattern matches "V_ISX60_A",
                    // "V_ISX600_A" and similar names.
                    prmWithoutInterval.Append("[_]IS%");
                }                 
            }

            // Removes the leading underscore that was prepended to the first segment.
            prmWithoutInterval = prmWithoutInterval.Remove(0, 1);

            SelectQuery q = new SelectQuery("SELECT ParameterName FROM Historicaly_DataMapping WHERE ParameterName LIKE @prmWithoutInterval;");
            q.AddParameter("prmWithoutInterval", prmWithoutInterval.ToString());
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                IntervalSynchronized interval;
                using (DbDataReader dataReader = dataAgent.ExecuteReader(q))
                {
                    while (dataReader.Read())
                    {
                        // The array is reused to hold the segments of each stored name.
                        prmStrApi = dataReader.GetString(0).Split('_');
                        for(int i = 0; i < prmStrApi.Length; i++)
                        {
                            if (prmStrApi[i].StartsWith("IS"))
                            {
                                SyncInterval syncInterval = null;
                                // An "ISX" segment carries a number after its three letters, which
                                // double.Parse reads under the current culture. Any other "IS"
                                // segment must match an IntervalSynchronized name exactly.
                                if (prmStrApi[i].StartsWith("ISX"))
                                {
                                    syncInterval = new SyncInterval(double.Parse(prmStrApi[i].Substring(3)));
                                }
                                else if(Enum.TryParse<IntervalSynchronized>(prmStrApi[i], out interval))
                                {
                                    syncInterval = new SyncInterval(interval);
                                }
                                // When an "IS" segment fits neither form, syncInterval stays null
                                // and null is still added. The break means only the first "IS"
                                // segment of each name counts, and a name with no such segment
                                // adds nothing.
                                result.Add(syncInterval);
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the index-table-to-data-table map with GetIndexNameToDataTableDictionary. It then
        /// lists the index tables whose IndexMappingTable row has a TimeInSeconds equal to one of
        /// the comma-separated lower intervals.
        /// </summary>
        public override void FindIndexTablesAndPrepareMapping(Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramsToCalcDictionary, string lowerIntervalStr, out Dictionary<string, Dictionary<string, HistoryDataColumns>> indexTableToHistoricalDataTable, out List<string> tableIndexNameList)
        {
            indexTableToHistoricalDataTable = GetIndexNameToDataTableDictionary(paramsToCalcDictionary);
            string[] lowerIntervals = lowerIntervalStr.Split(',');
            string[] lowerIntervalParamNames = new string[lowerIntervals.Length];
            // Creates one named parameter per value. For example, "60, 600" gives
            // "@lowerInterval0,@lowerInterval1".
            for (int i = 0; i < lowerIntervals.Length; i++)
            {
                lowerIntervalParamNames[i] = "@lowerInterval" + i;
            }
            string queryCommandText = "SELECT Index_ID FROM IndexMappingTable WHERE TimeInSeconds IN (" + string.Join(",", lowerIntervalParamNames) + ")";

            tableIndexNameList = new List<string>();

            SelectQuery sqlQuery = new SelectQuery(queryCommandText);
            for (int i = 0; i < lowerIntervals.Length; i++)
            {
                // Each entry is trimmed and parsed with the invariant culture, so spaces after
                // commas are accepted and '.' is always the decimal point. A non-numeric entry
                // throws FormatException before the query runs.
                sqlQuery.AddParameter("lowerInterval" + i, double.Parse(lowerIntervals[i].Trim(), CultureInfo.InvariantCulture));
            }
            using (SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();
                using (DbDataReader dataReader = sqlDataAgent.ExecuteReader(sqlQuery))
                {
                    while (dataReader.Read())
                    {
                        int indexId = dataReader.GetInt32(0);
                        // Each returned id is turned into a name by GetIndexTableName. The query
                        // has no ORDER BY, so the list follows the order in which the server
                        // returns rows.
                        string indexTableName = GetIndexTableName(indexId);

                        tableIndexNameList.Add(indexTableName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when no index table yielded any parameter values. The i-th entries of the
        /// four out lists all describe tableIndexNameList[i]: the parameters, the start and end
        /// times of each row, and one value list per parameter in the same order as the parameters.
        /// </summary>
        public override bool RecalcGivenParameters(int historyResolution, TimeRangeContainer timeRangeContainer, string intervalStr, List<string> tableIndexNameList, Dictionary<string, Dictionary<string, HistoryDataColumns>> indexTableToHistoricalDataTable, out List<List<MeasurementParameterBase>> paramListOfLists, out List<List<long>> startTimeListOfLists, out List<List<long>> endTimeListOfLists, out List<List<List<float>>> paramsValueMetricsList)
        {
            // Stays true unless some index table produces at least one value list.
            bool noRecalculationNeeded = true;

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                // Creating, reading and dropping both temporary tables all happen in this one
                // transaction, which is committed only after the drops at the end.
                dataAgent.BeginTransaction();

                StringBuilder timeRangeTableQueryBuilder = new StringBuilder();
                StringBuilder subTimeRangeTableQueryBuilder = new StringBuilder();

                #region Crate Temporary Table with time ranges

                // Drops any leftover table first, so that CREATE TABLE does not fail when an
                // earlier run left it behind.
                timeRangeTableQueryBuilder.Append("IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[TimeRangeTableTEMP]') AND type in (N'U')) ");
                timeRangeTableQueryBuilder.Append("DROP TABLE TimeRangeTableTEMP;");
                timeRangeTableQueryBuilder.Append("CREATE TABLE TimeRangeTableTEMP(StartTime bigint, EndTime bigint); ");

                subTimeRangeTableQueryBuilder.Append("INSERT INTO TimeRangeTableTEMP SELECT ");
                List<long> startTimeList = timeRangeContainer.StartTimeList;
                List<long> endTimeList = timeRangeContainer.EndTimeList;
                int timeRangeCount = startTimeList.Count;
                for (int i = 0; i < timeRangeCount; i++)
                {
                    // endTimeList is read by the same index, so it must hold at least as many
                    // entries as startTimeList. For example, ranges (10,20) and (30,40) produce
                    // "INSERT INTO TimeRangeTableTEMP SELECT 10,20 UNION SELECT 30,40", and UNION
                    // drops any repeated pair.
                    subTimeRangeTableQueryBuilder.Append(startTimeList[i].ToString() + "," + endTimeList[i].ToString());

                    if (i != timeRangeCount - 1)
                    {
                        subTimeRangeTableQueryBuilder.Append(" UNION SELECT ");
                    }
                }
                timeRangeTableQueryBuilder.Append(subTimeRangeTableQueryBuilder.ToString());

                ScriptQuery command = new ScriptQuery(timeRangeTableQueryBuilder.ToString());

                dataAgent.ExecuteNonQuery(command);

                #endregion Crate Temporary Table with time ranges

                paramListOfLists = new List<List<MeasurementParameterBase>>();
                startTimeListOfLists = new List<List<long>>();
                endTimeListOfLists = new List<List<long>>();
                paramsValueMetricsList = new List<List<List<float>>>();

                #region Crate Temporary Table with intersection time ranges from HistoricalData and TimeRangeTableTEMP and bring data

                // For each index table, TEMP is filled with the index rows that overlap a
                // requested range. The data tables are then read through TEMP, and TEMP is dropped
                // before the next index table.
                foreach (string indexTableName in tableIndexNameList)
                {
                    List<long> startTempTimeList = new List<long>();
                    List<long> endTempTimeList = new List<long>();
                    List<MeasurementParameterBase> prmGASSList = new List<MeasurementParameterBase>();
                    List<List<float>> paramValueListList = new List<List<float>>();

                    // Start and end times are recorded only while reading the first data table of
                    // this index table. Later tables add values but no times, so their rows must
                    // come back in the same order.
                    bool needToAddTime = true;

                    // Marks that a harmonic table was read, which turns on the NaN padding after
                    // the loop.
                    bool isHarmonic = false;


                    StringBuilder timeIntersectionTableQueryBuilder = new StringBuilder();

                    #region Crate Temporary Table with intersection time ranges from HistoricalDataAndHistoricalHarmonicsData and TimeRangeTableTEMP

                    timeIntersectionTableQueryBuilder.Append("IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[TEMP]') AND type in (N'U')) ");
                    timeIntersectionTableQueryBuilder.Append("DROP TABLE TEMP;");

                    // The overlap test is strict on both sides. An index row (5,10) and a range
                    // (10,20) do not match, because 10 < 10 fails. TEMP keeps the range's
                    // StartTime and EndTime with the row's TimeID, so an index row that overlaps
                    // two ranges yields two TEMP rows.
                    timeIntersectionTableQueryBuilder.Append("CREATE TABLE TEMP (IndexID int, StartTime bigint, EndTime bigint);" +
                                                              "INSERT INTO TEMP (IndexID, StartTime, EndTime) " +
                                                              "SELECT TimeID, TimeRangeTableTEMP.StartTime, TimeRangeTableTEMP.EndTime " +
                                                              "FROM " + indexTableName + " INNER JOIN TimeRangeTableTEMP ON " + indexTableName + ".StartTime < TimeRangeTableTEMP.EndTime AND TimeRangeTableTEMP.StartTime < " + indexTableName + ".EndTime;");

                    ScriptQuery tempTableCommand = new ScriptQuery(timeIntersectionTableQueryBuilder.ToString());

                    dataAgent.ExecuteNonQuery(tempTableCommand);

                    #endregion Crate Temporary Table with intersection time ranges from HistoricalDataAndHistoricalHarmonicsData and TimeRangeTableTEMP

                    Dictionary<string, HistoryDataColumns> tableNameToDataTableDic;
                    // An index table missing from the map gets an empty dictionary. It then adds
                    // empty lists to every output and no values.
                    if (!indexTableToHistoricalDataTable.TryGetValue(indexTableName, out tableNameToDataTableDic))
                    {
                        tableNameToDataTableDic = new Dictionary<string, HistoryDataColumns>();
                    }
                    foreach (var tableNameToDataTableKV in tableNameToDataTableDic)
                    {
                        HistoryDataColumns historyDataColumns = tableNameToDataTableKV.Value;
                        List<MeasurementParameterBase> parmFromThisTable = historyDataColumns.GetParams();

                        if (!historyDataColumns.IsHarmonic)
                        {
                            #region HistoricalData

                            // The select list is this text followed directly by
                            // "StartTime,EndTime". It must therefore end with a separator and name
                            // one column per entry of GetParams, in the same order, so that
                            // StartTime lands at ordinal parmFromThisTable.Count.
                            string columnsPrefix = tableNameToDataTableKV.Value.GetColumnString();

                            if (string.IsNullOrEmpty(columnsPrefix)) continue;

                            // LEFT OUTER JOIN keeps every TEMP row. Where the data table has no
                            // row for a TimeID, the parameter columns come back NULL.
                            SelectQuery queryCommandText = new SelectQuery("SELECT " + columnsPrefix + "StartTime,EndTime" +
                                                                    " FROM TEMP LEFT OUTER JOIN " + tableNameToDataTableKV.Key +
                                                                    " ON IndexID = " + tableNameToDataTableKV.Key + ".TimeID" +
                                                                    " GROUP BY StartTime, EndTime" + //Normally there shoud be no duaplates under StartTime and EndTime
                                                                    " ORDER BY StartTime;");

                            Dictionary<MeasurementParameterBase, List<float>> paramToValueList = new Dictionary<MeasurementParameterBase, List<float>>();
                            List<float> paramValueList;

                            using (DbDataReader dataReader = dataAgent.ExecuteReader(queryCommandText))
                            {
                                while (dataReader.Read())
                                {
                                    if (needToAddTime)
                                    {
                                        // With three parameters, StartTime is read at ordinal 3
                                        // and EndTime at ordinal 4.
                                        long startTimeTemp = dataReader.GetInt64(parmFromThisTable.Count);
                                        long endTimeTemp = dataReader.GetInt64(parmFromThisTable.Count + 1);
                                        startTempTimeList.Add(startTimeTemp);
                                        endTempTimeList.Add(endTimeTemp);
                                    }
                                    for (int column = 0; column < parmFromThisTable.Count; column++)
                                    {
                                        // The first time a parameter is seen, it is appended to
                                        // prmGASSList and its new list to paramValueListList at
                                        // the same moment, which keeps the two lists aligned by
                                        // position.
                                        if (!paramToValueList.TryGetValue(parmFromThisTable[column], out paramValueList))
                                        {
                                            prmGASSList.Add(parmFromThisTable[column]);
                                            paramValueList = new List<float>();
                                            paramValueListList.Add(paramValueList);
                                            paramToValueList.Add(parmFromThisTable[column], paramValueList);
                                        }

                                        float paramValue;
                                        if (!DBNull.Value.Equals(dataReader[column]))
                                        {
                                            // GetFloat expects a single-precision column, so
                                            // Energy values are read as double and narrowed to
                                            // float.
                                            if (parmFromThisTable[column].Quantity == QuantityEnum.Energy)
                                            {
                                                paramValue = (float)dataReader.GetDouble(column);
                                            }
                                            else
                                            {
                                                paramValue = dataReader.GetFloat(column);
                                            }
                                        }
                                        else
                                        {
                                            // NULL becomes NaN, so every parameter's list still
                                            // gains exactly one entry per row.
                                            paramValue = float.NaN;
                                        }
                                        paramValueList.Add(paramValue);
                                    }
                                }
                            }

                            #endregion HistoricalData
                            // No later table of this index table records times again.
                            needToAddTime = false;
                            continue;
                        }

                        #region HistoricalHarmonicsData
                        isHarmonic = true;
                        int rowsIndex = 0;
                        // Holds, for each parameter and each harmonic position, the aggregate
                        // built from the rows that share the current time.
                        Dictionary<MeasurementParameterBase, Dictionary<int, List<float>>> paramToParamValuesHarmDic = new Dictionary<MeasurementParameterBase, Dictionary<int, List<float>>>();

                        SelectQuery harmonicQueryCommandText = new SelectQuery("SELECT " + tableNameToDataTableKV.Value.GetColumnString() +
                                                                       "StartTime,EndTime FROM TEMP LEFT OUTER JOIN " + tableNameToDataTableKV.Key +
                                                                       " ON IndexID = " + tableNameToDataTableKV.Key + ".TimeID ORDER BY StartTime;");

                        // Starting at -1 makes the first row always count as a new time.
                        // currentTimeId is the TEMP StartTime read at ordinal
                        // parmFromThisTable.Count.
                        long lastTimeId = -1;
                        long currentTimeId = -1;
                        Dictionary<MeasurementParameterBase, List<float>> harmonicParamToValueList = new Dictionary<MeasurementParameterBase, List<float>>();
                        using (DbDataReader dataReader = dataAgent.ExecuteReader(harmonicQueryCommandText))
                        {
                            while (dataReader.Read())
                            {
                                currentTimeId = dataReader.GetInt64(parmFromThisTable.Count);
                                for (int column = 0; column < parmFromThisTable.Count; column++)
                                {
                                    // The first column of a row with a new StartTime sets
                                    // lastTimeId, so the remaining columns of that row skip this
                                    // block and it runs once per distinct time.
                                    if (currentTimeId != lastTimeId)
                                    {
                                        if (needToAddTime)
                                        {
                                            long endTimeTemp = dataReader.GetInt64(parmFromThisTable.Count + 1);
                                            startTempTimeList.Add(currentTimeId);
                                            endTempTimeList.Add(endTimeTemp);
                                        }
                                        // Hands the data gathered so far to
                                        // AddDataOfRowsOfSameTime, with rowsIndex counting the
                                        // distinct times seen before this one. On the very first
                                        // row the dictionary is still empty.
                                        AddDataOfRowsOfSameTime(rowsIndex, paramToParamValuesHarmDic, ref harmonicParamToValueList, ref startTempTimeList, ref endTempTimeList,
                                            ref prmGASSList, ref paramValueListList);
                                        lastTimeId = currentTimeId;
                                        rowsIndex++;
                                    }
                                    // Each cell holds a compressed float array, which is converted
                                    // and expanded; position i of the result is harmonic index i.
                                    // A null cell adds nothing for that parameter at this row.
                                    byte[] dataReaderValue = DataAgent.GetDataReaderValue<byte[]>(dataReader, column);
                                    if (dataReaderValue != null)
                                    {
                                        float[] paramValue = SparseFloatArray.DeCompressArray(SparseFloatArray.ByteArrayToFloatArray(dataReaderValue));
                                        int currentArraySize = paramValue.Count();
                                        Dictionary<int, List<float>> paramValuesHarmDic = null;
                                        if (!paramToParamValuesHarmDic.TryGetValue(parmFromThisTable[column], out paramValuesHarmDic))
                                        {
                                            paramValuesHarmDic = new Dictionary<int, List<float>>();
                                            paramToParamValuesHarmDic.Add(parmFromThisTable[column], paramValuesHarmDic);
                                        }
                                        for (int i = 0; i < currentArraySize; i++)
                                        {
                                            float paramHarmValue = paramValue[i];

                                            // NaN entries are skipped, so they neither start an
                                            // aggregate nor change one.
                                            if (!float.IsNaN(paramHarmValue))
                                            {
                                                List<float> paramValuesHarmList = null;

                                                if (!paramValuesHarmDic.TryGetValue(i, out paramValuesHarmList))
                                                {
                                                    paramValuesHarmList = new List<float>();
                                                    paramValuesHarmList.Add(paramHarmValue);
                                                    paramValuesHarmDic.Add(i, paramValuesHarmList);
                                                }
                                                else
                                                {
                                                    // The first non-NaN value at an index starts its
                                                    // list; later values depend on the quantity. Voltage
                                                    // keeps the largest in slot 0, Frequency the
                                                    // smallest, Energy appends every value, and any
                                                    // other quantity keeps only the first value. For
                                                    // example, Voltage values 2, 5, 3 give [5], while
                                                    // Energy gives [2, 5, 3].
                                                    if (parmFromThisTable[column].Quantity == QuantityEnum.Voltage) //Max
                                                    {
                                                        if (paramValuesHarmList[0] < paramHarmValue)
                                                        {
                                                            paramValuesHarmList[0] = paramHarmValue;
                                                        }
                                                    }
                                                    else if (parmFromThisTable[column].Quantity == QuantityEnum.Frequency) //Min
                                                    {
                                                        if (paramValuesHarmList[0] > paramHarmValue)
                                                        {
                                                            paramValuesHarmList[0] = paramHarmValue;
                                                        }
                                                    }
                                                    else if (parmFromThisTable[column].Quantity == QuantityEnum.Energy)
                                                    {
                                                        paramValuesHarmList.Add(paramHarmValue);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The last time group has no following time change to flush it, so it
                            // is passed on once the reader is exhausted.
                            AddDataOfRowsOfSameTime(rowsIndex, paramToParamValuesHarmDic, ref harmonicParamToValueList, ref startTempTimeList, ref endTempTimeList,
                                ref prmGASSList, ref paramValueListList);
                        }
                        #endregion HistoricalHarmonicsData
                        needToAddTime = false;
                    }

                    // The parameters are converted to the intervalStr resolution. The value lists
                    // keep the order of the list passed in.
                    prmGASSList = MeasurementParamName.GetParamInAnotherResolution(intervalStr, prmGASSList);
                    paramListOfLists.Add(prmGASSList);
                    startTimeListOfLists.Add(startTempTimeList);
                    endTimeListOfLists.Add(endTempTimeList);
                    //At least one parameter is calculated
                    if (paramValueListList.Count > 0)
                    {
                        noRecalculationNeeded = false;
                    }
                    //Fix the rows of temp table to be equal because, some rows are missing if the parameter does not inlude faults in some time range
                    if (isHarmonic)
                    {
                        // For example, with 5 recorded times a parameter holding 3 values gains
                        // two NaN entries. Lists already at or above the time count are left
                        // unchanged.
                        int tempValue = startTempTimeList.Count;
                        foreach (List<float> values in paramValueListList)
                        {
                            int paramValueCount = values.Count;
                            for (int i = tempValue - paramValueCount; i > 0; i--)
                            {
                                values.Add(float.NaN);
                            }
                        }
                    }
                    paramsValueMetricsList.Add(paramValueListList);

                    // Drops TEMP inside the transaction so the next index table starts from an
                    // empty table.
                    tempTableCommand = new ScriptQuery("DROP TABLE TEMP");
                    dataAgent.ExecuteNonQuery(tempTableCommand);
                }

                #endregion Crate Temporary Table with intersection time ranges from HistoricalData and TimeRangeTableTEMP and bring data
                // The time-range table is dropped last, because every index table's join above
                // reads it.
                ScriptQuery dropTempTableTimeRange = new ScriptQuery("DROP TABLE TimeRangeTableTEMP;");
                dataAgent.ExecuteNonQuery(dropTempTableTimeRange);

                dataAgent.CommitTransaction();
            }

            return noRecalculationNeeded;
        }

        /// <summary>
        /// Returns the row count of HistoricalCalc and records in _connectionStatus whether the
        /// connection could be opened.
        /// </summary>
        public override int GetNumberOfRecordInHistoryCalc()
        {
            StringBuilder commandText = new StringBuilder();

            commandText.Append("SELECT COUNT(*) FROM HistoricalCalc");
            int countRecords = 0;

            SelectQuery command = new SelectQuery(commandText.ToString());
            try
            {
                using (SqlDataAgent dataAgent = new SqlDataAgent(this.ConnectionString))
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader dataReader = dataAgent.ExecuteReader(command))
                    {
                        while (dataReader.Read())
                        {
                            // COUNT(*) returns a single row, so this loop body runs once.
                            countRecords = dataReader.GetInt32(0);
                        }
                    }
                }
                // Set only after the count has been read, so any failure before this point leaves
                // the previous status in place unless the catch below changes it.
                _connectionStatus = DataBaseStatus.Connected;
            }
            catch (DataAgent.OpenConnectionException)
            {
                // The status records a failed open before the exception is rethrown. Any
                // successful count resets it to Connected.
                _connectionStatus = DataBaseStatus.NotConnected;
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            return countRecords;
        }

        /// <summary>
        /// Returns the start and end of the earliest-starting HistoricalCalc row in the given
        /// group, or null when the group has no rows. The agent comes from GetDataAgent rather than
        /// being created as SqlDataAgent here.
        /// </summary>
        public override Tuple<long, long> GetFirstRecordForCalculation(byte recalcGroupNum)
        {
            Tuple<long, long> startEndTimeTuple = null;
            ScriptQuery command = new ScriptQuery("SELECT TOP 1 StartTime, EndTime FROM HistoricalCalc" +
                                                    " WHERE RecalcGroup = @recalcGroupNum ORDER BY StartTime;");
            // The byte is bound as an int parameter.
            command.AddParameter("recalcGroupNum", (int)recalcGroupNum);

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(command))
                {
                    if (dataReader.Read() && !dataReader.IsDBNull(0))
                    {
                        long startTime = dataReader.GetInt64(0);
                        long endTime = dataReader.GetInt64(1);
                        startEndTimeTuple = new Tuple<long, long>(startTime, endTime);
                    }
                }
            }

            return startEndTimeTuple;
        }

        /// <summary>
        /// Returns one more than the highest RecalcGroup, leaving 250 and 251 out of the maximum.
        /// Groups 3, 7 and 250 give 8, and an empty table gives 2, because the default of 1 is also
        /// incremented.
        /// </summary>
        public override int GetNextRecalcGroupNum()
        {
            StringBuilder commandText = new StringBuilder();

            commandText.Append("SELECT MAX(RecalcGroup) FROM ").Append(HISTORICAL_CALC)
                .Append(" WHERE RecalcGroup NOT IN (").Append(250)
                .Append(",").Append(251).Append("); ");

            SelectQuery command = new SelectQuery(commandText.ToString());
            int recalcGroupNum = 1;

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(command))
                {
                    while (dataReader.Read())
                    {
                        if (!DBNull.Value.Equals(dataReader[0]))
                        {
                            // GetByte requires the RecalcGroup column to come back as a single
                            // byte (tinyint).
                            recalcGroupNum = dataReader.GetByte(0);
                        }
                    }
                };
            }
            recalcGroupNum++;
            return recalcGroupNum;
        }

        /// <summary>
        /// Lists the distinct RecalcGroup values among rows selected by resolution. The regular
        /// case excludes 1000, 1100 and 1300, and the other case takes only 1000. Rows with 1100 or
        /// 1300 therefore appear in neither list.
        /// </summary>
        public override List<int> GetNumberOfCalcGroups(bool isRegularHistoricalResolutions)
        {
            ScriptQuery command;
            List<int> recalcGroupNumList = new List<int>();
            List<ScriptQuery> commandList = new List<ScriptQuery>();

            string commandText = null;
            if (isRegularHistoricalResolutions)
            {
                commandText = "SELECT DISTINCT(RecalcGroup) FROM HistoricalCalc" +
                    " WHERE Resolution != 1000 AND Resolution != 1100" +
                    " AND Resolution != 1300";
            }
            else
            {
                commandText = "SELECT DISTINCT(RecalcGroup) FROM HistoricalCalc" +
                    " WHERE Resolution = 1000";
            }

            command = new ScriptQuery(commandText);
            commandList.Add(command);

            int recalcGroupNum = 0;

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                // The query is passed in a one-element list to the list overload of ExecuteReader.
                // The result has no ORDER BY, so the numbers come back in server order.
                using (DbDataReader dataReader = dataAgent.ExecuteReader(commandList))
                {
                    while (dataReader.Read())
                    {
                        recalcGroupNum = dataReader.GetByte(0);
                        recalcGroupNumList.Add(recalcGroupNum);
                    }
                }
            }
            return recalcGroupNumList;
        }

        /// <summary>
        /// Sums the durations of the group's rows that overlap the window, then subtracts the parts
        /// of the earliest and latest rows that fall outside it. Rows (0,10) and (20,30) with
        /// window (5,25) give MIN 0, MAX 30 and SUM 20, and 20 - 5 - 5 = 10.
        /// </summary>
        public override double GetTotalCalcDurationAtTimeRange(long startTimeInTicks, long endTimeInTicks, int calcGroup, params int[] res)
        {
            double totalEventDuration = 0;

            // The resolutions go into the IN list as comma-separated text, for example 1,2,3.
            string resolutionStr = string.Join(",", res);
            StringBuilder commandText = new StringBuilder();
            commandText.Append("SELECT MIN(StartTime), MAX(EndTime), SUM(EndTime-StartTime) FROM ")
                .Append(HISTORICAL_CALC).Append(" WHERE RecalcGroup = @calcGroup AND Resolution IN (")
                .Append(resolutionStr).Append(") AND StartTime < @endTime AND EndTime > @startTime;");

            ScriptQuery command = new ScriptQuery(commandText.ToString());
            command.AddParameter("calcGroup", calcGroup);
            command.AddParameter("startTime", startTimeInTicks);
            command.AddParameter("endTime", endTimeInTicks);

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(command))
                {
                    // With no overlapping rows, MIN and the other aggregates are NULL, and the
                    // result stays 0.
                    if (dataReader.Read() && !dataReader.IsDBNull(0))
                    {
                        //Get the boundaries
                        long firstEventTime = dataReader.GetInt64(0);
                        long lastEventTime = dataReader.GetInt64(1);
                        //if the whole durations between the first event and the last event is the duration
                        totalEventDuration = Convert.ToDouble(dataReader[2]);

                        //if there are events lefts the startTimeTicks
                        if (firstEventTime < startTimeInTicks)
                        {
                            //get the duration of events before the start
                            long durantionOfFirsEvent = startTimeInTicks - firstEventTime;
                            totalEventDuration -= durantionOfFirsEvent;
                        }
                        //if there are events right to the endTimeTicks
                        if (endTimeInTicks < lastEventTime)
                        {
                            //get the duration of events after the end
                            long durantionOfLastEvent = lastEventTime - endTimeInTicks;
                            // Only the earliest start and the latest end are trimmed. A row that
                            // lies inside the window is never reduced.
                            totalEventDuration -= durantionOfLastEvent;
                        }
                        // Subtracting both trims can go below zero when the rows cover less than
                        // the trimmed amounts, so the result is clamped at 0.
                        if (totalEventDuration < 0)
                        {
                            totalEventDuration = 0;
                        }
                    }
                }
            }

            return totalEventDuration;
        }

        /// <summary>
        /// Checks if some of the given resolution numbers exists in any of the row of the HistoricalCalc table.
        /// </summary>
        /// <param name="resolutions">List of resolution</param>
        /// <returns>true if thereis any row of one or HistoricalCalc table that has same resolution. Otherwise false</returns>
        public override bool IsSomeOfResolutionsExistsInGroup(HashSet<int> resolutions, int calcGroup)
        {
            StringBuilder commandText = new StringBuilder();
            string resolutionStr = string.Join(",", resolutions);
            // Also restricts the count to calcGroup, which is written into the text as a number.
            // For example, {1,2} with group 3 gives "WHERE RecalcGroup = 3 AND Resolution IN
            // (1,2)".
            commandText.Append("SELECT COUNT(*) FROM ").Append(HISTORICAL_CALC).Append(" WHERE RecalcGroup = ").Append(calcGroup)
                .Append(" AND Resolution IN (").Append(resolutionStr).Append(")");
            ScriptQuery command = new ScriptQuery(commandText.ToString());

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dataReader = dataAgent.ExecuteReader(command))
                {
                    if (dataReader.Read())
                    {
                        int row = dataReader.GetInt32(0);
                        // Any positive count means at least one matching row exists.
                        if (0 < row)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion -- Override Methods --
    }
}
