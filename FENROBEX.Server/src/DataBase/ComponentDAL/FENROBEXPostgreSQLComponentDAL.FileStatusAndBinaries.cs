/*
 * Keeps the PostgreSQL side of file-processing status and binary channel data. The file-status
 * methods locate rows whose Items value ends with a file's name and read, update or delete them,
 * each on its own short-lived PostgreSQLDataAgent. BuildBinariesCache loads the
 * channel-to-table/column mapping into the shared caches, and CreateAndAlterBinaryTables creates
 * or widens the data tables and records new mappings. The two InsertBinariesData overloads run
 * under _insertBinaryDataLock in one transaction. They first write a Binary_Index row per time
 * chunk, deciding validity from overlap with stored valid rows, and then write the channel bytes
 * into the data tables keyed by the resulting TimeID.
 */
namespace FENROBEX.Server.DataBase.ComponentDAL
{
    using FENROBEX.Data;
    using FENROBEX.Data.FileProcess;
    using FENROBEX.Server.DataBase.Data;
    using FENROBEX.Server.DataBase.DBFramework.DataAgents;
    using FENROBEX.Server.DataBase.DBFramework.Queries;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using System.Linq;
    using System.Text;

    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Marks every row of the given table whose Items text ends with the Processed status name
        /// as ProcessedAlredy, and returns true when at least one row was changed.
        /// </summary>
        public override bool ChangeStatusProcessedToProcessedAlredy(string tableName)
        {
            // LIKE '%X' matches values that end with X, so only Items ending in the Processed name
            // are hit. The table name is spliced into the SQL text rather than bound as a
            // parameter.
            ScriptQuery query = new ScriptQuery("UPDATE " + tableName + " SET Status = '" + FileProcessStatus.ProcessedAlredy.ToString() + "' " + "WHERE Items Like '%" + FileProcessStatus.Processed.ToString() + "'");
            int result = 0;
            // _connectionCounter is raised before the agent is created and lowered after it is
            // disposed, so it counts the agents currently in use. Every method in this file
            // follows the same pattern.
            _connectionCounter++;
            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                result = postgreSQLDataAgent.ExecuteNonQuery(query);
            }
            _connectionCounter--;
            // ExecuteNonQuery's result is read as a count of affected rows, so zero matches gives
            // false.
            return result > 0;
        }

        /// <summary>
        /// Returns the stored Items value whose text ends with the file name taken from the given
        /// path, or null when no row matches.
        /// </summary>
        protected override string GetFilePath(string file, TableNameAndColumnName tableNameAndColumnName)
        {
            // Only the name part is matched. For "C:\in\a.dat" the pattern becomes "%a.dat", which
            // matches "/store/a.dat" and any other Items value ending in "a.dat".
            string fileName = Path.GetFileName(file);
            ScriptQuery query = new ScriptQuery("SELECT Items FROM " + tableNameAndColumnName.TableName + " " + "WHERE Items Like @fileName");
            query.AddParameter("fileName", "%" + fileName);
            string result = null;
            _connectionCounter++;
            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                // The connection is opened explicitly before ExecuteReader, and the reader is
                // disposed before the agent.
                postgreSQLDataAgent.OpenConnection();
                using (DbDataReader reader = postgreSQLDataAgent.ExecuteReader(query))
                {
                    // Only the first returned row is read. With no ORDER BY in the query, the
                    // database decides which row that is when several match.
                    if (reader.Read())
                    {
                        result = reader.GetString(0);
                    }
                }
            }
            _connectionCounter--;
            return result;
        }

        /// <summary>
        /// Sets Status to the given value on every row of the mapped table whose Items ends with
        /// the file's name, and returns true if any row changed.
        /// </summary>
        protected override bool UpdateFileStatus(string file, string status, TableNameAndColumnName tableNameAndColumnName)
        {
            string fileName = Path.GetFileName(file);
            // Both the status and the name pattern are bound as parameters, while the table name
            // comes from the TableNameAndColumnName argument.
            ScriptQuery query = new ScriptQuery("UPDATE " + tableNameAndColumnName.TableName + " SET Status = @status " + "WHERE Items Like @fileName");
            query.AddParameter("status", status);
            query.AddParameter("fileName", "%" + fileName);
            int result = 0;
            _connectionCounter++;
            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                result = postgreSQLDataAgent.ExecuteNonQuery(query);
            }
            _connectionCounter--;
            return result > 0;
        }

        /// <summary>
        /// Deletes every row of the mapped table whose Items ends with the file's name, and returns
        /// true if at least one row was removed.
        /// </summary>
        protected override bool DeleteFileStatus(string file, string status, TableNameAndColumnName tableNameAndColumnName)
        {
            string fileName = Path.GetFileName(file);
            ScriptQuery query = new ScriptQuery("DELETE FROM " + tableNameAndColumnName.TableName + " " + "WHERE Items Like @fileName");
            query.AddParameter("fileName", "%" + fileName);
            int result = 0;
            _connectionCounter++;
            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                result = postgreSQLDataAgent.ExecuteNonQuery(query);
            }
            _connectionCounter--;
            return result > 0;
        }

        /// <summary>
        /// Fills _binariesCache with channel to table/column entries from
        /// Binary_DataChannelMapping, and counts per table in _tableNumberOfColumnsBinaryCache how
        /// many channels map into it.
        /// </summary>
        protected override void BuildBinariesCache()
        {
            SelectQuery parameterQuery = new SelectQuery("SELECT Channel, TableName, ColumnName " + "FROM " + "Binary_DataChannelMapping".ToString() + "");
            _connectionCounter++;
            PostgreSQLDataAgent PostgreSQLDataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            int numberOfColumns = 0;
            try
            {
                PostgreSQLDataAgent.OpenConnection();
                using (DbDataReader reader = PostgreSQLDataAgent.ExecuteReader(parameterQuery))
                {
                    while (reader.Read())
                    {
                        // The ordinals are looked up by column name on each row, so the values are
                        // taken by name rather than by position in the SELECT.
                        int intId = reader.GetOrdinal("Channel");
                        int tableNameId = reader.GetOrdinal("TableName");
                        int columnNameId = reader.GetOrdinal("ColumnName");

                        int parameter = reader.GetInt32(intId);
                        string tableName = reader.GetString(tableNameId);
                        string columnName = reader.GetString(columnNameId);

                        // Channels are stored as int in the database but keyed as uint in the
                        // cache.
                        uint parameterUint = (uint)parameter;
                        TableNameAndColumnName tableNameColumnName = new TableNameAndColumnName(tableName, columnName);
                        _binariesCache.Add(parameterUint, tableNameColumnName);
                        // The counter starts at 1 for a table's first mapping and grows by one per
                        // further mapping. Rows (1,T1,A), (2,T1,B), (3,T2,C) give T1 = 2 and T2 =
                        // 1.
                        if (_tableNumberOfColumnsBinaryCache.TryGetValue(tableName, out numberOfColumns))
                        {
                            _tableNumberOfColumnsBinaryCache[tableName]++;
                        }
                        else
                        {
                            numberOfColumns = 1;
                            _tableNumberOfColumnsBinaryCache.Add(tableName, numberOfColumns);
                        }
                    }
                }
            }
            catch
            {
                // The exception is rethrown unchanged, so the only purpose of this try is the
                // finally block below.
                throw;
            }
            finally
            {
                // The connection is closed, the agent disposed and the counter lowered whether or
                // not the read succeeded.
                PostgreSQLDataAgent.CloseConnection();
                PostgreSQLDataAgent.Dispose();
                _connectionCounter--;
            }
        }

        /// <summary>
        /// Builds one batch of DDL and mapping inserts and sends it in a single ExecuteNonQuery
        /// call. The batch holds CREATE TABLE statements for new tables, then ADD column statements
        /// for existing ones, then a Binary_DataChannelMapping row for each channel.
        /// </summary>
        protected override void CreateAndAlterBinaryTables(Dictionary<uint, TableNameAndColumnName> parameterMapping, Dictionary<string, List<DataTableColumn>> newTableMapping, Dictionary<string, List<DataTableColumn>> alterTableMapping)
        {
            ScriptQuery scriptQuery;
            List<ScriptQuery> queries = new List<ScriptQuery>();
            StringBuilder columns = new StringBuilder();
            foreach (KeyValuePair<string, List<DataTableColumn>> kvp in newTableMapping)
            {
                List<DataTableColumn> columnNamesAndTypes = kvp.Value;
                // A fresh builder is made per table so columns from an earlier table do not leak
                // into the next CREATE statement.
                columns = new StringBuilder();
                string tableName = kvp.Key;
                foreach (DataTableColumn tableColumn in columnNamesAndTypes)
                {
                    string columnName = tableColumn.ColumnName;
                    DBDataType type = tableColumn.DBType;
                    NpgsqlTypes.NpgsqlDbType postgreSQLType = GetPostgreSQLType(type);
                    // The SQL type is the NpgsqlDbType enum name returned by GetPostgreSQLType.
                    // Each entry carries a leading comma, so Bytea columns A and B give ",A
                    // Bytea,B Bytea", which follows the InsertIndex column directly.
                    columns.Append("," + columnName + " " + postgreSQLType.ToString());
                }
                // Every data table gets a serial InsertIndex key and a TimeID that is unique and
                // must exist in Binary_Index. Each table therefore holds at most one row per index
                // entry, and the index row has to be written before the data row.
                scriptQuery = new ScriptQuery("CREATE TABLE " + tableName + " "
                    + "(TimeID int, InsertIndex serial primary key" + columns?.ToString() + ", "
                    + "UNIQUE (TimeID), "
                    + "FOREIGN KEY (TimeID) REFERENCES Binary_Index(TimeID) ); ");
                queries.Add(scriptQuery);
            }
            // Existing tables get one ALTER statement per new column, appended after all CREATE
            // statements.
            foreach (KeyValuePair<string, List<DataTableColumn>> kvp in alterTableMapping)
            {
                List<DataTableColumn> columnNamesAndTypes = kvp.Value;
                string tableName = kvp.Key;

                foreach (DataTableColumn tableColumn in columnNamesAndTypes)
                {
                    string columnName = tableColumn.ColumnName;
                    DBDataType type = tableColumn.DBType;
                    NpgsqlTypes.NpgsqlDbType postgreSQLType = GetPostgreSQLType(type);
                    scriptQuery = new ScriptQuery("ALTER TABLE " + tableName + " ADD " + columnName + " " + postgreSQLType.ToString() + "; ");
                    queries.Add(scriptQuery);
                }
            }
            foreach (KeyValuePair<uint, TableNameAndColumnName> kvp in parameterMapping)
            {
                string tableName = kvp.Value.TableName;
                string columnName = kvp.Value.ColumnName;
                // The channel number and the names are written as literals in column order
                // (Channel, TableName, ColumnName), matching what BuildBinariesCache reads back.
                scriptQuery = new ScriptQuery("INSERT INTO " + "Binary_DataChannelMapping".ToString() + " VALUES " + "(" + kvp.Key.ToString() + ", '" + tableName + "', '" + columnName + "'); ");
                queries.Add(scriptQuery);
            }
            _connectionCounter++;
            using (PostgreSQLDataAgent PostgreSQLDataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                PostgreSQLDataAgent.ExecuteNonQuery(queries);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Inserts a single time chunk. It writes one Binary_Index row for the chunk, takes its new
        /// TimeID, then inserts one row per data table with that TimeID and the chunk's bytes, all
        /// in one transaction.
        /// </summary>
        protected override void InsertBinariesData(long startTime, long endTime, string quality, int numberOfCycles, List<byte[]> dataList, List<TableNameAndColumnName> tableNameAndColumnNameList, bool useNewestIfOverlap)
        {
            // Equal start and end times are accepted; only a start after the end is rejected.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }
            // dataList[i] belongs to tableNameAndColumnNameList[i], so the two lists must line up
            // one to one.
            if (dataList.Count != tableNameAndColumnNameList.Count)
            {
                throw new Exception("Parameter channel list must be same size as channel data list");
            }

            // Insertions that share _insertBinaryDataLock run one at a time, so their index reads,
            // index writes and data writes do not interleave.
            lock (_insertBinaryDataLock)
            {
                // 0.1 is the limit handed to IsOverlapAboveLimitExist for every overlap check in
                // this method.
                double configurableValue = 0.1;

                ScriptQuery scriptQuery = null;
                List<ScriptQuery> queryList = new List<ScriptQuery>();
                List<ScriptQuery> invalidQueryList = new List<ScriptQuery>();
                List<string> queryStrings = new List<string>();

                // Groups the channel bytes by destination table, so each table later gets exactly
                // one INSERT holding all its columns.
                Dictionary<string, List<ColumnAndValue>> tableNameToColumnNameAndValueDic = GetTableNameToColumnAndValueDictionary(tableNameAndColumnNameList, dataList);

                List<string> allTableNames = GetBinaryTableNames();

                int newTimeID = 0;
                string query = string.Empty;
                _connectionCounter++;
                PostgreSQLDataAgent PostgreDataAgent = new PostgreSQLDataAgent(this.ConnectionString);
                {
                    PostgreDataAgent.OpenConnection();
                    // Every statement below runs in this one transaction. If any step throws,
                    // CommitTransaction is never reached.
                    PostgreDataAgent.BeginTransaction();

                    try
                    {
                        // Newest wins: stored valid rows that overlap the new chunk above the
                        // limit are invalidated, and the new row is always inserted as valid.
                        if (useNewestIfOverlap)
                        {
                            // Finds valid rows that strictly intersect [startTime, endTime].
                            // Intervals that only touch, such as a stored [0,100] and a new
                            // [100,200], are not returned.
                            query = "SELECT StartTime,EndTime FROM Binary_Index " + "WHERE IsValid = true " + "AND (" + startTime.ToString() + " < EndTime) AND (" + endTime.ToString() + " > StartTime);";
                            scriptQuery = new ScriptQuery(query);

                            List<long> overlappedStartTimes = new List<long>();
                            List<long> overlappedEndTimes = new List<long>();
                            long overlappedStartTime = 0;
                            long overlappedEndTime = 0;
                            using (DbDataReader reader = PostgreDataAgent.ExecuteReader(scriptQuery))
                            {
                                while (reader.Read())
                                {
                                    overlappedStartTime = reader.GetInt64(0); // we should be sure that start time is the index 0

                                    overlappedEndTime = reader.GetInt64(1); // we should be sure that end time is the index 1
                                    bool isOverlapAbove10PercentexistForSelectedRegion = false;
                                    // The flag is reset for each stored row, and the new interval
                                    // is passed first, so each row is judged on its own against
                                    // the new chunk.
                                    IsOverlapAboveLimitExist(startTime, endTime, configurableValue, ref isOverlapAbove10PercentexistForSelectedRegion, overlappedStartTime, overlappedEndTime);
                                    if (isOverlapAbove10PercentexistForSelectedRegion)
                                    {
                                        overlappedStartTimes.Add(overlappedStartTime);
                                        overlappedEndTimes.Add(overlappedEndTime);
                                    }
                                }
                            }
                            // Every stored row found above the limit is invalidated.
                            for (int i = 0; i < overlappedStartTimes.Count; i++)
                            {
                                // Each row to invalidate is identified by its exact StartTime and
                                // EndTime pair among the rows still valid.
                                query = "UPDATE Binary_Index SET IsValid = false " + "WHERE IsValid = true " + "AND (" + overlappedStartTimes[i].ToString() + " = StartTime) AND (" + overlappedEndTimes[i].ToString() + " = EndTime); ";
                                scriptQuery = new ScriptQuery(query);

                                invalidQueryList.Add(scriptQuery);
                            }

                            // true.ToString() yields "True", which PostgreSQL accepts as a boolean
                            // literal. Quality is the only bound parameter.
                            query = "INSERT INTO Binary_Index(StartTime, EndTime, NumberOfCycles, Quality, IsValid) " + "VALUES (" + startTime.ToString() + ", " + endTime.ToString() + ", " + numberOfCycles.ToString() + ", @quality, " + true.ToString() + " ); ";
                            scriptQuery = new ScriptQuery(query);
                            scriptQuery.AddParameter("quality", quality);
                            invalidQueryList.Add(scriptQuery);
                            // lastval() returns the last sequence value produced in this session,
                            // and it is read right after the INSERT in the same batch.
                            query = "SELECT lastval(); ";
                            scriptQuery = new ScriptQuery(query);
                            invalidQueryList.Add(scriptQuery);
                            // The invalidations, the insert and lastval() go out as one list. The
                            // loop keeps the last value read, which becomes the TimeID for the
                            // data rows.
                            using (DbDataReader reader = PostgreDataAgent.ExecuteReader(invalidQueryList))
                            {
                                while (reader.Read())
                                {
                                    newTimeID = reader.GetInt32(0);
                                }
                            }
                        }
                        else
                        {
                            // Oldest wins: stored valid rows are left untouched, and the new chunk
                            // is stored as invalid when the overlap check reports too much
                            // overlap.
                            query = "SELECT StartTime,EndTime FROM Binary_Index " + "WHERE IsValid = true " + "AND (" + startTime.ToString() + " < EndTime) AND (" + endTime.ToString() + " > StartTime);";
                            scriptQuery = new ScriptQuery(query);

                            // The flag is declared once before the loop and passed by ref to every
                            // call, so its final value reflects all overlapping rows together
                            // rather than only the last one.
                            bool isOverlapAbove10PercentexistForSelectedRegion = false;
                            long overlappedStartTime = 0;
                            long overlappedEndTime = 0;
                            using (DbDataReader reader = PostgreDataAgent.ExecuteReader(scriptQuery))
                            {
                                while (reader.Read())
                                {
                                    overlappedStartTime = reader.GetInt64(0); // we should be sure that start time is the index 0
                                    overlappedEndTime = reader.GetInt64(1); // we should be sure that end time is the index 1

                                    // The argument order is the reverse of the newest-wins branch:
                                    // the stored interval comes first and the new chunk last.
                                    IsOverlapAboveLimitExist(overlappedStartTime, overlappedEndTime, configurableValue, ref isOverlapAbove10PercentexistForSelectedRegion, startTime, endTime);
                                }
                            }
                            // Either way the chunk gets an index row; only its IsValid value
                            // differs. Its data is still written to the data tables below.
                            if (isOverlapAbove10PercentexistForSelectedRegion)
                            {
                                query = "INSERT INTO Binary_Index" +
                                "(StartTime, EndTime, NumberOfCycles, Quality, IsValid) " +
                                "VALUES (" + startTime.ToString() + ", " + endTime.ToString() + ", " + numberOfCycles.ToString() + ", @quality, " + false.ToString() + "); ";
                            }
                            else
                            {
                                query = "INSERT INTO Binary_Index(StartTime, EndTime, NumberOfCycles, Quality, IsValid) " + "VALUES (" + startTime.ToString() + ", " + endTime.ToString() + ", " + numberOfCycles.ToString() + ", @quality, " + true.ToString() + "); ";
                            }
                            scriptQuery = new ScriptQuery(query);
                            scriptQuery.AddParameter("quality", quality);
                            invalidQueryList.Add(scriptQuery);
                            query = "SELECT lastval(); ";
                            scriptQuery = new ScriptQuery(query);
                            invalidQueryList.Add(scriptQuery);
                            using (DbDataReader reader = PostgreDataAgent.ExecuteReader(invalidQueryList))
                            {
                                while (reader.Read())
                                {
                                    newTimeID = reader.GetInt32(0);
                                }
                            }
                        }
                        // One INSERT per table. Parameter names come from each value's ID, so
                        // different columns in one statement keep distinct names.
                        foreach (KeyValuePair<string, List<ColumnAndValue>> kvp in tableNameToColumnNameAndValueDic)
                        {
                            StringBuilder columns = new StringBuilder();
                            StringBuilder datas = new StringBuilder();
                            foreach (ColumnAndValue curColumnAndValue in kvp.Value)
                            {
                                columns.Append(", " + curColumnAndValue.ColumnNames);
                                datas.Append(", @data" + curColumnAndValue.ID.ToString());
                            }
                            // For table T1 with values of IDs 3 and 7 in columns A and B, and
                            // newTimeID 42, this builds "INSERT INTO T1(TimeID, A, B) VALUES (42,
                            // @data3, @data7) ".
                            query = "INSERT INTO " + kvp.Key + "(TimeID" + columns?.ToString() + ") "
                                + "VALUES (" + newTimeID.ToString() + datas?.ToString()
                                + ") ";
                            scriptQuery = new ScriptQuery(query);
                            foreach (ColumnAndValue curColumnAndValue in kvp.Value)
                            {
                                scriptQuery.AddParameter("data" + curColumnAndValue.ID.ToString(), curColumnAndValue.Value);
                            }
                            queryList.Add(scriptQuery);
                        }

                        // The data inserts run after the index row exists, as the TimeID foreign
                        // key requires, and the commit follows only if they all succeed.
                        PostgreDataAgent.ExecuteNonQuery(queryList);
                        PostgreDataAgent.CommitTransaction();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // Runs on success and on failure: the connection is closed, the agent
                        // disposed and the counter lowered.
                        PostgreDataAgent.CloseConnection();
                        PostgreDataAgent.Dispose();
                        _connectionCounter--;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts many chunks at once. Index i of startTimeList, endTimeList, qualityList and
        /// numberOfCyclesList describes chunk i, and dataMatrix holds each channel's bytes per
        /// chunk. Index rows are written in bulk, TimeIDs are derived from MAX(TimeID), and then
        /// each data table gets one multi-row insert.
        /// </summary>
        protected override void InsertBinariesData(List<long> startTimeList, List<long> endTimeList, List<string> qualityList, List<int> numberOfCyclesList, List<List<byte[]>> dataMatrix, List<TableNameAndColumnName> tableNameAndColumnNameList, bool useNewestIfOverlap, bool isChannelsOfAllChunksAreSame)
        {
            lock (_insertBinaryDataLock)
            {
                double configurableValue = 0.1;
                // The whole region runs from the first start to the last end, which takes the
                // lists to be in time order. An empty startTimeList makes this indexing throw
                // before any database work starts.
                long fullRegionStartTime = startTimeList[0];
                long fullRegionEndTime = endTimeList[endTimeList.Count - 1];

                ScriptQuery scriptQuery = null;
                List<ScriptQuery> queryList = new List<ScriptQuery>();
                List<string> queryStrings = new List<string>();

                // Groups the per-chunk value lists by destination table. Each ColumnAndValues
                // keeps one entry per chunk, and those entries are later trimmed or filtered by
                // chunk index.
                Dictionary<string, List<ColumnAndValues>> tableNameToColumnNameAndValueDic = GetTableNameToColumnAndValueDictionary(tableNameAndColumnNameList, dataMatrix);

                List<string> alreadyCreatedTables = GetBinaryTableNames();

                int newTimeID = 0;
                string query = string.Empty;


                _connectionCounter++;
                StringBuilder sb = new StringBuilder();
                List<long> newTimeIDList = new List<long>();
                using (PostgreSQLDataAgent PostgreSQLDataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                {
                    ScriptQuery query2;
                    // Defaults to inserting every chunk. The oldest-wins branch lowers it to the
                    // number of chunks that stay valid.
                    int insertNumberOfRows = startTimeList.Count;
                    PostgreSQLDataAgent.OpenConnection();
                    PostgreSQLDataAgent.BeginTransaction();
                    // Newest wins: overlapping stored rows are collected for invalidation, and
                    // every incoming chunk is inserted as valid.
                    if (useNewestIfOverlap)
                    {
                        int startIndex = 0;
                        query = "SELECT StartTime,EndTime FROM Binary_Index " + "WHERE IsValid = true " + "AND (" + fullRegionStartTime.ToString() + " < EndTime) AND (" + fullRegionEndTime.ToString() + " > StartTime) ORDER BY StartTime;";// must be sorted by start time
                        scriptQuery = new ScriptQuery(query);
                        List<long> overlappedStartTimeList = new List<long>();
                        List<long> overlappedEndTimeList = new List<long>();
                        long overlappedStartTime, overlappedEndTime;
                        using (DbDataReader reader = PostgreSQLDataAgent.ExecuteReader(scriptQuery))
                        {
                            while (reader.Read())
                            {
                                overlappedStartTime = reader.GetInt64(0); // we should be sure that start time is the index 0
                                overlappedEndTime = reader.GetInt64(1); // we should be sure that end time is the index 1

                                // startIndex is passed by ref across all stored rows, so the
                                // helper can carry its position in the chunk lists from one row to
                                // the next; this is why the rows are read in StartTime order.
                                AddOverlappedToInvalidList(startTimeList, endTimeList, configurableValue, overlappedStartTimeList, overlappedEndTimeList, ref startIndex, overlappedStartTime, overlappedEndTime);
                            }
                        }
                        if (0 < overlappedStartTimeList.Count)
                        {
                            // A single statement carries whole lists of start and end times as
                            // multi-value parameters, instead of one UPDATE per row.
                            query = "UPDATE Binary_Index SET IsValid = false "
                                + "WHERE IsValid = true " + "AND (@startTime = StartTime) AND (@endTime = EndTime);";
                            scriptQuery = new ScriptQuery(query);
                            queryList.Add(scriptQuery);
                            scriptQuery.AddMultiValueParameter("startTime", DBDataType.Long, 0, overlappedStartTimeList);
                            scriptQuery.AddMultiValueParameter("endTime", DBDataType.Long, 0, overlappedEndTimeList);

                            // The invalidation runs now, before the inserts, so the new chunks
                            // never coexist with overlapping rows that are still valid.
                            PostgreSQLDataAgent.ExecuteNonQuery(queryList);
                        }
                        // One bulk insert for all chunks, every one marked valid. It is only
                        // queued here and runs together with the MAX query below.
                        query = "INSERT INTO Binary_Index(StartTime, EndTime, NumberOfCycles, Quality, IsValid) " + "VALUES (@startTime,@endTime,@numberOfCycles,@quality,true);";
                        scriptQuery = new ScriptQuery(query);
                        queryList.Add(scriptQuery);
                        scriptQuery.AddMultiValueParameter("startTime", DBDataType.Long, 0, startTimeList);
                        scriptQuery.AddMultiValueParameter("endTime", DBDataType.Long, 0, endTimeList);
                        scriptQuery.AddMultiValueParameter("numberOfCycles", DBDataType.Long, 0, numberOfCyclesList);
                        scriptQuery.AddMultiValueParameter("quality", DBDataType.String, 25, qualityList);
                    }
                    else
                    {
                        // Oldest wins: AddOverlappedToValidAndInvalidList sorts chunks into those
                        // kept as valid and those listed by index in invalidCandidateChunkList.
                        List<int> invalidCandidateChunkList = new List<int>();
                        List<long> validStartTimeList = new List<long>();
                        List<long> validEndTimeList = new List<long>();
                        List<int> validNumberOfCyclesList = new List<int>();
                        List<string> validQualityList = new List<string>();
                        List<long> overlappedStartTimeList = new List<long>();
                        List<long> overlappedEndTimeList = new List<long>();
                        List<int> overlappedNumberofCyclesList = new List<int>();
                        List<string> overlappedQualityList = new List<string>();
                        ScriptQuery validInsertQuery = new ScriptQuery("INSERT INTO Binary_Index"
                            + "(StartTime, EndTime, NumberOfCycles, Quality, IsValid) "
                            + "VALUES (@startTime,@endTime,@numberOfCycles,@quality,true); ");

                        int startIndex = 0;

                        // NumberOfCycles and Quality are read here too, because the helper
                        // receives the overlapping rows' full details.
                        query = "SELECT StartTime,EndTime,NumberOfCycles,Quality FROM Binary_Index " + "WHERE IsValid = true " + "AND (" + fullRegionStartTime.ToString() + " < EndTime) AND (" + fullRegionEndTime.ToString() + " > StartTime) ORDER BY StartTime;";
                        scriptQuery = new ScriptQuery(query);

                        long overlappedStartTime, overlappedEndTime;
                        int overlappedNumberOfCycle;
                        string overlappedQuality;
                        using (DbDataReader reader = PostgreSQLDataAgent.ExecuteReader(scriptQuery))
                        {
                            while (reader.Read())
                            {
                                overlappedStartTime = reader.GetInt64(0); // we should be sure that start time is the index 0
                                overlappedEndTime = reader.GetInt64(1); // we should be sure that end time is the index 1
                                overlappedNumberOfCycle = reader.GetInt32(2); // we should be sure that number of cycle is the index 2
                                overlappedQuality = reader.GetString(3); // we should be sure that quality time is the index 3
                                AddOverlappedToValidAndInvalidList(startTimeList, endTimeList, numberOfCyclesList, qualityList, configurableValue, overlappedStartTimeList, overlappedEndTimeList,
                                    overlappedNumberofCyclesList, overlappedQualityList, validStartTimeList, validEndTimeList,
                                    validNumberOfCyclesList, validQualityList, ref startIndex, overlappedStartTime, overlappedEndTime, ref invalidCandidateChunkList);
                            }
                        }

                        if (0 < overlappedStartTimeList.Count)
                        {
                            foreach (KeyValuePair<string, List<ColumnAndValues>> kvp in tableNameToColumnNameAndValueDic)
                            {
                                foreach (ColumnAndValues columnAndValues in kvp.Value)
                                {
                                    // Removing from the highest index down keeps the remaining
                                    // indexes correct, provided the list is ascending. Candidates
                                    // [1,3] on [a,b,c,d,e] give [a,b,c,e] and then [a,c,e]; going
                                    // forward would remove a,c,d,e's index 3 and drop e instead of
                                    // d.
                                    for (int i = invalidCandidateChunkList.Count - 1; 0 <= i; i--)
                                    {
                                        columnAndValues.ValueList.RemoveAt(invalidCandidateChunkList[i]);
                                    }
                                }
                            }
                        }
                        // Chunks from startIndex onward were not handled by the helper during the
                        // loop, so they are all appended as valid.
                        for (int i = startIndex; i < startTimeList.Count; i++)
                        {
                            validStartTimeList.Add(startTimeList[i]);
                            validEndTimeList.Add(endTimeList[i]);
                            validNumberOfCyclesList.Add(numberOfCyclesList[i]);
                            validQualityList.Add(qualityList[i]);
                        }
                        // From here on only the surviving chunks are counted. The trimmed value
                        // lists are expected to hold exactly this many entries.
                        insertNumberOfRows = validStartTimeList.Count;
                        if (0 < validStartTimeList.Count)
                        {
                            // The insert is queued only when at least one chunk survived, so an
                            // empty multi-value insert is never sent.
                            validInsertQuery.AddMultiValueParameter("startTime", DBDataType.Long, 0, validStartTimeList);
                            validInsertQuery.AddMultiValueParameter("endTime", DBDataType.Long, 0, validEndTimeList);
                            validInsertQuery.AddMultiValueParameter("numberOfCycles", DBDataType.Long, 0, validNumberOfCyclesList);
                            validInsertQuery.AddMultiValueParameter("quality", DBDataType.String, 25, validQualityList);
                            queryList.Add(validInsertQuery);
                        }
                    }

                    // The MAX query runs after any queued index insert, in the same batch and
                    // transaction.
                    scriptQuery = new ScriptQuery("SELECT MAX(TimeID) FROM Binary_Index");
                    queryList.Add(scriptQuery);
                    using (DbDataReader reader = PostgreSQLDataAgent.ExecuteReader(queryList))
                    {
                        while (reader.Read())
                        {
                            // MAX returns NULL on an empty Binary_Index, and newTimeID then stays
                            // 0.
                            if (!DBNull.Value.Equals(reader[0]))
                            {
                                newTimeID = reader.GetInt32(0);
                            }
                        }
                    }
                    // The new rows are taken to hold the top insertNumberOfRows consecutive
                    // TimeIDs. With MAX 57 and 3 rows this starts from 54, and the loop yields 55,
                    // 56 and 57 in chunk order.
                    newTimeID = newTimeID - insertNumberOfRows;

                    for (int i = 0; i < insertNumberOfRows; i++)
                    {
                        newTimeID = newTimeID + 1;
                        newTimeIDList.Add(newTimeID);
                    }
                    foreach (KeyValuePair<string, List<ColumnAndValues>> kvp in tableNameToColumnNameAndValueDic)
                    {
                        List<ColumnAndValues> columns = kvp.Value;
                        StringBuilder columnList = new StringBuilder();
                        StringBuilder dataList = new StringBuilder();
                        query2 = new ScriptQuery();
                        // if all chunks has same channel, create only one script query, since all chunks is valid.
                        if (tableNameToColumnNameAndValueDic.Count == 1 | isChannelsOfAllChunksAreSame)
                        {

                            for (int i = 0; i < columns.Count; i++)
                            {
                                columnList.Append("," + columns[i].ColumnNames);
                                dataList.Append(", @data" + i.ToString());
                                // Here the parameter names follow column position, not ID, and
                                // each parameter binds the column's full per-chunk list in step
                                // with the TimeID list.
                                query2.AddMultiValueParameter("@data" + i.ToString(), DBDataType.ByteArray, 0, columns[i].ValueList);
                            }
                            query2.AddMultiValueParameter("@timeID", DBDataType.Long, 0, newTimeIDList);
                            // The SQL text is attached after the parameters, as this ScriptQuery
                            // was built without text.
                            query2.InsertQuery("INSERT INTO " + kvp.Key + "(TimeID" + columnList?.ToString() + ") VALUES (@timeID" + dataList?.ToString() + ")");
                        }
                        else // rows whose columns are all null are excluded from the list
                        {
                            // The TimeIDs and each column's values are filtered together, so the
                            // surviving rows stay aligned by position.
                            List<long> modifiedTimeIDList = new List<long>();
                            List<List<byte[]>> modifiedDataMatrix = new List<List<byte[]>>();
                            for (int i = 0; i < columns.Count; i++)
                            {
                                columnList.Append("," + columns[i].ColumnNames);
                                dataList.Append(", @data" + i.ToString());
                                modifiedDataMatrix.Add(new List<byte[]>());
                            }
                            // Row i is the i-th valid chunk. Every column's ValueList must hold at
                            // least insertNumberOfRows entries, or the indexing throws.
                            for (int i = 0; i < insertNumberOfRows; i++)
                            {
                                // A chunk that has no bytes for any column of this table gets no
                                // row here, while it still keeps its index row and its rows in
                                // other tables.
                                bool isInvalid = true;
                                for (int j = 0; j < columns.Count; j++)
                                {
                                    if (columns[j].ValueList[i] != null)
                                    {
                                        isInvalid = false;
                                        break;
                                    }
                                }
                                if (!isInvalid)
                                {
                                    for (int j = 0; j < columns.Count; j++)
                                    {
                                        modifiedDataMatrix[j].Add(columns[j].ValueList[i]);
                                    }
                                    modifiedTimeIDList.Add(newTimeIDList[i]);
                                }
                            }
                            query = "INSERT INTO " + kvp.Key + "(TimeID" + columnList?.ToString() + ") VALUES (@timeID" + dataList?.ToString() + ")";
                            query2 = new ScriptQuery(query);
                            for (int i = 0; i < columns.Count; i++)
                            {
                                query2.AddMultiValueParameter("@data" + i.ToString(), DBDataType.ByteArray, 0, modifiedDataMatrix[i]);
                            }
                            query2.AddMultiValueParameter("@timeID", DBDataType.Long, 0, modifiedTimeIDList);
                        }
                        // The list is reset so that each table's insert runs on its own and
                        // earlier index statements are not sent again.
                        queryList.Clear();
                        queryList.Add(query2);
                        PostgreSQLDataAgent.ExecuteNonQuery(queryList);
                    }

                    // Index rows and all data rows become visible together. A throw before this
                    // point leaves the transaction uncommitted when the agent is disposed.
                    PostgreSQLDataAgent.CommitTransaction();
                }
                // The counter is lowered only after the using block has disposed the agent.
                _connectionCounter--;
            }
        }
    }
}
