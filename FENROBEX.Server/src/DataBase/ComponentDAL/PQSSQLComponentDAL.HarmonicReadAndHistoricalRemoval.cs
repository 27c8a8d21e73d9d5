/*
 * Reads harmonic history from SQL Server, and deletes or measures stored history. It works over
 * data tables whose rows are keyed by TimeID and index tables that map each TimeID to a StartTime
 * and EndTime in ticks. The harmonic reader runs one script per data table and joins it to the
 * index rows that overlap the request. It decompresses each row's blob into one float per harmonic
 * and appends the values into series built on their index table's time lists. Both deletion paths
 * load the history cache, group data tables under their index table, and remove data rows before
 * the index rows they point at within each script. The remaining methods read index tables, alone
 * or joined to data tables, to report covered duration and the earliest or latest stored time for
 * an interval.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.Common;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using System.Linq;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Compression;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System.Runtime.CompilerServices;
using TelroLor;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {

        #region GetData

        /// <summary>
        /// Only T = float produces data; any other T returns an empty dictionary. Each key pairs a
        /// harmonic number with a table/column/index-table mapping. Every series created for the
        /// same index table is built from that table's TimeRangeContainer lists, so its values are
        /// indexed by row position, where row 0 is the earliest StartTime.
        /// </summary>
        protected override Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>> GetHistoricalDataForHarmonicParams<T>(long startTime, long endTime, List<TableNameAndColumnNameAndIndex> mapList)
        {
            // Equal bounds are accepted. With start = end = t, the overlap test in the query then
            // matches only rows where StartTime < t < EndTime.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            if (typeof(T) == typeof(float))
            {
                Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<float>> resultList = new Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<float>>();

                // An empty request returns the empty dictionary before any connection is opened.
                if (mapList.Count == 0)
                {
                    // The as-cast succeeds because this branch runs only when T is float, so the
                    // two dictionary types are identical.
                    return resultList as Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>>;
                }

                // Each entry maps a data table name to its index table name and to the columns and
                // harmonic lists requested from that table.
                Dictionary<string, HistoryHarmonicDataColumnsAndIndexTable> tableNameToColumnAndHarmonicMap = GetTableNameToColumnAndHarmonicMap(mapList);
                // Holds per table/column filler values, one per row read, for requests whose
                // harmonic list starts with -1. The filler is NaN when the row had no blob,
                // float.MaxValue for tables whose name contains POWER_FACTOR_HARMONIC_GROUP_NAME,
                // and 0 otherwise. Series that first appear in a later row, or stop early, are
                // padded from this list by row index.
                Dictionary<TableNameAndColumnNameAndIndex, List<float>> onMeterAndTableFromHarmParam = new Dictionary<TableNameAndColumnNameAndIndex, List<float>>();
                // Holds one container per index table. The first data table that uses an index
                // table fills it with the rows' times, and later tables on the same index table
                // reuse it without adding.
                Dictionary<string, TimeRangeContainer> indexTableToTimeRange = new Dictionary<string, TimeRangeContainer>();

                // One open connection serves every data table of this call; each reader is closed
                // by its using block before the next script runs.
                using (SqlDataAgent agent = new SqlDataAgent(ConnectionString))
                {
                    agent.OpenConnection();

                    foreach (KeyValuePair<string, HistoryHarmonicDataColumnsAndIndexTable> tableNameToColumnAndIndexTable in tableNameToColumnAndHarmonicMap)
                    {
                        bool isTimeRangeInitialized = true;

                        StringBuilder columnsToFetch = new StringBuilder();
                        string indexTable = tableNameToColumnAndIndexTable.Value.IndexTableName;

                        TimeRangeContainer container = null;

                        // isTimeRangeInitialized stays true when the container already exists, so
                        // a second data table on the same index table does not append its times
                        // again.
                        if (!indexTableToTimeRange.TryGetValue(indexTable, out container))
                        {
                            container = new TimeRangeContainer();
                            indexTableToTimeRange.Add(indexTable, container);
                            isTimeRangeInitialized = false;
                        }

                        Dictionary<string, List<short>> columnnToHarmonicMap = tableNameToColumnAndIndexTable.Value.GetColumnToHarmonicMap();

                        // Column order here must match the reading order below. Both loops
                        // enumerate the same unmodified dictionary, so the first column's blob is
                        // at reader ordinal 2, after StartTime and EndTime.
                        foreach (string colName in columnnToHarmonicMap.Keys)
                        {
                            columnsToFetch.Append("," + colName);
                        }

                        string _indexTable = tableNameToColumnAndIndexTable.Value.IndexTableName;
                        string _tableName = tableNameToColumnAndIndexTable.Key;

                        // Table and column names are concatenated into the SQL; only the time
                        // bounds are parameters. The temp table collects TimeIDs whose interval
                        // overlaps the request. For a request of 200–300, a row 100–200 is skipped
                        // (EndTime > 200 fails) while a row 150–250 is kept. The leading DROP
                        // removes any #TEMP still present in the session.
                        string query = "IF OBJECT_ID(N'tempdb..#TEMP') IS NOT NULL BEGIN DROP TABLE #TEMP END " +
                                "CREATE TABLE #TEMP(TimeID int, StartTime bigint, EndTime bigint); ";

                        query += "INSERT INTO #TEMP (TimeID, StartTime, EndTime) (SELECT TimeID, StartTime, EndTime FROM " +
                                 _indexTable + " WHERE StartTime < @endTime AND EndTime > @startTime); ";

                        // The RIGHT OUTER JOIN returns every selected index row even when the data
                        // table has no row for its TimeID; in that case the blob columns come back
                        // NULL. ORDER BY StartTime makes row position follow time order in every
                        // series.
                        query += "SELECT StartTime, EndTime" + columnsToFetch.ToString() + " FROM " + _tableName + " RIGHT OUTER JOIN #TEMP AS O ON (" + _tableName + ".TimeID = O.TimeID) " +
                                 "ORDER BY StartTime; ";
                        query += "DROP TABLE #TEMP;";

                        SelectQuery selectQuery = new SelectQuery(query);
                        selectQuery.AddParameter("startTime", startTime);
                        selectQuery.AddParameter("endTime", endTime);

                        #region Read Data


                        using (DbDataReader dataReader = agent.ExecuteReader(selectQuery))
                        {
                            // Counts the rows already consumed from this reader. This is the
                            // length every padded series of this data table should reach before
                            // the current row's value is appended.
                            int prevStartTimeCount = 0;

                            while (dataReader.Read())
                            {
                                if (!isTimeRangeInitialized)
                                {
                                    long startTimeTicks = DataAgent.GetDataReaderValue<long>(dataReader, 0);
                                    long endTimeTicks = DataAgent.GetDataReaderValue<long>(dataReader, 1);
                                    container.AddTimeRange(startTimeTicks, endTimeTicks);
                                }

                                // Ordinal of the first blob column. It is advanced by one per
                                // column in both branches so later columns stay aligned with their
                                // ordinals.
                                int valueIndex = 2;

                                foreach (KeyValuePair<string, List<short>> columnNameAndHarmonicSignalsToFetch in columnnToHarmonicMap)
                                {
                                    ParameterDataAndTimeRange<float> resultMeasurements = null;

                                    string colName = columnNameAndHarmonicSignalsToFetch.Key;
                                    TableNameAndColumnNameAndIndex tableWithMeter = new TableNameAndColumnNameAndIndex(tableNameToColumnAndIndexTable.Key, colName, tableNameToColumnAndIndexTable.Value.IndexTableName);
                                    List<float> harmSumValues = null;

                                    List<short> harmonicsToFetch = columnNameAndHarmonicSignalsToFetch.Value;
                                    int numOfHarmonicsToFetch = harmonicsToFetch.Count;
                                    // A list starting with -1 asks for every harmonic present in
                                    // the blob. Further entries in the same list are then handled
                                    // by the isHarmonicSum branch below.
                                    bool isHarmonicSum = (harmonicsToFetch[0] == -1);

                                    byte[] colValue = DataAgent.GetDataReaderValue<byte[]>(dataReader, valueIndex);

                                    // A NULL blob means this row has no value. An all-harmonic
                                    // request only records NaN in the filler list, and its series
                                    // are padded later. Each explicitly requested harmonic gets
                                    // NaN appended, so its series keeps one value per row.
                                    if (colValue == null)
                                    {
                                        if (isHarmonicSum)
                                        {
                                            if (!onMeterAndTableFromHarmParam.TryGetValue(tableWithMeter, out harmSumValues))
                                            {
                                                harmSumValues = new List<float>();
                                                onMeterAndTableFromHarmParam.Add(tableWithMeter, harmSumValues);
                                            }

                                            harmSumValues.Add(float.NaN);
                                        }
                                        else
                                        {
                                            for (int i = 0; i < numOfHarmonicsToFetch; i++)
                                            {
                                                MappingsWithHarmonics mappingsWithHarmonics = new MappingsWithHarmonics(harmonicsToFetch[i], tableWithMeter);

                                                if (!resultList.TryGetValue(mappingsWithHarmonics, out resultMeasurements))
                                                {
                                                    resultMeasurements = new ParameterDataAndTimeRange<float>(container.StartTimeList, container.EndTimeList);
                                                    resultList.Add(mappingsWithHarmonics, resultMeasurements);
                                                }

                                                resultMeasurements.HistoricalDataList.Add(float.NaN);
                                            }
                                        }

                                        valueIndex += 1;
                                    }
                                    else
                                    {
                                        if (isHarmonicSum)
                                        {
                                            if (!onMeterAndTableFromHarmParam.TryGetValue(tableWithMeter, out harmSumValues))
                                            {
                                                harmSumValues = new List<float>();
                                                onMeterAndTableFromHarmParam.Add(tableWithMeter, harmSumValues);
                                            }

                                            // With data present, the filler for this row is the
                                            // value given to a harmonic missing from the blob:
                                            // float.MaxValue for power-factor tables and 0 for the
                                            // rest.
                                            if (tableNameToColumnAndIndexTable.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME))
                                            {
                                                harmSumValues.Add(float.MaxValue);
                                            }
                                            else
                                            {
                                                harmSumValues.Add(0);
                                            }
                                        }

                                        // The blob is turned into floats and then expanded by
                                        // SparseFloatArray. Array position is the harmonic number
                                        // starting at 0, and the array length bounds which
                                        // harmonics this row holds.
                                        float[] floatValues = SparseFloatArray.DeCompressArray(SparseFloatArray.ByteArrayToFloatArray(colValue));
                                        int numOfHarmonicsFetched = (int)floatValues.Count();

                                        for (int i = 0; i < numOfHarmonicsToFetch; i++)
                                        {
                                            short harmonicToFetch = harmonicsToFetch[i];

                                            if (harmonicToFetch == -1)  //All harmonics starting from zero harmonic (ordering starts from zero)
                                            {
                                                for (int harmonicNum = 0; harmonicNum < numOfHarmonicsFetched; harmonicNum++)
                                                {
                                                    float value = floatValues[harmonicNum];

                                                    // A NaN harmonic appends nothing. The gap is filled
                                                    // from the filler list the next time this harmonic
                                                    // has a value, or by the final pass after all tables
                                                    // are read.
                                                    if (!float.IsNaN(value))
                                                    {
                                                        MappingsWithHarmonics mappingsWithHarmonics = new MappingsWithHarmonics((short)harmonicNum, tableWithMeter);

                                                        if (!resultList.TryGetValue(mappingsWithHarmonics, out resultMeasurements))
                                                        {
                                                            resultMeasurements = new ParameterDataAndTimeRange<float>(container.StartTimeList, container.EndTimeList);
                                                            resultList.Add(mappingsWithHarmonics, resultMeasurements);
                                                        }

                                                        // Pads the rows this harmonic missed with each row's
                                                        // filler. Example: harmonic 5 first has a value in
                                                        // row 3, so prevStartTimeCount is 3 and the series
                                                        // is empty. Fillers for rows 0, 1 and 2 are
                                                        // appended, then the value, giving four entries for
                                                        // four rows.
                                                        for (int prevIndex = resultMeasurements.HistoricalDataList.Count; prevIndex < prevStartTimeCount; prevIndex++)
                                                        {
                                                            float harmSumValue = harmSumValues[prevIndex];
                                                            resultMeasurements.HistoricalDataList.Add(harmSumValue);
                                                        }

                                                        resultMeasurements.HistoricalDataList.Add(value);

                                                    }
                                                }
                                            }
                                            else if (isHarmonicSum)
                                            {
                                                if (harmonicToFetch >= numOfHarmonicsFetched)
                                                {
                                                    MappingsWithHarmonics mappingsWithHarmonics = new MappingsWithHarmonics(harmonicToFetch, tableWithMeter);

                                                    if (!resultList.TryGetValue(mappingsWithHarmonics, out resultMeasurements))
                                                    {
                                                        resultMeasurements = new ParameterDataAndTimeRange<float>(container.StartTimeList, container.EndTimeList);
                                                        resultList.Add(mappingsWithHarmonics, resultMeasurements);
                                                    }

                                                    // Brings the series up to prevStartTimeCount entries
                                                    // so the next value lands at the current row's
                                                    // position. A count of zero or less adds nothing.
                                                    int missingValueCount = prevStartTimeCount - resultMeasurements.HistoricalDataList.Count;

                                                    for (int _i = 0; _i < missingValueCount; _i++)
                                                    {
                                                        resultMeasurements.HistoricalDataList.Add(float.NaN);
                                                    }

                                                    if (tableNameToColumnAndIndexTable.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME))
                                                    {
                                                        resultMeasurements.HistoricalDataList.Add(float.MaxValue);
                                                    }
                                                    else
                                                    {
                                                        resultMeasurements.HistoricalDataList.Add(0);
                                                    }
                                                }
                                                else if (float.IsNaN(floatValues[(int)harmonicToFetch]))
                                                {
                                                    MappingsWithHarmonics mappingsWithHarmonics = new MappingsWithHarmonics(harmonicToFetch, tableWithMeter);

                                                    if (!resultList.TryGetValue(mappingsWithHarmonics, out resultMeasurements))
                                                    {
                                                        resultMeasurements = new ParameterDataAndTimeRange<float>(container.StartTimeList, container.EndTimeList);
                                                        resultList.Add(mappingsWithHarmonics, resultMeasurements);
                                                    }
                                                    int missingValueCount = prevStartTimeCount - resultMeasurements.HistoricalDataList.Count;

                                                    for (int _i = 0; _i < missingValueCount; _i++)
                                                    {
                                                        resultMeasurements.HistoricalDataList.Add(float.NaN);
                                                    }

                                                    if (tableNameToColumnAndIndexTable.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME))
                                                    {
                                                        resultMeasurements.HistoricalDataList.Add(float.MaxValue);
                                                    }
                                                    else
                                                    {                                                    
                                                        resultMeasurements.HistoricalDataList.Add(0);
                                                    }

                                                }
                                            }
                                            else if (harmonicToFetch < numOfHarmonicsFetched)
                                            {
                                                MappingsWithHarmonics mappingsWithHarmonics = new MappingsWithHarmonics(harmonicToFetch, tableWithMeter);

                                                if (!resultList.TryGetValue(mappingsWithHarmonics, out resultMeasurements))
                                                {
                                                    resultMeasurements = new ParameterDataAndTimeRange<float>(container.StartTimeList, container.EndTimeList);
                                                    resultList.Add(mappingsWithHarmonics, resultMeasurements);
                                                }

                                                float harmonicValue = floatValues[(int)harmonicToFetch];

                                                if (float.IsNaN(harmonicValue))
                                                {
                                                    if (tableNameToColumnAndIndexTable.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME))
                                                    {
                                                        harmonicValue = float.MaxValue;
                                                    }
                                                    else
                                                    {
                                                        harmonicValue = 0;
                                                    }
                                                }

                                                resultMeasurements.HistoricalDataList.Add(harmonicValue);
                                            }
                                            else
                                            {
                                                MappingsWithHarmonics mappingsWithHarmonics = new MappingsWithHarmonics(harmonicToFetch, tableWithMeter);

                                                if (!resultList.TryGetValue(mappingsWithHarmonics, out resultMeasurements))
                                                {
                                                    resultMeasurements = new ParameterDataAndTimeRange<float>(container.StartTimeList, container.EndTimeList);
                                                    resultList.Add(mappingsWithHarmonics, resultMeasurements);
                                                }

                                                if (tableNameToColumnAndIndexTable.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME))
                                                {
                                                    resultMeasurements.HistoricalDataList.Add(float.MaxValue);
                                                }
                                                else
                                                {
                                                    resultMeasurements.HistoricalDataList.Add(0);
                                                }

                                            }
                                        }

                                        valueIndex += 1;
                                    }


                                }

                                // Counts this row so the next row's padding knows how many
                                // positions come before it.
                                prevStartTimeCount += 1;
                            }
                        }

                        #endregion
                    }
                }

                // The final pass extends each series whose table/column has a filler list up to
                // the number of time rows, using fillers by row index. Example: with 10 time rows,
                // a harmonic last seen in row 5 has 6 entries and gets fillers 6 through 9.
                foreach (KeyValuePair<MappingsWithHarmonics, ParameterDataAndTimeRange<float>> item in resultList)
                {
                    TableNameAndColumnNameAndIndex tableWithMeter = item.Key.ParamMapping;

                    List<float> harmSumValues;

                    if (onMeterAndTableFromHarmParam.TryGetValue(tableWithMeter, out harmSumValues))
                    {
                        ParameterDataAndTimeRange<float> harmSumMeasurements = item.Value;

                        int timeRangeSize = harmSumMeasurements.StartTimeList.Count;
                        int prevHarmSumSize = harmSumMeasurements.HistoricalDataList.Count;

                        for (int i = prevHarmSumSize; i < timeRangeSize; i++)
                        {
                            float harmonicValue = harmSumValues[i];
                            harmSumMeasurements.HistoricalDataList.Add(harmonicValue);
                        }
                    }
                }

                return resultList as Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>>;
            }
            else
            {
                // Non-float element types get an empty dictionary, and no query runs.
                return new Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>>();
            }
        }
        #endregion

        /// <summary>
        /// Returns true as soon as one MeasurementParameters row has FetchDataMethodFlag 4. Any
        /// exception while connecting or reading is caught and the method returns false, so a
        /// database failure looks the same as having no such row.
        /// </summary>
        public override bool IsServerNeedsToCalculateParameters()
        {
            SelectQuery selectQuery = new SelectQuery("SELECT Parameter FROM MeasurementParameters WHERE FetchDataMethodFlag = 4");

            using (SqlDataAgent agent = new SqlDataAgent(ConnectionString))
            {
                try
                {
                    agent.OpenConnection();

                    using (DbDataReader dataReader = agent.ExecuteReader(selectQuery))
                    {
                        if (dataReader.Read())
                        {
                            return true;
                        }
                    }
                }
                catch
                {

                }
            }

            return false;
        }

        /// <summary>
        /// Builds one T-SQL batch that deletes history between startTime and endTime. With
        /// isDeleteOverlapHistoricalData set, a row is removed if it overlaps the range at all;
        /// otherwise only rows lying wholly inside are removed. For range 100–200, a row 150–250 is
        /// deleted in overlap mode (100 &lt; 250 and 200 &gt; 150) but kept in the other mode (200
        /// &gt;= 250 fails). A row 120–180 is deleted in both.
        /// </summary>
        public override void RemoveHistoricalData(long startTime, long endTime, bool isDeleteOverlapHistoricalData)
        {
            // LoadHistoryCache fills _historicalCache, whose entries name each data table and its
            // index table.
            LoadHistoryCache();

            StringBuilder query = new StringBuilder();

            List<TableNameAndColumnNameAndIndex> pqdifSetList = _historicalCache.Values.ToList();
            // Groups data tables under their index table. The HashSet keeps a table that appears
            // in several cache entries, for example once per column, from being listed twice.
            Dictionary<string, HashSet<string>> indexTableToTableMap = new Dictionary<string, HashSet<string>>();
            foreach (TableNameAndColumnNameAndIndex _pqdifSet in pqdifSetList)
            {
                string tableName = _pqdifSet.TableNameAndColumnName.TableName;
                string indexTableName = _pqdifSet.HistoricalIndexTableName;
                HashSet<string> tableNames;
                if (!indexTableToTableMap.TryGetValue(indexTableName, out tableNames))
                {
                    tableNames = new HashSet<string>();
                    indexTableToTableMap.Add(indexTableName, tableNames);
                }

                tableNames.Add(tableName);
            }

            // Suffix for the table variables and parameters of each index table, so names such as
            // @TimeIDTable0 and @TimeIDTable1 stay unique within one batch.
            int hashForIndex = 0;
            Dictionary<string, long> queryParams = new Dictionary<string, long>();
            // The row counter is declared once for the whole batch and set back to 1 before each
            // LoopUntilFinishDelete fragment.
            query.Append("DECLARE @VAR_ROWS INT = 1; ");
            foreach (KeyValuePair<string, HashSet<string>> item in indexTableToTableMap)
            {
                string indexTable = item.Key;

                string timeIDTableName = "@TimeIDTable" + hashForIndex.ToString();
                string timeIDTableNameTmp = "@TimeIDTableTmp" + hashForIndex.ToString();


                // The first table variable holds the matching ids; the Tmp one is a working table
                // handed to the data-table deletes.
                query.Append("DECLARE " + timeIDTableName + " TABLE (TimeID int); ");
                query.Append("DECLARE " + timeIDTableNameTmp + " TABLE (TimeID int); ");



                //Collecting index table ids.
                if (isDeleteOverlapHistoricalData)
                {
                    query.Append("INSERT INTO " + timeIDTableName + "(TimeID) (SELECT TimeID FROM " + indexTable +
                                 " WHERE " + "@startTime" + hashForIndex.ToString() + " < EndTime AND " + "@endTime" + hashForIndex.ToString() + " > StartTime); ");
                }
                else
                {
                    query.Append("INSERT INTO " + timeIDTableName + "(TimeID) (SELECT TimeID FROM " + indexTable +
                                 " WHERE " + "@startTime" + hashForIndex.ToString() + " <= StartTime AND " + "@endTime" + hashForIndex.ToString() + " >= EndTime); ");
                }

                // Each index table gets its own pair of parameters with the same start and end
                // values, matching the numbered names in its WHERE clause.
                queryParams.Add("startTime" + hashForIndex, startTime);
                queryParams.Add("endTime" + hashForIndex, endTime);

                HashSet<string> tableNames = item.Value;
                foreach (string tableName in tableNames)
                {
                    // The ids are copied into the working table before each data table's delete
                    // loop. The original list is handed only to the index-table delete, which runs
                    // after every data table of this index table.
                    query.Append("INSERT INTO " + timeIDTableNameTmp + " SELECT TimeID FROM " + timeIDTableName + ";");

                    //Removing table rows.
                    query.Append(" SET @VAR_ROWS = 1; ");

                    query.Append(LoopUntilFinishDelete(tableName, timeIDTableNameTmp, MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK));
                }

                //Removing index table rows.
                query.Append(" SET @VAR_ROWS = 1; ");

                // Index rows are deleted last, after the data rows that refer to their TimeIDs.
                query.Append(LoopUntilFinishDelete(indexTable, timeIDTableName, MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK));

                hashForIndex++;
            }

            // Every collected start/end pair is bound by name to the script before the single
            // execution.
            ScriptQuery scriptQuery = new ScriptQuery(query.ToString());

            foreach (KeyValuePair<string, long> item in queryParams)
            {
                scriptQuery.AddParameter(item.Key, item.Value);
            }

            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQueryWithoutTransaction(scriptQuery);
            }
        }

        /// <summary>
        /// For each interval, deletes all rows up to a TimeID derived from
        /// maxTimeIDToDeleteFromBaseTable. It then deletes irregular-interval rows up to a matching
        /// end time. The delete scripts are collected and run together at the end.
        /// </summary>
        public override void RemoveHistoricalData(long maxTimeIDToDeleteFromBaseTable)
        {
            const string maxTimeIDParamName = "maxTimeID";

            LoadHistoryCache();

            string indexTable;

            // The value -1 means no end time has been read; in that case the irregular-interval
            // step is skipped.
            long maxEndTimeAtMinutsIndexTable = -1;


            List<TableNameAndColumnNameAndIndex> pqdifSetList = _historicalCache.Values.ToList();
            Dictionary<string, HashSet<string>> indexTableToTableMap = new Dictionary<string, HashSet<string>>();

            foreach (TableNameAndColumnNameAndIndex _pqdifSet in pqdifSetList)
            {
                string tableName = _pqdifSet.TableNameAndColumnName.TableName;
                string indexTableName = _pqdifSet.HistoricalIndexTableName;

                HashSet<string> tableNames;

                if (!indexTableToTableMap.TryGetValue(indexTableName, out tableNames))
                {
                    tableNames = new HashSet<string>();
                    indexTableToTableMap.Add(indexTableName, tableNames);
                }

                tableNames.Add(tableName);
            }

            StringBuilder query = new StringBuilder();

            ScriptQuery scriptQuery;

            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();


            HashSet<string> indexTableNameToDeleteSet = null;

            // Works on a copy of _indexMappingCache. Keys are interval names, or "ISX" followed by
            // a number of seconds; values are index numbers that GetIndexTableName turns into
            // table names.
            Dictionary<string, int> indexMapping = new Dictionary<string, int>(_indexMappingCache);

            // The presence of an "ISN" key enables the end-time lookup used for the irregular
            // table.
            bool isThereAdvancedIndexIntervals = indexMapping.Keys.Contains("ISN");
            foreach (KeyValuePair<string, int> item in indexMapping)
            {
                string keyString = item.Key;

                int indexValue = item.Value;

                indexTable = GetIndexTableName(indexValue);

                // Intervals whose index table has no data tables in the cache are skipped.
                if (indexTableToTableMap.TryGetValue(indexTable, out indexTableNameToDeleteSet))
                {
                    SyncInterval prmSync = null;
                    // Keys not starting with "ISX" must parse as an IntervalSynchronized name, or
                    // prmSync stays null and the key is ignored. "ISX" keys carry the seconds
                    // after the three-character prefix, parsed with float.Parse.
                    if (!keyString.StartsWith("ISX"))
                    {
                        IntervalSynchronized syncInterval;

                        if (Enum.TryParse(keyString, out syncInterval))
                        {
                            prmSync = new SyncInterval(syncInterval);
                        }
                    }
                    else
                    {
                        prmSync = new SyncInterval(float.Parse(keyString.Remove(0, 3)));
                    }

                    if (prmSync != null)
                    {
                        // SyncIrregular is left out here; it is handled after the loop by end time
                        // instead of by division.
                        if (!keyString.Equals(IntervalSynchronized.SyncIrregular.ToString()))
                        {
                            // Scales the base TimeID by 60 / interval seconds. Example: maxTimeID
                            // 1440 with a 900 s interval gives 1440 / 15 = 96, and with a 3 s
                            // interval gives 1440 / 0.05 = 28800. The cast truncates any fraction.
                            long time = (long)(maxTimeIDToDeleteFromBaseTable / (prmSync.TimeIntervalInSec / 60.0));

                            // While an "ISN" key exists, each interval tries MAX(EndTime) of its
                            // index table up to its own scaled TimeID until one returns a value;
                            // later intervals skip it. The lookup uses its own connection because
                            // the delete scripts are only collected here.
                            if (isThereAdvancedIndexIntervals && maxEndTimeAtMinutsIndexTable == -1)
                            {
                                scriptQuery = new ScriptQuery("SELECT MAX(EndTime) FROM " + indexTable + " WHERE TimeID <= @maxTimeID;");
                                scriptQuery.AddParameter(maxTimeIDParamName, time);

                                using (SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString))
                                {
                                    sqlDataAgent.OpenConnection();

                                    using (DbDataReader reader = sqlDataAgent.ExecuteReader(scriptQuery))
                                    {
                                        if (reader.Read() && !reader.IsDBNull(0))
                                        {
                                            // MAX returns NULL when no rows matched, which leaves
                                            // the value at -1.
                                            maxEndTimeAtMinutsIndexTable = reader.GetInt64(0);
                                        }
                                    }
                                }
                            }

                            // The builder is reused for each interval, and each interval gets its
                            // own ScriptQuery with its own @maxTimeID value.
                            query.Clear();

                            foreach (string tableName in indexTableNameToDeleteSet)
                            {
                                query.Append("DELETE FROM " + tableName + " WHERE TimeID <= @maxTimeID;");
                            }

                            query.Append("DELETE FROM " + indexTable + " WHERE TimeID <= @maxTimeID;");

                            scriptQuery = new ScriptQuery(query.ToString());
                            scriptQuery.AddParameter(maxTimeIDParamName, time);

                            scriptQueryList.Add(scriptQuery);
                        }
                    }
                }
            }

            // When an end time was found, irregular data and index rows are deleted up to the
            // largest TimeID whose EndTime is at or before that time. Example: if the found end
            // time is T, the cut-off is the largest TimeID of a row ending at or before T.
            if (maxEndTimeAtMinutsIndexTable != -1)
            {
                if (indexMapping.TryGetValue(IntervalSynchronized.SyncIrregular.ToString(), out int _1MinIndexValue))
                {
                    string _1MinIndexTable = GetIndexTableName(_1MinIndexValue);
                    if (indexTableToTableMap.TryGetValue(_1MinIndexTable, out indexTableNameToDeleteSet))
                    {
                        long maxTimeIDOf1MinData = -1;

                        scriptQuery = new ScriptQuery("SELECT MAX(TimeID) FROM " + _1MinIndexTable + " WHERE EndTime <= @maxEndTime;");
                        scriptQuery.AddParameter("maxEndTime", maxEndTimeAtMinutsIndexTable);

                        using (SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString))
                        {
                            sqlDataAgent.OpenConnection();

                            using (DbDataReader reader = sqlDataAgent.ExecuteReader(scriptQuery))
                            {
                                if (reader.Read() && !reader.IsDBNull(0))
                                {
                                    maxTimeIDOf1MinData = Convert.ToInt64(reader[0]);
                                }
                            }
                        }

                        // If no irregular row ends by that time, no script is added.
                        if (maxTimeIDOf1MinData != -1)
                        {
                            query.Clear();

                            foreach (string tableName in indexTableNameToDeleteSet)
                            {
                                query.Append("DELETE FROM " + tableName + " WHERE TimeID <= @maxTimeID;");
                            }

                            query.Append("DELETE FROM " + _1MinIndexTable + " WHERE TimeID <= @maxTimeID;");

                            scriptQuery = new ScriptQuery(query.ToString());
                            scriptQuery.AddParameter(maxTimeIDParamName, maxTimeIDOf1MinData);

                            scriptQueryList.Add(scriptQuery);
                        }
                    }
                }
            }

            // All collected scripts are passed to ExecuteNonQuery in one call.
            using (SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.ExecuteNonQuery(scriptQueryList);
            }
        }

        /// <summary>
        /// Fills DurationInSec of every item with how many seconds of the requested range its data
        /// table covers. All tables are read on one connection inside a ReadCommitted transaction.
        /// Rows are selected by overlap with the range and clipped to it.
        /// </summary>
        protected override void GetHistoricalParametersDuration(ref Dictionary<IndexTableAndSync, List<DurationOfSelectedPrmInDataTable>> indexTableToListOfStatisticInDataTables, long reqStartTimeTicks, long reqEndTimeTicks)
        {
            using (SqlDataAgent agent = new SqlDataAgent(ConnectionString))
            {
                agent.OpenConnection();
                agent.BeginTransaction(IsolationLevel.ReadCommitted);

                foreach (KeyValuePair<IndexTableAndSync, List<DurationOfSelectedPrmInDataTable>> item in indexTableToListOfStatisticInDataTables)
                {
                    string indexTableName = item.Key.IndexTableName;
                    SyncInterval prmSync = item.Key.PrmSync;

                    foreach (DurationOfSelectedPrmInDataTable dataway in item.Value)
                    {
                        string tableName = dataway.TableName;

                        // The inner join counts only index rows that have a data row in this
                        // table, unlike the outer join in the harmonic reader.
                        SelectQuery selectQuery = new SelectQuery("SELECT StartTime, EndTime FROM " + indexTableName + " INNER JOIN " + tableName +
                                                 " ON (" + indexTableName + ".TimeID = " + tableName + ".TimeID) " +
                                                 "WHERE " + indexTableName + ".StartTime < @endTime AND " + indexTableName + ".EndTime > @startTime;");

                        selectQuery.AddParameter("startTime", reqStartTimeTicks);
                        selectQuery.AddParameter("endTime", reqEndTimeTicks);


                        long startTimeTicksFromDB;
                        long endTimeTicksFromDB;


                        using (DbDataReader reader = agent.ExecuteReader(selectQuery))
                        {

                            // For regular intervals, a row fully inside counts as one whole
                            // interval, and only rows crossing a range edge add their clipped
                            // ticks. Example: with a 600 s interval, five rows inside plus one row
                            // starting before reqStartTimeTicks gives 5 × 600 s plus the seconds
                            // from reqStartTimeTicks to that row's end.
                            if (prmSync.SyncIntervalEnum != IntervalSynchronized.SyncIrregular)
                            {
                                int validRecordsCount = 0;
                                long durationInTicksAtRecordsWhichNotFitTimeRange = 0;
                                while (reader.Read())
                                {
                                    startTimeTicksFromDB = reader.GetInt64(0);
                                    endTimeTicksFromDB = reader.GetInt64(1);

                                    if (startTimeTicksFromDB < reqStartTimeTicks || reqEndTimeTicks < endTimeTicksFromDB)
                                    {
                                        if (startTimeTicksFromDB < reqStartTimeTicks && reqEndTimeTicks < endTimeTicksFromDB)
                                        {//the begining and the end are not in the time range
                                            // A single row spanning both edges covers the whole
                                            // request, so the partial sum is set to the request
                                            // length rather than added to.
                                            durationInTicksAtRecordsWhichNotFitTimeRange = reqEndTimeTicks - reqStartTimeTicks;
                                        }
                                        else if (startTimeTicksFromDB < reqStartTimeTicks)
                                        {
                                            durationInTicksAtRecordsWhichNotFitTimeRange += endTimeTicksFromDB - reqStartTimeTicks;
                                        }
                                        else if (reqEndTimeTicks < endTimeTicksFromDB)
                                        {
                                            durationInTicksAtRecordsWhichNotFitTimeRange += reqEndTimeTicks - startTimeTicksFromDB;
                                        }
                                    }
                                    else
                                    {
                                        validRecordsCount++;
                                    }
                                }
                                dataway.DurationInSec = validRecordsCount * (prmSync.TimeIntervalInSec) + PQZTimeSpan.FromPQZTicks(durationInTicksAtRecordsWhichNotFitTimeRange).TotalSeconds;
                            }
                            else
                            {
                                // Irregular rows have no fixed length, so each row adds its own
                                // EndTime − StartTime, clipped at the range edges in the same way.
                                long durationInTicks = 0;
                                while (reader.Read())
                                {
                                    startTimeTicksFromDB = reader.GetInt64(0);
                                    endTimeTicksFromDB = reader.GetInt64(1);

                                    if (startTimeTicksFromDB < reqStartTimeTicks || reqEndTimeTicks < endTimeTicksFromDB)
                                    {
                                        if (startTimeTicksFromDB < reqStartTimeTicks && reqEndTimeTicks < endTimeTicksFromDB)
                                        {//the begining and the end are not in the time range
                                            durationInTicks = reqEndTimeTicks - reqStartTimeTicks;
                                        }
                                        else if (startTimeTicksFromDB < reqStartTimeTicks)
                                        {
                                            durationInTicks += endTimeTicksFromDB - reqStartTimeTicks;
                                        }
                                        else if (reqEndTimeTicks < endTimeTicksFromDB)
                                        {
                                            durationInTicks += reqEndTimeTicks - startTimeTicksFromDB;
                                        }
                                    }
                                    else
                                    {
                                        durationInTicks += endTimeTicksFromDB - startTimeTicksFromDB;
                                    }
                                }

                                // PQZTimeSpan.FromPQZTicks turns the tick total into seconds.
                                dataway.DurationInSec = PQZTimeSpan.FromPQZTicks(durationInTicks).TotalSeconds;
                            }
                        }
                    }
                }

                // The transaction wraps only reads; committing ends it.
                agent.CommitTransaction();
            }
        }

        /// <summary>
        /// Returns the earliest StartTime stored for the interval whose TimeInSeconds equals the
        /// argument. It returns PQZDateTime.MinValue if no mapping row exists or the index table is
        /// empty. When several mapping rows match, the last one read is used.
        /// </summary>
        public override PQZDateTime GetHistoricalDataIntervalStartTime(double TimeIntervalInSec)
        {
            PQZDateTime startDateTime = PQZDateTime.MinValue;

            ScriptQuery query = new ScriptQuery("SELECT Index_ID FROM IndexMappingTable WHERE TimeInSeconds = @intervalInSec;");
            query.AddParameter("intervalInSec", TimeIntervalInSec);

            using (SqlDataAgent agent = new SqlDataAgent(ConnectionString))
            {
                agent.OpenConnection();

                int indexValue = -1;

                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        indexValue = reader.GetInt32(0);
                    }
                }

                // The value -1 means no mapping row matched, so no index table is queried.
                if (indexValue != -1)
                {
                    string indexTableName = GetIndexTableName(indexValue);

                    query = new ScriptQuery("SELECT MIN(StartTime) FROM " + indexTableName);

                    using (DbDataReader reader = agent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            // MIN over an empty table returns a single NULL row, which leaves the
                            // default value.
                            if (!DBNull.Value.Equals(reader[0]))
                            {
                                long ticks = reader.GetInt64(0);
                                startDateTime = new PQZDateTime(ticks);
                            }
                        }
                    }
                }
            }

            return startDateTime;
        }

        /// <summary>
        /// Mirrors the start-time lookup: returns the latest EndTime for the interval, or
        /// PQZDateTime.MaxValue when there is no mapping row or no index rows.
        /// </summary>
        public override PQZDateTime GetHistoricalDataIntervalEndTime(double TimeIntervalInSec)
        {
            PQZDateTime endDateTime = PQZDateTime.MaxValue;
            ScriptQuery query = new ScriptQuery("SELECT Index_ID FROM IndexMappingTable WHERE TimeInSeconds = @intervalInSec;");
            query.AddParameter("intervalInSec", TimeIntervalInSec);

            using (SqlDataAgent agent = new SqlDataAgent(ConnectionString))
            {
                agent.OpenConnection();

                int indexValue = -1;

                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        indexValue = reader.GetInt32(0);
                    }
                }

                if (indexValue != -1)
                {
                    string indexTableName = GetIndexTableName(indexValue);

                    query = new ScriptQuery("SELECT MAX(EndTime) FROM " + indexTableName);

                    using (DbDataReader reader = agent.ExecuteReader(query))
                    {
                        while (reader.Read())
                        {
                            if (!DBNull.Value.Equals(reader[0]))
                            {
                                long ticks = reader.GetInt64(0);
                                endDateTime = new PQZDateTime(ticks);
                            }
                        }
                    }
                }
            }

            return endDateTime;
        }


    }
}
