/*
 * Stores historical measurement rows for time points: each time point gets a TimeID row in an
 * index table, and value columns are written into per-table data tables keyed by that TimeID. The
 * float path sorts the time points, reads existing TimeIDs, inserts the missing ones and numbers
 * them consecutively. It then builds one DataTable per data table, bulk-copies it into a temp
 * table and merges it into the target. The harmonic paths build T-SQL batches that look up or
 * create the TimeID per time point, then update or insert the data row with byte-array parameters.
 * Writers are serialized on _insertHistoricalDataLock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;


namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Upserts float values for many time points. startTimeList[i] and endTimeList[i] describe
        /// time point i. values[k] is the column named by mapList[k], and values[k][i] is its value
        /// at time point i. Both startTimeList and mapList must be non-empty, because the code
        /// reads the first element of each.
        /// </summary>
        protected async System.Threading.Tasks.Task InsertHistoricalDataBulkAsync(List<long> startTimeList, List<long> endTimeList, List<List<float>> values, List<TableNameAndColumnNameAndIndex> mapList)
        {
            // Start and end times are paired by position, so the two lists must have the same
            // length.
            if (startTimeList.Count != endTimeList.Count)
            {
                throw new Exception("Start time list size must be equal to end time list size");
            }

            // Each mapping needs exactly one value list, because mapList[i] and values[i] are
            // consumed together when grouping by table.
            if (mapList.Count != values.Count)
            {
                throw new Exception("Map list and values list count must be the same");
            }
            // The whole read-existing, insert-new, number-new sequence runs under the lock.
            // Another writer inserting index rows in between would break the consecutive TimeID
            // numbering done below.
            lock (_insertHistoricalDataLock)//insert bulk +select  /copy to temp then merge  +clean table.
            {
              
                String tableName;
                String columnName;
                int listsCount = startTimeList.Count;

                List<BulkInfo> bulkInfoList;

               
                // Each TimeIDInfo remembers its original position (Index), so values can still be
                // found after the list is sorted by start time.
                List<TimeIDInfo> lt = new List<TimeIDInfo>();

                for (int i = 0; i < listsCount; i++)
                {
                    TimeIDInfo rl = new TimeIDInfo(startTimeList[i], i);
                    lt.Add(rl);
                }
                // Sorting puts the smallest start time first and the largest last, giving the
                // BETWEEN range of the select. It also lets the reader loop below walk the
                // database rows and this list in step.
                lt = lt.OrderBy<TimeIDInfo, long>(p => p.StartTime).ToList();
                //--create starttime endtime min max for select min max from starttime
                long minStarttime = lt[0].StartTime; long maxStarttime = lt[lt.Count - 1].StartTime;
   

                //-create data for update/insert queries
                Dictionary<string, HistoryBulkDataTableColumnsAndValues> dict = new Dictionary<string, HistoryBulkDataTableColumnsAndValues>();

                // q starts empty and the SELECT is appended to it with +=. Later queries assign q
                // directly.
                String q = String.Empty;

                int n = mapList.Count;
                // The index table is taken from the first mapping only, and every time point is
                // looked up and inserted there.
                String indexTable = mapList[0].HistoricalIndexTableName;

                HistoryBulkDataTableColumnsAndValues cv;
                // Groups the mapped columns by data table. For mappings (T1.A), (T2.B), (T1.C), T1
                // collects columns A and C with values[0] and values[2], and T2 collects B with
                // values[1].
                for (int i = 0; i < n; i++)
                {
                    TableNameAndColumnNameAndIndex t = mapList[i];
                    tableName = t.TableNameAndColumnName.TableName;
                    columnName = t.TableNameAndColumnName.ColumnName;
                    if (!dict.TryGetValue(tableName, out cv))
                    {
                        cv = new HistoryBulkDataTableColumnsAndValues();
                        // The insert column list starts with the TimeID definition, and each
                        // column adds ",name float". It becomes the temp table definition, e.g.
                        // "TimeID int,A float,C float".
                        cv.InsertColumnNames.Append("TimeID int");
                        dict.Add(tableName, cv);
                    }

                    cv.InsertColumnNames.Append("," + columnName + " float");
                    cv.UpdateColumnNames.Add(columnName);
                    cv.Values.Add(values[i]);
                }

                _connectionCounter++;
                using (SqlDataAgent agent = new SqlDataAgent(ConnectionString))
                {                 
                    agent.OpenConnection();              
                    agent.BeginTransaction();

                    List<ScriptQuery> queryList = new List<ScriptQuery>();

                    //--select starttime between from max from time min from time id
                    List<TimeIDInfo> existsTimeids = new List<TimeIDInfo>();
                    // Reads the index rows whose start time lies in the batch range, ordered by
                    // start time to match the sorted list.
                    q += " SELECT TimeID,StartTime,EndTime FROM " + indexTable + " WHERE StartTime BETWEEN " + minStarttime.ToString() + " AND " + maxStarttime.ToString() + " ORDER BY StartTime";
                    SelectQuery g = new SelectQuery(q);
                    int countExists = 0;
                    using (DbDataReader reader = agent.ExecuteReader(g))
                    {
                        int cnt = 0;
                        while (reader.Read())
                        {
                            int timeID = reader.GetInt32(0);
                            long startTime = reader.GetInt64(1);
                            long endTime = reader.GetInt64(2);
                            // This is a two-pointer match over two ascending sequences, and cnt
                            // persists across database rows. With list starts 10, 20, 30 and
                            // database rows 20 and 30: row 20 skips 10 and matches 20, row 30 then
                            // matches 30. On a match, cnt is advanced by hand because break skips
                            // the loop increment.
                            for (; cnt < listsCount; cnt++)
                            {
                                long oi = lt[cnt].StartTime;
                                if (oi == startTime)
                                {
                                    lt[cnt].TimeID = timeID;
                                    lt[cnt].WasExist = true;
                                    countExists++;
                                    cnt++;
                                    break;
                                }
                                else if (oi > startTime)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // The bulk-or-insert choice depends on the total number of time points, not on
                    // how many of them are new.
                    if (listsCount > MINIMUM_INSERTS_FOR_BULK)
                    {
                        DataTable inTm = new DataTable();
                        DataColumn inCol = new DataColumn("StartTime", typeof(long));
                        DataColumn inCol2 = new DataColumn("EndTime", typeof(long));
                        inTm.Columns.Add(inCol);
                        inTm.Columns.Add(inCol2);
                        for (int i = 0; i < listsCount; i++)
                        {
                            // Only time points with no index row are added. existsTimeids collects
                            // these new entries, in ascending start time.
                            if (!lt[i].WasExist)
                            {
                                int index = lt[i].Index;
                                long curstart = lt[i].StartTime; long curend = endTimeList[index];

                                existsTimeids.Add(lt[i]);
                                DataRow dr = inTm.NewRow();
                                dr[0] = curstart;
                                dr[1] = curend;
                                inTm.Rows.Add(dr);

                            }
                        }
                        // Only StartTime and EndTime are supplied. TimeID is filled by the table
                        // and read back below.
                        BulkInfo b = new BulkInfo(inTm, indexTable, BulkCopyOptions.Default, new List<string>() { "StartTime", "EndTime" });

                        bulkInfoList = new List<BulkInfo>();
                        bulkInfoList.Add(b);
                        // The agent receives one "BULK" script together with the one BulkInfo
                        // entry. queryList is cleared afterwards, so the later reader call only
                        // runs the SELECT.
                        ScriptQuery script = new ScriptQuery("BULK");
                        queryList.Add(script);

                        agent.ExecuteQueryAndBulk(queryList, bulkInfoList);
                        queryList.Clear();
                    }
                    else//insert the new time ids
                    {

                        List<long> startValues = new List<long>();
                        List<long> endValues = new List<long>();
                        // In this branch the INSERT is only queued. It runs in the ExecuteReader
                        // call below, ahead of the SELECT, in the same transaction.
                        q = "INSERT INTO " + indexTable + "(StartTime, EndTime) VALUES (@start,@end)";

                        for (int i = 0; i < listsCount; i++)
                        {
                            if (!lt[i].WasExist)
                            {
                                int index = lt[i].Index;
                                long curstart = lt[i].StartTime; long curend = endTimeList[index];

                                startValues.Add(curstart);
                                endValues.Add(curend);
                                existsTimeids.Add(lt[i]);
                            }
                        }
                        if (existsTimeids.Count > 0)
                        {
                            ScriptQuery script = new ScriptQuery(q);
                            // The two multi-value parameters are aligned by position, so
                            // startValues[k] and endValues[k] form one row.
                            script.AddMultiValueParameter("start", DBDataType.Long, 0, startValues);
                            script.AddMultiValueParameter("end", DBDataType.Long, 0, endValues);
                            queryList.Add(script);
                        }
                    }

                    //--get the id of the first new record and number the rest from it
                    if (existsTimeids.Count > 0)
                    {
                        // Looks up the TimeID of the earliest new start time. The remaining new
                        // entries are numbered from it.
                        q = "SELECT TimeID FROM " + indexTable + " WHERE StartTime = " + existsTimeids[0].StartTime.ToString();
                        ScriptQuery script = new ScriptQuery(q);
                        queryList.Add(script);

                        int lenEx = existsTimeids.Count;
                        int generatedTimeId = 0;

                        using (DbDataReader reader = agent.ExecuteReader(queryList))
                        {
                            // If several rows share that start time, the last one read wins. If
                            // none is read, numbering starts from 0.
                            while (reader.Read())
                            {
                                generatedTimeId = reader.GetInt32(0);
                            }
                        }
                        // New TimeIDs are assumed consecutive in start-time order. If the first
                        // new ID is 500 and there are three new time points, they get 500, 501 and
                        // 502.
                        for (int i = 0; i < lenEx; i++)
                        {
                            existsTimeids[i].TimeID = generatedTimeId;
                            generatedTimeId++;
                        }
                    }
                    // Committing here makes the index rows visible before the separate merge
                    // connection below uses their TimeIDs.
                    agent.CommitTransaction();
                }

                //--label all the matrix to have timeids at start
                foreach (var kvp in dict)
                {
                    // cols and vals are parallel: vals[j] holds the values of column cols[j] for
                    // every time point.
                    List<string> cols = kvp.Value.UpdateColumnNames;
                    List<List<float>> vals = kvp.Value.Values;
                    int cc = cols.Count;
                    // The row count comes from the first column's value list. It is expected to
                    // match the number of time points, because lt is indexed by the same i.
                    int rows = vals.First<List<float>>().Count;
                    DataTable dtMatrixToQueries = new DataTable();

                    DataColumn clMatrix = new DataColumn("TimeID", typeof(Int32));
                    dtMatrixToQueries.Columns.Add(clMatrix);
                    for (int j = 0; j < cols.Count; j++)
                    {
                        clMatrix = new DataColumn(cols[j], typeof(float));
                        dtMatrixToQueries.Columns.Add(clMatrix);
                    }

                    // Rows follow the sorted order of lt. Each value is fetched by the original
                    // Index, so time point i keeps its own value whatever its sort position.
                    for (int i = 0; i < rows; i++)
                    {
                        DataRow drMatrixToQueries = dtMatrixToQueries.NewRow();
                        int timeID = lt[i].TimeID;
                        int index = lt[i].Index;
                        drMatrixToQueries[0] = timeID;
                        float curV = float.NaN;
                        for (int j = 0; j < cc; j++)
                        {
                            curV = vals[j][index];
                            // NaN and infinite values become database NULLs. For example, a value
                            // of float.PositiveInfinity at some time point is written as NULL.
                            if (Single.IsNaN(curV) || Single.IsInfinity(curV))
                            {
                                drMatrixToQueries[j + 1] = DBNull.Value;
                            }
                            else
                            {
                                drMatrixToQueries[j + 1] = curV;
                            }
                           
                        }
                        dtMatrixToQueries.Rows.Add(drMatrixToQueries);
                    }

                    kvp.Value.DT = dtMatrixToQueries;
                    // The raw value lists are dropped once their contents are copied into the
                    // DataTable.
                    kvp.Value.Values = null;
                   
                }


             
                // All tables' create, bulk and merge scripts are queued in one list and run
                // through a single agent call. Each "BULK" entry lines up with the BulkInfo added
                // next to it.
                List<ScriptQuery> queryListMerge = new List<ScriptQuery>();
                bulkInfoList = new List<BulkInfo>();
                //--create bulk into a temp table and merge it into the table
               
                foreach (var kvp in dict)
                {
                    tableName = kvp.Key;
                    DataTable dt = kvp.Value.DT; string colsString = kvp.Value.InsertColumnNames.ToString();
                    List<string> columnsKeyToInsert = kvp.Value.UpdateColumnNames;

                    StringBuilder updateString = new StringBuilder(); StringBuilder insertString = new StringBuilder();
                    StringBuilder valString = new StringBuilder();
                    insertString.Append("TimeID");
                    valString.Append("Source.TimeID");
                    for (int i = 0; i < columnsKeyToInsert.Count; i++)
                    {
                        insertString.Append("," + columnsKeyToInsert[i]);
                        updateString.Append("Target." + columnsKeyToInsert[i] + " = Source." + columnsKeyToInsert[i] + ",");
                        valString.Append(",Source." + columnsKeyToInsert[i]);
                    }

                    // Removes the trailing comma. Every table entry has at least one column,
                    // because entries are only created while adding a column.
                    updateString.Remove(updateString.Length - 1, 1);

                    StringBuilder matrix = new StringBuilder();
                    // The temp table columns are TimeID plus the table's float columns, matching
                    // the DataTable built above.
                    q = "CREATE TABLE #tmpTable (" + colsString + ")";
                    ScriptQuery createTable = new ScriptQuery(q);
                    queryListMerge.Add(createTable);
                    q = "BULK";
                    // TimeID is prepended to the shared column list only after the SET clause is
                    // built, so the merge never updates TimeID. The bulk copy, however, maps all
                    // columns including TimeID.
                    columnsKeyToInsert.Insert(0, "TimeID");
                    BulkInfo inBulk = new BulkInfo(dt, "#tmpTable", BulkCopyOptions.TableLock, columnsKeyToInsert);
                    bulkInfoList.Add(inBulk);
                    createTable = new ScriptQuery(q);
                    queryListMerge.Add(createTable);

                    //--do the upserts
                    matrix.Append("MERGE [dbo].[" + tableName + "] AS Target");
                    matrix.Append(" USING (SELECT * FROM #tmpTable) AS Source");
                    matrix.Append(" ON (Target.TimeID = Source.TimeID)");
                    matrix.Append(" WHEN MATCHED THEN");
                    matrix.Append(" UPDATE SET " + updateString);
                    matrix.Append(" WHEN NOT MATCHED BY TARGET THEN");
                    matrix.Append(" INSERT (" + insertString + ")");
                    matrix.Append(" VALUES (" + valString + ");");
                    // The temp table is dropped within the same script, so the next table's CREATE
                    // TABLE #tmpTable can reuse the name on this connection.
                    matrix.Append(" DROP TABLE #tmpTable;");//--remove the table
                    createTable = new ScriptQuery(matrix.ToString());
                    queryListMerge.Add(createTable);

                }
                // The merge runs on a new agent, and no BeginTransaction is called here.
                using (SqlDataAgent agent = new SqlDataAgent(ConnectionString))
                {
                    agent.ExecuteQueryAndBulk(queryListMerge, bulkInfoList);
                }
              
            }
        }
        /// <summary>
        /// Upserts one time point's harmonic byte arrays into each mapped table with a single T-SQL
        /// batch. SQLParamTypeList[i] supplies the value text for mapping i, and the byte arrays
        /// are bound as parameters named _SQLParamName plus the matching ID.
        /// </summary>
        protected override void InsertHarmonicHistoricalData(long startTime, long endTime, List<byte[]> harmonicByteArrayData, List<short> IDList, List<string> SQLParamTypeList, List<TableNameAndColumnNameAndIndex> mapList)
        {
            // Only the mapping and data counts are checked. IDList and SQLParamTypeList are
            // indexed with the same i and must be at least as long.
            if (mapList.Count != harmonicByteArrayData.Count)
            {
                throw new Exception("Map list and values list count must be the same");
            }
            String tableName;
            String columnName;
            Dictionary<string, HistoryHarmonicDataTableColumnsAndValue> dict = new Dictionary<string, HistoryHarmonicDataTableColumnsAndValue>();

            HistoryHarmonicDataTableColumnsAndValue cv;

            StringBuilder q = new StringBuilder();
            q.Append("DECLARE @ID int ");
            int n = mapList.Count;
            for (int i = 0; i < n; i++)
            {
                TableNameAndColumnNameAndIndex t = mapList[i];
                tableName = t.TableNameAndColumnName.TableName;
                columnName = t.TableNameAndColumnName.ColumnName;
                if (!dict.TryGetValue(tableName, out cv))
                {
                    cv = new HistoryHarmonicDataTableColumnsAndValue();
                    dict.Add(tableName, cv);
                }

                cv.InsertColumnNames.Append("," + columnName);
                cv.UpdateColumnNames.Add(columnName);
                cv.StrValues.Add(SQLParamTypeList[i]);
                cv.IDList.Add(IDList[i]);
                // Each mapping overwrites the table's index table name, so the last mapping for a
                // table decides it.
                cv.IndexTableName = t.HistoricalIndexTableName;
            }

            foreach (var kvp in dict)
            {
                String valuesStr;
                String updateStr;
                String columnsStr = kvp.Value.InsertColumnNames.ToString();
                kvp.Value.GetInsertValuesStringAndUpdateStringForRow(out valuesStr, out updateStr);
                // Matches the index row on both StartTime and EndTime. If no row matches, the
                // SELECT assignment leaves @ID unchanged.
                q.Append("SELECT @ID = TimeID FROM " + kvp.Value.IndexTableName + " WHERE StartTime = " + startTime.ToString() + " AND EndTime = " + endTime.ToString());
                q.Append(" IF @ID IS NULL ");
                q.Append("BEGIN ");
                q.Append("INSERT INTO " + kvp.Value.IndexTableName + " VALUES (" + startTime.ToString() + "," + endTime.ToString() + ") ");
                // SCOPE_IDENTITY takes the TimeID generated by the index insert just above. A new
                // index row always gets a new data row.
                q.Append("SET @ID = SCOPE_IDENTITY() ");
                q.Append("INSERT INTO " + kvp.Key + " (TimeID" + columnsStr + ") VALUES (@ID" + valuesStr + ") ");
                q.Append(" END ELSE BEGIN ");
                // The index row may exist without a data row in this table, so the code chooses
                // between UPDATE and INSERT.
                q.Append("IF EXISTS (SELECT TimeID FROM " + kvp.Key + " WHERE TimeID = @ID) ");
                q.Append("UPDATE " + kvp.Key + " SET " + updateStr + " WHERE TimeID = @ID ");
                q.Append(" ELSE ");
                q.Append("INSERT INTO " + kvp.Key + " (TimeID" + columnsStr + ") VALUES (@ID" + valuesStr + ") ");
                q.Append("END ");
                // Resetting @ID is needed because the next table's SELECT leaves @ID unchanged
                // when it finds no row. Without this, the next table would silently reuse the
                // previous table's TimeID.
                q.Append("SET @ID = NULL ");
            }

            ScriptQuery script = new ScriptQuery(q.ToString());

            int valNum = IDList.Count;
            for (int i = 0; i < valNum; i++)
            {
                // Parameter names are built from the same IDs the value text refers to, pairing
                // harmonicByteArrayData[i] with IDList[i].
                script.AddParameter(_SQLParamName + IDList[i].ToString(), harmonicByteArrayData[i]);
            }
            using (SqlDataAgent agent = new SqlDataAgent(ConnectionString))
            {
                agent.ExecuteNonQuery(script);
            }
        }
        /// <summary>
        /// Forwards all arguments to InsertHarmonicHistoricalDataBulk. The regular per-row variant
        /// below is not called from here.
        /// </summary>
        protected override void InsertHarmonicHistoricalData(List<long> startTimeList, List<long> endTimeList, List<List<byte[]>> harmonicByteArrayDataMatrix, List<TableNameAndColumnNameAndIndex> mapList)
        {
            int listsCount = startTimeList.Count;
            InsertHarmonicHistoricalDataBulk(startTimeList, endTimeList, harmonicByteArrayDataMatrix, mapList);

        }
        /// <summary>
        /// Upserts harmonic byte arrays for many time points. It produces one script per table and
        /// time point, each with the same look-up-or-create TimeID logic as the single-time
        /// overload.
        /// </summary>
        protected void InsertHarmonicHistoricalDataRegular(List<long> startTime, List<long> endTime, List<List<byte[]>> harmonicByteArrayDataMatrix, List<TableNameAndColumnNameAndIndex> mapList)
        {
            if (startTime.Count != endTime.Count)
            {
                throw new Exception("Start time list size must be equal to end time list size");
            }

            if (mapList.Count != harmonicByteArrayDataMatrix.Count)
            {
                throw new Exception("Map list and values list count must be the same");
            }
            // The lock serializes this method with the float bulk insert, which uses the same lock
            // object.
            lock (_insertHistoricalDataLock)
            {
                int n = mapList.Count;
                int listsCount = startTime.Count;

                String tableName;
                String columnName;
                Dictionary<string, HistoryHarmonicDataTableColumnsAndValues> dict = new Dictionary<string, HistoryHarmonicDataTableColumnsAndValues>();
                HistoryHarmonicDataTableColumnsAndValues cv;
                StringBuilder q = new StringBuilder();
                for (int i = 0; i < mapList.Count; i++)
                {
                    TableNameAndColumnNameAndIndex t = mapList[i];
                    tableName = t.TableNameAndColumnName.TableName;
                    columnName = t.TableNameAndColumnName.ColumnName;
                    if (!dict.TryGetValue(tableName, out cv))
                    {
                        cv = new HistoryHarmonicDataTableColumnsAndValues();
                        dict.Add(tableName, cv);
                    }

                    cv.InsertColumnNames.Append("," + columnName);
                    // Parameter names are numbered per table from the column count before adding.
                    // For a table with columns X and Y, X gets @DA0 and Y gets @DA1.
                    cv.StrValues.Add("@DA" + cv.UpdateColumnNames.Count.ToString());
                    cv.UpdateColumnNames.Add(columnName);
                    // DataMatrix[j] is the list of byte arrays for column j across time points,
                    // taken directly from the caller's matrix.
                    cv.DataMatrix.Add(harmonicByteArrayDataMatrix[i]);
                    cv.IndexTableName = t.HistoricalIndexTableName;

                }
                List<ScriptQuery> scriptList = new List<ScriptQuery>();
                int cntKvp = dict.Count;
                foreach (var kvp in dict)
                {
                    String valuesStr;
                    String updateStr;
                    String columnsStr = kvp.Value.InsertColumnNames.ToString();
                    List<List<byte[]>> byteMatrix = kvp.Value.DataMatrix;
                    List<string> paramsName = kvp.Value.StrValues;

                    int byteMatrixRows = 0;
                    if (byteMatrix != null)
                        byteMatrixRows = byteMatrix.Count;

                    kvp.Value.GetInsertValuesStringAndUpdateStringForRow(out valuesStr, out updateStr);
                    for (int i = 0; i < listsCount; i++)
                    {
                        // Each script is separate and q is cleared after each one, so every script
                        // declares its own @ID. That @ID starts NULL.
                        q.Append("DECLARE @ID int ");
                        q.Append("SELECT @ID = TimeID FROM " + kvp.Value.IndexTableName + " WHERE StartTime = " + startTime[i] + " AND EndTime = " + endTime[i]);
                        q.Append(" IF @ID IS NULL ");
                        q.Append("BEGIN ");
                        q.Append("INSERT INTO " + kvp.Value.IndexTableName + " VALUES (" + startTime[i] + "," + endTime[i] + ") ");
                        q.Append("SET @ID = SCOPE_IDENTITY() ");
                        q.Append("INSERT INTO " + kvp.Key + " (TimeID" + columnsStr + ") VALUES (@ID" + valuesStr + ") ");
                        q.Append(" END ELSE BEGIN ");
                        q.Append("IF EXISTS (SELECT TimeID FROM " + kvp.Key + " WHERE TimeID = @ID) ");
                        q.Append("UPDATE " + kvp.Key + " SET " + updateStr + " WHERE TimeID = @ID ");
                        q.Append(" ELSE ");
                        q.Append("INSERT INTO " + kvp.Key + " (TimeID" + columnsStr + ") VALUES (@ID" + valuesStr + ") ");
                        q.Append("END ");
                        ScriptQuery script = new ScriptQuery(q.ToString());

                        for (int j = 0; j < byteMatrixRows; j++)
                        {
                            // Binds column j's byte array for time point i. For example, with i =
                            // 2, @DA1 receives byteMatrix[1][2].
                            script.AddParameter(paramsName[j], byteMatrix[j][i]);
                        }

                        scriptList.Add(script);

                        q.Clear();
                    }

                }
                using (SqlDataAgent agent = new SqlDataAgent(ConnectionString))
                {

                    // All per-row scripts are passed to the agent in one call, in table order and
                    // then time order.
                    agent.ExecuteNonQuery(scriptList);

                }
            }
        }


    }
}
