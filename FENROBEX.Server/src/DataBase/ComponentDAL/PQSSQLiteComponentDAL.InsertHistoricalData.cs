/*
 * Stores measurement values in SQLite tables whose rows are keyed by a TimeID, and checks whether
 * a group has entries in the historical data mapping. Each write method first groups the incoming
 * columns by target table. It then finds or creates the TimeID rows for the time range in the
 * mapping's index table, using a transaction on one connection. Finally it runs per-table INSERT,
 * or UPDATE plus INSERT OR IGNORE, scripts on a second connection. _connectionCounter is raised
 * for the life of every data agent. The batch and harmonic writers hold _insertHistoricalDataLock
 * for their whole run.
 */
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Returns true when at least one Historicaly_DataMapping row has a ParameterName that
        /// starts with the group's prefix. It only checks for rows and never reads the values.
        /// </summary>
        public override bool IsGroupExistsInHistoricalMapping(Group group)
        {
            string groupString = string.Empty;

            // Harmonic groups are stored under a MULTI_STD_ prefix and all others under STD_. The
            // trailing % makes the LIKE a prefix match, so a group whose ToString() is "X" matches
            // every name starting with "STD_X".
            if (group.IsHarmonic())
            {
                groupString = String.Concat("MULTI_STD_", group.ToString(), "%");
            }
            else
            {
                groupString = String.Concat("STD_", group.ToString(), "%");
            }
            SelectQuery query = new SelectQuery("SELECT ParameterName FROM Historicaly_DataMapping WHERE ParameterName LIKE @group".ToString());
            query.AddParameter("group", groupString);
            // The counter is raised before the agent exists and lowered in the finally block, so
            // it also comes back down when the query throws.
            _connectionCounter++;
            SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString);
            bool rv = false;
            try
            {
                dataAgent.OpenConnection();
                using (DbDataReader dr = dataAgent.ExecuteReader(query))
                {
                    if (dr.HasRows)
                    {
                        rv = true;
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
            return rv;
        }


        /// <summary>
        /// Writes one time point: values[i] belongs to the column described by mapList[i]. The
        /// TimeID for the start/end pair is found or created first, and then one script per target
        /// table writes the row under that TimeID.
        /// </summary>
        protected override void InsertHistoricalData(long startTime, long endTime, List<float> values, List<TableNameAndColumnNameAndIndex> mapList)
        {
            // The two lists are read in parallel by position, so a length mismatch is rejected
            // before anything is written.
            if (mapList.Count != values.Count) throw new Exception("Map list and values list count must be the same");
            string tableName;
            string columnName;
            HistoryRegularDataTableColumnsAndValue d;
            Dictionary<string, HistoryRegularDataTableColumnsAndValue> tableNameToColumns =
                new Dictionary<string, HistoryRegularDataTableColumnsAndValue>();
            string parameterString = string.Empty;
            HashSet<string> parameterNameList = new HashSet<string>();
            string historicalMappingIndexTableName = null;
            int length = mapList.Count;
            // Groups columns by table, so that each table gets a single statement covering all of
            // its columns. The index table name is overwritten on each pass, so only the last
            // entry's HistoricalIndexTableName is used below.
            for (int i = 0; i < length; i++)
            {
                var m = mapList[i];
                tableName = m.TableNameAndColumnName.TableName;
                columnName = m.TableNameAndColumnName.ColumnName;
                historicalMappingIndexTableName = m.HistoricalIndexTableName;
                if (!tableNameToColumns.TryGetValue(tableName, out d))
                {
                    d = new HistoryRegularDataTableColumnsAndValue();
                    tableNameToColumns.Add(tableName, d);
                }
                // Column names build up with a leading comma, for example ",A,B", so they can be
                // appended directly after "TimeID" in the INSERT column list.
                d.InsertColumnNames.Append("," + columnName);
                d.UpdateColumnNames.Add(columnName);
                d.Values.Add(values[i]);
            }
            TimeIDInfo insertInfo = null;
            _connectionCounter++;
            SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString);
            dataAgent.OpenConnection();
            dataAgent.BeginTransaction();
            try
            {
                // The lookup needs both StartTime and EndTime to match. A range with the same
                // start but a different end is treated as new and gets its own TimeID.
                SelectQuery selectTimeIDQuery = new SelectQuery("SELECT TimeID FROM " + historicalMappingIndexTableName + " WHERE StartTime = @startTime AND EndTime = @endTime;");
                selectTimeIDQuery.AddParameter("startTime", startTime);
                selectTimeIDQuery.AddParameter("endTime", endTime);
                bool wasAlreadyExist = false;
                using (DbDataReader dr = dataAgent.ExecuteReader(selectTimeIDQuery))
                {
                    // If several rows match, the last one read wins. In every case the TimeID is
                    // marked as already existing, which turns the later writes into updates.
                    while (dr.Read())
                    {
                        wasAlreadyExist = true;
                        insertInfo = new TimeIDInfo(dr.GetInt32(0), true);
                    }
                }
                if (!wasAlreadyExist)
                {
                    // The insert and last_insert_rowid() run in one command on the same
                    // connection, so the returned id is the row just added. It is marked as not
                    // existing, so the tables get plain INSERTs.
                    selectTimeIDQuery = new SelectQuery("INSERT INTO " + historicalMappingIndexTableName + "(StartTime, EndTime) VALUES (@startTime, @endTime); " +
                    "SELECT last_insert_rowid(); ");
                    selectTimeIDQuery.AddParameter("startTime", startTime);
                    selectTimeIDQuery.AddParameter("endTime", endTime);
                    using (DbDataReader dr = dataAgent.ExecuteReader(selectTimeIDQuery))
                    {
                        while (dr.Read())
                        {
                            insertInfo = new TimeIDInfo(dr.GetInt32(0), false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // The TimeID work is committed and its connection is released before any table
                // statement is built. The table writes below then run on a separate agent outside
                // that transaction.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }

            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();
            int length2 = tableNameToColumns.Count;
            foreach (var tableNameToCol in tableNameToColumns)
            {
                string str = tableNameToCol.Value.InsertColumnNames.ToString();
                string valueStr;
                string updateStr;
                List<string> colNameList;
                List<float> valueList;
                tableNameToCol.Value.GetInsertValuesStringAndUpdateStringForRow(out valueStr, out updateStr, out colNameList, out valueList);
                ScriptQuery query;
                // For a new TimeID no table can hold a row for it yet, so a plain INSERT is
                // enough.
                if (!insertInfo.WasExist)
                {
                    {
                        query = new ScriptQuery("INSERT INTO " + tableNameToCol.Key + " (TimeID" + str + ") VALUES (@timeID" + valueStr + ")");
                        query.AddParameter("timeID", insertInfo.TimeID);
                        for (int i = 0; i < colNameList.Count; i++)
                        {
                            // The float values are widened to double before binding. Parameter
                            // names come from the column name list returned with valueStr, so
                            // placeholders and values match by position.
                            query.AddParameter(colNameList[i], (double)valueList[i]);
                        }
                        scriptQueryList.Add(query);
                    }
                }
                else
                {
                    // For an existing TimeID the UPDATE changes the row if this table already has
                    // it. The INSERT OR IGNORE that follows creates the row when this table has
                    // none for that TimeID and does nothing otherwise, so both cases end with the
                    // new values stored.
                    query = new ScriptQuery("UPDATE " + tableNameToCol.Key + " SET " + updateStr + " WHERE TimeID = @timeID");
                    query.AddParameter("timeID", insertInfo.TimeID);
                    for (int i = 0; i < colNameList.Count; i++)
                    {
                        query.AddParameter(colNameList[i], (double)valueList[i]);
                    }
                    scriptQueryList.Add(query);
                    {
                        query = new ScriptQuery("INSERT OR IGNORE INTO " + tableNameToCol.Key + " (TimeID" + str + ") VALUES (@timeID" + valueStr + ");");
                        query.AddParameter("timeID", insertInfo.TimeID);
                        for (int i = 0; i < colNameList.Count; i++)
                        {
                            query.AddParameter(colNameList[i], (double)valueList[i]);
                        }
                        scriptQueryList.Add(query);
                    }
                }
            }
            _connectionCounter++;
            // All per-table queries are handed to a fresh agent in one ExecuteNonQuery call, in
            // the order they were added.
            using (SQLiteDataAgent dataAgent2 = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent2.ExecuteNonQuery(scriptQueryList);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Writes many time points at once. startTimeList[k] and endTimeList[k] describe point k,
        /// and values[i][k] is the value of mapList[i]'s column at point k. Existing TimeIDs are
        /// matched by start time alone, new ones are inserted in bulk, and per-table scripts then
        /// write all points.
        /// </summary>
        protected override void InsertHistoricalData(List<long> startTimeList, List<long> endTimeList, List<List<float>> values, List<TableNameAndColumnNameAndIndex> mapList)
        {
            // Holding the lock keeps the bulk TimeID assignment below from interleaving with
            // another batch or harmonic insert in this instance.
            lock (_insertHistoricalDataLock)
            {
                if (startTimeList.Count != endTimeList.Count) throw new Exception("Start time list size must be equal to end time list size");
                if (mapList.Count != values.Count) throw new Exception("Map list and values list count must be the same");

                string tableName;
                string columnName;
                int mapListLength = startTimeList.Count;
                List<TimeIDInfo> timeInfoListSorted = new List<TimeIDInfo>();
                for (int i = 0; i < mapListLength; i++)
                {
                    // Each entry keeps its original position in Index, so after sorting, values
                    // and end times can still be found by the caller's order.
                    TimeIDInfo timeInfo = new TimeIDInfo(startTimeList[i], i);
                    timeInfoListSorted.Add(timeInfo);
                }
                // Sorting by start time makes the merge with the ordered database rows below a
                // single forward pass. An empty start time list makes the [0] access below throw.
                timeInfoListSorted = timeInfoListSorted.OrderBy(p => p.StartTime).ToList();
                long minStartTime = timeInfoListSorted[0].StartTime;
                long maxStartTime = timeInfoListSorted[timeInfoListSorted.Count - 1].StartTime;

                HistoryRegularDataTableColumnsAndValues d;
                Dictionary<string, HistoryRegularDataTableColumnsAndValues> tableNameToColumns =
                    new Dictionary<string, HistoryRegularDataTableColumnsAndValues>();
                string parameterString = string.Empty;
                int mapsLength = mapList.Count;
                // The index table name comes from the first map entry only, so an empty mapList
                // throws here.
                string historicalMappingIndexTableName = mapList[0].HistoricalIndexTableName;
                for (int i = 0; i < mapsLength; i++)
                {
                    var m = mapList[i];
                    tableName = m.TableNameAndColumnName.TableName;
                    columnName = m.TableNameAndColumnName.ColumnName;
                    if (!tableNameToColumns.TryGetValue(tableName, out d))
                    {
                        d = new HistoryRegularDataTableColumnsAndValues();
                        tableNameToColumns.Add(tableName, d);
                    }
                    d.InsertColumnNames.Append("," + columnName);
                    d.UpdateColumnNames.Add(columnName);
                    // NumOfColumnsInTable counts how many columns were added, and Values[j] is the
                    // full per-time-point list for the j-th column of this table.
                    d.NumOfColumnsInTable++;
                    d.Values.Add(values[i]);
                }
                _connectionCounter++;
                SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString);
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                try
                {
                    List<ScriptQuery> tableScriptQueryList = new List<ScriptQuery>();
                    List<TimeIDInfo> timeInfoListToInsert = new List<TimeIDInfo>();
                    // Reads every existing index row whose start time lies in the batch's range,
                    // ordered by StartTime to match the sorted input.
                    parameterString += " SELECT TimeID,StartTime,EndTime FROM " + historicalMappingIndexTableName + " WHERE StartTime BETWEEN @firstStartTime AND @lastStartTime ORDER BY StartTime";
                    SelectQuery selectTimeIDQuery = new SelectQuery(parameterString);
                    selectTimeIDQuery.AddParameter("firstStartTime", minStartTime);
                    selectTimeIDQuery.AddParameter("lastStartTime", maxStartTime);
                    using (DbDataReader dr = dataAgent.ExecuteReader(selectTimeIDQuery))
                    {
                        // Merge walk over two sorted sequences. For each database row the index
                        // moves past smaller input start times, which stay new, and stops at a
                        // larger one. For input starts 10, 20, 30 and database rows 20, 30, entry
                        // 10 is skipped, 20 and 30 are matched, and only 10 stays new.
                        int unsignedIndex = 0;
                        while (dr.Read())
                        {
                            // The TimeID is read as a 32-bit integer and widened. Later it is
                            // narrowed again because TimeIDInfo.TimeID is an int.
                            long timeID = dr.GetInt32(0);
                            long start = dr.GetInt64(1);
                            for (; unsignedIndex < mapListLength; unsignedIndex++)
                            {
                                long st = timeInfoListSorted[unsignedIndex].StartTime;
                                if (st == start)
                                {
                                    timeInfoListSorted[unsignedIndex].TimeID = (int)timeID;
                                    timeInfoListSorted[unsignedIndex].WasExist = true;
                                    // The index is advanced past the matched entry before
                                    // breaking, because the for loop's own increment does not run
                                    // on break. The next database row then starts at the following
                                    // input entry.
                                    unsignedIndex++;
                                    break;
                                }
                                else if (st > start)
                                {
                                    break;
                                }
                            }

                        }
                    }
                    List<long> startTimeToInsert = new List<long>();
                    List<long> endTimeToInsert = new List<long>();
                    parameterString = "INSERT INTO " + historicalMappingIndexTableName + "(StartTime, EndTime) VALUES (@start,@end)";
                    // New time points are collected in sorted start-time order. Each end time is
                    // taken from endTimeList through the entry's original index, because only
                    // start times were sorted.
                    for (int i = 0; i < mapListLength; i++)
                    {
                        if (timeInfoListSorted[i].WasExist != true)
                        {
                            int index = timeInfoListSorted[i].Index;
                            long start = timeInfoListSorted[i].StartTime;
                            long end = endTimeList[index];
                            startTimeToInsert.Add(start);
                            endTimeToInsert.Add(end);
                            timeInfoListToInsert.Add(timeInfoListSorted[i]);
                        }
                    }
                    if (timeInfoListToInsert.Count > 0)
                    {
                        var query = new ScriptQuery(parameterString);
                        query.AddMultiValueParameter("start", DBDataType.Long, 0, startTimeToInsert);
                        query.AddMultiValueParameter("end", DBDataType.Long, 0, endTimeToInsert);
                        tableScriptQueryList.Add(query);

                        // Within the same transaction the inserts run first, and then the TimeID
                        // of the first new start time is read back in one reader call.
                        parameterString = "SELECT TimeID FROM " + historicalMappingIndexTableName + " WHERE StartTime = @startTime";
                        query = new ScriptQuery(parameterString);
                        query.AddParameter("startTime", timeInfoListToInsert[0].StartTime);
                        tableScriptQueryList.Add(query);
                        int count = timeInfoListToInsert.Count;
                        int timeID = 0;
                        using (DbDataReader dr = dataAgent.ExecuteReader(tableScriptQueryList))
                        {
                            if (dr.Read())
                            {
                                timeID = dr.GetInt32(0);
                            }
                        }
                        // New entries get consecutive TimeIDs counting up from the id read back:
                        // if the first one is 57, the next two get 58 and 59. This holds only when
                        // the bulk insert gives rows ascending ids in the same order as
                        // timeInfoListToInsert.
                        for (int i = 0; i < count; i++)
                        {
                            timeInfoListToInsert[i].TimeID = timeID;
                            timeID++;
                        }
                    }

                    // The commit is reached only when every step above succeeded. In the finally
                    // block the connection is then closed and the counter lowered.
                    dataAgent.CommitTransaction();
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();
                    _connectionCounter--;
                }

                List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();
                int length5 = tableNameToColumns.Count;
                List<long> insertTimeIDList = new List<long>();
                List<long> updateTimeIDList = new List<long>();
                // Every table shares the same time points, so the insert and update TimeID lists
                // are filled only while the first table is processed and are reused for the rest.
                bool wasFillTimeList = false;
                var strB = new StringBuilder();
                foreach (var tableNameToCol in tableNameToColumns)
                {
                    HistoryRegularDataTableColumnsAndValues v = tableNameToCol.Value;
                    int numOfCoulmns = v.NumOfColumnsInTable;
                    List<List<float>> values2Insert = new List<List<float>>();
                    List<List<float>> values2Update = new List<List<float>>();
                    for (int i = 0; i < numOfCoulmns; i++)
                    {
                        values2Insert.Add(new List<float>());
                        values2Update.Add(new List<float>());
                    }

                    // Values are split by whether their time point already had a TimeID. The j-th
                    // list of values2Insert or values2Update stays aligned by position with
                    // insertTimeIDList or updateTimeIDList.
                    for (int i = 0; i < mapListLength; i++)
                    {
                        int index = timeInfoListSorted[i].Index;
                        if (timeInfoListSorted[i].WasExist != true)
                        {
                            for (int j = 0; j < numOfCoulmns; j++)
                            {
                                float val = v.Values[j][index];
                                // Positive and negative infinity are both stored as NaN. A NaN
                                // value that arrives as input is left as it is.
                                if (float.IsInfinity(val))
                                {
                                    val = float.NaN;
                                }
                                values2Insert[j].Add(val);
                            }

                            if (!wasFillTimeList)
                            {
                                insertTimeIDList.Add(timeInfoListSorted[i].TimeID);
                            }
                        }
                        else
                        {
                            for (int j = 0; j < numOfCoulmns; j++)
                            {
                                float val = v.Values[j][index];
                                if (float.IsInfinity(val))
                                {
                                    val = float.NaN;
                                }
                                values2Update[j].Add(val);
                            }

                            if (!wasFillTimeList)
                            {
                                updateTimeIDList.Add(timeInfoListSorted[i].TimeID);
                            }
                        }
                    }
                    wasFillTimeList = true;
                    ScriptQuery query = null;
                    ScriptQuery query2 = null;
                    string inStr = v.InsertColumnNames.ToString();
                    string valueStr, updateStr;
                    v.GetUpdateAndInsertStr(out valueStr, out updateStr);
                    // One INSERT per table with TimeID bound as a list parameter named Index. It
                    // runs only when at least one time point was new.
                    if (insertTimeIDList.Count > 0)
                    {
                        query = new ScriptQuery("INSERT INTO " + tableNameToCol.Key + " (TimeID" + inStr + ") VALUES (@Index" + valueStr + ");");
                        query.AddMultiValueParameter("Index", DBDataType.Long, 0, insertTimeIDList);
                        scriptQueryList.Add(query);
                    }
                    if (updateTimeIDList.Count > 0)
                    {
                        // For existing TimeIDs the UPDATE and the INSERT OR IGNORE share one
                        // script and one Index list. A table that has no row for that TimeID still
                        // gets one, and a table that has a row gets it updated.
                        string scriptStri = "UPDATE " + tableNameToCol.Key + " SET " + updateStr + " WHERE TimeID = @Index;";
                            scriptStri += "INSERT OR IGNORE INTO " + tableNameToCol.Key + " (TimeID" + inStr + ") VALUES (@Index" + valueStr + ")";
                        query2 = new ScriptQuery(scriptStri);
                        query2.AddMultiValueParameter("Index", DBDataType.Long, 0, updateTimeIDList);
                        scriptQueryList.Add(query2);
                    }
                    // Each column's value list is bound under the name returned by
                    // GetParamName(j), with one list per query. This must line up with the
                    // placeholders built by GetUpdateAndInsertStr.
                    for (int j = 0; j < numOfCoulmns; j++)
                    {
                        if (query != null)
                        {
                            query.AddMultiValueParameter(v.GetParamName(j), DBDataType.Double, 0, values2Insert[j]);
                        }
                        if (query2 != null)
                        {
                            query2.AddMultiValueParameter(v.GetParamName(j), DBDataType.Double, 0, values2Update[j]);
                        }
                    }
                }
                _connectionCounter++;
                // The per-table scripts run on a fresh agent after the TimeID transaction has
                // already been committed.
                using (SQLiteDataAgent dataAgent2 = new SQLiteDataAgent(ConnectionString))
                {
                    try
                    {
                        dataAgent2.ExecuteNonQuery(scriptQueryList);
                    }
                    catch (Exception e)
                    {
                        var e1 = e as SQLiteException;
                        // A corrupt-database result code marks the connection status as Error
                        // before the exception is passed on; other errors are rethrown without a
                        // status change.
                        if (e1 != null && e1.ResultCode == SQLiteErrorCode.Corrupt)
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
        /// Writes one time point of harmonic data stored as byte arrays. harmonicByteArrayData[i],
        /// IDList[i] and SQLParamTypeList[i] all belong to mapList[i]. The TimeID lookup matches
        /// the single-point float writer, but here the commit happens inside the try block.
        /// </summary>
        protected override void InsertHarmonicHistoricalData(long startTime, long endTime, List<byte[]> harmonicByteArrayData,
            List<short> IDList, List<string> SQLParamTypeList, List<TableNameAndColumnNameAndIndex> mapList)
        {
            lock (_insertHistoricalDataLock)
            {
                if (mapList.Count != harmonicByteArrayData.Count) throw new Exception("Map list and values list count must be the same");
                string tableName;
                string columnName;
                HistoryHarmonicDataTableColumnsAndValue dic;
                Dictionary<string, HistoryHarmonicDataTableColumnsAndValue> tableNameToColumns =
                    new Dictionary<string, HistoryHarmonicDataTableColumnsAndValue>();
                string parameterString = string.Empty;
                HashSet<string> parameterNameList = new HashSet<string>();
                string historicalMappingIndexTableName = null;
                int length = mapList.Count;
                // The short ID of each column becomes the suffix of its parameter name.
                // SQLParamTypeList[i] is kept in StrValues next to it, and the insert and update
                // strings are built from these when the script is made.
                for (int i = 0; i < length; i++)
                {
                    var m = mapList[i];
                    tableName = m.TableNameAndColumnName.TableName;
                    columnName = m.TableNameAndColumnName.ColumnName;
                    // As in the single-point float writer, only the last entry's index table name
                    // is kept.
                    historicalMappingIndexTableName = m.HistoricalIndexTableName;
                    if (!tableNameToColumns.TryGetValue(tableName, out dic))
                    {
                        dic = new HistoryHarmonicDataTableColumnsAndValue();
                        tableNameToColumns.Add(tableName, dic);
                    }
                    dic.InsertColumnNames.Append("," + columnName);
                    dic.UpdateColumnNames.Add(columnName);
                    dic.StrValues.Add(SQLParamTypeList[i]);
                    dic.IDList.Add(IDList[i]);
                    dic.ByteArrayValues.Add(harmonicByteArrayData[i]);
                }

                TimeIDInfo insertInfo = null;
                _connectionCounter++;
                SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString);
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                try
                {
                    // The TimeID is matched on the exact start and end pair. If none exists, the
                    // pair is inserted and its new id comes from last_insert_rowid() on the same
                    // connection.
                    SelectQuery selectTimeIDQuery = new SelectQuery("SELECT TimeID FROM " + historicalMappingIndexTableName + " WHERE StartTime = @startTime AND EndTime = @endTime;");
                    selectTimeIDQuery.AddParameter("startTime", startTime);
                    selectTimeIDQuery.AddParameter("endTime", endTime);
                    bool wasAlreadyExist = false;
                    using (DbDataReader dr = dataAgent.ExecuteReader(selectTimeIDQuery))
                    {
                        while (dr.Read())
                        {
                            wasAlreadyExist = true;
                            insertInfo = new TimeIDInfo(dr.GetInt32(0), true);
                        }
                    }
                    if (!wasAlreadyExist)
                    {
                        selectTimeIDQuery = new SelectQuery("INSERT INTO " + historicalMappingIndexTableName + "(StartTime, EndTime) VALUES (@startTime, @endTime); " +
                        "SELECT last_insert_rowid(); ");
                        selectTimeIDQuery.AddParameter("startTime", startTime);
                        selectTimeIDQuery.AddParameter("endTime", endTime);
                        using (DbDataReader dr = dataAgent.ExecuteReader(selectTimeIDQuery))
                        {
                            while (dr.Read())
                            {
                                insertInfo = new TimeIDInfo(dr.GetInt32(0), false);
                            }
                        }
                    }
                    dataAgent.CommitTransaction();
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();
                    _connectionCounter--;
                }

                List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();
                int length2 = tableNameToColumns.Count;
                foreach (var tableNameToCol in tableNameToColumns)
                {
                    string valueStr;
                    HistoryHarmonicDataTableColumnsAndValue t = tableNameToCol.Value;
                    string str = t.InsertColumnNames.ToString();
                    string updateStr;
                    // The value and update strings name their placeholders from _SQLParamName plus
                    // each column's ID. The parameters below are added under the same names, so
                    // they bind by name.
                    tableNameToCol.Value.GetInsertValuesStringAndUpdateStringForRow(out valueStr, out updateStr);
                    int length3 = t.ByteArrayValues.Count;
                    ScriptQuery query;
                    // A new TimeID gets a single INSERT per table with every column's byte array
                    // bound.
                    if (!insertInfo.WasExist)
                    {
                        query = new ScriptQuery("INSERT INTO " + tableNameToCol.Key + " (TimeID" + str + ") VALUES (@timeID" + valueStr + ")");
                        query.AddParameter("timeID", insertInfo.TimeID);
                        for (int i = 0; i < length3; i++)
                        {
                            byte[] paramVal = t.ByteArrayValues[i];
                            query.AddParameter(_SQLParamName + t.IDList[i].ToString(), paramVal);
                        }
                        scriptQueryList.Add(query);
                    }
                    else
                    {
                        // An existing TimeID gets an UPDATE followed by an INSERT OR IGNORE, each
                        // with its own full set of bound byte arrays. The row is then changed if
                        // present and created if this table lacks it.
                        query = new ScriptQuery("UPDATE " + tableNameToCol.Key + " SET " + updateStr + " WHERE TimeID = @timeID;");
                        query.AddParameter("timeID", insertInfo.TimeID);
                        for (int i = 0; i < length3; i++)
                        {
                            byte[] paramVal = t.ByteArrayValues[i];
                            query.AddParameter(_SQLParamName + t.IDList[i].ToString(), paramVal);
                        }
                        scriptQueryList.Add(query);
                        query = new ScriptQuery("INSERT OR IGNORE INTO " + tableNameToCol.Key + " (TimeID" + str + ") VALUES (@timeID" + valueStr + ");");
                        query.AddParameter("timeID", insertInfo.TimeID);
                        for (int i = 0; i < length3; i++)
                        {
                            byte[] paramVal = t.ByteArrayValues[i];
                            query.AddParameter(_SQLParamName + t.IDList[i].ToString(), paramVal);
                        }
                        scriptQueryList.Add(query);
                    }
                }
                _connectionCounter++;
                // All per-table queries run in one ExecuteNonQuery call on a new agent, while the
                // lock is still held.
                using (SQLiteDataAgent dataAgent2 = new SQLiteDataAgent(ConnectionString))
                {
                    dataAgent2.ExecuteNonQuery(scriptQueryList);
                }
                _connectionCounter--;
            }
        }
    }
}
