/*
 * Writes binary channel data into per-table SQL Server storage and reads it back. Every stored
 * chunk has a row in Binary_Index that holds its time span, cycle count, quality and an IsValid
 * flag, and data tables link to that row by TimeID. Schema setup creates or widens the data tables
 * and records which table and column hold each channel. Inserts first look for valid index rows
 * that overlap the new span, then either invalidate those rows or store the new chunk as invalid,
 * and finally write the data rows under the new TimeID. Reads join each data table to the valid
 * overlapping index rows, so every column list lines up with the returned time lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using System.Data;
using System.Data.Common;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Common.Data;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Builds one SQL script from all three mappings and runs it as a single non-query, so
        /// nothing reaches the server until every statement has been built. Each new table gets
        /// TimeID as primary key and as a foreign key to Binary_Index, so a table holds at most one
        /// row per index row. That limit lets the read methods below line up columns by row.
        /// </summary>
        protected override void CreateAndAlterBinaryTables(Dictionary<uint, TableNameAndColumnName> parameterMapping,
            Dictionary<string, List<DataTableColumn>> newTableMapping, Dictionary<string, List<DataTableColumn>> alterTableMapping)
        {
            StringBuilder scriptQuery = new StringBuilder();
            StringBuilder table = new StringBuilder();
            // For example, table T with columns A and B adds ",A x(MAX),B x(MAX)" after the
            // InsertIndex column, where x is the name of the SqlDbType that GetMSSQLType returns.
            foreach (KeyValuePair<string, List<DataTableColumn>> keyValue in newTableMapping)
            {
                List<DataTableColumn> columns = keyValue.Value;
                // A fresh builder for each table, so column text from one table never leaks into
                // the next statement.
                table = new StringBuilder();
                string tableName = keyValue.Key;
                foreach (DataTableColumn column in columns)
                {
                    string columnName = column.ColumnName;
                    DBDataType dbType = column.DBType;
                    SqlDbType type = GetMSSQLType(dbType);
                    table.Append("," + columnName + " " + type.ToString() + "(MAX)");
                }

                scriptQuery.Append("CREATE TABLE " + tableName + " (TimeID int, InsertIndex int IDENTITY(1,1)" + table + ", CONSTRAINT PK_" + tableName + " PRIMARY KEY (TimeID), FOREIGN KEY (TimeID) REFERENCES [dbo].[Binary_Index]([TimeID])); ");
            }

            // Only adds the listed columns; existing columns and data stay as they are.
            foreach (KeyValuePair<string, List<DataTableColumn>> keyValue in alterTableMapping)
            {
                List<DataTableColumn> columns = keyValue.Value;
                table = new StringBuilder();
                string tableName = keyValue.Key;
                foreach (DataTableColumn column in columns)
                {
                    string columnName = column.ColumnName;
                    DBDataType dbType = column.DBType;
                    SqlDbType type = GetMSSQLType(dbType);
                    table.Append(columnName + " " + type.ToString() + "(MAX)" + ",");
                }
                string updatedTable = table.ToString();
                // Drops the trailing comma of the last column. Each entry needs at least one
                // column: with an empty list the length is 0 and Substring gets length -1 and
                // throws.
                updatedTable = updatedTable.Substring(0, updatedTable.Length - 1);
                scriptQuery.Append("ALTER TABLE " + tableName + " ADD " + updatedTable + "; ");
            }
            
            // Records which table and column store each channel key, one row per mapping entry, in
            // the column order of Binary_DataChannelMapping.
            foreach(KeyValuePair<uint, TableNameAndColumnName> keyValue in parameterMapping)
            {
                // Doubling single quotes keeps the names intact inside the SQL string literals
                // built below; null names are stored as empty strings.
                string tableName = (keyValue.Value.TableName ?? string.Empty).Replace("'", "''");
                string columnName = (keyValue.Value.ColumnName ?? string.Empty).Replace("'", "''");

                scriptQuery.Append("INSERT INTO Binary_DataChannelMapping VALUES (" + keyValue.Key.ToString() + ", '" + tableName + "', '" + columnName + "');");
            }



            ScriptQuery query = new ScriptQuery(scriptQuery.ToString());

            // The CREATE, ALTER and INSERT statements all run in one call on a single connection.
            using (SqlDataAgent agent = new SqlDataAgent(ConnectionString))
            {
                agent.ExecuteNonQuery(query);
            }


        }

        /// <summary>
        /// Stores one chunk: one Binary_Index row plus one row in each data table the channels map
        /// to, all sent in one batch. dataList and tableNameAndColumnNameList are parallel lists,
        /// so entry i of one goes with entry i of the other. useNewestIfOverlap decides which side
        /// loses when the span overlaps valid stored data.
        /// </summary>
        protected override void InsertBinariesData(long startTime, long endTime, string quality, int numberOfCycles, List<byte[]> dataList, List<TableNameAndColumnName> tableNameAndColumnNameList, bool useNewestIfOverlap)
        {
            // Holding this lock keeps inserts that use the same lock object from running their
            // overlap check and write at the same time within this process.
            lock (_insertBinaryDataLock)
            {
                // Equal start and end times are accepted; only a reversed span is rejected.
                if (startTime > endTime)
                {
                    throw new Exception("End time must be bigger than start time");
                }

                if (dataList.Count != tableNameAndColumnNameList.Count)
                {
                    throw new Exception("Parameter channel list must be same size as channel data list");
                }

                double timeExtentAccuracy = 0.1; // Time extents must be subtracted to error free. +-0.1 seconds difference tolerance.

                StringBuilder queryString = new StringBuilder();

                StringBuilder totalScriptQuery = new StringBuilder("DECLARE @ID int; ");
                ScriptQuery parameterizedQuery = new ScriptQuery();

                // Groups the channels by table so that each data table gets a single INSERT; each
                // value keeps an ID that names its @data parameter.
                Dictionary<string, List<ColumnAndValue>> tableColumnAndValuesMapping = GetTableNameToColumnAndValueDictionary(tableNameAndColumnNameList, dataList);
                List<string> binaryTableNamesList = GetBinaryTableNames();
                string commandString = null;


                // Only the SQL text is built here; the byte arrays are bound as parameters near
                // the end, after the branch below.
                foreach (KeyValuePair<string, List<ColumnAndValue>> tableNamePair in tableColumnAndValuesMapping)
                {
                    StringBuilder columnNames = new StringBuilder();
                    StringBuilder parameters = new StringBuilder();

                    foreach (ColumnAndValue columnAndValue in tableNamePair.Value)
                    {
                        columnNames.Append(", " + columnAndValue.ColumnNames);
                        parameters.Append(", @data" + columnAndValue.ID);
                    }

                    // For example, table T with values of ID 3 and 4 in columns A and B gives
                    // "INSERT INTO T(TimeID, A, B) VALUES (@ID, @data3, @data4)".
                    commandString = "INSERT INTO " + tableNamePair.Key + "(TimeID" + columnNames + ") VALUES (@ID" + parameters + ") ";
                    queryString.Append(commandString);
                }

                // Newest wins: every stored row that overlaps by more than the tolerance is marked
                // invalid, and the new chunk goes in as valid.
                if (useNewestIfOverlap) // Old behaviour
                {
                    List<long> overlappedStartTimes = new List<long>();
                    List<long> overlappedEndTimes = new List<long>();
                    // Strict comparisons return only real overlaps. Stored [100,200] and new
                    // [200,300] give 200 < 200, which is false, so a span that only touches is not
                    // returned; new [150,250] is returned.
                    ScriptQuery selectQuery = new ScriptQuery("SELECT StartTime,EndTime FROM Binary_Index WHERE IsValid = 1 AND (@startTime < EndTime) AND (@endTime > StartTime);");
                    selectQuery.AddParameter("startTime", startTime);
                    selectQuery.AddParameter("endTime", endTime);

                    bool informClientExistingBinaryData = false;

                    long existingStartTime = 0;
                    long existingEndTime = 0;

                    using (SqlDataAgent selectAgent = new SqlDataAgent(ConnectionString))
                    {
                        using (DbDataReader selectReader = selectAgent.ExecuteReader(selectQuery))
                        {
                            while (selectReader.Read())
                            {
                                existingStartTime = selectReader.GetInt64(0);
                                existingEndTime = selectReader.GetInt64(1);

                                bool rowOverlapAboveLimit = false;
                                // The new span comes first and the stored span second here; the
                                // other branch passes them the other way round. The flag is reset
                                // for each row, so only rows judged over the tolerance are listed
                                // for invalidation.
                                IsOverlapAboveLimitExist(startTime, endTime, timeExtentAccuracy, ref rowOverlapAboveLimit, existingStartTime, existingEndTime);
                                if (rowOverlapAboveLimit)
                                {
                                    informClientExistingBinaryData = true;
                                    overlappedStartTimes.Add(existingStartTime);
                                    overlappedEndTimes.Add(existingEndTime);
                                }
                            }
                        }
                    }

                    if (informClientExistingBinaryData)
                    {
                        // Every stored row found above the tolerance is invalidated. The values
                        // are longs, so building them into the text adds only digits.
                        for (int i = 0; i < overlappedStartTimes.Count; i++)
                        {
                            totalScriptQuery.Append("UPDATE ").Append(BINARY_INDEX).Append(" SET IsValid = 0 WHERE IsValid = 1 AND (").Append(overlappedStartTimes[i]).Append(" = StartTime) AND (").Append(overlappedEndTimes[i]).Append(" = EndTime);");
                        }
                    }

                    // The new chunk is inserted after the invalidations in the same batch, so it
                    // never counts as one of the rows it replaces.
                    totalScriptQuery.Append("INSERT INTO dbo.Binary_Index(StartTime, EndTime, NumberOfCycles, Quality, IsValid) VALUES (@startTime, @endTime, @numberOfCycles, @quality, @isValid); ");
                    // SCOPE_IDENTITY gives the identity created by the INSERT just above in this
                    // batch, and the data inserts in queryString use it as TimeID through @ID.
                    totalScriptQuery.Append("SET @ID = SCOPE_IDENTITY();");
                    // The data inserts have to come after SET @ID; placed earlier, they would use
                    // an unassigned @ID.
                    totalScriptQuery.Append(queryString);


                    parameterizedQuery.AddParameter("startTime", startTime);
                    parameterizedQuery.AddParameter("endTime", endTime);

                    parameterizedQuery.AddParameter("numberOfCycles", numberOfCycles);
                    parameterizedQuery.AddParameter("quality", quality);


                    parameterizedQuery.AddParameter("isValid", 1);
                }
                else
                {
                    // Stored data wins: stored rows stay as they are, and the new chunk is stored
                    // as invalid if it clashes with any of them.
                    ScriptQuery selectQuery = new ScriptQuery("SELECT StartTime,EndTime FROM Binary_Index WHERE IsValid = 1 AND (@startTime < EndTime) AND (@endTime > StartTime);");
                    selectQuery.AddParameter("startTime", startTime);
                    selectQuery.AddParameter("endTime", endTime);

                    bool informClientExistingBinaryData = false;

                    long existingStartTime = 0;
                    long existingEndTime = 0;

                    using (SqlDataAgent selectAgent = new SqlDataAgent(ConnectionString))
                    {
                        using (DbDataReader selectReader = selectAgent.ExecuteReader(selectQuery))
                        {
                            while (selectReader.Read())
                            {
                                existingStartTime = selectReader.GetInt64(0);
                                existingEndTime = selectReader.GetInt64(1);

                                // The flag is passed by ref and never reset between rows, so one
                                // clashing row is enough to mark the new chunk invalid.
                                IsOverlapAboveLimitExist(existingStartTime, existingEndTime, timeExtentAccuracy, ref informClientExistingBinaryData, startTime, endTime);
                            }
                        }
                    }

                    // Both branches add the same INSERT text; only the value bound to @isValid
                    // differs. The data rows are written in both cases, so invalid chunks keep
                    // their data.
                    if (informClientExistingBinaryData)
                    {
                        totalScriptQuery.Append("INSERT INTO Binary_Index(StartTime, EndTime, NumberOfCycles, Quality, IsValid) VALUES (@startTime, @endTime, @numberOfCycles, @quality, @isValid); ");
                        parameterizedQuery.AddParameter("isValid", 0);
                    }
                    else
                    {
                        totalScriptQuery.Append("INSERT INTO Binary_Index(StartTime, EndTime, NumberOfCycles, Quality, IsValid) VALUES (@startTime, @endTime, @numberOfCycles, @quality, @isValid); ");
                        parameterizedQuery.AddParameter("isValid", 1);
                    }

                    totalScriptQuery.Append("SET @ID = SCOPE_IDENTITY();");
                    totalScriptQuery.Append(queryString);

                    parameterizedQuery.AddParameter("startTime", startTime);
                    parameterizedQuery.AddParameter("endTime", endTime);

                    parameterizedQuery.AddParameter("numberOfCycles", numberOfCycles);
                    parameterizedQuery.AddParameter("quality", quality);
                }


                // Binds the byte arrays under the same "data" + ID names the INSERT text above
                // refers to.
                foreach (KeyValuePair<string, List<ColumnAndValue>> tableNamePair in tableColumnAndValuesMapping)
                {
                    foreach (ColumnAndValue columnAndValue in tableNamePair.Value)
                    {
                        parameterizedQuery.AddParameter("data" + columnAndValue.ID, columnAndValue.Value);
                    }
                }

                // The SQL text is set after all parameters have been added; the whole batch then
                // runs in one call.
                parameterizedQuery.InsertQuery(totalScriptQuery.ToString());

                using (SqlDataAgent agent = new SqlDataAgent(ConnectionString))
                {
                    agent.ExecuteNonQuery(parameterizedQuery);
                }
            }
        }

        /// <summary>
        /// Stores many chunks in one transaction. Chunk i is given by entry i of each time, quality
        /// and cycle list, and dataMatrix holds the channel data per chunk for
        /// GetTableNameToColumnAndValueDictionary. When isChannelsOfAllChunksAreSame is false,
        /// chunks whose channels in a table are all null get no row in that table.
        /// </summary>
        protected override void InsertBinariesData(List<long> startTimeList, List<long> endTimeList, List<string> qualityList, List<int> numberOfCyclesList, List<List<byte[]>> dataMatrix, List<TableNameAndColumnName> tableNameAndColumnNameList, bool useNewestIfOverlap, bool isChannelsOfAllChunksAreSame)
        {
            // SYNCHRONIZED START
            lock (_insertBinaryDataLock)
            {
                double timeExtentAccuracy = 0.1; // Time extents must be subtracted to error free. +-0.1 seconds difference tolerance.
                // The overlap search covers the whole batch, from the first chunk's start to the
                // last chunk's end, so the chunk lists need to be in time order. An empty batch
                // throws here, because index 0 does not exist.
                long startTime = startTimeList[0];
                long endTime = endTimeList[endTimeList.Count - 1];

                ScriptQuery parameterizedQuery = null;
                List<ScriptQuery> commandList = new List<ScriptQuery>();

                List<ScriptQuery> queryList = new List<ScriptQuery>();
                Dictionary<string, List<ColumnAndValues>> tableColumnAndValuesMapping = GetTableNameToColumnAndValueDictionary(tableNameAndColumnNameList, dataMatrix);
                List<string> binaryTableNamesList = GetBinaryTableNames();
                long timeID = 0;
                List<long> timeIdList = new List<long>();

                int chunkCount = startTimeList.Count;

                _connectionCounter++;
                // The select, the updates, the index inserts and the data inserts below all run on
                // this single connection inside one transaction, and commit together at the end.
                using (SqlDataAgent trnAgent = new SqlDataAgent(ConnectionString))
                {
                    trnAgent.OpenConnection();
                    trnAgent.BeginTransaction();

                    if (useNewestIfOverlap)
                    {
                        List<long> invalidStartTimeList = new List<long>();
                        List<long> invalidEndTimeList = new List<long>();
                        int chunkIndex = 0;
                        // ORDER BY StartTime hands stored rows to the helper in time order,
                        // matching the order of the chunk lists.
                        parameterizedQuery = new ScriptQuery("SELECT StartTime,EndTime FROM Binary_Index WHERE IsValid = 1 AND (@startTime < EndTime) AND (@endTime > StartTime) ORDER BY StartTime;");
                        parameterizedQuery.AddParameter("startTime", startTime);
                        parameterizedQuery.AddParameter("endTime", endTime);

                        using (DbDataReader reader = trnAgent.ExecuteReader(parameterizedQuery))
                        {
                            while (reader.Read())
                            {
                                long existingStartTime = reader.GetInt64(0);
                                long existingEndTime = reader.GetInt64(1);

                                // chunkIndex is passed by ref, so the position the helper reaches
                                // carries from one stored row to the next.
                                AddOverlappedToInvalidList(startTimeList, endTimeList, timeExtentAccuracy, invalidStartTimeList, invalidEndTimeList, ref chunkIndex, existingStartTime, existingEndTime);
                            }
                        }

                        // The multi-value UPDATE is only built when at least one stored row was
                        // chosen; it runs at once, before the new rows are inserted.
                        if (0 < invalidStartTimeList.Count)
                        {
                            parameterizedQuery = new ScriptQuery("UPDATE Binary_Index SET IsValid = 0 WHERE IsValid = 1 AND (@startTime = StartTime) AND (@endTime = EndTime);");
                            parameterizedQuery.AddMultiValueParameter("startTime", DBDataType.Long, 0, invalidStartTimeList);
                            parameterizedQuery.AddMultiValueParameter("endTime", DBDataType.Long, 0, invalidEndTimeList);
                            queryList.Add(parameterizedQuery);
                            trnAgent.ExecuteNonQuery(queryList);
                            queryList.Clear();
                        }

                        // In this branch every chunk is inserted as valid. The TimeID numbering
                        // below assumes this statement adds one Binary_Index row per chunk.
                        parameterizedQuery = new ScriptQuery("INSERT INTO Binary_Index(StartTime, EndTime, NumberOfCycles, Quality, IsValid) VALUES (@startTime,@endTime,@numberOfCycles,@quality,1);");
                        queryList.Add(parameterizedQuery);

                        // Parameters are added after the query was put in queryList; the list
                        // holds the same object, so the query still gets them when it runs.
                        parameterizedQuery.AddMultiValueParameter("startTime", DBDataType.Long, 0, startTimeList);
                        parameterizedQuery.AddMultiValueParameter("endTime", DBDataType.Long, 0, endTimeList);
                        parameterizedQuery.AddMultiValueParameter("numberOfCycles", DBDataType.Long, 0, numberOfCyclesList);
                        parameterizedQuery.AddMultiValueParameter("quality", DBDataType.String, 25, qualityList);
                    }
                    else
                    {
                        // Stored data wins: the helper sorts the chunks it reaches into valid and
                        // invalid lists and collects in removeList the positions of chunks that
                        // are dropped.
                        List<long> validStartTimeList = new List<long>();
                        List<long> validEndTimeList = new List<long>();
                        List<int> validNumberOfCyclesList = new List<int>();
                        List<string> validQualityList = new List<string>();
                        List<long> invalidStartTimeList = new List<long>();
                        List<long> invalidEndTimeList = new List<long>();
                        List<int> invalidNumberOfCyclesList = new List<int>();
                        List<string> invalidQualityList = new List<string>();
                        string validCommandString = "INSERT INTO Binary_Index(StartTime, EndTime, NumberOfCycles, Quality, IsValid) VALUES (@startTime,@endTime,@numberOfCycles,@quality,";
                        // In spite of its name, this query inserts the chunks kept in the valid
                        // lists, with IsValid set to 1.
                        ScriptQuery invalidParameterizedQuery = new ScriptQuery(validCommandString + "1); ");
                        List<int>removeList = new List<int>();

                        // The bounds are longs, so building them into the text adds only digits.
                        // The query also returns cycle count and quality for the helper.
                        parameterizedQuery = new ScriptQuery("SELECT StartTime,EndTime,NumberOfCycles,Quality FROM Binary_Index WHERE IsValid = 1 AND (" + startTime + " < EndTime) AND (" + endTime + " > StartTime) ORDER BY StartTime;");
                        int chunkIndex = 0;

                        using (DbDataReader reader = trnAgent.ExecuteReader(parameterizedQuery))
                        {
                            while (reader.Read())
                            {
                                long existingStartTime = reader.GetInt64(0);
                                long existingEndTime = reader.GetInt64(1);
                                int existingNumberOfCycles = reader.GetInt32(2);
                                string existingQuality = reader.GetString(3);

                                AddOverlappedToValidAndInvalidList(startTimeList, endTimeList, numberOfCyclesList, qualityList, timeExtentAccuracy, invalidStartTimeList, invalidEndTimeList, invalidNumberOfCyclesList, invalidQualityList, validStartTimeList, validEndTimeList, validNumberOfCyclesList, validQualityList, ref chunkIndex, existingStartTime, existingEndTime, ref removeList);
                            }
                        }

                        // Data values are only removed when some chunk was judged invalid, so the
                        // value lists keep only the chunks that will be inserted.
                        if (0 < invalidStartTimeList.Count)
                        {
                            
                            foreach (KeyValuePair<string, List<ColumnAndValues>> tableNamePair in tableColumnAndValuesMapping)
                            {                                
                                foreach (ColumnAndValues columnAndValues in tableNamePair.Value)
                                {
                                    //在valid list中 剔除掉和invalid list所对应的数据的index
                                    for (int i = removeList.Count - 1; 0 <= i; i--)
                                    {
                                        columnAndValues.ValueList.RemoveAt(removeList[i]);
                                    }
                                }
                            }
                        }
                                    

                        // Chunks the helper never reached, from chunkIndex onward, did not meet
                        // any stored row and are all kept as valid.
                        for (int i = chunkIndex; i < startTimeList.Count; i++)
                        {
                            validStartTimeList.Add(startTimeList[i]);
                            validEndTimeList.Add(endTimeList[i]);
                            validNumberOfCyclesList.Add(numberOfCyclesList[i]);
                            validQualityList.Add(qualityList[i]);
                        }
                        // From here on chunkCount counts only the chunks being inserted, which is
                        // also the length of the trimmed value lists.
                        chunkCount = validStartTimeList.Count;

                        // If every chunk was dropped, no Binary_Index insert is queued, chunkCount
                        // is 0 and no TimeIDs are made below.
                        if (0 < validStartTimeList.Count)
                        {
                            invalidParameterizedQuery.AddMultiValueParameter("startTime", DBDataType.Long, 0, validStartTimeList);
                            invalidParameterizedQuery.AddMultiValueParameter("endTime", DBDataType.Long, 0, validEndTimeList);
                            invalidParameterizedQuery.AddMultiValueParameter("numberOfCycles", DBDataType.Long, 0, validNumberOfCyclesList);
                            invalidParameterizedQuery.AddMultiValueParameter("quality", DBDataType.String, 25, validQualityList);

                            queryList.Add(invalidParameterizedQuery);
                        }
                    }


                    // Queued after any pending insert, so ident_current reads the identity after
                    // this batch's Binary_Index rows have been added.
                    parameterizedQuery = new ScriptQuery("select ident_current('Binary_Index');");
                    queryList.Add(parameterizedQuery);

                    // Runs the queued insert and the ident_current query in order; the loop keeps
                    // the last non-null value. IDENT_CURRENT returns a numeric value, so it is
                    // read as decimal and cast to long.
                    using (DbDataReader reader = trnAgent.ExecuteReader(queryList))
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                timeID = (long)reader.GetDecimal(0);
                            }
                        }
                    }

                    // We want to get the timeIdList has same size as chunkCount
                    timeID -= chunkCount;

                    // Counts back from the newest identity: ident 57 with chunkCount 3 gives 54,
                    // then the loop adds 55, 56 and 57. This relies on the inserted chunks having
                    // taken the last chunkCount identity values one after another.
                    for (int i = 0; i < chunkCount; i++)
                    {
                        timeID++;
                        timeIdList.Add(timeID);
                    }

                    foreach (KeyValuePair<string, List<ColumnAndValues>> tableNamePair in tableColumnAndValuesMapping)
                    {
                        List<ColumnAndValues> dataList = tableNamePair.Value;

                        StringBuilder columnNames = new StringBuilder();
                        StringBuilder parameters = new StringBuilder();

                        parameterizedQuery = new ScriptQuery();



                        // Uses the non-short-circuit |; both sides are bools, so the result is the
                        // same as with ||. With a single table, or the same channels in every
                        // chunk, all values are written as they are, nulls included.
                        if (tableColumnAndValuesMapping.Count == 1 | isChannelsOfAllChunksAreSame)
                        {
                            for (int j = 0; j < dataList.Count; j++)
                            {
                                columnNames.Append("," + dataList[j].ColumnNames);
                                // Parameters are named by position j in this table's list, not by
                                // value ID; the names only have to be unique within this one
                                // statement.
                                parameters.Append(", @data" + j);

                                // ValueList must hold one entry per inserted chunk, in the same
                                // order as timeIdList.
                                parameterizedQuery.AddMultiValueParameter("@data" + j, DBDataType.ByteArray, 0, dataList[j].ValueList);
                            }

                            parameterizedQuery.AddMultiValueParameter("@timeID", DBDataType.Long, 0, timeIdList);

                            parameterizedQuery.InsertQuery("INSERT INTO " + tableNamePair.Key + "(TimeID" + columnNames + ") VALUES (@timeID" + parameters + ")");
                        }
                        else // Channels of all chunks are not same
                        {
                            List<long> validTimeIdList = new List<long>();
                            List<List<byte[]>> validDataList = new List<List<byte[]>>();

                            for (int j = 0; j < dataList.Count; j++)
                            {
                                columnNames.Append("," + dataList[j].ColumnNames);
                                parameters.Append(", @data" + j);

                                validDataList.Add(new List<byte[]>());
                            }

                            // Chunk i pairs with timeIdList[i]; a chunk is skipped for this table
                            // only when every one of its columns is null there.
                            for (int i = 0; i < chunkCount; i++)
                            {
                                bool allDataAreNull = true;

                                for (int j = 0; j < dataList.Count; j++)
                                {
                                    if (dataList[j].ValueList[i] != null)
                                    {
                                        allDataAreNull = false;

                                        break;
                                    }
                                }

                                // For example, with three chunks where chunk 2 has null in every
                                // column of this table, only chunks 1 and 3 and their TimeIDs go
                                // into the valid lists.
                                if (allDataAreNull == false)
                                {
                                    for (int j = 0; j < dataList.Count; j++)
                                    {
                                        validDataList[j].Add(dataList[j].ValueList[i]);
                                    }

                                    validTimeIdList.Add(timeIdList[i]);
                                }


                            }

                            parameterizedQuery = new ScriptQuery("INSERT INTO " + tableNamePair.Key + "(TimeID" + columnNames + ") VALUES (@timeID" + parameters + ")");

                            for (int i = 0; i < dataList.Count; i++)
                            {
                                parameterizedQuery.AddMultiValueParameter("@data" + i, DBDataType.ByteArray, 0, validDataList[i]);
                                parameterizedQuery.AddMultiValueParameter("@timeID", DBDataType.Long, 0, validTimeIdList);
                            }
                        }
                        commandList.Clear();
                        commandList.Add(parameterizedQuery);

                        // Each table's insert runs right away inside the open transaction, and
                        // commandList is cleared first so only this table's query runs.
                        trnAgent.ExecuteNonQuery(commandList);
                    }

                    // Commits only after every table's data has been written; an exception before
                    // this point leaves the transaction uncommitted.
                    trnAgent.CommitTransaction();
                }
            }
            // SYNCHRONIZED END
        }


        /// <summary>
        /// Returns the data of each requested channel for every valid index row that overlaps
        /// [startTime, endTime], in StartTime order. startTimeList and endTimeList give the span of
        /// each returned row, so position k of every data list belongs to span k.
        /// </summary>
        protected override Dictionary<TableNameAndColumnName, List<byte[]>> GetBinary(long startTime, long endTime,
            List<TableNameAndColumnName> tableNameAndColumnNameList, out List<long> startTimeList, out List<long> endTimeList)
        {
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            // Groups the requested columns by table, so that each table is read with one query.
            Dictionary<string, List<string>> tableNameToColumnDictionary = GetTableNameToColumnDictionary(tableNameAndColumnNameList);

            Dictionary<TableNameAndColumnName, List<byte[]>> dataDictionary = new Dictionary<TableNameAndColumnName, List<byte[]>>();


            startTimeList = new List<long>();
            endTimeList = new List<long>();

            // The lists are filled from the first table's result only; data tables after that add
            // their columns to the dictionary without adding times again.
            bool hasValuesOfStartTimeList = false;

            using (SqlDataAgent agent = new SqlDataAgent(ConnectionString))
            {
                agent.OpenConnection();

                foreach (KeyValuePair<string, List<string>> keyValue in tableNameToColumnDictionary)
                {
                    StringBuilder columnNames = new StringBuilder();

                    foreach (string columnName in keyValue.Value)
                    {
                        columnNames.Append("," + columnName);
                    } 
                    // Checked before each query, so the flag turns on only after a query has
                    // returned rows. If the first table gives no rows, the next table fills the
                    // lists.
                    if (startTimeList.Count != 0)
                    {
                        hasValuesOfStartTimeList = true;
                    }
                    // The RIGHT OUTER JOIN keeps every valid overlapping index row even when this
                    // table has no row for it; its data columns then come back as NULL. Because
                    // TimeID is the key of the data table, each query returns the same index rows
                    // in the same order, which keeps the lists aligned.
                    SelectQuery selectQuery = new SelectQuery("SELECT StartTime, EndTime" + columnNames + " FROM " + keyValue.Key + " RIGHT OUTER JOIN (SELECT StartTime, EndTime, TimeID FROM Binary_Index WHERE IsValid = 1 AND StartTime < @endTime AND EndTime > @startTime) AS O ON (" + keyValue.Key + ".TimeID = O.TimeID) ORDER BY StartTime");
                    selectQuery.AddParameter("startTime", startTime);
                    selectQuery.AddParameter("endTime", endTime);

                    using (DbDataReader reader = agent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            if(!hasValuesOfStartTimeList)
                            {
                                long objStartTime = DataAgent.GetDataReaderValue<long>(reader, 0);
                                long objEndTime = DataAgent.GetDataReaderValue<long>(reader, 1);

                                startTimeList.Add(objStartTime);
                                endTimeList.Add(objEndTime);
                            }                       
                            
                            // Columns 0 and 1 are StartTime and EndTime; the data columns follow
                            // in the order of keyValue.Value, the same order used to build the
                            // SELECT text.
                            int dataIndex = 2;

                            foreach (string columnName in keyValue.Value)
                            {
                                List<byte[]> dataList = null;
                                TableNameAndColumnName tableNameAndColumnName = new TableNameAndColumnName(keyValue.Key, columnName);
                                byte[] obj = DataAgent.GetDataReaderValue<byte[]>(reader, dataIndex);

                                // A new key object is created for each row, so finding the
                                // existing list depends on how TableNameAndColumnName implements
                                // equality.
                                if (dataDictionary.TryGetValue(tableNameAndColumnName, out dataList))
                                {
                                    dataList.Add(obj);
                                }
                                else
                                {
                                    dataList = new List<byte[]>();
                                    dataList.Add(obj);
                                    dataDictionary.Add(tableNameAndColumnName, dataList);
                                }

                                dataIndex++;
                            }
                        }
                    }
                }
            }

            return dataDictionary;
        }

        /// <summary>
        /// Works like GetBinary, but also returns the Quality of each index row in qualityList, in
        /// line with the time lists.
        /// </summary>
        protected override Dictionary<TableNameAndColumnName, List<byte[]>> GetBinaryWithQuality(long startTime, long endTime,
        List<TableNameAndColumnName> tableNameAndColumnNameList, out List<long> startTimeList, out List<long> endTimeList, out List<string> qualityList)
        {
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            Dictionary<string, List<string>> tableNameToColumnDictionary = GetTableNameToColumnDictionary(tableNameAndColumnNameList);

            Dictionary<TableNameAndColumnName, List<byte[]>> dataDictionary = new Dictionary<TableNameAndColumnName, List<byte[]>>();


            startTimeList = new List<long>();
            endTimeList = new List<long>();
            qualityList = new List<string>();
            // As in GetBinary, times and qualities are read only until one table's query has
            // returned rows.
            bool hasValuesOfStartTimeList = false;

            using (SqlDataAgent agent = new SqlDataAgent(ConnectionString))
            {
                agent.OpenConnection();

                foreach (KeyValuePair<string, List<string>> keyValue in tableNameToColumnDictionary)
                {
                    StringBuilder columnNames = new StringBuilder();

                    foreach (string columnName in keyValue.Value)
                    {
                        columnNames.Append("," + columnName);
                    }
                    if (startTimeList.Count != 0)
                    {
                        hasValuesOfStartTimeList = true;
                    }
                    // Quality is selected right after EndTime; the leading comma in columnNames
                    // separates it from the first data column.
                    SelectQuery selectQuery = new SelectQuery("SELECT StartTime, EndTime, Quality " + columnNames + " FROM " + keyValue.Key + " RIGHT OUTER JOIN (SELECT StartTime, EndTime, Quality, TimeID FROM Binary_Index WHERE IsValid = 1 AND StartTime < @endTime AND EndTime > @startTime) AS O ON (" + keyValue.Key + ".TimeID = O.TimeID) ORDER BY StartTime");
                    selectQuery.AddParameter("startTime", startTime);
                    selectQuery.AddParameter("endTime", endTime);

                    using (DbDataReader reader = agent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            if(!hasValuesOfStartTimeList)
                            {
                                long objStartTime = DataAgent.GetDataReaderValue<long>(reader, 0);
                                long objEndTime = DataAgent.GetDataReaderValue<long>(reader, 1);
                                // Quality is read together with the times, so qualityList always
                                // has the same length as the two time lists.
                                string objQuality = DataAgent.GetDataReaderValue<string>(reader, 2);

                                startTimeList.Add(objStartTime);
                                endTimeList.Add(objEndTime);
                                qualityList.Add(objQuality);
                            }
                           
                            
                            // Data columns start at index 3 here because Quality takes index 2.
                            int dataIndex = 3;

                            foreach (string columnName in keyValue.Value)
                            {
                                List<byte[]> dataList = null;
                                TableNameAndColumnName tableNameAndColumnName = new TableNameAndColumnName(keyValue.Key, columnName);
                                byte[] obj = DataAgent.GetDataReaderValue<byte[]>(reader, dataIndex);
                             
                                if (dataDictionary.TryGetValue(tableNameAndColumnName, out dataList))
                                {
                                    dataList.Add(obj);
                                }
                                else
                                {
                                    dataList = new List<byte[]>();
                                    dataList.Add(obj);
                                    dataDictionary.Add(tableNameAndColumnName, dataList);
                                }

                                dataIndex++;
                            }
                        }
                    }
                }
            }

            // Channels in tables with no matching rows are left out of the dictionary.
            return dataDictionary;
        }
    }
}
