/*
 * Keeps a SQLite queue of time ranges awaiting recalculation (the HistoricalCalc table), keyed by
 * resolution and recalculation group, and reads stored history to build aggregated values for
 * given ranges. InsertNewRecordForCalculation adds ranges and optional group settings, and the
 * retrieval methods report the earliest range, counts, group numbers and covered duration.
 * FindIndexTablesAndPrepareMapping, through GetIndexNameToDataTableDictionary, produces the
 * index-table-to-data-table mapping and index table names that RecalcGivenParameters takes as
 * input, so it runs first. Several methods raise _connectionCounter before opening a connection
 * and lower it afterwards, and GetNumberOfRecordInHistoryCalc also updates _connectionStatus.
 */
using FENROBEX.Compression;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        #region HistoricalCalc table queries

        /// <summary>
        /// Insert the information about the data that needs to be recalculated (HistoricalCalc table) and historical resolution parameters (HistoricalRecalcPrms)
        /// </summary>
        /// <param name="recalcGroupNum">Number of the group in which the recalculation is performed</param>
        /// <param name="groupConf">Group configuration parameters from MeasurementParamGrouping class (json string)</param>
        /// <param name="calcType">Type of calc </param>
        /// <returns>Returns the number of records of the resolution and recalculation group.</returns>
        public override int InsertNewRecordForCalculation(int resolution, List<long> startTimeList, List<long> endTimeList, byte recalcGroupNum, string groupConf = null, CalcEnum calcType = CalcEnum.NeedToCalc)
        {
            // Only the start list's count is checked; the end list is bound next to it as a second
            // multi-value parameter.
            int listCount = startTimeList.Count;
            ScriptQuery insertValuesScriptQuery;
            StringBuilder queryBuilder = new StringBuilder();
            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();

            // With empty range lists nothing is updated or inserted, but the optional
            // configuration insert and the count below still run.
            if (0 < listCount)
            {
                // The Status column (calc type) is set in two steps. First all data is reset to NotCalc flag (1) and then is switched back to unfinished calc (NeedToCalc) or calculated (CalcInProgress) flag
                queryBuilder.Append("UPDATE ").Append(HISTORICAL_CALC).Append(" SET Status = ").Append(1).Append(" WHERE StartTime = @startTime AND EndTime = @endTime AND Resolution = @resolution AND RecalcGroup = @recalcGroupNum; ");

                // if there is a multithreaded process and one is deleting and the other is adding the data, then don't add duplicated values
                queryBuilder.Append("INSERT OR IGNORE INTO ").Append(HISTORICAL_CALC).Append(" (StartTime, EndTime, Status, Resolution, RecalcGroup) VALUES (@startTime, @endTime, @calcType, @resolution, @recalcGroupNum);");

                // Both statements share one ScriptQuery, so the UPDATE and the INSERT run for each
                // start/end pair bound below.
                insertValuesScriptQuery = new ScriptQuery(queryBuilder.ToString());
                insertValuesScriptQuery.AddMultiValueParameter("@startTime", DBDataType.Long, 0, startTimeList);
                insertValuesScriptQuery.AddMultiValueParameter("@endTime", DBDataType.Long, 0, endTimeList);
                insertValuesScriptQuery.AddParameter("resolution", resolution);
                insertValuesScriptQuery.AddParameter("recalcGroupNum", recalcGroupNum);
                // The enum is stored in the Status column as its integer value.
                insertValuesScriptQuery.AddParameter("calcType", (int)calcType);
                scriptQueryList.Add(insertValuesScriptQuery);
            }
            // OR IGNORE leaves an existing row in place when the insert would break a table
            // constraint, so a configuration already stored for this key is kept.
            if (false == string.IsNullOrEmpty(groupConf))
            {
                // if there is a multithreaded process and one is deleting and the other is adding the data, then don't add duplicated values 
                insertValuesScriptQuery = new ScriptQuery("INSERT OR IGNORE INTO HistoricalRecalcPrms (Resolution, RecalcGroup, GroupConfiguration) VALUES (@resolution, @recalcGroupNum, @groupConf);");
                insertValuesScriptQuery.AddParameter("resolution", resolution);
                insertValuesScriptQuery.AddParameter("recalcGroupNum", recalcGroupNum);
                insertValuesScriptQuery.AddParameter("groupConf", groupConf);
                scriptQueryList.Add(insertValuesScriptQuery);
            }

            // This count is added last so it runs after the inserts in the same transaction. It
            // counts every queued row for the resolution and group, not only the rows added by
            // this call.
            ScriptQuery getNumOfRecordsScriptQuery = new ScriptQuery("SELECT COUNT(*) FROM HistoricalCalc WHERE Resolution = @resolution AND RecalcGroup = @recalcGroupNum;");
            getNumOfRecordsScriptQuery.AddParameter("resolution", resolution);
            getNumOfRecordsScriptQuery.AddParameter("recalcGroupNum", recalcGroupNum);
            scriptQueryList.Add(getNumOfRecordsScriptQuery);

            // Stays 0 if the reader yields no row.
            int unfinishedCalcCounter = 0;

            _connectionCounter++;
            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                agent.BeginTransaction();
                // Of the batched statements only the COUNT returns a row, so after the loop the
                // counter holds that count.
                using (DbDataReader dr = agent.ExecuteReader(scriptQueryList))
                {
                    while (dr.Read())
                    {
                        unfinishedCalcCounter = dr.GetInt32(0);
                    }
                }
                // Commits after the reader has been disposed, so the update, inserts and count are
                // applied together.
                agent.CommitTransaction();
            }
            _connectionCounter--;

            // The resolution and the total from the count query are passed on before the same
            // total is returned.
            UpdateRcordsForCalculation(resolution, unfinishedCalcCounter);

            return unfinishedCalcCounter;
        }

        #endregion

        #region Other tables queries

        /// <summary>
        /// Find table indexes relevant for measuring parameters
        /// </summary>
        /// <param name="paramsToCalcDictionary">Dictionary with parameter and proper data table</param>
        /// <param name="lowerIntervalStr">The lowest time interval stored in IndexMappingTable</param>
        /// <param name="indexTableToHistoricalDataTable">Returns dictionary where key is name of the index table and value is list of historical data tables where parameters are stored</param>
        /// <param name="tableIndexNameList">Returns the names of time index tables where calculated values are stored (sources and destinationns)</param>
        public override void FindIndexTablesAndPrepareMapping(Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramsToCalcDictionary, string lowerIntervalStr, out Dictionary<string, Dictionary<string, HistoryDataColumns>> indexTableToHistoricalDataTable, out List<string> tableIndexNameList)
        {
            // Groups the parameters first by index table name and then by data table name; this
            // mapping is returned unchanged through the first out parameter.
            indexTableToHistoricalDataTable = GetIndexNameToDataTableDictionary(paramsToCalcDictionary);

            // lowerIntervalStr is pasted into the IN list as is, so it must be a comma-separated
            // list of values comparable with TimeInSeconds. Each matching Index_ID becomes one
            // name in tableIndexNameList.
            string query = "SELECT Index_ID FROM IndexMappingTable WHERE TimeInSeconds IN (" + lowerIntervalStr + ")";
            tableIndexNameList = new List<string>();

            SelectQuery selectQuery = new SelectQuery(query);

            _connectionCounter++;
            // Opens its own agent here instead of using GetDataAgent, and releases it in the
            // finally block.
            SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                int tableID = 0;
                string tableIndexName;

                using (DbDataReader dr = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dr.Read())
                    {
                        tableID = dr.GetInt32(0);
                        // Each numeric Index_ID is turned into a table name, and the names are
                        // added in reader order.
                        tableIndexName = GetIndexTableName(tableID);
                        tableIndexNameList.Add(tableIndexName);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Closing, disposing and the counter decrement run whether or not the query threw.
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
        }

        /// <summary>
        /// For each index table name, this collects the requested time ranges that overlap the
        /// table's rows and reads one aggregated value per parameter per range from that table's
        /// data tables. The four out lists gain one entry per index table that yields parameters,
        /// so their positions line up. The method returns true when no index table produced a value
        /// list and false otherwise.
        /// </summary>
        public override bool RecalcGivenParameters(int historyResolution, TimeRangeContainer timeRangeContainer, string intervalStr, List<string> tableIndexNameList, Dictionary<string, Dictionary<string, HistoryDataColumns>> indexTableToHistoricalDataTable, 
            out List<List<MeasurementParameterBase>> paramListOfLists, out List<List<long>> startTimeListOfLists, out List<List<long>> endTimeListOfLists, out List<List<List<float>>> paramsValueMetricsList)
        {
            // Set to false once any index table yields at least one value list; this becomes the
            // return value.
            bool notOptimal = true;

            paramListOfLists = new List<List<MeasurementParameterBase>>();
            startTimeListOfLists = new List<List<long>>();
            endTimeListOfLists = new List<List<long>>();
            paramsValueMetricsList = new List<List<List<float>>>();

            _connectionCounter++;

            // Open connection to data base.
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                // Define all template of queries.
                List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();

                // rebuild table 1.
                StringBuilder queryBuilder = new StringBuilder();
                // The range table is dropped and rebuilt so leftover rows from an earlier run
                // cannot join into this one.
                ScriptQuery scriptQueryDeclareTable1 = new ScriptQuery("DROP TABLE IF EXISTS TimeRangeTableTEMP;" +
                    "CREATE TABLE TimeRangeTableTEMP(StartTime bigint, EndTime bigint); ");
                scriptQueryList.Add(scriptQueryDeclareTable1);

                queryBuilder.Append("INSERT INTO TimeRangeTableTEMP (StartTime, EndTime) VALUES (@startTime, @endTime);");

                // Add all dates to table 1.
                List<long> startTimeList = timeRangeContainer.StartTimeList;
                List<long> endTimeList = timeRangeContainer.EndTimeList;
                // One row is inserted for each start/end pair of the container.
                scriptQueryDeclareTable1 = new ScriptQuery(queryBuilder.ToString());
                scriptQueryDeclareTable1.AddMultiValueParameter("startTime", DBDataType.Long, 0, startTimeList);
                scriptQueryDeclareTable1.AddMultiValueParameter("endTime", DBDataType.Long, 0, endTimeList);
                scriptQueryList.Add(scriptQueryDeclareTable1);

                // Runs the create and the insert together, before any index table is read.
                dataAgent.ExecuteNonQuery(scriptQueryList);

                // Iterate all relevant index tables. need to calc each index table by itself
                foreach (string tableIndexName in tableIndexNameList)
                {
                    // Start and end times are filled once per index table and shared by every data
                    // table under it.
                    List<long> startTimeListTemp = new List<long>();
                    List<long> endTimeListTemp = new List<long>();

                    List<MeasurementParameterBase> paramList = new List<MeasurementParameterBase>();
                    List<List<float>> paramsValueMetrics = new List<List<float>>();

                    bool firstIteration = true;
                    // Set when any data table of this index table takes the harmonic path, so the
                    // value lists are padded with NaN afterwards.
                    bool existsArrays = false;


                    // Create replacement index table in Sqlite
                    List<ScriptQuery> scriptQueryListTemp = new List<ScriptQuery>();
                    // TEMP pairs each index row's TimeID with every requested range it overlaps.
                    // Both comparisons are strict, so for the range 100 to 200 an index row 150 to
                    // 250 matches, but 200 to 300 does not, because 200 < 200 is false.
                    ScriptQuery scriptQueryDeclareTableTemp = new ScriptQuery("DROP TABLE IF EXISTS TEMP;" +
                        "CREATE TABLE TEMP (IndexID int, StartTime bigint, EndTime bigint);");
                    scriptQueryListTemp.Add(scriptQueryDeclareTableTemp);
                    scriptQueryDeclareTableTemp = new ScriptQuery("INSERT INTO TEMP (IndexID, StartTime, EndTime) " +
                    "SELECT TimeID, TimeRangeTableTEMP.StartTime, TimeRangeTableTEMP.EndTime FROM " + tableIndexName +
                    " INNER JOIN TimeRangeTableTEMP " +
                    "ON " + tableIndexName + ".StartTime < TimeRangeTableTEMP.EndTime AND TimeRangeTableTEMP.StartTime < " + tableIndexName + ".EndTime;"
                    );
                    scriptQueryListTemp.Add(scriptQueryDeclareTableTemp);

                    dataAgent.ExecuteNonQuery(scriptQueryListTemp);
                  
                    Dictionary<string, HistoryDataColumns> historicalDataTableToColumns;
                    // A name in tableIndexNameList with no entry here has no data tables to read.
                    // The foreach needs a non-null dictionary.
                    if (false == indexTableToHistoricalDataTable.TryGetValue(tableIndexName, out historicalDataTableToColumns))
                    {
                        historicalDataTableToColumns = new Dictionary<string, HistoryDataColumns>();
                    }
                    // Each data table under this index table is queried against the same TEMP
                    // rows.
                    foreach (KeyValuePair<string, HistoryDataColumns> tableToColumn in historicalDataTableToColumns)
                    {
                        HistoryDataColumns historyDataColumns = tableToColumn.Value;
                        // The reader column for parameter i is read at position i, so the column
                        // expressions must be in the same order as this list; StartTime and
                        // EndTime follow at Count and Count + 1.
                        List<MeasurementParameterBase> paramListInner = historyDataColumns.GetParams();
                        if (!historyDataColumns.IsHarmonic)
                        {
                            // The column string is joined directly before "StartTime", so a
                            // non-empty one has to end with a separator.
                            string columnString = tableToColumn.Value.GetColumnString();
                            if (string.IsNullOrEmpty(columnString))
                            {
                                continue;
                            }

                            // The LEFT OUTER JOIN keeps every TEMP row, and grouping by the range
                            // bounds gives one row per requested range that had an overlapping
                            // index row. Each data table therefore returns the same ranges in the
                            // same order, which is why only the first one records the bounds.
                            SelectQuery selectQuery = new SelectQuery("SELECT " + columnString + "StartTime,EndTime " +
                                "FROM TEMP " +
                                "LEFT OUTER JOIN " + tableToColumn.Key +
                                " ON IndexID = " + tableToColumn.Key + ".TimeID" +
                                " GROUP BY StartTime, EndTime ORDER BY StartTime;");

                            using (DbDataReader dr = dataAgent.ExecuteReader(selectQuery))
                            {

                                // Tracks which parameters already have a value list for this data
                                // table. A new parameter is appended to paramList and
                                // paramsValueMetrics together, so index k in both refers to the
                                // same parameter.
                                Dictionary<MeasurementParameterBase, List<float>> paramsToValues = new Dictionary<MeasurementParameterBase, List<float>>();
                                List<float> valueList;
                                while (dr.Read())
                                {
                                    if (firstIteration)
                                    {
                                        Int64 startTime = dr.GetInt64(paramListInner.Count);
                                        Int64 endTime = dr.GetInt64(paramListInner.Count + 1);
                                        startTimeListTemp.Add(startTime);
                                        endTimeListTemp.Add(endTime);
                                    }
                                    for (int i = 0; i < paramListInner.Count; i++)
                                    {
                                        if (false == paramsToValues.TryGetValue(paramListInner[i], out valueList))
                                        {
                                            paramList.Add(paramListInner[i]);
                                            valueList = new List<float>();
                                            paramsValueMetrics.Add(valueList);
                                            paramsToValues.Add(paramListInner[i], valueList);
                                        }
                                        float value;
                                        // NULL comes from a range with no joined data row, or from
                                        // an aggregate whose divisor was zero through NULLIF; it
                                        // is stored as NaN so the lists stay one value per range.
                                        if (false == DBNull.Value.Equals(dr[i]))
                                        {
                                            //if the value is too big, max will remain int in sql, avg will convert to float
                                            if (paramListInner[i].Quantity == QuantityEnum.QAVG)
                                            {
                                                value = (float)dr.GetDouble(i);
                                            }
                                            else
                                            {
                                                // MAX and MIN results are read with GetFloat, while
                                                // averages, which the SQL produces as a real through
                                                // the *1.0, are read as double and narrowed.
                                                value = dr.GetFloat(i);
                                            }
                                        }
                                        else//value doesnot exist
                                        {
                                            value = float.NaN;
                                        }
                                        valueList.Add(value);
                                    }
                                }
                            }
                        }
                        else //harmonic
                        {

                            // Counts the distinct start times reached so far; it is passed to
                            // AddDataOfRowsOfSameTime at every flush.
                            int counter = 0;
                            existsArrays = true;
                            Dictionary<MeasurementParameterBase, Dictionary<int, List<float>>>
                                paramIndexToHarmonicValues = new Dictionary<MeasurementParameterBase, Dictionary<int, List<float>>>();

                            //max : get all first
                            SelectQuery selectQuery = new SelectQuery("SELECT " + tableToColumn.Value.GetColumnString() + "StartTime,EndTime " +
                                "FROM TEMP " +
                                "LEFT OUTER JOIN " + tableToColumn.Key +
                                " ON IndexID = " + tableToColumn.Key + ".TimeID ORDER BY StartTime;");

                            // -1 ensures the first row is treated as a new start time.
                            long prevStartTime = -1;
                            Dictionary<MeasurementParameterBase, List<float>> paramsToValuesByStartTime = new Dictionary<MeasurementParameterBase, List<float>>();

                            using (DbDataReader dbDataReader = dataAgent.ExecuteReader(selectQuery))
                            {
                                long curTimeTicks = -1;
                                while (dbDataReader.Read())
                                {
                                    curTimeTicks = dbDataReader.GetInt64(paramListInner.Count);
                                    for (int i = 0; i < paramListInner.Count; i++)
                                    {
                                        // Checked for every parameter, but prevStartTime is
                                        // updated on the first pass, so a flush happens at most
                                        // once per new start time, for i equal to 0.
                                        if (curTimeTicks != prevStartTime)
                                        {
                                            if (firstIteration)
                                            {
                                                Int64 endTime = dbDataReader.GetInt64(paramListInner.Count + 1);
                                                startTimeListTemp.Add(curTimeTicks);
                                                endTimeListTemp.Add(endTime);
                                            }
                                            //prepare previous row:
                                            AddDataOfRowsOfSameTime(counter, paramIndexToHarmonicValues, ref paramsToValuesByStartTime, ref startTimeListTemp, ref endTimeListTemp, ref paramList, ref paramsValueMetrics);
                                            prevStartTime = curTimeTicks;
                                            counter++;
                                        }

                                        // The cell holds a compressed array for one parameter in
                                        // one row; null means the joined row was missing.
                                        byte[] dataTimeQualityIndexValues = DataAgent.GetDataReaderValue<byte[]>(dbDataReader, i);
                                        if (dataTimeQualityIndexValues != null) // kind of fix of sqlite if harmonic value is not valid will add Nan float to all type 
                                        {
                                            var floatArray = SparseFloatArray.ByteArrayToFloatArray(dataTimeQualityIndexValues);
                                            // The bytes become a sparse float array that is then
                                            // expanded; position j of the expanded array is the
                                            // key used in harmonicValues.
                                            float[] dataTimeQualityIndexValuesDeCompressedValues = SparseFloatArray.DeCompressArray(floatArray);


                                            int lengthOfArray = dataTimeQualityIndexValuesDeCompressedValues.Count();
                                            float newValue;
                                            List<float> currentValues;
                                            Dictionary<int, List<float>> harmonicValues = new Dictionary<int, List<float>>();
                                            // first harmonic array (from here)
                                            if (!paramIndexToHarmonicValues.TryGetValue(paramListInner[i], out harmonicValues))
                                            {
                                                harmonicValues = new Dictionary<int, List<float>>();
                                                paramIndexToHarmonicValues.Add(paramListInner[i], harmonicValues);
                                            }

                                            for (int j = 0; j < lengthOfArray; j++)
                                            {
                                                newValue = dataTimeQualityIndexValuesDeCompressedValues[j];
                                                // NaN entries are skipped, so they never change a
                                                // max, a min or an average list.
                                                if (!float.IsNaN(newValue))
                                                {
                                                    // The first valid value at a position starts its
                                                    // list, and later rows of the same start time are
                                                    // merged into it by quantity.
                                                    if (false == harmonicValues.TryGetValue(j, out currentValues))
                                                    {
                                                        currentValues = new List<float>();
                                                        currentValues.Add(newValue);
                                                        harmonicValues.Add(j, currentValues);
                                                    }
                                                    else
                                                    {
                                                        // MAX and MIN keep one running value in slot 0. For
                                                        // example, values 3, 5 and 4 at the same position
                                                        // give 5 for MAX and 3 for MIN.
                                                        if (paramListInner[i].Quantity == QuantityEnum.QMAX)
                                                        {
                                                            if (currentValues[0] < newValue)
                                                            {
                                                                currentValues[0] = newValue;
                                                            }
                                                        }
                                                        else if (paramListInner[i].Quantity == QuantityEnum.QMIN)
                                                        {
                                                            if (currentValues[0] > newValue)
                                                            {
                                                                currentValues[0] = newValue;
                                                            }
                                                        }
                                                        else if (paramListInner[i].Quantity == QuantityEnum.QAVG)
                                                        {
                                                            //avg from list
                                                            currentValues.Add(newValue);
                                                        }
                                                    }
                                                }
                                            }
                                            // (to here)
                                        }
                                    }
                                }
                                //last row
                                AddDataOfRowsOfSameTime(counter, paramIndexToHarmonicValues, ref paramsToValuesByStartTime, ref startTimeListTemp, ref endTimeListTemp, ref paramList, ref paramsValueMetrics);
                            }
                        }
                        // Later data tables of this index table reuse the range bounds already
                        // recorded.
                        firstIteration = false;
                    }

                    // Index tables that yield no parameters add nothing, so every out list gets an
                    // entry for the same index tables.
                    if (paramList.Count > 0)
                    {//arrange all the numbers by the same order of paramListInner
                        // The converted list replaces paramList, while paramsValueMetrics keeps
                        // its order; the two are still matched by position.
                        paramList = MeasurementParamName.GetParamInAnotherResolution(intervalStr, paramList);
                        paramListOfLists.Add(paramList);
                        startTimeListOfLists.Add(startTimeListTemp);
                        endTimeListOfLists.Add(endTimeListTemp);
                        if (paramsValueMetrics.Count > 0)
                        {
                            notOptimal = false;
                        }
                        // On the harmonic path a value list can end up shorter than the number of
                        // ranges. Each list is padded with NaN to that count; for example, 5
                        // ranges and 3 values add 2 NaN, and a list that is not shorter is left as
                        // is.
                        if (existsArrays)
                        {// fix last values in arrays
                            int length = startTimeListTemp.Count;
                            foreach (List<float> valueList in paramsValueMetrics)
                            {
                                int countList = valueList.Count;
                                for (int i = 0, len = length - countList; i < len; i++)
                                {
                                    valueList.Add(float.NaN);
                                }
                            }
                        }
                        paramsValueMetricsList.Add(paramsValueMetrics);
                    }
                    //drop table again

                    ScriptQuery dropTableEachIndexScr = new ScriptQuery("DROP TABLE TEMP");
                    // Dropped here so that TEMP can be rebuilt for the next index table name.
                    dataAgent.ExecuteNonQuery(dropTableEachIndexScr);
                }


                // Dropped after the last index table; the using block then disposes the agent.
                ScriptQuery dropTable = new ScriptQuery("DROP TABLE TimeRangeTableTEMP;");
                dataAgent.ExecuteNonQuery(dropTable);
            }
            _connectionCounter--;

            // True means no index table produced any value list.
            return notOptimal;
        }

        #endregion

    
        #region HistoricalCalc retrieving and other queries

        /// <summary>
        /// Retrieves the first record (start and end time) of the data to be recalculated depending on the recalculation group number.
        /// </summary>
        /// <param name="recalcGroupNum">Number of the group in which the recalculation is performed</param>
        /// <returns>Tuple where Item1 is StartTime and Item2 is EndTime of the time range for recalculation. Returns null if there is nothing to recalculate.</returns>
        public override Tuple<long, long> GetFirstRecordForCalculation(byte recalcGroupNum)
        {
            Tuple<long, long> timeRange = null;
            // The earliest range is taken across all resolutions of the group; LIMIT 1 keeps only
            // that row.
            string query = string.Format("SELECT StartTime, EndTime FROM {0} WHERE RecalcGroup = @recalcGroupNum ORDER BY StartTime LIMIT {1};", HISTORICAL_CALC, 1);
            ScriptQuery retrievalQuery = new ScriptQuery(query);
            retrievalQuery.AddParameter("recalcGroupNum", recalcGroupNum);



            using (DataAgent agent = GetDataAgent())
            {
                agent.OpenConnection();
                using (DbDataReader dr = agent.ExecuteReader(retrievalQuery))
                {
                    // With no rows, or a NULL start, the method returns null; the caller reads
                    // null as nothing left to recalculate.
                    if (dr.Read() && false == dr.IsDBNull(0))
                    {
                        long startTime = dr.GetInt64(0);
                        long endTime = dr.GetInt64(1);

                        timeRange = new Tuple<long, long>(startTime, endTime);
                    }
                }
            }

            return timeRange;
        }

        /// <summary>
        /// Retrieves the number of records in HistoricalCalc table.
        /// </summary>
        /// <returns>The number of records.</returns>
        public override int GetNumberOfRecordInHistoryCalc()
        {
            ScriptQuery scriptQuery;
            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();
            // Counts every row in the table, for all groups and resolutions.
            scriptQuery = new ScriptQuery("SELECT COUNT(*) FROM HistoricalCalc");
            scriptQueryList.Add(scriptQuery);

            int counter = 0;
            try
            {
                using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader dr = dataAgent.ExecuteReader(scriptQueryList))
                    {
                        while (dr.Read())
                        {
                            counter = dr.GetInt32(0);
                        }
                    }
                }

                // The status is set to Connected only after the count has been read.
                _connectionStatus = DataBaseStatus.Connected;
            }
            catch (DataAgent.OpenConnectionException)
            {
                // Only a failure to open the connection sets the Error status; other exceptions
                // are rethrown and leave the status unchanged.
                _connectionStatus = DataBaseStatus.Error;
                throw; // Rethrow OpenConnectionException. User have to handle it.
            }
            catch (Exception)
            {
                throw; // Rethrow e. User have to handle it.
            }

            return counter;
        }

        /// <summary>
        /// Should be used for receiving a new number of recalculation group
        /// </summary>
        /// <returns>Returns an index of a recalculation group</returns>
        public override int GetNextRecalcGroupNum()
        {
            StringBuilder queryBuilder = new StringBuilder();
            // Groups 250 and 251 are left out of the maximum, so rows in those groups do not move
            // the next number.
            queryBuilder.Append("SELECT MAX(RecalcGroup) FROM ").Append(HISTORICAL_CALC).Append(" WHERE RecalcGroup NOT IN (").Append((byte)250).Append(",").Append((byte)251).Append("); ");

            SelectQuery lastIndexSelectQuery = new SelectQuery(queryBuilder.ToString());
            // Starts at 1 so an empty table, where MAX returns NULL, gives 2. With groups 1, 3 and
            // 250 stored, the maximum is 3 and 4 is returned.
            int lastIndex = 1;

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();

                using (DbDataReader dr = dataAgent.ExecuteReader(lastIndexSelectQuery))
                {
                    while (dr.Read())
                    {
                        if (false == DBNull.Value.Equals(dr[0]))
                        {
                            lastIndex = dr.GetInt32(0);
                        }
                    }
                }
            }

            lastIndex++;

            return lastIndex;
        }

        /// <summary>
        /// Retrieves the number of recalculation group
        /// </summary>
        /// <param name="isRegularHistoricalResolutions">if true return all the group resolution except the stock historical from production and hourly</param>
        /// <returns>Returns a list of historical resolution of per second, per minute, per hour, per day</returns>
        public override List<int> GetNumberOfCalcGroups(bool isRegularHistoricalResolutions)
        {
            List<int> resolutionList = new List<int>();

            ScriptQuery scriptQuery;
            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();

            // Despite the variable name, the query returns distinct RecalcGroup values. The true
            // branch leaves out rows with resolution 1000, 1100 or 1300, and the false branch
            // keeps only resolution 1000.
            string sqliteQueryString = null;
            if (isRegularHistoricalResolutions)
            {
                sqliteQueryString = "SELECT DISTINCT(RecalcGroup) FROM HistoricalCalc WHERE Resolution != " + 1000.ToString()
                        + " AND Resolution != " + 1100.ToString()
                        + " AND Resolution != " + 1300.ToString();
            }
            else
            {
                sqliteQueryString = "SELECT DISTINCT(RecalcGroup) FROM HistoricalCalc WHERE Resolution = " + 1000.ToString();
            }
            scriptQuery = new ScriptQuery(sqliteQueryString);
            scriptQueryList.Add(scriptQuery);

            int numberOfGroup = 0;
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dr = dataAgent.ExecuteReader(scriptQueryList))
                {
                    // Each distinct group number is added in the order the reader returns it; no
                    // rows gives an empty list.
                    while (dr.Read())
                    {
                        numberOfGroup = dr.GetInt32(0);
                        resolutionList.Add(numberOfGroup);
                    }
                }
            }

            return resolutionList;
        }

        /// <summary>
        /// Retrieves the total recalculation duration from the existing list
        /// </summary>
        /// <param name="startTimeInTicks">start time</param>
        /// <param name="endTimeInTicks">end time</param>
        /// <param name="calcGroup">calc group</param>
        /// <param name="res">varriable length of resolutions</param>
        /// <returns>Returns in double the duration of the calculation</returns>
        public override double GetTotalCalcDurationAtTimeRange(long startTimeInTicks, long endTimeInTicks, int calcGroup, params int[] res)
        {
            double totalDuringActual = 0;

            // The resolutions are joined into the SQL text as an IN list.
            string resolutionsString = string.Join(",", res);

            StringBuilder queryBuilder = new StringBuilder();
            // Sums the lengths of every queued range of the group and resolutions that overlaps
            // the window, and also returns the earliest start and the latest end of those ranges.
            queryBuilder.Append("SELECT MIN(StartTime), MAX(EndTime), SUM(EndTime-StartTime) FROM ").Append(HISTORICAL_CALC).Append(" WHERE RecalcGroup = @calcGroup AND Resolution IN (").Append(resolutionsString).Append(") AND StartTime < @endTime AND EndTime > @startTime;");

            string query = queryBuilder.ToString();
            ScriptQuery selectQuery = new ScriptQuery(query);
            selectQuery.AddParameter("calcGroup", calcGroup);
            selectQuery.AddParameter("startTime", startTimeInTicks);
            selectQuery.AddParameter("endTime", endTimeInTicks);

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dr = dataAgent.ExecuteReader(selectQuery))
                {
                    // If no range overlaps, MIN is NULL and the result stays 0.
                    if (dr.Read() && false == dr.IsDBNull(0))
                    {
                        long minStart = dr.GetInt64(0);
                        long maxEnd = dr.GetInt64(1);

                        totalDuringActual = dr.GetDouble(2);

                        // Only the parts of the earliest range before the window and of the latest
                        // range after it are cut off. For window 100 to 200 with ranges 50 to 120
                        // and 150 to 260, the sum 180 loses 50 and then 60, which gives 70.
                        if (minStart < startTimeInTicks)
                        {
                            long subtract = startTimeInTicks - minStart;
                            totalDuringActual -= (subtract);
                        }

                        if (endTimeInTicks < maxEnd)
                        {
                            long subtract = maxEnd - endTimeInTicks;
                            totalDuringActual -= (subtract);
                        }

                        // The result is clamped so it is never negative.
                        if (totalDuringActual < 0)
                        {
                            totalDuringActual = 0;
                        }
                    }
                }
            }
            return totalDuringActual;
        }

        /// <summary>
        /// Checks if some number resolutions in HistoricalCalc, is in the calculation group
        /// </summary>
        /// <param name="resolutions">variable number of resolutions </param>
        /// <param name="calcGroup">number that decribes the calculation group</param>
        /// <returns>Return <c>true</c> if some of resolutions exists in the calculation group <c>false</c> otherwise</returns>
        public override bool IsSomeOfResolutionsExistsInGroup(HashSet<int> resolutions, int calcGroup)
        {
            StringBuilder queryBuilder = new StringBuilder();

            // The set's values are joined into the IN list, and the group number is appended as a
            // literal.
            string resolutionsString = string.Join(",", resolutions);

            queryBuilder.Append("SELECT COUNT(*) FROM ").Append(HISTORICAL_CALC).Append(" WHERE RecalcGroup = ").Append(calcGroup).Append(" AND Resolution IN (").Append(resolutionsString).Append(")");

            ScriptQuery selectQuery = new ScriptQuery(queryBuilder.ToString());

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dr = dataAgent.ExecuteReader(selectQuery))
                {
                    if (dr.Read())
                    {
                        int numberOfRecordsForCalculation = dr.GetInt32(0);

                        // A single matching row is enough to return true.
                        if (0 < numberOfRecordsForCalculation)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #endregion

        #region Other methods

        /// <summary>
        /// Groups the parameters by index table and then by data table. Each data table's
        /// HistoryDataColumns collects its parameters and one SQL column expression per parameter,
        /// which RecalcGivenParameters reads in the same order.
        /// </summary>
        public override Dictionary<string, Dictionary<string, HistoryDataColumns>> GetIndexNameToDataTableDictionary(Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramsToCalcDictionary)
        {
            Dictionary<string, Dictionary<string, HistoryDataColumns>> indexNameToDataTableDictionary = new Dictionary<string, Dictionary<string, HistoryDataColumns>>();
            foreach (var param in paramsToCalcDictionary)
            {
                HistoryDataColumns hdc = null;

                Dictionary<string, HistoryDataColumns> dataTableToColumnsDictionary;
                // The first parameter for an index table name creates its inner dictionary, and
                // the first parameter for a data table creates its HistoryDataColumns.
                if (false == indexNameToDataTableDictionary.TryGetValue(param.Key.HistoricalIndexTableName, out dataTableToColumnsDictionary))
                {
                    dataTableToColumnsDictionary = new Dictionary<string, HistoryDataColumns>();
                    indexNameToDataTableDictionary.Add(param.Key.HistoricalIndexTableName, dataTableToColumnsDictionary);
                }
                string TableName = param.Key.TableNameAndColumnName.TableName;
                if (false == dataTableToColumnsDictionary.TryGetValue(TableName, out hdc))
                {
                    hdc = new HistoryDataColumns();
                    dataTableToColumnsDictionary.Add(TableName, hdc);
                }

                string optimizedColumnNameWithParamOption = param.Key.TableNameAndColumnName.ColumnName;
                MeasurementParameterBase paramb = param.Value;

                // The parameter is always added, but a column expression is added only when one is
                // built below.
                hdc.AddParam(paramb);

                string optimizedColumnNameWithValueOption = null;
                if (paramb.IsHarmonicParameter == false)
                {
                    switch (paramb.Quantity)
                    {
                        case QuantityEnum.QMAX:
                            // MAX and MIN run over every index row that overlaps a range, because
                            // RecalcGivenParameters groups by range.
                            optimizedColumnNameWithValueOption = "MAX(" + optimizedColumnNameWithParamOption + ")";
                            break;

                        case QuantityEnum.QMIN:
                            optimizedColumnNameWithValueOption = "MIN(" + optimizedColumnNameWithParamOption + ")";
                            break;

                        case QuantityEnum.QAVG:
                            {
                                //replace function avg with sum/count:
                                if (param.Value.AvgType == AvgCalculationType.CalculationByMean)
                                {//arithmetic mean
                                    // NULLs add 0 to the sum and are left out of the count. For
                                    // example, 2, NULL and 4 give 6 / 2.0 = 3. The *1.0 forces
                                    // real division, and with no values NULLIF turns the divisor
                                    // into NULL, so the result is NULL.
                                    optimizedColumnNameWithValueOption = "SUM(COALESCE(" + optimizedColumnNameWithParamOption + ",0))/NULLIF(SUM(CASE WHEN " + optimizedColumnNameWithParamOption + " IS NULL THEN 0 ELSE 1 END)*1.0,0)";
                                }
                                else if (param.Value.AvgType == AvgCalculationType.CalculationByRMS)// root mean square
                                {
                                    // Square root of the mean of the squares, with NULLs handled
                                    // as in the mean. For example, 3 and 4 give SQRT(25 / 2.0),
                                    // which is about 3.54.
                                    optimizedColumnNameWithValueOption = "SQRT(SUM(COALESCE(SQUARE(" + optimizedColumnNameWithParamOption + "),0))/NULLIF(SUM(CASE WHEN " + optimizedColumnNameWithParamOption + " IS NULL THEN 0 ELSE 1 END)*1.0,0))";
                                }
                            }
                            // A QAVG with any other averaging type, or any other quantity, gets no
                            // expression, so its parameter has no column of its own.
                            break;
                    }
                }
                else
                {//harmonic
                    // A single harmonic parameter marks the whole data table as harmonic, so all
                    // of its columns are read as raw compressed arrays without SQL aggregation.
                    hdc.IsHarmonic = true;
                    optimizedColumnNameWithValueOption = optimizedColumnNameWithParamOption;
                }

                if (optimizedColumnNameWithValueOption != null)
                {
                    hdc.AddColumnString(optimizedColumnNameWithValueOption);
                }
            }

            return indexNameToDataTableDictionary;
        }

        #endregion
    }
}
