/*
 * Writes batches of measured values into PostgreSQL history tables whose rows are keyed by a
 * TimeID taken from a separate index table of intervals. Each of the three methods first groups
 * the mapped columns by target data table. Then, inside one transaction, it finds or creates the
 * index rows for its intervals and works out their TimeIDs. Finally it builds per-table INSERT, or
 * UPDATE plus INSERT ON CONFLICT DO NOTHING, scripts and runs them all with one ExecuteNonQuery
 * call on a second data agent. All three hold _insertHistoricalDataLock for the whole run and
 * increment _connectionCounter before creating each agent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System.Data.Common;
using Npgsql;
using FENROBEX.Data.Common.Statuses;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    #region FENROBEXPostgreSQLComponentDAL

    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        #region Methods

        /// <summary>
        /// Writes float values for many intervals: values[c][i] is the value for mapList column c
        /// in interval i, where i indexes startTimeList and endTimeList. The start list and mapList
        /// must be non-empty, because element 0 of the sorted interval list and of mapList is read
        /// without a check. The index table name comes from mapList[0] alone.
        /// </summary>
        protected override void InsertHistoricalData(List<long> startTimeList, List<long> endTimeList,
            List<List<float>> values, List<TableNameAndColumnNameAndIndex> mapList)
        {
            // The find-or-create-TimeID phase and the data write both run under the lock shared
            // with the harmonic overloads, so two calls on this instance cannot both see an
            // interval as missing and add it twice.
            lock (_insertHistoricalDataLock)
            {
                // Both count checks run before any connection opens, so a mismatch leaves the
                // database untouched.
                if (startTimeList.Count != endTimeList.Count)
                {
                    throw new Exception("Start time list size must be equal to end time list size");
                }

                // Only the outer count is checked; each inner list must hold at least
                // startTimeList.Count entries, or the per-interval indexing further down throws.
                if (mapList.Count != values.Count)
                {
                    throw new Exception("Map list and values list count must be the same");
                }

                string columnName, tableName;
                // index is the number of intervals, not a position; it bounds every per-interval
                // loop below.
                int index = startTimeList.Count;
                List<TimeIDInfo> timeIDList = new List<TimeIDInfo>();

                for (int iter = 0; iter < index; iter++)
                {
                    // TimeIDInfo keeps the interval's original position, so after sorting the end
                    // time and values can still be fetched from the caller's unsorted lists.
                    TimeIDInfo info = new TimeIDInfo(startTimeList[iter], iter);
                    timeIDList.Add(info);
                }

                //Order the result set baseod on start time            
                timeIDList = timeIDList.OrderBy(p => p.StartTime).ToList();
                // After sorting, the first and last entries give the range for one BETWEEN query.
                // Example: starts 300,100,200 sort to 100,200,300 with Index 2→… original
                // positions 1,2,0, and the query covers 100 to 300.
                long startTimeMin = timeIDList[0].StartTime;
                long startTimeMax = timeIDList[timeIDList.Count - 1].StartTime;

                // Keyed by data table name, so all mapped columns of one table accumulate in a
                // single entry and that table gets one statement per path.
                Dictionary<string, HistoryRegularDataTableColumnsAndValues> valuesColumnsForTable =
                    new Dictionary<string, HistoryRegularDataTableColumnsAndValues>();

                string selectQuery = string.Empty;
                int columnsNum = mapList.Count;
                string historyIndexTableName = mapList[0].HistoricalIndexTableName;
                for (int iter = 0; iter < columnsNum; iter++)
                {
                    TableNameAndColumnNameAndIndex tableColumnIndex = mapList[iter];
                    tableName = tableColumnIndex.TableNameAndColumnName.TableName;
                    columnName = tableColumnIndex.TableNameAndColumnName.ColumnName;

                    //Add to dictionary regular data
                    HistoryRegularDataTableColumnsAndValues columnsAgainstValues;
                    if (valuesColumnsForTable.TryGetValue(tableName, out columnsAgainstValues) == false)
                    {
                        columnsAgainstValues = new HistoryRegularDataTableColumnsAndValues();
                        valuesColumnsForTable.Add(tableName, columnsAgainstValues);
                    }

                    // Each name gets a leading comma so the text can follow "TimeID" directly:
                    // columns a and b give ",a,b" and so "(TimeID,a,b)". The name lists and Values
                    // grow in step, so position p in each refers to the same column.
                    columnsAgainstValues.InsertColumnNames.Append("," + columnName);
                    columnsAgainstValues.UpdateColumnNames.Add(columnName);
                    columnsAgainstValues.NumOfColumnsInTable++;
                    columnsAgainstValues.Values.Add(values[iter]);
                } //end for

                // Raised before the transaction's agent is created and lowered in the finally
                // block below.
                _connectionCounter++;

                List<ScriptQuery> scriptList;
                PostgreSQLDataAgent da = new PostgreSQLDataAgent(ConnectionString);
                da.OpenConnection();
                da.BeginTransaction();
                try
                {
                    scriptList = new List<ScriptQuery>();
                    List<TimeIDInfo> notExistingList = new List<TimeIDInfo>();

                    // The range query returns existing index rows sorted by start time, so they
                    // can be merged with the sorted list in a single pass; the bounds are embedded
                    // as numeric literals.
                    selectQuery = selectQuery + " SELECT TimeID,StartTime,EndTime FROM " + historyIndexTableName + " WHERE StartTime BETWEEN " + startTimeMin.ToString() + " AND " +
                        startTimeMax.ToString() +
                        " ORDER BY StartTime";
                    SelectQuery query = new SelectQuery(selectQuery);

                    //Check which TimeIDs is already stored on DB
                    using (DbDataReader reader = da.ExecuteReader(query))
                    {
                        // listIter is declared outside the row loop, so the walk through the
                        // sorted list resumes where the previous row left it instead of
                        // restarting.
                        int listIter = 0;
                        while (reader.Read())
                        {
                            int timeID = reader.GetInt32(0);
                            long startTime = reader.GetInt64(1);
                            long endTime = reader.GetInt64(2);
                            // List entries with a smaller start than the row's are passed over and
                            // stay not-existing; an equal start marks the entry as existing with
                            // the row's TimeID; a larger start stops and keeps that entry for the
                            // next row. Example: list 100,200,300 and rows 200,300 give 100 new,
                            // 200 and 300 existing. Only StartTime is compared.
                            for (; listIter < index; listIter++)
                            {
                                long startTimeFromList = timeIDList[listIter].StartTime;
                                if (startTimeFromList == startTime)
                                {
                                    timeIDList[listIter].TimeID = timeID;
                                    timeIDList[listIter].WasExist = true;
                                    // break skips the for's own increment, so this step moves past
                                    // the matched entry; a second row with the same start is then
                                    // compared with the next entry, and each entry is matched to
                                    // at most one row.
                                    listIter++;
                                    break;
                                }
                                else if (startTimeFromList > startTime)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    //Handle not existing rows
                    List<long> startTimeNotExistList = new List<long>();
                    List<long> endTimeNotExistList = new List<long>();
                    selectQuery =
                        "INSERT INTO " + historyIndexTableName + "(StartTime, EndTime) VALUES (@start,@end)";

                    // Missing intervals are collected in sorted order; the end time is read
                    // through the original Index because endTimeList was never sorted.
                    for (int iter = 0; iter < index; iter++)
                    {
                        if (timeIDList[iter].WasExist == false)
                        {
                            int nonExistIndex = timeIDList[iter].Index;
                            long tempStartTime = timeIDList[iter].StartTime;
                            long tempEndTime = endTimeList[nonExistIndex];

                            startTimeNotExistList.Add(tempStartTime);
                            endTimeNotExistList.Add(tempEndTime);
                            notExistingList.Add(timeIDList[iter]);
                        }
                    }

                    //Create Query
                    if (notExistingList.Count > 0)
                    {
                        // The start and end lists are filled in step, so the k-th start and the
                        // k-th end belong to the same missing interval.
                        ScriptQuery queryNotExist = new ScriptQuery(selectQuery);
                        queryNotExist.AddMultiValueParameter("start", DBDataType.Long, 0, startTimeNotExistList);
                        queryNotExist.AddMultiValueParameter("end", DBDataType.Long, 0, endTimeNotExistList);
                        scriptList.Add(queryNotExist);
                        // This select joins the insert in the script list, and both run through
                        // one ExecuteReader on the open transaction; it fetches the TimeID of the
                        // earliest missing interval.
                        selectQuery = "SELECT TimeID FROM " + historyIndexTableName + " WHERE StartTime = " +
                            notExistingList[0].StartTime.ToString();
                        queryNotExist = new ScriptQuery(selectQuery);
                        scriptList.Add(queryNotExist);

                        int notExistIter = 0;
                        int notExistingListNum = notExistingList.Count;
                        int temp_TimeID = 0;
                        using (DbDataReader reader = da.ExecuteReader(scriptList))
                        {
                            // Only the first returned row is read; if none comes back, temp_TimeID
                            // stays 0.
                            if (reader.Read())
                            {
                                temp_TimeID = reader.GetInt32(0);
                            }
                        }

                        // TimeIDs for the rest of the missing intervals are derived, not read:
                        // each gets the previous one plus one in sorted order, so they match the
                        // stored rows only when the table numbers the batch consecutively in that
                        // order. Example: three missing intervals and a first TimeID of 500 give
                        // 500, 501, 502.
                        for (; notExistIter < notExistingListNum; notExistIter++)
                        {
                            //Set the correct time index
                            notExistingList[notExistIter].TimeID = temp_TimeID;
                            temp_TimeID++;
                        }
                    } //end if found time inedx not exist

                    // The index rows are committed before any data row is written, so if the later
                    // write fails they stay; the next call then finds them and takes the update
                    // path for those intervals.
                    da.CommitTransaction();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Runs on success and failure alike: the agent is closed and disposed, and the
                    // counter raised before it is lowered.
                    da.CloseConnection();
                    da.Dispose();
                    _connectionCounter--;
                }

                // A fresh list, since the previous one held the index-table scripts that have
                // already run.
                scriptList = new List<ScriptQuery>();

                //look for not exist index
                List<long> timeIDExistList = new List<long>();
                List<long> timeIDNotExistList = new List<long>();
                bool firstTableThatIntersect = false;

                foreach (KeyValuePair<string, HistoryRegularDataTableColumnsAndValues> kv in valuesColumnsForTable)
                {
                    HistoryRegularDataTableColumnsAndValues valuesAndColumns = kv.Value;
                    int numOfColumns = valuesAndColumns.NumOfColumnsInTable;
                    List<List<float>> notExistingValues = new List<List<float>>();
                    List<List<float>> existingValues = new List<List<float>>();

                    // One value list per column for each path: intervals whose index row was new,
                    // and intervals that already existed.
                    for (int iter = 0; iter < numOfColumns; iter++)
                    {
                        notExistingValues.Add(new List<float>());
                        existingValues.Add(new List<float>());
                    }

                    // Intervals are walked in sorted order so each value list lines up with the
                    // TimeID lists, while each value is read through the original Index.
                    for (int iter = 0; iter < index; iter++)
                    {
                        int tempIndex = timeIDList[iter].Index;
                        if (timeIDList[iter].WasExist == false)
                        {
                            for (int valueiter = 0; valueiter < numOfColumns; valueiter++)
                            {
                                var val = valuesAndColumns.Values[valueiter][tempIndex];
                                // Positive or negative infinity is stored as NaN; NaN and finite
                                // values pass through unchanged.
                                if (float.IsInfinity(val))
                                {
                                    val = float.NaN;
                                }

                                notExistingValues[valueiter].Add(val);
                            }

                            if (firstTableThatIntersect == false)
                            {
                                timeIDNotExistList.Add(timeIDList[iter].TimeID);
                            }
                        }
                        else
                        {
                            for (int existIter = 0; existIter < numOfColumns; existIter++)
                            {
                                var val = valuesAndColumns.Values[existIter][tempIndex];
                                if (float.IsInfinity(val))
                                {
                                    val = float.NaN;
                                }

                                existingValues[existIter].Add(val);
                            }

                            if (firstTableThatIntersect == false)
                            {
                                timeIDExistList.Add(timeIDList[iter].TimeID);
                            }
                        }
                    }

                    firstTableThatIntersect = true;

                    //set the queries
                    ScriptQuery queryNotExist = null;
                    ScriptQuery queryExist = null;
                    string insertColumnNames = valuesAndColumns.InsertColumnNames.ToString();
                    string strValues, sbValues;
                    // strValues is appended after @Index in the VALUES list, and sbValues becomes
                    // the SET clause of the UPDATE.
                    valuesAndColumns.GetUpdateAndInsertStr(out strValues, out sbValues);

                    // Intervals with newly created index rows cannot yet have data rows, so a
                    // plain INSERT is used for them.
                    if (timeIDNotExistList.Count > 0)
                    {
                        queryNotExist =
                            new ScriptQuery("INSERT INTO " + kv.Key + " (TimeID" + insertColumnNames +
                                            ") VALUES (@Index" +
                                            strValues + ");");

                        queryNotExist.AddMultiValueParameter("Index", DBDataType.Long, 0, timeIDNotExistList);
                        scriptList.Add(queryNotExist);
                    }

                    // For intervals already indexed, the UPDATE changes any row that exists, and
                    // the INSERT with ON CONFLICT DO NOTHING adds a row where this table has none,
                    // skipping any row that conflicts with one already stored.
                    if (timeIDExistList.Count > 0)
                    {
                        //Create update list and insert list
                        string selectQueryStr = "UPDATE " + kv.Key + " SET " + sbValues +
                                                " WHERE TimeID = @Index;";

                        selectQueryStr = selectQueryStr + "INSERT INTO " + kv.Key + " (TimeID" + insertColumnNames +
                                              ") VALUES (@Index" +
                                              strValues + ")ON CONFLICT DO NOTHING;";

                        queryExist = new ScriptQuery(selectQueryStr);
                        queryExist.AddMultiValueParameter("Index", DBDataType.Long, 0, timeIDExistList);
                        scriptList.Add(queryExist);
                    }

                    //Add parameters
                    for (int pari = 0; pari < numOfColumns; pari++)
                    {
                        if (queryNotExist != null)
                        {
                            queryNotExist.AddMultiValueParameter(valuesAndColumns.GetParamName(pari),
                                                               DBDataType.Double, 0, notExistingValues[pari]);
                        }
                        if (queryExist != null)
                        {
                            queryExist.AddMultiValueParameter(valuesAndColumns.GetParamName(pari),
                                                               DBDataType.Double, 0, existingValues[pari]);
                        }
                    }
                } //next table name to write values

                // The data scripts for every table go to a new agent in a single ExecuteNonQuery
                // call; the variable da is reused for it.
                _connectionCounter++;
                using (da = new PostgreSQLDataAgent(ConnectionString))
                {
                    try
                    {
                        da.ExecuteNonQuery(scriptList);
                    }
                    catch (Exception ex)
                    {
                        // The status is set to Error only for an NpgsqlException whose message
                        // contains "corrupt". The exception is always rethrown with its original
                        // stack.
                        var npgEx = ex as NpgsqlException;
                        if (npgEx != null && npgEx.Message.Contains("corrupt"))
                        {
                            _connectionStatus = DataBaseStatus.Error;
                        }
                        throw;
                    }
                }
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Writes one interval's harmonic byte arrays: harmonicByteArrayData[c], IDList[c] and
        /// SQLParamTypeList[c] all describe mapList column c. Only the first two counts are
        /// compared; IDList and SQLParamTypeList must be at least as long as mapList, or indexing
        /// throws.
        /// </summary>
        protected override void InsertHarmonicHistoricalData(long startTime, long endTime,
            List<byte[]> harmonicByteArrayData, List<short> IDList, List<string> SQLParamTypeList,
            List<TableNameAndColumnNameAndIndex> mapList)
        {
            lock (_insertHistoricalDataLock)
            {
                if (mapList.Count != harmonicByteArrayData.Count)
                {
                    throw new Exception("Map list and values list count must be the same");
                }

                string columnName, tableName;
                Dictionary<string, HistoryHarmonicDataTableColumnsAndValue> valuesColumnsForTable =
                    new Dictionary<string, HistoryHarmonicDataTableColumnsAndValue>();

                string historyIndexTableName = null;
                int columnsNum = mapList.Count;
                for (int iter = 0; iter < columnsNum; iter++)
                {
                    TableNameAndColumnNameAndIndex tableColumnIndex = mapList[iter];
                    tableName = tableColumnIndex.TableNameAndColumnName.TableName;
                    columnName = tableColumnIndex.TableNameAndColumnName.ColumnName;
                    // Overwritten on every pass, so the index table named by the last map entry is
                    // the one used.
                    historyIndexTableName = tableColumnIndex.HistoricalIndexTableName;

                    //Add to dictionary regular data
                    HistoryHarmonicDataTableColumnsAndValue columnsAgainstValues;
                    if (valuesColumnsForTable.TryGetValue(tableName, out columnsAgainstValues) == false)
                    {
                        columnsAgainstValues = new HistoryHarmonicDataTableColumnsAndValue();
                        valuesColumnsForTable.Add(tableName, columnsAgainstValues);
                    }

                    columnsAgainstValues.InsertColumnNames.Append("," + columnName);
                    columnsAgainstValues.UpdateColumnNames.Add(columnName);
                    // The ID stored here later forms the parameter name _SQLParamName plus ID,
                    // which binds each column's byte array; the type text goes into StrValues for
                    // building the VALUES and SET strings.
                    columnsAgainstValues.StrValues.Add(SQLParamTypeList[iter]);
                    columnsAgainstValues.IDList.Add(IDList[iter]);
                    columnsAgainstValues.ByteArrayValues.Add(harmonicByteArrayData[iter]);
                } //end for

                TimeIDInfo timeIDInfo = null;

                _connectionCounter++;
                PostgreSQLDataAgent da = new PostgreSQLDataAgent(ConnectionString);
                da.OpenConnection();
                da.BeginTransaction();
                try
                {
                    // Unlike the list overloads, a match here requires both StartTime and EndTime
                    // to be equal.
                    SelectQuery query = new SelectQuery("SELECT TimeID FROM " + historyIndexTableName + " WHERE StartTime = " +
                        startTime.ToString() + " AND EndTime = " + endTime.ToString());

                    //Check which TimeIDs is already stored on DB
                    bool exists = false;
                    using (DbDataReader reader = da.ExecuteReader(query))
                    {
                        // If several rows match, the TimeID of the last row read is kept, and the
                        // interval counts as existing.
                        while (reader.Read())
                        {
                            exists = true;
                            int timeID = reader.GetInt32(0);
                            timeIDInfo = new TimeIDInfo(timeID, true);
                        }
                    }

                    if (exists == false)
                    {
                        // The insert and SELECT lastval() run as one command; lastval returns the
                        // value most recently produced by a sequence in this session, which is
                        // taken as the new row's TimeID.
                        query = new SelectQuery("INSERT INTO " + historyIndexTableName + "(StartTime, EndTime) VALUES (" +
                            startTime.ToString() + "," + endTime.ToString() + "); " + "SELECT lastval(); ");

                        using (DbDataReader reader = da.ExecuteReader(query))
                        {
                            while (reader.Read())
                            {
                                int timeID = reader.GetInt32(0);
                                timeIDInfo = new TimeIDInfo(timeID, false);
                            }
                        }
                    }
                    // Commits the index row before the data write begins, so it stays even if that
                    // write fails.
                    da.CommitTransaction();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Runs on success and failure alike: the agent is closed and disposed, and the
                    // counter is lowered.
                    da.CloseConnection();
                    da.Dispose();
                    _connectionCounter--;
                }

                List<ScriptQuery> scriptList = new List<ScriptQuery>();

                foreach (KeyValuePair<string, HistoryHarmonicDataTableColumnsAndValue> kv in valuesColumnsForTable)
                {
                    HistoryHarmonicDataTableColumnsAndValue valuesAndColumns = kv.Value;

                    string insertColumnNames = valuesAndColumns.InsertColumnNames.ToString();
                    string strValues, sbValues;
                    kv.Value.GetInsertValuesStringAndUpdateStringForRow(out strValues, out sbValues);

                    int numOfColumns = valuesAndColumns.ByteArrayValues.Count;
                    // timeIDInfo is set when either the select or the insert returned a row. Its
                    // TimeID goes into the SQL text as a literal, while the byte arrays are bound
                    // as parameters.
                    if (timeIDInfo.WasExist == false)
                    {
                        //create not exist values query
                        ScriptQuery queryNotExist = new ScriptQuery("INSERT INTO " + kv.Key + " (TimeID" + insertColumnNames +
                                        ") VALUES (" + timeIDInfo.TimeID.ToString() + strValues + ")");

                        //set parameters
                        for (int iter = 0; iter < numOfColumns; iter++)
                        {
                            byte[] val = valuesAndColumns.ByteArrayValues[iter];

                            // The parameter name is _SQLParamName plus the column's ID, which
                            // pairs each byte array with its placeholder in strValues.
                            queryNotExist.AddParameter(_SQLParamName + valuesAndColumns.IDList[iter].ToString(), val);
                        }

                        scriptList.Add(queryNotExist);
                    }
                    else
                    {
                        //create exist values update query
                        ScriptQuery queryExist =
                         new ScriptQuery("UPDATE " + kv.Key + " SET " + sbValues +
                                        " WHERE TimeID = " +
                                        timeIDInfo.TimeID.ToString());

                        //set parameters
                        for (int iter = 0; iter < numOfColumns; iter++)
                        {
                            byte[] val = valuesAndColumns.ByteArrayValues[iter];
                            queryExist.AddParameter(_SQLParamName + valuesAndColumns.IDList[iter].ToString(), val);
                        }

                        scriptList.Add(queryExist);

                        //Handle insert
                        queryExist =
                            new ScriptQuery("INSERT INTO " + kv.Key + " (TimeID" + insertColumnNames +
                                           ") VALUES (" + timeIDInfo.TimeID.ToString() + strValues + ") ON CONFLICT DO NOTHING");

                        //set parameters
                        for (int iter = 0; iter < numOfColumns; iter++)
                        {
                            byte[] val = valuesAndColumns.ByteArrayValues[iter];
                            queryExist.AddParameter(_SQLParamName + valuesAndColumns.IDList[iter].ToString(), val);
                        }

                        scriptList.Add(queryExist);
                    }
                } //next table name to write values


                // Every table's scripts run in one ExecuteNonQuery call on a new agent.
                _connectionCounter++;
                using (da = new PostgreSQLDataAgent(ConnectionString))
                {
                    da.ExecuteNonQuery(scriptList);
                }
                _connectionCounter--;
            }
        }

        /// <summary>
        /// Writes harmonic byte arrays for many intervals. harmonicByteArrayData[c][i] is the array
        /// for column c in interval i. It follows the same steps as the regular
        /// InsertHistoricalData overload, and also runs under _insertHistoricalDataLock.
        /// </summary>
        protected override void InsertHarmonicHistoricalData(List<long> startTimeList, List<long> endTimeList,
            List<List<byte[]>> harmonicByteArrayData, List<TableNameAndColumnNameAndIndex> mapList)
        {
            // The whole method runs under the same lock as the other two overloads.
            lock (_insertHistoricalDataLock)
            {
            if (startTimeList.Count != endTimeList.Count)
            {
                throw new Exception("Start time list size must be equal to end time list size");
            }

            // Only the outer count is checked; each column's inner list must hold at least
            // startTimeList.Count byte arrays, or the per-interval indexing below throws.
            if (mapList.Count != harmonicByteArrayData.Count)
            {
                throw new Exception("Map list and values list count must be the same");
            }

            string columnName, tableName;
            int index = startTimeList.Count;
            List<TimeIDInfo> timeIDList = new List<TimeIDInfo>();

            for (int iter = 0; iter < index; iter++)
            {
                // The original position is kept, so after sorting, end times and byte arrays can
                // still be found in the caller's unsorted lists.
                TimeIDInfo info = new TimeIDInfo(startTimeList[iter], iter);
                timeIDList.Add(info);
            }

            //Order the result set baseod on start time            
            timeIDList = timeIDList.OrderBy(p => p.StartTime).ToList();
            long startTimeMin = timeIDList[0].StartTime;
            long startTimeMax = timeIDList[timeIDList.Count - 1].StartTime;

            Dictionary<string, HistoryHarmonicDataTableColumnsAndValues> valuesColumnsForTable =
                new Dictionary<string, HistoryHarmonicDataTableColumnsAndValues>();

            string selectQuery = string.Empty;
            HashSet<string> histroyIndexTableNames = new HashSet<string>();
            int columnsNum = mapList.Count;
            // Only the first map entry's index table is used, both for the lookup and for the
            // inserts.
            string historyIndexTableName = mapList[0].HistoricalIndexTableName;
            for (int iter = 0; iter < columnsNum; iter++)
            {
                TableNameAndColumnNameAndIndex tableColumnIndex = mapList[iter];
                tableName = tableColumnIndex.TableNameAndColumnName.TableName;
                columnName = tableColumnIndex.TableNameAndColumnName.ColumnName;

                //Add to dictionary regular data
                HistoryHarmonicDataTableColumnsAndValues columnsAgainstValues;
                if (valuesColumnsForTable.TryGetValue(tableName, out columnsAgainstValues) == false)
                {
                    columnsAgainstValues = new HistoryHarmonicDataTableColumnsAndValues();
                    valuesColumnsForTable.Add(tableName, columnsAgainstValues);
                    histroyIndexTableNames.Add(historyIndexTableName);
                }

                columnsAgainstValues.InsertColumnNames.Append("," + columnName);
                columnsAgainstValues.UpdateColumnNames.Add(columnName);
                columnsAgainstValues.NumOfColumnsInTable++;
                // Each column adds its whole per-interval list, so ByteArrayValues[c][i] is column
                // c in original interval i.
                columnsAgainstValues.ByteArrayValues.Add(harmonicByteArrayData[iter]);
            } //end for

            _connectionCounter++;

            List<ScriptQuery> scriptList;
            PostgreSQLDataAgent da = new PostgreSQLDataAgent(ConnectionString);
            da.OpenConnection();
            da.BeginTransaction();
            try
            {
                scriptList = new List<ScriptQuery>();
                List<TimeIDInfo> notExistingList = new List<TimeIDInfo>();

                // Existing index rows within the sorted start range are fetched in start order for
                // a single merge pass, as in the float overload.
                selectQuery = "SELECT TimeID,StartTime,EndTime FROM " + historyIndexTableName +
                    " WHERE StartTime BETWEEN " + startTimeMin.ToString() + " AND " +
                    startTimeMax.ToString() +
                    " ORDER BY StartTime";
                SelectQuery query = new SelectQuery(selectQuery);

                //Check which TimeIDs is already stored on DB
                using (DbDataReader reader = da.ExecuteReader(query))
                {
                    int listIter = 0;
                    while (reader.Read())
                    {
                        int timeID = reader.GetInt32(0);
                        long startTime = reader.GetInt64(1);
                        long endTime = reader.GetInt64(2);
                        // The same merge walk: smaller list starts stay not-existing, an equal
                        // start takes the row's TimeID, and a larger start waits for the next row;
                        // only StartTime is compared.
                        for (; listIter < index; listIter++)
                        {
                            long startTimeFromList = timeIDList[listIter].StartTime;
                            if (startTimeFromList == startTime)
                            {
                                timeIDList[listIter].TimeID = timeID;
                                timeIDList[listIter].WasExist = true;
                                listIter++;
                                break;
                            }
                            else if (startTimeFromList > startTime)
                            {
                                break;
                            }
                        }
                    }
                }

                //Handle not existing rows
                List<long> startTimeNotExistList = new List<long>();
                List<long> endTimeNotExistList = new List<long>();
                selectQuery =
                    "INSERT INTO " + historyIndexTableName + "(StartTime, EndTime) VALUES (@start,@end)";
                for (int iter = 0; iter < index; iter++)
                {
                    if (timeIDList[iter].WasExist == false)
                    {
                        int nonExistIndex = timeIDList[iter].Index;
                        long tempStartTime = timeIDList[iter].StartTime;
                        // endTimeList is unsorted, so the end time is read through the interval's
                        // original Index.
                        long tempEndTime = endTimeList[nonExistIndex];

                        startTimeNotExistList.Add(tempStartTime);
                        endTimeNotExistList.Add(tempEndTime);
                        notExistingList.Add(timeIDList[iter]);
                    }
                }

                //Create query
                if (notExistingList.Count > 0)
                {
                    ScriptQuery queryNotExist = new ScriptQuery(selectQuery);
                    queryNotExist.AddMultiValueParameter("start", DBDataType.Long, 0, startTimeNotExistList);
                    queryNotExist.AddMultiValueParameter("end", DBDataType.Long, 0, endTimeNotExistList);
                    scriptList.Add(queryNotExist);

                    selectQuery = "SELECT TimeID FROM " + historyIndexTableName + " WHERE StartTime = " +
                        notExistingList[0].StartTime.ToString();
                    queryNotExist = new ScriptQuery(selectQuery);
                    scriptList.Add(queryNotExist);

                    int notExistIter = 0;
                    int notExistingListNum = notExistingList.Count;
                    int temp_TimeID = 0;
                    // The while loop keeps the TimeID of the last row read, where the float
                    // overload keeps the first; if no row comes back, numbering starts at 0.
                    using (DbDataReader reader = da.ExecuteReader(scriptList))
                    {
                        while (reader.Read())
                        {
                            temp_TimeID = reader.GetInt32(0);
                        }
                    }

                    // TimeIDs are derived as consecutive integers from the one read, in sorted
                    // order. Example: a read value of 80 and two missing intervals give 80 and 81.
                    for (; notExistIter < notExistingListNum; notExistIter++)
                    {
                        //Set the correct time index
                        notExistingList[notExistIter].TimeID = temp_TimeID;
                        temp_TimeID++;
                    }
                } //end if found time inedx not exist

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Here the commit sits in the finally block, so it runs whether or not the try
                // block threw, just before the connection closes.
                da.CommitTransaction();
                da.CloseConnection();
                da.Dispose();
                _connectionCounter--;
            }

            // Despite the names, updateTimeIndexList holds TimeIDs of newly indexed intervals,
            // which get a plain INSERT. insertTimeIndexList holds TimeIDs of intervals that
            // already existed, which get UPDATE plus INSERT ON CONFLICT DO NOTHING. The byte-array
            // column lists and queryUpdate/queryInsert follow the same swap.
            List<long> updateTimeIndexList = new List<long>();
            List<long> insertTimeIndexList = new List<long>();
            // The TimeID lists are shared by all tables and filled only on the first table's pass,
            // since every table walks the same sorted intervals.
            bool firstTableThatIntersect = false;
            scriptList = new List<ScriptQuery>();
            foreach (KeyValuePair<string, HistoryHarmonicDataTableColumnsAndValues> kv in valuesColumnsForTable)
            {
                HistoryHarmonicDataTableColumnsAndValues valuesAndColumns = kv.Value;
                int numOfColumns = valuesAndColumns.NumOfColumnsInTable;
                List<List<byte[]>> updateBytearrayColumns = new List<List<byte[]>>();
                List<List<byte[]>> insertBytearrayColumns = new List<List<byte[]>>();
                for (int iter = 0; iter < numOfColumns; iter++)
                {
                    updateBytearrayColumns.Add(new List<byte[]>());
                    insertBytearrayColumns.Add(new List<byte[]>());
                }

                // The walk is in sorted order, so the byte-array lists stay aligned with the
                // TimeID lists; the byte arrays themselves are read through the original Index.
                for (int iter = 0; iter < index; iter++)
                {
                    int tempIndex = timeIDList[iter].Index;
                    if (timeIDList[iter].WasExist == false)
                    {
                        for (int valueiter = 0; valueiter < numOfColumns; valueiter++)
                        {
                            updateBytearrayColumns[valueiter].Add(valuesAndColumns.ByteArrayValues[valueiter][tempIndex]);
                        }

                        if (firstTableThatIntersect == false)
                        {
                            updateTimeIndexList.Add(timeIDList[iter].TimeID);
                        }
                    }
                    else
                    {
                        for (int existIter = 0; existIter < numOfColumns; existIter++)
                        {
                            insertBytearrayColumns[existIter].Add(valuesAndColumns.ByteArrayValues[existIter][tempIndex]);
                        }

                        if (firstTableThatIntersect == false)
                        {
                            insertTimeIndexList.Add(timeIDList[iter].TimeID);
                        }
                    }
                }

                firstTableThatIntersect = true;

                //set the queries

                ScriptQuery queryUpdate = null;
                ScriptQuery queryInsert = null;
                string insertColumnNames = valuesAndColumns.InsertColumnNames.ToString();

                string strValues, sbValues;
                // strValues follows @Index in the VALUES list, and sbValues becomes the SET clause
                // of the UPDATE.
                valuesAndColumns.GetUpdateAndInsertStr(out strValues, out sbValues);

                if (updateTimeIndexList.Count > 0)
                {
                    queryUpdate =
                        new ScriptQuery("INSERT INTO " + kv.Key + " (TimeID" + insertColumnNames +
                                        ") VALUES (@Index" + strValues + ");");

                    queryUpdate.AddMultiValueParameter("Index", DBDataType.Long, 0, updateTimeIndexList);
                    scriptList.Add(queryUpdate);
                }

                if (insertTimeIndexList.Count > 0)
                {
                    //Create update list and insert list
                    string selectQueryStr = "UPDATE " + kv.Key + " SET " + sbValues +
                                            " WHERE TimeID = @Index;";

                    selectQueryStr = selectQueryStr + "INSERT INTO " + kv.Key + " (TimeID" + insertColumnNames +
                                          ") VALUES (@Index" +
                                          strValues + ") ON CONFLICT DO NOTHING";


                    queryInsert = new ScriptQuery(selectQueryStr);
                    queryInsert.AddMultiValueParameter("Index", DBDataType.Long, 0, insertTimeIndexList);
                    scriptList.Add(queryInsert);
                }


                //Add parameters
                for (int pari = 0; pari < numOfColumns; pari++)
                {
                    if (queryUpdate != null)
                    {
                        queryUpdate.AddMultiValueParameter(valuesAndColumns.GetParamName(pari),
                                                           DBDataType.ByteArray, 0, updateBytearrayColumns[pari]);
                    }
                    if (queryInsert != null)
                    {
                        queryInsert.AddMultiValueParameter(valuesAndColumns.GetParamName(pari),
                                                           DBDataType.ByteArray, 0, insertBytearrayColumns[pari]);
                    }
                }
            } //next table name to write values

            _connectionCounter++;

            // Every table's scripts go to a new agent in one ExecuteNonQuery call; unlike the
            // float overload, no exception here sets the connection status.
            using (da = new PostgreSQLDataAgent(ConnectionString))
            {
                da.ExecuteNonQuery(scriptList);
            }
            _connectionCounter--;
            }
        }

        #endregion Methods
    }

    #endregion FENROBEXPostgreSQLComponentDAL
}
