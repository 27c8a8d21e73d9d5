/*
 * Stores and reads binary channel data in SQLite, with a shared time index.
 * Binary_DataChannelMapping maps each channel to a table and column, and BuildBinariesCache loads
 * it into memory. Every insert first adds rows to Binary_Index (StartTime, EndTime,
 * NumberOfCycles, Quality, IsValid) inside one transaction. It then writes each data table's row
 * with that row's TimeID, after deciding by an overlap ratio limit whether older overlapping
 * entries or the new ones are marked invalid. GetBinary reads back only IsValid = 1 index rows for
 * a time window, joined with each requested table. Each method raises _connectionCounter before
 * creating its agent; ClearStatusItemTables, CreateAndAlterBinaryTables, BuildBinariesCache and
 * GetBinary lower it again afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime;
using System.Text;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.Queries;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Deletes every row from each listed table with one script run through a single agent; the
        /// table names come straight from the parameters and are concatenated into the SQL text.
        /// </summary>
        public override void ClearStatusItemTables(List<MappingStatusParameter> mappingStatusParameters)
        {
            string scriptString = string.Empty;
            ScriptQuery scriptQuery;

            foreach (MappingStatusParameter msp in mappingStatusParameters)
            {
                // Each DELETE ends in a semicolon so the agent runs them as one script; tables A
                // and B give "DELETE FROM A;DELETE FROM B;".
                scriptString = scriptString + "DELETE FROM " + msp.TableName + ";";
            }
            scriptQuery = new ScriptQuery(scriptString.ToString());

            // _connectionCounter is raised for as long as the agent exists and lowered once it is
            // disposed.
            _connectionCounter++;
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(scriptQuery);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Fills _binariesCache (channel id to table and column) and
        /// _tableNumberOfColumnsBinaryCache (table name to number of mapped columns) from every row
        /// of Binary_DataChannelMapping, on one explicitly opened connection.
        /// </summary>
        protected override void BuildBinariesCache()
        {
            SelectQuery selectQuery = new SelectQuery(@"SELECT Channel, TableName, ColumnName FROM Binary_DataChannelMapping".ToString());

            _connectionCounter++;

            SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString);

            int numberOfColumns = 0;

            try
            {
                dataAgent.OpenConnection();
                using (DbDataReader rdr = dataAgent.ExecuteReader(selectQuery))
                {
                    while (rdr.Read())
                    {
                        // The ordinals are looked up again for each row; they do not change
                        // between rows.
                        int channelOrdinal = rdr.GetOrdinal("Channel");
                        int tableNameOrdinal = rdr.GetOrdinal("TableName");
                        int columnNameOrdinal = rdr.GetOrdinal("ColumnName");

                        int channel = rdr.GetInt32(channelOrdinal);
                        string tableName = rdr.GetString(tableNameOrdinal);
                        string columnName = rdr.GetString(columnNameOrdinal);

                        // The channel is stored as a signed int in the table and becomes the uint
                        // key of the cache.
                        UInt32 parameterId = (UInt32)channel;

                        TableNameAndColumnName tableNameAndColumnName = new TableNameAndColumnName(tableName, columnName);

                        //Cache ' i ekle
                        _binariesCache.Add(parameterId, tableNameAndColumnName);

                        //Char belirleme icin gerekli olan table icin numberOfColumn lari belli eden map a ekle
                        if (_tableNumberOfColumnsBinaryCache.TryGetValue(tableName, out numberOfColumns))
                        {
                            // Each further mapping row for a known table raises its count, so
                            // three rows naming table T leave T at 3.
                            _tableNumberOfColumnsBinaryCache[tableName]++;
                        }
                        else
                        {
                            // The first mapping row seen for a table starts its count at one.
                            numberOfColumns = 1;
                            _tableNumberOfColumnsBinaryCache.Add(tableName, numberOfColumns);
                        }
                    }
                }
            }
            catch
            {
                // The catch only rethrows; the finally block below does the cleanup on both
                // success and failure.
                throw;
            }
            finally
            {
                // Closing, disposing and lowering the counter happen whether or not the reader
                // loop threw.
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
        }

        /// <summary>
        /// Builds three groups of statements in this order: one CREATE TABLE per new table, one
        /// ALTER TABLE per added column of an existing table, and one Binary_DataChannelMapping row
        /// per parameter. All of them then run through one ExecuteNonQuery call in list order.
        /// </summary>
        protected override void CreateAndAlterBinaryTables(Dictionary<uint, TableNameAndColumnName> parameterMapping, Dictionary<string, List<DataTableColumn>> newTableMapping, Dictionary<string, List<DataTableColumn>> alterTableMapping)
        {
            ScriptQuery scriptQuery;
            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();
            StringBuilder sb = new StringBuilder();

            foreach (KeyValuePair<string, List<DataTableColumn>> newTable in newTableMapping)
            {
                List<DataTableColumn> columnList = newTable.Value;

                StringBuilder columns = new StringBuilder();

                string tableName = newTable.Key;

                foreach (DataTableColumn column in columnList)
                {
                    string columnName = column.ColumnName;
                    DBDataType dataType = column.DBType;

                    // The declared column type is the text of the DbType enum name returned by
                    // GetSQLiteType.
                    System.Data.DbType columnType = GetSQLiteType(dataType);

                    // Each column starts with a comma because it follows the fixed InsertIndex
                    // column in the CREATE statement.
                    columns.Append("," + columnName + " " + columnType.ToString());
                }

                // Every data table gets TimeID, which is unique and a foreign key to Binary_Index,
                // plus InsertIndex as its integer primary key. UNIQUE (TimeID) allows at most one
                // row per index entry. For example, table T with one column c1 of type X becomes
                // "CREATE TABLE T (TimeID int, InsertIndex integer primary key,c1 X, UNIQUE
                // (TimeID), ...)".
                scriptQuery = new ScriptQuery(@"CREATE TABLE " + tableName + " (TimeID int, InsertIndex integer primary key" +
                    columns + ", UNIQUE (TimeID), FOREIGN KEY (TimeID) REFERENCES Binary_Index(TimeID) ); ");

                scriptQueryList.Add(scriptQuery);
            }

            foreach (KeyValuePair<string, List<DataTableColumn>> alterTable in alterTableMapping)
            {
                List<DataTableColumn> columnList = alterTable.Value;


                string tableName = alterTable.Key;

                foreach (DataTableColumn column in columnList)
                {
                    string columnName = column.ColumnName;
                    DBDataType dataType = column.DBType;

                    System.Data.DbType columnType = GetSQLiteType(dataType);

                    // One ALTER TABLE ... ADD statement is built per column, so a table gaining
                    // three columns yields three queries.
                    scriptQuery = new ScriptQuery(@"ALTER TABLE " + tableName + " ADD " + columnName + " " + columnType.ToString() + "; ");

                    scriptQueryList.Add(scriptQuery);
                }
            }

            foreach (KeyValuePair<uint, TableNameAndColumnName> item in parameterMapping)
            {
                string tableName = item.Value.TableName;
                string columnName = item.Value.ColumnName;

                // The numeric channel id is written into the SQL text, while the table and column
                // names are bound as parameter values.
                scriptQuery = new ScriptQuery(@"INSERT INTO Binary_DataChannelMapping VALUES (" + item.Key.ToString() + ", @tableName, @columnName); ");
                scriptQuery.AddParameter("tableName", tableName);
                scriptQuery.AddParameter("columnName", columnName);

                scriptQueryList.Add(scriptQuery);

            }

            _connectionCounter++;
            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(scriptQueryList);
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Inserts one recording: first a Binary_Index row, then its new rowid is read with
        /// last_insert_rowid, then one row per data table carrying that rowid as TimeID. Everything
        /// runs on one connection inside one transaction, and the commit is reached only after
        /// every statement has executed.
        /// </summary>
        protected override void InsertBinariesData(long startTime, long endTime, string quality, int numberOfCycles, List<byte[]> dataList, List<TableNameAndColumnName> tableNameAndColumnNameList, bool useNewestIfOverlap)
        {
            // Equal start and end times pass this check; only a start after the end is rejected.
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            // Each byte array must pair with the table and column at the same position in the
            // other list.
            if (dataList.Count != tableNameAndColumnNameList.Count)
            {
                throw new Exception("Parameter channel list must be same size as channel data list");
            }

            // The ratio limit handed to IsOverlapAboveLimitExist for every overlapping row in both
            // modes.
            double maxOverlapRatioLimitToReject = 0.1;

            ScriptQuery scriptQuery = null;
            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();
            List<ScriptQuery> ScriptQueryListForBinaryIndex = new List<ScriptQuery>();

            List<string> parChannelList = new List<string>();

            Dictionary<string, List<ColumnAndValue>> tableNameToColumnAndValueDictionary = GetTableNameToColumnAndValueDictionary(tableNameAndColumnNameList, dataList); //table name e gore mapleme yapiliyor

            List<string> binaryTableNames = GetBinaryTableNames(); //Binary_Index ve Quality disindakiler

            int maxIndexOfTimeIndexTable = 0;

            string Query = string.Empty;
            string queryError = string.Empty;

            _connectionCounter++;

            SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString);

            dataAgent.OpenConnection();
            dataAgent.BeginTransaction();
            try
            {

                if (useNewestIfOverlap)
                {
                    // A valid row overlaps when the new start is before its end and the new end is
                    // after its start, so touching intervals do not count. With a stored row
                    // [0,100], a new [100,200] gives 100 < 100, which is false, and the row is not
                    // returned.
                    Query = "SELECT StartTime,EndTime FROM Binary_Index WHERE IsValid = 1 AND (@startTime < EndTime) AND (@endTime > StartTime);";
                    scriptQuery = new ScriptQuery(Query);
                    scriptQuery.AddParameter("startTime", startTime);
                    scriptQuery.AddParameter("endTime", endTime);


                    List<long> overlappedStartTimes = new List<long>();
                    List<long> overlappedEndTimes = new List<long>();


                    using (DbDataReader rdr = dataAgent.ExecuteReader(scriptQuery))
                    {
                        while (rdr.Read())
                        {
                            long rowStartTime = rdr.GetInt64(0);
                            long rowEndTime = rdr.GetInt64(1);
                            bool isRowOverlapAboveLimit = false;

                            // In this mode the new interval is passed first, so the ratio is
                            // measured against the new recording. Only a row whose overlap is over
                            // the limit is remembered for the updates below.
                            IsOverlapAboveLimitExist(startTime, endTime, maxOverlapRatioLimitToReject, ref isRowOverlapAboveLimit,
                                                       rowStartTime, rowEndTime);

                            if (isRowOverlapAboveLimit)
                            {
                                overlappedStartTimes.Add(rowStartTime);
                                overlappedEndTimes.Add(rowEndTime);
                            }
                        }
                    }

                    // Rows are invalidated by exact StartTime and EndTime match, so every valid
                    // row sharing that interval is switched off by one statement. A repeated pair
                    // in the lists matches nothing the second time, because IsValid is then
                    // already 0.
                    for (int i = 0; i < overlappedStartTimes.Count; i++)
                    {
                        Query = "UPDATE Binary_Index SET IsValid = 0 WHERE IsValid = 1 AND (@startTime = StartTime) AND (@endTime = EndTime); ";
                        scriptQuery = new ScriptQuery(Query);
                        scriptQuery.AddParameter("startTime", overlappedStartTimes[i]);
                        scriptQuery.AddParameter("endTime", overlappedEndTimes[i]);
                        ScriptQueryListForBinaryIndex.Add(scriptQuery);
                    }

                    // In this mode the new recording is always stored as valid.
                    Query = "INSERT INTO Binary_Index(StartTime, EndTime, NumberOfCycles, Quality, IsValid) VALUES (@startTime, @endTime, @numberOfCycles, @quality, 1); ";
                    scriptQuery = new ScriptQuery(Query);
                    scriptQuery.AddParameter("startTime", startTime);
                    scriptQuery.AddParameter("endTime", endTime);
                    scriptQuery.AddParameter("numberOfCycles", numberOfCycles);
                    scriptQuery.AddParameter("quality", quality);
                    ScriptQueryListForBinaryIndex.Add(scriptQuery);

                    Query = "SELECT last_insert_rowid(); ";
                    scriptQuery = new ScriptQuery(Query);
                    ScriptQueryListForBinaryIndex.Add(scriptQuery);
                    // The updates, the insert and last_insert_rowid run as one batch through the
                    // reader. The loop keeps the last value read, which is the rowid of the row
                    // just inserted, and it becomes the TimeID of every data row below.
                    using (DbDataReader rdr = dataAgent.ExecuteReader(ScriptQueryListForBinaryIndex))
                    {
                        while (rdr.Read())
                        {
                            maxIndexOfTimeIndexTable = rdr.GetInt32(0);
                        }
                    }
                }
                else
                {
                    // The new recording is kept in either case, but it is stored invalid when an
                    // overlap above the limit is found. Older rows are left untouched.
                    Query = "SELECT StartTime,EndTime FROM Binary_Index WHERE IsValid = 1 AND (@startTime < EndTime) AND (@endTime > StartTime);";
                    scriptQuery = new ScriptQuery(Query);
                    scriptQuery.AddParameter("startTime", startTime);
                    scriptQuery.AddParameter("endTime", endTime);

                    //IsOverlapAboveLimitExist method u
                    bool isOverlapAboveLimitExist = false;
                    long startTimeOfTheOneWhichIsOverlapped = 0;
                    long endTimeOfTheOneWhichIsOverlapped = 0;

                    using (DbDataReader rdr = dataAgent.ExecuteReader(scriptQuery))
                    {
                        while (rdr.Read())
                        {
                            startTimeOfTheOneWhichIsOverlapped = rdr.GetInt64(0);
                            endTimeOfTheOneWhichIsOverlapped = rdr.GetInt64(1);

                            // The arguments go in the reverse order of the branch above: the
                            // stored interval first, the new one last. The same flag is passed by
                            // ref for every overlapping row.
                            IsOverlapAboveLimitExist(startTimeOfTheOneWhichIsOverlapped, endTimeOfTheOneWhichIsOverlapped, maxOverlapRatioLimitToReject, ref isOverlapAboveLimitExist,
                                                       startTime, endTime);
                        }

                    }

                    int isValid;

                    // Both branches use the same SQL and differ only in isValid. A recording
                    // stored with 0 is kept in the table but skipped by GetBinary, which reads
                    // only IsValid = 1 rows.
                    if (isOverlapAboveLimitExist)
                    {
                        Query = "INSERT INTO Binary_Index(StartTime, EndTime, NumberOfCycles, Quality, IsValid) VALUES (@startTime, @endTime, @numberOfCycles, @quality, @isValid); ";
                        isValid = 0;
                    }
                    else
                    {
                        Query = "INSERT INTO Binary_Index(StartTime, EndTime, NumberOfCycles, Quality, IsValid) VALUES (@startTime, @endTime, @numberOfCycles, @quality, @isValid); ";
                        isValid = 1;
                    }


                    scriptQuery = new ScriptQuery(Query);
                    scriptQuery.AddParameter("isValid", isValid);
                    scriptQuery.AddParameter("startTime", startTime);
                    scriptQuery.AddParameter("endTime", endTime);
                    scriptQuery.AddParameter("numberOfCycles", numberOfCycles);
                    scriptQuery.AddParameter("quality", quality);
                    ScriptQueryListForBinaryIndex.Add(scriptQuery);

                    Query = "SELECT last_insert_rowid(); ";
                    scriptQuery = new ScriptQuery(Query);
                    ScriptQueryListForBinaryIndex.Add(scriptQuery);

                    using (DbDataReader rdr = dataAgent.ExecuteReader(ScriptQueryListForBinaryIndex))
                    {
                        while (rdr.Read())
                        {
                            maxIndexOfTimeIndexTable = rdr.GetInt32(0);
                        }
                    }
                }

                foreach (KeyValuePair<string, List<ColumnAndValue>> table in tableNameToColumnAndValueDictionary) //TableName e gore dictionary
                {
                    StringBuilder mappedColumns = new StringBuilder();
                    StringBuilder parameterizedDataValues = new StringBuilder();

                    foreach (ColumnAndValue columnAndValue in table.Value) //table.Value -> columnname string ler ic ice tutuluyor. cunku insert tablo ismi ve column isimleri ile birlikte yapilir. burasi parametli olarak yapiliyor
                    {
                        mappedColumns.Append(", " + columnAndValue.ColumnNames);
                        parameterizedDataValues.Append(", @data" + columnAndValue.ID.ToString());
                    }

                    // For table T with columns a (ID 3) and b (ID 7) and index row 42, this gives
                    // "INSERT INTO T(TimeID, a, b) VALUES (42, @data3, @data7) ", with the TimeID
                    // written into the text.
                    Query = "INSERT INTO " + table.Key + "(TimeID" + mappedColumns.ToString() + ") VALUES (" + maxIndexOfTimeIndexTable.ToString() + parameterizedDataValues + ") ";
                    scriptQuery = new ScriptQuery(Query);

                    foreach (ColumnAndValue columnAndValue in table.Value) //column' larin id sine gore teker teker burada parametre eklenir
                    {
                        scriptQuery.AddParameter("data" + columnAndValue.ID.ToString(), columnAndValue.Value);
                    }

                    scriptQueryList.Add(scriptQuery);
                }

                // Data rows run only after the Binary_Index row exists, so their TimeID foreign
                // key points at a real row. The commit then makes the index and data changes
                // visible together.
                dataAgent.ExecuteNonQuery(scriptQueryList);
                dataAgent.CommitTransaction();
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();

                _connectionCounter--;
            }
        }

        /// <summary>
        /// Inserts many chunks at once. The chunk at position i is startTimeList[i],
        /// endTimeList[i], numberOfCyclesList[i], qualityList[i], plus the i-th entry of each value
        /// list. The whole batch runs in one transaction, and TimeIDs are derived from MAX(TimeID)
        /// after the Binary_Index insert.
        /// </summary>
        protected override void InsertBinariesData(List<long> startTimeList, List<long> endTimeList, List<string> qualityList, List<int> numberOfCyclesList, List<List<byte[]>> dataMatrix, List<TableNameAndColumnName> tableNameAndColumnNameList, bool useNewestIfOverlap, bool isChannelsOfAllChunksAreSame)
        {
            double maxOverlapRatioLimitToReject = 0.1;

            // The overlap query spans from the first chunk's start to the last chunk's end, so the
            // lists are expected in ascending time order. An empty startTimeList throws here at
            // index 0.
            long binaryStartTime = startTimeList[0];
            long binaryEndTime = endTimeList[endTimeList.Count - 1];

            ScriptQuery scriptQuery = null;
            List<ScriptQuery> ScriptQueryListForTables = new List<ScriptQuery>();
            List<ScriptQuery> ScriptQueryListForBinaryIndex = new List<ScriptQuery>();
            List<string> parChannelList = new List<string>();

            Dictionary<string, List<ColumnAndValues>> tableNameToColumnAndValueDictionary = GetTableNameToColumnAndValueDictionary(tableNameAndColumnNameList, dataMatrix);
            List<string> binaryTableNames = GetBinaryTableNames();

            int maxIndexOfTimeIndexTable = 0;

            StringBuilder sbParameterizedDataValues = new StringBuilder();
            List<long> timeIDList = new List<long>();

            string Query = string.Empty;
            string queryError = string.Empty;

            // Starts as the number of chunks; the non-newest branch lowers it to the number of
            // chunks that are kept.
            int chunksNumberOfCyclesCountAfterFiltering = startTimeList.Count;


            _connectionCounter++;

            using (SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                if (useNewestIfOverlap)
                {
                    // invalidIndex is passed by ref, so AddOverlappedToInvalidList carries its
                    // position across the stored rows. Those rows arrive in StartTime order.
                    int invalidIndex = 0;

                    Query = "SELECT StartTime,EndTime " + " FROM Binary_Index WHERE IsValid = 1 AND (@startTime < EndTime) AND (@endTime > StartTime) ORDER BY StartTime;";
                    scriptQuery = new ScriptQuery(Query);
                    scriptQuery.AddParameter("startTime", binaryStartTime);
                    scriptQuery.AddParameter("endTime", binaryEndTime);

                    List<long> startTimeListForUpdatingToInvalid = new List<long>();
                    List<long> endTimeListForUpdatingToInvalid = new List<long>();

                    using (DbDataReader rdr = dataAgent.ExecuteReader(scriptQuery))
                    {
                        while (rdr.Read())
                        {
                            long startTime1 = rdr.GetInt64(0);
                            long endTime1 = rdr.GetInt64(1);

                            AddOverlappedToInvalidList(startTimeList, endTimeList, maxOverlapRatioLimitToReject, startTimeListForUpdatingToInvalid, endTimeListForUpdatingToInvalid,
                                ref invalidIndex, startTime1, endTime1);
                        }
                    }

                    // The UPDATE is bound to the collected pairs as multi-value parameters and
                    // runs only when at least one stored row was chosen.
                    if (0 < startTimeListForUpdatingToInvalid.Count)
                    {
                        Query = "UPDATE Binary_Index SET IsValid = 0 WHERE IsValid = 1 AND (@startTime = StartTime) AND (@endTime = EndTime);";
                        scriptQuery = new ScriptQuery(Query);
                        ScriptQueryListForBinaryIndex.Add(scriptQuery);

                        scriptQuery.AddMultiValueParameter("startTime", Data.DBDataType.Long, 0, startTimeListForUpdatingToInvalid);
                        scriptQuery.AddMultiValueParameter("endTime", Data.DBDataType.Long, 0, endTimeListForUpdatingToInvalid);

                        // The UPDATE stays in ScriptQueryListForBinaryIndex and runs again with
                        // the insert below. By then its rows already have IsValid = 0, so the
                        // second run changes nothing.
                        dataAgent.ExecuteNonQuery(ScriptQueryListForBinaryIndex);
                    }



                    // In this mode every chunk is inserted as a valid row, using the unfiltered
                    // lists.
                    Query = "INSERT INTO Binary_Index(StartTime, EndTime, NumberOfCycles, Quality, IsValid) VALUES (@startTime,@endTime,@numberOfCycles,@quality,1);";
                    scriptQuery = new ScriptQuery(Query);
                    ScriptQueryListForBinaryIndex.Add(scriptQuery);

                    scriptQuery.AddMultiValueParameter("startTime", Data.DBDataType.Long, 0, startTimeList);
                    scriptQuery.AddMultiValueParameter("endTime", Data.DBDataType.Long, 0, endTimeList);
                    scriptQuery.AddMultiValueParameter("numberOfCycles", Data.DBDataType.Long, 0, numberOfCyclesList);
                    // The quality values are bound as strings with size 25.
                    scriptQuery.AddMultiValueParameter("quality", Data.DBDataType.String, 25, qualityList);


                }
                else
                {
                    // AddOverlappedToValidAndInvalidList gets each stored overlapping row in
                    // StartTime order. It fills the new* lists with chunks to insert, records
                    // dropped chunk positions in excludedTableIndexes, and advances
                    // startIndexForInsert past the chunks it has handled.
                    List<int> excludedTableIndexes = new List<int>();

                    List<long> newStartTimeList = new List<long>();
                    List<long> newEndTimeList = new List<long>();
                    List<int> newNumberOfCyclesList = new List<int>();
                    List<string> newQualityList = new List<string>();
                    List<long> startTimeListForUpdatingToInvalid = new List<long>();
                    List<long> endTimeListForUpdatingToInvalid = new List<long>();
                    List<int> invalidIndexes = new List<int>();
                    List<string> INVALIDqualityList = new List<string>();


                    // Built up front, but it gets parameters and joins the batch only if some
                    // chunk remains after filtering.
                    ScriptQuery scriptQueryForBI = new ScriptQuery("INSERT INTO Binary_Index(StartTime, EndTime, NumberOfCycles, Quality, IsValid) VALUES (@startTime,@endTime,@numberOfCycles,@quality,1); ");


                    int startIndexForInsert = 0;

                    Query = "SELECT StartTime,EndTime,NumberOfCycles,Quality FROM Binary_Index WHERE IsValid = 1 AND (@startTime < EndTime) AND (@endTime > StartTime) ORDER BY StartTime;";
                    scriptQuery = new ScriptQuery(Query);
                    scriptQuery.AddParameter("startTime", binaryStartTime);
                    scriptQuery.AddParameter("endTime", binaryEndTime);

                    using (DbDataReader rdr = dataAgent.ExecuteReader(scriptQuery))
                    {
                        while (rdr.Read())
                        {
                            long startTime1 = rdr.GetInt64(0);
                            long endTime1 = rdr.GetInt64(1);
                            int numOfCycles1 = rdr.GetInt32(2);
                            string quality1 = rdr.GetString(3);

                            AddOverlappedToValidAndInvalidList(startTimeList, endTimeList, numberOfCyclesList, qualityList, maxOverlapRatioLimitToReject,
                                                               startTimeListForUpdatingToInvalid, endTimeListForUpdatingToInvalid, invalidIndexes, INVALIDqualityList,
                                                               newStartTimeList, newEndTimeList, newNumberOfCyclesList, newQualityList,
                                                               ref startIndexForInsert,
                                                               startTime1, endTime1, ref excludedTableIndexes);

                        }
                    }




                    // Here the invalid-time list serves only as the trigger for dropping excluded
                    // chunks from every column's value list.
                    if (0 < startTimeListForUpdatingToInvalid.Count)
                    {
                        foreach (KeyValuePair<string, List<ColumnAndValues>> table in tableNameToColumnAndValueDictionary)
                        {
                            foreach (ColumnAndValues columnAndValues in table.Value)
                            {
                                // Positions are removed from the highest down, so earlier removals
                                // do not shift those still pending; this relies on
                                // excludedTableIndexes being ascending. Removing [1,3] from five
                                // values takes 3, then 1, and leaves the original 0, 2 and 4.
                                for (int i = excludedTableIndexes.Count - 1; 0 <= i; i--)
                                {
                                    columnAndValues.ValueList.RemoveAt(excludedTableIndexes[i]);
                                }
                            }
                        }
                    }


                    // Chunks from startIndexForInsert onward were not handled by the overlap
                    // helper and are kept unchanged.
                    for (int i = startIndexForInsert; i < startTimeList.Count; i++)
                    {
                        newStartTimeList.Add(startTimeList[i]);
                        newEndTimeList.Add(endTimeList[i]);
                        newNumberOfCyclesList.Add(numberOfCyclesList[i]);
                        newQualityList.Add(qualityList[i]);
                    }



                    // The number of Binary_Index rows about to be inserted; it also sets how many
                    // TimeIDs are generated below.
                    chunksNumberOfCyclesCountAfterFiltering = newStartTimeList.Count;

                    // When every chunk was filtered out, no insert is added and only the MAX query
                    // runs, leaving the TimeID list empty.
                    if (newStartTimeList.Count > 0)
                    {
                        scriptQueryForBI.AddMultiValueParameter("startTime", Data.DBDataType.Long, 0, newStartTimeList);
                        scriptQueryForBI.AddMultiValueParameter("endTime", Data.DBDataType.Long, 0, newEndTimeList);
                        scriptQueryForBI.AddMultiValueParameter("numberOfCycles", Data.DBDataType.Long, 0, newNumberOfCyclesList);
                        scriptQueryForBI.AddMultiValueParameter("quality", Data.DBDataType.String, 25, newQualityList);

                        ScriptQueryListForBinaryIndex.Add(scriptQueryForBI);
                    }
                }

                // Runs in the same batch after the optional UPDATE and INSERT, so it sees the rows
                // just added.
                ScriptQuery querySelectingMaxTimeID = new ScriptQuery("SELECT MAX(TimeID) FROM Binary_Index");
                ScriptQueryListForBinaryIndex.Add(querySelectingMaxTimeID);

                using (DbDataReader rdr = dataAgent.ExecuteReader(ScriptQueryListForBinaryIndex))
                {
                    while (rdr.Read())
                    {
                        // MAX over an empty Binary_Index returns NULL, in which case the value
                        // stays 0.
                        if (!DBNull.Value.Equals(rdr[0]))
                        {
                            maxIndexOfTimeIndexTable = rdr.GetInt32(0);
                        }
                    }
                }
                // The new rows are assumed to hold the highest consecutive TimeIDs. With 3 chunks
                // inserted and MAX = 57, this gives 54, and the loop then yields 55, 56 and 57 in
                // chunk order.
                maxIndexOfTimeIndexTable -= chunksNumberOfCyclesCountAfterFiltering;

                for (int timeIDCounter = 0; timeIDCounter < chunksNumberOfCyclesCountAfterFiltering; timeIDCounter++)
                {
                    maxIndexOfTimeIndexTable++;
                    timeIDList.Add(maxIndexOfTimeIndexTable);
                }



                foreach (KeyValuePair<string, List<ColumnAndValues>> table in tableNameToColumnAndValueDictionary)
                {
                    List<ColumnAndValues> columnNamesAndValues = table.Value;

                    StringBuilder mappedColumns = new StringBuilder();
                    StringBuilder parameterizedDataValues = new StringBuilder();

                    scriptQuery = new ScriptQuery();

                    // With a single table, or when every chunk carries the same channels, each
                    // chunk gets a row. The value lists are bound directly, so each list must have
                    // one entry per TimeID.
                    if (tableNameToColumnAndValueDictionary.Count == 1 | isChannelsOfAllChunksAreSame)
                    {
                        for (int i = 0; i < columnNamesAndValues.Count; i++)
                        {
                            mappedColumns.Append("," + columnNamesAndValues[i].ColumnNames);
                            parameterizedDataValues.Append(", @data" + i.ToString());
                            // Parameters are numbered by column position in this table, not by a
                            // column ID.
                            scriptQuery.AddMultiValueParameter("@data" + i.ToString(), Data.DBDataType.ByteArray, 0, columnNamesAndValues[i].ValueList);
                        }

                        scriptQuery.AddMultiValueParameter("@timeID", Data.DBDataType.Long, 0, timeIDList);

                        scriptQuery.InsertQuery(@"INSERT INTO " + table.Key + "(TimeID" + mappedColumns.ToString() + ") VALUES (@timeID" + parameterizedDataValues + ")");


                    }
                    else
                    {
                        // Otherwise a chunk whose values for this table are all null is skipped.
                        // The matching TimeID is skipped with it, so the columns and TimeIDs stay
                        // aligned.
                        List<long> timeIDListNotNull = new List<long>();
                        List<List<byte[]>> matrix = new List<List<byte[]>>();


                        for (int i = 0; i < columnNamesAndValues.Count; i++)
                        {
                            mappedColumns.Append("," + columnNamesAndValues[i].ColumnNames);
                            parameterizedDataValues.Append(", @data" + i.ToString());
                            matrix.Add(new List<byte[]>());
                        }

                        for (int i = 0; i < chunksNumberOfCyclesCountAfterFiltering; i++)
                        {
                            bool exitTrigger = true;

                            for (int j = 0; j < columnNamesAndValues.Count; j++)
                            {
                                // Index i counts chunks after filtering, so each ValueList needs
                                // at least chunksNumberOfCyclesCountAfterFiltering entries. For
                                // columns [x, null] at chunk 0 and [null, null] at chunk 1, only
                                // chunk 0 is written.
                                if (columnNamesAndValues[j].ValueList[i] != null)
                                {
                                    exitTrigger = false;
                                    break;
                                }
                            }

                            if (!exitTrigger)
                            {
                                for (int j = 0; j < columnNamesAndValues.Count; j++)
                                {
                                    matrix[j].Add(columnNamesAndValues[j].ValueList[i]);
                                }

                                timeIDListNotNull.Add(timeIDList[i]);
                            }
                        }

                        Query = "INSERT INTO " + table.Key + "(TimeID" + mappedColumns.ToString() + ") VALUES (@timeID" + parameterizedDataValues + ")";
                        scriptQuery = new ScriptQuery(Query);

                        for (int i = 0; i < columnNamesAndValues.Count; i++)
                        {
                            scriptQuery.AddMultiValueParameter("@data" + i.ToString(), Data.DBDataType.ByteArray, 0, matrix[i]);
                        }

                        scriptQuery.AddMultiValueParameter("@timeID", Data.DBDataType.Long, 0, timeIDListNotNull);

                        scriptQuery.AddParameter("tableName", table.Key);
                    }

                    // The list is cleared and reused, so each table's insert runs as its own call.
                    ScriptQueryListForTables.Clear();
                    ScriptQueryListForTables.Add(scriptQuery);
                    dataAgent.ExecuteNonQuery(ScriptQueryListForTables);

                }

                // The commit is reached only if every statement in the using block succeeded.
                dataAgent.CommitTransaction();
            }
        }

        /// <summary>
        /// For each table, reads the valid Binary_Index rows that overlap the window, left-joined
        /// to that table and ordered by StartTime. Each (table, column) entry gets one byte array
        /// per index row, in the same order as startTimeList and endTimeList.
        /// </summary>
        protected override Dictionary<TableNameAndColumnName, List<byte[]>> GetBinary(long startTime, long endTime, List<TableNameAndColumnName> tableNameAndColumnNameList, out List<long> startTimeList, out List<long> endTimeList)
        {
            if (startTime > endTime)
            {
                throw new Exception("End time must be bigger than start time");
            }

            // Groups the requested columns by table, so each table is queried once.
            Dictionary<string, List<string>> tableNameToColumnNameForSelectingDictionary = GetTableNameToColumnDictionary(tableNameAndColumnNameList);


            Dictionary<TableNameAndColumnName, List<byte[]>> tableNameAndColumnNameToResultDictionary = new Dictionary<TableNameAndColumnName, List<byte[]>>();
            startTimeList = new List<long>();
            endTimeList = new List<long>();
            bool exitTrigger = false;

            _connectionCounter++;
            SQLiteDataAgent dataAgent = new SQLiteDataAgent(ConnectionString);

            dataAgent.OpenConnection();
            // The ReadCommitted transaction is committed in the finally block, whether or not a
            // query threw.
            dataAgent.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
            try
            {
                foreach (KeyValuePair<string, List<string>> table in tableNameToColumnNameForSelectingDictionary)
                {
                    StringBuilder mappedColumns = new StringBuilder();

                    foreach (string columnName in table.Value)
                    {
                        mappedColumns.Append("," + columnName);
                    }

                    // Once the first query that returned rows has filled the time lists, later
                    // tables do not add to them again. Every table sees the same index rows, and
                    // the left join with UNIQUE (TimeID) gives one row each, so the lists stay
                    // aligned.
                    if (startTimeList.Count != 0)
                    {
                        exitTrigger = true;
                    }

                    // Uses the same strict overlap test as the inserts. For a window [50,150], a
                    // row [0,100] is returned (0 < 150 and 100 > 50), but [150,200] is not (150 <
                    // 150 is false).
                    SelectQuery query = new SelectQuery(
                          (@"SELECT StartTime, EndTime " + mappedColumns.ToString() +
                          " FROM (SELECT StartTime, EndTime, TimeID" +
                          " FROM Binary_Index WHERE IsValid = 1 AND StartTime < @endTime AND EndTime > @startTime) AS O" +
                          " LEFT OUTER JOIN " + table.Key + " ON (" + table.Key + ".TimeID = O.TimeID) ORDER BY StartTime; ").ToString());
                    query.AddParameter("startTime", startTime);
                    query.AddParameter("endTime", endTime);
                    using (DbDataReader rdr = dataAgent.ExecuteReader(query))
                    {
                        while (rdr.Read())
                        {
                            if (exitTrigger == false)
                            {
                                long startTimeValue = DataAgent.GetDataReaderValue<long>(rdr, 0);
                                long endTimeValue = DataAgent.GetDataReaderValue<long>(rdr, 1);
                                startTimeList.Add(startTimeValue);
                                endTimeList.Add(endTimeValue);
                            }

                            int index = 2; //Position of the binary columns in the SqlReader begins from index 2

                            foreach (string columnName in table.Value)
                            {
                                List<byte[]> dataList = null;

                                TableNameAndColumnName tableNameAndColumnName = new TableNameAndColumnName(table.Key, columnName);

                                byte[] dataValue = DataAgent.GetDataReaderValue<byte[]>(rdr, index);

                                if (tableNameAndColumnNameToResultDictionary.TryGetValue(tableNameAndColumnName, out dataList)) //Eger daha once Dictionary' ye bu tablo ismi eklenmemiş ise yeni liste oluşturulup eleman ekleniyor
                                {
                                    dataList.Add(dataValue);
                                }
                                else
                                {
                                    dataList = new List<byte[]>();
                                    dataList.Add(dataValue);
                                    tableNameAndColumnNameToResultDictionary.Add(tableNameAndColumnName, dataList);
                                }

                                // The reader index follows the column order used when building
                                // mappedColumns, so each value lands under its own column.
                                index++;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                // The commit runs on both paths; the queries in this method only read.
                dataAgent.CommitTransaction();
                dataAgent.CloseConnection();
                dataAgent.Dispose();

                _connectionCounter--;
            }

            return tableNameAndColumnNameToResultDictionary;
        }
    }
}
