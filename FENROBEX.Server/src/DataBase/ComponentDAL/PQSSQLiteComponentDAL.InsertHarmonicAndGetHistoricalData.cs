/*
 * Stores harmonic measurement blobs against time-index rows in SQLite, and reads regular and
 * harmonic history back as per-column value lists aligned with time ranges. A write first matches
 * or creates a TimeID for each start time inside one transaction, then runs insert and update
 * scripts for each data table on a second connection. A read copies the index rows that overlap
 * the requested range into a temporary table and joins each data table onto it in start-time
 * order, so each reader row is one time slot. Time ranges are collected once per index table,
 * except that tables whose name contains _ISN_ get their own, and are passed to every result built
 * from them. Harmonic reads pad each series with per-column defaults so it has one value per slot.
 */
using FENROBEX.Compression;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace FENROBEX.Server.DataBase.ComponentDAL {
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL {
        /// <summary>
        /// harmonicByteArrayData[i] holds the blobs for mapList[i], one per time, indexed by that
        /// time's position in startTimeList; endTimeList gives the matching end times. Times whose
        /// start already exists in the index table have their data rows updated, and the other
        /// times get new index rows and inserted data rows.
        /// </summary>
        protected override void InsertHarmonicHistoricalData(List<long> startTimeList, List<long> endTimeList, List<List<byte[]>> harmonicByteArrayData, List<TableNameAndColumnNameAndIndex> mapList) {
            if (startTimeList.Count != endTimeList.Count) {
                throw new Exception("Start time list size must be equal to end time list size");
            }

            if (mapList.Count != harmonicByteArrayData.Count) {
                throw new Exception("Map list and values list count must be the same");
            }

            int numOfTimes = startTimeList.Count;

            //Create the list of times
            List<TimeIDInfo> orderedList = new List<TimeIDInfo>();

            for (int i = 0; i < numOfTimes; i++) {
                // Index keeps each time's original position. After sorting, it is the only way to
                // find the time's end time and its blob in each column's list.
                TimeIDInfo t = new TimeIDInfo(startTimeList[i], i);
                orderedList.Add(t);
            }

            //Order the list by start time
            orderedList = orderedList.OrderBy(p => p.StartTime).ToList();

            // The sorted ends bound the lookup query below. An empty startTimeList makes
            // orderedList[0] throw an ArgumentOutOfRangeException here.
            long firstTime = orderedList[0].StartTime;
            long lastTime = orderedList[orderedList.Count - 1].StartTime;

            // Groups columns by data table, so each table gets one insert script and one update
            // script. ByteArrayValues is filled in the same order as the names appended to
            // InsertColumnNames, which keeps each blob list next to its column.
            Dictionary<string, HistoryHarmonicDataTableColumnsAndValues> insertAndUpdateMap =
                new Dictionary<string, HistoryHarmonicDataTableColumnsAndValues>();

            string tableName = string.Empty;
            string columnName = string.Empty;

            //Split to tables and columns, and create query
            int size = mapList.Count;
            // Every entry is taken to use the first entry's index table. Only that table's TimeIDs
            // are read and created.
            string indexTableName = mapList[0].HistoricalIndexTableName;
            for (int i = 0; i < size; i++) {
                TableNameAndColumnNameAndIndex t = mapList[i];
                tableName = t.TableNameAndColumnName.TableName;
                columnName = t.TableNameAndColumnName.ColumnName;

                HistoryHarmonicDataTableColumnsAndValues tableColumnsAndValues;
                // A table named by several entries is reused, so its columns accumulate in mapList
                // order.
                if (!insertAndUpdateMap.TryGetValue(tableName, out tableColumnsAndValues)) {
                    tableColumnsAndValues = new HistoryHarmonicDataTableColumnsAndValues();
                    insertAndUpdateMap.Add(tableName, tableColumnsAndValues);
                }

                //Add column
                tableColumnsAndValues.InsertColumnNames.Append("," + columnName);
                tableColumnsAndValues.UpdateColumnNames.Add(columnName);
                tableColumnsAndValues.NumOfColumnsInTable++;
                tableColumnsAndValues.ByteArrayValues.Add(harmonicByteArrayData[i]);
            }

            // _connectionCounter stays raised while this agent is alive and is lowered in the
            // finally block below.
            _connectionCounter++;
            SQLiteDataAgent sqliteDA = new SQLiteDataAgent(ConnectionString);

            sqliteDA.OpenConnection();
            // The lookup of existing times and the creation of new index rows share one
            // transaction, which the finally block commits.
            sqliteDA.BeginTransaction();

            List<ScriptQuery> tempQueriesList;

            try {
                tempQueriesList = new List<ScriptQuery>();
                List<TimeIDInfo> nonExistingTimeIDList = new List<TimeIDInfo>();
                // tableName is reused here to hold query text. The BETWEEN range is taken from the
                // sorted first and last start times.
                tableName = "SELECT TimeID,StartTime,EndTime FROM " + indexTableName + " WHERE StartTime BETWEEN @firstStartTime AND @lastStartTime ORDER BY StartTime";

                SelectQuery sq = new SelectQuery(tableName);
                sq.AddParameter("firstStartTime", firstTime);
                sq.AddParameter("lastStartTime", lastTime);

                int timeID;
                long startTime;
                long endTime;

                // Merges two ascending sequences: the index rows and orderedList. With inputs 100,
                // 200, 300 and rows 100 (id 7) and 300 (id 9), row 100 matches i=0, then row 300
                // passes over 200 and matches i=2. That leaves 200 marked as new.
                using (DbDataReader dr = sqliteDA.ExecuteReader(sq)) {
                    int i = 0;
                    while (dr.Read()) {
                        timeID = dr.GetInt32(0);
                        startTime = dr.GetInt64(1);
                        endTime = dr.GetInt64(2);

                        // i is not reset between rows, so each input time is visited at most once
                        // across the whole reader.
                        for (; i < numOfTimes; i++) {
                            long existingTime = orderedList[i].StartTime;

                            if (existingTime == startTime) {  //need to update
                                orderedList[i].TimeID = timeID;
                                orderedList[i].WasExist = true;
                                // Moving past the match lets the next row resume at the following
                                // input time. If the input holds duplicate start times, only the
                                // first copy is matched and the later copies count as new.
                                i++;
                                break;
                            }
                            else if (existingTime > startTime) {
                                // The input time is later than this index row, so the row has no
                                // match; the next row is read without moving i.
                                break;
                            }
                        }
                    }
                }

                List<long> startTimeToInsertList = new List<long>();
                List<long> endTimeToInsertList = new List<long>();

                //Sign times that needs to insert
                tableName = "INSERT INTO " + indexTableName + "(StartTime, EndTime) VALUES (@start,@end)";
                // Walks in sorted order, so new times are queued in ascending start time.
                for (int i = 0; i < numOfTimes; i++) {
                    if (!orderedList[i].WasExist) {
                        int id = orderedList[i].Index;
                        startTime = orderedList[i].StartTime;
                        // End times are looked up through the original position, because
                        // endTimeList was never sorted.
                        endTime = endTimeList[id];
                        startTimeToInsertList.Add(startTime);
                        endTimeToInsertList.Add(endTime);
                        nonExistingTimeIDList.Add(orderedList[i]);
                    }
                }

                //add the insertion of the new times
                if (nonExistingTimeIDList.Count > 0) {
                    // A single script carries all new start and end times as multi-value
                    // parameters in matching order.
                    ScriptQuery insertTimesQuery = new ScriptQuery(tableName);
                    insertTimesQuery.AddMultiValueParameter("start", DBDataType.Long, 0, startTimeToInsertList);
                    insertTimesQuery.AddMultiValueParameter("end", DBDataType.Long, 0, endTimeToInsertList);
                    tempQueriesList.Add(insertTimesQuery);


                    //add query for time ids
                    tableName = "SELECT TimeID FROM " + indexTableName + " WHERE StartTime = @startTime";

                    insertTimesQuery = new ScriptQuery(tableName);
                    // Only the first new start time is looked up, because its TimeID seeds the ids
                    // of all the new rows.
                    insertTimesQuery.AddParameter("startTime", nonExistingTimeIDList[0].StartTime);
                    tempQueriesList.Add(insertTimesQuery);

                    //fill the ids to insert data
                    int length = nonExistingTimeIDList.Count;
                    timeID = 0;
                    // The insert script and this SELECT run together through one ExecuteReader
                    // call. The last TimeID read is kept, and it stays 0 if no row comes back.
                    using (DbDataReader dr = sqliteDA.ExecuteReader(tempQueriesList)) {
                        while (dr.Read()) {
                            timeID = dr.GetInt32(0);
                        }
                    }

                    // New ids are assigned by counting up from the id found for the first new
                    // start time. The new index rows are therefore taken to have consecutive
                    // TimeIDs in ascending start order. For example, a first id of 41 with three
                    // new times gives 41, 42 and 43.
                    for (int i = 0; i < length; i++) {
                        nonExistingTimeIDList[i].TimeID = timeID;
                        timeID++;
                    }
                }
            }
            catch (Exception ex) {
                throw ex;
            }
            finally {
                // The commit happens in finally, so it runs whether or not an exception was thrown
                // above.
                sqliteDA.CommitTransaction();
                sqliteDA.CloseConnection();
                sqliteDA.Dispose();
                _connectionCounter--;
            }

            //Insert the rest of data

            List<long> insertedTimes = new List<long>();
            // TimeIDs for inserts and updates are built only while handling the first table, then
            // reused for the rest. This is possible because every table walks the same
            // orderedList.
            List<long> updatedTimes = new List<long>();
            bool wasCalculatedTimes = false;

            tempQueriesList = new List<ScriptQuery>();

            //for each table, insert the data
            foreach (KeyValuePair<string, HistoryHarmonicDataTableColumnsAndValues> pair in insertAndUpdateMap) {
                HistoryHarmonicDataTableColumnsAndValues columnsValues = pair.Value;
                int columnNum = columnsValues.NumOfColumnsInTable;
                List<List<byte[]>> insertedList = new List<List<byte[]>>();
                List<List<byte[]>> updatedList = new List<List<byte[]>>();

                for (int i = 0; i < columnNum; i++) {
                    insertedList.Add(new List<byte[]>());
                    updatedList.Add(new List<byte[]>());
                }

                // Each column's insert and update lists are filled in sorted time order, parallel
                // to insertedTimes and updatedTimes.
                for (int j = 0; j < numOfTimes; j++) {
                    int index = orderedList[j].Index;

                    if (!orderedList[j].WasExist) {
                        for (int i = 0; i < columnNum; i++) {
                            // ByteArrayValues[i] is this table's i-th column, and index is the
                            // time's position in the caller's lists.
                            insertedList[i].Add(columnsValues.ByteArrayValues[i][index]);
                        }

                        if (!wasCalculatedTimes) {
                            insertedTimes.Add(orderedList[j].TimeID);
                        }
                    }
                    else {
                        for (int i = 0; i < columnNum; i++) {
                            updatedList[i].Add(columnsValues.ByteArrayValues[i][index]);
                        }

                        if (!wasCalculatedTimes) {
                            updatedTimes.Add(orderedList[j].TimeID);
                        }
                    }
                }

                // From here on the time lists are complete. Later tables only add blobs and do not
                // append TimeIDs again.
                wasCalculatedTimes = true;

                ScriptQuery sqIns = null;
                ScriptQuery sqUpd = null;


                //regular script will be with insert and update only.
                string columns = columnsValues.InsertColumnNames.ToString();
                columnsValues.GetUpdateAndInsertStr(out string columnsInsert, out string columnsUpdate);


                if (insertedTimes.Count > 0) {
                    // Builds one insert per new time, with TimeID taken from @Index and the column
                    // values bound below.
                    sqIns = new ScriptQuery("INSERT INTO " + pair.Key + " (TimeID" + columns + ") VALUES (@Index" + columnsInsert + ");");
                    sqIns.AddMultiValueParameter("Index", DBDataType.Long, 0, insertedTimes);
                    tempQueriesList.Add(sqIns);
                }

                if (updatedTimes.Count > 0) {
                    // Times that have an index row are updated by TimeID.
                    string updScriptQuery = "UPDATE " + pair.Key + " SET " + columnsUpdate + " WHERE TimeID = @Index;";
                    // INSERT OR IGNORE then adds a row when this data table has none for that
                    // TimeID yet. It is skipped where SQLite reports a constraint conflict.
                    updScriptQuery += "INSERT OR IGNORE INTO " + pair.Key + " (TimeID" + columns + ") VALUES (@Index" + columnsInsert + ")";

                    sqUpd = new ScriptQuery(updScriptQuery);
                    sqUpd.AddMultiValueParameter("Index", DBDataType.Long, 0, updatedTimes);
                    tempQueriesList.Add(sqUpd);
                }

                //Now append for each columns the value
                for (int i = 0; i < columnNum; i++) {
                    //For each column add insert 
                    if (sqIns != null) {
                        // Column i's values are bound under GetParamName(i) in the same sorted
                        // order as the Index values, so the n-th TimeID pairs with the n-th blob
                        // of every column.
                        sqIns.AddMultiValueParameter(columnsValues.GetParamName(i), DBDataType.ByteArray, 0, insertedList[i]);
                    }

                    if (sqUpd != null) {
                        sqUpd.AddMultiValueParameter(columnsValues.GetParamName(i), DBDataType.ByteArray, 0, updatedList[i]);
                    }
                }
            }

            // The second phase runs on a new agent after the first transaction is committed and
            // closed. The scripts for all tables go through a single ExecuteNonQuery call.
            _connectionCounter++;
            using (sqliteDA = new SQLiteDataAgent(ConnectionString)) {
                sqliteDA.ExecuteNonQuery(tempQueriesList);
            }

            _connectionCounter--;
        }

        /// <summary>
        /// Returns, for each requested column, one value per index row that overlaps the range, in
        /// start-time order, with the time ranges of those rows.
        /// </summary>
        protected override Dictionary<TableNameAndColumnNameAndIndex, ParameterDataAndTimeRange<T>> GetHistoricalDataForRegularParams<T>(long startTime, long endTime, List<TableNameAndColumnNameAndIndex> mapList) {
            if (startTime > endTime) {
                throw new Exception("End time must be bigger than start time");
            }

            string tempQuery;
            Dictionary<TableNameAndColumnNameAndIndex, ParameterDataAndTimeRange<T>> resultMap = new Dictionary<TableNameAndColumnNameAndIndex, ParameterDataAndTimeRange<T>>();
            // An empty mapList returns an empty map without opening a connection.
            if (mapList.Count == 0) {
                return resultMap;
            }

            Dictionary<string, HistoryRegularDataColumnsAndIndexTable> tableNameToColumnsList = GetTableNameToColumnsMap(mapList);
            Dictionary<string, TimeRangeContainer> indexTableNameToTimeRangeContainerMap = new Dictionary<string, TimeRangeContainer>();

            _connectionCounter++;
            SQLiteDataAgent sqlite = new SQLiteDataAgent(ConnectionString);

            sqlite.OpenConnection();
            // The transaction wraps the temporary-table work for every table and is committed in
            // the finally block.
            sqlite.BeginTransaction();

            try {
                foreach (KeyValuePair<string, HistoryRegularDataColumnsAndIndexTable> pair in tableNameToColumnsList) {
                    bool wasExist = true;

                    StringBuilder sb = new StringBuilder();

                    string indexTableName = pair.Value.IndexTableName;

                    TimeRangeContainer timeRangeContainer = null;

                    // Inner-join tables return only their own rows, so they get their own time lists.
                    if (pair.Key.Contains("_ISN_")) {
                        // An _ISN_ table always gets a fresh container, so its times are read from
                        // its own rows.
                        timeRangeContainer = new TimeRangeContainer();
                        wasExist = false;
                    }
                    else if (!indexTableNameToTimeRangeContainerMap.TryGetValue(indexTableName, out timeRangeContainer)) {
                        timeRangeContainer = new TimeRangeContainer();
                        indexTableNameToTimeRangeContainerMap.Add(indexTableName, timeRangeContainer);
                        wasExist = false;
                    }

                    List<string> columnsList = pair.Value.GetColumnList();

                    foreach (string columnName in columnsList) {
                        sb.Append("," + columnName);
                    }

                    string tableName = pair.Key;

                    // Dropping the temporary table before creating it keeps a leftover copy from
                    // failing the CREATE.
                    tempQuery = "DROP TABLE IF EXISTS TEMPRegularSummary; CREATE TABLE TEMPRegularSummary(TimeID int, StartTime bigint, EndTime bigint); ";
                    // Keeps index rows that overlap the range. With startTime 100 and endTime 200,
                    // a row from 50 to 150 is kept, but a row from 200 to 300 is not, because its
                    // StartTime is not below 200.
                    tempQuery += "INSERT INTO TEMPRegularSummary (TimeID, StartTime, EndTime) SELECT TimeID, StartTime, EndTime FROM " + indexTableName + " WHERE StartTime < @endTime AND EndTime > @startTime;";

                    if (!tableName.Contains("_ISN_")) {
                        // The left outer join gives one row for every selected index time, with
                        // NULL data columns where this table has no row for that TimeID.
                        tempQuery += "SELECT StartTime, EndTime" + sb.ToString() + " FROM TEMPRegularSummary AS O LEFT OUTER JOIN " + tableName + " ON (" + tableName +
                                ".TimeID = O.TimeID) ORDER BY StartTime; ";
                    }
                    else {
                        // The inner join keeps only times that have a row in this table, which is
                        // why these tables fill their own container.
                        tempQuery += "SELECT StartTime, EndTime" + sb.ToString() + " FROM TEMPRegularSummary AS O INNER JOIN " + tableName + " ON (" + tableName +
                               ".TimeID = O.TimeID) ORDER BY StartTime; ";
                    }

                    // The temporary table is dropped after the SELECT in the same script, so it
                    // does not outlive the call.
                    tempQuery += "DROP TABLE TEMPRegularSummary;";

                    SelectQuery sqTemp = new SelectQuery(tempQuery.ToString());
                    sqTemp.AddParameter("startTime", startTime);
                    sqTemp.AddParameter("endTime", endTime);

                    using (DbDataReader dr = sqlite.ExecuteReader(sqTemp)) {
                        // For List<float> the blob is converted with ByteArrayToFloatArray only,
                        // without the DeCompressArray step used for harmonics. A NULL column adds
                        // a null entry.
                        if (typeof(T) == typeof(List<float>)) {
                            while (dr.Read()) {
                                if (!wasExist) {
                                    long tableStartTime = DataAgent.GetDataReaderValue<long>(dr, 0);
                                    long tableEndTime = DataAgent.GetDataReaderValue<long>(dr, 1);

                                    timeRangeContainer.AddTimeRange(tableStartTime, tableEndTime);
                                }

                                // Data columns start at reader column 2, after StartTime and
                                // EndTime, in columnsList order, matching the SELECT list built
                                // above.
                                int index = 2;

                                foreach (string columnName in columnsList) {
                                    ParameterDataAndTimeRange<T> result = null;

                                    TableNameAndColumnNameAndIndex map = new TableNameAndColumnNameAndIndex(pair.Key, columnName, pair.Value.IndexTableName, 0);

                                    byte[] byteArrayVal = DataAgent.GetDataReaderValue<byte[]>(dr, index);

                                    List<float> dataItem = null;

                                    if (byteArrayVal != null) {
                                        dataItem = SparseFloatArray.ByteArrayToFloatArray(byteArrayVal).ToList();
                                    }

                                    if (!resultMap.TryGetValue(map, out result)) {
                                        // Each result is created on the first row for its column
                                        // and given the container's start and end time lists.
                                        result = new ParameterDataAndTimeRange<T>(timeRangeContainer.StartTimeList, timeRangeContainer.EndTimeList);
                                        resultMap.Add(map, result);
                                    }

                                    // The cast goes through object because, in this branch, T is
                                    // known to be List<float>.
                                    T specificT = (T) ( (object) dataItem);

                                    result.HistoricalDataList.Add(specificT);

                                    index++;
                                }
                            }
                        }
                        else {
                            while (dr.Read()) {
                                if (!wasExist) {
                                    long tableStartTime = DataAgent.GetDataReaderValue<long>(dr, 0);
                                    long tableEndTime = DataAgent.GetDataReaderValue<long>(dr, 1);

                                    timeRangeContainer.AddTimeRange(tableStartTime, tableEndTime);
                                }

                                int index = 2;

                                foreach (string columnName in columnsList) {
                                    ParameterDataAndTimeRange<T> result = null;

                                    TableNameAndColumnNameAndIndex map = new TableNameAndColumnNameAndIndex(pair.Key, columnName, pair.Value.IndexTableName, 0);

                                    // The column value is read directly as T. Each row adds one
                                    // entry per column, so every list has one item per joined row.
                                    T dataItem = DataAgent.GetDataReaderValue<T>(dr, index);

                                    if (!resultMap.TryGetValue(map, out result)) {
                                        result = new ParameterDataAndTimeRange<T>(timeRangeContainer.StartTimeList, timeRangeContainer.EndTimeList);
                                        resultMap.Add(map, result);
                                    }

                                    result.HistoricalDataList.Add(dataItem);

                                    index++;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                throw ex;
            }
            finally {
                sqlite.CommitTransaction();
                sqlite.CloseConnection();
                sqlite.Dispose();
                _connectionCounter--;
            }

            return resultMap;
        }


        /// <summary>
        /// Only float is supported: each requested harmonic of each column becomes its own series,
        /// keyed by harmonic number and column mapping. Any other T returns an empty map.
        /// </summary>
        protected override Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>> GetHistoricalDataForHarmonicParams<T>(long startTime, long endTime, List<TableNameAndColumnNameAndIndex> mapList) {
            if (startTime > endTime) {
                throw new Exception("End time must be bigger than start time");
            }

            if (typeof(T) == typeof(float)) {
                string tempQuery;
                Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<float>> resultMap = new Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<float>>();
                if (mapList.Count == 0) {
                    // The float map is returned through an object cast, because T equals float
                    // here.
                    return (Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>>)( (object) resultMap);
                }

                Dictionary<string, HistoryHarmonicDataColumnsAndIndexTable> tableNameToColumnsAndHarmonicList = GetTableNameToColumnAndHarmonicMap(mapList);
                // Holds one default per slot for each column that asked for its whole array. It is
                // used to fill slots where a harmonic had no value.
                Dictionary<TableNameAndColumnNameAndIndex, List<float>> defaultValueMap = new Dictionary<TableNameAndColumnNameAndIndex, List<float>>();
                Dictionary<string, TimeRangeContainer> indexTableNameToTimeRangeContainerMap = new Dictionary<string, TimeRangeContainer>();
                _connectionCounter++;
                SQLiteDataAgent sqlite = new SQLiteDataAgent(ConnectionString);

                // Unlike the other reads, no transaction is opened here, so the temporary-table
                // statements run without one.
                sqlite.OpenConnection();

                try {
                    foreach (KeyValuePair<string, HistoryHarmonicDataColumnsAndIndexTable> pair in tableNameToColumnsAndHarmonicList) {
                        bool wasExist = true;

                        StringBuilder sb = new StringBuilder();

                        string indexTableName = pair.Value.IndexTableName;

                        TimeRangeContainer timeRangeContainer = null;

                        // Shared per index table, as in the regular read. Every table here uses a
                        // left outer join, so rows line up slot for slot.
                        if (!indexTableNameToTimeRangeContainerMap.TryGetValue(indexTableName, out timeRangeContainer)) {
                            timeRangeContainer = new TimeRangeContainer();
                            indexTableNameToTimeRangeContainerMap.Add(indexTableName, timeRangeContainer);
                            wasExist = false;
                        }

                        Dictionary<string, List<short>> columnToHarmonicMap = pair.Value.GetColumnToHarmonicMap();

                        foreach (string columnName in columnToHarmonicMap.Keys) {
                            sb.Append("," + columnName);
                        }

                        string indexTableCall = pair.Value.IndexTableName;
                        string tableName = pair.Key;

                        tempQuery = "DROP TABLE IF EXISTS TEMPHarmonicSummary; CREATE TABLE TEMPHarmonicSummary(TimeID int, StartTime bigint, EndTime bigint); ";
                        tempQuery += "INSERT INTO TEMPHarmonicSummary (TimeID, StartTime, EndTime) SELECT TimeID, StartTime, EndTime FROM " + indexTableCall +
                                " WHERE StartTime < @endTime AND EndTime > @startTime; ";
                        // Every index time in range yields a row, so currIndex counts the same
                        // slots that are in the container.
                        tempQuery += "SELECT StartTime, EndTime" + sb.ToString() + " FROM TEMPHarmonicSummary AS O LEFT OUTER JOIN " + tableName + " ON (" + tableName +
                                ".TimeID = O.TimeID) ORDER BY StartTime; ";
                        tempQuery += "DROP TABLE TEMPHarmonicSummary;";

                        SelectQuery sqTemp = new SelectQuery(tempQuery);
                        sqTemp.AddParameter("startTime", startTime);
                        sqTemp.AddParameter("endTime", endTime);

                        using (DbDataReader dr = sqlite.ExecuteReader(sqTemp)) {
                            // currIndex is the slot number of the current row within this table,
                            // starting at 0.
                            int currIndex = 0;

                            while (dr.Read()) {
                                if (!wasExist) {
                                    long tableStartTime = DataAgent.GetDataReaderValue<long>(dr, 0);
                                    long tableEndTime = DataAgent.GetDataReaderValue<long>(dr, 1);
                                    timeRangeContainer.AddTimeRange(tableStartTime, tableEndTime);
                                }

                                int index = 2;

                                foreach (KeyValuePair<string, List<short>> columnAndHarmonicKeyValue in columnToHarmonicMap) {
                                    ParameterDataAndTimeRange<float> result = null;

                                    string columName = columnAndHarmonicKeyValue.Key;

                                    TableNameAndColumnNameAndIndex map = new TableNameAndColumnNameAndIndex(pair.Key, columName, pair.Value.IndexTableName, 0);

                                    List<float> defaultList = null;

                                    List<short> harmonicList = columnAndHarmonicKeyValue.Value;

                                    MappingsWithHarmonics harmonicMap;

                                    int harmonicListCount = harmonicList.Count;

                                    // -1 as the first requested harmonic asks for every harmonic
                                    // in the array. Any other ids in the same list are handled
                                    // after it.
                                    bool isWholeArrayHarmonic = harmonicList[0] == -1;
                                    byte[] byteArrayVal = DataAgent.GetDataReaderValue<byte[]>(dr, index);

                                    // A NULL blob means this table has no data for the slot.
                                    if (byteArrayVal == null) {
                                        //in case of whole array harmonic, insert NaN into the default list
                                        if (isWholeArrayHarmonic) {
                                            if (!defaultValueMap.TryGetValue(map, out defaultList)) {
                                                defaultList = new List<float>();
                                                defaultValueMap.Add(map, defaultList);
                                            }

                                            // In whole-array mode only the default list gets NaN.
                                            // The series for this column are filled from it later,
                                            // by a gap fill or the final pass.
                                            defaultList.Add(float.NaN);
                                        }
                                        else { //Not whole array harmonic so we just need to insert NaN as default
                                            // In explicit mode each requested harmonic gets NaN
                                            // for this slot.
                                            for (int j = 0; j < harmonicListCount; j++) {
                                                harmonicMap = new MappingsWithHarmonics(harmonicList[j], map);

                                                if (!resultMap.TryGetValue(harmonicMap, out result)) {
                                                    result = new ParameterDataAndTimeRange<float>(timeRangeContainer.StartTimeList, timeRangeContainer.EndTimeList);
                                                    resultMap.Add(harmonicMap, result);
                                                }

                                                result.HistoricalDataList.Add(float.NaN);
                                            }
                                        }

                                        // The reader column still has to advance before skipping
                                        // to the next column.
                                        index++;

                                        continue;
                                    }

                                    //Seems that there is data, so we need to fulfill the result table with this data

                                    //Add the defaultList if isWholeArrayHarmonic is true
                                    if (isWholeArrayHarmonic) {
                                        if (!defaultValueMap.TryGetValue(map, out defaultList)) {
                                            defaultList = new List<float>();
                                            defaultValueMap.Add(map, defaultList);
                                        }

                                        //If the column contains power factor, initialize with the max because
                                        //When a powerFactor cannot be calculate, server put a NaN in the harmonic index 0 because
                                        //it cannot calculate power factor. We need to differentiat between max power factor and no value (NaN).
                                        if (pair.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME)) {
                                            defaultList.Add(float.MaxValue);
                                        }
                                        else {
                                            defaultList.Add(0);
                                        }
                                    }

                                    //decompress data
                                    float[] fullArray = SparseFloatArray.DeCompressArray(SparseFloatArray.ByteArrayToFloatArray(byteArrayVal));
                                    // A slot's array can be shorter than the highest requested
                                    // harmonic, which the branches below check against.
                                    int currLength = fullArray.Count();

                                    //for each harmonic, quert the data
                                    for (int j = 0; j < harmonicListCount; j++) {
                                        short harmonicID = harmonicList[j];

                                        if (harmonicID == -1) {
                                            //Do run on the array, if we find float.NaN we need to update the list with float.NaN,
                                            //if not we needs to update the list with the value from fullArray
                                            for (int h = 0; h < currLength; h++) {
                                                // Each non-NaN element h feeds series h. NaN
                                                // elements are skipped, so that slot later gets the
                                                // column default of 0 or float.MaxValue set above.
                                                float specificVal = fullArray[h];

                                                if (!float.IsNaN(specificVal)) { //only if not NaN
                                                    harmonicMap = new MappingsWithHarmonics((short) h, map);

                                                    if (!resultMap.TryGetValue(harmonicMap, out result)) {
                                                        result = new ParameterDataAndTimeRange<float>(timeRangeContainer.StartTimeList, timeRangeContainer.EndTimeList);
                                                        resultMap.Add(harmonicMap, result);
                                                    }

                                                    int currCounter = result.HistoricalDataList.Count;

                                                    //Fill in the gaps
                                                    for (int g = currCounter; g < currIndex; g++) {
                                                        float defVal = defaultList[g];
                                                        result.HistoricalDataList.Add(defVal);
                                                    }

                                                    result.HistoricalDataList.Add(specificVal);
                                                }
                                            }
                                        }
                                        else if (isWholeArrayHarmonic) {
                                            //In case on isWholeArrayHarmonic, we need to fullfill the gap if needed
                                            if (harmonicID >= currLength) {
                                                harmonicMap = new MappingsWithHarmonics(harmonicID, map);

                                                if (!resultMap.TryGetValue(harmonicMap, out result)) {
                                                    result = new ParameterDataAndTimeRange<float>(timeRangeContainer.StartTimeList, timeRangeContainer.EndTimeList);
                                                    resultMap.Add(harmonicMap, result);
                                                }

                                                int currCounter = result.HistoricalDataList.Count;

                                                //Fill in the gaps
                                                int gapSize = currIndex - currCounter;
                                                // Missing slots are filled with NaN here, not with
                                                // the column defaults.
                                                for (int h = 0; h < gapSize; h++) {
                                                    result.HistoricalDataList.Add(float.NaN);
                                                }

                                                if (pair.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME)) {
                                                    result.HistoricalDataList.Add(float.MaxValue);
                                                }
                                                else {
                                                    result.HistoricalDataList.Add(0);
                                                }
                                            }
                                            else if (float.IsNaN(fullArray[harmonicID])) {
                                                harmonicMap = new MappingsWithHarmonics(harmonicID, map);

                                                if (!resultMap.TryGetValue(harmonicMap, out result)) {
                                                    result = new ParameterDataAndTimeRange<float>(timeRangeContainer.StartTimeList, timeRangeContainer.EndTimeList);
                                                    resultMap.Add(harmonicMap, result);
                                                }

                                                int currCounter = result.HistoricalDataList.Count;

                                                //Fill in the gaps
                                                int gapSize = currIndex - currCounter;
                                                for (int h = 0; h < gapSize; h++) {
                                                    result.HistoricalDataList.Add(float.NaN);
                                                }

                                                if (pair.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME)) {
                                                    result.HistoricalDataList.Add(float.MaxValue);
                                                }
                                                else {
                                                    result.HistoricalDataList.Add(0);
                                                }
                                            }
                                        }
                                        else {
                                            // In explicit mode every requested id gets exactly one
                                            // value per slot, so no gap filling is needed.
                                            if (harmonicID < currLength) {
                                                harmonicMap = new MappingsWithHarmonics(harmonicID, map);

                                                if (!resultMap.TryGetValue(harmonicMap, out result)) {
                                                    result = new ParameterDataAndTimeRange<float>(timeRangeContainer.StartTimeList, timeRangeContainer.EndTimeList);
                                                    resultMap.Add(harmonicMap, result);
                                                }

                                                float currVal = fullArray[harmonicID];

                                                // NaN becomes float.MaxValue for power-factor tables
                                                // and 0 otherwise, so it is not mixed up with a
                                                // missing row, which stays NaN.
                                                if (float.IsNaN(currVal)) {
                                                    if (pair.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME)) {
                                                        currVal = float.MaxValue;
                                                    }
                                                    else {
                                                        currVal = 0;
                                                    }
                                                }

                                                result.HistoricalDataList.Add(currVal);
                                            }
                                            else {
                                                // An id past the end of this slot's array gets the
                                                // group default.
                                                harmonicMap = new MappingsWithHarmonics(harmonicID, map);

                                                if (!resultMap.TryGetValue(harmonicMap, out result)) {
                                                    result = new ParameterDataAndTimeRange<float>(timeRangeContainer.StartTimeList, timeRangeContainer.EndTimeList);
                                                    resultMap.Add(harmonicMap, result);
                                                }

                                                if (pair.Key.Contains(POWER_FACTOR_HARMONIC_GROUP_NAME)) {
                                                    result.HistoricalDataList.Add(float.MaxValue);
                                                }
                                                else {
                                                    result.HistoricalDataList.Add(0);
                                                }
                                            }
                                        }
                                    }

                                    index++;
                                }

                                // Moves to the next slot only after every column of the row has
                                // been handled.
                                currIndex++;
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    throw ex;
                }
                finally {
                    sqlite.CloseConnection();
                    sqlite.Dispose();
                    _connectionCounter--;
                }

                // Whole-array series may stop short of the last slots. This pass pads them from
                // their column's defaults up to the number of slots in StartTimeList.
                foreach (KeyValuePair<MappingsWithHarmonics, ParameterDataAndTimeRange<float>> ret in resultMap) {
                    TableNameAndColumnNameAndIndex map = ret.Key.ParamMapping;

                    List<float> defaultList;
                    if (defaultValueMap.TryGetValue(map, out defaultList)) {
                        ParameterDataAndTimeRange<float> result = ret.Value;
                        int timeSlotCount = result.StartTimeList.Count;
                        // For example, with 4 slots and a series holding 2 values, defaults[2] and
                        // defaults[3] are appended.
                        for (int i = result.HistoricalDataList.Count; i < timeSlotCount; i++) {
                            float defVal = defaultList[i];
                            result.HistoricalDataList.Add(defVal);
                        }
                    }
                }

                return (Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>>)( (object) resultMap);
            }

            return new Dictionary<MappingsWithHarmonics, ParameterDataAndTimeRange<T>>();
        }

        /// <summary>
        /// Indicated whether there is a need to calculate parameters in the server. If such a parameter is found, true will be returned, otherwise false.
        /// </summary>
        /// <returns>Whether server needs to calculate parameters or not.</returns>
        public override bool IsServerNeedsToCalculateParameters() {
            // A single matching row is enough for the answer.
            SelectQuery query = new SelectQuery(@"SELECT Parameter FROM MeasurementParameters WHERE FetchDataMethodFlag = 4");

            using (SQLiteDataAgent da = new SQLiteDataAgent(ConnectionString)) {
                try {
                    da.OpenConnection();

                    using (DbDataReader dr = da.ExecuteReader(query)) {
                        if (dr.Read()) { // If one record found, return true, otherwise false.
                            return true;
                        }
                    }
                }
                catch { }
            }

            // Reached when no row matched, or when opening or reading threw, because the empty
            // catch swallows every exception.
            return false;
        }
    }
}
