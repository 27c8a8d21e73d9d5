/*
 * Writes a batch of float samples into history tables whose rows are keyed by TimeID, first making
 * sure that every sample's start/end time pair has a row in the shared time index table. The time
 * list is sorted by start time and matched against index rows already stored, and the missing rows
 * are added inside a transaction, by bulk copy or by a multi-value INSERT. Their TimeIDs are then
 * read back and assigned. A second connection writes the values table by table, choosing between
 * bulk copy, a MERGE through a temp table, or multi-value INSERT and UPDATE statements. All of
 * this runs under _insertHistoricalDataLock, so calls on the same instance never interleave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using FENROBEX.CommonTask;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// values[k] holds one column's samples, indexed by position in startTimeList, and
        /// mapList[k] names the table and column they go to. So values and mapList run in parallel,
        /// and each inner list must be at least as long as the time lists.
        /// </summary>
        protected void InsertHistoricalDataBulk(List<long> startTimeList, List<long> endTimeList, List<List<float>> values, List<TableNameAndColumnNameAndIndex> mapList)
        {
            // Only the list counts are checked here. Empty time lists or an empty mapList pass
            // these checks and then fail later when the first element is read.
            if (startTimeList.Count != endTimeList.Count)
            {
                throw new Exception("Start time list size must be equal to end time list size");
            }

            // Each values entry is paired with the mapList entry at the same position, so a size
            // mismatch would write samples to the wrong column.
            if (mapList.Count != values.Count)
            {
                throw new Exception("Map list and values list count must be the same");
            }

            // Holding the lock for the whole method keeps the index-table step and the value step
            // of one batch from mixing with those of another batch.
            lock (_insertHistoricalDataLock)
            {
                string tableName, columnName;

                int len = startTimeList.Count;

                // Each TimeIDInfo keeps its position in the caller's lists (Index), so after
                // sorting, end times and values can still be looked up by that original position.
                List<TimeIDInfo> timeIDInfoList = new List<TimeIDInfo>();
                for (int i = 0; i < len; i++)
                {
                    TimeIDInfo timeIDInfo = new TimeIDInfo(startTimeList[i], i);
                    timeIDInfoList.Add(timeIDInfo);
                }

                // OrderBy is stable, so entries with equal start times keep their input order. The
                // later matching pass and the TimeID numbering both depend on this ascending
                // order.
                timeIDInfoList = timeIDInfoList.OrderBy(p => p.StartTime).ToList();

                // The smallest and largest start times bound the range query against the index
                // table. An empty list throws here.
                long firstStartTime = timeIDInfoList[0].StartTime;
                long lastStartTime = timeIDInfoList[timeIDInfoList.Count - 1].StartTime;
                // Groups the batch's columns by target table, so each table gets one statement set
                // or one bulk copy.
                Dictionary<string, HistoryBulkDataTableColumnsAndValues> tableNameToHistoryBulkDataTableColumnsAndValues = new Dictionary<string, HistoryBulkDataTableColumnsAndValues>();
                string queryText = String.Empty;

                List<BulkInfo> bulkInfoList;
                List<ScriptQuery> scriptQueryList;

                int len2 = mapList.Count;
                // Every column is taken to share the index table named by the first map entry.
                string tableNameIndex = mapList[0].HistoricalIndexTableName;
                for (int i = 0; i < len2; i++)
                {
                    TableNameAndColumnNameAndIndex item = mapList[i];
                    tableName = item.TableNameAndColumnName.TableName;
                    columnName = item.TableNameAndColumnName.ColumnName;

                    HistoryBulkDataTableColumnsAndValues historyBulkDataTableColumnsAndValues;
                    if (!tableNameToHistoryBulkDataTableColumnsAndValues.TryGetValue(tableName, out historyBulkDataTableColumnsAndValues))
                    {
                        historyBulkDataTableColumnsAndValues = new HistoryBulkDataTableColumnsAndValues();
                        // InsertColumnNames collects a column definition list ("TimeID int,colA
                        // float,...") that is later used to create the temp table for the MERGE
                        // path.
                        historyBulkDataTableColumnsAndValues.InsertColumnNames.Append("TimeID int");
                        tableNameToHistoryBulkDataTableColumnsAndValues.Add(tableName, historyBulkDataTableColumnsAndValues);
                    }

                    historyBulkDataTableColumnsAndValues.InsertColumnNames.Append("," + columnName + " float");
                    historyBulkDataTableColumnsAndValues.UpdateColumnNames.Add(columnName);
                    historyBulkDataTableColumnsAndValues.NumOfColumnsInTable++;
                    // Values keeps the column order of UpdateColumnNames, so Values[j] belongs to
                    // UpdateColumnNames[j].
                    historyBulkDataTableColumnsAndValues.Values.Add(values[i]);
                }

                // Stays true only if none of the batch's times already exist in the index table.
                // In that case the values can be bulk-copied straight into the target tables
                // instead of merged.
                bool bulkForInserts = true;

                _connectionCounter++;
                using (SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString))
                {
                    sqlDataAgent.OpenConnection();
                    // The transaction covers the index lookup, the index inserts and the read-back
                    // of the new TimeIDs, so the derived IDs belong to rows added in this same
                    // unit of work.
                    sqlDataAgent.BeginTransaction();

                    scriptQueryList = new List<ScriptQuery>();
                    List<TimeIDInfo> insertedTimes = new List<TimeIDInfo>();

                    // Rows come back ordered by StartTime, so they can be merged against the
                    // sorted batch in a single forward pass.
                    queryText += " SELECT TimeID,StartTime,EndTime FROM " + tableNameIndex + " WHERE StartTime BETWEEN @firstStartTime AND @lastStartTime ORDER BY StartTime";
                    SelectQuery selectQuery = new SelectQuery(queryText);
                    selectQuery.AddParameter("firstStartTime", firstStartTime);
                    selectQuery.AddParameter("lastStartTime", lastStartTime);
                    int wasExists = 0;
                    long startTime, endTime;
                    using (var reader = sqlDataAgent.ExecuteReader(selectQuery))
                    {
                        // j is declared outside the reader loop, so the scan through the sorted
                        // batch resumes where the previous row left off instead of restarting.
                        int j = 0;
                        while (reader.Read())
                        {
                            int timeId = reader.GetInt32(0);
                            startTime = reader.GetInt64(1);
                            endTime = reader.GetInt64(2);

                            // Advances through batch entries that are older than the current row
                            // until one matches or a newer one is found. For example, with batch
                            // starts 10, 20, 30 and stored starts 20 and 30: row 20 skips 10 and
                            // matches entry 1, then row 30 matches entry 2, and entry 0 stays new.
                            for (; j < len; j++)
                            {
                                long startTimeCheck = timeIDInfoList[j].StartTime;
                                if (startTimeCheck == startTime)
                                {
                                    timeIDInfoList[j].TimeID = timeId;
                                    timeIDInfoList[j].WasExist = true;
                                    wasExists++;
                                    // Moving past the matched entry means that, when a start time
                                    // appears twice in the batch, only the first copy is matched
                                    // and the second is treated as new.
                                    j++;
                                    break;
                                }
                                else if (startTimeCheck > startTime)
                                {
                                    // The current batch entry is newer than this row, so it is
                                    // left for the next row to check; j is not advanced.
                                    break;
                                }
                            }
                        }
                    }

                    // Bulk copy is used only when the number of new times exceeds
                    // MINIMUM_INSERTS_FOR_BULK. Smaller sets go through the parameterized INSERT
                    // below.
                    if ((len - wasExists) > MINIMUM_INSERTS_FOR_BULK)
                    {
                        DataTable dtTimeIDs = new DataTable();
                        DataColumn colStartTime = new DataColumn("StartTime", typeof(Int64));
                        DataColumn colEndTime = new DataColumn("EndTime", typeof(Int64));
                        dtTimeIDs.Columns.Add(colStartTime);
                        dtTimeIDs.Columns.Add(colEndTime);
                        for (int i = 0; i < len; i++)
                        {
                            if (!timeIDInfoList[i].WasExist)
                            {
                                var index = timeIDInfoList[i].Index;
                                startTime = timeIDInfoList[i].StartTime;
                                // Start times come from the sorted list, but end times are looked
                                // up in endTimeList by the entry's original position.
                                endTime = endTimeList[index];
                                // insertedTimes is filled in sorted start-time order, which is the
                                // order the rows are added in and the order the TimeIDs are
                                // counted out below.
                                insertedTimes.Add(timeIDInfoList[i]);
                                DataRow row = dtTimeIDs.NewRow();
                                row[0] = startTime;
                                row[1] = endTime;
                                dtTimeIDs.Rows.Add(row);
                            }
                        }

                        // If any time already existed, the values step must use MERGE or UPDATE
                        // rather than a plain bulk insert.
                        if (dtTimeIDs.Rows.Count != timeIDInfoList.Count)
                        {
                            bulkForInserts = false;
                        }

                        List<string> columnNames = new List<string>() { "StartTime", "EndTime" };
                        // Only StartTime and EndTime are copied, so TimeID is left for the
                        // database to fill in.
                        BulkInfo bulkInfo = new BulkInfo(dtTimeIDs, tableNameIndex, BulkCopyOptions.Default, columnNames);
                        bulkInfoList = new List<BulkInfo>();
                        bulkInfoList.Add(bulkInfo);
                        // The "BULK" script entry is added together with its BulkInfo, keeping the
                        // script list and the bulk list in step.
                        queryText = "BULK";
                        ScriptQuery scriptQuery = new ScriptQuery(queryText);
                        scriptQueryList.Add(scriptQuery);
                        sqlDataAgent.ExecuteQueryAndBulk(scriptQueryList, bulkInfoList);
                        // The list is cleared so that the TimeID lookup below runs on its own,
                        // without repeating the bulk step.
                        scriptQueryList.Clear();
                    }
                    else
                    {

                        List<Int64> startTimeForInsert = new List<Int64>();
                        List<Int64> endTimeForInsert = new List<Int64>();
                        // A single INSERT text is run with multi-value parameters, one @start/@end
                        // pair per new time.
                        queryText = "INSERT INTO " + tableNameIndex + "(StartTime, EndTime) VALUES (@start,@end)";
                        for (int i = 0; i < len; i++)
                        {
                            if (!timeIDInfoList[i].WasExist)
                            {
                                var index = timeIDInfoList[i].Index;
                                startTime = timeIDInfoList[i].StartTime;
                                endTime = endTimeList[index];
                                startTimeForInsert.Add(startTime);
                                endTimeForInsert.Add(endTime);
                                insertedTimes.Add(timeIDInfoList[i]);
                            }
                        }

                        // This INSERT is not run here. It stays in scriptQueryList and runs
                        // together with the TimeID lookup below, in the same reader call.
                        if (insertedTimes.Count > 0)
                        {
                            ScriptQuery scriptQuery = new ScriptQuery(queryText);
                            scriptQuery.AddMultiValueParameter("start", DBDataType.Long, 0, startTimeForInsert);
                            scriptQuery.AddMultiValueParameter("end", DBDataType.Long, 0, endTimeForInsert);
                            scriptQueryList.Add(scriptQuery);
                        }

                        if (insertedTimes.Count != timeIDInfoList.Count)
                        {
                            bulkForInserts = false;
                        }
                    }

                    // Only the TimeID of the first new start time is read. The others are derived
                    // from it.
                    if (insertedTimes.Count > 0)
                    {
                        queryText = "SELECT TimeID FROM " + tableNameIndex + " WHERE StartTime = @startTime;";
                        ScriptQuery scriptQuery = new ScriptQuery(queryText);
                        scriptQuery.AddParameter("startTime", insertedTimes[0].StartTime);
                        scriptQueryList.Add(scriptQuery);

                        int lenInserts = insertedTimes.Count;
                        int currentTimeID = 0;

                        // On the non-bulk path this call runs the queued INSERT first and then the
                        // SELECT. The loop keeps the last TimeID that was read.
                        using (var reader = sqlDataAgent.ExecuteReader(scriptQueryList))
                        {
                            while (reader.Read())
                            {
                                currentTimeID = reader.GetInt32(0);
                            }
                        }

                        // New TimeIDs are counted upward from the first one, in start-time order.
                        // For example, if the first new row gets 40, three new times receive 40,
                        // 41 and 42, which assumes the new rows received consecutive TimeIDs.
                        for (int i = 0; i < lenInserts; i++)
                        {
                            insertedTimes[i].TimeID = currentTimeID;
                            currentTimeID++;
                        }
                    }
                    // The index rows are committed before any values are written, so the value
                    // step below runs on a separate connection without a transaction.
                    sqlDataAgent.CommitTransaction();
                }

                scriptQueryList = new List<ScriptQuery>();
                List<Int64> timeIDsInsert = new List<Int64>();
                List<Int64> timeIDsUpdate = new List<Int64>();
                // Set after the first table has been processed, so the TimeID lists for insert and
                // update are collected only once. The split between new and existing times is the
                // same for every table.
                bool isFirst = false;

                using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
                {
                    dataAgent.OpenConnection();

                    // This test uses the whole batch size, not the count of new times. A large
                    // batch with few new times still takes the bulk or MERGE path.
                    if (len > MINIMUM_INSERTS_FOR_BULK)
                    {
                        foreach (var item in tableNameToHistoryBulkDataTableColumnsAndValues)
                        {
                            List<string> columnNames = item.Value.UpdateColumnNames;
                            List<List<float>> actualValues = item.Value.Values;
                            int len3 = columnNames.Count;
                            // The row count comes from the first column's list. If the inner lists
                            // are longer than the time lists, the timeIDInfoList lookup throws.
                            int len4 = actualValues.First().Count;

                            DataTable dt = new DataTable();
                            DataColumn column = new DataColumn("TimeID", typeof(Int32));
                            dt.Columns.Add(column);
                            for (int i = 0; i < columnNames.Count; i++)
                            {
                                column = new DataColumn(columnNames[i], typeof(float));
                                dt.Columns.Add(column);
                            }

                            for (int i = 0; i < len4; i++)
                            {
                                DataRow dr = dt.NewRow();
                                // Rows follow the sorted order, while each value is read at the
                                // entry's original position, so every TimeID stays with its own
                                // samples.
                                Int32 timeID = timeIDInfoList[i].TimeID;
                                int index = timeIDInfoList[i].Index;
                                dr[0] = timeID;
                                float currentValue = float.NaN;
                                for (int j = 0; j < len3; j++)
                                {
                                    currentValue = actualValues[j][index];
                                    // NaN and infinite samples are stored as database NULL.
                                    if (float.IsNaN(currentValue) || float.IsInfinity(currentValue))
                                    {
                                        dr[j + 1] = DBNull.Value;
                                    }
                                    else
                                    {
                                        dr[j + 1] = currentValue;
                                    }
                                }

                                dt.Rows.Add(dr);
                            }

                            item.Value.DT = dt;
                        }
                        scriptQueryList = new List<ScriptQuery>();
                        bulkInfoList = new List<BulkInfo>();
                        foreach (var item in tableNameToHistoryBulkDataTableColumnsAndValues)
                        {
                            tableName = item.Key;
                            DataTable dt = item.Value.DT;
                            // Values is cleared once its DataTable has been built, because only
                            // the DataTable is used from here on.
                            item.Value.Values = null;
                            List<string> actualColumnNames = item.Value.UpdateColumnNames;
                            ScriptQuery query;
                            // When some times already existed, the table's rows are staged in
                            // #tmpTable and merged, so that existing TimeIDs are updated rather
                            // than inserted twice.
                            if (!bulkForInserts)
                            {
                                string strInsertColumnNames = item.Value.InsertColumnNames.ToString();
                                StringBuilder insertColumns = new StringBuilder();
                                StringBuilder updateColumns = new StringBuilder();
                                StringBuilder sourceColumns = new StringBuilder();
                                insertColumns.Append("TimeID");
                                sourceColumns.Append("Source.TimeID");
                                for (int i = 0; i < actualColumnNames.Count; i++)
                                {
                                    insertColumns.Append("," + actualColumnNames[i]);
                                    updateColumns.Append("Target." + actualColumnNames[i] + " = Source." + actualColumnNames[i] + ",");
                                    sourceColumns.Append(",Source." + actualColumnNames[i]);
                                }

                                // Removes the trailing comma left by the SET list loop.
                                updateColumns.Remove(updateColumns.Length - 1, 1);

                                StringBuilder sb = new StringBuilder();
                                // The temp table is created from the InsertColumnNames
                                // definitions, so its columns match the DataTable's TimeID column
                                // and its float columns.
                                queryText = "CREATE TABLE #tmpTable (" + strInsertColumnNames + ")";
                                query = new ScriptQuery(queryText);
                                scriptQueryList.Add(query);

                                queryText = "BULK";
                                // Insert changes the UpdateColumnNames list itself, so the bulk
                                // column mapping starts with TimeID just as the DataTable does.
                                actualColumnNames.Insert(0, "TimeID");
                                BulkInfo bulkInfo = new BulkInfo(dt, "#tmpTable", BulkCopyOptions.TableLock, actualColumnNames);
                                bulkInfoList.Add(bulkInfo);

                                query = new ScriptQuery(queryText);
                                scriptQueryList.Add(query);
                                // MERGE updates the value columns of rows whose TimeID already
                                // exists and inserts the rest.
                                sb.Append("MERGE [dbo].[" + tableName + "] AS Target");
                                sb.Append(" USING (SELECT * FROM #tmpTable) AS Source");
                                sb.Append(" ON (Target.TimeID = Source.TimeID)");
                                sb.Append(" WHEN MATCHED THEN");
                                sb.Append(" UPDATE SET " + updateColumns);
                                sb.Append(" WHEN NOT MATCHED BY TARGET THEN");
                                sb.Append(" INSERT (" + insertColumns + ")");
                                sb.Append(" VALUES (" + sourceColumns + ");");
                                // The temp table is dropped at the end of each table's script, so
                                // the next table can create #tmpTable again under the same name.
                                sb.Append(" DROP TABLE #tmpTable;");

                                query = new ScriptQuery(sb.ToString());
                                scriptQueryList.Add(query);
                                continue;
                            }

                            // All times are new here, so the DataTable is bulk-copied straight
                            // into the target table with a table lock.
                            queryText = "BULK";
                            query = new ScriptQuery(queryText);
                            scriptQueryList.Add(query);
                            actualColumnNames.Insert(0, "TimeID");
                            BulkInfo bulkInfo2 = new BulkInfo(dt, tableName, BulkCopyOptions.TableLock, actualColumnNames);
                            bulkInfoList.Add(bulkInfo2);
                        }

                        // The statements and bulk copies for every table run in one call, in the
                        // order they were added.
                        dataAgent.ExecuteQueryAndBulk(scriptQueryList, bulkInfoList);
                    }
                    else
                    {
                        scriptQueryList = new List<ScriptQuery>();
                        foreach (var kvp in tableNameToHistoryBulkDataTableColumnsAndValues)
                        {
                            tableName = kvp.Key;
                            HistoryBulkDataTableColumnsAndValues historyBulkDataTableColumnsAndValues = kvp.Value;
                            // One insert list and one update list are kept per column, both filled
                            // in the same sorted order as the TimeID lists.
                            int numOfColumnSets = historyBulkDataTableColumnsAndValues.NumOfColumnsInTable;
                            List<List<object>> insertValues = new List<List<object>>();
                            List<List<object>> updateValues = new List<List<object>>();
                            float val;

                            for (int i = 0; i < numOfColumnSets; i++)
                            {
                                insertValues.Add(new List<object>());
                                updateValues.Add(new List<object>());
                            }

                            for (int i = 0; i < len; i++)
                            {
                                var index = timeIDInfoList[i].Index;
                                if (!timeIDInfoList[i].WasExist)
                                {
                                    for (int j = 0; j < numOfColumnSets; j++)
                                    {
                                        val = historyBulkDataTableColumnsAndValues.Values[j][index];
                                        // Infinity is turned into NaN, so both cases reach the
                                        // NULL branch that follows.
                                        if (float.IsInfinity(val))
                                        {
                                            val = float.NaN;
                                        }
                                        if (float.IsNaN(val))
                                        {
                                            insertValues[j].Add(null);
                                        }
                                        else
                                        {
                                            insertValues[j].Add(val);
                                        }
                                    }

                                    // The TimeIDs of new times line up row by row with the
                                    // insertValues entries, because both come from the same loop.
                                    if (!isFirst)
                                    {
                                        timeIDsInsert.Add(timeIDInfoList[i].TimeID);
                                    }
                                }
                                else
                                {
                                    for (int j = 0; j < numOfColumnSets; j++)
                                    {
                                        val = historyBulkDataTableColumnsAndValues.Values[j][index];
                                        if (float.IsInfinity(val))
                                        {
                                            val = float.NaN;
                                        }
                                        if (float.IsNaN(val))
                                        {
                                            updateValues[j].Add(null);
                                        }
                                        else
                                        {
                                            updateValues[j].Add(val);
                                        }
                                    }

                                    if (!isFirst)
                                    {
                                        // The TimeIDs of existing times line up row by row with
                                        // the updateValues entries.
                                        timeIDsUpdate.Add(timeIDInfoList[i].TimeID);
                                    }
                                }
                            }

                            isFirst = true;
                            ScriptQuery insertQuery = null;
                            ScriptQuery updateQuery = null;
                            StringBuilder columnNames = new StringBuilder();

                            for (int i = 0; i < historyBulkDataTableColumnsAndValues.UpdateColumnNames.Count; i++)
                            {
                                // Builds ",colA,colB", which is appended right after "TimeID" in
                                // the INSERT column list.
                                columnNames.Append(",").Append(historyBulkDataTableColumnsAndValues.UpdateColumnNames[i]);
                            }

                            string colNames = columnNames.ToString();

                            // insertStr and updateStr are parameter fragments from the helper, and
                            // their parameter names must match the GetParamName(i) names that are
                            // bound below.
                            historyBulkDataTableColumnsAndValues.GetUpdateAndInsertStr(out string insertStr, out string updateStr);
                            if (timeIDsInsert.Count > 0)
                            {
                                StringBuilder builder = new StringBuilder();
                                // One INSERT text is run once per entry in the multi-value
                                // parameters, with @Index taking each new TimeID in turn.
                                builder.Append("INSERT INTO ").Append(tableName).Append(" (TimeID").Append(colNames).Append(") VALUES (@Index").Append(insertStr).Append(");");
                                insertQuery = new ScriptQuery(builder.ToString());
                                insertQuery.AddMultiValueParameter("Index", DBDataType.Long, 0, timeIDsInsert);
                                scriptQueryList.Add(insertQuery);
                            }

                            if (timeIDsUpdate.Count > 0)
                            {
                                StringBuilder builder = new StringBuilder();
                                // Updates the row for each existing TimeID. If the value table has
                                // no row for that TimeID yet, @@ROWCOUNT is 0 and the row is
                                // inserted instead.
                                builder.Append("UPDATE ").Append(tableName).Append(" SET ").Append(updateStr).Append(" WHERE TimeID = @Index ");
                                builder.Append("IF @@ROWCOUNT=0 ");
                                builder.Append("INSERT INTO ").Append(tableName).Append(" (TimeID").Append(colNames).Append(") VALUES (@Index").Append(insertStr).Append(") ");
                                updateQuery = new ScriptQuery(builder.ToString());
                                updateQuery.AddMultiValueParameter("Index", DBDataType.Long, 0, timeIDsUpdate);
                                scriptQueryList.Add(updateQuery);
                            }

                            // Binds each column's value list to both statements. The ?. skips any
                            // statement that was not created because it had no rows.
                            for (int i = 0; i < numOfColumnSets; i++)
                            {
                                insertQuery?.AddMultiValueParameter(historyBulkDataTableColumnsAndValues.GetParamName(i), DBDataType.Float, 0, insertValues[i]);
                                updateQuery?.AddMultiValueParameter(historyBulkDataTableColumnsAndValues.GetParamName(i), DBDataType.Float, 0, updateValues[i]);
                            }
                        }
                        // Every table's statements are sent in one call on this connection, which
                        // has no transaction.
                        dataAgent.ExecuteNonQuery(scriptQueryList);
                    }
                }
            }
        }
    }
}
