/*
 * Keeps historical-data bookkeeping in PostgreSQL. It maps a time interval in seconds to an index
 * table through IndexMappingTable and GetIndexTableName, stores the last fetched end time per
 * interval and fetch type, finds the sync intervals stored for a parameter, and recalculates
 * parameters by joining index tables to requested time ranges. FindIndexTablesAndPrepareMapping
 * produces the index-table list and table-to-columns mapping that RecalcGivenParameters consumes.
 * Most methods open their own PostgreSQLDataAgent and bracket its use with increments and
 * decrements of the shared _connectionCounter. GetNumberOfRecordInHistoryCalc also updates the
 * shared _connectionStatus.
 */
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using TelroLor;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Compression;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using FENROBEX.Data.Measurements.Utils;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Does a two-step lookup on one connection: the interval's Index_ID from
        /// IndexMappingTable, then MIN(StartTime) of that index table. If several mapping rows
        /// match, the last row read wins. Returns PQZDateTime.MinValue when no mapping row exists
        /// or the index table is empty.
        /// </summary>
        public override PQZDateTime GetHistoricalDataIntervalStartTime(double TimeIntervalInSec)
        {
            // Nullable so that "no value found" stays distinct from a real time until the final
            // return turns it into MinValue.
            PQZDateTime? startTime = null;
            string queryText = "SELECT Index_ID FROM IndexMappingTable WHERE TimeInSeconds = " + TimeIntervalInSec.ToString();
            ScriptQuery indexQuery = new ScriptQuery(queryText);
            // Incremented before the agent is created and decremented in the finally block, so the
            // counter reflects agents currently in use.
            _connectionCounter++;
            PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString);
            agent.OpenConnection();
            // The read-committed transaction opened here is committed in the finally block before
            // the connection is closed.
            agent.BeginTransaction(IsolationLevel.ReadCommitted);
            try
            {
                // -1 is the sentinel for "no mapping row", which skips the second query entirely.
                int index_ID = -1;
                using (DbDataReader reader = agent.ExecuteReader(indexQuery))
                {
                    while (reader.Read())
                    {
                        index_ID = reader.GetInt32(0);
                    }
                }
                if (index_ID != -1)
                {
                    string tableName = GetIndexTableName(index_ID);
                    indexQuery = new ScriptQuery("SELECT MIN(StartTime) FROM " + tableName);
                    using (DbDataReader reader = agent.ExecuteReader(indexQuery))
                    {
                        while (reader.Read())
                        {
                            // MIN over an empty table still returns one row, holding NULL, so this
                            // check leaves startTime null in that case.
                            if (!DBNull.Value.Equals(reader[0]))
                            {
                                long time = reader.GetInt64(0);
                                startTime = new PQZDateTime(time);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                agent.CommitTransaction();
                agent.CloseConnection();
                agent.Dispose();
                _connectionCounter--;
            }


            // Example: an interval with no IndexMappingTable row never sets startTime, so MinValue
            // is returned.
            if (startTime == null) return TelroLor.PQZDateTime.MinValue;
            else return startTime.Value;
        }

       
        /// <summary>
        /// Mirrors the start-time lookup using MAX(EndTime), but opens no transaction. It defaults
        /// to PQZDateTime.MaxValue when the interval has no mapping row or its table is empty.
        /// </summary>
        public override PQZDateTime GetHistoricalDataIntervalEndTime(double TimeIntervalInSec)
        {
            var endTime = PQZDateTime.MaxValue;

            string queryText = "SELECT Index_ID FROM IndexMappingTable WHERE TimeInSeconds = " + TimeIntervalInSec.ToString();
            ScriptQuery indexQuery = new ScriptQuery(queryText);
            _connectionCounter++;
            PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString); 
            agent.OpenConnection();
            try
            {
                int index_ID = -1;
                using (DbDataReader reader = agent.ExecuteReader(indexQuery))
                {
                    while (reader.Read())
                    {
                        index_ID = reader.GetInt32(0);
                    }
                }
                // Without a mapping row the MaxValue default set above is returned unchanged.
                if (index_ID != -1)
                {
                    string tableName = GetIndexTableName(index_ID);
                    indexQuery = new ScriptQuery("SELECT MAX(EndTime) FROM " + tableName);
                    using (DbDataReader reader = agent.ExecuteReader(indexQuery))
                    {
                        while (reader.Read())
                        {
                            // MAX over an empty table yields a single NULL row, which leaves
                            // endTime at MaxValue.
                            if (!DBNull.Value.Equals(reader[0]))
                            {
                                long time = reader.GetInt64(0);
                                endTime = new PQZDateTime(time);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                agent.CloseConnection();
                agent.Dispose();
                _connectionCounter--;
            }
            return endTime;
        }

        /// <summary>
        /// Reads the stored last end time for one interval and fetch type from
        /// LastTimeReceivedDataForInterval. Returns PQZDateTime.MaxValue when no row or only a NULL
        /// EndTime matches, and the last row read if several match.
        /// </summary>
        public override PQZDateTime GetHistoricalDataLastTimeInInterval(float timeInterval, FetchTypeEnum fetchingType)
        {
            var endTime = PQZDateTime.MaxValue;
            // The float is formatted with the invariant culture, so 0.5f always becomes "0.5". The
            // fetch type is compared by its byte value.
            string queryText = "SELECT EndTime FROM LastTimeReceivedDataForInterval WHERE TimeInterval = " + timeInterval.ToString(CultureInfo.InvariantCulture) + " AND FetchType = " + ((byte)fetchingType).ToString();
            ScriptQuery indexQuery = new ScriptQuery(queryText);
            _connectionCounter++;
            PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString); 
            agent.OpenConnection();
            try
            {

                using (DbDataReader reader = agent.ExecuteReader(indexQuery))
                {
                    while (reader.Read())
                    {
                        if (!DBNull.Value.Equals(reader[0]))
                        {
                            long time = reader.GetInt64(0);
                            endTime = new PQZDateTime(time);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                agent.CloseConnection();
                agent.Dispose();
                _connectionCounter--;
            }

            return endTime;
        }

        /// <summary>
        /// Stores an end time for an interval and fetch type as a two-statement script: an UPDATE
        /// of any existing row, then an INSERT with ON CONFLICT DO NOTHING. When the row exists,
        /// the update changes it and the insert is skipped, provided a unique constraint rejects
        /// the duplicate. When the row is absent, the update touches nothing and the insert adds
        /// it.
        /// </summary>
        public override void InsertHistoricalDataLastTimeInInterval(float timeInterval, long lastTimeInInterval, FetchTypeEnum fetchingType)
        {
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE ").
                Append(TIME_INTERVAL_TABLE)
                .Append(" SET EndTime = ")
                .Append(lastTimeInInterval)
                .Append(" WHERE TimeInterval = ")
                .Append(timeInterval.ToString(CultureInfo.InvariantCulture))
                .Append(" AND FetchType = ")
                .Append((byte)fetchingType)
                .Append(";");
            // The INSERT repeats exactly the same interval, end time and fetch type values as the
            // UPDATE, so either statement leaves the row with identical content.
            query.Append("INSERT  INTO ")
                .Append(TIME_INTERVAL_TABLE)
                .Append("(TimeInterval, EndTime, FetchType) VALUES (")
                .Append(timeInterval.ToString(CultureInfo.InvariantCulture))
                .Append(",")
                .Append(lastTimeInInterval)
                .Append(",")
                .Append((byte)fetchingType)
                .Append(") ON CONFLICT DO NOTHING");
            ScriptQuery indexQuery = new ScriptQuery(query.ToString());
            _connectionCounter++;
            // The agent is disposed by the using block. The counter is decremented after the block
            // completes.
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                agent.ExecuteNonQuery(indexQuery);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Returns the smallest stored EndTime among the given fetch types, or long.MaxValue when
        /// none is stored.
        /// </summary>
        public override long GetMinLastFetchHistoricalTime(List<FetchTypeEnum> fetchingTypeList)
        {
            long endTime = long.MaxValue;
            // Builds the IN list from the enum byte values. Example: fetch types with values 1 and
            // 3 give "1,3", and the condition becomes FetchType IN (1,3).
            string queryIn = string.Join(",", (from f in fetchingTypeList select (byte)f));
            SelectQuery indexQuery = new SelectQuery("SELECT MIN(EndTime) FROM LastTimeReceivedDataForInterval WHERE FetchType IN (" + queryIn + ");");
            _connectionCounter++;
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(indexQuery))
                {
                    // MIN with no matching rows returns one NULL row, hence the IsDBNull check
                    // that keeps the long.MaxValue default.
                    if (reader.Read() && !reader.IsDBNull(0))
                    {
                        endTime = reader.GetInt64(0);
                    }
                }
            }
            _connectionCounter--;
            return endTime;
        }

        /// <summary>
        /// Deletes the rows of every fetch type whose numeric byte value exceeds the given one, so
        /// the enum's numeric order defines what "above" means.
        /// </summary>
        public override void RemoveAllIntervalsAboveFetchType(FetchTypeEnum fetchingType)
        {
            ScriptQuery query = new ScriptQuery("DELETE FROM LastTimeReceivedDataForInterval WHERE FetchType > " + ((byte)fetchingType).ToString());
            _connectionCounter++;
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                agent.ExecuteNonQuery(query);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Finds every stored mapping name that matches the parameter's code in all segments except
        /// its IS segment, and returns one sync interval per match, parsed from that name's own IS
        /// segment.
        /// </summary>
        public override List<SyncInterval> GetIntervalForParameter(MeasurementParameterBase param)
        {
            List<SyncInterval> syncList = new List<SyncInterval>();
            // The code is split on '_' and reassembled as a LIKE pattern. Each segment starting
            // with "IS" becomes an escaped "\_IS%", and every other segment is prefixed with a
            // plain "_".
            string[] details = param.BuidCodeFromParameter().Split('_');
            StringBuilder searchStringBuilder = new StringBuilder();
            for (int i = 0; i < details.Length; i++)
            {
                if (details[i].StartsWith("IS"))
                {
                    searchStringBuilder.Append(@"\_IS%");
                }
                else
                {
                    searchStringBuilder.Append("_" + details[i]);
                }
            }
            // Drops the first character, normally the leading "_". Example: code "A_IS10_B" builds
            // "_A\_IS%_B", which becomes "A\_IS%_B" and matches both "A_IS10_B" and "A_ISX2.5_B".
            searchStringBuilder = searchStringBuilder.Remove(0, 1);
            // ESCAPE '\' makes "\_" a literal underscore. The unescaped "_" separators remain LIKE
            // wildcards that match any single character, and "%" matches any interval text.
            SelectQuery paramsQuery = new SelectQuery(@"SELECT ParameterName FROM Historicaly_DataMapping WHERE ParameterName LIKE '" + searchStringBuilder + @"' ESCAPE '\'");
            _connectionCounter++;
            PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString);
            agent.OpenConnection();
            try
            {
                using (DbDataReader reader = agent.ExecuteReader(paramsQuery))
                {
                    while (reader.Read())
                    {
                        string paramName = reader.GetString(0);
                        // Each matched name is re-split, and only its first IS segment is used.
                        // The break keeps the result to one list entry per returned row.
                        details = paramName.Split('_');
                        for (int i = 0; i < details.Length; i++)
                        {
                            if (details[i].StartsWith("IS"))
                            {
                                SyncInterval sync = null;
                                IntervalSynchronized interval;
                                // "ISX" segments carry a numeric value after their first three
                                // characters. Example: "ISX2.5" yields Substring(3) = "2.5", which
                                // parses to 2.5. Other IS segments are parsed as
                                // IntervalSynchronized enum names.
                                if (details[i].StartsWith("ISX"))
                                {
                                    sync = new SyncInterval(double.Parse(details[i].Substring(3)));
                                }
                                else if (Enum.TryParse(details[i], out interval))
                                {                                    
                                    sync = new SyncInterval(interval);
                                }
                                syncList.Add(sync);
                                break;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                agent.CloseConnection();
                agent.Dispose();
                _connectionCounter--;
            }
            return syncList;
        }

        /// <summary>
        /// Produces the two inputs that RecalcGivenParameters needs. The table-to-columns mapping
        /// comes from GetIndexNameToDataTableDictionary. The list holds the index table name for
        /// every Index_ID whose TimeInSeconds appears in lowerIntervalStr.
        /// </summary>
        public override void FindIndexTablesAndPrepareMapping(Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramsToCalcDictionary, string lowerIntervalStr, out Dictionary<string, Dictionary<string, HistoryDataColumns>> indexTableToHistoricalDataTable, out List<string> tableIndexNameList)
        {

            indexTableToHistoricalDataTable = GetIndexNameToDataTableDictionary(paramsToCalcDictionary);
            // lowerIntervalStr is inserted verbatim into IN (...), so it must already be a
            // comma-separated list of numbers. With no ORDER BY, the list follows whatever row
            // order the database returns.
            string queryString = "SELECT Index_ID FROM IndexMappingTable WHERE TimeInSeconds IN (" + lowerIntervalStr + ")";
            tableIndexNameList = new List<string>();
            SelectQuery indexQuery = new SelectQuery(queryString);
            _connectionCounter++;
            PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString);
            agent.OpenConnection();
            try
            {
                int index_ID = 0;
                string tableName;
                using (DbDataReader reader = agent.ExecuteReader(indexQuery))
                {
                    while (reader.Read())
                    {
                        index_ID = reader.GetInt32(0);
                        tableName = GetIndexTableName(index_ID);
                        tableIndexNameList.Add(tableName);
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                agent.CloseConnection();
                agent.Dispose();
                _connectionCounter--;
            }
        }

        /// <summary>
        /// Stages the requested time ranges in a table, then, for each index table, collects the
        /// index rows overlapping those ranges and reads every mapped data table against them. The
        /// four outputs gain one aligned entry per index table that yielded parameters. Inside each
        /// entry, paramsValueMetrics[k] holds the values for paramList[k], positioned to match the
        /// start and end lists. All work runs on one connection and transaction, committed in the
        /// finally block.
        /// </summary>
        public override bool RecalcGivenParameters(int historyResolution, TimeRangeContainer timeRangeContainer, string intervalStr, List<string> tableIndexNameList, Dictionary<string, Dictionary<string, HistoryDataColumns>> indexTableToHistoricalDataTable, out List<List<MeasurementParameterBase>> paramListOfLists, out List<List<long>> startTimeListOfLists, out List<List<long>> endTimeListOfLists, out List<List<List<float>>> paramsValueMetricsList)
        {
            // Stays true only while no index table has produced value lists. It is cleared as soon
            // as one has.
            bool enoughData = true;
            paramListOfLists = new List<List<MeasurementParameterBase>>();
            startTimeListOfLists = new List<List<long>>();
            endTimeListOfLists = new List<List<long>>();
            paramsValueMetricsList = new List<List<List<float>>>();
            _connectionCounter++;

            PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString);
            agent.OpenConnection();
            agent.BeginTransaction();

            try
            {
                List<ScriptQuery> queryList = new List<ScriptQuery>();
                StringBuilder queryStringBuilder = new StringBuilder();
                // Dropping the table before creating it keeps a table left by an earlier call from
                // making CREATE fail.
                ScriptQuery mainQuery = new ScriptQuery("DROP TABLE IF EXISTS TimeRangeTableTEMP;" +
                                            "CREATE TABLE TimeRangeTableTEMP(StartTime bigint, EndTime bigint); ");
                queryList.Add(mainQuery);
                // Each range becomes one SELECT row, chained with UNION, which also removes
                // duplicate pairs. Example: ranges (100,200) and (200,300) give "INSERT INTO
                // TimeRangeTableTEMP SELECT 100,200 UNION SELECT 200,300". Start and end values
                // are paired by position, so EndTimeList needs at least as many entries as
                // StartTimeList.
                queryStringBuilder.Append("INSERT INTO TimeRangeTableTEMP SELECT ");
                var startList = timeRangeContainer.StartTimeList;
                var endList = timeRangeContainer.EndTimeList;
                int numOfRows = startList.Count;
                for (int i = 0; i < numOfRows; i++)
                {
                    queryStringBuilder.Append(startList[i].ToString() + "," + endList[i].ToString());
                    if (i != (numOfRows - 1))
                    {
                        queryStringBuilder.Append(" UNION SELECT ");
                    }

                }
                mainQuery = new ScriptQuery(queryStringBuilder.ToString());
                queryList.Add(mainQuery);
                // The DROP/CREATE and the INSERT run as one batch on the open transaction.
                agent.ExecuteNonQuery(queryList);
    
                foreach (string indexTableName in tableIndexNameList)
                {
                    List<long> startTimeList = new List<long>();
                    List<long> endTimeList = new List<long>();
                    List<MeasurementParameterBase> paramList = new List<MeasurementParameterBase>();
                    List<List<float>> paramsValueMetricss = new List<List<float>>();
                    // Only the first data table read for an index table appends to the start and
                    // end lists; later tables share that time axis. A table skipped for an empty
                    // column string never reaches the reset, so the next table supplies the times.
                    bool isFirstTimeSlice = true;
                    bool isHarmonic = false;
                    List<ScriptQuery> tempQueryList = new List<ScriptQuery>();
                    ScriptQuery tempQuery = new ScriptQuery("DROP TABLE IF EXISTS TEMP;" +
                                                                "CREATE TABLE TEMP (IndexID int, StartTime bigint, EndTime bigint);");
                    tempQueryList.Add(tempQuery);
                    // Intervals overlap when each starts before the other ends. The comparisons
                    // are strict, so touching intervals are excluded. Example: index row 100–200
                    // and range 200–300 fail on 200 < 200. One index row can join several ranges
                    // and produce several TEMP rows.
                    tempQuery = new ScriptQuery("INSERT INTO TEMP (IndexID, StartTime, EndTime) SELECT TimeID, TimeRangeTableTEMP.StartTime, TimeRangeTableTEMP.EndTime FROM " + indexTableName +
                                                      " INNER JOIN TimeRangeTableTEMP ON " + indexTableName + ".StartTime < TimeRangeTableTEMP.EndTime AND TimeRangeTableTEMP.StartTime < " + indexTableName + ".EndTime;");
                    tempQueryList.Add(tempQuery);
                    agent.ExecuteNonQuery(tempQueryList);

                    Dictionary<string, HistoryDataColumns> columnsInHistoricalDataTableDictionary;
                    // A name in tableIndexNameList with no entry here has no data tables to read.
                    if (!indexTableToHistoricalDataTable.TryGetValue(indexTableName, out columnsInHistoricalDataTableDictionary))
                    {
                        columnsInHistoricalDataTableDictionary = new Dictionary<string, HistoryDataColumns>();
                    }
                    foreach (var historyTableKVP in columnsInHistoricalDataTableDictionary)
                    {

                        HistoryDataColumns historyTable = historyTableKVP.Value;
                        List<MeasurementParameterBase> paramListForThisTable = historyTable.GetParams();
                        // Non-harmonic tables return one row per staged range through GROUP BY
                        // StartTime, EndTime. The column string is concatenated directly before
                        // "StartTime", so it must end with a comma and hold expressions valid
                        // under that grouping.
                        if (historyTable.IsHarmonic == false)
                        {
                            string columnString = historyTableKVP.Value.GetColumnString();
                            if (string.IsNullOrEmpty(columnString)) continue;
                            SelectQuery dataQuery = new SelectQuery("SELECT " + columnString + "StartTime,EndTime FROM TEMP LEFT OUTER JOIN " + historyTableKVP.Key +
                                                                        " ON IndexID = " + historyTableKVP.Key + ".TimeID GROUP BY StartTime, EndTime ORDER BY StartTime;");
                            Dictionary<MeasurementParameterBase, List<float>> listOfListsOfValues = new Dictionary<MeasurementParameterBase, List<float>>();
                            using (DbDataReader reader = agent.ExecuteReader(dataQuery))
                            {
                                while (reader.Read())
                                {
                                    if (isFirstTimeSlice)
                                    {
                                        // Row layout: the first paramListForThisTable.Count
                                        // columns are values in parameter order, followed by
                                        // StartTime and then EndTime.
                                        long startTime = reader.GetInt64(paramListForThisTable.Count);
                                        long endTime = reader.GetInt64(paramListForThisTable.Count + 1);
                                        startTimeList.Add(startTime);
                                        endTimeList.Add(endTime);
                                    }
                                    for (int i = 0; i < paramListForThisTable.Count; i++)
                                    {
                                        float value;
                                        List<float> valuesList;

                                        // The first time a parameter is seen, it is appended to
                                        // paramList and its new value list to paramsValueMetricss
                                        // at the same position. That shared position keeps the two
                                        // lists aligned.
                                        if (!listOfListsOfValues.TryGetValue(paramListForThisTable[i], out valuesList))
                                        {
                                            paramList.Add(paramListForThisTable[i]);
                                            valuesList = new List<float>();
                                            paramsValueMetricss.Add(valuesList);
                                            listOfListsOfValues.Add(paramListForThisTable[i], valuesList);
                                        }
                                        // A NULL, such as a range with no joined data row, is
                                        // stored as NaN, so each value list keeps one entry per
                                        // time row.
                                        if (!DBNull.Value.Equals(reader[i]))
                                        {
                                            // This quantity's column is read as a double and
                                            // narrowed to float. All other quantities are read
                                            // directly as float.
                                            if (paramListForThisTable[i].Quantity == QuantityEnum.PowerReactiveTotalVector)
                                            {
                                                value = (float)reader.GetDouble(i);
                                            }
                                            else
                                            {
                                                value = reader.GetFloat(i);
                                            }
                                        }
                                        else
                                        {
                                            value = float.NaN;
                                        }
                                        valuesList.Add(value); 
                                    }
                                    
                                }
                            }
                        }
                        else
                        {
                            // Harmonic tables have no GROUP BY. Each row holds a compressed array
                            // per parameter, and consecutive rows sharing a StartTime are merged
                            // into one group. Each group is handed to AddDataOfRowsOfSameTime when
                            // the next group begins.
                            int index = 0;
                            isHarmonic = true;
                            Dictionary<MeasurementParameterBase, Dictionary<int, List<float>>> paramValuesDictionary = new Dictionary<MeasurementParameterBase, Dictionary<int, List<float>>>();
                            SelectQuery dataQuery = new SelectQuery("SELECT " + historyTableKVP.Value.GetColumnString() + "StartTime,EndTime FROM TEMP LEFT OUTER JOIN " + historyTableKVP.Key +
                                                                        " ON IndexID = " + historyTableKVP.Key + ".TimeID ORDER BY StartTime;");
                            // Holds the StartTime of the group being accumulated. -1 guarantees
                            // that the first row opens a new group.
                            long tempTimeID = -1;
            
                            Dictionary<MeasurementParameterBase, List<float>> temp0ListOfLists = new Dictionary<MeasurementParameterBase, List<float>>();
                            
                            using (DbDataReader reader = agent.ExecuteReader(dataQuery))
                            {
                                long timeID = -1;
                                while (reader.Read())
                                {
                                    // The column at position Count is StartTime. It serves both as
                                    // the group key and as the start time appended to
                                    // startTimeList.
                                    timeID = reader.GetInt64(paramListForThisTable.Count);      
                                    for (int val = 0; val < paramListForThisTable.Count; val++)
                                    {
                                        // Fires once per new StartTime, on the first parameter
                                        // column, because tempTimeID is updated here. The previous
                                        // group is flushed with its ordinal index before this
                                        // row's values accumulate. On the very first row, this
                                        // flushes an empty dictionary with index 0.
                                        if (timeID != tempTimeID)
                                        {
                                            if (isFirstTimeSlice)
                                            {
                                                long endTime = reader.GetInt64(paramListForThisTable.Count + 1);
                                                startTimeList.Add(timeID);
                                                endTimeList.Add(endTime);
                                            }
                                            AddDataOfRowsOfSameTime(index, paramValuesDictionary, ref temp0ListOfLists, ref startTimeList, ref endTimeList, ref paramList, ref paramsValueMetricss);
                                            tempTimeID = timeID;
                                            index++;
                                        }

                                        // A null array, from no joined row or a NULL column, adds
                                        // nothing for this parameter in this row.
                                        byte[] byteArray = DataAgent.GetDataReaderValue<byte[]>(reader, val);
                                        if (byteArray == null) continue;   
                                        // The bytes are turned into floats and then expanded by
                                        // SparseFloatArray into a full array, whose element
                                        // positions key listsDictionary.
                                        float[] floatArray = SparseFloatArray.DeCompressArray(SparseFloatArray.ByteArrayToFloatArray(byteArray));
                                        int arrayLength = floatArray.Count();
                                        Dictionary<int, List<float>> listsDictionary;
                                        paramValuesDictionary.TryGetValue(paramListForThisTable[val], out listsDictionary);
                                        if (listsDictionary == null)
                                        {
                                            listsDictionary = new Dictionary<int, List<float>>();
                                            paramValuesDictionary.Add(paramListForThisTable[val], listsDictionary);
                                        }
                                        for (int i = 0; i < arrayLength; i++)
                                        {
                                            var valueI = floatArray[i];
                                            // NaN elements are ignored. Within a group, the first
                                            // value at a position creates the list. Afterwards,
                                            // Amplitude keeps the maximum, AmplitudeNeg keeps the
                                            // minimum, PowerReactiveTotalVector keeps every value,
                                            // and other quantities keep the first. Example:
                                            // Amplitude values 3, 5, 4 at one position leave 5.
                                            if (!float.IsNaN(valueI))
                                            {
                                                List<float> temp;
                                                if (!listsDictionary.TryGetValue(i, out temp))
                                                {
                                                    temp = new List<float>();
                                                    temp.Add(valueI);
                                                    listsDictionary.Add(i, temp);
                                                }
                                                else if (paramListForThisTable[val].Quantity == QuantityEnum.Amplitude)
                                                {
                                                    if (temp[0] < valueI)
                                                    {
                                                        temp[0] = valueI;
                                                    }
                                                }
                                                else if (paramListForThisTable[val].Quantity == QuantityEnum.AmplitudeNeg)
                                                {
                                                    if (temp[0] > valueI)
                                                    {
                                                        temp[0] = valueI;
                                                    }
                                                }
                                                else if (paramListForThisTable[val].Quantity == QuantityEnum.PowerReactiveTotalVector)
                                                {
                                                    temp.Add(valueI);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Flushes the final group, because no later StartTime change
                                // triggers it inside the loop.
                                AddDataOfRowsOfSameTime(index, paramValuesDictionary, ref temp0ListOfLists, ref startTimeList, ref endTimeList, ref paramList, ref paramsValueMetricss);
                            }

                        }
                        isFirstTimeSlice = false;
                    }
                    if (paramList.Count > 0)
                    {
                        // Converts the collected parameters to the resolution named by intervalStr
                        // before they are returned.
                        paramList = MeasurementParamName.GetParamInAnotherResolution(intervalStr, paramList); ;
                        paramListOfLists.Add(paramList);
                        startTimeListOfLists.Add(startTimeList);
                        endTimeListOfLists.Add(endTimeList);
                        if (paramsValueMetricss.Count > 0)
                        {
                            enoughData = false;
                        }
                        if (isHarmonic)
                        {
                            // Pads each harmonic value list with NaN up to the number of time
                            // slices so values align with times. Example: 4 start times and 2
                            // values add 2 NaN. Lists that are already longer are left as they
                            // are, since numToAdd is then zero or negative.
                            int numOfElementsInStartTimeList = startTimeList.Count;
                            foreach (List<float> innerList in paramsValueMetricss)
                            {
                                int numOfElementsInTempList = innerList.Count;
                                int numToAdd = numOfElementsInStartTimeList - numOfElementsInTempList;
                                for (int i = 0; i < numToAdd; i++)
                                {
                                    innerList.Add(float.NaN);
                                }
                            }
                        }
                        paramsValueMetricsList.Add(paramsValueMetricss);

                    }
                    // Removes this index table's staging rows. The next iteration drops and
                    // recreates TEMP anyway.
                    tempQuery = new ScriptQuery("DROP TABLE TEMP");
                    agent.ExecuteNonQuery(tempQuery);
                }
                mainQuery = new ScriptQuery("DROP TABLE TimeRangeTableTEMP;");
                agent.ExecuteNonQuery(mainQuery);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The transaction is committed here, before the connection is closed and the
                // counter decremented.
                agent.CommitTransaction();
                agent.CloseConnection();
                agent.Dispose();
                _connectionCounter--;

            }

            return enoughData;
        }

        /// <summary>
        /// Counts HistoricalCalc rows that match the resolution, the numeric status value and the
        /// recalc group. The count is passed to UpdateRcordsForCalculation before being returned,
        /// and is 0 if no row is read.
        /// </summary>
        public override int GetNumberOfRecordForCalculation(int resolution, byte recalcGroupNum, CalcEnum calcEnum)
        {
            ScriptQuery query;
            List<ScriptQuery> selectQueryList = new List<ScriptQuery>();
            query = new ScriptQuery("SELECT COUNT(*) FROM HistoricalCalc WHERE Resolution = " + resolution.ToString() + " AND Status = " + ((int)calcEnum).ToString() + " AND RecalcGroup = " + recalcGroupNum.ToString());
            selectQueryList.Add(query);
            int numOfRecords = 0;
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(selectQueryList))
                {
                    while (reader.Read())
                    {
                        numOfRecords = reader.GetInt32(0);
                    }
                }
            }
            UpdateRcordsForCalculation(resolution, numOfRecords);
            return numOfRecords;
        }

       

        /// <summary>
        /// Returns the StartTime and EndTime of the group's earliest row, chosen by ORDER BY
        /// StartTime with LIMIT 1, or null when the group has no rows.
        /// </summary>
        public override Tuple<long, long> GetFirstRecordForCalculation(byte recalcGroupNum)
        {
            Tuple<long, long> firstRecordForCalculation = null;
            ScriptQuery query = new ScriptQuery( string.Format("SELECT StartTime, EndTime FROM {0} WHERE RecalcGroup = {1} ORDER BY StartTime LIMIT {2};",
                                                               HISTORICAL_CALC, recalcGroupNum, 1));
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(query))
                {
                    // Only StartTime is checked for NULL before both columns are read.
                    if (reader.Read() && !reader.IsDBNull(0))
                    {
                        long startTime = reader.GetInt64(0);
                        long endTime = reader.GetInt64(1);
                        firstRecordForCalculation = new Tuple<long,long>(startTime, endTime);
                    }
                }
            }

            return firstRecordForCalculation;
        }

        /// <summary>
        /// Returns GroupConfiguration for the given resolution and recalc group. When several rows
        /// match, the last non-NULL one wins. The result is null when no row matches or every value
        /// is NULL.
        /// </summary>
        public override string GetConfiguratioForRecalcGroup(int recalcGroup, int resolution, CalcEnum calcEnum)
        {
            ScriptQuery query;
            List<ScriptQuery> selectQueryList = new List<ScriptQuery>();
            query = new ScriptQuery("SELECT GroupConfiguration FROM HistoricalRecalcPrms WHERE Resolution = " + resolution.ToString() + " AND RecalcGroup = " + recalcGroup.ToString());
            selectQueryList.Add(query);
            string groupConfiguration = null;
            using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
            {
                agent.OpenConnection();
                using (DbDataReader reader = agent.ExecuteReader(selectQueryList))
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            groupConfiguration = reader.GetString(0);
                        }
                    }
                }
            }
            return groupConfiguration;
        }

        /// <summary>
        /// Returns the total HistoricalCalc row count and records the database status as a side
        /// effect: Connected on success, NotConnected when the agent cannot open its connection.
        /// Both exceptions are rethrown with "throw;", which keeps the stack trace, and any other
        /// failure leaves the status unchanged.
        /// </summary>
        public override int GetNumberOfRecordInHistoryCalc()
        {
            int result = 0;
            try
            {
                ScriptQuery query;
                List<ScriptQuery> selectQueryList = new List<ScriptQuery>();
                query = new ScriptQuery("SELECT COUNT(*) FROM HistoricalCalc");
                selectQueryList.Add(query);
                using (PostgreSQLDataAgent agent = new PostgreSQLDataAgent(ConnectionString))
                {
                    agent.OpenConnection();
                    using (DbDataReader reader = agent.ExecuteReader(selectQueryList))
                    {
                        while (reader.Read())
                        {
                            result = reader.GetInt32(0);
                        }
                    }
                }
                _connectionStatus = DataBaseStatus.Connected;
            }
            catch (DataAgent.OpenConnectionException)
            {
                _connectionStatus = DataBaseStatus.NotConnected;
                throw;
            }
            catch (Exception)
            {                
                throw;
            }
            
            return result;
        }
    }
}
