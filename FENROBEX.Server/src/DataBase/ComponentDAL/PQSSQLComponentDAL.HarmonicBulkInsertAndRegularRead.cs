/*
 * Stores batches of binary harmonic values for many columns, keyed by interval start times, and
 * reads back interval ranges and per-interval values from the same index-table and data-table
 * layout on SQL Server. Each data-table row is tied to an index-table row (TimeID, StartTime,
 * EndTime) through TimeID. Writes therefore first resolve or create TimeIDs in the index table,
 * then write the values keyed by those TimeIDs. Writing uses two SqlDataAgent instances in
 * sequence, and the second relies on the TimeIDs and the shouldUpdate flag computed inside the
 * first. Two of the read methods group the requested columns by data table, so each table is
 * queried once per call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Compression;
using System.Data.SqlClient;
using System.Data;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using System.Linq;
using FENROBEX.Server.DataBase.DBFramework;
using System.Data.Common;
using System.Security.Cryptography;
using Npgsql;
using System.Collections.Concurrent;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Writes one row of values per start time. values[i] holds the byte arrays for mapList[i]
        /// and is indexed by position in startTimeList, so every inner list needs at least as many
        /// entries as startTimeList. Index-table rows are looked up or created first. Then values
        /// go to the data tables either by bulk copy or by parameterized statements, depending on
        /// MINIMUM_INSERTS_FOR_BULK. The whole write runs under _insertHistoricalDataLock, so calls
        /// sharing that lock cannot both decide that the same start time is new.
        /// </summary>
        protected void InsertHarmonicHistoricalDataBulk(List<long> startTimeList, List<long> endTimeList,
            List<List<byte[]>> values, List<TableNameAndColumnNameAndIndex> mapList)
        {
            // Both checks throw before the lock is taken and before any connection opens, so a
            // mismatched call changes nothing in the database.
            if (startTimeList.Count != endTimeList.Count)
            {
                throw new Exception("Start time list size must be equal to end time list size");
            }
            if (mapList.Count != values.Count)
            {
                throw new Exception("Map list and values list count must be the same");
            }

            lock (_insertHistoricalDataLock)
            {
                string tableName;
                string columnName;
                int numberOfInserts = startTimeList.Count;
                List<BulkInfo> bulks;
                List<ScriptQuery> sqlQueries;
                List<TimeIDInfo> timeIDList = new List<TimeIDInfo>();

                // Each TimeIDInfo remembers its original position (Index), so after sorting, the
                // values and end times can still be fetched from the caller's unsorted lists.
                for (int i = 0; i < numberOfInserts; i++)
                {
                    TimeIDInfo info = new TimeIDInfo(startTimeList[i], i);
                    timeIDList.Add(info);
                }
                // Sorting by start time lets the existing-row scan below walk the list and the
                // ordered reader in one pass, and the first and last entries give the BETWEEN
                // bounds. For starts 30, 10 and 20 the bounds are 10 and 30. An empty
                // startTimeList makes timeIDList[0] throw ArgumentOutOfRangeException.
                timeIDList = timeIDList.OrderBy(p => p.StartTime).ToList();
                long minimumStartTime = timeIDList[0].StartTime;
                long maximumStartTime = timeIDList[timeIDList.Count - 1].StartTime;

                // Keyed by data-table name; each entry carries everything both write paths need
                // for that table.
                Dictionary<string, HistoryBulkHarmonicDataTableColumnsAndValues> tableToValuesMap =
                    new Dictionary<string, HistoryBulkHarmonicDataTableColumnsAndValues>();

                string sql = String.Empty;
                //Building the map between table names and column names and the actual values
                int mapSize = mapList.Count;
                // Only the first map entry's index table is read, and every TimeID below comes
                // from it, so all entries of mapList are handled as sharing that index table.
                string indexTableName = mapList[0].HistoricalIndexTableName;
                // Groups columns by data table. Each table gets a CREATE column list starting with
                // TimeID, then its column names in mapList order, plus the matching value lists in
                // that same order, so UpdateColumnNames[j] pairs with Values[j].
                for (int i = 0; i < mapSize; i++)
                {
                    TableNameAndColumnNameAndIndex tName = mapList[i];
                    tableName = tName.TableNameAndColumnName.TableName;
                    columnName = tName.TableNameAndColumnName.ColumnName;

                    HistoryBulkHarmonicDataTableColumnsAndValues columnToValueMap;
                    if (!tableToValuesMap.TryGetValue(tableName, out columnToValueMap))
                    {
                        columnToValueMap = new HistoryBulkHarmonicDataTableColumnsAndValues();
                        columnToValueMap.InsertColumnNames.Append("TimeID int");
                        tableToValuesMap.Add(tableName, columnToValueMap);
                    }

                    columnToValueMap.InsertColumnNames.Append("," + columnName + " VarBinary(MAX)");
                    columnToValueMap.UpdateColumnNames.Add(columnName);
                    columnToValueMap.NumOfColumnsInTable++;
                    columnToValueMap.Values.Add(values[i]);
                }
                // Stays true only when none of the start times already has an index row; the bulk
                // phase then copies straight into the data tables instead of merging.
                bool shouldUpdate = true;
                _connectionCounter++;
                using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
                {
                    dataAgent.OpenConnection();
                    // The lookup, the index inserts and the TimeID read all run in this one
                    // transaction, which is committed before any data table is written.
                    dataAgent.BeginTransaction();
                    sqlQueries = new List<ScriptQuery>();
                    List<TimeIDInfo> newIndexesToAdd = new List<TimeIDInfo>();
                    
                    sql += " SELECT TimeID,StartTime,EndTime FROM " + indexTableName +
                        " WHERE StartTime BETWEEN @firstStartTime AND @lastStartTime ORDER BY StartTime";

                    // BETWEEN includes both bounds, so rows at exactly the smallest and largest
                    // start time are found. The ORDER BY StartTime is what the matching scan below
                    // depends on.
                    SelectQuery selectQueryMinMax = new SelectQuery(sql);
                    selectQueryMinMax.AddParameter("firstStartTime", (long?)minimumStartTime);
                    selectQueryMinMax.AddParameter("lastStartTime", (long?)maximumStartTime);
                    int numOfExistingTimeIndexes = 0;

                    using (DbDataReader dataReader = dataAgent.ExecuteReader(selectQueryMinMax))
                    {
                        // Two-pointer match: each reader row moves leftTimeIDSearch past list
                        // entries with smaller start times (those stay new). It stops without
                        // advancing at a larger one, and on an equal start time takes the row's
                        // TimeID. For list starts 10, 20, 30 and database starts 20, 30, entries
                        // 20 and 30 are marked existing and 10 stays new.
                        int leftTimeIDSearch = 0;
                        while (dataReader.Read())
                        {
                            int timeID = dataReader.GetInt32(0);
                            long dbStartTime = dataReader.GetInt64(1);
                            long dbEndTime = dataReader.GetInt64(2);
                            
                            for (; leftTimeIDSearch < numberOfInserts; leftTimeIDSearch++)
                            {
                                long startTimeFromList = timeIDList[leftTimeIDSearch].StartTime;
                                if (startTimeFromList == dbStartTime)
                                {
                                    timeIDList[leftTimeIDSearch].TimeID = timeID;
                                    timeIDList[leftTimeIDSearch].WasExist = true;
                                    numOfExistingTimeIndexes++;
                                    // Moving past the matched entry before the break keeps the
                                    // next reader row from matching the same list entry again.
                                    leftTimeIDSearch++;
                                    break;
                                }
                                else if (startTimeFromList > dbStartTime)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    //try bulk insert for index table
                    if (numberOfInserts - numOfExistingTimeIndexes > MINIMUM_INSERTS_FOR_BULK)
                    {
                        // The bulk path is chosen by the count of new start times only. New rows
                        // go in sorted order and carry just StartTime and EndTime; TimeID is not
                        // sent and is read back below.
                        DataTable indexTable = new DataTable();
                        DataColumn column = new DataColumn("StartTime", typeof(long));
                        DataColumn column2 = new DataColumn("EndTime", typeof(long));
                        indexTable.Columns.Add(column);
                        indexTable.Columns.Add(column2);

                        //Insert new values to index table.
                        for (int i = 0; i < numberOfInserts; i++)
                        {
                            if (!timeIDList[i].WasExist)
                            {
                                int index = timeIDList[i].Index;
                                long startTime = timeIDList[i].StartTime;
                                // End time is looked up through Index because endTimeList is in
                                // the caller's order, not the sorted one.
                                long endTime = endTimeList[index];
                                newIndexesToAdd.Add(timeIDList[i]);
                                DataRow row = indexTable.NewRow();
                                row[0] = startTime;
                                row[1] = endTime;
                                indexTable.Rows.Add(row);
                            }
                        }

                        // The row count equals the list count only when every start time was new;
                        // any existing one sends the data phase to the temp-table merge.
                        if (indexTable.Rows.Count != timeIDList.Count)
                        {
                            shouldUpdate = false;
                        }

                        BulkInfo indexInfo = new BulkInfo(indexTable, indexTableName, BulkCopyOptions.Default,
                            new List<string> { "StartTime", "EndTime" }); 
                        bulks = new List<BulkInfo>();
                        bulks.Add(indexInfo);
                        // "BULK" is the script entry handed to ExecuteQueryAndBulk together with
                        // the single index BulkInfo. sqlQueries is cleared afterwards, so the
                        // TimeID select later runs alone on this path.
                        sql = "BULK";
                        ScriptQuery bulkQuery = new ScriptQuery(sql);
                        sqlQueries.Add(bulkQuery);
                        dataAgent.ExecuteQueryAndBulk(sqlQueries, bulks);
                        sqlQueries.Clear();
                    }
                    //insert only one by one.
                    else
                    {
                        List<long> allStartTimes = new List<long>();
                        List<long> allEndTimes = new List<long>();

                        // Small path: one INSERT with multi-value start and end lists, aligned
                        // element by element in sorted order. It is only queued here and is sent
                        // together with the TimeID select below.
                        sql = "INSERT INTO " + indexTableName + "(StartTime, EndTime) VALUES (@start,@end)";
                        //Insert new values to index table.
                        for (int i = 0; i < numberOfInserts; i++)
                        {
                            if (!timeIDList[i].WasExist)
                            {
                                int index = timeIDList[i].Index;
                                long startTime = timeIDList[i].StartTime;
                                long endTime = endTimeList[index];
                                allStartTimes.Add(startTime);
                                allEndTimes.Add(endTime);
                                newIndexesToAdd.Add(timeIDList[i]);
                            }
                        }
                        // Nothing is queued when every start time already exists, and the select
                        // block below is then skipped as well.
                        if (newIndexesToAdd.Count > 0)
                        {
                            ScriptQuery indexQuery = new ScriptQuery(sql);
                            indexQuery.AddMultiValueParameter("start", DBDataType.Long, 0, allStartTimes);
                            indexQuery.AddMultiValueParameter("end", DBDataType.Long, 0, allEndTimes);

                            sqlQueries.Add(indexQuery);
                        }

                        if (newIndexesToAdd.Count != timeIDList.Count)
                        {
                            shouldUpdate = false;
                        }
                    }


                    //retrive recently added TimeIDs from db.
                    if (newIndexesToAdd.Count > 0)
                    {
                        // Reads the TimeID of the earliest new start time and numbers the other
                        // new entries upward from it, in the sorted order they were inserted. If
                        // that TimeID is 500 and there are three new entries, they get 500, 501
                        // and 502.
                        sql = "SELECT TimeID FROM " + indexTableName + " WHERE StartTime = @startTime;";
                        ScriptQuery getValuesQuery = new ScriptQuery(sql);
                        getValuesQuery.AddParameter("startTime", (long?)newIndexesToAdd[0].StartTime);
                        sqlQueries.Add(getValuesQuery);
                        int numOfAddedRows = newIndexesToAdd.Count;

                        int timeID = 0;
                        // On the one-by-one path, sqlQueries still holds the queued INSERT ahead
                        // of this select, so both reach the database in this one call.
                        using (DbDataReader dataReader = dataAgent.ExecuteReader(sqlQueries))
                        {
                            // If several rows match the start time, the last one read supplies the
                            // TimeID.
                            while (dataReader.Read())
                            {
                                timeID = dataReader.GetInt32(0);
                            }
                        }

                        for (int i = 0; i < numOfAddedRows; i++)
                        {
                            newIndexesToAdd[i].TimeID = timeID;
                            timeID++;
                        }
                    }
                    dataAgent.CommitTransaction();
                }

                //because SqlDataAgent only (currently) supports a single transaction per select/update, and we want to use bulk inserts and
                // our new select queries while in a single transaction, we need to have multiple objects for dataAgent.
                using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
                {
                    //if the number of values is bigger than a certain amount, try to use bulk insert option.
                    if (numberOfInserts > MINIMUM_INSERTS_FOR_BULK)
                    {
                        //Creating a data table per table with the needed column list
                        foreach (KeyValuePair<string, HistoryBulkHarmonicDataTableColumnsAndValues> pair in tableToValuesMap)
                        {
                            // This bulk choice counts all start times, not just the new ones as in
                            // the index phase, so the two phases can take different paths in the
                            // same call.
                            List<string> updateColumnNames = pair.Value.UpdateColumnNames;
                            List<List<byte[]>> currentValues = pair.Value.Values;

                          
                            int numOfColumnsInTable = updateColumnNames.Count;
                            // The row count comes from the first column's list. Rows are emitted
                            // in sorted order, and each column's value is fetched through the
                            // entry's original Index.
                            int numOfValues = currentValues.First().Count;

                            // TimeID comes first, then one byte[] column per entry of
                            // UpdateColumnNames, in that order.
                            DataTable dataTable = new DataTable();
                            DataColumn column = new DataColumn("TimeID", typeof(int));
                            dataTable.Columns.Add(column);

                            //adding the column
                            for (int i = 0; i < updateColumnNames.Count; i++)
                            {
                                column = new DataColumn(updateColumnNames[i], typeof(byte[]));
                                dataTable.Columns.Add(column);
                            }

                            //make a new datatable out of the columns and values
                            for (int i = 0; i < numOfValues; i++)
                            {
                                DataRow row = dataTable.NewRow();
                                int timeID = timeIDList[i].TimeID;
                                int index = timeIDList[i].Index;
                                row[0] = timeID;
                                byte[] value = null;
                                for (int j = 0; j < numOfColumnsInTable; j++)
                                {
                                    value = currentValues[j][index];
                                    // A null byte array is stored as DBNull.Value, the DataTable
                                    // form of SQL NULL.
                                    if (value == null)
                                    {
                                        row[j + 1] = DBNull.Value;
                                    }
                                    else
                                    {
                                        row[j + 1] = value;
                                    }
                                }
                                dataTable.Rows.Add(row);
                            }

                            pair.Value.DT = dataTable;
                            // Releasing the value lists once each table's DataTable is built lets
                            // them be collected before the copies run; nothing later on this path
                            // reads Values.
                            pair.Value.Values = null; //reset memory
                        }
                        // The statements and bulks for all tables go into one sqlQueries/bulks
                        // pair, appended in table order, and run in a single ExecuteQueryAndBulk
                        // call.
                        sqlQueries = new List<ScriptQuery>();
                        bulks = new List<BulkInfo>();
                        foreach (KeyValuePair<string, HistoryBulkHarmonicDataTableColumnsAndValues> pair in tableToValuesMap)
                        {
                            tableName = pair.Key;
                            DataTable bulkData = pair.Value.DT;
                            List<string> updateColumnNames = pair.Value.UpdateColumnNames;

                            // When some start times already had index rows, values go through a
                            // temp table and a MERGE. The MERGE updates rows matched by TimeID and
                            // inserts the rest.
                            if (!shouldUpdate)
                            {
                                string createString = pair.Value.InsertColumnNames.ToString();
                                StringBuilder valueColumns = new StringBuilder();
                                StringBuilder valueToUpdateColumns = new StringBuilder();
                                StringBuilder sourceColumns = new StringBuilder();
                                valueColumns.Append("TimeID");
                                sourceColumns.Append("Source.TimeID");


                                //creates the column query - valueColumns contains all the columns, 
                                //valueToUpdateColumns has the source.column = target.column 
                                //sourceColumns contains Source.column - to avoid using substring in the end.
                                for (int i = 0; i < updateColumnNames.Count; i++)
                                {
                                    valueColumns.Append("," + updateColumnNames[i]);
                                    valueToUpdateColumns.Append("Target." + updateColumnNames[i] + " = Source." + updateColumnNames[i] + ",");
                                    sourceColumns.Append(",Source." + updateColumnNames[i]);
                                }
                                // Drops the trailing comma from the SET list. A table enters the
                                // map only together with a column, so the list is never empty
                                // here.
                                valueToUpdateColumns.Remove(valueToUpdateColumns.Length - 1, 1);

                                StringBuilder columnsQuery = new StringBuilder();
                                //create temporary table to make a bulk insert, and than checks and create the table.
                                sql = "CREATE TABLE #tmpTable (" + createString + ")";
                                ScriptQuery createQuery = new ScriptQuery(sql);
                                sqlQueries.Add(createQuery);

                                sql = "BULK";
                                // updateColumnNames is the map's own list, so this insert changes
                                // it in place. valueColumns and sourceColumns were built before
                                // this and already start with TimeID, so TimeID is not doubled
                                // there.
                                updateColumnNames.Insert(0, "TimeID");
                                BulkInfo bulk = new BulkInfo(bulkData, "#tmpTable", BulkCopyOptions.TableLock, updateColumnNames);
                                bulks.Add(bulk);
                                ScriptQuery bulkQuery = new ScriptQuery(sql);
                                sqlQueries.Add(bulkQuery);

                                // A target row matching on TimeID gets every column overwritten,
                                // null values included; unmatched temp rows are inserted with
                                // TimeID and all columns.
                                columnsQuery.Append("MERGE [dbo].[" + tableName + "] AS Target");
                                columnsQuery.Append(" USING (SELECT * FROM #tmpTable) AS Source");
                                columnsQuery.Append(" ON (Target.TimeID = Source.TimeID)");
                                columnsQuery.Append(" WHEN MATCHED THEN");
                                columnsQuery.Append(" UPDATE SET " + valueToUpdateColumns);
                                columnsQuery.Append(" WHEN NOT MATCHED BY TARGET THEN");
                                columnsQuery.Append(" INSERT (" + valueColumns + ")");
                                columnsQuery.Append(" VALUES (" + sourceColumns + ");");
                                // Every table reuses the name #tmpTable on the same connection, so
                                // it must be dropped at the end of each MERGE script or the next
                                // table's CREATE TABLE would fail.
                                columnsQuery.Append(" DROP TABLE #tmpTable;");

                                ScriptQuery mergeQuery = new ScriptQuery(columnsQuery.ToString());
                                sqlQueries.Add(mergeQuery);
                            }
                            else
                            {
                                // No start time had an existing index row, so the DataTable is
                                // copied straight into the target table under a table lock.
                                sql = "BULK";
                                ScriptQuery bulkQuery = new ScriptQuery(sql);
                                sqlQueries.Add(bulkQuery);

                                // Prepending TimeID makes the column list given to BulkInfo match
                                // the DataTable's column order.
                                updateColumnNames.Insert(0, "TimeID");
                                BulkInfo bulk = new BulkInfo(bulkData, tableName, BulkCopyOptions.TableLock, updateColumnNames);
                                bulks.Add(bulk);
                            }
                        }
                        dataAgent.ExecuteQueryAndBulk(sqlQueries, bulks);
                    }
                    //we shouldn't use bulk
                    else
                    {
                        //If there are more new TimeIDs add them to the list of needed inserts.
                        //if there are no new TimeIDs, update needed TimeIDs (and do it only at the first loop).
                        sqlQueries = new List<ScriptQuery>();

                        // The TimeID lists are shared by all tables and filled only while handling
                        // the first table (doOnce), since every table walks the same timeIDList in
                        // the same order.
                        List<long> insertTimeID = new List<long>();
                        List<long> updateTimeID = new List<long>();
                        bool doOnce = false;
                        foreach (KeyValuePair<string, HistoryBulkHarmonicDataTableColumnsAndValues> pair in tableToValuesMap)
                        {
                            tableName = pair.Key;
                            HistoryBulkHarmonicDataTableColumnsAndValues columnToValueMap = pair.Value;
                            int numOfColumnsInTable = columnToValueMap.NumOfColumnsInTable;
                            // One value list per column. Values are appended in timeIDList order,
                            // so the k-th value of each list belongs to the k-th TimeID in
                            // insertTimeID or updateTimeID.
                            List<List<byte[]>> insertValues = new List<List<byte[]>>();
                            List<List<byte[]>> updateValues = new List<List<byte[]>>();
                            byte[] currentValue;
                            for (int i = 0; i < numOfColumnsInTable; i++)
                            {
                                insertValues.Add(new List<byte[]>());
                                updateValues.Add(new List<byte[]>());
                            }

                            for (int i = 0; i < numberOfInserts; i++)
                            {
                                int index = timeIDList[i].Index;
                                // New start times go to the plain INSERT; existing ones go to the
                                // update-or-insert statement.
                                if (!timeIDList[i].WasExist)
                                {
                                    for (int j = 0; j < numOfColumnsInTable; j++)
                                    {
                                        currentValue = columnToValueMap.Values[j][index];
                                        insertValues[j].Add(currentValue);
                                    }

                                    if (!doOnce)
                                        insertTimeID.Add(timeIDList[i].TimeID);

                                }
                                else
                                {
                                    for (int j = 0; j < numOfColumnsInTable; j++)
                                    {
                                        currentValue = columnToValueMap.Values[j][index];
                                        updateValues[j].Add(currentValue);
                                    }

                                    if (!doOnce)
                                        updateTimeID.Add(timeIDList[i].TimeID);
                                }
                            }
                            doOnce = true;

                            ScriptQuery insertQuery = null;
                            ScriptQuery updateQuery = null;
                            StringBuilder sb = new StringBuilder();
                            // Builds ",col1,col2…" in UpdateColumnNames order; it follows TimeID
                            // in the column lists of both statements.
                            for (int i = 0; i < columnToValueMap.UpdateColumnNames.Count; i++)
                            {
                                sb.Append(",").Append(columnToValueMap.UpdateColumnNames[i]);
                            }
                            string valuesNamesString = sb.ToString();
                            string insertParamsString;
                            string updateSetString;
                            columnToValueMap.GetUpdateAndInsertStr(out insertParamsString, out updateSetString);

                            // TimeIDs are bound as a multi-value @Index parameter, alongside
                            // per-column multi-value lists of the same length.
                            if (insertTimeID.Count > 0)
                            {
                                StringBuilder builder = new StringBuilder();
                                builder.Append("INSERT INTO ").Append(tableName).Append(" (TimeID").Append(valuesNamesString).Append(") VALUES (@Index").Append(insertParamsString).Append(");");
                                insertQuery = new ScriptQuery(builder.ToString());

                                insertQuery.AddMultiValueParameter("Index", DBDataType.Long, 0, insertTimeID);
                                sqlQueries.Add(insertQuery);
                            }

                            if (updateTimeID.Count > 0)
                            {
                                StringBuilder builder = new StringBuilder();
                                builder.Append("UPDATE ").Append(tableName).Append(" SET ").Append(updateSetString).Append(" WHERE TimeID = @Index ");
                                // An existing index row does not guarantee a row in this data
                                // table, so when the UPDATE changes nothing, the same values are
                                // inserted instead.
                                builder.Append("IF @@ROWCOUNT=0 ");
                                builder.Append("INSERT INTO ").Append(tableName).Append(" (TimeID").Append(valuesNamesString).Append(") VALUES (@Index").Append(insertParamsString).Append(") ");

                                updateQuery = new ScriptQuery(builder.ToString());
                                updateQuery.AddMultiValueParameter("Index", DBDataType.Long, 0, updateTimeID);
                                sqlQueries.Add(updateQuery);
                            }

                            // Column values are bound after the queries were placed in sqlQueries;
                            // the list holds the same query objects, so they still receive them.
                            // The parameter names come from GetParamName(i), while the statement
                            // text uses the strings from GetUpdateAndInsertStr.
                            for (int i = 0; i < numOfColumnsInTable; i++)
                            {
                                if (insertQuery != null)
                                    insertQuery.AddMultiValueParameter(columnToValueMap.GetParamName(i), DBDataType.ByteArray, 0, insertValues[i]);
                                if (updateQuery != null)
                                    updateQuery.AddMultiValueParameter(columnToValueMap.GetParamName(i), DBDataType.ByteArray, 0, updateValues[i]);
                            }
                        }

                        // All tables' statements run in one ExecuteNonQuery call. No transaction
                        // is begun on this second agent in this method.
                        dataAgent.ExecuteNonQuery(sqlQueries);
                    }
                }
            }
        }

        /// <summary>
        /// Returns, per parameter, the earliest StartTime and latest EndTime among index rows whose
        /// TimeID has a non-null value in that parameter's column. One query runs per map entry,
        /// against the index table named by that entry.
        /// </summary>
        protected override Dictionary<MeasurementParameterBase, TimeRangeInTicks> GetHistoricalParameterTimeRange(
            Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramMap)
        {
            Dictionary<MeasurementParameterBase, TimeRangeInTicks> resultDict = new Dictionary<MeasurementParameterBase, TimeRangeInTicks>();
            // One connection is opened and reused for every map entry's query.
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                foreach (KeyValuePair<TableNameAndColumnNameAndIndex, MeasurementParameterBase> pair in paramMap)
                {
                    string indexTableName = GetIndexTableName(pair.Key.HistoricalIndexTableID);
                    SelectQuery selectQuery = new SelectQuery("SELECT MAX(EndTime), MIN(StartTime)" +
                        " FROM " + pair.Key.HistoricalIndexTableName + 
                        " WHERE TimeID IN (SELECT TimeID FROM " +
                        pair.Key.TableNameAndColumnName.TableName +
                        " WHERE " + pair.Key.TableNameAndColumnName.ColumnName +
                        " IS NOT NULL)");

                    // These defaults remain when the column has no non-null values: the aggregates
                    // come back NULL, and the range then spans long.MinValue to long.MaxValue.
                    long dbMinStartTime = long.MinValue;
                    long dbMaxEndTime = long.MaxValue;
                    using (DbDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (dataReader.Read())
                        {
                            if (!DBNull.Value.Equals(dataReader[0]))
                            {
                                dbMaxEndTime = dataReader.GetInt64(0);
                            }
                            if (!DBNull.Value.Equals(dataReader[1]))
                            {
                                dbMinStartTime = dataReader.GetInt64(1);
                            }
                        }
                        TimeRangeInTicks range = new TimeRangeInTicks(dbMinStartTime, dbMaxEndTime);
                        // Dictionary.Add throws if two map entries carry the same parameter, so
                        // each parameter must appear only once among paramMap's values.
                        resultDict.Add(pair.Value, range);
                    }
                }
            }
            return resultDict;
        }

        /// <summary>
        /// For each data table, finds the longest interval length (EndTime - StartTime) among its
        /// index rows that overlap the window. That same value is given to every requested column
        /// of that table.
        /// </summary>
        protected override Dictionary<TableNameAndColumnNameAndIndex, long> GetLongestIntervalForPrms(long startTimeTicks, long endTimeTicks, List<TableNameAndColumnNameAndIndex> msrPrmMapList)
        {
            Dictionary<string, HistoryRegularDataColumnsAndIndexTable> tableNameToColumnListMap = GetTableNameToPrmMap(msrPrmMapList);
            Dictionary<TableNameAndColumnNameAndIndex, long> resultMap = new Dictionary<TableNameAndColumnNameAndIndex, long>();
            
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                // One read-committed transaction covers the queries for all tables and is
                // committed after the loop.
                dataAgent.BeginTransaction(IsolationLevel.ReadCommitted);
                foreach (KeyValuePair<string, HistoryRegularDataColumnsAndIndexTable> pair in tableNameToColumnListMap)
                {
                    StringBuilder sb = new StringBuilder();
                    string indexTableName = pair.Value.IndexTableName;
                    List<TableNameAndColumnNameAndIndex> tableNameAndColumnNameAndIndexList = pair.Value.tableNameAndColumnNameAndIndexList;
                    // Stays 0 when no row overlaps, since MAX then returns NULL.
                    long longestDuration = 0;
                    string tablename = pair.Key;

                    // Overlap test: StartTime < endTimeTicks and startTimeTicks < EndTime. With a
                    // window of 10 to 20, an interval 5 to 15 counts and 20 to 30 does not. The
                    // tick values are written into the SQL text as numbers.
                    SelectQuery selectQuery = new SelectQuery(sb.Append("SELECT MAX(EndTime - StartTime) FROM ")
                        .Append(tablename).Append(" INNER JOIN ").Append(indexTableName)
                        .Append(" ON ").Append(indexTableName).Append(".TimeID = ")
                        .Append(tablename).Append(".TimeID WHERE StartTime < ")
                        .Append(endTimeTicks).Append(" AND ").Append(startTimeTicks)
                        .Append(" < EndTime;").ToString().ToString());
                    using (DbDataReader dataReader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (dataReader.Read())
                        {
                            if (!dataReader.IsDBNull(0))
                            {
                                longestDuration = dataReader.GetInt64(0);
                            }
                        }
                    }

                    foreach (TableNameAndColumnNameAndIndex tableNameAndColumnNameAndIndex in tableNameAndColumnNameAndIndexList)
                    {
                        resultMap[tableNameAndColumnNameAndIndex] = longestDuration;
                    }

                }
                dataAgent.CommitTransaction();
            }

            return resultMap;
        }

        /// <summary>
        /// Reads the requested columns' values for every interval overlapping the window, running
        /// one batched script per data table on a single connection. Each result entry pairs a
        /// column's value list with the start and end lists of its intervals, where value k belongs
        /// to interval k. A table whose query returns no rows adds no entries.
        /// </summary>
        protected override Dictionary<TableNameAndColumnNameAndIndex, ParameterDataAndTimeRange<T>> GetHistoricalDataForRegularParams<T>(long startTime, long endTime, List<TableNameAndColumnNameAndIndex> mapList)
        {
            // Equal start and end times are accepted; only a start after the end throws.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }
            var resultDict = new Dictionary<TableNameAndColumnNameAndIndex, ParameterDataAndTimeRange<T>>();
            if (mapList.Count == 0)
            {
                return resultDict;
            }

            Dictionary<string, HistoryRegularDataColumnsAndIndexTable> tableNameToColumnListMap = GetTableNameToColumnsMap(mapList);
            // Tables sharing an index table also share one TimeRangeContainer: only the first such
            // table records the intervals, and later tables reuse them. This works because the
            // outer join returns every index interval in the window, ordered by StartTime,
            // whichever table is joined.
            Dictionary<string, TimeRangeContainer> indexTableNameToRangeMap =
                new Dictionary<string, TimeRangeContainer>();
            string sql = "";
            using (SqlDataAgent dataAgent = new SqlDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                //Go for each table
                foreach (KeyValuePair<string, HistoryRegularDataColumnsAndIndexTable> pair in tableNameToColumnListMap)
                {
                    bool timeRangeExist = true;
                    StringBuilder columns = new StringBuilder();

                    string indexTableName = pair.Value.IndexTableName;

                    TimeRangeContainer container = null;

                    //map contain start and end time per index, we should save those values.
                    //the first time you see the index ( 2 tables can use the same one)
                    //you should save the start/end time ranges.
                    if (pair.Key.Contains("_ISN_"))
                    {
                        // Inner-join tables can return fewer intervals, so they keep their own lists.
                        container = new TimeRangeContainer();
                        timeRangeExist = false;
                    }
                    else if (!indexTableNameToRangeMap.TryGetValue(indexTableName, out container))
                    {
                        container = new TimeRangeContainer();
                        indexTableNameToRangeMap.Add(indexTableName, container);
                        timeRangeExist = false;
                    }


                    // This column order fixes the reader ordinals: StartTime is 0, EndTime is 1,
                    // and the requested columns follow from ordinal 2 in this order.
                    List<string> indexTableColumns = pair.Value.GetColumnList();

                    foreach (string columnName in indexTableColumns)
                    {
                        columns.Append("," + columnName);
                    }

                    string dbTableName = pair.Value.IndexTableName;
                    string outerTableName = pair.Key;

                    // Dropping any existing #TEMP first keeps CREATE from failing if an earlier
                    // script on this connection left one behind.
                    sql = "IF OBJECT_ID(N'tempdb..#TEMP') IS NOT NULL BEGIN DROP TABLE #TEMP END CREATE TABLE #TEMP(TimeID int, StartTime bigint, EndTime bigint); ";

                    // Overlap filter: StartTime < endTime and EndTime > startTime, so intervals
                    // that only touch the window edge are excluded. With a window of 10 to 20,
                    // interval 20 to 30 is left out and 15 to 25 is kept.
                    sql += "INSERT INTO #TEMP (TimeID, StartTime, EndTime) (SELECT TimeID, StartTime, EndTime FROM " +
                        dbTableName + " WHERE StartTime < " + endTime + " AND EndTime > " + startTime + ");";
                    if (!outerTableName.Contains("_ISN_"))
                    {
                        // The right outer join keeps every interval even when this table has no
                        // row for its TimeID; that row's columns then read as null.
                        sql += "SELECT StartTime, EndTime" + columns.ToString() + " FROM " +
                            outerTableName + " RIGHT OUTER JOIN #TEMP AS O ON (" + outerTableName +
                            ".TimeID = O.TimeID) ORDER BY StartTime; ";
                    }
                    else
                    {
                        // The inner join drops intervals that have no row in this table, which is
                        // why these tables always get their own container.
                        sql += "SELECT StartTime, EndTime" + columns.ToString() + " FROM " +
                            outerTableName + " INNER JOIN #TEMP AS O ON (" + outerTableName +
                            ".TimeID = O.TimeID) ORDER BY StartTime; ";
                    }
                    sql += "DROP TABLE #TEMP;";

                    SelectQuery detailsQuery = new SelectQuery(sql);

                    // Rows arrive ordered by StartTime, so values are appended in the same order
                    // as the intervals recorded in the container.
                    using (DbDataReader dataReader = dataAgent.ExecuteReader(detailsQuery))
                    {
                        // For T = List<float>, each byte array is decoded with
                        // SparseFloatArray.ByteArrayToFloatArray, and a NULL cell stays a null
                        // list.
                        if (typeof(T).Equals(typeof(List<float>)))
                        {
                            while (dataReader.Read())
                            {
                                if (!timeRangeExist)
                                {
                                    long dbStartTime = DataAgent.GetDataReaderValue<long>(dataReader, 0);
                                    long dbEndTime = DataAgent.GetDataReaderValue<long>(dataReader, 1);
                                    container.AddTimeRange(dbStartTime, dbEndTime);
                                }

                                int index = 2;
                                foreach (string columnName in indexTableColumns)
                                {
                                    ParameterDataAndTimeRange<T> dataAndTimeRange = null;
                                    // A new key is built for every row, so finding the existing
                                    // entry depends on how TableNameAndColumnNameAndIndex compares
                                    // keys.
                                    TableNameAndColumnNameAndIndex key =
                                        new TableNameAndColumnNameAndIndex(pair.Key, columnName, pair.Value.IndexTableName);

                                    byte[] value = DataAgent.GetDataReaderValue<byte[]>(dataReader, index);
                                    List<float> asFloat = null;
                                    if (value != null)
                                    {
                                        asFloat = SparseFloatArray.ByteArrayToFloatArray(value).ToList();
                                    }

                                    if (!resultDict.TryGetValue(key, out dataAndTimeRange))
                                    {
                                        // The start and end lists come from the container, which,
                                        // for the first table of its index table, is still being
                                        // filled row by row by this same loop.
                                        dataAndTimeRange = new ParameterDataAndTimeRange<T>(container.StartTimeList, container.EndTimeList);
                                        resultDict.Add(key, dataAndTimeRange);
                                    }

                                    // Casting through object lets the compiler accept List<float>
                                    // as T; at run time T is List<float> in this branch, so the
                                    // cast succeeds.
                                    T parameter = (T)(object)asFloat;
                                    dataAndTimeRange.HistoricalDataList.Add(parameter);
                                    index++;
                                }
                            }
                        }
                        else
                        {
                            while (dataReader.Read())
                            {
                                if (!timeRangeExist)
                                {
                                    long dbStartTime = DataAgent.GetDataReaderValue<long>(dataReader, 0);
                                    long dbEndTime = DataAgent.GetDataReaderValue<long>(dataReader, 1);
                                    container.AddTimeRange(dbStartTime, dbEndTime);
                                }

                                int index = 2;
                                foreach (string columnName in indexTableColumns)
                                {
                                    ParameterDataAndTimeRange<T> dataAndTimeRange = null;
                                    TableNameAndColumnNameAndIndex key =
                                        new TableNameAndColumnNameAndIndex(pair.Key, columnName, pair.Value.IndexTableName);

                                    // Any other T is read directly by GetDataReaderValue at the
                                    // column's ordinal, with no decoding.
                                    T value = DataAgent.GetDataReaderValue<T>(dataReader, index);

                                    if (!resultDict.TryGetValue(key, out dataAndTimeRange))
                                    {
                                        dataAndTimeRange = new ParameterDataAndTimeRange<T>(container.StartTimeList, container.EndTimeList);
                                        resultDict.Add(key, dataAndTimeRange);
                                    }

                                    dataAndTimeRange.HistoricalDataList.Add(value);
                                    index++;
                                }
                            }
                        }
                    }
                }
            }

            return resultDict;
        }
    }
}
