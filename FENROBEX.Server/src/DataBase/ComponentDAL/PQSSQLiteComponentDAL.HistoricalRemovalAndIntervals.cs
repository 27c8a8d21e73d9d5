/*
 * Deletes and measures historical measurement data held in SQLite. Each historical data table
 * stores values per TimeID, and an index table per sync interval maps each TimeID to its StartTime
 * and EndTime ticks. Deletions first resolve a set of TimeIDs from an index table, then remove
 * those rows from every data table sharing that index table, and finally from the index table
 * itself. The read methods join data tables to index tables to compute time ranges, longest
 * intervals and covered durations, or they read interval bounds and last-fetch times. Most methods
 * open a fresh SQLiteDataAgent on ConnectionString and bracket their work with increments and
 * decrements of the shared _connectionCounter; the removal paths also rely on _historicalCache,
 * refreshed by LoadHistoryCache, and on _indexMappingCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using TelroLor;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using System.Data.Common;
using System.Data;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using System.Collections.Concurrent;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Removes every TimeID whose interval either overlaps [startTime, endTime] or lies wholly
        /// inside it, depending on isDeleteOverlapHistoricalData. Each index table is handled in
        /// its own script on its own data agent, so a failure in one leaves earlier index tables
        /// already purged. With an empty history cache no index table is visited, and only the
        /// closing DROP runs.
        /// </summary>
        public override void RemoveHistoricalData(long startTime, long endTime, bool isDeleteOverlapHistoricalData)
        {
            // The cache must be current before it is read, because the tables to purge come only
            // from its entries.
            LoadHistoryCache();
            string sqlQueryCondetion = string.Empty;
            List<TableNameAndColumnNameAndIndex> tableNameAndColumnNameAndIndexList = _historicalCache.Values.ToList();

            // Groups data tables by the index table they share, so each index table is scanned
            // once even when many cache entries point to it. The HashSet keeps a data table listed
            // under several entries from getting a second DELETE.
            Dictionary<string, HashSet<string>> indexTableToHistoricalRegularDataTableMap = new Dictionary<string, HashSet<string>>();

            foreach (TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex in tableNameAndColumnNameAndIndexList)
            {
                string historicalDataTableName = tableNameAndColumnNameAndIndex.TableNameAndColumnName.TableName;
                string indexTableName = tableNameAndColumnNameAndIndex.HistoricalIndexTableName;

                HashSet<string> tablesSet;

                if (!indexTableToHistoricalRegularDataTableMap.TryGetValue(indexTableName, out tablesSet))
                {
                    tablesSet = new HashSet<string>();
                    indexTableToHistoricalRegularDataTableMap.Add(indexTableName, tablesSet);
                }

                tablesSet.Add(historicalDataTableName);
            }

            foreach (var kvp in indexTableToHistoricalRegularDataTableMap)
            {
                string indexTableName = kvp.Key;

                // The TimeIDs are copied into a temp table before any DELETE. This way the data
                // tables and the index table are all purged with the same ID set, even after the
                // index rows that produced it are gone.
                string dropAndCreateTempTable = "DROP TABLE IF EXISTS TimeIDTableTEMP; " +
                    "CREATE TEMP TABLE TimeIDTableTEMP(TimeID int); ";

                if (isDeleteOverlapHistoricalData)
                {
                    // Overlap test with open edges: for a request of 100..200, a row 150..250
                    // matches, and a row 200..300 does not, because 200 > 200 is false.
                    sqlQueryCondetion = "SELECT TimeID FROM " + indexTableName + " WHERE @startTime < EndTime AND @endTime > StartTime; ";
                }
                else
                {
                    // Containment test: for a request of 100..200, a row 120..180 matches, while
                    // 90..150 is kept because its StartTime lies before startTime.
                    sqlQueryCondetion = "SELECT TimeID FROM " + indexTableName + " WHERE @startTime <= StartTime AND @endTime >= EndTime; ";
                }
                // Prefixing the INSERT turns the selection into a fill of the temp table, run in
                // the same script right after the table is recreated.
                sqlQueryCondetion = "INSERT INTO TimeIDTableTEMP(TimeID) " + sqlQueryCondetion;

                ScriptQuery sqlQuery = new ScriptQuery(dropAndCreateTempTable + sqlQueryCondetion);
                sqlQuery.AddParameter("startTime", startTime);
                sqlQuery.AddParameter("endTime", endTime);

                List<ScriptQuery> sqlScriptQuery = new List<ScriptQuery>();
                sqlScriptQuery.Add(sqlQuery);

                HashSet<string> tablesSet = kvp.Value;

                foreach (string historicalDataTableName in tablesSet)
                {
                    sqlQuery = new ScriptQuery(
                        "DELETE FROM " + historicalDataTableName + " WHERE TimeID IN (SELECT * FROM TimeIDTableTEMP); ");

                    sqlScriptQuery.Add(sqlQuery);
                }

                sqlQuery = new ScriptQuery(
                    "DELETE FROM " + indexTableName + " WHERE TimeID IN (SELECT * FROM TimeIDTableTEMP);");

                sqlScriptQuery.Add(sqlQuery);

                // SQLite temp tables belong to the connection that created them, so the setup and
                // every DELETE that reads TimeIDTableTEMP are passed together to one agent in a
                // single call.
                using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString))
                {
                    dataAgent.ExecuteNonQuery(sqlScriptQuery);
                }
            }

            // The temp table is dropped once more after the loop, on a new agent; only this last
            // step is counted in _connectionCounter.
            var sqlQueryDropTempTable = new ScriptQuery("DROP TABLE IF EXISTS TimeIDTableTEMP;");

            //Increment the connectionCounter
            _connectionCounter++;

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString))
            {
                dataAgent.ExecuteNonQuery(sqlQueryDropTempTable);
            }

            //Decrement the connectionCounter
            _connectionCounter--;
        }


        /// <summary>
        /// Trims every interval's tables up to a limit given as a TimeID of the base table, scaled
        /// for each interval. Entries without a parseable interval are skipped. The interval keyed
        /// by ISN is not trimmed by ID; instead, the largest EndTime found for another interval
        /// becomes its cut-off time in the final block.
        /// </summary>
        public override void RemoveHistoricalData(long maxTimeIDToDeleteFromBaseTable)
        {
            LoadHistoryCache();
            // Stays -1 until a MAX(EndTime) query on some fixed interval returns a value; -1 means
            // the ISN block is skipped.
            long maxEndTimeToDeleteInTicks = -1;

            List<TableNameAndColumnNameAndIndex> tableNameAndColumnNameAndIndexList = _historicalCache.Values.ToList();

            Dictionary<string, HashSet<string>> indexTableToHistoricalRegularDataTableMap = new Dictionary<string, HashSet<string>>();

            StringBuilder finalScript = new StringBuilder();

            List<ScriptQuery> sqlScriptQueryList = new List<ScriptQuery>();

            foreach (TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex in tableNameAndColumnNameAndIndexList)
            {
                string historicalDataTableName = tableNameAndColumnNameAndIndex.TableNameAndColumnName.TableName;
                string indexTableName = tableNameAndColumnNameAndIndex.HistoricalIndexTableName;

                HashSet<string> tablesSet;

                if (!indexTableToHistoricalRegularDataTableMap.TryGetValue(indexTableName, out tablesSet))
                {
                    tablesSet = new HashSet<string>();
                    indexTableToHistoricalRegularDataTableMap.Add(indexTableName, tablesSet);
                }
                tablesSet.Add(historicalDataTableName);
            }

            // Iterates a copy of _indexMappingCache, keyed by sync representation string, whose
            // value is the index ID used to name the index table.
            Dictionary<string,int> indexMappingCache = new Dictionary<string, int>(_indexMappingCache);

            // The MAX(EndTime) lookup below runs only when an ISN mapping exists, because its
            // result is used only by the ISN block.
            bool isISNExists = indexMappingCache.Keys.Contains(IntervalSynchronized.ISN.ToString());

            foreach (var kvp in indexMappingCache)
            {
                string prmSyncRepresentstionString = kvp.Key;
                int indexID = kvp.Value;

                string indexTableName = GetIndexTableName(indexID);

                HashSet<string> historicalDataTableNameHashSet;
                // Index tables with no data table in the history cache are ignored.
                if (indexTableToHistoricalRegularDataTableMap.TryGetValue(indexTableName, out historicalDataTableNameHashSet))
                {
                    SyncInterval prmSync = null;
                    IntervalSynchronized intervalSynchronized;

                    // Keys starting with ISX carry their interval length in the text after those
                    // three characters, which is parsed as a float. Other keys must name an
                    // IntervalSynchronized member; a key that fails to parse leaves prmSync null,
                    // so the entry is skipped.
                    if (!prmSyncRepresentstionString.StartsWith("ISX"))
                    {
                        if (Enum.TryParse(prmSyncRepresentstionString, out intervalSynchronized))
                        {
                            prmSync = new SyncInterval(intervalSynchronized);
                        }
                    }
                    else
                    {
                        prmSync = new SyncInterval(float.Parse(prmSyncRepresentstionString.Remove(0, 3)));
                    }

                    if (prmSync != null && prmSyncRepresentstionString != IntervalSynchronized.ISN.ToString())
                    {
                        // Scales the base TimeID to this interval's TimeID by dividing by the
                        // interval length in minutes, truncating toward zero. With a limit of
                        // 1000, a 600 s interval gives 1000 / 10 = 100, and a 3 s interval gives
                        // 1000 / 0.05 = 20000.
                        long maxTimeIDSyncInterval = (long)(maxTimeIDToDeleteFromBaseTable / (prmSync.TimeIntervalInSec / 60d));

                        // Only the first fixed interval whose query yields a non-NULL maximum sets
                        // the cut-off time; later intervals skip the lookup once it is set.
                        if (isISNExists && maxEndTimeToDeleteInTicks == -1)
                        {
                            ScriptQuery sqlQuery =
                                new ScriptQuery("SELECT MAX(EndTime) FROM " + indexTableName + " WHERE TimeID <= @maxTimeIDToDelete;");

                            sqlQuery.AddParameter("maxTimeIDToDelete", maxTimeIDSyncInterval);

                            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString))
                            {
                                dataAgent.OpenConnection();
                                using (DbDataReader reader = (DbDataReader)dataAgent.ExecuteReader(sqlQuery))
                                {
                                    if (reader.Read() && !reader.IsDBNull(0))
                                    {
                                        // MAX over no rows yields NULL, which leaves the value at
                                        // -1.
                                        maxEndTimeToDeleteInTicks = reader.GetInt64(0);
                                    }
                                }
                            }
                        }

                        // finalScript and sqlScriptQueryList are shared by all iterations and by
                        // the ISN block, so both are emptied before reuse; otherwise earlier
                        // DELETEs would run again under a new parameter value.
                        finalScript.Clear();

                        foreach (string historicalDataTableName in historicalDataTableNameHashSet)
                        {
                            finalScript.Append("DELETE FROM ").Append(historicalDataTableName).Append(" WHERE TimeID <= @maxTimeIDToDelete;");
                        }

                        // The index table's DELETE follows its data tables' DELETEs in the same
                        // script, all bound to the one scaled TimeID.
                        finalScript.Append("DELETE FROM ").Append(indexTableName).Append(" WHERE TimeID <= @maxTimeIDToDelete;");

                        ScriptQuery sqlQueryOfIndexTable = new ScriptQuery(finalScript.ToString());

                        sqlQueryOfIndexTable.AddParameter("maxTimeIDToDelete", maxTimeIDSyncInterval);
                        sqlScriptQueryList.Add(sqlQueryOfIndexTable);

                        using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString))
                        {
                            dataAgent.ExecuteNonQuery(sqlScriptQueryList);
                        }
                        sqlScriptQueryList.Clear();
                    }
                }
            }

            { //remove time multi loc
                // The ISN tables are trimmed by time rather than by a scaled ID. The largest ISN
                // TimeID whose EndTime is not later than the cut-off found above becomes the limit
                // for its data tables and for the index table itself.
                if (maxEndTimeToDeleteInTicks != -1)
                {
                    if (indexMappingCache.TryGetValue(IntervalSynchronized.ISN.ToString(), out int indexID))
                    {
                        string PQZIPTimeMultiLocIndexTable = GetIndexTableName(indexID);

                        if (indexTableToHistoricalRegularDataTableMap.TryGetValue(PQZIPTimeMultiLocIndexTable, out HashSet<string> HistoricalRegularDataSet))
                        {
                            // Remains -1 when no ISN interval ends by the cut-off, in which case
                            // nothing is deleted.
                            long maxPQZIPTimeMultiLocTimeIDToDelete = -1;

                            ScriptQuery sqlQuery = new ScriptQuery("SELECT MAX(TimeID) FROM " + PQZIPTimeMultiLocIndexTable +
                                " WHERE EndTime <= @maxEndTimeToDeleteInTicks;");

                            sqlQuery.AddParameter("maxEndTimeToDeleteInTicks", maxEndTimeToDeleteInTicks);

                            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString))
                            {
                                dataAgent.OpenConnection();
                                using (DbDataReader reader = (DbDataReader)dataAgent.ExecuteReader(sqlQuery))
                                {
                                    if (reader.Read() && !reader.IsDBNull(0))
                                    {
                                        maxPQZIPTimeMultiLocTimeIDToDelete = reader.GetInt64(0);
                                    }
                                }
                            }

                            if (maxPQZIPTimeMultiLocTimeIDToDelete != -1)
                            {
                                finalScript.Clear();

                                foreach (string historicalDataTableName in HistoricalRegularDataSet)
                                {
                                    finalScript.Append("DELETE FROM ").Append(historicalDataTableName).Append(" WHERE TimeID <= @maxTimeIDToDelete;");
                                }

                                finalScript.Append("DELETE FROM ").Append(PQZIPTimeMultiLocIndexTable).Append(" WHERE TimeID <= @maxTimeIDToDelete;");

                                sqlQuery = new ScriptQuery(finalScript.ToString());
                                sqlQuery.AddParameter("maxTimeIDToDelete", maxPQZIPTimeMultiLocTimeIDToDelete);
                                // sqlScriptQueryList was emptied after the last execution in the
                                // loop, so here it holds only this script.
                                sqlScriptQueryList.Add(sqlQuery);

                                using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString))
                                {
                                    dataAgent.ExecuteNonQuery(sqlScriptQueryList);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns, for each parameter, the span from the earliest StartTime to the latest EndTime
        /// among index rows whose TimeID has a non-NULL value in the parameter's column. All
        /// queries share one connection and a ReadCommitted transaction.
        /// </summary>
        protected override Dictionary<MeasurementParameterBase, TimeRangeInTicks> GetHistoricalParameterTimeRange(Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramMap)
        {
            Dictionary<MeasurementParameterBase, TimeRangeInTicks> parameterTimeRnage = new Dictionary<MeasurementParameterBase, TimeRangeInTicks>();

            //Increment the connectionCounter
            _connectionCounter++;

            SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString);

            dataAgent.OpenConnection();
            dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);
            try
            {
                foreach (KeyValuePair<TableNameAndColumnNameAndIndex, MeasurementParameterBase> kvp in paramMap)
                {
                    SelectQuery timeRangeTBsQuery = new SelectQuery("SELECT MAX(EndTime), MIN(StartTime) FROM " +
                        kvp.Key.HistoricalIndexTableName + " WHERE TimeID IN (SELECT TimeID FROM " + kvp.Key.TableNameAndColumnName.TableName +
                        " WHERE " + kvp.Key.TableNameAndColumnName.ColumnName + " IS NOT NULL)");

                    // Sentinels kept when the aggregates return NULL because the column has no
                    // values.
                    long endTime = long.MinValue, startTime = long.MaxValue;
                    using (DbDataReader reader = (DbDataReader)dataAgent.ExecuteReader((IReadQuery)timeRangeTBsQuery))
                    {
                        while (reader.Read())
                        {
                            // Column 0 is MAX(EndTime) and goes into startTime; column 1 is
                            // MIN(StartTime) and goes into endTime. The constructor below
                            // therefore receives (earliest StartTime, latest EndTime).
                            if (!DBNull.Value.Equals(reader[0]))
                            {
                                startTime = reader.GetInt64(0);
                            }
                            if (!DBNull.Value.Equals(reader[1]))
                            {
                                endTime = reader.GetInt64(1);
                            }
                        }
                        // With no values the arguments are (long.MinValue, long.MaxValue).
                        // Dictionary.Add throws on a parameter already present, so a parameter
                        // reachable from two keys ends the whole call with that exception.
                        TimeRangeInTicks timeRange = new TimeRangeInTicks(endTime, startTime);
                        parameterTimeRnage.Add(kvp.Value, timeRange);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Commit, close, dispose and the counter decrement run on every exit path, so the
                // counter stays balanced even when a query throws.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                //Decrement the connectionCounter
                _connectionCounter--;
            }
            return parameterTimeRnage;
        }

        /// <summary>
        /// For each data table among the given parameters, finds the longest single interval
        /// (EndTime - StartTime) among its rows that overlap the requested range. That value is
        /// assigned to every parameter stored in the table. GetTableNameToPrmMap supplies the
        /// grouping by data table and the index table each one uses.
        /// </summary>
        protected override Dictionary<TableNameAndColumnNameAndIndex, long> GetLongestIntervalForPrms(long startTimeTicks, long endTimeTicks, List<TableNameAndColumnNameAndIndex> msrPrmMapList)
        {
            Dictionary<string, HistoryRegularDataColumnsAndIndexTable> tableNameToHistoryRegularDataColumnsAndIndexTableMap = GetTableNameToPrmMap(msrPrmMapList);

            Dictionary<TableNameAndColumnNameAndIndex, long> tableNameAndColumnNameAndIndextoDurationMap = new Dictionary<TableNameAndColumnNameAndIndex, long>();

            SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString);

            dataAgent.OpenConnection();
            dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

            try
            {
                foreach (var kvp in tableNameToHistoryRegularDataColumnsAndIndexTableMap)
                {
                    StringBuilder builder = new StringBuilder();

                    string indexTableName = kvp.Value.IndexTableName;

                    List<TableNameAndColumnNameAndIndex> tableNameAndColumnNameAndIndexList = kvp.Value.tableNameAndColumnNameAndIndexList;

                    long duration = 0;

                    string HistoricalRegularDataTableName = kvp.Key;

                    // Overlap uses open edges, so a row ending exactly at startTimeTicks is
                    // excluded. For example, rows 0..60 and 60..180 with a request of 50..200 both
                    // match, and the result is 120.
                    SelectQuery sqlQuery = new SelectQuery(builder.Append("SELECT MAX(EndTime - StartTime) FROM ").Append(HistoricalRegularDataTableName).Append(" " +
                        "INNER JOIN ").Append(indexTableName).Append(" ON ")
                        .Append(indexTableName).Append(".TimeID = ").Append(HistoricalRegularDataTableName).Append(".TimeID ")
                        .Append("WHERE StartTime < @endTime AND @startTime < EndTime; ").ToString().ToString());

                    sqlQuery.AddParameter("startTime", startTimeTicks);
                    sqlQuery.AddParameter("endTime", endTimeTicks);

                    using (DbDataReader reader = (DbDataReader)dataAgent.ExecuteReader(sqlQuery))
                    {
                        while (reader.Read())
                        {
                            // MAX over no overlapping rows is NULL, which maps to a duration of 0.
                            if (!reader.IsDBNull(0))
                            {
                                duration = reader.GetInt64(0);
                            }
                            else
                            {
                                duration = 0;
                            }
                        }
                    }

                    // Every parameter of the table gets the same duration, since the query does
                    // not look at their columns.
                    foreach (TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex in tableNameAndColumnNameAndIndexList)
                    {
                        tableNameAndColumnNameAndIndextoDurationMap[tableNameAndColumnNameAndIndex] = duration;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The transaction is committed and the connection closed in finally, whether or
                // not a query throws.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
            }
            return tableNameAndColumnNameAndIndextoDurationMap;
        }

        /// <summary>
        /// Sets DurationInSec on each DurationOfSelectedPrmInDataTable in place, giving how much of
        /// the requested range is covered by rows of its table. Fixed intervals count whole rows at
        /// their nominal length and clip only partial rows; ISN rows are summed by their actual
        /// length.
        /// </summary>
        protected override void GetHistoricalParametersDuration(ref Dictionary<IndexTableAndSync, List<DurationOfSelectedPrmInDataTable>> indexTableToListOfStatisticInDataTables, long reqStartTimeTicks, long reqEndTimeTicks)
        {
            //Increment the connectionCounter
            _connectionCounter++;

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

                foreach (KeyValuePair<IndexTableAndSync, List<DurationOfSelectedPrmInDataTable>> kvp in indexTableToListOfStatisticInDataTables)
                {
                    string indexTableName = kvp.Key.IndexTableName;
                    SyncInterval prmSync = kvp.Key.PrmSync;

                    foreach (DurationOfSelectedPrmInDataTable duration in kvp.Value)
                    {
                        string tableName = duration.TableName;

                        // Returns rows overlapping the request with open edges. Each row is then
                        // either wholly inside the request or sticks out on one or both sides.
                        SelectQuery sqlQuery = new SelectQuery("SELECT StartTime, EndTime " +
                            "FROM " + indexTableName + " INNER JOIN " + tableName + " ON " + "(" + indexTableName + ".TimeID = " + tableName + ".TimeID) " +
                            "WHERE " + indexTableName + ".StartTime < @endTime AND " + indexTableName + ".EndTime > @startTime;");

                        sqlQuery.AddParameter("startTime", reqStartTimeTicks);
                        sqlQuery.AddParameter("endTime", reqEndTimeTicks);

                        long testDateTimeTicks, prmDateTimeStartTicks;

                        using (DbDataReader reader = (DbDataReader)dataAgent.ExecuteReader(sqlQuery))
                        {
                            if (prmSync.SyncIntervalEnum != IntervalSynchronized.ISN)
                            {
                                int counter = 0;
                                long remainingDuration = 0;
                                while (reader.Read())
                                {
                                    // testDateTimeTicks holds StartTime, and prmDateTimeStartTicks
                                    // holds EndTime.
                                    testDateTimeTicks = reader.GetInt64(0);
                                    prmDateTimeStartTicks = reader.GetInt64(1);
                                    // A row reaching outside the request contributes only its
                                    // clipped part, in ticks; a row wholly inside adds one nominal
                                    // interval to counter.
                                    if (testDateTimeTicks < reqStartTimeTicks || reqEndTimeTicks < prmDateTimeStartTicks)
                                    {
                                        if (testDateTimeTicks < reqStartTimeTicks &&
                                            reqEndTimeTicks < prmDateTimeStartTicks)
                                        {
                                            // A row covering the whole request sets the remainder
                                            // to the request's full length instead of adding to
                                            // it.
                                            remainingDuration = reqEndTimeTicks - reqStartTimeTicks;
                                        }
                                        else if (testDateTimeTicks < reqStartTimeTicks)
                                        {
                                            remainingDuration += prmDateTimeStartTicks - reqStartTimeTicks;
                                        }
                                        else if (reqEndTimeTicks < prmDateTimeStartTicks)
                                        {
                                            remainingDuration += reqEndTimeTicks - testDateTimeTicks;
                                        }
                                    }
                                    else
                                    {
                                        counter++;
                                    }
                                }
                                // Example with a 60 s interval: four rows inside the request, plus
                                // one row of which 30 s lie after reqStartTimeTicks, give 4 * 60 +
                                // 30 = 270 seconds.
                                duration.DurationInSec = counter * prmSync.TimeIntervalInSec +
                                    PQZTimeSpan.FromPQZTicks(remainingDuration).TotalSeconds;
                            }
                            else
                            {
                                long remainingDuration = 0;
                                while (reader.Read())
                                {
                                    testDateTimeTicks = reader.GetInt64(0);
                                    prmDateTimeStartTicks = reader.GetInt64(1);
                                    if (testDateTimeTicks < reqStartTimeTicks || reqEndTimeTicks < prmDateTimeStartTicks)
                                    {
                                        if (testDateTimeTicks < reqStartTimeTicks &&
                                            reqEndTimeTicks < prmDateTimeStartTicks)
                                        {
                                            remainingDuration = reqEndTimeTicks - reqStartTimeTicks;
                                        }
                                        else if (testDateTimeTicks < reqStartTimeTicks)
                                        {
                                            remainingDuration += prmDateTimeStartTicks - reqStartTimeTicks;
                                        }
                                        else if (reqEndTimeTicks < prmDateTimeStartTicks)
                                        {
                                            remainingDuration += reqEndTimeTicks - testDateTimeTicks;
                                        }
                                    }
                                    else
                                    {
                                        // ISN rows have no fixed length, so even rows wholly
                                        // inside the request add their own EndTime - StartTime.
                                        remainingDuration += prmDateTimeStartTicks - testDateTimeTicks;
                                    }
                                }
                                duration.DurationInSec = (double)PQZTimeSpan.FromPQZTicks(remainingDuration).TotalSeconds;
                            }
                        }
                    }
                }
                // The commit follows all reads; the using block disposes the agent on every path.
                dataAgent.CommitTransaction();
            }
            //Decrement the connectionCounter
            _connectionCounter--;
        }

        /// <summary>
        /// Returns the earliest StartTime in the index table whose IndexMappingTable row has
        /// TimeInSeconds equal to the given interval. Returns PQZDateTime.MinValue when no mapping
        /// exists or the table is empty.
        /// </summary>
        public override PQZDateTime GetHistoricalDataIntervalStartTime(double TimeIntervalInSec)
        {
            PQZDateTime intervalStartTime = PQZDateTime.MinValue;
            // The match is an equality on the stored number, so the argument must equal the stored
            // TimeInSeconds exactly.
            ScriptQuery sqlQuery = new ScriptQuery("SELECT Index_ID FROM IndexMappingTable WHERE TimeInSeconds = @timeInSec");
            sqlQuery.AddParameter("timeInSec", TimeIntervalInSec);

            //Increment the connectionCounter
            _connectionCounter++;

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);

                int intervalIndexID = -1;
                using (DbDataReader reader = (DbDataReader)dataAgent.ExecuteReader(sqlQuery))
                {
                    // If several mappings share the interval, the last row read wins; -1 marks
                    // that none was found.
                    while (reader.Read())
                    {
                        intervalIndexID = reader.GetInt32(0);
                    }
                }

                if (intervalIndexID != -1)
                {
                    string tableName = GetIndexTableName(intervalIndexID);

                    sqlQuery = new ScriptQuery("SELECT MIN(StartTime) FROM " + tableName);

                    using (DbDataReader reader = (DbDataReader)dataAgent.ExecuteReader(sqlQuery))
                    {
                        while (reader.Read())
                        {
                            // MIN over an empty table is NULL, which keeps the MinValue default.
                            if (!DBNull.Value.Equals(reader[0]))
                            {
                                long intervalstTime = reader.GetInt64(0);
                                intervalStartTime = new PQZDateTime(intervalstTime);
                            }
                        }
                    }
                }
                dataAgent.CommitTransaction();
            }

            //Decrement the connectionCounter
            _connectionCounter--;

            return intervalStartTime;
        }

        /// <summary>
        /// Mirrors the start-time lookup but returns the latest EndTime, or PQZDateTime.MaxValue
        /// when there is no mapping or no row. It runs without a transaction.
        /// </summary>
        public override PQZDateTime GetHistoricalDataIntervalEndTime(double TimeIntervalInSec)
        {
            PQZDateTime intervalEndTime = PQZDateTime.MaxValue;
            ScriptQuery sqlQuery = new ScriptQuery("SELECT Index_ID FROM IndexMappingTable WHERE TimeInSeconds = @timeInSec");
            sqlQuery.AddParameter("timeInSec", TimeIntervalInSec);

            //Increment the connectionCounter
            _connectionCounter++;

            SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString);

            dataAgent.OpenConnection();
            try
            {
                int intervalIndexID = -1;
                using (DbDataReader reader = (DbDataReader)dataAgent.ExecuteReader(sqlQuery))
                {
                    while (reader.Read())
                    {
                        intervalIndexID = reader.GetInt32(0);
                    }
                }

                if (intervalIndexID != -1)
                {
                    string tableName = GetIndexTableName(intervalIndexID);

                    sqlQuery = new ScriptQuery("SELECT MAX(EndTime) FROM " + tableName);

                    using (DbDataReader reader = (DbDataReader)dataAgent.ExecuteReader(sqlQuery))
                    {
                        while (reader.Read())
                        {
                            if (!DBNull.Value.Equals(reader[0]))
                            {
                                long intervalEndTimeTicks = reader.GetInt64(0);
                                intervalEndTime = new PQZDateTime(intervalEndTimeTicks);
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
                // Closing, disposing and decrementing the counter sit in finally, so they happen
                // even when a query throws.
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                //Decrement the connectionCounter
                _connectionCounter--;
            }
            return intervalEndTime;
        }

        /// <summary>
        /// Records the last time fetched for an interval and fetch type. The UPDATE sets EndTime on
        /// a matching row, and the INSERT OR IGNORE adds the row when none matched, leaving it to
        /// the table's constraints to ignore the insert when a row already exists. Both statements
        /// go to one ExecuteNonQuery call, in that order.
        /// </summary>
        public override void InsertHistoricalDataLastTimeInInterval(float timeInterval, long lastTimeInInterval, FetchTypeEnum fetchingType)
        {
            StringBuilder innerScript = new StringBuilder();

            // lastTimeInInterval is written as a literal here and bound as a parameter in the
            // INSERT; both carry the same long.
            innerScript.Append("UPDATE ").Append(TIME_INTERVAL_TABLE).Append(" SET EndTime = ").Append(lastTimeInInterval).Append(" WHERE " +
                "TimeInterval = @timeInterval AND FetchType = @fetchingType;");

            innerScript.Append("INSERT OR IGNORE INTO ").Append(TIME_INTERVAL_TABLE).Append("(TimeInterval, EndTime, FetchType) " +
                "VALUES (@timeInterval,@lastTimeInInterval,@fetchingType); ");

            ScriptQuery sqlQuery = new ScriptQuery(innerScript.ToString());
            // The float is widened to double before binding, and the enum is bound as its int
            // value.
            sqlQuery.AddParameter("timeInterval", (Double)timeInterval);
            sqlQuery.AddParameter("lastTimeInInterval", lastTimeInInterval);
            sqlQuery.AddParameter("fetchingType", (int)fetchingType);

            //Increment the connectionCounter
            _connectionCounter++;

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString))
            {
                dataAgent.ExecuteNonQuery(sqlQuery);
            }

            //Decrement the connectionCounter
            _connectionCounter--;
        }

        /// <summary>
        /// Returns the smallest EndTime stored for any of the given fetch types, or long.MaxValue
        /// when none of them has a row.
        /// </summary>
        public override long GetMinLastFetchHistoricalTime(List<FetchTypeEnum> fetchingTypeList)
        {
            long receivedTime = long.MaxValue;

            // Cast<byte> unboxes each enum value as byte, which requires FetchTypeEnum's
            // underlying type to be byte. The numbers are joined into a literal IN list; for
            // example, types 1 and 3 give "IN (1,3)".
            string fetchingTypesInString = string.Join(",", fetchingTypeList.Cast<byte>());

            SelectQuery sqlQuery = new SelectQuery("SELECT MIN(EndTime) FROM LastTimeReceivedDataForInterval" +
                " WHERE FetchType IN (" + fetchingTypesInString + ");");

            //Increment the connectionCounter
            _connectionCounter++;

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = (DbDataReader)dataAgent.ExecuteReader(sqlQuery))
                {
                    if (reader.Read())
                    {
                        // MIN over no rows is NULL, which keeps the long.MaxValue default.
                        if (!reader.IsDBNull(0))
                        {
                            receivedTime = reader.GetInt64(0);
                        }
                    }
                }
            }

            //Decrement the connectionCounter
            _connectionCounter--;

            return receivedTime;
        }

        /// <summary>
        /// Lists the sync intervals stored in Historicaly_DataMapping for the given parameter by
        /// matching every stored ParameterName that equals the parameter's code except for its
        /// interval part. One entry is added per matching name, and that entry is null when the
        /// interval part cannot be parsed.
        /// </summary>
        public override List<SyncInterval> GetIntervalForParameter(MeasurementParameterBase param)
        {
            List<SyncInterval> syncIntervalList = new List<SyncInterval>();

            string[] parameterParts = param.BuidCodeFromParameter().Split('_');
            StringBuilder innerSBQuery = new StringBuilder();

            // Builds a LIKE pattern from the code's '_' parts. A part starting with IS becomes an
            // escaped literal underscore followed by IS and %. Every other part is preceded by an
            // unescaped underscore, which LIKE treats as any single character.
            for (int i = 0; i < parameterParts.Length; i++)
            {
                if (parameterParts[i].StartsWith("IS"))
                {
                    innerSBQuery.Append(@"\_IS%");
                }
                else
                {
                    innerSBQuery.Append("_" + parameterParts[i]);
                }
            }
            // Drops the leading character, which for a code starting with a non-interval part is
            // the first separator: "A_B_IS1" gives "_A_B\_IS%" and then "A_B\_IS%".
            innerSBQuery = innerSBQuery.Remove(0, 1);

            // The C# literal '\\' hands SQL a single backslash as the escape character, so the \_
            // in the pattern matches only a literal underscore.
            SelectQuery sqlQuery = new SelectQuery("SELECT ParameterName FROM Historicaly_DataMapping WHERE " +
                "ParameterName LIKE @prmWithoutInterval ESCAPE '\\'");
            sqlQuery.AddParameter("prmWithoutInterval", innerSBQuery.ToString());

            {
                //Increment the connectionCounter
                _connectionCounter++;

                using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(this.ConnectionString))
                {
                    dataAgent.OpenConnection();

                    using (DbDataReader reader = (DbDataReader)dataAgent.ExecuteReader(sqlQuery))
                    {
                        while (reader.Read())
                        {
                            // Each result name is split again, and only its first part starting
                            // with IS is read; names without such a part add nothing.
                            parameterParts = reader.GetString(0).Split('_');
                            for (int i = 0; i < parameterParts.Length; i++)
                            {
                                if (parameterParts[i].StartsWith("IS"))
                                {
                                    SyncInterval syncInterval = null;

                                    // An ISX part carries its length after the first three
                                    // characters, parsed as a double. Other parts must name an
                                    // IntervalSynchronized member, and a failed parse adds null.
                                    if (parameterParts[i].StartsWith(IntervalSynchronized.ISX.ToString()))
                                    {
                                        syncInterval = new SyncInterval(Double.Parse(parameterParts[i].Substring(3)));
                                    }
                                    else
                                    {
                                        IntervalSynchronized intervalSynchronized;
                                        if (Enum.TryParse(parameterParts[i], out intervalSynchronized))
                                        {
                                            syncInterval = new SyncInterval(intervalSynchronized);
                                        }
                                    }

                                    syncIntervalList.Add(syncInterval);
                                    break;
                                }
                            }
                        }
                    }
                }
                //Decrement the connectionCounter
                _connectionCounter--;

            }
            return syncIntervalList;
        }
    }
}
